#region NameSpaces

using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Configuration;

using Welbeza.Solutions.Facade.InfrastructureFacade;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Solutions.Facade.TMSFacade;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALInfrastructureWS;

#endregion

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// This class is responsible for performing CheckIn operations.
    /// </summary>
    public class DAM_CheckIn : DamFacadeBase
    {
        #region Constants
        /// <summary>
        /// The maximum allowed number of characters for PD file and xml file path.
        /// </summary>
        private const int MAX_ALLOWED_CHAR_FOR_CATALOGJOB_FILE = 249;
        #endregion
        #region Data Members

        /// <summary>
        /// Full path of the current job folder, in the form &lt;temp
        /// path&gt;\&lt;UserID&gt;\TmpJobs\&lt;JobName&gt;. PrepareJob and PrepareJobAsynch rebuild
        /// it, GetJobNameifLengthyFileName may shorten it, and MoveJob resets it to its JobPath
        /// argument. Both AssetInfo writers append "\AssetInfo" to it, so it must hold the job
        /// folder before either of them runs.
        /// </summary>
        private StringBuilder JobNamePath;
        /// <summary>
        /// Folder name of the current job: either the item name or "CatalogJob", then an underscore
        /// and a timestamp. It is cleared and refilled for each job instead of being reallocated,
        /// so one instance tracks only the most recent job.
        /// </summary>
        private StringBuilder JobName;
        /// <summary>
        /// Set by PrepareJob to the original file name without its last extension, e.g.
        /// "report.v2.pdf" gives "report.v2". It stays "" until PrepareJob finds an Original file.
        /// </summary>
        public string ItemName = "";
        /// <summary>
        /// Folder where the CatalogJob will be placed in temp folder for individual clients
        /// <TempFolder>\<UserID>\*****TmpJobs\JobName\AssetInfo file 
        /// and the selected assets
        /// </summary>
        private string TempJobFolderName = "TmpJobs";
        /// <summary>
        /// Holds the catalog thread
        /// </summary>
        private System.Threading.Thread ThreadCatalogAssets;
        #endregion Data Members


        #region Structure
        /// <summary>
        /// Structure for passing values to CatalogAssetsAsynch() in a thread
        /// </summary>
        public struct CatalogDigitalAssetInput
        {
            /// <summary>
            /// DigitalAssetCollection
            /// </summary>
            public string DigitalAssetCollection;
            /// <summary>
            /// SectionID
            /// </summary>
            public string SectionID;
            /// <summary>
            /// AdditionalInfoXml
            /// </summary>
            public string AdditionalInfoXml;
            /// <summary>
            /// SharedDrivePath
            /// </summary>
            public string SharedDrivePath;
            /// <summary>
            /// User
            /// </summary>
            public WindowsIdentity User;
        }
        #endregion Structure

        #region Public Methods

        /// <summary>
        /// Constructor initializes Digital Asset Management API. 
        /// </summary>
        /// <param name="SessionID">Session ID.</param>
        /// <param name="UserID">User ID.</param>
        /// <param name="TenantName">Tenant.</param>
        /// <param name="CurrentLanguage">Culture ID</param>
        public DAM_CheckIn(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // The two builders are created once here and later emptied with Remove(0, Length) and
            // refilled, so every method, including GetJobNameifLengthyFileName which receives them
            // as arguments, works on the same two objects.
            JobName = new StringBuilder();
            JobNamePath = new StringBuilder();
        }

        /// <summary>
        /// This method is responsible for preparing job folder
        /// </summary>
        public string PrepareJob(string FacetInformationXML, XPathNavigator xNavigator, ref string JobPath,
            ref string FolderHierarchy, string AdditionalInfoXml, string DigitalAssetID, bool ForCheckIn, string Section_Path)
        {
            //For taking the count of the UploadedFiles
            XPathNodeIterator xNodeIt = null;
            XPathNavigator xNav = null;
            XPathNavigator sectionIDNav = null;
            string strAssetInfo = "";
            string strSavedFilePath = "";
            string strOrgFilePath = "";
            string strOrgNewFilePath = "";
            string strOrgFileName = "";
            string strNTFSFolder = "";
            string strSectionID = "";
            string strSectionPath = "";
            string strFileName = "";
            int iLastIndex = 0;
            string strTempJobPath;
            string m_DateTime = null;
            bool blnFileNameLengthOK;
            try
            {
                # region "Get Section Path"
                // When the caller passes no Section_Path, the path is looked up from the SectionID
                // attribute of the first UploadedFiles element. If there is no such element,
                // sectionIDNav is null, the attribute read throws, and the outer catch returns the
                // message as error XML.
                if (string.IsNullOrEmpty(Section_Path))
                {
                    sectionIDNav = xNavigator.SelectSingleNode("descendant::UploadedFiles");
                    strSectionID = sectionIDNav.GetAttribute("SectionID", "");
                    strSectionPath = GetSectionPath(strSectionID);
                }
                else
                {
                    strSectionPath = Section_Path;
                }
                #endregion
                # region "Get Original File"
                // Only the first File whose RenditionType is exactly 'Original' names the job. Its
                // inner XML is treated as a path.
                xNav = xNavigator.SelectSingleNode("descendant::File[@RenditionType='Original']");
                # endregion "Get Original File"
                //There is only one Original File always
                if (xNav != null)
                {
                    strOrgFilePath = xNav.InnerXml;
                    // LastIndexOf gives -1 when the text has no backslash, so adding 1 yields 0
                    // and the whole text is kept as the file name.
                    strOrgFileName = strOrgFilePath.Substring(strOrgFilePath.LastIndexOf("\\") + 1) ;
                    ALSolutionCommon.DecodeSpecialCharacters (ref strOrgFileName);

                    # region "Prepare Job Folder"
                    // Cuts at the last dot only, so "a.b.c" yields "a.b"; a name with no dot is
                    // used unchanged as the item name.
                    iLastIndex = strOrgFileName.LastIndexOf('.');
                    if (iLastIndex != -1)
                    {
                        strFileName = strOrgFileName.Substring(0, iLastIndex);

                    }
                    else
                        strFileName = strOrgFileName;
                    //To pass it to metadataExtractor
                    ItemName = strFileName;
                    // The timestamp parts are joined without zero padding, so hour 9 and minute 5
                    // appear as "95" rather than "0905", and the stamp's length varies from one
                    // moment to another.
                    m_DateTime = string.Format("{0}{1}{2}{3}{4}{5}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                           DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    // The builder is a shared field that still holds the previous job's name, so
                    // it is emptied before the new name is appended.
                    JobName.Remove(0, JobName.Length);
                    JobName.AppendFormat("{0}_{1}", strFileName, m_DateTime);
                    // Get Installation Directory
                    InstallationDir = ALSolutionCommon.GetInstallationDir();
                    //Temporary Job path
                    JobNamePath.Remove(0, JobNamePath.Length);
                    // Example: temp path "T:\tmp", user "17" and file base "photo" give
                    // T:\tmp\17\TmpJobs\photo_<stamp>, and the same path is later returned through
                    // JobPath.
                    JobNamePath.AppendFormat("{0}\\{1}\\{2}\\{3}", ALSolutionCommon.GetTempPath(SessionID), UserID, TempJobFolderName, JobName);
                    //check for length for out of bounds error
                    blnFileNameLengthOK = GetJobNameifLengthyFileName(strFileName, JobName, JobNamePath, m_DateTime, strOrgFileName);
                    // GetJobNameifLengthyFileName receives the JobName and JobNamePath fields
                    // themselves and may rewrite both with a shortened job name. False means even
                    // the shortened Originals path plus the file name reaches 249 characters. No
                    // folder exists yet at that point, and the fixed CheckIn_LongFilePath error
                    // collection is returned in place of asset info.
                    if (!blnFileNameLengthOK)
                    {
                        strAssetInfo = "<ERRORCOLLECTION>\r\n" +
                                       "                                        <ERROR>\r\n" +
                                       "                                            <ERRORCODE>CheckIn_LongFilePath</ERRORCODE>\r\n" +
                                       "                                        </ERROR>\r\n" +
                                       "                                    </ERRORCOLLECTION>";
                        return strAssetInfo;
                    }
                    // Create Directory for Job Folder
                    try
                    {
                        // Folder creation has its own try so a failure reports a
                        // directory-specific message. A folder that already exists, such as one
                        // from the same file base within the same second, is reused.
                        if (!Directory.Exists(JobNamePath.ToString()))
                        {
                            Directory.CreateDirectory(JobNamePath.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        return ALSolutionCommon.PrepareErrorXML("Cannot create Job directory: " + ex.Message);
                    }
                    # endregion "Prepare Job Folder"

                    # region "Prepare Folder Hierarchy"

                    // The job name passes through EncodeSpecialCharacters before it is placed in
                    // the Name attribute of the FOLDER element.
                    strTempJobPath = JobName.ToString();
                    ALSolutionCommon.EncodeSpecialCharacters(ref  strTempJobPath);

                    StringBuilder strFolderHierarchy = new StringBuilder();
                    strFolderHierarchy.Append("<FOLDERCOLLECTION>");
                    strFolderHierarchy.Append("<FOLDER Name=\"" + strTempJobPath + "\">");
                    // Every File element is processed here, the Original included. Each produces
                    // its own SUBFOLDER entry, even when several share one NTFSFolder.
                    xNodeIt = xNavigator.Select("descendant::File");
                    foreach (XPathNavigator xnode in xNodeIt)
                    {
                        strNTFSFolder = xnode.GetAttribute("NTFSFolder", "");
                        strSavedFilePath = xnode.GetAttribute("SavedFilePath", "");

                        // NTFSFolder comes from the input XML. The folder is resolved against the
                        // job folder, and an error is returned before anything is created when it
                        // points elsewhere, e.g. "..\other". An empty NTFSFolder resolves to the
                        // job folder itself and passes.
                        if (!IsWithinFolder(JobNamePath.ToString(), JobNamePath.ToString() + "\\" + strNTFSFolder))
                        {
                            return ALSolutionCommon.PrepareErrorXML("Invalid rendition folder: " + strNTFSFolder);
                        }

                        if (!Directory.Exists(JobNamePath.ToString() + "\\" + strNTFSFolder))
                        {
                            Directory.CreateDirectory(JobNamePath.ToString() + "\\" + strNTFSFolder);
                        }
                        // Only the last backslash-separated segment of the File's inner text is
                        // kept as the target file name.
                        strOrgNewFilePath = xnode.InnerXml;
                        strOrgNewFilePath = strOrgNewFilePath.Substring(strOrgNewFilePath.LastIndexOf("\\") + 1);
                        // A folder whose upper-cased name does not contain ORIGINAL holds a
                        // derived rendition. Its file is renamed to the original full file name
                        // plus its own extension: original "photo.tif" and thumbnail "x1.jpg" give
                        // "photo.tif.jpg".
                        if (!strNTFSFolder.ToUpper().Contains("ORIGINAL"))
                        {
                            strOrgNewFilePath = strOrgFileName + Path.GetExtension(strOrgNewFilePath);
                        }

                        ALSolutionCommon.DecodeSpecialCharacters(ref strOrgNewFilePath);

                        strOrgFilePath = JobNamePath.ToString() + "\\" + strNTFSFolder + "\\" + strOrgNewFilePath;
                        // A second containment check on the full target path rejects file names
                        // that would resolve outside the rendition folder, such as "..\..\x.jpg".
                        if (!IsWithinFolder(JobNamePath.ToString() + "\\" + strNTFSFolder, strOrgFilePath))
                        {
                            return ALSolutionCommon.PrepareErrorXML("Invalid file name: " + strOrgNewFilePath);
                        }

                        ALSolutionCommon.DecodeSpecialCharacters(ref strSavedFilePath);
                        // The move removes the file from SavedFilePath. File.Move throws when the
                        // target already exists; the outer catch then returns error XML, and files
                        // moved earlier stay in the job folder.
                        File.Move(strSavedFilePath, strOrgFilePath);
                        strTempJobPath = strOrgFilePath;
                        ALSolutionCommon.EncodeSpecialCharacters(ref strTempJobPath);

                        // After encoding, any doubled apostrophe is collapsed to a single one
                        // before the path becomes FILE text.
                        if ((strTempJobPath.IndexOf("''") != -1))
                            strTempJobPath = strTempJobPath.Replace("''", "'");
                        strFolderHierarchy.Append("<SUBFOLDER Name='" + strNTFSFolder + "'>");
                        strFolderHierarchy.Append("<FILE>" + strTempJobPath + "</FILE>");
                        strFolderHierarchy.Append("</SUBFOLDER>");
                    }

                    # endregion "Prepare Folder Heirarchy"

                    # region "Prepare Asset Info file"
                    // PrepareAssetInfo writes <job folder>\AssetInfo using the JobNamePath field
                    // set above, and returns "" or error XML. That value becomes this method's
                    // result, while FolderHierarchy and JobPath below are filled in either case.
                    strAssetInfo = PrepareAssetInfo(FacetInformationXML, strSectionPath, strOrgFileName, AdditionalInfoXml, DigitalAssetID, ForCheckIn);
                    strTempJobPath = JobNamePath.ToString();
                    ALSolutionCommon.EncodeSpecialCharacters(ref strTempJobPath);
                    if ((strTempJobPath.IndexOf("''") != -1))
                        strTempJobPath = strTempJobPath.Replace("''", "'");
                    strFolderHierarchy.Append("<FILE>" + strTempJobPath + "\\AssetInfo" + "</FILE>");
                    strFolderHierarchy.Append("</FOLDER>");
                    strFolderHierarchy.Append("</FOLDERCOLLECTION>");
                    FolderHierarchy = strFolderHierarchy.ToString();
                    // JobPath receives the unencoded job folder path, unlike the encoded paths
                    // inside the hierarchy XML.
                    JobPath = JobNamePath.ToString();
                    # endregion "Prepare Asset Info file"

                }
                else
                {
                    // Without an Original rendition nothing is created or moved, and the ref
                    // outputs keep their incoming values.
                    return ALSolutionCommon.PrepareErrorXML("Original File must not be empty.");
                }

            }
            catch (Exception ex)
            {
                // Any exception from the section lookup, the file moves or the XML handling ends
                // the method with error XML. Folders created and files moved before the failure
                // are left in place.
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }

            return strAssetInfo;

        }

        /// <summary>
        /// This method is responsible for moving the Job to the mount point of smart catalog
        /// </summary>
        public string MoveJob(string JobPath, ref string FileListXML)
        {
            string mtPoint = "";
            string userName = "";

            try
            {
                InfrastructureFacadeClass objInfraFacade = new InfrastructureFacadeClass(base.SessionID, base.UserID,
                    base.TenantName, base.CurrentLanguage);

                // The mount point comes from the tenant setting CATALOGER/MOUNTPOINT. A non-empty
                // error from that lookup is returned as is, and an empty value yields the
                // CHECKIN_MOVEJOB_FILEWATCHERMOUNTPOINTNOTEXISTS error.
                ErrorXML = objInfraFacade.GetTenantSetting("CATALOGER/MOUNTPOINT", ref mtPoint);
                if (!string.IsNullOrEmpty(ErrorXML))
                {
                    return ErrorXML;
                }

                if (string.IsNullOrEmpty(mtPoint))
                {
                    return ALSolutionCommon.PrepareErrorXML("CHECKIN_MOVEJOB_FILEWATCHERMOUNTPOINTNOTEXISTS", "");
                }

                //For user login name
                userName = GetUserName(UserID);

                // JobNamePath is reset to the given JobPath so the instance field matches the job
                // being moved, even when MoveJob is called on an instance that did not prepare the
                // job.
                JobNamePath.Remove(0, JobNamePath.Length);
                JobNamePath.Append(JobPath);

                // FileTransfer.MoveJob takes the folder hierarchy XML by reference, the mount
                // point, and the login name from GetUserName, which falls back to UserID. Its
                // return value replaces ErrorXML, so any search error GetUserName stored there is
                // overwritten.
                FileTransfer objFileTransfer = new FileTransfer(base.SessionID, base.UserID, base.TenantName,
                    base.CurrentLanguage);

                ErrorXML = objFileTransfer.MoveJob(ref FileListXML,mtPoint,userName);
            }
            catch (Exception Ex)
            {

                // The exception message is joined to a fixed lead-in with the "$BR$" marker before
                // PrepareErrorXML wraps it.
                ErrorXML = "Exception occured while moving job to catalog folder. Details are as follows,";

                ErrorXML = ErrorXML + "$BR$" + Ex.Message;

                return ALSolutionCommon.PrepareErrorXML(ErrorXML);
            }
            // Returns whatever FileTransfer.MoveJob returned; CatalogAssetsAsynch keeps it in
            // ErrorXML as the run's outcome.
            return ErrorXML;

        }
        /// <summary>
        /// This function is responsible for Preparing the Asset Info XML file
        /// </summary>
        public string PrepareAssetInfo(string FacetInformationXML, string SectionPath, string OriginalFileName, string AdditionalInfoXml,
                                        string DigitalAssetID, bool ForCheckIn)
        {
            StringBuilder assetInfo = null;
            int strDAssetCount = 0;
            XmlDocument xdoc = null;
            XmlDocument xdoc1 = null;
            StringBuilder strBuilder = null;
            StreamWriter sw;
            try
            {
                // The facet and additional-info XML are merged only when both are non-empty.
                // Otherwise the facet XML is kept as it is, after its FACETINFORMATION wrapper
                // tags are stripped.
                if ((FacetInformationXML != "" && FacetInformationXML != null) && (AdditionalInfoXml != "" && AdditionalInfoXml != null))
                {
                    xdoc = new XmlDocument();
                    xdoc1 = new XmlDocument();
                    // FacetInformationXML must be one well-formed element. AdditionalInfoXml may
                    // be several sibling elements, so it is wrapped in ADDITIONALINFO before
                    // parsing.
                    xdoc.LoadXml(FacetInformationXML);

                    strBuilder = new StringBuilder(200);
                    strBuilder.Append("<ADDITIONALINFO>" + AdditionalInfoXml + "</ADDITIONALINFO>");
                    xdoc1.LoadXml(strBuilder.ToString());
                    XmlNode node;
                    // Only additional-info elements with a TYPE attribute are merged, and only
                    // when the facet root has a child of the same name. Example: facet
                    // <F><REL><T><A>1</A></T></REL></F> and additional <REL
                    // TYPE="x"><T><A>2</A><B>3</B></T></REL> give A set to 2 and B appended under
                    // T.
                    foreach (XmlNode childNode in xdoc1.SelectNodes("/ADDITIONALINFO/*[@TYPE]"))
                    {
                        node = childNode;
                        if (xdoc.DocumentElement.SelectSingleNode(node.Name) != null)
                        {
                            // Only the first child of the matching element is walked. Its children
                            // are the field elements, addressed by the path REL/T/field under the
                            // facet root.
                            XmlNode dummyNode = node.ChildNodes[0];
                            foreach (XmlNode child in dummyNode.ChildNodes)
                            {
                                if ((xdoc.DocumentElement.SelectSingleNode(node.Name + "/" + dummyNode.Name + "/" + child.Name)) != null)
                                {
                                    xdoc.DocumentElement.SelectSingleNode(node.Name + "/" + dummyNode.Name + "/" + child.Name).InnerXml = child.InnerXml;
                                }
                                else
                                {
                                    xdoc.DocumentElement.SelectSingleNode(node.Name + "/" + dummyNode.Name).InnerXml += child.OuterXml;
                                }
                            }
                            // The merged element is removed from the additional info so it is not
                            // written a second time when AdditionalInfoXml is rebuilt below.
                            node.ParentNode.RemoveChild(node);
                        }
                    }



                    // Both strings are replaced by their root's inner XML, which drops the wrapper
                    // elements so the children can be placed directly inside DIGITALASSET.
                    FacetInformationXML = xdoc.DocumentElement.InnerXml;
                    AdditionalInfoXml = xdoc1.DocumentElement.InnerXml;
                }
                else
                {
                    // A null FacetInformationXML reaches IndexOf here and throws. The catch then
                    // returns error XML and no AssetInfo file is written.
                    if (FacetInformationXML.IndexOf("<FACETINFORMATION>") != -1)
                    {
                        FacetInformationXML = FacetInformationXML.Replace("<FACETINFORMATION>", "");
                        FacetInformationXML = FacetInformationXML.Replace("</FACETINFORMATION>", "");
                    }
                }
                // The asset name is encoded and doubled apostrophes are collapsed, the same
                // treatment PrepareJob gives to paths.
                ALSolutionCommon.EncodeSpecialCharacters(ref OriginalFileName);
                if (OriginalFileName.IndexOf("''") != -1)
                {
                    OriginalFileName = OriginalFileName.Replace("''", "'");
                }



                assetInfo = new StringBuilder();
                // Both branches mark ForCheckin='TRUE'. A false ForCheckIn only adds
                // EnableVersioning='TRUE'.
                if (ForCheckIn)
                {
                    assetInfo.Append("<ASSETINFO ForCheckin='TRUE'>");
                }
                else
                {
                    assetInfo.Append("<ASSETINFO ForCheckin='TRUE' EnableVersioning='TRUE'>");
                }

                ALSolutionCommon.EncodeSpecialCharacters(ref SectionPath);
                assetInfo.AppendFormat("<SECTION Path=\"{0}\">", SectionPath);
                assetInfo.Append("<DIGITALASSET>");
                assetInfo.AppendFormat("<NAME>{0}</NAME>", OriginalFileName);
                // The DIGITALASSETID element is written only for a non-empty ID; without it the
                // asset is identified only by NAME.
                if (DigitalAssetID != null && DigitalAssetID != "")
                {
                    assetInfo.AppendFormat("<DIGITALASSETID>{0}</DIGITALASSETID>", DigitalAssetID);
                }

                if (FacetInformationXML != null && FacetInformationXML != "")
                {
                    assetInfo.Append(FacetInformationXML);
                }
                if (AdditionalInfoXml != null && AdditionalInfoXml != "")
                {
                    assetInfo.Append(AdditionalInfoXml);
                }
                assetInfo.Append("</DIGITALASSET>");

                assetInfo.Append("</SECTION>");
                // strDAssetCount is never changed, so the count written is always 1, matching the
                // single DIGITALASSET built above.
                assetInfo.AppendFormat("<DIGITALASSETCOUNT>{0}</DIGITALASSETCOUNT>", strDAssetCount + 1);
                assetInfo.Append("</ASSETINFO>");

                // The file lands in the folder held by JobNamePath, so this method relies on
                // PrepareJob or another caller having set that field. The StreamWriter overwrites
                // any earlier AssetInfo there.
                sw = new StreamWriter(JobNamePath.ToString() + "\\AssetInfo");

                sw.Write(assetInfo.ToString());

                sw.Close();
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML("Error occured while preparing AssetInfo file :" + ex.Message);
            }
            // An empty string means the AssetInfo file was written; callers pass it on as their
            // own result.
            return "";
        }
        /// <summary>
        /// Method for converting the items got from portal content brower into one
        /// string
        /// </summary>
        public void CatalogDigitalAssets(string DigitalAssetCollection, string SectionID, string AdditionalInfoXml)
        {
            // ParameterizedThreadStart takes a single object, so all inputs travel together in
            // this struct, which is boxed when passed to Start.
            CatalogDigitalAssetInput objCreateDigitalAssetInput = new CatalogDigitalAssetInput();
            string strSharedDrivePath = null;

            // SharedDrivePath is filled with the session temp path. The worker, however, decides
            // whether to impersonate from the SHAREDDRIVEROOT app setting, not from this field.
            strSharedDrivePath = ALSolutionCommon.GetTempPath(SessionID);

            objCreateDigitalAssetInput.AdditionalInfoXml = AdditionalInfoXml;
            objCreateDigitalAssetInput.SectionID = SectionID;
            objCreateDigitalAssetInput.DigitalAssetCollection = DigitalAssetCollection;
            objCreateDigitalAssetInput.SharedDrivePath = strSharedDrivePath;
            // The caller's Windows identity is captured on the calling thread and handed to the
            // worker, which impersonates it when SHAREDDRIVEROOT is configured.
            objCreateDigitalAssetInput.User = WindowsIdentity.GetCurrent();

            //Passing values to the Thread
            ParameterizedThreadStart pThreadCreateDigitalAsset = new ParameterizedThreadStart(CatalogAssetsAsynch);

            // The thread reference is kept in ThreadCatalogAssets, which the worker uses when it
            // finishes. As a background thread it does not keep the process alive, and this method
            // returns at once without any result; the outcome ends up only in ErrorXML.
            ThreadCatalogAssets = new System.Threading.Thread(pThreadCreateDigitalAsset);
            ThreadCatalogAssets.IsBackground = true;
            ThreadCatalogAssets.Name = "CatalogAssetsAsynch";
            ThreadCatalogAssets.Start(objCreateDigitalAssetInput);
        }

        /// <summary>
        /// This method is responsible for creating digital assets
        /// </summary>
        public void CatalogAssetsAsynch(Object ObjCreateDigitalAssetInput)
        {
            XPathDocument xdoc1 = null;
            XPathNavigator Navigate = null;
            CatalogDigitalAssetInput objCreateDigitalAssetInput;
            StringBuilder UploadedFiles = null;
            string strFileInformation = "";
            string strHierarchy = "";
            string strJobPath = "";
            string SharedDrivePath = null;
            WindowsIdentity objRunimpersonateUser = null;
            WindowsImpersonationContext impersonatedUser = null;
            bool blnImpersonation = false;

            // Unboxes the struct passed to Thread.Start; any other argument type throws
            // InvalidCastException here.
            objCreateDigitalAssetInput = (CatalogDigitalAssetInput)ObjCreateDigitalAssetInput;

            SharedDrivePath = ConfigurationManager.AppSettings["SHAREDDRIVEROOT"];
            // Impersonation is turned on only when SHAREDDRIVEROOT is set. The context returned by
            // Impersonate is kept so the same identity can be reverted below.
            if (!string.IsNullOrEmpty(SharedDrivePath))
            {
                objRunimpersonateUser = objCreateDigitalAssetInput.User;
                impersonatedUser = objRunimpersonateUser.Impersonate();
                blnImpersonation = true;
            }

            string DigitalAssetCollection = objCreateDigitalAssetInput.DigitalAssetCollection;
            string SectionID = objCreateDigitalAssetInput.SectionID;
            string AdditionalInfoXml = objCreateDigitalAssetInput.AdditionalInfoXml;

            // ErrorXML is cleared so that an empty value after the run means every stage succeeded
            // or had nothing to do.
            ErrorXML = "";
            UploadedFiles = new StringBuilder();

            //Fetching Information about the file/files taken for Upload/CheckIn
            strFileInformation = GetFileInformation(DigitalAssetCollection);

            // GetFileInformation returns null when the search fails and "" when no rendition file
            // was obtained. Either way UploadedFiles stays empty and no job is prepared.
            if (strFileInformation != null && strFileInformation != "")
            {
                // The SectionID attribute on UploadedFiles is the only place PrepareJobAsynch
                // reads the target section from. Result example: <UploadedFiles
                // SectionID='5'><File .../>...</UploadedFiles>.
                UploadedFiles.Append("<UploadedFiles SectionID='" + SectionID + "'>");
                UploadedFiles.Append(strFileInformation);
                UploadedFiles.Append("</UploadedFiles>");
            }

            // StringBuilder.ToString never returns null, so this test only checks whether any File
            // elements were added.
            if (UploadedFiles.ToString() != null && UploadedFiles.ToString() != "")
            {
                xdoc1 = new XPathDocument(new StringReader(UploadedFiles.ToString()));
                Navigate = xdoc1.CreateNavigator();

                // PrepareJobAsynch returns "" on success, but also returns "" without building a
                // hierarchy when SectionID is empty or no Original file exists. That is why the
                // hierarchy is checked before MoveJob.
                ErrorXML = PrepareJobAsynch(Navigate, ref strJobPath, ref strHierarchy, AdditionalInfoXml, true);

                if (ErrorXML == null || ErrorXML == "")
                {
                    if (!string.IsNullOrEmpty(strHierarchy))
                    {
                        ErrorXML = MoveJob(strJobPath, ref strHierarchy);
                    }
                }
            }

            // Undo reverts to the identity the thread had before Impersonate, so later code on
            // this thread no longer runs as the calling user.
            if (blnImpersonation)
            {
                impersonatedUser.Undo();
            }
            //Aborts the thread.
            ThreadCatalogAssets.Abort();
        }

        /// <summary>
        /// This function is used to check whether the service is running or not
        /// </summary>
        public bool IsServiceRunning(string ServiceName)
        {            
            string strInstallCataloger = null;
            string commProtocol;
            string serverAdd;
            string webSrvUrl;
            //Added for remote cataloger
            strInstallCataloger = ALCommon.ReadRegistryValue("SOFTWARE\\WELBEZA\\",
                                    "CatalogerInstalled");
            // A value of "1" means the cataloger is installed locally and the service is checked
            // on this machine. "0" means it is checked remotely through the infrastructure web
            // service. Any other value, including a missing one, gives false.
            if (strInstallCataloger == "1")
            {
                return ALCommon.IsServiceRunning(ServiceName);
            }
            else if (strInstallCataloger == "0")
            {
                commProtocol = ALCommon.ReadRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER",
                                    "Communication Protocol");
                                                            
                serverAdd = ALCommon.ReadRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER",
                                    "Server Address");

                webSrvUrl = commProtocol + serverAdd + "/ALServices/ALInfrastructureWS.asmx";

                InfrastructureService objInfra = new InfrastructureService();
                objInfra.Url = webSrvUrl;

                ALServiceHeader objServiceHeader = new ALServiceHeader();
                // Convert.ToUInt64 requires UserID and SessionID to be numeric strings. A
                // FormatException or OverflowException propagates to the caller, since this method
                // has no catch.
                objServiceHeader.UserID = Convert.ToUInt64(UserID);
                objServiceHeader.SessionID = Convert.ToUInt64(SessionID);
                objServiceHeader.TenantName = TenantName;
                objServiceHeader. Language = CurrentLanguage;                
                objInfra.ALServiceHeaderValue = objServiceHeader;                

                return objInfra.IsServiceRunning(ServiceName);
            }
            else
            {
                return false;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This function is used to get the name of the user logged in
        /// </summary>
        /// <param name="UserID">User ID, returned when no login name is found</param>
        private string GetUserName(string UserID)
        {
            Search objSearch = null;
            String webServiceURL = "";
            StringBuilder strBuilder;

            //The name of the User
            String userName = UserID;
            XPathDocument xdoc = null;
            XPathNavigator xNavigate = null;

            // The search asks for the USER entity whose USERID equals the given ID, returning
            // USERID and LOGINNAME. TenantName, CurrentLanguage, UserID and SessionID are spliced
            // into the XML text unescaped.
            strBuilder = new StringBuilder();

            strBuilder.Append("<INPUTXML>");
            strBuilder.Append("<SESSIONINFO TenantName=\"" + TenantName + "\" Language=\"" + CurrentLanguage + "\" UserID=\"" + UserID + "\" SessionID=\"" + SessionID + "\"/>");
            strBuilder.Append("<SEARCHCOLLECTION>");
            strBuilder.Append("<SEARCH>");
            strBuilder.Append("<TARGETOBJECT>USER</TARGETOBJECT>");
            strBuilder.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
            strBuilder.Append("<SORTCOLUMN>USERID</SORTCOLUMN>");
            strBuilder.Append("<SORTORDER>ASC</SORTORDER>");
            strBuilder.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            strBuilder.Append("<SEARCHSTRING/>");
            strBuilder.Append("<SEARCHALLFACETS>true</SEARCHALLFACETS>");
            strBuilder.Append("<FILTERMODE ApplyFilter=\"\"/>");
            strBuilder.Append("<FILTERLIST>");
            strBuilder.Append("<FILTER>");
            strBuilder.Append("<FIELDNAME>USERID</FIELDNAME>");
            strBuilder.Append("<OPERATOR>EQUALTO</OPERATOR>");
            strBuilder.Append("<FIELDVALUE>" + UserID + "</FIELDVALUE>");
            strBuilder.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            strBuilder.Append("<NAVIGATIONPATH>USER</NAVIGATIONPATH>");
            strBuilder.Append("</FILTER>");
            strBuilder.Append("</FILTERLIST>");
            strBuilder.Append("<FIELDCOLLECTION>");
            strBuilder.Append("<TARGETENTITYFIELDS>");
            strBuilder.Append("<FIELD>USERID</FIELD>");
            strBuilder.Append("<FIELD>LOGINNAME</FIELD>");
            strBuilder.Append("</TARGETENTITYFIELDS>");
            strBuilder.Append("</FIELDCOLLECTION>");
            strBuilder.Append("</SEARCH>");
            strBuilder.Append("</SEARCHCOLLECTION>");
            strBuilder.Append("</INPUTXML>");

            objSearch = new Search();

            // Without a configured ALSearchWS URL no search is made and the method returns UserID
            // unchanged.
            webServiceURL = GetWebServiceURL("ALSearchWS");                
            if (!string.IsNullOrEmpty(webServiceURL))
            {
                objSearch.Url = webServiceURL;

                // The search writes into the inherited ErrorXML and OutputXml fields, replacing
                // whatever they held before.
                ErrorXML = objSearch.DoSearch(strBuilder.ToString(), ref OutputXml);

                if (string.IsNullOrEmpty(ErrorXML))
                {
                    xdoc = new XPathDocument(new StringReader(OutputXml));
                    xNavigate = xdoc.CreateNavigator();

                    // The first LOGINNAME anywhere in the result is used. If the search fails or
                    // finds no user, userName keeps its initial value, the UserID.
                    XPathNavigator userNameNavigator = xNavigate.SelectSingleNode("descendant::LOGINNAME");

                    if (userNameNavigator != null)
                    {
                        userName = userNameNavigator.Value;
                    }
                }
            }                

            return userName;
        }

        /// <summary>
        /// This function returns the SectionPath corresponding to SectionID
        /// </summary>
        /// <param name="SectionID">Section ID</param>
        private string GetSectionPath(string SectionID)
        {
            SearchConfiguration objSearchConfiguration = null;            
            XPathDocument xdoc = null;
            XPathNavigator xNavigator = null;
            XPathNavigator xNavPath = null;
            StringReader objStringReader = null;
            string OutputXml = "";
            string ErrorStr = "";

            try
            {
                // The section search uses the SearchConfiguration facade with this instance's
                // session values and the XML from PrepareSerchXml.
                objSearchConfiguration = new SearchConfiguration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                ErrorStr = objSearchConfiguration.DoSearch(PrepareSerchXml(SectionID), ref OutputXml);

                if (string.IsNullOrEmpty(ErrorStr))
                {
                    objStringReader = new StringReader(OutputXml);

                    xdoc = new XPathDocument(objStringReader);

                    xNavigator = xdoc.CreateNavigator();

                    // The first PATH element anywhere in the result is the section path. A search
                    // error or a missing PATH leads to the final return of "".
                    xNavPath = xNavigator.SelectSingleNode("descendant::PATH");

                    if (xNavPath != null)
                        return xNavPath.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return "";
        }

        /// <summary>
        /// This function is used to prepare the Search XML to get the SectionPath corresponding to the SectionID
        /// </summary>
        /// <param name="SectinID">Section ID</param>
        private string PrepareSerchXml(string SectinID)
        {
            // Builds a SECTION search filtered by SECTIONID EQUALTO the given ID and returning
            // SECTIONID and PATH; GetSectionPath reads the first PATH from the result. The ID and
            // the session values are inserted into the XML text unescaped.
            StringBuilder inputXmlBuilder = new StringBuilder();
            inputXmlBuilder.Append("<INPUTXML>");
            inputXmlBuilder.Append("<SESSIONINFO TenantName=\"" + TenantName + "\" Language=\"" + CurrentLanguage + "\" UserID=\"" + UserID + "\" SessionID=\"" + SessionID + "\"/>");
            inputXmlBuilder.Append("<SEARCHCOLLECTION>");
            inputXmlBuilder.Append("<SEARCH>");
           inputXmlBuilder.Append("<TARGETOBJECT>SECTION</TARGETOBJECT>");
            inputXmlBuilder.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
            inputXmlBuilder.Append("<SORTCOLUMN>SECTIONID</SORTCOLUMN>");
            inputXmlBuilder.Append("<SORTORDER>ASC</SORTORDER>");
            inputXmlBuilder.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            inputXmlBuilder.Append("<SEARCHSTRING/>");
            inputXmlBuilder.Append("<SEARCHALLFACETS>true</SEARCHALLFACETS>");
            inputXmlBuilder.Append("<FILTERMODE ApplyFilter=\"\"/>");
            inputXmlBuilder.Append("<FILTERLIST>");
            inputXmlBuilder.Append("<FILTER>");
            inputXmlBuilder.Append("<FIELDNAME>SECTIONID</FIELDNAME>");
            inputXmlBuilder.Append("<OPERATOR>EQUALTO</OPERATOR>");
            inputXmlBuilder.Append("<FIELDVALUE>" + SectinID + "</FIELDVALUE>");
            inputXmlBuilder.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            inputXmlBuilder.Append("<NAVIGATIONPATH>SECTION</NAVIGATIONPATH>");
            inputXmlBuilder.Append("</FILTER>");
            inputXmlBuilder.Append("</FILTERLIST>");
            inputXmlBuilder.Append("<FIELDCOLLECTION>");
            inputXmlBuilder.Append("<TARGETENTITYFIELDS>");
            inputXmlBuilder.Append("<FIELD>SECTIONID</FIELD>");
            inputXmlBuilder.Append("<FIELD>PATH</FIELD>");
            inputXmlBuilder.Append("</TARGETENTITYFIELDS>");
            inputXmlBuilder.Append("</FIELDCOLLECTION>");
            inputXmlBuilder.Append("</SEARCH>");
            inputXmlBuilder.Append("</SEARCHCOLLECTION>");
            inputXmlBuilder.Append("</INPUTXML>");
            return inputXmlBuilder.ToString();
        }
        /// <summary>
        /// To read from Registry keys
        /// </summary>
        /// <param name="Key">Sub key under HKEY_LOCAL_MACHINE</param>
        /// <param name="StringKey">Name of the value</param>
        public string ReadRegistryKey(string Key, string StringKey)
        {
            RegistryKey rkey = null;
            string s = null;
            object o = null;
            try
            {
                // A null key name or value name returns null at once, before the registry is
                // opened.
                if (Key == null || StringKey == null)
                {
                    return null;
                }

                // The key is opened under HKEY_LOCAL_MACHINE for reading; OpenSubKey returns null
                // when the key does not exist, and null is passed back.
                rkey = Registry.LocalMachine.OpenSubKey(Key);
                if (rkey == null)
                {
                    return null;
                }
                // GetValue returns null for a missing value name, and the key is closed before
                // null is returned.
                o = rkey.GetValue(StringKey);
                if (o == null)
                {
                    rkey.Close();
                    return null;
                }
                // Convert.ToString turns any stored registry type into text; for example, a DWORD
                // value 1 becomes "1".
                s = Convert.ToString(o);
                rkey.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Prepares a batch catalog job from the UploadedFiles XML built by CatalogAssetsAsynch.
        /// Files named by each File element's text are moved into rendition subfolders of a new
        /// CatalogJob folder, the hierarchy is built, and PrepareBatchCatalogAssetInfo writes
        /// AssetInfo. It returns "" or error XML. An empty SectionID or a missing Original file
        /// also returns "", with JobPath and FolderHierarchy left untouched.
        /// </summary>
        private string PrepareJobAsynch(XPathNavigator xNavigator, ref string JobPath, ref string FolderHierarchy, string AdditionalInfoXml, bool ForCheckIn)
        {
            //For taking the count of the UploadedFiles
            XPathNodeIterator xNodeIt = null;
            XPathNavigator xNav = null;
            XPathNavigator sectionIDNav = null;
            string strAssetInfo = "";
            string strOrgFilePath = null;
            string strOrgNewFilePath = null;
            string strOrgFileName = "";
            string strNTFSFolder = "";
            string strSectionID = "";
            string strSectionPath = "";
            string strTempJobPath = null;

            try
            {
                # region "Get Section Path"
                sectionIDNav = xNavigator.SelectSingleNode("descendant::UploadedFiles");
                strSectionID = sectionIDNav.GetAttribute("SectionID", "");
                // The section ID is required here. Unlike PrepareJob, this path has no way to pass
                // the section path directly.
                if (strSectionID != "" && strSectionID != null)
                {
                    strSectionPath = GetSectionPath(strSectionID);

                    # endregion "Get Section Path"

                    # region "Get Original File"

                    xNav = xNavigator.SelectSingleNode("descendant::File[@RenditionType='Original']");
                    # endregion "Get Original File"

                    //There is only one Original File always
                    if (xNav != null)
                    {
                        strOrgFilePath = xNav.InnerXml;
                        strOrgFileName = strOrgFilePath.Substring(strOrgFilePath.LastIndexOf("\\") + 1);
                        ALSolutionCommon.DecodeSpecialCharacters (ref strOrgFileName);

                        # region "Prepare Job Folder"
                        JobName.Remove(0, JobName.Length);
                        // Every batch job is named "CatalogJob_" plus the unpadded timestamp, so
                        // two jobs started in the same second share a folder. No length check is
                        // made, unlike PrepareJob.
                        JobName.AppendFormat("{0}_{1}{2}{3}{4}{5}{6}", "CatalogJob", DateTime.Now.Year,
                                        DateTime.Now.Month, DateTime.Now.Day,
                                        DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                        // Get Installation Directory
                        InstallationDir = ALSolutionCommon.GetInstallationDir();
                        //Temporary Job path
                        JobNamePath.Remove(0, JobNamePath.Length);
                        JobNamePath.AppendFormat("{0}\\{1}\\{2}\\{3}", ALSolutionCommon.GetTempPath(SessionID), UserID, TempJobFolderName, JobName);
                        // Create Directory for Job Folder
                        try
                        {
                            if (!Directory.Exists(JobNamePath.ToString()))
                            {
                                Directory.CreateDirectory(JobNamePath.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            return ALSolutionCommon.PrepareErrorXML("Cannot create Job directory: " + ex.Message);
                        }

                        # endregion "Prepare Job Folder"

                        # region "Prepare Folder Hierarchy"

                        strTempJobPath = JobName.ToString();
                        ALSolutionCommon.EncodeSpecialCharacters(ref  strTempJobPath);

                        StringBuilder strFolderHierarchy = new StringBuilder();
                        strFolderHierarchy.Append("<FOLDERCOLLECTION>");
                        strFolderHierarchy.Append("<FOLDER Name=\"" + strTempJobPath + "\">");
                        xNodeIt = xNavigator.Select("descendant::File");
                        foreach (XPathNavigator xnode in xNodeIt)
                        {
                            // GetFileInformation sets NTFSFolder to the rendition type plus "s",
                            // e.g. "Originals", "Thumbnails" or "Previews". The containment check
                            // still guards against other values.
                            strNTFSFolder = xnode.GetAttribute("NTFSFolder", "");
                            if (!IsWithinFolder(JobNamePath.ToString(), JobNamePath.ToString() + "\\" + strNTFSFolder))
                            {
                                return ALSolutionCommon.PrepareErrorXML("Invalid rendition folder: " + strNTFSFolder);
                            }
                            if (!Directory.Exists(JobNamePath.ToString() + "\\" + strNTFSFolder))
                            {
                                Directory.CreateDirectory(JobNamePath.ToString() + "\\" + strNTFSFolder);
                            }

                            // The target name comes from the OriginalFileName attribute rather
                            // than from the source path. GetFileInformation has already appended
                            // the format to non-original renditions, so no renaming happens here.
                            strOrgNewFilePath = xnode.GetAttribute("OriginalFileName", "");

                            ALSolutionCommon.DecodeSpecialCharacters(ref strOrgNewFilePath);
                            strOrgFilePath = JobNamePath.ToString() + "\\" + strNTFSFolder + "\\" + strOrgNewFilePath;
                            if (!IsWithinFolder(JobNamePath.ToString() + "\\" + strNTFSFolder, strOrgFilePath))
                            {
                                return ALSolutionCommon.PrepareErrorXML("Invalid file name: " + strOrgNewFilePath);
                            }
                            // xnode.Value is the File element's text, the local download path. The
                            // move takes the file out of the download folder, and File.Move throws
                            // when two assets produce the same target name in one rendition
                            // folder.
                            File.Move(xnode.Value, strOrgFilePath);
                            strTempJobPath = strOrgFilePath;
                            ALSolutionCommon.EncodeSpecialCharacters(ref  strTempJobPath);
                            strFolderHierarchy.Append("<SUBFOLDER Name='" + strNTFSFolder + "'>");

                            strFolderHierarchy.Append("<FILE>" + strTempJobPath + "</FILE>");

                            strFolderHierarchy.Append("</SUBFOLDER>");
                        }

                        # endregion "Prepare Folder Heirarchy"

                        # region "Prepare Asset Info file"
                        // PrepareBatchCatalogAssetInfo writes one DIGITALASSET per Original File
                        // into <job folder>\AssetInfo. Its return value, "" or error XML, becomes
                        // this method's result.
                        strAssetInfo = PrepareBatchCatalogAssetInfo(strSectionPath, AdditionalInfoXml, xNavigator, ForCheckIn);
                        strTempJobPath = JobNamePath.ToString();
                        ALSolutionCommon.EncodeSpecialCharacters(ref  strTempJobPath);
                        strFolderHierarchy.Append("<FILE>" + strTempJobPath + "\\AssetInfo" + "</FILE>");
                        strFolderHierarchy.Append("</FOLDER>");
                        strFolderHierarchy.Append("</FOLDERCOLLECTION>");
                        FolderHierarchy = strFolderHierarchy.ToString();
                        JobPath = JobNamePath.ToString();
                        # endregion "Prepare Asset Info file"

                    }
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }

            return strAssetInfo;
        }

        /// <summary>
        /// Searches the current content revisions of the listed assets for their Thumbnail,
        /// Original and Preview renditions, together with asset metadata. It reuses or downloads
        /// each rendition file and returns one File element per obtained file. It returns null on
        /// search failure or exception, and stores error XML in ErrorXML only for exceptions.
        /// </summary>
        private string GetFileInformation(string AssetIDList)
        {
            StringBuilder inputXmlBldr = null;
            string OutputXml = "";
            string ErrorStr = "";
            SearchConfiguration objSrchConfig = null;
            XmlDocument xmlDoc = null;
            XmlNode RootNode = null;
            XmlNodeList ResultNodeList = null;
            XmlNodeList RenditionNodeList = null;
            XmlNode CurrentResultNode = null;
            XmlNode CurrentRenditionNode = null;
            XmlNode ExtNode = null;
            XmlNode FileSystemNode = null;
            //used to store the digital AssetId from DA DIGITALASSETID column
            string strAssetID = null;
            //Stores the rendition type of the file associated with that Digital Asset
            string strRenditionType = null;
            string strFileName = null;
            string strFileFormat = null;
            string strGetFilePath;
            StringBuilder strBldrSourceInfo;
            StreamWriter sw;

            try
            {
                inputXmlBldr = new StringBuilder();

                inputXmlBldr.Append("<INPUTXML>");

                inputXmlBldr.Append("<SESSIONINFO TenantName='" + TenantName +
                                            "' Language='" + CurrentLanguage +
                                            "' UserID='" + UserID + "' SessionID='" + SessionID + "'/>");

                inputXmlBldr.Append("<SEARCHCOLLECTION>");

                inputXmlBldr.Append("<SEARCH>");

                inputXmlBldr.Append("<TARGETOBJECT>CONTENTREVISION</TARGETOBJECT>");
                inputXmlBldr.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                inputXmlBldr.Append("<SORTCOLUMN>CONTENTREVISIONID</SORTCOLUMN>");
                inputXmlBldr.Append("<SORTORDER>ASC</SORTORDER>");
                inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                inputXmlBldr.Append("<SEARCHSTRING/>");
                inputXmlBldr.Append("<SEARCHALLFACETS>true</SEARCHALLFACETS>");
                inputXmlBldr.Append("<FILTERMODE ApplyFilter=''/>");
                inputXmlBldr.Append("<FILTERLIST>");
                inputXmlBldr.Append("<FILTER>");
                inputXmlBldr.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                inputXmlBldr.Append("<OPERATOR>IN</OPERATOR>");
                // AssetIDList goes inside the IN filter's parentheses as given, so "12,15" becomes
                // "(12,15)".
                inputXmlBldr.Append("<FIELDVALUE>(" + AssetIDList + ")</FIELDVALUE>");
                inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                inputXmlBldr.Append("<NAVIGATIONPATH>CONTENTREVISION.DIGITALASSET_CURRENTREVISION</NAVIGATIONPATH>");
                inputXmlBldr.Append("</FILTER>");
                // Three RENDITIONTYPE LIKE filters name the Thumbnail, Original and Preview
                // renditions.
                inputXmlBldr.Append("<FILTER>");
                inputXmlBldr.Append("<FIELDNAME>RENDITIONTYPE</FIELDNAME>");
                inputXmlBldr.Append("<OPERATOR>LIKE</OPERATOR>");
                inputXmlBldr.Append("<FIELDVALUE>Thumbnail</FIELDVALUE>");
                inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                inputXmlBldr.Append("<NAVIGATIONPATH>CONTENTREVISION.CONTENTREVISION_RENDITION</NAVIGATIONPATH>");
                inputXmlBldr.Append("</FILTER>");
                inputXmlBldr.Append("<FILTER>");
                inputXmlBldr.Append("<FIELDNAME>RENDITIONTYPE</FIELDNAME>");
                inputXmlBldr.Append("<OPERATOR>LIKE</OPERATOR>");
                inputXmlBldr.Append("<FIELDVALUE>Original</FIELDVALUE>");
                inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                inputXmlBldr.Append("<NAVIGATIONPATH>CONTENTREVISION.CONTENTREVISION_RENDITION</NAVIGATIONPATH>");
                inputXmlBldr.Append("</FILTER>");
                inputXmlBldr.Append("<FILTER>");
                inputXmlBldr.Append("<FIELDNAME>RENDITIONTYPE</FIELDNAME>");
                inputXmlBldr.Append("<OPERATOR>LIKE</OPERATOR>");
                inputXmlBldr.Append("<FIELDVALUE>Preview</FIELDVALUE>");
                inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                inputXmlBldr.Append("<NAVIGATIONPATH>CONTENTREVISION.CONTENTREVISION_RENDITION</NAVIGATIONPATH>");
                inputXmlBldr.Append("</FILTER>");
                inputXmlBldr.Append("</FILTERLIST>");
                inputXmlBldr.Append("<FIELDCOLLECTION>");
                inputXmlBldr.Append("<TARGETENTITYFIELDS>");
                inputXmlBldr.Append("<FIELD>CONTENTREVISIONID</FIELD>");
                inputXmlBldr.Append("</TARGETENTITYFIELDS>");
                inputXmlBldr.Append("<RELATEDENTITYFIELDS NavigationPath='CONTENTREVISION.CONTENTREVISION_RENDITION'>");
                inputXmlBldr.Append("<FIELD>ASSETRENDITIONID</FIELD>");
                inputXmlBldr.Append("<FIELD>NAME</FIELD>");
                inputXmlBldr.Append("<FIELD>RENDITIONTYPE</FIELD>");
                inputXmlBldr.Append("<FIELD>FILENAME</FIELD>");
                inputXmlBldr.Append("<FIELD>ACTUALFILE</FIELD>");
                inputXmlBldr.Append("<FIELD>FILEFORMAT</FIELD>");
                inputXmlBldr.Append("<FIELD>FILESIZE</FIELD>");
                inputXmlBldr.Append("</RELATEDENTITYFIELDS>");
                inputXmlBldr.Append("<RELATEDENTITYFIELDS NavigationPath='CONTENTREVISION.DIGITALASSET_CURRENTREVISION'>");
                inputXmlBldr.Append("<FIELD>DIGITALASSETID</FIELD>");
                inputXmlBldr.Append("<FIELD>NAME</FIELD>");
                inputXmlBldr.Append("</RELATEDENTITYFIELDS>");
                inputXmlBldr.Append("</FIELDCOLLECTION>");
                inputXmlBldr.Append("</SEARCH>");

                // A second SEARCH for asset metadata is added to the same SEARCHCOLLECTION.
                // Building it also writes the facet schema file that PrepareBatchCatalogAssetInfo
                // reads later.
                string strGetMetaData = PrepareSearchXMLForMetaData(AssetIDList);

                if (!string.IsNullOrEmpty(strGetMetaData))
                {
                    inputXmlBldr.Append(strGetMetaData);
                }
                inputXmlBldr.Append("</SEARCHCOLLECTION>");

                inputXmlBldr.Append("</INPUTXML>");

                strBldrSourceInfo = new StringBuilder();

                objSrchConfig = new SearchConfiguration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                ErrorStr = objSrchConfig.DoSearch(inputXmlBldr.ToString(), ref OutputXml);

                // An error or empty output returns null without setting ErrorXML, so
                // CatalogAssetsAsynch builds no job and reports no error.
                if (string.IsNullOrEmpty(ErrorStr) && !string.IsNullOrEmpty(OutputXml))
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(OutputXml);

                    //Loops for all the Digital Assets selected and gets Thumbnail,Original,Preview Renditions
                    ResultNodeList = xmlDoc.SelectNodes("descendant::CONTENTREVISIONCOLLECTION/CONTENTREVISION");
                    for (int i = 0; i < ResultNodeList.Count; i++)
                    {
                        // The file name is reset for each revision. If the asset has no NAME
                        // element it stays "", and rendition names then consist only of the
                        // extension part.
                        strFileName = "";
                        CurrentResultNode = ResultNodeList[i];
                        // Each revision must carry DIGITALASSETID. When it is missing,
                        // SelectSingleNode returns null, InnerText throws, and the whole method
                        // ends in the catch with null.
                        strAssetID = CurrentResultNode.SelectSingleNode("DIGITALASSET_CURRENTREVISION/DIGITALASSET/DIGITALASSETID").InnerText;
                        if (CurrentResultNode.SelectSingleNode("DIGITALASSET_CURRENTREVISION/DIGITALASSET/NAME") != null)
                        {
                            strFileName = CurrentResultNode.SelectSingleNode("DIGITALASSET_CURRENTREVISION/DIGITALASSET/NAME").InnerText;

                            // An asset name without a dot is given an extension only when the
                            // Original FILEFORMAT lookup finds a node.
                            if (strFileName.IndexOf(".") == -1)
                            {
                                ExtNode = CurrentResultNode.SelectSingleNode("CONTENTREVISION_RENDITION/ASSETRENDITION/RENDITIONTYPE[text()='Original']/FILEFORMAT");

                                //Just trying to qualify the file name with extn.
                                if (ExtNode != null)
                                {
                                    strFileFormat = ExtNode.InnerText;
                                    strFileName = strFileName + "." + strFileFormat;
                                }
                            }
                        }
                        //Loops the Renditions Thumbnail,Original,Preview
                        RenditionNodeList = CurrentResultNode.SelectNodes("CONTENTREVISION_RENDITION/ASSETRENDITION");

                        for (int j = 0; j < RenditionNodeList.Count; j++)
                        {
                            CurrentRenditionNode = RenditionNodeList[j];
                            // strRenditionType and strFileFormat are not reset per rendition, so a
                            // rendition lacking RENDITIONTYPE or FILEFORMAT reuses the previous
                            // rendition's values.
                            if (CurrentRenditionNode.SelectSingleNode("RENDITIONTYPE") != null)
                            {
                                strRenditionType = CurrentRenditionNode.SelectSingleNode("RENDITIONTYPE").InnerText;
                            }

                            ExtNode = CurrentRenditionNode.SelectSingleNode("FILEFORMAT");

                            //Just trying to qualify the file name with extn.
                            if (ExtNode != null)
                            {
                                strFileFormat = ExtNode.InnerText;
                            }

                            FileSystemNode = CurrentRenditionNode.SelectSingleNode("FILESYSTEM");

                            if (FileSystemNode != null)
                            {
                                // Get Object ID of Asset File to verify that it is existing in local or not
                                // if yes (Only copy not download) if NO then Download
                                string strFileNameForFetch = "";
                                // Non-original renditions get the format appended to the asset
                                // name, so asset "photo.jpg" with a thumbnail in format "jpg"
                                // gives "photo.jpg.jpg". Originals keep the asset name.
                                if (!strRenditionType.ToUpper().Equals("ORIGINAL"))
                                {
                                    strFileNameForFetch = strFileName + "." + strFileFormat;
                                }
                                else
                                {
                                    strFileNameForFetch = strFileName;
                                }
                                // The local cache name is the first FILESYSTEM child's OBJECTID, a
                                // dot, and what DamCommon.GetFileExtension returns for its NAME.
                                // GetFileAsynch builds the same name for the downloaded file.
                                string strObjectId = FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + DamCommon.GetFileExtension(FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText);
                                string strLocalPath = ALSolutionCommon.GetDownloadFilePath(TenantName, SessionID) + strObjectId;
                                // A file already in the session download folder is reused without
                                // downloading. Otherwise GetFileAsynch fetches it, and an empty
                                // path from it drops this rendition without any error.
                                if (!File.Exists(strLocalPath))
                                {
                                    strGetFilePath = GetFileAsynch(FileSystemNode, strRenditionType, strFileNameForFetch);
                                }
                                else
                                {
                                    strGetFilePath = strLocalPath;
                                }
                                if (!(string.IsNullOrEmpty(strGetFilePath)))
                                {
                                    // Example element: <File RenditionType='Preview'
                                    // NTFSFolder='Previews' DigitalAssetID='12'
                                    // OriginalFileName='photo.jpg.jpg'>local path</File>.
                                    // PrepareJobAsynch uses the folder, name and text, and
                                    // PrepareBatchCatalogAssetInfo uses the ID and name.
                                    strBldrSourceInfo.Append("<File RenditionType='" + strRenditionType + "' NTFSFolder='" +
                                        strRenditionType + "s' DigitalAssetID='" + strAssetID + "' OriginalFileName='" +
                                         ALSolutionCommon.TrimAndReplaceSpecialChars(strFileNameForFetch) + "'>");
                                    strBldrSourceInfo.Append(ALSolutionCommon.TrimAndReplaceSpecialChars(strGetFilePath));
                                    strBldrSourceInfo.Append("</File>");
                                }
                            }
                        }

                    }
                    //writing the MetaData detail in a XML file
                    RootNode = xmlDoc.SelectSingleNode("descendant::DIGITALASSETCOLLECTION");

                    if (RootNode != null)
                    {
                        // The DIGITALASSETCOLLECTION from the metadata search is saved as
                        // <SessionID>_AssetMetaData.xml in the download folder. This is the
                        // metadata file PrepareBatchCatalogAssetInfo looks for, and each run
                        // overwrites it.
                        string strTempFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName, SessionID) + SessionID + "_AssetMetaData.xml";
                        sw = new StreamWriter(strTempFilePath);
                        sw.Write(RootNode.OuterXml);
                        sw.Close();
                    }
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                // An exception sets ErrorXML and returns null, so CatalogAssetsAsynch skips job
                // preparation and leaves that error in ErrorXML.
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return null;
            }

            // Returns the File elements in search order, or "" when no rendition file was
            // obtained.
            return strBldrSourceInfo.ToString();
        }

        /// <summary>
        /// This method is responsible for getting file from DB and creating the file processing file
        /// 
        /// </summary>
        public string GetFileAsynch(XmlNode FileSystemNode, string RenditionType, string GetFileName)
        {
            string OutputXml = null;
            XmlNode DetailsNode = null;
            XmlNode PathNode = null;
            FileTransfer objFileTransfer = null;
            string GetFilePath = null;
            bool UseMediaServer = false;

            try
            {
                if (FileSystemNode != null)
                {
                    ErrorXML = null;
                    // The FileFacade is stored in the inherited ObjFileFacade field, replacing any
                    // earlier instance.
                    ObjFileFacade = new Welbeza.Solutions.Facade.CommonFacade.FileFacade(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);

                    ((XmlElement)FileSystemNode.FirstChild).SetAttribute("FileRequired", "YES");
                    // The caller's node is changed in place. Its first child gets
                    // FileRequired='YES', and, when an OBJECTID exists, the FILESYSTEM element
                    // gets an ObjectID attribute copied from it.
                    PathNode = FileSystemNode.SelectSingleNode("descendant::OBJECTID");
                    if (PathNode != null)
                    {
                        //To take from media server if existing
                        ((XmlElement)FileSystemNode).SetAttribute("ObjectID", PathNode.InnerText);
                    }
                    OutputXml = FileSystemNode.OuterXml;

                    // GetFile replaces OutputXml through the ref parameter. A non-empty error ends
                    // the method with "", which GetFileInformation treats as a rendition to skip.
                    ErrorXML = ObjFileFacade.GetFile(ref OutputXml);

                    if (ErrorXML != null && ErrorXML != "")
                    {
                        return "";
                    }

                    XmlDocument xdctFsNode = new XmlDocument();
                    xdctFsNode.LoadXml(OutputXml);
                    // The returned XML is parsed again, and from here on FileSystemNode is the
                    // first FILESYSTEM of that new document, not the caller's node.
                    FileSystemNode = xdctFsNode.SelectSingleNode("//FILESYSTEM");

                    DetailsNode = FileSystemNode.OwnerDocument.CreateElement("SOURCEPATH");

                    // SOURCEPATH copies the PATH text, so the first FILESYSTEM child must contain
                    // a PATH element or a NullReferenceException sends control to the catch.
                    DetailsNode.InnerText = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;

                    FileSystemNode.FirstChild.AppendChild(DetailsNode);

                    // The download folder comes from the tenant-only overload, and the returned
                    // file path is built from this same folder.
                    GetFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName);


                    if (FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER") != null)
                    {
                        // ONMEDIASERVER is parsed with Convert.ToBoolean, which accepts only
                        // "true" or "false" in any case. Any other text throws and the method
                        // returns "".
                        UseMediaServer = Convert.ToBoolean(FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER").InnerText);
                    }

                    objFileTransfer = new FileTransfer(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                    objFileTransfer.GetFilePath = GetFilePath;
                    objFileTransfer.UseMediaServer = UseMediaServer;
                    // The inherited OutputXml field serves as the ref buffer for
                    // FileTransfer.GetFile and keeps the transfer's output afterwards.
                    base.OutputXml = FileSystemNode.OuterXml;
                    ErrorXML = null;
                    objFileTransfer.DownloadFileName = FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." +
                        DamCommon.GetFileExtension(FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText);

                    ErrorXML = objFileTransfer.GetFile(ref base.OutputXml);

                    // Only a null error counts as success; an empty-string error falls through to
                    // the final return of "".
                    if (ErrorXML == null)
                    {
                        // The returned path is GetFilePath plus the same OBJECTID-and-extension
                        // name given to DownloadFileName. For example, OBJECTID 881 with a png
                        // NAME gives <download folder>881 followed by a dot and the extension.
                        return GetFilePath + FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText +
                            "." + DamCommon.GetFileExtension(FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return "";
            }
            return "";
        }

        /// <summary>
        /// Writes the batch AssetInfo file with one DIGITALASSET per Original File in the
        /// UploadedFiles XML. Description, expiry date and relation facets come from the
        /// per-session metadata file, merged with the caller's additional info through the facet
        /// schema file. It returns "" or error XML, and writes to JobNamePath, which
        /// PrepareJobAsynch sets first.
        /// </summary>
        public string PrepareBatchCatalogAssetInfo(string SectionPath, string AdditionalInfoXml, XPathNavigator xNavigator, bool ForCheckIn)
        {
            StringBuilder assetInfo = null;
            XmlDocument xdoc = null;
            XPathDocument xDocRelFacets = null;
            XmlNode DACollectionNode = null;
            XPathNavigator xNavigateRelFacets = null;
            XPathNodeIterator xNodeIterator = null;
            XmlNode FacetNode3 = null;
            XmlNode DigitalAssetNode = null;
            XmlNode FacetNode5 = null;
            XmlNode TargetFacetNode = null;
            XPathNodeIterator xNodeList = null;
            string strDAssetID = "";
            string strOriginalFileName = "";
            string strRelation = "";
            string strTypeName = "";
            string strPrimaryKey = "";
            XmlDocument xdoc1 = null;
            StringBuilder strBuilder = null;
            XmlNodeList DANodeList = null;
            ALSolutionCommon.GetInstallationDir();
            // Both files live in the session download folder. The metadata file comes from
            // GetFileInformation and the schema file from PrepareSearchXMLForMetaData, and each is
            // optional.
            string strDAXmlPath = ALSolutionCommon.GetDownloadFilePath(TenantName, SessionID) + "\\" + SessionID + "_AssetMetaData.xml";
            string strSchemaXmlPath = ALSolutionCommon.GetDownloadFilePath(TenantName, SessionID) + "\\FacetsForDigitalAsset.xml";
            StreamWriter sw;
            try
            {
                # region "Additional & Facet Information"

                // Only when the schema file exists are xdoc1 and strBuilder prepared. Without it,
                // relation facets are neither copied nor merged, and AdditionalInfoXml keeps its
                // full value.
                if (File.Exists(strSchemaXmlPath))
                {
                    xDocRelFacets = new XPathDocument(strSchemaXmlPath);
                    xNavigateRelFacets = xDocRelFacets.CreateNavigator();

                    if (xNavigateRelFacets != null)
                    {
                        xdoc1 = new XmlDocument();
                        strBuilder = new StringBuilder(200);
                        strBuilder.Append("<ADDITIONALINFO>" + AdditionalInfoXml + "</ADDITIONALINFO>");
                    }
                }

                if (File.Exists(strDAXmlPath))
                {
                    xdoc = new XmlDocument();
                    xdoc.Load(strDAXmlPath);
                    DACollectionNode = xdoc.SelectSingleNode("DIGITALASSETCOLLECTION");
                }

                // Each Original File stands for one asset. Their number is written as
                // DIGITALASSETCOUNT at the end.
                xNodeList = xNavigator.Select("descendant::UploadedFiles/File[@RenditionType='Original']");

                assetInfo = new StringBuilder();

                // Unlike PrepareAssetInfo, a false ForCheckIn writes ForCheckin='FALSE' and adds
                // no versioning attribute.
                if (ForCheckIn)
                {
                    assetInfo.Append("<ASSETINFO ForCheckin='TRUE'>");
                }
                else
                {
                    assetInfo.Append("<ASSETINFO ForCheckin='FALSE'>");
                }
                ALSolutionCommon.EncodeSpecialCharacters(ref  SectionPath);
                assetInfo.AppendFormat("<SECTION Path=\"{0}\">", SectionPath);
                if (DACollectionNode != null)
                {
                    // Stored file paths are completed with their FILEID, e.g. PATH "D:\store" and
                    // FILEID "42" become "D:\store\42". Both the BINDER and the direct FILE
                    // layouts are handled.
                    DANodeList = DACollectionNode.SelectNodes("DIGITALASSET/*/*/FILESYSTEM/BINDER/FILE");
                    foreach (XmlNode xNode in DANodeList)
                    {
                        if (xNode.SelectSingleNode("FILEID") != null)
                        {
                            xNode.SelectSingleNode("PATH").InnerText = xNode.SelectSingleNode("PATH").InnerText + "\\" + xNode.SelectSingleNode("FILEID").InnerText;
                        }
                    }
                    DANodeList = DACollectionNode.SelectNodes("DIGITALASSET/*/*/FILESYSTEM/FILE");
                    foreach (XmlNode xNode in DANodeList)
                    {
                        if (xNode.SelectSingleNode("FILEID") != null)
                        {
                            xNode.SelectSingleNode("PATH").InnerText = xNode.SelectSingleNode("PATH").InnerText + "\\" + xNode.SelectSingleNode("FILEID").InnerText;
                        }
                    }
                }

                foreach (XPathNavigator xnode in xNodeList)
                {
                    // These attributes were written by GetFileInformation. The asset ID links the
                    // File to its metadata, and the name becomes NAME.
                    strDAssetID = xnode.GetAttribute("DigitalAssetID", "");
                    strOriginalFileName = xnode.GetAttribute("OriginalFileName", "");

                    assetInfo.Append("<DIGITALASSET>");
                    assetInfo.AppendFormat("<NAME>{0}</NAME>", ALSolutionCommon.TrimAndReplaceSpecialChars(strOriginalFileName));
                    if (DACollectionNode != null)
                    {
                        // The asset's metadata is found by matching DIGITALASSETID text, with the
                        // ID inserted into the XPath string literal as is. Without a match, only
                        // NAME and any leftover additional info are written.
                        FacetNode3 = DACollectionNode.SelectSingleNode("descendant::DIGITALASSETID[text()='" + strDAssetID + "']");
                        if (FacetNode3 != null)
                        {
                            DigitalAssetNode = FacetNode3.ParentNode;

                            // DESCRIPTION and EXPIRYDATE must exist in the matched metadata, or
                            // the resulting exception turns the whole call into error XML. The
                            // description is passed through TrimAndReplaceSpecialChars, while the
                            // expiry date is copied as raw inner XML.
                            assetInfo.AppendFormat("<DESCRIPTION>{0}</DESCRIPTION>", ALSolutionCommon.TrimAndReplaceSpecialChars(DigitalAssetNode.SelectSingleNode("DESCRIPTION").InnerText));
                            assetInfo.AppendFormat("<EXPIRYDATE>{0}</EXPIRYDATE>", DigitalAssetNode.SelectSingleNode("EXPIRYDATE").InnerXml);
                            if (xNavigateRelFacets != null)
                            {
                                // xdoc1 is reloaded from strBuilder for each asset, so every asset
                                // starts from the full additional info passed in, not from what
                                // the previous asset left over.
                                xdoc1.LoadXml(strBuilder.ToString());
                                // Each TYPE in the schema names a relation, with RelationshipName
                                // as the element name, plus its type element and primary-key
                                // field.
                                xNodeIterator = xNavigateRelFacets.Select("TYPEINFOCOLLECTION/TYPE");
                                foreach (XPathNavigator xnode1 in xNodeIterator)
                                {
                                    strRelation = xnode1.GetAttribute("RelationshipName", "");
                                    strTypeName = xnode1.SelectSingleNode("TYPENAME").Value;
                                    strPrimaryKey = xnode1.SelectSingleNode("PRIMARYKEY").Value;
                                    // This branch runs when the caller's additional info supplies
                                    // this relation.
                                    FacetNode5 = xdoc1.SelectSingleNode("ADDITIONALINFO/" + strRelation);
                                    if (FacetNode5 != null)
                                    {
                                        TargetFacetNode = DigitalAssetNode.SelectSingleNode(strRelation);
                                        if (TargetFacetNode != null)
                                        {
                                            // The caller's fields overwrite or extend the matching
                                            // fields of the existing relation. For example,
                                            // REL/T/COLOR is replaced and a new REL/T/SIZE is
                                            // appended.
                                            foreach (XmlNode FacetFieldNode in FacetNode5.ChildNodes[0].ChildNodes)//FacetFieldNode :named ColumnNames in AddInfoXMl
                                            {
                                                if (TargetFacetNode.SelectSingleNode(FacetNode5.ChildNodes[0].Name + "/" + FacetFieldNode.Name) != null)//Existng facet has correponding placeholder
                                                {
                                                    TargetFacetNode.SelectSingleNode(FacetNode5.ChildNodes[0].Name + "/" + FacetFieldNode.Name).InnerXml = FacetFieldNode.InnerXml;
                                                }
                                                else //Existng facet doesnot have correponding placeholder
                                                {
                                                    TargetFacetNode.SelectSingleNode(FacetNode5.ChildNodes[0].Name).InnerXml += FacetFieldNode.OuterXml;
                                                }
                                            }

                                            // The primary-key field is removed from the merged
                                            // relation before output, and the relation is marked
                                            // TYPE='RELATION'.
                                            FacetNode3 = TargetFacetNode.SelectSingleNode(FacetNode5.ChildNodes[0].Name + "/" + strPrimaryKey);//remove the primary key node
                                            if (FacetNode3 != null)
                                            {
                                                FacetNode3.ParentNode.RemoveChild(FacetNode3);
                                            }

                                            ((XmlElement)TargetFacetNode).SetAttribute("TYPE", "RELATION");


                                            assetInfo.Append(TargetFacetNode.OuterXml);

                                        }
                                        else
                                        {
                                            // When the asset has no such relation yet, the
                                            // caller's element is written unchanged.
                                            assetInfo.Append(FacetNode5.OuterXml);
                                        }
                                        // The relation is removed from the additional info so it
                                        // is not written again as a leftover.
                                        FacetNode5.ParentNode.RemoveChild(FacetNode5);
                                    }
                                    else
                                    {

                                        // When the caller supplies nothing for a relation, the
                                        // existing one is written only if it has a primary-key
                                        // field at relation/type/key. That field is removed and
                                        // TYPE='RELATION' is set on the relation element.
                                        FacetNode5 = DigitalAssetNode.SelectSingleNode(strRelation + "/" + strTypeName + "/" + strPrimaryKey);//checking whether existing facet information has primary key.
                                        if (FacetNode5 != null)
                                        {

                                            FacetNode3 = FacetNode5.ParentNode;
                                            FacetNode3.RemoveChild(FacetNode5);


                                            ((XmlElement)FacetNode3.ParentNode).SetAttribute("TYPE", "RELATION");
                                            assetInfo.Append(FacetNode3.ParentNode.OuterXml);

                                        }

                                    }
                                }
                                // AdditionalInfoXml now holds only the additional-info elements
                                // that matched no schema relation.
                                AdditionalInfoXml = xdoc1.DocumentElement.InnerXml;
                            }
                        }
                    }
                    // Leftover additional info is merged into the current asset through
                    // ProcessAdditionalInfoNode. Otherwise DIGITALASSET is simply closed.
                    if (AdditionalInfoXml != "" && AdditionalInfoXml != null)
                    {
                        string ProcessedAdditionalInfoNode = "";
                        XmlDocument temp = new XmlDocument();
                        // The text built so far is closed with the missing end tags and parsed, so
                        // it must be well-formed up to this point.
                        temp.LoadXml(assetInfo.ToString() + "</DIGITALASSET></SECTION></ASSETINFO>");
                        XPathNodeIterator xAssetIterator = temp.CreateNavigator().Select("ASSETINFO/SECTION/DIGITALASSET");
                        bool blnFound = false;
                        while (xAssetIterator.MoveNext())
                        {
                            // The first DIGITALASSET whose NAME text equals this File's
                            // OriginalFileName attribute receives the merged children.
                            if (xAssetIterator.Current.SelectSingleNode("NAME").Value == strOriginalFileName)
                            {
                                ProcessedAdditionalInfoNode = ProcessAdditionalInfoNode(xAssetIterator.Current.OuterXml, "<ADDITIONALINFO>" + AdditionalInfoXml + "</ADDITIONALINFO>");

                                xAssetIterator.Current.InnerXml = ProcessedAdditionalInfoNode;
                                blnFound = true;
                                break;
                            }
                        }
                        if (blnFound)
                        {
                            assetInfo.Remove(0, assetInfo.Length);
                            string strProcessedAssetInfo = temp.OuterXml;
                            // Removing from the last </SECTION> to the end leaves the text ending
                            // with the now closed DIGITALASSET, so the next asset or the final
                            // </SECTION> can follow.
                            strProcessedAssetInfo = strProcessedAssetInfo.Remove(strProcessedAssetInfo.LastIndexOf("</SECTION>"));
                            assetInfo.Append(strProcessedAssetInfo);
                        }
                    }
                    else
                    {
                        assetInfo.Append("</DIGITALASSET>");
                    }

                }
                assetInfo.Append("</SECTION>");
                // The count is the number of Original File elements, even when an asset had no
                // metadata match.
                assetInfo.AppendFormat("<DIGITALASSETCOUNT>{0}</DIGITALASSETCOUNT>", xNodeList.Count);
                assetInfo.Append("</ASSETINFO>");

                // Same location as PrepareAssetInfo: <job folder>\AssetInfo, overwriting any
                // earlier file.
                sw = new StreamWriter(JobNamePath.ToString() + "\\AssetInfo");

                sw.Write(assetInfo.ToString());

                sw.Close();
                # endregion
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML("Error occured while preparing AssetInfo file :" + ex.Message);
            }
            return "";
        }


        /// <summary>
        /// Merges the caller's additional info into one DIGITALASSET element and returns that
        /// element's children, which the caller sets as the matching DIGITALASSET's inner XML.
        /// </summary>
        private string ProcessAdditionalInfoNode(string TmpAssetInfo, string AddInfoXML)
        {
            //Document for original added Add Info.
            XmlDocument AssetInfo = new XmlDocument();
            AssetInfo.LoadXml(TmpAssetInfo);
            XmlDocument xdoc1 = new XmlDocument();
            xdoc1.LoadXml(AddInfoXML);
            XmlNodeList NodeList = xdoc1.SelectSingleNode("ADDITIONALINFO").ChildNodes;
            // Relation elements are collected at any depth, with both the upper-case and the
            // mixed-case TYPE spellings matched.
            XmlNodeList NewNodes = xdoc1.DocumentElement.SelectNodes("//*[@TYPE='RELATION'] | //*[@TYPE='Relation']");

            foreach (XmlNode Node in NodeList)
            {
                // Untyped elements add their content to a same-named child of DIGITALASSET. When
                // there is no such child, their inner XML, not the element itself, is appended.
                // For example, <KEYWORDS><K>a</K></KEYWORDS> adds <K>a</K> directly. Elements with
                // any other TYPE value are skipped.
                if (Node.Attributes["TYPE"] == null)
                {
                    if (AssetInfo.SelectSingleNode("DIGITALASSET/" + Node.Name) != null)
                    {
                        AssetInfo.SelectSingleNode("DIGITALASSET/" + Node.Name).InnerXml += Node.InnerXml;
                    }
                    else
                    {
                        AssetInfo.SelectSingleNode("DIGITALASSET").InnerXml += Node.InnerXml;
                    }
                }
            }
            // Relation elements are appended whole to DIGITALASSET when the lookup, which starts
            // from the document node, finds no element of that name.
            foreach (XmlNode NewNode in NewNodes)
            {
                if (AssetInfo.SelectSingleNode(NewNode.Name) == null)
                {
                    AssetInfo.SelectSingleNode("DIGITALASSET").InnerXml += NewNode.OuterXml;
                }
            }
            // Only the children are returned, without the DIGITALASSET wrapper, so the caller can
            // assign them as InnerXml.
            return AssetInfo.DocumentElement.InnerXml;
        }
        /// <summary>
        /// This function constructs the search XML which is used to get the MetaData corresponding to the selected files for CheckIn/Upload
        /// </summary>
        /// <param name="AssetIDList">Comma separated list of digital asset IDs</param>
        private string PrepareSearchXMLForMetaData(string AssetIDList)
        {
            StringBuilder inputXmlBldr = new StringBuilder();

            // Builds a single SEARCH fragment with no INPUTXML or SEARCHCOLLECTION wrapper, for
            // GetFileInformation to place inside its own collection.
            inputXmlBldr.Append("<SEARCH>");

            inputXmlBldr.Append("<TARGETOBJECT>DIGITALASSET</TARGETOBJECT>");
            inputXmlBldr.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
            inputXmlBldr.Append("<SORTCOLUMN>DIGITALASSETID</SORTCOLUMN>");
            inputXmlBldr.Append("<SORTORDER>ASC</SORTORDER>");
            inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            inputXmlBldr.Append("<SEARCHSTRING/>");
            inputXmlBldr.Append("<FILTERMODE ApplyFilter=\"\"/>");
            inputXmlBldr.Append("<FILTERLIST>");
            inputXmlBldr.Append("<FILTER>");
            inputXmlBldr.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
            inputXmlBldr.Append("<OPERATOR>IN</OPERATOR>");
            inputXmlBldr.Append("<FIELDVALUE>(" + AssetIDList + ")</FIELDVALUE>");
            inputXmlBldr.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
            inputXmlBldr.Append("<NAVIGATIONPATH>DIGITALASSET</NAVIGATIONPATH>");
            inputXmlBldr.Append("</FILTER>");
            inputXmlBldr.Append("</FILTERLIST>");
            inputXmlBldr.Append("<FIELDCOLLECTION>");
            inputXmlBldr.Append("<TARGETENTITYFIELDS>");
            inputXmlBldr.Append("<FIELD>DIGITALASSETID</FIELD>");
            inputXmlBldr.Append("<FIELD>DESCRIPTION</FIELD>");
            inputXmlBldr.Append("<FIELD>EXPIRYDATE</FIELD>");
            inputXmlBldr.Append("</TARGETENTITYFIELDS>");
            TMFacade objTMFacade = new TMFacade(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
            string outputAssetInfoXml = "";
            // Fetches the facet schema associated with the DIGITALASSET entity. On success it is
            // saved as FacetsForDigitalAsset.xml, overwriting the previous copy, which
            // PrepareBatchCatalogAssetInfo later reads.
            string Err = objTMFacade.GetAssociatedSchemaByName("ENTITY", "DIGITALASSET", "FACET",
                                    "DESCENDENT", ref outputAssetInfoXml);

            if (string.IsNullOrEmpty(Err) && !string.IsNullOrEmpty(outputAssetInfoXml))
            {
                string strSchemaXmlPath = ALSolutionCommon.GetDownloadFilePath(TenantName, SessionID) + "\\" + "FacetsForDigitalAsset.xml";
                File.WriteAllText(strSchemaXmlPath, outputAssetInfoXml);

                XPathDocument xNewDoc = new XPathDocument(new StringReader(outputAssetInfoXml));
                XPathNavigator xNewNav = xNewDoc.CreateNavigator();
                XPathNodeIterator xFacetNodeIt = xNewNav.Select("descendant::TYPE");
                foreach (XPathNavigator node in xFacetNodeIt)
                {
                    string strRelationshipName = node.GetAttribute("RelationshipName", "");
                    // Each schema TYPE adds a related-facet request, e.g. RelationshipName "REL1"
                    // gives NavigationPath "DIGITALASSET.REL1", so the metadata result carries
                    // that relation's fields.
                    inputXmlBldr.Append("<RELATEDFACETFIELDS NavigationPath=\"DIGITALASSET." + strRelationshipName + "\"/>");

                }
            }


            // When the schema lookup fails or is empty, the search asks only for DIGITALASSETID,
            // DESCRIPTION and EXPIRYDATE, and no schema file is written.
            inputXmlBldr.Append("</FIELDCOLLECTION>");

            inputXmlBldr.Append("</SEARCH>");

            return inputXmlBldr.ToString();
        }


        /// <summary>
        /// Returns true when the path resolves to the base folder itself or to a location below it
        /// </summary>
        private static bool IsWithinFolder(string BaseFolder, string CandidatePath)
        {
            // Both paths are normalized the same way: backslashes become the platform separator,
            // GetFullPath resolves "." and "..", and trailing separators are trimmed.
            string basePath = Path.GetFullPath(BaseFolder.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(CandidatePath.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending the separator stops sibling prefixes from matching. With base C:\T\Job,
            // C:\T\Job\Originals passes, while C:\T\JobX and C:\T\Job\..\X fail.
            return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase) ||
                fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The JobName and JobNamePath parameters hide the fields of the same names, but PrepareJob
        /// passes those fields, so the fields are rewritten. Returns false only when even the
        /// shortened name leaves the Originals path too long.
        /// </summary>
        private bool GetJobNameifLengthyFileName(string m_ItemName, StringBuilder JobName, StringBuilder JobNamePath, string str_Dttime, string OriginalFileName)
        {
            // intCnt is the item name's length capped at 11, so "QuarterlyReportFinal" keeps
            // "QuarterlyRe" and "photo" keeps all 5 characters.
            int intCnt = 0;
            //if the item name is longer than 11 characters, only its first 11 characters are used in the job name
            if (m_ItemName.Length > 11)
                intCnt = 11;
            else
                intCnt = m_ItemName.Length;

            bool blnLengthOK = true;
            string strTempOrgPath;
            // Shortening happens when the job path plus the original file name reaches 249
            // characters, e.g. a 200-character path and a 60-character name give 260.
            if ((JobNamePath.ToString().Length + OriginalFileName.Length) >= MAX_ALLOWED_CHAR_FOR_CATALOGJOB_FILE)
            {
                JobName.Remove(0, JobName.Length);
                // The shortened name is the first intCnt characters, "..", an underscore and the
                // same timestamp, e.g. "QuarterlyRe.._" followed by the stamp.
                JobName.AppendFormat("{0}.._{1}", m_ItemName.Substring(0, intCnt), str_Dttime);
                JobNamePath.Remove(0, JobNamePath.Length);
                JobNamePath.AppendFormat("{0}\\{1}\\{2}\\{3}", ALSolutionCommon.GetTempPath(SessionID), UserID, TempJobFolderName, JobName);

                // The second check measures the Originals subfolder path, with its trailing
                // backslash, plus the file name. This covers the longest path the job creates for
                // the original file.
                strTempOrgPath = string.Format("{0}\\{1}\\{2}\\{3}\\Originals\\", ALSolutionCommon.GetTempPath(SessionID), UserID, TempJobFolderName, JobName);


                if ((strTempOrgPath.Length + OriginalFileName.Length) >= MAX_ALLOWED_CHAR_FOR_CATALOGJOB_FILE)
                {
                    blnLengthOK = false;
                }
            }

            // True either when no shortening was needed or when the shortened Originals path plus
            // the file name stays under 249 characters.
            return blnLengthOK;

        }




        #endregion Private Methods
    }
}
