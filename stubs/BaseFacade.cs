// Stand-in for the platform's BaseFacade (CommonFacade assembly): the session fields every facade carries,
// the web-service URL lookup in the host's appSettings and the configuration-file path of a facade.
using System.Configuration;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>
    /// Base of the platform's facades: holds the caller's session and resolves service URLs and configuration paths.
    /// </summary>
    public class BaseFacade
    {
        /// <summary>Numeric id of the caller's session.</summary>
        public string SessionID;
        /// <summary>Numeric id of the calling user.</summary>
        public string UserID;
        /// <summary>Tenant the caller belongs to.</summary>
        public string TenantName;
        /// <summary>Language of the caller, e.g. en-US.</summary>
        public string CurrentLanguage;
        /// <summary>Solution the facade serves (may be null).</summary>
        public string SolutionName;
        /// <summary>Theme of the calling widget.</summary>
        public string ThemeName;

        /// <summary>Creates a facade for one session.</summary>
        public BaseFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
        {
            this.SessionID = SessionID;
            this.UserID = UserID;
            this.TenantName = TenantName;
            this.CurrentLanguage = CurrentLanguage;
        }

        /// <summary>Creates a facade for one session, solution and theme.</summary>
        public BaseFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string ThemeName)
            : this(SessionID, UserID, TenantName, CurrentLanguage)
        {
            this.SolutionName = SolutionName;
            this.ThemeName = ThemeName;
        }

        /// <summary>
        /// URL of a platform web service, read from the host's appSettings under the service's name
        /// (e.g. ALDAMWS); when the host names none, a local in-process address.
        /// </summary>
        public string GetWebServiceURL(string ServiceName)
        {
            string str_Url = ConfigurationManager.AppSettings[ServiceName];
            if (string.IsNullOrEmpty(str_Url))
                str_Url = "inproc://localhost/" + ServiceName;
            return str_Url;
        }

        /// <summary>Path of a configuration file of this facade's tenant.</summary>
        public string GetConfigurationXMLPath(string SolutionName, string WidgetName, string ConfigName)
        {
            return ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, ConfigName);
        }
    }
}
