// Stand-in for the platform's ListFacade: list XML (List/Data/Group/Row/Column) from a list configuration and a search output.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>List building for the list widgets.</summary>
    public class ListFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public ListFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string PrepareListXml(string ListConfigXml, string SearchOutputXml, ref string ListXml)
        {
            throw new System.NotImplementedException();
        }
    }
}
