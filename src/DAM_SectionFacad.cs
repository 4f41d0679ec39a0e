/*
 * Wraps two web service proxies, a Search proxy that reads section hierarchies and an ALDAMWS
 * proxy that changes sections, moves or pastes cart contents, stores section configuration and
 * answers access-right queries. Every service method looks up its URL with GetWebServiceURL,
 * builds a fresh proxy, attaches a header made from the session fields, and returns a string in
 * which empty means success. The tree methods take hierarchical search output, run it through an
 * XSLT in PrepareTreeInputXml using files in the session temp folder, and sort the resulting
 * TreeNode elements by SORTORDER and then Text. IsRootSectionTree and NSearchInputXML are instance
 * state that the tree methods read and change, so callers must set them before the call.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Data;
using System.Text;
using Welbeza.WebServices;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALDAMWS;
using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Members used here but not declared here, such as SessionID, UserID, TenantName,
    /// CurrentLanguage, SolutionName, WidgetName, SortArguments, ErrorXML, GetWebServiceURL and
    /// GetWebServiceTimeout, come from DamFacadeBase.
    /// </summary>
    public class DAM_SectionFacad : DamFacadeBase
    {
        /// <summary>
        /// Every service method assigns this before using it, so between calls it holds only the
        /// URL from the most recent lookup.
        /// </summary>
        private string WebServiceUrl = "";
        public string ConfigurationFileName;
        /// <summary>
        /// When true, GenerateSubSectionTree adds the Get_Section_Assets and Get_Section_Collection
        /// SEARCH templates to NSearchInputXML and writes the asset and collection part of the
        /// result to SectionContentXML.xml.
        /// </summary>
        public bool FetchSectionContent = true;
        /// <summary>
        /// Must hold a closing SEARCHCOLLECTION tag whenever FetchSectionContent is true, because
        /// GenerateSubSectionTree inserts SEARCH nodes at that tag's index and a missing tag gives
        /// IndexOf -1, which makes Insert throw. Inserted nodes stay in the field, so a second call
        /// on the same instance adds them again.
        /// </summary>
        public string NSearchInputXML;
        /// <summary>
        /// When set, GenerateSectionTree and GenerateSubSectionTree write the raw search output to
        /// this path before they build the tree.
        /// </summary>
        public string SearchOutputXmlPath;
        /// <summary>
        /// Passed to the tree stylesheet as the IsRootSectionTree parameter. GenerateSectionTree
        /// sets it to 1 and the subsection methods set it to 0 just before each PrepareTreeInputXml
        /// call, so the value always matches the current call.
        /// </summary>
        private int IsRootSectionTree = 0;

        /// <summary>
        /// The base constructor stores the session values. InstallationDir is filled here so it is
        /// ready before any method runs.
        /// </summary>
        public DAM_SectionFacad(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
        InstallationDir = ALSolutionCommon.GetInstallationDir();

        }

        /// <summary>
        /// Asks TreeFacade.GetTree for the tree named ConfigTreeName under the current SolutionName
        /// and WidgetName. On success the output is loaded into the caller's document, so
        /// TreeInputXml must be a non-null XmlDocument on entry. The returned string carries the
        /// error from GetTree.
        /// </summary>
        public string GenerateTreeInputXml(string ConfigTreeName, ref XmlDocument TreeInputXml)
        {
            string sTreeOutputXml = "";
            string Error = "";
            TreeFacade TreeOjbect = new TreeFacade(SessionID, UserID, TenantName, CurrentLanguage);
        
            Error = TreeOjbect.GetTree(SolutionName, WidgetName, ConfigTreeName, ref sTreeOutputXml);
            if (string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(sTreeOutputXml))
            {
                TreeInputXml.InnerXml = sTreeOutputXml;
            }
            else
            {
                // A service error or an empty tree output both replace the caller's reference with
                // null. A caller can see a null document together with an empty error string when
                // the tree came back empty.
                TreeInputXml = null;
            }
            return Error;
        }

        /// <summary>
        /// Overload for callers that don't need the parent section details. The details are
        /// collected in a local and dropped.
        /// </summary>
        public string GenerateSubSectionTree(XmlNode ConfigTreeNode, string FilterValue, ref string oSubSectionTree)
        {
            string sParentDetailsNode = null;
            string Error = null;
            Error = GenerateSubSectionTree(ConfigTreeNode, FilterValue, ref oSubSectionTree, ref sParentDetailsNode);
            return Error;
        }

        /// <summary>
        /// Builds a ParentDetailsTreeNode element string with Text and ToolTip attributes for one
        /// section. Text is the TextDataColumn value formatted by
        /// TreeFacade.GetFormattedDataColumnValue; if that is missing or comes back empty, the
        /// section's NAME is used. ToolTip falls back from the formatted ToolTipDataColumn value to
        /// Text and then to NAME. Example: with no column settings and NAME "Photos", the result is
        /// Text="Photos" and ToolTip="Photos".
        /// </summary>
        private string PrepareParentDetailsNode(XmlNode ConfigTreeNode, XmlNode SearchResultNode)
        {
            XmlNode oTreeNode = null;
            string sText = null, sTooltipText = null;
            XmlNode oTextDataColumnNode = null, oTooltipDataColumnNode = null, oFieldConfigNode = null;
            XmlDocument oTreeInputXml = null;
            TreeFacade oTreeOjbect = new TreeFacade(SessionID, UserID, TenantName, CurrentLanguage);
            // The element is created in a document used only to make nodes. It is never appended,
            // and only its OuterXml string leaves the method.
            oTreeInputXml = new XmlDocument();
            oTreeNode = oTreeInputXml.CreateElement("ParentDetailsTreeNode");
            // May be null when the configuration has no AdditionalFieldInformation. The null is
            // passed on to the formatter as it is.
            oFieldConfigNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/AdditionalFieldInformation");
            oTextDataColumnNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/TextDataColumn");
            if (oTextDataColumnNode != null)
            {
                sText = oTextDataColumnNode.InnerText;
                sText = oTreeOjbect.GetFormattedDataColumnValue(sText, oFieldConfigNode, SearchResultNode);
            }
            // The NAME fallback requires the search result to have a NAME child. Without one,
            // SelectSingleNode returns null and reading InnerText throws.
            if (!string.IsNullOrEmpty(sText))
            {
                ((XmlElement)oTreeNode).SetAttribute("Text", sText);
            }
            else
            {
                ((XmlElement)oTreeNode).SetAttribute("Text", SearchResultNode.SelectSingleNode("NAME").InnerText);
            }
            oTooltipDataColumnNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/ToolTipDataColumn");
            if (oTooltipDataColumnNode != null)
            {
                sTooltipText = oTooltipDataColumnNode.InnerText;
                sTooltipText = oTreeOjbect.GetFormattedDataColumnValue(sTooltipText, oFieldConfigNode, SearchResultNode);
            }
            // The tooltip falls back in three steps, so a node that has only a Text column still
            // shows that text as its tooltip.
            if (!string.IsNullOrEmpty(sTooltipText))
            {
                ((XmlElement)oTreeNode).SetAttribute("ToolTip", sTooltipText);
            }
            else if (!string.IsNullOrEmpty(sText))
            {
                ((XmlElement)oTreeNode).SetAttribute("ToolTip", sText);
            }
            else
            {
                ((XmlElement)oTreeNode).SetAttribute("ToolTip", SearchResultNode.SelectSingleNode("NAME").InnerText);
            }

            return (oTreeNode.OuterXml);
        }

        /// <summary>
        /// Parses the search output and takes the first SECTION_SUBSECTION under the first
        /// top-level SECTION, rewrapping its children in SECTIONCOLLECTION. Example: an input of
        /// SECTIONCOLLECTION, SECTION, SECTION_SUBSECTION, SECTION A gives SECTIONCOLLECTION with
        /// SECTION A. It returns an empty string when there is no such element. Malformed XML
        /// throws from LoadXml, and this method does not catch it.
        /// </summary>
        private string GetSubSectionList(string iSearchOutput)
        {
            string sSubSectionList = "";
            XmlDocument xmlDOMObject = null;
            XmlNode SubSectionListNode = null;
            xmlDOMObject = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the search
            // output refers to.
            xmlDOMObject.XmlResolver = null;
            xmlDOMObject.LoadXml(iSearchOutput);
            SubSectionListNode = xmlDOMObject.SelectSingleNode("SECTIONCOLLECTION/SECTION/SECTION_SUBSECTION");
            if (SubSectionListNode != null)
            {
                sSubSectionList = "<SECTIONCOLLECTION>";
                sSubSectionList += SubSectionListNode.InnerXml;
                sSubSectionList += "</SECTIONCOLLECTION>";
            }
            return sSubSectionList;
        }

        /// <summary>
        /// Builds the same SESSIONINFO element that GetSectionInformation and GenerateSectionTree
        /// build inline with AppendFormat, by plain string concatenation of the four session
        /// values.
        /// </summary>
        private string GetSessionInfoNode()
        {
            return "<SESSIONINFO TenantName=\"" + TenantName + "\" Language=\"" + CurrentLanguage + "\" UserID=\"" + UserID + "\" SessionID=\"" + SessionID + "\" />";
        }

        /// <summary>
        /// Builds the header for ALDAMWS calls. Convert.ToUInt64 turns "42" into 42 and a null
        /// string into 0. Non-numeric text throws FormatException and a negative or too-large value
        /// throws OverflowException. Most callers call this inside their try, so these failures
        /// come back as error XML.
        /// </summary>
        private ALServiceHeader GetRequestHeader()
        {
            ALServiceHeader oALServiceHeader = null;

            oALServiceHeader = new ALServiceHeader();
            oALServiceHeader.SessionID = Convert.ToUInt64(SessionID);
            oALServiceHeader.UserID = Convert.ToUInt64(this.UserID);
            oALServiceHeader.Language = this.CurrentLanguage;
            oALServiceHeader.TenantName = this.TenantName;
            return (oALServiceHeader);
        }

        /// <summary>
        /// Runs a section search in one of two ways. If the configuration has a SearchTarget,
        /// SearchConfiguration builds the input and DoSearch runs it. Otherwise the configured
        /// SEARCH element, with session info added, goes to GetHierarchialData. On success the
        /// output is loaded into the caller's document, which must not be null. On failure the
        /// reference is set to null and the service error is returned. Exceptions are not caught
        /// here.
        /// </summary>
        public string GetSectionInformation(XmlNode ConfigTreeNode, ref XmlDocument _oSearchOutput)
        {
            SearchConfiguration oSrchConfigurationObject = null;
            XmlDocument tmpInputDom = null;
            string sError = "";
            string sSearchOutput = "";
            string sSearchInput = null;
            Search oWsSearchObj = null;
            StringBuilder builder = null;
            WebServiceUrl = GetWebServiceURL("ALSearchWS");
            if (!string.IsNullOrEmpty(WebServiceUrl))
            {
                oWsSearchObj = new Search();
                oWsSearchObj.Url = WebServiceUrl;
                oSrchConfigurationObject = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                tmpInputDom = new XmlDocument();
                if (ConfigTreeNode.SelectSingleNode("SearchTarget") != null)
                {
                    oSrchConfigurationObject.PrepareSearchInputXml(ConfigTreeNode, null, tmpInputDom);
                    // The OuterXml of a document with no content is empty. In that case nothing is
                    // sent, the caller's document is left as it was, and an empty error string is
                    // returned.
                    if (!string.IsNullOrEmpty(tmpInputDom.OuterXml))
                    {
                        sSearchInput = tmpInputDom.OuterXml;
                        sError = oWsSearchObj.DoSearch(sSearchInput, ref sSearchOutput);
                        if (string.IsNullOrEmpty(sError) && !string.IsNullOrEmpty(sSearchOutput))
                        {
                            _oSearchOutput.InnerXml = sSearchOutput;
                        }
                        else
                        {
                            _oSearchOutput = null;
                            return (sError);
                        }
                    }
                }
                else
                {
                    // The capacity of 50 is only a starting size, and the builder grows as the
                    // session info is appended.
                    builder = new StringBuilder(50);
                    builder.AppendFormat("<SESSIONINFO TenantName=\"{0}\" Language=\"{1}\" UserID=\"{2}\" SessionID=\"{3}\"/>", TenantName, CurrentLanguage, UserID, SessionID);
                    builder.AppendFormat("</SEARCH>");
                    // Throws NullReferenceException when the configuration has no SEARCH child.
                    sSearchInput = ConfigTreeNode.SelectSingleNode("SEARCH").OuterXml;
                    // Replacing the closing tag adds SESSIONINFO as the last child. Example:
                    // "<SEARCH><X/></SEARCH>" becomes "<SEARCH><X/><SESSIONINFO .../></SEARCH>". A
                    // self-closing "<SEARCH/>" contains no closing tag and is sent unchanged.
                    // Every "</SEARCH>" in the string is replaced, including nested ones.
                    sSearchInput = sSearchInput.Replace("</SEARCH>", builder.ToString());
                    if (!string.IsNullOrEmpty(sSearchInput))
                    {
                        sError = oWsSearchObj.GetHierarchialData(sSearchInput, ref sSearchOutput);
                        if (string.IsNullOrEmpty(sError) && !string.IsNullOrEmpty(sSearchOutput))
                        {
                            _oSearchOutput.InnerXml = sSearchOutput;
                        }
                        else
                        {
                            _oSearchOutput = null;
                            return (sError);
                        }
                    }
                }
            }
            else
            {
                // Returned when no URL is configured for the search service. No search is
                // attempted and the caller's document is left unchanged.
                sError = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
            }
            return (sError);
        }

        /// <summary>
        /// Deletes the sections described in InputXml. It follows the pattern shared by the other
        /// ALDAMWS methods: build the header inside the try so a bad session ID becomes error XML,
        /// then create a proxy with URL, header and timeout, call the service and return its error
        /// string. Any exception is turned into error XML by PrepareErrorXML, so callers get a
        /// string result and the exception does not reach them.
        /// </summary>
        public string DeleteSection(string InputXml)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();

                    // The second argument is passed as null. The service's error string is the
                    // result, and an empty string means the deletion succeeded.
                    sError = oALDAMWSObject.DeleteSections(InputXml, null);
                    // Returning here and falling through return the same value, because sError is
                    // not changed afterwards.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }


        /// <summary>
        /// This function is used to MarkSection as deleted
        /// </summary>
        public string MarkSectionForDeletion(string InputXml)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    // SetRecycleBinIDAttribute works on this method's copy of InputXml, so the XML
                    // sent to MarkSectionForDelete is whatever that call leaves there. The
                    // caller's own string is not changed, because InputXml is not a ref parameter
                    // here.
                    SetRecycleBinIDAttribute(ref InputXml);
                    sError = oALDAMWSObject.MarkSectionForDelete(InputXml);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Creates or updates a section depending on OperationType. The comparison is made after
        /// ToUpper, so "create", "New" and "MODIFY" all match. A null OperationType throws inside
        /// the try and comes back as error XML.
        /// </summary>
        public string ManageSection(ref string InputXml, string OperationType)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    switch (OperationType.ToUpper())
                    {
                        // CREATE and NEW pass InputXml by ref, so whatever CreateSection writes
                        // back into it reaches the caller. MODIFY sends the string without
                        // expecting any change.
                        case "CREATE":
                        case "NEW":
                            sError = oALDAMWSObject.CreateSection(ref InputXml);
                            break;
                        case "MODIFY":
                            sError = oALDAMWSObject.UpdateSection(InputXml);
                            break;
                    }
                    // An OperationType that matches no case calls no service and leaves sError
                    // empty. The caller gets the same result as a successful call.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found");
                }

            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Sends the new ordering in InputXml to UpdateSortOrder using the shared proxy pattern.
        /// The service's error string is returned as it is, and any exception becomes error XML.
        /// </summary>
        public string UpdateSortOrder(string InputXml)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;
            try
            {
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    sError = oALDAMWSObject.UpdateSortOrder(InputXml);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found");
                }

            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Pastes the selected cart contents into a section. SelectedCartContentsXML and
        /// PartialCopyMovePossible are passed through by ref, so the service's updates to them
        /// reach the caller. No Timeout is assigned on this proxy. Unlike most methods here, an
        /// exception returns the bare ex.Message rather than error XML built by PrepareErrorXML.
        /// </summary>
        public string PasteFromCart(string SectionID, ref string SelectedCartContentsXML, bool ValidationRequired, ref bool PartialCopyMovePossible)
        {
            string sReturn = "";
            ALDAMWS oALDAMWSObject = null;

            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    // A SectionID that is not a valid unsigned number throws here and is handled
                    // by the catch below.
                    ulong SectionId = Convert.ToUInt64(SectionID);
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();

                    sReturn = oALDAMWSObject.PasteSelectedContentsFromCartForSection(SectionId, ref SelectedCartContentsXML, ValidationRequired, ref PartialCopyMovePossible);
                }
                else
                {
                    sReturn = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message;
                return sReturn;
            }
            return (sReturn);
        }

        /// <summary>
        /// Pastes the whole cart into the section and returns the service result directly. Like the
        /// overload above, it sets no Timeout and turns an exception into the plain message text.
        /// </summary>
        public string PasteFromCart(string SectionID)
        {
            string sReturn = "";
            ALDAMWS oALDAMWSObject = null;

            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {

                    ulong SectionId = Convert.ToUInt64(SectionID);
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();

                    sReturn = oALDAMWSObject.PasteFromCartForSection(SectionId);
                }
                else
                {
                    sReturn = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message;
                return sReturn;
            }
            return (sReturn);
        }

        /// <summary>
        /// Moves the sections listed in InputXml under TargetSection. The target ID is converted
        /// first, inside the try, so a non-numeric target becomes error XML before any header or
        /// proxy is built.
        /// </summary>
        public string MoveSection(string TargetSection, string InputXml)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                ulong ullSectionId = Convert.ToUInt64(TargetSection);
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();

                    sError = oALDAMWSObject.MoveSections(ullSectionId, InputXml);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Fills AccessRights by ref with the highest right the current user holds on one section.
        /// On an error or exception, AccessRights keeps whatever value it had when the call failed.
        /// </summary>
        public string GetMaxAccessRight(string SectionID, ref string AccessRights)
        {
            string sError = "";

            ulong SearchSectionId;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();

                    SearchSectionId = Convert.ToUInt64(SectionID);

                    sError = oALDAMWSObject.GetMaxAccessRight(SearchSectionId, ref AccessRights);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Applies a security policy and owner to a section. SecurityPolicyLevel "1", "2" and "3"
        /// select Section, AssetsInSection and SectionAndAssetsInSection. Any other level makes no
        /// service call and returns an empty string. Both IDs are converted before the switch, so a
        /// bad policy ID fails even when the level would not have matched.
        /// </summary>
        public string SetAccessRights(string SectionID, string OwnerID, string SecurityPolicyID, string SecurityPolicyLevel)
        {
            string sError = "";
            ALDAMWS oALDAMWSObject = null;
            ulong SearchSectionId, PolicyId;
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    SearchSectionId = Convert.ToUInt64(SectionID);
                    PolicyId = Convert.ToUInt64(SecurityPolicyID);
                    switch (SecurityPolicyLevel)
                    {
                        case "1":
                            sError = oALDAMWSObject.SetAccessRights(SearchSectionId, OwnerID, PolicyId, DAM_SecurityPolicyLevel.Section);
                            break;
                        case "2":
                            sError = oALDAMWSObject.SetAccessRights(SearchSectionId, OwnerID, PolicyId, DAM_SecurityPolicyLevel.AssetsInSection);
                            break;
                        case "3":
                            sError = oALDAMWSObject.SetAccessRights(SearchSectionId, OwnerID, PolicyId, DAM_SecurityPolicyLevel.SectionAndAssetsInSection);
                            break;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Builds the root section tree. It sends the configured SEARCH element with session info
        /// to GetHierarchialData, wraps the result in SEARCHOUTPUTXML, transforms it with
        /// IsRootSectionTree set to 1, and nests every top-level node under a single "Home" node.
        /// oSectionTree stays null on every failure path, and exceptions come back as error XML.
        /// </summary>
        public string GenerateSectionTree(XmlNode ConfigTreeNode, string FilterValue, ref string oSectionTree)
        {
            Search oWsSearchObj = null;
            string sSectionTree = null, sSearchResult = null, sError = null;
            StringBuilder builder = null;

            try
            {
                // Cleared first so that a service error, an empty result or an exception all leave
                // the caller with null.
                oSectionTree = null;
                WebServiceUrl = GetWebServiceURL("ALSearchWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oWsSearchObj = new Search();
                    oWsSearchObj.Url = WebServiceUrl;

                    builder = new StringBuilder(50);
                    builder.AppendFormat("<SESSIONINFO TenantName=\"{0}\" Language=\"{1}\" UserID=\"{2}\" SessionID=\"{3}\"/>", TenantName, CurrentLanguage, UserID, SessionID);
                    builder.AppendFormat("</SEARCH>");
                    sSectionTree = ConfigTreeNode.SelectSingleNode("SEARCH").OuterXml;
                    sSectionTree = sSectionTree.Replace("</SEARCH>", builder.ToString());
                    if (!string.IsNullOrEmpty(sSectionTree))
                    {
                        sError = oWsSearchObj.GetHierarchialData(sSectionTree, ref sSearchResult);
                        if (string.IsNullOrEmpty(sError) && !string.IsNullOrEmpty(sSearchResult))
                        {
                            // Wraps the raw result so the file written below and the stylesheet
                            // input share one root, SEARCHOUTPUTXML.
                            sSearchResult = sSearchResult.Insert(0, "<SEARCHOUTPUTXML>") + "</SEARCHOUTPUTXML>";
                            if (!string.IsNullOrEmpty(SearchOutputXmlPath))
                            {
                                System.IO.File.WriteAllText(SearchOutputXmlPath, sSearchResult);
                            }
                            // PrepareTreeInputXml reads this field when it builds the XSLT
                            // parameters, so it has to be set before the call.
                            IsRootSectionTree = 1;
                            oSectionTree = PrepareTreeInputXml(ConfigTreeNode, sSearchResult);
                            // Every TreeNodes tag is removed, nested ones included, leaving a
                            // sequence of TreeNode elements. Example: "<TreeNodes><TreeNode
                            // A/><TreeNode B/></TreeNodes>" becomes "<TreeNode A/><TreeNode B/>".
                            // These are then placed inside the Home node, which is inside a new
                            // TreeNodes root.
                            oSectionTree = oSectionTree.Replace("<TreeNodes>", "");
                            oSectionTree = oSectionTree.Replace("</TreeNodes>", "");
                            StringBuilder sbHomeNode = new StringBuilder(50);
                            // The Home node has selection mode None, NodeData "Home" and display
                            // text ID DAM_DigitalLibrary_Shared. The Text value is what is shown
                            // if no localized text is found for that ID.
                            sbHomeNode.Append("<TreeNodes><TreeNode Selectionmode='None' NodeData='Home' Text='Digital Library' ");
                            sbHomeNode.Append("DisplayTextID='DAM_DigitalLibrary_Shared'>");
                            oSectionTree = oSectionTree.Insert(0, sbHomeNode.ToString()) + "</TreeNode></TreeNodes>";
                        }
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("SearchWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                oSectionTree = null;
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Restores the sections listed in InputXml using the shared proxy pattern, and returns the
        /// service's error string or error XML from an exception.
        /// </summary>
        public string RestoreSection(string InputXml)
        {
            string sError = "";
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;

            try
            {
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();

                    sError = oALDAMWSObject.RestoreSections(InputXml);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Stores ConfigurationXml for a section. Level "0" applies it to the section and "1" to
        /// the assets in the section. Any other Level makes no service call and returns an empty
        /// string.
        /// </summary>
        public string SetSectionConfiguration(string SectionID, string ConfigurationXml, string Level)
        {
            string sReturn = "";
            ALDAMWS oALDAMWSObject = null;
            ulong ulngSectionID;
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    ulngSectionID = Convert.ToUInt64(SectionID);
                    if (Level == "0")
                    {
                        sReturn = oALDAMWSObject.SetSectionConfiguration(ulngSectionID, ConfigurationXml, DAM_AssetDescriptorLevel.Section);
                    }
                    else if (Level == "1")
                    {
                        sReturn = oALDAMWSObject.SetSectionConfiguration(ulngSectionID, ConfigurationXml, DAM_AssetDescriptorLevel.AssetsInSection);
                    }
                }
                else
                {
                    sReturn = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sReturn = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sReturn;
            }
            return (sReturn);
        }

        /// <summary>
        /// Moves all cart contents into TargetSection. The result is kept in the inherited ErrorXML
        /// field instead of a local, so it also stays on the instance after the call. The service
        /// updates CartContentCount by ref.
        /// </summary>
        public string MoveFromCart(string TargetSection, out int CartContentCount)
        {
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;
            ulong ullTargetSection = 0;

            // The out parameter must be assigned before any exit, so it starts at 0. It stays 0
            // when the URL lookup or the conversion fails.
            CartContentCount = 0;

            try
            {
                ullTargetSection = Convert.ToUInt64(TargetSection);
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();

                    ErrorXML = oALDAMWSObject.MoveFromCart(ullTargetSection, ref CartContentCount);

                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ErrorXML;
            }
            return (ErrorXML);
        }

        /// <summary>
        /// Same flow as the MoveFromCart overload above, but moves only the contents listed in
        /// SelectedContentsXML through SelectiveMoveFromCart. The ref parameters carry the
        /// service's updates back to the caller.
        /// </summary>
        public string MoveFromCart(string TargetSection, ref string SelectedContentsXML, bool ValidationRequired, ref bool PartialCopyMovePossible, out int CartContentCount)
        {
            ALServiceHeader oALServiceHeader = null;
            ALDAMWS oALDAMWSObject = null;
            ulong ullTargetSection = 0;

            CartContentCount = 0;

            try
            {
                ullTargetSection = Convert.ToUInt64(TargetSection);
                oALServiceHeader = GetRequestHeader();
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = oALServiceHeader;
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();

                    ErrorXML = oALDAMWSObject.SelectiveMoveFromCart(ullTargetSection, ref SelectedContentsXML, ValidationRequired, ref PartialCopyMovePossible, ref CartContentCount);

                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ErrorXML;
            }
            return (ErrorXML);
        }

        /// <summary>
        /// Builds a subsection tree from a configuration string. It extracts the subsection list,
        /// has TreeFacade.PrepareTreeXml turn it into tree XML, takes the node list under the
        /// root's first child, and sorts the top-level TreeNode elements. If there are no
        /// subsections, oSubSectionTree is not touched and an empty error string is returned.
        /// </summary>
        public string GetSubSectionTree(string ConfigXML, string SearchOutput, ref string oSubSectionTree)
        {
            XmlDocument DOM = null;
            string sSubSectionTree = "";
            string Error = "";
            string sSubSectionList = "";

            sSubSectionList = GetSubSectionList(SearchOutput);

            if (!string.IsNullOrEmpty(sSubSectionList))
            {
                TreeFacade oTreeFacade = new TreeFacade(SessionID, UserID, TenantName, CurrentLanguage);
                Error = oTreeFacade.PrepareTreeXml(ConfigXML, sSubSectionList, ref sSubSectionTree);

                if (string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(sSubSectionTree))
                {
                    DOM = new XmlDocument();
                    DOM.XmlResolver = null;
                    DOM.LoadXml(sSubSectionTree);

                    // Uses FirstChild, so it expects the TreeFacade output to have its nodes one
                    // level below the document element. A root with no child makes this line
                    // throw.
                    oSubSectionTree = "<TreeNodes>" + DOM.DocumentElement.FirstChild.InnerXml + "</TreeNodes>";
                    XPathDocument docNav = new XPathDocument(new System.IO.StringReader(oSubSectionTree));
                    XPathNavigator nav = docNav.CreateNavigator();
                    XPathExpression expr = XPathExpression.Compile("TreeNodes/TreeNode");

                    // Sorts numerically by SORTORDER, then by Text in the current UI culture.
                    // Example: nodes (2,"B"), (1,"Z"), (1,"A") come out as (1,"A"), (1,"Z"),
                    // (2,"B"). Only top-level TreeNode elements are reordered. Each node's
                    // children move with it in their original order.
                    expr.AddSort("@SORTORDER", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Number);
                    expr.AddSort("@Text", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Text);
                    XPathNodeIterator iterator = nav.Select(expr);
                    string sSortedTree = "<TreeNodes>";

                    foreach (XPathNavigator cnav in iterator)
                        sSortedTree += cnav.OuterXml;

                    sSortedTree += "</TreeNodes>";

                    oSubSectionTree = sSortedTree;
                }
                else
                {
                    oSubSectionTree = null;
                }
            }

            return (Error);
        }

        /// <summary>
        /// Sends a list of section IDs in one call and receives their highest access rights as XML
        /// through the AccessRightXML ref parameter.
        /// </summary>
        public string GetMaxAccessRightEx(string SectionIDListXML, ref string AccessRightXML)
        {
            string sError = null;
            ALDAMWS oALDAMWSObject = null;
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    sError = oALDAMWSObject.GetMaxAccessRightEx(SectionIDListXML, ref AccessRightXML);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Asks the service whether the user has RequestedAccessRight on one section. SectionID is
        /// converted before the try, so a non-numeric ID throws to the caller instead of coming
        /// back as error XML. The out flag stays false unless the service sets it.
        /// </summary>
        public string IsAccessAllowed(string SectionID, string RequestedAccessRight, out bool RequestedAccessRightGranted)
        {
            string sError = null;
            ALDAMWS oALDAMWSObject = null;
            ulong nSectionID = Convert.ToUInt64(SectionID);
            RequestedAccessRightGranted = false;
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oALDAMWSObject = new ALDAMWS();
                    oALDAMWSObject.Url = WebServiceUrl;
                    oALDAMWSObject.ALServiceHeaderValue = GetRequestHeader();
                    oALDAMWSObject.Timeout = GetWebServiceTimeout();
                    sError = oALDAMWSObject.IsAccessAllowed(nSectionID, RequestedAccessRight, out RequestedAccessRightGranted);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        return sError;
                    }
                }
                else
                {
                    sError = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return sError;
            }
            return (sError);
        }

        /// <summary>
        /// Builds the session temp file path for a section's configuration. Example: a temp path
        /// "T" and SectionID "17" give "T\17_SectionConfiguration.xml". GenerateSubSectionTree
        /// writes the section's CONFIGURATIONXML to this path.
        /// </summary>
        public string GetSectionDescriptorXmlPath(string SectionID)
        {
            StringBuilder builder = null;
            string FilePath;
            builder = new StringBuilder(60);
            builder.AppendFormat("{0}\\{1}_SectionConfiguration.xml", ALSolutionCommon.GetTempPath(SessionID), SectionID);

            FilePath = builder.ToString();
            return FilePath;
        }

        /// <summary>
        /// Turns section search output into tree XML with an XSLT. It reads the text and tooltip
        /// column names, adds the AdditionalFieldInformation node to the input, writes the input to
        /// SubSectionSearch.xml, transforms it into SubSectionTreeXML.xml, and returns that file's
        /// text. On failure it closes the writer and rethrows, so the caller must handle the
        /// exception.
        /// </summary>
        private string PrepareTreeInputXml(XmlNode ConfigTreeNode, string SearchOutput)
        {
            XsltArgumentList oXsltArgList = null;
            XslCompiledTransform oXslTransform = null;
            string sXSLTPath = null;
            string sTreeXml = null;
            string sOutputTreeSearchXMLPath = null;
            TreeFacade oTreeFacade = new TreeFacade(SessionID, UserID, TenantName, CurrentLanguage);
            string sTextDataColumn = null, sToolTipDataColumn = null;
            XmlNode oTextDataColumnNode = null, oToolTipDataColumnNode = null, oFieldConfigNode = null;
            XmlTextWriter oWriter = null;
            try
            {

                oTextDataColumnNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/TextDataColumn");
                if (oTextDataColumnNode != null)
                {
                    sTextDataColumn = oTextDataColumnNode.InnerText;
                }
                else
                {
                    // A missing column setting becomes an empty string, because the stylesheet
                    // parameter gets a value either way.
                    sTextDataColumn = "";
                }
                oToolTipDataColumnNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode/ToolTipDataColumn");
                if (oToolTipDataColumnNode != null)
                {
                    sToolTipDataColumn = oToolTipDataColumnNode.InnerText;
                }
                else
                {
                    sToolTipDataColumn = "";
                }
                oFieldConfigNode = ConfigTreeNode.SelectSingleNode("DisplayLayout/Tree/AdditionalFieldInformation");
                if (oFieldConfigNode != null)
                {
                    // Inserts the field configuration just before the first closing
                    // SECTIONCOLLECTION tag, so the stylesheet finds it next to the sections. If
                    // the input has no such tag, IndexOf returns -1 and Insert throws.
                    SearchOutput = SearchOutput.Insert(SearchOutput.IndexOf("</SECTIONCOLLECTION>"), oFieldConfigNode.OuterXml);
                }
                if (string.IsNullOrEmpty(SolutionName))
                {
                    // This writes to the instance's SolutionName, so later calls on the same
                    // object also use "DAM".
                    SolutionName = "DAM";
                }
                if (string.IsNullOrEmpty(FormattingXSLTPath))
                {
                    // The stylesheet is TreeTransformation.xslt in the tenant's XSLT folder,
                    // unless FormattingXSLTPath names a different one.
                    sXSLTPath = ALSolutionCommon.GetXSLTPath(TenantName, SolutionName) + "TreeTransformation.xslt";
                    
                }
                else
                {
                    sXSLTPath = FormattingXSLTPath;
                }

                oXslTransform = new XslCompiledTransform();

                // The file names are fixed per session, so each call overwrites the files from the
                // previous call in that session.
                sOutputTreeSearchXMLPath = ALSolutionCommon.GetTempPath(SessionID) + "\\SubSectionSearch.xml";
                
                System.IO.File.WriteAllText(sOutputTreeSearchXMLPath, SearchOutput);

                sTreeXml = ALSolutionCommon.GetTempPath(SessionID) + "\\SubSectionTreeXML.xml";
                oWriter = new XmlTextWriter(sTreeXml, null);
                oXsltArgList = new XsltArgumentList();
                // The boolean is passed as lowercase "true" or "false". The parameter names must
                // match the xsl:param names in the stylesheet exactly.
                oXsltArgList.AddParam("ShowSectionAssetCount", "", ShowSectionAssetCount.ToString().ToLower());
                oXsltArgList.AddParam("TextDataColumnVaule", "", sTextDataColumn);
                oXsltArgList.AddParam("TooltipDataColumnValue", "", sToolTipDataColumn);
                oXsltArgList.AddParam("IsRootSectionTree", "", IsRootSectionTree.ToString());
                // The stylesheet can call public methods of this TreeFacade through the
                // urn:Welbeza-CommonFacade namespace.
                oXsltArgList.AddExtensionObject("urn:Welbeza-CommonFacade", oTreeFacade);
                
                oXslTransform.Load(sXSLTPath);
                oXslTransform.Transform(sOutputTreeSearchXMLPath, oXsltArgList, oWriter);
                // The writer is closed before the file is read back, so all output is flushed to
                // disk. sTreeXml then changes from holding the path to holding the file's content.
                oWriter.Close();
                sTreeXml = System.IO.File.ReadAllText(sTreeXml);
            }
            catch (Exception ex)
            {
                if (oWriter != null)
                {
                    // Closing the writer in the catch releases the output file before the
                    // exception goes up to the caller.
                    oWriter.Close();
                }
                throw (ex);
            }
            return sTreeXml;
        }

        /// <summary>
        /// Builds one section's subsection tree. When FetchSectionContent is set, it first adds
        /// asset and collection searches to NSearchInputXML. One GetHierarchialDataEx call then
        /// returns sections, collections and assets. The method writes the content and the section
        /// configuration to temp files, transforms the subsections, sorts them and appends the
        /// parent section's details node. Without subsections, it returns the parent details
        /// through ParentDetails and sets the tree to null.
        /// </summary>
        public string GenerateSubSectionTree(XmlNode ConfigTreeNode, string FilterValue, ref string oSubSectionTree, ref string ParentDetails)
        {
            XmlDocument tmpOutputDom = null;
            Search oWsSearchObj = null;             
            string sError = "", SearchOutput = "";  
            string SectionDescriptorXmlPath = "";
            XPathDocument myXPathDoc;
            XPathNavigator doc;
            XPathNavigator CollectionNode;

            StringBuilder builder,sbSortedTree=null;

            XPathNavigator oSectionNode;

            WebServiceUrl = GetWebServiceURL("ALSearchWS");
            if (!string.IsNullOrEmpty(WebServiceUrl))
            {
                oWsSearchObj = new Search();
                oWsSearchObj.Url = WebServiceUrl;
                ALServiceHeader oALServiceHeader = GetRequestHeader();

                // An empty document used only to create SECTION nodes for
                // PrepareParentDetailsNode, both here and in the no-subsection branch.
                tmpOutputDom = new XmlDocument();


                if (FetchSectionContent)
                {
                    string sBaseConfigFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "DAM_AssetListWidget", "NSearchConfiguration");

                    // Loads the NSearchConfiguration of DAM_AssetListWidget. A missing or
                    // malformed file throws, and this method does not catch it.
                    XPathDocument docNSearchConfig = new XPathDocument(sBaseConfigFilePath);
                    XPathNavigator navNSearchConfig = docNSearchConfig.CreateNavigator();
                    XPathNavigator navNSearch = null;
                    string sNSearchNode = null;
                    navNSearch = navNSearchConfig.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Assets']/SEARCH");
                    if (navNSearch != null)
                    {
                        sNSearchNode = navNSearch.OuterXml;

                        // The $...$ placeholders in the template are replaced with the current
                        // sort settings and a SECTIONID filter. Example: with FilterValue "17" the
                        // filter targets SECTIONID 17.
                        sNSearchNode = sNSearchNode.Replace("$SORTORDER$", SortArguments.SortOrder);
                        sNSearchNode = sNSearchNode.Replace("$SORTCOLUMN$", SortArguments.SortColumn);
                        sNSearchNode = sNSearchNode.Replace("$FILTERFIELDNAME$", "SECTIONID");
                        sNSearchNode = sNSearchNode.Replace("$FILTERVALUE$", FilterValue);

                        // Each template is inserted before the closing SEARCHCOLLECTION tag.
                        // Example: "<SEARCHCOLLECTION></SEARCHCOLLECTION>" becomes
                        // "<SEARCHCOLLECTION><SEARCH assets/><SEARCH
                        // collection/></SEARCHCOLLECTION>" after both inserts.
                        NSearchInputXML = NSearchInputXML.Insert(NSearchInputXML.IndexOf("</SEARCHCOLLECTION>"), sNSearchNode);
                        sNSearchNode = null;
                    }
                    navNSearch = navNSearchConfig.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Collection']/SEARCH");
                    if (navNSearch != null)
                    {
                        sNSearchNode = navNSearch.OuterXml;
                        sNSearchNode = sNSearchNode.Replace("$SORTORDER$", SortArguments.SortOrder);
                        sNSearchNode = sNSearchNode.Replace("$FILTERFIELDNAME$", "SECTIONID");
                        sNSearchNode = sNSearchNode.Replace("$FILTERVALUE$", FilterValue);
                        NSearchInputXML = NSearchInputXML.Insert(NSearchInputXML.IndexOf("</SEARCHCOLLECTION>"), sNSearchNode);

                    }
                }

                Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin Get Subsection tree + Asset Ids");
                // The default output is an empty root. If no search runs, parsing still succeeds,
                // no collection matches, and the tree comes back null.
                SearchOutput = "<SEARCHOUTPUTXML/>";
                if (!string.IsNullOrEmpty(NSearchInputXML))
                {
                    sError = oWsSearchObj.GetHierarchialDataEx(NSearchInputXML, ref SearchOutput);
                }
                Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End Get Subsection tree + Asset Ids");
                // On a service error it returns at once. oSubSectionTree and ParentDetails keep
                // the values they had on entry.
                if (!string.IsNullOrEmpty(sError))
                {
                    return sError;
                }
                else
                {
                        if (!string.IsNullOrEmpty(SearchOutputXmlPath))
                        {
                            System.IO.File.WriteAllText(SearchOutputXmlPath, SearchOutput);
                        }

                        myXPathDoc = new XPathDocument(new System.IO.StringReader(SearchOutput));
                        doc = myXPathDoc.CreateNavigator();

                        // Only the collection and asset parts are copied into the content file.
                        // The section parts are handled further down.
                        builder = new StringBuilder();
                        builder.Append("<SEARCHOUTPUTXML>");

                        CollectionNode = doc.SelectSingleNode("SEARCHOUTPUTXML/COLLECTIONCOLLECTION");
                        if (CollectionNode != null)
                        {
                            builder.Append(CollectionNode.OuterXml);
                        }

                        CollectionNode = doc.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION");
                        if (CollectionNode != null)
                        {
                            builder.Append(CollectionNode.OuterXml);
                        }

                        builder.Append("</SEARCHOUTPUTXML>");

                        if (FetchSectionContent)
                        {
                            System.IO.File.WriteAllText(ALSolutionCommon.GetTempPath(SessionID) + "SectionContentXML.xml", builder.ToString());
                        }

                        // A non-empty CONFIGURATIONXML of the first section is saved under the
                        // path built from FilterValue, so FilterValue acts as the section ID for
                        // GetSectionDescriptorXmlPath.
                        CollectionNode = doc.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/CONFIGURATIONXML");
                        if (CollectionNode != null)
                        {
                            string configXML = CollectionNode.InnerXml;
                            if (!string.IsNullOrEmpty(configXML))
                            {
                                SectionDescriptorXmlPath = GetSectionDescriptorXmlPath(FilterValue);
                                System.IO.File.WriteAllText(SectionDescriptorXmlPath, configXML);
                            }
                        }

                        CollectionNode = doc.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTION_SUBSECTION");
                        if (CollectionNode != null)
                        {
                            // Moving up twice goes from SECTION_SUBSECTION to SECTION and then to
                            // SECTIONCOLLECTION. PrepareTreeInputXml then gets the whole
                            // SECTIONCOLLECTION, including the closing tag it inserts at.
                            CollectionNode.MoveToParent();
                            CollectionNode.MoveToParent();

                            SearchOutput = CollectionNode.OuterXml;

                            if (!string.IsNullOrEmpty(SearchOutput))
                            {
                                
                                Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin PrepareTreeXml");

                    // Cleared before the transform so that a flag left by GenerateSectionTree does
                    // not mark this subtree as the root.
                    IsRootSectionTree = 0;
                                oSubSectionTree = PrepareTreeInputXml(ConfigTreeNode, SearchOutput);

                                Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End PrepareTreeXml");


                    // sError is always empty here, because a non-empty value returned earlier.
                    // Only an empty transform result leads to the else branch.
                    if (string.IsNullOrEmpty(sError) && !string.IsNullOrEmpty(oSubSectionTree))
                {
                                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin Sort TreeXml");
                    tmpOutputDom = new XmlDocument();
                                    tmpOutputDom.XmlResolver = null;
                                    tmpOutputDom.LoadXml(oSubSectionTree);

                                    // Takes the document element's inner nodes, unlike
                                    // GetSubSectionTree, which takes its first child's inner
                                    // nodes. The two follow the shapes of their different tree
                                    // sources.
                                    oSubSectionTree = "<TreeNodes>" + tmpOutputDom.DocumentElement.InnerXml + "</TreeNodes>";

                                    sbSortedTree = new StringBuilder(1000);
                    XPathDocument docNav = new XPathDocument(new System.IO.StringReader(oSubSectionTree));
                    XPathNavigator nav = docNav.CreateNavigator();
                    XPathExpression expr = XPathExpression.Compile("TreeNodes/TreeNode");

                    // The sort keys match GetSubSectionTree: numeric SORTORDER first, then Text in
                    // the current UI culture.
                    expr.AddSort("@SORTORDER", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Number);
                    expr.AddSort("@Text", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Text);
                    XPathNodeIterator iterator = nav.Select(expr);
                                    sbSortedTree.Append("<TreeNodes>");

                    foreach (XPathNavigator cnav in iterator)
                                        sbSortedTree.Append(cnav.OuterXml);

                                    // This part is for the PrepareParentDetailsNode
                                    oSectionNode = CollectionNode.SelectSingleNode("SECTION");
                                    // CollectionNode is still on SECTIONCOLLECTION, so this
                                    // selects its first SECTION, the parent section. Its content
                                    // is copied into a real XmlNode because
                                    // PrepareParentDetailsNode takes an XmlNode and not a
                                    // navigator.
                                    if (oSectionNode != null)
                                    {

                                        XmlNode selectedSection = tmpOutputDom.CreateElement("SECTION");
                                        selectedSection.InnerXml = oSectionNode.InnerXml;

                                        // The parent details node goes after the sorted children,
                                        // inside the same TreeNodes root. On this path
                                        // ParentDetails is not assigned, and the details travel
                                        // only inside the tree.
                                        sbSortedTree.Append(PrepareParentDetailsNode(ConfigTreeNode, selectedSection));
                        
                                    }
                                    sbSortedTree.Append("</TreeNodes>");

                                    oSubSectionTree = sbSortedTree.ToString();

                                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "end Sort TreeXml");
                }
                else
                {
                    // An empty transform result gives a null tree, the same result as when there
                    // are no subsections.
                    oSubSectionTree = null;
                }

                            }
                            else
                            {
                                oSubSectionTree = null;
                            }
                        }
                        else
                        {
                            

                            // With no SECTION_SUBSECTION, the tree is null. The parent section,
                            // when present, is returned through ParentDetails wrapped in its own
                            // TreeNodes element.
                            oSubSectionTree = null;
                            oSectionNode = doc.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION");
                            if (!string.IsNullOrEmpty(NSearchInputXML) && oSectionNode != null)
                            {
                                XmlNode selectedSection = tmpOutputDom.CreateElement("SECTION");
                                selectedSection.InnerXml = oSectionNode.InnerXml;
                                StringBuilder sbParentDetails = new StringBuilder(100);
                                sbParentDetails.AppendFormat("<TreeNodes>{0}</TreeNodes>", PrepareParentDetailsNode(ConfigTreeNode, selectedSection));
                                ParentDetails = sbParentDetails.ToString();
                            }
                        }
                }
            }
            else
            {
                sError = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
            }
            return (sError);
        }

        /// <summary>
        /// Builds a subsection tree from search output that is already available, without a service
        /// call. It sorts the SECTION elements inside SECTION_SUBSECTION, puts them back in place,
        /// and transforms the result. Timings are logged. If SearchOutput is empty, nothing happens
        /// and oSubSectionTree is not touched. Exceptions from parsing or the transform go to the
        /// caller.
        /// </summary>
        public string GetSubSectionTree(XmlNode ConfigTreeNode, string SearchOutput, ref string oSubSectionTree)
        {
            string sError = "";
            
            string sSubSectionList = null;

            System.Diagnostics.Stopwatch  oTotalStopWatch = new System.Diagnostics.Stopwatch();
            System.Diagnostics.Stopwatch oStopWatch = new System.Diagnostics.Stopwatch();


            if (!string.IsNullOrEmpty(SearchOutput))
            {

                oTotalStopWatch.Reset();
                oTotalStopWatch.Start();
                sSubSectionList = GetSubSectionList(SearchOutput);
                if (!string.IsNullOrEmpty(sSubSectionList))
                {
                    oStopWatch.Reset();
                    oStopWatch.Start();


                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Sort Search Xml");


                    // Two stable sort passes run, first by NAME as text and then by SORTORDER as a
                    // number, so the sections come in SORTORDER and then NAME order.
                    string sFirstSortedOutput = null;
                    ALSolutionCommon.GetSortedXML(sSubSectionList, "NAME", "TEXT", "ASCENDING", TenantName, ref sFirstSortedOutput);
                    sSubSectionList = sFirstSortedOutput;
                    sFirstSortedOutput = null;
                    ALSolutionCommon.GetSortedXML(sSubSectionList, "SORTORDER", "NUMBER", "ASCENDING", TenantName, ref sFirstSortedOutput);
                    // The wrapper is stripped so that only the sorted SECTION elements go back
                    // between the subsection tags.
                    sFirstSortedOutput = sFirstSortedOutput.Replace("<SECTIONCOLLECTION>", "");
                    sFirstSortedOutput = sFirstSortedOutput.Replace("</SECTIONCOLLECTION>", "");

                    // Adding 20, the length of "<SECTION_SUBSECTION>", moves the index past the
                    // opening tag. This only works when the tag has no attributes. Example: an
                    // opening tag at 100 and a closing tag at 123 give FirstIndex 120 and Length
                    // 3, so the three characters between the tags are replaced.
                    int FirstIndex = SearchOutput.IndexOf("<SECTION_SUBSECTION>") + 20;
                    // Length runs up to the closing tag, so all of the old content between the two
                    // tags is replaced by the sorted sections. If either tag is missing, IndexOf
                    // returns -1 and Remove throws.
                    int Length = SearchOutput.IndexOf("</SECTION_SUBSECTION>") - FirstIndex;
                    SearchOutput = SearchOutput.Remove(FirstIndex, Length);
                    SearchOutput = SearchOutput.Insert(FirstIndex, sFirstSortedOutput);
                    oStopWatch.Stop();
                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End Sort Search Xml Time: " + oStopWatch.ElapsedMilliseconds);




                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin PrepareTreeInputXml");
                    oStopWatch.Reset();
                    oStopWatch.Start();
                    // Subsection trees are always transformed as non-root, no matter what an
                    // earlier GenerateSectionTree call left in the field.
                    IsRootSectionTree = 0;

                    oSubSectionTree = PrepareTreeInputXml(ConfigTreeNode, SearchOutput);
                    oStopWatch.Stop();
                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End PrepareTreeInputXml Time required: " + oStopWatch.ElapsedMilliseconds);

                }

                // When the subsection list was empty, this tests whatever value the caller passed
                // in. An empty value becomes null, and only a non-empty tree logs the total time.
                if (!string.IsNullOrEmpty(oSubSectionTree))
                {
                    oTotalStopWatch.Stop();
                    Welbeza.ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Total Time: " + oTotalStopWatch.ElapsedMilliseconds);
                }
                else
                {
                    oSubSectionTree = null;
                }


            }
            return (sError);
        }

        /// <summary>
        /// Looks up access by section path instead of ID. The service fills AccessRight and
        /// IsDeleted by ref. Both start as null and false, so they keep those values when the URL
        /// lookup fails or an exception occurs. No Timeout is set on this proxy.
        /// </summary>
        public string GetMaxAccessRightBySectionPath(string SectionPath, out string AccessRight, out bool IsDeleted)
        {
            string Error = "";
            ALDAMWS oDAMObject = null;

            AccessRight = null;
            IsDeleted = false;
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    oDAMObject = new ALDAMWS();
                    oDAMObject.Url = WebServiceUrl;
                    oDAMObject.ALServiceHeaderValue = GetRequestHeader();

                    Error = oDAMObject.GetMaxAccessRightBySectionPath(SectionPath, ref AccessRight, ref IsDeleted);
                    if (!string.IsNullOrEmpty(Error))
                    {
                        return Error;
                    }
                }
                else
                {
                    Error = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                Error = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return Error;
            }
            return (Error);
        }
    }
}
