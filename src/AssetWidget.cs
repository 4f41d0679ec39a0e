/*
 * Turns asset-list widget requests into XML search and DAM service calls and returns XML strings.
 * Results usually come back as null or error XML, plus a ref value or a file written to a given
 * path. Section, collection and ID-list content is fetched by putting the session info node and
 * configuration templates into a SEARCHCOLLECTION, sending it to the search service, then
 * reshaping or sorting the reply. GetSectionContents caches each section's CONFIGURATIONXML in a
 * per-session temp file, and the section getters leave out the configuration query once that file
 * exists. Simple search and search within result run through GetSectionContentsForSearchResult,
 * PrepareSimpleSearchInputXmlEx and GetSearchwithinResultsAttribs, steered by the public fields
 * below. Many methods read and overwrite shared instance state (ErrorXML, OutputXml, the service
 * objects and sortSortArgumentList), so calls on one instance affect each other.
 */
namespace Welbeza.Solutions.Facade.DAMFacade
{
    #region General Namespaces

    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using Welbeza.WebServices.ALDAMWS;
    using Welbeza.WebServices.ALSearchWS;
    using Welbeza.Solutions.Facade.CommonFacade;
    using Welbeza.Widgets.WidgetCommon;
    using System.Collections.Generic;
    using System.Threading;
    using System.Web;

    #endregion

    /// <summary>
    /// Facade for the asset list widget of the digital asset management.
    /// </summary>
    public class AssetWidget : DamFacadeBase
    {
        public string MaxSearchResultCount;
        /// <summary>
        /// Path of an XML file holding the previous search result. GetSearchwithinResultsAttribs
        /// reads it only when SearchResultIDListInputXML is empty, and returns error XML if the
        /// file does not exist.
        /// </summary>
        public string SearchResultIDListInputXMLPath;
        /// <summary>
        /// Previous search result as an XML string. When non-empty it takes precedence over
        /// SearchResultIDListInputXMLPath as the source of the asset and collection ID lists used
        /// to narrow a search within result.
        /// </summary>
        public string SearchResultIDListInputXML;
        /// <summary>
        /// Previous search text read from LASTSEARCH/PREVSEARCHSTRING of the earlier result.
        /// GetSearchwithinResultsAttribs may replace it with the earlier and current strings joined
        /// around " $AL$ ", and the text search writes it back into the output's LASTSEARCH block.
        /// </summary>
        public string str_PreviousSearchString;
        /// <summary>
        /// Current search text. The INPUTTEXT branch of GetSectionContentsForSearchResult copies
        /// its Input here before the request is prepared, because GetSearchwithinResultsAttribs
        /// reads this field when it joins the previous and current strings.
        /// </summary>
        public string str_SearchString;
        /// <summary>
        /// When true, simple searches are narrowed to the IDs of the previous result, and the text
        /// search output gets a LASTSEARCH block recording the search strings for the next
        /// refinement.
        /// </summary>
        public bool IsSearchWithinResult;
        /// <summary>
        /// When true together with search within result, an empty ID list in the previous result
        /// does not switch off the asset or collection search. It also forces the INPUTTEXT path to
        /// call the service.
        /// </summary>
        public bool ExecuteFirstSimpleSearch;
        /// <summary>
        /// When true, GetMaxAccessRight first searches for the sections of the given assets. When
        /// false, its input XML is used directly as the section list.
        /// </summary>
        public bool SearchForSectionToGetAccessRight = true;
        /// <summary>
        /// Search configuration node passed unchanged as the second argument of ExecuteSearch in
        /// the OUTPUTXML branch of GetSectionContentsForSearchResult.
        /// </summary>
        public string ExecuteSearchConfigNode;
        /// <summary>
        /// Optional service options for the INPUTTEXT search. When empty, the method's built-in
        /// node asking for duplicate nodes to be removed is sent instead.
        /// </summary>
        public string SearchConfigurationXML;

        /// <summary>
        /// Sort column, order and data type read by the text search, recycle bin, access right,
        /// reshaping and linked asset methods. Where they are read, an empty column falls back to
        /// NAME and an empty order to ASC. GetLinkedAssets writes those defaults back into this
        /// object. The constructor also assigns it to SortArguments.
        /// </summary>
        public SortArgumentList sortSortArgumentList = new SortArgumentList();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="SessionID">SessionID</param>
        /// <param name="UserID">UserId</param>
        /// <param name="TenantName">TenantName</param>
        /// <param name="CurrentLanguage">supported language</param>
        public AssetWidget(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            // The installation directory is resolved once at construction. WidgetName picks this
            // widget's configuration files in each GetConfigurationXMLPath call that passes it,
            // which covers most of the configuration lookups below.
            this.InstallationDir = ALSolutionCommon.GetInstallationDir();
            this.WidgetName = "DAM_AssetListWidget";
            // SortArguments receives the same sortSortArgumentList value that the search methods
            // here read their sort settings from.
            this.SortArguments = sortSortArgumentList;
        }

        /// <summary>
        /// Web Method for getting all Assets for selected section
        /// </summary>
        /// <param name="Input">SectionID,SectionName/SectionPath</param>
        /// <param name="InputType">Tells whether the input id sectionid or sectionpath</param>
        /// <param name="OutputXml">returns the Assets of the selected section as the Output xml</param>
        /// <returns>error message in case if exception</returns>
        public string GetSectionAssets(string Input, AssetList_InputType InputType, ref string OutputXml)
        {
            // The return value is null or error XML, and the result goes to OutputXml. For
            // SECTIONID and SECTIONPATH the result is the search service's raw reply to a
            // two-query request. For ASSETIDLIST it is XML built locally from the ID list. Empty
            // Input yields a placeholder with an empty Search node.
            string str_SearchServiceWSURL = null;
            XmlDocument xmldoc_SearchConfiguration = new XmlDocument();
            XmlDocument xmldoc_OutputXml = new XmlDocument();
            XmlNode xmlnode_Configuration = null;
            StringBuilder SearchInputXml = new StringBuilder();
            StringBuilder SessionInfo = null;
            string str_SectionConfigPath = "";
            string SectionConfig_NodeXML = null;

            // New service and helper objects are created on every call and stored in shared
            // fields, replacing whatever an earlier call on this instance left there.
            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            try
            {
                // A null or empty Input skips the service and every switch case, and yields the
                // placeholder output with no error set.
                if (!string.IsNullOrEmpty(Input))
                {
                    // Input types other than the three handled reach default and leave OutputXml
                    // exactly as the caller passed it.
                    switch (InputType)
                    {
                        //To bring the asset when sectionid or section path is passed in the input
                        case AssetList_InputType.SECTIONID:
                            // Get the full input xml
                            SessionInfo = new StringBuilder();
                            // The request is a SEARCHCOLLECTION whose first child is the session
                            // info node, followed by the SEARCH nodes prepared from configuration;
                            // it is closed once all queries are appended.
                            SessionInfo.Append("<SEARCHCOLLECTION>");
                            SessionInfo.Append(GetSessionInfoNode());

                            // Get the whole search web service URL.
                            str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                            // Without a search service URL no call is made. The error XML is
                            // stored in the shared field and, unlike a service error, is not
                            // returned at once; it reaches the caller through the final return.
                            if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                            {
                                // Set the web service URL
                                ObjSearchService.Url = str_SearchServiceWSURL;

                                // *** Step 1: Start ***

                                // Get the search configuration node for search section assets.
                                str_SectionConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                                // The NSearchConfiguration file is reloaded on every call. A
                                // missing or malformed file throws, and the outer catch turns that
                                // into error XML.
                                xmldoc_SearchConfiguration.Load(str_SectionConfigPath);
                                // Get_Section_Assets is the asset query template. If the node is
                                // absent, no asset query is added and the request holds only the
                                // session info and possibly the configuration query.
                                xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Assets']/SEARCH");

                                if (xmlnode_Configuration != null)
                                {
                                    SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                    // The SECTIONID key tells PrepareNSearchXML that Input is a
                                    // section ID. The asset query is prepared with the true flag;
                                    // the configuration query below uses false.
                                    // SectionConfig_NodeXML is rewritten by reference.
                                    PrepareNSearchXML("SECTIONID", Input, true, ref SectionConfig_NodeXML);
                                    SessionInfo.Append(SectionConfig_NodeXML);
                                }
                                // *** Step 1: End ***

                                // *** Step 2: Start ***

                                // Get the section configuration search node
                                string str_SectionCongigTempFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                // The per-session file named after Input is written by
                                // GetSectionContents from the section's CONFIGURATIONXML. Once it
                                // exists, the configuration query is left out. Example: Input 42
                                // makes the check look for 42_SectionConfiguration.xml in the
                                // session temp folder.
                                if (!File.Exists(str_SectionCongigTempFilePath))
                                {
                                    xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Configuration']/SEARCH");
                                    if (xmlnode_Configuration != null)
                                    {
                                        SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                        PrepareNSearchXML("SECTIONID", Input, false, ref SectionConfig_NodeXML);
                                        SessionInfo.Append(SectionConfig_NodeXML);
                                    }
                                }

                                // *** Step 2: End ***

                                SessionInfo.Append("</SEARCHCOLLECTION>");

                                // The builder always holds at least the SEARCHCOLLECTION tags
                                // here, so this check never prevents the service call.
                                if (!string.IsNullOrEmpty(SessionInfo.ToString()))
                                {
                                    // GetHierarchialDataEx fills OutputXml by reference. Its
                                    // return value goes into the shared ErrorXML field and is
                                    // treated as an error when non-null.
                                    ErrorXML = ObjSearchService.GetHierarchialDataEx(SessionInfo.ToString(), ref OutputXml);
                                }

                                if (ErrorXML != null)
                                    return ErrorXML;
                            }
                            else
                            {
                                ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebservice not found.");
                            }
                            break;

                        // Same two-query request as SECTIONID, except the PATH key tells
                        // PrepareNSearchXML that Input is a section path. The cache file is still
                        // named after the Input string.
                        case AssetList_InputType.SECTIONPATH:
                            // Get the full input xml
                            SessionInfo = new StringBuilder();
                            SessionInfo.Append("<SEARCHCOLLECTION>");
                            SessionInfo.Append(GetSessionInfoNode());

                            // Get the whole search web service URL.
                            str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                            if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                            {
                                // Set the web service URL
                                ObjSearchService.Url = str_SearchServiceWSURL;

                                // *** Step 1: Start ***

                                // Get the search configuration node for search section assets.
                                str_SectionConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                                xmldoc_SearchConfiguration.Load(str_SectionConfigPath);
                                xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Assets']/SEARCH");
                                if (xmlnode_Configuration != null)
                                {
                                    SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                    PrepareNSearchXML("PATH", Input, true, ref SectionConfig_NodeXML);
                                    SessionInfo.Append(SectionConfig_NodeXML);
                                }

                                // *** Step 1: End ***

                                // *** Step 2: Start ***

                                // Get the section configuration search node
                                string str_SectionCongigTempFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                if (!File.Exists(str_SectionCongigTempFilePath))
                                {
                                    xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Configuration']/SEARCH");
                                    if (xmlnode_Configuration != null)
                                    {
                                        SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                        PrepareNSearchXML("PATH", Input, false, ref SectionConfig_NodeXML);
                                        SessionInfo.Append(SectionConfig_NodeXML);
                                    }
                                }
                                // *** Step 2: End ***
                                SessionInfo.Append("</SEARCHCOLLECTION>");

                                if (!string.IsNullOrEmpty(SessionInfo.ToString()))
                                {
                                    ErrorXML = ObjSearchService.GetHierarchialDataEx(SessionInfo.ToString(), ref OutputXml);
                                }

                                if (ErrorXML != null)
                                    return ErrorXML;
                            }
                            else
                            {
                                ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebservice not found.");
                            }
                            break;

                        // Asset IDs are already known, so no service is called. The IDs are
                        // wrapped into SEARCHOUTPUTXML/DIGITALASSETCOLLECTION, the same path
                        // GetSectionContents reads from a service reply.
                        case AssetList_InputType.ASSETIDLIST:
                            // The input is a comma separated string of asset ids. This should be included in <DIGITALASSET/> nodes.
                            try
                            {
                                // First replace all ',' characters to '<DIGITALASSETID></DIGITALASSETID>' format in the given input xml.
                                char[] idCols = null;
                                string[] columns = null;
                                string strSep = null;

                                strSep = ",";
                                idCols = strSep.ToCharArray();

                                columns = null;
                                // Splitting on commas keeps empty pieces, and the loop drops them.
                                // Example: "12,,34," yields two DIGITALASSET entries, 12 and 34.
                                // Pieces are not trimmed, so " 12" keeps its leading space.
                                columns = Input.Split(idCols);
                                SearchInputXml.Append("<SEARCHOUTPUTXML><DIGITALASSETCOLLECTION>");
                                foreach (string strEachAsset in columns)
                                {
                                    if (!string.IsNullOrEmpty(strEachAsset))
                                    {
                                        SearchInputXml.Append("<DIGITALASSET><DIGITALASSETID>");
                                        SearchInputXml.Append(strEachAsset);
                                        SearchInputXml.Append("</DIGITALASSETID></DIGITALASSET>");
                                    }
                                }
                                SearchInputXml.Append("</DIGITALASSETCOLLECTION></SEARCHOUTPUTXML>");

                                OutputXml = SearchInputXml.ToString();
                            }
                            catch (Exception exList)
                            {
                                // This inner failure returns the raw exception message, not error
                                // XML as the outer catch does.
                                return exList.Message;
                            }
                            break;

                        default:
                            break;
                    }
                }
                else
                    OutputXml = "<SearchCollection><Search></Search></SearchCollection>";
            }
            catch (Exception ex)
            {
                // Exceptions in the SECTIONID and SECTIONPATH steps, including configuration
                // loading and file checks, end here as error XML.
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            // On success this returns the ErrorXML field, which this method never clears. The
            // ASSETIDLIST and empty-input paths therefore return whatever the field already held;
            // GetSectionContents clears it before calling.
            return ErrorXML;
        }

        /// <summary>
        /// Web Method for getting all Assets for selected section and Child Collections.
        /// </summary>
        /// <param name="Input">SectionID,SectionName/SectionPath</param>
        /// <param name="InputType">Tells whether the input id sectionid or sectionpath</param>
        /// <param name="OutputXml">returns the Assets of the selected section as the Output xml</param>
        /// <returns>error message in case if exception</returns>
        public string GetSectionAssetsCollection(string Input, AssetList_InputType InputType, ref string OutputXml)
        {
            // Builds one request asking for the section's assets and its child collections
            // together, plus the section configuration while not yet cached. Returns null on
            // success or error XML; OutputXml receives the service's combined reply.
            string str_SearchServiceWSURL = null;
            XmlDocument xmldoc_SearchConfiguration = new XmlDocument();
            XmlDocument xmldoc_OutputXml = new XmlDocument();
            XmlNode xmlnode_Configuration = null;
            StringBuilder SearchInputXml = new StringBuilder();
            string str_SectionConfigPath = "";
            string SectionConfig_NodeXML = null;
            string PathOrID = null;

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);

            // Empty Input returns null with the placeholder output, without contacting the
            // service.
            if (!string.IsNullOrEmpty(Input))
            {
                try
                {
                    // Get the root search web service URL.
                    str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");
                    if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                    {
                        // Set the web service URL
                        ObjSearchService.Url = str_SearchServiceWSURL;

                        // Get the full input xml
                        SearchInputXml.Remove(0, SearchInputXml.Length);
                        // Opens the SEARCHCOLLECTION with the session info node. The SEARCH nodes
                        // follow in this order: assets, collections, then configuration.
                        SearchInputXml.AppendFormat("<SEARCHCOLLECTION>{0}", GetSessionInfoNode());

                        // Construct input xml

                        // *** Step 1: Start ***

                        // Get the search configuration node for search section assets.
                        str_SectionConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                        xmldoc_SearchConfiguration.Load(str_SectionConfigPath);
                        // Maps the input type to the key PrepareNSearchXML expects: SECTIONID for
                        // IDs, PATH for section paths. Other input types leave PathOrID null.
                        switch (InputType)
                        {
                            case AssetList_InputType.SECTIONID:
                                PathOrID = "SECTIONID";
                                break;
                            case AssetList_InputType.SECTIONPATH:
                                PathOrID = "PATH";
                                break;
                        }

                        //To bring the asset when sectionid or section path is passed in the input --No need to pass sessioninfo node
                        xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Assets']/SEARCH");
                        // The asset query is prepared with the true flag and the collection query
                        // with false, matching the single-kind methods.
                        if (xmlnode_Configuration != null)
                        {
                            SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                            PrepareNSearchXML(PathOrID, Input, true, ref SectionConfig_NodeXML);
                            SearchInputXml.Append(SectionConfig_NodeXML);
                        }

                        //To bring the collection when sectionid or section path is passed in the input --No need to pass sessioninfo node
                        xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Collection']/SEARCH");
                        // Get_Section_Collection adds the same section's child collections to this
                        // request, so one service call returns both kinds.
                        if (xmlnode_Configuration != null)
                        {
                            SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                            PrepareNSearchXML(PathOrID, Input, false, ref SectionConfig_NodeXML);
                            SearchInputXml.Append(SectionConfig_NodeXML);
                        }

                        // *** Step 1: End ***

                        // *** Step 2: Start ***

                        // Get the section configuration search node
                        string str_SectionCongigTempFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                        // As in GetSectionAssets, the configuration query is added only while the
                        // per-session cache file for this Input is missing.
                        if (!File.Exists(str_SectionCongigTempFilePath))
                        {
                            xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Configuration']/SEARCH");
                            if (xmlnode_Configuration != null)
                            {
                                SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                PrepareNSearchXML(PathOrID, Input, false, ref SectionConfig_NodeXML);
                                SearchInputXml.Append(SectionConfig_NodeXML);
                            }
                        }

                        // *** Step 2: End ***
                        SearchInputXml.AppendFormat("</SEARCHCOLLECTION>");

                        // Prepare XML output of the input xml from webservice.ALSearchWS
                        ErrorXML = ObjSearchService.GetHierarchialDataEx(SearchInputXml.ToString(), ref OutputXml);

                        // A service error returns immediately. Success falls through to the final
                        // null return, so this method never returns the shared ErrorXML field on
                        // success.
                        if (!string.IsNullOrEmpty(ErrorXML))
                            return ErrorXML;
                    }
                    else
                    {
                        // A missing service URL is returned at once here, whereas GetSectionAssets
                        // stores that error and returns it at the end.
                        return ALSolutionCommon.PrepareErrorXML("SearchWebservice not found.");
                    }
                }
                catch (Exception ex)
                {
                    return ALSolutionCommon.PrepareErrorXML(ex.Message);
                }
            }
            else
            {
                OutputXml = "<SearchCollection><Search></Search></SearchCollection>";
            }

            return null;
        }

        /// <summary>
        /// Web Method for getting all collections for selected section
        /// </summary>
        /// <param name="Input">SectionID,SectionName/SectionPath</param>
        /// <param name="InputType">Tells whether the input id sectionid or sectionpath</param>
        /// <param name="OutputXml">returns the Assets of the selected section as the Output xml</param>
        /// <returns>error message in case if exception</returns>
        public string GetSectionCollections(string Input, AssetList_InputType InputType, ref string OutputXml)
        {
            // Fetches a section's collections, by section ID or path through the search service or
            // built locally from a comma-separated collection ID list. Returns null or error XML,
            // with the result in OutputXml.
            string str_SearchServiceWSURL = null;
            XmlDocument xmldoc_SearchConfiguration = new XmlDocument();
            XmlDocument xmldoc_OutputXml = new XmlDocument();
            XmlNode xmlnode_Configuration = null;
            StringBuilder SearchInputXml = new StringBuilder();
            StringBuilder SessionInfo = null;
            string str_SectionConfigPath = "";
            string SectionConfig_NodeXML = null;

            SessionInfo = new StringBuilder(1000);

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            try
            {
                if (!string.IsNullOrEmpty(Input))
                {
                    switch (InputType)
                    {
                        // If Section ID is given as an input. The we will prefer to get the 
                        // collection details base on section id. but this is bit less performance.
                        //
                        case AssetList_InputType.SECTIONID:
                            {
                                // Get the whole search web service URL.
                                str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                                if ((str_SearchServiceWSURL != null) && (str_SearchServiceWSURL != ""))
                                {
                                    // Set the web service url.
                                    ObjSearchService.Url = str_SearchServiceWSURL;

                                    // Opens the SEARCHCOLLECTION with the session info. Only the
                                    // collection query and, if not cached, the section
                                    // configuration query follow, so no assets are requested.
                                    SessionInfo.AppendFormat("<SEARCHCOLLECTION>{0}", GetSessionInfoNode());

                                    str_SectionConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                                    xmldoc_SearchConfiguration.Load(str_SectionConfigPath);
                                    xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Collection']/SEARCH");
                                    if (xmlnode_Configuration != null)
                                    {
                                        SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                        // SECTIONID tells PrepareNSearchXML that Input is an ID.
                                        // The collection query is prepared with the false flag, as
                                        // in the combined method.
                                        PrepareNSearchXML("SECTIONID", Input, false, ref SectionConfig_NodeXML);
                                        SessionInfo.Append(SectionConfig_NodeXML);
                                    }

                                    // Get the section configuration search node
                                    string str_SectionCongigTempFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                    // The configuration query is skipped once GetSectionContents
                                    // has cached the configuration for this Input in the session
                                    // temp folder.
                                    if (!File.Exists(str_SectionCongigTempFilePath))
                                    {
                                        xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Configuration']/SEARCH");
                                        if (xmlnode_Configuration != null)
                                        {
                                            SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                            PrepareNSearchXML("SECTIONID", Input, false, ref SectionConfig_NodeXML);
                                            SessionInfo.Append(SectionConfig_NodeXML);
                                        }
                                    }

                                    SessionInfo.Append("</SEARCHCOLLECTION>");

                                    if (!string.IsNullOrEmpty(SessionInfo.ToString()))
                                    {
                                        ErrorXML = ObjSearchService.GetHierarchialDataEx(SessionInfo.ToString(), ref OutputXml);
                                    }

                                    // Only a non-empty error string returns early; an empty string
                                    // is treated as success.
                                    if (!string.IsNullOrEmpty(ErrorXML))
                                        return ErrorXML;
                                }
                                else
                                    ErrorXML = ALSolutionCommon.PrepareErrorXML("Searchebservice not found.");
                            }
                            break;

                        // Same request as the SECTIONID case with the PATH key. This case has its
                        // own try, so its failures return error XML directly rather than through
                        // the outer catch.
                        case AssetList_InputType.SECTIONPATH:
                            {
                                try
                                {
                                    // Get the whole search web service URL.
                                    str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");
                                    if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                                    {
                                        // Set the web service url.
                                        ObjSearchService.Url = str_SearchServiceWSURL;

                                        SessionInfo.AppendFormat("<SEARCHCOLLECTION>{0}", GetSessionInfoNode());

                                        str_SectionConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                                        xmldoc_SearchConfiguration.Load(str_SectionConfigPath);
                                        xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Collection']/SEARCH");

                                        if (xmlnode_Configuration != null)
                                        {
                                            SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                            PrepareNSearchXML("PATH", Input, false, ref SectionConfig_NodeXML);
                                            SessionInfo.Append(SectionConfig_NodeXML);
                                        }

                                        // Get the section configuration search node
                                        string str_SectionCongigTempFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                        if (!File.Exists(str_SectionCongigTempFilePath))
                                        {
                                            xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Section_Configuration']/SEARCH");
                                            if (xmlnode_Configuration != null)
                                            {
                                                SectionConfig_NodeXML = xmlnode_Configuration.OuterXml;
                                                PrepareNSearchXML("PATH", Input, false, ref SectionConfig_NodeXML);
                                                SessionInfo.Append(SectionConfig_NodeXML);
                                            }
                                        }

                                        SessionInfo.Append("</SEARCHCOLLECTION>");

                                        if (!string.IsNullOrEmpty(SessionInfo.ToString()))
                                        {
                                            ErrorXML = ObjSearchService.GetHierarchialDataEx(SessionInfo.ToString(), ref OutputXml);
                                        }

                                        if (!string.IsNullOrEmpty(ErrorXML))
                                            return ErrorXML;
                                    }
                                    else
                                        ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebservice not found.");
                                }
                                catch (Exception ex)
                                {
                                    return ALSolutionCommon.PrepareErrorXML(ex.Message);
                                }
                            }
                            break;

                        // Collection IDs need no service call. They become COLLECTION elements
                        // under SEARCHOUTPUTXML/COLLECTIONCOLLECTION, the path GetSectionContents
                        // extracts for collection lists. Example: "7,,8" gives two COLLECTION
                        // entries, 7 and 8.
                        case AssetList_InputType.COLLECTIONIDLIST:
                            {
                                try
                                {
                                    // The input is a comma separated string of collection ids. This should be included in <COLLECTION/> nodes.
                                    // First will replace all ',' characters to '<COLLECTIONID></COLLECTIONID>' format in the given input xml.
                                    char[] idCols = null;
                                    string[] columns = null;
                                    string strSep = null;

                                    strSep = ",";
                                    idCols = strSep.ToCharArray();

                                    columns = null;
                                    columns = Input.Split(idCols);
                                    SearchInputXml.Append("<SEARCHOUTPUTXML><COLLECTIONCOLLECTION>");
                                    foreach (string strEachCollection in columns)
                                    {
                                        if (!string.IsNullOrEmpty(strEachCollection))
                                        {
                                            SearchInputXml.Append("<COLLECTION><COLLECTIONID>");
                                            SearchInputXml.Append(strEachCollection);
                                            SearchInputXml.Append("</COLLECTIONID></COLLECTION>");
                                        }
                                    }
                                    SearchInputXml.Append("</COLLECTIONCOLLECTION></SEARCHOUTPUTXML>");
                                    OutputXml = SearchInputXml.ToString();
                                }
                                catch (Exception exList)
                                {
                                    // Returns the bare exception message rather than error XML.
                                    return exList.Message;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Empty Input gives the same placeholder as the asset methods, with no error.
                    OutputXml = "<SearchCollection><Search></Search></SearchCollection>";
                }
            }
            catch (Exception exOuter)
            {
                return ALSolutionCommon.PrepareErrorXML(exOuter.Message);
            }
            // Returns the ErrorXML field, which this method sets only on service or URL errors and
            // never clears.
            return ErrorXML;
        }
        /// <summary>
        /// Fetches the content named by contentType through one of the three getters, caches the
        /// section configuration they return, and writes the extracted list as a SEARCHOUTPUTXML
        /// file to OutputXmlPathForSectionContent. Returns null on success or the getter's error;
        /// nothing is written when the getter output is empty.
        /// </summary>
        public string GetSectionContents(string Input, AssetList_InputType InputType, string OutputXmlPathForSectionContent, AssetList_ContentType contentType)
        {
            string str_AssetOutputXml = null;
            XmlDocument xmldoc_SectionAssetOutput = new XmlDocument();
            XmlDocument xmldoc_AssetListConfigurationXML = new XmlDocument();
            XmlDocument xmldoc_AssetAttributesToDisplayXML = new XmlDocument();
            string SectionCongigFilePath = null;
            // The shared field is cleared first because GetSectionAssets and GetSectionCollections
            // return that field on success without clearing it themselves.
            ErrorXML = null;

            string SectionConfigOutputXml = "";
            StringBuilder outputstringbuilder = new StringBuilder();

            // contentType values other than the three handled write nothing and return null.
            switch (contentType)
            {
                case AssetList_ContentType.ASSETLIST:
                    {
                        ErrorXML = null;
                        // Any non-null value from the getter, even an empty string, is returned as
                        // the error.
                        ErrorXML = GetSectionAssets(Input, InputType, ref str_AssetOutputXml);

                        if (ErrorXML != null)
                            return ErrorXML;

                        if (!string.IsNullOrEmpty(str_AssetOutputXml))
                        {
                            // The getter's output is parsed once and queried twice: first for the
                            // section's stored configuration, then for the content list.
                            XPathDocument Assetdoc = new XPathDocument(new StringReader(str_AssetOutputXml));
                            XPathNavigator AssetdocNav = Assetdoc.CreateNavigator();
                            XPathNavigator docNode_Section = null;

                            // CONFIGURATIONXML is present only when the getter included the
                            // configuration query, that is, when the cache file did not exist yet.
                            // Its inner XML is saved under the same name the getters test, so
                            // later calls for this Input in this session leave that query out.
                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/CONFIGURATIONXML");
                            if (docNode_Section != null)
                            {
                                string str_ConfigurationXML = docNode_Section.InnerXml;
                                if (!string.IsNullOrEmpty(str_ConfigurationXML))
                                {
                                    SectionCongigFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                    // Creates the session temp folder if needed, so the first
                                    // cache write of a session does not fail; an existing folder
                                    // is left as is.
                                    Directory.CreateDirectory(Path.GetDirectoryName(SectionCongigFilePath));
                                    System.IO.File.WriteAllText(SectionCongigFilePath, str_ConfigurationXML);
                                }
                            }

                            // Only the first DIGITALASSETCOLLECTION under SEARCHOUTPUTXML is kept
                            // and rewrapped. The section and configuration parts of the reply are
                            // dropped from the file.
                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION");
                            if (docNode_Section != null)
                            {
                                outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML>");
                                outputstringbuilder.AppendFormat("{0}</SEARCHOUTPUTXML>", docNode_Section.OuterXml);

                                System.IO.File.WriteAllText(OutputXmlPathForSectionContent, outputstringbuilder.ToString());
                            }
                            else
                            {
                                // When no asset collection exists, the file still gets an empty
                                // SEARCHOUTPUTXML, so a reader finds a well-formed document.
                                outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML></SEARCHOUTPUTXML>");

                                System.IO.File.WriteAllText(OutputXmlPathForSectionContent, outputstringbuilder.ToString());
                            }
                        }
                    }
                    break;
                // Same flow as ASSETLIST, keeping COLLECTIONCOLLECTION instead of the asset
                // collection.
                case AssetList_ContentType.COLLECTIONLIST:
                    {
                        ErrorXML = null;
                        ErrorXML = GetSectionCollections(Input, InputType, ref str_AssetOutputXml);

                        if (ErrorXML != null)
                            return ErrorXML;

                        if (!string.IsNullOrEmpty(str_AssetOutputXml))
                        {
                            XPathDocument Assetdoc = new XPathDocument(new StringReader(str_AssetOutputXml));
                            XPathNavigator AssetdocNav = Assetdoc.CreateNavigator();
                            XPathNavigator docNode_Section = null;

                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/CONFIGURATIONXML");
                            if (docNode_Section != null)
                            {
                                string str_ConfigurationXML = docNode_Section.InnerXml;
                                if (!string.IsNullOrEmpty(str_ConfigurationXML))
                                {
                                    SectionCongigFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                    Directory.CreateDirectory(Path.GetDirectoryName(SectionCongigFilePath));
                                    System.IO.File.WriteAllText(SectionCongigFilePath, str_ConfigurationXML);
                                }
                            }

                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/COLLECTIONCOLLECTION");
                            if (docNode_Section != null)
                            {
                                outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML>");
                                outputstringbuilder.AppendFormat("{0}</SEARCHOUTPUTXML>", docNode_Section.OuterXml);

                                System.IO.File.WriteAllText(OutputXmlPathForSectionContent, outputstringbuilder.ToString());
                            }
                            else
                            {
                                outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML></SEARCHOUTPUTXML>");

                                System.IO.File.WriteAllText(OutputXmlPathForSectionContent, outputstringbuilder.ToString());
                            }
                        }
                    }
                    break;
                // Combined case. The file contains the collection list followed by the asset list,
                // each included only if present in the reply.
                case AssetList_ContentType.ASSETPLUSCOLLECTIONLIST:
                    {
                        ErrorXML = null;
                        ErrorXML = GetSectionAssetsCollection(Input, InputType, ref str_AssetOutputXml);

                        if (ErrorXML != null)
                            return ErrorXML;

                        if (!string.IsNullOrEmpty(str_AssetOutputXml))
                        {
                            XPathDocument Assetdoc = new XPathDocument(new StringReader(str_AssetOutputXml));
                            XPathNavigator AssetdocNav = Assetdoc.CreateNavigator();
                            XPathNavigator docNode_Section = null;

                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/CONFIGURATIONXML");
                            if (docNode_Section != null)
                            {
                                string str_ConfigurationXML = docNode_Section.InnerXml;
                                if (!string.IsNullOrEmpty(str_ConfigurationXML))
                                {
                                    SectionCongigFilePath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + Input + "_SectionConfiguration.xml";
                                    Directory.CreateDirectory(Path.GetDirectoryName(SectionCongigFilePath));
                                    System.IO.File.WriteAllText(SectionCongigFilePath, str_ConfigurationXML);
                                }
                            }

                            // Collections are written before assets. If neither is found, the file
                            // holds an empty SEARCHOUTPUTXML.
                            outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML>");

                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/COLLECTIONCOLLECTION");
                            if (docNode_Section != null)
                            {
                                outputstringbuilder.Append(docNode_Section.OuterXml);
                            }
                            docNode_Section = AssetdocNav.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION");
                            if (docNode_Section != null)
                            {
                                outputstringbuilder.Append(docNode_Section.OuterXml);
                            }
                            outputstringbuilder.Append("</SEARCHOUTPUTXML>");

                            System.IO.File.WriteAllText(OutputXmlPathForSectionContent, outputstringbuilder.ToString());
                        }
                    }
                    break;
            }

            return null;
        }
        /// <summary>
        /// Sorts an XML list with an XSLT taken from the asset list configuration. The OPTION whose
        /// Value equals SelectedOption supplies the stylesheet, SelectedOrder reaches it through an
        /// extension object, and the result is written to OutputXmlPath. Nothing is caught here, so
        /// a missing option, bad stylesheet or unwritable path reaches the caller.
        /// </summary>
        public void SortSectionContents(string InputXml, string SelectedOption, string SelectedOrder, string OutputXmlPath)
        {
            SortArgumentList sortingArgList = new SortArgumentList();
            XmlDocument xmldoc_AssetListConfiguration = new XmlDocument();
            XsltArgumentList xsltArgList = new XsltArgumentList();
            XmlNode xmlnode_Configuration = null;
            string AssetListConfigurationXMLPath = "";
            XmlReader xr = null;
            Stream ssInputStream = null;
            Stream strXSLTStream = null;
            XslCompiledTransform objxsl = new XslCompiledTransform();

            sortingArgList.SortOrder = SelectedOrder;
            // The stylesheet can call members of this SortArgumentList through the urn:AssetWidget
            // namespace. Only SortOrder is set on it.
            xsltArgList.AddExtensionObject("urn:AssetWidget", sortingArgList);

            // Load the asset list configuration of the asset list widget
            AssetListConfigurationXMLPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, null, "DAM_AssetListWidget", "AssetlistConfiguration");
            // The asset list configuration is located with a null solution name and the fixed
            // widget name DAM_AssetListWidget, not the WidgetName field.
            xmldoc_AssetListConfiguration.Load(AssetListConfigurationXMLPath);
            // SelectedOption is inserted into the XPath as given. Example: option NAME selects
            // OPTION[@Value='NAME']/XSLTNODE. When nothing matches, the next line throws on the
            // null node.
            xmlnode_Configuration = xmldoc_AssetListConfiguration.SelectSingleNode("ASSETLISTCONFIGURATION/SORTON/SORTONVALUES/OPTION[@Value='" + SelectedOption + "']/XSLTNODE");

            // The XSLTNODE's inner XML is the stylesheet itself. It is re-read through a UTF-8
            // stream so XslCompiledTransform can load it from a reader.
            strXSLTStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlnode_Configuration.InnerXml));
            xr = new XmlTextReader(strXSLTStream);

            objxsl.Load(xr);
            xr = null;

            // The input is parsed into an XPathDocument, the read-only store the transform
            // navigates.
            ssInputStream = new MemoryStream(Encoding.UTF8.GetBytes(InputXml));
            xr = new XmlTextReader(ssInputStream);

            XPathDocument document = new XPathDocument(xr);
            XPathNavigator nav = document.CreateNavigator();

            MemoryStream ms = new MemoryStream();
            // The writer creates or overwrites the output file in UTF-8.
            XmlTextWriter writer = new XmlTextWriter(OutputXmlPath, System.Text.Encoding.UTF8);

            try
            {
                objxsl.Transform(nav, xsltArgList, writer);
            }
            finally
            {
                // Closing in finally releases the output file even when the transform throws.
                writer.Close();
            }

        }

        #region Helper methods
        /// <summary>
        /// Get the session info node for web methods
        /// </summary>
        /// <returns>returns session info node</returns>
        private string GetSessionInfoNode()
        {
            // Example: tenant T1, language en, user u7 and session s9 give <SESSIONINFO
            // TenantName="T1" Language="en" UserID="u7" SessionID="s9" />, with the values
            // concatenated as given. The request builders place this node first inside
            // SEARCHCOLLECTION, SEARCH or INPUTXML.
            return "<SESSIONINFO TenantName=\"" + TenantName +
                "\" Language=\"" + CurrentLanguage +
                "\" UserID=\"" + UserID +
                "\" SessionID=\"" + SessionID + "\" />";
        }

        #endregion Helper methods
        #region Lock Unlock
        /// <summary>
        /// Forwards InputXml to the DAM service Lock call and returns its result. A missing service
        /// URL gives error XML, and any exception is returned as error XML rather than thrown.
        /// FreezeAssets, UnfreezeAssets and UnlockAssets follow the same steps with a different
        /// service call.
        /// </summary>
        public string LockAssets(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();
            // The shared field is cleared first, so the final return reports only this call's
            // outcome.
            ErrorXML = null;

            try
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                // The request header and then the URL are set on the new proxy before the remote
                // call is made.
                alDAMHeader = GetRequestHeader();
                ObjDamService.ALServiceHeaderValue = alDAMHeader;
                ObjALSolutionCommon = new ALSolutionCommon();
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    // Set the ALDAM webservice URL address
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // Call the ALDAM Webservice method - Lock
                    ErrorXML = ObjDamService.Lock(InputXml);

                    // Both branches return the same value; a null result means the service
                    // reported no error.
                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
        #endregion Lock Unlock

        #region Simple Search

        /// <summary>
        /// Produces a search result file at OutputXmlPath. InputType picks one of three ways:
        /// copying an existing result, running a search described by configuration XML, or running
        /// a text search with sorting and optional search within result. Returns null, the
        /// ExecuteSearch error of the configuration path, or an ERRORCOLLECTION of errors gathered
        /// on the text path; exceptions become error XML.
        /// </summary>
        public string GetSectionContentsForSearchResult(string Input, SEARCHRESULT_ASSETLIST_InputType InputType, string OutputXmlPath, AssetList_ContentType contentType)
        {
            string str_SearchWSURL = null;
            string str_ResponseOutput = null;
            string str_ExecuteSearchErrXML = null;

            string str_SortOrder = null;
            string str_SortColumn = null;
            XmlNode xmlnode_Configuration = null;

            XmlDocument xmldoc_SimpleSearchConfiguration = new XmlDocument();
            XmlDocument xmldoc_SearchConfiguration = new XmlDocument();
            StringBuilder ExecuteSearchInputXml = new StringBuilder();
            StringBuilder ErrorMessageXml = new StringBuilder();
            StringBuilder SearchInputXml = null;

            bool IsSearchForCollection = true;
            bool IsSearchForAssets = true;

            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XPathNavigator xpathNode_RelatedAssetList = null;
            XPathNavigator xpathNode_RelatedCollectionList = null;
            // Default service options for the text search, asking the service to drop duplicate
            // nodes. A non-empty SearchConfigurationXML replaces it.
            const string Str_ExecuteSearchConfigNode = "<SEARCHCONFIGURATION><REMOVEDUPLICATENODES>TRUE</REMOVEDUPLICATENODES></SEARCHCONFIGURATION>";

            string str_OutputFile = null;

            SearchInputXml = new StringBuilder();

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            // Fresh helpers replace those left by earlier calls. PrepareSimpleSearchInputXmlEx
            // reuses the ObjSearchConfiguration set here instead of creating its own.
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);

            try
            {
                ExecuteSearchInputXml.Remove(0, ExecuteSearchInputXml.Length);
                if (!string.IsNullOrEmpty(SearchConfigurationXML))
                {
                    ExecuteSearchInputXml.Append(SearchConfigurationXML);
                }
                else
                {
                    ExecuteSearchInputXml.Append(Str_ExecuteSearchConfigNode);
                }
                switch (InputType)
                {
                    // The caller already holds a result. Input is written unchanged to the output
                    // file; empty Input writes nothing and returns null.
                    case SEARCHRESULT_ASSETLIST_InputType.OUTPUTFILE: // If it is of the form of Output file with the result for simple search
                        if (!string.IsNullOrEmpty(Input))
                        {
                            File.WriteAllText(OutputXmlPath, Input);
                        }
                        break;
                    // Input is configuration XML. If its root is a Configuration element, it is
                    // expanded into a search document; otherwise Input is sent to ExecuteSearch as
                    // it is.
                    case SEARCHRESULT_ASSETLIST_InputType.OUTPUTXML: // If it is of the form of a search configuration xml
                        // LoadXml throws on malformed input, which the outer catch returns as
                        // error XML. The document was just constructed, so the null check after it
                        // always passes.
                        xmldoc_SimpleSearchConfiguration.LoadXml(Input);
                        if (xmldoc_SimpleSearchConfiguration != null)
                        {
                            xmlnode_Configuration = xmldoc_SimpleSearchConfiguration.SelectSingleNode("Configuration");
                            if (xmlnode_Configuration != null)
                            {
                                ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmldoc_SearchConfiguration);
                                // Input is replaced by the prepared search document, so
                                // ExecuteSearch sends that instead of the original configuration.
                                Input = xmldoc_SearchConfiguration.OuterXml;
                            }
                        }
                        ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                        ObjDamService.ALServiceHeaderValue = GetRequestHeader();

                        str_SearchWSURL = GetWebServiceURL("ALDAMWS");

                        if (!string.IsNullOrEmpty(str_SearchWSURL))
                        {
                            // Set the search web service URL
                            ObjDamService.Url = str_SearchWSURL;
                            // Each ExecuteSearch call in this method first sets the proxy timeout
                            // from GetWebServiceTimeout.
                            ObjDamService.Timeout = GetWebServiceTimeout();
                            // On this path the ExecuteSearchConfigNode field, not the local
                            // default, is the second argument.
                            str_ExecuteSearchErrXML = ObjDamService.ExecuteSearch(Input, ExecuteSearchConfigNode, ref str_ResponseOutput);
                        }
                        else
                        {
                            str_ExecuteSearchErrXML = ALSolutionCommon.PrepareErrorXML("Search webservice not found.");
                        }

                        // Any non-null result, even an empty string, counts as an error. The file
                        // then gets an empty SEARCHCOLLECTION so a reader still finds a document,
                        // and the error is returned at the end.
                        if (str_ExecuteSearchErrXML == null)
                        {
                            File.WriteAllText(OutputXmlPath, str_ResponseOutput);
                        }
                        else
                        {
                            File.WriteAllText(OutputXmlPath, "<SEARCHCOLLECTION></SEARCHCOLLECTION>");
                        }
                        break;
                    // Text search with Input as the search string. Steps: load
                    // NSearchConfiguration, resolve sort settings, build the request with
                    // PrepareSimpleSearchInputXmlEx, execute it, sort each returned list, then
                    // write the combined output file.
                    case SEARCHRESULT_ASSETLIST_InputType.INPUTTEXT:// If it is of the form of input text for simple search
                        // Stored before the request is prepared, because
                        // GetSearchwithinResultsAttribs reads this field to join it with the
                        // previous search string.
                        str_SearchString = Input;
                        // Get the search configuration node for search section assets.
                        string str_SearchConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
                        xmldoc_SearchConfiguration.Load(str_SearchConfigPath);

                        // Empty sort settings fall back to NAME ascending. Example: an empty
                        // column with order DESC gives NAME DESC.
                        if (!string.IsNullOrEmpty(sortSortArgumentList.SortColumn))
                        {
                            str_SortColumn = sortSortArgumentList.SortColumn;
                        }
                        else
                        {
                            str_SortColumn = "NAME";
                        }
                        if (!string.IsNullOrEmpty(sortSortArgumentList.SortOrder))
                        {
                            str_SortOrder = sortSortArgumentList.SortOrder;
                        }
                        else
                        {
                            str_SortOrder = "ASC";
                        }

                        // ASSETLIST turns off the collection search and COLLECTIONLIST the asset
                        // search. ASSETPLUSCOLLECTIONLIST and any other value leave both on.
                        switch (contentType)
                        {
                            case AssetList_ContentType.ASSETLIST:
                                IsSearchForCollection = false;
                                break;
                            case AssetList_ContentType.COLLECTIONLIST:
                                IsSearchForAssets = false;
                                break;
                        }

                        // The flags are passed by value, so the preparer's changes based on the
                        // previous result do not reach the check below. SearchInputXml receives
                        // the SEARCHCOLLECTION request.
                        PrepareSimpleSearchInputXmlEx(ref xmldoc_SearchConfiguration, str_SearchString, IsSearchForCollection, IsSearchForAssets, str_SortOrder, str_SortColumn, ref SearchInputXml);

                        ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                        ObjDamService.ALServiceHeaderValue = GetRequestHeader();

                        str_SearchWSURL = GetWebServiceURL("ALDAMWS");
                        // The search runs when ExecuteFirstSimpleSearch is set or either flag, as
                        // set by this method, is still true. Otherwise only an error entry is
                        // recorded, and the output file is still written below.
                        if (ExecuteFirstSimpleSearch || IsSearchForCollection || IsSearchForAssets)
                        {
                            if (!string.IsNullOrEmpty(str_SearchWSURL))
                            {
                                // Set the search web service URL
                                ObjDamService.Url = str_SearchWSURL;

                                ObjDamService.Timeout = GetWebServiceTimeout(); 
                                // SearchInputXml carries the prepared queries and
                                // ExecuteSearchInputXml the service options; the reply lands in
                                // str_ResponseOutput.
                                str_ExecuteSearchErrXML = ObjDamService.ExecuteSearch(SearchInputXml.ToString(), ExecuteSearchInputXml.ToString(), ref str_ResponseOutput);
                                if (!string.IsNullOrEmpty(str_ExecuteSearchErrXML))
                                {
                                    // Errors on this path are collected as ERROR elements instead
                                    // of being returned, so the output file is still written and
                                    // the collection is returned at the end.
                                    ErrorMessageXml.AppendFormat("<ERROR>{0}</ERROR>", str_ExecuteSearchErrXML);
                                }
                            }
                            else
                            {
                                ErrorMessageXml.Append("<ERROR>Search webservice not found.</ERROR>");
                            }
                        }
                        else
                        {
                            ErrorMessageXml.AppendFormat("<ERROR>Unable to prepare Input XML for Search.</ERROR>");
                        }

                        // The output is SEARCHOUTPUTXML holding the sorted asset list, then the
                        // sorted collection list, then the optional LASTSEARCH block.
                        StringBuilder outputstringbuilder = new StringBuilder("<SEARCHOUTPUTXML>");
                        if (!string.IsNullOrEmpty(str_ResponseOutput))
                        {
                            xpathDoc = new XPathDocument(new StringReader(str_ResponseOutput));
                            xpathNav = xpathDoc.CreateNavigator();

                            // Select differnt nodes
                            xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("//DIGITALASSETCOLLECTION");
                            // The descendant searches take only the first asset list and the first
                            // collection list found anywhere in the reply.
                            xpathNode_RelatedCollectionList = xpathNav.SelectSingleNode("//COLLECTIONCOLLECTION");

                            // Lists with empty inner XML are skipped, so an empty collection
                            // element from the service does not reach the output.
                            if (xpathNode_RelatedAssetList != null && !string.IsNullOrEmpty(xpathNode_RelatedAssetList.InnerXml))
                            {                                
                                // Assets are sorted by the chosen column, order and data type.
                                // SortSearchResults fills str_OutputFile with the sorted XML,
                                // which is appended even when an error was recorded; a null value
                                // adds nothing.
                                str_ExecuteSearchErrXML = SortSearchResults(xpathNode_RelatedAssetList.OuterXml, str_SortColumn, str_SortOrder, sortSortArgumentList.SortDataType, ref str_OutputFile);
                                if (!string.IsNullOrEmpty(str_ExecuteSearchErrXML))
                                {
                                    ErrorMessageXml.AppendFormat("<ERROR>{0}</ERROR>", str_ExecuteSearchErrXML);
                                }

                                outputstringbuilder.Append(str_OutputFile);
                            }

                            if (xpathNode_RelatedCollectionList != null && !string.IsNullOrEmpty(xpathNode_RelatedCollectionList.InnerXml))
                            {
                                // Cleared so that a collection sort failing before it sets its
                                // output does not append the sorted asset list a second time.
                                str_OutputFile = null;
                                // Collections always sort by NAME as TEXT, whatever column was
                                // chosen for assets; only the order is shared.
                                str_ExecuteSearchErrXML = SortSearchResults(xpathNode_RelatedCollectionList.OuterXml, "NAME", str_SortOrder, "TEXT", ref str_OutputFile);
                                if (!string.IsNullOrEmpty(str_ExecuteSearchErrXML))
                                {
                                    ErrorMessageXml.AppendFormat("<ERROR>{0}</ERROR>", str_ExecuteSearchErrXML);
                                }

                                outputstringbuilder.Append(str_OutputFile);
                            }
                        }

                        // With search within result, the output records the joined previous string
                        // and the current Input. The next refinement reads PREVSEARCHSTRING back
                        // through GetSearchwithinResultsAttribs.
                        if (IsSearchWithinResult)
                        {
                            outputstringbuilder.AppendFormat("<LASTSEARCH>");
                            if (!string.IsNullOrEmpty(str_PreviousSearchString))
                            {
                                outputstringbuilder.AppendFormat("<PREVSEARCHSTRING>{0}</PREVSEARCHSTRING>", ALSolutionCommon.TrimAndReplaceSpecialChars(str_PreviousSearchString));
                            }
                            if (!string.IsNullOrEmpty(Input))
                            {
                                outputstringbuilder.AppendFormat("<SEARCHSTRING>{0}</SEARCHSTRING>", ALSolutionCommon.TrimAndReplaceSpecialChars(Input));
                            }
                            outputstringbuilder.AppendFormat("</LASTSEARCH>");
                        }

                        outputstringbuilder.Append("</SEARCHOUTPUTXML>");
                        // The file is written even when errors were collected, holding whatever
                        // lists were sorted.
                        File.WriteAllText(OutputXmlPath, outputstringbuilder.ToString());

                        break;
                    default:
                        break;
                } //InputType Switch
            }
            catch (Exception ex)
            {
                // Return the error message.
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            // Any collected ERROR element makes the length exceed 1, so the collection is wrapped
            // in ERRORCOLLECTION and returned. Otherwise the value set by the chosen branch,
            // possibly null, is returned.
            if (ErrorMessageXml.Length > 1)
            {
                ErrorMessageXml.Insert(0, "<ERRORCOLLECTION>");
                ErrorMessageXml.Insert(ErrorMessageXml.Length, "</ERRORCOLLECTION>");
                str_ExecuteSearchErrXML = ErrorMessageXml.ToString();
            }
            return str_ExecuteSearchErrXML;
        }

        /// <summary>
        /// Builds an INPUTXML simple-search request from the ID-keyed Configuration nodes of
        /// SearchConfigurationDoc and appends it to SearchCollectionStr. Up to four SEARCH nodes
        /// are added, in the order assets, collections, section assets, section collections. Each
        /// is expanded by ObjSearchConfiguration.PrepareSearchInputXml and extended with default
        /// filters from the Application_SearchFilters file. SearchConfigurationDoc itself is
        /// modified: attributes, filter values and sort columns are written into it.
        /// </summary>
        public void PrepareSimpleSearchInputXml(ref XmlDocument SearchConfigurationDoc, string str_SearchString, bool IsSearchForCollection, bool IsSearchForDigitalAsset, string SortOrder, string SortColumn, ref StringBuilder SearchCollectionStr)
        {
            XmlDocument xmldoc_SearchConfiguration = null;
            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XmlNode xmlnode_Configuration = null;
            string str_digitalAssetIDList = null;
            string str_CollectionIDList = null;
            XmlNode xmlnode_Expression = null;
            StringBuilder strbuilder = null;
            StringBuilder Filepath = null;

            xmldoc_SearchConfiguration = new XmlDocument();
            strbuilder = new StringBuilder();

            // The helper is created only when no earlier call has set it, so this method also
            // works without a preceding search call.
            if (ObjSearchConfiguration == null)
            {
                ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            }
           
            // The caller's builder is appended to, not cleared. It ends with the closing
            // SEARCHCOLLECTION and INPUTXML tags.
            SearchCollectionStr.AppendFormat("<INPUTXML>{0}<SEARCHCOLLECTION>", GetSessionInfoNode());

            Filepath = new StringBuilder(20);
            // Tenant-level default filters. When the file is missing, xpathNav stays null and no
            // defaults are merged.
            Filepath.Append(ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "Application_SearchFilters"));
            
            if (File.Exists(Filepath.ToString()))
            {
                xpathDoc = new XPathDocument(Filepath.ToString());
                xpathNav = xpathDoc.CreateNavigator();
            }

            // For search within result, the previous result supplies comma-separated asset and
            // collection IDs. On a refinement, rather than a first search, a kind whose list is
            // empty is not searched.
            if (IsSearchWithinResult)
            {
                GetSearchwithinResultsAttribs(ref str_digitalAssetIDList, ref str_CollectionIDList);
                if (!ExecuteFirstSimpleSearch)
                {
                    if (string.IsNullOrEmpty(str_digitalAssetIDList))
                    {
                        //Do not search for Digital Assets. 
                        //if it is not first time simple search and if there is no asset list in last search result.
                        IsSearchForDigitalAsset = false;
                    }
                    if (string.IsNullOrEmpty(str_CollectionIDList))
                    {
                        //Do not search for Collections.
                        //if it is not first time simple search and if there is no collection list in last search result.
                        IsSearchForCollection = false;
                    }
                }
            }
            // With no search text and no previous IDs there is nothing to match, so that kind is
            // dropped. Example: empty text on a first search disables both kinds, and only the
            // opening and closing tags are produced.
            if (string.IsNullOrEmpty(str_SearchString) && string.IsNullOrEmpty(str_digitalAssetIDList))
            {
                //Do not search for Digital Assets. 
                //when there is no search string and no asset ID list in previous search result.
                IsSearchForDigitalAsset = false;

            }
            if (string.IsNullOrEmpty(str_SearchString) && string.IsNullOrEmpty(str_CollectionIDList))
            {
                //Do not search for Collections. 
                //when there is no search string and no collection ID list in previous search result.
                IsSearchForCollection = false;
            }

            if (IsSearchForDigitalAsset)
            {
                // Get the Get_DigitalAssets_BySimpleSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("//Configuration[@ID='Get_DigitalAssets_BySimpleSearch']");
                if (xmlnode_Configuration != null)
                {
                    XmlNode xmlnode_TargetEntity = xmlnode_Configuration.SelectSingleNode("SearchTarget[@ObjectName='DIGITALASSET']");
                    // Sort column and order are written onto the asset target as attributes before
                    // expansion.
                    if (xmlnode_TargetEntity != null)
                    {
                        ((XmlElement)xmlnode_TargetEntity).SetAttribute("SortColumn", SortColumn);
                        ((XmlElement)xmlnode_TargetEntity).SetAttribute("SortOrder", SortOrder);

                        if (!string.IsNullOrEmpty(str_SearchString))
                        {
                            // The search text becomes a SearchString attribute on the target;
                            // SetNamedItem replaces an existing one of that name. Empty text adds
                            // none.
                            XmlNode newAttribute = SearchConfigurationDoc.CreateNode(XmlNodeType.Attribute, "SearchString", "");
                            newAttribute.Value = str_SearchString;
                            xmlnode_TargetEntity.Attributes.SetNamedItem(newAttribute);
                        }

                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("SearchFilters/TargetObject[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                        xmlnode_Expression = xmlnode_TargetEntity.SelectSingleNode(strbuilder.ToString());
                        // The configured ID filter value is overwritten only for search within
                        // result with a non-empty list; otherwise it stays as configured.
                        if (xmlnode_Expression != null && IsSearchWithinResult && !string.IsNullOrEmpty(str_digitalAssetIDList))
                        {
                            //Set The list of Digital Assets it in the input xml for simple search.
                            xmlnode_Expression.InnerText = str_digitalAssetIDList;
                        }

                        //Prepare SearchField node
                        XmlNode xmlnode_SearchFields = xmlnode_Configuration.SelectSingleNode("SearchFields/TargetObject[@ObjectName='DIGITALASSET']");
                        // The sort column is added to the asset SearchFields when no Column of
                        // that name exists. An existing Column is left alone.
                        if (xmlnode_SearchFields != null)
                        {
                            strbuilder.Remove(0, strbuilder.Length);
                            strbuilder.AppendFormat("Column[@Name='{0}']", SortColumn);
                            XmlNode xmlnode_columnname = xmlnode_SearchFields.SelectSingleNode(strbuilder.ToString());
                            if (xmlnode_columnname == null)
                            {
                                xmlnode_columnname = SearchConfigurationDoc.CreateElement("Column");
                                ((XmlElement)xmlnode_columnname).SetAttribute("Name", SortColumn);
                                xmlnode_SearchFields.AppendChild(xmlnode_columnname);
                            }
                        }

                    }
                    // Set the search configuration XML
                    ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmldoc_SearchConfiguration);

                    // When the defaults file has a FILTERLIST for this target, its filters are
                    // appended after those in the first FILTERLIST of the prepared search. The
                    // prepared search must contain a FILTERLIST, or the selection throws.
                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST") != null)
                    {
                        xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml = xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST").InnerXml; 
                    }

                    // Append the search node for DigitalAsset search
                    SearchCollectionStr.Append(xmldoc_SearchConfiguration.SelectSingleNode("//SEARCHCOLLECTION/SEARCH").OuterXml);
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForCollection)
            {
                // Create the new XMLDoc
                xmldoc_SearchConfiguration = new XmlDocument();

                // Get the Get_Collection_BySimpeSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("//Configuration[@ID='Get_Collection_BySimpeSearch']");
                // Each kind is expanded into a fresh document, so the //SEARCHCOLLECTION/SEARCH
                // selection finds only this kind's SEARCH and not an earlier one.
                if (xmlnode_Configuration != null)
                {
                    XmlNode xmlnode_TargetEntity = xmlnode_Configuration.SelectSingleNode("SearchTarget[@ObjectName='COLLECTION']");
                    if (xmlnode_TargetEntity != null)
                    {
                        // Collections get the search text and ID filter, but no sort attributes or
                        // extra columns.
                        if (!string.IsNullOrEmpty(str_SearchString))
                        {
                            XmlNode newAttribute = SearchConfigurationDoc.CreateNode(XmlNodeType.Attribute, "SearchString", "");
                            newAttribute.Value = str_SearchString;
                            xmlnode_TargetEntity.Attributes.SetNamedItem(newAttribute);
                        }

                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("SearchFilters/TargetObject[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                        xmlnode_Expression = xmlnode_TargetEntity.SelectSingleNode(strbuilder.ToString());

                        // The collection ID list replaces the configured value only on search
                        // within result with a non-empty list.
                        if (xmlnode_Expression != null && IsSearchWithinResult && !string.IsNullOrEmpty(str_CollectionIDList))
                        {
                            //Set The list of Collection Ids existing already in last simple search result (search within result).
                            xmlnode_Expression.InnerText = str_CollectionIDList;
                        }

                    }
                    // Set the search configuration XML
                    ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmldoc_SearchConfiguration);
                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST") != null)
                    {                    
                        xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml = xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST").InnerXml;
                    }
                    // Append the search node for Collection search
                    SearchCollectionStr.Append(xmldoc_SearchConfiguration.SelectSingleNode("//SEARCHCOLLECTION/SEARCH").OuterXml);
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForDigitalAsset)
            {
                // Create the new XMLDoc
                xmldoc_SearchConfiguration = new XmlDocument();

                // Get the Get_SectionDigitalAssetsBySimpleSearch search node
                //Get Digital Asset using Section..
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("//Configuration[@ID='Get_SectionDigitalAssetsBySimpleSearch']");
                // Assets reached through sections. The SECTION target's SearchString attribute is
                // set from str_SearchString without checking for empty text.
                if (xmlnode_Configuration != null)
                {
                    XmlNode xmlnode_TargetEntity = xmlnode_Configuration.SelectSingleNode("SearchTarget[@ObjectName='SECTION']");
                    if (xmlnode_TargetEntity != null)
                    {
                        XmlNode newAttribute = SearchConfigurationDoc.CreateNode(XmlNodeType.Attribute, "SearchString", "");
                        newAttribute.Value = str_SearchString;
                        xmlnode_TargetEntity.Attributes.SetNamedItem(newAttribute);
                    }

                    //Add Sorting
                    XmlNode xmlnode_SearchFields = xmlnode_Configuration.SelectSingleNode("SearchFields/RelatedEntities/RelatedEntity[@ObjectName='DIGITALASSET']");
                    // The sort column is added under the related DIGITALASSET entity of
                    // SearchFields when missing.
                    if (xmlnode_SearchFields != null)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.AppendFormat("Column[@Name='{0}']", SortColumn);
                        XmlNode xmlnode_columnname = xmlnode_SearchFields.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_columnname == null)
                        {
                            xmlnode_columnname = SearchConfigurationDoc.CreateElement("Column");
                            ((XmlElement)xmlnode_columnname).SetAttribute("Name", SortColumn);
                            xmlnode_SearchFields.AppendChild(xmlnode_columnname);
                        }
                    }

                    strbuilder.Remove(0, strbuilder.Length);
                    strbuilder.Append("SearchFilters/RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                    // The filter path is read from the SECTION target found above, so this step
                    // needs that target to exist in the configuration.
                    xmlnode_Expression = xmlnode_TargetEntity.SelectSingleNode(strbuilder.ToString());

                    // The section-level asset filter gets the previous asset IDs only on search
                    // within result.
                    if (xmlnode_Expression != null && IsSearchWithinResult && !string.IsNullOrEmpty(str_digitalAssetIDList))
                    {
                        //Set The list of Descendent asset Ids existing already in last simple search result (search within result).
                        xmlnode_Expression.InnerText = str_digitalAssetIDList;
                    }

                    // Set the search configuration XML
                    ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmldoc_SearchConfiguration);
                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='SECTION']/RELATEDENTITY[@Name='DIGITALASSET']/FILTERLIST") != null)
                    {
                        xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml = xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='SECTION']/RELATEDENTITY[@Name='DIGITALASSET']/FILTERLIST").InnerXml;
                    }
                    // Append the search node for DigitalAsset search
                    SearchCollectionStr.Append(xmldoc_SearchConfiguration.SelectSingleNode("//SEARCHCOLLECTION/SEARCH").OuterXml);
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForCollection)
            {
                // Create the new XMLDoc
                xmldoc_SearchConfiguration = new XmlDocument();

                // Get the Get_SectionCollectionsBySimpleSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("//Configuration[@ID='Get_SectionCollectionsBySimpleSearch']");
                if (xmlnode_Configuration != null)
                {
                    // Collections reached through sections, with the same unconditional
                    // SearchString attribute as the section asset search.
                    XmlNode xmlnode_TargetEntity = xmlnode_Configuration.SelectSingleNode("SearchTarget[@ObjectName='SECTION']");
                    if (xmlnode_TargetEntity != null)
                    {
                        XmlNode newAttribute = SearchConfigurationDoc.CreateNode(XmlNodeType.Attribute, "SearchString", "");
                        newAttribute.Value = str_SearchString;
                        xmlnode_TargetEntity.Attributes.SetNamedItem(newAttribute);
                    }

                    strbuilder.Remove(0, strbuilder.Length);
                    strbuilder.Append("SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                    // Like the section asset search, this needs the SECTION target to exist.
                    xmlnode_Expression = xmlnode_TargetEntity.SelectSingleNode(strbuilder.ToString());

                    if (xmlnode_Expression != null && IsSearchWithinResult && !string.IsNullOrEmpty(str_CollectionIDList))
                    {
                        //Set The list of Descendent Collection Ids existing already in last simple search result (search within result).
                        xmlnode_Expression.InnerText = str_CollectionIDList;
                    }

                    // Set the search configuration XML
                    ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmldoc_SearchConfiguration);
                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='SECTION']/RELATEDENTITY[@Name='COLLECTION']/FILTERLIST") != null)
                    {
                        xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml = xmldoc_SearchConfiguration.SelectSingleNode("//FILTERLIST").InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetData']/TARGETENTITY[@Name='SECTION']/RELATEDENTITY[@Name='COLLECTION']/FILTERLIST").InnerXml;
                    }
                    // Append the search node for Collection search
                    SearchCollectionStr.Append(xmldoc_SearchConfiguration.SelectSingleNode("//SEARCHCOLLECTION/SEARCH").OuterXml);
                }
            }

            // The closing tags complete the request opened at the top, even when no SEARCH node
            // was added.
            SearchCollectionStr.Append("</SEARCHCOLLECTION>");
            SearchCollectionStr.Append("</INPUTXML>");
        }

        /// <summary>
        /// Same steps as LockAssets, calling the service's Freeze method.
        /// </summary>
        public string FreezeAssets(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();
            ErrorXML = null;

            try
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                alDAMHeader = GetRequestHeader();
                ObjDamService.ALServiceHeaderValue = alDAMHeader;
                ObjALSolutionCommon = new ALSolutionCommon();
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    // Set the ALDAM webservice URL address
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // Call the ALDAM Webservice method - Freeze
                    ErrorXML = ObjDamService.Freeze(InputXml);

                    // A null service result means success; either way the same value is returned.
                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }

            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Same steps as LockAssets, calling the service's UnFreeze method.
        /// </summary>
        public string UnfreezeAssets(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();
            ErrorXML = null;

            try
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                alDAMHeader = GetRequestHeader();
                ObjDamService.ALServiceHeaderValue = alDAMHeader;
                ObjALSolutionCommon = new ALSolutionCommon();
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    // Set the ALDAM webservice URL address
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // Call the ALDAM Webservice method - UnFreeze
                    ErrorXML = ObjDamService.UnFreeze(InputXml);

                    // A null service result means success; either way the same value is returned.
                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
        /// <summary>
        /// Same steps as LockAssets, calling the service's UnLock method.
        /// </summary>
        public string UnlockAssets(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();
            ErrorXML = null;

            try
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                alDAMHeader = GetRequestHeader();
                ObjDamService.ALServiceHeaderValue = alDAMHeader;
                ObjALSolutionCommon = new ALSolutionCommon();
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    // Set the ALDAM webservice URL address
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // Call the ALDAM Webservice method - UnLock
                    ErrorXML = ObjDamService.UnLock(InputXml);

                    // A null service result means success; either way the same value is returned.
                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
	#endregion

        #region Delete assets

        /// <summary>
        /// Marks assets as deleted through the DAM service after SetRecycleBinIDAttribute has
        /// rewritten the input. Returns the service result, error XML for a missing URL, or error
        /// XML for an exception.
        /// </summary>
        public string MarkAssetsForDeletion(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();

            try
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                alDAMHeader = GetRequestHeader();
                ObjDamService.ALServiceHeaderValue = alDAMHeader;
                ObjALSolutionCommon = new ALSolutionCommon();
                ErrorXML = null;
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    // Set the ALDAM webservice URL address
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // This call sets the proxy timeout from GetWebServiceTimeout, which the lock
                    // and freeze methods do not.
                    ObjDamService.Timeout = GetWebServiceTimeout();
                    // InputXml is rewritten by reference before the call. Only this method's copy
                    // changes, because the parameter itself is not passed by ref.
                    SetRecycleBinIDAttribute(ref InputXml);
                    
                    // Call the ALDAM Webservice method - MarkDigitalAssetForDelete
                    ErrorXML = ObjDamService.MarkDigitalAssetForDelete(InputXml);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAM Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }

            return ErrorXML;
        }

        /// <summary>
        /// Deletes assets through DeleteDigitalAsset with an empty second argument. The proxy and
        /// header are created before the try, so a failure there is thrown to the caller instead of
        /// being returned as error XML.
        /// </summary>
        public string DeleteAssets(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ALServiceHeader alDAMHeader = null;

            alDAMHeader = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = alDAMHeader;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder inputstringbuilder = new StringBuilder();
            ErrorXML = null;

            try
            {
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    ObjDamService.Url = str_ALDAM_WSURL;

                    // Call the ALDAM Webservice method - DeleteDigitalAsset
                    ErrorXML = ObjDamService.DeleteDigitalAsset(InputXml,"");

                    // A null service result means success; either way the same value is returned.
                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        } 
	#endregion

        #region Add to cart

        /// <summary>
        /// Copies the assets to the cart after SetCartIDAttribute updates this method's copy of
        /// InputXml. The service result is returned as is. Setup before the try throws to the
        /// caller.
        /// </summary>
        public string AddAssetsToCart(string InputXml)
        {
            string str_ALDAM_WSURL = null;
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ALServiceHeader alDAMHeader = null;

            alDAMHeader = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = alDAMHeader;
            ObjALSolutionCommon = new ALSolutionCommon();
            StringBuilder inputstringbuilder = new StringBuilder();
            ErrorXML = null;

            try
            {
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if ((str_ALDAM_WSURL != null) && (str_ALDAM_WSURL != ""))
                {
                    ObjDamService.Url = str_ALDAM_WSURL;
                    // Only the local InputXml changes; the caller's string is untouched.
                    SetCartIDAttribute(ref InputXml);
                    ErrorXML = ObjDamService.CopyToCart(InputXml);
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
	#endregion

        #region Rendition Related Methods

        /// <summary>
        /// Finds one rendition of an asset revision with the Get_Asset_Rendition search and turns
        /// its FILESYSTEM node into a download page URL in FileDownloadURL. Returns null or error
        /// XML. When no rendition of the requested type comes back, FileDownloadURL is set to an
        /// empty string and no error is reported.
        /// </summary>
        public string PrepareAssetReditionFileDownloadURL(string AssetID, string RevisionID, string RenditionType, ref string FileDownloadURL)
        {
            string str_SearchServiceWSURL = null;
            StringBuilder       inputSearchFilterXML        = null;

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            XmlNode xmlnode_AssetConfig = null; 
            XmlDocument xmldoc_AssetConfig = new XmlDocument();
            XmlDocument xmldoc_RelatedAssetXML = new XmlDocument();
            XmlNode xmlnode_Expression = null;
            XmlDocument xmldoc_SearchOutputXml          = null;
            string str_SearchConfigPath = null;
            string str_FileName                       = null;
            string str_FileExtension = null;
            try
            {
                str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                {
                    
                    // Set the search web service URL
                    ObjSearchService.Url = str_SearchServiceWSURL;

                    // The rendition query comes from the widget's SearchConfiguration file, not
                    // the NSearchConfiguration used by the section methods.
                    str_SearchConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");
                    xmldoc_AssetConfig.Load(str_SearchConfigPath);

                    // A missing Get_Asset_Rendition configuration makes the next selection throw,
                    // and the catch returns that as error XML.
                    xmlnode_AssetConfig = xmldoc_AssetConfig.SelectSingleNode("//Configuration[@ID='Get_Asset_Rendition']");

                    // Three filter values are filled in: the revision ID on the target, and the
                    // asset ID and rendition type on related filters. A filter absent from the
                    // configuration keeps its configured value.
                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//TargetObject[@ObjectName='CONTENTREVISION']/Filter[@Name='CONTENTREVISIONID']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = RevisionID;
                    }

                    xmlnode_Expression = null;

                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = AssetID;
                    }
                    xmlnode_Expression = null;

                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//RelatedFilter[@ObjectName='ASSETRENDITION']/Filter[@Name='RENDITIONTYPE']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = RenditionType;
                    }


                    // Prepare SearchInput XML
                    ObjConfiguration.PrepareSearchInputXml(xmlnode_AssetConfig, null, xmldoc_RelatedAssetXML);

                    // Resets the shared OutputXml field before DoSearch fills it by reference.
                    OutputXml = "";
                    // Prepare search input xml with Session info node
                    inputSearchFilterXML = new StringBuilder();
                    // The request wraps the session info and the prepared search document in
                    // INPUTXML.
                    inputSearchFilterXML.Append("<INPUTXML>");
                    inputSearchFilterXML.Append(GetSessionInfoNode());
                    inputSearchFilterXML.Append(xmldoc_RelatedAssetXML.OuterXml);
                    inputSearchFilterXML.Append("</INPUTXML>");

                    ErrorXML = ObjSearchService.DoSearch(inputSearchFilterXML.ToString(), ref OutputXml);
                    if (ErrorXML != null)
                        return ErrorXML;

                    xmldoc_SearchOutputXml = new XmlDocument();
                    xmldoc_SearchOutputXml.LoadXml(OutputXml);
                    // The rendition is matched on the exact text of RENDITIONTYPE, so letter case
                    // must match the stored value. RenditionType is inserted into the XPath as
                    // given.
                    xmlnode_AssetConfig = xmldoc_SearchOutputXml.SelectSingleNode("//ASSETRENDITION/RENDITIONTYPE[text()='" + RenditionType + "']");
                    
                    if (xmlnode_AssetConfig != null)
                    {
                        // ORIGINAL, compared after trimming and upper-casing, takes the asset's
                        // current name and the rendition's file format so the download name is
                        // built from them. Other renditions use only the FILESYSTEM node.
                        if (RenditionType.Trim().ToUpper().CompareTo("ORIGINAL") == 0)
                        {
                            // These selections take the first matching node in the reply and throw
                            // if it is absent; the catch then returns error XML.
                            str_FileExtension = xmldoc_SearchOutputXml.SelectSingleNode("//CONTENTREVISION_RENDITION/ASSETRENDITION/FILEFORMAT").InnerText;
                            str_FileName = xmldoc_SearchOutputXml.SelectSingleNode("//DIGITALASSET_CURRENTREVISION/DIGITALASSET/NAME").InnerText;
                            // The FILESYSTEM sibling of the matched RENDITIONTYPE, inside the same
                            // ASSETRENDITION, is passed on as XML. The helper's return value is
                            // not checked, but the helper sets the ErrorXML field that this method
                            // returns at the end.
                            PrepareDownloadPageUrl(xmlnode_AssetConfig.ParentNode.SelectSingleNode("FILESYSTEM").OuterXml, str_FileName, str_FileExtension, ref FileDownloadURL);
                        }
                        else
                        {
                            PrepareDownloadPageUrl(xmlnode_AssetConfig.ParentNode.SelectSingleNode("FILESYSTEM").OuterXml, ref FileDownloadURL);
                        }

                    }
                    else
                    {
                        // No rendition of that type: the URL is empty and the result is still
                        // reported as success.
                        FileDownloadURL = "";
                    }
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// This method will reuturn Downloadable file URL path for the input asset id    
        /// This method is used for OEM recipe and spare parts project.
        /// the audit parameter is passed if there is a need to audit the dowbload
        /// </summary>
        /// <param name="AssetID">Input asset id</param>
        /// <param name="RevisionID">Input Revision ID</param>
        /// <param name="RenditionType">Input Rendiditon Type Ex: "Screen" , "PRT" </param>
        /// <param name="AuditXml">> AuditXml</param>
        /// <param name="FileDownloadURL">output FileDownloadURL</param>
        /// <returns>null if success. Else error xml if error has occurred</returns>
        public string PrepareAssetReditionFileDownloadURLEx(string AssetID, string RevisionID, string RenditionType, string AuditXml, ref string FileDownloadURL)
        {
            // Same search as PrepareAssetReditionFileDownloadURL. The difference is that AuditXml
            // is passed to PrepareDownloadPageUrlEx, which adds its parameters to the URL.
            string str_SearchServiceWSURL = null;
            StringBuilder inputSearchFilterXML = null;          
            XmlNode xmlnode_AssetConfig = null;
            XmlDocument xmldoc_AssetConfig = new XmlDocument();
            XmlDocument xmldoc_RelatedAssetXML = new XmlDocument();
            XmlNode xmlnode_Expression = null;           
            string str_SearchConfigPath = null;
            string str_FileName = null;
            string str_FileExtension = null;
            XmlDocument xmldoc_SearchOutputXml = null;

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
            try
            {
                str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                {

                    // Set the search web service URL
                    ObjSearchService.Url = str_SearchServiceWSURL;

                    str_SearchConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");
                    xmldoc_AssetConfig.Load(str_SearchConfigPath);

                    // Prepare Asset search node

                    xmlnode_AssetConfig = xmldoc_AssetConfig.SelectSingleNode("//Configuration[@ID='Get_Asset_Rendition']");

                    // Prepare Optimized TargetOject expression and filter.
                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//TargetObject[@ObjectName='CONTENTREVISION']/Filter[@Name='CONTENTREVISIONID']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = RevisionID;
                    }

                    // Set RelatedFilter expression and filter
                    xmlnode_Expression = null;

                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = AssetID;
                    }

                    // Set RelatedFilter expression and filter
                    xmlnode_Expression = null;

                    xmlnode_Expression = xmlnode_AssetConfig.SelectSingleNode(".//RelatedFilter[@ObjectName='ASSETRENDITION']/Filter[@Name='RENDITIONTYPE']/FilterValueList/FilterValue");
                    if (xmlnode_Expression != null)
                    {
                        xmlnode_Expression.InnerText = RenditionType;
                    }


                    // Prepare SearchInput XML
                    ObjConfiguration.PrepareSearchInputXml(xmlnode_AssetConfig, null, xmldoc_RelatedAssetXML);

                    OutputXml = "";
                    inputSearchFilterXML = new StringBuilder();
                    inputSearchFilterXML.Append("<INPUTXML>");
                    inputSearchFilterXML.Append(GetSessionInfoNode());
                    inputSearchFilterXML.Append(xmldoc_RelatedAssetXML.OuterXml);
                    inputSearchFilterXML.Append("</INPUTXML>");

                    // DoSearch fills the shared OutputXml field, which is parsed next; a non-null
                    // result returns immediately.
                    ErrorXML = ObjSearchService.DoSearch(inputSearchFilterXML.ToString(), ref OutputXml);
                    if (ErrorXML != null)
                        return ErrorXML;

                    xmldoc_SearchOutputXml = new XmlDocument();
                    xmldoc_SearchOutputXml.LoadXml(OutputXml);

                    // Find the rendition node of the requested type
                    xmlnode_AssetConfig = xmldoc_SearchOutputXml.SelectSingleNode("//ASSETRENDITION/RENDITIONTYPE[text()='" + RenditionType + "']");

                    if (xmlnode_AssetConfig != null)
                    {
                        // Same ORIGINAL rule as the non-audit method: name and file format are
                        // read only for that rendition.
                        if (RenditionType.Trim().ToUpper().CompareTo("ORIGINAL") == 0)
                        {
                            str_FileName = xmldoc_SearchOutputXml.SelectSingleNode("//DIGITALASSET_CURRENTREVISION/DIGITALASSET/NAME").InnerText;
                            str_FileExtension = xmldoc_SearchOutputXml.SelectSingleNode("//CONTENTREVISION_RENDITION/ASSETRENDITION/FILEFORMAT").InnerText;
                            
                            // AuditXml parameters go into the URL query. The helper's ErrorXML
                            // value becomes this method's return value.
                            PrepareDownloadPageUrlEx(xmlnode_AssetConfig.ParentNode.SelectSingleNode("FILESYSTEM").OuterXml, AuditXml, str_FileName, str_FileExtension, ref FileDownloadURL);
                        }
                        else
                        {   
                            PrepareDownloadPageUrlEx(xmlnode_AssetConfig.ParentNode.SelectSingleNode("FILESYSTEM").OuterXml,AuditXml, ref FileDownloadURL);
                        }

                    }
                    else
                    {
                        FileDownloadURL = "";
                    }
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
		#endregion Rendition Related Methods
	
        #region Version Related Methods

        /// <summary>
        /// Lists the content revisions of an asset through a search template in
        /// SearchConfiguration, optionally leaving one revision out, and returns them in OutputXml
        /// as SEARCHOUTPUTXML/ASSET_VERSIONS. Returns null on success or error XML. If the
        /// Get_Asset_Versions_ByNSearch node is missing, null is returned and OutputXml is left
        /// unchanged.
        /// </summary>
        public string GetAssetVersions(string AssetID, string ContentRevisionID, ref string OutputXml)
        {
            string str_SearchServiceWSURL = null;

            ObjSearchService = new Search();
            ObjALSolutionCommon = new ALSolutionCommon();
            ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);

            XmlDocument xmldoc_AssetConfig = new XmlDocument();
            XmlDocument xmldoc_AssetVersions = new XmlDocument();
            XmlDocument xmldoc_SearchOutputXml = new XmlDocument();
            XmlNode xmlnode_AssetConfig = null;
            XmlNode xmlnode_Outputxml = null;

            string str_SearchConfigPath = null;
            try
            {
                str_SearchServiceWSURL = GetWebServiceURL("ALSearchWS");

                if (!string.IsNullOrEmpty(str_SearchServiceWSURL))
                {
                    ObjSearchService.Url = str_SearchServiceWSURL;

                    str_SearchConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");
                    xmldoc_AssetConfig.Load(str_SearchConfigPath);

                    
                        // Get the asset versions search node
                        xmlnode_AssetConfig = xmldoc_AssetConfig.SelectSingleNode("//Configuration[@ID='Get_Asset_Versions_ByNSearch']");

                        if (xmlnode_AssetConfig != null)
                        {
                            StringBuilder strSessionInfo = null;
                            strSessionInfo = new StringBuilder(50);
                            // The template is the inner XML of the configuration node, handled as
                            // text and filled by string replacement rather than through the DOM.
                            string str_Input = xmlnode_AssetConfig.InnerXml;
                            strSessionInfo.AppendFormat("<SESSIONINFO TenantName=\"{0}\" Language=\"{1}\" UserID=\"{2}\" SessionID=\"{3}\"/>", TenantName, CurrentLanguage, UserID, SessionID);
                            // Replace affects every closing SEARCH tag, so each SEARCH in the
                            // template gets its own session info node just before it closes.
                            str_Input = str_Input.Replace("</SEARCH>", strSessionInfo.ToString() + "</SEARCH>");
                            // The asset ID placeholder is replaced everywhere it occurs in the
                            // template.
                            str_Input = str_Input.Replace("$AL$DIGITALASSETID$AL$", AssetID);

                            // Preapre content revision filter
                            if (!string.IsNullOrEmpty(ContentRevisionID))
                            {
                                // Rev filter
                                string str_ContRevisionFilter = "<FILTER>\r\n\t\t\t\t\t\t                            <FILTERID>2</FILTERID>\r\n\t\t\t\t\t\t                            <EXPRESSION>CONTENTREVISIONID</EXPRESSION>\r\n\t\t\t\t\t\t                            <OPERATOR>NOTEQUALTO</OPERATOR>\r\n\t\t\t\t\t\t                            <EXPRESSIONVALUE>" + ContentRevisionID + "</EXPRESSIONVALUE>\r\n\t\t\t\t\t\t                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t\t                            </FILTER>";
                                // A NOTEQUALTO filter on CONTENTREVISIONID leaves the given
                                // revision out; for example, revision 15 yields every version
                                // except 15. With no revision, the placeholder is removed and all
                                // versions are returned.
                                str_Input = str_Input.Replace("$AL$CONTENTREVISIONIDFILTER$AL$", str_ContRevisionFilter);
                            }
                            else
                            {
                                str_Input = str_Input.Replace("$AL$CONTENTREVISIONIDFILTER$AL$", "");
                            }

                            // The filled SEARCH text goes to GetHierarchialData, and the reply
                            // comes back in the shared OutputXml field.
                            ErrorXML = ObjSearchService.GetHierarchialData(str_Input, ref OutputXml);
                            if (ErrorXML != null)
                                return ErrorXML;

                            // Post process the data
                            StringBuilder AssetVersions = new StringBuilder();
                            AssetVersions.Append("<SEARCHOUTPUTXML>");
                            AssetVersions.Append("<ASSET_VERSIONS>");

                            xmldoc_SearchOutputXml = new XmlDocument();
                            xmldoc_SearchOutputXml.LoadXml(OutputXml);
                            // Only the children of the first CONTENTREVISIONCOLLECTION are kept.
                            // If none is found, ASSET_VERSIONS is empty.
                            xmlnode_Outputxml = xmldoc_SearchOutputXml.SelectSingleNode("//CONTENTREVISIONCOLLECTION");
                            if (xmlnode_Outputxml != null)
                            {
                                AssetVersions.Append(xmlnode_Outputxml.InnerXml);
                            }

                            AssetVersions.Append("</ASSET_VERSIONS>");
                            AssetVersions.Append("</SEARCHOUTPUTXML>");

                            OutputXml = AssetVersions.ToString();
                        }
                  
                }
                else
                {
                    return ALSolutionCommon.PrepareErrorXML("SearchWebService not Found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return null;
        }

        #endregion version related

        #region FileSystemRetrieval
        /// <summary>
        /// This method will get file from one place to the HTTP server path.
        /// </summary>
        /// <param name="FileSystemNode">Input FileSystemNode</param>
        /// <returns>returns LocalPath of the file</returns>
        public string GetFile(System.Xml.XmlNode FileSystemNode)
        {
            // Copies the file described by a FILESYSTEM node to the tenant download folder in two
            // transfers and returns its HTTP download path. Returns an empty string when the node
            // is null or a transfer fails.
            string str_FileSystemXml = null;

            XmlNode xmlnode_SourcePath = null;
            string finalString = null;
            string FileName = null;
            FileTransfer objFileTrans = null;

            if (FileSystemNode != null)
            {
                ErrorXML = null;
                ObjFileFacade = new FileFacade(SessionID, UserID, TenantName, CurrentLanguage);

                ((XmlElement)FileSystemNode.FirstChild).SetAttribute("FileRequired", "YES");
                // The FileRequired attribute set just above on the node's first child is included
                // in the XML sent to FileFacade.GetFile, which rewrites the string by reference.
                // The caller's node keeps that attribute.
                str_FileSystemXml = FileSystemNode.OuterXml;
                ErrorXML = ObjFileFacade.GetFile(ref str_FileSystemXml);//Proxy FileTransfer call

                // FileFacade errors are not returned. The caller gets an empty path, and the error
                // text stays in ErrorXML.
                if (ErrorXML != null && ErrorXML != "")
                    return "";

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str_FileSystemXml);

                // The node is re-selected from the returned XML, so the additions below act on
                // that copy and not on the caller's node.
                FileSystemNode = doc.SelectSingleNode("//FILESYSTEM");
                //Preparing FileSystem node again as per requirements.
                xmlnode_SourcePath = FileSystemNode.OwnerDocument.CreateElement("SOURCEPATH");
                // SOURCEPATH repeats the PATH text and is added to the node that
                // FileTransfer.GetFile receives.
                xmlnode_SourcePath.InnerText = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;
                FileSystemNode.FirstChild.AppendChild(xmlnode_SourcePath);

                FileName = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;
                // The file name is everything after the last backslash or slash; for example,
                // D:\store/a\b.pdf gives b.pdf. A PATH with no separator is kept whole, since
                // LastIndexOfAny returns -1.
                FileName = FileName.Substring(FileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

                finalString = ALSolutionCommon.GetDownloadFilePath(TenantName);

                objFileTrans = new FileTransfer(SessionID, UserID, TenantName, CurrentLanguage);

                // FileTransfer copies into the tenant download folder set here.
                objFileTrans.GetFilePath = finalString;
                // The shared OutputXml field carries the node to FileTransfer and receives its
                // reply by reference.
                OutputXml = FileSystemNode.OuterXml;

                ErrorXML = null;
                ErrorXML = objFileTrans.GetFile(ref OutputXml);
                if (ErrorXML == null)
                {
                    doc = new XmlDocument();
                    doc.LoadXml(OutputXml);
                    XmlNode docDestination = doc.SelectSingleNode("//DESTINATIONPATH");

                    int i = docDestination.InnerText.LastIndexOf(@"\\");
                    string str = docDestination.InnerText.Remove(0,i + 2);
                    str.Split(new string[]{@"\"}, System.StringSplitOptions.RemoveEmptyEntries);

                    // The returned URL is the tenant HTTP download path followed by the file name
                    // taken from PATH.
                    return ALSolutionCommon.GetHTTPDownloadFilePath(TenantName) + FileName;
                }
            }
            return "";
        }
        #endregion

        /// <summary>
        /// Manage all the Edit Metadata Opeartions for the selected asset
        /// </summary>
        /// <param name="InputXml">Input from resepctive manage aseet page</param>
        /// <param name="OperationType">specifies the operation performed on the selected asset</param>
        /// <returns>error/NULL,updates the selected assets in the database</returns>
        public string ManageDigitalAsset(string InputXml, string OperationType)
        {
            // The local ErrorXML hides the shared field, so this method neither reads nor changes
            // it. Success returns an empty string, not null.
            string ErrorXML = "";
            string str_DAM_WSURL = "";
            ALServiceHeader alDAMHeader = null;
            ALDAMWS objDAMWS = null;

            try
            {
                alDAMHeader = GetRequestHeader();
                str_DAM_WSURL = GetWebServiceURL("ALDAMWS");
                if ((str_DAM_WSURL != null) && (str_DAM_WSURL != ""))
                {
                    objDAMWS = new ALDAMWS();
                    objDAMWS.ALServiceHeaderValue = alDAMHeader;
                    objDAMWS.Url = str_DAM_WSURL;

                    // Only MODIFY, in any letter case, calls UpdateDigitalAsset. Every other
                    // operation type does nothing and returns the empty string.
                    switch (OperationType.ToUpper())
                    { 
                        default:
                            break;                       
                        case "MODIFY":
                        //Update the Metadata attibutes of the Asset
                            ErrorXML = objDAMWS.UpdateDigitalAsset(InputXml);
                            break;
                    }
                    if(!string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;
                }
                else
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
            }
            catch(Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ErrorXML;
            }
            return ErrorXML;
        }

        public string CreateDigitalAsset(bool EnableVersioning,ref string InputXml)
        {
            // A local ErrorXML, as in ManageDigitalAsset. InputXml is passed by ref, so any change
            // the service makes to it reaches the caller.
            string ErrorXML = "";
            string str_DAM_WSURL = "";
            ALServiceHeader alDAMHeader = null;
            ALDAMWS objDAMWS = null;

            try
            {
                alDAMHeader = GetRequestHeader();
                str_DAM_WSURL = GetWebServiceURL("ALDAMWS");
                if ((str_DAM_WSURL != null) && (str_DAM_WSURL != ""))
                {
                    objDAMWS = new ALDAMWS();
                    objDAMWS.ALServiceHeaderValue = alDAMHeader;
                    objDAMWS.Url = str_DAM_WSURL;

                    //Create the Metadata attibutes of the Asset
                    ErrorXML = objDAMWS.CreateDigitalAsset(EnableVersioning, ref InputXml);
                    // A non-empty service result returns at once; success returns the empty string
                    // set at the start.
                    if (!string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;
                }
                else
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
            }
            catch (Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ErrorXML;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Method to build the Ids as idlist,inputxml for the 3 types of input passed
        /// </summary>
        /// <param name="InputXml">Input xml to build the ID list xml</param>
        /// <param name="SectionIDListStr">Section ID List</param>
        /// <param name="CollectionIDListStr">Collection ID List</param>
        /// <param name="AssetIDListStr">Asset ID List</param>
        /// <param name="InputType">Input type to specifies whether the params passed are id's or xml</param>
        /// <param name="IDListXml">Output: builds the xml with all the 3 types of ids in idlist type</param>
        /// <returns>error/null</returns>
        public string GetIDListXml(string InputXml, string SectionIDListStr, string CollectionIDListStr, string AssetIDListStr, CHECKOUT_ASSETLIST_InputType InputType, ref string IDListXml)
        {
            // Collects asset lists from sections, collections and a direct asset ID list into one
            // SEARCHOUTPUTXML in IDListXml. Section and collection members come from
            // GetDigitalAssets searches, and each DIGITALASSETCOLLECTION found is appended in that
            // order. Returns null, the search error, or a raw exception message.
            char[] idCols = null;
            string[] columns = null;
            string strSep = null;
            string SearchXml = null;
            StringBuilder AssetInputXML = new StringBuilder();
            StringBuilder AssetXML = new StringBuilder();
            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XPathNavigator xpathNode_RelatedAssetList = null;

            strSep = ",";
            idCols = strSep.ToCharArray();

            AssetInputXML.Append("<SEARCHOUTPUTXML>");      
            try
            {
                // The section lookup runs when section IDs or input XML are given. The INPUTXML
                // type passes SectionIDListStr to GetDigitalAssets in IDLIST mode, and the IDLIST
                // type passes InputXml in XML mode.
                if (!string.IsNullOrEmpty(SectionIDListStr) || !string.IsNullOrEmpty(InputXml))
                {
                    if (InputType == CHECKOUT_ASSETLIST_InputType.INPUTXML)
                    {
                        // Get the whole input xml for the given string / xml
                        ErrorXML = GetDigitalAssets("SECTION", "IDLIST", SectionIDListStr, "", ref SearchXml);
                    }
                    else if (InputType == CHECKOUT_ASSETLIST_InputType.IDLIST)
                    {
                        // Get the whole input xml for the given string / xml
                        ErrorXML = GetDigitalAssets("SECTION", "XML", "", InputXml, ref SearchXml);
                    }
                    // ErrorXML is the shared field. An error from the section search stops before
                    // collections are looked up.
                    if (!string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;

                    if (!string.IsNullOrEmpty(SearchXml))
                    {
                        xpathDoc = new XPathDocument(new StringReader(SearchXml));
                        xpathNav = xpathDoc.CreateNavigator();
                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("//DIGITALASSETCOLLECTION");
                        // The first DIGITALASSETCOLLECTION of the reply is appended whole. If the
                        // reply has none, the null node throws and the catch returns the message.
                        AssetInputXML.Append(xpathNode_RelatedAssetList.OuterXml);
                    }
                }
                // Cleared so the collection step cannot reuse the section reply when its own
                // search produces nothing.
                SearchXml = "";
                if (!string.IsNullOrEmpty(CollectionIDListStr) || !string.IsNullOrEmpty(InputXml))
                {
                    if (InputType == CHECKOUT_ASSETLIST_InputType.INPUTXML)
                    {
                        // Get the whole input xml for the given string / xml
                        ErrorXML = GetDigitalAssets("COLLECTION", "IDLIST", CollectionIDListStr, "", ref SearchXml);
                    }
                    else if (InputType == CHECKOUT_ASSETLIST_InputType.IDLIST)
                    {
                        // Get the whole input xml for the given string / xml
                        ErrorXML = GetDigitalAssets("COLLECTION", "XML", "", InputXml, ref SearchXml);
                    }
                    if (!string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;

                    if (!string.IsNullOrEmpty(SearchXml))
                    {
                        xpathDoc = new XPathDocument(new StringReader(SearchXml));
                        xpathNav = xpathDoc.CreateNavigator();
                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("//DIGITALASSETCOLLECTION");
                        AssetInputXML.Append(xpathNode_RelatedAssetList.OuterXml);
                    }
                }
                // For INPUTXML, the direct asset IDs are added as one more DIGITALASSETCOLLECTION;
                // for example, "3,5" appends DIGITALASSET entries 3 and 5. A null AssetIDListStr
                // throws here.
                if (InputType == CHECKOUT_ASSETLIST_InputType.INPUTXML)
                {
                    // The input is a comma separated string of asset ids. This should be included in <DIGITALASSET/> nodes.
                    // First will replace all ',' characters to '<DIGITALASSETID></DIGITALASSETID>' format in the given input xml.

                    strSep = ",";
                    idCols = strSep.ToCharArray();

                    columns = null;
                    columns = AssetIDListStr.Split(idCols);
                    AssetInputXML.Append("<DIGITALASSETCOLLECTION>");
                    foreach (string strEachAsset in columns)
                    {
                        if (!string.IsNullOrEmpty(strEachAsset))
                        {
                            AssetInputXML.Append("<DIGITALASSET><DIGITALASSETID>");
                            AssetInputXML.Append(strEachAsset);
                            AssetInputXML.Append("</DIGITALASSETID></DIGITALASSET>");
                        }
                    }
                    AssetInputXML.Append("</DIGITALASSETCOLLECTION>");

                    // The shared OutputXml field receives the content before the closing tag,
                    // while IDListXml gets the complete document.
                    OutputXml = AssetInputXML.ToString();

                    AssetInputXML.Append("</SEARCHOUTPUTXML>");

                    IDListXml = AssetInputXML.ToString();
                }
                else if (InputType == CHECKOUT_ASSETLIST_InputType.IDLIST)
                {
                    // For IDLIST, the DIGITALASSETCOLLECTION already in InputXml is copied.
                    // InputXml must contain one, or the null node throws.
                    xpathDoc = new XPathDocument(new StringReader(InputXml));
                    xpathNav = xpathDoc.CreateNavigator();
                    XPathNavigator xpathNode_RelatedAssetList1 = xpathNav.SelectSingleNode("//DIGITALASSETCOLLECTION");
                    AssetInputXML.Append(xpathNode_RelatedAssetList1.OuterXml);             
                    AssetInputXML.Append("</SEARCHOUTPUTXML>");
                    IDListXml = AssetInputXML.ToString();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }          

            return null;
        }

        /// <summary>
        /// Looks up the section holding a digital asset through the Get_Section search and returns
        /// its ID in SectionID; the section PATH goes to the Parent_SectionPath field. Returns the
        /// DoSearch error or null. Exceptions are rethrown to the caller rather than turned into
        /// error XML.
        /// </summary>
        public string GetSectionID(string DigitalAssetID, ref string SectionID)
        {
            XmlDocument xmldoc_SearchConfiguration = null;
            XmlDocument xmlInputDoc = null;
            XPathDocument xmlDoc_AssetWisedina = null;
            XPathNavigator navDoc = null;
            XmlNode xmlnode_Configuration = null;
            XmlNode xmlnode_Expression = null;

            xmldoc_SearchConfiguration = new XmlDocument();
            xmlInputDoc = new XmlDocument();
            ErrorXML = null;
            try
            {
                string str_ConfigXMLPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");

                xmldoc_SearchConfiguration.Load(str_ConfigXMLPath);

                xmlnode_Configuration = xmldoc_SearchConfiguration.SelectSingleNode("SearchConfiguration/Configuration[@ID='Get_Section']");

                // A missing Get_Section node throws here. A missing asset filter only leaves the
                // configured value in place.
                xmlnode_Expression = xmlnode_Configuration.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                if (xmlnode_Expression != null)
                {
                    xmlnode_Expression.InnerText = DigitalAssetID;
                }
                ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                ObjSearchConfiguration.PrepareSearchInputXml(xmlnode_Configuration, null, xmlInputDoc);

                if (xmlInputDoc != null)
                {
                    // DoSearch fills the shared OutputXml field, which is parsed below.
                    ErrorXML = ObjSearchConfiguration.DoSearch(xmlInputDoc.OuterXml.ToString(), ref OutputXml);
                }

                // On a search error, SectionID and Parent_SectionPath are left as they were.
                if (ErrorXML == null)
                {
                    xmlDoc_AssetWisedina = new XPathDocument(new StringReader(OutputXml));
                    navDoc = xmlDoc_AssetWisedina.CreateNavigator();

                    // Only the first SECTION of the result is read; a missing SECTIONID or PATH
                    // leaves the matching output unchanged.
                    XPathNavigator SectionNav = navDoc.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTIONID");
                    if (SectionNav != null)
                    {
                        SectionID = SectionNav.Value;
                    }
                    SectionNav = navDoc.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/PATH");
                    if (SectionNav != null)
                    {
                        Parent_SectionPath = SectionNav.Value;
                    } 
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ErrorXML;
        }

        #region Prepare URL

        /// <summary>
        /// Builds a download page URL in this order: the tenant base from PrepareFileDownloadURL,
        /// then TenantName, Language, UserID and SessionID, then FieldName, ObjectID, SchemaID and
        /// FileName from the first matching elements of the FILESYSTEM XML. The whole string is
        /// passed through EncodeURLForResponseRedirects. Returns null or the exception message,
        /// which also stays in the ErrorXML field.
        /// </summary>
        public string PrepareDownloadPageUrl(string FileSystemNode, ref string DownloadPageUrl)
        {
            ErrorXML = null;
            StringBuilder strbldr = new StringBuilder();

            string fileame = "";
            try
            {
                ObjALSolutionCommon = new ALSolutionCommon();
                strbldr.Append(ALSolutionCommon.PrepareFileDownloadURL(false, TenantName));
                // The session values are appended without URL encoding; only the file name is
                // encoded.
                strbldr.Append("TenantName=" + TenantName + "&Language=" + CurrentLanguage);
                strbldr.Append("&UserID=" + UserID + "&SessionID=" + SessionID);
                XPathDocument xmldoc_AssetWisedina = new XPathDocument(new StringReader(FileSystemNode));
                XPathNavigator navDoc = xmldoc_AssetWisedina.CreateNavigator();
                XPathNavigator docNode = null;

                // Each element is found anywhere in the node by a descendant search. A missing one
                // just leaves its parameter out.
                docNode = navDoc.SelectSingleNode("//FIELDNAME");
                if (docNode != null)
                {
                    strbldr.Append("&FieldName=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//OBJECTID");
                if (docNode != null)
                {
                    strbldr.Append("&ObjectID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//SCHEMAID");
                if (docNode != null)
                {
                    strbldr.Append("&SchemaID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//NAME");
                if (docNode != null)
                {
                    fileame = docNode.Value;
                    // HttpUtility.UrlEncode turns spaces into + and other reserved characters into
                    // %XX; for example, my file.pdf becomes my+file.pdf.
                    fileame = HttpUtility.UrlEncode(fileame);
                    strbldr.Append("&FileName=" + fileame);
                }
                DownloadPageUrl = ObjALSolutionCommon.EncodeURLForResponseRedirects(strbldr.ToString());
            }
            catch (Exception e)
            {
                ErrorXML = e.Message;
            }

            return ErrorXML;
        }


        /// <summary>
        /// Builds the same URL as the two-argument overload, plus FileExtension and a
        /// DownloadFileName that is given that extension when it lacks it.
        /// </summary>
        public string PrepareDownloadPageUrl(string FileSystemNode, string DownloadFileName, string FileExtension, ref string DownloadPageUrl)
        {
            ErrorXML = null;
            StringBuilder strbldr = new StringBuilder();

            string fileame = "";
            string currentfilextn = "";
            try
            {
                ObjALSolutionCommon = new ALSolutionCommon();
                strbldr.Append(ALSolutionCommon.PrepareFileDownloadURL(false, TenantName));
                strbldr.Append("TenantName=" + TenantName + "&Language=" + CurrentLanguage);
                strbldr.Append("&UserID=" + UserID + "&SessionID=" + SessionID);
                XPathDocument xmldoc_AssetWisedina = new XPathDocument(new StringReader(FileSystemNode));
                XPathNavigator navDoc = xmldoc_AssetWisedina.CreateNavigator();
                XPathNavigator docNode = null;

                docNode = navDoc.SelectSingleNode("//FIELDNAME");
                if (docNode != null)
                {
                    strbldr.Append("&FieldName=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//OBJECTID");
                if (docNode != null)
                {
                    strbldr.Append("&ObjectID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//SCHEMAID");
                if (docNode != null)
                {
                    strbldr.Append("&SchemaID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//NAME");
                if (docNode != null)
                {
                    fileame = docNode.Value;
                    fileame = HttpUtility.UrlEncode(fileame);
                    strbldr.Append("&FileName=" + fileame);
                }

                if (!string.IsNullOrEmpty(FileExtension))
                {
                    strbldr.Append("&FileExtension=" + FileExtension);
                    // currentfilextn is the text after the last dot; report.v2.doc gives doc, and
                    // a name without a dot leaves it empty. A null DownloadFileName throws here
                    // when an extension is given.
                    if (DownloadFileName.IndexOf(".") != -1)
                    {
                        currentfilextn = DownloadFileName.Substring(DownloadFileName.LastIndexOf(".") + 1);
                    }

                    // Only upper-case JPG or JPEG reach this branch, as Equals is case-sensitive.
                    // Here jpg and jpeg count as the same extension: JPG with photo.jpeg leaves
                    // the name unchanged, while JPG with photo.png gives photo.png.JPG.
                    if (FileExtension.Equals("JPG") || FileExtension.Equals("JPEG"))
                    {
                        //If the original extenstion to be changed as jpg or jpeg is already jpeg or jpg then do not change
                        if (!(string.Compare(currentfilextn, "jpg", true) == 0 && string.Compare(FileExtension, "jpeg", true) == 0)
                            && !(string.Compare(currentfilextn, "jpeg", true) == 0 && string.Compare(FileExtension, "jpg", true) == 0)
                            && (string.Compare(currentfilextn, FileExtension, true) != 0))
                        {
                            DownloadFileName = DownloadFileName + "." + FileExtension;
                        }
                    }
                    else if (string.Compare(currentfilextn, FileExtension, true) != 0)
                    {
                        // Any other extension is appended when it differs ignoring case; PDF with
                        // report.pdf stays report.pdf, and PDF with report.doc becomes
                        // report.doc.PDF.
                        DownloadFileName = DownloadFileName + "." + FileExtension;
                    }
                }

                if (!string.IsNullOrEmpty(DownloadFileName))
                {
                    // The name is URL-encoded after the extension is settled, so the appended
                    // extension is part of the encoded value.
                    DownloadFileName = HttpUtility.UrlEncode(DownloadFileName);
                    strbldr.Append("&DownloadFileName=" + DownloadFileName);
                }
                DownloadPageUrl = ObjALSolutionCommon.EncodeURLForResponseRedirects(strbldr.ToString());
            }
            catch (Exception e)
            {
                ErrorXML = e.Message;
            }

            return ErrorXML;
        }
		
        /// <summary>
        /// This method will return Downloadable file URL path for the input file system node.
        /// This method takes an  AuditXml input , that can be appended to the download URL and can be
        /// audited as required.
        /// This method is used for OEM recipe and spare parts project.
        /// </summary>
        /// <param name="FileSystemNode">Input File system node xml</param>
        /// <param name="AuditXml"> Audit Xml</param>
        /// <returns>DownloadPageUrl</returns>
        public string PrepareDownloadPageUrlEx(string FileSystemNode, string AuditXml, ref string DownloadPageUrl)
        {
            // Same as the two-argument PrepareDownloadPageUrl, with audit parameters inserted
            // after the session values and before the file fields.
            ErrorXML = null;
            StringBuilder strbldr = new StringBuilder();
           
            XmlDocument AuditInfoXml = new XmlDocument();
            XmlNodeList AuditInfoNodeList = null;

            string strParamName = null;
            string strParamValue = null;

            string FileName = "";
            try
            {
                ObjALSolutionCommon = new ALSolutionCommon();
                strbldr.Append(ALSolutionCommon.PrepareFileDownloadURL(false, TenantName));
                strbldr.Append("TenantName=" + TenantName + "&Language=" + CurrentLanguage);                
                strbldr.Append("&UserID=" + UserID + "&SessionID=" + SessionID);

                if (!string.IsNullOrEmpty(AuditXml))
                {
                    AuditInfoXml.LoadXml(AuditXml);

                    // Each Params/Param element adds &Name=Value in document order, with only the
                    // value URL-encoded; <Param Name="Reason" Value="a b"/> adds &Reason=a+b. The
                    // relative path matches only when Params is the root element of AuditXml.
                    AuditInfoNodeList = AuditInfoXml.SelectNodes("Params/Param");
                    if(AuditInfoNodeList.Count > 0 )
                    {
                        foreach (XmlNode xmlNodeAuditParam in AuditInfoNodeList)
                        {
                            strParamName = ((XmlElement)xmlNodeAuditParam).GetAttribute("Name");
                            strParamValue = ((XmlElement)xmlNodeAuditParam).GetAttribute("Value");
                            strbldr.Append("&" + strParamName + "=" + HttpUtility.UrlEncode(strParamValue));
                        }
                    }
                }
                

                XPathDocument xmldoc_AssetWisedina = new XPathDocument(new StringReader(FileSystemNode));
                XPathNavigator navDoc = xmldoc_AssetWisedina.CreateNavigator();
                XPathNavigator docNode = null;

                docNode = navDoc.SelectSingleNode("//FIELDNAME");
                if (docNode != null)
                {
                    strbldr.Append("&FieldName=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//OBJECTID");
                if (docNode != null)
                {
                    strbldr.Append("&ObjectID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//SCHEMAID");
                if (docNode != null)
                {
                    strbldr.Append("&SchemaID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//NAME");
                if (docNode != null)
                {
                    FileName = docNode.Value;
                    FileName = HttpUtility.UrlEncode(FileName);
                    strbldr.Append("&FileName=" + FileName);
                }
                DownloadPageUrl = ObjALSolutionCommon.EncodeURLForResponseRedirects(strbldr.ToString());
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }

            return ErrorXML;
        }
		

        /// <summary>
        /// This method will return Downloadable file URL path for the input file system node.
        /// This method is used for OEM recipe and spare parts project.
        /// </summary>
        /// <param name="FileSystemNode">Input File system node xml</param>
        /// <param name="AuditXml"> Audit Xml</param>
        /// <param name="DownloadFileName">Input Download File Name</param>
        /// <param name="FileExtension">Input ile Extension</param>
        /// <param name="DownloadPageUrl">Output File Download URL</param>
        /// <returns>DownloadPageUrl</returns>
        public string PrepareDownloadPageUrlEx(string FileSystemNode, string AuditXml, string DownloadFileName, string FileExtension, ref string DownloadPageUrl)
        {
            // Combines the audit parameters of the three-argument PrepareDownloadPageUrlEx with
            // the extension handling of the four-argument PrepareDownloadPageUrl.
            ErrorXML = null;
            StringBuilder strbldr = new StringBuilder();
            XmlDocument AuditInfoXml = new XmlDocument();

            XmlNodeList AuditInfoNodeList = null;

            string strParamName = null;
            string strParamValue = null;

            string fileame = "";
            string currentfilextn = "";
            try
            {
                ObjALSolutionCommon = new ALSolutionCommon();
                strbldr.Append(ALSolutionCommon.PrepareFileDownloadURL(false, TenantName));
                strbldr.Append("TenantName=" + TenantName + "&Language=" + CurrentLanguage);

                strbldr.Append("&UserID=" + UserID + "&SessionID=" + SessionID);

                if (!string.IsNullOrEmpty(AuditXml))
                {
                    // Malformed AuditXml throws; the catch returns the message and DownloadPageUrl
                    // keeps its input value.
                    AuditInfoXml.LoadXml(AuditXml);

                    AuditInfoNodeList = AuditInfoXml.SelectNodes("Params/Param");
                    if (AuditInfoNodeList.Count > 0)
                    {
                        foreach (XmlNode xmlNodeAuditParam in AuditInfoNodeList)
                        {
                            strParamName = ((XmlElement)xmlNodeAuditParam).GetAttribute("Name");
                            strParamValue = ((XmlElement)xmlNodeAuditParam).GetAttribute("Value");
                            strbldr.Append("&" + strParamName + "=" + HttpUtility.UrlEncode(strParamValue));
                        }
                    }
                }
                
                XPathDocument xmldoc_AssetWisedina = new XPathDocument(new StringReader(FileSystemNode));
                XPathNavigator navDoc = xmldoc_AssetWisedina.CreateNavigator();
                XPathNavigator docNode = null;

                docNode = navDoc.SelectSingleNode("//FIELDNAME");
                if (docNode != null)
                {
                    strbldr.Append("&FieldName=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//OBJECTID");
                if (docNode != null)
                {
                    strbldr.Append("&ObjectID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//SCHEMAID");
                if (docNode != null)
                {
                    strbldr.Append("&SchemaID=" + docNode.Value);
                }

                docNode = navDoc.SelectSingleNode("//NAME");
                if (docNode != null)
                {
                    fileame = docNode.Value;
                    fileame = HttpUtility.UrlEncode(fileame);
                    strbldr.Append("&FileName=" + fileame);
                }

                if (!string.IsNullOrEmpty(FileExtension))
                {
                    strbldr.Append("&FileExtension=" + FileExtension);
                    if (DownloadFileName.IndexOf(".") != -1)
                    {
                        currentfilextn = DownloadFileName.Substring(DownloadFileName.LastIndexOf(".") + 1);
                    }

                    // Same case-sensitive JPG and JPEG rule as in PrepareDownloadPageUrl.
                    if (FileExtension.Equals("JPG") || FileExtension.Equals("JPEG"))
                    {
                        //If the original extenstion to be changed as jpg or jpeg is already jpeg or jpg then do not change
                        if (!(string.Compare(currentfilextn, "jpg", true) == 0 && string.Compare(FileExtension, "jpeg", true) == 0)
                            && !(string.Compare(currentfilextn, "jpeg", true) == 0 && string.Compare(FileExtension, "jpg", true) == 0)
                            && (string.Compare(currentfilextn, FileExtension,true) != 0))
                        {
                            DownloadFileName = DownloadFileName + "." + FileExtension;
                        }
                    }
                    else if (string.Compare(currentfilextn, FileExtension, true) != 0)
                    {
                        DownloadFileName = DownloadFileName + "." + FileExtension;
                    }
                }

                if (!string.IsNullOrEmpty(DownloadFileName))
                {
                    DownloadFileName = HttpUtility.UrlEncode(DownloadFileName);
                    strbldr.Append("&DownloadFileName=" + DownloadFileName);
                }
                DownloadPageUrl = ObjALSolutionCommon.EncodeURLForResponseRedirects(strbldr.ToString());
            }
            catch (Exception e)
            {
                ErrorXML = e.Message;
            }

            return ErrorXML;
        }
        #endregion Prepare URL

        #region Sections

        /// <summary>
        /// Runs one asset search for a set of parent sections or collections. The IDs come from
        /// ParentIDListXml in XML mode or the comma-separated ParentIDList in IDLIST mode, and go
        /// into the IN filter of Get_Section_Assets or Get_Collection_Assets. DoSearch then returns
        /// the reply in SearchOutPutXml. Returns DoSearch's result, null when no search was built,
        /// or an exception message.
        /// </summary>
        private string GetDigitalAssets(string ParentType, string InputType, string ParentIDList, string ParentIDListXml, ref string SearchOutPutXml)
        {
            XmlNode searchconfignode = null;
            XmlNode expressionnode = null;
            XmlNode filternode = null;
            XPathDocument xpathdocinp = null;
            XPathNavigator xpathnav = null;
            XmlDocument configxmldoc = new XmlDocument();
            XmlDocument inputSearchxml = new XmlDocument();

            string separator = null;
            char[] idCols = null;

            separator = ",";
            idCols = separator.ToCharArray();

            SearchConfiguration searchConfiguration = new SearchConfiguration(SessionID,UserID,TenantName,CurrentLanguage);
            string strConfigFileName = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");

            // The configuration file is loaded before the try, so a load failure propagates to the
            // caller.
            configxmldoc.Load(strConfigFileName);//read SearchConfiguration
            
            StringBuilder strIDs;
            XPathNavigator objNavigator;
            XPathNodeIterator objIDIterator;
            try
            {
                // Mode and parent type are trimmed and compared in upper case. Unknown values
                // build no search, and the method returns null.
                switch (InputType.Trim().ToUpper())
                {
                    case "XML":
                        switch (ParentType.Trim().ToUpper())
                        {

                            case "SECTION":
                                {

                                    xpathdocinp = new XPathDocument(new StringReader(ParentIDListXml));
                                    xpathnav = xpathdocinp.CreateNavigator();
                                    XPathNodeIterator iterator = xpathnav.Select("//SECTIONID");
                                    // No SECTIONID in the input means no search; the empty
                                    // document then makes the final check skip DoSearch.
                                    if (iterator == null || iterator.Count ==0 )
                                        break;
                                    strIDs =  new StringBuilder();
                                    objNavigator = iterator.Current;
                                    objIDIterator =  objNavigator.Select("descendant::SECTIONID");
                                    searchconfignode = configxmldoc.SelectSingleNode("//Configuration[@ID='Get_Section_Assets']");
                                        // The IDs are joined with commas. CurrentPosition is
                                        // 1-based after MoveNext, so a comma follows every ID but
                                        // the last; 4, 9 and 12 give 4,9,12.
                                        while(objIDIterator.MoveNext())
                                        {
                                            strIDs.Append(objIDIterator.Current.Value);
                                            if(objIDIterator.CurrentPosition < objIDIterator.Count)
                                            {
                                                strIDs.Append(",");
                                            }
                                        }
                                        // The SECTIONID filter on the related SECTION is switched
                                        // to the IN operator, and its value is set to the
                                        // parenthesised list, such as (4,9,12).
                                        expressionnode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='SECTION']/Filter[@Name='SECTIONID']");
                                        ((XmlElement)expressionnode).SetAttribute("Operator", "IN");
                                        filternode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='SECTION']/Filter[@Name='SECTIONID']/FilterValueList/FilterValue");
                                        filternode.InnerText = "(" + strIDs.ToString() + ")";
                                        inputSearchxml.RemoveAll();
                                        searchConfiguration.PrepareSearchInputXml(searchconfignode, null, inputSearchxml);
                                    break;

                            }
                                // Same as the SECTION case, with COLLECTIONID and the
                                // Get_Collection_Assets configuration.
                                case "COLLECTION":
                                {

                                    xpathdocinp = new XPathDocument(new StringReader(ParentIDListXml));
                                    xpathnav = xpathdocinp.CreateNavigator();
                                    XPathNodeIterator iterator = xpathnav.Select("//COLLECTIONID");
                                    if (iterator == null || iterator.Count ==0 )
                                        break;
                                    strIDs =  new StringBuilder();
                                    objNavigator = iterator.Current;
                                    objIDIterator =  objNavigator.Select("descendant::COLLECTIONID");
                                    searchconfignode = configxmldoc.SelectSingleNode("//Configuration[@ID='Get_Collection_Assets']");
                                        while(objIDIterator.MoveNext())
                                        {
                                            strIDs.Append(objIDIterator.Current.Value);
                                            if(objIDIterator.CurrentPosition < objIDIterator.Count)
                                            {
                                                strIDs.Append(",");
                                            }
                                        }
                                        expressionnode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']");
                                        ((XmlElement)expressionnode).SetAttribute("Operator", "IN");
                                        filternode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                                        filternode.InnerText = "(" + strIDs.ToString() + ")";
                                        inputSearchxml.RemoveAll();
                                        searchConfiguration.PrepareSearchInputXml(searchconfignode, null, inputSearchxml);
                                    break;
                            }

                        }
                        break;

                    case "IDLIST":
                        switch (ParentType.Trim().ToUpper())
                        {
                            case "SECTION":
                                // In IDLIST mode the list is used as given, only wrapped in
                                // parentheses, so "4,9" becomes (4,9). An empty list builds no
                                // search.
                                if (!string.IsNullOrEmpty(ParentIDList))
                                {
                                    searchconfignode = configxmldoc.SelectSingleNode("//Configuration[@ID='Get_Section_Assets']");
                                    expressionnode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='SECTION']/Filter[@Name='SECTIONID']");
                                    ((XmlElement)expressionnode).SetAttribute("Operator", "IN");
                                    filternode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='SECTION']/Filter[@Name='SECTIONID']/FilterValueList/FilterValue");
                                    filternode.InnerText = "(" + ParentIDList.ToString() + ")";
                                    searchConfiguration.PrepareSearchInputXml(searchconfignode, null, inputSearchxml);
                                }
                                break;

                            case "COLLECTION":
                                if (!string.IsNullOrEmpty(ParentIDList))
                                {
                                    searchconfignode = configxmldoc.SelectSingleNode("//Configuration[@ID='Get_Collection_Assets']");
                                    expressionnode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']");
                                    ((XmlElement)expressionnode).SetAttribute("Operator", "IN");
                                    filternode = searchconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='COLLECTION']/Filter[@Name='COLLECTIONID']/FilterValueList/FilterValue");
                                    filternode.InnerText = "(" + ParentIDList.ToString() + ")";
                                    searchConfiguration.PrepareSearchInputXml(searchconfignode, null, inputSearchxml);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;

                }
                // An XmlDocument with no content has an empty OuterXml, so DoSearch runs only when
                // a search was prepared.
                if (!string.IsNullOrEmpty(inputSearchxml.OuterXml.ToString()))
                {
                    return searchConfiguration.DoSearch(inputSearchxml.OuterXml.ToString(), ref SearchOutPutXml);
                }

                    
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return null;
        }
        #endregion Sections
	
        #region Update Asset
        /// <summary>
        /// Sends InputXml to the DAM UpdateDigitalAsset call when it is non-empty. Returns the
        /// service error, error XML, or an empty string on success or empty input. Uses a local
        /// Errorxml, so the shared ErrorXML field is untouched.
        /// </summary>
        public string UpdateDigitalAsset(string InputXml)
        {
            string Errorxml = "";
            string str_DAM_WSURL = "";
            StringBuilder sbCompleteInput = new StringBuilder();
            ALServiceHeader alDAMHeader = null;
            ALDAMWS objDAMWS = null;

            try
            {
                alDAMHeader = GetRequestHeader();
                str_DAM_WSURL = GetWebServiceURL("ALDAMWS");
                if ((str_DAM_WSURL != null) && (str_DAM_WSURL != ""))
                {
                    objDAMWS = new ALDAMWS();
                    objDAMWS.ALServiceHeaderValue = alDAMHeader;
                    objDAMWS.Url = str_DAM_WSURL;

                    if (!string.IsNullOrEmpty(InputXml))
                    {
                        //Update the Metadata attibutes of the Asset
                        Errorxml = objDAMWS.UpdateDigitalAsset(InputXml);
                    }
                    if (!string.IsNullOrEmpty(Errorxml))
                        return Errorxml;
                }
                else
                    Errorxml = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
            }
            catch (Exception ex)
            {
                Errorxml = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return Errorxml;
            }
            return Errorxml;
        }
        #endregion Update

        #region Recyle Bin
        /// <summary>
        /// Method to get the deleted DAM Content (Asset->Collection->Section) for listing in recyle bin
        /// </summary>
        /// <param name="OutputXmlPathForRecyleBinContents">Path of the output xml</param>
        /// <param name="RecycleBinID">Recycle bin id</param>
        /// <returns>Error xml/Deleted DAM content</returns>
        public string GetRecycleBinDamConent(string OutputXmlPathForRecyleBinContents, ref string RecycleBinID)
        {
            // Builds a recycle bin search by hand, runs it with GetHierarchialData, writes the
            // reply to OutputXmlPathForRecyleBinContents and reports the bin's ID through
            // RecycleBinID. Returns the search error or null. Exceptions are rethrown to the
            // caller.
            StringBuilder strbld_SearchConfig = null;
            ErrorXML = null;
            string searchOutput = null;
            XPathDocument xmldoc_RecycleOutput = null;
            XPathNavigator xpathnav_RecycleOutput = null;
            string str_SortOrder = null;
            string str_SortColumn = null;
            XPathNavigator xpathNav_RecyleBinID = null;
            try
            {
                ObjConfiguration = new Configuration(SessionID, UserID, TenantName, CurrentLanguage);
                ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);

                //Prepare Search input xml for Section,collection and assets
                //Dam Recycle bin should contain all the three levels of dam content (1) Assets (2)Collection (3)Section..
                strbld_SearchConfig = new StringBuilder();

                //Set sort order column and order passed as action arguments
                if (!string.IsNullOrEmpty(sortSortArgumentList.SortColumn))
                {
                    str_SortColumn = sortSortArgumentList.SortColumn;
                }
                else
                {
                    str_SortColumn = "NAME";
                }
                if (!string.IsNullOrEmpty(sortSortArgumentList.SortOrder))
                {
                    str_SortOrder = sortSortArgumentList.SortOrder;
                }
                else
                {
                    str_SortOrder = "ASC";
                }

                // The SEARCH targets RECYCLEBIN without authorization. It holds three
                // relationships, sections, collections and assets, each limited to MARKEDASDELETED
                // = 1.
                strbld_SearchConfig.Append("<SEARCH>");
                strbld_SearchConfig.Append(GetSessionInfoNode());
                strbld_SearchConfig.Append("<TARGETOBJECT>RECYCLEBIN</TARGETOBJECT>");
                strbld_SearchConfig.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                strbld_SearchConfig.Append("<AUTHORIZATIONREQUIRED>FALSE</AUTHORIZATIONREQUIRED>");
                strbld_SearchConfig.Append("<TARGETENTITY>");
                strbld_SearchConfig.Append("<PRIVILEGENAME>READ</PRIVILEGENAME>");

                #region 1.Section query

                // Sections select ID and NAME and always sort by NAME in the chosen order.
                strbld_SearchConfig.Append("<RELATIONSHIP NAME=\"RECYCLEBIN_SECTION\">");
                //Filterlist                   
                strbld_SearchConfig.Append(@"<FILTERLIST>
                                            <FILTER>
                                                <EXPRESSION>MARKEDASDELETED</EXPRESSION>
                                                <OPERATOR>EQUALTO</OPERATOR>
                                                <EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                                                <ISCASESENSITIVE>False</ISCASESENSITIVE>
                                            </FILTER>
                                        </FILTERLIST>");
                //select list

                strbld_SearchConfig.Append("<SELECTLIST>");
                /******** Begin: Select Field: SectionID *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.Append("<FIELDNAME>SECTIONID</FIELDNAME>");
                strbld_SearchConfig.Append("<ALIAS>SECTIONID</ALIAS>");
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: SectionID *******/

                /******** Begin: Select Field: NAME *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.Append("<FIELDNAME>NAME</FIELDNAME>");
                strbld_SearchConfig.Append("<ALIAS>NAME</ALIAS>");
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: NAME *******/
                strbld_SearchConfig.Append("</SELECTLIST>");

                // Sort List = "Field: NAME" - ["DESC"/"ASC"]
                strbld_SearchConfig.Append("<SORTLIST>");
                strbld_SearchConfig.Append("<SORTEXPRESSION>");
                strbld_SearchConfig.AppendFormat("<SORTORDER>{0}</SORTORDER>", str_SortOrder);
                strbld_SearchConfig.Append("<COLUMNNAME>NAME</COLUMNNAME>");
                strbld_SearchConfig.Append("</SORTEXPRESSION>");
                strbld_SearchConfig.Append("</SORTLIST>");
                strbld_SearchConfig.Append("</RELATIONSHIP>");
                #endregion 1.Section query

                #region 2. Collection query

                // Collections select ID and NAME and likewise sort by NAME.
                strbld_SearchConfig.Append("<RELATIONSHIP NAME=\"RECYCLEBIN_COLLECTION\">");
                //Filterlist                   
                strbld_SearchConfig.Append(@"<FILTERLIST>
                                            <FILTER>
                                                <EXPRESSION>MARKEDASDELETED</EXPRESSION>
                                                <OPERATOR>EQUALTO</OPERATOR>
                                                <EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                                                <ISCASESENSITIVE>False</ISCASESENSITIVE>
                                            </FILTER>
                                        </FILTERLIST>");
                //select list

                strbld_SearchConfig.Append("<SELECTLIST>");
                /******** Begin: Select Field: COLLECTIONID *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.Append("<FIELDNAME>COLLECTIONID</FIELDNAME>");
                strbld_SearchConfig.Append("<ALIAS>COLLECTIONID</ALIAS>");
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: COLLECTIONID *******/

                /******** Begin: Select Field: NAME *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.Append("<FIELDNAME>NAME</FIELDNAME>");
                strbld_SearchConfig.Append("<ALIAS>NAME</ALIAS>");
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: NAME *******/
                strbld_SearchConfig.Append("</SELECTLIST>");

                // Sort List = "Field: NAME" - ["DESC"/"ASC"]
                strbld_SearchConfig.Append("<SORTLIST>");
                strbld_SearchConfig.Append("<SORTEXPRESSION>");
                strbld_SearchConfig.AppendFormat("<SORTORDER>{0}</SORTORDER>", str_SortOrder);
                strbld_SearchConfig.Append("<COLUMNNAME>NAME</COLUMNNAME>");
                strbld_SearchConfig.Append("</SORTEXPRESSION>");
                strbld_SearchConfig.Append("</SORTLIST>");
                strbld_SearchConfig.Append("</RELATIONSHIP>");
                #endregion 2. Collection query

                #region 3. Asset query
                // Only the asset relationship uses the chosen sort column, which is also selected
                // so it is present in the reply. Example: column CREATEDON with order DESC sorts
                // assets by CREATEDON DESC, while sections and collections sort by NAME DESC.
                strbld_SearchConfig.Append("<RELATIONSHIP NAME=\"RECYCLEBIN_DIGITALASSET\">");
                //Filterlist                   
                strbld_SearchConfig.Append(@"<FILTERLIST>
                                            <FILTER>
                                                <EXPRESSION>MARKEDASDELETED</EXPRESSION>
                                                <OPERATOR>EQUALTO</OPERATOR>
                                                <EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                                                <ISCASESENSITIVE>False</ISCASESENSITIVE>
                                            </FILTER>
                                        </FILTERLIST>");
                //select list

                strbld_SearchConfig.Append("<SELECTLIST>");
                /******** Begin: Select Field: DIGITALASSETID *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                strbld_SearchConfig.Append("<ALIAS>DIGITALASSETID</ALIAS>");
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: DIGITALASSETID *******/

                /******** Begin: Select Field: sort column *******/
                strbld_SearchConfig.Append("<EXPRESSION>");
                strbld_SearchConfig.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", str_SortColumn);
                strbld_SearchConfig.AppendFormat("<ALIAS>{0}</ALIAS>", str_SortColumn);
                strbld_SearchConfig.Append("</EXPRESSION>");
                /******** End: Select Field: sort column *******/
                strbld_SearchConfig.Append("</SELECTLIST>");

                // Sort List = "Field: sort column" - ["DESC"/"ASC"]
                strbld_SearchConfig.Append("<SORTLIST>");
                strbld_SearchConfig.Append("<SORTEXPRESSION>");
                strbld_SearchConfig.AppendFormat("<SORTORDER>{0}</SORTORDER>", str_SortOrder);
                strbld_SearchConfig.AppendFormat("<COLUMNNAME>{0}</COLUMNNAME>", str_SortColumn);
                strbld_SearchConfig.Append("</SORTEXPRESSION>");
                strbld_SearchConfig.Append("</SORTLIST>");
                strbld_SearchConfig.Append("</RELATIONSHIP>");
                #endregion 3. Asset query

                strbld_SearchConfig.Append("</TARGETENTITY>");
                strbld_SearchConfig.Append("</SEARCH>");
                
                // The reply is used even when an error was returned. An empty reply is replaced by
                // a placeholder so the parsing below does not fail.
                ErrorXML = ObjSearchConfiguration.GetHierarchialData(strbld_SearchConfig.ToString(), ref searchOutput);
                if (String.IsNullOrEmpty(searchOutput))
                {
                    searchOutput = "<SearchCollection><Search></Search></SearchCollection>";
                }

                xmldoc_RecycleOutput = new XPathDocument(new StringReader(searchOutput));
                xpathnav_RecycleOutput = xmldoc_RecycleOutput.CreateNavigator();

                // set the recyle id
                xpathNav_RecyleBinID = xpathnav_RecycleOutput.SelectSingleNode("RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBINID");
                // The first RECYCLEBINID under the RECYCLEBINCOLLECTION root sets the ref output.
                // With the placeholder nothing is found, and RecycleBinID keeps its input value.
                if (xpathNav_RecyleBinID != null)
                {
                    RecycleBinID = xpathNav_RecyleBinID.Value;
                }

                //Save output xml in temp location
                File.WriteAllText(OutputXmlPathForRecyleBinContents, xpathnav_RecycleOutput.OuterXml);

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ErrorXML;
        }

        /// <summary>
        /// Sends InputXml to RestoreDigitalAssets. Returns the service error, error XML, or an
        /// empty string on success. The local ErrorXML hides the shared field.
        /// </summary>
        public string RestoreDigitalAsset(string InputXml)
        {

            string ErrorXML = "";
            string str_DAM_WSURL = "";
            ALServiceHeader alDAMHeader = null;
            ALDAMWS objDAMWS = null;

            try
            {
                alDAMHeader = GetRequestHeader();
                str_DAM_WSURL = GetWebServiceURL("ALDAMWS");
                if ((str_DAM_WSURL != null) && (str_DAM_WSURL != ""))
                {
                    objDAMWS = new ALDAMWS();
                    objDAMWS.Url = str_DAM_WSURL;
                    objDAMWS.ALServiceHeaderValue = alDAMHeader;
                    ErrorXML = objDAMWS.RestoreDigitalAssets(InputXml);
                    
                    if (!string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;
                }
                else
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("Search Webservice not found.");
            }
            catch (Exception ex)
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ErrorXML;
            }
            return ErrorXML;
        }
        #endregion 
        
        /// <summary>
        /// Method to get the section configuration 
        /// </summary>
        /// <param name="SectionID">Section ID</param>
        /// <param name="AssetID">Asset ID</param>
        /// <param name="SectionConfigXmlDoc">Section Configuration</param>
        /// <returns>Error/null</returns>
        public string GetSectionConfiguration(string SectionID, string AssetID, ref string SectionConfigXmlDoc)
        {
            // Fetches a section's configuration with Get_Section_Configuration, filtered by
            // section and asset ID, into SectionConfigXmlDoc. If the session cache file for
            // SectionID exists, nothing is searched and null is returned with SectionConfigXmlDoc
            // unchanged. Returns DoSearch's error, null, or an exception message.
            string ConfigXMLTempPath = null;
            string str_SearchConfigPath = null;
            XmlDocument configxmldoc = null;
            XmlDocument searchconfigxmldoc = null;
            XmlNode getassetconfignode = null;
            XmlNode filternode = null;
            ErrorXML = null;
            try
            {
                // This is the same file name that GetSectionContents writes and the section
                // getters check.
                ConfigXMLTempPath = ALSolutionCommon.GetTempPath(SessionID) + @"\" + SectionID + "_SectionConfiguration.xml";
                if (!File.Exists(ConfigXMLTempPath))
                {
                    str_SearchConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");
                    configxmldoc = new XmlDocument();
                    configxmldoc.Load(str_SearchConfigPath);//read SearchConfiguration
                    getassetconfignode = configxmldoc.SelectSingleNode("descendant::Configuration[@ID='Get_Section_Configuration']");

                    if (getassetconfignode != null)
                    {
                        // A SECTIONID filter anywhere in the configuration is found by descendant
                        // search, while the asset filter is read from a fixed path.
                        filternode = getassetconfignode.SelectSingleNode("descendant::Filter[@Name='SECTIONID']/FilterValueList/FilterValue");
                        if (filternode != null)
                        {
                            filternode.InnerText = SectionID;
                        }
                        filternode = getassetconfignode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                        if (filternode != null)
                        {
                            filternode.InnerText = AssetID;
                        }

                        searchconfigxmldoc = new XmlDocument();
                        ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                        ObjSearchConfiguration.PrepareSearchInputXml(getassetconfignode, null, searchconfigxmldoc);

                        if (searchconfigxmldoc != null)
                        {
                            ErrorXML = ObjSearchConfiguration.DoSearch(searchconfigxmldoc.OuterXml, ref SectionConfigXmlDoc);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                ErrorXML = e.Message;
            }
            return ErrorXML;
        }

        #region Removal of duplicate nodes methods
                
        /// <summary>
        /// Merges two asset lists without repeating IDs. The list with more DIGITALASSETID elements
        /// is copied whole, then each asset of the other list whose ID is not in it is appended.
        /// Both inputs must be non-empty, or the result is an empty DIGITALASSETCOLLECTION.
        /// Example: section list 1,2 and asset list 2,3,4 give 2,3,4,1.
        /// </summary>
        public string RemoveDuplicateAssetNode(string SectionAssetListXml, string AssetListXML, ref string DistinctAssetListXML)
        {
            ErrorXML = null;
            List<string> IgnoreArray = new List<string>();
            StringBuilder dinistinctNodes = new StringBuilder();
            XPathDocument xpathdocasset = null;
            XPathNavigator xpathnavasset = null;
            XPathNodeIterator xpathnodeitsectasset = null;
            XPathNodeIterator xpathnodeitassetListasset = null;
            XPathDocument xpathdocsectasset = null;
            XPathNavigator xpathnavsectasset = null;
            XPathNavigator xpathnavtempasset = null;
            try
            {
                dinistinctNodes.Append("<DIGITALASSETCOLLECTION>");

                if (!string.IsNullOrEmpty(SectionAssetListXml) && !string.IsNullOrEmpty(AssetListXML))
                {
                    // Despite the names, xpathnavsectasset and xpathnodeitassetListasset read
                    // AssetListXML, while xpathnavasset and xpathnodeitsectasset read
                    // SectionAssetListXml.
                    xpathdocsectasset = new XPathDocument(new StringReader(AssetListXML));
                    xpathnavsectasset = xpathdocsectasset.CreateNavigator();
                    xpathnodeitassetListasset = xpathnavsectasset.Select("descendant::DIGITALASSETID");

                    xpathdocasset = new XPathDocument(new StringReader(SectionAssetListXml));
                    xpathnavasset = xpathdocasset.CreateNavigator();
                    xpathnodeitsectasset = xpathnavasset.Select("descendant::DIGITALASSETID");

                    
                    // When both lists are the same length, AssetListXML is the base.
                    if (xpathnodeitsectasset.Count <= xpathnodeitassetListasset.Count)
                    {
                        // The base list's children are copied as XML text from its first
                        // DIGITALASSETCOLLECTION.
                        dinistinctNodes.Append(xpathnavsectasset.SelectSingleNode("descendant::DIGITALASSETCOLLECTION").InnerXml);

                        foreach (XPathNavigator xpathnavtempnodeitsectasset in xpathnodeitsectasset)
                        {
                            // Membership is tested on the exact text of DIGITALASSETID in the base
                            // list, with the ID inserted into the XPath as given.
                            xpathnavtempasset = xpathnavsectasset.SelectSingleNode("descendant::DIGITALASSETID[text()='" + xpathnavtempnodeitsectasset.Value + "']");

                            if (xpathnavtempasset == null)
                            {
                                // The parent of the ID element, the enclosing asset entry, is what
                                // gets appended.
                                if (xpathnavtempnodeitsectasset.MoveToParent())
                                {
                                    dinistinctNodes.Append(xpathnavtempnodeitsectasset.OuterXml);
                                }
                            }
                        }
                    }
                    else
                    {
                        dinistinctNodes.Append(xpathnavasset.SelectSingleNode("descendant::DIGITALASSETCOLLECTION").InnerXml);

                        foreach (XPathNavigator xpathnavtempnodeitassetListasset in xpathnodeitassetListasset)
                        {
                            xpathnavtempasset = xpathnavasset.SelectSingleNode("descendant::DIGITALASSETID[text()='" + xpathnavtempnodeitassetListasset.Value + "']");

                            if (xpathnavtempasset == null)
                            {
                                if (xpathnavtempnodeitassetListasset.MoveToParent())
                                {
                                    dinistinctNodes.Append(xpathnavtempnodeitassetListasset.OuterXml);
                                }
                            }
                        }
                    }
                }
                dinistinctNodes.Append("</DIGITALASSETCOLLECTION>");
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }
            // Set even after an exception, in which case it holds the text built up to the
            // failure.
            DistinctAssetListXML = dinistinctNodes.ToString();
            return ErrorXML;
        }

        /// <summary>
        /// Same merge for COLLECTIONID. The list with more IDs is the base, with ties keeping
        /// CollectionListXML, and missing collections of the other list are appended. Empty input
        /// on either side gives an empty COLLECTIONCOLLECTION.
        /// </summary>
        public string RemoveDuplicateCollectionNode(string SectionCollListXML, string CollectionListXML, ref string DistinctCollectionListXML)
        {
            ErrorXML = null;
            List<string> IgnoreArray = new List<string>();
            StringBuilder dinistinctNodes = new StringBuilder();

            XPathDocument xpathdoccoll = null;
            XPathNavigator xpathnavcoll = null;
            XPathNodeIterator xpathnodeitsectcoll = null;
            XPathNodeIterator xpathnodeitcolllist = null;
            XPathDocument xpathdocsectcoll = null;
            XPathNavigator xpathnavsectcoll = null;
            XPathNavigator xpathnavtempcoll = null;

            dinistinctNodes.Append("<COLLECTIONCOLLECTION>");
            try
            {
                if (!string.IsNullOrEmpty(SectionCollListXML) && !string.IsNullOrEmpty(CollectionListXML))
                {
                    // Despite the names, xpathnavsectcoll and xpathnodeitsectcoll read
                    // CollectionListXML, while xpathnavcoll and xpathnodeitcolllist read
                    // SectionCollListXML.
                    xpathdocsectcoll = new XPathDocument(new StringReader(CollectionListXML));
                    xpathnavsectcoll = xpathdocsectcoll.CreateNavigator();
                    xpathnodeitsectcoll = xpathnavsectcoll.Select("descendant::COLLECTIONID");

                    xpathdoccoll = new XPathDocument(new StringReader(SectionCollListXML));
                    xpathnavcoll = xpathdoccoll.CreateNavigator();
                    xpathnodeitcolllist = xpathnavcoll.Select("descendant::COLLECTIONID");

                    if (xpathnodeitcolllist.Count <= xpathnodeitsectcoll.Count)
                    {
                        dinistinctNodes.Append(xpathnavsectcoll.SelectSingleNode("descendant::COLLECTIONCOLLECTION").InnerXml);

                        foreach (XPathNavigator xpathnavtempcolllist in xpathnodeitcolllist)
                        {
                            xpathnavtempcoll = xpathnavsectcoll.SelectSingleNode("descendant::COLLECTIONID[text()='" + xpathnavtempcolllist.Value + "']");

                            if (xpathnavtempcoll == null)
                            {
                                if (xpathnavtempcolllist.MoveToParent())
                                {
                                    dinistinctNodes.Append(xpathnavtempcolllist.OuterXml);
                                }
                            }
                        }
                    }
                    else
                    {
                        dinistinctNodes.Append(xpathnavcoll.SelectSingleNode("descendant::COLLECTIONCOLLECTION").InnerXml);

                        foreach (XPathNavigator xpathnavtempcollsectlist in xpathnodeitsectcoll)
                        {
                            xpathnavtempcoll = xpathnavcoll.SelectSingleNode("descendant::COLLECTIONID[text()='" + xpathnavtempcollsectlist.Value + "']");

                            if (xpathnavtempcoll == null)
                            {
                                if (xpathnavtempcollsectlist.MoveToParent())
                                {
                                    dinistinctNodes.Append(xpathnavtempcollsectlist.OuterXml);
                                }
                            }
                        }
                    }
                }
                dinistinctNodes.Append("</COLLECTIONCOLLECTION>");
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }

            // Set even after an exception, holding the partial text built so far.
            DistinctCollectionListXML = dinistinctNodes.ToString();
            return ErrorXML;
        }

        #endregion Removal of duplicate nodes methods
			
        #region Get Child Assets
        /// <summary>
        /// Runs the search built from ConfigurationNode. Returns the first CONTENTREVISIONID in
        /// CurrentRevisionID, and that result's child DIGITALASSET elements in ChildAssetIDList,
        /// wrapped as SEARCHOUTPUTXML/DIGITALASSETCOLLECTION. Returns DoSearch's error or null;
        /// exceptions become error XML.
        /// </summary>
        public string GetChildAssets(XmlNode ConfigurationNode, string ParentAssetID, ref string ChildAssetIDList, ref string CurrentRevisionID)
        {
            string currentoutput = "";
            ErrorXML = null;
            Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration objSearchConfig = null;
            XmlDocument inputdoc = null;
            
            try
            {
                // The output starts with the opening tag, so even an empty or failed search yields
                // <SEARCHOUTPUTXML></SEARCHOUTPUTXML>.
                ChildAssetIDList = "<SEARCHOUTPUTXML>";
                
                inputdoc = new XmlDocument();

                objSearchConfig = new Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                objSearchConfig.PrepareSearchInputXml(ConfigurationNode, null, inputdoc);
                if (inputdoc != null)
                {
                    ErrorXML = objSearchConfig.DoSearch(inputdoc.OuterXml, ref currentoutput);
                    if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(currentoutput))
                    {
                        inputdoc = new XmlDocument();
                        inputdoc.LoadXml(currentoutput);
                        // The DIGITALASSETCOLLECTION is added only when a content revision is
                        // found; without one, the output has no collection element.
                        if (inputdoc.SelectSingleNode("descendant::CONTENTREVISION/CONTENTREVISIONID") != null)
                        {
                            CurrentRevisionID = inputdoc.SelectSingleNode("descendant::CONTENTREVISION/CONTENTREVISIONID").InnerText;

                            // Child assets are taken from every CONTENTREVISION_CHILDASSET in the
                            // reply and appended as complete elements.
                            XmlNodeList xmlNodeChildAssets = inputdoc.SelectNodes("descendant::CONTENTREVISION_CHILDASSET/DIGITALASSET");
                            ChildAssetIDList += "<DIGITALASSETCOLLECTION>";


                            for (int i = 0; i < xmlNodeChildAssets.Count; i++)
                            {
                                ChildAssetIDList += xmlNodeChildAssets[i].OuterXml;
                            }
                            ChildAssetIDList += "</DIGITALASSETCOLLECTION>";
                        }
                    }
                }
                ChildAssetIDList += "</SEARCHOUTPUTXML>";
            }
            catch (Exception e)
            {
                ErrorXML = e.Message;
                return ALSolutionCommon.PrepareErrorXML(ErrorXML);
            }
            return ErrorXML;
        }
        #endregion Get Child Assets

        #region Searchwithin Result
        /// <summary>
        /// Reduces a search reply in OutputXml to the assets and collections that have a section,
        /// replacing OutputXml with a compact SEARCHOUTPUTXML. CheckAccessFor picks the part:
        /// DIGITALASSETCOLLECTION builds both lists, DIGITALASSET only assets, COLLECTION only
        /// collections, and other values give an empty SEARCHOUTPUTXML. Returns null or an
        /// exception message.
        /// </summary>
        public string GetAccesswiseDigitalAssetandCollections(ref string OutputXml, string CheckAccessFor)
        {
            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XPathNavigator xpathNode_RelatedAssetList = null;
            XPathNodeIterator xpathNodeIter_Section = null;

            const string Str_RootTag = "DIGITALASSET";
            System.Text.StringBuilder SearchOutputXml = new StringBuilder();
            string ErrorXml = null;
            string str_SortColumn = null;
            try
            {
                 // The sort column is upper-cased because it is used as an element name in the
                 // selections below. An empty column falls back to NAME.
                 if (!string.IsNullOrEmpty(sortSortArgumentList.SortColumn))
                {
                    str_SortColumn = sortSortArgumentList.SortColumn;
                    str_SortColumn = str_SortColumn.ToUpper();
                }
                else
                {
                    str_SortColumn = "NAME";
                }	
                xpathDoc = new XPathDocument(new StringReader(OutputXml));
                xpathNav = xpathDoc.CreateNavigator();

                SearchOutputXml.Append("<SEARCHOUTPUTXML>");
                switch (CheckAccessFor.ToUpper())
                {
                    case "DIGITALASSETCOLLECTION":
                        SearchOutputXml.Append("<DIGITALASSETCOLLECTION>");
                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("descendant::DIGITALASSETCOLLECTION");
                        if (xpathNode_RelatedAssetList != null)
                        {
                            // Get the SECTIONID's
                            xpathNodeIter_Section = xpathNode_RelatedAssetList.Select("descendant::SECTION_DIGITALASSET/SECTION/SECTIONID");
                            // One DIGITALASSET entry is written per SECTIONID found. An asset
                            // listed under two sections appears twice, and one with no section is
                            // left out.
                            foreach (XPathNavigator xpathNav_Section in xpathNodeIter_Section)
                            {
                                // From the SECTIONID tag move up 3 levels to get the DIGITALASSET tag
                                if (xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent())
                                {
                                    // The three MoveToParent steps walk from SECTIONID through
                                    // SECTION and SECTION_DIGITALASSET up to the asset element.
                                    // The entry then copies the asset ID, the sort column element
                                    // and ISCHILD when present, each taken as the first descendant
                                    // match.
                                    SearchOutputXml.Append("<" + Str_RootTag + ">");
                                    if (xpathNav_Section.SelectSingleNode("descendant::" + Str_RootTag + "ID") != null)
                                        SearchOutputXml.AppendFormat("<" + Str_RootTag + "ID>{0}</" + Str_RootTag + "ID>", xpathNav_Section.SelectSingleNode("descendant::" + Str_RootTag + "ID").Value);
                                    if (xpathNav_Section.SelectSingleNode("descendant::" + str_SortColumn) != null)
                                        SearchOutputXml.Append(xpathNav_Section.SelectSingleNode("descendant::" + str_SortColumn).OuterXml);
                                    if (xpathNav_Section.SelectSingleNode("descendant::ISCHILD") != null)
                                        SearchOutputXml.AppendFormat("<ISCHILD>{0}</ISCHILD>", xpathNav_Section.SelectSingleNode("descendant::ISCHILD").Value);
                                    SearchOutputXml.Append("</" + Str_RootTag + ">");
                                }
                            }
                        }
                        SearchOutputXml.Append("</DIGITALASSETCOLLECTION>");

                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("descendant::COLLECTIONCOLLECTION");
                        SearchOutputXml.Append("<COLLECTIONCOLLECTION>");
                        if (xpathNode_RelatedAssetList != null)
                        {
                            // Get the SECTIONID's
                            xpathNodeIter_Section = xpathNode_RelatedAssetList.Select("descendant::SECTION_COLLECTION/SECTION/SECTIONID");
                            foreach (XPathNavigator xpathNav_Section in xpathNodeIter_Section)
                            {
                                // From the SECTIONID tag move up 3 levels to get the COLLECTION tag
                                if (xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent())
                                {
                                    SearchOutputXml.Append("<COLLECTION>");
                                    // COLLECTIONID is required: a collection without one throws
                                    // here, and the whole reshaping ends with the exception
                                    // message. NAME is cleaned with TrimAndReplaceSpecialChars
                                    // before it is written.
                                    SearchOutputXml.AppendFormat("<COLLECTIONID>{0}</COLLECTIONID>", xpathNav_Section.SelectSingleNode("descendant::COLLECTIONID").Value);
                                    if (xpathNav_Section.SelectSingleNode("descendant::NAME") != null)
                                        SearchOutputXml.AppendFormat("<NAME>{0}</NAME>", ALSolutionCommon.TrimAndReplaceSpecialChars(xpathNav_Section.SelectSingleNode("descendant::NAME").Value));
                                    SearchOutputXml.Append("</COLLECTION>");
                                }
                            }
                        }
                        SearchOutputXml.Append("</COLLECTIONCOLLECTION>");
                        break;
                    // Asset-only variant of the first case.
                    case "DIGITALASSET":
                        SearchOutputXml.Append("<DIGITALASSETCOLLECTION>");
                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("descendant::DIGITALASSETCOLLECTION");
                        if (xpathNode_RelatedAssetList != null)
                        {
                            // Get the SECTIONID's
                            xpathNodeIter_Section = xpathNode_RelatedAssetList.Select("descendant::SECTION_DIGITALASSET/SECTION/SECTIONID");
                            foreach (XPathNavigator xpathNav_Section in xpathNodeIter_Section)
                            {
                                // From the SECTIONID tag move up 3 levels to get the DIGITALASSET tag
                                if (xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent())
                                {
                                    SearchOutputXml.Append("<" + Str_RootTag + ">");
                                    if (xpathNav_Section.SelectSingleNode("descendant::" + Str_RootTag + "ID") != null)
                                        SearchOutputXml.AppendFormat("<" + Str_RootTag + "ID>{0}</" + Str_RootTag + "ID>", xpathNav_Section.SelectSingleNode("descendant::" + Str_RootTag + "ID").Value);
                                    if (xpathNav_Section.SelectSingleNode("descendant::" + str_SortColumn) != null)
                                        SearchOutputXml.Append(xpathNav_Section.SelectSingleNode("descendant::" + str_SortColumn).OuterXml);
                                    if (xpathNav_Section.SelectSingleNode("descendant::ISCHILD") != null)
                                        SearchOutputXml.AppendFormat("<ISCHILD>{0}</ISCHILD>", xpathNav_Section.SelectSingleNode("descendant::ISCHILD").Value);
                                    SearchOutputXml.Append("</" + Str_RootTag + ">");
                                }
                            }
                        }
                        SearchOutputXml.Append("</DIGITALASSETCOLLECTION>");
                        break;
                    // Collection-only variant of the first case.
                    case "COLLECTION":
                        xpathNode_RelatedAssetList = xpathNav.SelectSingleNode("descendant::COLLECTIONCOLLECTION");
                        SearchOutputXml.Append("<COLLECTIONCOLLECTION>");
                        if (xpathNode_RelatedAssetList != null)
                        {
                            // Get the SECTIONID's
                            xpathNodeIter_Section = xpathNode_RelatedAssetList.Select("descendant::SECTION_COLLECTION/SECTION/SECTIONID");
                            foreach (XPathNavigator xpathNav_Section in xpathNodeIter_Section)
                            {
                                // From the SECTIONID tag move up 3 levels to get the COLLECTION tag
                                if (xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent() && xpathNav_Section.MoveToParent())
                                {
                                    SearchOutputXml.Append("<COLLECTION>");
                                    SearchOutputXml.AppendFormat("<COLLECTIONID>{0}</COLLECTIONID>", xpathNav_Section.SelectSingleNode("descendant::COLLECTIONID").Value);
                                    if (xpathNav_Section.SelectSingleNode("descendant::NAME") != null)
                                        SearchOutputXml.AppendFormat("<NAME>{0}</NAME>", ALSolutionCommon.TrimAndReplaceSpecialChars(xpathNav_Section.SelectSingleNode("descendant::NAME").Value));
                                    SearchOutputXml.Append("</COLLECTION>");
                                }
                            }
                        }
                        SearchOutputXml.Append("</COLLECTIONCOLLECTION>");
                        break;
                    default:
                        break;
                }
                SearchOutputXml.Append("</SEARCHOUTPUTXML>");

                OutputXml = SearchOutputXml.ToString();
            }
            catch (Exception ex)
            {
                ErrorXml = ex.Message;
            }

            return ErrorXml;
        }

        /// <summary>
        /// Method to get the max access right for the list of DigitalAssets/ Sections
        /// </summary>
        /// <param name="InputType"></param>
        /// <param name="IDListXML"></param>
        /// <returns></returns>
        public string GetMaxAccessRight(string InputType, string IDListXML, ref string IDListXMLWithAccessRights)
        {
            // Adds an ACCESSRIGHT element to each section in a section list. The list is either
            // found by searching the sections of the given assets or taken from IDListXML as is.
            // DAM_SectionFacad.GetMaxAccessRightEx supplies the rights, which are merged back into
            // the section list and returned in IDListXMLWithAccessRights. Returns null, the search
            // or rights error, or error XML for exceptions; empty IDListXML does nothing.
            DAM_SectionFacad objSectionFacade = null;
            Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration objSearchconfigFacade = null;

            XPathDocument AssetIdListXmlDoc = null;
            XPathNavigator AssetIdListanv = null;
            XPathNodeIterator DigitalAssetIdIter = null;

            XPathNavigator SecIdListnav = null;
            XPathNodeIterator SecListIter = null;

            StringBuilder DigitalAssetID = null;
            StringBuilder SearchXML = null;
            string str_separator = "";
            string str_OutPut = null;
            string str_SortColumn = null;
            string str_SortOrder = null;

            string SectionId = null;
            string AccessRight = null;
            XmlDocument SecIdListXmlDoc = null;
            XmlElement AccessRightElement = null;
            XmlNode SectionNode = null;
            ErrorXML = null;
            try
            {
                if (!string.IsNullOrEmpty(IDListXML))
                {
                    objSearchconfigFacade = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                    objSectionFacade = new DAM_SectionFacad(SessionID, UserID, TenantName, CurrentLanguage);
                    //Get the Section Id From DigitalAsset Base on Search XML
                    if (SearchForSectionToGetAccessRight)
                    {
                        // InputType is upper-cased because it becomes part of the relationship
                        // name; digitalasset gives SECTION_DIGITALASSET.
                        InputType = InputType.ToUpper();
                        DigitalAssetID = new StringBuilder();

                        AssetIdListXmlDoc = new XPathDocument(new StringReader(IDListXML));
                        AssetIdListanv = AssetIdListXmlDoc.CreateNavigator();
                        DigitalAssetIdIter = AssetIdListanv.Select("descendant::DIGITALASSETID");

                        // IDs are joined with a separator that is set after the first item, so 5,
                        // 7 and 9 give 5,7,9.
                        foreach (XPathNavigator digitalAssetIdNav in DigitalAssetIdIter)
                        {
                            DigitalAssetID.AppendFormat("{0}{1}", str_separator, digitalAssetIdNav.Value);
                            str_separator = ",";
                        }

                        if (!string.IsNullOrEmpty(sortSortArgumentList.SortColumn))
                        {
                            str_SortColumn = sortSortArgumentList.SortColumn;
                        }
                        else
                        {
                            str_SortColumn = "NAME";
                        }
                        if (!string.IsNullOrEmpty(sortSortArgumentList.SortOrder))
                        {
                            str_SortOrder = sortSortArgumentList.SortOrder;
                        }
                        else
                        {
                            str_SortOrder = "ASC";
                        }

                        SearchXML = new StringBuilder();
                        // The search targets SECTION without authorization, filtered by the asset
                        // IDs over the SECTION_ relationship, and selects SECTIONID, NAME and PATH
                        // sorted by NAME. It nests the matching assets with their ID and the sort
                        // column.
                        SearchXML.Append("<SEARCH>");
                        SearchXML.Append(GetSessionInfoNode());
                        //Get the sections of the given assets
                        SearchXML.Append("<TARGETOBJECT>SECTION</TARGETOBJECT>");
                        SearchXML.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                        SearchXML.Append("<AUTHORIZATIONREQUIRED>FALSE</AUTHORIZATIONREQUIRED>");

                        SearchXML.Append("<TARGETENTITY>");
                        SearchXML.Append("<PRIVILEGENAME>READ</PRIVILEGENAME>");
                        //Filterlist                   
                        SearchXML.Append("<FILTERLIST>");
                        SearchXML.Append("<FILTER>");
                        SearchXML.Append("<FILTERID>1</FILTERID>");
                        SearchXML.Append("<EXPRESSION>DIGITALASSETID</EXPRESSION>");
                        SearchXML.Append("<OPERATOR>IN</OPERATOR>");
                        // The list is wrapped in parentheses for the IN operator, such as (5,7,9);
                        // with no IDs this becomes ().
                        SearchXML.AppendFormat("<EXPRESSIONVALUE>({0})</EXPRESSIONVALUE>", DigitalAssetID.ToString());
                        SearchXML.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        SearchXML.AppendFormat("<RELATIONSHIPNAME>SECTION_{0}</RELATIONSHIPNAME>", InputType);
                        SearchXML.Append("</FILTER>");
                        SearchXML.Append("</FILTERLIST>");

                        //select list
                        SearchXML.Append("<SELECTLIST>");
                        /******** Begin: Select Field: SectionID *******/
                        SearchXML.Append("<EXPRESSION>");
                        SearchXML.Append("<FIELDNAME>SECTIONID</FIELDNAME>");
                        SearchXML.Append("<ALIAS>SECTIONID</ALIAS>");
                        SearchXML.Append("</EXPRESSION>");
                        /******** End: Select Field: SectionID *******/

                        /******** Begin: Select Field: NAME *******/
                        SearchXML.Append("<EXPRESSION>");
                        SearchXML.Append("<FIELDNAME>NAME</FIELDNAME>");
                        SearchXML.Append("<ALIAS>NAME</ALIAS>");
                        SearchXML.Append("</EXPRESSION>");

                        SearchXML.Append("<EXPRESSION>");
                        SearchXML.Append("<FIELDNAME>PATH</FIELDNAME>");
                        SearchXML.Append("<ALIAS>PATH</ALIAS>");
                        SearchXML.Append("</EXPRESSION>");

                        /******** End: Select Field: NAME *******/
                        SearchXML.Append("</SELECTLIST>");

                        // Sort List = "Field: NAME" - ["DESC"/"ASC"]
                        SearchXML.Append("<SORTLIST>");
                        SearchXML.Append("<SORTEXPRESSION>");
                        SearchXML.AppendFormat("<SORTORDER>{0}</SORTORDER>", str_SortOrder);
                        SearchXML.Append("<COLUMNNAME>NAME</COLUMNNAME>");
                        SearchXML.Append("</SORTEXPRESSION>");
                        SearchXML.Append("</SORTLIST>");

                        //RelationShip
                        SearchXML.AppendFormat("<RELATIONSHIP NAME=\"SECTION_{0}\">", InputType);
                        //Filterlist                   
                        SearchXML.Append("<FILTERLIST>");
                        SearchXML.Append("<FILTER>");
                        SearchXML.Append("<FILTERID>1</FILTERID>");
                        SearchXML.Append("<EXPRESSION>DIGITALASSETID</EXPRESSION>");
                        SearchXML.Append("<OPERATOR>IN</OPERATOR>");
                        SearchXML.AppendFormat("<EXPRESSIONVALUE>({0})</EXPRESSIONVALUE>", DigitalAssetID.ToString());
                        SearchXML.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        SearchXML.Append("</FILTER>");
                        SearchXML.Append("</FILTERLIST>");

                        //select list
                        SearchXML.Append("<SELECTLIST>");
                        /******** Begin: Select Field: DIGITALASSETID *******/
                        SearchXML.Append("<EXPRESSION>");
                        SearchXML.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                        SearchXML.Append("<ALIAS>DIGITALASSETID</ALIAS>");
                        SearchXML.Append("</EXPRESSION>");
                        /******** End: Select Field: DIGITALASSETID *******/

                        /******** Begin: Select Field: sort column *******/
                        SearchXML.Append("<EXPRESSION>");
                        SearchXML.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", str_SortColumn);
                        SearchXML.AppendFormat("<ALIAS>{0}</ALIAS>", str_SortColumn);
                        SearchXML.Append("</EXPRESSION>");
                        /******** End: Select Field: sort column *******/
                        SearchXML.Append("</SELECTLIST>");

                        // Sort List = "Field: sort column" - ["DESC"/"ASC"]
                        SearchXML.Append("<SORTLIST>");
                        SearchXML.Append("<SORTEXPRESSION>");
                        SearchXML.AppendFormat("<SORTORDER>{0}</SORTORDER>", str_SortOrder);
                        SearchXML.AppendFormat("<COLUMNNAME>{0}</COLUMNNAME>", str_SortColumn);
                        SearchXML.Append("</SORTEXPRESSION>");
                        SearchXML.Append("</SORTLIST>");
                        SearchXML.Append("</RELATIONSHIP>");
                        SearchXML.Append("</TARGETENTITY>");
                        SearchXML.Append("</SEARCH>");

                        ErrorXML = objSearchconfigFacade.GetHierarchialData(SearchXML.ToString(), ref str_OutPut);
                    }
                    else
                    {
                        // Without the section search, the input must already be a section list in
                        // the shape GetMaxAccessRightEx reads.
                        str_OutPut = IDListXML;
                    }

                    //Get Max Access Rigt for the Section ID
                    if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(str_OutPut))
                    {
                        ErrorXML = objSectionFacade.GetMaxAccessRightEx(str_OutPut, ref IDListXMLWithAccessRights);
                        if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(IDListXMLWithAccessRights))
                        {
                            SecIdListXmlDoc = new XmlDocument();
                            // The section list is parsed as a DOM so ACCESSRIGHT elements can be
                            // appended to it; the rights result is only read.
                            SecIdListXmlDoc.LoadXml(str_OutPut);
                            SecIdListnav = new XPathDocument(new StringReader(IDListXMLWithAccessRights)).CreateNavigator();

                            SecListIter = SecIdListnav.Select("descendant::SECTION");
                            foreach (XPathNavigator navSecId in SecListIter)
                            {
                                // Each SECTION in the rights result must have SECTIONID and
                                // ACCESSRIGHT, and its ID must exist in the section list.
                                // Otherwise a null node throws and error XML is returned.
                                SectionId = navSecId.SelectSingleNode("SECTIONID").Value;
                                AccessRight = navSecId.SelectSingleNode("ACCESSRIGHT").Value;

                                AccessRightElement = SecIdListXmlDoc.CreateElement("ACCESSRIGHT");
                                AccessRightElement.InnerText = AccessRight;

                                // Matching is by exact SECTIONID text, and the element goes under
                                // the first matching SECTION. A section ID repeated in the rights
                                // result adds a second ACCESSRIGHT there.
                                SectionNode = SecIdListXmlDoc.SelectSingleNode("//SECTION/SECTIONID[text()='" + SectionId + "']");
                                SectionNode.ParentNode.AppendChild(AccessRightElement);
                            }
                            // The merged section list replaces the raw rights result in the
                            // output.
                            IDListXMLWithAccessRights = SecIdListXmlDoc.OuterXml;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            }

            return ErrorXML;
        }
        #endregion Searchwithin Result

        #region Markas Delete

        /// <summary>
        /// Detaches the children in InputXml from ParentID through DisAssociateParentChild. The
        /// proxy and header are created before the try, so failures there propagate to the caller.
        /// </summary>
        public string DissassociateChild(string InputXml, string ParentID)
        {
            string str_ALDAM_WSURL = null;
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ALServiceHeader alDAMHeader = null;

            alDAMHeader = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = alDAMHeader;
            ObjALSolutionCommon = new ALSolutionCommon();
            ErrorXML = null;
            ulong ulngParentID = 0;

            try
            {
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    ObjDamService.Url = str_ALDAM_WSURL;
                    // Call the ALDAM Webservice method - DisAssociateParentChild
                    ulngParentID = System.Convert.ToUInt64(ParentID);
                    // ParentID is converted to an unsigned 64-bit number just above. Negative,
                    // non-numeric or too-large text throws and returns error XML; a null ParentID
                    // converts to 0.
                    ErrorXML = ObjDamService.DisAssociateParentChild(ulngParentID, InputXml);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        #endregion MarkasDelete

        #region Conversion Methods

        /// <summary>
        /// Asks the DAM service to convert the asset to PDF, with the converted file's path
        /// returned in outFilePath. DigitalAssetID must parse as an unsigned 64-bit number, or
        /// error XML is returned. Setup before the try throws to the caller.
        /// </summary>
        public string ConvertPPTToPDF(string DigitalAssetID, ref string outFilePath)
        {
            string str_ALDAM_WSURL = null;
            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            ALServiceHeader alDAMHeader = null;

            alDAMHeader = GetRequestHeader();
            ObjDamService.ALServiceHeaderValue = alDAMHeader;
            ObjALSolutionCommon = new ALSolutionCommon();

            ErrorXML = null;
            try
            {
                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (str_ALDAM_WSURL != null && str_ALDAM_WSURL != "")
                {
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.ConvertPPTToPDF(System.Convert.ToUInt64(DigitalAssetID), ref outFilePath);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }

            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Copies a converted file into the tenant download folder under FileName and returns its
        /// HTTP URL in FilePath. Returns null, a fixed download error message, or an exception
        /// message.
        /// </summary>
        public string GetFileFromOutBox(string ConvertedFilePath,string FileName,ref string FilePath)
        {
            XmlDocument inputDoc = null;
            XmlNode sourcePathNode = null;
            string downloadPath = null;
            StringBuilder FileSystemNode = null;
            FileTransfer fileTransfer = null;
            string FileInput = null;

            FileSystemNode = new StringBuilder();
            //Preparing FileSystem node again as per requirements.
            FileSystemNode.AppendFormat("<FILE><SOURCEPATH>");
            FileSystemNode.AppendFormat(ConvertedFilePath);
            FileSystemNode.AppendFormat("</SOURCEPATH></FILE>");
            try
            {                
                fileTransfer = new FileTransfer(SessionID, UserID, TenantName, CurrentLanguage);
                downloadPath = ALSolutionCommon.GetDownloadFilePath(TenantName);
                // The download folder is created if missing; CreateDirectory leaves an existing
                // folder as it is.
                System.IO.Directory.CreateDirectory(downloadPath);
                fileTransfer.GetFilePath = downloadPath;
                // DownloadFileName sets the name the copy is saved under, which is also the name
                // used in the returned URL.
                fileTransfer.DownloadFileName = FileName;
                FileInput = FileSystemNode.ToString();

                ErrorXML = fileTransfer.GetFile(ref FileInput);
                
                if (ErrorXML != null)
                {
                    // Any transfer error is replaced by this fixed message, so the transfer's own
                    // error text is not returned.
                    ErrorXML = "Error in downloading files";
                }
                else
                {
                    inputDoc = new XmlDocument();
                    inputDoc.LoadXml(FileInput);
                    sourcePathNode = inputDoc.SelectSingleNode("descendant::FILE");
                    if (sourcePathNode != null)
                    {
                        XmlNode xmlnode_RootPath = sourcePathNode.SelectSingleNode("DESTINATIONPATH");
                        FilePath = ALSolutionCommon.GetHTTPDownloadFilePath(TenantName);
                        // FilePath is the HTTP download path, a slash and FileName. It is set only
                        // when the reply has a FILE element; otherwise it keeps its input value.
                        FilePath = FilePath + "/" + FileName;
                    }                    
                }
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }

            return ErrorXML;
        }


        #endregion Conversion Methods
        /// <summary>
        /// Normalises the sort settings for ALSolutionCommon.GetSortedXML and returns its sorted
        /// list in OutputXml, or the exception message.
        /// </summary>
        private string SortSearchResults(string InputXml, string SortColumn, string SortOrder, string SortDataType, ref string OutputXml)
        {
            string ErrorXML = null;

            try
            {
                // ASC in any case becomes ASCENDING; every other value, including DESC and an
                // empty string, becomes DESCENDING. A null SortOrder throws and is returned as a
                // message.
                if (SortOrder.ToUpper().Equals("ASC"))
                {
                    SortOrder = "ASCENDING";
                }
                else
                {
                    SortOrder = "DESCENDING";
                }

                // An explicit data type wins. Otherwise it is derived from the column: NAME is
                // TEXT, DOWNLOADCOUNT is NUMBER, CREATEDON is ALDate, and any other column keeps
                // the empty value.
                if (string.IsNullOrEmpty(SortDataType))
                {
                    switch (SortColumn.ToUpper())
                    {
                        case "NAME":
                            {
                                SortDataType = "TEXT";
                            }
                            break;
                        case "DOWNLOADCOUNT":
                            {
                                SortDataType = "NUMBER";
                            }
                            break;
                        case "CREATEDON":
                            {
                                SortDataType = "ALDate";
                            }
                            break;
                    }
                }

                // OutputXml is set only by GetSortedXML; if it fails, the caller's value is left
                // as it was.
                ALSolutionCommon.GetSortedXML(InputXml, SortColumn, SortDataType, SortOrder, TenantName, ref OutputXml);
            }
            catch (Exception ex)
            {
                ErrorXML = ex.Message;
            }
            return ErrorXML;
        }

        /// <summary>
        /// Reads the previous search result, returns its comma-separated asset and collection IDs
        /// through the ref parameters, and updates str_PreviousSearchString. The return value is
        /// DAMHelper's result, error XML for a missing file, or an exception message; the callers
        /// here ignore it.
        /// </summary>
        private string GetSearchwithinResultsAttribs(ref string str_DigitlAssetIDList, ref string str_CollectionIDList)
        {
            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XPathNavigator xpathNode_PreviousSearchString = null;
            string indentity = null;
            string str_SectionIDList = null;
            DAMHelper MyDAMHelperObj = null;
            try
            {
                // Nothing is read when neither previous-result field is set. The lists stay null,
                // and later checks treat that as no previous IDs.
                if (!string.IsNullOrEmpty(SearchResultIDListInputXMLPath) || !string.IsNullOrEmpty(SearchResultIDListInputXML))
                {
                    if (!string.IsNullOrEmpty(SearchResultIDListInputXML))
                    {
                        xpathDoc = new XPathDocument(new StringReader(SearchResultIDListInputXML));
                    }
                    else
                    {
                        if (!File.Exists(SearchResultIDListInputXMLPath))
                        {
                            return ALSolutionCommon.PrepareErrorXML("File does not exists.");
                        }
                        xpathDoc = new XPathDocument(SearchResultIDListInputXMLPath);
                    }

                    if (xpathDoc != null)
                    {
                        xpathNav = xpathDoc.CreateNavigator();

                        MyDAMHelperObj = new DAMHelper(SessionID, UserID, TenantName, CurrentLanguage);

                        // DAMHelper fills the section, collection and asset ID lists from the
                        // parsed document.
                        indentity = MyDAMHelperObj.GetCommaSeperatedIDList("", xpathDoc, ref str_SectionIDList, ref str_CollectionIDList, ref str_DigitlAssetIDList);

                        if (xpathNav != null)
                        {
                            xpathNode_PreviousSearchString = xpathNav.SelectSingleNode("descendant::LASTSEARCH/PREVSEARCHSTRING");
                            if (xpathNode_PreviousSearchString != null)
                            {
                                str_PreviousSearchString = xpathNode_PreviousSearchString.Value;

                                StringBuilder joinedstring = new StringBuilder();
                                // The previous and current strings are joined around " $AL$ "; red
                                // and car give "red $AL$ car". When either is empty, the previous
                                // string stays as read.
                                if (!string.IsNullOrEmpty(str_PreviousSearchString) && !string.IsNullOrEmpty(str_SearchString))
                                {
                                    joinedstring.AppendFormat("{0} {1} {2}", str_PreviousSearchString, "$AL$", str_SearchString);
                                    str_PreviousSearchString = joinedstring.ToString();

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                indentity = ex.Message;
            }
            return indentity;
        }

        #region Part-1 - Link

        /// <summary>
        /// Forwards LinkAssetXml to the DAM LinkAssets call, setting the header only once a URL is
        /// found. Return rules are the same as LockAssets.
        /// </summary>
        public string LinkAssets(string LinkAssetXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();

            try
            {
                ErrorXML = null;
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    alDAMHeader = GetRequestHeader();
                    ObjDamService.ALServiceHeaderValue = alDAMHeader;
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.LinkAssets(LinkAssetXml);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Same steps as LinkAssets, calling the service's UnLinkAssets method.
        /// </summary>
        public string UnLinkAssets(string UnLinkAssetXml)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();

            try
            {
                ErrorXML = null;
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    alDAMHeader = GetRequestHeader();
                    ObjDamService.ALServiceHeaderValue = alDAMHeader;
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.UnLinkAssets(UnLinkAssetXml);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Same steps as LinkAssets, passing the asset ID to MarkAsSourceAssetForLink.
        /// </summary>
        public string MarkAsSourceAssetForLink(string str_DigitalAssetID)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();

            try
            {
                ErrorXML = null;
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    alDAMHeader = GetRequestHeader();
                    ObjDamService.ALServiceHeaderValue = alDAMHeader;
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.MarkAsSourceAssetForLink(str_DigitalAssetID);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        /// <summary>
        /// Same steps as LinkAssets, passing the asset ID to UnMarkAsSourceAssetForLink.
        /// </summary>
        public string UnMarkAsSourceAssetForLink(string str_DigitalAssetID)
        {
            string str_ALDAM_WSURL = null;
            ALServiceHeader alDAMHeader = null;
            StringBuilder SessionInfo = new StringBuilder();

            try
            {
                ErrorXML = null;
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    alDAMHeader = GetRequestHeader();
                    ObjDamService.ALServiceHeaderValue = alDAMHeader;
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.UnMarkAsSourceAssetForLink(str_DigitalAssetID);

                    if (ErrorXML != null)
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        public string GetLinkedAssets(string Input, LINKED_ASSETLIST_InputType InputType, string OutputXmlPath, ref string LinkedAssetXML)
        {
            // Returns the assets linked to one asset. OUTPUTXML input is an existing result copied
            // to OutputXmlPath. DIGITALASSETID input builds a search, calls the DAM
            // GetLinkedAssets method, and writes SEARCHOUTPUTXML to the path and LinkedAssetXML,
            // listing the asset itself followed by its linked assets.
            string str_DAM_WSURL = null;
            StringBuilder strbldr_SearchConfig = new StringBuilder();
            string strLinkedAssets = null;
            XPathDocument xDocLinked = null;
            XPathNavigator xpNavLinked = null;
            StringBuilder sbOutput = new StringBuilder();

            try
            {
                switch (InputType)
                {
                    case LINKED_ASSETLIST_InputType.OUTPUTXML:
                        if (!string.IsNullOrEmpty(Input))
                        {
                            File.WriteAllText(OutputXmlPath, Input);
                        }
                        break;
                    case LINKED_ASSETLIST_InputType.DIGITALASSETID:
                        // Empty sort settings are written back into the shared
                        // sortSortArgumentList, so later calls on this instance see NAME and ASC
                        // as if they had been chosen.
                        if (string.IsNullOrEmpty(sortSortArgumentList.SortColumn))
                        {
                            sortSortArgumentList.SortColumn = "NAME";
                        }
                        if (string.IsNullOrEmpty(sortSortArgumentList.SortOrder))
                        {
                            sortSortArgumentList.SortOrder = "ASC";
                        }
                        strbldr_SearchConfig.Append("<SEARCH>");
                        strbldr_SearchConfig.Append(GetSessionInfoNode());
                        strbldr_SearchConfig.Append("<TARGETOBJECT>DIGITALASSET</TARGETOBJECT>");
                        strbldr_SearchConfig.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                        strbldr_SearchConfig.Append("<AUTHORIZATIONREQUIRED>TRUE</AUTHORIZATIONREQUIRED>");
                        // At most one source asset is requested, filtered by its ID and by not
                        // being marked as deleted.
                        strbldr_SearchConfig.Append("<MAXRESULTSIZE>1</MAXRESULTSIZE>");
                        strbldr_SearchConfig.Append("<TARGETENTITY>");
                        strbldr_SearchConfig.Append("<PRIVILEGENAME>READ</PRIVILEGENAME>");

                        //filter
                        strbldr_SearchConfig.Append("<FILTERLIST>");
                        strbldr_SearchConfig.Append("<FILTER>");
                        strbldr_SearchConfig.Append("<FILTERID>1</FILTERID>");
                        strbldr_SearchConfig.Append("<EXPRESSION>DIGITALASSETID</EXPRESSION>");
                        strbldr_SearchConfig.Append("<OPERATOR>EQUALTO</OPERATOR>");
                        strbldr_SearchConfig.AppendFormat("<EXPRESSIONVALUE>{0}</EXPRESSIONVALUE>", Input);
                        strbldr_SearchConfig.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        strbldr_SearchConfig.Append("</FILTER>");
                        strbldr_SearchConfig.Append("<FILTER>");
                        strbldr_SearchConfig.Append("<FILTERID>1</FILTERID>");
                        strbldr_SearchConfig.Append("<EXPRESSION>MARKEDASDELETED</EXPRESSION>");
                        strbldr_SearchConfig.Append("<OPERATOR>EQUALTO</OPERATOR>");
                        strbldr_SearchConfig.Append("<EXPRESSIONVALUE>0</EXPRESSIONVALUE>");
                        strbldr_SearchConfig.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        strbldr_SearchConfig.Append("</FILTER>");
                        strbldr_SearchConfig.Append("</FILTERLIST>");

                        #region DIGITALASSET_LINKASSET Relationship
                        // Linked assets come through the DIGITALASSET_LINKASSET relationship,
                        // sorted by the chosen column and order, with deleted ones excluded.
                        // AdditionalFiltersForAsset is appended to this filter list when set.
                        strbldr_SearchConfig.Append("<RELATIONSHIP NAME=\"DIGITALASSET_LINKASSET\">");
                        strbldr_SearchConfig.Append("<SORTLIST>\r\n\t\t\t\t\t                                        <SORTEXPRESSION>");
                        strbldr_SearchConfig.AppendFormat("<SORTORDER>{0}</SORTORDER>\r\n\t\t\t\t\t\t                                           <COLUMNNAME>{1}</COLUMNNAME>", sortSortArgumentList.SortOrder, sortSortArgumentList.SortColumn);
                        strbldr_SearchConfig.Append("</SORTEXPRESSION>\r\n\t\t\t\t                                        </SORTLIST>");

                        strbldr_SearchConfig.Append("<FILTERLIST>");
                        strbldr_SearchConfig.Append("<FILTER>");
                        strbldr_SearchConfig.Append("<FILTERID>3</FILTERID>");
                        strbldr_SearchConfig.Append("<EXPRESSION>MARKEDASDELETED</EXPRESSION>");
                        strbldr_SearchConfig.Append("<OPERATOR>EQUALTO</OPERATOR>");
                        strbldr_SearchConfig.Append("<EXPRESSIONVALUE>0</EXPRESSIONVALUE>");
                        strbldr_SearchConfig.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        strbldr_SearchConfig.Append("</FILTER>");
                        if (!string.IsNullOrEmpty(AdditionalFiltersForAsset))
                        {
                            strbldr_SearchConfig.Append(AdditionalFiltersForAsset);
                        }
                        strbldr_SearchConfig.Append("</FILTERLIST>");

                        strbldr_SearchConfig.Append("<SELECTLIST>");
                        // Exp 1
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>DIGITALASSETID</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        // Exp 2
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        // The sort column is also selected, so it is present in the reply.
                        strbldr_SearchConfig.AppendFormat("<FIELDNAME>{0}</FIELDNAME>", sortSortArgumentList.SortColumn);
                        strbldr_SearchConfig.AppendFormat("<ALIAS>{0}</ALIAS>", sortSortArgumentList.SortColumn);
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        // Exp 3
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>MARKEDASDELETED</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>MARKEDASDELETED</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        strbldr_SearchConfig.Append("</SELECTLIST>");

                        // Each linked asset is also joined to its sections, selecting SECTIONID.
                        strbldr_SearchConfig.Append("<RELATIONSHIP NAME='SECTION_DIGITALASSET'>\r\n                                                                <SELECTLIST>\r\n                                                                  <EXPRESSION>\r\n                                                                    <FIELDNAME>SECTIONID</FIELDNAME>\r\n                                                                    <ALIAS>SECTIONID</ALIAS>\r\n                                                                  </EXPRESSION>             \r\n                                                                </SELECTLIST>\r\n                                                              </RELATIONSHIP>");
                        strbldr_SearchConfig.Append("</RELATIONSHIP>");
                        #endregion DIGITALASSET_LINKASSET Relationship

                        #region SECTION_DIGITALASSET Relationship
                        // The source asset gets the same section join.
                        strbldr_SearchConfig.Append("<RELATIONSHIP NAME='SECTION_DIGITALASSET'>\r\n                                                                <SELECTLIST>\r\n                                                                  <EXPRESSION>\r\n                                                                    <FIELDNAME>SECTIONID</FIELDNAME>\r\n                                                                    <ALIAS>SECTIONID</ALIAS>\r\n                                                                  </EXPRESSION>             \r\n                                                                </SELECTLIST>\r\n                                                              </RELATIONSHIP>");

                        #endregion SECTION_DIGITALASSET Relationship

                        #region Base Select
                        // To get the all requied Assets with CollectionId and SectionID
                        // (Since the Input is AssetIds - Start)
                        strbldr_SearchConfig.Append("<SELECTLIST>");
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>DIGITALASSETID</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>NAME</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>NAME</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        // Exp 3 //Dam is locked by the logged in User.
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>ISLOCKED</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>ISLOCKED</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        // Exp 4 //Check whether the asset is marked as deleted.
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>MARKEDASDELETED</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>MARKEDASDELETED</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        //Exp5 //Check whether the asset is expired.
                        strbldr_SearchConfig.Append("<EXPRESSION>");
                        strbldr_SearchConfig.Append("<FIELDNAME>ASSETEXPIRED</FIELDNAME>");
                        strbldr_SearchConfig.Append("<ALIAS>ASSETEXPIRED</ALIAS>");
                        strbldr_SearchConfig.Append("</EXPRESSION>");
                        strbldr_SearchConfig.Append("</SELECTLIST>");
                        strbldr_SearchConfig.Append("</TARGETENTITY>");
                        strbldr_SearchConfig.Append("</SEARCH>");
                        // (Since the Input is AssetIds - End)
                        #endregion Base Select

                        ObjALSolutionCommon = new ALSolutionCommon();

                        str_DAM_WSURL = GetWebServiceURL("ALDAMWS");

                        if ((str_DAM_WSURL != null) && (str_DAM_WSURL != ""))
                        {
                            ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                            ObjDamService.Url = str_DAM_WSURL;
                            ObjDamService.ALServiceHeaderValue = GetRequestHeader();

                            ErrorXML = ObjDamService.GetLinkedAssets(strbldr_SearchConfig.ToString(), ref strLinkedAssets);

                            // An error or an empty reply leaves the switch without writing output
                            // or setting LinkedAssetXML, and the method returns ErrorXML.
                            if (!string.IsNullOrEmpty(ErrorXML) || string.IsNullOrEmpty(strLinkedAssets))
                            {
                                break;
                            }
                            
                            xDocLinked = new XPathDocument(new StringReader(strLinkedAssets));
                            xpNavLinked = xDocLinked.CreateNavigator();

                            // When the source asset came back, the output lists it first under the
                            // requested ID, followed by the children of its DIGITALASSET_LINKASSET
                            // element.
                            if (xpNavLinked.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET") != null)
                            {
                                sbOutput.Remove(0,sbOutput.Length);
                                sbOutput.AppendFormat(@"<SEARCHOUTPUTXML>
                                                                    <DIGITALASSETCOLLECTION>
                                                                        <DIGITALASSET>
                                                                            <DIGITALASSETID>{0}</DIGITALASSETID>
                                                                        </DIGITALASSET>", Input);
                                xpNavLinked = xpNavLinked.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSET_LINKASSET");
                                if (xpNavLinked != null)
                                {
                                    sbOutput.Append(xpNavLinked.InnerXml);
                                }
                                sbOutput.Append("</DIGITALASSETCOLLECTION></SEARCHOUTPUTXML>");
                            }
                            else
                            {
                                sbOutput.Remove(0, sbOutput.Length);
                                // A reply without the source asset, such as one filtered out as
                                // deleted, yields an empty DIGITALASSETCOLLECTION.
                                sbOutput.Append("<SEARCHOUTPUTXML><DIGITALASSETCOLLECTION/></SEARCHOUTPUTXML>");
                            }

                            // The file is written only when a path is given; LinkedAssetXML is
                            // always set on this path.
                            if (!string.IsNullOrEmpty(OutputXmlPath))
                            {
                                File.WriteAllText(OutputXmlPath, sbOutput.ToString());
                            }
                            LinkedAssetXML = sbOutput.ToString();
                            return ErrorXML;
                        }
                        else
                        {
                            ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }
        #endregion Part-1

        #region AssetExpired/MarkedAsDeleted

        /// <summary>
        /// Reads one asset's ASSETEXPIRED and MARKEDASDELETED fields with a search that needs no
        /// authorization, and sets the two flags. Both start false, so an error or a missing asset
        /// leaves them false. Returns the search error or null.
        /// </summary>
        public string IsAssetExpiredOrDeleted(string DigitalAssetID, ref bool AssetExpired, ref bool MarkedAsDeleted)
        {
            StringBuilder SearchConfigXml = null;
            XPathDocument xpathdocAsset = null;
            XPathNavigator xpathnavAsset = null;
            string ErrorXml;
            string OutputXml = null;
            SearchConfiguration SearchConfigFacade = null;
            XPathNavigator assetExpired = null;
            XPathNavigator MarkedasDeleted = null;

            SearchConfigFacade = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            SearchConfigXml = new StringBuilder(200);
            AssetExpired = false;
            MarkedAsDeleted = false;

            SearchConfigXml.AppendFormat(@"<SEARCH>
                                            <SESSIONINFO TenantName='{0}' Language='{1}' UserID='{2}' SessionID='{3}'/>
                                            <TARGETOBJECT>DIGITALASSET</TARGETOBJECT>
                                            <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>
                                            <AUTHORIZATIONREQUIRED>FALSE</AUTHORIZATIONREQUIRED>
                                            <TARGETENTITY>                                                    
                                                <SELECTLIST>
                                                    <EXPRESSION>
                                                        <FIELDNAME>DIGITALASSETID</FIELDNAME>
                                                        <ALIAS>DIGITALASSETID</ALIAS>
                                                    </EXPRESSION>
                                                     <EXPRESSION>
                                                        <FIELDNAME>ASSETEXPIRED</FIELDNAME>
                                                        <ALIAS>ASSETEXPIRED</ALIAS>
                                                    </EXPRESSION> 
                                                    <EXPRESSION>
                                                        <FIELDNAME>MARKEDASDELETED</FIELDNAME>
                                                        <ALIAS>MARKEDASDELETED</ALIAS>
                                                    </EXPRESSION>                                                            
                                                </SELECTLIST>
                                                <FILTERLIST>
                                                    <FILTER>
                                                        <FILTERID>2</FILTERID>
                                                        <EXPRESSION>DIGITALASSETID</EXPRESSION>
                                                        <OPERATOR>EQUALTO</OPERATOR>
                                                        <EXPRESSIONVALUE>{4}</EXPRESSIONVALUE>
                                                        <ISCASESENSITIVE>False</ISCASESENSITIVE>                                                                    
                                                    </FILTER>
                                                </FILTERLIST>                                                    
                                          </TARGETENTITY>
                                    </SEARCH>", TenantName, CurrentLanguage, UserID, SessionID, DigitalAssetID);


            // The selections below expect the reply to be rooted at DIGITALASSETCOLLECTION.
            ErrorXml = SearchConfigFacade.GetHierarchialData(SearchConfigXml.ToString(), ref OutputXml);
            if (string.IsNullOrEmpty(ErrorXml))
            {
                xpathdocAsset = new XPathDocument(new StringReader(OutputXml));
                xpathnavAsset = xpathdocAsset.CreateNavigator();

                //Asset is marked as deleted if marked as deleted - value is 1 or 2
                MarkedasDeleted = xpathnavAsset.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/MARKEDASDELETED[text()='1' or text()='2']");

                if (MarkedasDeleted != null)
                {
                    MarkedAsDeleted = true;
                }

                // Expiry is checked only when IsAssetExpiryEnabled is set; otherwise AssetExpired
                // stays false whatever the field holds.
                if (IsAssetExpiryEnabled)
                {
                    //Asset expired is true if asset expired is 1.
                    assetExpired = xpathnavAsset.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/ASSETEXPIRED[text()='1']");
                    if (assetExpired != null)
                    {
                        AssetExpired = true;
                    }
                }
            }
            return ErrorXml;
        }

        #endregion AssetExpired/MarkedAsDeleted

        #region Revive Asset

        /// <summary>
        /// Forwards the asset collection XML to the DAM ReviveAssets call. Returns the service
        /// result or error XML; exceptions also become error XML.
        /// </summary>
        public string ReviveAssets(string DigitalAssetCollectionXML)
        {
            
            string str_ALDAM_WSURL = null;
            

            try
            {
                ErrorXML = null;
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjALSolutionCommon = new ALSolutionCommon();

                str_ALDAM_WSURL = GetWebServiceURL("ALDAMWS");

                if (!string.IsNullOrEmpty(str_ALDAM_WSURL))
                {
                    ObjDamService.ALServiceHeaderValue = GetRequestHeader();
                    ObjDamService.Url = str_ALDAM_WSURL;
                    ErrorXML = ObjDamService.ReviveAssets(DigitalAssetCollectionXML);

                    // Both outcomes return the same ErrorXML value.
                    if (string.IsNullOrEmpty(ErrorXML))
                        return ErrorXML;
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("DAMWebservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        #endregion Revive Asset

        #region Prepare simple search xml
        /// <summary>
        /// Builds the SEARCHCOLLECTION request used by the text search from the Name-keyed SEARCH
        /// templates of an NSearchConfiguration document and appends it to SearchCollectionStr. Up
        /// to four SEARCH nodes are added: assets, collections, section assets, section
        /// collections. Each gets search-within-result ID filters and tenant default filters merged
        /// into its FILTERLIST, and placeholders filled by text replacement. The filters are added
        /// to the template nodes themselves, so a second call on the same document adds them again.
        /// </summary>
        public void PrepareSimpleSearchInputXmlEx(ref XmlDocument SearchConfigurationDoc, string str_SearchString, bool IsSearchForCollection, bool IsSearchForDigitalAsset, string SortOrder, string SortColumn, ref StringBuilder SearchCollectionStr)
        {
            XPathDocument xpathDoc = null;
            XPathNavigator xpathNav = null;
            XmlNode xmlnode_Configuration = null;
            string str_digitalAssetIDList = null;
            string str_CollectionIDList = null;
            XmlNode xmlnode_Expression = null;
            StringBuilder strbuilder = new StringBuilder(50);
            StringBuilder Filepath = null;
            string ssxmlstring = null;

            if (ObjSearchConfiguration == null)
            {
                ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            }

            // Unlike PrepareSimpleSearchInputXml, there is no INPUTXML wrapper; the request is a
            // SEARCHCOLLECTION starting with the session info.
            SearchCollectionStr.AppendFormat("<SEARCHCOLLECTION>{0}", GetSessionInfoNode());

            // Set the Application_SearchFilters file path
            Filepath = new StringBuilder(20);
            // The defaults file is optional; without it, xpathNav stays null and no default
            // filters are merged.
            Filepath.Append(ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "Application_SearchFilters"));

            if (File.Exists(Filepath.ToString()))
            {
                xpathDoc = new XPathDocument(Filepath.ToString());
                xpathNav = xpathDoc.CreateNavigator();
            }

            // Same rules as PrepareSimpleSearchInputXml: on a refinement, a kind with no IDs in
            // the previous result is dropped. With no text and no IDs, it is dropped too.
            if (IsSearchWithinResult)
            {
                GetSearchwithinResultsAttribs(ref str_digitalAssetIDList, ref str_CollectionIDList);
                if (!ExecuteFirstSimpleSearch)
                {
                    if (string.IsNullOrEmpty(str_digitalAssetIDList))
                    {
                        //Do not search for Digital Assets. 
                        //if it is not first time simple search and if there is no asset list in last search result.
                        IsSearchForDigitalAsset = false;
                    }
                    if (string.IsNullOrEmpty(str_CollectionIDList))
                    {
                        //Do not search for Collections.
                        //if it is not first time simple search and if there is no collection list in last search result.
                        IsSearchForCollection = false;

                    }
                }
            }

            if (string.IsNullOrEmpty(str_SearchString) && string.IsNullOrEmpty(str_digitalAssetIDList))
            {
                //Do not search for Digital Assets. 
                //when there is no search string and no asset ID list in previous search result.
                IsSearchForDigitalAsset = false;
            }
            if (string.IsNullOrEmpty(str_SearchString) && string.IsNullOrEmpty(str_CollectionIDList))
            {
                //Do not search for Collections. 
                //when there is no search string and no collection ID list in previous search result.
                IsSearchForCollection = false;
            }

            if (IsSearchForDigitalAsset)
            {
                // Get the Get_DigitalAssets_BySimpleSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_DigitalAssets_BySimpleSearch']/SEARCH");

                if (xmlnode_Configuration != null)
                {
                    // For search within result, an IN filter on DIGITALASSETID holding the
                    // previous asset IDs is appended to the template's top FILTERLIST.
                    if (IsSearchWithinResult)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());

                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_digitalAssetIDList))
                            {
                                //Set The list of Digital Assets it in the input xml for simple search.
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("DIGITALASSETID", str_digitalAssetIDList, null);
                            }
                        }
                    }

                    // Tenant default filters for hierarchical queries are appended after any ID
                    // filter.
                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST") != null)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST").InnerXml;
                        }
                    }

                    // Placeholders are replaced in the serialised template. Only the asset search
                    // uses the caller's sort column: CREATEDON with DESC fills $SORTCOLUMN$ with
                    // CREATEDON and $SORTORDER$ with DESC.
                    ssxmlstring = xmlnode_Configuration.OuterXml;
                    ssxmlstring = ssxmlstring.Replace("$SORTCOLUMN$", SortColumn);
                    ssxmlstring = ssxmlstring.Replace("$SORTORDER$", SortOrder);
                    // Search text is cleaned with TrimAndReplaceSpecialChars before insertion.
                    // Without text, the SEARCHSTRING element is removed, which works only when it
                    // is written exactly as <SEARCHSTRING>$SEARCHSTRING$</SEARCHSTRING>.
                    if (!string.IsNullOrEmpty(str_SearchString))
                    {
                        ssxmlstring = ssxmlstring.Replace("$SEARCHSTRING$", ALCommon.TrimAndReplaceSpecialChars(str_SearchString));
                    }
                    else
                    {
                        ssxmlstring = ssxmlstring.Replace("<SEARCHSTRING>$SEARCHSTRING$</SEARCHSTRING>", "");
                    }

                    // Authorization is always marked as required for these searches.
                    ssxmlstring = ssxmlstring.Replace("$AUTHORIZATIONREQUIRED$", "TRUE");

                    // Append the search node for DigitalAsset search
                    SearchCollectionStr.Append(ssxmlstring);
                    ssxmlstring = null;
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForCollection)
            {
                // Get the Get_Collection_BySimpeSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_Collection_BySimpeSearch']/SEARCH");
                if (xmlnode_Configuration != null)
                {
                    if (IsSearchWithinResult)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_CollectionIDList))
                            {
                                //Set The list of Collection Ids existing already in last simple search result (search within result).
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("COLLECTIONID", str_CollectionIDList, null);
                            }
                        }
                    }

                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST") != null)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST").InnerXml;
                        }
                    }

                    ssxmlstring = xmlnode_Configuration.OuterXml;
                    // Collections sort by NAME in the chosen order.
                    ssxmlstring = ssxmlstring.Replace("$SORTCOLUMN$", "NAME");
                    ssxmlstring = ssxmlstring.Replace("$SORTORDER$", SortOrder);
                    if (!string.IsNullOrEmpty(str_SearchString))
                    {
                        ssxmlstring = ssxmlstring.Replace("$SEARCHSTRING$", ALCommon.TrimAndReplaceSpecialChars(str_SearchString));
                    }
                    else
                    {
                        ssxmlstring = ssxmlstring.Replace("<SEARCHSTRING>$SEARCHSTRING$</SEARCHSTRING>", "");
                    }
                    ssxmlstring = ssxmlstring.Replace("$AUTHORIZATIONREQUIRED$", "TRUE");

                    // Append the search node for Collection search
                    SearchCollectionStr.Append(ssxmlstring);
                    ssxmlstring = null;
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForDigitalAsset)
            {
                // Get the Get_SectionDigitalAssetsBySimpleSearch search node
                //Get Digital Asset using Section..
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_SectionDigitalAssetsBySimpleSearch']/SEARCH");

                if (xmlnode_Configuration != null)
                {
                    // Section assets get the ID filter twice: at the section level, tied to
                    // SECTION_DIGITALASSET, and inside that relationship's own FILTERLIST.
                    if (IsSearchWithinResult)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_digitalAssetIDList))
                            {
                                //Set The list of Child Asset Ids existing already in last simple search result (search within result).
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("DIGITALASSETID", str_digitalAssetIDList, "SECTION_DIGITALASSET");
                            }
                        }

                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/RELATIONSHIP[@NAME='SECTION_DIGITALASSET']/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_digitalAssetIDList))
                            {
                                //Set The list of Parent Asset Ids existing already in last simple search result (search within result).
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("DIGITALASSETID", str_digitalAssetIDList, null);
                            }
                        }
                    }

                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST") != null)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='DIGITALASSET']/FILTERLIST").InnerXml;
                        }
                    }

                    ssxmlstring = xmlnode_Configuration.OuterXml;
                    // The section asset search also sorts by NAME.
                    ssxmlstring = ssxmlstring.Replace("$SORTCOLUMN$", "NAME");
                    ssxmlstring = ssxmlstring.Replace("$SORTORDER$", SortOrder);
                    if (!string.IsNullOrEmpty(str_SearchString))
                    {
                        ssxmlstring = ssxmlstring.Replace("$SEARCHSTRING$", ALCommon.TrimAndReplaceSpecialChars(str_SearchString));
                    }
                    else
                    {
                        ssxmlstring = ssxmlstring.Replace("<SEARCHSTRING>$SEARCHSTRING$</SEARCHSTRING>", "");
                    }
                    ssxmlstring = ssxmlstring.Replace("$AUTHORIZATIONREQUIRED$", "TRUE");

                    // Append the search node for DigitalAsset search
                    SearchCollectionStr.Append(ssxmlstring);
                    ssxmlstring = null;
                }
            }

            // Set the search results xml value in the dynamic document element.
            if (IsSearchForCollection)
            {
                // Get the Get_SectionCollectionsBySimpleSearch search node
                xmlnode_Configuration = SearchConfigurationDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='Get_SectionCollectionsBySimpleSearch']/SEARCH");

                if (xmlnode_Configuration != null)
                {
                    // Section collections get the same pair of filters through SECTION_COLLECTION.
                    if (IsSearchWithinResult)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_CollectionIDList))
                            {
                                //Set The list of Child Collection Ids existing already in last simple search result (search within result).
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("COLLECTIONID", str_CollectionIDList, "SECTION_COLLECTION");
                            }
                        }
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/RELATIONSHIP[@NAME='SECTION_COLLECTION']/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            if (!string.IsNullOrEmpty(str_CollectionIDList))
                            {
                                //Set The list of Parent Collection Ids existing already in last simple search result (search within result).
                                xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + GetFilterNode("COLLECTIONID", str_CollectionIDList, null);
                            }
                        }
                    }

                    if (xpathNav != null && xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST") != null)
                    {
                        strbuilder.Remove(0, strbuilder.Length);
                        strbuilder.Append("TARGETENTITY/FILTERLIST");
                        xmlnode_Expression = xmlnode_Configuration.SelectSingleNode(strbuilder.ToString());
                        if (xmlnode_Expression != null)
                        {
                            xmlnode_Expression.InnerXml = xmlnode_Expression.InnerXml + xpathNav.SelectSingleNode("/DEFAULTFILTERS/QUERYTYPE[@Name='GetHierarchicalData']/TARGETENTITY[@Name='COLLECTION']/FILTERLIST").InnerXml;
                        }
                    }

                    ssxmlstring = xmlnode_Configuration.OuterXml;
                    ssxmlstring = ssxmlstring.Replace("$SORTCOLUMN$", "NAME");
                    ssxmlstring = ssxmlstring.Replace("$SORTORDER$", SortOrder);
                    if (!string.IsNullOrEmpty(str_SearchString))
                    {
                        ssxmlstring = ssxmlstring.Replace("$SEARCHSTRING$", ALCommon.TrimAndReplaceSpecialChars(str_SearchString));
                    }
                    else
                    {
                        ssxmlstring = ssxmlstring.Replace("<SEARCHSTRING>$SEARCHSTRING$</SEARCHSTRING>", "");
                    }
                    ssxmlstring = ssxmlstring.Replace("$AUTHORIZATIONREQUIRED$", "TRUE");

                    // Append the search node for Collection search
                    SearchCollectionStr.Append(ssxmlstring);
                    ssxmlstring = null;
                }
            }

            // The request is closed even when no SEARCH node was added, leaving just the session
            // info inside.
            SearchCollectionStr.Append("</SEARCHCOLLECTION>");
        }

        /// <summary>
        /// Returns a FILTER element with the IN operator for the given field and value, adding
        /// RELATIONSHIPNAME only when a relationship is named. Example: COLLECTIONID, "1,2" and
        /// SECTION_COLLECTION give EXPRESSION COLLECTIONID, OPERATOR IN, EXPRESSIONVALUE 1,2 and
        /// RELATIONSHIPNAME SECTION_COLLECTION. The value is inserted as given, with no parentheses
        /// added.
        /// </summary>
        private string GetFilterNode(string FilterFieldName, string FilterValue, string RelationshipName)
        {
            StringBuilder FilterNodeXml = new StringBuilder(50);
            FilterNodeXml.AppendFormat(@"<FILTER>
			                                <EXPRESSION>{0}</EXPRESSION>
			                                <OPERATOR>IN</OPERATOR>
			                                <EXPRESSIONVALUE>{1}</EXPRESSIONVALUE>
			                                <ISCASESENSITIVE>False</ISCASESENSITIVE>", FilterFieldName, FilterValue);
            if (!string.IsNullOrEmpty(RelationshipName))
            {
                FilterNodeXml.AppendFormat("<RELATIONSHIPNAME>{0}</RELATIONSHIPNAME>", RelationshipName);
            }
            FilterNodeXml.AppendFormat(@"</FILTER>");
            return FilterNodeXml.ToString();
        }

        #endregion Prepare simple search xml
    }
}
