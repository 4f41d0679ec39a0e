// Stand-in for the platform's outside-web-service interface: invokes a configured outside web service. The
// outside service is a plain stand-in that records what it receives and answers from it.
using System.Collections.Generic;

namespace Welbeza.ALWebServiceInterface
{
    /// <summary>Invokes configured outside web services.</summary>
    public class ALWebServiceInterfaceClass
    {
        /// <summary>Configuration details of the last service invoked.</summary>
        public string WSConfigDetails { get; private set; }
        /// <summary>Input parameters of the last call.</summary>
        public Dictionary<string, string> ListOfWSInputParams { get; private set; }
        /// <summary>Output parameters of the last call.</summary>
        public Dictionary<string, string> ListOfWSOutputParams { get; private set; }
        /// <summary>Name of the last service invoked.</summary>
        public string WebServiceName { get; private set; }
        /// <summary>Method of the last service invoked.</summary>
        public string WebServiceMethodName { get; private set; }
        /// <summary>Object type the last call published.</summary>
        public string TargetObjectName { get; private set; }

        /// <summary>Creates the interface for one session.</summary>
        public ALWebServiceInterfaceClass(string SessionID, string UserID, string TenantName, string Language, string SolutionName) { }

        /// <summary>TODO</summary>
        public string InvokeWebService(string WSConfigName, string InputXml, out string DataToBeSent, out string WebServiceOutput)
        {
            throw new System.NotImplementedException();
        }
    }
}
