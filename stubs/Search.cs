// Stand-in for the platform's Search SOAP service proxy (ALSearchWS): runs searches on the in-process DAM store;
// nothing goes over a network.
namespace Welbeza.WebServices.ALSearchWS
{
    /// <summary>Search service proxy.</summary>
    public class Search
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }
        /// <summary>Call timeout the caller set; kept, not used.</summary>
        public int Timeout { get; set; }

        /// <summary>Runs a SEARCHCOLLECTION; the output's root is SEARCHOUTPUTXML. Null on success, else error XML.</summary>
        public string DoSearch(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, null, false, ref OutputXml);
        }

        /// <summary>Runs one SEARCH; the output's root is the target's collection. Null on success, else error XML.</summary>
        public string GetHierarchialData(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, null, true, ref OutputXml);
        }

        /// <summary>Runs a SEARCHCOLLECTION; the output's root is SEARCHOUTPUTXML. Null on success, else error XML.</summary>
        public string GetHierarchialDataEx(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, null, false, ref OutputXml);
        }
    }
}
