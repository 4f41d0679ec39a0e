// Stand-in for the platform's FileTransfer facade: copies files from the store's file area into a folder the
// caller names, and hands a job folder to the cataloger's mount point (the cataloger itself is a plain
// stand-in that takes the folder and records its catalog job in the store).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using Welbeza.WebServices;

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
            sb_Out.AppendFormat("<SOURCEPATH>{0}</SOURCEPATH>", SecurityElement.Escape(obj_Source.InnerText));
            sb_Out.AppendFormat("<DESTINATIONPATH>{0}</DESTINATIONPATH>", SecurityElement.Escape(Path.GetDirectoryName(str_Target)));
            sb_Out.Append("</FILE>");
            FileXml = sb_Out.ToString();
            return null;
        }

        /// <summary>
        /// Hands job folders to the cataloger: moves each FOLDER/@Name of the folder-hierarchy XML from the session's
        /// temp folder ({temp}/{UserID}/TmpJobs/{Name}) into the mount point (a relative mount point lies under the
        /// installation folder). The stand-in cataloger takes the folder there: its file watcher notes it (a
        /// FILENOTIFICATIONJOB of the store) and queues a CATALOGJOB (STATUS Queued) for the user. The XML comes back
        /// with each FOLDER's CatalogJobID and Path and its FILE paths at the new place. Null on success, else error XML.
        /// </summary>
        public string MoveJob(ref string FolderHierarchyXml, string MountPoint, string UserName)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(FolderHierarchyXml);
            XmlNodeList lst_Folders = obj_Doc.SelectNodes("FOLDERCOLLECTION/FOLDER");
            if (lst_Folders.Count == 0)
                return ALSolutionCommon.PrepareErrorXML("MOVEJOB_NOFOLDER", "No job folder given.");
            string str_Mount = MountPoint.Replace('\\', '/');
            if (!Path.IsPathRooted(str_Mount))
                str_Mount = ALSolutionCommon.GetInstallationDir() + str_Mount;
            if (!str_Mount.EndsWith("/"))
                str_Mount += "/";
            string str_TmpJobs = Path.GetFullPath(ALSolutionCommon.GetTempPath(SessionID) + UserID + "/TmpJobs");
            foreach (XmlElement obj_Folder in lst_Folders)
            {
                string str_Name = obj_Folder.GetAttribute("Name");
                string str_Source = Path.GetFullPath(str_TmpJobs + "/" + str_Name);
                if (str_Name.Length == 0 || Path.GetDirectoryName(str_Source) != str_TmpJobs || !Directory.Exists(str_Source))
                    return ALSolutionCommon.PrepareErrorXML("MOVEJOB_FOLDERNOTFOUND", "No job folder " + str_Name + ".");
                string str_Target = str_Mount + str_Name;
                Directory.CreateDirectory(str_Mount);
                if (Directory.Exists(str_Target))
                    return ALSolutionCommon.PrepareErrorXML("MOVEJOB_FOLDEREXISTS", "The mount point already holds " + str_Name + ".");
                Directory.Move(str_Source, str_Target);
                foreach (XmlNode obj_File in obj_Folder.SelectNodes("descendant::FILE"))
                {
                    string str_File = obj_File.InnerText.Replace('\\', '/');
                    int i_At = str_File.IndexOf("/TmpJobs/" + str_Name + "/");
                    if (i_At >= 0)
                        obj_File.InnerText = str_Target + str_File.Substring(i_At + 9 + str_Name.Length);
                }
                DamStore obj_Store = DamStore.Instance;
                obj_Store.Create("FILENOTIFICATIONJOB", new Dictionary<string, string>
                {
                    { "FOLDERNAME", str_Name }, { "FOLDERPATH", str_Target }, { "USERNAME", UserName ?? "" }, { "NOTIFIEDON", DateTime.Now.ToString("s") }
                });
                ulong ul_Job = obj_Store.Create("CATALOGJOB", new Dictionary<string, string>
                {
                    { "JOBNAME", str_Name }, { "JOBPATH", str_Target }, { "STATUS", "Queued" }, { "USERNAME", UserName ?? "" },
                    { "SUBMITTEDBY", UserID ?? "" }, { "SUBMISSIONTIME", DateTime.Now.ToString("s") }
                });
                obj_Folder.SetAttribute("CatalogJobID", ul_Job.ToString());
                obj_Folder.SetAttribute("Path", str_Target);
            }
            FolderHierarchyXml = obj_Doc.OuterXml;
            return null;
        }
    }
}
