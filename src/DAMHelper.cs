using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Welbeza.Solutions.Facade.DAMFacade;

using System.Xml;
using System.Xml.XPath;
using System.IO;

using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Each instance carries one user's session context through the base class. The public fields
    /// below change how trees are displayed, whether expired assets may be downloaded, and where
    /// breadcrumb XML is written. Every public call builds and runs its own searches, so results
    /// from one call are not reused by the next, apart from the temp files that the tree,
    /// breadcrumb and preference methods read and write.
    /// </summary>
    public class DAMHelper : DamFacadeBase
    { 
        /// <summary>
        /// Created again just before each EncodeURLForResponseRedirects call (session-error URL and
        /// both download URL builders), so no value from an earlier call is reused through this
        /// field.
        /// </summary>
        ALSolutionCommon ALSolutionCommonObj = null;
        /// <summary>
        /// Search client shared by CheckAccessOnParentSectionHierarchy and GetDamJobErrorDetails.
        /// Each of them assigns a new instance before use. IsRootSectionsAvilable declares a local
        /// with the same name and leaves this field untouched.
        /// </summary>
        SearchConfiguration obj_Search;
        /// <summary>
        /// Path of the section tree display configuration file. When it is null, empty or names a
        /// missing file, UpdateTreeConfigurationForSectionDisplay leaves its node unchanged and
        /// UpdateTreeConfigurationForSectionDisplay_NSearch returns the request re-serialized
        /// without additions.
        /// </summary>
        public  string SectionTreeDisplayConfiguration=null;
        /// <summary>
        /// Starts false. While it is false, both PrepareDigitalAssetDownloadUrl overloads refuse an
        /// asset whose ASSETEXPIRED value is exactly "1" and return the DIGITALASSETEXPIRED code.
        /// Setting it to true skips that check; deletion and lock checks still apply.
        /// </summary>
        public bool AllowDownloadOfExpiredAsset;
        /// <summary>
        /// Destination file for the breadcrumb XML written by both PrepareBreadCrumbXML methods.
        /// When null or empty they write Assetlist_BreadCrumbControlInput.xml in the session temp
        /// folder instead.
        /// </summary>
        public string BreadCrumbControlInputFilePath = null;

        /// <summary>
        /// Session-only constructor. SolutionName and ThemeName are not passed to the base, yet
        /// configuration lookups (IsRootSectionsAvilable, GetSectionHierarchy,
        /// GetDamJobErrorDetails, the vault form checks) and the ThemeName query parameter of built
        /// URLs read those members, so with this form they depend on whatever values the members
        /// already hold.
        /// </summary>
        public DAMHelper(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        { }

        /// <summary>
        /// Full constructor. SolutionName is passed to every GetConfigurationXMLPath and
        /// GetFormConfigurationXMLPath call that uses it, and ThemeName is echoed into the
        /// session-error and download URLs.
        /// </summary>
        public DAMHelper(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string ThemeName)
            : base(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName)
        { }

        /// <summary>
        /// Produces the error-page address used when the session is invalid and hands it back
        /// through the ref parameter. For tenant T1, language en, user U, session S and theme Blue,
        /// the raw text is
        /// /T1/Common/ASPX/ShowError.aspx?SessionID=S&amp;UserID=U&amp;TenantName=T1&amp;Language=en&amp;ErrorCode=...&amp;ErrorMessage=...&amp;ThemeName=Blue
        /// before encoding.
        /// </summary>
        public void GetShowErrorPageUrlForSessionInvalid(ref string ShowErrorPageUrl)
        {
            StringBuilder sb_URL = new StringBuilder();
            ALSolutionCommonObj = new ALSolutionCommon();
            // The tenant name is the first path segment, so each tenant gets its own path to the
            // ShowError page.
            sb_URL.AppendFormat("/{0}/Common/ASPX/ShowError.aspx?", TenantName);
            // Session values are concatenated as they are; the only change applied afterwards is
            // the EncodeURLForResponseRedirects call at the end.
            sb_URL.AppendFormat("SessionID={0}&UserID={1}&TenantName={2}&Language={3}", SessionID, UserID, TenantName, CurrentLanguage);
            // Error code and message are both the same fixed invalid-session constant, so the
            // error page receives no free text from this method.
            sb_URL.Append("&ErrorCode=WELBEZA_INVALID_SESSION&ErrorMessage=WELBEZA_INVALID_SESSION");
            sb_URL.AppendFormat("&ThemeName={0}", ThemeName);
            // The ref value is the output of EncodeURLForResponseRedirects, not the raw builder
            // text.
            ShowErrorPageUrl = ALSolutionCommonObj.EncodeURLForResponseRedirects(sb_URL.ToString());
        }

        /// <summary>
        /// Reports whether the tenant's GetSectionInformation search yields at least one SECTION
        /// element for this user. Search failures are thrown as exceptions and never reported as
        /// false.
        /// </summary>
        public bool IsRootSectionsAvilable()

        {
            XmlDocument xDoc_InputDocument=null;
            XmlDocument outputdoc = null;
            XmlNode xN_Node = null;
            XPathDocument objDocument=null;
            XPathNavigator objNavigator=null;
            string str_SearchOutput=null; 
            try
            {

                // The request template comes from the solution's SearchConfiguration file. If no
                // Configuration element with ID GetSectionInformation exists, xN_Node is null and
                // is still passed to PrepareSearchInputXml.
                string xmlPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "SearchConfiguration");
                xDoc_InputDocument = new XmlDocument();
                outputdoc  = new XmlDocument();
                xDoc_InputDocument.Load(xmlPath);
                xN_Node = xDoc_InputDocument.SelectSingleNode("//Configuration[@ID='GetSectionInformation']");


                // Local instance with the same name as the obj_Search field; the field keeps its
                // previous value.
                SearchConfiguration obj_Search = new SearchConfiguration(SessionID, UserID,
                                                     TenantName, CurrentLanguage);

                // PrepareSearchInputXml writes the request into outputdoc, whose OuterXml becomes
                // the DoSearch input. The second argument is passed as null.
                obj_Search.PrepareSearchInputXml(xN_Node, null, outputdoc);

                // A non-empty error string is raised as an exception, which the catch below throws
                // on to the caller.
                string str_SearchError = obj_Search.DoSearch(outputdoc.OuterXml, ref str_SearchOutput);
                if (!string.IsNullOrEmpty(str_SearchError))
                    throw new Exception(str_SearchError);


                // Null or empty output skips the check and reaches the final return true, so a
                // search that returns no text counts as sections being available.
                if (!string.IsNullOrEmpty(str_SearchOutput))
                {
                    objDocument = new XPathDocument(new StringReader(str_SearchOutput));
                    objNavigator = objDocument.CreateNavigator();


                    // "//SECTION" matches a SECTION element at any depth, so one section anywhere
                    // in the output is enough for true.
                    if (objNavigator.SelectSingleNode("//SECTION") == null)
                    {
                        return false;

                    }
                    else
                    { return true;}

                    
                }

            }
            catch (Exception ex)
            {
                
                // Exceptions from loading the configuration, preparing the request or parsing the
                // output all reach the caller.
                throw ex;
            }
            // Reached only when the search output was empty.
            return true;
        }
        /// <summary>
        /// Fills SortOn, SortOrder and SortDataType from the user's preference XML. Returns null on
        /// success, or error XML from PrepareErrorXML when reading fails. Ref values not reached
        /// before a failure keep the caller's values.
        /// </summary>
        public string GetSortArguments(ref string SortOn,ref string SortOrder,ref string SortDataType)
        {
            string strFile=null;
            string strPersonalCondfigPath = null;
            XPathDocument xpDoc=null;
            XPathNavigator XPathNavObj=null;
            XPathNavigator XPathNavNode = null;
            string tempPath=null;
            string ErrorXML=null;



            // The per-user file sits in the session temp folder as
            // <UserID>_DAM_User_Preferences.xml; user U7 gives <temp>U7_DAM_User_Preferences.xml.
            // These paths are built outside the try, so a failure here reaches the caller as an
            // exception.
            tempPath = ALSolutionCommon.GetTempPath(SessionID);
            strFile = tempPath + UserID + "_DAM_User_Preferences.xml";
            // The tenant's Application_Preferences file of the DAM solution is the fallback when
            // no per-user file exists.
            strPersonalCondfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, "DAM", "", "Application_Preferences");
            try
            {

                // On the first call in a session GetUserPersonalization tries to create the
                // per-user file. It may still be missing afterwards, which is why existence is
                // tested again.
                if (!File.Exists(strFile))
                {
                    GetUserPersonalization();
                }
                // Preference order: per-user file first, then the tenant default. If neither
                // exists, xpDoc stays null, nothing is read, the ref parameters keep their values
                // and null is returned.
                if (File.Exists(strFile))
                {
                    xpDoc = new XPathDocument(strFile);
                }

                else if (File.Exists(strPersonalCondfigPath.ToString()))
                {
                    xpDoc = new XPathDocument(strPersonalCondfigPath.ToString());
                }
                if (xpDoc != null)
                {
                    XPathNavObj = xpDoc.CreateNavigator();
                    // All eight nodes are read through .Value with no null check, so the document
                    // must contain every one of them. A missing DISPLAYLAYOUT child throws before
                    // any sort value is assigned, and the catch turns that into error XML.
                    XPathNavNode = XPathNavObj.SelectSingleNode("//DISPLAYLAYOUT/LAYOUT");
                    string str_Layout = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//DISPLAYLAYOUT/LISTROWCOUNT");
                    string str_ListRowCount = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//DISPLAYLAYOUT/LISTCOLUMNCOUNT");
                    string str_ListColumnCount = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//DISPLAYLAYOUT/GRIDROWCOUNT");
                    string str_GridRowCount = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//DISPLAYLAYOUT/GRIDCOLUMNCOUNT");
                    string str_GridColumnCount = XPathNavNode.Value;
                    // The "//" prefix finds SORTCONFIGURATION at any depth. This lets the same
                    // queries work on the per-user file, where the preferences sit inside the
                    // whole saved personalization document, and on the tenant default file.
                    XPathNavNode = XPathNavObj.SelectSingleNode("//SORTCONFIGURATION/SORTON");
                   
                    SortOn  = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//SORTCONFIGURATION/SORTORDER");
                    SortOrder = XPathNavNode.Value;
                    XPathNavNode = XPathNavObj.SelectSingleNode("//SORTCONFIGURATION/SORTDATATYPE");
                    SortDataType = XPathNavNode.Value;




                }

            }
            catch (Exception ex)
            {
                
                // Only the exception message reaches the error XML. Sort values assigned before
                // the failure keep their new values.
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return  ErrorXML;

            }

            // ErrorXML is still null on this path, so success returns null.
            return  ErrorXML;

        }

        /// <summary>
        /// Fetches the user's DAM personalization and stores it as the per-user preference file
        /// that GetSortArguments reads. Nothing is written when the service returns nothing or when
        /// the CONFIGURATIONXML node is missing or empty.
        /// </summary>
        private void GetUserPersonalization()
        {
            string UserPreferences=null;
            string strTempPath=null;
            string strFileName=null;
            XmlDocument xmlDoc=null;
            

            DAM_Preferences ObjPre = new DAM_Preferences(SessionID, UserID, TenantName, CurrentLanguage);
            strTempPath = ALSolutionCommon.GetTempPath(SessionID);
            // Same file name rule as GetSortArguments, so the file written here is the one it
            // looks for.
            strFileName = strTempPath + UserID + "_DAM_User_Preferences.xml";

            // SolutionName is set to DAM whatever this helper's own SolutionName is.
            ObjPre.SolutionName = "DAM";
            ObjPre.GetDAMUserPesonalization(ref UserPreferences);
            


            if (!string.IsNullOrEmpty(UserPreferences))
            {
                xmlDoc = new XmlDocument();
                // LoadXml throws on malformed text. There is no catch here, so the exception goes
                // back to GetSortArguments, whose try turns it into error XML.
                xmlDoc.LoadXml(UserPreferences);
                // "descendant::" lets USER_DAMPERSONALISATION sit at any depth below the document
                // root.
                XmlNode xmlNode = xmlDoc.SelectSingleNode("descendant::USER_DAMPERSONALISATION/DAMPERSONALIZATION/CONFIGURATIONXML");
                if (xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerXml))
                {
                    // The whole returned document is saved, not only CONFIGURATIONXML, so readers
                    // use "//" queries to reach the preference elements inside it.
                    xmlDoc.Save(strFileName);
                    
                }


            }
        }

        /// <summary>
        /// Builds one level of sub-section tree for ParentSectionId from search data that
        /// GetIDsOfParentSection fetched earlier. The tree goes out through SubsectionTree.
        /// </summary>
        private bool GetSubsectionList(XmlNode ConfigNode, string ParentSectionId,string GetSectionID, DAM_SectionFacad ObjSection,
                                       XPathNavigator xpnav_SubSectionNav,ref string SubsectionTree)
        {
            string Output = "";
            string SubsectionDetails = "";
            XPathDocument xpDoc = null;
            XPathNavigator xpnav_Doc = null;
            XPathNavigator xpnav_SubSectionNavigator = null;
            StringBuilder sb_Output = null;


            // The buffer receives a single wrapped SECTION before it is passed to the section
            // facade.
            sb_Output = new StringBuilder(1000);
            // Finds the SECTION whose SECTIONID text equals ParentSectionId exactly. The path is
            // relative and starts at SECTIONCOLLECTION, so xpnav_SubSectionNav must be positioned
            // at the root of GetIDsOfParentSection's output.
            xpnav_SubSectionNavigator = xpnav_SubSectionNav.SelectSingleNode("SECTIONCOLLECTION/SECTION/SECTIONID[text()='" + ParentSectionId + "']");

            // If the parent is not in the fetched data, SubsectionTree is left as passed and false
            // is returned.
            if (xpnav_SubSectionNavigator != null)
            {
                // MoveToParent climbs from SECTIONID to its SECTION. That one SECTION, with
                // everything nested in it, is wrapped in a new SECTIONCOLLECTION, giving
                // GetSubSectionTree a document with the same root element as a full search output.
                xpnav_SubSectionNavigator.MoveToParent();
                sb_Output.AppendFormat("<SECTIONCOLLECTION>{0}</SECTIONCOLLECTION>", xpnav_SubSectionNavigator.OuterXml);
                // The facade object is shared across all iterations of GetSectionHierarchy's loop,
                // so these display settings are copied from this helper on every call.
                ObjSection.ShowSectionAssetCount = ShowSectionAssetCount;
                ObjSection.FormattingXSLTPath = FormattingXSLTPath; 
                // An empty SubsectionDetails means success, with the generated tree XML returned
                // in Output.
                SubsectionDetails = ObjSection.GetSubSectionTree(ConfigNode, sb_Output.ToString(), ref Output);


 

                    if (string.IsNullOrEmpty(SubsectionDetails) && !string.IsNullOrEmpty(Output))

                     {
                        
                        xpDoc = new XPathDocument(new StringReader(Output));
                        xpnav_Doc = xpDoc.CreateNavigator();
                        // Only the children of the first TreeNodes element are kept. An Output of
                        // <TreeNodes><TreeNode NodeData="5"/></TreeNodes> yields <TreeNode
                        // NodeData="5"/>, ready to become the inner XML of the parent's TreeNode.
                        xpnav_Doc = xpnav_Doc.SelectSingleNode("descendant::TreeNodes");
                        if (xpnav_Doc != null) SubsectionTree = xpnav_Doc.InnerXml;

                        // A plain substring test on the whole output text rather than a comparison
                        // with a SECTIONID element. True means the text of GetSectionID occurs
                        // somewhere in the generated tree.
                        if (Output.IndexOf(GetSectionID) != -1)
                            {return true ;}
                           
     		            }
                }//End of MoveToParent

                  // Also reached when the facade reports an error or returns empty output;
                  // SubsectionTree is then left as passed.
                  return false;
            
            
        }


        /// <summary>
        /// Splits a backslash-separated section path into its cumulative prefixes and fetches all
        /// of them in one SECTION search, together with their non-deleted sub-sections. Returns a
        /// 1-based table mapping each prefix position to its SECTIONID. The raw search output goes
        /// out through SubsectionList.
        /// </summary>
        private Hashtable GetIDsOfParentSection(string ParentSectionPath,ref string SubsectionList)
        {

            SearchConfiguration ObjSearchConfiguration = null ;
            XPathDocument xpDoc = null;

            string SearchInput = "" ;
            string SearchOutput = "";
            string SearchError = "";
            Hashtable hashSection = null;
            Hashtable hashSubsection = null;
            string tempSectionPath = "";
            string str_SectionPath = "";
            int Count = 1;
            
            StringBuilder xmlData = null;
            StringBuilder sb_SectionName = null;
            string separator = null;
            string str_SectionNameTemp=null;
            XmlNode xmlNd_DirectSection = null;
            XPathNavigator xPN_SectionNav = null;
            XPathNavigator xPN_SectionNavigator = null;

            // hashSection maps a position to a prefix path, and hashSubsection maps the same
            // positions to the SECTIONIDs found. Keys are boxed ints starting at 1, so lookups
            // must use int keys.
            hashSection = new Hashtable();
            hashSubsection = new Hashtable();

            tempSectionPath = ParentSectionPath;

       
            // Restarts numbering at 1; the first pass uses it to start the prefix without a
            // leading backslash.
            Count = 1;
            xmlData = new StringBuilder(1000);
            sb_SectionName = new StringBuilder(1000);

            // For "Root\Images\Logos": pass 1 stores 1 -> Root, pass 2 stores 2 -> Root\Images,
            // and pass 3 (no backslash left) stores 3 -> Root\Images\Logos and empties
            // tempSectionPath, which ends the loop. A null or empty path stores nothing.
            while (!string.IsNullOrEmpty(tempSectionPath))
            {
                // Everything before the next backslash is the new segment. It either starts the
                // prefix (first pass) or is joined to the prefix so far with a backslash.
                if (tempSectionPath.IndexOf("\\") != -1)
                {
                    if (Count == 1)
                        str_SectionPath = tempSectionPath.Substring(0, tempSectionPath.IndexOf("\\"));
                    else
                        str_SectionPath = str_SectionPath + "\\" + tempSectionPath.Substring(0, tempSectionPath.IndexOf("\\"));
                    // The remainder after that backslash is split on the next pass. A doubled
                    // backslash gives an empty segment, so "A\\B" produces the prefix "A\" between
                    // "A" and "A\\B".
                    tempSectionPath = tempSectionPath.Substring(tempSectionPath.IndexOf("\\") + 1);
                }
                else
                {
                    if (Count == 1)
                        str_SectionPath = tempSectionPath;
                    else
                        str_SectionPath = str_SectionPath + "\\" + tempSectionPath;
                    tempSectionPath = "";
                }
                
                // Count grows on every pass, so Hashtable.Add never sees a duplicate key.
                hashSection.Add(Count, str_SectionPath);
                Count++;
            }

            separator = "";

            // Builds the IN list in path order. Each prefix has its apostrophes doubled, is passed
            // through ALCommon.TrimAndReplaceSpecialChars and is wrapped in single quotes. Leaving
            // aside that call's own changes, prefixes Root and Root\Images give
            // 'Root','Root\Images'.
            for (int i = 1; i <= hashSection.Count; i++)
            {
                str_SectionNameTemp = hashSection[i].ToString();
                // Apostrophes are doubled before quoting, so Kid's becomes Kid''s inside its
                // quoted list entry.
                str_SectionNameTemp = str_SectionNameTemp.Replace("'", "''");
                sb_SectionName.AppendFormat("{0}'{1}'", separator, ALCommon.TrimAndReplaceSpecialChars(str_SectionNameTemp)); 
                separator = ",";
                
            }

            // A single SEARCH request, so each call sends one query however deep the path is.
            xmlData.Append("<SEARCH>");
            xmlData.AppendFormat("<SESSIONINFO TenantName='{0}' Language='{1}' UserID='{2}' SessionID='{3}'/>", TenantName, CurrentLanguage, UserID, SessionID);
            // The request asks for PATH IN (the prefixes) with the READ privilege,
            // case-insensitive. It selects SECTIONID, PATH and SORTORDER for each matching
            // section, and SECTIONID, NAME, SORTORDER, PATH and DESCRIPTION of its sub-sections
            // whose MARKEDASDELETED is 0.
            xmlData.AppendFormat("<TARGETOBJECT>SECTION</TARGETOBJECT>\r\n                                          <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>                                          \r\n                                          <TARGETENTITY>\r\n\t                                        <PRIVILEGENAME>READ</PRIVILEGENAME>\t                                       \r\n\t                                        <FILTERLIST>\t\t                                        \r\n\t\t                                        <FILTER>\r\n\t\t\t                                        <FILTERID>1</FILTERID>\r\n\t\t\t                                        <EXPRESSION>PATH</EXPRESSION>\r\n\t\t\t                                        <OPERATOR>IN</OPERATOR>\r\n\t\t\t                                        <EXPRESSIONVALUE>({0})</EXPRESSIONVALUE>\r\n\t\t\t                                        <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t                                        </FILTER>                                               \r\n\t                                        </FILTERLIST>\r\n                                            <RELATIONSHIP NAME='SECTION_SUBSECTION'>\r\n                                                <FILTERLIST>\t\t                                        \r\n                                                    <FILTER>\r\n\t\t\t                                            <FILTERID>2</FILTERID>\r\n\t\t\t                                            <EXPRESSION>MARKEDASDELETED</EXPRESSION>\r\n\t\t\t                                            <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t                                            <EXPRESSIONVALUE>0</EXPRESSIONVALUE>\r\n\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t                                            </FILTER>\r\n\t                                            </FILTERLIST>\r\n\t                                            <SELECTLIST>\r\n\t\t                                            <EXPRESSION>\r\n\t\t\t                                            <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t                                            <ALIAS>SECTIONID</ALIAS>\r\n\t\t                                            </EXPRESSION>\r\n\t\t                                            <EXPRESSION>\r\n\t\t\t                                            <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t                                            <ALIAS>NAME</ALIAS>\r\n\t\t                                            </EXPRESSION>\r\n\t\t                                            <EXPRESSION>\r\n\t\t\t                                            <FIELDNAME>SORTORDER</FIELDNAME>\r\n\t\t\t                                            <ALIAS>SORTORDER</ALIAS>\r\n\t\t                                            </EXPRESSION>\r\n\t\t                                            <EXPRESSION>\r\n\t\t\t                                            <FIELDNAME>PATH</FIELDNAME>\r\n\t\t\t                                            <ALIAS>PATH</ALIAS>\r\n\t\t                                            </EXPRESSION>\r\n\t\t                                            <EXPRESSION>\r\n\t\t\t                                            <FIELDNAME>DESCRIPTION</FIELDNAME>\r\n\t\t\t                                            <ALIAS>DESCRIPTION</ALIAS>\r\n\t\t                                            </EXPRESSION>                                                    \r\n\t                                           </SELECTLIST>\r\n                                            </RELATIONSHIP>\r\n\t                                        <SELECTLIST>\r\n\t\t                                        <EXPRESSION>\r\n\t\t\t                                        <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t                                        <ALIAS>SECTIONID</ALIAS>\r\n\t\t                                        </EXPRESSION>\r\n                                                <EXPRESSION>\r\n\t\t                                            <FIELDNAME>PATH</FIELDNAME>\r\n\t\t                                            <ALIAS>PATH</ALIAS>\r\n\t                                            </EXPRESSION>\t\r\n                                                <EXPRESSION>\r\n\t\t                                            <FIELDNAME>SORTORDER</FIELDNAME>\r\n\t\t                                            <ALIAS>SORTORDER</ALIAS>\r\n\t                                            </EXPRESSION>\r\n\t                                        </SELECTLIST>\r\n                                        </TARGETENTITY>", sb_SectionName.ToString());
            xmlData.Append("</SEARCH>");


            // Before the request is sent, the SubSection display configuration adds its extra
            // columns to the SECTION_SUBSECTION relationship. xmlNd_DirectSection is null, so only
            // the request text changes.
            SearchInput = UpdateTreeConfigurationForSectionDisplay_NSearch(ref xmlNd_DirectSection,
                                                           xmlData.ToString(), "SubSection");
            

             ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID,
                                                     TenantName, CurrentLanguage);

                    // The output is read below, and later by GetSubsectionList, as XML rooted at
                    // SECTIONCOLLECTION.
                    SearchError = ObjSearchConfiguration.GetHierarchialData(SearchInput, ref SearchOutput);


                    // On error or empty output, SubsectionList keeps its incoming value and an
                    // empty table is returned. GetSectionHierarchy passes null, so its later parse
                    // throws and it returns its default tree.
                    if (string.IsNullOrEmpty(SearchError) && !string.IsNullOrEmpty(SearchOutput))
                    {
                        // Kept whole because GetSubsectionList later cuts each ancestor's
                        // sub-sections out of this same output.
                        SubsectionList = SearchOutput;
                        xpDoc =new XPathDocument(new StringReader(SearchOutput));
                        xPN_SectionNav = xpDoc.CreateNavigator();
                        for (int i = 1; i <= hashSection.Count; i++)
                        {
                            // Upper-cases the prefix and passes it to GetXpathValueString, whose
                            // result is used directly as the comparison value in the predicate
                            // below.
                            str_SectionNameTemp= ALXmlUtil.GetXpathValueString(hashSection[i].ToString().ToUpper());
                            // Both sides are compared in upper case: the prefix through ToUpper
                            // and the stored PATH through translate over a to z. So Root\images
                            // matches a stored ROOT\Images, but letters outside a to z are not
                            // folded on the stored side.
                            xPN_SectionNavigator = xPN_SectionNav.SelectSingleNode("SECTIONCOLLECTION/SECTION/PATH[translate(text(),'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')=" + str_SectionNameTemp + "]");
                            if (xPN_SectionNavigator != null)
                            {
                                xPN_SectionNavigator.MoveToParent();
                                // The SECTIONID sibling of the matched PATH is stored under the
                                // prefix's position. A prefix with no matching section leaves a
                                // gap in the keys, and GetSectionHierarchy then reads a null entry
                                // and returns its default tree.
                                hashSubsection.Add(i, xPN_SectionNavigator.SelectSingleNode("SECTIONID").Value);
                            }
                        }
                    }





            return hashSubsection;
        }
        /// <summary>
        /// Returns a one-node TreeNodes document used as the fallback tree. The node is not
        /// selectable, raises no postback and has empty NodeData. Message is followed by a period
        /// in the Text attribute, so "No sections" becomes Text="No sections.".
        /// </summary>
        private string GetDefaultSectionTree(string Message)
        {
            string str_SectionTree="";
            str_SectionTree="<TreeNodes>";
            str_SectionTree=str_SectionTree + "<TreeNode Selectionmode=\"None\" PostbackType=\"None\" NodeData=\"\" Text=\"" +
                                          Message +
                                          ".\">";
            str_SectionTree += "</TreeNode>";
            str_SectionTree += "</TreeNodes>";
            return  str_SectionTree;
        }

        /// <summary>
        /// Builds nested breadcrumb XML for a section from the tree file that GetSectionHierarchy
        /// writes when PrepareTreeXML is true, then writes it to the breadcrumb output file. If the
        /// file or the section's TreeNode is missing, nothing is written.
        /// </summary>
        private void PrepareBreadCrumbXML(string SelectedSectionID)
        {
            XPathDocument XPathDoc = null;
            XPathNavigator XMLNav = null;
            XPathNavigator xmlnav_Node = null;
            StringBuilder str_BreadCrumbNextOption = new StringBuilder();
            StringBuilder str_BreadCrumb = new StringBuilder();
            StringBuilder str_ConfigurationFile = new StringBuilder();
            string str_LookAndFeelXMLPath = null;
            string str_SectionNameText = null;
            string str_SectionNameTooltip = null;

            // Same session temp file name that GetSectionHierarchy writes, which is what ties the
            // two methods together.
            str_LookAndFeelXMLPath =  ALSolutionCommon.GetTempPath(SessionID) + "DAM_SectionTreeInput.xml";
            if (File.Exists(str_LookAndFeelXMLPath))
            {
                XPathDoc = new XPathDocument(str_LookAndFeelXMLPath);
                XMLNav = XPathDoc.CreateNavigator();
                // Finds the TreeNode whose NodeData equals the section ID at any depth. The tree
                // nests child sections inside their parent TreeNode, and the upward walk below
                // depends on that nesting.
                xmlnav_Node = XMLNav.SelectSingleNode("descendant::TreeNode[@NodeData='" + SelectedSectionID + "']");
                if (xmlnav_Node != null)
                {
                    str_SectionNameTooltip = xmlnav_Node.GetAttribute("SECTIONNAME", "");
                    str_SectionNameText = str_SectionNameTooltip;
                    // Display text is capped at 15 characters plus "..". "Marketing Materials" (19
                    // characters) shows as "Marketing Mater..", while the tooltip keeps the full
                    // name.
                    if (str_SectionNameTooltip.Length > 15)
                    {
                        str_SectionNameText = str_SectionNameTooltip.Substring(0, 15) + "..";
                    }
                    // The innermost crumb is the selected section itself, marked Selected and
                    // raising events.
                    str_BreadCrumb.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"True\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\"> </BreadCrumb>", xmlnav_Node.GetAttribute("NodeData", ""), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameText), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameTooltip));
                    // Walks up through the ancestors. Each ancestor other than Home becomes a new
                    // outer crumb wrapping everything built so far, so the finished XML nests from
                    // the root down: Home > A > B > selected section.
                    while (xmlnav_Node.MoveToParent())
                    {
                        // Cleared on every pass so each pass builds exactly one new wrapping.
                        str_BreadCrumbNextOption.Remove(0, str_BreadCrumbNextOption.Length);
                        // Reaching the node whose NodeData is "Home" wraps the chain in a crumb
                        // carrying the ">" separator. Inside it sits an unselected Home crumb that
                        // raises no event, and the walk stops there.
                        if (xmlnav_Node.GetAttribute("NodeData", "") == "Home")
                        {
                            str_BreadCrumbNextOption.AppendFormat("<BreadCrumb Separator=\">\"><BreadCrumb Name=\"\" DisplayText=\"Home\" Selected=\"False\" RaiseEvent=\"False\" BreadcrumbTextMode=\"Text\" Tooltip=\"Home\">{0}</BreadCrumb></BreadCrumb>", str_BreadCrumb);
                            break;
                        }
                        else
                        {
                            str_SectionNameTooltip = xmlnav_Node.GetAttribute("SECTIONNAME", "");
                            str_SectionNameText = str_SectionNameTooltip;
                            if (str_SectionNameTooltip.Length > 15)
                            {
                                str_SectionNameText = str_SectionNameTooltip.Substring(0, 15) + "..";
                            }
                            // The ancestor's crumb is unselected but raises events, and its
                            // content is the chain built so far.
                            str_BreadCrumbNextOption.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"False\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\">{3}</BreadCrumb>", xmlnav_Node.GetAttribute("NodeData", ""), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameText), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameTooltip), str_BreadCrumb);

                            // The new wrapping replaces the accumulated text so the next ancestor
                            // wraps it in turn.
                            str_BreadCrumb.Remove(0, str_BreadCrumb.Length);
                            str_BreadCrumb.Append(str_BreadCrumbNextOption);
                        }

                    }

                    if (string.IsNullOrEmpty(BreadCrumbControlInputFilePath))
                        str_ConfigurationFile.AppendFormat("{0}Assetlist_BreadCrumbControlInput.xml", ALSolutionCommon.GetTempPath(SessionID));
                    else
                        str_ConfigurationFile.Append(BreadCrumbControlInputFilePath);
                    // The text written is str_BreadCrumbNextOption, the last wrapping built in the
                    // loop. When Home is reached, that is the whole separator-wrapped chain.
                    System.IO.File.WriteAllText(
                    str_ConfigurationFile.ToString(), str_BreadCrumbNextOption.ToString());
                }

            }
        }

        /// <summary>
        /// This is the overloaded function:. Prepares the download url .
        /// </summary>
        /// <param name="DigitalAssetID">Prepares the download url for the DigitalAsset</param>
        public string PrepareDigitalAssetDownloadUrl(string DigitalAssetID, string RenditionType, string DownloadFileName,string AuditSolutionName, bool IsAuditXMLRequired, string RevisionID, ref string DownloadPageUrl, ref string AuditXML)
        {
            string str_FieldName = null;
            string str_OutputXML = null;
            string str_ObjectID = null;

            string str_SchemaID = null;
            string str_FileID = null;
            string str_FileName = null;
            string str_FilePath = null;
            string str_AssetPath = null;
            string str_FileFormat = null;
            string str_OriginalFileFormat = null;
            string str_FileSize = null;
            string str_Assetname = null;
            string str_Vaultname = null;
            string str_VaultID = null;
            string str_ExpiryDate = null;
            string str_IsLocked = null;
            string str_SearchError = null;
            string str_RenditionID = null;
            string str_OriginalRenditionID = null;
            // All three builders are created inside the try, so a failure in any later step is
            // turned into error XML by the catch.
            StringBuilder sb_DownloadUrl =null;
            StringBuilder sb_SearchInputXML=null;
            StringBuilder sb_AuditXML=null;
            XPathDocument XPDoc = null;
            XPathNavigator XMLNav = null;
            XPathNavigator xmlnav_VersionNumber = null;
            XPathNavigator XMLNav_IsDamaged = null;
            XPathNavigator xpnav_MarkedAsDeleted = null;
            XPathNavigator XMLNav_ExpiryDate = null;


            // Name of the revision relationship. It is used in every later rendition XPath, so the
            // result paths always match the branch chosen in the request.
            string str_VersionRelationshipName = null;
            // Reused buffer for the XPath queries; it is cleared before each new path.
            StringBuilder str_NodePath = new StringBuilder();
            string VersionNumber = null;
            // Stays false unless the rendition's ONMEDIASERVER says true. It selects the download
            // base URL and decides whether FILEID and PATH are read.
            bool onMediaServer = false;

        
             try
               {
                sb_DownloadUrl = new StringBuilder(100);
                sb_SearchInputXML = new StringBuilder();
            
                   sb_SearchInputXML.Append("<SEARCH>");
                   // Appending the Session Info XML 
                   sb_SearchInputXML.Append(GetSessionInfoNode());
                   // Appending the target XML 
                   sb_SearchInputXML.Append("<TARGETOBJECT>DIGITALASSET</TARGETOBJECT>");
                   // Entity search on a single asset: authorization is required, at most one
                   // result is returned, and the READ privilege is requested.
                   sb_SearchInputXML.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                   sb_SearchInputXML.Append("<AUTHORIZATIONREQUIRED>TRUE</AUTHORIZATIONREQUIRED>");
                   // Appending the Search size 
                   sb_SearchInputXML.Append("<MAXRESULTSIZE>1</MAXRESULTSIZE>");
                   sb_SearchInputXML.Append("<TARGETENTITY>");
                   sb_SearchInputXML.Append("<PRIVILEGENAME>READ</PRIVILEGENAME>");
                   // Attaching Filter List


                   sb_SearchInputXML.Append("<FILTERLIST>");
                   sb_SearchInputXML.Append("<FILTER>");
                   sb_SearchInputXML.Append("<FILTERID>1</FILTERID>");
                   sb_SearchInputXML.Append("<EXPRESSION>DIGITALASSETID</EXPRESSION>");
                   sb_SearchInputXML.Append("<OPERATOR>EQUALTO</OPERATOR>");
                   // SecurityElement.Escape replaces the five XML special characters, so an ID
                   // containing & or < remains plain text inside the element.
                   sb_SearchInputXML.AppendFormat("<EXPRESSIONVALUE>{0}</EXPRESSIONVALUE>", System.Security.SecurityElement.Escape(DigitalAssetID));
                   sb_SearchInputXML.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                   sb_SearchInputXML.Append("</FILTER>");
                   sb_SearchInputXML.Append("</FILTERLIST>");
                   // No RevisionID means the current-revision relationship with no filter.
                   // Otherwise the content-revision relationship is filtered to that revision ID.
                   // The relationship opened here is closed only after the nested rendition
                   // relationship.
                   if (string.IsNullOrEmpty(RevisionID))
                   {
                   sb_SearchInputXML.Append("<RELATIONSHIP NAME=\"DIGITALASSET_CURRENTREVISION\">");
                   str_VersionRelationshipName="DIGITALASSET_CURRENTREVISION";
                   }
                   else
                   {
                   sb_SearchInputXML.Append("<RELATIONSHIP NAME=\"DIGITALASSET_CONTENTREVISION\">");
                   sb_SearchInputXML.Append("<FILTERLIST>");
                   sb_SearchInputXML.Append("<FILTER>");
                   sb_SearchInputXML.Append("<FILTERID>1</FILTERID>");
                   sb_SearchInputXML.Append("<EXPRESSION>CONTENTREVISIONID</EXPRESSION>");
                   sb_SearchInputXML.Append("<OPERATOR>EQUALTO</OPERATOR>");
                   sb_SearchInputXML.AppendFormat("<EXPRESSIONVALUE>{0}</EXPRESSIONVALUE>", System.Security.SecurityElement.Escape(RevisionID));
                   sb_SearchInputXML.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                   sb_SearchInputXML.Append("</FILTER>");
                   sb_SearchInputXML.Append("</FILTERLIST>");
                    str_VersionRelationshipName="DIGITALASSET_CONTENTREVISION";
                   }

                   sb_SearchInputXML.Append("<SELECTLIST>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   // CONTENTREVISIONID and VERSIONNUMBER come back for the revision; the version
                   // number later goes into the audit XML.
                   sb_SearchInputXML.Append("<FIELDNAME>CONTENTREVISIONID</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>CONTENTREVISIONID</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>VERSIONNUMBER</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>VERSIONNUMBER</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("</SELECTLIST>");



                        // Attaching Relationship ContentRevisionRendition with ContentRevision
                        sb_SearchInputXML.Append("<RELATIONSHIP NAME=\"CONTENTREVISION_RENDITION\">");
                        sb_SearchInputXML.Append("<FILTERLIST>");
                        sb_SearchInputXML.Append("<FILTER>");
                        sb_SearchInputXML.Append("<FILTERID>1</FILTERID>");
                        sb_SearchInputXML.Append("<EXPRESSION>RENDITIONTYPE</EXPRESSION>");

                        // For "Original" in any case, only that rendition type is requested. For
                        // any other type, such as Preview, the IN list asks for ('Preview',
                        // 'Original'), so the Original's file format is also returned for
                        // CheckAssetName.
                        if (string.Compare(RenditionType, "Original", true) == 0)
                        {
                            sb_SearchInputXML.Append("<OPERATOR>EQUALTO</OPERATOR>");
                            sb_SearchInputXML.AppendFormat("<EXPRESSIONVALUE>{0}</EXPRESSIONVALUE>", System.Security.SecurityElement.Escape(RenditionType));
                        }
                        else
                        {
                            sb_SearchInputXML.Append("<OPERATOR>IN</OPERATOR>");
                            // Apostrophes are doubled before escaping because the value sits
                            // inside a quoted list. A null RenditionType gives an empty quoted
                            // entry.
                            sb_SearchInputXML.AppendFormat("<EXPRESSIONVALUE>('{0}', 'Original')</EXPRESSIONVALUE>", System.Security.SecurityElement.Escape(RenditionType == null ? null : RenditionType.Replace("'", "''")));
                        }

                        sb_SearchInputXML.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                        sb_SearchInputXML.Append("</FILTER>");
                        sb_SearchInputXML.Append("</FILTERLIST>");
                        sb_SearchInputXML.Append("<SELECTLIST>");
                        // Select the required fields from RevisionRendition Rendition entity.
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        // ASSETRENDITIONID is the key that every later rendition lookup uses.
                        sb_SearchInputXML.Append("<FIELDNAME>ASSETRENDITIONID</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>ASSETRENDITIONID</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>NAME</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>NAME</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>FILENAME</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>FILENAME</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>ACTUALFILE</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>ACTUALFILE</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>FILEFORMAT</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>FILEFORMAT</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>FILESIZE</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>FILESIZE</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("<EXPRESSION>");
                        sb_SearchInputXML.Append("<FIELDNAME>RENDITIONTYPE</FIELDNAME>");
                        sb_SearchInputXML.Append("<ALIAS>RENDITIONTYPE</ALIAS>");
                        sb_SearchInputXML.Append("</EXPRESSION>");
                        sb_SearchInputXML.Append("</SELECTLIST>");

                        // End of Relationship ContentRevisionRendition with ContentRevision
                        sb_SearchInputXML.Append("</RELATIONSHIP>");

                   // End of Relationship ContentRevision with DigitalAsset
                   sb_SearchInputXML.Append("</RELATIONSHIP>");

                   // Relationship DigitalAsset with Section

            

                       sb_SearchInputXML.Append("<RELATIONSHIP NAME=\"SECTION_DIGITALASSET\">");
                       // Select the required fields from Section entity.

                       sb_SearchInputXML.Append("<SELECTLIST>");
                       // The section's PATH becomes the section path in the audit XML.
                       sb_SearchInputXML.Append("<EXPRESSION>");
                       sb_SearchInputXML.Append("<FIELDNAME>NAME</FIELDNAME>");
                       sb_SearchInputXML.Append("<ALIAS>NAME</ALIAS>");
                       sb_SearchInputXML.Append("</EXPRESSION>");
                       sb_SearchInputXML.Append("<EXPRESSION>");
                       sb_SearchInputXML.Append("<FIELDNAME>PATH</FIELDNAME>");
                       sb_SearchInputXML.Append("<ALIAS>PATH</ALIAS>");
                       sb_SearchInputXML.Append("</EXPRESSION>");
                       sb_SearchInputXML.Append("</SELECTLIST>");



                       //To get the vault name and id

                       sb_SearchInputXML.Append("<RELATIONSHIP NAME='SECTION_VAULT'>" +
                                             "	                                        <SELECTLIST>" +
                                             "		                                        <EXPRESSION>" +
                                             "			                                        <FIELDNAME>VAULTID</FIELDNAME>" +
                                             "			                                        <ALIAS>VAULTID</ALIAS>" +
                                             "		                                        </EXPRESSION>" +
                                             "                                                <EXPRESSION>" +
                                             "			                                        <FIELDNAME>NAME</FIELDNAME>" +
                                             "			                                        <ALIAS>NAME</ALIAS>" +
                                             "		                                        </EXPRESSION>" +
                                             "	                                        </SELECTLIST>" +
                                             "			                               </RELATIONSHIP>");

                       // Closes SECTION_DIGITALASSET. The vault relationship nests inside it, so
                       // vault values are read under SECTION_DIGITALASSET/SECTION/SECTION_VAULT.
                       sb_SearchInputXML.Append("</RELATIONSHIP>");

                   // End of Relationship DigitalAsset with Section
              

                   // Select the required fields from DigitalAsset entity.
                   sb_SearchInputXML.Append("<SELECTLIST>");
                   // Asset-level fields: ISLOCKED, ASSETEXPIRED and MARKEDASDELETED drive the
                   // refusal checks, and NAME feeds the download name.
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>DIGITALASSETID</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>DIGITALASSETID</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>NAME</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>NAME</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>ISLOCKED</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>ISLOCKED</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>ASSETEXPIRED</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>ASSETEXPIRED</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");
                   sb_SearchInputXML.Append("<EXPRESSION>");
                   sb_SearchInputXML.Append("<FIELDNAME>MARKEDASDELETED</FIELDNAME>");
                   sb_SearchInputXML.Append("<ALIAS>MARKEDASDELETED</ALIAS>");
                   sb_SearchInputXML.Append("</EXPRESSION>");

                   //For getting the expiry date

                   sb_SearchInputXML.Append("<EXPRESSION>" +
                                           "		                                <FIELDNAME>EXPIRYDATE</FIELDNAME>" +
                                           "		                                <ALIAS>EXPIRYDATE</ALIAS>" +
                                           "			                               </EXPRESSION>");
                   sb_SearchInputXML.Append("</SELECTLIST>");
                   // End of Target Entity
                   sb_SearchInputXML.Append("</TARGETENTITY>");
                   // End of Search Tag
                   sb_SearchInputXML.Append("</SEARCH>");

                   // Doing the search operation.
                   ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName,
                                                                                 CurrentLanguage);

                   // The search error string is kept. If no output comes back, it becomes the
                   // return value unchanged.
                   str_SearchError = ObjSearchConfiguration.GetHierarchialData(sb_SearchInputXML.ToString(), ref str_OutputXML);

                   // If the search results returns an output xml
                   if (!string.IsNullOrEmpty(str_OutputXML))
                   {
                       XPDoc = new XPathDocument(new StringReader(str_OutputXML));
                       XMLNav = XPDoc.CreateNavigator();
                       xpnav_MarkedAsDeleted = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/MARKEDASDELETED");
                       // A MARKEDASDELETED value other than "0" refuses the download. "1" and "2"
                       // map to their own codes, while any other non-zero value returns the search
                       // error string as it was. A missing node counts as not deleted.
                       if (xpnav_MarkedAsDeleted != null && xpnav_MarkedAsDeleted.Value != "0")
                       {
                           switch (xpnav_MarkedAsDeleted.Value)
                           {
                               case "1":
                                   str_SearchError = "DIGITALASSET_DIGITALASSETMARKEDASDELETED_Shared";
                                   break;
                               case "2":
                                   str_SearchError = "DIGITALASSET_DIGITALASSETMARKEDFORPERMANANTDELETE_Shared";
                                   break;
                           }

                           return str_SearchError;
                       }
                       else
                       {
                           // Expiry is checked before the lock, so an expired and locked asset
                           // reports expiry.
                           if (!AllowDownloadOfExpiredAsset)
                           {
                               // Only ASSETEXPIRED exactly "1" refuses; a missing node lets the
                               // download continue.
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/ASSETEXPIRED");
                               if (XMLNav_IsDamaged != null && XMLNav_IsDamaged.Value == "1")
                                   return "DAMFACADE_DAMHELPER_DOWNLOADDIGITALASSET_DIGITALASSETEXPIRED";
                           }

                           // Check the isLocked property , if it is set to true , don't show the AssetRendition					

                           if (string.Compare(RenditionType, "ORIGINAL", true) == 0)
                           {

                               // The lock is checked only for the Original rendition, compared
                               // case-insensitively. Other renditions of a locked asset are still
                               // served.
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/ISLOCKED");
                               if (XMLNav_IsDamaged != null)
                                   str_IsLocked = XMLNav_IsDamaged.Value;
                               else
                                   str_IsLocked = "";

                               // Only an ISLOCKED value of exactly "1" refuses; a missing node
                               // reads as an empty string and counts as unlocked.
                               if (string.Compare(str_IsLocked, "1") == 0)
                                   return "DAMFACADE_DAMHELPER_DOWNLOADDIGITALASSET_DIGITALASSETLOCKED";

                           }

                           // The rendition is matched by RENDITIONTYPE text equal to RenditionType
                           // exactly. Unlike the case-insensitive search filter, this step is
                           // case-sensitive: "preview" finds nothing when the stored type is
                           // "Preview", and the method then returns RENDITIONNOTAVAILABLE.
                           str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[RENDITIONTYPE/text()='{1}']/ASSETRENDITIONID", str_VersionRelationshipName, RenditionType);


                           XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());

                           if (XMLNav_IsDamaged != null)
                           {
                               // Every further rendition lookup below is keyed by this
                               // ASSETRENDITIONID.
                               str_RenditionID = XMLNav_IsDamaged.Value;

                               str_NodePath.Remove(0, str_NodePath.Length);
                               // The Original rendition's ID is needed only to read its
                               // FILEFORMAT, which is used to name the download.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[RENDITIONTYPE/text()='Original']/ASSETRENDITIONID", str_VersionRelationshipName, RenditionType);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_OriginalRenditionID = XMLNav_IsDamaged.Value;
                               }

                               // The asset NAME starts the download file name and goes into the
                               // audit entries.
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/NAME");
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_Assetname = XMLNav_IsDamaged.Value;
                               }



                               str_NodePath.Remove(0, str_NodePath.Length);
                               // The file-system values FIELDNAME, OBJECTID, SCHEMAID and NAME are
                               // each optional. A missing one stays null and its query parameter
                               // is left out of the URL.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/FIELDNAME", str_VersionRelationshipName, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_FieldName = XMLNav_IsDamaged.Value;
                               }


                               str_NodePath.Remove(0, str_NodePath.Length);
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/OBJECTID", str_VersionRelationshipName, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_ObjectID = XMLNav_IsDamaged.Value;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/SCHEMAID", str_VersionRelationshipName, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_SchemaID = XMLNav_IsDamaged.Value;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/NAME", str_VersionRelationshipName, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_FileName = XMLNav_IsDamaged.Value;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               // FILEFORMAT is read only when the rendition matches both the ID
                               // and the requested type. For "Original" this read and the next one
                               // select the same node.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{2}' and RENDITIONTYPE/text()='{1}']/FILEFORMAT", str_VersionRelationshipName, RenditionType, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_FileFormat = XMLNav_IsDamaged.Value;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               // The Original rendition's format is the one passed to
                               // CheckAssetName, so a Preview download is still named after the
                               // original file type.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}' and RENDITIONTYPE/text()='Original']/FILEFORMAT", str_VersionRelationshipName, str_OriginalRenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_OriginalFileFormat = XMLNav_IsDamaged.Value;
                               }
                               str_NodePath.Remove(0, str_NodePath.Length);
                               // FILESIZE is used only in the SITEBUILDER audit entries.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESIZE", str_VersionRelationshipName,  str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_FileSize = XMLNav_IsDamaged.Value;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/ONMEDIASERVER", str_VersionRelationshipName, str_RenditionID);
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                               if (XMLNav_IsDamaged != null)
                               {
                                   // bool.Parse accepts only "True" or "False" in any case, with
                                   // surrounding spaces allowed. Any other value throws
                                   // FormatException, which the outer catch turns into error XML.
                                   onMediaServer = bool.Parse(XMLNav_IsDamaged.Value);
                               }


                               // FILEID and PATH are read only for files on the media server, so
                               // they never appear in the URL otherwise.
                               if (onMediaServer)
                               {
                                   str_NodePath.Remove(0, str_NodePath.Length);
                                   str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/FILEID", str_VersionRelationshipName, str_RenditionID);
                                   XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                                   if (XMLNav_IsDamaged != null)
                                   {
                                       str_FileID = XMLNav_IsDamaged.Value;
                                   }

                                   str_NodePath.Remove(0, str_NodePath.Length);
                                   str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION[ASSETRENDITIONID='{1}']/FILESYSTEM/FILE/PATH", str_VersionRelationshipName, str_RenditionID);
                                   XMLNav_IsDamaged = XMLNav.SelectSingleNode(str_NodePath.ToString());
                                   if (XMLNav_IsDamaged != null)
                                   {
                                       str_FilePath = XMLNav_IsDamaged.Value;
                                   }
                               }


                               // The section path and vault come from the asset's own section
                               // relationship and are used only in the audit XML.
                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/PATH");
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_AssetPath = XMLNav_IsDamaged.Value;
                               }


                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/SECTION_VAULT/VAULT/NAME");
                               if (XMLNav_IsDamaged != null)
                               { 
                                   str_Vaultname= XMLNav_IsDamaged.Value;
                               }

                               XMLNav_IsDamaged = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/SECTION_VAULT/VAULT/VAULTID");
                               if (XMLNav_IsDamaged != null)
                               {
                                   str_VaultID = XMLNav_IsDamaged.Value;
                               }

                               XMLNav_ExpiryDate = XMLNav.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/EXPIRYDATE");
                               if (XMLNav_ExpiryDate != null)
                               {
                                   // InnerXml rather than Value keeps any markup inside
                                   // EXPIRYDATE. The audit step passes the result through
                                   // TrimAndReplaceSpecialChars.
                                   str_ExpiryDate = XMLNav_ExpiryDate.InnerXml;
                               }

                               str_NodePath.Remove(0, str_NodePath.Length);
                               // The version number comes from the same revision branch that the
                               // request used.
                               str_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/{0}/CONTENTREVISION/VERSIONNUMBER",str_VersionRelationshipName);
                               xmlnav_VersionNumber = XMLNav.SelectSingleNode(str_NodePath.ToString());

                               if (xmlnav_VersionNumber != null)
                               {
                                   VersionNumber = xmlnav_VersionNumber.Value;
                               }  
                               

                               // All asset rendition objects are ready at this stage.
                               sb_DownloadUrl.Append(ALSolutionCommon.PrepareFileDownloadURL(onMediaServer, TenantName));
                                // INlining the Session Parameters XML.                               
                               sb_DownloadUrl.AppendFormat("TenantName={0}&Language={1}&UserID={2}&SessionID={3}&ThemeName={4}&IsFileOnMediaServer={5}", TenantName, CurrentLanguage, UserID,SessionID,ThemeName, onMediaServer.ToString());


                               // Optional parameters appear only when non-empty. Only FilePath,
                               // FileName and DownloadFileName are URL-encoded; the ID-like values
                               // are appended raw.
                               if (!string.IsNullOrEmpty(str_FileID))
                               {
                                   sb_DownloadUrl.AppendFormat("&FileID={0}", str_FileID);
                               }
                               if (!string.IsNullOrEmpty(str_FieldName))
                               {
                                   sb_DownloadUrl.AppendFormat("&FieldName={0}", str_FieldName);
                               }
                               if (!string.IsNullOrEmpty(str_ObjectID))
                               {
                                   sb_DownloadUrl.AppendFormat("&ObjectID={0}", str_ObjectID);
                               }
                               if (!string.IsNullOrEmpty(str_SchemaID))
                               {
                                   sb_DownloadUrl.AppendFormat("&SchemaID={0}", str_SchemaID);
                               }
                               if (!string.IsNullOrEmpty(str_FilePath))
                               {
                                   sb_DownloadUrl.AppendFormat("&FilePath={0}", HttpUtility.UrlEncode(str_FilePath));
                               }
                               if (!string.IsNullOrEmpty(str_FileName))
                               {
                                   sb_DownloadUrl.AppendFormat("&FileName={0}", HttpUtility.UrlEncode(str_FileName));
                               }
                               if (!string.IsNullOrEmpty(str_FileFormat))
                               {
                                   sb_DownloadUrl.AppendFormat("&FileExtension={0}", str_FileFormat);
                               }
                               if (string.IsNullOrEmpty(DownloadFileName))
                               {
                                   DownloadFileName = str_Assetname;
                               }

                               // Adds the Original rendition's format as an extension when the
                               // asset name has none or a different one (see CheckAssetName). The
                               // adjusted name feeds GetDownloadFileName and the audit entries.
                               CheckAssetName(ref str_Assetname, str_OriginalFileFormat);

                               // The final download name always comes from GetDownloadFileName,
                               // replacing any DownloadFileName the caller passed.
                               DownloadFileName = GetDownloadFileName(str_FileFormat, str_Assetname, str_FileName, RenditionType);


                               // The switch is case-sensitive: only exactly "Preview" adds
                               // ViewPreview=YES.
                               switch (RenditionType)
                               {
                                   // Only original and preview renditions come here.
                                   case "Preview":
                                       sb_DownloadUrl.Append("&ViewPreview=YES");
                                       break;
                               }

                               if (!string.IsNullOrEmpty(DownloadFileName))
                               {
                                   sb_DownloadUrl.AppendFormat("&DownloadFileName={0}", HttpUtility.UrlEncode(DownloadFileName));
                               }

                               // Audit XML is built only on request. When it is not requested,
                               // AuditXML keeps the caller's value.
                               if (IsAuditXMLRequired)
                               {
                                   sb_AuditXML = new StringBuilder();
                                    // These values end up inside single-quoted attributes, so each
                                    // is passed through TrimAndReplaceSpecialChars before use.
                                    str_Assetname = ALSolutionCommon.TrimAndReplaceSpecialChars(str_Assetname);
                                    str_AssetPath = ALSolutionCommon.TrimAndReplaceSpecialChars(str_AssetPath);
                                    str_FileName = ALSolutionCommon.TrimAndReplaceSpecialChars(str_FileName);
                                    str_Vaultname = ALSolutionCommon.TrimAndReplaceSpecialChars(str_Vaultname);
                                    str_ExpiryDate = ALSolutionCommon.TrimAndReplaceSpecialChars(str_ExpiryDate);
                                   sb_AuditXML.Append("<AuditParams>");
                                    sb_AuditXML.Append("<Param Name='AUDIT' Value='true'/>");
                                    sb_AuditXML.Append("<Param Name='AssetDownloaded' Value='true'/>");
                                    sb_AuditXML.AppendFormat("<Param Name='ENTITY_ID' Value='{0}'/>", DigitalAssetID);
                                    // For an Original download of "logo.PNG" from Root\Images, the
                                    // description reads: Downloaded the Original file of logo.PNG
                                    // from section Root\Images.
                                    sb_AuditXML.AppendFormat("<Param Name='LOGDESCRIPTION' Value='Downloaded the {0} file of {1} from section {2}.'/>",RenditionType,str_Assetname,str_AssetPath);
                                    sb_AuditXML.AppendFormat("<Param Name='ENTITY_NAME' Value='{0}'/>", str_Assetname);
                                    sb_AuditXML.AppendFormat("<Param Name='SECTIONPATH' Value='{0}'/>", str_AssetPath);
                                    sb_AuditXML.AppendFormat("<Param Name='VAULTNAME' Value='{0}'/>", str_Vaultname);
                                    sb_AuditXML.AppendFormat("<Param Name='EXPIRYDATE' Value='{0}'/>", str_ExpiryDate);

                                    sb_AuditXML.AppendFormat("<Param Name='DOWNLOADEDVERSIONNUMBER' Value='{0}'/>", VersionNumber);
                                    
                                    sb_AuditXML.AppendFormat("<Param Name='VAULTID' Value='{0}'/>", str_VaultID);

                                    // APPNAME is the audit solution name when given and different
                                    // from DIGITAL LIBRARY; otherwise it is DIGITAL LIBRARY.
                                    if(!string.IsNullOrEmpty(AuditSolutionName) && !AuditSolutionName.Equals("DIGITAL LIBRARY"))
                                        sb_AuditXML.AppendFormat("<Param Name='APPNAME' Value='{0}'/>", AuditSolutionName);
                                    else
                                       sb_AuditXML.Append("<Param Name='APPNAME' Value='DIGITAL LIBRARY'/>");

                                    // SITEBUILDER audits get extra parameters: asset name,
                                    // location, file type, rendition type, size and file name.
                                    if (!string.IsNullOrEmpty(AuditSolutionName) && AuditSolutionName.Equals("SITEBUILDER"))
                                    {
                                        sb_AuditXML.AppendFormat("<Param Name='ASSETNAME' Value='{0}'/>", str_Assetname);
                                        sb_AuditXML.AppendFormat("<Param Name='LOCATION'  Value='{0}'/>", str_AssetPath);
                                        sb_AuditXML.AppendFormat("<Param Name='FILETYPE' Value='{0}'/>", str_FileFormat);
                                        sb_AuditXML.AppendFormat("<Param Name='RENDITIONTYPE' Value='{0}'/>", RenditionType);
                                        sb_AuditXML.AppendFormat("<Param Name='FILESIZE' Value='{0}'/>", str_FileSize);
                                        sb_AuditXML.AppendFormat("<Param Name='FILENAME' Value='{0}'/>", str_FileName);
                                    }

                                    // ACTION is added only for "Original" or "Preview" in exactly
                                    // that case; other rendition types get no ACTION parameter.
                                    switch (RenditionType)
                                    {

                                        case "Original":
                                            sb_AuditXML.Append("<Param Name ='ACTION' Value = 'DOWNLOAD DIGITALASSET' />");
                                            break;
                                        case "Preview":                                         
                                            sb_AuditXML.Append("<Param Name ='ACTION' Value = 'VIEW PREVIEW' />");
                                            break;
                                    }


                                   sb_AuditXML.Append("</AuditParams>");
                                   AuditXML = sb_AuditXML.ToString();
                               }

                               //Get the File Generation URL

                               ALSolutionCommonObj = new ALSolutionCommon();


                               // The stored URL is the output of EncodeURLForResponseRedirects,
                               // applied to the whole query string after every parameter has been
                               // appended.
                               DownloadPageUrl = ALSolutionCommonObj.EncodeURLForResponseRedirects(sb_DownloadUrl.ToString());
                           }
                           else
                               return "DAMFACADE_DAMHELPER_DOWNLOADDIGITALASSET_RENDITIONNOTAVAILABLE";
                       }

                   }

             }
                   

                   catch (Exception ex)
                   {

                       // Exceptions, such as a bad ONMEDIASERVER value, a null asset name reaching
                       // CheckAssetName, or a failing helper, become error XML that carries only
                       // the message.
                       str_SearchError = ALSolutionCommon.PrepareErrorXML(ex.Message);
                       
                   }

                   // On success this is the search call's error string; after a caught exception
                   // it is the error XML.
                   return str_SearchError;
        }


        /// <summary>
        /// This is the overloaded function:. Prepares the download url .
        /// </summary>
        /// <param name="DigitalAssetID">Prepares the download url for the DigitalAsset</param>
        public string PrepareDigitalAssetDownloadUrl(XPathNavigator xpnav_RootAssetRendition, string str_Xpath,
                                                     System.String DigitalAssetID,
                                                     System.String RenditionType,
                                                     string DownloadFileName, string AuditSolutionName, bool IsAuditXMLRequired,
                                                     string RevisionID, ref string DownloadPageUrl,
                                                     ref string AuditXML)
        {
            // Same refusal checks and the same URL and audit building as the other overload, but
            // it reads from a navigator the caller already holds, over a prior
            // DIGITALASSETCOLLECTION result. str_Xpath selects the chosen ASSETRENDITION from that
            // navigator's position. Returns null on success or when the navigator is null, a fixed
            // code on refusal, and ALErrorCommon XML on exceptions.
            string str_FieldName = null;
            string str_ObjectID = null;

            string str_SchemaID = null;
            string str_FileID = null;
            string str_FileName = null;
            string str_FilePath = null;
            string str_AssetPath = null;
            string str_FileFormat = null;
            string str_FileSize = null;
            string str_Assetname = null;
            string str_Vaultname = null;
            string str_VaultID = null;
            string str_ExpiryDate = null;
            string str_IsLocked = null;
            StringBuilder sb_DownloadUrl = null;
            StringBuilder xpNav_NodePath = null;
            XPathNavigator XMLNav_IsDamaged = null;
            XPathNavigator XMLNav_ExpiryDate = null;
            bool onMediaServer = false;




            StringBuilder sb_AuditXML=null;
            string VersionNumber = null;
            // Error collector whose ErrorCollectionXML the catch returns.
            Welbeza.ALErrorCommon ObjErrorCommon = null;
            XPathNavigator xmlnav_VersionNumber=null;



            try
            {
                sb_DownloadUrl = new StringBuilder(100);
                xpNav_NodePath = new StringBuilder(100);
                 // Created first inside the try, so it exists before any later step can fail.
                 ObjErrorCommon = new ALErrorCommon();



                // A null navigator skips everything. The method returns null with DownloadPageUrl
                // and AuditXML untouched, the same value as success.
                if (xpnav_RootAssetRendition != null)
                {
                    // Deletion codes are stored in the ErrorXML member and then returned. For a
                    // non-zero value other than "1" or "2", the member is returned with whatever
                    // it already held.
                    XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/MARKEDASDELETED");
                    if (XMLNav_IsDamaged != null && XMLNav_IsDamaged.Value != "0")
                    {
                        switch (XMLNav_IsDamaged.Value)
                        {
                            case "1":
                                ErrorXML = "DIGITALASSET_DIGITALASSETMARKEDASDELETED_Shared";
                                break;
                            case "2":
                                ErrorXML = "DIGITALASSET_DIGITALASSETMARKEDFORPERMANANTDELETE_Shared";
                                break;
                        }

                        return ErrorXML;
                    }
                    else
                    {
                        // Expiry and lock checks follow the same rules as the other overload:
                        // ASSETEXPIRED exactly "1" while expired downloads are off, and ISLOCKED
                        // exactly "1" only for Original in any case.
                        if (!AllowDownloadOfExpiredAsset)
                        {
                            XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/ASSETEXPIRED");
                            if (XMLNav_IsDamaged != null && XMLNav_IsDamaged.Value == "1")
                                return "DAMFACADE_DAMHELPER_DOWNLOADDIGITALASSET_DIGITALASSETEXPIRED";
                        }

                        // Check the isLocked property , if it is set to true , don't show the AssetRendition					
                        if (string.Compare(RenditionType, "ORIGINAL", true) == 0)
                        {
                            XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/ISLOCKED");
                            if (XMLNav_IsDamaged != null)
                                str_IsLocked = XMLNav_IsDamaged.Value;
                            else
                                str_IsLocked = "";

                            if (string.Compare(str_IsLocked, "1") == 0)
                                return "DAMFACADE_DAMHELPER_DOWNLOADDIGITALASSET_DIGITALASSETLOCKED";

                        }

                        // Asset NAME is read from the fixed asset path, not relative to str_Xpath.
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/NAME");
                        if (XMLNav_IsDamaged != null)
                        {
                            str_Assetname = XMLNav_IsDamaged.Value;
                        }


                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        // Every file field is read relative to str_Xpath, for example str_Xpath +
                        // "/FILESYSTEM/FILE/NAME". A wrong str_Xpath leaves them all null and the
                        // URL carries only the session parameters. Unlike the other overload,
                        // there is no RENDITIONNOTAVAILABLE check here.
                        xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/FIELDNAME", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_FieldName = XMLNav_IsDamaged.Value;
                        }


                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/OBJECTID", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_ObjectID = XMLNav_IsDamaged.Value;
                        }

                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/SCHEMAID", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_SchemaID = XMLNav_IsDamaged.Value;
                        }

                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/NAME", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_FileName = XMLNav_IsDamaged.Value;
                        }

                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        // The rendition's own FILEFORMAT is used both as the URL extension and,
                        // below, for CheckAssetName.
                        xpNav_NodePath.AppendFormat("{0}/FILEFORMAT", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_FileFormat = XMLNav_IsDamaged.Value;
                        }
                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        xpNav_NodePath.AppendFormat("{0}/FILESIZE", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            str_FileSize = XMLNav_IsDamaged.Value;
                        }

                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/ONMEDIASERVER", str_Xpath);
                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                        if (XMLNav_IsDamaged != null)
                        {
                            // bool.Parse throws FormatException on anything but True or False in
                            // any case, and the catch reports it through ALErrorCommon.
                            onMediaServer = bool.Parse(XMLNav_IsDamaged.Value);
                        }






                        // FILEID and PATH are read only for files on the media server.
                        if (onMediaServer)
                        {
                            xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                            xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/FILEID", str_Xpath);
                            XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                            if (XMLNav_IsDamaged != null)
                            {
                                str_FileID = XMLNav_IsDamaged.Value;
                            }

                            xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                            xpNav_NodePath.AppendFormat("{0}/FILESYSTEM/FILE/PATH", str_Xpath);
                            XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                            if (XMLNav_IsDamaged != null)
                            {
                                str_FilePath = XMLNav_IsDamaged.Value;
                            }
                        }


                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/PATH");
                        if (XMLNav_IsDamaged != null)
                        {
                            str_AssetPath = XMLNav_IsDamaged.Value;
                        }






                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/SECTION_VAULT/VAULT/NAME");
                        if (XMLNav_IsDamaged != null)
                        {
                            str_Vaultname = XMLNav_IsDamaged.Value;
                        }


                        XMLNav_IsDamaged = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/SECTION_VAULT/VAULT/VAULTID");
                        if (XMLNav_IsDamaged != null)
                        {
                            str_VaultID = XMLNav_IsDamaged.Value;
                        }
                        


                        //For getting the Expiry date
                        XMLNav_ExpiryDate = xpnav_RootAssetRendition.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/EXPIRYDATE");
                        if (XMLNav_ExpiryDate != null)
                        {
                            // InnerXml keeps any markup inside EXPIRYDATE, as in the other
                            // overload.
                            str_ExpiryDate = XMLNav_ExpiryDate.InnerXml;
                        }

                        xpNav_NodePath.Remove(0, xpNav_NodePath.Length);
                        // The "*" step accepts any child of DIGITALASSET, so the first
                        // VERSIONNUMBER found under either revision relationship is used.
                        xpNav_NodePath.AppendFormat("DIGITALASSETCOLLECTION/DIGITALASSET/*/CONTENTREVISION/VERSIONNUMBER",  str_FileID);
                        xmlnav_VersionNumber = xpnav_RootAssetRendition.SelectSingleNode(xpNav_NodePath.ToString());
                      
                        if (xmlnav_VersionNumber != null)
                        {
                            VersionNumber = xmlnav_VersionNumber.Value;
                        }


                        // All asset rendition objects are ready at this stage.
                        sb_DownloadUrl.Append(ALSolutionCommon.PrepareFileDownloadURL(onMediaServer, TenantName));


                        // INlining the Session Parameters XML.
                        sb_DownloadUrl.AppendFormat("TenantName={0}&Language={1}&UserID={2}&SessionID={3}&ThemeName={4}&IsFileOnMediaServer={5}", TenantName, CurrentLanguage, UserID, SessionID, ThemeName, onMediaServer.ToString());

                        // Same optional-parameter rules as the other overload: omitted when empty,
                        // and only paths and names URL-encoded.
                        if (!string.IsNullOrEmpty(str_FileID))
                        {
                            sb_DownloadUrl.AppendFormat("&FileID={0}", str_FileID);
                        }
                        if (!string.IsNullOrEmpty(str_FieldName))
                        {
                            sb_DownloadUrl.AppendFormat("&FieldName={0}", str_FieldName);
                        }
                        if (!string.IsNullOrEmpty(str_ObjectID))
                        {
                            sb_DownloadUrl.AppendFormat("&ObjectID={0}", str_ObjectID);
                        }
                        if (!string.IsNullOrEmpty(str_SchemaID))
                        {
                            sb_DownloadUrl.AppendFormat("&SchemaID={0}", str_SchemaID);
                        }
                        if (!string.IsNullOrEmpty(str_FilePath))
                        {
                            sb_DownloadUrl.AppendFormat("&FilePath={0}", HttpUtility.UrlEncode(str_FilePath));
                        }
                        if (!string.IsNullOrEmpty(str_FileName))
                        {
                            sb_DownloadUrl.AppendFormat("&FileName={0}", HttpUtility.UrlEncode(str_FileName));
                        }
                        if (!string.IsNullOrEmpty(str_FileFormat))
                        {
                            sb_DownloadUrl.AppendFormat("&FileExtension={0}", str_FileFormat);
                        }
                        if (string.IsNullOrEmpty(DownloadFileName))
                        {
                            DownloadFileName = str_Assetname;
                        }

                        // Unlike the other overload, the rendition's own format, not the
                        // Original's, goes to CheckAssetName, so a Preview download is named after
                        // the preview's type.
                        CheckAssetName(ref str_Assetname, str_FileFormat);

                        // GetDownloadFileName's result replaces any DownloadFileName the caller
                        // passed.
                        DownloadFileName=GetDownloadFileName(str_FileFormat, str_Assetname, str_FileName, RenditionType);


                            // Case-sensitive: only exactly "Preview" adds ViewPreview=YES.
                            switch (RenditionType)
                            {
                                // Only original and preview renditions come here.
                                case "Preview":
                                    sb_DownloadUrl.Append("&ViewPreview=YES");
                                    break;
                            }

                        if (!string.IsNullOrEmpty(DownloadFileName))
                        {

                            sb_DownloadUrl.AppendFormat("&DownloadFileName={0}", HttpUtility.UrlEncode(DownloadFileName));


                        }
                        // Audit XML is built only on request. It uses the same parameter set as
                        // the other overload, with VAULTID placed before DOWNLOADEDVERSIONNUMBER.
                        if (IsAuditXMLRequired)
                        {
                            sb_AuditXML = new StringBuilder(100);

                            str_Assetname = ALSolutionCommon.TrimAndReplaceSpecialChars(str_Assetname);
                            str_AssetPath = ALSolutionCommon.TrimAndReplaceSpecialChars(str_AssetPath);
                            str_FileName = ALSolutionCommon.TrimAndReplaceSpecialChars(str_FileName);
                            str_Vaultname = ALSolutionCommon.TrimAndReplaceSpecialChars(str_Vaultname);

                            //For Handelling the DateFormat
                            str_ExpiryDate = ALSolutionCommon.TrimAndReplaceSpecialChars(str_ExpiryDate);

                            sb_AuditXML.Append("<AuditParams>");
                            sb_AuditXML.Append("<Param Name='AUDIT' Value='true'/>");
                            sb_AuditXML.Append("<Param Name='AssetDownloaded' Value='true'/>");
                            sb_AuditXML.AppendFormat("<Param Name='ENTITY_ID' Value='{0}'/>", DigitalAssetID);

                            // to upadte entity log desc:
                            sb_AuditXML.AppendFormat("<Param Name='LOGDESCRIPTION' Value='Downloaded the {0} file of {1} from section {2}.'/>", RenditionType, str_Assetname, str_AssetPath);

                            sb_AuditXML.AppendFormat("<Param Name='ENTITY_NAME' Value='{0}'/>", str_Assetname);
                            sb_AuditXML.AppendFormat("<Param Name='SECTIONPATH' Value='{0}'/>", str_AssetPath);
                            sb_AuditXML.AppendFormat("<Param Name='VAULTNAME' Value='{0}'/>", str_Vaultname);
                            sb_AuditXML.AppendFormat("<Param Name='EXPIRYDATE' Value='{0}'/>", str_ExpiryDate);
                            sb_AuditXML.AppendFormat("<Param Name='VAULTID' Value='{0}'/>", str_VaultID);
                            sb_AuditXML.AppendFormat("<Param Name='DOWNLOADEDVERSIONNUMBER' Value='{0}'/>", VersionNumber);

                            // APPNAME falls back to DIGITAL LIBRARY when no audit solution name is
                            // given.
                            if(!string.IsNullOrEmpty(AuditSolutionName) && !AuditSolutionName.Equals("DIGITAL LIBRARY"))
                                            sb_AuditXML.AppendFormat("<Param Name='APPNAME' Value='{0}'/>", AuditSolutionName);
                            else
                                sb_AuditXML.Append("<Param Name='APPNAME' Value='DIGITAL LIBRARY'/>");

                                // SITEBUILDER audits get the extra asset, location, type,
                                // rendition, size and file name parameters.
                                if (!string.IsNullOrEmpty(AuditSolutionName) && AuditSolutionName.Equals("SITEBUILDER"))
                                {
                                    sb_AuditXML.AppendFormat("<Param Name='ASSETNAME' Value='{0}'/>", str_Assetname);
                                    sb_AuditXML.AppendFormat("<Param Name='LOCATION'  Value='{0}'/>", str_AssetPath);
                                    sb_AuditXML.AppendFormat("<Param Name='FILETYPE' Value='{0}'/>", str_FileFormat);
                                    sb_AuditXML.AppendFormat("<Param Name='RENDITIONTYPE' Value='{0}'/>", RenditionType);
                                    sb_AuditXML.AppendFormat("<Param Name='FILESIZE' Value='{0}'/>", str_FileSize);
                                    sb_AuditXML.AppendFormat("<Param Name='FILENAME' Value='{0}'/>", str_FileName);
                                }



                                // ACTION appears only for exactly "Original" or "Preview".
                                switch (RenditionType)
                                {

                                    case "Original":

                                        sb_AuditXML.Append("<Param Name ='ACTION' Value = 'DOWNLOAD DIGITALASSET' />");



                                        break;

                                    case "Preview":

                                        sb_AuditXML.Append("<Param Name ='ACTION' Value = 'VIEW PREVIEW' />");

                                        break;
                                }


                            sb_AuditXML.Append("</AuditParams>");

                            AuditXML = sb_AuditXML.ToString();
                        }

                            ALSolutionCommonObj = new ALSolutionCommon();

                            // The stored URL is the EncodeURLForResponseRedirects output for the
                            // full query string.
                            DownloadPageUrl =ALSolutionCommonObj.EncodeURLForResponseRedirects(sb_DownloadUrl.ToString());
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Exceptions are recorded under a fixed error code with this type and method name,
                // and the collected error XML is returned.
                ObjErrorCommon.AppendError(
                    "DAMFACADE_DAMHELPER_PREPAREDIGITALASSETDOWNLOADURL",
                    this.GetType().ToString(), "PrepareDigitalAssetDownloadUrl",
                    ex, null);

                return  ObjErrorCommon.ErrorCollectionXML;
            }
            // Success returns null, the same value as a null navigator.
            return  null ;
        }
               

        /// <summary>
        /// Session identity as a SESSIONINFO element with double-quoted attributes, e.g.
        /// &lt;SESSIONINFO TenantName="T1" Language="en" UserID="U" SessionID="S" /&gt;; used by
        /// requests built as SEARCH or SEARCHCOLLECTION documents.
        /// </summary>
        private string GetSessionInfoNode()
        { 
            return  ("<SESSIONINFO TenantName=\"" + TenantName + "\" Language=\"" + CurrentLanguage + "\" " + "UserID=\"" + UserID + "\" SessionID=\"" + SessionID + "\" />");
        }





        /// <summary>
        /// Collects DIGITALASSETID, COLLECTIONID and SECTIONID values from a search output into
        /// parenthesized comma lists, one per ref parameter; IDs 4, 9 and 12 give "(4,9,12)".
        /// Returns null on success or the bare exception message.
        /// </summary>
        public string GetCommaSeperatedIDList(string str_SearchoutputXMLPath, XPathDocument xpDoc_SearchOutput, ref string str_SectionIDList, ref string str_CollectionIDList, ref string str_DigitlAssetIDList)
        {




            XPathNavigator xpNav_Search = null;
            XPathNodeIterator xpNodeIterator = null;
            StringBuilder sb_DigitlAssetIDList = null;
            StringBuilder sb_CollectionIDList = null;
            StringBuilder sb_SectionIDList = null;
            StringBuilder str_XPath = null;
            string separator = string.Empty;
            string strErrorXML = null;


            try
            {
                // A document passed in takes precedence; the path is loaded only when no document
                // was passed.
                if (xpDoc_SearchOutput == null && !string.IsNullOrEmpty(str_SearchoutputXMLPath))
                {
                    xpDoc_SearchOutput = new XPathDocument(str_SearchoutputXMLPath);
                }
                // With neither argument usable, nothing happens and null is returned with every
                // ref parameter untouched.
                if (xpDoc_SearchOutput != null)
                {
                    xpNav_Search = xpDoc_SearchOutput.CreateNavigator();
                    str_XPath = new StringBuilder();
                    sb_DigitlAssetIDList = new StringBuilder();
                    #region DigitalAsset

                    str_XPath.Remove(0, str_XPath.Length);
                    str_XPath.Append("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID");
                    xpNodeIterator = xpNav_Search.Select(str_XPath.ToString());
                    // separator starts empty and becomes "," after the first ID, so the list never
                    // has a leading comma.
                    foreach (XPathNavigator xpNav_DigitalAssetID in xpNodeIterator)
                    {
                        sb_DigitlAssetIDList.AppendFormat("{0}{1}", separator, xpNav_DigitalAssetID.Value);
                        separator = ",";
                    }

                    // An empty list leaves its ref parameter as the caller passed it, rather than
                    // setting it to an empty string or "()".
                    if (sb_DigitlAssetIDList.Length > 0)
                    {
                        sb_DigitlAssetIDList.Insert(0, "(");
                        sb_DigitlAssetIDList.Append(")");
                        str_DigitlAssetIDList = sb_DigitlAssetIDList.ToString();
                    }

                    #endregion

                    sb_CollectionIDList = new StringBuilder();
                    // Reset for each list; otherwise the collection list would start with a comma
                    // carried over from the asset list.
                    separator = string.Empty;

                    #region Collection

                    str_XPath.Remove(0, str_XPath.Length);
                    str_XPath.Append("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/COLLECTIONID");
                    xpNodeIterator = xpNav_Search.Select(str_XPath.ToString());
                    foreach (XPathNavigator xpNav_CollectionID in xpNodeIterator)
                    {
                        sb_CollectionIDList.AppendFormat("{0}{1}", separator, xpNav_CollectionID.Value);
                        separator = ",";
                    }

                    if (sb_CollectionIDList.Length > 0)
                    {
                        sb_CollectionIDList.Insert(0, "(");
                        sb_CollectionIDList.Append(")");
                        str_CollectionIDList = sb_CollectionIDList.ToString();
                    }

                    #endregion

                    sb_SectionIDList = new StringBuilder();
                    // Reset again before the section list for the same reason.
                    separator = string.Empty;

                    #region Section

                    str_XPath.Remove(0, str_XPath.Length);
                    str_XPath.Append("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTIONID");
                    xpNodeIterator = xpNav_Search.Select(str_XPath.ToString());
                    foreach (XPathNavigator xpNav_SectionID in xpNodeIterator)
                    {
                        sb_SectionIDList.AppendFormat("{0}{1}", separator, xpNav_SectionID.Value);
                        separator = ",";
                    }

                    if (sb_SectionIDList.Length > 0)
                    {
                        sb_SectionIDList.Insert(0, "(");
                        sb_SectionIDList.Append(")");
                        str_SectionIDList = sb_SectionIDList.ToString();
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Unreadable files and malformed XML return the bare message rather than error
                // XML; lists filled before the failure keep their values.
                strErrorXML = ex.Message;
            }

            return strErrorXML;

        }



        /// <summary>
        /// Convenience overload with no section path, so the path is always looked up from
        /// GetSectionID.
        /// </summary>
        public string GetSectionHierarchy(string GetSectionID,bool PrepareTreeXML,bool IsPrepareBreadCrumbXML,
                                          string SelectedNode)
        {
            return GetSectionHierarchy(GetSectionID, PrepareTreeXML, IsPrepareBreadCrumbXML, SelectedNode, null);
        }

        /// <summary>
        /// Builds the section tree XML with GetSectionID's ancestors expanded and returns it.
        /// Optionally it writes the tree to the session temp folder and produces the breadcrumb
        /// file. Any failure, including a failed lookup or an unparsable search result, returns the
        /// single-node default tree instead.
        /// </summary>
        public string GetSectionHierarchy(string GetSectionID, bool PrepareTreeXML, bool IsPrepareBreadCrumbXML ,
                                          string SelectedNode ,string GetSectionPath)
        {
            DAM_SectionFacad ObjDAMSection = null;
            SearchConfiguration ObjSearchConfiguration = null;

            
            string str_OutputXML = "";
            XmlDocument outdoc = null;
            XmlDocument xmlDoc_SectionTree = null;
            XmlNode xmlnode = null;
            XmlDocument inputconfigdoc = null ;
            XmlNode nodeInputConfig = null;
            StringBuilder sb_Search = null;
            string strInputConfigPath =null;
            string SectionDetails = "";
            string SectionSearchOutput = "";
            string SectionSearchError=null;
            XPathDocument xpDoc_SubSectionTree = null;
            XPathNavigator xpnav_SubSectionTree = null;


            Hashtable hash = null;


            string sectionpath=null;
            string sectionID=null;
            string str_EndSectionSubTree=null;


            
            try
            {  ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID,
                                      "Begin GetSectionHierarchy");
                #region DECLARATIONS

                // TreeConfiguration file of the DAM_AssetHierarchyWidget for this solution. It is
                // loaded twice below, once for each configuration element.
                strInputConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName,SolutionName,"DAM_AssetHierarchyWidget","TreeConfiguration") ;

                ObjSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName,
                                                                                 CurrentLanguage);


                // One section facade serves both the top-level tree and every sub-section call in
                // the loop.
                ObjDAMSection = new DAM_SectionFacad(SessionID, UserID, TenantName, CurrentLanguage);
                ObjDAMSection.SolutionName = SolutionName;
                ObjDAMSection.WidgetName = WidgetName;

                sb_Search = new StringBuilder(1000);

                #endregion

                #region Query to the get Section ID ParentsectionPath and Vault ID

                // Without a known path, a single-result SECTION search by ID supplies PATH, taken
                // from descendant::SECTION/PATH.
                if (string.IsNullOrEmpty(GetSectionPath))
                {
                    sb_Search.Append("<INPUTXML>");
                    sb_Search.AppendFormat("<SESSIONINFO TenantName='{0}' Language='{1}' UserID='{2}' SessionID='{3}'/>", TenantName, CurrentLanguage, UserID, SessionID);
                    sb_Search.Append("<SEARCHCOLLECTION><SEARCH>");
                    sb_Search.Append("<TARGETOBJECT>SECTION</TARGETOBJECT>");
                    sb_Search.Append("<TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>");
                    sb_Search.Append("<SORTCOLUMN>SECTIONID</SORTCOLUMN>");
                    sb_Search.Append("<SORTORDER>ASC</SORTORDER>");
                    sb_Search.Append("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                    sb_Search.Append("<MAXRESULTSIZE>1</MAXRESULTSIZE>");
                    sb_Search.Append("<SEARCHALLFACETS>true</SEARCHALLFACETS>");
                    sb_Search.Append("<FILTERMODE ApplyFilter=''/>");
                    sb_Search.Append("<FILTERLIST>");
                    sb_Search.Append("<FILTER>");
                    sb_Search.Append("<FIELDNAME>SECTIONID</FIELDNAME>");
                    sb_Search.Append("<OPERATOR>EQUALTO</OPERATOR>");
                    sb_Search.AppendFormat("<FIELDVALUE>{0}</FIELDVALUE>", GetSectionID);
                    sb_Search.AppendFormat("<ISCASESENSITIVE>False</ISCASESENSITIVE>");
                    sb_Search.AppendFormat("<NAVIGATIONPATH>SECTION</NAVIGATIONPATH>");
                    sb_Search.AppendFormat("</FILTER>");
                    sb_Search.AppendFormat("</FILTERLIST>");
                    sb_Search.AppendFormat("<FIELDCOLLECTION>");
                    sb_Search.AppendFormat("<TARGETENTITYFIELDS>");
                    sb_Search.AppendFormat("<FIELD>SECTIONID</FIELD>");
                    sb_Search.AppendFormat("<FIELD>NAME</FIELD>");
                    sb_Search.AppendFormat("<FIELD>SORTORDER</FIELD>");
                    sb_Search.AppendFormat("<FIELD>PATH</FIELD>");
                    sb_Search.AppendFormat("</TARGETENTITYFIELDS>");
                    sb_Search.AppendFormat("<RELATEDENTITYFIELDS NavigationPath='SECTION.SECTION_VAULT'>");
                    sb_Search.AppendFormat("<FIELD>VAULTID</FIELD>");
                    sb_Search.AppendFormat("<FIELD>NAME</FIELD>");
                    sb_Search.AppendFormat("</RELATEDENTITYFIELDS>");
                    sb_Search.AppendFormat("</FIELDCOLLECTION>");
                    sb_Search.AppendFormat("</SEARCH>");
                    sb_Search.AppendFormat("</SEARCHCOLLECTION>");
                    sb_Search.AppendFormat("</INPUTXML>");

                    // This uses DoSearch with an INPUTXML/SEARCHCOLLECTION request, a different
                    // request shape from the SEARCH/TARGETENTITY documents sent to
                    // GetHierarchialData elsewhere in this class.
                    SectionSearchError = ObjSearchConfiguration.DoSearch(sb_Search.ToString(), ref SectionSearchOutput);

                    if (string.IsNullOrEmpty(SectionSearchError) && !string.IsNullOrEmpty(SectionSearchOutput))
                    {
                        outdoc = new XmlDocument();
                        outdoc.LoadXml(SectionSearchOutput);

                        xmlnode = outdoc.SelectSingleNode("descendant::SECTION_VAULT/VAULT/VAULTID");
                        if (xmlnode != null)
                            sectionID = xmlnode.InnerText;

                        xmlnode = outdoc.SelectSingleNode("descendant::SECTION/PATH");
                        // If no PATH element comes back, GetSectionPath stays null and
                        // GetIDsOfParentSection later returns nothing, which sends the method to
                        // its default tree.
                        if (xmlnode != null)
                            GetSectionPath = xmlnode.InnerText;
                        
                    }
                    else
                    {
                        // A search error or empty output returns the default tree immediately.
                        return GetDefaultSectionTree("Error occured while getting section tree.");
                    }
                }

                #endregion

                #region PrepareSectionTree For InputGetSectionID

                xmlDoc_SectionTree = new XmlDocument();
                inputconfigdoc = new XmlDocument();
                // The configuration file must exist; a load failure is caught and returns the
                // default tree.
                inputconfigdoc.Load(strInputConfigPath);

                
                nodeInputConfig =
                    inputconfigdoc.SelectSingleNode("TreeConfiguration/Configuration[@Name='GetSectionTreeDefault']");


                // The Section display configuration is merged into GetSectionTreeDefault in place
                // before the tree is generated. With a display file set, a missing element throws
                // here and the default tree is returned.
                UpdateTreeConfigurationForSectionDisplay(ref nodeInputConfig, "Section");

                // If the element is missing and no display file is set, no tree is generated.
                // xmlDoc_SectionTree stays an empty document, later node lookups find nothing, and
                // the method returns an empty string.
                if (nodeInputConfig != null)
                {
                    str_OutputXML = "";
                    ObjDAMSection.FormattingXSLTPath = FormattingXSLTPath;
                    ObjDAMSection.ShowSectionAssetCount = ShowSectionAssetCount;
                    // An empty SectionDetails with non-empty output means the top-level tree was
                    // generated.
                    SectionDetails = ObjDAMSection.GenerateSectionTree(nodeInputConfig,
                                                                              null, ref str_OutputXML);
                    if (string.IsNullOrEmpty(SectionDetails) && !string.IsNullOrEmpty(str_OutputXML))
                    {
                        xmlDoc_SectionTree = new XmlDocument();
                        xmlDoc_SectionTree.LoadXml(str_OutputXML);
                    }
                    else
                    {
                        return GetDefaultSectionTree("Error occured while getting section tree.");
                    }
                }

                #endregion

                #region PrepareSubsectionTree from ParentSectionSubtree
                if (xmlDoc_SectionTree != null)
                {
                    // A fresh copy of the file is loaded for the sub-section configuration.
                    inputconfigdoc = new XmlDocument();
                    inputconfigdoc.Load(strInputConfigPath);

                    nodeInputConfig =
                        inputconfigdoc.SelectSingleNode(
                            "TreeConfiguration/Configuration[@Name='GetSubSectionTreeByID']");

                    // The SubSection display fields are merged into this element.
                    // GetIDsOfParentSection separately merges the same SubSection fields into its
                    // own search request.
                    UpdateTreeConfigurationForSectionDisplay(ref nodeInputConfig, "SubSection");
                    sectionpath = GetSectionPath;

                    hash = new Hashtable();
                    // hash maps 1..n to the SECTIONIDs of the path prefixes, starting at the root.
                    // str_EndSectionSubTree receives the raw search output holding each prefix
                    // section and its sub-sections.
                    hash = GetIDsOfParentSection(sectionpath, ref str_EndSectionSubTree);
                   
                    #region Code for sectiontree preparation
                    
                    // This block needs str_EndSectionSubTree to be filled. If the ancestor search
                    // failed it is still null, the StringReader constructor throws, and the
                    // default tree is returned.
                    if (nodeInputConfig != null)
                    {
                        xpDoc_SubSectionTree = new XPathDocument(new StringReader(str_EndSectionSubTree));
                        xpnav_SubSectionTree = xpDoc_SubSectionTree.CreateNavigator();
                        // Ancestors are processed from the root down, and the order matters.
                        // Expanding Root inserts its child TreeNodes, including Root\Images, so
                        // the next pass can find that node and expand it; for Root\Images\Logos
                        // three levels are filled one after another.
                        for (int i = 1; i <= hash.Count; i++)
                        {
                            // Reset on each pass because GetSubsectionList leaves it untouched
                            // when the parent is missing from the fetched data; without the reset
                            // the previous sub-tree would be inserted again.
                            SectionDetails = "";
                            // A gap in the table makes hash[i] null, ToString throws, and the
                            // catch returns the default tree.
                            sectionID = hash[i].ToString();
                            ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID,
                                      "Begin GetSubsectionList ");
                            GetSubsectionList(nodeInputConfig, sectionID, GetSectionID, ObjDAMSection, xpnav_SubSectionTree, ref SectionDetails);
                             ALCommon.WriteLog(TenantName, "DAM", "DAMmainpage.cs", SessionID,
                                      "End GetSubsectionList ");
                            // The matching TreeNode is marked expanded and its existing children
                            // are replaced by the generated sub-tree; an empty SectionDetails
                            // clears its children.
                            xmlnode = xmlDoc_SectionTree.SelectSingleNode("descendant::TreeNode[@NodeData='" + sectionID + "']");
                            if (xmlnode != null)
                            {
                                ((XmlElement)xmlnode).SetAttribute("ShowExpanded", "True");
                                xmlnode.InnerXml = SectionDetails;
                            }
                        }
                        // Marks the requested section expanded as well. When its path came from
                        // the lookup above, it is also the last prefix and has already been
                        // expanded.
                        xmlnode = xmlDoc_SectionTree.SelectSingleNode("descendant::TreeNode[@NodeData='" + GetSectionID + "']");
                        if (xmlnode != null)
                        {
                            ((XmlElement)xmlnode).SetAttribute("ShowExpanded", "True");
                        }
                    }
                    #endregion
                }
                #endregion

                #region Code for breadcrumb

                // Writing DAM_SectionTreeInput.xml is what lets PrepareBreadCrumbXML find the
                // section. With PrepareTreeXML false, the breadcrumb uses whatever file an earlier
                // call left, or writes nothing if there is none.
                if (PrepareTreeXML && !string.IsNullOrEmpty(xmlDoc_SectionTree.InnerXml))
                {
                    File.WriteAllText(ALSolutionCommon.GetTempPath(SessionID) + "DAM_SectionTreeInput.xml", xmlDoc_SectionTree.InnerXml);

                }


                if (IsPrepareBreadCrumbXML)
                {
                    // Runs after the tree file is written, so when both flags are true the
                    // breadcrumb reflects this call's tree.
                    PrepareBreadCrumbXML(GetSectionID, SelectedNode);
                }
               
               
                #endregion
            }
            catch (Exception)
            {
                // Any exception along the way, such as a missing config file, a bad search result
                // or a null table entry, ends here.
                str_OutputXML ="";
                return GetDefaultSectionTree("Error occured while getting section tree.");

            }
            
            // Returns the tree as XML text; the caller receives either this or the default tree,
            // never null.
            return xmlDoc_SectionTree.InnerXml;
       
        }
        /// <summary>
        /// Same upward walk as the private overload, with two differences: the finished chain is
        /// wrapped in a BreadCrumbs element without a Home crumb, and a non-empty SelectedNode adds
        /// a trailing selected crumb under the section. Nothing is written if the tree file or the
        /// section's TreeNode is missing.
        /// </summary>
        public void PrepareBreadCrumbXML(string SelectedSectionID, string SelectedNode)
        {
            XPathDocument XPathDoc = null;
            XPathNavigator XMLNav = null;
            XPathNavigator xmlnav_Node = null;
            StringBuilder str_BreadCrumbNextOption = new StringBuilder();
            StringBuilder str_BreadCrumb = new StringBuilder();
            StringBuilder str_ConfigurationFile = new StringBuilder();
            string str_LookAndFeelXMLPath = null;
            string str_SectionNameText = null;
            string str_SectionNameTooltip = null;
            StringBuilder sb_SelectedNode = new StringBuilder();
            // Receives a generated unique ID that names the extra crumb.
            ulong RefObjId = 0;

            str_LookAndFeelXMLPath = ALSolutionCommon.GetTempPath(SessionID) + "DAM_SectionTreeInput.xml";
            if (File.Exists(str_LookAndFeelXMLPath))
            {
                XPathDoc = new XPathDocument(str_LookAndFeelXMLPath);
                XMLNav = XPathDoc.CreateNavigator();
                xmlnav_Node = XMLNav.SelectSingleNode("descendant::TreeNode[@NodeData='" + SelectedSectionID + "']");
                if (xmlnav_Node != null)
                {
                    
                    
                    str_SectionNameTooltip = xmlnav_Node.GetAttribute("SECTIONNAME", "");
                    str_SectionNameText = str_SectionNameTooltip;
                    // Same 15-character display cap as the private overload; the tooltip keeps the
                    // full name.
                    if (str_SectionNameTooltip.Length > 15)
                    {
                        str_SectionNameText = str_SectionNameTooltip.Substring(0, 15) + "..";
                    }
                    // Without SelectedNode, the section itself is the selected innermost crumb.
                    if (string.IsNullOrEmpty(SelectedNode))
                        str_BreadCrumb.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"True\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\"> </BreadCrumb>", xmlnav_Node.GetAttribute("NodeData", ""), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameText), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameTooltip));
                    else
                    {
                        // With SelectedNode, a fresh unique ID names an extra selected crumb whose
                        // text and tooltip are SelectedNode, and the section becomes its
                        // unselected parent crumb.
                        Welbeza.ALCommon.GenerateUniqueID(ref RefObjId);
                        sb_SelectedNode.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"True\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\"> </BreadCrumb>", RefObjId.ToString(), ALSolutionCommon.TrimAndReplaceSpecialChars(SelectedNode), ALSolutionCommon.TrimAndReplaceSpecialChars(SelectedNode));
                        str_BreadCrumb.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"False\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\">{3}</BreadCrumb>", xmlnav_Node.GetAttribute("NodeData", ""), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameText), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameTooltip), sb_SelectedNode.ToString());
                    }
                    // Each ancestor other than Home wraps the chain built so far in its own
                    // unselected crumb, so the nesting runs from the root down to the selected
                    // entry.
                    while (xmlnav_Node.MoveToParent())
                    {

                        // Cleared on each pass so it holds only the newest wrapping.
                        str_BreadCrumbNextOption.Remove(0, str_BreadCrumbNextOption.Length);
                        if (xmlnav_Node.GetAttribute("NodeData", "") == "Home")
                        {
                            

                            // At Home, the accumulated chain is wrapped in <BreadCrumbs
                            // Separator=">"> and the walk stops. Home > Images > Logos gives
                            // BreadCrumbs > Images > Logos, with Logos selected.
                            str_BreadCrumbNextOption.AppendFormat("<BreadCrumbs Separator=\">\">{0}</BreadCrumbs>", str_BreadCrumb);
                            break;
                        }
                        else
                        {
                            str_SectionNameTooltip = xmlnav_Node.GetAttribute("SECTIONNAME", "");
                            str_SectionNameText = str_SectionNameTooltip;
                            if (str_SectionNameTooltip.Length > 15)
                            {
                                str_SectionNameText = str_SectionNameTooltip.Substring(0, 15) + "..";
                            }

                            str_BreadCrumbNextOption.AppendFormat("<BreadCrumb Name=\"{0}\" DisplayText=\"{1}\" Selected=\"False\" RaiseEvent=\"True\" BreadcrumbTextMode=\"Text\" Tooltip=\"{2}\">{3}</BreadCrumb>", xmlnav_Node.GetAttribute("NodeData", ""), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameText), ALSolutionCommon.TrimAndReplaceSpecialChars(str_SectionNameTooltip), str_BreadCrumb);

                            // The new wrapping replaces the accumulated text so the next ancestor
                            // wraps it in turn.
                            str_BreadCrumb.Remove(0, str_BreadCrumb.Length);
                            str_BreadCrumb.Append(str_BreadCrumbNextOption);
                        }


                    }

                    

                    if (string.IsNullOrEmpty(BreadCrumbControlInputFilePath))
                        str_ConfigurationFile.AppendFormat("{0}Assetlist_BreadCrumbControlInput.xml", ALSolutionCommon.GetTempPath(SessionID));
                    else
                        str_ConfigurationFile.Append(BreadCrumbControlInputFilePath);
                    // The text written is the last wrapping built, which is the BreadCrumbs
                    // document once Home has been reached.
                    System.IO.File.WriteAllText(
                    str_ConfigurationFile.ToString(), str_BreadCrumbNextOption.ToString());
                }

            }
        }
        

        /// <summary>
        /// Merges the file at SectionTreeDisplayConfiguration into a tree configuration element in
        /// place. It adds display columns for tree nodes, extra search columns for the target
        /// object and for the related entities or facets of the given Type, and additional field
        /// information. GetSectionHierarchy calls it before generating each tree.
        /// </summary>
        public void UpdateTreeConfigurationForSectionDisplay(ref XmlNode ConfigurationNode, string Type)
        {
            XmlNode xmlNodeTextDataColumn = null;
            XmlNode xmlNodeToolTipColumn = null;
            XmlNode xmlNodeSearcRelatedEntitiesNode = null;
            XmlNode xmlNodeSearcRelatedFieldsNode = null;
            XmlNode xmlNodeSearcTargetEntityNode = null;
            XmlNode xmlNode_AddInfo = null;


            XPathDocument xpDoc_Config = null;
            XPathNavigator xpNav_Config = null;
            // No configured file, or a missing one, means no change at all.
            if (!string.IsNullOrEmpty(SectionTreeDisplayConfiguration) && File.Exists(SectionTreeDisplayConfiguration))
            {
                xpDoc_Config = new XPathDocument(SectionTreeDisplayConfiguration);
                xpNav_Config = xpDoc_Config.CreateNavigator();
            }

            if(xpNav_Config != null)
            {
                // Once a configuration file is loaded, ConfigurationNode must not be null, since
                // it is queried directly.
                xmlNodeSearcTargetEntityNode = ConfigurationNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode");
                xmlNodeSearcRelatedEntitiesNode = ConfigurationNode.SelectSingleNode("SearchFields");

                if (xmlNodeSearcTargetEntityNode != null)
                {
                    XPathNavigator xpNav_TextDataColumn = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/TextDataColumn");
                    // Value is non-empty only when the element holds some text. The element's
                    // inner markup, not just its text, is copied into a new TextDataColumn child
                    // of the tree node, and the attribute of the same name is set to empty.
                    if (xpNav_TextDataColumn != null && !string.IsNullOrEmpty(xpNav_TextDataColumn.Value))
                    {
                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("TextDataColumn", "");
                        xmlNodeTextDataColumn = ConfigurationNode.OwnerDocument.CreateElement("TextDataColumn");
                        xmlNodeTextDataColumn.InnerXml = xpNav_TextDataColumn.InnerXml;
                        xmlNodeSearcTargetEntityNode.AppendChild(xmlNodeTextDataColumn);
                    }

                    XPathNavigator xpNav_ToolTipColumn = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/ToolTipDataColumn");
                    // Tooltip columns follow the same rule: the attribute is emptied and a
                    // ToolTipDataColumn child is appended.
                    if (xpNav_ToolTipColumn != null && !string.IsNullOrEmpty(xpNav_ToolTipColumn.Value))
                    {
                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("ToolTipDataColumn", "");
                        xmlNodeToolTipColumn = ConfigurationNode.OwnerDocument.CreateElement("ToolTipDataColumn");
                        xmlNodeToolTipColumn.InnerXml = xpNav_ToolTipColumn.InnerXml;
                        xmlNodeSearcTargetEntityNode.AppendChild(xmlNodeToolTipColumn);
                    }
                }


                // Type selects the SearchFields block; GetSectionHierarchy passes "Section" or
                // "SubSection".
                XPathNavigator xpNav_SectionTreeDisplayConfiguration_Node = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/SearchFields[@Type='" + Type + "']");
                if (xpNav_SectionTreeDisplayConfiguration_Node != null)
                {
                    XmlDocument oDoc = ConfigurationNode.OwnerDocument;
                    XPathNavigator xpNav_SearchFields_Node;

                    #region Search Fields

                    //Add Target Object Fields
                    xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("TargetObject");
                    if (xpNav_SearchFields_Node != null)
                    {
                        // The configuration must already contain a SearchFields element.
                        // TargetObject is created under it when missing, with ObjectName and
                        // NavigationPath copied from the display file.
                        xmlNodeSearcTargetEntityNode = xmlNodeSearcRelatedEntitiesNode.SelectSingleNode("TargetObject");
                        if (xmlNodeSearcTargetEntityNode == null)
                        {
                            xmlNodeSearcTargetEntityNode = oDoc.CreateElement("TargetObject");
                            ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("ObjectName", xpNav_SearchFields_Node.GetAttribute("ObjectName", ""));
                            ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("NavigationPath", xpNav_SearchFields_Node.GetAttribute("NavigationPath", ""));
                            xmlNodeSearcRelatedEntitiesNode.AppendChild(xmlNodeSearcTargetEntityNode);

                        }
                        // Adds only Column names not already present, so repeated merges do not
                        // duplicate search columns.
                        AddSearchFieldNode(xpNav_SearchFields_Node, ref xmlNodeSearcTargetEntityNode, oDoc);
                    }

                    //Add Related entities Fields
                    xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("RelatedEntities");
                    if (xpNav_SearchFields_Node != null)
                    {
                        // Related entities are keyed by NavigationPath. An existing RelatedEntity
                        // with the same path receives the new columns; otherwise a new one is
                        // appended. Entries without Column children are skipped.
                        XPathNodeIterator xpNav_iterator = xpNav_SearchFields_Node.Select("RelatedEntity");
                        if (xpNav_iterator.Count > 0)
                        {
                            // The RelatedEntities container is created only when the display file
                            // lists at least one RelatedEntity.
                            xmlNodeSearcRelatedFieldsNode = xmlNodeSearcRelatedEntitiesNode.SelectSingleNode("RelatedEntities");
                            if (xmlNodeSearcRelatedFieldsNode == null)
                            {
                                xmlNodeSearcRelatedFieldsNode = oDoc.CreateElement("RelatedEntities");

                                xmlNodeSearcRelatedEntitiesNode.AppendChild(xmlNodeSearcRelatedFieldsNode);

                            }
                            foreach (XPathNavigator xpnav_RelatedSearchFieldsNode in xpNav_iterator)
                            {
                                if (xpnav_RelatedSearchFieldsNode.Select("Column").Count > 0)
                                {
                                    xmlNodeSearcTargetEntityNode = xmlNodeSearcRelatedFieldsNode.SelectSingleNode("RelatedEntity[@NavigationPath=" + ALXmlUtil.GetXpathValueString(xpnav_RelatedSearchFieldsNode.GetAttribute("NavigationPath", "")) + "]");
                                    if (xmlNodeSearcTargetEntityNode == null)
                                    {
                                        xmlNodeSearcTargetEntityNode = oDoc.CreateElement("RelatedEntity");
                                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("ObjectName", xpnav_RelatedSearchFieldsNode.GetAttribute("ObjectName", ""));
                                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("NavigationPath", xpnav_RelatedSearchFieldsNode.GetAttribute("NavigationPath", ""));
                                        xmlNodeSearcRelatedFieldsNode.AppendChild(xmlNodeSearcTargetEntityNode);
                                    }
                                    AddSearchFieldNode(xpnav_RelatedSearchFieldsNode, ref xmlNodeSearcTargetEntityNode, oDoc);
                                }
                            }
                        }
                    }

                    //Add Related facets Fields
                    xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("RelatedFacets");
                    // Related facets follow the same rules as related entities, keyed by
                    // NavigationPath under a RelatedFacets container.
                    if (xpNav_SearchFields_Node != null)
                    {
                        XPathNodeIterator xpNav_iterator = xpNav_SearchFields_Node.Select("RelatedFacet");
                        if (xpNav_iterator.Count > 0)
                        {
                            xmlNodeSearcRelatedFieldsNode = xmlNodeSearcRelatedEntitiesNode.SelectSingleNode("RelatedFacets");
                            if (xmlNodeSearcRelatedFieldsNode == null)
                            {
                                xmlNodeSearcRelatedFieldsNode = oDoc.CreateElement("RelatedFacets");

                                xmlNodeSearcRelatedEntitiesNode.AppendChild(xmlNodeSearcRelatedFieldsNode);

                            }
                            foreach (XPathNavigator xpnav_RelatedSearchFieldsNode in xpNav_iterator)
                            {
                                if (xpnav_RelatedSearchFieldsNode.Select("Column").Count > 0)
                                {
                                    xmlNodeSearcTargetEntityNode = xmlNodeSearcRelatedFieldsNode.SelectSingleNode("RelatedFacet[@NavigationPath=" + ALXmlUtil.GetXpathValueString(xpnav_RelatedSearchFieldsNode.GetAttribute("NavigationPath", "")) + "]");
                                    if (xmlNodeSearcTargetEntityNode == null)
                                    {
                                        xmlNodeSearcTargetEntityNode = oDoc.CreateElement("RelatedFacet");
                                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("ObjectName", xpnav_RelatedSearchFieldsNode.GetAttribute("ObjectName", ""));
                                        ((XmlElement)xmlNodeSearcTargetEntityNode).SetAttribute("NavigationPath", xpnav_RelatedSearchFieldsNode.GetAttribute("NavigationPath", ""));
                                        xmlNodeSearcRelatedFieldsNode.AppendChild(xmlNodeSearcTargetEntityNode);
                                    }
                                    AddSearchFieldNode(xpnav_RelatedSearchFieldsNode, ref xmlNodeSearcTargetEntityNode, oDoc);
                                }
                            }
                        }
                    }

                    #endregion
                }

                // AdditionalFieldInformation is replaced whole, not merged, and only when both the
                // display file and the tree configuration have the element.
                xmlNode_AddInfo = ConfigurationNode.SelectSingleNode("DisplayLayout/Tree/AdditionalFieldInformation");
                XPathNavigator xpnav_AdditionalFieldInfo = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/AdditionalFieldInformation");
                if (xpnav_AdditionalFieldInfo != null && xmlNode_AddInfo != null)
                {
                    xmlNode_AddInfo.InnerXml = xpnav_AdditionalFieldInfo.InnerXml;
                }  
            }
        }

        /// <summary>
        /// Decides whether the user can READ every section on the path above an item (a
        /// sub-section, collection or asset). Returns null with IsAllowed set, or ALErrorCommon
        /// error XML with IsAllowed false.
        /// </summary>
        public string CheckAccessOnParentSectionHierarchy(Welbeza.Widgets.WidgetCommon.SectionContentType contentType, string ObjectID, string ParentSectionPath, out bool IsAllowed)
        {
            string ColumnName = null;
            string SearchOutput = null;
            string SearchError = null;
            string FilterName = null;
            XPathDocument xPathDoc = null;
            XPathNavigator xPathNav =null;
            XPathNavigator xPathNav_PathNode = null;
            XPathNodeIterator xPathNodeIter_Section = null;
            StringBuilder sbRootSearch = null;
            StringBuilder sb_ParentFilterList = null;
            StringBuilder sb_ParentSearchInput = null;
            string FilterTemplate = null;
            string[] arrSection = null;
            string[] separator = new string[] { "\\" };
            StringBuilder sb_ParentPath = null;
            Welbeza.ALErrorCommon ObjErrorCommon = null;
            int i=0;

            try
            {

                obj_Search = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                // IsAllowed starts false, so every early return leaves a defined value.
                IsAllowed = false;

                ObjErrorCommon = new ALErrorCommon();

                sb_ParentSearchInput = new StringBuilder(900);
                sb_ParentPath = new StringBuilder(200);
                sb_ParentFilterList = new StringBuilder(300);
                sbRootSearch = new StringBuilder(500);


                // Shared request head: authorization is required, the READ privilege is requested,
                // and SECTIONID and PATH are selected. TARGETENTITY and SEARCH are closed only
                // when a filter list is appended.
                sbRootSearch.AppendFormat
                    ("<SEARCH>\r\n\t                                            <TARGETOBJECT>SECTION</TARGETOBJECT>\r\n\t\t                                            <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>\r\n\t\t                                            <SESSIONINFO TenantName=\"{0}\" Language=\"{1}\" UserID=\"{2}\" SessionID=\"{3}\"/>\r\n\t\t                                            <AUTHORIZATIONREQUIRED>TRUE</AUTHORIZATIONREQUIRED>\r\n\t\t                                            <TARGETENTITY>\r\n\t\t\t                                            <PRIVILEGENAME>READ</PRIVILEGENAME>\r\n\t\t\t                                            <SELECTLIST>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>SECTIONID</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>PATH</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>PATH</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t                                            </SELECTLIST>"
                     , this.TenantName, this.CurrentLanguage, this.UserID, this.SessionID);


                // Without a path, the item's parent section is found through the relationship that
                // matches contentType. IsAsset, for example, filters DIGITALASSETID = ObjectID
                // over SECTION_DIGITALASSET.
                if (string.IsNullOrEmpty(ParentSectionPath))
                {
                    switch (contentType)
                    {
                        case Welbeza.Widgets.WidgetCommon.SectionContentType.IsSubSection:
                            FilterName = "SECTIONID";
                            ColumnName = "SECTION_SUBSECTION";
                            break;
                        case Welbeza.Widgets.WidgetCommon.SectionContentType.IsCollection:
                            FilterName = "COLLECTIONID";
                            ColumnName = "SECTION_COLLECTION";
                            break;
                        case Welbeza.Widgets.WidgetCommon.SectionContentType.IsAsset:
                            FilterName = "DIGITALASSETID";
                            ColumnName = "SECTION_DIGITALASSET";
                            break;
                    }
                    sb_ParentFilterList.AppendFormat(
                       "<FILTERLIST>\r\n\t\t\t                                   <FILTER>\r\n\t\t\t\t                                 <EXPRESSION>{0}</EXPRESSION>\r\n\t\t\t\t                                 <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t\t                                 <EXPRESSIONVALUE>{1}</EXPRESSIONVALUE>\r\n\t\t\t\t                                 <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                 <RELATIONSHIPNAME>{2}</RELATIONSHIPNAME>\r\n\t\t\t                                    </FILTER>\r\n\t\t                                     </FILTERLIST>"
                       , FilterName, ObjectID, ColumnName);

                    sb_ParentSearchInput.AppendFormat("{0}{1}{2}", sbRootSearch, sb_ParentFilterList, "</TARGETENTITY></SEARCH>");
                    SearchError = obj_Search.GetHierarchialData(sb_ParentSearchInput.ToString(), ref SearchOutput);

                    // A search error is reported as a path-read failure with the search error text
                    // attached.
                    if (!string.IsNullOrEmpty(SearchError))
                    {
                        ObjErrorCommon.AppendError("DAMFACADE_DAMHELPER_PARENTSECTIONPATHREADFAILED",
                                                              this.GetType().ToString(),
                                                              "CheckAccessOnParentSectionHierarchy",
                                                              null, SearchError);
                        return ObjErrorCommon.ErrorCollectionXML;
                    }

                    xPathDoc = new XPathDocument(new StringReader(SearchOutput));
                    xPathNav = xPathDoc.CreateNavigator();

                    xPathNav_PathNode = xPathNav.SelectSingleNode("SECTIONCOLLECTION/SECTION/PATH");

                    // No parent section in the result means null is returned with IsAllowed still
                    // false.
                    if (xPathNav_PathNode != null)

                        ParentSectionPath = xPathNav_PathNode.Value;

                    else
                        return null;

                }
                // One EQUALTO filter on PATH; {0} receives each cumulative prefix.
                FilterTemplate = "<FILTER>\r\n\t\t\t\t                     <EXPRESSION>PATH</EXPRESSION>\r\n\t\t\t\t                     <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t\t                     <EXPRESSIONVALUE>{0}</EXPRESSIONVALUE>\r\n\t\t\t\t                     <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t                      </FILTER>";
                sb_ParentFilterList.Remove(0, sb_ParentFilterList.Length);
                sb_ParentFilterList.Append("<FILTERLIST>");
                // Splitting with RemoveEmptyEntries ignores leading, trailing and doubled
                // backslashes, so "\Root\\Images\" gives Root and Images.
                arrSection = ParentSectionPath.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // The one-element separator array is reused as the joiner: empty before the first
                // segment and a backslash after it.
                separator[0] = "";

                // One PATH filter per cumulative prefix. Root\Images\Logos adds filters for Root,
                // Root\Images and Root\Images\Logos; each segment passes through
                // TrimAndReplaceSpecialChars as it is appended.
                for (i = 0; i < arrSection.Length; i++)
                {
                    sb_ParentPath.AppendFormat("{0}{1}", separator[0], ALSolutionCommon.TrimAndReplaceSpecialChars(arrSection[i]));

                    sb_ParentFilterList.AppendFormat(FilterTemplate, sb_ParentPath.ToString());
                    separator[0] = "\\";
                }
                sb_ParentFilterList.Append("</FILTERLIST>");

                // Output from the first search is cleared so the parse below reads only the
                // hierarchy search.
                SearchOutput = string.Empty;
                sb_ParentSearchInput.Remove(0, sb_ParentSearchInput.Length);
                sb_ParentSearchInput.AppendFormat("{0}{1}{2}", sbRootSearch, sb_ParentFilterList, "</TARGETENTITY></SEARCH>");

                SearchError = obj_Search.GetHierarchialData(sb_ParentSearchInput.ToString(), ref SearchOutput);

                if (!string.IsNullOrEmpty(SearchError))
                {
                    ObjErrorCommon.AppendError("DAMFACADE_DAMHELPER_PARENTSECTIONHIERARCHYREADFAILED",
                                                              this.GetType().ToString(),
                                                              "CheckAccessOnParentSectionHierarchy",
                                                              null, SearchError);
                    return ObjErrorCommon.ErrorCollectionXML;
                }

                xPathDoc = new XPathDocument(new StringReader(SearchOutput));
                xPathNav = xPathDoc.CreateNavigator();
                xPathNodeIter_Section = xPathNav.Select("SECTIONCOLLECTION/SECTION");

                // Access is granted only when the search returns exactly one SECTION per prefix.
                // With 3 prefixes, 3 sections returned allows access and 2 denies it.
                if (xPathNodeIter_Section.Count == arrSection.Length)
                {
                    IsAllowed = true;

                }
                else
                {
                    IsAllowed = false;
                }

            }
            catch (Exception ex)
            {
                // An exception denies access and returns error XML carrying the exception.
                IsAllowed = false;
                ObjErrorCommon.AppendError("DAMFACADE_DAMHELPER_CHECKACCESSONPARENTSECTIONHIERARCHYFAILED",
                                                              this.GetType().ToString(),
                                                              "CheckAccessOnParentSectionHierarchy",
                                                              ex, null);
                return ObjErrorCommon.ErrorCollectionXML;
            }

            return null;
        }

        /// <summary>
        /// Adds a Column element for each configured Column name not already under SearchFieldNode.
        /// Only the Name attribute is copied, and repeating the merge adds nothing new.
        /// </summary>
        private void AddSearchFieldNode(XPathNavigator xpNav_ConfigFieldsNode, ref XmlNode SearchFieldNode, XmlDocument ConfigDoc)
        {
            XmlNode xmlNd_ConfigFieldsNode = null;
            foreach (XPathNavigator xpNav_Column in xpNav_ConfigFieldsNode.Select("Column"))
            {
                // The lookup is by exact Name. GetXpathValueString's result is used directly as
                // the comparison value in the predicate.
                xmlNd_ConfigFieldsNode = SearchFieldNode.SelectSingleNode("Column[@Name=" + ALXmlUtil.GetXpathValueString(xpNav_Column.GetAttribute("Name", "")) + "]");
                if (xmlNd_ConfigFieldsNode == null)
                {
                    xmlNd_ConfigFieldsNode = ConfigDoc.CreateElement("Column");
                    ((XmlElement)xmlNd_ConfigFieldsNode).SetAttribute("Name", xpNav_Column.GetAttribute("Name", ""));
                    SearchFieldNode.AppendChild(xmlNd_ConfigFieldsNode);
                }
            }
        }

        /// <summary>
        /// Adds the display configuration's extra columns to a search request and returns the
        /// updated request text. When ConfigurationNode is given, it also applies the tree display
        /// columns to it. GetIDsOfParentSection calls this with a null node and Type "SubSection".
        /// </summary>
        public string UpdateTreeConfigurationForSectionDisplay_NSearch(ref XmlNode ConfigurationNode, string SearchInputXML,string Type)
                                                                                                       
        {
            XmlNode xmlNodeTextDataColumn = null;
            XmlNode xmlNodeToolTipColumn = null;
            XmlNode xmlNodeSearcRelationShipNode = null;
            XmlNode xmlNodeSearcRelatedFieldsNode = null;
            XmlNode xmlNodeSearchSection = null;
            XmlNode xmlNode_AddInfo = null;

            XPathDocument xpDoc_Config = null;
            XPathNavigator xpNav_Config = null;


            // Parsing happens first, so a malformed SearchInputXML throws XmlException to the
            // caller even when no display file is set.
            XmlDocument SearchInputDoc = new XmlDocument();
            SearchInputDoc.LoadXml(SearchInputXML);


            if (!string.IsNullOrEmpty(SectionTreeDisplayConfiguration) && File.Exists(SectionTreeDisplayConfiguration))
            {
                xpDoc_Config = new XPathDocument(SectionTreeDisplayConfiguration);
                xpNav_Config = xpDoc_Config.CreateNavigator();


            }

            if (xpNav_Config != null)
            {
                // "Section" targets the TARGETENTITY of the SECTION search, and "SubSection"
                // targets the SECTION_SUBSECTION relationship. Any other Type finds nothing, and
                // only the ConfigurationNode part below runs.
                if (Type == "Section")
                {
                    // Handles both request shapes: a SEARCHCOLLECTION root holding SEARCH
                    // elements, or a single SEARCH root.
                    if (SearchInputDoc.DocumentElement.LocalName == "SEARCHCOLLECTION")
                    {
                        xmlNodeSearchSection = SearchInputDoc.SelectSingleNode
                            ("SEARCHCOLLECTION/SEARCH[TARGETOBJECT/text()='SECTION']/TARGETENTITY");

                    }
                    else
                    {


                        xmlNodeSearchSection =
                            SearchInputDoc.SelectSingleNode("SEARCH[TARGETOBJECT/text()='SECTION']/TARGETENTITY");
                    }

                }
                else if (Type == "SubSection")
                {
                    if (SearchInputDoc.DocumentElement.LocalName == "SEARCHCOLLECTION")
                    {
                        xmlNodeSearchSection = SearchInputDoc.SelectSingleNode
                            ("SEARCHCOLLECTION/SEARCH/TARGETENTITY/RELATIONSHIP[@NAME='SECTION_SUBSECTION']");

                    }
                    else
                    {
                        xmlNodeSearchSection = SearchInputDoc.SelectSingleNode
                            ("SEARCH/TARGETENTITY/RELATIONSHIP[@NAME='SECTION_SUBSECTION']");

                    }
                }



                if (xmlNodeSearchSection != null)
                {



                    XPathNavigator xpNav_SectionTreeDisplayConfiguration_Node = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/SearchFields[@Type='" + Type + "']");
                    #region Search Fields

                    if (xpNav_SectionTreeDisplayConfiguration_Node != null)
                    {
                        XPathNavigator xpNav_SearchFields_Node;
                        xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("TargetObject");
                        if (xpNav_SearchFields_Node != null)
                        {
                            // Target-object columns go into the target's existing SELECTLIST,
                            // which must be present for this step to work.
                            xmlNodeSearcRelationShipNode = xmlNodeSearchSection.SelectSingleNode("SELECTLIST");

                            // Each new column becomes an EXPRESSION with FIELDNAME and ALIAS both
                            // set to the column name.
                            AddSearchFieldNodeToXml(xpNav_SearchFields_Node, ref xmlNodeSearcRelationShipNode, SearchInputDoc);
                        }


                        //Add Related entities Fields
                        xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("RelatedEntities");
                        if (xpNav_SearchFields_Node != null)
                        {
                            XPathNodeIterator xpNav_iterator = xpNav_SearchFields_Node.Select("RelatedEntity");
                            if (xpNav_iterator.Count > 0)
                            {

                                foreach (XPathNavigator xpnav_RelatedSearchFieldsNode in xpNav_iterator)
                                {
                                    if (xpnav_RelatedSearchFieldsNode.Select("Column").Count > 0)
                                    {
                                        // Related entities are matched by RELATIONSHIP NAME taken
                                        // from the display file's RelationName attribute. A
                                        // missing relationship or SELECTLIST is created, then new
                                        // EXPRESSION entries are added.
                                        xmlNodeSearcRelationShipNode = xmlNodeSearchSection.SelectSingleNode("RELATIONSHIP[@NAME=" + ALXmlUtil.GetXpathValueString(xpnav_RelatedSearchFieldsNode.GetAttribute("RelationName", "")) + "]");

                                        if (xmlNodeSearcRelationShipNode == null)
                                        {
                                            xmlNodeSearcRelationShipNode = SearchInputDoc.CreateElement("RELATIONSHIP");
                                            ((XmlElement)xmlNodeSearcRelationShipNode).SetAttribute("NAME", xpnav_RelatedSearchFieldsNode.GetAttribute("RelationName", ""));
                                            xmlNodeSearchSection.AppendChild(xmlNodeSearcRelationShipNode);
                                        }

                                        xmlNodeSearcRelatedFieldsNode = xmlNodeSearcRelationShipNode.SelectSingleNode("SELECTLIST");
                                        if (xmlNodeSearcRelatedFieldsNode == null)
                                        {
                                            xmlNodeSearcRelatedFieldsNode = SearchInputDoc.CreateElement("SELECTLIST");
                                            xmlNodeSearcRelationShipNode.AppendChild(xmlNodeSearcRelatedFieldsNode);

                                        }
                                        AddSearchFieldNodeToXml(xpnav_RelatedSearchFieldsNode, ref xmlNodeSearcRelatedFieldsNode, SearchInputDoc);
                                    }
                                }
                            }
                        }

                        //Add Related FacetFields
                        xpNav_SearchFields_Node = xpNav_SectionTreeDisplayConfiguration_Node.SelectSingleNode("RelatedFacets");
                        if (xpNav_SearchFields_Node != null)
                        {
                            XPathNodeIterator xpNav_iterator = xpNav_SearchFields_Node.Select("RelatedFacet");
                            if (xpNav_iterator.Count > 0)
                            {


                                foreach (XPathNavigator xpnav_RelatedSearchFieldsNode in xpNav_iterator)
                                {
                                    if (xpnav_RelatedSearchFieldsNode.Select("Column").Count > 0)
                                    {
                                        // Related facets follow the same rules, using their
                                        // RelationName as the RELATIONSHIP NAME.
                                        xmlNodeSearcRelationShipNode = xmlNodeSearchSection.SelectSingleNode("RELATIONSHIP[@NAME=" + ALXmlUtil.GetXpathValueString(xpnav_RelatedSearchFieldsNode.GetAttribute("RelationName", "")) + "]");

                                        if (xmlNodeSearcRelationShipNode == null)
                                        {
                                            xmlNodeSearcRelationShipNode = SearchInputDoc.CreateElement("RELATIONSHIP");
                                            ((XmlElement)xmlNodeSearcRelationShipNode).SetAttribute("NAME", xpnav_RelatedSearchFieldsNode.GetAttribute("RelationName", ""));
                                            xmlNodeSearchSection.AppendChild(xmlNodeSearcRelationShipNode);
                                        }

                                        xmlNodeSearcRelatedFieldsNode = xmlNodeSearcRelationShipNode.SelectSingleNode("SELECTLIST");
                                        if (xmlNodeSearcRelatedFieldsNode == null)
                                        {
                                            xmlNodeSearcRelatedFieldsNode = SearchInputDoc.CreateElement("SELECTLIST");
                                            xmlNodeSearcRelationShipNode.AppendChild(xmlNodeSearcRelatedFieldsNode);

                                        }
                                        AddSearchFieldNodeToXml(xpnav_RelatedSearchFieldsNode, ref xmlNodeSearcRelatedFieldsNode, SearchInputDoc);
                                    }
                                }
                            }
                        }
                    }
             

                    #endregion
                }
                // Tree display settings are applied to ConfigurationNode only when one is passed.
                if (ConfigurationNode != null)
                {
                    xmlNodeSearchSection = ConfigurationNode.SelectSingleNode("DisplayLayout/Tree/DisplayNodes/TreeNode");
                    xmlNodeSearcRelatedFieldsNode = ConfigurationNode.SelectSingleNode("SearchFields");

                    if (xmlNodeSearchSection != null)
                    {
                        XPathNavigator xpNav_TextDataColumn = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/TextDataColumn");
                        if (xpNav_TextDataColumn != null && !string.IsNullOrEmpty(xpNav_TextDataColumn.Value))
                        {
                            ((XmlElement)xmlNodeSearchSection).SetAttribute("TextDataColumn", "");
                            xmlNodeTextDataColumn = ConfigurationNode.OwnerDocument.CreateElement("TextDataColumn");
                            // The configured value's text is used here, while
                            // UpdateTreeConfigurationForSectionDisplay copies inner markup.
                            xmlNodeTextDataColumn.InnerText = xpNav_TextDataColumn.Value;
                            xmlNodeSearchSection.AppendChild(xmlNodeTextDataColumn);
                        }

                        XPathNavigator xpNav_ToolTipColumn = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/ToolTipDataColumn");
                        if (xpNav_ToolTipColumn != null && !string.IsNullOrEmpty(xpNav_ToolTipColumn.Value))
                        {
                            ((XmlElement)xmlNodeSearchSection).SetAttribute("ToolTipDataColumn", "");
                            xmlNodeToolTipColumn = ConfigurationNode.OwnerDocument.CreateElement("ToolTipDataColumn");
                            xmlNodeToolTipColumn.InnerText = xpNav_ToolTipColumn.Value;
                            xmlNodeSearchSection.AppendChild(xmlNodeToolTipColumn);
                        }


                        // Additional field information is applied only when a TreeNode display
                        // element exists, because this step sits inside that check.
                        xmlNode_AddInfo = ConfigurationNode.SelectSingleNode("DisplayLayout/Tree/AdditionalFieldInformation");
                        XPathNavigator xpnav_AdditionalFieldInfo = xpNav_Config.SelectSingleNode("SectionTreeDisplayConfiguration/AdditionalFieldInformation");
                        if (xpnav_AdditionalFieldInfo != null && xmlNode_AddInfo != null)
                        {
                            xmlNode_AddInfo.InnerXml = xpnav_AdditionalFieldInfo.InnerXml;
                        }
                    }   
                }
            }
            // Returns the updated request. A SubSection Column named CREATEDBY adds
            // <EXPRESSION><FIELDNAME>CREATEDBY</FIELDNAME><ALIAS>CREATEDBY</ALIAS></EXPRESSION> to
            // the SECTION_SUBSECTION SELECTLIST.
            return SearchInputDoc.InnerXml;

        }

        /// <summary>
        /// Adds one EXPRESSION per configured Column whose name is not yet a FIELDNAME in
        /// SearchFieldNode. FIELDNAME and ALIAS both take the column name, so results come back
        /// under that name.
        /// </summary>
        private void AddSearchFieldNodeToXml(XPathNavigator xpNav_ConfigFieldsNode, ref XmlNode SearchFieldNode, XmlDocument SearchInputDoc)
        {
            XmlNode xmlNd_ConfigFieldsNode = null;
            XmlNode xmlNd_ColumnNode = null;
            foreach (XPathNavigator xpNav_Column in xpNav_ConfigFieldsNode.Select("Column"))
            {
                // Matching is on the FIELDNAME text only, so an existing field with a different
                // ALIAS still counts as present.
                xmlNd_ConfigFieldsNode = SearchFieldNode.SelectSingleNode("EXPRESSION/FIELDNAME[text()=" + ALXmlUtil.GetXpathValueString(xpNav_Column.GetAttribute("Name", "")) + "]");
                if (xmlNd_ConfigFieldsNode == null)
                {
                    xmlNd_ConfigFieldsNode = SearchInputDoc.CreateElement("EXPRESSION");
                    xmlNd_ColumnNode = SearchInputDoc.CreateElement("FIELDNAME");
                    xmlNd_ColumnNode.InnerText = xpNav_Column.GetAttribute("Name", "");
                    xmlNd_ConfigFieldsNode.AppendChild(xmlNd_ColumnNode);
                    xmlNd_ColumnNode = SearchInputDoc.CreateElement("ALIAS");
                    xmlNd_ColumnNode.InnerText = xpNav_Column.GetAttribute("Name", "");
                    xmlNd_ConfigFieldsNode.AppendChild(xmlNd_ColumnNode);
                    SearchFieldNode.AppendChild(xmlNd_ConfigFieldsNode);
                }
            }
        }

        /// <summary>
        /// Runs the predefined JobError search for one job. The results go out through
        /// str_SearchOpXml and the search error is returned.
        /// </summary>
        public string GetDamJobErrorDetails(string str_JobID, ref string str_SearchOpXml)
        {
            string str_SearchXML = null;
            string strXMLPath = null;
            XPathDocument xDoc = null;
            XPathNavigator xpNav_Doc = null;
            XPathNavigator xpNav_Configuration = null;


            // The solution's SearchConfiguration file must exist; a load failure is not caught
            // here and reaches the caller.
            strXMLPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, "", "SearchConfiguration");
            xDoc = new XPathDocument(strXMLPath);
            xpNav_Doc = xDoc.CreateNavigator();
            // PredefinedSearchConfigurations/Configuration[@Name='JobError'] must match from the
            // document root. If it is absent, str_SearchOpXml is left unchanged.
            xpNav_Configuration = xpNav_Doc.SelectSingleNode("PredefinedSearchConfigurations/Configuration[@Name='JobError']");

            if (xpNav_Configuration != null)
            {
                // When the configuration exists, its SEARCH child must exist too, since its
                // OuterXml is read without a check.
                str_SearchXML = xpNav_Configuration.SelectSingleNode("SEARCH").OuterXml;

                // Placeholders are replaced by exact, case-sensitive text; the session token is
                // written in mixed case while the others are upper case.
                str_SearchXML = str_SearchXML.Replace("$AL$LANGUAGE$AL$", CurrentLanguage);
                str_SearchXML = str_SearchXML.Replace("$AL$TENANTNAME$AL$", TenantName);
                str_SearchXML = str_SearchXML.Replace("$AL$USERID$AL$", UserID);
                str_SearchXML = str_SearchXML.Replace("$AL$SessionID$AL$", SessionID);
                str_SearchXML = str_SearchXML.Replace("$AL$DAMJOBID$AL$", str_JobID);
                obj_Search = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                ErrorXML = obj_Search.GetHierarchialData(str_SearchXML, ref str_SearchOpXml);

            }




            // When no JobError configuration exists, this returns the ErrorXML member with
            // whatever it already held.
            return ErrorXML;
        }

        /// <summary>
        /// Given XML listing assets and collections, finds the distinct vaults involved and decides
        /// whether one download may span them, whether terms and conditions are required, and
        /// whether vault-specific reason-for-download forms apply. Returns null with the out and
        /// ref values set, or error text.
        /// </summary>
        public string CheckForCrossVaultFunctionality(string AssetIDList, bool IsTermsAndConditionsEnabled, bool IsReasonForDownloadEnabled, out bool IsCrossVaultAllowed, out bool IsTandCSRequired, out bool isUsedDefaultTandCS, out bool isVaultSpecificRFDUsed, out  string VaultCollection, ref string VaultIDForReasonForDownload)
        {
            StringBuilder sb_SearchInputXML = null;
            XPathDocument xPathDoc = null;
            XPathNavigator xpNav = null;
            XPathNodeIterator xpNavColllectionIDIterator = null;
            XPathNodeIterator xPathNodeIterator = null;
            XPathDocument xpathDoc = null;
            XPathNavigator xpNavigator = null;
            XPathNavigator xpNav_TandCS = null;

            StringBuilder sb_AssetID = null;
            StringBuilder sb_CollectionID = null;
            string seperator = string.Empty;
            SearchConfiguration objSearch = null;
            string searchError = null;
            string searchOutput = null;
            bool isDefaultTandCS = false;
            bool isCustomTandCS = false;
            string vaultID = null;
           

            StringBuilder sb_Nodepath = null;
            string formConfigurationFilePath = null;
            StringBuilder sb_VaultCollection = null;



            // Defaults until a rule below changes them: cross-vault not allowed, terms required,
            // no default terms, no vault-specific form, empty vault collection.
            IsCrossVaultAllowed = false;
            IsTandCSRequired = true;
            isUsedDefaultTandCS = false;
            isVaultSpecificRFDUsed = false;
            VaultCollection = string.Empty;

            System.Collections.Generic.List<string> lstVaultID = new System.Collections.Generic.List<string>();

            try
            {

                // AssetIDList is XML rather than a plain list: asset IDs sit under
                // SEARCHCOLLECTION/DIGITALASSETCOLLECTION and collection IDs under
                // SEARCHCOLLECTION/COLLECTIONLIST.
                xPathDoc = new XPathDocument(new StringReader(AssetIDList));
                xpNav = xPathDoc.CreateNavigator();

                sb_AssetID = new StringBuilder(100);

                xPathNodeIterator = xpNav.Select("SEARCHCOLLECTION/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID");
                foreach (XPathNavigator xpNavDigitalAssetID in xPathNodeIterator)
                {
                    sb_AssetID.AppendFormat("{0}{1}", seperator, xpNavDigitalAssetID.Value);
                    seperator = ",";
                }
                // Reset so the collection list starts without a comma.
                seperator = string.Empty;
                

                sb_CollectionID = new StringBuilder(100);

                xpNavColllectionIDIterator = xpNav.Select("SEARCHCOLLECTION/COLLECTIONLIST/COLLECTION/COLLECTIONID");
                foreach (XPathNavigator xpNavCollectionID in xpNavColllectionIDIterator)
                {
                    sb_CollectionID.AppendFormat("{0}{1}", seperator, xpNavCollectionID.Value);
                    seperator = ",";
                    
                }

                sb_SearchInputXML = new StringBuilder(500);

                sb_SearchInputXML.AppendFormat(
                "<SEARCHCOLLECTION>\r\n                                                    {0}", 
                GetSessionInfoNode());

                // The collection search is added only when collections were given. It finds the
                // assets in those collections along with each asset's section and vault.
                if (xpNavColllectionIDIterator.Count > 0)
                {
                    sb_SearchInputXML.AppendFormat(
                                "<SEARCH>\r\n\t                                                <TARGETOBJECT>DIGITALASSET</TARGETOBJECT>\r\n\t                                                <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>\r\n\t                                                <SEARCHALLFACETS>FALSE</SEARCHALLFACETS>\r\n\t                                                <TARGETENTITY>\r\n\t\t                                                <PRIVILEGENAME>READ</PRIVILEGENAME>\r\n\t\t                                                <SELECTLIST>\r\n\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t                                                <FIELDNAME>DIGITALASSETID</FIELDNAME>\r\n\t\t\t\t                                                <ALIAS>DIGITALASSETID</ALIAS>\r\n\t\t\t                                                </EXPRESSION>\r\n\t\t                                                </SELECTLIST>\r\n\t\t                                                <FILTERLIST>\r\n\t\t\t                                                <FILTER>\r\n\t\t\t\t                                                <EXPRESSION>COLLECTIONID</EXPRESSION>\r\n\t\t\t\t                                                <OPERATOR>IN</OPERATOR>\r\n\t\t\t\t                                                <EXPRESSIONVALUE>({0})</EXPRESSIONVALUE>\r\n\t\t\t\t                                                <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                                <RELATIONSHIPNAME>COLLECTION_DIGITALASSETS</RELATIONSHIPNAME>\r\n\t\t\t                                                </FILTER>\r\n\t\t                                                </FILTERLIST>\r\n\t\t                                                <RELATIONSHIP NAME='SECTION_DIGITALASSET'>\r\n                                                            <SELECTLIST>\r\n\t\t\t                                                    <EXPRESSION>\r\n\t\t\t\t                                                    <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t\t                                                    <ALIAS>SECTIONID</ALIAS>\r\n\t\t\t                                                    </EXPRESSION>\r\n\t\t                                                    </SELECTLIST>   \r\n\t\t\t                                                <RELATIONSHIP NAME='SECTION_VAULT'>\r\n\t\t\t\t                                                <SELECTLIST>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>VAULTID</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>VAULTID</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>NAME</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>TERMSANDCONDITIONSTYPE</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>TERMSANDCONDITIONSTYPE</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>TERMSANDCONDITIONSFILE</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>TERMSANDCONDITIONSTYPE</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t                                                </SELECTLIST>\r\n\t\t\t                                                </RELATIONSHIP>\r\n\t\t                                                </RELATIONSHIP>\r\n\t                                                </TARGETENTITY>\r\n                                                </SEARCH>", 
                                sb_CollectionID.ToString());
                }

                // The asset search is added only when assets were given. It finds the sections
                // holding those assets, with each section's vault.
                if (xPathNodeIterator.Count > 0)
                {
                    
                    sb_SearchInputXML.AppendFormat(
                            "<SEARCH>\r\n\t                                            \t<TARGETOBJECT>SECTION</TARGETOBJECT>\r\n\t                                                <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>\r\n\t                                                <SEARCHALLFACETS>FALSE</SEARCHALLFACETS>\r\n\t                                                <TARGETENTITY>\r\n\t\t                                                <PRIVILEGENAME>READ</PRIVILEGENAME>\r\n\t\t                                                <SELECTLIST>\r\n\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t                                                <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t\t                                                <ALIAS>SECTIONID</ALIAS>\r\n\t\t\t                                                </EXPRESSION>\r\n\t\t                                                </SELECTLIST>\r\n\t\t                                                <FILTERLIST>\r\n\t\t\t                                                <FILTER>\r\n\t\t\t\t                                                <EXPRESSION>DIGITALASSETID</EXPRESSION>\r\n\t\t\t\t                                                <OPERATOR>IN</OPERATOR>\r\n\t\t\t\t                                                <EXPRESSIONVALUE>({0})</EXPRESSIONVALUE>\r\n\t\t\t\t                                                <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                                <FILTERID>1</FILTERID>\r\n\t\t\t\t                                                <RELATIONSHIPNAME>SECTION_DIGITALASSET</RELATIONSHIPNAME>\r\n\t\t\t                                                </FILTER>\r\n\t\t                                                </FILTERLIST>\r\n\t\t                                                <RELATIONSHIP NAME='SECTION_VAULT'>\r\n\t\t\t\t                                                <SELECTLIST>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>VAULTID</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>VAULTID</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n                                                                     <EXPRESSION>   \r\n\t\t\t\t\t\t                                                <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>NAME</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t\t                                                <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>TERMSANDCONDITIONSTYPE</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>TERMSANDCONDITIONSTYPE</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n                                                                    <EXPRESSION>\r\n\t\t\t\t\t\t                                                <FIELDNAME>TERMSANDCONDITIONSFILE</FIELDNAME>\r\n\t\t\t\t\t\t                                                <ALIAS>TERMSANDCONDITIONSTYPE</ALIAS>\r\n\t\t\t\t\t                                                </EXPRESSION>\r\n\t\t\t\t                                                </SELECTLIST>\r\n\t\t                                                </RELATIONSHIP>\r\n\t                                                </TARGETENTITY>\r\n                                        </SEARCH>", 
                            sb_AssetID.ToString());
                }

                sb_SearchInputXML.Append("</SEARCHCOLLECTION>");

                objSearch = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                // Both searches go in one SEARCHCOLLECTION request through GetHierarchialDataEx,
                // and any error text is returned unchanged.
                searchError = objSearch.GetHierarchialDataEx(sb_SearchInputXML.ToString(), ref searchOutput);

                if (!string.IsNullOrEmpty(searchError))
                {
                    return  searchError;
                }


                xpathDoc = new XPathDocument(new StringReader(searchOutput));
                xpNavigator = xpathDoc.CreateNavigator();

                
                sb_VaultCollection = new StringBuilder(100);

                // Vaults are de-duplicated by VAULTID across both result branches. On the first
                // sighting of an ID, its VAULT element (the parent of VAULTID) is copied, so
                // assets in vaults 3, 3 and 7 give two VAULT entries.
                xpNavColllectionIDIterator = xpNavigator.Select("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTION_VAULT/VAULT/VAULTID");
                foreach (XPathNavigator xpNavigato in xpNavColllectionIDIterator)
                {
                    if(!lstVaultID.Contains(xpNavigato.Value))
                    {
                    lstVaultID.Add(xpNavigato.Value);
                    xpNavigato.MoveToParent();
                    sb_VaultCollection.Append(xpNavigato.OuterXml);
                    }
                }


                xpNavColllectionIDIterator = xpNavigator.Select("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/SECTION_DIGITALASSET/SECTION/SECTION_VAULT/VAULT/VAULTID");
                foreach (XPathNavigator xpNavigato in xpNavColllectionIDIterator)
                {
                    if (!lstVaultID.Contains(xpNavigato.Value))
                    {
                        lstVaultID.Add(xpNavigato.Value);
                        xpNavigato.MoveToParent();
                        sb_VaultCollection.Append(xpNavigato.OuterXml);
                    }
                }

                // VaultCollection becomes a VAULTCOLLECTION document and is parsed again so the
                // rules below can query every vault together.
                sb_VaultCollection.Insert(0, "<VAULTCOLLECTION>");
                sb_VaultCollection.Append("</VAULTCOLLECTION>");

                VaultCollection = sb_VaultCollection.ToString();
                xpathDoc = new XPathDocument(new StringReader(sb_VaultCollection.ToString()));
                xpNavigator = xpathDoc.CreateNavigator();
                xpNavColllectionIDIterator = xpNavigator.Select("VAULTCOLLECTION/VAULT/VAULTID");


                // Terms-and-conditions rules apply only when the caller enables them; every path
                // inside this block returns.
                if (IsTermsAndConditionsEnabled)
                {
                    // A single vault is always allowed. There, TERMSANDCONDITIONSTYPE "0" clears
                    // IsTandCSRequired and "1" sets isUsedDefaultTandCS.
                    if (lstVaultID.Count == 1)
                    {
                        xpNav_TandCS = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/TERMSANDCONDITIONSTYPE[text()='0']");
                        if (xpNav_TandCS != null)
                            IsTandCSRequired = false;

                        xpNav_TandCS = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/TERMSANDCONDITIONSTYPE[text()='1']");
                        if (xpNav_TandCS != null)
                            isUsedDefaultTandCS = true;

                        vaultID = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/VAULTID").Value;
                        sb_Nodepath = new StringBuilder(100);
                        sb_Nodepath.Remove(0, sb_Nodepath.Length);
                        sb_Nodepath.AppendFormat("{0}_ReasonForDownload_FormConfiguration", vaultID);

                        // A vault has its own reason-for-download form when
                        // GetFormConfigurationXMLPath names an existing file for
                        // "<vaultID>_ReasonForDownload_FormConfiguration". For one vault, its ID
                        // then goes to the ref parameter, whatever IsReasonForDownloadEnabled
                        // says.
                        formConfigurationFilePath = ALSolutionCommon.GetFormConfigurationXMLPath(TenantName, SolutionName, sb_Nodepath.ToString());
                        if (!string.IsNullOrEmpty(formConfigurationFilePath))
                        {
                            if (File.Exists(formConfigurationFilePath))
                            {
                                VaultIDForReasonForDownload = vaultID;
                            }
                        }

                        IsCrossVaultAllowed = true;
                        return null;
                    }

                    // With several vaults, or none, any vault of type "2" blocks the download
                    // across vaults.
                    xpNav_TandCS = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/TERMSANDCONDITIONSTYPE[text()='2']");
                    if (xpNav_TandCS != null)
                    {
                        IsCrossVaultAllowed = false;
                        return null;
                    }

                    xpNav_TandCS = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/TERMSANDCONDITIONSTYPE[text()='1']");
                    if (xpNav_TandCS != null)
                        isCustomTandCS = true;

                    xpNav_TandCS = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/TERMSANDCONDITIONSTYPE[text()='0']");
                    if (xpNav_TandCS != null)
                        isDefaultTandCS = true;

                    // Vault types "1" and "0" mixed block the download and clear the terms
                    // requirement. Only "0" clears the requirement and continues. Only "1" keeps
                    // terms required and sets isUsedDefaultTandCS. With no types found, terms stay
                    // required.
                    if (isCustomTandCS)
                    {
                        if (isDefaultTandCS)
                        {
                            IsTandCSRequired = false;
                            IsCrossVaultAllowed = false;
                            return null;
                        }
                    }
                    else
                    {
                        if (isDefaultTandCS)
                            IsTandCSRequired = false;
                    }

                    if (isCustomTandCS && !isDefaultTandCS)
                        isUsedDefaultTandCS = true;


                    // With reason-for-download enabled, any vault that has its own form blocks the
                    // download across vaults and sets isVaultSpecificRFDUsed.
                    if (IsReasonForDownloadEnabled)
                    {
                        sb_Nodepath = new StringBuilder(100);
                        foreach (XPathNavigator xpNav_Vault in xpNavColllectionIDIterator)
                        {
                            vaultID = xpNav_Vault.Value;
                            sb_Nodepath.Remove(0, sb_Nodepath.Length);
                            sb_Nodepath.AppendFormat("{0}_ReasonForDownload_FormConfiguration", vaultID);

                            formConfigurationFilePath = ALSolutionCommon.GetFormConfigurationXMLPath(TenantName, SolutionName, sb_Nodepath.ToString());
                            if (!string.IsNullOrEmpty(formConfigurationFilePath))
                            {
                                if (File.Exists(formConfigurationFilePath))
                                {
                                    IsCrossVaultAllowed = false;
                                    isVaultSpecificRFDUsed = true;
                                    return null;
                                }
                            }

                        }
                    }

                    // Reached when nothing blocked the download: cross-vault download is allowed,
                    // with the terms flags as set above.
                    IsCrossVaultAllowed = true;
                    return null;

                }

                //Terms and conditions are not enabled

                sb_Nodepath = new StringBuilder(100);

                // Terms disabled: a single VAULT entry records its form's vault ID when the form
                // exists. Several entries are blocked if any of them has a form, whatever
                // IsReasonForDownloadEnabled says.
                if (xpNavColllectionIDIterator.Count == 1)
                {
                    vaultID = xpNavigator.SelectSingleNode("VAULTCOLLECTION/VAULT/VAULTID").Value;
                    sb_Nodepath.Remove(0, sb_Nodepath.Length);
                    sb_Nodepath.AppendFormat("{0}_ReasonForDownload_FormConfiguration", vaultID);

                    formConfigurationFilePath = ALSolutionCommon.GetFormConfigurationXMLPath(TenantName, SolutionName, sb_Nodepath.ToString());
                    if (!string.IsNullOrEmpty(formConfigurationFilePath))
                    {
                        if (File.Exists(formConfigurationFilePath))
                        {
                            VaultIDForReasonForDownload = vaultID;
                        }
                    }
                }
                else
                {
                    foreach (XPathNavigator xpNav_Vault in xpNavColllectionIDIterator)
                    {
                        vaultID = xpNav_Vault.Value;
                        sb_Nodepath.Remove(0, sb_Nodepath.Length);
                        sb_Nodepath.AppendFormat("{0}_ReasonForDownload_FormConfiguration", vaultID);

                        formConfigurationFilePath = ALSolutionCommon.GetFormConfigurationXMLPath(TenantName, SolutionName, sb_Nodepath.ToString());
                        if (!string.IsNullOrEmpty(formConfigurationFilePath))
                        {
                            if (File.Exists(formConfigurationFilePath))
                            {
                                IsCrossVaultAllowed = false;
                                isVaultSpecificRFDUsed = true;
                                return null;
                            }
                        }
                    }

             
                }
                // Without enabled terms and with no blocking form, cross-vault download is allowed
                // and terms are not required.
                IsCrossVaultAllowed = true;
                IsTandCSRequired = false;

            }
            catch (Exception ex)
            {
                // Failures such as unparsable AssetIDList XML or an empty search output return the
                // bare exception message.
                return ex.Message;
            }

            return null;
        }




        /// <summary>
        /// Fetches the current revision of each listed asset with its Thumbnail, Preview and
        /// Original renditions, the asset's name and expiry date, its section and its vault.
        /// Returns null on success, search error text, or an exception message.
        /// </summary>
        public string GetAssetRenditions(string AssetIDList,out string SearchResultXML)
        {
            StringBuilder sb_SearchInputXML = null;
            SearchResultXML = string.Empty;
            

            try
            {
                sb_SearchInputXML = new StringBuilder(200);
                // AssetIDList is placed inside parentheses twice, once for the revision filter and
                // once for the asset relationship, so it must already be a bare comma-separated ID
                // list; "4,9" gives (4,9).
                sb_SearchInputXML.AppendFormat("\r\n                                            <SEARCH>\r\n                                                {0}\r\n\t                                            <TARGETOBJECT>CONTENTREVISION</TARGETOBJECT>\r\n\t                                            <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>\r\n\t                                            <SEARCHALLFACETS>FALSE</SEARCHALLFACETS>\r\n\t                                            <TARGETENTITY>\r\n\t\t                                            <PRIVILEGENAME>READ</PRIVILEGENAME>\r\n\t\t                                            <SELECTLIST>\r\n\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t                                            <FIELDNAME>CONTENTREVISIONID</FIELDNAME>\r\n\t\t\t\t                                            <ALIAS>CONTENTREVISIONID</ALIAS>\r\n\t\t\t                                            </EXPRESSION>\r\n\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t                                            <FIELDNAME>VERSIONNUMBER</FIELDNAME>\r\n\t\t\t\t                                            <ALIAS>VERSIONNUMBER</ALIAS>\r\n\t\t\t                                            </EXPRESSION>\r\n\t\t                                            </SELECTLIST>\r\n\t\t                                            <FILTERLIST>\r\n\t\t\t                                            <FILTER>\r\n\t\t\t\t                                            <EXPRESSION>DIGITALASSETID</EXPRESSION>\r\n\t\t\t\t                                            <OPERATOR>IN</OPERATOR>\r\n\t\t\t\t                                            <EXPRESSIONVALUE>({1})</EXPRESSIONVALUE>\r\n\t\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                            <FILTERID>1</FILTERID>\r\n\t\t\t\t                                            <RELATIONSHIPNAME>DIGITALASSET_CURRENTREVISION</RELATIONSHIPNAME>\r\n\t\t\t                                            </FILTER>\r\n\t\t                                            </FILTERLIST>\r\n\t\t                                            <RELATIONSHIP NAME='CONTENTREVISION_RENDITION'>\r\n\t\t\t                                            <SELECTLIST>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>ASSETRENDITIONID</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>ASSETRENDITIONID</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>NAME</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>RENDITIONTYPE</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>RENDITIONTYPE</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>FILENAME</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>FILENAME</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>FILESIZE</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>FILESIZE</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n                                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>FILEFORMAT</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>FILEFORMAT</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t                                            </SELECTLIST>\r\n\t\t\t                                            <FILTERLIST>\r\n\t\t\t\t                                            <FILTER>\r\n\t\t\t\t\t                                            <EXPRESSION>RENDITIONTYPE</EXPRESSION>\r\n\t\t\t\t\t                                            <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t\t\t                                            <EXPRESSIONVALUE>Thumbnail</EXPRESSIONVALUE>\r\n\t\t\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                            </FILTER>\r\n\t\t\t\t                                            <FILTER>\r\n\t\t\t\t\t                                            <EXPRESSION>RENDITIONTYPE</EXPRESSION>\r\n\t\t\t\t\t                                            <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t\t\t                                            <EXPRESSIONVALUE>Preview</EXPRESSIONVALUE>\r\n\t\t\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                            </FILTER>\r\n\t\t\t\t                                            <FILTER>\r\n\t\t\t\t\t                                            <EXPRESSION>RENDITIONTYPE</EXPRESSION>\r\n\t\t\t\t\t                                            <OPERATOR>EQUALTO</OPERATOR>\r\n\t\t\t\t\t                                            <EXPRESSIONVALUE>Original</EXPRESSIONVALUE>\r\n\t\t\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t                                            </FILTER>\r\n\t\t\t                                            </FILTERLIST>\r\n\t\t                                            </RELATIONSHIP>\r\n\t\t                                            <RELATIONSHIP NAME='DIGITALASSET_CURRENTREVISION'>\r\n\t\t\t                                            <SELECTLIST>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>DIGITALASSETID</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>DIGITALASSETID</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t                                            <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t\t\t                                            <ALIAS>NAME</ALIAS>\r\n\t\t\t\t                                            </EXPRESSION>\r\n                                                            <EXPRESSION>\r\n\t\t\t\t\t\t                                        <FIELDNAME>EXPIRYDATE</FIELDNAME>\r\n\t\t\t\t\t\t                                        <ALIAS>EXPIRYDATE</ALIAS>\r\n\t\t\t\t\t                                         </EXPRESSION>\r\n\t\t\t                                            </SELECTLIST>\r\n\t\t\t                                            <FILTERLIST>\r\n\t\t\t\t                                            <FILTER>\r\n\t\t\t\t\t                                            <EXPRESSION>DIGITALASSETID</EXPRESSION>\r\n\t\t\t\t\t                                            <OPERATOR>IN</OPERATOR>\r\n\t\t\t\t\t                                            <EXPRESSIONVALUE>({1})</EXPRESSIONVALUE>\r\n\t\t\t\t\t                                            <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n\t\t\t\t\t                                            <FILTERID>1</FILTERID>\r\n\t\t\t\t                                            </FILTER>\r\n\t\t\t                                            </FILTERLIST>\r\n\t\t\t                                            <RELATIONSHIP NAME='SECTION_DIGITALASSET'>\r\n\t\t\t\t                                            <SELECTLIST>\r\n\t\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t\t                                            <FIELDNAME>SECTIONID</FIELDNAME>\r\n\t\t\t\t\t\t                                            <ALIAS>SECTIONID</ALIAS>\r\n\t\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t                                            </SELECTLIST>\r\n\t\t\t\t                                            <RELATIONSHIP NAME='SECTION_VAULT'>\r\n\t\t\t\t\t                                            <SELECTLIST>\r\n\t\t\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t\t\t                                            <FIELDNAME>VAULTID</FIELDNAME>\r\n\t\t\t\t\t\t\t                                            <ALIAS>VAULTID</ALIAS>\r\n\t\t\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t\t\t                                            <EXPRESSION>\r\n\t\t\t\t\t\t\t                                            <FIELDNAME>NAME</FIELDNAME>\r\n\t\t\t\t\t\t\t                                            <ALIAS>NAME</ALIAS>\r\n\t\t\t\t\t\t                                            </EXPRESSION>\r\n\t\t\t\t\t                                            </SELECTLIST>\r\n\t\t\t\t                                            </RELATIONSHIP>\r\n\t\t\t                                            </RELATIONSHIP>\r\n\t\t                                            </RELATIONSHIP>\r\n\t                                            </TARGETENTITY>\r\n                                            </SEARCH>", 
                    GetSessionInfoNode(), AssetIDList);



                SearchConfiguration objSearch = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);

                // The search error is stored in the ErrorXML member, so its value remains there
                // after the call.
                ErrorXML = objSearch.GetHierarchialData(sb_SearchInputXML.ToString(), ref SearchResultXML);

                if (!string.IsNullOrEmpty(ErrorXML))
                {
                    return ErrorXML;
                }

                return null;
  

            }
            catch (Exception ex)
            {
                // Exceptions return the bare message rather than error XML.
                return ex.Message;
            }

          

        }

        /// <summary>
        /// Runs the web service tied to a named action control in an action bar configuration and
        /// returns the service output, or error XML from DAMWebServiceHandler when the control is
        /// not a web service or a step fails.
        /// </summary>
        public string PrepareAndExecuteWSMethod(XPathNavigator xpNav_ActionBarXML, string ActionControlName, StringDictionary DAMParams)
        {
            XPathNavigator xpNav_ActionControl = null;
            string str_ControlType=null;
            string str_SearchConfigName = null;
            string str_EventName = null;
            string str_WSConfigFileName = null;
            DAMWebServiceHandler objWS = null;
            string str_WSOutput = null;

            try
            {
                // The control is chosen by Name under ActionsCommon/ActionControlList. A missing
                // control throws on GetAttribute and is reported through the catch as error XML
                // carrying the exception message.
                xpNav_ActionControl = xpNav_ActionBarXML.SelectSingleNode("ActionsCommon/ActionControlList/ActionControl[@Name='" + ActionControlName + "']");
                str_ControlType = xpNav_ActionControl.GetAttribute("Type", "");

                // The type test ignores case, so "webservice" also qualifies.
                if (string.Compare(str_ControlType, "WebService", true) == 0)
                {
                    str_WSConfigFileName = xpNav_ActionControl.GetAttribute("WebServiceConfigName", "");
                    str_SearchConfigName = xpNav_ActionControl.GetAttribute("SearchConfigName", "");
                    str_EventName = xpNav_ActionControl.GetAttribute("EventName", "");

                  

                    objWS = new DAMWebServiceHandler(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName);
                    // The control's WebServiceConfigName, SearchConfigName and EventName
                    // attributes select what InvokeWebService runs, and its output is returned as
                    // it is.
                    str_WSOutput = objWS.InvokeWebService(str_WSConfigFileName, str_SearchConfigName, str_EventName, DAMParams);

                    return str_WSOutput;
                }

                // Controls of any other type are refused with a fixed message.
                return DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "", "ERROR", "", "Action control is not of WebService type", "");
            }
            catch (Exception ex)
            {
                return  DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "", "ERROR", "", ex.Message, "");
            }
        }

        /// <summary>
        /// Loads the action bar file and delegates. A missing file returns error XML with a fixed
        /// message. A malformed file throws to the caller, because the load happens outside any
        /// try.
        /// </summary>
        public string PrepareAndExecuteWSMethod(string ActionBarXMLPath, string ActionControlName, StringDictionary DAMParams)
        {
            XPathDocument xpath_doc = null;
            XPathNavigator xpNav_ActionBarXML = null;
            string ErrorXML = null;

            if (File.Exists(ActionBarXMLPath))
            {
                xpath_doc = new XPathDocument(ActionBarXMLPath);
                xpNav_ActionBarXML = xpath_doc.CreateNavigator();
                ErrorXML=PrepareAndExecuteWSMethod(xpNav_ActionBarXML, ActionControlName, DAMParams);
                return ErrorXML;
            }


            return DAMWebServiceHandler.PrepareErrorXML(TenantName, SolutionName, "", "ERROR", "", "File does not exists", "");
        }



        /// <summary>
        /// Applies an XSLT file to XML and returns null on success or the exception message. The
        /// result goes out through OutputXML without its XML declaration.
        /// </summary>
        public static string ApplyXSLT(string XSLTPath, XPathNavigator xpNav, string SourceXML, ref string OutputXML)
        {
            System.Xml.Xsl.XslCompiledTransform xsl_Transform = null;
            Stream objStream = null;
            XPathNavigator XPNav_Input;
            XPathDocument XPDoc_Doc;
            try
            {
                // A supplied navigator takes precedence; SourceXML is parsed only when xpNav is
                // null.
                if (xpNav == null)
                {
                    XPDoc_Doc = new XPathDocument(new StringReader(SourceXML));
                    XPNav_Input = XPDoc_Doc.CreateNavigator();
                }
                else
                {
                    XPNav_Input = xpNav;
                }

                xsl_Transform = new System.Xml.Xsl.XslCompiledTransform();


                // The stylesheet is loaded and compiled on every call.
                xsl_Transform.Load(XSLTPath);
                objStream = new MemoryStream();

                // Output goes to a MemoryStream, which is rewound before reading.
                xsl_Transform.Transform(XPNav_Input, null, objStream);
                xsl_Transform = null;
                objStream.Position = 0;
                // StreamReader honours a byte-order mark and otherwise reads UTF-8.
                StreamReader objReader = new StreamReader(objStream);

                string strTemp = objReader.ReadToEnd();
                // Only the exact declaration text, with double quotes and lower-case utf-8, is
                // removed; other spellings remain in the output.
                strTemp = strTemp.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");

                // Empty output leaves OutputXML as the caller passed it.
                if (!string.IsNullOrEmpty(strTemp))
                {
                    OutputXML = strTemp;
                }


            }
            catch (Exception ex)
            {
                return ex.Message ;
            }
            return null;
        }  


        /// <summary>
        /// The download name is produced by ALCommon.GetDigitalAssetDownloadFileName from the asset
        /// name, file format, rendition type and tenant; both download URL builders use it.
        /// </summary>
        public string GetDownloadFileName(string str_FileFomat, string str_AssetName, string str_FileName, string str_RenditionType)
        {
            

            return Welbeza.ALCommon.GetDigitalAssetDownloadFileName(str_AssetName, str_FileFomat, 1, str_RenditionType, TenantName);

        }



        //This code is needed because most of the image files are not type specific, if we give the extension or the asset name on downloading.

        public void CheckAssetName(ref string AssetName, string OriginalFileFormat)
        {
            // Makes sure AssetName carries an extension that matches OriginalFileFormat, appending
            // ".<format>" when it has none or a different one. "logo" with PNG becomes "logo.PNG",
            // "logo.png" with PNG stays as it is, and "logo.gif" with PNG becomes "logo.gif.PNG".
            string FileNameWithOutExtension = null;
            string Extension = null;

            // Extension is the text after the last dot; any dot triggers the split. A null
            // AssetName throws NullReferenceException here.
            if (AssetName.IndexOf(".") != -1)
            {
                FileNameWithOutExtension = AssetName.Substring(0, AssetName.LastIndexOf("."));
                Extension = AssetName.Substring(AssetName.LastIndexOf(".") + 1);
            }
            else
            {
                FileNameWithOutExtension = AssetName;
            }

            // AssetName equals FileNameWithOutExtension only when there was no dot (the comparison
            // ignores case). An empty OriginalFileFormat leaves the name unchanged in every case,
            // and "logo." has an empty extension, so neither branch changes it.
            if (string.Compare(AssetName, FileNameWithOutExtension, true) == 0 && !string.IsNullOrEmpty(OriginalFileFormat))
            {
                AssetName = string.Format("{0}.{1}", AssetName, OriginalFileFormat);
            }
            else if (string.Compare(AssetName, FileNameWithOutExtension, true) != 0 && !string.IsNullOrEmpty(OriginalFileFormat) && !string.IsNullOrEmpty(Extension))
            {
                // The switch is case-sensitive on OriginalFileFormat, so only upper-case JPEG, HTM
                // and TEXT get lists of accepted extensions. "photo.jpe" with JPEG stays
                // unchanged, but with lower-case jpeg it falls to default and becomes
                // "photo.jpe.jpeg".
                switch (OriginalFileFormat)
                {
                    case "JPEG":
                        if (string.Compare(Extension, "jpg", true) != 0
                            && string.Compare(Extension, "jpeg", true) != 0
                            && string.Compare(Extension, "jpe", true) != 0)
                            AssetName = string.Format("{0}.{1}", AssetName, OriginalFileFormat);
                        break;
                    case "HTM":
                        if (string.Compare(Extension, "htm", true) != 0
                            && string.Compare(Extension, "html", true) != 0)
                            AssetName = string.Format("{0}.{1}", AssetName, OriginalFileFormat);
                        break;
                    case "TEXT":
                        if (string.Compare(Extension, "txt", true) != 0
                            && string.Compare(Extension, "text", true) != 0)
                            AssetName = string.Format("{0}.{1}", AssetName, OriginalFileFormat);
                        break;
                    // Any other format must equal the extension, ignoring case; "report.pdf" with
                    // PDF is left alone.
                    default:
                        if (string.Compare(Extension, OriginalFileFormat, true) != 0)
                            AssetName = string.Format("{0}.{1}", AssetName, OriginalFileFormat);
                        break;
                }
            }

            

        }

    }
}
