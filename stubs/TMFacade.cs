// Stand-in for the platform's type-management facade (TMFacade): the schema of the facets associated with an entity.
namespace Welbeza.Solutions.Facade.TMSFacade
{
    /// <summary>Type-management look-ups.</summary>
    public class TMFacade : Welbeza.Solutions.Facade.CommonFacade.BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public TMFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string GetAssociatedSchemaByName(string ObjectType, string ObjectName, string SchemaType, string Direction, ref string OutputXml)
        {
            throw new System.NotImplementedException();
        }
    }
}
