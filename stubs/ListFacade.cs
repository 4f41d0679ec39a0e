// Stand-in for the platform's ListFacade: list XML (List/Data/Group/Row/Column) from a list configuration and a search output.
using System;
using System.Text;
using System.Xml;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>List building for the list widgets.</summary>
    public class ListFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public ListFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Builds List XML from a list configuration (Configuration with SearchTarget/@ObjectName and
        /// DisplayLayout/List/DisplayColumns/TargetObject[@NavigationPath]/Column[@Name]) and the search output
        /// it was run with: List (the List node's attributes) / Columns / Column (the configured columns) and
        /// Data/Group/Row per found entity of the target type, with one Column[@Name] per configured column
        /// holding the entity's field, or the field of the entity reached through the TargetObject's
        /// NavigationPath ('/'-separated relationships); empty when there is none. Null on success, else error XML.
        /// </summary>
        public string PrepareListXml(string ListConfigXml, string SearchOutputXml, ref string ListXml)
        {
            XmlDocument obj_Config = new XmlDocument();
            obj_Config.LoadXml(ListConfigXml);
            XmlElement obj_List = (XmlElement)obj_Config.SelectSingleNode("Configuration/DisplayLayout/List");
            XmlElement obj_Target = (XmlElement)obj_Config.SelectSingleNode("Configuration/SearchTarget");
            if (obj_List == null || obj_Target == null)
                return ALSolutionCommon.PrepareErrorXML("LIST_INVALIDCONFIGURATION", "The list configuration has no SearchTarget or DisplayLayout/List.");
            XmlDocument obj_Output = new XmlDocument();
            XmlElement obj_Result = obj_Output.CreateElement("List");
            obj_Output.AppendChild(obj_Result);
            foreach (XmlAttribute obj_Attribute in obj_List.Attributes)
                obj_Result.SetAttribute(obj_Attribute.Name, obj_Attribute.Value);
            XmlElement obj_Columns = (XmlElement)obj_Result.AppendChild(obj_Output.CreateElement("Columns"));
            XmlNodeList lst_Columns = obj_List.SelectNodes("DisplayColumns/TargetObject/Column");
            foreach (XmlElement obj_Column in lst_Columns)
                obj_Columns.AppendChild(obj_Output.ImportNode(obj_Column, false));
            XmlElement obj_Group = (XmlElement)obj_Result.AppendChild(obj_Output.CreateElement("Data")).AppendChild(obj_Output.CreateElement("Group"));
            if (!string.IsNullOrEmpty(SearchOutputXml))
            {
                XmlDocument obj_Search = new XmlDocument();
                obj_Search.LoadXml(SearchOutputXml);
                string str_Type = obj_Target.GetAttribute("ObjectName");
                foreach (XmlNode obj_Entity in obj_Search.SelectNodes("//" + str_Type + "COLLECTION/" + str_Type))
                {
                    XmlElement obj_Row = (XmlElement)obj_Group.AppendChild(obj_Output.CreateElement("Row"));
                    foreach (XmlElement obj_Column in lst_Columns)
                    {
                        StringBuilder sb_Path = new StringBuilder();
                        foreach (string str_Rel in ((XmlElement)obj_Column.ParentNode).GetAttribute("NavigationPath").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                            sb_Path.Append(str_Rel.Trim()).Append("/*/");
                        XmlNode obj_Value = obj_Entity.SelectSingleNode(sb_Path + obj_Column.GetAttribute("Name"));
                        XmlElement obj_Cell = (XmlElement)obj_Row.AppendChild(obj_Output.CreateElement("Column"));
                        obj_Cell.SetAttribute("Name", obj_Column.GetAttribute("Name"));
                        obj_Cell.InnerText = obj_Value == null ? "" : obj_Value.InnerText;
                    }
                }
            }
            ListXml = obj_Output.OuterXml;
            return null;
        }
    }
}
