// Stand-in for the platform's type-management facade (TMFacade): the schema of the facets associated with an entity.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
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
        /// the given way (ASSOCIATIONTYPE = SchemaType, e.g. FACET), as &lt;TYPEINFOCOLLECTION&gt;&lt;TYPE Name
        /// RelationshipName&gt;&lt;TYPENAME/&gt;&lt;PRIMARYKEY/&gt; (the field with ISPRIMARYKEY TRUE)&lt;FIELDCOLLECTION&gt;
        /// &lt;FIELD&gt;FIELDNAME, ISPRIMARYKEY, DISPLAYNAME...&lt;/TYPE&gt;...&lt;/TYPEINFOCOLLECTION&gt;. ObjectType and
        /// Direction are kept; the look-up is the same. Null on success, else error XML.
        /// </summary>
        public string GetAssociatedSchemaByName(string ObjectType, string ObjectName, string SchemaType, string Direction, ref string OutputXml)
        {
            DamStore obj_Store = DamStore.Instance;
            StringBuilder sb_Schema = new StringBuilder("<TYPEINFOCOLLECTION>");
            foreach (ulong ul_Type in obj_Store.Find("SCHEMATYPE", "ASSOCIATEDWITH", ObjectName))
            {
                Dictionary<string, string> dic_Type = obj_Store.Get("SCHEMATYPE", ul_Type);
                if (!Is(dic_Type, "ASSOCIATIONTYPE", SchemaType))
                    continue;
                string str_Value, str_Name = dic_Type.TryGetValue("NAME", out str_Value) ? str_Value : "";
                string str_Fields = dic_Type.TryGetValue("FIELDCOLLECTION", out str_Value) ? str_Value : "";
                XmlDocument obj_Fields = new XmlDocument();
                obj_Fields.LoadXml("<FIELDCOLLECTION>" + str_Fields + "</FIELDCOLLECTION>");
                XmlNode obj_Key = obj_Fields.SelectSingleNode("FIELDCOLLECTION/FIELD[translate(ISPRIMARYKEY,'true','TRUE')='TRUE']/FIELDNAME");
                sb_Schema.AppendFormat("<TYPE Name=\"{0}\" RelationshipName=\"{1}\"><TYPENAME>{0}</TYPENAME><PRIMARYKEY>{2}</PRIMARYKEY><FIELDCOLLECTION>{3}</FIELDCOLLECTION></TYPE>",
                    SecurityElement.Escape(str_Name), SecurityElement.Escape(dic_Type.TryGetValue("RELATIONSHIPNAME", out str_Value) ? str_Value : ""),
                    obj_Key == null ? "" : SecurityElement.Escape(obj_Key.InnerText), str_Fields);
            }
            OutputXml = sb_Schema.Append("</TYPEINFOCOLLECTION>").ToString();
            return null;
        }

        private static bool Is(Dictionary<string, string> dic_Fields, string str_Field, string str_Value)
        {
            string str_Found;
            return dic_Fields.TryGetValue(str_Field, out str_Found) && string.Equals(str_Found, str_Value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
