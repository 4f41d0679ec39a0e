/*
 * Sends security-policy delete, create and update requests to the DAM web service. Delete and
 * create run on the caller's thread and return the service reply or error XML.
 * ManageSecurityPolicy hands updates to a new thread, which writes its outcome to a status file in
 * the session's temp folder instead of returning it. The proxy and URL fields are overwritten by
 * every call, including the one on the update thread.
 */
using System;
using System.Threading;
using System.Security.Principal;
using System.Configuration;
using System.IO;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class SecurityPolicy : DamFacadeBase
    {
        public SecurityPolicy(string SessionID, string UserID, string TenantName, string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Reassigned by each method before use, including on the update thread.
        /// </summary>
        Welbeza.WebServices.ALDAMWS.ALDAMWS objDAMWS;
        private string WebServiceUrl = "";
        public string DeleteSecurityPolicy(string InputXML)
        {
            string sRetValue = "";
            try
            {
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    objDAMWS = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAMWS.Url = WebServiceUrl;
                    objDAMWS.ALServiceHeaderValue = this.GetRequestHeader();
                    objDAMWS.Timeout = this.GetWebServiceTimeout();
                    
                    // Returns the service reply as it is, or error XML on a missing URL or an
                    // exception.
                    sRetValue = objDAMWS.DeleteSecurityPolicy(InputXML);
                }
                else
                {
                    sRetValue = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception xp)
            {
                sRetValue = ALSolutionCommon.PrepareErrorXML(xp.Message);
                return sRetValue;
            }
            return sRetValue;
        }
        /// <summary>
        /// CREATESP returns the create result. MODIFYSP starts the update thread and returns null
        /// at once, so its result has to be read from DAM_UpdateSPStatus.xml. Any other
        /// OperationType returns null.
        /// </summary>
        public string ManageSecurityPolicy(string InputXML, string OperationType)
        {
            ParameterizedThreadStart worker = null;
            Thread WorkingThread = null;
            string sRetValue = null;
            string SharedDrivePath = null;
            try
            {
                switch (OperationType)
                {
                    case "CREATESP"://Create SP
                        sRetValue = CreateSecurityPolicy(InputXML);
                        break;
                    case "MODIFYSP"://Modify SP
                        SharedDrivePath = ALSolutionCommon.GetTempPath(this.SessionID);
                        ModifySecurityPolicyInput ObjModifySecurityPolicyInput = new ModifySecurityPolicyInput();
                        ObjModifySecurityPolicyInput.InputXML = InputXML;
                        ObjModifySecurityPolicyInput.SharedDrivePath = SharedDrivePath;
                        // The caller's Windows identity is captured here and passed along, so the
                        // worker thread can impersonate it.
                        ObjModifySecurityPolicyInput.User = WindowsIdentity.GetCurrent();
                        worker = new ParameterizedThreadStart(UpdateSecurityPolicy);
                        WorkingThread = new Thread(worker);
                        WorkingThread.Start(ObjModifySecurityPolicyInput);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                sRetValue = ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return sRetValue;
        }
        private void UpdateSecurityPolicy(object ObjModifySecurityPolicyInput)
        {
            ModifySecurityPolicyInput ObjInput;
            string StatusFilePath = null;
            string InputXML = null;
            string sRetValue = null;
            string SharedDrivePath = null;
            WindowsIdentity impersonatedUser = null;
            bool IsImpersonated = false;
            WindowsImpersonationContext impersonateContext = null;
            try
            {

                ObjInput = (ModifySecurityPolicyInput)ObjModifySecurityPolicyInput;
                // Built by plain concatenation, so the temp path must end with a separator.
                StatusFilePath = ObjInput.SharedDrivePath + "DAM_UpdateSPStatus.xml";
                InputXML = ObjInput.InputXML;

                //Start Impersonating user
                SharedDrivePath = ConfigurationManager.AppSettings["SHAREDDRIVEROOT"];
                // SHAREDDRIVEROOT is only checked for being set. When it is, the captured identity
                // is impersonated for the service call and for writing the status file.
                if (!string.IsNullOrEmpty(SharedDrivePath))
                {
                    impersonatedUser = ObjInput.User;
                    impersonateContext = impersonatedUser.Impersonate();
                    IsImpersonated = true;
                }
                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    objDAMWS = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAMWS.Url = WebServiceUrl;
                    objDAMWS.Timeout = this.GetWebServiceTimeout();
                    objDAMWS.ALServiceHeaderValue = this.GetRequestHeader();

                    sRetValue = objDAMWS.UpdateSecurityPolicy(InputXML);
                }
                else
                {
                    sRetValue = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
                // An empty service reply is written as SUCCESS, so a reader of the status file
                // sees an explicit success marker.
                if (string.IsNullOrEmpty(sRetValue))
                    sRetValue = "SUCCESS";
                File.WriteAllText(StatusFilePath, sRetValue);
                if (IsImpersonated)
                    impersonateContext.Undo();
            }
            catch (Exception ex)
            {
                // The error XML goes to the status file, unless writing that file is what failed.
                sRetValue = ALSolutionCommon.PrepareErrorXML(ex.Message);
                try
                {
                    File.WriteAllText(StatusFilePath, sRetValue);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Creates the policy through the service and returns its reply, or error XML when the URL
        /// is missing or an exception occurs.
        /// </summary>
        private string CreateSecurityPolicy(string InputXML)
        {
            string sRetValue = null;
            try
            {


                WebServiceUrl = GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    objDAMWS = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                    objDAMWS.Url = WebServiceUrl;
                    objDAMWS.Timeout = this.GetWebServiceTimeout();
                    objDAMWS.ALServiceHeaderValue = this.GetRequestHeader();

                    sRetValue = objDAMWS.CreateSecurityPolicy(ref InputXML);
                }
                else
                {
                    sRetValue = ALSolutionCommon.PrepareErrorXML("DAMWebservice not available.");
                }
            }
            catch (Exception ex)
            {
                sRetValue = ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return sRetValue;
        }

    }
}
