/*
 * xUnit tests for the asset facades over one tenant's store. Each test creates its own section
 * with a GUID name, uploads assets from temporary files, runs one group of operations, and reads
 * the results back. Results are read mostly through the section listing (Listed), and otherwise
 * through download URLs, copied files and XML returned by reference. Facade calls are asserted
 * null for success. Some tests write straight to DamStore to set up state that the facades under
 * test then read.
 */
using System;
using System.IO;
using System.Xml;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    public class AssetTests
    {
        /// <summary>
        /// The tenant name also selects the download folders that ALSolutionCommon returns, which
        /// Local and the file assertions depend on.
        /// </summary>
        private const string SessionID = "301", UserID = "1", TenantName = "AssetTenant", CurrentLanguage = "en-US";
        /// <summary>
        /// xUnit constructs the class anew for every test, so each test gets its own widget.
        /// Job10's IsAssetExpiryEnabled and Job11's WidgetName changes therefore do not carry over.
        /// </summary>
        private readonly AssetWidget ObjWidget = new AssetWidget(SessionID, UserID, TenantName, CurrentLanguage);

        /// <summary>
        /// ManageSection with "CREATE" writes the new SECTIONID back into the XML passed by
        /// reference. The GUID in the name keeps every test's section separate, so Listed only sees
        /// that test's assets.
        /// </summary>
        private static string NewSection()
        {
            string str_Section = "<SECTION><NAME>Assets " + Guid.NewGuid().ToString("N") + "</NAME></SECTION>";
            Assert.Null(new DAM_SectionFacad(SessionID, UserID, TenantName, CurrentLanguage).ManageSection(ref str_Section, "CREATE"));
            return Value(str_Section, "//SECTIONID");
        }

        /// <summary>
        /// Each file gets its own GUID directory, so its name can equal the asset name exactly. For
        /// example, Job13 writes "logo.png" twice without the second write overwriting the first
        /// file.
        /// </summary>
        private static string TempFile(string str_Name, string str_Content)
        {
            string str_Dir = Path.Combine(Path.GetTempPath(), "assettests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(str_Dir);
            string str_Path = Path.Combine(str_Dir, str_Name);
            File.WriteAllText(str_Path, str_Content);
            return str_Path;
        }

        /// <summary>
        /// The name and str_Extra are inserted unescaped, and str_Extra lands inside DIGITALASSET
        /// to add fields such as ASSETEXPIRED. The id is read from the XML that CreateDigitalAsset
        /// writes back by reference.
        /// </summary>
        private string NewAsset(string str_SectionID, string str_Name, string str_Content, bool b_Versioning = false, string str_Extra = "")
        {
            string str_Asset = string.Format("<DIGITALASSET><NAME>{0}</NAME><SECTIONID>{1}</SECTIONID><FILEPATH>{2}</FILEPATH>{3}</DIGITALASSET>",
                str_Name, str_SectionID, TempFile(str_Name, str_Content), str_Extra);
            Assert.Null(ObjWidget.CreateDigitalAsset(b_Versioning, ref str_Asset));
            return Value(str_Asset, "//DIGITALASSETID");
        }

        /// <summary>
        /// For example, Ids("5", "6") gives a collection with two DIGITALASSET entries. With no
        /// arguments it gives an empty collection.
        /// </summary>
        private static string Ids(params string[] arr_Ids)
        {
            string str_Xml = "<DIGITALASSETCOLLECTION>";
            foreach (string str_Id in arr_Ids)
                str_Xml += "<DIGITALASSET><DIGITALASSETID>" + str_Id + "</DIGITALASSETID></DIGITALASSET>";
            return str_Xml + "</DIGITALASSETCOLLECTION>";
        }

        /// <summary>
        /// Returns null when the XPath matches nothing, which lets tests assert absence with
        /// Assert.Null.
        /// </summary>
        private static string Value(string str_Xml, string str_XPath)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            XmlNode obj_Node = obj_Doc.SelectSingleNode(str_XPath);
            return obj_Node == null ? null : obj_Node.InnerText;
        }

        /// <summary>
        /// Lists the whole section, then picks one field of one asset by id. It is null when the
        /// asset is not listed, for example after deletion, or lacks that field.
        /// </summary>
        private string Listed(string str_SectionID, string str_AssetID, string str_Field)
        {
            string str_Output = null;
            ObjWidget.GetSectionAssets(str_SectionID, AssetList_InputType.SECTIONID, ref str_Output);
            return Value(str_Output, "//DIGITALASSET[DIGITALASSETID='" + str_AssetID + "']/" + str_Field);
        }

        /// <summary>
        /// ParseQueryString URL-decodes the values, so "print run" compares equal. new Uri needs an
        /// absolute URL, so the download URLs these tests read must be absolute.
        /// </summary>
        private static string Param(string str_Url, string str_Name)
        {
            return System.Web.HttpUtility.ParseQueryString(new Uri(str_Url).Query)[str_Name];
        }

        [Fact]
        public void Job08_CreateUpdateAndManageMetadata()
        {
            // The description set through MODIFY and the keywords set through UpdateDigitalAsset
            // must both survive. FILEFORMAT is expected to be "PDF" for a ".pdf" name.
            string str_Section = NewSection();
            string str_Asset = NewAsset(str_Section, "brochure.pdf", "pdf bytes");
            Assert.Null(ObjWidget.ManageDigitalAsset("<DIGITALASSET><DIGITALASSETID>" + str_Asset + "</DIGITALASSETID><DESCRIPTION>Spring brochure</DESCRIPTION></DIGITALASSET>", "MODIFY"));
            Assert.Null(ObjWidget.UpdateDigitalAsset("<DIGITALASSET><DIGITALASSETID>" + str_Asset + "</DIGITALASSETID><KEYWORDS>spring print</KEYWORDS></DIGITALASSET>"));
            Assert.Equal("brochure.pdf", Listed(str_Section, str_Asset, "NAME"));
            Assert.Equal("Spring brochure", Listed(str_Section, str_Asset, "DESCRIPTION"));
            Assert.Equal("spring print", Listed(str_Section, str_Asset, "KEYWORDS"));
            Assert.Equal("PDF", Listed(str_Section, str_Asset, "FILEFORMAT"));
        }

        [Fact]
        public void Job09_LockUnlockFreezeUnfreeze()
        {
            string str_Section = NewSection();
            string str_Asset = NewAsset(str_Section, "lock.png", "png");
            // The lock and freeze flags are listed as the strings "1" and "0".
            Assert.Null(ObjWidget.LockAssets(Ids(str_Asset)));
            Assert.Null(ObjWidget.FreezeAssets(Ids(str_Asset)));
            Assert.Equal("1", Listed(str_Section, str_Asset, "ISLOCKED"));
            Assert.Equal("1", Listed(str_Section, str_Asset, "ISFROZEN"));
            Assert.Null(ObjWidget.UnlockAssets(Ids(str_Asset)));
            Assert.Null(ObjWidget.UnfreezeAssets(Ids(str_Asset)));
            Assert.Equal("0", Listed(str_Section, str_Asset, "ISLOCKED"));
            Assert.Equal("0", Listed(str_Section, str_Asset, "ISFROZEN"));
        }

        [Fact]
        public void Job10_DeleteRestoreReviveAndStatus()
        {
            string str_Section = NewSection();
            string str_Asset = NewAsset(str_Section, "old.jpg", "jpg");
            // This asset is created already expired through the extra ASSETEXPIRED field, so it
            // can be revived later in the test.
            string str_Expired = NewAsset(str_Section, "expired.jpg", "jpg", false, "<ASSETEXPIRED>1</ASSETEXPIRED>");
            bool b_Expired = false, b_Deleted = false;
            // A marked asset drops out of the section listing, yet IsAssetExpiredOrDeleted still
            // reports it as deleted.
            Assert.Null(ObjWidget.MarkAssetsForDeletion(Ids(str_Asset)));
            Assert.Null(Listed(str_Section, str_Asset, "NAME"));
            ObjWidget.IsAssetExpiredOrDeleted(str_Asset, ref b_Expired, ref b_Deleted);
            Assert.True(b_Deleted);
            string str_Bin = Path.Combine(Path.GetTempPath(), "assettests_bin_" + Guid.NewGuid().ToString("N") + ".xml"), str_BinID = null;
            // The recycle bin's content is written to the file path given, and that file must name
            // the marked asset.
            Assert.Null(ObjWidget.GetRecycleBinDamConent(str_Bin, ref str_BinID));
            Assert.Contains("<DIGITALASSETID>" + str_Asset + "</DIGITALASSETID>", File.ReadAllText(str_Bin));
            Assert.Null(ObjWidget.RestoreDigitalAsset(Ids(str_Asset)));
            Assert.Equal("old.jpg", Listed(str_Section, str_Asset, "NAME"));
            // Expiry checking is switched on before the expired asset is tested, and reviving it
            // must clear b_Expired.
            ObjWidget.IsAssetExpiryEnabled = true;
            ObjWidget.IsAssetExpiredOrDeleted(str_Expired, ref b_Expired, ref b_Deleted);
            Assert.True(b_Expired);
            Assert.Null(ObjWidget.ReviveAssets(Ids(str_Expired)));
            ObjWidget.IsAssetExpiredOrDeleted(str_Expired, ref b_Expired, ref b_Deleted);
            Assert.False(b_Expired);
            // DeleteAssets removes the restored asset from the listing, while the revived asset
            // stays listed.
            Assert.Null(ObjWidget.DeleteAssets(Ids(str_Asset)));
            Assert.Null(Listed(str_Section, str_Asset, "NAME"));
            Assert.Equal("expired.jpg", Listed(str_Section, str_Expired, "NAME"));
        }

        [Fact]
        public void Job11_DownloadUrlsFilesAndCounts()
        {
            string str_Section = NewSection();
            string str_Asset = NewAsset(str_Section, "poster.png", "poster bytes");
            string str_Url = null;
            // Each Param in the Params XML is expected to come back as a query parameter of the
            // same name, alongside a FileName taken from the asset name.
            Assert.Null(ObjWidget.PrepareAssetReditionFileDownloadURLEx(str_Asset, "", "Original", "<Params><Param Name='Reason' Value='print run'/></Params>", ref str_Url));
            Assert.Equal("print run", Param(str_Url, "Reason"));
            Assert.Equal("poster.png", Param(str_Url, "FileName"));
            string str_HelperUrl = null, str_Audit = null;
            DAMHelper ObjHelper = new DAMHelper(SessionID, UserID, TenantName, CurrentLanguage);
            // The helper's URL must point at the same ObjectID as the widget's URL. The audit text
            // must carry the asset id as Value='<id>'.
            Assert.Null(ObjHelper.PrepareDigitalAssetDownloadUrl(str_Asset, "Original", "", "", true, "", ref str_HelperUrl, ref str_Audit));
            Assert.Equal(Param(str_Url, "ObjectID"), Param(str_HelperUrl, "ObjectID"));
            Assert.Contains("Value='" + str_Asset + "'", str_Audit);
            DamCommon ObjCommon = new DamCommon(SessionID, UserID, TenantName, CurrentLanguage);
            // Local maps the returned URL to a file in the tenant's download folder, where the
            // original bytes must be found.
            string str_FileUrl = ObjCommon.GetDigitalAssetRenditonFile(str_Asset, "ORIGINAL");
            Assert.Equal("poster bytes", File.ReadAllText(Local(str_FileUrl)));
            // A thumbnail not made yet: its rendition holds no file, and the default thumbnail stands in.
            Welbeza.WebServices.DamStore.Instance.Update("ASSETRENDITION", Welbeza.WebServices.DamStore.Instance.Children("DIGITALASSET_CURRENTTHUMBNAILRENDITION", Convert.ToUInt64(str_Asset))[0],
                new System.Collections.Generic.Dictionary<string, string> { { "FILESYSTEM", "" } });
            // With the thumbnail rendition's FILESYSTEM cleared, the look-up must set
            // IsDefaultFileUsed.
            ObjCommon.GetDigitalAssetRenditonFile(str_Asset, "THUMBNAIL");
            Assert.True(ObjCommon.IsDefaultFileUsed);
            // GetFile takes a FILESYSTEM element that names the object and copies the file into
            // the HTTP download path under the asset's file name.
            XmlDocument obj_FileSystem = new XmlDocument { InnerXml = "<FILESYSTEM><FILE><OBJECTID>" + Param(str_Url, "ObjectID") + "</OBJECTID></FILE></FILESYSTEM>" };
            string str_Fetched = ObjWidget.GetFile(obj_FileSystem.DocumentElement);
            Assert.Equal(Welbeza.Solutions.ALSolutionCommon.GetHTTPDownloadFilePath(TenantName) + "poster.png", str_Fetched);
            Assert.Equal("poster bytes", File.ReadAllText(Local(str_Fetched)));
            // Two increments must leave DOWNLOADCOUNT at "2".
            Assert.Null(ObjCommon.IncrementDownloadCount(Ids(str_Asset)));
            Assert.Null(ObjCommon.IncrementDownloadCount(Ids(str_Asset)));
            Assert.Equal("2", Listed(str_Section, str_Asset, "DOWNLOADCOUNT"));
            // A widget's search file where another configuration, before this one, has the same filters.
            WidgetSearchFile.SaveWithCopyFirst(TenantName, ObjWidget.WidgetName, "Get_Asset_Rendition", "Get_Asset_Preview", "DAM_PreviewWidget");
            // Switching WidgetName makes the URL preparation use the DAM_PreviewWidget search file
            // just saved. The URL must still carry the new asset's own name.
            ObjWidget.WidgetName = "DAM_PreviewWidget";
            Assert.Null(ObjWidget.PrepareAssetReditionFileDownloadURLEx(NewAsset(str_Section, "print.png", "print bytes"), "", "Original", "<Params/>", ref str_Url));
            Assert.Equal("print.png", Param(str_Url, "FileName"));
        }

        [Fact]
        public void Job12_ConvertPresentationAndFetchFromOutbox()
        {
            // The conversion result must end in "deck.pdf". GetFileFromOutBox then copies it under
            // a unique name into the tenant download folder, and the URL must end in that name.
            // The bytes stay unchanged.
            string str_Asset = NewAsset(NewSection(), "deck.pptx", "slide bytes");
            string str_Converted = null, str_Url = null;
            Assert.Null(ObjWidget.ConvertPPTToPDF(str_Asset, ref str_Converted));
            Assert.EndsWith("deck.pdf", str_Converted);
            string str_Name = "deck_" + Guid.NewGuid().ToString("N") + ".pdf";
            Assert.Null(ObjWidget.GetFileFromOutBox(str_Converted, str_Name, ref str_Url));
            Assert.EndsWith("/" + str_Name, str_Url);
            Assert.Equal("slide bytes", File.ReadAllText(Welbeza.Solutions.ALSolutionCommon.GetDownloadFilePath(TenantName) + str_Name));
        }

        [Fact]
        public void Job13_VersionsCurrentRevisionAndDelete()
        {
            string str_Section = NewSection();
            // Uploading the same name to the same section with versioning on must return the same
            // asset id, so the second file becomes version 2 of that asset.
            string str_Asset = NewAsset(str_Section, "logo.png", "version one", true);
            Assert.Equal(str_Asset, NewAsset(str_Section, "logo.png", "version two", true));
            string str_Versions = null;
            Assert.Null(ObjWidget.GetAssetVersions(str_Asset, "", ref str_Versions));
            string str_Rev1 = Value(str_Versions, "//CONTENTREVISION[VERSIONNUMBER='1']/CONTENTREVISIONID");
            string str_Rev2 = Value(str_Versions, "//CONTENTREVISION[VERSIONNUMBER='2']/CONTENTREVISIONID");
            Assert.NotNull(str_Rev1);
            Assert.NotNull(str_Rev2);
            ContentRevision ObjRevision = new ContentRevision(SessionID, UserID, TenantName, CurrentLanguage);
            // Making revision 1 current must switch the original rendition back to the first
            // file's bytes.
            Assert.Null(ObjRevision.SetAsCurrentContentRevision(str_Asset, str_Rev1));
            Assert.Equal("version one", File.ReadAllText(Local(new DamCommon(SessionID, UserID, TenantName, CurrentLanguage).GetDigitalAssetRenditonFile(str_Asset, "ORIGINAL"))));
            Assert.Null(ObjRevision.DeleteContentRevision(str_Rev2));
            str_Versions = null;
            // With revision 1 passed as the second argument, no CONTENTREVISION is listed. With ""
            // passed, the first revision listed is revision 1, because revision 2 has been
            // deleted.
            Assert.Null(ObjWidget.GetAssetVersions(str_Asset, str_Rev1, ref str_Versions));
            Assert.Null(Value(str_Versions, "//CONTENTREVISION"));
            str_Versions = null;
            Assert.Null(ObjWidget.GetAssetVersions(str_Asset, "", ref str_Versions));
            Assert.Equal(str_Rev1, Value(str_Versions, "//CONTENTREVISIONID"));
        }

        /// <summary>
        /// Keeps only the text after the URL's last '/'. For example, ".../poster.png" becomes the
        /// tenant download folder plus "poster.png".
        /// </summary>
        private static string Local(string str_Url)
        {
            return Welbeza.Solutions.ALSolutionCommon.GetDownloadFilePath(TenantName) + str_Url.Substring(str_Url.LastIndexOf('/') + 1);
        }

        [Fact]
        public void Job14_RenditionsAndDynamicRendering()
        {
            // A Screen rendition is added from its own file. Its download URL must carry
            // "screen.jpg", and the asset's renditions must then number three, Screen among them.
            string str_Asset = NewAsset(NewSection(), "photo.jpg", "photo bytes");
            string str_Rendition = "<ASSETRENDITION><DIGITALASSETID>" + str_Asset + "</DIGITALASSETID><RENDITIONTYPE>Screen</RENDITIONTYPE><FILEPATH>"
                + TempFile("screen.jpg", "screen bytes") + "</FILEPATH></ASSETRENDITION>";
            Assert.Null(new DigitalAssetRendition(SessionID, UserID, TenantName, CurrentLanguage).ManageDigitalAssetRendition(str_Rendition, "CREATE"));
            string str_Url = null;
            Assert.Null(ObjWidget.PrepareAssetReditionFileDownloadURL(str_Asset, "", "Screen", ref str_Url));
            Assert.Equal("screen.jpg", Param(str_Url, "FileName"));
            string str_Renditions;
            Assert.Null(new DAMHelper(SessionID, UserID, TenantName, CurrentLanguage).GetAssetRenditions(str_Asset, out str_Renditions));
            Assert.Equal(3, new XmlDocument { InnerXml = str_Renditions }.SelectNodes("//CONTENTREVISION_RENDITION/ASSETRENDITION").Count);
            ContentRevision ObjRevision = new ContentRevision(SessionID, UserID, TenantName, CurrentLanguage);
            string str_Rendered, str_Copied = null;
            // The arguments 120 and 160 appear in the output name as "_160x120", with the
            // requested extension.
            Assert.Null(ObjRevision.DynamicRendering(Convert.ToUInt64(Param(str_Url, "ObjectID")), 120, 160, 72, "png", false, out str_Rendered));
            Assert.EndsWith("_160x120.png", str_Rendered);
            // CopyFile of the rendered file must still hold the Screen rendition's bytes.
            // Likewise, the overload that renders from a file path with an action list must keep
            // the input bytes.
            Assert.Null(ObjRevision.CopyFile(str_Rendered, "screen", "png", ref str_Copied));
            Assert.Equal("screen bytes", File.ReadAllText(str_Copied));
            Assert.Null(ObjRevision.DynamicRendering(TempFile("in.tif", "tif bytes"), 50, 50, 72, "jpg", true, "<ACTIONLIST/>", out str_Rendered));
            Assert.Equal("tif bytes", File.ReadAllText(str_Rendered));
        }

        [Fact]
        public void Job15_LinkUnlinkAndListLinkedAssets()
        {
            string str_Section = NewSection();
            // The asset str_B is deliberately named "m.png" so its NAME lookup is not confused
            // with the other names.
            string str_Source = NewAsset(str_Section, "a.png", "a"), str_B = NewAsset(str_Section, "m.png", "b"), str_C = NewAsset(str_Section, "c.png", "c"), str_D = NewAsset(str_Section, "d.png", "d");
            // The source is marked, three assets are linked, str_D is unlinked, and the source is
            // unmarked. The remaining links must outlive the unmarking, and the listing order is
            // expected to be source, then str_C, then str_B.
            Assert.Null(ObjWidget.MarkAsSourceAssetForLink(str_Source));
            Assert.Equal("1", Listed(str_Section, str_Source, "ISLINKSOURCE"));
            Assert.Null(ObjWidget.LinkAssets(Ids(str_B, str_C, str_D)));
            Assert.Null(ObjWidget.UnLinkAssets(Ids(str_D)));
            Assert.Null(ObjWidget.UnMarkAsSourceAssetForLink(str_Source));
            Assert.Equal("0", Listed(str_Section, str_Source, "ISLINKSOURCE"));
            string str_Linked = null;
            Assert.Null(ObjWidget.GetLinkedAssets(str_Source, LINKED_ASSETLIST_InputType.DIGITALASSETID, null, ref str_Linked));
            XmlNodeList lst_Ids = new XmlDocument { InnerXml = str_Linked }.SelectNodes("//DIGITALASSET/DIGITALASSETID");
            Assert.Equal(3, lst_Ids.Count);
            Assert.Equal(str_Source, lst_Ids[0].InnerText);
            Assert.Equal(str_C, lst_Ids[1].InnerText);
            Assert.Equal(str_B, lst_Ids[2].InnerText);
            Assert.Equal("m.png", Value(str_Linked, "//DIGITALASSET[DIGITALASSETID='" + str_B + "']/NAME"));
            str_Linked = null;
            // Links are expected to be visible from the linked side too: listing from str_B must
            // include the source.
            ObjWidget.GetLinkedAssets(str_B, LINKED_ASSETLIST_InputType.DIGITALASSETID, null, ref str_Linked);
            Assert.Contains("<DIGITALASSETID>" + str_Source + "</DIGITALASSETID>", str_Linked);
        }

        [Fact]
        public void Job16_ChildAssetsAndDisassociate()
        {
            string str_Section = NewSection();
            string str_Parent = NewAsset(str_Section, "book.indd", "layout"), str_Child = NewAsset(str_Section, "cover.jpg", "cover");
            string str_Versions = null;
            ObjWidget.GetAssetVersions(str_Parent, "", ref str_Versions);
            // The child relation hangs on the parent's revision, so that revision's id is read
            // from the version list first.
            string str_Revision = Value(str_Versions, "//CONTENTREVISIONID");
            // The cataloger records the files a layout places; no facade job does.
            Welbeza.WebServices.DamStore.Instance.Relate("CONTENTREVISION_CHILDASSET", "CONTENTREVISION", Convert.ToUInt64(str_Revision), "DIGITALASSET", Convert.ToUInt64(str_Child));
            // The search targets the CONTENTREVISION that is current for the parent asset, found
            // through DIGITALASSET_CURRENTREVISION. Through CONTENTREVISION_CHILDASSET, with
            // ApplyFilter 'No', it pulls each child's id and name.
            XmlDocument obj_Config = new XmlDocument();
            obj_Config.LoadXml("<Configuration><SearchTarget ObjectName='CONTENTREVISION' ObjectType='ENTITY'><SearchFilters><TargetObject ObjectName='CONTENTREVISION'/>"
                + "<RelatedFilter ObjectName='DIGITALASSET' NavigationPath='DIGITALASSET_CURRENTREVISION'><Filter Name='DIGITALASSETID' Operator='EQUALTO'><FilterValueList><FilterValue>"
                + str_Parent + "</FilterValue></FilterValueList></Filter></RelatedFilter></SearchFilters></SearchTarget><SearchFields><TargetObject ObjectName='CONTENTREVISION'><Column Name='CONTENTREVISIONID'/></TargetObject>"
                + "<RelatedEntities><RelatedEntity ObjectName='DIGITALASSET' NavigationPath='CONTENTREVISION_CHILDASSET' ApplyFilter='No'><Column Name='DIGITALASSETID'/><Column Name='NAME'/></RelatedEntity></RelatedEntities></SearchFields></Configuration>");
            string str_Children = null, str_Current = null;
            // The current revision id comes back alongside the children and must equal the
            // revision the child was related to.
            Assert.Null(ObjWidget.GetChildAssets(obj_Config.DocumentElement, str_Parent, ref str_Children, ref str_Current));
            Assert.Equal(str_Revision, str_Current);
            Assert.Equal("cover.jpg", Value(str_Children, "SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET[DIGITALASSETID='" + str_Child + "']/NAME"));
            // After disassociation the same search must return no DIGITALASSET at all.
            Assert.Null(ObjWidget.DissassociateChild(Ids(str_Child), str_Parent));
            str_Children = null;
            ObjWidget.GetChildAssets(obj_Config.DocumentElement, str_Parent, ref str_Children, ref str_Current);
            Assert.Null(Value(str_Children, "//DIGITALASSET"));
        }

        [Fact]
        public void Job17_SectionOfAnAssetAndItsConfiguration()
        {
            string str_Section = NewSection();
            string str_Asset = NewAsset(str_Section, "where.png", "png");
            string str_Found = null, str_Config = null;
            // Besides returning the asset's section id, GetSectionID sets Parent_SectionPath on
            // the widget. That path must start with the section's "Assets " name.
            Assert.Null(ObjWidget.GetSectionID(str_Asset, ref str_Found));
            Assert.Equal(str_Section, str_Found);
            Assert.StartsWith("Assets ", ObjWidget.Parent_SectionPath);
            // A widget in another session must still find the section's configuration, with the
            // same SECTIONID, for the asset.
            Assert.Null(new AssetWidget("302", UserID, TenantName, CurrentLanguage).GetSectionConfiguration(str_Section, str_Asset, ref str_Config));
            Assert.Equal(str_Section, Value(str_Config, "SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTIONID"));
        }
    }
}
