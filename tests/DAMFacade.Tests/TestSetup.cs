// The facade's stand-ins share one in-process store and one download folder: the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DAMFacade.Tests
{
    /// <summary>Search configuration files that a widget of its own reads.</summary>
    internal static class WidgetSearchFile
    {
        /// <summary>Saves, as the search file of ToWidget, the file of FromWidget with a copy of one configuration, under CopyID, before it.</summary>
        public static void SaveWithCopyFirst(string str_Tenant, string str_FromWidget, string str_ConfigID, string str_CopyID, string str_ToWidget)
        {
            System.Xml.XmlDocument obj_Config = new System.Xml.XmlDocument();
            obj_Config.Load(Welbeza.Solutions.ALSolutionCommon.GetConfigurationXMLPath(str_Tenant, null, str_FromWidget, "SearchConfiguration"));
            System.Xml.XmlElement obj_Other = (System.Xml.XmlElement)obj_Config.SelectSingleNode("//Configuration[@ID='" + str_ConfigID + "']").CloneNode(true);
            obj_Other.SetAttribute("ID", str_CopyID);
            obj_Config.DocumentElement.PrependChild(obj_Other);
            string str_Widget = Welbeza.Solutions.ALSolutionCommon.GetConfigurationXMLPath(str_Tenant, null, str_ToWidget, "SearchConfiguration");
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(str_Widget));
            obj_Config.Save(str_Widget);
        }
    }
}
