// Stand-in for the platform's ALDAMWS SOAP service proxy: every call works on the in-process DAM store
// (DamStore) as the caller set its session header; nothing goes over a network. Success is null, a failure error XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security;
using System.Text;
using System.Threading;

namespace Welbeza.WebServices.ALDAMWS
{
    /// <summary>Session header the DAM service reads the caller from.</summary>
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

    /// <summary>DAM service proxy.</summary>
    public class ALDAMWS
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }
        /// <summary>Call timeout the caller set; kept, not used.</summary>
        public int Timeout { get; set; }
        /// <summary>The caller's session header.</summary>
        public ALServiceHeader ALServiceHeaderValue { get; set; }

        /// <summary>
        /// Sets the STATUS given in each CATALOGJOB of the XML (CATALOGJOBID, STATUS, e.g. Cancelled) on that catalog
        /// job of the store; an error when one is unknown.
        /// </summary>
        public string CancelCatalogJobs(string InputXml)
        {
            return UpdateAll("CATALOGJOB", InputXml);
        }

        /// <summary>Takes the sections, collections and assets the XML names out of the caller's cart (the cart its CARTID
        /// attribute names, else the caller's own); an XML that names none empties the cart.</summary>
        public string ClearFromCart(string InputXml)
        {
            ulong ul_Cart = CartOf(InputXml);
            if (ul_Cart == 0)
                return Fail("CART_NOTFOUND", "No such cart of the caller.");
            List<KeyValuePair<string, ulong>> lst_Items = Named(InputXml);
            foreach (string str_Type in arr_CartTypes)
                if (lst_Items.Count == 0)
                    DamStore.Instance.Unrelate("CART_" + str_Type, ul_Cart, null);
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                DamStore.Instance.Unrelate("CART_" + obj_Item.Key, ul_Cart, obj_Item.Value);
            return null;
        }

        /// <summary>
        /// "Converts" the current original of a presentation asset (PPT, PPTX, PPS, PPSX) to PDF: a plain stand-in
        /// for the converter that writes the output file, {asset name}.pdf in the store's outbox folder, from the
        /// input's bytes without converting them. Sets OutputFilePath to that file; null, or error XML.
        /// </summary>
        public string ConvertPPTToPDF(ulong DigitalAssetID, ref string OutputFilePath)
        {
            Dictionary<string, string> dic_Asset = DamStore.Instance.Get("DIGITALASSET", DigitalAssetID);
            if (dic_Asset == null)
                return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + DigitalAssetID + " does not exist.");
            ulong ul_Original = DamStore.FirstOf(DamStore.Instance.Children("DIGITALASSET_CURRENTORIGINALRENDITION", DigitalAssetID));
            Dictionary<string, string> dic_Original = ul_Original == 0 ? null : DamStore.Instance.Get("ASSETRENDITION", ul_Original);
            string str_Source;
            if (dic_Original == null || !dic_Original.TryGetValue("FILEPATH", out str_Source) || !File.Exists(str_Source))
                return Fail("FILENOTFOUND", "DIGITALASSET " + DigitalAssetID + " has no original file.");
            string str_Format = Path.GetExtension(str_Source).TrimStart('.').ToUpperInvariant();
            if (str_Format != "PPT" && str_Format != "PPTX" && str_Format != "PPS" && str_Format != "PPSX")
                return Fail("INVALIDFORMAT", "DIGITALASSET " + DigitalAssetID + " is not a presentation (" + str_Format + ").");
            string str_Name;
            if (!dic_Asset.TryGetValue("NAME", out str_Name) || string.IsNullOrEmpty(str_Name))
                str_Name = Path.GetFileName(str_Source);
            string str_Folder = DamStore.Instance.FileArea + "outbox/" + DigitalAssetID + "/";
            Directory.CreateDirectory(str_Folder);
            OutputFilePath = str_Folder + Path.GetFileNameWithoutExtension(str_Name) + ".pdf";
            File.Copy(str_Source, OutputFilePath, true);
            return null;
        }

        /// <summary>
        /// Puts the sections, collections and assets the XML names ({TYPE}ID elements) into the caller's cart (the
        /// cart its CARTID attribute names, else the caller's own, made on first use); an error when it names none or
        /// one that does not exist.
        /// </summary>
        public string CopyToCart(string InputXml)
        {
            ulong ul_Cart = CartOf(InputXml);
            if (ul_Cart == 0)
                return Fail("CART_NOTFOUND", "No such cart of the caller.");
            List<KeyValuePair<string, ulong>> lst_Items = Named(InputXml);
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "Nothing to copy to the cart.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                if (DamStore.Instance.Get(obj_Item.Key, obj_Item.Value) == null)
                    return Fail(obj_Item.Key + "_NOTFOUND", obj_Item.Key + " " + obj_Item.Value + " does not exist.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                DamStore.Instance.Relate("CART_" + obj_Item.Key, "CART", ul_Cart, obj_Item.Key, obj_Item.Value);
            return null;
        }

        /// <summary>
        /// Creates one rendition for each ASSETRENDITION element of the XML on the content revision its
        /// CONTENTREVISIONID names (or the current revision of its DIGITALASSETID), copying the file its FILEPATH names
        /// into the store; its other children become fields (RENDITIONTYPE as given). An Original, Preview or Thumbnail
        /// rendition of the current revision becomes the asset's current one of that kind. Writes ASSETRENDITIONID
        /// back into each element; null, or error XML.
        /// </summary>
        public string CreateAssetRendition(ref string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            List<XmlElement> lst_Items = Items(obj_Doc, "ASSETRENDITION");
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "No ASSETRENDITION to create.");
            foreach (XmlElement obj_Item in lst_Items)
            {
                Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Item);
                ulong ul_Asset = 0, ul_Revision = 0;
                string str_Value;
                if (dic_Fields.TryGetValue("CONTENTREVISIONID", out str_Value))
                    ulong.TryParse(str_Value, out ul_Revision);
                else if (dic_Fields.TryGetValue("DIGITALASSETID", out str_Value) && ulong.TryParse(str_Value, out ul_Asset))
                    ul_Revision = DamStore.FirstOf(DamStore.Instance.Children("DIGITALASSET_CURRENTREVISION", ul_Asset));
                if (ul_Revision == 0 || DamStore.Instance.Get("CONTENTREVISION", ul_Revision) == null)
                    return Fail("CONTENTREVISION_NOTFOUND", "No content revision for the rendition.");
                if (ul_Asset == 0)
                    ul_Asset = DamStore.FirstOf(DamStore.Instance.Parents("DIGITALASSET_CONTENTREVISION", ul_Revision));
                string str_Kind = dic_Fields.TryGetValue("RENDITIONTYPE", out str_Value) && str_Value.Length > 0 ? str_Value : "Original";
                string str_File;
                if (!dic_Fields.TryGetValue("FILEPATH", out str_File) || !File.Exists(str_File))
                    return Fail("FILENOTFOUND", "File " + str_File + " does not exist.");
                ulong ul_Rendition = DamStore.Instance.AddRendition(ul_Revision, str_Kind, str_File);
                foreach (string str_Key in new[] { "FILEPATH", "CONTENTREVISIONID", "DIGITALASSETID", "ASSETRENDITIONID" })
                    dic_Fields.Remove(str_Key);
                dic_Fields["RENDITIONTYPE"] = str_Kind;
                DamStore.Instance.Update("ASSETRENDITION", ul_Rendition, dic_Fields);
                string str_Upper = str_Kind.ToUpperInvariant();
                if ((str_Upper == "ORIGINAL" || str_Upper == "PREVIEW" || str_Upper == "THUMBNAIL")
                    && DamStore.Instance.Children("DIGITALASSET_CURRENTREVISION", ul_Asset).Contains(ul_Revision))
                {
                    DamStore.Instance.Unrelate("DIGITALASSET_CURRENT" + str_Upper + "RENDITION", ul_Asset, null);
                    DamStore.Instance.Relate("DIGITALASSET_CURRENT" + str_Upper + "RENDITION", "DIGITALASSET", ul_Asset, "ASSETRENDITION", ul_Rendition);
                }
                XmlNode obj_IdNode = obj_Item.SelectSingleNode("ASSETRENDITIONID") ?? obj_Item.PrependChild(obj_Doc.CreateElement("ASSETRENDITIONID"));
                obj_IdNode.InnerText = ul_Rendition.ToString();
            }
            InputXml = obj_Doc.OuterXml;
            return null;
        }

        /// <summary>Creates a collection for each COLLECTION element (in the section its SECTIONID names); writes the new COLLECTIONID back.</summary>
        public string CreateCollection(ref string InputXml)
        {
            return CreateAll("COLLECTION", ref InputXml);
        }

        /// <summary>
        /// Creates one asset for each DIGITALASSET element of the XML. With EnableVersioning, an element whose
        /// FILEPATH names a file and whose NAME an asset of its SECTIONID already has (not marked for deletion) adds
        /// that file as a new content revision of the existing asset, which becomes its current one. Writes the id
        /// back into each element; null, or error XML.
        /// </summary>
        public string CreateDigitalAsset(bool EnableVersioning, ref string InputXml)
        {
            if (!EnableVersioning)
                return CreateAll("DIGITALASSET", ref InputXml);
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Item in Items(obj_Doc, "DIGITALASSET"))
            {
                Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Item);
                string str_Name, str_Section, str_File;
                ulong ul_Section;
                if (!dic_Fields.TryGetValue("NAME", out str_Name) || !dic_Fields.TryGetValue("SECTIONID", out str_Section)
                    || !dic_Fields.TryGetValue("FILEPATH", out str_File) || !ulong.TryParse(str_Section, out ul_Section))
                    continue;
                ulong ul_Existing = 0;
                foreach (ulong ul_Asset in DamStore.Instance.Children("SECTION_DIGITALASSET", ul_Section))
                {
                    Dictionary<string, string> dic_Asset = DamStore.Instance.Get("DIGITALASSET", ul_Asset);
                    if (dic_Asset != null && dic_Asset["MARKEDASDELETED"] == "0" && string.Equals(dic_Asset["NAME"], str_Name, StringComparison.OrdinalIgnoreCase))
                    {
                        ul_Existing = ul_Asset;
                        break;
                    }
                }
                if (ul_Existing == 0)
                    continue;
                if (!File.Exists(str_File))
                    return Fail("DIGITALASSET_CREATEFAILED", "File " + str_File + " does not exist.");
                DamStore.Instance.AddContentRevision(ul_Existing, str_File, CallerID);
                foreach (string str_Key in new[] { "SECTIONID", "FILEPATH", "DIGITALASSETID" })
                    dic_Fields.Remove(str_Key);
                DamStore.Instance.UpdateEntity("DIGITALASSET", ul_Existing, dic_Fields, CallerID);
                XmlNode obj_IdNode = obj_Item.SelectSingleNode("DIGITALASSETID") ?? obj_Item.PrependChild(obj_Doc.CreateElement("DIGITALASSETID"));
                obj_IdNode.InnerText = ul_Existing.ToString();
                obj_Item.SetAttribute("NEWVERSION", "TRUE");
            }
            foreach (XmlElement obj_Item in Items(obj_Doc, "DIGITALASSET"))
                if (obj_Item.GetAttribute("NEWVERSION") != "TRUE")
                {
                    string str_One = obj_Item.OuterXml;
                    string str_Error = CreateAll("DIGITALASSET", ref str_One);
                    if (str_Error != null)
                        return str_Error;
                    XmlDocument obj_One = new XmlDocument();
                    obj_One.LoadXml(str_One);
                    obj_Item.ParentNode.ReplaceChild(obj_Doc.ImportNode(obj_One.DocumentElement, true), obj_Item);
                }
                else
                    obj_Item.RemoveAttribute("NEWVERSION");
            InputXml = obj_Doc.OuterXml;
            return null;
        }

        /// <summary>
        /// Queues the DAMJOB of the XML: its fields (CONFIGXML and INPUTXML kept as XML), related to its
        /// DAMJOB_DAMASSETPROCESS and DAMJOB_CREATOR, with JOBPATH = store/jobs/{id} under the installation folder;
        /// DAMJOBID is written back into the XML. The platform's job runner stands in here: a Released job of the
        /// DAMCopy process is carried out at once on a pool thread (RunCopyJob).
        /// </summary>
        public string CreateJob(ref string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            XmlElement obj_Job = (XmlElement)obj_Doc.SelectSingleNode("descendant-or-self::DAMJOB");
            if (obj_Job == null)
                return Fail("INVALIDINPUT", "No DAMJOB to create.");
            DamStore obj_Store = DamStore.Instance;
            Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Job);
            string str_Process, str_Creator;
            ulong ul_Process, ul_Creator;
            dic_Fields.TryGetValue("DAMJOB_DAMASSETPROCESS", out str_Process);
            if (!ulong.TryParse((str_Process ?? "").Trim(), out ul_Process) || obj_Store.Get("DAMASSETPROCESS", ul_Process) == null)
                return Fail("DAMJOB_CREATEFAILED", "No asset process " + str_Process + ".");
            dic_Fields.TryGetValue("DAMJOB_CREATOR", out str_Creator);
            dic_Fields.Remove("DAMJOB_DAMASSETPROCESS");
            dic_Fields.Remove("DAMJOB_CREATOR");
            if (!dic_Fields.ContainsKey("STATUS"))
                dic_Fields["STATUS"] = "Released";
            ulong ul_Job = obj_Store.Create("DAMJOB", dic_Fields);
            obj_Store.Update("DAMJOB", ul_Job, new Dictionary<string, string> { { "JOBPATH", Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + "store/jobs/" + ul_Job } });
            obj_Store.Relate("DAMJOB_DAMASSETPROCESS", "DAMJOB", ul_Job, "DAMASSETPROCESS", ul_Process);
            if (ulong.TryParse((str_Creator ?? "").Trim(), out ul_Creator))
                obj_Store.Relate("DAMJOB_CREATOR", "DAMJOB", ul_Job, "USER", ul_Creator);
            XmlElement obj_Id = obj_Doc.CreateElement("DAMJOBID");
            obj_Id.InnerText = ul_Job.ToString();
            obj_Job.PrependChild(obj_Id);
            InputXml = obj_Doc.OuterXml;
            Dictionary<string, string> dic_Process = obj_Store.Get("DAMASSETPROCESS", ul_Process);
            string str_Tenant = ALServiceHeaderValue == null ? "" : ALServiceHeaderValue.TenantName;
            if (dic_Fields["STATUS"] == "Released" && dic_Process.ContainsKey("PROCESSNAME") && dic_Process["PROCESSNAME"] == "DAMCopy")
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunQueuedCopyJob), new KeyValuePair<ulong, string>(ul_Job, str_Tenant));
            return null;
        }

        /// <summary>RunCopyJob on a pool thread; the state is the job's id and the caller's tenant.</summary>
        private static void RunQueuedCopyJob(object obj_State)
        {
            KeyValuePair<ulong, string> obj_Job = (KeyValuePair<ulong, string>)obj_State;
            RunCopyJob(obj_Job.Key, obj_Job.Value);
        }

        /// <summary>
        /// The job runner's DAMCopy: takes the Released job In-Progress, copies the file of each INPUTXML/BATCHDOWNLOAD/ASSET
        /// rendition (ASSETRENDITIONID) to {DESTINATIONDIRECTORY of CONFIGXML (relative: under the installation folder),
        /// FOLDERNAME}/{DIGITALASSETID}/{download file name}, writes the list of copies to {JOBPATH}/OUTPUT/{JOBNAME} and
        /// marks the job Done, or Error with ERRORDETAILS; a job cancelled meanwhile keeps its status.
        /// </summary>
        private static void RunCopyJob(ulong ul_Job, string str_Tenant)
        {
            DamStore obj_Store = DamStore.Instance;
            Dictionary<string, string> dic_Job;
            lock (obj_Store)
            {
                dic_Job = obj_Store.Get("DAMJOB", ul_Job);
                if (dic_Job == null || dic_Job["STATUS"] != "Released")
                    return;
                obj_Store.Update("DAMJOB", ul_Job, new Dictionary<string, string> { { "STATUS", "In-Progress" }, { "STARTTIME", DateTime.Now.ToString("s") } });
            }
            Dictionary<string, string> dic_End = new Dictionary<string, string>();
            try
            {
                XmlDocument obj_Config = new XmlDocument();
                obj_Config.LoadXml("<R>" + (dic_Job.ContainsKey("CONFIGXML") ? dic_Job["CONFIGXML"] : "") + "</R>");
                string str_Dest = obj_Config.SelectSingleNode("//DESTINATIONDIRECTORY").InnerText.Trim().Replace('\\', '/');
                if (!Path.IsPathRooted(str_Dest))
                    str_Dest = Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + str_Dest;
                XmlNode obj_Folder = obj_Config.SelectSingleNode("//FOLDERNAME");
                str_Dest = str_Dest.TrimEnd('/') + "/" + (obj_Folder == null || obj_Folder.InnerText.Trim().Length == 0 ? "" : obj_Folder.InnerText.Trim() + "/");
                XmlNode obj_Overwrite = obj_Config.SelectSingleNode("//OVERWRITEFILES");
                bool b_Overwrite = obj_Overwrite != null && obj_Overwrite.InnerText.Trim().ToUpperInvariant() == "TRUE";
                XmlDocument obj_Input = new XmlDocument();
                obj_Input.LoadXml("<R>" + (dic_Job.ContainsKey("INPUTXML") ? dic_Job["INPUTXML"] : "") + "</R>");
                StringBuilder sb_Output = new StringBuilder("<DAMJOBOUTPUT>");
                foreach (XmlNode obj_Asset in obj_Input.SelectNodes("//BATCHDOWNLOAD/ASSET"))
                {
                    string str_AssetID = obj_Asset.SelectSingleNode("DIGITALASSETID").InnerText.Trim();
                    string str_RenditionID = obj_Asset.SelectSingleNode("ASSETRENDITIONID").InnerText.Trim();
                    ulong ul_Rendition;
                    Dictionary<string, string> dic_Rendition = ulong.TryParse(str_RenditionID, out ul_Rendition) ? obj_Store.Get("ASSETRENDITION", ul_Rendition) : null;
                    if (dic_Rendition == null || !dic_Rendition.ContainsKey("FILEPATH") || !File.Exists(dic_Rendition["FILEPATH"]))
                        throw new FileNotFoundException("No file for rendition " + str_RenditionID + " of asset " + str_AssetID + ".");
                    XmlNode obj_Type = obj_Asset.SelectSingleNode("RENDITIONTYPE");
                    string str_Target = str_Dest + str_AssetID + "/" + Welbeza.ALCommon.GetDigitalAssetDownloadFileName(obj_Asset.SelectSingleNode("NAME").InnerText.Trim(),
                        obj_Asset.SelectSingleNode("FILEFORMAT").InnerText.Trim(), 1, obj_Type == null ? "Original" : obj_Type.InnerText, str_Tenant);
                    if (File.Exists(str_Target) && !b_Overwrite)
                        throw new IOException("File " + str_Target + " exists and OVERWRITEFILES is not TRUE.");
                    Directory.CreateDirectory(Path.GetDirectoryName(str_Target));
                    File.Copy(dic_Rendition["FILEPATH"], str_Target, true);
                    sb_Output.AppendFormat("<FILE><DIGITALASSETID>{0}</DIGITALASSETID><SOURCEPATH>{1}</SOURCEPATH><DESTINATIONPATH>{2}</DESTINATIONPATH></FILE>",
                        SecurityElement.Escape(str_AssetID), SecurityElement.Escape(dic_Rendition["FILEPATH"]), SecurityElement.Escape(str_Target));
                }
                sb_Output.Append("</DAMJOBOUTPUT>");
                string str_OutputFile = dic_Job["JOBPATH"] + "/OUTPUT/" + dic_Job["JOBNAME"];
                Directory.CreateDirectory(Path.GetDirectoryName(str_OutputFile));
                File.WriteAllText(str_OutputFile, sb_Output.ToString());
                dic_End["STATUS"] = "Done";
                dic_End["OUTPUTFILE"] = str_OutputFile;
            }
            catch (Exception ex)
            {
                dic_End["STATUS"] = "Error";
                dic_End["ERRORDETAILS"] = ex.Message;
            }
            dic_End["COMPLETIONTIME"] = DateTime.Now.ToString("s");
            lock (obj_Store)
            {
                dic_Job = obj_Store.Get("DAMJOB", ul_Job);
                if (dic_Job != null && dic_Job["STATUS"] == "In-Progress")
                    obj_Store.Update("DAMJOB", ul_Job, dic_End);
            }
        }

        /// <summary>Creates a section for each SECTION element (under PARENTSECTIONID, in VAULTID); writes the new SECTIONID back.</summary>
        public string CreateSection(ref string InputXml)
        {
            return CreateAll("SECTION", ref InputXml);
        }

        /// <summary>
        /// Creates a SECURITYPOLICY for each such element of the XML (POLICYNAME, DESCRIPTION, ACCESSLIST of
        /// ACCESS{USERID, ACCESSRIGHT}) and writes its new SECURITYPOLICYID back. Null on success, else error XML.
        /// </summary>
        public string CreateSecurityPolicy(ref string InputXml)
        {
            string str_Error = CheckSecurityPolicies(InputXml, true);
            return str_Error ?? CreateAll("SECURITYPOLICY", ref InputXml);
        }

        /// <summary>
        /// Checks the SECURITYPOLICY elements of a create or update request: a POLICYNAME that no other policy
        /// has (required on create), and an ACCESSLIST of ACCESS entries naming a known USERID and an ACCESSRIGHT
        /// of READ, WRITE, DELETE or FULLCONTROL. Null when they are right, else error XML.
        /// </summary>
        private static string CheckSecurityPolicies(string InputXml, bool b_Create)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Policy in Items(obj_Doc, "SECURITYPOLICY"))
            {
                XmlNode obj_Name = obj_Policy.SelectSingleNode("POLICYNAME");
                string str_Id = obj_Policy.SelectSingleNode("SECURITYPOLICYID") == null ? "" : obj_Policy.SelectSingleNode("SECURITYPOLICYID").InnerText.Trim();
                if (obj_Name == null ? b_Create : obj_Name.InnerText.Trim().Length == 0)
                    return Fail("SECURITYPOLICY_NAMEREQUIRED", "A security policy needs a POLICYNAME.");
                if (obj_Name != null)
                    foreach (ulong ul_Named in DamStore.Instance.Find("SECURITYPOLICY", "POLICYNAME", obj_Name.InnerText.Trim()))
                        if (DamStore.Instance.Get("SECURITYPOLICY", ul_Named)["SECURITYPOLICYID"] != str_Id)
                            return Fail("SECURITYPOLICY_NAMEEXISTS", "A security policy named " + obj_Name.InnerText.Trim() + " exists already.");
                foreach (XmlNode obj_Access in obj_Policy.SelectNodes("ACCESSLIST/ACCESS"))
                {
                    ulong ul_User;
                    string str_Right = obj_Access.SelectSingleNode("ACCESSRIGHT") == null ? "" : obj_Access.SelectSingleNode("ACCESSRIGHT").InnerText.Trim().ToUpperInvariant();
                    if (obj_Access.SelectSingleNode("USERID") == null || !ulong.TryParse(obj_Access.SelectSingleNode("USERID").InnerText.Trim(), out ul_User) || DamStore.Instance.Get("USER", ul_User) == null)
                        return Fail("SECURITYPOLICY_UNKNOWNUSER", "An ACCESS entry names no known USERID.");
                    if (Array.IndexOf(new[] { "READ", "WRITE", "DELETE", "FULLCONTROL" }, str_Right) < 0)
                        return Fail("SECURITYPOLICY_INVALIDACCESSRIGHT", "Access right '" + str_Right + "' is not READ, WRITE, DELETE or FULLCONTROL.");
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the calling user a work area once: a SECTION named after the user's LOGINNAME, related to the
        /// user as USER_WORKAREA. Null on success (also when the user has one already), else error XML.
        /// </summary>
        public string CreateUserWorkArea()
        {
            ulong ul_User = ALServiceHeaderValue == null ? 0 : ALServiceHeaderValue.UserID;
            Dictionary<string, string> dic_User = DamStore.Instance.Get("USER", ul_User);
            if (dic_User == null)
                return Fail("USER_NOTFOUND", "User " + ul_User + " does not exist.");
            if (DamStore.Instance.Children("USER_WORKAREA", ul_User).Count > 0)
                return null;
            string str_Name;
            Dictionary<string, string> dic_Section = new Dictionary<string, string>
            {
                { "NAME", dic_User.TryGetValue("LOGINNAME", out str_Name) ? str_Name : ul_User.ToString() }, { "SECTIONTYPE", "WORKAREA" }
            };
            string str_Error = DamStore.Instance.CreateEntity("SECTION", dic_Section, CallerID);
            if (str_Error != null)
                return Fail("WORKAREA_CREATEFAILED", str_Error);
            DamStore.Instance.Relate("USER_WORKAREA", "USER", ul_User, "SECTION", ulong.Parse(dic_Section["SECTIONID"]));
            return null;
        }

        /// <summary>
        /// Creates a VAULT for each such element of the XML (NAME, which no other vault has, DESCRIPTION,
        /// MOUNTPOINT, MAXALLOWEDDISKSPACE, VAULTTYPE, TERMSANDCONDITIONSTYPE, [SECURITYPOLICYID]) with its root
        /// section of the same name under that policy, and writes its new VAULTID back. Null on success, else error XML.
        /// </summary>
        public string CreateVault(ref string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Vault in Items(obj_Doc, "VAULT"))
            {
                XmlNode obj_Name = obj_Vault.SelectSingleNode("NAME");
                if (obj_Name == null || obj_Name.InnerText.Trim().Length == 0)
                    return Fail("VAULT_NAMEREQUIRED", "A vault needs a NAME.");
                if (DamStore.Instance.Find("VAULT", "NAME", obj_Name.InnerText.Trim()).Count > 0)
                    return Fail("VAULT_NAMEEXISTS", "A vault named " + obj_Name.InnerText.Trim() + " exists already.");
            }
            string str_Error = CreateAll("VAULT", ref InputXml);
            if (str_Error != null)
                return str_Error;
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Vault in Items(obj_Doc, "VAULT"))
            {
                Dictionary<string, string> dic_Section = new Dictionary<string, string>
                {
                    { "NAME", obj_Vault.SelectSingleNode("NAME").InnerText.Trim() }, { "VAULTID", obj_Vault.SelectSingleNode("VAULTID").InnerText }
                };
                DamStore.Instance.CreateEntity("SECTION", dic_Section, CallerID);
                SetVaultPolicy(ulong.Parse(dic_Section["VAULTID"]), obj_Vault);
            }
            return null;
        }

        /// <summary>Relates the root sections of a vault to the SECURITYPOLICYID the vault element names, if any.</summary>
        private static void SetVaultPolicy(ulong ul_Vault, XmlElement obj_Vault)
        {
            ulong ul_Policy;
            XmlNode obj_Policy = obj_Vault.SelectSingleNode("SECURITYPOLICYID");
            if (obj_Policy == null || !ulong.TryParse(obj_Policy.InnerText.Trim(), out ul_Policy) || DamStore.Instance.Get("SECURITYPOLICY", ul_Policy) == null)
                return;
            foreach (ulong ul_Section in DamStore.Instance.Children("VAULT_ROOTSECTION", ul_Vault))
            {
                DamStore.Instance.Unrelate("SECTION_SECURITYPOLICY", ul_Section, null);
                DamStore.Instance.Relate("SECTION_SECURITYPOLICY", "SECTION", ul_Section, "SECURITYPOLICY", ul_Policy);
            }
        }

        /// <summary>Removes the catalog jobs the XML names by CATALOGJOBID; an error when it names none or an unknown one.</summary>
        public string DeleteCatalogJobs(string InputXml)
        {
            return DeleteJobs("CATALOGJOB", InputXml);
        }

        /// <summary>Removes the collections the XML names for good.</summary>
        public string DeleteCollection(string InputXml)
        {
            return DeleteAll("COLLECTION", InputXml);
        }

        /// <summary>
        /// Removes every content revision the XML names (CONTENTREVISIONID elements) with its renditions and their
        /// files. An asset's current revision cannot be removed. Null, or error XML.
        /// </summary>
        public string DeleteContentRevision(string InputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, "CONTENTREVISION");
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No CONTENTREVISION given.");
            foreach (ulong ul_Id in lst_Ids)
            {
                if (DamStore.Instance.Get("CONTENTREVISION", ul_Id) == null)
                    return Fail("CONTENTREVISION_NOTFOUND", "CONTENTREVISION " + ul_Id + " does not exist.");
                if (DamStore.Instance.Parents("DIGITALASSET_CURRENTREVISION", ul_Id).Count > 0)
                    return Fail("CONTENTREVISION_ISCURRENT", "CONTENTREVISION " + ul_Id + " is the current revision of its asset.");
            }
            foreach (ulong ul_Id in lst_Ids)
            {
                foreach (ulong ul_Rendition in DamStore.Instance.Children("CONTENTREVISION_RENDITION", ul_Id))
                {
                    string str_File;
                    Dictionary<string, string> dic_Rendition = DamStore.Instance.Get("ASSETRENDITION", ul_Rendition);
                    if (dic_Rendition != null && dic_Rendition.TryGetValue("FILEPATH", out str_File) && File.Exists(str_File))
                        File.Delete(str_File);
                    DamStore.Instance.Delete("ASSETRENDITION", ul_Rendition);
                }
                DamStore.Instance.Delete("CONTENTREVISION", ul_Id);
            }
            return null;
        }

        /// <summary>Removes the assets the XML names for good.</summary>
        public string DeleteDigitalAsset(string InputXml, string OutputXml)
        {
            return DeleteAll("DIGITALASSET", InputXml);
        }

        /// <summary>
        /// Removes the file-notification jobs (the cataloger's notes of job folders) the XML names by FILENOTIFICATIONJOBID;
        /// an error when it names none or an unknown one.
        /// </summary>
        public string DeleteFileNotificationJobs(string InputXml)
        {
            return DeleteJobs("FILENOTIFICATIONJOB", InputXml);
        }

        /// <summary>
        /// Removes the DAM jobs the XML names by DAMJOBID, with their job folders (JOBPATH); an error when it names none
        /// or an unknown one.
        /// </summary>
        public string DeleteJob(string InputXml)
        {
            return DeleteJobs("DAMJOB", InputXml);
        }

        /// <summary>
        /// Removes the jobs of a type that the XML names, a DAMJOB with its job folder; an error when it names none or an
        /// unknown one.
        /// </summary>
        private string DeleteJobs(string str_Type, string InputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, str_Type);
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No " + str_Type + " given.");
            foreach (ulong ul_Id in lst_Ids)
                if (DamStore.Instance.Get(str_Type, ul_Id) == null)
                    return Fail(str_Type + "_NOTFOUND", str_Type + " " + ul_Id + " does not exist.");
            foreach (ulong ul_Id in lst_Ids)
            {
                Dictionary<string, string> dic_Job = DamStore.Instance.Get(str_Type, ul_Id);
                if (str_Type == "DAMJOB" && dic_Job.ContainsKey("JOBPATH") && Directory.Exists(dic_Job["JOBPATH"]))
                    Directory.Delete(dic_Job["JOBPATH"], true);
                DamStore.Instance.Delete(str_Type, ul_Id);
            }
            return null;
        }

        /// <summary>Removes the sections the XML names for good, with their sub-sections, assets and collections.</summary>
        public string DeleteSections(string InputXml, string OutputXml)
        {
            return DeleteAll("SECTION", InputXml);
        }

        /// <summary>
        /// Removes the security policies the XML names by SECURITYPOLICYID (or a comma list), with their
        /// relationships. Null on success, else error XML.
        /// </summary>
        public string DeleteSecurityPolicy(string InputXml)
        {
            foreach (ulong ul_Policy in Ids(InputXml, "SECURITYPOLICY"))
                if (DamStore.Instance.Get("SECURITYPOLICY", ul_Policy) == null)
                    return Fail("SECURITYPOLICY_NOTFOUND", "Security policy " + ul_Policy + " does not exist.");
            return DeleteAll("SECURITYPOLICY", InputXml);
        }

        /// <summary>Removes a vault with its root sections and all they hold. Null on success, else error XML.</summary>
        public string DeleteVault(ulong VaultID, string OutputXml)
        {
            if (DamStore.Instance.Get("VAULT", VaultID) == null)
                return Fail("VAULT_NOTFOUND", "Vault " + VaultID + " does not exist.");
            foreach (ulong ul_Section in DamStore.Instance.Children("VAULT_ROOTSECTION", VaultID))
                DamStore.Instance.DeleteTree("SECTION", ul_Section);
            DamStore.Instance.Delete("VAULT", VaultID);
            return null;
        }

        /// <summary>
        /// Takes the child assets the XML names (DIGITALASSETID elements) out of a compound asset: ParentID is the
        /// parent asset (its revisions lose them) or one of its content revisions (relationship
        /// CONTENTREVISION_CHILDASSET). Null, or error XML when the parent is unknown or a child is not its child.
        /// </summary>
        public string DisAssociateParentChild(ulong ParentID, string InputXml)
        {
            List<ulong> lst_Revisions;
            if (DamStore.Instance.Get("DIGITALASSET", ParentID) != null)
                lst_Revisions = DamStore.Instance.Children("DIGITALASSET_CONTENTREVISION", ParentID);
            else if (DamStore.Instance.Get("CONTENTREVISION", ParentID) != null)
                lst_Revisions = new List<ulong> { ParentID };
            else
                return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + ParentID + " does not exist.");
            List<ulong> lst_Children = Ids(InputXml, "DIGITALASSET");
            if (lst_Children.Count == 0)
                return Fail("INVALIDINPUT", "No DIGITALASSET given.");
            foreach (ulong ul_Child in lst_Children)
            {
                bool b_IsChild = false;
                foreach (ulong ul_Revision in lst_Revisions)
                    if (DamStore.Instance.Children("CONTENTREVISION_CHILDASSET", ul_Revision).Contains(ul_Child))
                    {
                        b_IsChild = true;
                        break;
                    }
                if (!b_IsChild)
                    return Fail("DIGITALASSET_NOTCHILD", "DIGITALASSET " + ul_Child + " is not a child of " + ParentID + ".");
            }
            foreach (ulong ul_Child in lst_Children)
                foreach (ulong ul_Revision in lst_Revisions)
                    DamStore.Instance.Unrelate("CONTENTREVISION_CHILDASSET", ul_Revision, ul_Child);
            return null;
        }

        /// <summary>
        /// Renders the file of a rendition to the target size and format: a plain stand-in for the renderer that
        /// writes the output file ({rendition id}_{width}x{height}.{format} in the store's rendered folder) from the
        /// input's bytes without rendering them. Null, or error XML when the rendition or its file is unknown.
        /// </summary>
        public string DynamicRendering(ulong AssetRenditionID, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest, out string RenderedFilePath)
        {
            RenderedFilePath = null;
            Dictionary<string, string> dic_Rendition = DamStore.Instance.Get("ASSETRENDITION", AssetRenditionID);
            string str_File;
            if (dic_Rendition == null || !dic_Rendition.TryGetValue("FILEPATH", out str_File))
                return Fail("ASSETRENDITION_NOTFOUND", "ASSETRENDITION " + AssetRenditionID + " does not exist.");
            return Render(str_File, AssetRenditionID.ToString(), TargetHeight, TargetWidth, TargetFormat, out RenderedFilePath);
        }

        /// <summary>
        /// Renders a file to the target size and format: a plain stand-in for the renderer that writes the output
        /// file from the input's bytes without rendering them; the action list is not applied. Null, or error XML
        /// when the file does not exist.
        /// </summary>
        public string DynamicRendering(string FilePath, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest, string ActionListXML, out string RenderedFilePath)
        {
            RenderedFilePath = null;
            return Render(FilePath, Path.GetFileNameWithoutExtension(FilePath ?? ""), TargetHeight, TargetWidth, TargetFormat, out RenderedFilePath);
        }

        private static string Render(string str_Source, string str_Stem, int i_Height, int i_Width, string str_Format, out string str_Rendered)
        {
            str_Rendered = null;
            if (string.IsNullOrEmpty(str_Source) || !File.Exists(str_Source))
                return Fail("FILENOTFOUND", "File " + str_Source + " does not exist.");
            if (string.IsNullOrEmpty(str_Format))
                str_Format = Path.GetExtension(str_Source).TrimStart('.');
            string str_Folder = DamStore.Instance.FileArea + "rendered/";
            Directory.CreateDirectory(str_Folder);
            str_Rendered = str_Folder + str_Stem + "_" + i_Width + "x" + i_Height + "." + str_Format.ToLowerInvariant();
            File.Copy(str_Source, str_Rendered, true);
            return null;
        }

        /// <summary>Runs a search request on the store; the output's root is SEARCHOUTPUTXML. Null on success, else error XML.</summary>
        public string ExecuteSearch(string InputXml, string SearchConfigurationXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, CallerID, false, ref OutputXml);
        }

        /// <summary>Freezes the assets the XML names (ISFROZEN 1).</summary>
        public string Freeze(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISFROZEN", "1");
        }

        /// <summary>Number of the sections, collections and assets in the caller's cart that are not in the recycle bin.</summary>
        public string GetCartContentCount(ref int Count)
        {
            Count = CartContents(CartOf(null)).Count;
            return null;
        }

        /// <summary>The contents of the caller's cart (or the one the CARTID attribute names) for each DIGITALASSET, COLLECTION
        /// and SECTION element of the request, sorted by its SORTCOLUMN/SORTORDER and filtered by its SEARCHFILTERS:
        /// SEARCHOUTPUTXML[@CARTID] with one {TYPE}COLLECTION per element; items in the recycle bin are left out.</summary>
        public string GetCartContents(string InputXml, ref string OutputXml)
        {
            XmlDocument obj_Input = new XmlDocument();
            obj_Input.LoadXml(InputXml);
            ulong ul_Cart = CartOf(InputXml);
            if (ul_Cart == 0)
                return Fail("CART_NOTFOUND", "No such cart of the caller.");
            StringBuilder sb_Searches = new StringBuilder("<SEARCHCOLLECTION>");
            foreach (XmlElement obj_Kind in obj_Input.DocumentElement.SelectNodes("DIGITALASSET|COLLECTION|SECTION"))
            {
                StringBuilder sb_Filters = new StringBuilder();
                foreach (XmlNode obj_Filter in obj_Kind.SelectNodes("SEARCHFILTERS/FILTER"))
                    sb_Filters.Append(obj_Filter.OuterXml);
                XmlNode obj_Column = obj_Kind.SelectSingleNode("SORTCOLUMN"), obj_Order = obj_Kind.SelectSingleNode("SORTORDER");
                sb_Searches.Append(RelatedSearch(obj_Kind.Name, "CART_" + obj_Kind.Name, "CARTID", ul_Cart, obj_Column == null ? "" : obj_Column.InnerText,
                    obj_Order == null ? "" : obj_Order.InnerText, sb_Filters.ToString()));
            }
            sb_Searches.Append("</SEARCHCOLLECTION>");
            string str_Output = null;
            string str_Error = DamStore.Instance.Search(sb_Searches.ToString(), CallerID, false, ref str_Output);
            if (str_Error != null)
                return str_Error;
            XmlDocument obj_Output = new XmlDocument();
            obj_Output.LoadXml(str_Output);
            obj_Output.DocumentElement.SetAttribute("CARTID", ul_Cart.ToString());
            OutputXml = obj_Output.OuterXml;
            return null;
        }

        /// <summary>The assets a collection holds (COLLECTION_DIGITALASSETS) that are not in the recycle bin, sorted as the
        /// COLLECTIONCONTENTS/DIGITALASSET sort arguments say: SEARCHOUTPUTXML/DIGITALASSETCOLLECTION.</summary>
        public string GetCollectionAssets(string CollectionID, string SortArgumentsXml, ref string OutputXml)
        {
            ulong ul_Collection;
            if (!ulong.TryParse(CollectionID, out ul_Collection) || DamStore.Instance.Get("COLLECTION", ul_Collection) == null)
                return Fail("COLLECTION_NOTFOUND", "Collection " + CollectionID + " does not exist.");
            XmlDocument obj_Sort = new XmlDocument();
            obj_Sort.LoadXml(string.IsNullOrEmpty(SortArgumentsXml) ? "<COLLECTIONCONTENTS/>" : SortArgumentsXml);
            XmlNode obj_Column = obj_Sort.SelectSingleNode("//DIGITALASSET/SORTCOLUMN"), obj_Order = obj_Sort.SelectSingleNode("//DIGITALASSET/SORTORDER");
            return DamStore.Instance.Search(RelatedSearch("DIGITALASSET", "COLLECTION_DIGITALASSETS", "COLLECTIONID", ul_Collection,
                obj_Column == null ? "" : obj_Column.InnerText, obj_Order == null ? "" : obj_Order.InnerText, ""), CallerID, false, ref OutputXml);
        }

        /// <summary>
        /// Runs the SEARCH of the asset whose linked assets (relationship DIGITALASSET_LINKASSET) are wanted; the
        /// output's root is its DIGITALASSETCOLLECTION. Null, or error XML.
        /// </summary>
        public string GetLinkedAssets(string InputXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, CallerID, true, ref OutputXml);
        }

        /// <summary>
        /// The highest right the calling user holds on a section (NONE, READ, WRITE, DELETE or FULLCONTROL), from
        /// the security policy that governs it (its own, else its nearest ancestor's); a section no policy governs
        /// is not secured (FULLCONTROL), and an administrator holds FULLCONTROL. Null on success, else error XML.
        /// </summary>
        public string GetMaxAccessRight(ulong SectionID, ref string AccessRight)
        {
            if (DamStore.Instance.Get("SECTION", SectionID) == null)
                return Fail("SECTION_NOTFOUND", "Section " + SectionID + " does not exist.");
            AccessRight = DamStore.Instance.AccessRight("SECTION", SectionID, CallerID);
            return null;
        }

        /// <summary>
        /// The calling user's highest right on the section with this PATH (as GetMaxAccessRight), and whether that
        /// section or one above it is marked as deleted. Null on success, else error XML.
        /// </summary>
        public string GetMaxAccessRightBySectionPath(string SectionPath, ref string AccessRight, ref bool IsDeleted)
        {
            string str_Path = (SectionPath ?? "").Trim().Trim('\\');
            ulong ul_Section = DamStore.FirstOf(DamStore.Instance.Find("SECTION", "PATH", str_Path));
            if (ul_Section == 0)
                return Fail("SECTION_NOTFOUND", "No section has the path " + SectionPath + ".");
            AccessRight = DamStore.Instance.AccessRight("SECTION", ul_Section, CallerID);
            IsDeleted = false;
            for (ulong ul_Id = ul_Section; ul_Id != 0 && !IsDeleted; ul_Id = DamStore.FirstOf(DamStore.Instance.Parents("SECTION_SUBSECTION", ul_Id)))
                IsDeleted = DamStore.Instance.Get("SECTION", ul_Id)["MARKEDASDELETED"] == "1";
            return null;
        }

        /// <summary>
        /// The calling user's highest right on each section the XML names by SECTIONID (or a comma list), as
        /// SECTIONCOLLECTION/SECTION{SECTIONID, ACCESSRIGHT}. Null on success, else error XML.
        /// </summary>
        public string GetMaxAccessRightEx(string InputXml, ref string OutputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, "SECTION");
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No SECTION given.");
            StringBuilder sb_Output = new StringBuilder("<SECTIONCOLLECTION>");
            foreach (ulong ul_Id in lst_Ids)
            {
                if (DamStore.Instance.Get("SECTION", ul_Id) == null)
                    return Fail("SECTION_NOTFOUND", "Section " + ul_Id + " does not exist.");
                sb_Output.AppendFormat("<SECTION><SECTIONID>{0}</SECTIONID><ACCESSRIGHT>{1}</ACCESSRIGHT></SECTION>", ul_Id, DamStore.Instance.AccessRight("SECTION", ul_Id, CallerID));
            }
            OutputXml = sb_Output.Append("</SECTIONCOLLECTION>").ToString();
            return null;
        }

        /// <summary>Adds one to the DOWNLOADCOUNT of every asset the XML names; null, or error XML.</summary>
        public string IncrementDownloadCounts(string InputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, "DIGITALASSET");
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No DIGITALASSET given.");
            foreach (ulong ul_Id in lst_Ids)
                if (DamStore.Instance.Get("DIGITALASSET", ul_Id) == null)
                    return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + ul_Id + " does not exist.");
            foreach (ulong ul_Id in lst_Ids)
            {
                string str_Count;
                int i_Count;
                DamStore.Instance.Get("DIGITALASSET", ul_Id).TryGetValue("DOWNLOADCOUNT", out str_Count);
                int.TryParse(str_Count, out i_Count);
                DamStore.Instance.Update("DIGITALASSET", ul_Id, new Dictionary<string, string> { { "DOWNLOADCOUNT", (i_Count + 1).ToString() } });
            }
            return null;
        }

        /// <summary>
        /// Whether the calling user's highest right on the section (as GetMaxAccessRight) is at least the right asked
        /// for (READ, WRITE, DELETE or FULLCONTROL). Null on success, else error XML.
        /// </summary>
        public string IsAccessAllowed(ulong SectionID, string AccessRight, out bool IsAllowed)
        {
            IsAllowed = false;
            if (DamStore.Instance.Get("SECTION", SectionID) == null)
                return Fail("SECTION_NOTFOUND", "Section " + SectionID + " does not exist.");
            if (DamStore.RightRank(AccessRight) == 0)
                return Fail("INVALIDACCESSRIGHT", "Access right '" + AccessRight + "' is not READ, WRITE, DELETE or FULLCONTROL.");
            IsAllowed = DamStore.RightRank(DamStore.Instance.AccessRight("SECTION", SectionID, CallerID)) >= DamStore.RightRank(AccessRight);
            return null;
        }

        /// <summary>
        /// Links assets to a source asset, both ways (relationship DIGITALASSET_LINKASSET). The source is the named
        /// asset marked with MarkAsSourceAssetForLink, else the one the caller marked, else the first asset the XML
        /// names; the other named assets are linked to it. Null, or error XML.
        /// </summary>
        public string LinkAssets(string InputXml)
        {
            return Link(InputXml, true);
        }

        /// <summary>Links (or unlinks) the assets the XML names to their source asset, both ways.</summary>
        private string Link(string InputXml, bool b_Link)
        {
            List<ulong> lst_Ids = Ids(InputXml, "DIGITALASSET");
            foreach (ulong ul_Id in lst_Ids)
                if (DamStore.Instance.Get("DIGITALASSET", ul_Id) == null)
                    return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + ul_Id + " does not exist.");
            ulong ul_Source = 0;
            foreach (ulong ul_Id in lst_Ids)
            {
                Dictionary<string, string> dic_Asset = DamStore.Instance.Get("DIGITALASSET", ul_Id);
                if (dic_Asset.ContainsKey("ISLINKSOURCE") && dic_Asset["ISLINKSOURCE"] == "1")
                {
                    ul_Source = ul_Id;
                    break;
                }
            }
            if (ul_Source == 0)
                foreach (ulong ul_Linked in DamStore.Instance.Find("DIGITALASSET", "ISLINKSOURCE", "1"))
                    if (ul_Source == 0 && DamStore.Instance.Get("DIGITALASSET", ul_Linked)["LINKSOURCEBY"] == CallerID)
                        ul_Source = ul_Linked;
            if (ul_Source == 0)
                ul_Source = DamStore.FirstOf(lst_Ids);
            lst_Ids.Remove(ul_Source);
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No DIGITALASSET to " + (b_Link ? "link" : "unlink") + ".");
            foreach (ulong ul_Id in lst_Ids)
            {
                if (b_Link)
                {
                    DamStore.Instance.Relate("DIGITALASSET_LINKASSET", "DIGITALASSET", ul_Source, "DIGITALASSET", ul_Id);
                    DamStore.Instance.Relate("DIGITALASSET_LINKASSET", "DIGITALASSET", ul_Id, "DIGITALASSET", ul_Source);
                }
                else
                {
                    DamStore.Instance.Unrelate("DIGITALASSET_LINKASSET", ul_Source, ul_Id);
                    DamStore.Instance.Unrelate("DIGITALASSET_LINKASSET", ul_Id, ul_Source);
                }
            }
            return null;
        }

        /// <summary>Locks the assets the XML names (ISLOCKED 1).</summary>
        public string Lock(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISLOCKED", "1");
        }

        /// <summary>Empties the caller's recycle bin: removes for good the sections, collections and assets in the bin that the
        /// caller created (the store keeps no record of who deleted an object).</summary>
        public string MarkAllForPermanentDelete()
        {
            lock (DamStore.Instance)
            {
                foreach (string str_Type in arr_CartTypes)
                    foreach (ulong ul_Id in DamStore.Instance.Find(str_Type, "MARKEDASDELETED", "1"))
                        if (Field(DamStore.Instance.Get(str_Type, ul_Id), "CREATEDBY") == (CallerID ?? ""))
                            DamStore.Instance.DeleteTree(str_Type, ul_Id);
            }
            return null;
        }

        /// <summary>
        /// Marks an asset as the caller's source for linking (ISLINKSOURCE 1, LINKSOURCEBY the caller); the caller's
        /// earlier source loses the mark. Null, or error XML.
        /// </summary>
        public string MarkAsSourceAssetForLink(string DigitalAssetID)
        {
            List<ulong> lst_Ids = Ids(DigitalAssetID, "DIGITALASSET");
            if (lst_Ids.Count != 1)
                return Fail("INVALIDINPUT", "One DIGITALASSET must be given.");
            if (DamStore.Instance.Get("DIGITALASSET", lst_Ids[0]) == null)
                return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + lst_Ids[0] + " does not exist.");
            foreach (ulong ul_Earlier in DamStore.Instance.Find("DIGITALASSET", "LINKSOURCEBY", CallerID))
                DamStore.Instance.Update("DIGITALASSET", ul_Earlier, new Dictionary<string, string> { { "ISLINKSOURCE", "0" }, { "LINKSOURCEBY", "" } });
            DamStore.Instance.Update("DIGITALASSET", lst_Ids[0], new Dictionary<string, string> { { "ISLINKSOURCE", "1" }, { "LINKSOURCEBY", CallerID ?? "" } });
            return null;
        }

        /// <summary>Moves the collections the XML names to the recycle bin (MARKEDASDELETED 1).</summary>
        public string MarkCollectionForDelete(string InputXml)
        {
            return SetField("COLLECTION", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>Moves the assets the XML names to the recycle bin (MARKEDASDELETED 1).</summary>
        public string MarkDigitalAssetForDelete(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>Removes for good the recycle-bin items an IDCOLLECTION names (comma-separated ids in its DIGITALASSETID,
        /// SECTIONID and COLLECTIONID elements); an error when it names none or one that is not in the bin.</summary>
        public string MarkForPermanentDelete(string InputXml)
        {
            List<KeyValuePair<string, ulong>> lst_Items = Named(InputXml);
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "Nothing to delete.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                if (Field(DamStore.Instance.Get(obj_Item.Key, obj_Item.Value), "MARKEDASDELETED") != "1")
                    return Fail("NOTINRECYCLEBIN", obj_Item.Key + " " + obj_Item.Value + " is not in the recycle bin.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                DamStore.Instance.DeleteTree(obj_Item.Key, obj_Item.Value);
            return null;
        }

        /// <summary>Moves the sections the XML names to the recycle bin (MARKEDASDELETED 1).</summary>
        public string MarkSectionForDelete(string InputXml)
        {
            return SetField("SECTION", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>Moves everything in the caller's cart into a section and takes it out of the cart; CartContentCount is
        /// what the cart then holds. Items that cannot go there (a section into its own tree) stay in the cart.</summary>
        public string MoveFromCart(ulong SectionID, ref int CartContentCount)
        {
            string str_Selection = null;
            bool b_Partial = false;
            return CartToSection(SectionID, ref str_Selection, false, true, false, ref b_Partial, ref CartContentCount);
        }

        /// <summary>
        /// Moves the sections the XML names by SECTIONID (or a comma list) under the target section: re-relates
        /// SECTION_SUBSECTION (and SECTION_VAULT to the target's vault), puts each last in the target's sort order and
        /// renews the PATHs below it. A section cannot move under itself or under one of its own sub-sections.
        /// Null on success, else error XML.
        /// </summary>
        public string MoveSections(ulong TargetSectionID, string InputXml)
        {
            if (DamStore.Instance.Get("SECTION", TargetSectionID) == null)
                return Fail("SECTION_NOTFOUND", "Section " + TargetSectionID + " does not exist.");
            List<ulong> lst_Ids = Ids(InputXml, "SECTION");
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No SECTION given.");
            foreach (ulong ul_Id in lst_Ids)
            {
                if (DamStore.Instance.Get("SECTION", ul_Id) == null)
                    return Fail("SECTION_NOTFOUND", "Section " + ul_Id + " does not exist.");
                for (ulong ul_Up = TargetSectionID; ul_Up != 0; ul_Up = DamStore.FirstOf(DamStore.Instance.Parents("SECTION_SUBSECTION", ul_Up)))
                    if (ul_Up == ul_Id)
                        return Fail("SECTION_MOVEINTOITSELF", "Section " + ul_Id + " cannot move under itself.");
            }
            ulong ul_Vault = DamStore.FirstOf(DamStore.Instance.Children("SECTION_VAULT", TargetSectionID));
            foreach (ulong ul_Id in lst_Ids)
            {
                DamStore.Instance.Unrelate("SECTION_SUBSECTION", null, ul_Id);
                DamStore.Instance.Unrelate("VAULT_ROOTSECTION", null, ul_Id);
                DamStore.Instance.Update("SECTION", ul_Id, new Dictionary<string, string> { { "SORTORDER", (DamStore.Instance.Children("SECTION_SUBSECTION", TargetSectionID).Count + 1).ToString() } });
                DamStore.Instance.Relate("SECTION_SUBSECTION", "SECTION", TargetSectionID, "SECTION", ul_Id);
                if (ul_Vault != 0)
                    SetVault(ul_Id, ul_Vault);
                DamStore.Instance.RenewPath(ul_Id);
            }
            return null;
        }

        /// <summary>Adds every asset in the caller's cart to a collection (COLLECTION_DIGITALASSETS); the cart keeps them.</summary>
        public string PasteFromCartForCollection(ulong CollectionID)
        {
            return CartToCollection(CollectionID, null);
        }

        /// <summary>Copies everything in the caller's cart into a section: new sections (with what they hold), collections and
        /// assets (sharing the original's revisions and renditions) under it; the cart keeps its items.</summary>
        public string PasteFromCartForSection(ulong SectionID)
        {
            string str_Selection = null;
            bool b_Partial = false;
            int i_Count = 0;
            return CartToSection(SectionID, ref str_Selection, false, false, false, ref b_Partial, ref i_Count);
        }

        /// <summary>Copies the cart items the XML names into a section, as PasteFromCartForSection. With ValidationRequired,
        /// when some cannot go there (not in the cart, or a section into its own tree) nothing is copied: the XML is
        /// cut down to those that can, PartialCopyMovePossible tells whether any can, and an error is returned.</summary>
        public string PasteSelectedContentsFromCartForSection(ulong SectionID, ref string InputXml, bool ValidationRequired, ref bool PartialCopyMovePossible)
        {
            int i_Count = 0;
            return CartToSection(SectionID, ref InputXml, true, false, ValidationRequired, ref PartialCopyMovePossible, ref i_Count);
        }

        /// <summary>Adds the assets the XML names to a collection; an error, with nothing added, when one is not in the cart.</summary>
        public string PasteSelectiveAssetsFromCartForCollection(ulong CollectionID, string InputXml)
        {
            return CartToCollection(CollectionID, InputXml);
        }

        /// <summary>Takes the assets the XML names out of a collection (the assets themselves stay).</summary>
        public string RemoveFromCollection(ulong CollectionID, string InputXml)
        {
            if (DamStore.Instance.Get("COLLECTION", CollectionID) == null)
                return Fail("COLLECTION_NOTFOUND", "Collection " + CollectionID + " does not exist.");
            List<ulong> lst_Assets = Ids(InputXml, "DIGITALASSET");
            if (lst_Assets.Count == 0)
                return Fail("INVALIDINPUT", "No DIGITALASSET given.");
            foreach (ulong ul_Asset in lst_Assets)
                DamStore.Instance.Unrelate("COLLECTION_DIGITALASSETS", CollectionID, ul_Asset);
            return null;
        }

        /// <summary>Brings the collections the XML names back from the recycle bin (MARKEDASDELETED 0).</summary>
        public string RestoreCollections(string InputXml)
        {
            return SetField("COLLECTION", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>Brings the sections, collections and assets the three XMLs name (each may be null) back from the recycle bin.</summary>
        public string RestoreContents(string SectionXml, string CollectionXml, string DigitalAssetXml)
        {
            List<KeyValuePair<string, ulong>> lst_Items = new List<KeyValuePair<string, ulong>>();
            lst_Items.AddRange(Named(SectionXml));
            lst_Items.AddRange(Named(CollectionXml));
            lst_Items.AddRange(Named(DigitalAssetXml));
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "Nothing to restore.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                if (DamStore.Instance.Get(obj_Item.Key, obj_Item.Value) == null)
                    return Fail(obj_Item.Key + "_NOTFOUND", obj_Item.Key + " " + obj_Item.Value + " does not exist.");
            foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                DamStore.Instance.Update(obj_Item.Key, obj_Item.Value, new Dictionary<string, string> { { "MARKEDASDELETED", "0" } });
            return null;
        }

        /// <summary>Brings the assets the XML names back from the recycle bin (MARKEDASDELETED 0).</summary>
        public string RestoreDigitalAssets(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>Brings the sections the XML names back from the recycle bin (MARKEDASDELETED 0).</summary>
        public string RestoreSections(string InputXml)
        {
            return SetField("SECTION", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>
        /// Brings expired assets back: every asset the XML names gets ASSETEXPIRED 0 and, when its DIGITALASSET
        /// element has one, a new EXPIRYDATE. Null, or error XML.
        /// </summary>
        public string ReviveAssets(string InputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, "DIGITALASSET");
            string str_Error = SetField("DIGITALASSET", InputXml, "ASSETEXPIRED", "0");
            if (str_Error != null || !InputXml.TrimStart().StartsWith("<"))
                return str_Error;
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Item in Items(obj_Doc, "DIGITALASSET"))
            {
                XmlNode obj_Id = obj_Item.SelectSingleNode("DIGITALASSETID"), obj_Expiry = obj_Item.SelectSingleNode("EXPIRYDATE");
                ulong ul_Id;
                if (obj_Id != null && obj_Expiry != null && ulong.TryParse(obj_Id.InnerText.Trim(), out ul_Id) && lst_Ids.Contains(ul_Id))
                    DamStore.Instance.Update("DIGITALASSET", ul_Id, new Dictionary<string, string> { { "EXPIRYDATE", obj_Expiry.InnerText } });
            }
            return null;
        }

        /// <summary>Moves the cart items the XML names into a section, as MoveFromCart, validated as
        /// PasteSelectedContentsFromCartForSection.</summary>
        public string SelectiveMoveFromCart(ulong SectionID, ref string InputXml, bool ValidationRequired, ref bool PartialCopyMovePossible, ref int CartContentCount)
        {
            return CartToSection(SectionID, ref InputXml, true, true, ValidationRequired, ref PartialCopyMovePossible, ref CartContentCount);
        }

        /// <summary>
        /// Puts a section under a security policy: at level Section (or SectionAndAssetsInSection) the section's
        /// SECTION_SECURITYPOLICY, at AssetsInSection (or SectionAndAssetsInSection) the DIGITALASSET_SECURITYPOLICY
        /// of each asset in it, replacing any policy they had; a non-empty OwnerID becomes the section's OWNERID.
        /// Null on success, else error XML.
        /// </summary>
        public string SetAccessRights(ulong SectionID, string OwnerID, ulong SecurityPolicyID, Welbeza.Solutions.Facade.CommonFacade.DAM_SecurityPolicyLevel Level)
        {
            if (DamStore.Instance.Get("SECTION", SectionID) == null)
                return Fail("SECTION_NOTFOUND", "Section " + SectionID + " does not exist.");
            if (DamStore.Instance.Get("SECURITYPOLICY", SecurityPolicyID) == null)
                return Fail("SECURITYPOLICY_NOTFOUND", "Security policy " + SecurityPolicyID + " does not exist.");
            if (Level != Welbeza.Solutions.Facade.CommonFacade.DAM_SecurityPolicyLevel.AssetsInSection)
            {
                DamStore.Instance.Unrelate("SECTION_SECURITYPOLICY", SectionID, null);
                DamStore.Instance.Relate("SECTION_SECURITYPOLICY", "SECTION", SectionID, "SECURITYPOLICY", SecurityPolicyID);
            }
            if (Level != Welbeza.Solutions.Facade.CommonFacade.DAM_SecurityPolicyLevel.Section)
                foreach (ulong ul_Asset in DamStore.Instance.Children("SECTION_DIGITALASSET", SectionID))
                {
                    DamStore.Instance.Unrelate("DIGITALASSET_SECURITYPOLICY", ul_Asset, null);
                    DamStore.Instance.Relate("DIGITALASSET_SECURITYPOLICY", "DIGITALASSET", ul_Asset, "SECURITYPOLICY", SecurityPolicyID);
                }
            if (!string.IsNullOrEmpty(OwnerID))
                DamStore.Instance.Update("SECTION", SectionID, new Dictionary<string, string> { { "OWNERID", OwnerID } });
            return null;
        }

        /// <summary>
        /// Makes one of an asset's content revisions its current one, with that revision's original, preview and
        /// thumbnail renditions as the asset's current ones. Null, or error XML when the revision is not the asset's.
        /// </summary>
        public string SetAsCurrentContentRevision(ulong DigitalAssetID, ulong ContentRevisionID)
        {
            if (DamStore.Instance.Get("DIGITALASSET", DigitalAssetID) == null)
                return Fail("DIGITALASSET_NOTFOUND", "DIGITALASSET " + DigitalAssetID + " does not exist.");
            if (!DamStore.Instance.Children("DIGITALASSET_CONTENTREVISION", DigitalAssetID).Contains(ContentRevisionID))
                return Fail("CONTENTREVISION_NOTFOUND", "CONTENTREVISION " + ContentRevisionID + " is not a revision of DIGITALASSET " + DigitalAssetID + ".");
            DamStore.Instance.Unrelate("DIGITALASSET_CURRENTREVISION", DigitalAssetID, null);
            DamStore.Instance.Relate("DIGITALASSET_CURRENTREVISION", "DIGITALASSET", DigitalAssetID, "CONTENTREVISION", ContentRevisionID);
            foreach (ulong ul_Rendition in DamStore.Instance.Children("CONTENTREVISION_RENDITION", ContentRevisionID))
            {
                string str_Kind;
                if (!DamStore.Instance.Get("ASSETRENDITION", ul_Rendition).TryGetValue("RENDITIONTYPE", out str_Kind))
                    continue;
                str_Kind = str_Kind.ToUpperInvariant();
                if (str_Kind != "ORIGINAL" && str_Kind != "PREVIEW" && str_Kind != "THUMBNAIL")
                    continue;
                DamStore.Instance.Unrelate("DIGITALASSET_CURRENT" + str_Kind + "RENDITION", DigitalAssetID, null);
                DamStore.Instance.Relate("DIGITALASSET_CURRENT" + str_Kind + "RENDITION", "DIGITALASSET", DigitalAssetID, "ASSETRENDITION", ul_Rendition);
            }
            return null;
        }

        /// <summary>
        /// Stores an asset-descriptor configuration as CONFIGURATIONXML: on the section at level Section, on each
        /// asset in the section at AssetsInSection. Null on success, else error XML.
        /// </summary>
        public string SetSectionConfiguration(ulong SectionID, string ConfigurationXml, Welbeza.Solutions.Facade.CommonFacade.DAM_AssetDescriptorLevel Level)
        {
            if (DamStore.Instance.Get("SECTION", SectionID) == null)
                return Fail("SECTION_NOTFOUND", "Section " + SectionID + " does not exist.");
            if (!string.IsNullOrEmpty(ConfigurationXml))
            {
                try
                {
                    new XmlDocument().LoadXml(ConfigurationXml);
                }
                catch (XmlException ex)
                {
                    return Fail("INVALIDCONFIGURATION", ex.Message);
                }
            }
            List<KeyValuePair<string, ulong>> lst_Targets = new List<KeyValuePair<string, ulong>>();
            if (Level == Welbeza.Solutions.Facade.CommonFacade.DAM_AssetDescriptorLevel.Section)
                lst_Targets.Add(new KeyValuePair<string, ulong>("SECTION", SectionID));
            else
                foreach (ulong ul_Asset in DamStore.Instance.Children("SECTION_DIGITALASSET", SectionID))
                    lst_Targets.Add(new KeyValuePair<string, ulong>("DIGITALASSET", ul_Asset));
            foreach (KeyValuePair<string, ulong> obj_Target in lst_Targets)
                DamStore.Instance.UpdateEntity(obj_Target.Key, obj_Target.Value, new Dictionary<string, string> { { "CONFIGURATIONXML", ConfigurationXml ?? "" } }, CallerID);
            return null;
        }

        /// <summary>Unfreezes the assets the XML names (ISFROZEN 0).</summary>
        public string UnFreeze(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISFROZEN", "0");
        }

        /// <summary>
        /// Removes the links between a source asset and the other assets the XML names, both ways; the source is
        /// found as in LinkAssets. Null, or error XML.
        /// </summary>
        public string UnLinkAssets(string InputXml)
        {
            return Link(InputXml, false);
        }

        /// <summary>Unlocks the assets the XML names (ISLOCKED 0).</summary>
        public string UnLock(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISLOCKED", "0");
        }

        /// <summary>Takes the source-for-linking mark off an asset (ISLINKSOURCE 0); null, or error XML.</summary>
        public string UnMarkAsSourceAssetForLink(string DigitalAssetID)
        {
            string str_Error = SetField("DIGITALASSET", DigitalAssetID, "ISLINKSOURCE", "0");
            return str_Error ?? SetField("DIGITALASSET", DigitalAssetID, "LINKSOURCEBY", "");
        }

        /// <summary>
        /// Sets the fields given in each ASSETRENDITION element of the XML on the rendition its ASSETRENDITIONID
        /// names; a FILEPATH naming a file replaces the rendition's file (copied into the store). Null, or error XML.
        /// </summary>
        public string UpdateAssetRendition(string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            List<XmlElement> lst_Items = Items(obj_Doc, "ASSETRENDITION");
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "No ASSETRENDITION to update.");
            foreach (XmlElement obj_Item in lst_Items)
            {
                Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Item);
                string str_Id, str_File;
                ulong ul_Id;
                if (!dic_Fields.TryGetValue("ASSETRENDITIONID", out str_Id) || !ulong.TryParse(str_Id, out ul_Id) || DamStore.Instance.Get("ASSETRENDITION", ul_Id) == null)
                    return Fail("ASSETRENDITION_NOTFOUND", "ASSETRENDITION " + str_Id + " does not exist.");
                if (dic_Fields.TryGetValue("FILEPATH", out str_File))
                {
                    if (!File.Exists(str_File))
                        return Fail("FILENOTFOUND", "File " + str_File + " does not exist.");
                    string str_Name = Path.GetFileName(str_File);
                    string str_Stored = DamStore.Instance.FileArea + ul_Id + "/" + str_Name;
                    Directory.CreateDirectory(Path.GetDirectoryName(str_Stored));
                    File.Copy(str_File, str_Stored, true);
                    dic_Fields["FILEPATH"] = str_Stored;
                    dic_Fields["NAME"] = str_Name;
                    dic_Fields["FILESIZE"] = new FileInfo(str_Stored).Length.ToString();
                    dic_Fields["FILEFORMAT"] = Path.GetExtension(str_Name).TrimStart('.').ToUpperInvariant();
                    dic_Fields["FILESYSTEM"] = "<FILE><OBJECTID>" + ul_Id + "</OBJECTID><PATH>" + SecurityElement.Escape(str_Stored) + "</PATH><NAME>"
                        + SecurityElement.Escape(str_Name) + "</NAME><ONMEDIASERVER>false</ONMEDIASERVER></FILE>";
                }
                DamStore.Instance.UpdateEntity("ASSETRENDITION", ul_Id, dic_Fields, CallerID);
            }
            return null;
        }

        /// <summary>Sets the fields given in each COLLECTION element on the collection its COLLECTIONID names.</summary>
        public string UpdateCollection(string InputXml)
        {
            return UpdateAll("COLLECTION", InputXml);
        }

        /// <summary>Sets the fields given in each DIGITALASSET element on the asset its DIGITALASSETID names.</summary>
        public string UpdateDigitalAsset(string InputXml)
        {
            return UpdateAll("DIGITALASSET", InputXml);
        }

        /// <summary>Sets the fields given in each DAMJOB of the XML (e.g. STATUS Canceled) on the job its DAMJOBID names.</summary>
        public string UpdateJob(string InputXml)
        {
            return UpdateAll("DAMJOB", InputXml);
        }

        /// <summary>Sets the fields given in each SECTION element on the section its SECTIONID names; a new NAME renews the PATHs.</summary>
        public string UpdateSection(string InputXml)
        {
            return UpdateAll("SECTION", InputXml);
        }

        /// <summary>
        /// Sets the fields given (POLICYNAME, DESCRIPTION, ACCESSLIST) on each SECURITYPOLICY the XML names by
        /// SECURITYPOLICYID, checked as on create. Null on success, else error XML.
        /// </summary>
        public string UpdateSecurityPolicy(string InputXml)
        {
            string str_Error = CheckSecurityPolicies(InputXml, false);
            return str_Error ?? UpdateAll("SECURITYPOLICY", InputXml);
        }

        /// <summary>
        /// Reorders sections: each SECTION element of the XML names a SECTIONID and gets its SORTORDER, or, when it
        /// gives none, its position (1, 2, ...) among the SECTION elements. Null on success, else error XML.
        /// </summary>
        public string UpdateSortOrder(string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            try
            {
                obj_Doc.LoadXml(InputXml ?? "");
            }
            catch (XmlException ex)
            {
                return Fail("INVALIDINPUT", ex.Message);
            }
            List<XmlElement> lst_Items = Items(obj_Doc, "SECTION");
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "No SECTION given.");
            List<KeyValuePair<ulong, string>> lst_Orders = new List<KeyValuePair<ulong, string>>();
            foreach (XmlElement obj_Item in lst_Items)
            {
                ulong ul_Id;
                XmlNode obj_Id = obj_Item.SelectSingleNode("SECTIONID"), obj_Order = obj_Item.SelectSingleNode("SORTORDER");
                if (obj_Id == null || !ulong.TryParse(obj_Id.InnerText.Trim(), out ul_Id) || DamStore.Instance.Get("SECTION", ul_Id) == null)
                    return Fail("SECTION_NOTFOUND", "Section " + (obj_Id == null ? "" : obj_Id.InnerText.Trim()) + " does not exist.");
                int i_Order;
                string str_Order = obj_Order == null ? (lst_Orders.Count + 1).ToString() : obj_Order.InnerText.Trim();
                if (!int.TryParse(str_Order, out i_Order))
                    return Fail("INVALIDSORTORDER", "Sort order '" + str_Order + "' is not a number.");
                lst_Orders.Add(new KeyValuePair<ulong, string>(ul_Id, i_Order.ToString()));
            }
            foreach (KeyValuePair<ulong, string> obj_Order in lst_Orders)
                DamStore.Instance.UpdateEntity("SECTION", obj_Order.Key, new Dictionary<string, string> { { "SORTORDER", obj_Order.Value } }, CallerID);
            return null;
        }

        /// <summary>
        /// Sets the fields given on each VAULT the XML names by VAULTID; a new NAME renames its root sections, a
        /// SECURITYPOLICYID puts them under that policy. Null on success, else error XML.
        /// </summary>
        public string UpdateVault(string InputXml)
        {
            string str_Error = UpdateAll("VAULT", InputXml);
            if (str_Error != null)
                return str_Error;
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            foreach (XmlElement obj_Vault in Items(obj_Doc, "VAULT"))
            {
                ulong ul_Vault = ulong.Parse(obj_Vault.SelectSingleNode("VAULTID").InnerText.Trim());
                SetVaultPolicy(ul_Vault, obj_Vault);
                if (obj_Vault.SelectSingleNode("NAME") != null)
                    foreach (ulong ul_Section in DamStore.Instance.Children("VAULT_ROOTSECTION", ul_Vault))
                        DamStore.Instance.UpdateEntity("SECTION", ul_Section, new Dictionary<string, string> { { "NAME", obj_Vault.SelectSingleNode("NAME").InnerText.Trim() } }, CallerID);
            }
            return null;
        }
        #region Store helpers

        private static readonly string[] arr_CartTypes = { "SECTION", "COLLECTION", "DIGITALASSET" };

        private static string Field(Dictionary<string, string> dic_Fields, string str_Field)
        {
            string str_Value;
            return dic_Fields != null && dic_Fields.TryGetValue(str_Field, out str_Value) ? str_Value : null;
        }

        /// <summary>
        /// The cart a request's CARTID attribute names when it is the caller's, 0 when it is not; without one the
        /// caller's cart (CART with the caller's USERID, related USER_CART to the user), created on first use.
        /// </summary>
        private ulong CartOf(string str_Xml)
        {
            string str_User = CallerID ?? "";
            ulong ul_Cart;
            if (!string.IsNullOrEmpty(str_Xml) && str_Xml.TrimStart().StartsWith("<"))
            {
                XmlDocument obj_Doc = new XmlDocument();
                obj_Doc.LoadXml(str_Xml);
                string str_CartID = obj_Doc.DocumentElement.GetAttribute("CARTID");
                if (str_CartID.Length > 0)
                    return ulong.TryParse(str_CartID, out ul_Cart) && Field(DamStore.Instance.Get("CART", ul_Cart), "USERID") == str_User ? ul_Cart : 0;
            }
            lock (DamStore.Instance)
            {
                foreach (ulong ul_Found in DamStore.Instance.Find("CART", "USERID", str_User))
                    return ul_Found;
                ulong ul_User;
                ulong.TryParse(str_User, out ul_User);
                string str_Name = Field(DamStore.Instance.Get("USER", ul_User), "LOGINNAME") ?? str_User;
                ul_Cart = DamStore.Instance.Create("CART", new Dictionary<string, string> { { "USERID", str_User }, { "NAME", "Cart of " + str_Name } });
                if (DamStore.Instance.Get("USER", ul_User) != null)
                    DamStore.Instance.Relate("USER_CART", "USER", ul_User, "CART", ul_Cart);
                return ul_Cart;
            }
        }

        /// <summary>The sections, collections and assets an XML names by {TYPE}ID elements.</summary>
        private static List<KeyValuePair<string, ulong>> Named(string str_Xml)
        {
            List<KeyValuePair<string, ulong>> lst_Items = new List<KeyValuePair<string, ulong>>();
            if (string.IsNullOrEmpty(str_Xml) || !str_Xml.TrimStart().StartsWith("<"))
                return lst_Items;
            foreach (string str_Type in arr_CartTypes)
                foreach (ulong ul_Id in Ids(str_Xml, str_Type))
                    lst_Items.Add(new KeyValuePair<string, ulong>(str_Type, ul_Id));
            return lst_Items;
        }

        /// <summary>What a cart holds (CART_SECTION, CART_COLLECTION, CART_DIGITALASSET) that is not in the recycle bin.</summary>
        private static List<KeyValuePair<string, ulong>> CartContents(ulong ul_Cart)
        {
            List<KeyValuePair<string, ulong>> lst_Items = new List<KeyValuePair<string, ulong>>();
            foreach (string str_Type in arr_CartTypes)
                foreach (ulong ul_Id in DamStore.Instance.Children("CART_" + str_Type, ul_Cart))
                {
                    Dictionary<string, string> dic_Item = DamStore.Instance.Get(str_Type, ul_Id);
                    if (dic_Item != null && Field(dic_Item, "MARKEDASDELETED") != "1")
                        lst_Items.Add(new KeyValuePair<string, ulong>(str_Type, ul_Id));
                }
            return lst_Items;
        }

        /// <summary>A search for the entities of a type related to one parent, outside the recycle bin, sorted.</summary>
        private static string RelatedSearch(string str_Type, string str_Relationship, string str_ParentField, ulong ul_Parent, string str_SortColumn, string str_SortOrder, string str_MoreFilters)
        {
            StringBuilder sb_Search = new StringBuilder();
            sb_Search.Append("<SEARCH><TARGETOBJECT>").Append(str_Type).Append("</TARGETOBJECT><TARGETENTITY><FILTERLIST>");
            sb_Search.AppendFormat("<FILTER><EXPRESSION>{0}</EXPRESSION><OPERATOR>EQUALTO</OPERATOR><EXPRESSIONVALUE>{1}</EXPRESSIONVALUE><RELATIONSHIPNAME>{2}</RELATIONSHIPNAME></FILTER>",
                str_ParentField, ul_Parent, str_Relationship);
            sb_Search.Append("<FILTER><EXPRESSION>MARKEDASDELETED</EXPRESSION><OPERATOR>EQUALTO</OPERATOR><EXPRESSIONVALUE>0</EXPRESSIONVALUE></FILTER>");
            sb_Search.Append(str_MoreFilters).Append("</FILTERLIST><SORTLIST><SORTEXPRESSION><COLUMNNAME>").Append(SecurityElement.Escape(str_SortColumn.Trim()));
            sb_Search.Append("</COLUMNNAME><SORTORDER>").Append(SecurityElement.Escape(str_SortOrder.Trim())).Append("</SORTORDER></SORTEXPRESSION></SORTLIST></TARGETENTITY></SEARCH>");
            return sb_Search.ToString();
        }

        /// <summary>Whether a section is the given one or lies under it.</summary>
        private static bool IsInTree(ulong ul_Section, ulong ul_Root)
        {
            for (ulong ul_At = ul_Section; ul_At != 0; )
            {
                if (ul_At == ul_Root)
                    return true;
                ul_At = DamStore.FirstOf(DamStore.Instance.Parents("SECTION_SUBSECTION", ul_At));
            }
            return false;
        }

        /// <summary>
        /// Copies (or with Move, moves) the caller's cart items, or with Selective those of them the XML names, into a
        /// section; moved items leave the cart. Items that cannot go there (not in the cart, a section into its own
        /// tree) are skipped, or with Validate (or when none can go) stop the call: the XML is cut down to those that
        /// can, Partial tells whether any can, and an error is returned.
        /// </summary>
        private string CartToSection(ulong ul_Section, ref string str_Selection, bool b_Selective, bool b_Move, bool b_Validate, ref bool b_Partial, ref int i_CartCount)
        {
            if (DamStore.Instance.Get("SECTION", ul_Section) == null)
                return Fail("SECTION_NOTFOUND", "Section " + ul_Section + " does not exist.");
            lock (DamStore.Instance)
            {
                ulong ul_Cart = CartOf(null);
                List<KeyValuePair<string, ulong>> lst_InCart = CartContents(ul_Cart);
                List<KeyValuePair<string, ulong>> lst_Items = b_Selective ? Named(str_Selection) : lst_InCart;
                if (lst_Items.Count == 0)
                    return Fail("INVALIDINPUT", b_Selective ? "No cart item selected." : "The cart is empty.");
                List<KeyValuePair<string, ulong>> lst_Valid = new List<KeyValuePair<string, ulong>>();
                StringBuilder sb_Valid = new StringBuilder("<CARTCONTENT>");
                foreach (KeyValuePair<string, ulong> obj_Item in lst_Items)
                    if (lst_InCart.Contains(obj_Item) && !(obj_Item.Key == "SECTION" && IsInTree(ul_Section, obj_Item.Value)))
                    {
                        lst_Valid.Add(obj_Item);
                        sb_Valid.AppendFormat("<{0}><{0}ID>{1}</{0}ID></{0}>", obj_Item.Key, obj_Item.Value);
                    }
                if (lst_Valid.Count < lst_Items.Count && (b_Validate || lst_Valid.Count == 0))
                {
                    b_Partial = lst_Valid.Count > 0;
                    if (b_Selective)
                        str_Selection = sb_Valid.Append("</CARTCONTENT>").ToString();
                    return Fail("PARTIALCOPYMOVE", (lst_Items.Count - lst_Valid.Count) + " of " + lst_Items.Count + " items cannot go into section " + ul_Section + ".");
                }
                foreach (KeyValuePair<string, ulong> obj_Item in lst_Valid)
                {
                    if (!b_Move)
                    {
                        CopyInto(obj_Item.Key, obj_Item.Value, ul_Section);
                        continue;
                    }
                    string str_Relationship = obj_Item.Key == "SECTION" ? "SECTION_SUBSECTION" : "SECTION_" + obj_Item.Key;
                    DamStore.Instance.Unrelate(str_Relationship, null, obj_Item.Value);
                    DamStore.Instance.Unrelate("VAULT_ROOTSECTION", null, obj_Item.Value);
                    DamStore.Instance.Relate(str_Relationship, "SECTION", ul_Section, obj_Item.Key, obj_Item.Value);
                    if (obj_Item.Key == "SECTION")
                        DamStore.Instance.RenewPath(obj_Item.Value);
                    DamStore.Instance.Unrelate("CART_" + obj_Item.Key, ul_Cart, obj_Item.Value);
                }
                i_CartCount = CartContents(ul_Cart).Count;
            }
            return null;
        }

        /// <summary>
        /// A copy of a section, collection or asset under a section: its fields, for a section what it holds (outside
        /// the recycle bin), for a collection its assets, for an asset its revisions and renditions (shared).
        /// </summary>
        private ulong CopyInto(string str_Type, ulong ul_Id, ulong ul_Section)
        {
            Dictionary<string, string> dic_Fields = new Dictionary<string, string>(DamStore.Instance.Get(str_Type, ul_Id), StringComparer.OrdinalIgnoreCase);
            foreach (string str_Field in new[] { str_Type + "ID", "PATH", "SORTORDER", "MODIFIEDBY", "MODIFIEDON" })
                dic_Fields.Remove(str_Field);
            dic_Fields[str_Type == "SECTION" ? "PARENTSECTIONID" : "SECTIONID"] = ul_Section.ToString();
            DamStore.Instance.CreateEntity(str_Type, dic_Fields, CallerID);
            ulong ul_Copy = ulong.Parse(dic_Fields[str_Type + "ID"]);
            Dictionary<string, string> dic_Shared = new Dictionary<string, string>
            {
                { "DIGITALASSET_CONTENTREVISION", "CONTENTREVISION" }, { "DIGITALASSET_CURRENTREVISION", "CONTENTREVISION" },
                { "DIGITALASSET_CURRENTORIGINALRENDITION", "ASSETRENDITION" }, { "DIGITALASSET_CURRENTPREVIEWRENDITION", "ASSETRENDITION" },
                { "DIGITALASSET_CURRENTTHUMBNAILRENDITION", "ASSETRENDITION" }, { "COLLECTION_DIGITALASSETS", "DIGITALASSET" }
            };
            foreach (KeyValuePair<string, string> obj_Shared in dic_Shared)
                if (obj_Shared.Key.StartsWith(str_Type + "_"))
                    foreach (ulong ul_Child in DamStore.Instance.Children(obj_Shared.Key, ul_Id))
                        DamStore.Instance.Relate(obj_Shared.Key, str_Type, ul_Copy, obj_Shared.Value, ul_Child);
            if (str_Type == "SECTION")
                foreach (string str_ChildType in arr_CartTypes)
                    foreach (ulong ul_Child in DamStore.Instance.Children(str_ChildType == "SECTION" ? "SECTION_SUBSECTION" : "SECTION_" + str_ChildType, ul_Id))
                        if (Field(DamStore.Instance.Get(str_ChildType, ul_Child), "MARKEDASDELETED") != "1")
                            CopyInto(str_ChildType, ul_Child, ul_Copy);
            return ul_Copy;
        }

        /// <summary>
        /// Adds the caller's cart assets, or those of them the XML names, to a collection; an error, with nothing
        /// added, when the collection does not exist, none is given, or a named asset is not in the cart.
        /// </summary>
        private string CartToCollection(ulong ul_Collection, string str_Selection)
        {
            if (DamStore.Instance.Get("COLLECTION", ul_Collection) == null)
                return Fail("COLLECTION_NOTFOUND", "Collection " + ul_Collection + " does not exist.");
            List<ulong> lst_InCart = new List<ulong>();
            foreach (KeyValuePair<string, ulong> obj_Item in CartContents(CartOf(null)))
                if (obj_Item.Key == "DIGITALASSET")
                    lst_InCart.Add(obj_Item.Value);
            List<ulong> lst_Assets = str_Selection == null ? lst_InCart : Ids(str_Selection, "DIGITALASSET");
            if (lst_Assets.Count == 0)
                return Fail("INVALIDINPUT", str_Selection == null ? "The cart holds no asset." : "No DIGITALASSET given.");
            foreach (ulong ul_Asset in lst_Assets)
                if (!lst_InCart.Contains(ul_Asset))
                    return Fail("NOTINCART", "DIGITALASSET " + ul_Asset + " is not in the cart.");
            foreach (ulong ul_Asset in lst_Assets)
                DamStore.Instance.Relate("COLLECTION_DIGITALASSETS", "COLLECTION", ul_Collection, "DIGITALASSET", ul_Asset);
            return null;
        }

        /// <summary>The calling user's id, from the session header.</summary>
        private string CallerID
        {
            get { return ALServiceHeaderValue == null ? null : ALServiceHeaderValue.UserID.ToString(); }
        }

        private static string Fail(string str_Code, string str_Message)
        {
            return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML(str_Code, str_Message);
        }

        /// <summary>The ids named by the {Type}ID elements of an XML (each may hold a comma-separated list), or by a plain
        /// comma-separated list.</summary>
        private static List<ulong> Ids(string str_Xml, string str_Type)
        {
            List<ulong> lst_Ids = new List<ulong>();
            ulong ul_Id;
            if (string.IsNullOrEmpty(str_Xml))
                return lst_Ids;
            if (!str_Xml.TrimStart().StartsWith("<"))
            {
                foreach (string str_Part in str_Xml.Split(','))
                    if (ulong.TryParse(str_Part.Trim(), out ul_Id))
                        lst_Ids.Add(ul_Id);
                return lst_Ids;
            }
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            foreach (XmlNode obj_Id in obj_Doc.SelectNodes("//" + str_Type + "ID"))
                foreach (ulong ul_Each in Ids(obj_Id.InnerText, str_Type))
                    if (!lst_Ids.Contains(ul_Each))
                        lst_Ids.Add(ul_Each);
            return lst_Ids;
        }

        private static List<XmlElement> Items(XmlDocument obj_Doc, string str_Type)
        {
            List<XmlElement> lst_Items = new List<XmlElement>();
            foreach (XmlElement obj_Item in obj_Doc.SelectNodes("descendant-or-self::" + str_Type))
                lst_Items.Add(obj_Item);
            return lst_Items;
        }

        /// <summary>
        /// Creates one entity for each {Type} element of the XML from its child elements, relates it as its fields
        /// say (SECTIONID, PARENTSECTIONID, VAULTID, FILEPATH) and writes the new id back into the element.
        /// </summary>
        private string CreateAll(string str_Type, ref string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            List<XmlElement> lst_Items = Items(obj_Doc, str_Type);
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "No " + str_Type + " to create.");
            foreach (XmlElement obj_Item in lst_Items)
            {
                Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Item);
                string str_Error = DamStore.Instance.CreateEntity(str_Type, dic_Fields, CallerID);
                if (str_Error != null)
                    return Fail(str_Type + "_CREATEFAILED", str_Error);
                XmlNode obj_IdNode = obj_Item.SelectSingleNode(str_Type + "ID") ?? obj_Item.PrependChild(obj_Doc.CreateElement(str_Type + "ID"));
                obj_IdNode.InnerText = dic_Fields[str_Type + "ID"];
            }
            InputXml = obj_Doc.OuterXml;
            return null;
        }

        /// <summary>Sets the fields given in each {Type} element of the XML on the entity its {Type}ID names.</summary>
        private string UpdateAll(string str_Type, string InputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            List<XmlElement> lst_Items = Items(obj_Doc, str_Type);
            if (lst_Items.Count == 0)
                return Fail("INVALIDINPUT", "No " + str_Type + " to update.");
            foreach (XmlElement obj_Item in lst_Items)
            {
                Dictionary<string, string> dic_Fields = DamStore.FieldsOf(obj_Item);
                ulong ul_Id;
                string str_Id;
                if (!dic_Fields.TryGetValue(str_Type + "ID", out str_Id) || !ulong.TryParse(str_Id, out ul_Id) || DamStore.Instance.Get(str_Type, ul_Id) == null)
                    return Fail(str_Type + "_NOTFOUND", str_Type + " " + str_Id + " does not exist.");
                string str_Error = DamStore.Instance.UpdateEntity(str_Type, ul_Id, dic_Fields, CallerID);
                if (str_Error != null)
                    return Fail(str_Type + "_UPDATEFAILED", str_Error);
            }
            return null;
        }

        /// <summary>Sets one field on every entity the XML names; an error when it names none or an unknown one.</summary>
        private string SetField(string str_Type, string InputXml, string str_Field, string str_Value)
        {
            List<ulong> lst_Ids = Ids(InputXml, str_Type);
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No " + str_Type + " given.");
            foreach (ulong ul_Id in lst_Ids)
                if (DamStore.Instance.Get(str_Type, ul_Id) == null)
                    return Fail(str_Type + "_NOTFOUND", str_Type + " " + ul_Id + " does not exist.");
            foreach (ulong ul_Id in lst_Ids)
                DamStore.Instance.Update(str_Type, ul_Id, new Dictionary<string, string> { { str_Field, str_Value } });
            return null;
        }

        /// <summary>Removes every entity the XML names, with what it holds; an error when it names none.</summary>
        private string DeleteAll(string str_Type, string InputXml)
        {
            List<ulong> lst_Ids = Ids(InputXml, str_Type);
            if (lst_Ids.Count == 0)
                return Fail("INVALIDINPUT", "No " + str_Type + " given.");
            foreach (ulong ul_Id in lst_Ids)
                DamStore.Instance.DeleteTree(str_Type, ul_Id);
            return null;
        }

        /// <summary>Relates a section and the sections under it to a vault (SECTION_VAULT), in place of the one they had.</summary>
        private static void SetVault(ulong ul_Section, ulong ul_Vault)
        {
            DamStore.Instance.Unrelate("SECTION_VAULT", ul_Section, null);
            DamStore.Instance.Relate("SECTION_VAULT", "SECTION", ul_Section, "VAULT", ul_Vault);
            foreach (ulong ul_Child in DamStore.Instance.Children("SECTION_SUBSECTION", ul_Section))
                SetVault(ul_Child, ul_Vault);
        }

        #endregion Store helpers
    }
}
