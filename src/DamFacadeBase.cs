	/*
	 * Base class for DAM facades that keeps per-request settings and web service proxies, builds
	 * service headers from the session identity, and fills values into request XML strings before
	 * service calls. Both constructors resolve the installation directory and create an empty
	 * SortArguments, so the sort placeholders are filled from the caller's sort settings unless
	 * SortArguments is later set to null. GetUserPesonalizationAndPredefineQrys reads a predefined
	 * search from the tenant's DAM search configuration and runs it through the search service. It
	 * then splits the result into personalization XML and saved advanced-search query XML, and
	 * writes both into the session's temp path.
	 */
	using System;
using System.Text;
using System.Configuration;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Web;
using System.Security.Cryptography;

using Welbeza.Solutions.Common;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALDAMWS;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Class for DAM Base Facade functionalities.
    /// </summary>
    public class DamFacadeBase : BaseFacade
    {
        #region Public Members

        public String WidgetName = "";
        /// <summary>
        /// Holds the error text returned by the search service in
        /// GetUserPesonalizationAndPredefineQrys, which is also that method's return value.
        /// </summary>
        public string ErrorXML;
        public string InputXml;
        public string OutputXml;

        /// <summary>
        /// Written by GetWebServiceTimeout as a side effect of int.TryParse, so after a failed
        /// parse it holds 0.
        /// </summary>
        public int WebserviceTimeout;

        /// <summary>
        /// This contains details like Sort column and Order
        /// </summary>
        public SortArgumentList SortArguments;

        /// <summary>
        /// Additional filter that is required for Fetching Asset 
        /// </summary>
        public String AdditionalFiltersForAsset;

        public Boolean IsAssetExpiryEnabled;

        public Boolean IsShowAssetsAsExpired;

        /// <summary>
        /// RecycleBinID and CartID are written into request XML only when non-empty; null or empty
        /// leaves the XML unchanged.
        /// </summary>
        public String RecycleBinID;
        public String CartID;
        public String FormattingXSLTPath;

        public bool ShowSectionAssetCount;
        public string Parent_SectionPath;

        #endregion Public Members

        #region Protected Members

        protected String InstallationDir;
        protected Search ObjSearchService;
        protected ALDAMWS ObjDamService;
        protected ALSolutionCommon ObjALSolutionCommon;
        protected Configuration ObjConfiguration;
        protected FileFacade ObjFileFacade;
        protected SearchConfiguration ObjSearchConfiguration;

        #endregion Protected Members

        #region Constructor

        /// <summary>
        ///  Constructor DamFacadeBase for solution inejection
        /// </summary>
        /// <param name="SessionID">SessionID string</param>
        /// <param name="UserID">UserID string</param>
        /// <param name="TenantName">TenantName string</param>
        /// <param name="CurrentLanguage">Current Language string</param>
        public DamFacadeBase(String SessionID, String UserID, String TenantName, String CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
            InstallationDir = ALSolutionCommon.GetInstallationDir();
            SortArguments = new SortArgumentList();
        }

        public DamFacadeBase(String SessionID, String UserID, String TenantName, String CurrentLanguage, String SolutionName, String ThemeName)
            : base(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName)
        {
            InstallationDir = ALSolutionCommon.GetInstallationDir();
            SortArguments = new SortArgumentList();
        }

        #endregion Constructor

        #region Protected Methods

        /// <summary>
        /// Builds the identity header from the session values passed to the constructor, for
        /// proxies that take an ALServiceHeader.
        /// </summary>
        protected ALServiceHeader GetRequestHeader()
        {
            ALServiceHeader ObjRequestHeader = null;
            ObjRequestHeader = new ALServiceHeader();
            // Convert.ToUInt64 turns a null string into 0 and throws FormatException or
            // OverflowException for non-numeric or negative text, so SessionID and UserID must be
            // unsigned numeric strings.
            ObjRequestHeader.SessionID = Convert.ToUInt64(SessionID);
            ObjRequestHeader.UserID = Convert.ToUInt64(UserID);
            ObjRequestHeader.Language = CurrentLanguage;
            ObjRequestHeader.TenantName = TenantName;
            return ObjRequestHeader;
        }

        public int GetWebServiceTimeout()
        {

            // Reads the value in milliseconds from appSettings; a missing or non-numeric setting
            // falls back to 3600000 ms.
            if (int.TryParse(ConfigurationManager.AppSettings["WebServiceTimeout"], out WebserviceTimeout ))
                return WebserviceTimeout;
            else
                return 3600000; //Default will be 1 Hr
        }

        #endregion Protected Methods

        #region Common Methods

        /// <summary>
        /// method to set the search xml. this method replace the keyword($SORTCOLUMN$,$SORTORDER$,$FILTERVALUE$,$FILTERFIELDNAME$  
        /// to it specific value.
        /// </summary>
        /// <param name="FilterName"></param>
        /// <param name="FilterValue"></param>
        /// <param name="ApplySortColumn"></param>
        /// <param name="str_SearchXML"></param>
        public void PrepareNSearchXML(String FilterName, String FilterValue, Boolean ApplySortColumn, ref String str_SearchXML)
        {
            // With sort settings present, $SORTCOLUMN$ is replaced only when ApplySortColumn is
            // true and otherwise stays in the XML. Without them, both placeholders get defaults no
            // matter what ApplySortColumn says, so ORDER="$SORTORDER$" becomes ORDER="ASC".
            if (SortArguments != null)
            {
                str_SearchXML = str_SearchXML.Replace("$SORTORDER$", SortArguments.SortOrder);
                if (ApplySortColumn)
                    str_SearchXML = str_SearchXML.Replace("$SORTCOLUMN$", SortArguments.SortColumn);
            }
            else
            {
                str_SearchXML = str_SearchXML.Replace("$SORTORDER$", "ASC");
                str_SearchXML = str_SearchXML.Replace("$SORTCOLUMN$", "NAME");
            }


            // The filter placeholders are replaced in every case; every occurrence is replaced,
            // and a null value removes the placeholder.
            str_SearchXML = str_SearchXML.Replace("$FILTERFIELDNAME$", FilterName);
            str_SearchXML = str_SearchXML.Replace("$FILTERVALUE$", FilterValue);
        }

        /// <summary>
        /// Method to set the attribute RECYCLEBINID. This attribute is used by DELETE, RESTORE, PURGERECYCLEBIN calls
        /// </summary>
        /// <param name="InputXML"></param>
        public void SetRecycleBinIDAttribute(ref string InputXML)
        {
            StringBuilder ObjStringBuilder = new StringBuilder();

            if ((!string.IsNullOrEmpty(RecycleBinID)))
            {
                ObjStringBuilder.AppendFormat(" RECYCLEBINID=\"{0}\"", RecycleBinID);
                // The attribute goes in front of the first '>' in the string, which must close the
                // root element's start tag. For example, <DELETE ID="5"> with RecycleBinID 12
                // becomes <DELETE ID="5" RECYCLEBINID="12">. A string with no '>' makes IndexOf
                // return -1 and Insert throw ArgumentOutOfRangeException.
                InputXML = InputXML.Insert(InputXML.IndexOf(">"), ObjStringBuilder.ToString());
            }
        }

        /// <summary>
        /// Method to set the attribute CARTID. This attribute is used by ADDTOCART call
        /// </summary>
        /// <param name="InputXML"></param>
        public void SetCartIDAttribute(ref string InputXML)
        {
            StringBuilder ObjStringBuilder = new StringBuilder();

            if ((!string.IsNullOrEmpty(CartID)))
            {
                ObjStringBuilder.AppendFormat(" CARTID=\"{0}\"", CartID);
                // Same insertion rule as for RECYCLEBINID: <ADDTOCART> with CartID 3 becomes
                // <ADDTOCART CARTID="3">.
                InputXML = InputXML.Insert(InputXML.IndexOf(">"), ObjStringBuilder.ToString());
            }
        }

        /// <summary>
        /// Method to get the user Personalization and Search configuration for predefine qrys
        /// </summary>
        /// <param name="DAMUserPesonalizationInfo">returns the user personalization info xml</param>
        /// <param name="PredefineQryXML">returns the Searchconfiguration for predefine qrys xml</param>
        /// <returns></returns>
        public String GetUserPesonalizationAndPredefineQrys(ref String DAMUserPesonalizationInfo, ref String PredefineQryXML)
        {
            XPathNavigator ObjXPathNavigator = null;
            XPathNavigator PredefineQryNavigator = null;
            StringBuilder SBUserInfo = null;
            StringBuilder SBPreferences = null;
            String TempFile;
            String InputXML = null;
            String OutputXML = null;
            XPathNavigator PredefineQueryNavigator = null;
            XPathNavigator UserPersonalizationPreferenceNavigator = null;
            XPathNavigator PreferencesNavigator = null;

            try
            {
                // The temp path is per session; both output files below are built by plain string
                // concatenation onto it.
                TempFile = ALSolutionCommon.GetTempPath(this.SessionID);
                String ConfigPath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, "DAM", "", "SearchConfiguration");
                XPathDocument ObjXPathDocument = new XPathDocument(ConfigPath);

                ObjXPathNavigator = ObjXPathDocument.CreateNavigator();
                // When the tenant's configuration has no such predefined search, no service call
                // is made and the by-ref outputs keep their incoming values.
                ObjXPathNavigator = ObjXPathNavigator.SelectSingleNode("PredefinedSearchConfigurations/Configuration[@ID='Get_Dam_UserPersonalisation_PredefineQrys']/SEARCH");
                if (ObjXPathNavigator != null)
                {
                    InputXML = ObjXPathNavigator.OuterXml;
                    // $FILTERVALUE$ and $UserID$ both get the user ID, so the search is filtered
                    // to the current user's record.
                    InputXML = InputXML.Replace("$FILTERVALUE$", UserID);
                    InputXML = InputXML.Replace("$TenantName$", TenantName);
                    InputXML = InputXML.Replace("$CurrentLanguage$", CurrentLanguage);
                    InputXML = InputXML.Replace("$UserID$", UserID);
                    InputXML = InputXML.Replace("$SessionID$", SessionID);


                    ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
                    ObjSearchService.Url = GetWebServiceURL("ALSearchWS");

                    // GetHierarchialData fills OutputXML by ref and returns error text; only an
                    // empty error with non-empty output goes on to parse.
                    ErrorXML = ObjSearchService.GetHierarchialData(InputXML, ref OutputXML);
                    if (string.IsNullOrEmpty(ErrorXML) && string.IsNullOrEmpty(ErrorXML) && !String.IsNullOrEmpty(OutputXML))
                    {
                        // Both wrappers start with only the user's ID; the matching sections from
                        // the result are later inserted before their </USER>.
                        SBUserInfo = new StringBuilder();
                        SBUserInfo.AppendFormat("<SEARCHOUTPUTXML><USERCOLLECTION><USER><USERID>{0}</USERID></USER></USERCOLLECTION></SEARCHOUTPUTXML>", this.UserID);
                        SBPreferences = new StringBuilder();
                        SBPreferences.AppendFormat("<USERCOLLECTION><USER><USERID>{0}</USERID></USER></USERCOLLECTION>", this.UserID);

                        ObjXPathDocument = new XPathDocument(new StringReader(OutputXML));
                        PredefineQryNavigator = ObjXPathDocument.CreateNavigator();
                        PreferencesNavigator = PredefineQryNavigator.SelectSingleNode("USERCOLLECTION/USER/USER_DAMPERSONALISATION/DAMPERSONALIZATION/CONFIGURATIONXML");
                        // Personalization is copied only when its CONFIGURATIONXML has content;
                        // otherwise DAMUserPesonalizationInfo and the preferences file are left
                        // untouched.
                        if (PreferencesNavigator != null && !String.IsNullOrEmpty(PreferencesNavigator.InnerXml))
                        {
                            UserPersonalizationPreferenceNavigator = PredefineQryNavigator.SelectSingleNode("USERCOLLECTION/USER/USER_DAMPERSONALISATION");
                            if (UserPersonalizationPreferenceNavigator != null && !String.IsNullOrEmpty(UserPersonalizationPreferenceNavigator.InnerXml))
                            {
                                // Inserting before </USER> puts the whole USER_DAMPERSONALISATION
                                // element after USERID, giving
                                // <SEARCHOUTPUTXML><USERCOLLECTION><USER><USERID>7</USERID><USER_DAMPERSONALISATION>…</USER_DAMPERSONALISATION></USER>…
                                // for user 7.
                                SBUserInfo = SBUserInfo.Insert(SBUserInfo.ToString().IndexOf("</USER>"), UserPersonalizationPreferenceNavigator.OuterXml);
                                DAMUserPesonalizationInfo = SBUserInfo.ToString();

                                // No separator is added between the temp path and the user ID, so
                                // this file name is the temp path followed by
                                // UserID_DAM_User_Preferences.xml.
                                File.WriteAllText(TempFile + UserID + "_DAM_User_Preferences.xml", DAMUserPesonalizationInfo);
                            }
                        }

                        // Saved advanced-search queries are optional. Without them,
                        // PredefineQryXML is still set to the wrapper holding only USERID, so
                        // callers always get a well-formed collection after a successful search.
                        PredefineQueryNavigator = PredefineQryNavigator.SelectSingleNode("USERCOLLECTION/USER/USER_DAM_ADVANCEDSEARCHQUERY");
                        if (PredefineQueryNavigator != null && !String.IsNullOrEmpty(PredefineQueryNavigator.InnerXml))
                        {
                            SBPreferences = SBPreferences.Insert(SBPreferences.ToString().IndexOf("</USER>"), PredefineQueryNavigator.OuterXml);
                            PredefineQryXML = SBPreferences.ToString();
                        }
                        else
                            PredefineQryXML = SBPreferences.ToString();

                        // A per-user subfolder under the temp path is created on first use,
                        // because File.WriteAllText does not create directories.
                        if (!Directory.Exists(TempFile + "\\" + UserID))
                        {
                            Directory.CreateDirectory(TempFile + "\\" + UserID);
                        }
                        // The query list is written on every successful search, replacing any
                        // earlier file for this user.
                        File.WriteAllText(TempFile + "\\" + UserID + "\\PredefinedSearchQueryList.xml", PredefineQryXML);
                    }
                }
                
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return ErrorXML;
        }


        #endregion Common Methods

    }
}
