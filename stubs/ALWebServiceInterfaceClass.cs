// Stand-in for the platform's outside-web-service interface: invokes a configured outside web service. The
// configuration (config/WebServices/{name}.xml) names the service, its method, the object type it takes and its
// input parameters (XPaths into the XML to publish). The outside service is a plain stand-in inside this file: it
// records each request it receives in the in-process store (a WSREQUEST) and answers from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using Welbeza.WebServices;

namespace Welbeza.ALWebServiceInterface
{
    /// <summary>Invokes configured outside web services.</summary>
    public class ALWebServiceInterfaceClass
    {
        private readonly string str_SessionID, str_UserID, str_TenantName, str_SolutionName;

        /// <summary>Configuration details of the last service invoked (its configuration XML).</summary>
        public string WSConfigDetails { get; private set; }
        /// <summary>Input parameters of the last call, by name: the values their XPaths found, joined by commas.</summary>
        public Dictionary<string, string> ListOfWSInputParams { get; private set; }
        /// <summary>Output parameters of the last call, by name (STATUS, RECEIPTID, ITEMCOUNT, MESSAGE).</summary>
        public Dictionary<string, string> ListOfWSOutputParams { get; private set; }
        /// <summary>Name of the last service invoked.</summary>
        public string WebServiceName { get; private set; }
        /// <summary>Method of the last service invoked.</summary>
        public string WebServiceMethodName { get; private set; }
        /// <summary>Object type the last call published.</summary>
        public string TargetObjectName { get; private set; }

        /// <summary>Creates the interface for one session.</summary>
        public ALWebServiceInterfaceClass(string SessionID, string UserID, string TenantName, string Language, string SolutionName)
        {
            str_SessionID = SessionID;
            str_UserID = UserID;
            str_TenantName = TenantName;
            str_SolutionName = SolutionName;
        }

        /// <summary>
        /// Calls the service that configuration WSConfigName describes with the parameters its XPaths take from InputXml.
        /// DataToBeSent is the request sent, WebServiceOutput the service's answer. Null on success, else error XML
        /// (no such configuration, input that is not XML, no answer).
        /// </summary>
        public string InvokeWebService(string WSConfigName, string InputXml, out string DataToBeSent, out string WebServiceOutput)
        {
            DataToBeSent = null;
            WebServiceOutput = null;
            string str_Path = Welbeza.Solutions.ALSolutionCommon.GetConfigurationXMLPath(str_TenantName, str_SolutionName, "WebServices", WSConfigName ?? "");
            if (string.IsNullOrEmpty(WSConfigName) || !File.Exists(str_Path))
                return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("WS_CONFIGNOTFOUND", "No web-service configuration " + WSConfigName + ".");
            try
            {
                XmlDocument obj_Config = new XmlDocument();
                obj_Config.Load(str_Path);
                XmlDocument obj_Input = new XmlDocument();
                obj_Input.LoadXml(InputXml);
                WSConfigDetails = obj_Config.DocumentElement.OuterXml;
                WebServiceName = obj_Config.SelectSingleNode("WEBSERVICECONFIGURATION/WEBSERVICENAME").InnerText.Trim();
                WebServiceMethodName = obj_Config.SelectSingleNode("WEBSERVICECONFIGURATION/METHODNAME").InnerText.Trim();
                TargetObjectName = obj_Config.SelectSingleNode("WEBSERVICECONFIGURATION/TARGETOBJECT").InnerText.Trim();
                ListOfWSInputParams = new Dictionary<string, string>();
                StringBuilder sb_Request = new StringBuilder("<").Append(WebServiceMethodName).Append('>');
                foreach (XmlElement obj_Param in obj_Config.SelectNodes("WEBSERVICECONFIGURATION/INPUTPARAMETERS/PARAMETER"))
                {
                    List<string> lst_Values = new List<string>();
                    foreach (XmlNode obj_Value in obj_Input.SelectNodes(obj_Param.GetAttribute("XPath")))
                        lst_Values.Add(obj_Value.InnerText.Trim());
                    string str_Value = string.Join(",", lst_Values);
                    ListOfWSInputParams[obj_Param.GetAttribute("Name")] = str_Value;
                    sb_Request.AppendFormat("<{0}>{1}</{0}>", obj_Param.GetAttribute("Name"), SecurityElement.Escape(str_Value));
                }
                sb_Request.Append("</").Append(WebServiceMethodName).Append('>');
                DataToBeSent = sb_Request.ToString();
                WebServiceOutput = OutsideService(WebServiceName, WebServiceMethodName, DataToBeSent);
                ListOfWSOutputParams = new Dictionary<string, string>();
                XmlDocument obj_Answer = new XmlDocument();
                obj_Answer.LoadXml(WebServiceOutput);
                foreach (XmlNode obj_Field in obj_Answer.DocumentElement.ChildNodes)
                    ListOfWSOutputParams[obj_Field.Name] = obj_Field.InnerText;
                return null;
            }
            catch (Exception ex)
            {
                return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("WS_INVOKEFAILED", ex.Message);
            }
        }

        /// <summary>
        /// The outside web service: records the request (a WSREQUEST of the store) and answers with its receipt, the
        /// number of items it took (the comma-separated values of its first parameter) and STATUS OK, or FAILED with a
        /// MESSAGE when that parameter is empty.
        /// </summary>
        private string OutsideService(string str_Service, string str_Method, string str_Request)
        {
            XmlDocument obj_Request = new XmlDocument();
            obj_Request.LoadXml(str_Request);
            XmlNode obj_First = obj_Request.DocumentElement.FirstChild;
            int i_Items = obj_First == null ? 0 : obj_First.InnerText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
            ulong ul_Receipt = DamStore.Instance.Create("WSREQUEST", new Dictionary<string, string>
            {
                { "WEBSERVICENAME", str_Service }, { "METHODNAME", str_Method }, { "REQUESTXML", str_Request }, { "ITEMCOUNT", i_Items.ToString() },
                { "USERID", str_UserID ?? "" }, { "SESSIONID", str_SessionID ?? "" }, { "RECEIVEDON", DateTime.Now.ToString("s") }
            });
            return i_Items == 0
                ? string.Format("<{0}Response><STATUS>FAILED</STATUS><RECEIPTID>{1}</RECEIPTID><ITEMCOUNT>0</ITEMCOUNT><MESSAGE>Nothing to take in {2}.</MESSAGE></{0}Response>", str_Method, ul_Receipt, obj_First == null ? str_Method : obj_First.Name)
                : string.Format("<{0}Response><STATUS>OK</STATUS><RECEIPTID>{1}</RECEIPTID><ITEMCOUNT>{2}</ITEMCOUNT><MESSAGE/></{0}Response>", str_Method, ul_Receipt, i_Items);
        }
    }
}
