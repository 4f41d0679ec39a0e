// Stand-in for the platform's type-management facade (TMFacade): the schema of the facets associated with an entity,
// from the FACETTYPE definitions of the in-process store's seed data.
using System;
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
        /// The facet types associated with an object (e.g. ENTITY DIGITALASSET, schema type FACET): the store's FACETTYPE
        /// entries whose OBJECTNAME is the object, as TYPEINFOCOLLECTION/TYPE[@RelationshipName]/{TYPENAME, PRIMARYKEY}.
        /// Null on success, else error XML (only FACET schemas are known).
        /// </summary>
        public string GetAssociatedSchemaByName(string ObjectType, string ObjectName, string SchemaType, string Direction, ref string OutputXml)
        {
            if (!string.Equals(SchemaType, "FACET", StringComparison.OrdinalIgnoreCase))
                return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("TM_UNKNOWNSCHEMATYPE", "No schema of type " + SchemaType + ".");
            DamStore obj_Store = DamStore.Instance;
            StringBuilder sb_Out = new StringBuilder("<TYPEINFOCOLLECTION>");
            foreach (ulong ul_Type in obj_Store.Find("FACETTYPE", f => f.ContainsKey("OBJECTNAME") && string.Equals(f["OBJECTNAME"], ObjectName, StringComparison.OrdinalIgnoreCase)))
            {
                var dic_Type = obj_Store.Get("FACETTYPE", ul_Type);
                sb_Out.AppendFormat("<TYPE RelationshipName=\"{0}\"><TYPENAME>{1}</TYPENAME><PRIMARYKEY>{2}</PRIMARYKEY></TYPE>",
                    SecurityElement.Escape(dic_Type["RELATIONSHIPNAME"]), SecurityElement.Escape(dic_Type["TYPENAME"]), SecurityElement.Escape(dic_Type["PRIMARYKEY"]));
            }
            sb_Out.Append("</TYPEINFOCOLLECTION>");
            OutputXml = sb_Out.ToString();
            return null;
        }
    }
}
