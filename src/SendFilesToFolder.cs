/*
 * Publishes digital assets to a folder by turning a search result into a copy job and waiting for
 * that job to finish. SendFiles runs the steps in order: it looks up the first "DAMCopy" checkout
 * process, builds a job name, rewrites the search XML while collecting a batch-download list and
 * an asset id list, validates the rewritten XML, builds the job configuration, creates the job and
 * then polls its status. Each helper reports failure as a non-empty string, which SendFiles wraps
 * into error XML and returns at once, so a null or empty return means the job reached "Done". The
 * ErrorXML field is shared by SendFiles, GetCheckoutProcessID and ProcessSearchInputXML, and the
 * facade must be created before GetCheckoutProcessID runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Welbeza.Solutions.Facade.WebMethodProcessorPlugin;
using System.Globalization;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// The constructor sets every field except two; SendFiles overwrites CheckoutProcessFacadeObj
    /// and ErrorXML at the start of each call, before it reads them.
    /// </summary>
    class SendFilesToFolder
    {
        #region Variables

        string SessionID;
        string UserID;
        string TenantName;
        /// <summary>
        /// Appears only in error XML; the facade is given "DAM" instead.
        /// </summary>
        string SolutionName;
        string CurrentLanguage;

        /// <summary>
        /// Created anew in each SendFiles call; GetCheckoutProcessID reads it, so it must run after
        /// that creation.
        /// </summary>
        DAM_CheckoutProcessFacade CheckoutProcessFacadeObj;
        /// <summary>
        /// ProcessSearchInputXML returns this field unchanged when nothing fails, so it depends on
        /// GetCheckoutProcessID having left it empty.
        /// </summary>
        string ErrorXML;

        /// <summary>
        /// Used twice: with backslashes turned into forward slashes at the start of each
        /// DOWNLOADLINK, and unchanged as DESTINATIONDIRECTORY in the job configuration.
        /// </summary>
        string PublishingMountPoint;
        /// <summary>
        /// A value of zero or less returns the timeout error before the first status check.
        /// </summary>
        int PublishContentThreadTimeout;
        /// <summary>
        /// Goes before the mount point, with a colon between them, in each download link.
        /// </summary>
        string Protocol;

        #endregion

        /// <summary>
        /// Values are stored without checks; a null PublishingMountPoint, for example, only fails
        /// inside ProcessSearchInputXML, and its exception message becomes the error.
        /// </summary>
        public SendFilesToFolder(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string PublishingMountPoint, string Protocol, int PublishContentThreadTimeout)
        {
            this.SessionID = SessionID;
            this.UserID = UserID;
            this.CurrentLanguage = CurrentLanguage;
            this.TenantName = TenantName;
            this.SolutionName = SolutionName;
            this.PublishingMountPoint = PublishingMountPoint;
            this.Protocol = Protocol;
            this.PublishContentThreadTimeout = PublishContentThreadTimeout;
        }

        /// <summary>
        /// To publish digital assets
        /// </summary>
        /// <param name="SearchOutPutXML"></param>
        public string SendFiles(ref string SearchOutPutXML)
        {
            // Once ProcessSearchInputXML succeeds, the caller's SearchOutPutXML holds the
            // rewritten XML, even if a later step fails.
            string CurrentStatus = string.Empty;
            string CurrentProgressText = string.Empty;
            string CheckoutProcessID = null;
            string DAMJobName = null;
            string ConfigXML = null;
            string DAMJobPath = null;
            string DAMJobID = null;
            string ResultXML = null;
            string BatchDownloadInputXML = null;
            string DAIDList = string.Empty;
            int ExitCounter = 0;
         
            try
            {
                CheckoutProcessFacadeObj = new DAM_CheckoutProcessFacade(SessionID, UserID, TenantName, CurrentLanguage);
                // The facade gets "DAM" here, not this class's SolutionName field.
                CheckoutProcessFacadeObj.SolutionName = "DAM";

                //get the checkout process id
                ResultXML = GetCheckoutProcessID(ref CheckoutProcessID);
                if (string.IsNullOrEmpty(ResultXML) == false)
                {
                    // A failed checkout lookup is reported with the same CREATEDAMJOBFAILED code
                    // as a failed job creation; the lookup's error goes in as detail.
                    ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_CREATEDAMJOBFAILED", "", ResultXML, "", "");
                    return ResultXML;
                }
                //prepare the job name 
                PrepareDAMJobName("DAMCopy", "PublishContent", ref DAMJobName);
                //validate,fomrat and process the incoming search output xml
                ErrorXML = ProcessSearchInputXML(ref SearchOutPutXML, ref BatchDownloadInputXML, ref DAIDList);
                if (string.IsNullOrEmpty(ErrorXML) == false)
                {
                    // ProcessSearchInputXML gives only an exception message, so it is reported
                    // under the exception code.
                    ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_SENDFILESTOFOLDEREXCEPTION", "", ErrorXML, "", "");
                    return ResultXML;
                }

                //validate input xml format
                DAM_WebMethodProcessorPlugin _WMProcessor = new DAM_WebMethodProcessorPlugin(SessionID, UserID, TenantName, CurrentLanguage);
                // This check sees the rewritten XML, with the added DOWNLOADLINK, PATH and
                // DATETIME elements and without the removed subtrees, not the caller's original.
                ResultXML = _WMProcessor.ValidateInputXML("PUBLISHCONTENT", ref SearchOutPutXML);

                //if the input xml validation fails
                if (string.IsNullOrEmpty(ResultXML) == false)
                {
                    ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_INVALIDXML", "", ResultXML, "", "");
                    return ResultXML;
                }

                //create the job config xml
                ConfigXML = GetConfigXML(DAIDList);

                //create a proper job
                ResultXML = CheckoutProcessFacadeObj.CreateDAMJob(DAMJobName, CheckoutProcessID, BatchDownloadInputXML, ConfigXML, ref DAMJobPath, ref DAMJobID);
                //if the job creation fails
                if (string.IsNullOrEmpty(ResultXML) == false)
                {
                    ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_CREATEDAMJOBFAILED", "", ResultXML, "", "");
                    return ResultXML;
                }

                //poll every 2 sec for job status until the job is done
                while (string.Compare(CurrentStatus, "Done", true) != 0)
                {
                    //if the current status is Error
                    if (string.Compare(CurrentStatus, "Error", true) == 0)
                    {
                        ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_SENDFILESTOFOLDERERROR", "", "", "", "");
                        return ResultXML;
                    }

                    //if the wait has reached the timeout then return the status as timeout
                    if (ExitCounter >= PublishContentThreadTimeout)
                    {
                        ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_SENDFILESTOFOLDERTIMEOUT", "", "", "", "");
                        return ResultXML;
                    }

                    //get the job status
                    CheckoutProcessFacadeObj.GetDAMJobStatus(DAMJobID, ref CurrentStatus, ref CurrentProgressText);

                    // Every status but "Done" and "Error" adds two to the counter and sleeps two
                    // seconds, so PublishContentThreadTimeout is measured in seconds. For example,
                    // a value of 60 allows about 30 status checks.
                    if (string.Compare(CurrentStatus, "Done", true) != 0 && string.Compare(CurrentStatus, "Error", true) != 0)
                    {
                        ExitCounter = ExitCounter + 2;
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ResultXML = DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "ERR_DAM_WEBSERVICEHANDLER_SENDFILESTOFOLDEREXCEPTION", "", ex.Message, "", "");
                return ResultXML;
            }

            // On success this returns the empty ErrorXML left by GetCheckoutProcessID and
            // ProcessSearchInputXML; an error from either has been returned above.
            return ErrorXML;
        }


        /// <summary>
        /// To format the search output xml to batch download input xml
        /// </summary>
        /// <param name="SearchOutputXML"></param>
        /// <returns></returns>
        private string ProcessSearchInputXML(ref string SearchOutputXML, ref string BatchDownloadInputXML,ref string str_DAIDList)
        {
            // Loads the XML into an editable XmlDocument, so each DIGITALASSET is changed in place
            // while its values are copied into the batch list and the id list. The ref outputs and
            // SearchOutputXML are assigned only at the end, so after an exception they keep the
            // values passed in.
            XmlDocument XMLDOC = null;
            XPathNavigator NAVIGATOR = null;
            XPathNodeIterator DAList = null;
            
            string DAID = null;
            string DAName = null;
            string AssetRenditionID = null;
            string AssetRenditionName = null;
            string AssetRenditionFileFormat = null;
            string SectionPath = null;
            string DAIDList = string.Empty;

            string FormattedMountPoint = null;
            StringBuilder FormattedDownloadLink = null;
            
            StringBuilder BatchDownloadInput = null;
            StringBuilder DAIDS = null;

            XPathNavigator OtherDANav = null;
            XPathNavigator BatchDANav = null;
            XPathNavigator DateTimeNav = null;

            try
            {
                // For example, "\\srv\pub\" becomes "//srv/pub/".
                FormattedMountPoint = PublishingMountPoint.Replace(@"\", @"/");

                FormattedDownloadLink = new StringBuilder(100);
                BatchDownloadInput = new StringBuilder(100);
                DAIDS = new StringBuilder(100);

                XMLDOC = new XmlDocument();
                XMLDOC.LoadXml(SearchOutputXML);
                NAVIGATOR = XMLDOC.CreateNavigator();

                // With no matching asset the loop does nothing: BatchDownloadInputXML becomes an
                // empty string without the BATCHDOWNLOAD wrapper, the id list is empty, and the
                // method still succeeds.
                DAList = NAVIGATOR.Select(@"SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET");

                foreach (XPathNavigator DAXPath in DAList)
                {
                    // Each of these nodes must exist; a missing one makes .Value throw a
                    // NullReferenceException, which the catch turns into the returned message.
                    DAID = DAXPath.SelectSingleNode(@"DIGITALASSETID").Value;
                    DAName = DAXPath.SelectSingleNode(@"NAME").Value;
                    DAName = DAName.Trim();
                    AssetRenditionID = DAXPath.SelectSingleNode(@"DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/ASSETRENDITIONID").Value;
                    AssetRenditionName = DAXPath.SelectSingleNode(@"DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/NAME").Value;
                    AssetRenditionFileFormat = DAXPath.SelectSingleNode(@"DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/FILEFORMAT").Value;
                    SectionPath = DAXPath.SelectSingleNode(@"SECTION_DIGITALASSET/SECTION/PATH").Value;

                    // Name, rendition name and section path pass through
                    // TrimAndReplaceSpecialChars; the id, rendition id and file format are
                    // inserted as read. RENDITIONTYPE is always Original.
                    BatchDownloadInput.AppendFormat(@"<ASSET>
		                                            <DIGITALASSETID>{0}</DIGITALASSETID>
                                                    <NAME>{1}</NAME>   
                                                    <ASSETRENDITIONID>{2}</ASSETRENDITIONID>
                                                    <FILENAME>{3}</FILENAME>
                                                    <RENDITIONTYPE>Original</RENDITIONTYPE>
                                                    <FILEFORMAT>{4}</FILEFORMAT>
                                                    <SECTIONPATH>{5}</SECTIONPATH>
                                                </ASSET>", DAID, ALCommon.TrimAndReplaceSpecialChars(DAName), AssetRenditionID, ALCommon.TrimAndReplaceSpecialChars(AssetRenditionName), AssetRenditionFileFormat, ALCommon.TrimAndReplaceSpecialChars(SectionPath));

                    // The separator is empty on the first pass and "," afterwards. For example,
                    // ids 7 then 9 append "7" and then ",9", giving "7,9".
                    DAIDS.AppendFormat("{0}{1}", DAIDList, DAID);
                    DAIDList = ",";
                 
                    // Setting Length to 0 empties the builder so it can be reused for each asset.
                    FormattedDownloadLink.Length = 0;
                    FormattedDownloadLink.AppendFormat("{0}:{1}{2}/{3}", Protocol, FormattedMountPoint, DAID, ALCommon.GetDigitalAssetDownloadFileName(DAName, AssetRenditionFileFormat, 1, "Original", TenantName));
                    DAXPath.AppendChildElement("", "DOWNLOADLINK", "", ALCommon.TrimAndReplaceSpecialChars(FormattedDownloadLink.ToString()));
                    // PATH takes the raw section path, unlike SECTIONPATH in the batch XML.
                    DAXPath.AppendChildElement("", "PATH", "", SectionPath);

                    // These subtrees are removed only after their values were read above, and the
                    // removal changes the document whose OuterXml is returned.
                    OtherDANav = DAXPath.SelectSingleNode(@"SECTION_DIGITALASSET");
                    OtherDANav.DeleteSelf();

                    OtherDANav = DAXPath.SelectSingleNode(@"DIGITALASSET_CURRENTORIGINALRENDITION");
                    OtherDANav.DeleteSelf();      
                }

                // The wrapper is added only when at least one asset was appended.
                if (BatchDownloadInput.Length > 0)
                {
                    BatchDownloadInput.Insert(0, @"<BATCHDOWNLOAD>");
                    BatchDownloadInput.Append(@"</BATCHDOWNLOAD>");
                }

                str_DAIDList = DAIDS.ToString();

                // The root must be SEARCHOUTPUTXML; otherwise the navigator is null, the next call
                // throws, and the catch reports it.
                BatchDANav = NAVIGATOR.SelectSingleNode("SEARCHOUTPUTXML");
                BatchDANav.AppendChildElement("", "DATETIME", "", "");

                //add the current date and time to the search output xml
                DateTimeNav = NAVIGATOR.SelectSingleNode("SEARCHOUTPUTXML/DATETIME");
                // Each part comes from a separate DateTime.Now read. Month, day, hour, minute and
                // second are two digits with leading zeros, and HH is 24-hour, so 9 pm gives "21".
                DateTimeNav.AppendChildElement("", "YEAR", "", DateTime.Now.Year.ToString());
                DateTimeNav.AppendChildElement("", "MONTH", "", DateTime.Now.ToString("MM"));
                DateTimeNav.AppendChildElement("", "DAY", "", DateTime.Now.ToString("dd"));
                DateTimeNav.AppendChildElement("", "HOUR", "", DateTime.Now.ToString("HH"));
                DateTimeNav.AppendChildElement("", "MINUTE", "", DateTime.Now.ToString("mm"));
                DateTimeNav.AppendChildElement("", "SECOND", "", DateTime.Now.ToString("ss"));

                BatchDownloadInputXML = BatchDownloadInput.ToString();
                SearchOutputXML = XMLDOC.OuterXml;
            }
            catch (Exception ex)
            {
                // Only the message text is kept, not error XML. SendFiles wraps it and creates no
                // job.
                ErrorXML = ex.Message;
            }

            // In SendFiles this is the empty value GetCheckoutProcessID left unless the catch
            // above ran.
            return ErrorXML;
        }

        /// <summary>
        /// To create the job congif xml 
        /// </summary>
        private string GetConfigXML(string str_DAIDList)
        {
            // DESTINATIONDIRECTORY gets the mount point unchanged, USERNAME gets the
            // comma-separated asset id list, OVERWRITEFILES is fixed to TRUE, and the other
            // elements stay empty.
            StringBuilder JobConfigXML = new StringBuilder(100);
            JobConfigXML.AppendFormat(@"<CONFIGURATION>
	                             <DESTINATIONDIRECTORY>{0}</DESTINATIONDIRECTORY>
	                             <FOLDERNAME></FOLDERNAME>
	                             <USERNAME>{1}</USERNAME>
	                             <NOTIFYUSERSLIST></NOTIFYUSERSLIST>
	                             <NOTIFYSENDER></NOTIFYSENDER>
                                 <OVERWRITEFILES>TRUE</OVERWRITEFILES>    
	                             <USERLIST>
	                            </USERLIST>
                                </CONFIGURATION>", PublishingMountPoint, str_DAIDList);
            return JobConfigXML.ToString();
        }

        /// <summary>
        /// To prepare the job name
        /// </summary>
        /// <param name="PlugInType"></param>
        /// <param name="JobName"></param>
        /// <param name="DAMJobName"></param>
        private void PrepareDAMJobName(string PlugInType, string JobName, ref string DAMJobName)
        {
            StringBuilder JobNameTemp = new StringBuilder();
            string MonthName = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month);
            // The three-letter month (the whole name when it is shorter) comes from the current UI
            // culture, so the job name differs by language. For example:
            // "DAMCopy_PublishContent_5Mar2024 9715".
            JobNameTemp.AppendFormat(@"{0}_{1}_{2}{3}{4} {5}{6}{7}", PlugInType, JobName, System.DateTime.Now.Day, MonthName.Substring(0, Math.Min(3, MonthName.Length)),
                System.DateTime.Now.Year, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
            DAMJobName = JobNameTemp.ToString();
        }

        /// <summary>
        /// To get the checkout process id
        /// </summary>
        /// <param name="CheckoutProcessID"></param>
        /// <returns></returns>
        private string GetCheckoutProcessID(ref string CheckoutProcessID)
        {
            // Asks the facade for "DAMCopy" checkout processes and stores the facade's error
            // string in ErrorXML. CheckoutProcessID is set only when that string is null or empty.
            XPathDocument XPATHDOC = null;
            XPathNavigator NAVIGATOR = null;

            string SearchOutPutXML = null;
     
            ErrorXML = CheckoutProcessFacadeObj.GetDAMCheckoutProcesses("DAMCopy", ref SearchOutPutXML);
            if (string.IsNullOrEmpty(ErrorXML) == true)
            {
                XPATHDOC = new XPathDocument(new StringReader(SearchOutPutXML));
                NAVIGATOR = XPATHDOC.CreateNavigator();
                // SelectSingleNode takes the first DAMASSETPROCESS in document order; if there is
                // none, .Value throws, and SendFiles' catch reports it.
                CheckoutProcessID = NAVIGATOR.SelectSingleNode("SEARCHOUTPUTXML/DAMASSETPROCESSCOLLECTION/DAMASSETPROCESS/DAMASSETPROCESSID").Value;
            }
            return ErrorXML;
        }
    }
}
