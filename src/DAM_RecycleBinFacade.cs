/*
 * Restores items from the user's DAM recycle bin and deletes them permanently, through the DAM web
 * service. Callers pass the selected items as a '#'-separated string of tokens such as
 * COLLECTION_4, SECTION_3 or DIGITALASSET_9. Two private builders turn that string into request
 * XML of two different shapes. RestoreDAMRecycleBinContents uses the one-element-per-ID shape and
 * sends its section, collection and asset fragments to RestoreContents. DeleteDAMContents uses the
 * comma-joined shape for MarkForPermanentDelete, and EmptyRecycleBin calls
 * MarkAllForPermanentDelete with no IDs. Each public method builds its own proxy with the header
 * from GetRequestHeader.
 */
using System;
using System.Xml;
using System.Text;
using System.Xml.XPath;
using Welbeza.WebServices;
using Welbeza.Solutions.Facade.CommonFacade;
using DALHelpers;
using System.IO;
using Welbeza.WebServices.ALDAMWS;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// ErrorXML, RecycleBinID and the header and URL helpers used here are inherited rather than
    /// declared in this class.
    /// </summary>
    public class DAM_RecycleBinFacade : DamFacadeBase
    {
        #region Variables
        DamCommon ObjDamCommon;
        #endregion Variables

        /// <summary>
        /// Contructor to render the object with server state.
        /// </summary>
        public DAM_RecycleBinFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
        }

        /// <summary>
        /// Builds the restore request: a SEARCHCOLLECTION holding a SECTIONCOLLECTION, a
        /// COLLECTIONLIST and a DIGITALASSETCOLLECTION. Each wrapper is tagged with RecycleBinID
        /// and holds one element per matching ID. All three wrappers are always emitted, even when
        /// no token names that type, and RestoreDAMRecycleBinContents looks up each of them.
        /// </summary>
        private void GetRestoreDAMRecycleBinContentsXml(string SelectedIDList, ref string RestoreDAMRecycleBinContentsXml)
        {

            char[] delimiterChars = null;
            string[] IDList = null;
            StringBuilder CollectionSectionBuilder = new StringBuilder();
            StringBuilder AssetBuilder = new StringBuilder();
            StringBuilder CollectionBilder = new StringBuilder();
            StringBuilder SearchCollectionBuilder = new StringBuilder();
            SearchCollectionBuilder.Append("<SEARCHCOLLECTION>");
            // RecycleBinID is written into a single-quoted attribute without escaping.
            AssetBuilder.AppendFormat("<DIGITALASSETCOLLECTION RECYCLEBINID='{0}'>", RecycleBinID);
            CollectionSectionBuilder.AppendFormat("<SECTIONCOLLECTION RECYCLEBINID='{0}'>", RecycleBinID);
            CollectionBilder.AppendFormat(" <COLLECTIONLIST RECYCLEBINID='{0}'>", RecycleBinID);

            delimiterChars = "#".ToCharArray();
            IDList = null;
            // A null SelectedIDList makes Split throw, and neither this method nor
            // RestoreDAMRecycleBinContents catches it; empty tokens from leading, trailing or
            // doubled '#' are skipped below.
            IDList = SelectedIDList.Split(delimiterChars);
            int FilterValIndex;
            foreach (string FilterValue in IDList)
            {
                if (!(String.IsNullOrEmpty(FilterValue)))
                {
                    // The ID is everything after the first underscore, so DIGITALASSET_9 gives 9,
                    // and an ID that contains underscores of its own stays intact.
                    FilterValIndex = FilterValue.IndexOf("_");
                    // The three checks are independent Contains tests rather than prefix tests. A
                    // token is added to every list whose marker appears anywhere in it, and a
                    // token with no marker is ignored.
                    if (FilterValue.Contains("COLLECTION_"))
                    {
                        CollectionBilder.Append("<COLLECTION><COLLECTIONID>" + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)) + "</COLLECTIONID>");
                        CollectionBilder.Append("</COLLECTION>");
                    }
                    if (FilterValue.Contains("SECTION_"))
                    {
                        CollectionSectionBuilder.Append("<SECTION><SECTIONID>" + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)) + "</SECTIONID>");
                        CollectionSectionBuilder.Append("</SECTION>");
                    }
                    if (FilterValue.Contains("DIGITALASSET_"))
                    {
                        AssetBuilder.Append("<DIGITALASSET><DIGITALASSETID>" + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)) + "</DIGITALASSETID>");
                        AssetBuilder.Append("</DIGITALASSET>");
                    }
                }
            }
            AssetBuilder.Append("</DIGITALASSETCOLLECTION>");           
            CollectionSectionBuilder.Append("</SECTIONCOLLECTION>");
            CollectionBilder.Append(" </COLLECTIONLIST>");
            // The fragments are joined in section, collection, asset order.
            SearchCollectionBuilder.Append(CollectionSectionBuilder.ToString());           
            SearchCollectionBuilder.Append(CollectionBilder.ToString());
            SearchCollectionBuilder.Append(AssetBuilder.ToString());
            SearchCollectionBuilder.Append("</SEARCHCOLLECTION>");  
            RestoreDAMRecycleBinContentsXml = SearchCollectionBuilder.ToString();

        }

        /// <summary>
        /// This Function will Restore RecycleBin Content
        /// of the User.This function will set the RestoreBit
        /// to '0' in column's object to restore.The restored item will
        /// be shown in the respective panels.
        /// </summary>
        /// <param name="SelectedIDList"></param>
        public string RestoreDAMRecycleBinContents(string SelectedIDList)
        {
            string RestoreDAMRecycleBinContentsXml = null;
            string DAMSection = null;
            string DAMCollection = null;
            string DigitalAsset = null;
            XPathDocument XPATHDOC = null;
            XPathNavigator navigator = null;
            XPathNavigator node = null;
            ALDAMWS DAMObj = null;
            string DAMErrorXml = null;
            string WebServiceUrl = null;
            ALServiceHeader DAMHeader = null;
            // For "SECTION_3#DIGITALASSET_9", the built XML holds one SECTION with SECTIONID 3 and
            // one DIGITALASSET with DIGITALASSETID 9.
            GetRestoreDAMRecycleBinContentsXml(SelectedIDList, ref RestoreDAMRecycleBinContentsXml);
            XPATHDOC = new XPathDocument(new StringReader(RestoreDAMRecycleBinContentsXml));
            navigator = XPATHDOC.CreateNavigator();
            // A wrapper with inner content is passed on as its full OuterXml, RECYCLEBINID
            // attribute included, and an empty one as null. The builder always emits all three
            // wrappers, so each lookup finds a node.
            node = navigator.SelectSingleNode("//SECTIONCOLLECTION");
            if (string.IsNullOrEmpty(node.InnerXml))
            {
                DAMSection = null;
            }
            else
            {
                DAMSection = node.OuterXml;
            }
            node = navigator.SelectSingleNode("//COLLECTIONLIST");
            if (string.IsNullOrEmpty(node.InnerXml))
            {
                DAMCollection = null;
            }
            else
            {
                DAMCollection = node.OuterXml;
            }
            node = navigator.SelectSingleNode("//DIGITALASSETCOLLECTION");
            if (string.IsNullOrEmpty(node.InnerXml))
            {
                DigitalAsset = null;
            }
            else
            {
                DigitalAsset = node.OuterXml;
            }

            
            DAMHeader = GetRequestHeader();
            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");
            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                DAMObj = new ALDAMWS();
                DAMObj.Url = WebServiceUrl;
                DAMObj.ALServiceHeaderValue = DAMHeader;
                // The timeout is set from GetWebServiceTimeout, so the restore call uses that
                // limit rather than the proxy's default.
                DAMObj.Timeout = GetWebServiceTimeout();
                DAMErrorXml = DAMObj.RestoreContents(DAMSection, DAMCollection, DigitalAsset);
                if (!String.IsNullOrEmpty(DAMErrorXml))
                {
                    return DAMErrorXml;
                }
            }
            else
            {
                // With no DAM URL configured, nothing is sent and a prepared error XML is
                // returned.
                DAMErrorXml = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
            }

            return DAMErrorXml;


        }

        /// <summary>
        /// This Function will Delete RecycleBin Content
        /// of the User Permanently.This function will set the DeleteBit
        /// to '1' in column's object to Delete.The Deleted item will
        /// not be shown in the respective panels.
        /// </summary>
        /// <param name="SelectedIDList"></param>
        public string DeleteDAMContents(string SelectedIDList)
        {
           
            string SelectedDAMContentsIDListXml = null;
            ALDAMWS DAMObj = null;
            ALServiceHeader DAMHeader = null;
            string WebServiceUrl = null;
            try
            {
                // ErrorXML is inherited and shared with GetSelectedDAMContentsIDs, so it is
                // cleared before either writes to it.
                ErrorXML = null;
                ObjDamCommon = new DamCommon(SessionID, UserID, TenantName, CurrentLanguage);
                DAMObj = new ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();
                DAMHeader = GetRequestHeader();
                DAMObj.ALServiceHeaderValue = DAMHeader;
                // When the URL lookup yields nothing, the proxy keeps its default Url and the
                // delete request is still sent.
                WebServiceUrl = base.GetWebServiceURL("ALDAMWS");
                if (!String.IsNullOrEmpty(WebServiceUrl))
                {
                    DAMObj.Url = WebServiceUrl;
                }
                // The builder's return value is not read. If the builder fails, the ID XML stays
                // null and MarkForPermanentDelete receives that null, and the failure message it
                // stored in ErrorXML is replaced by the service result.
                GetSelectedDAMContentsIDs(SelectedIDList, ref SelectedDAMContentsIDListXml);
                ErrorXML = DAMObj.MarkForPermanentDelete(SelectedDAMContentsIDListXml);
                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception ex)
            {
                // Exceptions come back as the bare message text, not wrapped by PrepareErrorXML as
                // in RestoreDAMRecycleBinContents.
                ErrorXML = ex.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This Function will Delete RecycleBin Content of the User Permanently.
        /// This function will set the DeleteBit to '1' in column's object to Delete.
        /// The Deleted item will not be shown in the respective panels.
        /// </summary>
        public string EmptyRecycleBin()
        {
            ALDAMWS DAMObj = null;
            ALServiceHeader DAMHeader = null;
            string WebServiceUrl = null;
            try
            {
                ErrorXML = null;
                DAMObj = new ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();
                DAMHeader = GetRequestHeader();
                DAMObj.ALServiceHeaderValue = DAMHeader;
                WebServiceUrl = base.GetWebServiceURL("ALDAMWS");
                // Same URL fallback as DeleteDAMContents: an empty lookup leaves the proxy's
                // default Url in place.
                if (!String.IsNullOrEmpty(WebServiceUrl))
                {
                    DAMObj.Url = WebServiceUrl;
                }
                // No ID list is built; unlike DeleteDAMContents, this service call takes no
                // arguments.
                ErrorXML = DAMObj.MarkAllForPermanentDelete();
                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// This Function will Collect Selected DAM IDs Like COLLECTIONID's, 
        /// SECTIONID's and ASSETID's and Create The Xml of the CollectionID's ,SectionID's and 
        /// AssetID's. 
        /// </summary>
        /// <param name="SelectedIDList"></param>
        /// <param name="SelectedIDListXml"></param>
        private string GetSelectedDAMContentsIDs(string SelectedIDList, ref string SelectedIDListXml)
        {
            char[] delimiterChars = null;
            string[] IDList = null;
            StringBuilder IDXmlBuilder = null;
            StringBuilder AssetBuilder = null;
            StringBuilder CollectionBilder = null;
            StringBuilder CollectionSectionBuilder = null;

            try
            {
                ErrorXML = null;
                IDXmlBuilder = new StringBuilder(256);
                IDXmlBuilder.Append("<IDCOLLECTION>");
                delimiterChars = "#".ToCharArray();
                IDList = null;
                IDList = SelectedIDList.Split(delimiterChars);
                int FilterValIndex;
                foreach (string FilterValue in IDList)
                {
                    if (!(String.IsNullOrEmpty(FilterValue)))
                    {
                        FilterValIndex = FilterValue.IndexOf("_");
                        // IDs of one type are joined with commas inside a single element rather
                        // than one element each; "COLLECTION_4#COLLECTION_7" gives a COLLECTIONID
                        // of 4,7.
                        if (FilterValue.Contains("COLLECTION_"))
                        {
                            // Each type's builder is created only for its first ID, so types with
                            // no selected IDs are left out of the IDCOLLECTION entirely.
                            if (CollectionBilder == null)
                            {
                                CollectionBilder = new StringBuilder(256);
                                CollectionBilder.Append("<COLLECTIONIDCOLLECTION><COLLECTIONID>");
                                CollectionBilder.Append(System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                            else
                            {
                                CollectionBilder.Append("," + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                        }
                        if (FilterValue.Contains("SECTION_"))
                        {
                            if (CollectionSectionBuilder == null)
                            {
                                CollectionSectionBuilder = new StringBuilder(256);
                                CollectionSectionBuilder.Append("<SECTIONIDCOLLECTION><SECTIONID>");
                                CollectionSectionBuilder.Append(System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                            else
                            {
                                CollectionSectionBuilder.Append("," + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                        }
                        if (FilterValue.Contains("DIGITALASSET_"))
                        {
                            if (AssetBuilder == null)
                            {
                                AssetBuilder = new StringBuilder(256);
                                AssetBuilder.Append("<DIGITALASSETIDCOLLECTION><DIGITALASSETID>");
                                AssetBuilder.Append(System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                            else
                            {
                                AssetBuilder.Append("," + System.Security.SecurityElement.Escape(FilterValue.Substring(FilterValIndex + 1)));
                            }
                        }

                    }                   
                }
                // Groups are appended in asset, section, collection order. For example,
                // "COLLECTION_4#COLLECTION_7#DIGITALASSET_9" gives
                // <IDCOLLECTION><DIGITALASSETIDCOLLECTION><DIGITALASSETID>9</DIGITALASSETID></DIGITALASSETIDCOLLECTION><COLLECTIONIDCOLLECTION><COLLECTIONID>4,7</COLLECTIONID>
                // </COLLECTIONIDCOLLECTION></IDCOLLECTION>.
                if (AssetBuilder != null)
                {
                    AssetBuilder.Append("</DIGITALASSETID></DIGITALASSETIDCOLLECTION>");
                    IDXmlBuilder.Append(AssetBuilder.ToString());
                }
                if (CollectionSectionBuilder != null)
                {
                    CollectionSectionBuilder.Append("</SECTIONID></SECTIONIDCOLLECTION>");
                    IDXmlBuilder.Append(CollectionSectionBuilder.ToString());
                }
                if (CollectionBilder != null)
                {
                    CollectionBilder.Append("</COLLECTIONID> </COLLECTIONIDCOLLECTION>");
                    IDXmlBuilder.Append(CollectionBilder.ToString());
                }
                // An input with no usable tokens yields just <IDCOLLECTION></IDCOLLECTION>.
                IDXmlBuilder.Append("</IDCOLLECTION>");
                SelectedIDListXml = IDXmlBuilder.ToString();
            }
            catch (Exception ex)
            {
                // A failure, such as Split on a null list, is recorded in ErrorXML as its message,
                // and SelectedIDListXml keeps the value it came in with.
                ErrorXML = ex.Message;
            }
            return ErrorXML;
        }

    }
}
