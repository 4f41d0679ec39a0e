// Stand-in for the platform's user and group management SOAP service proxy (ALUGMWS): updates users in the
// in-process DAM store; nothing goes over a network.
using System.Collections.Generic;
using System.Xml;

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

        /// <summary>
        /// Updates a user from a UserDetails (or USER) element: the user its USERID child names, else the caller.
        /// A DAMPERSONALIZATION child sets the fields (e.g. CONFIGURATIONXML) of the user's personalisation,
        /// related as USER_DAMPERSONALISATION and created on first use; every other child sets a USER field.
        /// Null on success, else error XML.
        /// </summary>
        public string updateUser(ref string InputXml)
        {
            DamStore obj_Store = DamStore.Instance;
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            ulong ul_User = ALServiceHeaderValue == null ? 0 : ALServiceHeaderValue.UserID;
            XmlNode obj_UserID = obj_Doc.DocumentElement.SelectSingleNode("USERID");
            if (obj_UserID != null && !ulong.TryParse(obj_UserID.InnerText.Trim(), out ul_User))
                ul_User = 0;
            if (obj_Store.Get("USER", ul_User) == null)
                return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("USER_NOTFOUND", "User " + ul_User + " does not exist.");
            Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Doc.DocumentElement);
            dic_Fields.Remove("USERID");
            dic_Fields.Remove("DAMPERSONALIZATION");
            obj_Store.Update("USER", ul_User, dic_Fields);
            XmlNode obj_Personalization = obj_Doc.DocumentElement.SelectSingleNode("DAMPERSONALIZATION");
            if (obj_Personalization != null)
            {
                ulong ul_Personalization = DamStore.FirstOf(obj_Store.Children("USER_DAMPERSONALISATION", ul_User));
                if (ul_Personalization == 0)
                {
                    ul_Personalization = obj_Store.Create("DAMPERSONALIZATION", new Dictionary<string, string>());
                    obj_Store.Relate("USER_DAMPERSONALISATION", "USER", ul_User, "DAMPERSONALIZATION", ul_Personalization);
                }
                obj_Store.Update("DAMPERSONALIZATION", ul_Personalization, DamStore.FieldsOf(obj_Personalization));
            }
            return null;
        }
    }
}
