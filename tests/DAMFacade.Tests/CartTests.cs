/*
 * Exercises the DAM cart, section, collection, recycle-bin and e-mail facades, plus the asset
 * widget, against one backing store. Each test first builds its own sections, assets and
 * collections through the helpers, using GUID-suffixed names so that runs do not collide. The
 * tests then drive the facades and check the XML they return or write to temp files by reading it
 * with XPath. Every helper makes a new facade with the same session, user, tenant and language, so
 * any state a test checks across calls, such as cart contents, lives behind the facades and not in
 * the objects. Most facade calls report success as null or an empty string, and a malformed
 * request comes back as text containing an ERRORMESSAGE element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    /// <summary>Collections, the cart, paste/move from the cart, the recycle bin and e-mail (jobs 21-25).</summary>
    public class CartTests
    {
        /// <summary>
        /// These identity values are shared by every facade the helpers build. The user must stay
        /// numeric because the mail test parses it with ulong.Parse.
        /// </summary>
        private const string str_Session = "301", str_User = "2", str_Tenant = "T", str_Language = "en-US";

        private static DAM_CartFacade Cart() { return new DAM_CartFacade(str_Session, str_User, str_Tenant, str_Language); }
        private static DAM_SectionFacad Sections() { return new DAM_SectionFacad(str_Session, str_User, str_Tenant, str_Language); }
        private static DAM_CollectionFacade Collections() { return new DAM_CollectionFacade(str_Session, str_User, str_Tenant, str_Language); }
        /// <summary>
        /// The widget takes its user as a parameter so that a test can create assets and use a
        /// recycle bin as someone other than the default user.
        /// </summary>
        private static AssetWidget Widget(string str_Who) { return new AssetWidget(str_Session, str_Who, str_Tenant, str_Language); }
        private static DAM_RecycleBinFacade Bin(string str_Who) { return new DAM_RecycleBinFacade(str_Session, str_Who, str_Tenant, str_Language); }

        /// <summary>
        /// Wraps an ID in its type element, so Xml("SECTION", "5") gives
        /// &lt;SECTION&gt;&lt;SECTIONID&gt;5&lt;/SECTIONID&gt;&lt;/SECTION&gt;. Joining two results
        /// gives XML with no single root, which the tests use to provoke error replies.
        /// </summary>
        private static string Xml(string str_Type, string str_Id) { return "<" + str_Type + "><" + str_Type + "ID>" + str_Id + "</" + str_Type + "ID></" + str_Type + ">"; }
        /// <summary>
        /// Appends the first 8 hex digits of a GUID in N format. Unique("") is just those digits,
        /// so the tests put "a", "b" or "c" in front to fix the order in which names sort.
        /// </summary>
        private static string Unique(string str_Name) { return str_Name + Guid.NewGuid().ToString("N").Substring(0, 8); }

        private static string NewSection(string str_Name, string str_Parent = null)
        {
            // The name is concatenated unescaped, so it has to be XML-safe. The parent element is
            // left out entirely for a top-level section.
            string str_Xml = "<SECTION><NAME>" + str_Name + "</NAME>" + (str_Parent == null ? "" : "<PARENTSECTIONID>" + str_Parent + "</PARENTSECTIONID>") + "</SECTION>";
            // ManageSection writes the new SECTIONID back into the XML through the ref argument,
            // which is read on the following line.
            Assert.True(string.IsNullOrEmpty(Sections().ManageSection(ref str_Xml, "CREATE")));
            return Value(str_Xml, "//SECTIONID");
        }

        private static string NewAsset(string str_Name, string str_Section, string str_User_ = str_User)
        {
            // The temp file is named after the asset and contains only the name as text. A unique
            // name therefore also means a unique upload file.
            string str_File = Path.Combine(Path.GetTempPath(), str_Name + ".png");
            File.WriteAllText(str_File, str_Name);
            string str_Xml = "<DIGITALASSET><NAME>" + str_Name + "</NAME><SECTIONID>" + str_Section + "</SECTIONID><FILEPATH>" + str_File + "</FILEPATH></DIGITALASSET>";
            // The asset is created as the given user, which matters when a test later looks in
            // that user's recycle bin.
            Assert.True(string.IsNullOrEmpty(Widget(str_User_).CreateDigitalAsset(false, ref str_Xml)));
            return Value(str_Xml, "//DIGITALASSETID");
        }

        private static string NewCollection(string str_Name, string str_Section)
        {
            DAM_CollectionFacade ObjCollections = Collections();
            // The create call returns no ID. The following lines therefore find the collection by
            // name among its section's collections, which depends on that name being unique in the
            // section.
            Assert.Null(ObjCollections.ManageCollection("<COLLECTION><NAME>" + str_Name + "</NAME><SECTIONID>" + str_Section + "</SECTIONID></COLLECTION>", "CREATE"));
            string str_Output = null;
            Widget(str_User).GetSectionCollections(str_Section, AssetList_InputType.SECTIONID, ref str_Output);
            // The name is quoted with single quotes inside the XPath predicate, so a name that
            // contains an apostrophe would break the lookup.
            return Value(str_Output, "//COLLECTION[NAME='" + str_Name + "']/COLLECTIONID");
        }

        private static string Value(string str_Xml, string str_XPath)
        {
            List<string> lst_Values = Values(str_Xml, str_XPath);
            // Returns the first match in document order, or null when nothing matches.
            return lst_Values.Count == 0 ? null : lst_Values[0];
        }

        private static List<string> Values(string str_Xml, string str_XPath)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            List<string> lst_Values = new List<string>();
            // Values come back in document order, so tests that compare against a fixed array are
            // checking the order the facade produced.
            foreach (XmlNode obj_Node in obj_Doc.SelectNodes(str_XPath))
                lst_Values.Add(obj_Node.InnerText);
            return lst_Values;
        }

        private static List<string> Sorted(List<string> lst_Values)
        {
            // Sorts in place and returns the same list. It is used where a test checks which items
            // are present, not the order they came in.
            lst_Values.Sort();
            return lst_Values;
        }

        private static string SectionAssets(string str_Section)
        {
            string str_Output = null;
            Assert.Null(Widget(str_User).GetSectionAssets(str_Section, AssetList_InputType.SECTIONID, ref str_Output));
            return str_Output;
        }

        private static string CartFile(DAM_CartFacade ObjCart)
        {
            string str_Path = Path.Combine(Path.GetTempPath(), Unique("cart") + ".xml");
            // The cart is written sorted by NAME ascending. A fresh file name on each call means a
            // stale file from an earlier read is never picked up.
            Assert.Null(ObjCart.GetCartContentForDam(str_Path, "NAME", "ASC"));
            return File.ReadAllText(str_Path);
        }

        private static string RecycleBin(string str_User_ = str_User)
        {
            string str_Path = Path.Combine(Path.GetTempPath(), Unique("bin") + ".xml"), str_BinID = null;
            // The bin ID that comes back by ref is not used. The listing is for whichever user the
            // widget was built with.
            Assert.Null(Widget(str_User_).GetRecycleBinDamConent(str_Path, ref str_BinID));
            return File.ReadAllText(str_Path);
        }

        [Fact]
        public void Job21_CollectionIsFoundUnderItsSectionDescribedAndAddedToTheCart()
        {
            string str_SectionName = Unique("Lightboxes"), str_Name = Unique("Picks");
            string str_Section = NewSection(str_SectionName);
            string str_Collection = NewCollection(str_Name, str_Section);
            DAM_CollectionFacade ObjCollections = Collections();

            string str_Parent = null;
            // Besides returning the parent ID by ref, GetParentSectionID fills Parent_SectionPath.
            // For a top-level section that path is just the section's name.
            Assert.Null(ObjCollections.GetParentSectionID(str_Collection, ref str_Parent));
            Assert.Equal(str_Section, str_Parent);
            Assert.Equal(str_SectionName, ObjCollections.Parent_SectionPath);

            XmlDocument obj_Config = new XmlDocument();
            // Loads the Get_Collection search configuration shipped in the output directory and
            // points its filter at this collection. GetCollectionInformation returns "" rather
            // than null on success.
            obj_Config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config/DAM_AssetListWidget/SearchConfiguration.xml"));
            XmlNode obj_Node = obj_Config.SelectSingleNode("//Configuration[@ID='Get_Collection']");
            obj_Node.SelectSingleNode(".//FilterValue").InnerText = str_Collection;
            XmlDocument obj_Info = new XmlDocument();
            Assert.Equal("", ObjCollections.GetCollectionInformation(obj_Node, ref obj_Info));
            Assert.Equal(str_Name, obj_Info.SelectSingleNode("//COLLECTION/NAME").InnerText);

            Assert.Null(ObjCollections.AddCollectionToCart(Xml("COLLECTION", str_Collection)));
            // The rootless double request fails. The earlier single add has already succeeded, and
            // a separate facade instance confirms the cart still holds it.
            Assert.Contains("<ERRORMESSAGE>", ObjCollections.AddCollectionToCart(Xml("COLLECTION", str_Collection) + Xml("COLLECTION", str_Collection)));
            Assert.Contains(str_Collection, Values(CartFile(Cart()), "//COLLECTIONCOLLECTION/COLLECTION/COLLECTIONID"));
        }

        [Fact]
        public void Job21_CollectionAssetsAreListedSortedAndLeaveOnRemovalOrDeletion()
        {
            string str_Section = NewSection(Unique("Shoot"));
            string str_A = NewAsset("a" + Unique(""), str_Section), str_B = NewAsset("b" + Unique(""), str_Section), str_C = NewAsset("c" + Unique(""), str_Section);
            string str_Collection = NewCollection(Unique("Set"), str_Section);
            // The third argument is a comma-separated list of asset IDs. On success this call
            // returns "" rather than null.
            Assert.Equal("", Cart().CopyToCartForDam("", "", str_A + "," + str_B + "," + str_C));
            DAM_CollectionFacade ObjCollections = Collections();
            Assert.Null(ObjCollections.PasteFromCart_Collection(str_Collection, "<LIST>" + Xml("DIGITALASSET", str_A) + Xml("DIGITALASSET", str_B) + Xml("DIGITALASSET", str_C) + "</LIST>"));

            // Removes B from the collection only. B stays in its section.
            Assert.Null(ObjCollections.RemoveFromCollection(str_Collection, Xml("DIGITALASSET", str_B)));
            // Marking C for deletion drops it from the section listing. The following rootless
            // request fails, so A is left untouched.
            Assert.Null(ObjCollections.MarkAssetsForDeletion(Xml("DIGITALASSET", str_C)));
            Assert.Contains("<ERRORMESSAGE>", ObjCollections.MarkAssetsForDeletion(Xml("DIGITALASSET", str_A) + Xml("DIGITALASSET", str_A)));
            Assert.DoesNotContain(str_C, Values(SectionAssets(str_Section), "//DIGITALASSETID"));

            string str_Path = Path.Combine(Path.GetTempPath(), Unique("col") + ".xml");
            // The sort order has to be set before the read. With one asset left, the call must
            // simply succeed with it.
            ObjCollections.SortArguments.SortOrder = "desc";
            Assert.Null(ObjCollections.GetCollectionContents(str_Collection, AssetList_InputType.ID, str_Path, null, AssetList_ContentType.AssetsOnly));
            // Only A remains: B was removed and C was marked for deletion. The XPath is relative
            // to the document, so it also checks that the root is SEARCHOUTPUTXML.
            Assert.Equal(new[] { str_A }, Values(File.ReadAllText(str_Path), "SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID"));
        }

        [Fact]
        public void Job22_CartHoldsWhatIsCopiedCountsItAndLetsItGo()
        {
            string str_Section = NewSection(Unique("Cart"));
            string str_A = NewAsset("a" + Unique(""), str_Section), str_B = NewAsset("b" + Unique(""), str_Section);
            DAM_CartFacade ObjCart = Cart();
            // Cart contents persist for this user across tests, so the cart is emptied first to
            // make the counts exact.
            Assert.Null(ObjCart.ClearAllFromCartForDam());
            // Adds through three routes: the ID list, the widget's XML, and a CARTCONTENT request
            // carrying CART_SECTIONS.
            Assert.Equal("", ObjCart.CopyToCartForDam("", "", str_A));
            Assert.Null(Widget(str_User).AddAssetsToCart(Xml("DIGITALASSET", str_B)));
            Assert.Equal("", ObjCart.CopyToCart("<CARTCONTENT><CART_SECTIONS>" + Xml("SECTION", str_Section) + "</CART_SECTIONS></CARTCONTENT>"));

            string str_CartID = null, str_Count = null;
            Assert.Null(ObjCart.GetCartID(ref str_CartID));
            string str_Content = CartFile(ObjCart);
            // Reading the cart content fills the CartID property, which must match the ID from
            // GetCartID.
            Assert.Equal(str_CartID, ObjCart.CartID);
            Assert.Equal(new[] { str_A, str_B }, Values(str_Content, "//DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID"));
            Assert.Equal(new[] { str_Section }, Values(str_Content, "//SECTIONCOLLECTION/SECTION/SECTIONID"));
            Assert.Null(ObjCart.GetCartContentCountForDam(ref str_Count));
            // The count is 3: two assets plus one section, returned as a string.
            Assert.Equal("3", str_Count);

            XmlDocument obj_Config = new XmlDocument();
            // A hand-built search that selects assets related to this cart ID, sorted by NAME
            // descending. That is why the expected order below is B before A.
            obj_Config.LoadXml("<Configuration><SearchTarget ObjectName=\"DIGITALASSET\" ObjectType=\"ENTITY\" SortColumn=\"NAME\" SortOrder=\"DESC\"><SearchFilters><TargetObject NavigationPath=\"\"/>"
                + "<RelatedFilter ObjectName=\"CART\" NavigationPath=\"DIGITALASSET.CART_DIGITALASSET\"><Filter Name=\"CARTID\" Operator=\"EQUALTO\"><FilterValueList><FilterValue>" + str_CartID
                + "</FilterValue></FilterValueList></Filter></RelatedFilter></SearchFilters></SearchTarget><SearchFields/></Configuration>");
            string str_Output = null;
            Assert.Null(ObjCart.GetCartContent(obj_Config.DocumentElement, ref str_Output));
            Assert.Equal(new[] { str_B, str_A }, Values(str_Output, "//DIGITALASSET/DIGITALASSETID"));

            // Removes the section and A together. The union XPath on the next line then finds only
            // B.
            Assert.Null(ObjCart.ClearFromCartForDam(str_Section, "", str_A));
            Assert.Equal(new[] { str_B }, Values(CartFile(ObjCart), "//DIGITALASSETID|//SECTIONID"));
            Assert.Null(ObjCart.ClearFromCart("<CARTCONTENT><CART_DIGITALASSET>" + Xml("DIGITALASSET", str_B) + "</CART_DIGITALASSET></CARTCONTENT>"));
            Assert.Null(ObjCart.GetCartContentCountForDam(ref str_Count));
            Assert.Equal("0", str_Count);
        }

        [Fact]
        public void Job23_PasteCopiesCartIntoSectionOrCollectionAndMoveEmptiesTheCart()
        {
            string str_From = NewSection(Unique("From")), str_Copy = NewSection(Unique("Copy")), str_Move = NewSection(Unique("Move"));
            string str_NameA = Unique("a"), str_NameB = Unique("b");
            string str_A = NewAsset(str_NameA, str_From), str_B = NewAsset(str_NameB, str_From);
            DAM_CartFacade ObjCart = Cart();
            Assert.Null(ObjCart.ClearAllFromCartForDam());
            Assert.Equal("", ObjCart.CopyToCartForDam("", "", str_A + "," + str_B));
            DAM_SectionFacad ObjSections = Sections();

            // Pasting copies the assets: the copies keep the names but get new IDs, which is why
            // A's ID is absent from the target section.
            Assert.Null(ObjSections.PasteFromCart(str_Copy));
            string str_Copied = SectionAssets(str_Copy);
            Assert.Equal(new[] { str_NameA, str_NameB }, Sorted(Values(str_Copied, "//DIGITALASSET/NAME")));
            Assert.DoesNotContain(str_A, Values(str_Copied, "//DIGITALASSETID"));

            string str_Collection = NewCollection(Unique("Box"), str_Copy), str_Assets = null;
            DAM_CollectionFacade ObjCollections = Collections();
            // With no list given, the whole cart is pasted. The collection then holds the original
            // asset IDs, not copies.
            Assert.Null(ObjCollections.PasteFromCart_Collection(str_Collection));
            Assert.Null(ObjCollections.GetCollectionAssets(str_Collection, AssetList_InputType.ID, ref str_Assets));
            Assert.Equal(new[] { str_A, str_B }, Sorted(Values(str_Assets, "//DIGITALASSETID")));

            int i_Left;
            // A move keeps the original IDs and leaves the source section empty. The out value
            // reports 0 items left.
            Assert.Null(ObjSections.MoveFromCart(str_Move, out i_Left));
            Assert.Equal(0, i_Left);
            Assert.Equal(new[] { str_A, str_B }, Sorted(Values(SectionAssets(str_Move), "//DIGITALASSETID")));
            Assert.Empty(Values(SectionAssets(str_From), "//DIGITALASSETID"));
        }

        [Fact]
        public void Job23_SelectionIntoOwnTreeIsCutDownWhenValidatedAndMovedPartlyOtherwise()
        {
            string str_Top = NewSection(Unique("Top")), str_Target = NewSection(Unique("Target"));
            string str_Sub = NewSection(Unique("Sub"), str_Top), str_Asset = NewAsset(Unique("x"), str_Target);
            DAM_CartFacade ObjCart = Cart();
            Assert.Null(ObjCart.ClearAllFromCartForDam());
            // The cart holds section Top and one asset. Sub, the target of the paste, is a child
            // of Top.
            Assert.Equal("", ObjCart.CopyToCartForDam(str_Top, "", str_Asset));
            DAM_SectionFacad ObjSections = Sections();
            string str_Selected = "<CARTCONTENT>" + Xml("SECTION", str_Top) + Xml("DIGITALASSET", str_Asset) + "</CARTCONTENT>";
            bool b_Partial = false;
            int i_Left;

            // With validation on, pasting Top into its own subsection is refused. The result
            // contains PARTIALCOPYMOVE, b_Partial is set, and the selection is cut down by ref to
            // the asset alone. Nothing is pasted.
            Assert.Contains("PARTIALCOPYMOVE", ObjSections.PasteFromCart(str_Sub, ref str_Selected, true, ref b_Partial));
            Assert.True(b_Partial);
            Assert.Equal(new[] { str_Asset }, Values(str_Selected, "//DIGITALASSETID|//SECTIONID"));
            Assert.Empty(Values(SectionAssets(str_Sub), "//DIGITALASSETID"));

            // The selection is rebuilt because the previous call rewrote it through the ref
            // argument.
            str_Selected = "<CARTCONTENT>" + Xml("SECTION", str_Top) + Xml("DIGITALASSET", str_Asset) + "</CARTCONTENT>";
            // Without validation the move goes ahead partly: the asset lands in Sub, and one item
            // is reported left, which is consistent with Top staying behind.
            Assert.Null(ObjSections.MoveFromCart(str_Sub, ref str_Selected, false, ref b_Partial, out i_Left));
            Assert.Equal(1, i_Left);
            Assert.Equal(new[] { str_Asset }, Values(SectionAssets(str_Sub), "//DIGITALASSETID"));
        }

        [Fact]
        public void Job24_RecycleBinListsRestoresAndDeletesForGood()
        {
            string str_Section = NewSection(Unique("Bin")), str_Sub = NewSection(Unique("BinSub"), str_Section);
            string str_Asset = NewAsset(Unique("gone"), str_Section), str_Collection = NewCollection(Unique("BinBox"), str_Section);
            DAM_SectionFacad ObjSections = Sections();
            DAM_CollectionFacade ObjCollections = Collections();
            // Section calls report success as null or empty, while collection calls return null.
            Assert.True(string.IsNullOrEmpty(ObjSections.MarkSectionForDeletion(Xml("SECTION", str_Sub))));
            Assert.Null(ObjCollections.MarkCollectionForDeletion(Xml("COLLECTION", str_Collection)));
            Assert.Null(ObjCollections.MarkAssetsForDeletion(Xml("DIGITALASSET", str_Asset)));

            string str_Bin = RecycleBin();
            Assert.Contains(str_Sub, Values(str_Bin, "//RECYCLEBIN_SECTION/SECTION/SECTIONID"));
            Assert.Contains(str_Collection, Values(str_Bin, "//RECYCLEBIN_COLLECTION/COLLECTION/COLLECTIONID"));
            Assert.Contains(str_Asset, Values(str_Bin, "//RECYCLEBIN_DIGITALASSET/DIGITALASSET/DIGITALASSETID"));

            DAM_RecycleBinFacade ObjBin = Bin(str_User);
            // Items are named as TYPE_ID and joined with '#'. DeleteDAMContents on the next line
            // takes the same form and removes the item for good.
            Assert.Null(ObjBin.RestoreDAMRecycleBinContents("SECTION_" + str_Sub + "#COLLECTION_" + str_Collection));
            Assert.Null(ObjBin.DeleteDAMContents("DIGITALASSET_" + str_Asset));
            str_Bin = RecycleBin();
            Assert.DoesNotContain(str_Sub, Values(str_Bin, "//SECTIONID"));
            Assert.DoesNotContain(str_Collection, Values(str_Bin, "//COLLECTIONID"));
            Assert.DoesNotContain(str_Asset, Values(str_Bin, "//DIGITALASSETID"));
            // The permanently deleted asset does not reappear in its section. The restored
            // collection is back under its original parent.
            Assert.Empty(Values(SectionAssets(str_Section), "//DIGITALASSETID"));
            string str_Parent = null;
            Assert.Null(ObjCollections.GetParentSectionID(str_Collection, ref str_Parent));
            Assert.Equal(str_Section, str_Parent);
        }

        [Fact]
        public void Job24_SectionsAndCollectionsComeBackOrGoForGoodAndTheBinEmpties()
        {
            // A second user, so that marking and emptying affect only that user's own bin.
            const string str_Other = "27";
            string str_Section = NewSection(Unique("Keep")), str_Collection = NewCollection(Unique("KeepBox"), str_Section);
            DAM_SectionFacad ObjSections = Sections();
            DAM_CollectionFacade ObjCollections = Collections();
            string str_SectionXml = Xml("SECTION", str_Section), str_CollectionXml = Xml("COLLECTION", str_Collection);
            // Marking and restoring both the section and the collection leaves neither of them in
            // the bin.
            Assert.True(string.IsNullOrEmpty(ObjSections.MarkSectionForDeletion(str_SectionXml)));
            Assert.True(string.IsNullOrEmpty(ObjSections.RestoreSection(str_SectionXml)));
            Assert.Null(ObjCollections.MarkCollectionForDeletion(str_CollectionXml));
            Assert.True(string.IsNullOrEmpty(ObjCollections.RestoreCollection(str_CollectionXml)));
            Assert.DoesNotContain(str_Section, Values(RecycleBin(), "//SECTIONID"));
            // Two collections named without an enclosing element: the service cannot read the request.
            Assert.Contains("<ERRORMESSAGE>", ObjCollections.MarkCollectionForDeletion(str_CollectionXml + str_CollectionXml));
            Assert.Contains("<ERRORMESSAGE>", ObjCollections.DeleteCollection(str_CollectionXml + str_CollectionXml));
            // Deleting for good succeeds for a single collection, after which a restore reports
            // NOTFOUND. The section is then checked the same way.
            Assert.Null(ObjCollections.DeleteCollection(str_CollectionXml));
            Assert.Contains("NOTFOUND", ObjCollections.RestoreCollection(str_CollectionXml));
            Assert.True(string.IsNullOrEmpty(ObjSections.DeleteSection(str_SectionXml)));
            Assert.Contains("NOTFOUND", ObjSections.RestoreSection(str_SectionXml));

            // The asset belongs to the other user and sits in a new section made by the default
            // user.
            string str_Mine = NewAsset(Unique("mine"), NewSection(Unique("Own")), str_Other);
            AssetWidget ObjWidget = Widget(str_Other);
            Assert.Null(ObjWidget.MarkAssetsForDeletion(Xml("DIGITALASSET", str_Mine)));
            Assert.Contains(str_Mine, Values(RecycleBin(str_Other), "//DIGITALASSETID"));
            Assert.Null(Bin(str_Other).EmptyRecycleBin());
            Assert.DoesNotContain(str_Mine, Values(RecycleBin(str_Other), "//DIGITALASSETID"));
        }

        [Fact]
        public void Job25_EmailGetsTheCartAssetsAndTheSendersMailRecord()
        {
            string str_Section = NewSection(Unique("Mail"));
            string str_A = NewAsset("a" + Unique(""), str_Section), str_B = NewAsset("b" + Unique(""), str_Section);
            DAM_CartFacade ObjCart = Cart();
            Assert.Null(ObjCart.ClearAllFromCartForDam());
            // The cart holds a section and two assets, but only the assets appear in the e-mail
            // content, in descending name order.
            Assert.Equal("", ObjCart.CopyToCartForDam(str_Section, "", str_A + "," + str_B));
            DAM_EmailFacade ObjMail = new DAM_EmailFacade(str_Session, str_User, str_Tenant, str_Language);
            ObjMail.SortArguments.SortOrder = "desc";
            string str_Path = Path.Combine(Path.GetTempPath(), Unique("mail") + ".xml");
            Assert.Null(ObjMail.GetCartContentForEmail(str_Path));
            string str_Content = File.ReadAllText(str_Path);
            Assert.Equal(new[] { str_B, str_A }, Values(str_Content, "//DIGITALASSET/DIGITALASSETID"));
            Assert.Empty(Values(str_Content, "//SECTION"));

            // No job of the facade sends mail: the sent-mail record is made here, as the mail service would.
            string str_Subject = Unique("Files for you");
            // Create returns the new record's ID. Relate then links the default user to it.
            ulong ul_Mail = Welbeza.WebServices.DamStore.Instance.Create("DAMUSER_EMAIL", new Dictionary<string, string> { { "SUBJECT", str_Subject } });
            Welbeza.WebServices.DamStore.Instance.Relate("USER_DAMUSER_EMAIL", "USER", ulong.Parse(str_User), "DAMUSER_EMAIL", ul_Mail);
            // A second mail for the same user. The single-record assertion below shows that only
            // the requested mail is returned.
            ulong ul_Other = Welbeza.WebServices.DamStore.Instance.Create("DAMUSER_EMAIL", new Dictionary<string, string> { { "SUBJECT", "Another mail" } });
            Welbeza.WebServices.DamStore.Instance.Relate("USER_DAMUSER_EMAIL", "USER", ulong.Parse(str_User), "DAMUSER_EMAIL", ul_Other);
            string str_Info = null;
            Assert.Null(ObjMail.GetDAMEmailInfo(str_User, ul_Mail.ToString(), ref str_Info));
            Assert.Equal(str_Subject, Value(str_Info, "//USER[USERID='" + str_User + "']/USER_DAMUSER_EMAIL/DAMUSER_EMAIL[DAMUSER_EMAILID='" + ul_Mail + "']/SUBJECT"));
            Assert.Single(Values(str_Info, "//DAMUSER_EMAIL"));
            // User "1" has no related mail records, so no USER element comes back.
            Assert.Null(ObjMail.GetDAMEmailInfo("1", ul_Mail.ToString(), ref str_Info));
            Assert.Empty(Values(str_Info, "//USER"));

            // A widget's search file where another configuration, before this one, has the same filters.
            WidgetSearchFile.SaveWithCopyFirst(str_Tenant, null, "Get_Dam_EmailInfo", "Get_Dam_SentMails", "DAM_MailWidget");
            // From here the facade reads the widget's search file. The result must still be just
            // this mail's subject, unaffected by the earlier configuration with the same filters.
            ObjMail.WidgetName = "DAM_MailWidget";
            Assert.Null(ObjMail.GetDAMEmailInfo(str_User, ul_Mail.ToString(), ref str_Info));
            Assert.Equal(new List<string> { str_Subject }, Values(str_Info, "//USER[USERID='" + str_User + "']/USER_DAMUSER_EMAIL/DAMUSER_EMAIL/SUBJECT"));
        }
    }
}
