// Stand-in for the platform's FileTransfer facade: copies files from the store's file area into a folder the
// caller names, and hands a job folder to the cataloger's mount point (the cataloger itself is a plain
// stand-in that only takes the folder).
using System.IO;
using System.Text;
using System.Xml;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>File copies between the store, the download area and job folders.</summary>
    public class FileTransfer : BaseFacade
    {
        /// <summary>Folder the next GetFile copies into.</summary>
        public string GetFilePath;
        /// <summary>Name the next GetFile gives the copy; the source's name when empty.</summary>
        public string DownloadFileName;
        /// <summary>Whether the file comes from the media server; kept, the copy is the same.</summary>
        public bool UseMediaServer;

        /// <summary>Creates the facade for one session.</summary>
        public FileTransfer(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Copies the file named by the first SOURCEPATH (or PATH) of the XML into GetFilePath under DownloadFileName,
        /// and answers with FILE/DESTINATIONPATH, the folder the copy went into (callers add the file name). Null on
        /// success, else error XML.
        /// </summary>
        public string GetFile(ref string FileXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(FileXml);
            XmlNode obj_Source = obj_Doc.SelectSingleNode("descendant::SOURCEPATH") ?? obj_Doc.SelectSingleNode("descendant::PATH");
            if (obj_Source == null || !File.Exists(obj_Source.InnerText))
                return ALSolutionCommon.PrepareErrorXML("FILENOTFOUND", obj_Source == null ? "No source path given." : "File not found: " + obj_Source.InnerText);
            string str_Folder = (GetFilePath ?? "").Replace('\\', '/');
            if (str_Folder.Length > 0 && !str_Folder.EndsWith("/"))
                str_Folder += "/";
            Directory.CreateDirectory(str_Folder.Length > 0 ? str_Folder : ".");
            string str_Target = str_Folder + (string.IsNullOrEmpty(DownloadFileName) ? Path.GetFileName(obj_Source.InnerText) : DownloadFileName);
            File.Copy(obj_Source.InnerText, str_Target, true);
            StringBuilder sb_Out = new StringBuilder("<FILE>");
            sb_Out.AppendFormat("<SOURCEPATH>{0}</SOURCEPATH>", System.Security.SecurityElement.Escape(obj_Source.InnerText));
            sb_Out.AppendFormat("<DESTINATIONPATH>{0}</DESTINATIONPATH>", System.Security.SecurityElement.Escape(Path.GetDirectoryName(str_Target)));
            sb_Out.Append("</FILE>");
            FileXml = sb_Out.ToString();
            return null;
        }

        /// <summary>
        /// Hands a job folder to the cataloger: moves each FOLDER/@Name of the folder-hierarchy XML from the session's
        /// temp folder to the mount point. Null on success, else error XML.
        /// </summary>
        public string MoveJob(ref string FolderHierarchyXml, string MountPoint, string UserName)
        {
            throw new System.NotImplementedException();
        }
    }
}
