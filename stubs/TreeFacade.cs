// Stand-in for the platform's TreeFacade: tree XML from a tree configuration and a search output.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Tree building for the tree widgets.</summary>
    public class TreeFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public TreeFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string GetTree(string SolutionName, string WidgetName, string ConfigTreeName, ref string TreeOutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetFormattedDataColumnValue(string DataColumn, System.Xml.XmlNode FieldConfigNode, System.Xml.XmlNode SearchResultNode)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string PrepareTreeXml(string ConfigXml, string SearchOutputXml, ref string TreeXml)
        {
            throw new System.NotImplementedException();
        }
    }
}
