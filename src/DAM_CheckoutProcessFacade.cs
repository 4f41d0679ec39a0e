/*
 * Builds DAM jobs, looks them up and moves their output to a download location. CreateDAMJob
 * assembles a DAMJOB record from the job name, checkout process ID, config XML and input XML. It
 * then passes the record to CreateJob, which sends it through the ALDAMWS web service, and reads
 * the job ID back with GetDAMJobAttrib. GetDAMCheckoutProcesses and GetDAMJob load the tenant's
 * search configuration, set a filter and run the search, and GetDAMJobStatus reads STATUS and
 * JOBPATH from GetDAMJob's output. GetFileOnIIS copies a job's OUTPUT file into a per-job staging
 * folder and builds its HTTP path, using IsInsideFolder to keep those paths under the download
 * root. Most methods catch exceptions and return the message as error text, with null meaning
 * success, and several set the inherited ErrorXML field.
 */
using System;
using System.Text;
using Welbeza.WebServices.ALDAMWS;
using Welbeza.Solutions.Facade.CommonFacade;
using System.Xml;
using System.IO;
using Welbeza.Solutions.Facade.TMSFacade;
using System.Xml.XPath;
using System.Configuration;
using System.Web;
using System.Xml.Xsl;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class DAM_CheckoutProcessFacade : DamFacadeBase
    {
        #region Private Members
        /// <summary>
        /// When set, overrides SolutionName as the APPLICATIONNAME of jobs this instance creates;
        /// when null, SolutionName is used.
        /// </summary>
        private string actual_solutionname;

        #endregion

        #region Consructors
        public string ActualSolutionName
        {
            get
            {
                return this.actual_solutionname;
            }
            set
            {
                this.actual_solutionname = value;
            }
        }
        public DAM_CheckoutProcessFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // Stores the installation directory in the inherited InstallationDir when the facade
            // is built.
            InstallationDir = ALSolutionCommon.GetInstallationDir();
        }
        #endregion

        #region OperationMethods
        /// <summary>
        /// CreateJob method is a generic method to put a job into input queue of DAM database
        /// with all input request data and DAM checkout process information.
        /// </summary>
        public string CreateJob(ref string InputXml)
        {
            // Stays null on success; any other value is error text returned to the caller.
            string ErrorXML = null;
            string DAMWebServiceURL = "";
            ALDAMWS objALDAMWS = null;
            ALServiceHeader objRequestHeader = null;
            try
            {

                objRequestHeader = GetRequestHeader();
                DAMWebServiceURL = GetWebServiceURL("ALDAMWS");
                // An empty or missing service URL ends the call with a fixed message, and the
                // service is never contacted.
                if (!string.IsNullOrEmpty(DAMWebServiceURL))
                {
                    objALDAMWS = new ALDAMWS();
                    objALDAMWS.ALServiceHeaderValue = objRequestHeader;
                    objALDAMWS.Url = DAMWebServiceURL;
                }
                else
                {
                    return "WebService not Found";
                }

                // InputXml is passed on by reference, so any XML the service hands back reaches
                // the caller in place of what was sent.
                ErrorXML = objALDAMWS.CreateJob(ref InputXml);
                if (!string.IsNullOrEmpty(ErrorXML))
                {
                    return ErrorXML;
                }
            }
            catch (Exception Ex)
            {
                // Failures reach callers only as this message, never as an exception.
                ErrorXML = Ex.Message;
                return ErrorXML;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This method creates a DAM job by forming DAM job xml using 
        /// input request data and DAM checkout process information.
        /// </summary>
        public string CreateDAMJob(string DAMJobName, string DAMCheckOutProcessID, 
            string BatchDownloadAssetInfoXml, string ConfigXml, ref string DAMJobXml, ref string DAMJobID)
        {
            XmlDocument xDoc = null;
            XmlElement xEle = null;
            XmlElement xDropEle = null;
            DamCommon objDamCommon = null;

            // A job is built only when input XML or config XML is given; otherwise nothing is sent
            // and the current value of the ErrorXML field is returned.
            if (!string.IsNullOrEmpty(BatchDownloadAssetInfoXml) || !string.IsNullOrEmpty(ConfigXml))
            {
                objDamCommon = new DamCommon(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
                xDoc = new XmlDocument();
                xDropEle = xDoc.CreateElement("DAMJOB");
                //<JOBNAME>
                xEle = xDoc.CreateElement("JOBNAME");
                xEle.InnerText = DAMJobName;
                xDropEle.AppendChild(xEle);
                //<STATUS>
                xEle = xDoc.CreateElement("STATUS");
                // Every new job starts as Released with a RETRYCOUNT of 0.
                xEle.InnerText = "Released";
                xDropEle.AppendChild(xEle);
                //<SUBMISSIONTIME>
                xEle = (XmlElement)objDamCommon.GetCurrntDateTimeInOMFormt("SUBMISSIONTIME", ref xDoc);
                xDropEle.AppendChild(xEle);
                //<RETRYCOUNT>
                xEle = xDoc.CreateElement("RETRYCOUNT");
                xEle.InnerText = "0";
                xDropEle.AppendChild(xEle);
                //<APPLICATIONNAME>
                xEle = xDoc.CreateElement("APPLICATIONNAME");
                if(ActualSolutionName==null)
                    xEle.InnerText = this.SolutionName;
                else
                    xEle.InnerText = this.ActualSolutionName;

                xDropEle.AppendChild(xEle);
                //<CONFIGXML>
                xEle = xDoc.CreateElement("CONFIGXML");
                // ConfigXml and BatchDownloadAssetInfoXml become child markup, not text, and
                // malformed XML in either throws an XmlException that this method does not catch.
                xEle.InnerXml = ConfigXml;
                xDropEle.AppendChild(xEle);
                //<INPUTXML>
                xEle = xDoc.CreateElement("INPUTXML");
                xEle.InnerXml = BatchDownloadAssetInfoXml;
                xDropEle.AppendChild(xEle);
                //<DAMJOB_CREATOR>
                xEle = xDoc.CreateElement("DAMJOB_CREATOR");
                // The creator and process elements both carry TYPE=RELATION, with the user ID and
                // the checkout process ID as their content.
                xEle.SetAttribute("TYPE", "RELATION");
                xEle.InnerXml = this.UserID.ToString();
                xDropEle.AppendChild(xEle);
                //<DAMJOB_DAMASSETPROCESS>
                xEle = xDoc.CreateElement("DAMJOB_DAMASSETPROCESS");
                xEle.SetAttribute("TYPE", "RELATION");
                xEle.InnerXml = DAMCheckOutProcessID;
                xDropEle.AppendChild(xEle);

                xDoc.AppendChild(xDropEle);
                // DAMJobXml holds the built record and is then handed on by reference, so after
                // the call it holds whatever CreateJob left in it.
                DAMJobXml = xDoc.OuterXml;

                ErrorXML = CreateJob(ref DAMJobXml);

                // The ID is read from the XML returned by CreateJob, and only after a success, so
                // the service's error is returned and DAMJobID is left unchanged.
                if (string.IsNullOrEmpty(ErrorXML))
                    GetDAMJobAttrib(DAMJobXml, "DAMJOBID", ref DAMJobID);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Gets the DAM checkout process
        /// </summary>
        /// <param name="GetDAMCheckoutProcessName">The name of the DAM checkout process.</param>
        /// <param name="DAMCheckoutProcessXml">The output as DAM checkout process xml.</param>
        /// <returns>error message, if any</returns>
        public string GetDAMCheckoutProcesses(string GetDAMCheckoutProcessName,
            ref string DAMCheckoutProcessXml)
        {
            XmlNode SearchConfigNode = null;
            XmlNode SearchFilterNode = null;
            XmlDocument SearchConfigXMLDoc = new XmlDocument();
            XmlDocument SearchInputXmlDoc = new XmlDocument();
            string XMLPath = null;
            string FilterValueString = string.Empty;
            string[] FilterValuesSplitString;
            StringBuilder FilterValueBuilder = null;

            // A fresh search object is stored in the inherited ObjSearchConfiguration on each
            // call.
            ObjSearchConfiguration = new SearchConfiguration(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
            int FilterValueInt;
            try
            {
                XMLPath = ALSolutionCommon.GetConfigurationXMLPath(this.TenantName, this.SolutionName, "", "SearchConfiguration");
                SearchConfigXMLDoc.Load(XMLPath);
                // If the tenant configuration has no Get_DAM_CheckoutProcess entry, the filter
                // step is skipped and a null node goes to PrepareSearchInputXml.
                SearchConfigNode = SearchConfigXMLDoc.SelectSingleNode("//Configuration[@ID='Get_DAM_CheckoutProcess']");

                //For FilterValue
                if (SearchConfigNode != null)
                {
                    SearchFilterNode = SearchConfigNode.SelectSingleNode("SearchTarget/SearchFilters/TargetObject" +
                    "[@ObjectName='DAMASSETPROCESS']/Filter[@Name='PROCESSNAME']/FilterValueList/FilterValue");

                    // Given names are turned into a quoted IN list; for example, "Export,Bob's"
                    // becomes ('Export','Bob''s'), with quotes doubled and no comma before the
                    // first value.
                    if (!string.IsNullOrEmpty(GetDAMCheckoutProcessName))
                    {
                        FilterValueBuilder = new StringBuilder(100);
                        // Spaces around names are kept, and input made only of commas gives an
                        // empty list "()".
                        FilterValuesSplitString = GetDAMCheckoutProcessName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (FilterValueInt = 0; FilterValueInt < FilterValuesSplitString.Length; FilterValueInt++)
                        {
                            FilterValueBuilder.AppendFormat("{0}'{1}'", FilterValueString,
                                                            FilterValuesSplitString[FilterValueInt].Replace("'", "''"));
                            // The separator starts empty and becomes a comma after the first
                            // value, so commas appear only between values.
                            FilterValueString = ",";
                        }
                        FilterValueBuilder.Insert(0, "(");
                        FilterValueBuilder.Append(")");
                        SearchFilterNode.InnerText = FilterValueBuilder.ToString();
                        //For FilterOperator
                        SearchFilterNode = SearchConfigNode.SelectSingleNode("SearchTarget/SearchFilters/TargetObject" +
                        "[@ObjectName='DAMASSETPROCESS']/Filter[@Name='PROCESSNAME']");
                        ((XmlElement)SearchFilterNode).SetAttribute("Operator", "IN");
                    }
                    else
                    {
                        // With no names given, the configured FilterValue is left as it is and
                        // compared with EQUALTO.
                        SearchFilterNode = SearchConfigNode.SelectSingleNode("SearchTarget/SearchFilters/TargetObject" +
                        "[@ObjectName='DAMASSETPROCESS']/Filter[@Name='PROCESSNAME']");
                        ((XmlElement)SearchFilterNode).SetAttribute("Operator", "EQUALTO");
                    }
                }
                ObjSearchConfiguration.PrepareSearchInputXml(SearchConfigNode, null, SearchInputXmlDoc);
                // DoSearch fills DAMCheckoutProcessXml through the reference, and its return value
                // becomes this method's error text.
                ErrorXML = ObjSearchConfiguration.DoSearch(SearchInputXmlDoc.OuterXml, ref DAMCheckoutProcessXml);
            }
            catch (Exception objEx)
            {
                ErrorXML = objEx.Message;
                return ErrorXML;
            }
            return ErrorXML;
        }
        
        /// <summary>
        /// This method gets the DAM job status.
        /// </summary>
        /// <param name="JobID">DamJobID</param>
        /// <param name="Status">Holds the status of the DAM job.</param>
        /// <param name="JobPath">The jobpath if it's sucessful.</param>
        /// <returns>error xml</returns>
        public string GetDAMJobStatus(string JobID, ref string Status, ref string JobPath)
        {
            string OutputXml = null;
            ErrorXML = null;
            XPathDocument XmlPathDoc = null;

            try
            {
                ErrorXML = GetDAMJob(JobID, ref OutputXml);
                // Only a null result counts as success here; Status and JobPath stay unchanged
                // when the search reports an error.
                if (ErrorXML == null)
                {
                    XmlPathDoc = new XPathDocument(new StringReader(OutputXml));
                    XPathNavigator nav = XmlPathDoc.CreateNavigator();
                    // Values come from the first DAMJOB in the output, and a missing STATUS or
                    // JOBPATH throws, which is caught and returned as the message.
                    Status = nav.SelectSingleNode("SEARCHOUTPUTXML/DAMJOBCOLLECTION/DAMJOB/STATUS").Value;
                    JobPath = nav.SelectSingleNode("SEARCHOUTPUTXML/DAMJOBCOLLECTION/DAMJOB/JOBPATH").Value;
                }
            }
            catch (Exception objEx)
            {
                ErrorXML = objEx.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This method gets the DAM Job corresponding to the DAMJobID.
        /// </summary>
        /// <param name="JobID">DamJobID</param>
        public string GetDAMJob(string JobID, ref string SearchOutPutXml)
        {
            XmlNode SearchConfigNode = null;
            XmlNode SearchFilterNode = null;
            XmlDocument SearchConfigXMLDoc = new XmlDocument();
            XmlDocument SearchInputXmlDoc = new XmlDocument();
          
            string XMLPath = null;
          

            try
            {
                XMLPath = ALSolutionCommon.GetConfigurationXMLPath(this.TenantName, this.SolutionName, "", "SearchConfiguration");
                SearchConfigXMLDoc.Load(XMLPath);
                SearchConfigNode = SearchConfigXMLDoc.SelectSingleNode("//Configuration[@ID='Get_DAM_Jobs']");

                //For FilterValue
                if (SearchConfigNode != null)
                {
                    SearchFilterNode = SearchConfigNode.SelectSingleNode("SearchTarget/SearchFilters/TargetObject" +
                    "[@ObjectName='DAMJOB']/Filter[@Name='DAMJOBID']/FilterValueList/FilterValue");
                    
                        // The job ID becomes the text of the single configured filter value for
                        // DAMJOBID.
                        SearchFilterNode.InnerText = JobID;
                      
                }

                // A fresh search object replaces the inherited ObjSearchConfiguration on each
                // call.
                ObjSearchConfiguration = new SearchConfiguration(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
                ObjSearchConfiguration.PrepareSearchInputXml(SearchConfigNode, null, SearchInputXmlDoc);
                ErrorXML = ObjSearchConfiguration.DoSearch(SearchInputXmlDoc.OuterXml, ref SearchOutPutXml);
            }
            catch (Exception objEx)
            {
                ErrorXML = objEx.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This method gets the DAM job attribute.
        /// </summary>
        /// <param name="DAMJobxml">DAM job Xml.</param>
        /// <param name="FieldName">The attribute name of the DAM job corresponding to the field value.</param>
        /// <param name="FieldValue">Holds the attribute value.</param>
        /// <returns>return error xml</returns>
        public string GetDAMJobAttrib(string DAMJobxml, string FieldName, ref string FieldValue)
        {
            XPathDocument XmlPathDoc = null;
            ErrorXML = null;
            try
            {
                //Load xml to xpath document..
                XmlPathDoc = new XPathDocument(new StringReader(DAMJobxml));
                XPathNavigator nav = XmlPathDoc.CreateNavigator();
                // Takes the text of the first element with that name at any depth; when there is
                // none, the exception's message is returned and FieldValue is unchanged.
                FieldValue = nav.SelectSingleNode("//" + FieldName).Value;
            }
            catch (Exception objEx)
            {
                ErrorXML = objEx.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This method transfers the processed file form shared drive (OUTPUT folder) to 
        /// HTTP download path to download.
        /// </summary>
        /// <param name="JobPath">Job path.</param>
        /// <param name="JobName">Job name.</param>
        /// <param name="JobID">Job id.</param>
        /// <param name="HTTPPath">HTTP download path of the DAM job.</param>
        public string GetFileOnIIS(string JobPath, string JobName, string JobID,
            ref string HTTPPath, ref string FileXML)
        {
            string ErrorXml = null;
            XmlDocument FileXMLDoc = null;
            XmlNode FileNode = null;
            XmlNode FileDestinationPath = null;
            string HTTPStagingFilePath = null;
            string SourcePath = null;
           StringBuilder sbFileXml = null;
            FileTransfer objFileTransfer = null;
            string InstallDirectory = null;
            string DownloadStagingPath = null;

            try
            {
                objFileTransfer = new FileTransfer(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
                string DownloadRootPath = ALSolutionCommon.GetDownloadFilePath(this.TenantName);
                // The job ID is appended with no separator in between, so with a root of
                // D:\Downloads\ and a JobID of 42 the folder is D:\Downloads\42.
                DownloadStagingPath = DownloadRootPath + JobID;
                // Rejects job IDs such as ..\x that resolve outside the root; an empty ID passes
                // and leaves the staging folder equal to the root.
                if (!IsInsideFolder(DownloadRootPath, DownloadStagingPath))
                {
                    throw new ArgumentException("Invalid job id.", "JobID");
                }
                // A null JobName counts as empty and passes; names that climb out, such as ..\y,
                // or rooted names, which Path.Combine returns unchanged, are rejected.
                if (!IsInsideFolder(DownloadStagingPath, Path.Combine(DownloadStagingPath, JobName ?? string.Empty)))
                {
                    throw new ArgumentException("Invalid job name.", "JobName");
                }
                // Creates any missing parent folders and does nothing if the folder already
                // exists.
                System.IO.Directory.CreateDirectory(DownloadStagingPath);
                objFileTransfer.GetFilePath = DownloadStagingPath;
                objFileTransfer.DownloadFileName = JobName;

                //Formatting the paths
                ALSolutionCommon.EncodeSpecialCharacters(ref JobPath);
                ALSolutionCommon.EncodeSpecialCharacters(ref JobName);

                sbFileXml = new StringBuilder();
                // The source is JobPath\OUTPUT\JobName; for example, a JobPath of \\share\jobs\42
                // and a JobName of a.zip give \\share\jobs\42\OUTPUT\a.zip.
                sbFileXml.AppendFormat("<FILE><SOURCEPATH>{0}\\OUTPUT\\{1}</SOURCEPATH>" +
                "</FILE>", JobPath, JobName);
                FileXML = sbFileXml.ToString();
                objFileTransfer.UseMediaServer = Welbeza.ALCommon.IsMediaServerActivated(this.TenantName);
                // GetFile rewrites FileXML by reference, and any error it returns is replaced by
                // one generic message.
                ErrorXml = objFileTransfer.GetFile(ref FileXML);

                if (ErrorXml != null)
                {
                    ErrorXml = "Error in downloading files";
                }
                else
                {

                    FileXMLDoc = new XmlDocument();
                    FileXMLDoc.LoadXml(FileXML);
                    // Uses the first FILE at any depth, whose DESTINATIONPATH is the folder the
                    // file was copied into.
                    FileNode = FileXMLDoc.SelectSingleNode("descendant::FILE");
                    if (FileNode != null)
                    {
                        FileDestinationPath = FileNode.SelectSingleNode("DESTINATIONPATH");
                        DownloadStagingPath = FileDestinationPath.InnerXml;
                        SourcePath = FileNode.SelectSingleNode("SOURCEPATH").InnerText;
                        if (FileDestinationPath != null)
                        {
                            // When SHAREDDRIVEROOT is set, the URL is the tenant HTTP download
                            // root, then the JobID, then the file name.
                            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SHAREDDRIVEROOT"]))
                            {
                                HTTPPath = ALSolutionCommon.GetHTTPDownloadFilePath(this.TenantName) + "/" + JobID + "/" + Path.GetFileName(SourcePath);
                            }
                            else
                            {
                                InstallDirectory = ALSolutionCommon.GetInstallationDir();
                                HTTPStagingFilePath = FileDestinationPath.InnerText;
                                // Otherwise the path is made relative to the installation
                                // directory; with C:\App\ as that directory and
                                // C:\App\Downloads\42 as the destination, a.zip gives
                                // \Downloads\42\a.zip.
                                HTTPStagingFilePath = HTTPStagingFilePath.Replace(InstallDirectory, "\\");
                                HTTPPath = HTTPStagingFilePath + "\\" + Path.GetFileName(SourcePath);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorXml = ex.Message;
            }
            return ErrorXml;
        }

        /// <summary>
        /// Both paths are made absolute, and a null or empty one counts as the current directory.
        /// Trailing separators are trimmed and one is added back, so C:\dl matches itself and
        /// C:\dl\x but not C:\dlx. The comparison ignores case, and C:\dl\..\x resolves to C:\x\,
        /// which fails against C:\dl\.
        /// </summary>
        private static bool IsInsideFolder(string BaseFolder, string TargetPath)
        {
            char[] Separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string FullBase = Path.GetFullPath(string.IsNullOrEmpty(BaseFolder) ? "." : BaseFolder).TrimEnd(Separators) + Path.DirectorySeparatorChar;
            string FullTarget = Path.GetFullPath(string.IsNullOrEmpty(TargetPath) ? "." : TargetPath).TrimEnd(Separators) + Path.DirectorySeparatorChar;
            return FullTarget.StartsWith(FullBase, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

    }
}
