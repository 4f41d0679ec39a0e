/*
 * Serves the DAM email feature: one method fetches the user's cart contents and writes them to a
 * file, and the other looks up a logged email record through a configured search.
 * GetCartContentForEmail turns the inherited sort arguments and asset filters into cart request
 * XML. It calls the DAM web service with a header built from the session values and saves the
 * result at the given path. GetDAMEmailInfo loads the tenant's search configuration file and fills
 * the sender and email IDs into its Get_Dam_EmailInfo entry. It runs that entry through
 * SearchConfiguration and returns the found record by reference.
 */
using System;
using System.Configuration;
using System.Xml;
using System.IO;
using Welbeza.Solutions.Facade.CommonFacade;
using System.Text;
using DALHelpers;
using System.Xml.XPath;
using Welbeza.WebServices;
using Welbeza.WebServices.ALDAMWS;
using XmlHandlers;
namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Facade class for the Dam Email related functionalities.
    /// </summary>
    public class DAM_EmailFacade : DamFacadeBase
    {
        #region variables
        public string ErrorXml;
        ALDAMWS ALDAMWSObj;
        string WebServiceUrl;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>       
        public DAM_EmailFacade(string SessionID,string UserID, string TenantName, string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // A caller can fill SortArguments before calling GetCartContentForEmail to override
            // its NAME/ASC sort defaults.
            SortArguments = new SortArgumentList();
        }

        /// <summary>
        /// Get Cart content
        /// </summary>
        public string GetCartContentForEmail(string OutputXmlPathForEmailContent)
        {
            
            string OutputXMl = null;            
            string SortOrder = "ASC";
            string SortColumn = "NAME";
            StringBuilder InputXml = null;

            try
            {
                // Caller-supplied sort values replace the defaults and are upper-cased, so "name"
                // and "desc" become NAME and DESC.
                if (!string.IsNullOrEmpty(SortArguments.SortColumn))
                {
                    SortColumn = SortArguments.SortColumn;
                    SortColumn = SortColumn.ToUpper();
                }

                if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                {
                    SortOrder = SortArguments.SortOrder;
                    SortOrder = SortOrder.ToUpper();
                }

                InputXml = new StringBuilder();

                InputXml.AppendFormat("<DAMCARTCONTENT><DIGITALASSET><SORTCOLUMN>{0}</SORTCOLUMN><SORTORDER>{1}</SORTORDER>", System.Security.SecurityElement.Escape(SortColumn), System.Security.SecurityElement.Escape(SortOrder));
                // AdditionalFiltersForAsset is inserted without escaping, so it must already be a
                // well-formed XML fragment for the SEARCHFILTERS element.
                if (!string.IsNullOrEmpty(AdditionalFiltersForAsset))
                {
                    InputXml.AppendFormat("<SEARCHFILTERS>{0}</SEARCHFILTERS>", AdditionalFiltersForAsset);
                }
                // The ASSETEXPIRED column is requested on every call.
                InputXml.Append("<SEARCHFIELDS><COLUMN>ASSETEXPIRED</COLUMN></SEARCHFIELDS>");
                InputXml.Append("</DIGITALASSET>");
                InputXml.Append("</DAMCARTCONTENT>");

                ALDAMWSObj = new ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                WebServiceUrl = GetWebServiceURL("ALDAMWS");

                // With no configured service URL nothing is written to the output file, and the
                // method returns an error.
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    ALDAMWSObj.ALServiceHeaderValue = new ALServiceHeader();
                    // Convert.ToUInt64 throws on a non-numeric session or user ID; the catch below
                    // turns that into error XML through PrepareErrorXML.
                    ALDAMWSObj.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                    ALDAMWSObj.ALServiceHeaderValue.TenantName = TenantName;
                    ALDAMWSObj.ALServiceHeaderValue.Language = CurrentLanguage;
                    ALDAMWSObj.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                    ALDAMWSObj.Url = WebServiceUrl;
                    ErrorXML = ALDAMWSObj.GetCartContents(InputXml.ToString(), ref OutputXMl);
                    // When the service reports an error, the output is replaced by an empty
                    // SEARCHOUTPUTXML element, so the file is still written and its readers see no
                    // results.
                    if (ErrorXML != null)
                    {
                        OutputXMl = "<SEARCHOUTPUTXML></SEARCHOUTPUTXML>";
                    }
                    // File.WriteAllText creates the file at the given path or overwrites an
                    // existing one.
                    File.WriteAllText(OutputXmlPathForEmailContent, OutputXMl);
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
               
            }
            catch (Exception Ex)
            {                
                return ALSolutionCommon.PrepareErrorXML(Ex.Message);
            }
            return ErrorXML;
        }        

        /// <summary>
        /// Gets DAM email information(log info)
        /// </summary>      
        /// <param name="SenderID"></param>
        /// <param name="DAMEmailInfoID"></param> 
        /// <param name="DAMEmailInfo"></param>
        public string GetDAMEmailInfo(string SenderID, string DAMEmailInfoID, ref string DAMEmailInfo)
        {
            XmlNode ConfigurationNode = null;
            XmlNode FilterValueNode = null;
            XmlDocument SearchConfigDoc = new XmlDocument();
            XmlDocument DocOutput = new XmlDocument();

            ObjConfiguration = new Configuration(base.SessionID,base.UserID, base.TenantName, base.CurrentLanguage);
            ObjSearchConfiguration = new SearchConfiguration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);

            try
            {
                string ConfigurationXmlPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");

                // Setting XmlResolver to null stops the loader from fetching external entities or
                // DTDs named in the configuration file.
                SearchConfigDoc.XmlResolver = null;
                SearchConfigDoc.Load(ConfigurationXmlPath);

                // find configuration node from the document. Based on the configuration name.
                ConfigurationNode = SearchConfigDoc.SelectSingleNode("//Configuration[@ID='Get_Dam_EmailInfo']");

                // find filter value node
                FilterValueNode = ConfigurationNode.SelectSingleNode(".//TargetObject[@ObjectName='USER']/Filter[@Name='USERID']/FilterValueList/FilterValue");

                if (FilterValueNode != null)
                {
                    // The filled values change only the in-memory copy of the configuration, and
                    // the file on disk is not saved; when a filter node is missing, that filter
                    // keeps its configured value.
                    FilterValueNode.InnerText = SenderID;
                }

                FilterValueNode = ConfigurationNode.SelectSingleNode(".//RelatedFilter[@ObjectName='DAMUSER_EMAIL']/Filter[@Name='DAMUSER_EMAILID']/FilterValueList/FilterValue");

                if (FilterValueNode != null)
                {
                    FilterValueNode.InnerText = DAMEmailInfoID;
                }

                // PrepareSearchInputXml writes the search request into DocOutput. DoSearch then
                // sends its OuterXml and places the result in DAMEmailInfo.
                ObjSearchConfiguration.PrepareSearchInputXml(ConfigurationNode, null, DocOutput);

                if (DocOutput != null)
                {
                    ErrorXML = ObjSearchConfiguration.DoSearch(DocOutput.OuterXml, ref DAMEmailInfo);
                }

            }
            catch (Exception Ex)
            {
                // Any failure propagates to the caller instead of being returned as error XML.
                // This includes the NullReferenceException raised when no Get_Dam_EmailInfo
                // configuration exists.
                throw Ex;
            }
            return ErrorXML;    
        }        
    }
}
