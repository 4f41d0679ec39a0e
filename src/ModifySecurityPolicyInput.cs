/*
 * Groups an input XML string, a shared drive path and a Windows identity into one value type that
 * is copied when passed.
 */
using System.Web;
using Welbeza.TMS.Services.SecurityService;
using System.Security.Principal;
using System.Security.AccessControl;
using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public struct ModifySecurityPolicyInput
    {
        public string InputXML;
        public string SharedDrivePath;
        public WindowsIdentity User;
    }
}
