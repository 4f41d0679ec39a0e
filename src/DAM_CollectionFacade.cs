/*
 * Wraps the DAM and search web service proxies for collection work: marking, deleting, restoring,
 * creating and updating collections, moving assets between collections and the cart, listing a
 * collection's assets and finding a collection's parent section. Most public methods follow one
 * path: build a proxy, attach a request header built from the session values held by the base
 * class, point the proxy at the URL from GetWebServiceURL when one is configured, optionally
 * adjust the input XML, then call the service and pass back its result. Most methods signal
 * success with null and failure with an error string. That string is error XML from
 * PrepareErrorXML in most catch blocks, but a raw exception message in ManageCollection,
 * RemoveFromCollection and GetParentSectionID. The methods reset and overwrite shared members such
 * as ErrorXML and ObjDamService, so after a call those members hold the state of the most recent
 * call.
 */
using System;
using System.Text;
using System.Xml;

using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Widgets.WidgetCommon;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Facade over the collection operations of the DAM and search services, using the session,
    /// user, tenant and language captured at construction.
    /// </summary>
    public class DAM_CollectionFacade : DamFacadeBase
    {
        /// <summary>
        /// DAM proxy used only by GetCollectionAssets; it holds the proxy from the most recent call
        /// to that method.
        /// </summary>
        private Welbeza.WebServices.ALDAMWS.ALDAMWS ALDAMWSObj;

        /// <summary>
        /// All four values are passed to the base class, which supplies them to GetRequestHeader
        /// and to the session info builders below.
        /// </summary>
        public DAM_CollectionFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
             
        }

        /// <summary>
        /// Returns null when the service reports no error, the service's error XML otherwise, and
        /// error XML built from the exception message if anything throws.
        /// </summary>
        public string MarkAssetsForDeletion(string InputXml)
        {
            string ServiceURL = null;
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;

            // The proxy and header are built outside the try, so a failure in GetRequestHeader
            // reaches the caller as an exception rather than as error XML.
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder sbInput = new StringBuilder();
            ErrorXML = null;

            try
            {
                // When no URL is configured, the proxy keeps its default Url and the call still
                // goes ahead.
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }
                // The input is rewritten by reference before it is sent, so the service receives
                // the XML as changed by SetRecycleBinIDAttribute.
                SetRecycleBinIDAttribute(ref InputXml);
                ErrorXML = ObjDamService.MarkDigitalAssetForDelete(InputXml);

                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;
        }

        /// <summary>
        /// The element is created by InputDoc but not appended to it; the caller uses only its
        /// OuterXml, for example &lt;SESSIONINFO TenantName="T" Language="en" UserID="5"
        /// SessionID="9" /&gt;.
        /// </summary>
        private XmlElement GetSessionInfoNode(XmlDocument InputDoc)
        {
            XmlElement SessionNode = null;
            SessionNode = InputDoc.CreateElement("SESSIONINFO");
            SessionNode.SetAttribute("TenantName", this.TenantName);
            SessionNode.SetAttribute("Language", this.CurrentLanguage);
            SessionNode.SetAttribute("UserID", this.UserID);
            SessionNode.SetAttribute("SessionID", this.SessionID);
            return SessionNode;
        }

        /// <summary>
        /// Returns an empty string on success, with the search output loaded into _oSearchOutput.
        /// On a search failure it sets _oSearchOutput to null and returns the service's error text.
        /// If no search URL is configured, it returns the plain text "WebService not available.",
        /// which is not error XML.
        /// </summary>
        public string GetCollectionInformation(XmlNode ConfigTreeNode, 
                                                        ref XmlDocument _oSearchOutput)
        {
            Configuration ObjConfiguration = null;
            XmlDocument InputDoc = null;
            XmlNode SessionNode = null;

            string ServiceURL = "";
            string OutputXml = "";
            string ErrorXml = "";
            string InputXml = "";

            Welbeza.WebServices.ALSearchWS.Search ObjSearchService = null;
            ServiceURL = GetWebServiceURL("ALSearchWS");

            if (!string.IsNullOrEmpty(ServiceURL))
            {
                ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
                ObjSearchService.Url = ServiceURL;
                ObjConfiguration = new Configuration(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
                InputDoc = new XmlDocument();
                // Builds the search request from the configuration node into InputDoc; if that
                // leaves the document empty, no search runs and the method returns an empty string
                // with _oSearchOutput untouched.
                ObjConfiguration.PrepareSearchInputXml(ConfigTreeNode, null, InputDoc);
                if (!string.IsNullOrEmpty(InputDoc.OuterXml))
                {
                    SessionNode = GetSessionInfoNode(InputDoc);
                    // The service expects the session element and the search request side by side
                    // under one INPUTXML root, in that order.
                    InputXml = "<INPUTXML>" + SessionNode.OuterXml + InputDoc.OuterXml + "</INPUTXML>";
                    ErrorXml = ObjSearchService.DoSearch(InputXml, ref OutputXml);
                    // An empty error with an empty output also counts as failure. In that case the
                    // caller's document is set to null and the method returns whatever DoSearch
                    // returned, which is null or empty.
                    if (string.IsNullOrEmpty(ErrorXml) && !String.IsNullOrEmpty(OutputXml))
                    {
                        // Assigning InnerXml replaces the whole content of the caller's document,
                        // so _oSearchOutput must be non-null on entry.
                        _oSearchOutput.InnerXml = OutputXml;
                    }
                    else
                    {
                        _oSearchOutput = null;
                        return ErrorXml;
                    }
                }
            }
            else
            {
                return "WebService not available.";
            }

            return ("");
        }

        

        /// <summary>
        /// String form of the same SESSIONINFO element as the XmlDocument overload; the attribute
        /// values are concatenated into the markup exactly as stored.
        /// </summary>
        private string GetSessionInfoNode()
        {
            return ("<SESSIONINFO TenantName=\"" + this.TenantName
                + "\" Language=\"" + this.CurrentLanguage
                + "\" UserID=\"" + this.UserID
                + "\" SessionID=\"" + this.SessionID + "\" />");
        }


        /// <summary>
        /// Only AssetsOnly is acted on. For any other content type nothing is written and null is
        /// returned, and OutputXmlPathForCollections is not read in this method.
        /// </summary>
        public string GetCollectionContents(string Input,
                                                AssetList_InputType InputType,
                                                string OutputXmlPathForAssets, string OutputXmlPathForCollections,
                                                AssetList_ContentType contentType)
        {
            string Content = null;
            ErrorXML = null;

            switch (contentType)
            {
                case AssetList_ContentType.AssetsOnly:
                    // Content stays null if GetCollectionAssets neither fails nor fills it, for
                    // example when no DAM URL is configured; WriteAllText then writes an empty
                    // file.
                    ErrorXML = this.GetCollectionAssets(Input, InputType, ref Content);
                    if (ErrorXML != null)
                    {
                        // On failure an empty SEARCHOUTPUTXML root is written in place of the
                        // asset list, so the file always holds loadable XML while the error is
                        // still returned.
                        Content = "<SEARCHOUTPUTXML></SEARCHOUTPUTXML>";
                    }
                    // WriteAllText creates or overwrites the file at the given path, and its
                    // exceptions are not caught here.
                    System.IO.File.WriteAllText(OutputXmlPathForAssets, Content);
                    break;
            }

            return ErrorXML;
        }


        /// <summary>
        /// Same flow as MarkAssetsForDeletion but calls MarkCollectionForDelete; null means
        /// success.
        /// </summary>
        public string MarkCollectionForDeletion(string InputXml)
        {
            string ServiceURL = null;

            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            StringBuilder sbInput = new StringBuilder();

            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();
            ErrorXML = null;

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }

                // As with assets, the recycle bin attribute is set on the input before the service
                // sees it.
                SetRecycleBinIDAttribute(ref InputXml);

                ErrorXML = ObjDamService.MarkCollectionForDelete(InputXml);

                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Unlike the two mark methods, this sends InputXml unchanged, with no recycle bin
        /// attribute added.
        /// </summary>
        public string DeleteCollection(string InputXml)
        {
            string ServiceURL = null;

            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder sbInput = new StringBuilder();
            ErrorXML = null;

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }

                ErrorXML = ObjDamService.DeleteCollection(InputXml);

                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;
        }


        /// <summary>
        /// Only InputType.ID is handled. For any other type the method returns null and leaves
        /// OutputXml unchanged.
        /// </summary>
        public string GetCollectionAssets(string Input,
                                                AssetList_InputType InputType,
                                                ref string OutputXml)
        {
            string ServiceURL = null;
            XmlDocument ObjOutputXml = new XmlDocument();
            XmlDocument input = new XmlDocument();
            // Defaults used when SortArguments gives no column or order: sort by NAME ascending.
            string Order = "ASC", SortColumn = "NAME";

            StringBuilder AssetSortArguments=null;

            ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
            ErrorXML = null;
            

            switch (InputType)
            {
                

                case AssetList_InputType.ID:

                    try
                    {
                        // SortArguments is read without a null check, so a null member throws here
                        // and comes back as error XML.
                        if (!String.IsNullOrEmpty(this.SortArguments.SortColumn))
                        {
                            SortColumn = this.SortArguments.SortColumn;
                            SortColumn = SortColumn.ToUpper();
                        }
                        if (!String.IsNullOrEmpty(this.SortArguments.SortOrder))
                        {
                            Order = this.SortArguments.SortOrder;
                            Order = Order.ToUpper();
                        }
                        AssetSortArguments = new StringBuilder();
                        // For example a column "date" and order "desc" give
                        // <COLLECTIONCONTENTS><DIGITALASSET><SORTCOLUMN>DATE</SORTCOLUMN><SORTORDER>DESC</SORTORDER></DIGITALASSET></COLLECTIONCONTENTS>.
                        AssetSortArguments.AppendFormat("<COLLECTIONCONTENTS><DIGITALASSET><SORTCOLUMN>{0}</SORTCOLUMN><SORTORDER>{1}</SORTORDER></DIGITALASSET></COLLECTIONCONTENTS>", SortColumn, Order);

                        ALDAMWSObj = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                        ObjALSolutionCommon = new ALSolutionCommon();
                        ServiceURL = GetWebServiceURL("ALDAMWS");
                        // Without a configured URL no service call is made: ErrorXML stays null
                        // and OutputXml keeps its incoming value.
                        if (!string.IsNullOrEmpty(ServiceURL))
                        {
                            // The header is built by hand rather than through GetRequestHeader.
                            // SessionID and UserID must be numeric strings, because
                            // Convert.ToUInt64 throws on other text and the exception becomes
                            // error XML.
                            ALDAMWSObj.ALServiceHeaderValue = new WebServices.ALDAMWS.ALServiceHeader();
                            ALDAMWSObj.ALServiceHeaderValue.SessionID = Convert.ToUInt64(this.SessionID);
                            ALDAMWSObj.ALServiceHeaderValue.TenantName = this.TenantName;
                            ALDAMWSObj.ALServiceHeaderValue.Language = this.CurrentLanguage;
                            ALDAMWSObj.ALServiceHeaderValue.UserID = Convert.ToUInt64(this.UserID);
                            ALDAMWSObj.Url = ServiceURL;
                            ErrorXML = ALDAMWSObj.GetCollectionAssets(Input, AssetSortArguments.ToString(), ref OutputXml);
                        }
                        
                       
                    }
                    catch (Exception ExObj)
                    {
                        return ALSolutionCommon.PrepareErrorXML(ExObj.Message);
                    }
                    break;
                
            }
            return ErrorXML;
        }

        /// <summary>
        /// Pastes only the cart assets listed in SelectedCartAssetsXML into the collection whose ID
        /// is given as a decimal string.
        /// </summary>
        public string PasteFromCart_Collection(string CollectionID, string SelectedCartAssetsXML)
        {
            string ServiceURL = null;
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            ulong ID = 0;
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();

            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder sbInput = new StringBuilder(100);
            ErrorXML = null;

            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;

            // This conversion runs before the try. A non-numeric or negative CollectionID throws
            // straight to the caller, while a null one converts to 0.
            ID = Convert.ToUInt64(CollectionID);

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }
                ErrorXML = ObjDamService.PasteSelectiveAssetsFromCartForCollection(ID, SelectedCartAssetsXML);
                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Pastes the whole cart into the collection; the ID conversion is outside the try, as in
        /// the overload above.
        /// </summary>
        public string PasteFromCart_Collection(string CollectionID)
        {
            string ServiceURL = null;

            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder sbInput = new StringBuilder();
            ErrorXML = null;
            ulong ID = Convert.ToUInt64(CollectionID);

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }

                ErrorXML = ObjDamService.PasteFromCartForCollection(ID);

                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;

        }

        /// <summary>
        /// Copies the collection described by InputXml into the cart; null means success.
        /// </summary>
        public string AddCollectionToCart(string InputXml)
        {
            string ServiceURL = null;

            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder sbInput = new StringBuilder();
            ErrorXML = null;

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }
                // The cart ID attribute is written into the input by reference before CopyToCart
                // receives it.
                SetCartIDAttribute(ref InputXml);
                ErrorXML = ObjDamService.CopyToCart(InputXml);

                if (ErrorXML != null)
                {
                    return ErrorXML;
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return null;
        }

        /// <summary>
        /// OperationType is case-insensitive: CREATE or NEW creates a collection and MODIFY updates
        /// one. Any other value returns null without calling the service.
        /// </summary>
        public string ManageCollection(string InputXml, string OperationType)
        {
            string output = null;
            string ServiceURL = "";
            Welbeza.WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS WS_Obj = null;
            try
            {
                ObjHeaderValue = GetRequestHeader();
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    WS_Obj = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    WS_Obj.ALServiceHeaderValue = ObjHeaderValue;
                    WS_Obj.Url = ServiceURL;
                }
                else
                {
                    // This failure is plain text, not error XML, so callers cannot tell it from
                    // service output by format alone.
                    return "WebService not Found";
                }

                // A null OperationType throws here, and the catch returns the exception message.
                switch (OperationType.ToUpper())
                {
                    case "CREATE":
                    case "NEW":
                        // CreateCollection takes InputXml by reference, but only its return value
                        // reaches the caller; any rewritten input stays local to this method.
                        output = WS_Obj.CreateCollection(ref InputXml);
                        break;

                    case "MODIFY":
                        output = WS_Obj.UpdateCollection(InputXml);
                        break;
                }
            }
            catch (Exception Ex)
            {
                // Exceptions come back as their bare message, not wrapped by PrepareErrorXML.
                output = Ex.Message;
            }
            return output;
        }

        /// <summary>
        /// Remove the selected Assets from the selected Target.
        /// </summary>
        /// <param name="CollectionID">Collection ID from which the assets are to be removed</param>
        /// <param name="AssetIDListXml">AssetXml</param>
        public string RemoveFromCollection(string CollectionID, string AssetIDListXml)
        {
            string ServiceURL = null;
            WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            ErrorXML = null;
            ulong ID = 0;

            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ObjHeaderValue = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = ObjHeaderValue;
            ObjALSolutionCommon = new ALSolutionCommon();

            try
            {
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    ObjDamService.Url = ServiceURL;
                }
                // A null or empty CollectionID leaves ID at 0, and the removal is still sent with
                // that ID.
                if (!String.IsNullOrEmpty(CollectionID))
                {
                    ID = Convert.ToUInt64(CollectionID);
                }

                // Returns whatever the service returns; an exception, including a bad numeric ID,
                // returns the raw exception message instead.
                ErrorXML = ObjDamService.RemoveFromCollection(ID, AssetIDListXml);
            }
            catch (Exception Ex)
            {
                ErrorXML = Ex.Message;
            }

            return ErrorXML;
        }

        /// <summary>
        /// Returns the service's output when it is non-empty. When it is empty, the same empty or
        /// null output is returned. A missing URL or an exception gives error XML.
        /// </summary>
        public string RestoreCollection(string InputXml)
        {
            string output = "";
            Welbeza.WebServices.ALDAMWS.ALServiceHeader ObjHeaderValue = null;
            Welbeza.WebServices.ALDAMWS.ALDAMWS WS_Obj = null;
            string ServiceURL = "";

            try
            {
                ObjHeaderValue = GetRequestHeader();
                ServiceURL = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(ServiceURL))
                {
                    WS_Obj = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    WS_Obj.Url = ServiceURL;
                    WS_Obj.ALServiceHeaderValue = ObjHeaderValue;
                    output = WS_Obj.RestoreCollections(InputXml);
                    if (!string.IsNullOrEmpty(output))
                    {
                        return output;
                    }
                }
                else
                {
                    // The message text says search, but this branch is reached when no ALDAMWS URL
                    // is configured.
                    output = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception Ex)
            {
                output = ALSolutionCommon.PrepareErrorXML(Ex.Message);
                return output;
            }
            return output;
        }

       /// <summary>
       /// Get the parentsection id of the collection
       /// </summary>
        public string GetParentSectionID(string CollectionID, ref string SectionID)
        {
            XmlDocument ConfigDoc = null;
            XmlDocument InputDoc;
            System.Xml.XPath.XPathDocument SearchOutputDoc;
            System.Xml.XPath.XPathNavigator OutputDocNav;
            XmlNode RootNode = null;
            XmlNode FilterValue = null;
            ConfigDoc = new XmlDocument();
            InputDoc = new XmlDocument();
            ErrorXML = null;
            try
            {
                // The search definition comes from the tenant's DAM_AssetListWidget
                // SearchConfiguration file, located through the SolutionName member.
                string xmlpath = ALSolutionCommon.GetConfigurationXMLPath(this.TenantName, this.SolutionName, "DAM_AssetListWidget", "SearchConfiguration");
                if (!string.IsNullOrEmpty(xmlpath))
                {
                    ConfigDoc.Load(xmlpath);
                    // If the file has no Configuration with ID Get_Section, RootNode is null and
                    // the next line throws; the catch returns that exception's message.
                    RootNode = ConfigDoc.SelectSingleNode("SearchConfiguration/Configuration[@ID='Get_Section']");
                    FilterValue = RootNode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                    if (FilterValue != null)
                    {
                        // The configured COLLECTIONID filter value is overwritten with the
                        // requested ID. If that filter node is absent, the search runs with the
                        // file's filter as it is.
                        FilterValue.InnerText = CollectionID;
                    }
                    this.ObjSearchConfiguration = new SearchConfiguration(this.SessionID, this.UserID,
                                                                              this.TenantName, this.CurrentLanguage);
                    this.ObjSearchConfiguration.PrepareSearchInputXml(RootNode, null, InputDoc);
                    if (InputDoc != null)
                    {
                        // Results go into the OutputXml member, not a local, so that member holds
                        // the last search output after this call.
                        ErrorXML = ObjSearchConfiguration.DoSearch(InputDoc.OuterXml.ToString(), ref OutputXml);
                    }
                    // Only a null error counts as success here; any non-null value, even an empty
                    // one, skips parsing.
                    if (ErrorXML == null)
                    {
                        SearchOutputDoc = new System.Xml.XPath.XPathDocument(new System.IO.StringReader(OutputXml));
                        OutputDocNav = SearchOutputDoc.CreateNavigator();
                        // Only the first SECTION in the output is used; if SECTIONID is absent,
                        // SectionID keeps the value the caller passed in.
                        System.Xml.XPath.XPathNavigator PathNav = OutputDocNav.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTIONID");
                        if (PathNav != null)
                        {
                            SectionID = PathNav.Value;
                        }
                        // The section's PATH is stored in the Parent_SectionPath member rather
                        // than returned, and is left unchanged when the element is absent.
                        PathNav = OutputDocNav.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/PATH");
                        if (PathNav != null)
                        {
                            Parent_SectionPath = PathNav.Value;
                        }
                    }
                }
            }
            catch (Exception ObjException)
            {
                ErrorXML = ObjException.Message;
            }
            return ErrorXML;
        }
     }
}
