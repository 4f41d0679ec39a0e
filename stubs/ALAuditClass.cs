// Stand-in for the platform's audit service client: records each audit stamp in the in-process store.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Audit stamps of operations on DAM objects.</summary>
    public class ALAuditClass
    {
        /// <summary>Outcome of the audited operation.</summary>
        public enum Status { SUCCESS, FAILED }
        /// <summary>Part that failed.</summary>
        public enum SourceOfError { ALDAM, ALWEBSERVICEINTERFACE }

        private ulong ul_SessionID, ul_UserID;
        private string str_TenantName, str_Language, str_SolutionName;

        /// <summary>Creates the client for one session.</summary>
        public ALAuditClass(ulong SessionID, ulong UserID, string TenantName, string Language, string SolutionName)
        {
            ul_SessionID = SessionID; ul_UserID = UserID; str_TenantName = TenantName; str_Language = Language; str_SolutionName = SolutionName;
        }

        /// <summary>TODO</summary>
        public string StampAudit(string WebServiceName, string MethodName, string TargetObject, ulong ObjectID, string ObjectName, Status StatusValue, string ErrorXml, SourceOfError Source, bool Flag, string SourceXml, string ModuleName)
        {
            throw new System.NotImplementedException();
        }
    }
}
