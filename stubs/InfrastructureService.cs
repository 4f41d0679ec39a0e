// Stand-in for the platform's infrastructure SOAP service proxy (ALInfrastructureWS): answers whether a service
// runs on this machine; nothing goes over a network.
namespace Welbeza.WebServices.ALInfrastructureWS
{
    /// <summary>Session header of the infrastructure service.</summary>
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

    /// <summary>Infrastructure service proxy.</summary>
    public class InfrastructureService
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }
        /// <summary>The caller's session header.</summary>
        public ALServiceHeader ALServiceHeaderValue { get; set; }

        /// <summary>Whether a process of this name runs on this machine.</summary>
        public bool IsServiceRunning(string ServiceName)
        {
            return Welbeza.ALCommon.IsServiceRunning(ServiceName);
        }
    }
}
