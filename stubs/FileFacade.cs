// Stand-in for the platform's FileFacade: resolves the files of DAM objects in the in-process store's file area.
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>File look-ups for DAM objects.</summary>
    public class FileFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public FileFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Fills each FILESYSTEM/FILE of the XML (by its OBJECTID) with PATH, NAME and ONMEDIASERVER from the store.
        /// Null on success, else error XML.
        /// </summary>
        public string GetFile(ref string FileSystemXml)
        {
            return DamStore.Instance.ResolveFiles(ref FileSystemXml);
        }
    }
}
