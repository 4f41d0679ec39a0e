/*
 * Exercises listing and search through AssetWidget and DamCommon: section contents and sorting,
 * paged item descriptions with thumbnails and a state file, keyword search and search within
 * results, configured and hand-built searches, id lists, the asset sheet, and small formatting
 * helpers. Helpers create sections, assets and collections through the facades under session
 * "201". They read each new id back from the rewritten XML, or from DamStore.Instance when the
 * facade does not return it. Several listing calls write their result to a temp file that the test
 * reads back and queries with XPath. Tests use separate session strings for each job group, and
 * unique names keep their records apart in the shared store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Welbeza.Solutions;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.WebServices;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    /// <summary>Listing and search jobs (1-7): browsing, paging, keyword search, requests, id lists, asset sheet, formats.</summary>
    public class ListingTests
    {
        /// <summary>
        /// Prefix plus the first 8 hex digits of a new GUID, so repeated runs that share the store
        /// do not collide on names.
        /// </summary>
        private static string Unique(string str_Prefix)
        {
            return str_Prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static string Section(string str_Name)
        {
            string str_Xml = "<SECTION><NAME>" + str_Name + "</NAME></SECTION>";
            Assert.True(string.IsNullOrEmpty(new DAM_SectionFacad("201", "1", "T", "en-US").ManageSection(ref str_Xml, "CREATE")));
            // ManageSection rewrites str_Xml through ref, and the new SECTIONID is read from it.
            return Load(str_Xml).SelectSingleNode("SECTION/SECTIONID").InnerText;
        }

        private static string Asset(string str_SectionID, string str_FileName, string str_Extra = null)
        {
            // The GUID and underscore come first so the file name still ends with the asset name
            // and keeps its extension.
            string str_File = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + str_FileName);
            File.WriteAllText(str_File, "content of " + str_FileName);
            // str_Extra, when given, becomes the ASSETEXPIRED value; the keyword search test
            // passes "1" to make an asset that must not be found.
            string str_Xml = "<DIGITALASSET><NAME>" + str_FileName + "</NAME><SECTIONID>" + str_SectionID + "</SECTIONID><FILEPATH>" + str_File + "</FILEPATH>"
                + (str_Extra == null ? "" : "<ASSETEXPIRED>" + str_Extra + "</ASSETEXPIRED>") + "</DIGITALASSET>";
            Assert.True(string.IsNullOrEmpty(new AssetWidget("201", "1", "T", "en-US").CreateDigitalAsset(false, ref str_Xml)));
            return Load(str_Xml).SelectSingleNode("DIGITALASSET/DIGITALASSETID").InnerText;
        }

        private static string Collection(string str_SectionID, string str_Name)
        {
            string str_Xml = "<COLLECTION><NAME>" + str_Name + "</NAME><SECTIONID>" + str_SectionID + "</SECTIONID></COLLECTION>";
            Assert.True(string.IsNullOrEmpty(new DAM_CollectionFacade("201", "1", "T", "en-US").ManageCollection(str_Xml, "CREATE")));
            // ManageCollection keeps the new id to itself: the section's only collection of that name is it.
            foreach (ulong ul_Collection in DamStore.Instance.Children("SECTION_COLLECTION", ulong.Parse(str_SectionID)))
                if (DamStore.Instance.Get("COLLECTION", ul_Collection)["NAME"] == str_Name)
                    return ul_Collection.ToString();
            // Reached only when the section has no collection of that name.
            return null;
        }

        private static XmlDocument Load(string str_Xml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            // LoadXml throws on text that is not well-formed XML, which fails the test at that
            // point.
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc;
        }

        private static string TempFile(string str_Name)
        {
            // Only builds a unique path; the file is created by whichever call writes to it.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + str_Name);
        }

        // Job 1
        [Fact]
        public void SectionContentsListTheSectionsAssetsAndCollectionsAndSortByName()
        {
            string str_SectionID = Section(Unique("Browse"));
            Asset(str_SectionID, "zebra.png");
            Asset(str_SectionID, "apple.pdf");
            Collection(str_SectionID, "Brochures");
            AssetWidget ObjWidget = new AssetWidget("201", "1", "T", "en-US");
            string str_Path = TempFile("contents.xml"), str_Sorted = TempFile("sorted.xml");

            // A null return is success; ASSETPLUSCOLLECTIONLIST writes both the
            // COLLECTIONCOLLECTION and the DIGITALASSETCOLLECTION to the output file.
            Assert.Null(ObjWidget.GetSectionContents(str_SectionID, AssetList_InputType.SECTIONID, str_Path, AssetList_ContentType.ASSETPLUSCOLLECTIONLIST));
            XmlDocument obj_Doc = Load(File.ReadAllText(str_Path));
            Assert.Equal("Brochures", obj_Doc.SelectSingleNode("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/NAME").InnerText);
            Assert.Equal(2, obj_Doc.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET").Count);

            // Sorts the saved XML text by NAME in ascending order into a second file, so
            // "apple.pdf" comes before "zebra.png" although it was created later.
            ObjWidget.SortSectionContents(File.ReadAllText(str_Path), "NAME", "ascending", str_Sorted);
            XmlNodeList lst_Names = Load(File.ReadAllText(str_Sorted)).SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/NAME");
            Assert.Equal("apple.pdf", lst_Names[0].InnerText);
            Assert.Equal("zebra.png", lst_Names[1].InnerText);
        }

        [Fact]
        public void NestedSectionWithAConfigurationIsListedByItsPath()
        {
            string str_Outer = Unique("Outer");
            string str_Sub = "<SECTION><NAME>Sub</NAME><PARENTSECTIONID>" + Section(str_Outer) + "</PARENTSECTIONID></SECTION>";
            DAM_SectionFacad ObjSection = new DAM_SectionFacad("201", "1", "T", "en-US");
            Assert.True(string.IsNullOrEmpty(ObjSection.ManageSection(ref str_Sub, "CREATE")));
            string str_SubID = Load(str_Sub).SelectSingleNode("SECTION/SECTIONID").InnerText;
            // Gives the sub-section its own SECTIONCONFIG, so the listing by path below runs on a
            // section that has a configuration.
            Assert.True(string.IsNullOrEmpty(ObjSection.SetSectionConfiguration(str_SubID, "<SECTIONCONFIG><DIGITALASSET><NAME DisplayText='Name'/></DIGITALASSET></SECTIONCONFIG>", "0")));
            Asset(str_SubID, "inner.png");
            string str_Path = TempFile("contents.xml");
            // SECTIONPATH takes the path of section names joined by a backslash, here "<outer
            // name>\Sub".
            Assert.Null(new AssetWidget("201", "1", "T", "en-US").GetSectionContents(str_Outer + "\\Sub", AssetList_InputType.SECTIONPATH, str_Path, AssetList_ContentType.ASSETLIST));
            Assert.Equal("inner.png", Load(File.ReadAllText(str_Path)).SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/NAME").InnerText);
        }

        // Job 2
        [Fact]
        public void PagingFetchesItemDescriptionsWithThumbnailsAndThenReadsTheStateFile()
        {
            string str_SectionID = Section(Unique("Page"));
            string str_Asset = Asset(str_SectionID, "poster.png");
            string str_Collection = Collection(str_SectionID, "Kit");
            // A thumbnail not made yet: its rendition holds no file.
            string str_Sketch = Asset(str_SectionID, "sketch.pdf");
            // Blanks FILESYSTEM on the PDF asset's first current thumbnail rendition, which the
            // comment above describes as a thumbnail not made yet.
            DamStore.Instance.Update("ASSETRENDITION", DamStore.Instance.Children("DIGITALASSET_CURRENTTHUMBNAILRENDITION", ulong.Parse(str_Sketch))[0], new Dictionary<string, string> { { "FILESYSTEM", "" } });
            DamCommon ObjDam = new DamCommon("202", "1", "T", "en-US");
            ObjDam.WidgetName = "DAM_AssetListWidget";
            XmlDocument obj_Input = Load("<SEARCHOUTPUTXML FirstTimeFlag='TRUE'><COLLECTIONCOLLECTION><COLLECTION><COLLECTIONID>" + str_Collection
                + "</COLLECTIONID></COLLECTION></COLLECTIONCOLLECTION><DIGITALASSETCOLLECTION><DIGITALASSET><DIGITALASSETID>" + str_Asset
                + "</DIGITALASSETID></DIGITALASSET><DIGITALASSET><DIGITALASSETID>" + str_Sketch + "</DIGITALASSETID></DIGITALASSET></DIGITALASSETCOLLECTION></SEARCHOUTPUTXML>");
            XmlDocument obj_Output = null;

            // Page size 10, page 1. FirstTimeFlag TRUE makes this call fetch descriptions for
            // every listed item; a null return is success.
            Assert.Null(ObjDam.GetDAMContents(obj_Input, str_SectionID, 10, 1, AssetList_Layout.LIST, AssetList_ScreenMode.SECTION_ASSETLIST, ref obj_Output));
            Assert.Equal("poster.png", obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/NAME").InnerText);
            string str_Thumbnail = obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/THUMBNAILFILE").InnerText;
            Assert.EndsWith(".png", str_Thumbnail);
            // The thumbnail is copied into the tenant's download folder under the file name given
            // in THUMBNAILFILE.
            Assert.True(File.Exists(ALSolutionCommon.GetDownloadFilePath("T") + Path.GetFileName(str_Thumbnail)));
            Assert.Equal("Kit", obj_Output.SelectSingleNode("SEARCHOUTPUTXML/COLLECTION/NAME").InnerText);
            // Without a thumbnail file, the PDF asset is shown with the icon /Images/AcroExch.gif.
            Assert.EndsWith("/Images/AcroExch.gif", obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET[DIGITALASSETID='" + str_Sketch + "']/THUMBNAILFILE").InnerText);

            // Records LOCK = 1 for the asset in the state XML. The second page call, with
            // FirstTimeFlag FALSE, shows it as ISLOCKED 1.
            ObjDam.UpdateStateXml("SECTION_ASSETLIST", "DIGITALASSET", str_SectionID, str_Asset, "LOCK", "1");
            obj_Input.DocumentElement.SetAttribute("FirstTimeFlag", "FALSE");
            obj_Output = null;
            Assert.Null(ObjDam.GetDAMContents(obj_Input, str_SectionID, 10, 1, AssetList_Layout.LIST, AssetList_ScreenMode.SECTION_ASSETLIST, ref obj_Output));
            Assert.Equal("1", obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/ISLOCKED").InnerText);

            string str_State = null;
            // The state XML marks the asset with DataAvailable="True" after its description was
            // fetched.
            ObjDam.GetStateXml(str_SectionID, AssetList_Layout.LIST, AssetList_ScreenMode.SectionDetail, ref str_State);
            Assert.Equal("True", Load(str_State).SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/@DataAvailable").Value);

            // A page without its FirstTimeFlag is an error, not an empty success.
            Assert.NotNull(ObjDam.GetDAMContents(Load("<SEARCHOUTPUTXML/>"), str_SectionID, 10, 1, AssetList_Layout.LIST, AssetList_ScreenMode.SECTION_ASSETLIST, ref obj_Output));
        }

        [Fact]
        public void TileLayoutDescribesEachItemWithTheConfiguredFieldsAndItsId()
        {
            string str_SectionID = Section(Unique("Tile"));
            string str_Asset = Asset(str_SectionID, "report.pdf");
            string str_Collection = Collection(str_SectionID, "Kit");
            DamCommon ObjDam = new DamCommon("202", "1", "T", "en-US");
            ObjDam.WidgetName = "DAM_AssetListWidget";
            // The StringBuilders carry comma-separated id lists; the third holds the asset id. In
            // TILE layout the result is an ITEMDESCRIPTION of HTML with the bold name and a
            // "Format:" span.
            XmlDocument obj_Output = ObjDam.GetItemDescriptionEx(null, str_SectionID, new StringBuilder(), new StringBuilder(), new StringBuilder(str_Asset), AssetList_ScreenMode.SECTION_ASSETLIST, AssetList_Layout.TILE);
            string str_Description = obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/ITEMDESCRIPTION").InnerXml;
            Assert.Contains("<b>report.pdf</b>", str_Description);
            Assert.Contains("Format: <span style=\"color:black;vertical-align:top;\" class=\"Text\">PDF</span>", str_Description);

            // A freeze field of a linked asset is left out for an asset that has none.
            XmlDocument obj_Config = Load("<FACETFIELDSELECTION><DIGITALASSET><NAME DisplayText='Name'/><RELATEDENTITIES><DIRECTRELATION><DIGITALASSET_LINKASSET><DIGITALASSET>"
                + "<ISFROZEN DisplayText='Linked asset frozen'/></DIGITALASSET></DIGITALASSET_LINKASSET></DIRECTRELATION></RELATEDENTITIES></DIGITALASSET></FACETFIELDSELECTION>");
            // The input lists a bare DIGITALASSETID, and the facet selection in obj_Config decides
            // which fields the description shows.
            Assert.Null(ObjDam.GetDAMContentsEx(Load("<SEARCHOUTPUTXML><DIGITALASSETID>" + str_Asset + "</DIGITALASSETID></SEARCHOUTPUTXML>"), obj_Config, ref obj_Output));
            Assert.Contains("report.pdf", obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/ITEMDESCRIPTION").InnerXml);

            // GetItemDescription without Ex is given a collection and an asset, and returns each
            // under its own element with its id.
            obj_Output = ObjDam.GetItemDescription(null, str_SectionID, new StringBuilder(), new StringBuilder(str_Collection), new StringBuilder(str_Asset), AssetList_ScreenMode.SECTION_ASSETLIST, AssetList_Layout.TILE);
            Assert.Equal(str_Asset, obj_Output.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSET/DIGITALASSETID").InnerText);
            Assert.Equal(str_Collection, obj_Output.SelectSingleNode("SEARCHOUTPUTXML/COLLECTION/COLLECTIONID").InnerText);
        }

        // Job 3
        [Fact]
        public void KeywordSearchFindsMatchingLiveAssetsAndSearchWithinNarrowsToThePreviousResult()
        {
            string str_Token = Unique("kw");
            string str_SectionID = Section(Unique("Search"));
            string str_First = Asset(str_SectionID, str_Token + "_one.png");
            string str_Second = Asset(str_SectionID, str_Token + "_two.png");
            // The third asset matches the token but is created with ASSETEXPIRED 1, so the search
            // returns only the other two.
            Asset(str_SectionID, str_Token + "_old.png", "1");
            AssetWidget ObjWidget = new AssetWidget("203", "1", "T", "en-US");
            string str_Path = TempFile("search.xml");

            // The token is unique, so only this test's assets can match the keyword search.
            Assert.Null(ObjWidget.GetSectionContentsForSearchResult(str_Token, SEARCHRESULT_ASSETLIST_InputType.INPUTTEXT, str_Path, AssetList_ContentType.ASSETLIST));
            XmlDocument obj_First = Load(File.ReadAllText(str_Path));
            Assert.Equal(2, obj_First.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET").Count);
            Assert.NotNull(obj_First.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET[DIGITALASSETID='" + str_First + "']"));

            AssetWidget ObjWithin = new AssetWidget("203", "1", "T", "en-US");
            // With IsSearchWithinResult set, the same keyword is matched only among the ids in
            // SearchResultIDListInputXML, here the second asset alone.
            ObjWithin.IsSearchWithinResult = true;
            ObjWithin.SearchResultIDListInputXML = "<SEARCHOUTPUTXML><DIGITALASSETCOLLECTION><DIGITALASSET><DIGITALASSETID>" + str_Second
                + "</DIGITALASSETID></DIGITALASSET></DIGITALASSETCOLLECTION></SEARCHOUTPUTXML>";
            Assert.Null(ObjWithin.GetSectionContentsForSearchResult(str_Token, SEARCHRESULT_ASSETLIST_InputType.INPUTTEXT, str_Path, AssetList_ContentType.ASSETLIST));
            XmlDocument obj_Doc = Load(File.ReadAllText(str_Path));
            Assert.Equal(str_Second, obj_Doc.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID").InnerText);
            Assert.Equal(1, obj_Doc.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET").Count);
            // The output records the search string under LASTSEARCH/SEARCHSTRING.
            Assert.Equal(str_Token, obj_Doc.SelectSingleNode("SEARCHOUTPUTXML/LASTSEARCH/SEARCHSTRING").InnerText);
        }

        [Fact]
        public void SearchResultGivenAsOutputFileIsWrittenToTheOutputPath()
        {
            string str_Path = TempFile("result.xml");
            string str_Result = "<SEARCHOUTPUTXML><DIGITALASSETCOLLECTION><DIGITALASSET><DIGITALASSETID>5</DIGITALASSETID></DIGITALASSET></DIGITALASSETCOLLECTION></SEARCHOUTPUTXML>";
            // With OUTPUTFILE the input string is taken as the finished result and written to the
            // output path unchanged.
            Assert.Null(new AssetWidget("203", "1", "T", "en-US").GetSectionContentsForSearchResult(str_Result, SEARCHRESULT_ASSETLIST_InputType.OUTPUTFILE, str_Path, AssetList_ContentType.ASSETLIST));
            Assert.Equal(str_Result, File.ReadAllText(str_Path));
        }

        [Fact]
        public void ConfiguredSearchFillsTheAssetIdAndAnUnknownConfigurationIsAnError()
        {
            string str_Asset = Asset(Section(Unique("Config")), "sheet.png");
            DamCommon ObjDam = new DamCommon("203", "1", "T", "en-US");
            // Path of the SearchConfiguration XML for the DAM_AssetListWidget widget in tenant
            // "T".
            string str_Config = ALSolutionCommon.GetConfigurationXMLPath("T", null, "DAM_AssetListWidget", "SearchConfiguration");
            string str_Output = null;
            // The named configuration "Get_DigitalAssets" is run with the asset id as the second
            // argument, and the output lists that asset.
            Assert.Null(ObjDam.ExecuteSearchForConfiguration(null, str_Asset, null, null, "Get_DigitalAssets", str_Config, ref str_Output));
            Assert.Equal("sheet.png", Load(str_Output).SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/NAME").InnerText);

            // A configuration name missing from the file comes back as an error text instead of an
            // exception.
            string str_Error = ObjDam.ExecuteSearchForConfiguration(null, str_Asset, null, null, "No_Such_Search", str_Config, ref str_Output);
            Assert.Contains("Search Configuration node not found.", str_Error);
        }

        // Job 4
        [Fact]
        public void RequestBuiltFromHeaderFilterAndFieldCollectionSelectsTheListedAssets()
        {
            string str_SectionID = Section(Unique("Build"));
            string str_Png = Asset(str_SectionID, "a.png");
            string str_Pdf = Asset(str_SectionID, "b.pdf");
            DamCommon ObjDam = new DamCommon("204", "1", "T", "en-US");
            XmlDocument obj_Indirect = new XmlDocument();
            // Field selection configuration read with an empty widget name;
            // PrepareFieldCollectionNode builds the DIGITALASSET field list from it.
            System.Xml.XPath.XPathNavigator obj_Config = new System.Xml.XPath.XPathDocument(ALSolutionCommon.GetConfigurationXMLPath("T", null, "", "FacetFieldSelection")).CreateNavigator();
            // The request joins three parts: the search header, a filter that limits
            // DIGITALASSETID to the two ids plus an extra FILEFORMAT EQUALTO PDF filter, and the
            // field collection. Only b.pdf meets both filters.
            string str_Request = "<SEARCHCOLLECTION><SEARCH>" + ObjDam.PrepareSearchHeader("DIGITALASSET")
                + ObjDam.PrepareFilterList("DIGITALASSET", "DIGITALASSETID", str_Png + "," + str_Pdf, "DIGITALASSET",
                    "<FILTER><FIELDNAME>FILEFORMAT</FIELDNAME><OPERATOR>EQUALTO</OPERATOR><FIELDVALUE>PDF</FIELDVALUE></FILTER>")
                + ObjDam.PrepareFieldCollectionNode("DIGITALASSET", obj_Config, ref obj_Indirect) + "</SEARCH></SEARCHCOLLECTION>";
            string str_Output = null;

            Assert.Null(ObjDam.ExecuteSearch(str_Request, "<SEARCHCONFIGURATION/>", ref str_Output));
            XmlNodeList lst_Assets = Load(str_Output).SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET");
            Assert.Equal(1, lst_Assets.Count);
            Assert.Equal("b.pdf", lst_Assets[0].SelectSingleNode("NAME").InnerText);
            // The field collection also brings in the current original rendition, nested under
            // DIGITALASSET_CURRENTORIGINALRENDITION with its FILEFORMAT.
            Assert.Equal("PDF", lst_Assets[0].SelectSingleNode("DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/FILEFORMAT").InnerText);
        }

        // Job 5
        [Fact]
        public void IdListXmlHoldsTheSectionsAssetsAndTheGivenIds()
        {
            string str_SectionID = Section(Unique("Ids"));
            string str_Inside = Asset(str_SectionID, "inside.png");
            AssetWidget ObjWidget = new AssetWidget("205", "1", "T", "en-US");
            string str_Output = null;
            // Merges the section's assets with the ids in "42,43", which need not exist in the
            // store; the output lists both.
            Assert.Null(ObjWidget.GetIDListXml(null, str_SectionID, null, "42,43", CHECKOUT_ASSETLIST_InputType.INPUTXML, ref str_Output));
            XmlDocument obj_Doc = Load(str_Output);
            Assert.NotNull(obj_Doc.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET[DIGITALASSETID='" + str_Inside + "']"));
            Assert.NotNull(obj_Doc.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET[DIGITALASSETID='43']"));
        }

        /// <summary>
        /// With empty input and SECTIONID, the output is one SearchCollection/Search request. With
        /// ASSETIDLIST, each id in "11,12" becomes one DIGITALASSETID.
        /// </summary>
        [Theory]
        [InlineData("", AssetList_InputType.SECTIONID, "SearchCollection/Search", 1)]
        [InlineData("11,12", AssetList_InputType.ASSETIDLIST, "SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID", 2)]
        public void SectionAssetsWithoutAServiceCall(string str_Input, AssetList_InputType InputType, string str_XPath, int i_Count)
        {
            string str_Output = null;
            Assert.Null(new AssetWidget("201", "1", "T", "en-US").GetSectionAssets(str_Input, InputType, ref str_Output));
            Assert.Equal(i_Count, Load(str_Output).SelectNodes(str_XPath).Count);
        }

        // Job 6
        [Fact]
        public void AssetSheetShowsEachSelectedAssetWithItsFacets()
        {
            string str_Asset = Asset(Section(Unique("Sheet")), "cover.png");
            string str_Word = Unique("word");
            ulong ul_Keywords = DamStore.Instance.Create("KEYWORDS", new Dictionary<string, string> { { "KEYWORDS", str_Word } });
            // Links a new KEYWORDS record to the asset so the sheet has a Keywords facet to show.
            DamStore.Instance.Relate("DIGITALASSET_KEYWORDS", "DIGITALASSET", ulong.Parse(str_Asset), "KEYWORDS", ul_Keywords);
            // GenaratePDF writes its HTML to "<session temp
            // path><session>_DAM_AssetList_GeneratePDF.htm". The file is deleted first so a stale
            // sheet from an earlier run cannot satisfy the asserts.
            string str_Html = ALSolutionCommon.GetTempPath("206") + "206_DAM_AssetList_GeneratePDF.htm";
            File.Delete(str_Html);

            new DamCommon("206", "1", "T", "en-US").GenaratePDF(str_Asset);
            string str_Sheet = File.ReadAllText(str_Html);
            Assert.Contains("cover.png", str_Sheet);
            Assert.Contains("<td>Keywords</td><td>" + str_Word + "</td>", str_Sheet);

            // A facet field whose schema gives no display name is still shown.
            ulong ul_Type = DamStore.Instance.Create("SCHEMATYPE", new Dictionary<string, string> { { "NAME", "NOTES" }, { "ASSOCIATEDWITH", "DIGITALASSET" },
                { "ASSOCIATIONTYPE", "FACET" }, { "RELATIONSHIPNAME", "DIGITALASSET_NOTES" },
                { "FIELDCOLLECTION", "<FIELD><FIELDNAME>NOTESID</FIELDNAME><ISPRIMARYKEY>TRUE</ISPRIMARYKEY></FIELD><FIELD><FIELDNAME>NOTE</FIELDNAME><ISPRIMARYKEY>FALSE</ISPRIMARYKEY></FIELD>" } });
            // A NOTES facet record related through the relationship that the new schema type
            // names.
            ulong ul_Note = DamStore.Instance.Create("NOTES", new Dictionary<string, string> { { "NOTE", str_Word + "note" } });
            DamStore.Instance.Relate("DIGITALASSET_NOTES", "DIGITALASSET", ulong.Parse(str_Asset), "NOTES", ul_Note);
            File.Delete(str_Html);
            DamCommon ObjDam = new DamCommon("206", "1", "T", "en-US");
            ObjDam.GenaratePDF(str_Asset);
            // The schema type is removed right after the sheet is made so that later sheets and
            // other tests do not pick it up; ErrorXML must still be empty.
            DamStore.Instance.Delete("SCHEMATYPE", ul_Type);
            Assert.True(string.IsNullOrEmpty(ObjDam.ErrorXML));
            str_Sheet = File.ReadAllText(str_Html);
            Assert.Contains("<td>Keywords</td><td>" + str_Word + "</td>", str_Sheet);
            Assert.Contains("<td>" + str_Word + "note</td>", str_Sheet);

            // An asset whose thumbnail is not made yet: its rendition holds no file.
            string str_Draft = Asset(Section(Unique("Sheet")), "draft.png");
            // Blanks the FILESYSTEM of the draft's thumbnail rendition; the sheet must still be
            // written, with no error.
            DamStore.Instance.Update("ASSETRENDITION", DamStore.Instance.Children("DIGITALASSET_CURRENTTHUMBNAILRENDITION", ulong.Parse(str_Draft))[0], new Dictionary<string, string> { { "FILESYSTEM", "" } });
            File.Delete(str_Html);
            ObjDam.GenaratePDF(str_Draft);
            Assert.True(string.IsNullOrEmpty(ObjDam.ErrorXML));
            Assert.Contains("draft.png", File.ReadAllText(str_Html));
        }

        // Job 7
        [Fact]
        public void FormatsSizesTimesDatesAndExtensions()
        {
            DamCommon ObjDam = new DamCommon("207", "1", "T", "en-US");
            // Sizes below 1024 stay in bytes; 1536 / 1024 = 1.5, shown with two decimals as "1.50
            // KB".
            Assert.Equal("500 Bytes", ObjDam.GetFileSize("500"));
            Assert.Equal("1.50 KB", ObjDam.GetFileSize("1536"));
            // 3725 seconds = 3600 + 2 × 60 + 5, shown as "1 h 2 min 5 s".
            Assert.Equal("1 h 2 min 5 s", ObjDam.GetFormattedDownloadedTime(3725));
            string str_Date = null;
            // Parses the text by the given pattern into DAY, MONTH and YEAR elements, turning the
            // month name into its number (March gives 3); a null return is success.
            Assert.Null(ObjDam.ConvertDateTimeInOMFormat("14 March 2026", "DD MMMM YYYY", ref str_Date));
            Assert.Equal("<DAY>14</DAY><MONTH>3</MONTH><YEAR>2026</YEAR>", str_Date);
            long l_Height = 0, l_Width = 0;
            // A 400 by 200 size fitted into a 100 by 100 box keeps its 2:1 ratio, so the longer
            // side fills the box (100) and the other is halved (50).
            DamCommon.GetAspectRatio(100, 100, 400, 200, ref l_Height, ref l_Width);
            Assert.Equal(100, l_Height);
            Assert.Equal(50, l_Width);
            // Only the text after the last dot is returned, without the dot: "a.b.pdf" gives
            // "pdf".
            Assert.Equal("pdf", DamCommon.GetFileExtension("a.b.pdf"));
        }
    }
}
