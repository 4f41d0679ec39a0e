// Stand-in for the platform's user-management facade (UserFacade): a user's details from the in-process store.
namespace Welbeza.Solutions.Facade.UGMFacade
{
    /// <summary>User look-ups.</summary>
    public class UserFacade : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public UserFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string GetUser(ulong UserID, string InputXml, string OutputSpecXml, ref string UserDetailsXml)
        {
            throw new System.NotImplementedException();
        }
    }
}
