// Stand-in for the platform's infrastructure facade: tenant settings from the in-process store's seed data.
namespace Welbeza.Solutions.Facade.InfrastructureFacade
{
    /// <summary>Infrastructure look-ups.</summary>
    public class InfrastructureFacadeClass : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public InfrastructureFacadeClass(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string GetTenantSetting(string SettingPath, ref string Value)
        {
            throw new System.NotImplementedException();
        }
    }
}
