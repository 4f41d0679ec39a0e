// Stand-in for the platform's audit service client: records each audit stamp in the in-process store.
using System;
using System.Collections.Generic;
using Welbeza.WebServices;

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
        private string str_TenantName, str_SolutionName;

        /// <summary>Creates the client for one session.</summary>
        public ALAuditClass(ulong SessionID, ulong UserID, string TenantName, string Language, string SolutionName)
        {
            ul_SessionID = SessionID;
            ul_UserID = UserID;
            str_TenantName = TenantName;
            str_SolutionName = SolutionName;
        }

        /// <summary>
        /// Records one audit stamp (an AUDIT of the store) of an operation on an object: the service and method called,
        /// the object, the outcome, the error and its source, the XML sent, the module, the caller's session and user
        /// and the time. Null on success, else error XML (an object without id cannot be stamped).
        /// </summary>
        public string StampAudit(string WebServiceName, string MethodName, string TargetObject, ulong ObjectID, string ObjectName, Status StatusValue, string ErrorXml, SourceOfError Source, bool Flag, string SourceXml, string ModuleName)
        {
            if (ObjectID == 0)
                return ALSolutionCommon.PrepareErrorXML("AUDIT_NOOBJECT", "No object id to stamp for " + ObjectName + ".");
            DamStore.Instance.Create("AUDIT", new Dictionary<string, string>
            {
                { "WEBSERVICENAME", WebServiceName ?? "" }, { "METHODNAME", MethodName ?? "" }, { "TARGETOBJECT", TargetObject ?? "" },
                { "OBJECTID", ObjectID.ToString() }, { "OBJECTNAME", ObjectName ?? "" }, { "STATUS", StatusValue.ToString() },
                { "ERRORXML", ErrorXml ?? "" }, { "SOURCEOFERROR", StatusValue == Status.FAILED ? Source.ToString() : "" },
                { "SOURCEXML", SourceXml ?? "" }, { "MODULENAME", ModuleName ?? "" }, { "SESSIONID", ul_SessionID.ToString() },
                { "USERID", ul_UserID.ToString() }, { "TENANTNAME", str_TenantName ?? "" }, { "SOLUTIONNAME", str_SolutionName ?? "" },
                { "STAMPEDON", DateTime.Now.ToString("s") }
            });
            return null;
        }
    }
}
