/*
 * Runs a publish request for digital assets. It fills a named search configuration with request
 * values, sends the search result to an external web service, processes that service's output, and
 * writes one audit entry per asset in the search result. InvokeWebService drives the sequence:
 * ExecuteSearch, then either input validation (metadata) or file transfer (content), then the web
 * service call, output processing and StampAudit. PrepareErrorXML wraps each outcome, success
 * included. Most helpers return null or empty on success and an XML string on failure, and any
 * non-empty string stops the sequence and is returned to the caller. StampAudit reads service
 * names from the interface object that InvokeWebService creates first, so it only works inside
 * that flow.
 */
using System;
using System.Xml.XPath;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using System.Security;
using Welbeza.WebServices.ALDAMWS;
using Welbeza.Solutions.Facade.WebMethodProcessorPlugin;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.ALWebServiceInterface;

namespace Welbeza.Solutions.Facade.DAMFacade
{
	/// <summary>
	/// Publish handler built on the facade base; session, user, tenant, language and solution name
	/// come from the base, and each field below is replaced during every call that uses it rather
	/// than kept between requests.
	/// </summary>
	public class DAMWebServiceHandler : DamFacadeBase
    {
        /// <summary>
        /// Used only when ExecuteSearch is asked not to use the DAM search web service.
        /// </summary>
        private SearchConfiguration SearchObj;
        /// <summary>
        /// Recreated before validation and again before output processing, so no plugin state
        /// carries from one step to the next.
        /// </summary>
        private DAM_WebMethodProcessorPlugin DAM_WebMethodProcessorPluginObj;
        /// <summary>
        /// Set at the start of each InvokeWebService call; StampAudit reads WebServiceName,
        /// WebServiceMethodName and TargetObjectName from it, and the output step reads its config
        /// details and parameter lists.
        /// </summary>
        private ALWebServiceInterfaceClass ALWebServiceInterfaceClassObj;
        /// <summary>
        /// Replaced on every StampAudit call with the current session and user parsed as numbers.
        /// </summary>
        private ALAuditClass ALAuditClassObj;

        /// <summary>
        /// The base constructor may already have set SolutionName; "DAM" is filled in only when it
        /// is still empty.
        /// </summary>
        public DAMWebServiceHandler(string SessionID, string UserID, string TenantName, string CurrentLanguage): base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            if (String.IsNullOrEmpty(base.SolutionName))
                base.SolutionName = "DAM";
        }

        /// <summary>
        /// Tests the SolutionName argument, not base.SolutionName, so an empty argument gives "DAM"
        /// whatever the base constructor stored.
        /// </summary>
        public DAMWebServiceHandler(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string ThemeName) : base(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName)
        {
            if (String.IsNullOrEmpty(SolutionName))
                base.SolutionName = "DAM";
        }

        /// <summary>
        /// This function invokes external webservice.
        /// </summary>
        /// <param name="WebServiceConfigName"></param>
        /// <param name="SearchConfigName"></param>
        /// <param name="EventName"></param>
        /// <param name="DAMParams"></param>
        /// <returns></returns>
        public string InvokeWebService(string WebServiceConfigName, string SearchConfigName, string EventName, StringDictionary DAMParams)
        {
            // Every branch of the switch returns a reply built by PrepareErrorXML, or the content
            // pre-processing error as it is; null comes back only when EventName matches neither
            // case.
            string ErrorXML = null;
            string SearchoutputXML = null;
            string DataToBeSent = null;
            string WebServiceOutput = null;
            string WSConfigDetails = null;
            string AuditError = null;
            try
            {
                // Created before the switch so that both events, and StampAudit inside them, share
                // the same interface instance and its config details.
                ALWebServiceInterfaceClassObj = new ALWebServiceInterfaceClass(SessionID, UserID, TenantName, CurrentLanguage, base.SolutionName);
                // Event names are compared exactly and case-sensitively; for example
                // "publishmetadata" matches no case and the method returns null.
                switch(EventName)
                {
                    case "PUBLISHMETADATA":
                    {
                        // Passing true with a null config makes ExecuteSearch use its default
                        // GETHIERARCHICALDATA query through the DAM search web service.
                        ErrorXML = ExecuteSearch(SearchConfigName, DAMParams, true, null, ref SearchoutputXML);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_EXECUTESEARCHFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        DAM_WebMethodProcessorPluginObj = new DAM_WebMethodProcessorPlugin(SessionID, UserID, TenantName, CurrentLanguage);
                        // Validation takes the search output by ref, so the XML sent to the web
                        // service below is whatever the plugin leaves in SearchoutputXML.
                        ErrorXML = DAM_WebMethodProcessorPluginObj.ValidateInputXML("PUBLISHMETADATA", ref SearchoutputXML);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVALIDXML", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        // Returns an error string and gives back, as out values, the payload
                        // actually sent (DataToBeSent) and the raw response.
                        ErrorXML = ALWebServiceInterfaceClassObj.InvokeWebService(WebServiceConfigName, SearchoutputXML, out DataToBeSent, out WebServiceOutput);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            // On a failed call the audit records the interface as the error source
                            // and the search output as source XML. If auditing also fails, the
                            // caller gets the audit error and the invocation error is dropped.
                            AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.FAILED, ErrorXML, ALAuditClass.SourceOfError.ALWEBSERVICEINTERFACE, SearchoutputXML);
                            if (!String.IsNullOrEmpty(AuditError))
                            {
                                ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                                return ErrorXML;
                            }
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVOKEWEBSERVICEFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        // Config details are only read after a successful call, because the output
                        // processing below needs them.
                        WSConfigDetails = ALWebServiceInterfaceClassObj.WSConfigDetails;
                        DAM_WebMethodProcessorPluginObj = new DAM_WebMethodProcessorPlugin(SessionID, UserID, TenantName, CurrentLanguage);
                        // Status is seeded before processing, and only a case-insensitive "ERROR"
                        // left by ProcessWebServiceOutput is treated as failure below.
                        DAM_WebMethodProcessorPluginObj.Status = "SUCCESS";
                        ErrorXML = DAM_WebMethodProcessorPluginObj.ProcessWebServiceOutput(EventName, WSConfigDetails, ALWebServiceInterfaceClassObj.ListOfWSInputParams, ALWebServiceInterfaceClassObj.ListOfWSOutputParams);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_PROCESSWEBSERVICEOUTPUTFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        // The service answered but the plugin marked the result as an error. The
                        // failure is audited with the sent payload, and the plugin's StatusString
                        // is returned as the message with no error code.
                        if (String.Compare(DAM_WebMethodProcessorPluginObj.Status, "ERROR", true) == 0)
                        {
                            AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.FAILED, ErrorXML, ALAuditClass.SourceOfError.ALDAM, DataToBeSent);
                            if (!String.IsNullOrEmpty(AuditError))
                            {
                                ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                                return ErrorXML;
                            }
                            // With an empty code and an empty type, PrepareErrorXML skips
                            // localization and XSLT, so the reply is STATUS ERROR with
                            // StatusString in ERRORMESSAGE.
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "", "", "", DAM_WebMethodProcessorPluginObj.StatusString, "");
                            return ErrorXML;
                        }
                        // A success is audited with the sent payload; an audit failure still turns
                        // the reply into an error.
                        AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.SUCCESS, "", ALAuditClass.SourceOfError.ALDAM, DataToBeSent);
                        if (!String.IsNullOrEmpty(AuditError))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                            return ErrorXML;
                        }
                        // The MESSAGE type keeps the success code in ERRORCODE with status
                        // SUCCESS. AuditError is null here, so ERRORXML holds only what
                        // TrimAndReplaceSpecialChars makes of null.
                        ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVOKEWEBSERVICESUCCESS", "SUCCESS", AuditError, "", "MESSAGE");
                        return ErrorXML;
                    }
                    case "PUBLISHCONTENT":
                    {
                        string SearchConfig = null;
                        // Replaces ExecuteSearch's default query config; it is the same
                        // GETHIERARCHICALDATA query with REMOVESECTIONNODE set to FALSE.
                        SearchConfig = "<SEARCHCONFIGURATION><QUERYTYPE>GETHIERARCHICALDATA</QUERYTYPE><REMOVESECTIONNODE>FALSE</REMOVESECTIONNODE></SEARCHCONFIGURATION>";
                        ErrorXML = ExecuteSearch(SearchConfigName, DAMParams, true, SearchConfig, ref SearchoutputXML);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_EXECUTESEARCHFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }

                        // Transfers the assets' files according to the application preferences and
                        // may rewrite SearchoutputXML. Its error is returned unwrapped, unlike the
                        // other steps.
                        ErrorXML = ProcessContentBeforeInvocation(ref SearchoutputXML);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            return ErrorXML;
                        }
                        // The same invocation and failure auditing as the metadata branch, here
                        // run on the XML left by the file transfer step.
                        ErrorXML = ALWebServiceInterfaceClassObj.InvokeWebService(WebServiceConfigName, SearchoutputXML, out DataToBeSent, out WebServiceOutput);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.FAILED, ErrorXML, ALAuditClass.SourceOfError.ALWEBSERVICEINTERFACE, SearchoutputXML);
                            if (!String.IsNullOrEmpty(AuditError))
                            {
                                ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                                return ErrorXML;
                            }
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVOKEWEBSERVICEFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        WSConfigDetails = ALWebServiceInterfaceClassObj.WSConfigDetails;
                        DAM_WebMethodProcessorPluginObj = new DAM_WebMethodProcessorPlugin(SessionID, UserID, TenantName, CurrentLanguage);
                        // Processing runs on a fresh plugin instance. Its Status is then checked
                        // exactly as in the metadata branch.
                        ErrorXML = DAM_WebMethodProcessorPluginObj.ProcessWebServiceOutput(EventName, WSConfigDetails, ALWebServiceInterfaceClassObj.ListOfWSInputParams, ALWebServiceInterfaceClassObj.ListOfWSOutputParams);
                        if (!String.IsNullOrEmpty(ErrorXML))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_PROCESSWEBSERVICEOUTPUTFAILED", "", ErrorXML, "", "");
                            return ErrorXML;
                        }
                        if (String.Compare(DAM_WebMethodProcessorPluginObj.Status, "ERROR", true) == 0)
                        {
                            AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.FAILED, ErrorXML, ALAuditClass.SourceOfError.ALDAM, DataToBeSent);
                            if (!String.IsNullOrEmpty(AuditError))
                            {
                                ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                                return ErrorXML;
                            }
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "", "", "", DAM_WebMethodProcessorPluginObj.StatusString, "");
                            return ErrorXML;
                        }
                        AuditError = StampAudit(WebServiceConfigName, SearchoutputXML, ALAuditClass.Status.SUCCESS, "", ALAuditClass.SourceOfError.ALDAM, DataToBeSent);
                        if (!String.IsNullOrEmpty(AuditError))
                        {
                            ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_AUDITSTAMPINGFAILED", "", AuditError, "", "");
                            return ErrorXML;
                        }
                        ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVOKEWEBSERVICESUCCESS", "SUCCESS", AuditError, "", "MESSAGE");
                        return ErrorXML;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above becomes an error reply carrying only
                // ex.Message. That covers a missing configuration node, a non-numeric session or
                // user, and XML parse failures.
                ErrorXML = PrepareErrorXML(TenantName, base.SolutionName, "ERR_DAM_WEBSERVICEHANDLER_EXCEPTION", "", "", ex.Message, "");
                return ErrorXML;
            }
            // Reached only when EventName matched neither case.
            return null;
        }

        /// <summary>
        /// This function executes the selected search configuration.
        /// </summary>
        /// <param name="SearchConfigName"></param>
        /// <param name="Params"></param>
        /// <returns></returns>
        private string ExecuteSearch(string SearchConfigName, StringDictionary Params, bool UseDAMExecuteSearch, string DAMSearchConfig, ref string str_SearchOutputXML)
        {
            #region Variable Declaration.
            // The search config is loaded from the tenant's WebServiceInvoke_NSearchConfiguration
            // file, filled with values, and run. The result comes back through str_SearchOutputXML
            // and the error string is returned.
            XPathDocument SearchXPathDocObj = null;
            XPathNavigator SearchXPathNav = null;
            XPathNavigator SearchXPathNavigator = null;
            string SearchConfigsPath = null;
            string SearchConfigXML = null;
            string SearchConfigurationXML = null;
            #endregion Variable Declaration.

            #region Creating and executing search in NSearchConfiguration.xml.
            SearchConfigsPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, base.SolutionName, "", "WebServiceInvoke_NSearchConfiguration");
            if ((string.Compare(base.SolutionName, "DAM", true) != 0) && (!File.Exists(SearchConfigsPath)))
            {   // Fall back to the DAM solution's search configuration if the webservice's solution has none.
                SearchConfigsPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, "DAM", "", "WebServiceInvoke_NSearchConfiguration");
            }
            SearchXPathDocObj = new XPathDocument(SearchConfigsPath);
            SearchXPathNav = SearchXPathDocObj.CreateNavigator();
            // The Configuration element is found by its Name attribute. If none matches,
            // SelectSingleNode returns null and the next line throws, which InvokeWebService turns
            // into an exception reply.
            SearchXPathNavigator = SearchXPathNav.SelectSingleNode("NSearchConfiguration/Configuration[@Name='" + SearchConfigName + "']");
            // InnerXml takes the element's children only, so the Configuration wrapper itself is
            // not part of the query.
            SearchConfigXML = SearchXPathNavigator.InnerXml;
            // StringDictionary keeps keys in lower case, so each key is upper-cased to match
            // placeholders. For example, key "AssetID" with value "A&B" replaces every "ASSETID"
            // in the config with "A&amp;B". Replace is ordinal and case-sensitive.
            foreach (DictionaryEntry DicEntry in Params)
            {
                SearchConfigXML = SearchConfigXML.Replace(DicEntry.Key.ToString().ToUpper(), SecurityElement.Escape(DicEntry.Value.ToString()));
            }
            // The fixed session tokens are filled after the request parameters, and their values
            // are not XML-escaped.
            SearchConfigXML = SearchConfigXML.Replace("$AL$TenantName$AL$", TenantName);
            SearchConfigXML = SearchConfigXML.Replace("$AL$Language$AL$", CurrentLanguage);
            SearchConfigXML = SearchConfigXML.Replace("$AL$UserID$AL$", UserID);
            SearchConfigXML = SearchConfigXML.Replace("$AL$SessionID$AL$", SessionID);
            // Both calls in InvokeWebService pass true, so the DAM search web service path is the
            // one these events take.
            if (UseDAMExecuteSearch)
            {
                if (String.IsNullOrEmpty(DAMSearchConfig))
                {
                    // Default query config used when the caller supplies none, as PUBLISHMETADATA
                    // does.
                    SearchConfigurationXML = "<SEARCHCONFIGURATION><QUERYTYPE>GETHIERARCHICALDATA</QUERYTYPE></SEARCHCONFIGURATION>";
                }
                else
                {
                    SearchConfigurationXML = DAMSearchConfig;
                }
                // A new proxy per search; its URL is looked up by the "ALDAMWS" key, and its
                // header carries the current session.
                ObjDamService = new ALDAMWS();
                ObjDamService.Url = ALCommon.GetWebServiceURL("ALDAMWS");
                ObjDamService.ALServiceHeaderValue = new ALServiceHeader();
                // Convert.ToUInt64 throws FormatException if UserID or SessionID is not numeric.
                ObjDamService.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                ObjDamService.ALServiceHeaderValue.TenantName = TenantName;
                ObjDamService.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                ObjDamService.ALServiceHeaderValue.Language = CurrentLanguage;
                // The search result is written into str_SearchOutputXML by ref; the returned
                // string is the service's error, if any.
                ErrorXML = ObjDamService.ExecuteSearch(SearchConfigXML, SearchConfigurationXML, ref str_SearchOutputXML);
            }
            else
            {
                SearchObj = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                // Alternative path that runs the hierarchical search locally through
                // SearchConfiguration instead of the web service.
                ErrorXML = SearchObj.GetHierarchialData(SearchConfigXML, ref str_SearchOutputXML);
            }
            return ErrorXML;
            #endregion Creating and executing search in NSearchConfiguration.xml.
        }

        /// <summary>
        /// This function invokes webservice audit function 
        /// </summary>
        /// <param name="WebServiceConfigName"></param>
        /// <param name="SearchoutputXML"></param>
        /// <param name="Status"></param>
        /// <param name="ErrorXML"></param>
        /// <param name="SourceOfErrorObj"></param>
        /// <param name="SourceXML"></param>
        /// <returns></returns>
        private string StampAudit(string WebServiceConfigName, string SearchoutputXML, ALAuditClass.Status Status, string ErrorXML, ALAuditClass.SourceOfError SourceOfErrorObj, string SourceXML)
        {
            // Collects the audit errors from every asset, so one failing entry does not stop the
            // rest from being stamped.
            StringBuilder MultipleErrorXML = new StringBuilder(100);
            ulong AssetID = 0;
            string AssetName = null;
            string AuditError = null;
            // UInt64.Parse throws on a non-numeric session or user, and the exception reaches
            // InvokeWebService's catch.
            ALAuditClassObj = new ALAuditClass(UInt64.Parse(SessionID), UInt64.Parse(UserID), TenantName, CurrentLanguage, base.SolutionName);
            // The search output must be well-formed XML; a null string makes StringReader throw
            // ArgumentNullException.
            XPathDocument SearchXPathDocObj = new XPathDocument(new StringReader(SearchoutputXML));
            XPathNavigator SearchXPathNav = SearchXPathDocObj.CreateNavigator();
            XPathNodeIterator SearchXPathIterator = null;

            // One audit entry per DIGITALASSET under the collection. If the search returned no
            // assets, nothing is stamped and null is returned.
            SearchXPathIterator = SearchXPathNav.Select("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET");
            foreach (XPathNavigator SearchNav in SearchXPathIterator)
            {
                // A missing DIGITALASSETID node throws on .Value; a non-numeric ID leaves AssetID
                // at 0 because TryParse fails.
                UInt64.TryParse(SearchNav.SelectSingleNode("DIGITALASSETID").Value, out AssetID);
                AssetName = SearchNav.SelectSingleNode("NAME").Value;
                // The service, method and target names come from the interface object set in
                // InvokeWebService, so every entry in one call shares them.
                AuditError = ALAuditClassObj.StampAudit(ALWebServiceInterfaceClassObj.WebServiceName,
                    ALWebServiceInterfaceClassObj.WebServiceMethodName,
                    ALWebServiceInterfaceClassObj.TargetObjectName,
                    AssetID,
                    AssetName,
                    Status,
                    ErrorXML,
                    SourceOfErrorObj,
                    false,
                    SourceXML, "DIGITAL LIBRARY");
                // Errors are concatenated without separators; two failing assets give both strings
                // back to back.
                if (!String.IsNullOrEmpty(AuditError))
                {
                    MultipleErrorXML.Append(AuditError);
                }
            }
            // An empty builder means every stamp succeeded, and null signals that to the caller.
            if (MultipleErrorXML.Length > 0)
            {
                return MultipleErrorXML.ToString();
            }
            return null;
        }

        /// <summary>
        /// Processes the content based on the settings in the application.xml before webservice invocation
        /// </summary>
        /// <param name="SearchOutputXML"></param>
        /// <returns></returns>
        private string ProcessContentBeforeInvocation(ref string SearchOutputXML)
        {
            // These initial values are overwritten at once, because GetPublishContentConfiguration
            // assigns all three out values.
            string Protocol = "FTP";
            string PublishingMountPoint = null;
            int PublishContentThreadTimeout = 6000;

            GetPublishContentConfiguration(out Protocol, out PublishingMountPoint, out PublishContentThreadTimeout);

            // The protocol is upper-cased, so "ftps" or "Ftp" from the preferences still matches.
            // Only FTP and FTPS start a transfer.
            switch (Protocol.ToUpper())
            {
                case "FTPS":
                case "FTP":
                    SendFilesToFolder SendFilesObj = null;
                    // The mount point, protocol and timeout all come from the application
                    // preferences. SendFiles may rewrite SearchOutputXML by ref, and
                    // InvokeWebService then sends the rewritten XML.
                    SendFilesObj = new SendFilesToFolder(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage, base.SolutionName, PublishingMountPoint, Protocol, PublishContentThreadTimeout);
                    ErrorXML = SendFilesObj.SendFiles(ref SearchOutputXML);
                    break;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Reads PROTOCOL, MOUNTPOINT and THREADTIMEOUT under APPLICATIONSETTINGS/PUBLISHCONTENT.
        /// Any missing node keeps its default: FTP, an empty mount point and 6000.
        /// </summary>
        private void GetPublishContentConfiguration(out string Protocol, out string PublishingMountPoint, out int PublishContentThreadTimeout)
        {
            string ConfigFilePath = null;
            XPathDocument ConfigXPathDocObj = null;
            XPathNavigator ConfigRootNavigator = null;
            XPathNavigator ChildNavigator = null;
            Protocol = "FTP";
            PublishContentThreadTimeout = 6000;
            PublishingMountPoint = string.Empty;
            // Assuming that all webservices are hosted from DAM solution only, 
            // passing "DAM" as SolutionName, overriding the value with which this DLL was instantiated
            ConfigFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, "DAM", "", "Application_Preferences");
            ConfigXPathDocObj = new XPathDocument(ConfigFilePath);
            ConfigRootNavigator = ConfigXPathDocObj.CreateNavigator();
            ChildNavigator = ConfigRootNavigator.SelectSingleNode("APPLICATIONSETTINGS/PUBLISHCONTENT/PROTOCOL");
            if (ChildNavigator != null)
            {
                Protocol = ChildNavigator.Value;
            }
            ChildNavigator = ConfigRootNavigator.SelectSingleNode("APPLICATIONSETTINGS/PUBLISHCONTENT/MOUNTPOINT");
            if (ChildNavigator != null)
            {
                PublishingMountPoint = ChildNavigator.Value;
            }
            ChildNavigator = ConfigRootNavigator.SelectSingleNode("APPLICATIONSETTINGS/PUBLISHCONTENT/THREADTIMEOUT");
            if (ChildNavigator != null)
            {
                // TryParse sets the out value to 0 when it fails, so a THREADTIMEOUT of "abc"
                // gives 0, not 6000.
                int.TryParse(ChildNavigator.Value, out PublishContentThreadTimeout);
            }
        }

        /// <summary>
        /// This function prepares error XML for the given error code.
        /// </summary>
        /// <param name="ErrorCode"></param>
        /// <param name="TenantName"></param>
        /// <param name="SolutionName"></param>
        /// <returns></returns>
        public static string PrepareErrorXML(string TenantName, string SolutionName, string ErrorCode, string Status, string InnerErrorXML, string ErrorString, string ErrorType)
        {
            // Builds one of three replies. A MESSAGE type swaps in a localized label. A non-empty
            // code is localized and run through an XSLT into ErrorString, and the code is then
            // cleared. Anything else is wrapped as given.
            string ErrorMessageString = null;
            string ErrorMessageLabel = null;
            string ErrorDetailLabel = null;
            // An empty Status defaults to ERROR, so every reply has a status.
            if (String.IsNullOrEmpty(Status))
            {
                Status = "ERROR";
            }
            StringBuilder ErrorXML = new StringBuilder(100);
            StringBuilder XMLString = new StringBuilder(100);
            StringBuilder XSLTPath = new StringBuilder(100);

            #region Prepare Error XML
            // The MESSAGE check comes first, so a success reply keeps its ErrorCode and skips the
            // XSLT even when a code is supplied.
            if (String.Compare(ErrorType, "MESSAGE", true) == 0)
            {
                ErrorType = Localization.GetString("ALResource", TenantName, "DAM_Message_Shared", "DAM_Message_Shared");
            }
            else if (!String.IsNullOrEmpty(ErrorCode))
            {
                // Labels and the message text are looked up for the tenant. The code is used both
                // as the resource key and as the last argument.
                ErrorMessageLabel = Localization.GetString("ALResource", TenantName, "DAM_Message_Shared", "DAM_Message_Shared");
                ErrorDetailLabel = Localization.GetString("ALResource", TenantName, "DAM_Details_Shared", "DAM_Details_Shared");
                ErrorMessageString = Localization.GetString("ALErrorResource", TenantName, ErrorCode, ErrorCode);
                // Inner document for the XSLT; each value goes through TrimAndReplaceSpecialChars
                // before it is inserted.
                XMLString.AppendFormat("<ERROR>\r\n                                                            \t<MESSAGELABEL>{0}</MESSAGELABEL>\r\n                                                            \t<ERRORMESSAGE>{1}</ERRORMESSAGE>\r\n\t                                                            <ERRORDETAILSLABLE>{2}</ERRORDETAILSLABLE>\r\n\t                                                            <ERRORDETAILS>{3}</ERRORDETAILS>",
                                ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorMessageLabel),
                                ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorMessageString),
                                ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorDetailLabel),
                                ALSolutionCommon.TrimAndReplaceSpecialChars(InnerErrorXML));
                XMLString.Append("</ERROR>");
                // Uses the solution's own WSInvocationError.xslt when that file exists, and the
                // DAM solution's copy otherwise.
                XSLTPath.AppendFormat(@"{0}WSInvocationError.xslt", ALSolutionCommon.GetXSLTPath(TenantName, SolutionName));
                if (!File.Exists(XSLTPath.ToString()))
                {
                    XSLTPath.Remove(0, XSLTPath.Length);
                    XSLTPath.AppendFormat(@"{0}WSInvocationError.xslt", ALSolutionCommon.GetXSLTPath(TenantName, "DAM"));
                }
                // ApplyXSLT writes its result into ErrorString by ref, which becomes ERRORMESSAGE.
                // ErrorCode is cleared, so a localized error reply carries an empty ERRORCODE.
                DAMHelper.ApplyXSLT(XSLTPath.ToString(), null, XMLString.ToString(), ref ErrorString);
                ErrorCode = string.Empty;
            }
            // Final envelope. Every value except Status goes through TrimAndReplaceSpecialChars.
            // For example, a search failure gives STATUS ERROR, an empty ERRORCODE, the raw error
            // in ERRORXML and the transformed message in ERRORMESSAGE.
            ErrorXML.AppendFormat("<ERROR>\r\n                                        <ERRORTYPE>{0}</ERRORTYPE>\r\n                                        <STATUS>{1}</STATUS>\r\n\t                                    <ERRORCODE>{2}</ERRORCODE>\r\n\t                                    <ERRORXML>{3}</ERRORXML>\r\n                                        <ERRORMESSAGE>{4}</ERRORMESSAGE>      \r\n                                    </ERROR>",
                                    ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorType),
                                    Status,
                                    ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorCode),
                                    ALSolutionCommon.TrimAndReplaceSpecialChars(InnerErrorXML),
                                    ALSolutionCommon.TrimAndReplaceSpecialChars(ErrorString));
            #endregion
            // Returned to InvokeWebService, which passes it on to the caller as the reply.
            return ErrorXML.ToString();
        }
    }
}
