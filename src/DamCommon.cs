/*
 * Fetches the items shown on a section screen and caches them in a state XML file on disk, one
 * file per screen mode and parent ID. GetDAMContents splits the page's IDs into sections,
 * collections and digital assets. When every ID is already in the state file, it answers from that
 * file; otherwise it calls GetItemDescriptionEx for the missing IDs and merges the answer back
 * into the file. Both GetItemDescription variants build a search request from configuration XML,
 * apply the instance's SortArguments, call the ALSearchWS service and reshape the result for list
 * or tile layout. UpdateStateXml edits lock, frozen and modified flags in the same state file, and
 * GetFileExtension is a standalone string helper.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Collections.Specialized;

using AssetServicesWebService = Welbeza.AlWebServices.AssetServicesWebService;

using Welbeza.Widgets.WidgetCommon;

using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Contracts.Dam;
using Welbeza.WebServices.ALSearchWS;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public partial class DamCommon : DamFacadeBase
    {
        #region Local Variables

        /// <summary>
        /// Set at the start of GetDAMContents, GetItemDescription and GetItemDescriptionEx, so it
        /// holds the screen mode of the most recent call on this instance.
        /// </summary>
        private AssetList_ScreenMode _ScreenMode;

        /// <summary>
        /// Created by both constructors for the tenant passed in.
        /// </summary>
        private Localization objLocal;

        /// <summary>
        /// Built once by each constructor from ALCommon.GetCurrentCulture() and kept for the life
        /// of the instance; an unknown culture name makes the CultureInfo constructor throw.
        /// </summary>
        private CultureInfo customculture_Object;

        /// <summary>
        /// Created empty by both constructors. A non-empty SortOrder overrides the configured sort
        /// order for sections, collections and assets, while SortColumn is applied only to digital
        /// assets.
        /// </summary>
        public SortArgumentList SortArguments;

        private bool IsAssetLocked;

        /// <summary>
        /// When non-empty, this XML replaces the FacetFieldSelection file as the section
        /// configuration for tile layouts in the CHECKINASSET, SEARCH, MEDIAHUB and FIRESTORM_MAIN
        /// screen modes; null or "" falls back to the file.
        /// </summary>
        public string SectionConfigurationXML;

        /// <summary>
        /// Only the keys are read, by GetItemDescriptionEx in list layout. Each key, upper-cased,
        /// names a RELATIONSHIP element removed from the digital asset search before it is sent;
        /// the values are ignored.
        /// </summary>
        public StringDictionary RemoveRelationFromNSearch;

        /// <summary>
        /// Overwritten on each search call with the ALSearchWS address from the base class; an
        /// empty address means no search is made and the caller gets null.
        /// </summary>
        private string WebServiceUrl = "";

        private string LocalisedVal_AppDownLoadTime;

        /// <summary>
        /// The flag indicates whether to use the cachedfile or fetch from DB
        /// default - uses from cachedfile 
        /// </summary>
        public bool FetchSectionContents = true;

        /// <summary>
        /// The flag indicates whether to use the cachedfile or fetch from service
        /// default - uses from cachedfile
        /// </summary>
        public bool UseCachedFile = true;

        /// <summary>
        /// Indicates whether the section has navigational property 
        /// to the parent section
        /// </summary>
        public bool IsNavigateToParentSection = false;


        public string NavigateToParentImageUrl;

        public string NavigateToParentButtonID;

        #endregion

        Int32 nextNumber = 1;


        /// <summary>
        /// Filled by GetDAMContents from the MULTIDOMAINSUPPORT app setting just before each server
        /// fetch; a missing or empty setting gives false.
        /// </summary>
        bool isMultiDomainSupport;

        /// <summary>
        /// Filled from the MAXDOMAINCOUNT app setting before each server fetch; a missing or empty
        /// setting gives 0.
        /// </summary>
        int maxDomainCount;

        /// <summary>
        /// Raw PREFIXDOMAINNAME app setting, null when the key is absent, as
        /// ConfigurationManager.AppSettings returns null for unknown keys.
        /// </summary>
        string prefixDomainName;

        /// <summary>
        /// Raw SUFFIXDOMAINNAME app setting, null when the key is absent.
        /// </summary>
        string suffixDomainName;

        /// <summary>
        /// Text of MULTIDOMAINSUPPORT as read, kept before conversion into isMultiDomainSupport.
        /// </summary>
        string str_isMultiDomainSupport;

        /// <summary>
        /// Text of MAXDOMAINCOUNT as read, kept before conversion into maxDomainCount.
        /// </summary>
        string str_maxDomainCount;

        /// <summary>
        /// Read from the registry through ALCommon.ReadRegistryValue on each server fetch in
        /// GetDAMContents.
        /// </summary>
        string str_CommunicationProtocol;

        #region Constructors

        /// <summary>
        /// Passes the session, user, tenant and language to the base class and prepares the sort,
        /// localization and culture members.
        /// </summary>
        public DamCommon(string SessionID, string UserID, string TenantName, string CurrentLanguage) 
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // Must not be left null: the search builders read SortArguments.SortOrder and
            // SortColumn without a null check.
            SortArguments = new SortArgumentList();
            this.objLocal = new Localization(TenantName);
            // The culture is fixed here, so a later change to the current culture does not affect
            // this instance.
            this.customculture_Object = new CultureInfo(ALCommon.GetCurrentCulture());
        }

        /// <summary>
        /// Same setup as the four-argument constructor, but the solution and theme names also go to
        /// the base class, where GetItemDescription reads SolutionName for configuration paths.
        /// </summary>
        public DamCommon(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string ThemeName)
            : base(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName)
        {
            // Must not be left null, for the same reason as in the other constructor.
            SortArguments = new SortArgumentList();
            this.objLocal = new Localization(TenantName);
            this.customculture_Object = new CultureInfo(ALCommon.GetCurrentCulture());
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The flag indicates that the current asset data is going to fetch 
        /// from a default assetcollection of that section
        /// </summary>
        public bool IsDefaultFileUsed;

        /// <summary>
        /// The flag indicates that the thumbnails are going to fetch on demand 
        /// public does not apply for the default thumbnails, if already exists
        /// </summary>
        public bool GetThumbnailsOnDemand;

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the collection result  from the statefile / Datatbase
        /// (usually invoke from the DAM controller entity file)
        /// </summary>
        /// <param name="InputDocument">Input save in the DAM controller file</param>
        /// <param name="ParentID">the parent section id</param>
        /// <param name="PageSize">Page size</param>
        /// <param name="CurrentPage">Current page</param>
        /// <param name="Layout">Type of layout used in case of list and tile</param>
        /// <param name="ScreenMode">The type of screen mode</param>
        /// <param name="OutputDocument">out parameter </param>
        /// <returns></returns>
        public string GetDAMContents(XmlDocument InputDocument, string ParentID, int PageSize, int CurrentPage, AssetList_Layout Layout, AssetList_ScreenMode ScreenMode, ref XmlDocument OutputDocument)
        {

            // Cache-or-fetch flow. On a FirstTimeFlag of FALSE it checks the state file and
            // requests only IDs not yet cached, then merges the service answer into the file and
            // rebuilds the page from it. The XML result goes out through OutputDocument, and the
            // return value is ErrorXML, or null when there was nothing to fetch.
            XmlDocument StateXmlDoc = null;
            Boolean IsGetDataRequired = false;
            // Read from the root element of InputDocument; it decides between the cached path and
            // a full fetch.
            String FirstTimeFlag = "";
            String StateXMLFilePath = "";

            // Comma-joined IDs for the current page, one builder per entity kind, filled by
            // GetSeparatedIDList from PageSize and CurrentPage.
            StringBuilder sb_SectionIDList = new StringBuilder();
            StringBuilder sb_CollectionIDList = new StringBuilder();
            StringBuilder sb_DigitalAssetIDList = new StringBuilder();
            // The same page IDs as arrays, used to look up and merge entries in the state file.
            string[] SectionIDArray = null;
            string[] CollectionIDArray = null;
            string[] DAIDArray = null;

            // Each flag is set when at least one ID of that kind is not yet in the state file.
            Boolean IsGetDataForSectionID = false;
            Boolean IsGetDataForCollectionID = false;
            Boolean IsGetDataForAssetID = false;

            // IDs that must still be requested from the service; these, not the full page lists,
            // are passed to GetItemDescriptionEx.
            StringBuilder sbPendingGetSectionIDs = new StringBuilder();
            StringBuilder sbPendingGetCollectionIDs = new StringBuilder();
            StringBuilder sbPendingGetDigitalAssetIDs = new StringBuilder();
            try
            {
                // Paired with the End log line, which is skipped when the method returns early or
                // throws.
                ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin GetDAMContents");

                // Stored so helpers called during this request can read the screen mode.
                _ScreenMode = ScreenMode;
                // GetNamedItem returns null when the attribute is missing, so the .Value access
                // throws; the catch below then nulls OutputDocument and sets ErrorXML.
                FirstTimeFlag = InputDocument.DocumentElement.Attributes.GetNamedItem("FirstTimeFlag").Value;
                //Get the collection details from the input
                GetSeparatedIDList(InputDocument, PageSize, CurrentPage, ref sb_SectionIDList, ref sb_CollectionIDList, ref sb_DigitalAssetIDList);

                //Get all collection IDs in array
                GetSeparatedIDArrays(sb_SectionIDList, sb_CollectionIDList, sb_DigitalAssetIDList, ref SectionIDArray, ref CollectionIDArray, ref DAIDArray);


                //Get the File path 
                StateXMLFilePath = GetStateXMLPath(ScreenMode.ToString(), ParentID);

                
                // Case-insensitive, so "false" or "False" takes the cached path. Any other value,
                // including "TRUE", empty text or "no", fetches every ID on the page.
                if (string.Compare(FirstTimeFlag,"FALSE",true)==0)
                {
                    // Stays empty when the file does not exist; in that case it is not read,
                    // because a fetch is then required and the file is reloaded after the save
                    // below.
                    StateXmlDoc = new XmlDocument();
                    // Without a state file nothing is cached yet, so the else branch marks every
                    // page ID as pending.
                    if (File.Exists(StateXMLFilePath))
                    {
                        //Retrieve xml content from StateXML.Write XML Content to a variable for furthur Concatination
                        StateXmlDoc.Load(StateXMLFilePath);
                        // Each call returns whether that kind needs fetching and fills the
                        // matching pending builder, which is passed by ref.
                        IsGetDataForSectionID = CheckforGetData(SectionIDArray, "SECTIONID", StateXmlDoc, ref sbPendingGetSectionIDs);
                        IsGetDataForCollectionID = CheckforGetData(CollectionIDArray, "COLLECTIONID", StateXmlDoc, ref sbPendingGetCollectionIDs);
                        IsGetDataForAssetID = CheckforGetData(DAIDArray, "DIGITALASSETID", StateXmlDoc, ref sbPendingGetDigitalAssetIDs);
                        // A single missing ID of any kind forces a fetch. For example, if all
                        // sections and collections are cached but one asset is not,
                        // IsGetDataRequired becomes true.
                        if (!IsGetDataForSectionID && !IsGetDataForCollectionID && !IsGetDataForAssetID)
                        {
                            IsGetDataRequired = false;
                        }
                        else
                        {
                            IsGetDataRequired = true;
                        }
                    }
                    else
                    {
                        // These assign references, so the pending builders become the page
                        // builders themselves. The comparison after the merge then finds them
                        // equal and keeps the service result instead of rebuilding from the file.
                        sbPendingGetSectionIDs = sb_SectionIDList;
                        sbPendingGetCollectionIDs = sb_CollectionIDList;
                        sbPendingGetDigitalAssetIDs = sb_DigitalAssetIDList;
                        IsGetDataRequired = true;
                    }
                    // Every ID on the page is cached, so the output is built entirely from the
                    // state file with no service call.
                    if (!IsGetDataRequired)
                    {
                        // ErrorXML is not assigned on this path, so the method returns whatever
                        // value the instance already held.
                        OutputDocument = GetDataFromStateXml(SectionIDArray, CollectionIDArray, DAIDArray, StateXmlDoc);
                    }
                }
                else
                {
                    // A first-time call requests every ID on the page, again by sharing the page
                    // builders.
                    sbPendingGetSectionIDs = sb_SectionIDList;
                    sbPendingGetCollectionIDs = sb_CollectionIDList;
                    sbPendingGetDigitalAssetIDs = sb_DigitalAssetIDList;
                    IsGetDataRequired = true;
                }
                if (IsGetDataRequired)
                {

                    // Nothing is pending for any kind, so there is nothing to request. The method
                    // returns null and leaves OutputDocument as the caller passed it.
                    if (string.IsNullOrEmpty(sbPendingGetDigitalAssetIDs.ToString()) && string.IsNullOrEmpty(sbPendingGetCollectionIDs.ToString()) && string.IsNullOrEmpty(sbPendingGetSectionIDs.ToString()))
                    {
                        return null;
                    }

                    // Saves the input as the starting state file when none exists, or on a
                    // first-time call, so the Load below has a file to merge into. A first-time
                    // call therefore replaces any state cached for this screen mode and parent.
                    if (!File.Exists(StateXMLFilePath) || FirstTimeFlag.ToUpper().Equals("TRUE"))
                    {
                        InputDocument.Save(StateXMLFilePath);
                    }

                    // The configuration is read again on every fetch, so a changed setting is
                    // picked up without a new instance.
                    str_isMultiDomainSupport = ConfigurationManager.AppSettings["MULTIDOMAINSUPPORT"];

                    if (!string.IsNullOrEmpty(str_isMultiDomainSupport))
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any case; other text
                        // throws FormatException, which the catch turns into ErrorXML.
                        this.isMultiDomainSupport = Convert.ToBoolean(str_isMultiDomainSupport);
                    }
                    else
                    {
                        isMultiDomainSupport = false;
                    }

                    str_maxDomainCount=ConfigurationManager.AppSettings["MAXDOMAINCOUNT"];

                    if (!string.IsNullOrEmpty(str_maxDomainCount))
                    {
                        // Convert.ToInt32 turns "3" into 3 and throws FormatException on
                        // non-numeric text, which ends in the catch below.
                        this.maxDomainCount = Convert.ToInt32(str_maxDomainCount);
                    }
                    else
                    {
                        this.maxDomainCount = 0;
                    }

                    this.prefixDomainName = ConfigurationManager.AppSettings["PREFIXDOMAINNAME"];

                    this.suffixDomainName = ConfigurationManager.AppSettings["SUFFIXDOMAINNAME"];

                    // Read through ALCommon.ReadRegistryValue just before the fetch, together with
                    // the domain settings above.
                    str_CommunicationProtocol = ALCommon.ReadRegistryValue(@"SOFTWARE\WELBEZA", "Communication Protocol");

                    //Get the collection details from the server
                    OutputDocument = GetItemDescriptionEx(null, ParentID, sbPendingGetSectionIDs, sbPendingGetCollectionIDs, sbPendingGetDigitalAssetIDs, ScreenMode, Layout);

                    // Reloaded from disk so the merge works on the file as saved above, whether
                    // that is the fresh input or earlier cached results.
                    StateXmlDoc = new XmlDocument();
                    StateXmlDoc.Load(StateXMLFilePath);

                    //Get State Xml file path and merge the result with the State Xml
                    UpdateStateXMLmergeOutputData(SectionIDArray, "SECTIONID", ref StateXmlDoc, ref OutputDocument);
                    // Repeated once per entity kind, each with its full page ID array, so all
                    // three kinds end up in the state file and in OutputDocument.
                    UpdateStateXMLmergeOutputData(CollectionIDArray, "COLLECTIONID", ref StateXmlDoc, ref OutputDocument);
                    UpdateStateXMLmergeOutputData(DAIDArray, "DIGITALASSETID", ref StateXmlDoc, ref OutputDocument);
                    // Saved only after all three merges, so the next page request sees the
                    // combined result.
                    StateXmlDoc.Save(StateXMLFilePath);

                    // When only part of the page was fetched, the service answer covers just the
                    // missing IDs and is replaced by a rebuild from the merged file. For example,
                    // if the page lists three assets and two are cached, the pending asset list
                    // holds one ID, differs from the page list, and triggers the rebuild.
                    if (!sbPendingGetDigitalAssetIDs.ToString().Equals(sb_DigitalAssetIDList.ToString()) ||
                    !sbPendingGetCollectionIDs.ToString().Equals(sb_CollectionIDList.ToString()) ||
                    !sbPendingGetSectionIDs.ToString().Equals(sb_SectionIDList.ToString()))
                    {
                        // Reads every page ID, cached and new, from the just-saved state document.
                        OutputDocument = GetDataFromStateXml(SectionIDArray, CollectionIDArray, DAIDArray, StateXmlDoc);
                    }

                }

                // Reached only when the flow completes without an early return or exception.
                ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End GetDAMContents");
            }
            catch(Exception e)
            {
                // Callers can tell failure by a null OutputDocument together with a non-empty
                // return value.
                OutputDocument = null;
                // An ErrorXML already set, for example by the search service call, is kept in
                // preference to the exception message.
                if (string.IsNullOrEmpty(ErrorXML))
                    ErrorXML = ALSolutionCommon.PrepareErrorXML(e.Message);
            }
            // ErrorXML is instance state shared with the search calls; null or empty means no
            // error was recorded.
            return ErrorXML;
        }

        /// <summary>
        /// Get the output xml from the webservice.
        /// Calls while opening a section and getting its contents.
        /// </summary>
        /// <param name="ParentID">SectionId or the CollectionId in whose screen are you doing this</param>
        /// <param name="sb_SectionIDList">List of the sections to be fetched, appended by ',' and brace in the begining and in the end.</param>
        /// <param name="sb_CollectionIDList">List of the collections to be fetched, appended by ',' and brace in the begining and in the end.</param>
        /// <param name="sb_DigitalAssetIDList">List of the assets to be fetched, appended by ',' and brace in the begining and in the end</param>
        /// <param name="ScreenMode">ScreenMode for which we are fetching these</param>
        /// <returns></returns>
        public XmlDocument GetItemDescription(XmlDocument InputDocument, string ParentID, StringBuilder sb_SectionIDList, StringBuilder sb_CollectionIDList, StringBuilder sb_DigitalAssetIDList, AssetList_ScreenMode ScreenMode, AssetList_Layout Layout)
        {
            // Builds an INPUTXML search request for the given IDs and sends it through DoSearch.
            // List layout uses the SearchConfiguration file, running each entity's configuration
            // through PrepareSearchInputXml. Tile layouts choose a section configuration by screen
            // mode and let PrepareSearchXML build the searches. The result is post-processed for
            // the layout, and null is returned when no URL is configured or the service gives an
            // error or an empty answer.
            XmlDocument SearchConfiguration;

            XmlNode ConfigurationNode;

            XmlNode FilterValueNode;

            XmlNode SearchTargetNode;
            // Turns one Configuration node into a SEARCH element; it is created once and used for
            // all three entity kinds.
            Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration objSearchConfiguration;

            Search objSearch;

            // Filled by the service call through its ref parameter.
            String ReturnXML = null;

            StringBuilder sb_SearchInputXML = null;

            string FilterValue;

            string XMLFilePath;

            XmlNode SearchNode;


            XmlDocument SearchResultDocumentXml;
            // Can stay null in DOCUMENTEDITION mode when neither configuration file exists; the
            // navigator handed to the builders is then null.
            XPathDocument SectionConfigurationDoc = null;
            XPathNavigator SectionConfigurationNavigator = null;

            string TempConfigurationPath;

            try
            {
                // Stored before building the request, so helpers called later can read the screen
                // mode.
                _ScreenMode = ScreenMode;
                switch (Layout)
                {
                    case AssetList_Layout.LIST:
                        #region Create the InputXML
                        sb_SearchInputXML = new StringBuilder();
                        // Request shape: an INPUTXML root, then the session info node, then a
                        // SEARCHCOLLECTION holding one SEARCH element per requested entity kind.
                        sb_SearchInputXML.Append("<INPUTXML>");

                        // Session details come first so the service receives them before any
                        // search.
                        sb_SearchInputXML.Append(GetSessionInfoNode());

                        sb_SearchInputXML.Append("<SEARCHCOLLECTION>");

                        SearchConfiguration = new XmlDocument();

                        // The configuration file depends on tenant, solution and widget, so
                        // different widgets can define their own searches.
                        XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");

                        // The file is loaded fresh on every call, so the filter and sort edits
                        // below change only this in-memory copy.
                        SearchConfiguration.Load(XMLFilePath);

                        // Replaced by a new document for each entity kind below.
                        SearchResultDocumentXml = new XmlDocument();

                        // Uses the same session, user, tenant and language as this instance.
                        objSearchConfiguration = new Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);


                        #region Get Search Query and Append to the InputXML

                        //Get Section Inforamtions
                        if (sb_SectionIDList == null)
                        {
                            // A null builder means the IDs come from InputDocument through GetIDs.
                            // A non-null builder is used as is, even when empty, and an empty one
                            // skips the section search.
                            FilterValue = GetIDs(InputDocument, "SECTIONID");
                        }
                        else
                        {
                            FilterValue = sb_SectionIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // Section searches also require a non-empty configuration body;
                            // collections and assets below only require that the node exists.
                            ConfigurationNode = SearchConfiguration.SelectSingleNode("descendant::Configuration[@ID='Get_Section']");

                            //Put filter condition for Section ID
                            if (ConfigurationNode != null && !string.IsNullOrEmpty(ConfigurationNode.InnerXml))
                            {
                                // Sections accept only a sort order; the sort column is applied to
                                // digital assets alone.
                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SearchTarget[@ObjectName='SECTION']");

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    ((XmlElement)SearchTargetNode).SetAttribute("SortOrder", this.SortArguments.SortOrder);

                                // Only the first FilterValue under the SECTIONID filter receives
                                // the IDs; without one, the configured filter stays unchanged.
                                FilterValueNode = ConfigurationNode.SelectSingleNode("descendant::Filter[@Name='SECTIONID']/FilterValueList/FilterValue");

                                if (FilterValueNode != null)
                                {
                                    // Wraps the list in parentheses; for example, the list 12,15
                                    // becomes "(12,15)".
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }
                                // A fresh document per kind ensures the SEARCH lookup below sees
                                // only this kind's output.
                                SearchResultDocumentXml = new XmlDocument();

                                // Writes the generated search into SearchResultDocumentXml, whose
                                // SEARCH element is extracted next.
                                objSearchConfiguration.PrepareSearchInputXml(ConfigurationNode, null, SearchResultDocumentXml);

                                // When no SEARCH element was produced, nothing is appended and
                                // this kind is left out of the request.
                                SearchNode = SearchResultDocumentXml.SelectSingleNode("descendant::SEARCH");

                                if (SearchNode != null)
                                {
                                    // The whole SEARCH element, tags included, is added inside
                                    // SEARCHCOLLECTION.
                                    sb_SearchInputXML.Append(SearchNode.OuterXml);
                                }
                            }
                        }


                        //Get collection informations
                        if (sb_CollectionIDList == null)
                        {
                            // Same rule as for sections: a null builder means the IDs are read
                            // from InputDocument.
                            FilterValue = GetIDs(InputDocument, "COLLECTIONID");
                        }
                        else
                        {
                            FilterValue = sb_CollectionIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // Collections use the Get_Collection configuration and only the sort
                            // order.
                            ConfigurationNode = SearchConfiguration.SelectSingleNode("descendant::Configuration[@ID='Get_Collection']");

                            if (ConfigurationNode != null)
                            {
                                //Put filter condition for Collection ID
                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SearchTarget[@ObjectName='COLLECTION']");

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    ((XmlElement)SearchTargetNode).SetAttribute("SortOrder", this.SortArguments.SortOrder);

                                // The IDs go into the first FilterValue of the COLLECTIONID
                                // filter, wrapped in parentheses.
                                FilterValueNode = ConfigurationNode.SelectSingleNode("descendant::Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                                if (FilterValueNode != null)
                                {
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }

                                // A new document again, so the SEARCH found below belongs to the
                                // collection search only.
                                SearchResultDocumentXml = new XmlDocument();

                                objSearchConfiguration.PrepareSearchInputXml(ConfigurationNode, null, SearchResultDocumentXml);

                                SearchNode = SearchResultDocumentXml.SelectSingleNode("descendant::SEARCH");

                                if (SearchNode != null)
                                {
                                    sb_SearchInputXML.Append(SearchNode.OuterXml);
                                }
                            }
                        }

                        //Get DigitalAsset and CollectionAsset Informations
                        if (sb_DigitalAssetIDList == null)
                        {
                            // Same null rule again, for digital asset IDs.
                            FilterValue = GetIDs(InputDocument, "DIGITALASSETID");
                        }
                        else
                        {
                            FilterValue = sb_DigitalAssetIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // Asset searches use Get_DigitalAssets, the only configuration here
                            // that also takes a sort column.
                            ConfigurationNode = SearchConfiguration.SelectSingleNode("descendant::Configuration[@ID='Get_DigitalAssets']");

                            if (ConfigurationNode != null)
                            {
                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SearchTarget[@ObjectName='DIGITALASSET']");

                                // The caller's sort column replaces the configured one only when
                                // set.
                                if (!string.IsNullOrEmpty(this.SortArguments.SortColumn))
                                    ((XmlElement)SearchTargetNode).SetAttribute("SortColumn", this.SortArguments.SortColumn);

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    ((XmlElement)SearchTargetNode).SetAttribute("SortOrder", this.SortArguments.SortOrder);

                                // The IDs go into the first FilterValue of the DIGITALASSETID
                                // filter, wrapped in parentheses.
                                FilterValueNode = ConfigurationNode.SelectSingleNode("descendant::Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                                if (FilterValueNode != null)
                                {
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }

                                SearchResultDocumentXml = new XmlDocument();

                                objSearchConfiguration.PrepareSearchInputXml(ConfigurationNode, null, SearchResultDocumentXml);

                                SearchNode = SearchResultDocumentXml.SelectSingleNode("descendant::SEARCH");

                                if (SearchNode != null)
                                {
                                    sb_SearchInputXML.Append(SearchNode.OuterXml);
                                }
                            }


                        }
                        #endregion
                        // Closes the collection and the root in reverse order of opening, so the
                        // request is well-formed XML.
                        sb_SearchInputXML.Append("</SEARCHCOLLECTION>");
                        sb_SearchInputXML.Append("</INPUTXML>");
                        #endregion
                        break;
                    case AssetList_Layout.TILE:
                    case AssetList_Layout.DBA_SORT_TILE:

                        // Tile layouts start from the solution-wide FacetFieldSelection file, with
                        // no widget name; the screen mode below may replace it.
                        XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "FacetFieldSelection");

                        // The position of the default label has no effect in C#: CHECKOUTASSETLIST
                        // and DOCUMENTEDITION still match their own cases.
                        switch (ScreenMode)
                        {
                            case AssetList_ScreenMode.CHECKINASSET:
                            case AssetList_ScreenMode.SEARCH:
                            case AssetList_ScreenMode.MEDIAHUB:
                            case AssetList_ScreenMode.FIRESTORM_MAIN:
                                // Null and "" are treated alike and fall back to the
                                // FacetFieldSelection file.
                                if (SectionConfigurationXML == null || SectionConfigurationXML == "")
                                {
                                    SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                }
                                else
                                    SectionConfigurationDoc = new XPathDocument(new StringReader(SectionConfigurationXML));
                                break;
                            default:
                                // Any other screen mode always reads the FacetFieldSelection file,
                                // which must therefore exist.
                                SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                break;
                            case AssetList_ScreenMode.CHECKOUTASSETLIST:
                                // The checkout list has its own configuration, taken from the
                                // asset list widget.
                                XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "DAM_AssetListWidget", "CheckoutAssetListConfig");
                                SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                break;
                            case AssetList_ScreenMode.DOCUMENTEDITION:
                                // A per-session temp file named after the parent is preferred. For
                                // example, parent 42 looks for 42_SectionConfiguration.xml in the
                                // session's temp folder. If that file is missing, the facet file
                                // is used if present; otherwise there is no configuration.
                                if (!string.IsNullOrEmpty(ParentID))
                                {
                                    TempConfigurationPath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + ParentID + "_SectionConfiguration.xml";
                                    if (!File.Exists(TempConfigurationPath))
                                    {
                                        if (File.Exists(XMLFilePath))
                                        {
                                            SectionConfigurationDoc = new XPathDocument(XMLFilePath);

                                        }

                                    }
                                    else
                                        SectionConfigurationDoc = new XPathDocument(TempConfigurationPath);

                                }
                                else
                                {
                                    if (File.Exists(XMLFilePath))
                                    {
                                        SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                    }
                                }
                                break;
                        }
                        // The navigator is created only when a configuration document was loaded;
                        // otherwise it stays null.
                        if (SectionConfigurationDoc != null)
                            SectionConfigurationNavigator = SectionConfigurationDoc.CreateNavigator();

                        #region Create the InputXML
                        sb_SearchInputXML = new StringBuilder();
                        sb_SearchInputXML.Append("<INPUTXML>");

                        sb_SearchInputXML.Append(GetSessionInfoNode());

                        sb_SearchInputXML.Append("<SEARCHCOLLECTION>");
                        // InputDocument is passed by ref along with the three ID builders and the
                        // configuration navigator, and the returned search XML goes inside
                        // SEARCHCOLLECTION.
                        sb_SearchInputXML.Append(PrepareSearchXML(sb_SectionIDList, sb_CollectionIDList, sb_DigitalAssetIDList, ref InputDocument, SectionConfigurationNavigator));
                        sb_SearchInputXML.Append("</SEARCHCOLLECTION>");

                        sb_SearchInputXML.Append("</INPUTXML>");
                        #endregion

                        break;

                }
                // The address is looked up on every call; an empty result skips the search and
                // leads to the null return.
                WebServiceUrl = base.GetWebServiceURL("ALSearchWS");

                //Call the search webservice

                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    objSearch = new Search();

                    objSearch.Url = WebServiceUrl;

                    // The service returns error XML and hands the result back through ReturnXML;
                    // the error is stored in the shared ErrorXML.
                    ErrorXML = objSearch.DoSearch(sb_SearchInputXML.ToString(), ref ReturnXML);

                    // An error or an empty result falls through to the final return null, with any
                    // error still held in ErrorXML.
                    if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(ReturnXML))
                    {
                        StringBuilder sb_ResultXml = new StringBuilder();
                        SearchResultDocumentXml = new XmlDocument();

                        SearchResultDocumentXml.LoadXml(ReturnXML);

                        // Thumbnail data is added to the raw result before any layout-specific
                        // reshaping.
                        GetThumbnailAndUpdateSearchResults(ref SearchResultDocumentXml);

                        if (Layout == AssetList_Layout.TILE || Layout == AssetList_Layout.DBA_SORT_TILE)
                        {
                            // Only this method merges indirect relation fields before reshaping;
                            // GetItemDescriptionEx skips this step.
                            MergeIndirectRelationField(ref SearchResultDocumentXml, SectionConfigurationNavigator);

                            // The reshaped result comes back as text and is parsed into a new
                            // document below.
                            sb_ResultXml = PrepareResultXmlStructure(ref SearchResultDocumentXml, SectionConfigurationNavigator);


                            SearchResultDocumentXml = new XmlDocument();

                            SearchResultDocumentXml.LoadXml(sb_ResultXml.ToString());
                        }

                        else if (Layout == AssetList_Layout.LIST)
                        {
                            // List layout reshapes the result document in place.
                            CreateOutputXML(ref SearchResultDocumentXml);
                        }

                        return SearchResultDocumentXml;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions go to the caller; GetDAMContents catches them and turns them into
                // ErrorXML.
                throw e;
            }

            // Reached when no service URL is configured or the service gave an error or an empty
            // result.
            return null;
        }


        public XmlDocument GetItemDescriptionEx(XmlDocument InputDocument, string ParentID, StringBuilder sb_SectionIDList, StringBuilder sb_CollectionIDList, StringBuilder sb_DigitalAssetIDList, AssetList_ScreenMode ScreenMode, AssetList_Layout Layout)
        {
            // The variant used by GetDAMContents. It reads NSearchConfiguration, whose
            // Configuration bodies are copied straight into a SEARCHCOLLECTION root with no
            // INPUTXML wrapper. It can remove relationships from the asset search and uses a
            // separate checkout asset configuration. It calls GetHierarchialDataEx instead of
            // DoSearch and does not merge indirect relation fields.
            XmlDocument SearchConfiguration;

            XmlNode ConfigurationNode;

            XmlNode SearchTargetNode;

            Search objSearch;

            // Filled by GetHierarchialDataEx through its ref parameter.
            String ReturnXML = null;

            StringBuilder sb_SearchInputXML = null;

            string XMLFilePath;

            XmlNode SearchNode;


            XmlDocument SearchResultDocumentXml;
            // Can stay null in DOCUMENTEDITION mode when no configuration file exists, which
            // leaves the navigator null.
            XPathDocument SectionConfigurationDoc = null;
            XPathNavigator SectionConfigurationNavigator = null;

            string TempConfigurationPath;

            try
            {
                // Stored before building the request, as in GetItemDescription.
                _ScreenMode = ScreenMode;
                switch (Layout)
                {
                    case AssetList_Layout.LIST:
                        string FilterValue;

                        XmlNode FilterValueNode;

                        #region Create the InputXML
                        sb_SearchInputXML = new StringBuilder();
                        // SEARCHCOLLECTION is the root here, with the session info inside it
                        // rather than beside it.
                        sb_SearchInputXML.Append("<SEARCHCOLLECTION>");

                        sb_SearchInputXML.Append(GetSessionInfoNode());


                        SearchConfiguration = new XmlDocument();

                        // Loaded on every call, so the in-place edits below never reach the file.
                        XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");

                        SearchConfiguration.Load(XMLFilePath);

                        #region Get Search Query and Append to the InputXML

                        //Get Section Informations
                        if (sb_SectionIDList == null)
                        {
                            // A null builder means the IDs come from InputDocument; an empty
                            // non-null builder skips sections.
                            FilterValue = GetIDs(InputDocument, "SECTIONID");
                        }
                        else
                        {
                            FilterValue = sb_SectionIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // The path starts at the document root, so the NSearchConfiguration
                            // element must be the file's root.
                            ConfigurationNode = SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='SECTION']");

                            //Put filter condition for Section ID
                            if (ConfigurationNode != null && !string.IsNullOrEmpty(ConfigurationNode.InnerXml))
                            {
                                // The SORTORDER element's text is replaced when a sort order is
                                // set.
                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    SearchTargetNode.InnerText = this.SortArguments.SortOrder;

                                // Finds the FILTER whose EXPRESSION text is SECTIONID, then writes
                                // the IDs into its EXPRESSIONVALUE sibling; for example, 12,15
                                // becomes "(12,15)".
                                FilterValueNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='SECTIONID']");

                                if (FilterValueNode != null)
                                {
                                    FilterValueNode = FilterValueNode.ParentNode;
                                    FilterValueNode = FilterValueNode.SelectSingleNode("EXPRESSIONVALUE");
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }



                                // Only the Configuration's children, such as its SEARCH element,
                                // are copied, not the Configuration element itself.
                                sb_SearchInputXML.Append(ConfigurationNode.InnerXml);
                            }
                        }


                        //Get collection informations
                        if (sb_CollectionIDList == null)
                        {
                            // Same null rule as for sections, for collection IDs.
                            FilterValue = GetIDs(InputDocument, "COLLECTIONID");
                        }
                        else
                        {
                            FilterValue = sb_CollectionIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // Collection searches need only the node to exist, not a non-empty
                            // body.
                            ConfigurationNode = SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='COLLECTION']");

                            if (ConfigurationNode != null)
                            {
                                //Put filter condition for Collection ID

                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    SearchTargetNode.InnerText = this.SortArguments.SortOrder;

                                // Same EXPRESSION-to-EXPRESSIONVALUE lookup as for sections, keyed
                                // on COLLECTIONID.
                                FilterValueNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='COLLECTIONID']");
                                if (FilterValueNode != null)
                                {
                                    FilterValueNode = FilterValueNode.ParentNode;
                                    FilterValueNode = FilterValueNode.SelectSingleNode("EXPRESSIONVALUE");
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }
                                // The edited collection search is added after the section search,
                                // if any.
                                sb_SearchInputXML.Append(ConfigurationNode.InnerXml);
                            }
                        }

                        //Get DigitalAsset and CollectionAsset Informations
                        if (sb_DigitalAssetIDList == null)
                        {
                            // Same null rule again, for digital asset IDs.
                            FilterValue = GetIDs(InputDocument, "DIGITALASSETID");
                        }
                        else
                        {
                            FilterValue = sb_DigitalAssetIDList.ToString();
                        }
                        if (!string.IsNullOrEmpty(FilterValue))
                        {
                            // The checkout list uses its own asset search configuration; every
                            // other screen mode uses DIGITALASSET.
                            if (ScreenMode == AssetList_ScreenMode.CHECKOUTASSETLIST)
                            {
                                ConfigurationNode = SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='CHECKOUT_DIGITALASSET']");

                            }
                            else
                            {
                                ConfigurationNode = SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='DIGITALASSET']");

                            }

                            if (ConfigurationNode != null)
                            {

                                #region Remove the Relationship
                                // Removal edits only the in-memory configuration, so it affects
                                // this request alone.
                                if (RemoveRelationFromNSearch != null && RemoveRelationFromNSearch.Count > 0)
                                {
                                    foreach (String key in RemoveRelationFromNSearch.Keys)
                                    {
                                        // StringDictionary stores keys in lower case, so ToUpper
                                        // recovers the upper-case NAME; for example, a key added
                                        // as "Rights" is stored as "rights" and matched as RIGHTS.
                                        XmlNode RelXmlNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/RELATIONSHIP[@NAME='" + key.ToUpper() + "']");

                                        if (RelXmlNode != null)
                                        {
                                            RelXmlNode.ParentNode.RemoveChild(RelXmlNode);
                                        }
                                    }
                                }
                                #endregion
                                // Unlike SORTORDER, the COLUMNNAME node is null-checked, so
                                // configurations without one still work.
                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/COLUMNNAME");

                                if (SearchTargetNode != null && !string.IsNullOrEmpty(this.SortArguments.SortColumn))
                                {
                                    SearchTargetNode.InnerText = this.SortArguments.SortColumn;
                                }

                                SearchTargetNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                                if (!string.IsNullOrEmpty(this.SortArguments.SortOrder))
                                    SearchTargetNode.InnerText = this.SortArguments.SortOrder;

                                // Same EXPRESSION-to-EXPRESSIONVALUE lookup, keyed on
                                // DIGITALASSETID.
                                FilterValueNode = ConfigurationNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='DIGITALASSETID']");
                                if (FilterValueNode != null)
                                {
                                    FilterValueNode = FilterValueNode.ParentNode;
                                    FilterValueNode = FilterValueNode.SelectSingleNode("EXPRESSIONVALUE");
                                    FilterValueNode.InnerText = "(" + FilterValue + ")";
                                }

                                // Copied after any relationship removal and sort edits, so the
                                // request carries the edited version.
                                sb_SearchInputXML.Append(ConfigurationNode.InnerXml);
                            }


                        }
                        #endregion

                        // Closes the root; the request has no INPUTXML wrapper.
                        sb_SearchInputXML.Append("</SEARCHCOLLECTION>");
                        #endregion
                        break;

                    case AssetList_Layout.TILE:
                    case AssetList_Layout.DBA_SORT_TILE:

                        // Tile layouts start from the solution's FacetFieldSelection file.
                        XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "FacetFieldSelection");

                        // An empty path for the current solution falls back to the DAM solution's
                        // FacetFieldSelection file.
                        if (string.IsNullOrEmpty(XMLFilePath))
                        {
                            XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, "DAM", "", "FacetFieldSelection");
                        }

                        // Same choice of section configuration by screen mode as in
                        // GetItemDescription.
                        switch (ScreenMode)
                        {
                            case AssetList_ScreenMode.CHECKINASSET:
                            case AssetList_ScreenMode.SEARCH:
                            case AssetList_ScreenMode.MEDIAHUB:
                            case AssetList_ScreenMode.FIRESTORM_MAIN:
                                if (SectionConfigurationXML == null || SectionConfigurationXML == "")
                                {
                                    // Used when no section configuration XML was supplied on the
                                    // instance.
                                    SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                }
                                else
                                    SectionConfigurationDoc = new XPathDocument(new StringReader(SectionConfigurationXML));
                                break;
                            default:
                                SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                break;
                            case AssetList_ScreenMode.CHECKOUTASSETLIST:
                                // The checkout list reads the asset list widget's own
                                // configuration.
                                XMLFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "DAM_AssetListWidget", "CheckoutAssetListConfig");
                                SectionConfigurationDoc = new XPathDocument(XMLFilePath);
                                break;
                            case AssetList_ScreenMode.DOCUMENTEDITION:
                                if (!string.IsNullOrEmpty(ParentID))
                                {
                                    // For example, parent 42 in DOCUMENTEDITION mode looks for
                                    // 42_SectionConfiguration.xml in the session's temp folder
                                    // first.
                                    TempConfigurationPath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + ParentID + "_SectionConfiguration.xml";
                                    if (!File.Exists(TempConfigurationPath))
                                    {
                                        if (File.Exists(XMLFilePath))
                                        {
                                            SectionConfigurationDoc = new XPathDocument(XMLFilePath);

                                        }

                                    }
                                    else
                                        SectionConfigurationDoc = new XPathDocument(TempConfigurationPath);

                                }
                                else
                                {
                                    if (File.Exists(XMLFilePath))
                                    {
                                        SectionConfigurationDoc = new XPathDocument(XMLFilePath);

                                    }

                                }
                                break;
                        }
                        // Left null when no document was loaded; PrepareNSearchXML then receives a
                        // null navigator.
                        if (SectionConfigurationDoc != null)
                            SectionConfigurationNavigator = SectionConfigurationDoc.CreateNavigator();

                        #region Create the InputXML
                        sb_SearchInputXML = new StringBuilder();
                        sb_SearchInputXML.Append("<SEARCHCOLLECTION>");

                        // The session info goes directly under the SEARCHCOLLECTION root.
                        sb_SearchInputXML.Append(GetSessionInfoNode());
                        // Builds the tile searches from the three ID builders, InputDocument
                        // (passed by ref) and the configuration navigator.
                        sb_SearchInputXML.Append(PrepareNSearchXML(sb_SectionIDList, sb_CollectionIDList, sb_DigitalAssetIDList, ref InputDocument, SectionConfigurationNavigator));
                        sb_SearchInputXML.Append("</SEARCHCOLLECTION>");
                        #endregion

                        break;

                }
                // The address is looked up on every call; empty means no search and a null return.
                WebServiceUrl = base.GetWebServiceURL("ALSearchWS");

                //Call the search webservice

                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    objSearch = new Search();
                    objSearch.Url = WebServiceUrl;
                    ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin DoSearch GetItemDescription");
                    // The error goes into the shared ErrorXML, which GetDAMContents returns and
                    // keeps in its catch block.
                    ErrorXML = objSearch.GetHierarchialDataEx(sb_SearchInputXML.ToString(), ref ReturnXML);
                    ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End DoSearch GetItemDescription");
                    // An error or an empty answer falls through to the final return null.
                    if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(ReturnXML))
                    {
                        StringBuilder sb_ResultXml = new StringBuilder();
                        SearchResultDocumentXml = new XmlDocument();

                        SearchResultDocumentXml.LoadXml(ReturnXML);

                        ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin DoSearch GetThumbnailAndUpdateSearchResults : GetItemDescription");
                        // Thumbnails are added before the layout reshaping, as in
                        // GetItemDescription.
                        GetThumbnailAndUpdateSearchResults(ref SearchResultDocumentXml);
                        ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End DoSearch GetThumbnailAndUpdateSearchResults: GetItemDescription");


                        // Tile results are reshaped straight away, with no indirect relation
                        // merge.
                        if (Layout == AssetList_Layout.TILE || Layout == AssetList_Layout.DBA_SORT_TILE)
                        {
                            ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "Begin PrepareResultXmlStructure:GetItemDescription");
                            // The reshaped text is parsed into a fresh document below.
                            sb_ResultXml = PrepareResultXmlStructure(ref SearchResultDocumentXml, SectionConfigurationNavigator);
                            ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID, "End PrepareResultXmlStructure:GetItemDescription");

                            SearchResultDocumentXml = new XmlDocument();

                            SearchResultDocumentXml.LoadXml(sb_ResultXml.ToString());
                        }

                        else if (Layout == AssetList_Layout.LIST)
                        {
                            // List layout reshapes the document in place.
                            CreateOutputXML(ref SearchResultDocumentXml);
                        }
                        // This document is the OutputDocument that GetDAMContents merges into the
                        // state file.
                        return SearchResultDocumentXml;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions go to the caller; GetDAMContents catches them and turns them into
                // ErrorXML.
                throw e;
            }

            // Reached when no URL is configured or the service gave an error or an empty result.
            return null;
        }


        /// <summary>
        /// Update the value based on the search criteria entered
        /// if the data is not present then update the state xml
        /// and reflect the result in the screen
        /// </summary>
        /// <param name="ScreenMode">Screen Mode</param>
        /// <param name="EntityType">Section ,DigitalAsset or Collection</param>
        /// <param name="ParentID">Parent Section/Collection ID</param>
        /// <param name="ID">Current Object ID</param>
        /// <param name="Operation">The criteria</param>
        /// <param name="Value">Value to be updated</param>
        public void UpdateStateXml(string ScreenMode, string EntityType, string ParentID, string ID, string Operation, string Value)
        {
            // Edits the cached state file in place so later cached page loads show a change
            // without refetching. If no state file exists for the screen mode and parent, nothing
            // happens.
            string XMLFilePath = "";

            XmlDocument StateXmlDoc = null;
            XmlNode StateXmlNode = null;
            XmlNode StateFlagNode = null;
            XmlNode AttributeXmlNode = null;

            StringBuilder sbXPathQuery = null;
            // Pass ScreenMode as the enum name, such as "SEARCH", so the path matches the file
            // that GetDAMContents builds from ScreenMode.ToString().
            XMLFilePath = GetStateXMLPath(ScreenMode, ParentID);
            sbXPathQuery = new StringBuilder();
            if (File.Exists(XMLFilePath))
            {

                StateXmlDoc = new XmlDocument();

                StateXmlDoc.Load(XMLFilePath);

                // Entity types and operations are matched exactly and case-sensitively; SECTION
                // and unknown values change nothing, though the file is still saved.
                switch (EntityType)
                {
                    case "SECTION":
                        break;
                    case "DIGITALASSET":
                        // Clears the builder before formatting the lookup query.
                        sbXPathQuery.Remove(0, sbXPathQuery.Length);
                        // Finds the DIGITALASSETID element whose text equals ID; the flags sit
                        // beside it under the same DIGITALASSET.
                        sbXPathQuery.AppendFormat("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID[text()='{0}']", ID);
                        StateXmlNode = StateXmlDoc.SelectSingleNode(sbXPathQuery.ToString());

                        switch (Operation)
                        {
                            // Both operations write Value, so Value alone decides the new state;
                            // for example, "LOCK" with "True" writes True.
                            case "LOCK":
                            case "UNLOCK":

                                if (StateXmlNode != null)
                                {
                                    // A missing ISLOCKED element leaves the entry unchanged.
                                    StateFlagNode = StateXmlNode.ParentNode.SelectSingleNode("ISLOCKED");

                                    if (StateFlagNode != null)
                                        StateFlagNode.InnerText = Value;
                                }

                                break;

                            // These operation strings must match the callers' text exactly as
                            // written here.
                            case "FREZEE":
                            case "UNFREZEE":

                                if (StateXmlNode != null)
                                {
                                    // Writes Value into the sibling ISFROZEN element, if present.
                                    StateFlagNode = StateXmlNode.ParentNode.SelectSingleNode("ISFROZEN");
                                    if (StateFlagNode != null)
                                        StateFlagNode.InnerText = Value;


                                }
                                break;

                        }

                        break;
                    case "COLLECTION":

                        // Clears the builder before formatting the collection lookup query.
                        sbXPathQuery.Remove(0, sbXPathQuery.Length);
                        // Finds the COLLECTIONID element with this ID; its parent COLLECTION
                        // element carries the attribute set below.
                        sbXPathQuery.AppendFormat("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/COLLECTIONID[text()='{0}']", ID);
                        StateXmlNode = StateXmlDoc.SelectSingleNode(sbXPathQuery.ToString());
                        if (StateXmlNode != null)
                        {

                            switch (Operation)
                            {
                                // Only MODIFY is handled; it marks the collection entry with
                                // DataAvailable="False", and other operations leave it untouched.
                                case "MODIFY":
                                    AttributeXmlNode = StateXmlNode.ParentNode;
                                    ((XmlElement)AttributeXmlNode).SetAttribute("DataAvailable", "False");
                                    break;

                            }


                        }
                        break;


                }



                // Written back whenever the file existed, even when no node matched.
                StateXmlDoc.Save(XMLFilePath);
            }
        }

        /// <summary>
        /// Gets the file extension
        /// </summary>
        /// <param name="FileName">Name of the file</param>
        /// <returns></returns>
        public static String GetFileExtension(String FileName)
        {
            // Returns the text after the last dot; a name with no dot gives "".
            String strFileExtension = "";
            int length = FileName.Length;
            // LastIndexOf returns -1 when there is no dot.
            int intPos = FileName.LastIndexOf('.');

            // Requiring a position above 0 means a leading dot gives no extension; for example,
            // ".profile" returns "" while "photo.tif.jpg" returns "jpg".
            if (intPos > 0)
            {
                // A trailing dot gives ""; for example, "name." returns an empty string.
                strFileExtension = FileName.Substring(intPos + 1);
            }

            return strFileExtension;
        }

        #endregion
    }
}
