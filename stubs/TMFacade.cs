// Stand-in for the platform's type-management facade (TMFacade): the schema of the facets associated with an entity.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.TMSFacade
{
    /// <summary>Type-management look-ups.</summary>
    public class TMFacade : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public TMFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// The types of the store's SCHEMATYPE entries associated with the object (ASSOCIATEDWITH = ObjectName) in
        /// the given way (ASSOCIATIONTYPE = SchemaType, e.g. FACET), as
        /// &lt;SCHEMA&gt;&lt;TYPE Name RelationshipName&gt;&lt;FIELDCOLLECTION&gt;&lt;FIELD&gt;FIELDNAME, ISPRIMARYKEY,
        /// DISPLAYNAME...&lt;/TYPE&gt;...&lt;/SCHEMA&gt;. ObjectType and Direction are kept; the look-up is the same.
        /// Null on success, else error XML.
        /// </summary>
        public string GetAssociatedSchemaByName(string ObjectType, string ObjectName, string SchemaType, string Direction, ref string OutputXml)
        {
            DamStore obj_Store = DamStore.Instance;
            StringBuilder sb_Schema = new StringBuilder("<SCHEMA>");
            foreach (ulong ul_Type in obj_Store.Find("SCHEMATYPE", t => Is(t, "ASSOCIATEDWITH", ObjectName) && Is(t, "ASSOCIATIONTYPE", SchemaType)))
            {
                Dictionary<string, string> dic_Type = obj_Store.Get("SCHEMATYPE", ul_Type);
                string str_Value;
                sb_Schema.AppendFormat("<TYPE Name=\"{0}\" RelationshipName=\"{1}\"><FIELDCOLLECTION>{2}</FIELDCOLLECTION></TYPE>",
                    SecurityElement.Escape(dic_Type.TryGetValue("NAME", out str_Value) ? str_Value : ""),
                    SecurityElement.Escape(dic_Type.TryGetValue("RELATIONSHIPNAME", out str_Value) ? str_Value : ""),
                    dic_Type.TryGetValue("FIELDCOLLECTION", out str_Value) ? str_Value : "");
            }
            OutputXml = sb_Schema.Append("</SCHEMA>").ToString();
            return null;
        }

        private static bool Is(Dictionary<string, string> dic_Fields, string str_Field, string str_Value)
        {
            string str_Found;
            return dic_Fields.TryGetValue(str_Field, out str_Found) && string.Equals(str_Found, str_Value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
