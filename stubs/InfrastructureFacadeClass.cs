// Stand-in for the platform's infrastructure facade: tenant settings from the in-process store's seed data.
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.InfrastructureFacade
{
    /// <summary>Infrastructure look-ups.</summary>
    public class InfrastructureFacadeClass : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public InfrastructureFacadeClass(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// The value of a tenant setting (a TENANTSETTING of the store, found by its NAME, e.g. CATALOGER/MOUNTPOINT);
        /// empty when the tenant has no such setting. Null on success.
        /// </summary>
        public string GetTenantSetting(string SettingPath, ref string Value)
        {
            DamStore obj_Store = DamStore.Instance;
            ulong ul_Setting = DamStore.FirstOf(obj_Store.Find("TENANTSETTING", "NAME", SettingPath));
            Value = ul_Setting == 0 ? "" : obj_Store.Get("TENANTSETTING", ul_Setting)["VALUE"];
            return null;
        }
    }
}
