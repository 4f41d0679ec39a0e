// Stand-in for the platform's user and group management SOAP service proxy (ALUGMWS): updates users in the
// in-process DAM store; nothing goes over a network.
namespace Welbeza.WebServices.ALUserGroupManagementWS
{
    /// <summary>Session header of the user-management service.</summary>
    public class ALServiceHeader
    {
        /// <summary>Numeric session id.</summary>
        public ulong SessionID { get; set; }
        /// <summary>Numeric user id.</summary>
        public ulong UserID { get; set; }
        /// <summary>Caller's language.</summary>
        public string Language { get; set; }
        /// <summary>Caller's tenant.</summary>
        public string TenantName { get; set; }
    }

    /// <summary>User-management service proxy.</summary>
    public class ALUGMWS
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }
        /// <summary>The caller's session header.</summary>
        public ALServiceHeader ALServiceHeaderValue { get; set; }

        /// <summary>TODO</summary>
        public string updateUser(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }
    }
}
