// Stand-in for the platform's SearchConfiguration facade: builds a search request from a configuration node
// (handing on to the project's own Configuration.PrepareSearchInputXml) and runs searches on the in-process store.
using System.Xml;
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Search requests from configuration, run against the DAM store.</summary>
    public class SearchConfiguration : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public SearchConfiguration(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>Fills SearchInputDoc with the SEARCHCOLLECTION that the configuration node describes.</summary>
        public int PrepareSearchInputXml(XmlNode ConfigurationNode, XmlNode SelectedFiltersNode, XmlDocument SearchInputDoc)
        {
            return new Welbeza.Solutions.Facade.DAMFacade.Configuration(SessionID, UserID, TenantName, CurrentLanguage)
                .PrepareSearchInputXml(ConfigurationNode, SelectedFiltersNode, SearchInputDoc);
        }

        /// <summary>Runs a SEARCHCOLLECTION; the output's root is SEARCHOUTPUTXML. Null on success, else error XML.</summary>
        public string DoSearch(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, UserID, false, ref OutputXml);
        }

        /// <summary>Runs one SEARCH; the output's root is the target's collection. Null on success, else error XML.</summary>
        public string GetHierarchialData(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, UserID, true, ref OutputXml);
        }

        /// <summary>Runs a SEARCHCOLLECTION; the output's root is SEARCHOUTPUTXML. Null on success, else error XML.</summary>
        public string GetHierarchialDataEx(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, UserID, false, ref OutputXml);
        }
    }
}
