/*
 * Exercises the DAM facade classes end to end: uploading and cataloging files, the cataloger
 * registry check, copy (checkout) jobs, cancelling and deleting jobs, and publishing to a
 * configured web service. Helpers first create a section and assets through the facades. Each
 * helper reads the new ids back from the XML that the facade rewrites through its ref argument.
 * Work that runs in the background is awaited by polling, up to 100 times at 100 ms each (about
 * ten seconds). Outcomes are checked against files on disk and against records in the shared
 * DamStore.Instance. Each test uses its own session string, such as "3201", so the data of one
 * test stays apart from another.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.WebServices;
using Xunit;

namespace DAMFacade.Tests
{
    /// <summary>Check-in and cataloging, DAM checkout jobs, cancelling and deleting jobs, publishing (jobs 32-37).</summary>
    public class JobsTests
    {
        /// <summary>
        /// User, tenant and language passed to every facade constructor alongside the per-test
        /// session string.
        /// </summary>
        private const string UserID = "1", Tenant = "T", Language = "en-US";

        /// <summary>
        /// Appends the first 10 hex digits of a new GUID (format "N" has 32 digits and no hyphens),
        /// so names stay distinct across tests and runs that share one store; "CheckIn" becomes
        /// something like "CheckIn3f2a9c01bd".
        /// </summary>
        private static string Unique(string str_Prefix)
        {
            return str_Prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static string CreateSection(string str_Session, string str_Name)
        {
            // ManageSection with "CREATE" rewrites this XML through the ref argument, adding the
            // new SECTIONID that the last line reads back.
            string str_Section = "<SECTION><NAME>" + str_Name + "</NAME></SECTION>";
            // A null or empty return is the facade's success result; anything else is an error
            // text and fails the test.
            Assert.True(string.IsNullOrEmpty(new DAM_SectionFacad(str_Session, UserID, Tenant, Language).ManageSection(ref str_Section, "CREATE")));
            return new XmlDocument { InnerXml = str_Section }.SelectSingleNode("//SECTIONID").InnerText;
        }

        private static string CreateAsset(string str_Session, string str_SectionID, string str_Name)
        {
            // The temp source file keeps the asset name's extension ("report.txt" gives ".txt"),
            // so the stored file has the same type as the asset name.
            string str_File = Path.Combine(Path.GetTempPath(), Unique("src") + Path.GetExtension(str_Name));
            File.WriteAllText(str_File, "content of " + str_Name);
            string str_Asset = string.Format("<DIGITALASSET><NAME>{0}</NAME><DESCRIPTION>about {0}</DESCRIPTION><SECTIONID>{1}</SECTIONID><FILEPATH>{2}</FILEPATH></DIGITALASSET>", str_Name, str_SectionID, str_File);
            // Success is a null or empty return; the ref XML comes back holding the new
            // DIGITALASSETID.
            Assert.True(string.IsNullOrEmpty(new AssetWidget(str_Session, UserID, Tenant, Language).CreateDigitalAsset(false, ref str_Asset)));
            return new XmlDocument { InnerXml = str_Asset }.SelectSingleNode("//DIGITALASSETID").InnerText;
        }

        /// <summary>Checks one uploaded file into a section and hands the job to the cataloger; the folder XML after MoveJob.</summary>
        private static XmlDocument CheckIn(string str_Session, string str_SectionID, string str_FileName)
        {
            // Stands in for a file the web upload already saved on the server; SavedFilePath
            // points at it, while the File element's text is the client-side path, whose file name
            // becomes the asset name.
            string str_Saved = Path.Combine(Path.GetTempPath(), Unique("upload"));
            File.WriteAllText(str_Saved, "uploaded " + str_FileName);
            string str_Upload = "<UploadedFiles SectionID='" + str_SectionID + "'><File RenditionType='Original' NTFSFolder='Originals' SavedFilePath='"
                + str_Saved + "'>C:\\Users\\me\\" + str_FileName + "</File></UploadedFiles>";
            DAM_CheckIn ObjCheckIn = new DAM_CheckIn(str_Session, UserID, Tenant, Language);
            string str_JobPath = null, str_Folders = null;
            // PrepareJob returns "" on success and fills the job path and the folders XML; the
            // facet XML supplies the TITLE that later appears in AssetInfo.
            Assert.Equal("", ObjCheckIn.PrepareJob("<FACETINFORMATION><TITLE>Title</TITLE></FACETINFORMATION>", new XPathDocument(new StringReader(str_Upload)).CreateNavigator(),
                ref str_JobPath, ref str_Folders, "", "", true, ""));
            // The job path is passed to MoveJob with forward slashes, the separator that the later
            // file reads also use.
            str_JobPath = str_JobPath.Replace('\\', '/');
            // MoveJob returns null on success and rewrites str_Folders into a FOLDERCOLLECTION
            // whose FOLDER carries the Path and the CatalogJobID that the tests read.
            Assert.Null(ObjCheckIn.MoveJob(str_JobPath, ref str_Folders));
            return new XmlDocument { InnerXml = str_Folders };
        }

        /// <summary>
        /// Keeps polling while the status is unset, "Released" or "In-Progress". It stops at any
        /// other status or after 100 rounds, whichever comes first. After that time the last status
        /// is returned even if it is still pending, so the caller's assert on the final status
        /// fails.
        /// </summary>
        private static string WaitForStatus(DAM_CheckoutProcessFacade ObjFacade, string str_JobID, ref string str_JobPath)
        {
            string str_Status = null;
            // The loop ends at the first status that is not one of the three waiting values, such
            // as "Done", "Error" or "Canceled".
            for (int i = 0; i < 100 && (str_Status == null || str_Status == "Released" || str_Status == "In-Progress"); i++)
            {
                Thread.Sleep(100);
                // GetDAMJobStatus must return null on every round; it also fills the job path that
                // the callers use afterwards.
                Assert.Null(ObjFacade.GetDAMJobStatus(str_JobID, ref str_Status, ref str_JobPath));
            }
            return str_Status;
        }

        /// <summary>
        /// Builds a one-asset copy job of the "DAMCopy" process that copies to str_Dest with
        /// overwriting on, and returns the id that CreateDAMJob hands back.
        /// </summary>
        private static string CreateCopyJob(DAM_CheckoutProcessFacade ObjFacade, string str_JobName, string str_AssetID, string str_RenditionID, string str_Dest)
        {
            string str_Processes = null, str_JobXml = null, str_JobID = null;
            Assert.True(string.IsNullOrEmpty(ObjFacade.GetDAMCheckoutProcesses("DAMCopy", ref str_Processes)));
            // SelectSingleNode takes the first DAMASSETPROCESS listed for "DAMCopy".
            string str_ProcessID = new XmlDocument { InnerXml = str_Processes }.SelectSingleNode("SEARCHOUTPUTXML/DAMASSETPROCESSCOLLECTION/DAMASSETPROCESS/DAMASSETPROCESSID").InnerText;
            string str_Input = string.Format("<BATCHDOWNLOAD><ASSET><DIGITALASSETID>{0}</DIGITALASSETID><NAME>report</NAME><ASSETRENDITIONID>{1}</ASSETRENDITIONID><RENDITIONTYPE>Original</RENDITIONTYPE><FILEFORMAT>TXT</FILEFORMAT></ASSET></BATCHDOWNLOAD>", str_AssetID, str_RenditionID);
            string str_Config = "<CONFIGURATION><DESTINATIONDIRECTORY>" + str_Dest + "</DESTINATIONDIRECTORY><FOLDERNAME/><OVERWRITEFILES>TRUE</OVERWRITEFILES></CONFIGURATION>";
            Assert.Null(ObjFacade.CreateDAMJob(str_JobName, str_ProcessID, str_Input, str_Config, ref str_JobXml, ref str_JobID));
            return str_JobID;
        }

        private static string OriginalRenditionID(string str_AssetID)
        {
            // Assert.Single fails the test unless the asset has exactly one current original
            // rendition; that rendition's id is what the copy job names.
            return Assert.Single(DamStore.Instance.Children("DIGITALASSET_CURRENTORIGINALRENDITION", ulong.Parse(str_AssetID))).ToString();
        }

        [Fact]
        public void CheckInBuildsTheJobFolderAndHandsItToTheCataloger()
        {
            string str_Section = Unique("CheckIn");
            XmlDocument obj_Folders = CheckIn("3201", CreateSection("3201", str_Section), "photo.jpg");
            XmlElement obj_Folder = (XmlElement)obj_Folders.SelectSingleNode("FOLDERCOLLECTION/FOLDER");
            string str_AtMount = obj_Folder.GetAttribute("Path");
            // The check-in folder under the cataloger mount point is named after the file's base
            // name followed by an underscore.
            Assert.Contains("/cataloger/mountpoint/photo_", str_AtMount);
            Assert.Equal("uploaded photo.jpg", File.ReadAllText(str_AtMount + "/Originals/photo.jpg"));
            XmlDocument obj_Info = new XmlDocument();
            obj_Info.Load(str_AtMount + "/AssetInfo");
            Assert.Equal(str_Section, obj_Info.SelectSingleNode("ASSETINFO/SECTION/@Path").Value);
            Assert.Equal("photo.jpg", obj_Info.SelectSingleNode("ASSETINFO/SECTION/DIGITALASSET/NAME").InnerText);
            Assert.Equal("Title", obj_Info.SelectSingleNode("ASSETINFO/SECTION/DIGITALASSET/TITLE").InnerText);
            // Once MoveJob has handed the folder over, its catalog job is on record with status
            // "Queued".
            Assert.Equal("Queued", DamStore.Instance.Get("CATALOGJOB", ulong.Parse(obj_Folder.GetAttribute("CatalogJobID")))["STATUS"]);
        }

        [Fact]
        public void CheckInRefusesARenditionFolderOutsideTheJobFolder()
        {
            // The rendition folder climbs two levels up with "..\..", and PrepareJob must answer
            // with an "Invalid rendition folder" message.
            string str_Upload = "<UploadedFiles SectionID='0'><File RenditionType='Original' NTFSFolder='..\\..\\outside' SavedFilePath='x'>a.jpg</File></UploadedFiles>";
            string str_JobPath = null, str_Folders = null;
            Assert.Contains("Invalid rendition folder", new DAM_CheckIn("3202", UserID, Tenant, Language).PrepareJob("", new XPathDocument(new StringReader(str_Upload)).CreateNavigator(),
                ref str_JobPath, ref str_Folders, "", "", true, "Some\\Path"));
        }

        [Fact]
        public void CatalogingInTheBackgroundSendsTheAssetsFilesAndMetadata()
        {
            string str_Section = Unique("Recatalog");
            string str_SectionID = CreateSection("3301", str_Section);
            string str_Ids = CreateAsset("3301", str_SectionID, "one.png") + "," + CreateAsset("3301", str_SectionID, "two.pdf");
            // CatalogDigitalAssets takes comma-separated ids and works in the background, so the
            // loop below waits for its output.
            new DAM_CheckIn("3301", UserID, Tenant, Language).CatalogDigitalAssets(str_Ids, str_SectionID, "");
            XmlDocument obj_Info = null;
            string str_JobPath = null;
            // Each round scans every CATALOGJOB record, because other tests add jobs to the same
            // store. A job counts only if its name starts with "CatalogJob_" and its AssetInfo
            // file holds this section's unique name in double quotes. The loop does not break, so
            // the last match of the round wins.
            for (int i = 0; i < 100 && obj_Info == null; i++)
            {
                Thread.Sleep(100);
                foreach (ulong ul_Job in DamStore.Instance.Find("CATALOGJOB", null, null))
                {
                    if (!DamStore.Instance.Get("CATALOGJOB", ul_Job)["JOBNAME"].StartsWith("CatalogJob_"))
                        continue;
                    string str_Path = DamStore.Instance.Get("CATALOGJOB", ul_Job)["JOBPATH"];
                    if (File.Exists(str_Path + "/AssetInfo") && File.ReadAllText(str_Path + "/AssetInfo").Contains("\"" + str_Section + "\""))
                    {
                        obj_Info = new XmlDocument();
                        obj_Info.Load(str_Path + "/AssetInfo");
                        str_JobPath = str_Path;
                    }
                }
            }
            Assert.NotNull(obj_Info);
            XmlNodeList lst_Names = obj_Info.SelectNodes("ASSETINFO/SECTION/DIGITALASSET/NAME");
            Assert.Equal(2, lst_Names.Count);
            Assert.Equal("one.png", lst_Names[0].InnerText);
            Assert.Equal("two.pdf", lst_Names[1].InnerText);
            Assert.Equal("about two.pdf", obj_Info.SelectSingleNode("ASSETINFO/SECTION/DIGITALASSET[NAME='two.pdf']/DESCRIPTION").InnerText);
            // DIGITALASSETCOUNT holds the number of assets written into the AssetInfo, here 2.
            Assert.Equal("2", obj_Info.SelectSingleNode("ASSETINFO/DIGITALASSETCOUNT").InnerText);
            Assert.Equal("content of one.png", File.ReadAllText(str_JobPath + "/Originals/one.png"));
            // The thumbnail of two.pdf is stored in Thumbnails with the asset name plus the
            // upper-case format as its extension.
            Assert.True(File.Exists(str_JobPath + "/Thumbnails/two.pdf.PDF"));

            // A session that saved no asset metadata still gets the AssetInfo of its originals.
            string str_Upload = "<UploadedFiles SectionID='" + str_SectionID + "'><File RenditionType='Original' NTFSFolder='Originals' DigitalAssetID='7' OriginalFileName='three.png' SavedFilePath='"
                + Path.GetTempFileName() + "'>three.png</File></UploadedFiles>";
            // A separate session, 3302, so no asset metadata saved by the earlier calls is present
            // for it.
            DAM_CheckIn ObjFresh = new DAM_CheckIn("3302", UserID, Tenant, Language);
            string str_FreshPath = null, str_Folders = null;
            XPathNavigator obj_Upload = new XPathDocument(new StringReader(str_Upload)).CreateNavigator();
            Assert.Equal("", ObjFresh.PrepareJob("", obj_Upload, ref str_FreshPath, ref str_Folders, "", "", false, ""));
            // PrepareBatchCatalogAssetInfo writes the AssetInfo into the job folder that
            // PrepareJob just made.
            Assert.Equal("", ObjFresh.PrepareBatchCatalogAssetInfo(str_Section, "", obj_Upload, false));
            // obj_Info is reused here; str_FreshPath gets the same slash conversion as in CheckIn.
            obj_Info.Load(str_FreshPath.Replace('\\', '/') + "/AssetInfo");
            Assert.Equal("three.png", obj_Info.SelectSingleNode("ASSETINFO/SECTION/DIGITALASSET/NAME").InnerText);

            // Two assets of one name cannot both go into the job's Originals folder: the worker keeps the error.
            string str_Twins = CreateAsset("3303", str_SectionID, "twin.png") + "," + CreateAsset("3303", str_SectionID, "twin.png");
            DAM_CheckIn ObjTwins = new DAM_CheckIn("3303", UserID, Tenant, Language);
            ObjTwins.CatalogDigitalAssets(str_Twins, str_SectionID, "");
            // Polls the facade's ErrorXML until it holds an ERRORCOLLECTION, for at most 100
            // rounds of 100 ms.
            for (int i = 0; i < 100 && (ObjTwins.ErrorXML == null || !ObjTwins.ErrorXML.Contains("<ERRORCOLLECTION>")); i++)
                Thread.Sleep(100);
            Assert.Contains("twin.png", ObjTwins.ErrorXML);
        }

        /// <summary>Sets (null: removes) a value of the machine's registry under HKEY_LOCAL_MACHINE.</summary>
        private static void SetRegistryValue(string str_Key, string str_Name, string str_Value)
        {
            // CreateSubKey opens the key, or creates it if it does not exist; writing under
            // HKEY_LOCAL_MACHINE needs the rights to do so.
            using (Microsoft.Win32.RegistryKey obj_Key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(str_Key))
            {
                if (str_Value == null)
                    obj_Key.DeleteValue(str_Name, false);
                else
                    obj_Key.SetValue(str_Name, str_Value);
            }
        }

        /// <summary>
        /// Both "1" and "0" for CatalogerInstalled expect the check to succeed, while a missing
        /// value expects it to fail; the protocol and address values are set the same way in every
        /// case.
        /// </summary>
        [Theory]
        [InlineData("1", true)]
        [InlineData("0", true)]
        [InlineData(null, false)]
        public void CatalogerServiceCheckFollowsWhereTheCatalogerIsInstalled(string str_Installed, bool b_Expected)
        {
            SetRegistryValue("SOFTWARE\\WELBEZA", "CatalogerInstalled", str_Installed);
            SetRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER", "Communication Protocol", "http://");
            SetRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER", "Server Address", "cataloger.local");
            DAM_CheckIn ObjCheckIn = new DAM_CheckIn("3401", UserID, Tenant, Language);
            try
            {
                // The current process's own name serves as a service name that is certain to be
                // running.
                Assert.Equal(b_Expected, ObjCheckIn.IsServiceRunning(System.Diagnostics.Process.GetCurrentProcess().ProcessName));
                // A unique made-up name can match no running service.
                Assert.False(ObjCheckIn.IsServiceRunning(Unique("NoSuchService")));
                Assert.Equal("cataloger.local", ObjCheckIn.ReadRegistryKey("SOFTWARE\\WELBEZA\\CATALOGER", "Server Address"));
                // ReadRegistryKey returns null for a value that does not exist.
                Assert.Null(ObjCheckIn.ReadRegistryKey("SOFTWARE\\WELBEZA\\CATALOGER", "Missing Value"));
            }
            finally
            {
                // The finally block removes all three values whether or not the asserts pass, so
                // no registry state carries over to the next case.
                SetRegistryValue("SOFTWARE\\WELBEZA", "CatalogerInstalled", null);
                SetRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER", "Communication Protocol", null);
                SetRegistryValue("SOFTWARE\\WELBEZA\\CATALOGER", "Server Address", null);
            }
        }

        [Fact]
        public void CheckoutJobRunsAndItsOutputIsFetchedForDownload()
        {
            string str_AssetID = CreateAsset("3501", CreateSection("3501", Unique("Checkout")), "report.txt");
            DAM_CheckoutProcessFacade ObjFacade = new DAM_CheckoutProcessFacade("3501", UserID, Tenant, Language);
            string str_Dest = Unique("copies/"), str_JobName = Unique("DAMCopy_Test_"), str_JobPath = null, str_HttpPath = null, str_FileXml = null, str_Error = null;
            string str_JobID = CreateCopyJob(ObjFacade, str_JobName, str_AssetID, OriginalRenditionID(str_AssetID), str_Dest);
            Assert.Equal("Done", WaitForStatus(ObjFacade, str_JobID, ref str_JobPath));
            // The copy job writes each asset into a subfolder named after its id: <install
            // dir><dest>/<asset id>/report.txt.
            string str_Copy = Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + str_Dest + "/" + str_AssetID + "/report.txt";
            Assert.Equal("content of report.txt", File.ReadAllText(str_Copy));
            // GetFileOnIIS returns null on success, an HTTP path ending in "<job id>\<job name>",
            // and FILE XML whose DESTINATIONPATH folder holds a file named after the job.
            Assert.Null(ObjFacade.GetFileOnIIS(str_JobPath, str_JobName, str_JobID, ref str_HttpPath, ref str_FileXml));
            Assert.EndsWith(str_JobID + "\\" + str_JobName, str_HttpPath);
            string str_Fetched = new XmlDocument { InnerXml = str_FileXml }.SelectSingleNode("FILE/DESTINATIONPATH").InnerText + "/" + str_JobName;
            // That fetched file lists each copied file's full path in a DESTINATIONPATH element.
            Assert.Contains("<DESTINATIONPATH>" + str_Copy + "</DESTINATIONPATH>", File.ReadAllText(str_Fetched));
            // GetDamJobErrorDetails also answers for a job that succeeded, reporting its STATUS
            // "Done".
            Assert.Null(new DAMHelper("3501", UserID, Tenant, Language).GetDamJobErrorDetails(str_JobID, ref str_Error));
            Assert.Equal("Done", new XmlDocument { InnerXml = str_Error }.SelectSingleNode("DAMJOBCOLLECTION/DAMJOB/STATUS").InnerText);
        }

        [Fact]
        public void CheckoutJobErrorsAreReportedAndAnUnknownProcessIsRefused()
        {
            string str_AssetID = CreateAsset("3502", CreateSection("3502", Unique("CheckoutError")), "gone.txt");
            DAM_CheckoutProcessFacade ObjFacade = new DAM_CheckoutProcessFacade("3502", UserID, Tenant, Language);
            // Rendition id 999999999 is not a rendition of this asset, so the job ends in "Error"
            // and its error details name that id.
            string str_JobID = CreateCopyJob(ObjFacade, Unique("DAMCopy_Bad_"), str_AssetID, "999999999", Unique("copies/")), str_JobPath = null, str_Details = null;
            Assert.Equal("Error", WaitForStatus(ObjFacade, str_JobID, ref str_JobPath));
            new DAMHelper("3502", UserID, Tenant, Language).GetDamJobErrorDetails(str_JobID, ref str_Details);
            Assert.Contains("999999999", new XmlDocument { InnerXml = str_Details }.SelectSingleNode("DAMJOBCOLLECTION/DAMJOB/ERRORDETAILS").InnerText);
            string str_JobXml = null, str_NewID = "unchanged";
            // An unknown process id makes CreateDAMJob return a DAMJOB_CREATEFAILED error and
            // leave the ref id as it was.
            Assert.Contains("DAMJOB_CREATEFAILED", ObjFacade.CreateDAMJob("x", "424242", "<BATCHDOWNLOAD/>", "<CONFIGURATION/>", ref str_JobXml, ref str_NewID));
            Assert.Equal("unchanged", str_NewID);
        }

        [Fact]
        public void JobsAreCancelledAndDeleted()
        {
            string str_AssetID = CreateAsset("3601", CreateSection("3601", Unique("Cancel")), "keep.txt");
            DAM_CheckoutProcessFacade ObjFacade = new DAM_CheckoutProcessFacade("3601", UserID, Tenant, Language);
            DAMJobs ObjJobs = new DAMJobs("3601", UserID, Tenant, Language);
            string str_JobID = CreateCopyJob(ObjFacade, Unique("DAMCopy_Cancel_"), str_AssetID, OriginalRenditionID(str_AssetID), Unique("copies/")), str_Status = null, str_JobPath = null;
            // A single id is cancelled with a null result. A list that contains an unknown id
            // reports DAMJOB_NOTFOUND.
            Assert.Null(ObjJobs.CancelCheckOutJob(str_JobID));
            Assert.Contains("DAMJOB_NOTFOUND", ObjJobs.CancelCheckOutJob("999999999," + str_JobID));
            // The status is read only once below rather than polled, so this pause gives the
            // cancellation 300 ms to be applied.
            Thread.Sleep(300);
            // This call also fills str_JobPath, the job folder that must be gone after DeleteJob.
            Assert.Null(ObjFacade.GetDAMJobStatus(str_JobID, ref str_Status, ref str_JobPath));
            Assert.Equal("Canceled", str_Status);
            // DeleteJob takes a DAMJOB XML fragment. Afterwards GetDAMJob finds no DAMJOB and the
            // job's folder is removed.
            Assert.Null(ObjJobs.DeleteJob("<DAMJOB><DAMJOBID>" + str_JobID + "</DAMJOBID></DAMJOB>"));
            string str_Output = null;
            Assert.Null(ObjFacade.GetDAMJob(str_JobID, ref str_Output));
            Assert.Empty(new XmlDocument { InnerXml = str_Output }.SelectNodes("//DAMJOB"));
            Assert.False(Directory.Exists(str_JobPath));

            XmlElement obj_Folder = (XmlElement)CheckIn("3601", CreateSection("3601", Unique("CancelCatalog")), Unique("scan") + ".tif").SelectSingleNode("//FOLDER");
            ulong ul_CatalogJob = ulong.Parse(obj_Folder.GetAttribute("CatalogJobID"));
            // Catalog jobs are cancelled through CancelJob and get the status "Cancelled", spelled
            // differently from the "Canceled" that copy jobs get.
            Assert.Null(ObjJobs.CancelJob(ul_CatalogJob.ToString()));
            Assert.Equal("Cancelled", DamStore.Instance.Get("CATALOGJOB", ul_CatalogJob)["STATUS"]);
            Assert.Null(ObjJobs.DeleteCatalogJobs("<CATALOGJOB><CATALOGJOBID>" + ul_CatalogJob + "</CATALOGJOBID></CATALOGJOB>"));
            Assert.Null(DamStore.Instance.Get("CATALOGJOB", ul_CatalogJob));
            // Check-in also records exactly one FILENOTIFICATIONJOB whose FOLDERNAME is the
            // folder's Name attribute.
            ulong ul_Notice = Assert.Single(DamStore.Instance.Find("FILENOTIFICATIONJOB", "FOLDERNAME", obj_Folder.GetAttribute("Name")));
            Assert.Null(ObjJobs.DeleteFileNotificationJobs("<FILENOTIFICATIONJOB><FILENOTIFICATIONJOBID>" + ul_Notice + "</FILENOTIFICATIONJOBID></FILENOTIFICATIONJOB>"));
            Assert.Null(DamStore.Instance.Get("FILENOTIFICATIONJOB", ul_Notice));
            // The copy job deleted above is gone, so deleting it again reports DAMJOB_NOTFOUND.
            Assert.Contains("DAMJOB_NOTFOUND", ObjJobs.DeleteJob("<DAMJOB><DAMJOBID>" + str_JobID + "</DAMJOBID></DAMJOB>"));
        }

        [Fact]
        public void PublishingSendsMetadataAndContentToTheConfiguredWebService()
        {
            string str_SectionID = CreateSection("3701", Unique("Publish"));
            string str_First = CreateAsset("3701", str_SectionID, "poster.png"), str_Second = CreateAsset("3701", str_SectionID, "flyer.pdf");
            // The assets to publish are passed as a comma-separated list under the
            // $AL$DIGITALASSETIDS$AL$ key.
            StringDictionary dic_Params = new StringDictionary { { "$AL$DIGITALASSETIDS$AL$", str_First + "," + str_Second } };
            DAMWebServiceHandler ObjHandler = new DAMWebServiceHandler("3701", UserID, Tenant, Language);
            // Arguments are the web service configuration, the search configuration that gathers
            // the metadata, and the event name; the reply's ERROR/STATUS tells whether the call
            // succeeded.
            XmlDocument obj_Reply = new XmlDocument { InnerXml = ObjHandler.InvokeWebService("AssetPortal", "Publish_AssetMetadata", "PUBLISHMETADATA", dic_Params) };
            Assert.Equal("SUCCESS", obj_Reply.SelectSingleNode("ERROR/STATUS").InnerText);
            // The request sent to the service carries the asset ids in their given order inside
            // AssetIDs.
            Assert.Contains("<AssetIDs>" + str_First + "," + str_Second + "</AssetIDs>", LastRequest());
            List<ulong> lst_Audits = DamStore.Instance.Find("AUDIT", "OBJECTID", str_Second);
            // The latest AUDIT record kept for the second asset holds the call's outcome.
            Assert.Equal("SUCCESS", DamStore.Instance.Get("AUDIT", lst_Audits[lst_Audits.Count - 1])["STATUS"]);

            string str_ActionBar = Path.Combine(Path.GetTempPath(), Unique("ActionBar") + ".xml");
            // An action bar file that maps the "Publish" action to a WebService call with the
            // content search configuration and the PUBLISHCONTENT event.
            File.WriteAllText(str_ActionBar, "<ActionsCommon><ActionControlList><ActionControl Name='Publish' Type='WebService' WebServiceConfigName='AssetPortal' SearchConfigName='Publish_AssetContent' EventName='PUBLISHCONTENT'/></ActionControlList></ActionsCommon>");
            // The job is named after the month in the UI culture; Mono's th-TH month names are empty.
            System.Globalization.CultureInfo obj_Culture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("th-TH");
            try
            {
                obj_Reply.InnerXml = new DAMHelper("3701", UserID, Tenant, Language).PrepareAndExecuteWSMethod(str_ActionBar, "Publish", dic_Params);
            }
            finally
            {
                // The culture is restored in finally so that later code on this thread keeps its
                // usual culture.
                Thread.CurrentThread.CurrentUICulture = obj_Culture;
            }
            Assert.Equal("SUCCESS", obj_Reply.SelectSingleNode("ERROR/STATUS").InnerText);
            // Publishing content copies each asset's original to publish/<asset id>/<name> under
            // the installation directory and sends the copies as comma-separated "FTP:" links.
            Assert.Contains("<Links>FTP:publish/" + str_First + "/poster.png,FTP:publish/" + str_Second + "/flyer.pdf</Links>", LastRequest());
            Assert.Equal("content of flyer.pdf", File.ReadAllText(Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + "publish/" + str_Second + "/flyer.pdf"));
        }

        /// <summary>
        /// Returns REQUESTXML from the last WSREQUEST record that Find lists, which is treated as
        /// the most recent request sent; it throws if no request exists.
        /// </summary>
        private static string LastRequest()
        {
            List<ulong> lst_Requests = DamStore.Instance.Find("WSREQUEST", null, null);
            return DamStore.Instance.Get("WSREQUEST", lst_Requests[lst_Requests.Count - 1])["REQUESTXML"];
        }

        [Fact]
        public void PublishingRefusesNothingToPublishAnUnknownServiceAndOtherActions()
        {
            string str_SectionID = CreateSection("3702", Unique("PublishError"));
            string str_AssetID = CreateAsset("3702", str_SectionID, "one.png");
            DAMWebServiceHandler ObjHandler = new DAMWebServiceHandler("3702", UserID, Tenant, Language);
            StringDictionary dic_None = new StringDictionary { { "$AL$DIGITALASSETIDS$AL$", "999999999" } };
            // An id that matches no asset leaves nothing to publish, and the reply says so.
            Assert.Contains("No digital asset to publish.", ObjHandler.InvokeWebService("AssetPortal", "Publish_AssetMetadata", "PUBLISHMETADATA", dic_None));
            StringDictionary dic_One = new StringDictionary { { "$AL$DIGITALASSETIDS$AL$", str_AssetID } };
            // An unknown web service configuration gives WS_CONFIGNOTFOUND, and the asset's latest
            // audit record is "FAILED".
            Assert.Contains("WS_CONFIGNOTFOUND", ObjHandler.InvokeWebService("NoSuchService", "Publish_AssetMetadata", "PUBLISHMETADATA", dic_One));
            List<ulong> lst_Audits = DamStore.Instance.Find("AUDIT", "OBJECTID", str_AssetID);
            Assert.Equal("FAILED", DamStore.Instance.Get("AUDIT", lst_Audits[lst_Audits.Count - 1])["STATUS"]);
            // An asset with no file has no original rendition to copy.
            string str_Bare = "<DIGITALASSET><NAME>bare</NAME><SECTIONID>" + str_SectionID + "</SECTIONID></DIGITALASSET>";
            Assert.True(string.IsNullOrEmpty(new AssetWidget("3702", UserID, Tenant, Language).CreateDigitalAsset(false, ref str_Bare)));
            StringDictionary dic_Bare = new StringDictionary { { "$AL$DIGITALASSETIDS$AL$", new XmlDocument { InnerXml = str_Bare }.SelectSingleNode("//DIGITALASSETID").InnerText } };
            // Publishing the content of the bare asset fails at the file copy step.
            Assert.Contains("Copying the files to the folder failed.", ObjHandler.InvokeWebService("AssetPortal", "Publish_AssetContent", "PUBLISHCONTENT", dic_Bare));
            // This overload takes the action bar as an XPathNavigator; the "Mail" action is of
            // type Link, so it is refused.
            XPathNavigator obj_Bar = new XPathDocument(new StringReader("<ActionsCommon><ActionControlList><ActionControl Name='Mail' Type='Link'/></ActionControlList></ActionsCommon>")).CreateNavigator();
            DAMHelper ObjHelper = new DAMHelper("3702", UserID, Tenant, Language);
            Assert.Contains("Action control is not of WebService type", ObjHelper.PrepareAndExecuteWSMethod(obj_Bar, "Mail", dic_One));
            // Given as a path that does not exist, the action bar cannot be read, and the reply is
            // an error about the missing file.
            Assert.Contains("File does not exists", ObjHelper.PrepareAndExecuteWSMethod(Unique("/no/such/bar"), "Mail", dic_One));
        }
    }
}
