// Stand-in for the platform's DAM web-method processor plug-in: validates what is published and processes the
// outside service's answer.
using System.Collections.Generic;

namespace Welbeza.Solutions.Facade.WebMethodProcessorPlugin
{
    /// <summary>Validation and output processing of web-service publishing.</summary>
    public class DAM_WebMethodProcessorPlugin
    {
        /// <summary>SUCCESS or ERROR after ProcessWebServiceOutput.</summary>
        public string Status;
        /// <summary>What went wrong, when Status is ERROR.</summary>
        public string StatusString;

        /// <summary>Creates the plug-in for one session.</summary>
        public DAM_WebMethodProcessorPlugin(string SessionID, string UserID, string TenantName, string Language) { }

        /// <summary>TODO</summary>
        public string ValidateInputXML(string EventName, ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string ProcessWebServiceOutput(string EventName, string WSConfigDetails, Dictionary<string, string> InputParams, Dictionary<string, string> OutputParams)
        {
            throw new System.NotImplementedException();
        }
    }
}
