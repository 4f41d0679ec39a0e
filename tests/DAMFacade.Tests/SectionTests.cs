using System;
using System.IO;
using System.Linq;
using System.Xml;
using Welbeza.Solutions;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    public class SectionTests
    {
        private const string Editor = "2";

        private static string Unique(string str_Name)
        {
            return str_Name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static DAM_SectionFacad Facade(string str_User = "1")
        {
            return new DAM_SectionFacad("301", str_User, "T", "en-US");
        }

        private static string CreateSection(string str_Name, string str_Parent = null, string str_SortOrder = null)
        {
            string str_Xml = "<SECTION><NAME>" + str_Name + "</NAME>"
                + (str_Parent == null ? "" : "<PARENTSECTIONID>" + str_Parent + "</PARENTSECTIONID>")
                + (str_SortOrder == null ? "" : "<SORTORDER>" + str_SortOrder + "</SORTORDER>")
                + "<DESCRIPTION>about " + str_Name + "</DESCRIPTION></SECTION>";
            Assert.True(string.IsNullOrEmpty(Facade().ManageSection(ref str_Xml, "CREATE")));
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc.SelectSingleNode("//SECTIONID").InnerText;
        }

        private static string CreateAsset(string str_Section)
        {
            AssetWidget ObjWidget = new AssetWidget("301", "1", "T", "en-US");
            string str_Xml = "<DIGITALASSET><NAME>" + Unique("asset") + "</NAME><SECTIONID>" + str_Section + "</SECTIONID></DIGITALASSET>";
            Assert.True(string.IsNullOrEmpty(ObjWidget.CreateDigitalAsset(false, ref str_Xml)));
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc.SelectSingleNode("//DIGITALASSETID").InnerText;
        }

        private static string CreatePolicy(string str_UserRights)
        {
            string str_Xml = "<SECURITYPOLICY><POLICYNAME>" + Unique("policy") + "</POLICYNAME><ACCESSLIST>" + str_UserRights + "</ACCESSLIST></SECURITYPOLICY>";
            Assert.True(string.IsNullOrEmpty(new SecurityPolicy("301", "1", "T", "en-US").ManageSecurityPolicy(str_Xml, "CREATESP")));
            return Welbeza.WebServices.DamStore.Instance.Find("SECURITYPOLICY", p => str_Xml.Contains(p["POLICYNAME"])).Single().ToString();
        }

        private static string Access(string str_User, string str_Right)
        {
            return "<ACCESS><USERID>" + str_User + "</USERID><ACCESSRIGHT>" + str_Right + "</ACCESSRIGHT></ACCESS>";
        }

        private static XmlDocument Load(string str_Xml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc;
        }

        private static string[] Texts(XmlNode obj_Node, string str_XPath)
        {
            return obj_Node.SelectNodes(str_XPath).Cast<XmlNode>().Select(n => n.Value ?? n.InnerText).ToArray();
        }

        // Job 18: the tree expanded down to a section nested three deep, children in sort order, and its breadcrumb.
        [Fact]
        public void SectionHierarchyShowsThreeLevelsInSortOrderWithBreadCrumb()
        {
            string str_Root = Unique("Root"), str_Top = CreateSection(str_Root);
            string str_Second = CreateSection("B2", str_Top, "2");
            CreateSection("A1", str_Top, "1");
            string str_Third = CreateSection("Leaf", str_Second);
            DAMHelper ObjHelper = new DAMHelper("302", "1", "T", "en-US");

            string str_Tree = ObjHelper.GetSectionHierarchy(str_Third, true, true, null);

            XmlDocument obj_Tree = Load(str_Tree);
            XmlNode obj_Top = obj_Tree.SelectSingleNode("TreeNodes/TreeNode[@NodeData='Home']/TreeNode[@NodeData='" + str_Top + "']");
            Assert.Equal(new[] { "A1", "B2" }, Texts(obj_Top, "TreeNode/@Text"));
            Assert.Equal("Leaf", obj_Top.SelectSingleNode("TreeNode[@NodeData='" + str_Second + "']/TreeNode[@NodeData='" + str_Third + "']/@Text").Value);
            XmlDocument obj_Crumbs = Load(File.ReadAllText(ALSolutionCommon.GetTempPath("302") + "Assetlist_BreadCrumbControlInput.xml"));
            Assert.Equal(new[] { str_Root, "B2", "Leaf" }, Texts(obj_Crumbs, "//BreadCrumb/@Tooltip"));
        }

        // Job 19: create, modify, reorder and move sections, then read one back by a configured search.
        [Fact]
        public void SectionsAreCreatedModifiedReorderedMovedAndRead()
        {
            string str_Top = CreateSection(Unique("Top")), str_Other = CreateSection(Unique("Other"));
            string str_First = CreateSection("First", str_Top), str_Second = CreateSection("Second", str_Top);
            DAM_SectionFacad ObjSection = Facade();
            string str_Modify = "<SECTION><SECTIONID>" + str_Second + "</SECTIONID><NAME>Renamed</NAME></SECTION>";

            Assert.True(string.IsNullOrEmpty(ObjSection.ManageSection(ref str_Modify, "MODIFY")));
            Assert.True(string.IsNullOrEmpty(ObjSection.UpdateSortOrder("<SECTIONCOLLECTION><SECTION><SECTIONID>" + str_Second + "</SECTIONID></SECTION><SECTION><SECTIONID>" + str_First + "</SECTIONID></SECTION></SECTIONCOLLECTION>")));
            Assert.True(string.IsNullOrEmpty(ObjSection.MoveSection(str_Other, "<SECTION><SECTIONID>" + str_Second + "</SECTIONID></SECTION>")));

            XmlDocument obj_Config = Load("<Configuration><SEARCH><TARGETOBJECT>SECTION</TARGETOBJECT><TARGETENTITY><FILTERLIST><FILTER><EXPRESSION>SECTIONID</EXPRESSION><EXPRESSIONVALUE>" + str_Second + "</EXPRESSIONVALUE></FILTER></FILTERLIST></TARGETENTITY></SEARCH></Configuration>");
            XmlDocument obj_Info = new XmlDocument();
            Assert.True(string.IsNullOrEmpty(ObjSection.GetSectionInformation(obj_Config.DocumentElement, ref obj_Info)));
            XmlNode obj_Section = obj_Info.SelectSingleNode("SECTIONCOLLECTION/SECTION");
            Assert.Equal("1", obj_Section.SelectSingleNode("SORTORDER").InnerText);
            Assert.Equal(Welbeza.WebServices.DamStore.Instance.Get("SECTION", ulong.Parse(str_Other))["PATH"] + "\\Renamed", obj_Section.SelectSingleNode("PATH").InnerText);
        }

        // Job 20: rights come from the nearest policy up the hierarchy, per user; SetAccessRights at the asset level.
        [Fact]
        public void AccessRightsFollowThePolicyOfTheNearestSection()
        {
            string str_Top = CreateSection(Unique("Secured")), str_Child = CreateSection("Child", str_Top);
            string str_Asset = CreateAsset(str_Child);
            string str_Policy = CreatePolicy(Access(Editor, "READ") + Access(Editor, "WRITE"));
            string str_AssetPolicy = CreatePolicy(Access(Editor, "DELETE"));

            Assert.True(string.IsNullOrEmpty(Facade().SetAccessRights(str_Top, "1", str_Policy, "1")));
            Assert.True(string.IsNullOrEmpty(Facade().SetAccessRights(str_Child, "1", str_AssetPolicy, "2")));

            string str_Right = null;
            Assert.True(string.IsNullOrEmpty(Facade(Editor).GetMaxAccessRight(str_Child, ref str_Right)));
            Assert.Equal("WRITE", str_Right);
            bool b_Deleted;
            Facade(Editor).GetMaxAccessRightBySectionPath(Welbeza.WebServices.DamStore.Instance.Get("SECTION", ulong.Parse(str_Child))["PATH"], out str_Right, out b_Deleted);
            Assert.Equal("WRITE", str_Right);
            Assert.False(b_Deleted);
            bool b_Allowed;
            Facade(Editor).IsAccessAllowed(str_Top, "DELETE", out b_Allowed);
            Assert.False(b_Allowed);
            Assert.Equal("FULLCONTROL", Welbeza.WebServices.DamStore.Instance.AccessRight("SECTION", ulong.Parse(str_Top), "1"));
            Assert.Equal("DELETE", Welbeza.WebServices.DamStore.Instance.AccessRight("DIGITALASSET", ulong.Parse(str_Asset), Editor));
        }
    }
}
