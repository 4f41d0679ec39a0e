/*
 * Calls the DAM web service for content revisions and renditions: making a revision current,
 * deleting revisions, rendering a stored rendition or a file to a target size and format, and
 * copying a rendered file into the tenant's download folder. Each service method takes its URL and
 * request header from the base class and builds a new proxy per call. Most methods turn exceptions
 * into error XML through ALSolutionCommon.PrepareErrorXML. The DynamicRendering overload that
 * takes a rendition ID rethrows instead, and CopyFile returns the exception text as plain text.
 */
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.WebServices.ALDAMWS;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class ContentRevision : DamFacadeBase
    {
        public ContentRevision(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        { 
        
        }

        /// <summary>
        /// Returns the service reply as it is; an empty reply ends as an empty string, and a
        /// missing service URL gives error XML.
        /// </summary>
        public string SetAsCurrentContentRevision(string DigitalAssetID, string ContentRevisionID)
        {
            string strOutputXMLAfterExec = "";

            string strWebServiceURL = "";
            Welbeza.WebServices.ALDAMWS.ALServiceHeader objALServiceHeader = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS objDAM = null;
            try
            {
                objALServiceHeader = this.GetRequestHeader();
                strWebServiceURL = this.GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(strWebServiceURL))
                {
                    objDAM = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAM.ALServiceHeaderValue = objALServiceHeader;
                    objDAM.Url = strWebServiceURL;

                    // Both IDs go through Convert.ToUInt64, so a non-numeric or negative ID throws
                    // inside the try and comes back as error XML.
                    strOutputXMLAfterExec = objDAM.SetAsCurrentContentRevision(Convert.ToUInt64(DigitalAssetID), Convert.ToUInt64(ContentRevisionID));

                    if (!string.IsNullOrEmpty(strOutputXMLAfterExec))
                    {
                        return strOutputXMLAfterExec;
                    }
                }
                else
                {
                    strOutputXMLAfterExec = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
                }
            }
            catch (System.Exception objEx)
            {
                strOutputXMLAfterExec = ALSolutionCommon.PrepareErrorXML(objEx.Message);
                return strOutputXMLAfterExec;
            }
            return strOutputXMLAfterExec;
        }

        /// <summary>
        /// Takes a comma-separated ID list such as 12,15 and sends a CONTENTREVISIONCOLLECTION with
        /// one CONTENTREVISION holding a CONTENTREVISIONID for each piece, so two entries in this
        /// example.
        /// </summary>
        public string DeleteContentRevision(string ContentRevisionIDList)
        {
            string strOutputXMLAfterExec = "";
            string strWebServiceURL = "";
            StringBuilder objInputXml = new StringBuilder();
            Welbeza.WebServices.ALDAMWS.ALServiceHeader objALServiceHeader = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS objDAM = null;
            try
            {
                objALServiceHeader = this.GetRequestHeader();
                strWebServiceURL = this.GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(strWebServiceURL))
                {
                    objDAM = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAM.ALServiceHeaderValue = objALServiceHeader;
                    objDAM.Url = strWebServiceURL;
                    // A null or empty list skips the service call, and the method returns an empty
                    // string.
                    if (!string.IsNullOrEmpty(ContentRevisionIDList))
                    {
                        objInputXml.Append("<CONTENTREVISIONCOLLECTION>");
                        string[] OIDNodeCOllection = ContentRevisionIDList.Split(',');
                        for (int i = 0; i < OIDNodeCOllection.Length; i++)
                        {
                            objInputXml.Append("<CONTENTREVISION>");
                            objInputXml.Append("<CONTENTREVISIONID>");
                            // Pieces are inserted unescaped and untrimmed, so 12, 15 with a space
                            // sends " 15" as the second ID.
                            objInputXml.Append(OIDNodeCOllection[i]);
                            objInputXml.Append("</CONTENTREVISIONID>");
                            objInputXml.Append("</CONTENTREVISION>");
                        }
                        objInputXml.Append("</CONTENTREVISIONCOLLECTION>");
                        strOutputXMLAfterExec = objDAM.DeleteContentRevision(objInputXml.ToString());
                    }
                    if (!string.IsNullOrEmpty(strOutputXMLAfterExec))
                    {
                        return strOutputXMLAfterExec;
                    }
                }
                else
                {
                    strOutputXMLAfterExec = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
                }
            }
            catch (System.Exception objEx)
            {
                strOutputXMLAfterExec = ALSolutionCommon.PrepareErrorXML(objEx.Message);
                return strOutputXMLAfterExec;
            }
            return strOutputXMLAfterExec;
        }

        /// <summary>
        /// Renders a stored rendition at the given height, width, DPI and format, and the service
        /// sets RenderedFilePath. Unlike the other methods here, any exception is rethrown to the
        /// caller instead of becoming error XML.
        /// </summary>
        public string DynamicRendering(ulong AssetRenditionID, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest, out string RenderedFilePath)
        {
            string strWebServiceURL = "";


            Welbeza.WebServices.ALDAMWS.ALServiceHeader objALServiceHeader = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS objDAM = null;
            string strOutputXmlAfterExec = null;
            // The out parameter starts as null; only the service call assigns the path.
            RenderedFilePath = null;


            try
            {


                objALServiceHeader = this.GetRequestHeader();
                strWebServiceURL = this.GetWebServiceURL("ALDAMWS");

                if (!(string.IsNullOrEmpty(strWebServiceURL)))
                {
                    objDAM = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAM.ALServiceHeaderValue = objALServiceHeader;
                    objDAM.Url = strWebServiceURL;
                    // Rendering calls use the configured service timeout, which the revision
                    // methods above do not set.
                    objDAM.Timeout = this.GetWebServiceTimeout();

                }

                strOutputXmlAfterExec = objDAM.DynamicRendering(AssetRenditionID, TargetHeight, TargetWidth, TargetDPI, TargetFormat, UseLongest, out RenderedFilePath);


            }
            catch (System.Exception objEx)
            {
                throw objEx;
            }

            return strOutputXmlAfterExec;
        }

        /// <summary>
        /// Copies a rendered file into the tenant's download folder through the FileTransfer
        /// facade. Returns null on success, with FilePath set to the destination folder plus the
        /// new file name. On failure it returns a fixed message or the exception text, not error
        /// XML, and FilePath keeps its old value.
        /// </summary>
        public string CopyFile(string RenderedFilePath, string FileName, string Targetformat, ref string FilePath)
        {
            string sRet = null;
            XmlDocument xmlReturnNodeData = null;
            XmlNode objXmlNode = null;
            XmlNode objFileNode = null;
            string sFilepath = null;
            System.Text.StringBuilder objInnerXMl = null;
            Welbeza.Solutions.Facade.CommonFacade.FileTransfer objInfraFileTransferFacade = null;
            String sOutputXML = null;
            objInnerXMl = new System.Text.StringBuilder();
            // SecurityElement.Escape replaces XML special characters in the path with entities, so
            // the request XML stays well-formed.
            objInnerXMl.AppendFormat("<FILE><SOURCEPATH>{0}</SOURCEPATH></FILE>", System.Security.SecurityElement.Escape(RenderedFilePath));
            try
            {

                objInfraFileTransferFacade = new Welbeza.Solutions.Facade.CommonFacade.FileTransfer(SessionID, UserID, TenantName, CurrentLanguage);

                // The session ID keeps names apart per session: name photo, session S1 and format
                // jpg give photo_S1.jpg.
                FileName = FileName + "_" + this.SessionID + "." + Targetformat;
                sFilepath = ALSolutionCommon.GetDownloadFilePath(this.TenantName);
                // CreateDirectory does nothing if the folder already exists, so repeated calls do
                // not fail here.
                System.IO.Directory.CreateDirectory(sFilepath);
                objInfraFileTransferFacade.GetFilePath = sFilepath;
                objInfraFileTransferFacade.DownloadFileName = FileName;
                sOutputXML = objInnerXMl.ToString();
                objInfraFileTransferFacade.UseMediaServer = ALCommon.IsMediaServerActivated(this.TenantName);

                // GetFile replaces sOutputXML with its reply. Any non-null return counts as
                // failure and is swapped for a fixed message.
                sRet = objInfraFileTransferFacade.GetFile(ref sOutputXML);
                if (sRet != null)
                    sRet = "Error in downloading files";
                else
                {
                    xmlReturnNodeData = new XmlDocument();
                    xmlReturnNodeData.LoadXml(sOutputXML);
                    // If the reply has no FILE element, the method still returns null but leaves
                    // FilePath unchanged.
                    objXmlNode = xmlReturnNodeData.SelectSingleNode("descendant::FILE");
                    if (objXmlNode != null)
                    {
                        objFileNode = objXmlNode.SelectSingleNode("DESTINATIONPATH");
                        FilePath = objFileNode.InnerText;
                        // The folder and file name are joined with a backslash, giving a
                        // Windows-style path.
                        FilePath = FilePath + @"\" + FileName;
                    }
                }

            }
            catch (System.Exception xp)
            {
                sRet = xp.Message;
            }


            return sRet;
        }

        /// <summary>
        /// Renders a file given by path and applies ActionListXML, using the same proxy setup as
        /// the rendition overload. Here, unlike that overload, exceptions become error XML.
        /// </summary>
        public string DynamicRendering(string FilePath, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest,string ActionListXML, out string RenderedFilePath)
        {
            string strWebServiceURL = "";


            Welbeza.WebServices.ALDAMWS.ALServiceHeader objALServiceHeader = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS objDAM = null;
            string strOutputXmlAfterExec = null;
            RenderedFilePath = null;

            try
            {
                objALServiceHeader = this.GetRequestHeader();
                strWebServiceURL = this.GetWebServiceURL("ALDAMWS");

                if (!(string.IsNullOrEmpty(strWebServiceURL)))
                {
                    objDAM = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAM.ALServiceHeaderValue = objALServiceHeader;
                    objDAM.Url = strWebServiceURL;
                    objDAM.Timeout = this.GetWebServiceTimeout();
                }

                strOutputXmlAfterExec = objDAM.DynamicRendering(FilePath, TargetHeight, TargetWidth, TargetDPI, TargetFormat, UseLongest, ActionListXML,out RenderedFilePath);

                return strOutputXmlAfterExec;

            }
            catch (System.Exception objEx)
            {
                return (ALSolutionCommon.PrepareErrorXML(objEx.Message));
            }
        }
    }
}
