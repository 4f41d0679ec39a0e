/*
 * Wraps the cart operations of a digital asset client around three web service proxies: the search
 * service reads cart contents and looks up the user's cart id, the cart service copies items in,
 * and the DAM service returns sorted contents, counts them and removes items. Each public method
 * builds an XML input string, fills the proxy header with session, tenant, language and user,
 * calls the service and returns an error string, where null or empty means success. ErrorXML and
 * CartID are instance state shared across calls, and GetCartContentForDam both reads CartID and
 * overwrites it from the response. The ForDam variants turn comma-separated id lists into
 * CARTCONTENT XML through PrepareCartContentXmlForDam before delegating to CopyToCart or
 * ClearFromCart.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Websevices.TMSFacade;
using System.Xml.Serialization;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    //Class to Perform Cart Actions
    public class DAM_CartFacade : DamFacadeBase
    {
        #region "Members"
        //Cart WebService
        private WebServices.ALCartWS.ALCartWS ObjCart;
        /// <summary>
        /// DAM service proxy, recreated on each call by GetCartContentForDam, ClearFromCart and
        /// GetCartContentCountForDam, so no header or URL carries over between calls.
        /// </summary>
        private WebServices.ALDAMWS.ALDAMWS ALDAMWSObj;
        /// <summary>
        /// Only GetCartContentForDam and GetCartContentCountForDam use this field; the other
        /// methods declare a local of the same name that hides it.
        /// </summary>
        private string WebServiceUrl;
        #endregion
        #region "Constructor"
        //Constructor to Load Session and Tenant Values
        public DAM_CartFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // Resolved once here, so every method of this instance sees the same installation
            // directory.
            InstallationDir = ALSolutionCommon.GetInstallationDir();
        }

        #endregion

        #region "Cart Method"

     /// <summary>
     /// Method to Get Cart Content 
     /// </summary>
     /// <param name="SearchConfigNode"></param>
     /// <param name="SearchOutputXml"></param>
     /// <returns></returns>
        public string GetCartContent(XmlNode SearchConfigNode, ref string SearchOutputXml)
        {
            string WebServiceUrl = null;
            string InetResult = null;
            XmlDocument CartInputXml = null;
            // The proxy and helper objects are created fresh on every call, before the try, so a
            // failure while constructing them is not caught here.
            ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
            CartInputXml = new XmlDocument();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            try
            {
                WebServiceUrl = GetWebServiceURL("ALSearchWS");
                // When no URL is configured the proxy keeps its default URL and the search still
                // runs, unlike CopyToCart and ClearFromCart, which stop early.
                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ObjSearchService.Url = WebServiceUrl;
                }
                // With a null SearchConfigNode the document stays empty, and an empty
                // XmlDocument's OuterXml is an empty string, so that is what DoSearch receives.
                if (SearchConfigNode != null)
                {
                    ObjSearchConfiguration.PrepareSearchInputXml(SearchConfigNode, null, CartInputXml);
                }
                // The result XML comes back through the ref parameter; the return value is the
                // service's error text.
                InetResult = ObjSearchService.DoSearch(CartInputXml.OuterXml.ToString(), ref SearchOutputXml);
            }
            catch (Exception GetCartContentEx)
            {
                // Exception messages come back through the same string channel as service errors,
                // so a caller cannot tell them apart by type.
                InetResult = GetCartContentEx.Message;
                return InetResult;
            }
            return InetResult;
        }

        /// <summary>
        /// Method to Get Cart Content. 
        /// </summary>
        /// <param name="OutputXmlPathForCartContent"></param>
        /// <param name="SortColumn"></param>
        /// <param name="SortOrder"></param>
        /// <returns></returns>
        public string GetCartContentForDam(string OutputXmlPathForCartContent, string SortColumn, string SortOrder)
        {
            string InetResult = null;
            try
            {
                StringBuilder CartContentInPutXml = null;
                // The three formats together make one DAMCARTCONTENT element: the first opens the
                // root and the last closes it, so all three must be appended in this order. With
                // SortColumn NAME, SortOrder ASC and CartID 7 the result is a DAMCARTCONTENT
                // element with CARTID='7' holding DIGITALASSET, COLLECTION and SECTION blocks that
                // each carry NAME and ASC. Collections and sections always sort by NAME; only
                // digital assets use SortColumn.
                const string CartContentInPutXmlFormat = "<DAMCARTCONTENT CARTID='{2}'><DIGITALASSET><SORTCOLUMN>{0}</SORTCOLUMN><SORTORDER>{1}</SORTORDER></DIGITALASSET>";
                const string CartContentInPutXmlFormat_1 = "<COLLECTION><SORTCOLUMN>NAME</SORTCOLUMN><SORTORDER>{0}</SORTORDER></COLLECTION>";
                const string CartContentInPutXmlFormat_2 = "<SECTION><SORTCOLUMN>NAME</SORTCOLUMN><SORTORDER>{0}</SORTORDER></SECTION></DAMCARTCONTENT>";
                XPathDocument PathOfSearchDocument = null;
                XPathNavigator XPathNavigator = null;
                // Non-empty SortArguments values override the parameters and are upper-cased;
                // parameter values used as given are not upper-cased.
                if (!(string.IsNullOrEmpty(SortArguments.SortColumn)))
                {
                    SortColumn = SortArguments.SortColumn;
                    SortColumn = SortColumn.ToUpper();
                }

                if (!(string.IsNullOrEmpty(SortArguments.SortOrder)))
                {
                    SortOrder = SortArguments.SortOrder;
                    SortOrder = SortOrder.ToUpper();
                }

                CartContentInPutXml = new StringBuilder();
                CartContentInPutXml.AppendFormat(CartContentInPutXmlFormat, SortColumn, SortOrder, CartID);
                CartContentInPutXml.AppendFormat(CartContentInPutXmlFormat_1, SortOrder);
                CartContentInPutXml.AppendFormat(CartContentInPutXmlFormat_2, SortOrder);

                ALDAMWSObj = new WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");

                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ALDAMWSObj.ALServiceHeaderValue = new WebServices.ALDAMWS.ALServiceHeader();
                    // Convert.ToUInt64 throws a FormatException for non-numeric text, which the
                    // catch turns into the returned message; a null string converts to 0.
                    ALDAMWSObj.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                    ALDAMWSObj.ALServiceHeaderValue.TenantName = TenantName;
                    ALDAMWSObj.ALServiceHeaderValue.Language = CurrentLanguage;
                    ALDAMWSObj.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                    ALDAMWSObj.Url = WebServiceUrl;
                    // The service writes the contents XML into InetResult through ref and returns
                    // any error.
                    ErrorXML = ALDAMWSObj.GetCartContents(CartContentInPutXml.ToString(), ref InetResult);
                    
                    // On a service error the result is replaced by an empty SEARCHOUTPUTXML
                    // element, so parsing and the file write still run. The file then holds an
                    // empty result, and CartID becomes an empty string because GetAttribute
                    // returns empty when the attribute is missing.
                    if (ErrorXML != null)
                    {
                        InetResult = "<SEARCHOUTPUTXML></SEARCHOUTPUTXML>";
                    }
                    // If the service returned no error but left InetResult null, the StringReader
                    // constructor throws and the catch returns the message.
                    PathOfSearchDocument = new XPathDocument(new StringReader(InetResult));
                    XPathNavigator = PathOfSearchDocument.CreateNavigator();
                    // The path is relative to the root navigator, so it matches only when the
                    // document element itself is SEARCHOUTPUTXML.
                    if (XPathNavigator.SelectSingleNode("SEARCHOUTPUTXML") != null)
                    {
                        CartID = XPathNavigator.SelectSingleNode("SEARCHOUTPUTXML").GetAttribute("CARTID", "");
                    }

                    // Overwrites any existing file at this path on every successful pass; when no
                    // URL is configured nothing is written and ErrorXML is returned as it stood.
                    File.WriteAllText(OutputXmlPathForCartContent, InetResult);
                }
            }
            catch (Exception GetCartContentForDamEx)
            {
                ErrorXML = GetCartContentForDamEx.Message;
                return ErrorXML;
            }
            return ErrorXML;
        }

        //Method to Copy SelectedObjects INTO Cart
        public string CopyToCart(string InputXml)
        {
            string WebServiceUrl = "";
            //Try Initializing a Call to AL Cart WebService 
            try
            {
                // A missing URL ends the call with a fixed message before any proxy call is made.
                WebServiceUrl = GetWebServiceURL("ALCartWS");
                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ObjCart = new WebServices.ALCartWS.ALCartWS();
                    ObjCart.ALServiceHeaderValue = new WebServices.ALCartWS.ALServiceHeader();
                    ObjCart.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                    ObjCart.ALServiceHeaderValue.TenantName = TenantName;
                    ObjCart.ALServiceHeaderValue.Language = CurrentLanguage;
                    ObjCart.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                    ObjCart.Url = WebServiceUrl;
                }
                else
                {
                    return "WebService not Found";
                }
                // InputXml is passed by ref, so the XML sent below is whatever SetCartIDAttribute
                // leaves in it.
                SetCartIDAttribute(ref InputXml);

                ErrorXML = ObjCart.CopyToCart(InputXml);
                if (!(string.IsNullOrEmpty(ErrorXML)))
                {
                    return ErrorXML;
                }
            }
            catch (Exception CopyToCartEx)
            {
                ErrorXML = CopyToCartEx.Message;
                return ErrorXML;
            }
            // Success returns an empty string rather than null, and CopyToCartForDam passes that
            // through.
            return "";
        }

        /// <summary>
        /// Method to Copy SelectedObjects INTO Cart for DAM
        /// </summary> 
        /// <param name="SectionIDList"></param>
        /// <param name="CollectionIDList"></param>
        /// <param name="DigitalAssetIDList"></param>
        /// <returns></returns>
        public string CopyToCartForDam(string SectionIDList, string CollectionIDList, string DigitalAssetIDList)
        {
            string CartContentXml = null;
            try
            {
                // CartContentXml is filled only when at least one list is non-empty; the helper's
                // return value is ignored, and any exception it catches lands in ErrorXML.
                PrepareCartContentXmlForDam(SectionIDList, CollectionIDList, DigitalAssetIDList, ref CartContentXml);

                if (!(string.IsNullOrEmpty(CartContentXml)))
                {
                    // Calling ToString on a string returns the same string, so this passes the
                    // prepared XML unchanged.
                    ErrorXML = CopyToCart(CartContentXml.ToString());
                }
            }
            catch (Exception CopyToCartForDamEx)
            {
                ErrorXML = CopyToCartForDamEx.Message;
            }
            return ErrorXML;
        }

        //Method to Clear SelectedObjects From Cart
        public string ClearFromCart(string CartContentXML)
        {
            string WebServiceUrl = "";
            //Try Initializing a Call to AL DAM WebService
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ALDAMWSObj = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    ALDAMWSObj.ALServiceHeaderValue = new Welbeza.WebServices.ALDAMWS.ALServiceHeader();
                    ALDAMWSObj.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                    ALDAMWSObj.ALServiceHeaderValue.TenantName = TenantName;
                    ALDAMWSObj.ALServiceHeaderValue.Language = CurrentLanguage;
                    ALDAMWSObj.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                    ALDAMWSObj.Url = WebServiceUrl;
                }
                else
                {
                    return "WebService not Found";
                }
                // The caller's XML goes to the DAM service unchanged; unlike CopyToCart, no cart
                // id step runs first.
                ErrorXML = ALDAMWSObj.ClearFromCart(CartContentXML);
                if (!(string.IsNullOrEmpty(ErrorXML)))
                {
                    return ErrorXML;
                }
            }
            catch (Exception ClearFromCartEx)
            {
                ErrorXML = ClearFromCartEx.Message;
                return ErrorXML;
            }
            // Returns the service's own value on success, which may be null or empty.
            return ErrorXML;
        }

        /// <summary>
        /// Mirrors CopyToCartForDam but removes items: it builds the same CARTCONTENT XML from the
        /// id lists and sends it to ClearFromCart.
        /// </summary>
        public string ClearFromCartForDam(string SectionIDList, string CollectionIDList, string DigitalAssetIDList)
        {
            string CartContentXML = null;
            try
            {
                PrepareCartContentXmlForDam(SectionIDList, CollectionIDList, DigitalAssetIDList, ref CartContentXML);
                if (!(string.IsNullOrEmpty(CartContentXML)))
                {
                    ErrorXML = ClearFromCart(CartContentXML.ToString());
                }
            }
            catch (Exception ClearFromCartEx)
            {
                ErrorXML = ClearFromCartEx.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Sends CARTCONTENT with all three group elements present but empty, built directly,
        /// because PrepareCartContentXmlForDam produces no XML when every list is empty.
        /// </summary>
        public string ClearAllFromCartForDam()
        {
            StringBuilder CartContentXml = null;
            CartContentXml = new StringBuilder();
            CartContentXml.Append("<CARTCONTENT>");
            try
            {
                CartContentXml.Append("<CART_SECTIONS></CART_SECTIONS>");
                CartContentXml.Append("<CART_COLLECTIONS></CART_COLLECTIONS>");
                CartContentXml.Append("<CART_DIGITALASSET></CART_DIGITALASSET>");
                CartContentXml.Append("</CARTCONTENT>");
                ErrorXML = ClearFromCart(CartContentXml.ToString());

            }
            catch (Exception ClearFromCartEx)
            {
                ErrorXML = ClearFromCartEx.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Method to Get CartID for DAM Cart Operation
        /// </summary>
        public string GetCartID(ref string DAMCartID)
        {
            ////Declaring variables
            const string CartIDXmlFormat = "<Configuration><SearchTarget ObjectName=\"CART\" ObjectType=\"ENTITY\" NavigationPath=\"CART\" IsCasesensitive=\"False\" SearchString=\"\" SearchAllFacets=\"false\"><SearchFilters><TargetObject ObjectName=\"CART\" ObjectType=\"ENTITY\" NavigationPath=\"CART\"/><RelatedFilter ObjectName=\"USER\" ObjectType=\"ENTITY\" NavigationPath=\"CART.USER_CART\"><Filter Name=\"USERID\" Operator=\"EQUALTO\"><FilterValueList><FilterValue>{0}</FilterValue></FilterValueList></Filter></RelatedFilter></SearchFilters></SearchTarget><SearchFields></SearchFields></Configuration>";
            StringBuilder DAMCartIDXml = null;
            string WebServiceUrl = null;
            string DAMCartIDDetails = "";
            XmlDocument CartDocument = null;
            XmlDocument ConfigDocument = null;
            XmlDocument CartIDDocument = null;
            XmlNode CartIDNode = null;
            StringBuilder CartInputXML = null;

            //Assinging variables
            ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
            CartDocument = new XmlDocument();
            ConfigDocument = new XmlDocument();
            CartIDDocument = new XmlDocument();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            ObjALSolutionCommon = new ALSolutionCommon();
            DAMCartIDXml = new StringBuilder();
            // UserID fills the single placeholder, giving a search for CART entities reached from
            // USER through CART.USER_CART whose USERID equals the current user.
            DAMCartIDXml.AppendFormat(CartIDXmlFormat, UserID);
            try
            {
                // The formatted text is parsed here, so a UserID that breaks the XML raises an
                // XmlException that the catch returns as a message.
                ConfigDocument.LoadXml(DAMCartIDXml.ToString());
                WebServiceUrl = GetWebServiceURL("ALSearchWS");
                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ObjSearchService.Url = WebServiceUrl;
                }
                if (ConfigDocument != null)
                {
                    ObjConfiguration.PrepareSearchInputXml(ConfigDocument.DocumentElement, null, CartDocument);
                }
                // Unlike GetCartContent, the search input is wrapped in INPUTXML with a
                // SESSIONINFO element ahead of the prepared search XML.
                CartInputXML = new StringBuilder();
                CartInputXML.Append("<INPUTXML>");
                CartInputXML.Append(GetSessionInfoNode());
                CartInputXML.Append(CartDocument.OuterXml);
                CartInputXML.Append("</INPUTXML>");
                // DAMCartIDDetails starts as an empty string, so if the service leaves it empty,
                // LoadXml below throws and the catch returns that message.
                ErrorXML = ObjSearchService.DoSearch(CartInputXML.ToString(), ref DAMCartIDDetails);

                if (ErrorXML == null)
                {
                    CartIDDocument.LoadXml(DAMCartIDDetails.ToString());
                    if (CartIDDocument != null)
                    {
                        // Takes the first CARTID found under CARTCOLLECTION/CART; if none is
                        // found, DAMCartID keeps the value the caller passed. The id is returned
                        // only through the ref parameter and is not stored in the CartID field.
                        CartIDNode = CartIDDocument.SelectSingleNode("//CARTCOLLECTION/CART/CARTID");
                        if (CartIDNode != null)
                        {
                            DAMCartID = CartIDNode.InnerText;
                        }
                    }
                }
            }
            catch (Exception GetCartIDEx)
            {
                ErrorXML = GetCartIDEx.Message;
                return ErrorXML;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Method to Get Basket Content Count for DAM
        /// </summary>
        /// <returns></returns>
        public string GetCartContentCountForDam(ref string CartContentCount)
        {
            // The count is preset to "0", so callers get "0" when no URL is configured, the
            // service reports an error, or an exception occurs.
            int CartContentItemCount = 0;
            CartContentCount = "0";
            try
            {
                ALDAMWSObj = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!(string.IsNullOrEmpty(WebServiceUrl)))
                {
                    ALDAMWSObj.ALServiceHeaderValue = new WebServices.ALDAMWS.ALServiceHeader();
                    ALDAMWSObj.ALServiceHeaderValue.SessionID = Convert.ToUInt64(SessionID);
                    ALDAMWSObj.ALServiceHeaderValue.TenantName = TenantName;
                    ALDAMWSObj.ALServiceHeaderValue.Language = CurrentLanguage;
                    ALDAMWSObj.ALServiceHeaderValue.UserID = Convert.ToUInt64(UserID);
                    ALDAMWSObj.Url = WebServiceUrl;
                    // The service returns the count as an int through ref, and it is converted to
                    // a string only when no error came back.
                    ErrorXML = ALDAMWSObj.GetCartContentCount(ref CartContentItemCount);
                    if (ErrorXML == null)
                    {
                        CartContentCount = CartContentItemCount.ToString();
                    }

                }
            }
            catch (Exception GetCartContentCountForDamEx)
            {
                ErrorXML = GetCartContentCountForDamEx.Message;
                return ErrorXML;
            }
            return ErrorXML;
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Builds the SESSIONINFO element that GetCartID puts in front of the search XML, taking
        /// its attribute values from this instance's session, tenant, language and user.
        /// </summary>
        private string GetSessionInfoNode()
        {
            return "<SESSIONINFO TenantName=\"" + this.TenantName + "\" Language=\"" + this.CurrentLanguage + "\" UserID=\"" + this.UserID + "\" SessionID=\"" + this.SessionID + "\" />";
        }

        /// <summary>
        /// Method to build dam cart content xml
        /// </summary>         
        /// <param name="SectionIDList"></param>
        /// <param name="CollectionIDList"></param>
        /// <param name="DigitalAssetIDList"></param>
        /// <param name="CartContentXml"></param>
        /// <returns></returns>
        private string PrepareCartContentXmlForDam(string SectionIDList, string CollectionIDList, string DigitalAssetIDList, ref string CartContentXml)
        {
            // Example: sections "5,,9", collections null and assets "12" give CARTCONTENT holding
            // CART_SECTIONS with SECTIONID 5 and 9, then CART_DIGITALASSET with DIGITALASSETID 12.
            // The collection group is left out, and the empty entry between the double commas is
            // skipped.
            char[] CommaSeparator = null;
            string[] SectionIDArray = null, CollectionIDArray = null, DigitalAssetIDArray = null;
            string Separator = null;
            StringBuilder CartContentXmlDoc = null;
            CartContentXmlDoc = new StringBuilder();
            Separator = ",";
            CommaSeparator = Separator.ToCharArray();
            CartContentXmlDoc.Append("<CARTCONTENT>");
            try
            {
                // A group element is written whenever its list is non-empty, so a list of only
                // commas yields an empty group element.
                if (!(string.IsNullOrEmpty(SectionIDList)))
                {
                    CartContentXmlDoc.Append("<CART_SECTIONS>");
                    SectionIDArray = null;
                    SectionIDArray = SectionIDList.Split(CommaSeparator);
                    foreach (string ID in SectionIDArray)
                    {
                        // Entries are not trimmed, so " 9" is sent with its leading space.
                        if (!(string.IsNullOrEmpty(ID)))
                        {
                            CartContentXmlDoc.Append("<SECTION><SECTIONID>");
                            CartContentXmlDoc.Append(ID);
                            CartContentXmlDoc.Append("</SECTIONID></SECTION>");
                        }
                    }
                    CartContentXmlDoc.Append("</CART_SECTIONS>");
                }

                if (!(string.IsNullOrEmpty(CollectionIDList)))
                {
                    CartContentXmlDoc.Append("<CART_COLLECTIONS>");
                    CollectionIDArray = null;
                    CollectionIDArray = CollectionIDList.Split(CommaSeparator);
                    foreach (string ID in CollectionIDArray)
                    {
                        if (!(string.IsNullOrEmpty(ID)))
                        {
                            CartContentXmlDoc.Append("<COLLECTION><COLLECTIONID>");
                            CartContentXmlDoc.Append(ID);
                            CartContentXmlDoc.Append("</COLLECTIONID></COLLECTION>");
                        }
                    }
                    CartContentXmlDoc.Append("</CART_COLLECTIONS>");
                }

                if (!(string.IsNullOrEmpty(DigitalAssetIDList)))
                {
                    CartContentXmlDoc.Append("<CART_DIGITALASSET>");
                    DigitalAssetIDArray = null;
                    DigitalAssetIDArray = DigitalAssetIDList.Split(CommaSeparator);
                    foreach (string ID in DigitalAssetIDArray)
                    {
                        if (!(string.IsNullOrEmpty(ID)))
                        {
                            CartContentXmlDoc.Append("<DIGITALASSET><DIGITALASSETID>");
                            CartContentXmlDoc.Append(ID);
                            CartContentXmlDoc.Append("</DIGITALASSETID></DIGITALASSET>");
                        }
                    }
                    CartContentXmlDoc.Append("</CART_DIGITALASSET>");
                }

                CartContentXmlDoc.Append("</CARTCONTENT>");

                // The output is assigned only when some list was non-empty; otherwise the ref
                // argument keeps the caller's value, which both callers test before sending
                // anything.
                if (!(string.IsNullOrEmpty(SectionIDList)) || !(string.IsNullOrEmpty(CollectionIDList)) || !(string.IsNullOrEmpty(DigitalAssetIDList)))
                {
                    CartContentXml = CartContentXmlDoc.ToString();
                }
            }
            catch (Exception PrepareCartContentXmlForDamEx)
            {
                ErrorXML = PrepareCartContentXmlForDamEx.Message;
            }
            // ErrorXML holds this method's exception message only if one occurred; otherwise it is
            // whatever an earlier call left there.
            return ErrorXML;
        }
        #endregion
    }
}
