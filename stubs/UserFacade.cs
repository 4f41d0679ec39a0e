// Stand-in for the platform's user-management facade (UserFacade): a user's details from the in-process store.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.UGMFacade
{
    /// <summary>User look-ups.</summary>
    public class UserFacade : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public UserFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// The details of a USER of the store as USERCOLLECTION/USER with its fields. When the output
        /// specification names the GROUP_MEMBERUSER association, the user's groups (one per comma-separated
        /// entry of its ROLES) follow as GROUP_MEMBERUSER/GROUP/GROUPNAME. Null on success, else error XML.
        /// </summary>
        public string GetUser(ulong UserID, string InputXml, string OutputSpecXml, ref string UserDetailsXml)
        {
            Dictionary<string, string> dic_User = DamStore.Instance.Get("USER", UserID);
            if (dic_User == null)
                return ALSolutionCommon.PrepareErrorXML("USER_NOTFOUND", "User " + UserID + " does not exist.");
            StringBuilder sb_User = new StringBuilder("<USERCOLLECTION><USER>");
            foreach (KeyValuePair<string, string> obj_Field in dic_User)
                sb_User.AppendFormat("<{0}>{1}</{0}>", obj_Field.Key, SecurityElement.Escape(obj_Field.Value ?? ""));
            XmlDocument obj_Spec = new XmlDocument();
            if (!string.IsNullOrEmpty(OutputSpecXml))
                obj_Spec.LoadXml(OutputSpecXml);
            if (obj_Spec.SelectSingleNode("//GROUP_MEMBERUSER") != null)
            {
                string str_Roles;
                sb_User.Append("<GROUP_MEMBERUSER>");
                if (dic_User.TryGetValue("ROLES", out str_Roles))
                    foreach (string str_Role in str_Roles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        sb_User.AppendFormat("<GROUP><GROUPNAME>{0}</GROUPNAME></GROUP>", SecurityElement.Escape(str_Role.Trim()));
                sb_User.Append("</GROUP_MEMBERUSER>");
            }
            sb_User.Append("</USER></USERCOLLECTION>");
            UserDetailsXml = sb_User.ToString();
            return null;
        }
    }
}
