/*
 * Tests the section facade and its helpers against the shared store by building request XML with
 * string concatenation and reading new IDs back from the XML that create calls rewrite through
 * their ref argument. Each test builds its own sections, assets and security policies with names
 * made unique by a GUID suffix, so repeated runs do not collide on names. The tests then check
 * tree XML, breadcrumbs, sort order, moves and access rights. Some tests read files from
 * GetTempPath using the same first argument as the facade or helper that ran before the read, so
 * the producing call must come first.
 */
using System;
using System.IO;
using System.Xml;
using Welbeza.Solutions;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    public class SectionTests
    {
        /// <summary>
        /// User ID passed as the second constructor argument and as USERID in access lists; the
        /// setup calls run as user "1", so tests can compare the two users.
        /// </summary>
        private const string Editor = "2";

        private static string Unique(string str_Name)
        {
            // Appends the first eight of the 32 hex digits that the "N" format gives, e.g. "Root"
            // becomes "Root" plus eight hex digits; the result is inserted into XML and XPath
            // unescaped, so callers pass plain letters.
            return str_Name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static DAM_SectionFacad Facade(string str_User = "1")
        {
            // Every facade shares the first, third and fourth arguments; only the user varies
            // between callers.
            return new DAM_SectionFacad("301", str_User, "T", "en-US");
        }

        private static string CreateSection(string str_Name, string str_Parent = null, string str_SortOrder = null)
        {
            // Parent and sort order are left out entirely when null rather than sent empty; the
            // name goes in unescaped.
            string str_Xml = "<SECTION><NAME>" + str_Name + "</NAME>"
                + (str_Parent == null ? "" : "<PARENTSECTIONID>" + str_Parent + "</PARENTSECTIONID>")
                + (str_SortOrder == null ? "" : "<SORTORDER>" + str_SortOrder + "</SORTORDER>")
                + "<DESCRIPTION>about " + str_Name + "</DESCRIPTION></SECTION>";
            // An empty or null return means success; on success the call rewrites str_Xml, which
            // the next lines parse for the new SECTIONID.
            Assert.True(string.IsNullOrEmpty(Facade().ManageSection(ref str_Xml, "CREATE")));
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            // Takes the first SECTIONID anywhere in the returned XML and throws
            // NullReferenceException if none came back.
            return obj_Doc.SelectSingleNode("//SECTIONID").InnerText;
        }

        private static string CreateAsset(string str_Section)
        {
            // Assets are always created as user "1", whatever user the test later checks.
            AssetWidget ObjWidget = new AssetWidget("301", "1", "T", "en-US");
            string str_Xml = "<DIGITALASSET><NAME>" + Unique("asset") + "</NAME><SECTIONID>" + str_Section + "</SECTIONID></DIGITALASSET>";
            Assert.True(string.IsNullOrEmpty(ObjWidget.CreateDigitalAsset(false, ref str_Xml)));
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc.SelectSingleNode("//DIGITALASSETID").InnerText;
        }

        private static string CreatePolicy(string str_UserRights)
        {
            string str_Name = Unique("policy");
            string str_Xml = "<SECURITYPOLICY><POLICYNAME>" + str_Name + "</POLICYNAME><ACCESSLIST>" + str_UserRights + "</ACCESSLIST></SECURITYPOLICY>";
            Assert.True(string.IsNullOrEmpty(new SecurityPolicy("301", "1", "T", "en-US").ManageSecurityPolicy(str_Xml, "CREATESP")));
            // The policy name is unique, so Assert.Single fails on zero or several matches; the
            // single match's string form is what tests pass as the policy argument of
            // SetAccessRights.
            return Assert.Single(Welbeza.WebServices.DamStore.Instance.Find("SECURITYPOLICY", "POLICYNAME", str_Name)).ToString();
        }

        private static string Access(string str_User, string str_Right)
        {
            // One ACCESS element; callers concatenate several to grant more rights in a single
            // ACCESSLIST.
            return "<ACCESS><USERID>" + str_User + "</USERID><ACCESSRIGHT>" + str_Right + "</ACCESSRIGHT></ACCESS>";
        }

        private static XmlDocument Load(string str_Xml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc;
        }

        /// <summary>
        /// Returns texts in document order, which the sort-order assertions depend on.
        /// </summary>
        private static string[] Texts(XmlNode obj_Node, string str_XPath)
        {
            XmlNodeList lst_Nodes = obj_Node.SelectNodes(str_XPath);
            string[] arr_Texts = new string[lst_Nodes.Count];
            for (int i = 0; i < lst_Nodes.Count; i++)
                arr_Texts[i] = lst_Nodes[i].Value ?? lst_Nodes[i].InnerText;
            return arr_Texts;
        }

        private static XmlNode TreeConfig(string str_Name)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.Load(ALSolutionCommon.GetInstallationDir() + "config/DAM_AssetHierarchyWidget/TreeConfiguration.xml");
            // Picks the Configuration whose Name attribute matches; returns null when none does.
            return obj_Doc.SelectSingleNode("TreeConfiguration/Configuration[@Name='" + str_Name + "']");
        }

        // Job 18: the tree expanded down to a section nested three deep, children in sort order, and its breadcrumb.
        [Fact]
        public void SectionHierarchyShowsThreeLevelsInSortOrderWithBreadCrumb()
        {
            // B1 is created after A2 but given the lower sort order, so the assertion below proves
            // children follow SORTORDER, not creation order.
            string str_Root = Unique("Root"), str_Top = CreateSection(str_Root);
            string str_Second = CreateSection("A2", str_Top, "2");
            CreateSection("B1", str_Top, "1");
            string str_Third = CreateSection("Leaf", str_Second);
            DAMHelper ObjHelper = new DAMHelper("302", "1", "T", "en-US");

            string str_Tree = ObjHelper.GetSectionHierarchy(str_Third, true, true, null);

            XmlDocument obj_Tree = Load(str_Tree);
            // The tree starts at a Home node with top-level sections beneath it.
            XmlNode obj_Top = obj_Tree.SelectSingleNode("TreeNodes/TreeNode[@NodeData='Home']/TreeNode[@NodeData='" + str_Top + "']");
            Assert.Equal(new[] { "B1", "A2" }, Texts(obj_Top, "TreeNode/@Text"));
            Assert.Equal("Leaf", obj_Top.SelectSingleNode("TreeNode[@NodeData='" + str_Second + "']/TreeNode[@NodeData='" + str_Third + "']/@Text").Value);
            // The breadcrumb file lives in the temp path for "302", the same first argument as the
            // helper, and is written by the hierarchy call above.
            XmlDocument obj_Crumbs = Load(File.ReadAllText(ALSolutionCommon.GetTempPath("302") + "Assetlist_BreadCrumbControlInput.xml"));
            // Breadcrumb tooltips run from the top section down to the requested leaf.
            Assert.Equal(new[] { str_Root, "A2", "Leaf" }, Texts(obj_Crumbs, "//BreadCrumb/@Tooltip"));
        }

        // Job 19: create, modify, reorder and move sections, read one back by a configured search; no move under its own child.
        [Fact]
        public void SectionsAreCreatedModifiedReorderedMovedAndRead()
        {
            // Other is a second top-level section used as the move destination.
            string str_Top = CreateSection(Unique("Top")), str_Other = CreateSection(Unique("Other"));
            string str_First = CreateSection("First", str_Top), str_Second = CreateSection("Second", str_Top);
            DAM_SectionFacad ObjSection = Facade();
            string str_Modify = "<SECTION><SECTIONID>" + str_Second + "</SECTIONID><NAME>Renamed</NAME></SECTION>";

            // MODIFY with only SECTIONID and NAME renames the section.
            Assert.True(string.IsNullOrEmpty(ObjSection.ManageSection(ref str_Modify, "MODIFY")));
            Assert.True(string.IsNullOrEmpty(ObjSection.UpdateSortOrder("<SECTIONCOLLECTION><SECTION><SECTIONID>" + str_Second + "</SECTIONID></SECTION><SECTION><SECTIONID>" + str_First + "</SECTIONID></SECTION></SECTIONCOLLECTION>")));
            // The first argument is the new parent: after this call Second's path sits under
            // Other.
            Assert.True(string.IsNullOrEmpty(ObjSection.MoveSection(str_Other, "<SECTION><SECTIONID>" + str_Second + "</SECTIONID></SECTION>")));

            XmlDocument obj_Config = Load("<Configuration><SEARCH><TARGETOBJECT>SECTION</TARGETOBJECT><TARGETENTITY><FILTERLIST><FILTER><EXPRESSION>SECTIONID</EXPRESSION><EXPRESSIONVALUE>" + str_Second + "</EXPRESSIONVALUE></FILTER></FILTERLIST></TARGETENTITY></SEARCH></Configuration>");
            XmlDocument obj_Info = new XmlDocument();
            Assert.True(string.IsNullOrEmpty(ObjSection.GetSectionInformation(obj_Config.DocumentElement, ref obj_Info)));
            XmlNode obj_Section = obj_Info.SelectSingleNode("SECTIONCOLLECTION/SECTION");
            Assert.Equal("1", obj_Section.SelectSingleNode("SORTORDER").InnerText);
            // The expected path is Other's stored PATH, a backslash and the new name, so both the
            // rename and the move must have taken effect.
            Assert.Equal(Welbeza.WebServices.DamStore.Instance.Get("SECTION", ulong.Parse(str_Other))["PATH"] + "\\Renamed", obj_Section.SelectSingleNode("PATH").InnerText);

            // Moving Top under First, its own child, returns error XML instead of an empty string.
            string str_Error = ObjSection.MoveSection(str_First, "<SECTION><SECTIONID>" + str_Top + "</SECTIONID></SECTION>");
            Assert.Equal("SECTION_MOVEINTOITSELF", Load(str_Error).SelectSingleNode("//ERRORCODE").InnerText);
        }

        // Job 20: rights come from the nearest policy up the hierarchy, per user; SetAccessRights at the asset level.
        [Fact]
        public void AccessRightsFollowThePolicyOfTheNearestSection()
        {
            // Top holds Child, which holds the asset.
            string str_Top = CreateSection(Unique("Secured")), str_Child = CreateSection("Child", str_Top);
            string str_Asset = CreateAsset(str_Child);
            string str_Policy = CreatePolicy(Access(Editor, "READ") + Access(Editor, "WRITE"));
            string str_AssetPolicy = CreatePolicy(Access(Editor, "DELETE"));

            // The last arguments differ, "1" here and "2" for Child, with each call naming a
            // different policy.
            Assert.True(string.IsNullOrEmpty(Facade().SetAccessRights(str_Top, "1", str_Policy, "1")));
            Assert.True(string.IsNullOrEmpty(Facade().SetAccessRights(str_Child, "1", str_AssetPolicy, "2")));

            string str_Right = null;
            Assert.True(string.IsNullOrEmpty(Facade(Editor).GetMaxAccessRight(str_Child, ref str_Right)));
            // The editor gets WRITE, the highest right in Top's policy, even though the policy set
            // on Child grants DELETE.
            Assert.Equal("WRITE", str_Right);
            bool b_Deleted;
            // The same right is looked up by Child's stored PATH instead of its ID.
            Facade(Editor).GetMaxAccessRightBySectionPath(Welbeza.WebServices.DamStore.Instance.Get("SECTION", ulong.Parse(str_Child))["PATH"], out str_Right, out b_Deleted);
            Assert.Equal("WRITE", str_Right);
            Assert.False(b_Deleted);
            bool b_Allowed;
            Assert.True(string.IsNullOrEmpty(Facade(Editor).IsAccessAllowed(str_Top, "DELETE", out b_Allowed)));
            Assert.False(b_Allowed);
            // str_Right is reused by ref; user "1" gets FULLCONTROL on Top although Top's policy
            // lists only the editor.
            Assert.True(string.IsNullOrEmpty(Facade("1").GetMaxAccessRight(str_Top, ref str_Right)));
            Assert.Equal("FULLCONTROL", str_Right);
        }

        // Job 18: a section's sub-section tree, contents and descriptor, and the same tree from a fetched search output.
        [Fact]
        public void SubSectionTreeListsChildrenInSortOrderAndSavesTheDescriptor()
        {
            // Second is created before First with the higher sort order, so the tree order below
            // comes from SORTORDER.
            string str_Top = CreateSection(Unique("Parent"));
            CreateSection("Second", str_Top, "2");
            CreateSection("First", str_Top, "1");
            CreateAsset(str_Top);
            DAM_SectionFacad ObjSection = Facade();
            Assert.True(string.IsNullOrEmpty(ObjSection.SetSectionConfiguration(str_Top, "<DESCRIPTOR><FIELD Name='TITLE'/></DESCRIPTOR>", "0")));
            XmlNode obj_Config = TreeConfig("GetSubSectionTreeByID");
            // The configured search carries a $FILTERVALUE$ placeholder that is replaced with the
            // section ID.
            string str_Search = obj_Config.SelectSingleNode("SEARCH").OuterXml.Replace("$FILTERVALUE$", str_Top);
            // NSearchInputXML must be set before GenerateSubSectionTree, wrapped in
            // SEARCHCOLLECTION.
            ObjSection.NSearchInputXML = "<SEARCHCOLLECTION>" + str_Search + "</SEARCHCOLLECTION>";
            string str_Tree = null, str_Parent = null;

            Assert.True(string.IsNullOrEmpty(ObjSection.GenerateSubSectionTree(obj_Config, str_Top, ref str_Tree, ref str_Parent)));

            XmlDocument obj_Tree = Load(str_Tree);
            Assert.Equal(new[] { "First", "Second" }, Texts(obj_Tree, "TreeNodes/TreeNode/@Text"));
            // StartsWith is used because the parent's name is "Parent" plus the unique suffix.
            Assert.StartsWith("Parent", obj_Tree.SelectSingleNode("TreeNodes/ParentDetailsTreeNode/@Text").Value);
            Assert.Contains("TITLE", File.ReadAllText(ObjSection.GetSectionDescriptorXmlPath(str_Top)));
            Assert.Single(Load(File.ReadAllText(ALSolutionCommon.GetTempPath("301") + "SectionContentXML.xml")).SelectNodes("//DIGITALASSET"));
            string str_Output = null, str_ByConfig = null, str_ByNode = null;
            // Runs the same search separately so that both GetSubSectionTree overloads, string and
            // node, can be checked for the same output.
            new Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration("301", "1", "T", "en-US").GetHierarchialData(str_Search, ref str_Output);
            ObjSection.GetSubSectionTree(obj_Config.OuterXml, str_Output, ref str_ByConfig);
            ObjSection.GetSubSectionTree(obj_Config, str_Output, ref str_ByNode);
            Assert.Equal(new[] { "First", "Second" }, Texts(Load(str_ByConfig), "TreeNodes/TreeNode/@Text"));
            Assert.Equal(new[] { "First", "Second" }, Texts(Load(str_ByNode), "TreeNodes/TreeNode/@Text"));
            // "<Configuration>" is not well-formed XML; the call returns TREEFAILED error XML and
            // sets its ref output to null, clearing the earlier tree.
            Assert.Contains("<ERRORCODE>TREEFAILED</ERRORCODE>", ObjSection.GetSubSectionTree("<Configuration>", str_Output, ref str_ByConfig));
            Assert.Null(str_ByConfig);
        }

        // A section without sub-sections gives no tree, only its own details; the configured tree and root check.
        [Fact]
        public void LeafSectionGivesParentDetailsOnlyAndConfiguredTreeHoldsRoots()
        {
            string str_Name = Unique("Lonely"), str_Leaf = CreateSection(str_Name);
            DAM_SectionFacad ObjSection = Facade();
            // Section content is not fetched in this test.
            ObjSection.FetchSectionContent = false;
            XmlNode obj_Config = TreeConfig("GetSubSectionTreeByID");
            ObjSection.NSearchInputXML = "<SEARCHCOLLECTION>" + obj_Config.SelectSingleNode("SEARCH").OuterXml.Replace("$FILTERVALUE$", str_Leaf) + "</SEARCHCOLLECTION>";
            // str_Tree starts as "x" so the null check proves the call clears it when the section
            // has no sub-sections.
            string str_Tree = "x", str_Parent = null;
            ObjSection.GenerateSubSectionTree(obj_Config, str_Leaf, ref str_Tree, ref str_Parent);
            Assert.Null(str_Tree);
            Assert.Equal(str_Name, Load(str_Parent).SelectSingleNode("TreeNodes/ParentDetailsTreeNode/@Text").Value);

            // WidgetName is set before GenerateTreeInputXml, which looks up the named
            // configuration.
            ObjSection.WidgetName = "DAM_AssetHierarchyWidget";
            XmlDocument obj_Input = new XmlDocument();
            Assert.True(string.IsNullOrEmpty(ObjSection.GenerateTreeInputXml("GetSectionTreeDefault", ref obj_Input)));
            // The new top-level section must appear in the default tree.
            Assert.NotNull(obj_Input.SelectSingleNode("//TreeNode[@NodeData='" + str_Leaf + "']"));
            // True here because at least the section created above is a root.
            Assert.True(new DAMHelper("302", "1", "T", "en-US").IsRootSectionsAvilable());
            XmlDocument obj_Missing = new XmlDocument();
            // An unknown configuration name returns TREECONFIGURATION_NOTFOUND and sets the ref
            // document to null.
            Assert.Contains("TREECONFIGURATION_NOTFOUND", ObjSection.GenerateTreeInputXml("NoSuchTree", ref obj_Missing));
            Assert.Null(obj_Missing);
        }

        // The display customisation file changes the node text and adds its fields to the tree searches.
        [Fact]
        public void DisplayCustomisationFormatsNodeTextAndExtendsTheSearch()
        {
            string str_Top = CreateSection(Unique("Shown")), str_Child = CreateSection("Kid", str_Top);
            DAMHelper ObjHelper = new DAMHelper("303", "1", "T", "en-US");
            // The display file path must be set before GetSectionHierarchy for the node text to
            // change.
            ObjHelper.SectionTreeDisplayConfiguration = ALSolutionCommon.GetInstallationDir() + "config/DAM_AssetHierarchyWidget/SectionTreeDisplayConfiguration.xml";

            XmlDocument obj_Tree = Load(ObjHelper.GetSectionHierarchy(str_Child, false, false, null));

            // CreateSection stored the description "about Kid", so the text is NAME, " - " and
            // DESCRIPTION.
            Assert.Equal("Kid - about Kid", obj_Tree.SelectSingleNode("//TreeNode[@NodeData='" + str_Child + "']/@Text").Value);
            XmlNode obj_None = null;
            // The ref node is passed in as null, and the request is returned as a string.
            string str_Request = ObjHelper.UpdateTreeConfigurationForSectionDisplay_NSearch(ref obj_None,
                "<SEARCH><TARGETOBJECT>SECTION</TARGETOBJECT><TARGETENTITY><SELECTLIST/><RELATIONSHIP NAME='SECTION_SUBSECTION'><SELECTLIST/></RELATIONSHIP></TARGETENTITY></SEARCH>", "SubSection");
            // The display configuration adds DESCRIPTION then PATH to the sub-section
            // relationship's select list.
            Assert.Equal(new[] { "DESCRIPTION", "PATH" }, Texts(Load(str_Request), "//RELATIONSHIP/SELECTLIST/EXPRESSION/FIELDNAME"));
        }

        // Job 20 on result lists: the sections of assets with the caller's rights, only readable ones kept, and
        // READ on every ancestor.
        [Fact]
        public void ResultListsCarryRightsAndHideWhatTheUserCannotRead()
        {
            // Open and Closed are top-level sections; Inner sits under Closed and has no policy of
            // its own.
            string str_Open = CreateSection(Unique("Open")), str_Closed = CreateSection(Unique("Closed")), str_Inner = CreateSection("Inner", str_Closed);
            string str_OpenAsset = CreateAsset(str_Open), str_ClosedAsset = CreateAsset(str_Inner);
            // The policy names only user "1", so the editor has no entry on Closed.
            Assert.True(string.IsNullOrEmpty(Facade().SetAccessRights(str_Closed, "1", CreatePolicy(Access("1", "READ")), "3")));
            // The widget runs as the editor, with context "304".
            AssetWidget ObjWidget = new AssetWidget("304", Editor, "T", "en-US");
            string str_Ids = "<DIGITALASSETCOLLECTION><DIGITALASSET><DIGITALASSETID>" + str_OpenAsset + "</DIGITALASSETID></DIGITALASSET><DIGITALASSET><DIGITALASSETID>" + str_ClosedAsset + "</DIGITALASSETID></DIGITALASSET></DIGITALASSETCOLLECTION>";
            string str_Rights = null;

            Assert.True(string.IsNullOrEmpty(ObjWidget.GetMaxAccessRight("DIGITALASSET", str_Ids, ref str_Rights)));

            XmlDocument obj_Rights = Load(str_Rights);
            // With no policy up its hierarchy, Open gives the editor FULLCONTROL; Inner takes
            // Closed's policy and gives NONE.
            Assert.Equal("FULLCONTROL", obj_Rights.SelectSingleNode("//SECTION[SECTIONID='" + str_Open + "']/ACCESSRIGHT").InnerText);
            Assert.Equal("NONE", obj_Rights.SelectSingleNode("//SECTION[SECTIONID='" + str_Inner + "']/ACCESSRIGHT").InnerText);
            string str_Output = null;
            // The IN filter takes both asset IDs as "(a,b)", and the relationship adds each
            // asset's SECTIONID to the output.
            new Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration("304", Editor, "T", "en-US").GetHierarchialDataEx(
                "<SEARCH><TARGETOBJECT>DIGITALASSET</TARGETOBJECT><AUTHORIZATIONREQUIRED>TRUE</AUTHORIZATIONREQUIRED><TARGETENTITY><PRIVILEGENAME>READ</PRIVILEGENAME>"
                + "<FILTERLIST><FILTER><EXPRESSION>DIGITALASSETID</EXPRESSION><OPERATOR>IN</OPERATOR><EXPRESSIONVALUE>(" + str_OpenAsset + "," + str_ClosedAsset + ")</EXPRESSIONVALUE></FILTER></FILTERLIST>"
                + "<RELATIONSHIP NAME='SECTION_DIGITALASSET'><SELECTLIST><EXPRESSION><FIELDNAME>SECTIONID</FIELDNAME></EXPRESSION></SELECTLIST></RELATIONSHIP></TARGETENTITY></SEARCH>", ref str_Output);
            // Filters the output in place by ref, leaving only the asset the editor may read.
            Assert.True(string.IsNullOrEmpty(ObjWidget.GetAccesswiseDigitalAssetandCollections(ref str_Output, "DIGITALASSET")));
            Assert.Equal(new[] { str_OpenAsset }, Texts(Load(str_Output), "//DIGITALASSET/DIGITALASSETID"));
            bool b_Allowed;
            DAMHelper ObjHelper = new DAMHelper("304", Editor, "T", "en-US");
            // A null return means no error; the editor fails the READ check on the closed asset's
            // ancestors.
            Assert.Null(ObjHelper.CheckAccessOnParentSectionHierarchy(SectionContentType.IsAsset, str_ClosedAsset, null, out b_Allowed));
            Assert.False(b_Allowed);
            // User "1" is in Closed's policy, so the same check passes.
            Assert.Null(new DAMHelper("304", "1", "T", "en-US").CheckAccessOnParentSectionHierarchy(SectionContentType.IsAsset, str_ClosedAsset, null, out b_Allowed));
            Assert.True(b_Allowed);
        }
    }
}
