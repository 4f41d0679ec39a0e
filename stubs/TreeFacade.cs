// Stand-in for the platform's TreeFacade: tree XML from a tree configuration and a search output, drawn through
// the tree XSLT (config/XSLT/TreeTransformation.xslt), and the formatted text of a tree node.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Tree building for the tree widgets.</summary>
    public class TreeFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public TreeFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Builds the tree of a configured tree: the Configuration[@Name=ConfigTreeName] node of the widget's
        /// TreeConfiguration file, whose SEARCH is run for the calling user and drawn as by PrepareTreeXml.
        /// TreeOutputXml receives &lt;Tree&gt;&lt;TreeNodes&gt;...&lt;/TreeNodes&gt;&lt;/Tree&gt;. Null on success, else error XML.
        /// </summary>
        public string GetTree(string SolutionName, string WidgetName, string ConfigTreeName, ref string TreeOutputXml)
        {
            string str_Path = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "TreeConfiguration");
            if (!File.Exists(str_Path))
                return ALSolutionCommon.PrepareErrorXML("TREECONFIGURATION_NOTFOUND", "No tree configuration at " + str_Path + ".");
            XmlDocument obj_Config = new XmlDocument();
            obj_Config.Load(str_Path);
            XmlNode obj_Tree = obj_Config.SelectSingleNode("TreeConfiguration/Configuration[@Name=" + ALXmlUtil.GetXpathValueString(ConfigTreeName) + "]");
            if (obj_Tree == null || obj_Tree.SelectSingleNode("SEARCH") == null)
                return ALSolutionCommon.PrepareErrorXML("TREECONFIGURATION_NOTFOUND", "No tree " + ConfigTreeName + " with a SEARCH is configured.");
            string str_Output = null;
            string str_Error = DamStore.Instance.Search(obj_Tree.SelectSingleNode("SEARCH").OuterXml, UserID, true, ref str_Output);
            if (!string.IsNullOrEmpty(str_Error))
                return str_Error;
            return PrepareTreeXml(obj_Tree.OuterXml, str_Output, ref TreeOutputXml);
        }

        /// <summary>
        /// The text of a tree node from a section of a search output. DataColumn names a field (NAME) or is a
        /// template in which each {FIELD} stands for that field's value (e.g. "{NAME} ({DESCRIPTION})"). A field
        /// that FieldConfigNode describes as Field[@Name][@DataType=DATE|NUMBER][@Format] is formatted in the
        /// caller's language. Empty when DataColumn is empty or names no field that has a value.
        /// </summary>
        public string GetFormattedDataColumnValue(string DataColumn, XmlNode FieldConfigNode, XmlNode SearchResultNode)
        {
            if (string.IsNullOrEmpty(DataColumn) || SearchResultNode == null)
                return "";
            string str_Template = DataColumn.IndexOf('{') < 0 ? "{" + DataColumn.Trim() + "}" : DataColumn;
            FieldWriter obj_Writer = new FieldWriter(this, FieldConfigNode, SearchResultNode);
            string str_Text = Regex.Replace(str_Template, @"\{([^{}]+)\}", new MatchEvaluator(obj_Writer.WriteField));
            return obj_Writer.Found ? str_Text.Trim() : "";
        }

        /// <summary>
        /// Called by TreeTransformation.xslt through the extension object: GetFormattedDataColumnValue for the
        /// node-sets the stylesheet holds (the AdditionalFieldInformation node, the SECTION node).
        /// </summary>
        public string FormatDataColumn(string DataColumn, XPathNodeIterator FieldConfig, XPathNodeIterator SearchResult)
        {
            return GetFormattedDataColumnValue(DataColumn, AsXmlNode(FieldConfig), AsXmlNode(SearchResult));
        }

        /// <summary>
        /// Draws the sections of a SECTIONCOLLECTION (each with its nested SECTION_SUBSECTION sections) as tree
        /// nodes through TreeTransformation.xslt, with the node text and tooltip columns of the tree configuration
        /// ConfigXml (DisplayLayout/Tree/DisplayNodes/TreeNode/TextDataColumn, ToolTipDataColumn). TreeXml receives
        /// &lt;Tree&gt;&lt;TreeNodes&gt;...&lt;/TreeNodes&gt;&lt;/Tree&gt;. Null on success, else error XML.
        /// </summary>
        public string PrepareTreeXml(string ConfigXml, string SearchOutputXml, ref string TreeXml)
        {
            try
            {
                XmlDocument obj_Config = new XmlDocument();
                obj_Config.LoadXml(ConfigXml);
                XmlNode obj_Tree = obj_Config.SelectSingleNode("descendant-or-self::Configuration[1]") ?? obj_Config.DocumentElement;
                XmlNode obj_Text = obj_Tree.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/TextDataColumn");
                XmlNode obj_ToolTip = obj_Tree.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/ToolTipDataColumn");
                XmlNode obj_Fields = obj_Tree.SelectSingleNode("DisplayLayout/Tree/AdditionalFieldInformation");
                XmlDocument obj_Input = new XmlDocument();
                obj_Input.LoadXml(SearchOutputXml);
                if (obj_Fields != null)
                    obj_Input.DocumentElement.AppendChild(obj_Input.ImportNode(obj_Fields, true));
                XsltArgumentList obj_Args = new XsltArgumentList();
                obj_Args.AddParam("ShowSectionAssetCount", "", "false");
                obj_Args.AddParam("TextDataColumnVaule", "", obj_Text == null ? "" : obj_Text.InnerText);
                obj_Args.AddParam("TooltipDataColumnValue", "", obj_ToolTip == null ? "" : obj_ToolTip.InnerText);
                obj_Args.AddParam("IsRootSectionTree", "", "1");
                obj_Args.AddExtensionObject("urn:Welbeza-CommonFacade", this);
                XslCompiledTransform obj_Xslt = new XslCompiledTransform();
                obj_Xslt.Load(ALSolutionCommon.GetXSLTPath(TenantName, SolutionName) + "TreeTransformation.xslt");
                StringWriter obj_Writer = new StringWriter(CultureInfo.InvariantCulture);
                using (XmlWriter obj_Xml = XmlWriter.Create(obj_Writer, obj_Xslt.OutputSettings))
                    obj_Xslt.Transform(obj_Input, obj_Args, obj_Xml);
                TreeXml = "<Tree>" + obj_Writer + "</Tree>";
                return null;
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML("TREEFAILED", ex.Message);
            }
        }

        private static XmlNode AsXmlNode(XPathNodeIterator obj_Nodes)
        {
            if (obj_Nodes == null || !obj_Nodes.MoveNext())
                return null;
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(obj_Nodes.Current.OuterXml);
            return obj_Doc.DocumentElement;
        }

        private string FormatValue(string str_Value, XmlElement obj_Format)
        {
            if (obj_Format == null)
                return str_Value;
            CultureInfo obj_Culture;
            try
            {
                obj_Culture = new CultureInfo(string.IsNullOrEmpty(CurrentLanguage) ? "" : CurrentLanguage);
            }
            catch (CultureNotFoundException)
            {
                obj_Culture = CultureInfo.InvariantCulture;
            }
            string str_Format = obj_Format.GetAttribute("Format");
            DateTime dt_Value;
            double d_Value;
            switch (obj_Format.GetAttribute("DataType").ToUpperInvariant())
            {
                case "DATE":
                    if (DateTime.TryParse(str_Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt_Value))
                        return dt_Value.ToString(str_Format.Length > 0 ? str_Format : "d", obj_Culture);
                    break;
                case "NUMBER":
                    if (double.TryParse(str_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d_Value))
                        return d_Value.ToString(str_Format.Length > 0 ? str_Format : "N0", obj_Culture);
                    break;
            }
            return str_Value;
        }

        /// <summary>
        /// Writes the value of each {FIELD} of a node text template from one search result, formatted as the field
        /// configuration says; notes whether any field had a value.
        /// </summary>
        private class FieldWriter
        {
            private readonly TreeFacade obj_Facade;
            private readonly XmlNode obj_FieldConfig, obj_SearchResult;

            /// <summary>Whether a field of the template had a value.</summary>
            public bool Found;

            /// <summary>Creates the writer for one search result.</summary>
            public FieldWriter(TreeFacade Facade, XmlNode FieldConfigNode, XmlNode SearchResultNode)
            {
                obj_Facade = Facade;
                obj_FieldConfig = FieldConfigNode;
                obj_SearchResult = SearchResultNode;
            }

            /// <summary>The formatted value of the field a {FIELD} match names; "" when it has none.</summary>
            public string WriteField(Match FieldMatch)
            {
                string str_Field = FieldMatch.Groups[1].Value.Trim();
                XmlNode obj_Value = obj_SearchResult.SelectSingleNode(str_Field);
                if (obj_Value == null || obj_Value.InnerText.Length == 0)
                    return "";
                Found = true;
                XmlElement obj_Format = obj_FieldConfig == null ? null
                    : (XmlElement)obj_FieldConfig.SelectSingleNode("Field[@Name=" + ALXmlUtil.GetXpathValueString(str_Field) + "]");
                return obj_Facade.FormatValue(obj_Value.InnerText, obj_Format);
            }
        }
    }
}
