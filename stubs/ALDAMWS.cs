// Stand-in for the platform's ALDAMWS SOAP service proxy: every call works on the in-process DAM store
// (DamStore) as the caller set its session header; nothing goes over a network. Success is null, a failure error XML.
using System.Collections.Generic;
using System.Xml;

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

        /// <summary>TODO</summary>
        public string ClearFromCart(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string ConvertPPTToPDF(ulong DigitalAssetID, ref string OutputFilePath)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateAssetRendition(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateCollection(ref string InputXml)
        {
            return CreateAll("COLLECTION", ref InputXml);
        }

        /// <summary>TODO</summary>
        public string CreateDigitalAsset(bool EnableVersioning, ref string InputXml)
        {
            return CreateAll("DIGITALASSET", ref InputXml);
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
                System.Threading.ThreadPool.QueueUserWorkItem(o => RunCopyJob(ul_Job, str_Tenant));
            return null;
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
                obj_Store.Update("DAMJOB", ul_Job, new Dictionary<string, string> { { "STATUS", "In-Progress" }, { "STARTTIME", System.DateTime.Now.ToString("s") } });
            }
            Dictionary<string, string> dic_End = new Dictionary<string, string>();
            try
            {
                XmlDocument obj_Config = new XmlDocument();
                obj_Config.LoadXml("<R>" + (dic_Job.ContainsKey("CONFIGXML") ? dic_Job["CONFIGXML"] : "") + "</R>");
                string str_Dest = obj_Config.SelectSingleNode("//DESTINATIONDIRECTORY").InnerText.Trim().Replace('\\', '/');
                if (!System.IO.Path.IsPathRooted(str_Dest))
                    str_Dest = Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + str_Dest;
                XmlNode obj_Folder = obj_Config.SelectSingleNode("//FOLDERNAME");
                str_Dest = str_Dest.TrimEnd('/') + "/" + (obj_Folder == null || obj_Folder.InnerText.Trim().Length == 0 ? "" : obj_Folder.InnerText.Trim() + "/");
                XmlNode obj_Overwrite = obj_Config.SelectSingleNode("//OVERWRITEFILES");
                bool b_Overwrite = obj_Overwrite != null && obj_Overwrite.InnerText.Trim().ToUpperInvariant() == "TRUE";
                XmlDocument obj_Input = new XmlDocument();
                obj_Input.LoadXml("<R>" + (dic_Job.ContainsKey("INPUTXML") ? dic_Job["INPUTXML"] : "") + "</R>");
                System.Text.StringBuilder sb_Output = new System.Text.StringBuilder("<DAMJOBOUTPUT>");
                foreach (XmlNode obj_Asset in obj_Input.SelectNodes("//BATCHDOWNLOAD/ASSET"))
                {
                    string str_AssetID = obj_Asset.SelectSingleNode("DIGITALASSETID").InnerText.Trim();
                    string str_RenditionID = obj_Asset.SelectSingleNode("ASSETRENDITIONID").InnerText.Trim();
                    ulong ul_Rendition;
                    Dictionary<string, string> dic_Rendition = ulong.TryParse(str_RenditionID, out ul_Rendition) ? obj_Store.Get("ASSETRENDITION", ul_Rendition) : null;
                    if (dic_Rendition == null || !dic_Rendition.ContainsKey("FILEPATH") || !System.IO.File.Exists(dic_Rendition["FILEPATH"]))
                        throw new System.IO.FileNotFoundException("No file for rendition " + str_RenditionID + " of asset " + str_AssetID + ".");
                    XmlNode obj_Type = obj_Asset.SelectSingleNode("RENDITIONTYPE");
                    string str_Target = str_Dest + str_AssetID + "/" + Welbeza.ALCommon.GetDigitalAssetDownloadFileName(obj_Asset.SelectSingleNode("NAME").InnerText.Trim(),
                        obj_Asset.SelectSingleNode("FILEFORMAT").InnerText.Trim(), 1, obj_Type == null ? "Original" : obj_Type.InnerText, str_Tenant);
                    if (System.IO.File.Exists(str_Target) && !b_Overwrite)
                        throw new System.IO.IOException("File " + str_Target + " exists and OVERWRITEFILES is not TRUE.");
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(str_Target));
                    System.IO.File.Copy(dic_Rendition["FILEPATH"], str_Target, true);
                    sb_Output.AppendFormat("<FILE><DIGITALASSETID>{0}</DIGITALASSETID><SOURCEPATH>{1}</SOURCEPATH><DESTINATIONPATH>{2}</DESTINATIONPATH></FILE>",
                        System.Security.SecurityElement.Escape(str_AssetID), System.Security.SecurityElement.Escape(dic_Rendition["FILEPATH"]), System.Security.SecurityElement.Escape(str_Target));
                }
                sb_Output.Append("</DAMJOBOUTPUT>");
                string str_OutputFile = dic_Job["JOBPATH"] + "/OUTPUT/" + dic_Job["JOBNAME"];
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(str_OutputFile));
                System.IO.File.WriteAllText(str_OutputFile, sb_Output.ToString());
                dic_End["STATUS"] = "Done";
                dic_End["OUTPUTFILE"] = str_OutputFile;
            }
            catch (System.Exception ex)
            {
                dic_End["STATUS"] = "Error";
                dic_End["ERRORDETAILS"] = ex.Message;
            }
            dic_End["COMPLETIONTIME"] = System.DateTime.Now.ToString("s");
            lock (obj_Store)
            {
                dic_Job = obj_Store.Get("DAMJOB", ul_Job);
                if (dic_Job != null && dic_Job["STATUS"] == "In-Progress")
                    obj_Store.Update("DAMJOB", ul_Job, dic_End);
            }
        }

        /// <summary>TODO</summary>
        public string CreateSection(ref string InputXml)
        {
            return CreateAll("SECTION", ref InputXml);
        }

        /// <summary>TODO</summary>
        public string CreateSecurityPolicy(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateUserWorkArea()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateVault(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>Removes the catalog jobs the XML names by CATALOGJOBID; an error when it names none or an unknown one.</summary>
        public string DeleteCatalogJobs(string InputXml)
        {
            return DeleteJobs("CATALOGJOB", InputXml);
        }

        /// <summary>TODO</summary>
        public string DeleteCollection(string InputXml)
        {
            return DeleteAll("COLLECTION", InputXml);
        }

        /// <summary>TODO</summary>
        public string DeleteContentRevision(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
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
                if (str_Type == "DAMJOB" && dic_Job.ContainsKey("JOBPATH") && System.IO.Directory.Exists(dic_Job["JOBPATH"]))
                    System.IO.Directory.Delete(dic_Job["JOBPATH"], true);
                DamStore.Instance.Delete(str_Type, ul_Id);
            }
            return null;
        }

        /// <summary>TODO</summary>
        public string DeleteSections(string InputXml, string OutputXml)
        {
            return DeleteAll("SECTION", InputXml);
        }

        /// <summary>TODO</summary>
        public string DeleteSecurityPolicy(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DeleteVault(ulong VaultID, string OutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DisAssociateParentChild(ulong ParentID, string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DynamicRendering(ulong AssetRenditionID, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest, out string RenderedFilePath)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DynamicRendering(string FilePath, int TargetHeight, int TargetWidth, int TargetDPI, string TargetFormat, bool UseLongest, string ActionListXML, out string RenderedFilePath)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string ExecuteSearch(string InputXml, string SearchConfigurationXml, ref string OutputXml)
        {
            return DamStore.Instance.Search(InputXml, CallerID, false, ref OutputXml);
        }

        /// <summary>TODO</summary>
        public string Freeze(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISFROZEN", "1");
        }

        /// <summary>TODO</summary>
        public string GetCartContentCount(ref int Count)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetCartContents(string InputXml, ref string OutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetCollectionAssets(string CollectionID, string SortArgumentsXml, ref string OutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetLinkedAssets(string InputXml, ref string OutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetMaxAccessRight(ulong SectionID, ref string AccessRight)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetMaxAccessRightBySectionPath(string SectionPath, ref string AccessRight, ref bool IsDeleted)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string GetMaxAccessRightEx(string InputXml, ref string OutputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string IncrementDownloadCounts(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string IsAccessAllowed(ulong SectionID, string AccessRight, out bool IsAllowed)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string LinkAssets(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string Lock(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISLOCKED", "1");
        }

        /// <summary>TODO</summary>
        public string MarkAllForPermanentDelete()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkAsSourceAssetForLink(string DigitalAssetID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkCollectionForDelete(string InputXml)
        {
            return SetField("COLLECTION", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>TODO</summary>
        public string MarkDigitalAssetForDelete(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>TODO</summary>
        public string MarkForPermanentDelete(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkSectionForDelete(string InputXml)
        {
            return SetField("SECTION", InputXml, "MARKEDASDELETED", "1");
        }

        /// <summary>TODO</summary>
        public string MoveFromCart(ulong SectionID, ref int CartContentCount)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MoveSections(ulong TargetSectionID, string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string PasteFromCartForCollection(ulong CollectionID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string PasteFromCartForSection(ulong SectionID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string PasteSelectedContentsFromCartForSection(ulong SectionID, ref string InputXml, bool ValidationRequired, ref bool PartialCopyMovePossible)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string PasteSelectiveAssetsFromCartForCollection(ulong CollectionID, string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RemoveFromCollection(ulong CollectionID, string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RestoreCollections(string InputXml)
        {
            return SetField("COLLECTION", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>TODO</summary>
        public string RestoreContents(string SectionXml, string CollectionXml, string DigitalAssetXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RestoreDigitalAssets(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>TODO</summary>
        public string RestoreSections(string InputXml)
        {
            return SetField("SECTION", InputXml, "MARKEDASDELETED", "0");
        }

        /// <summary>TODO</summary>
        public string ReviveAssets(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string SelectiveMoveFromCart(ulong SectionID, ref string InputXml, bool ValidationRequired, ref bool PartialCopyMovePossible, ref int CartContentCount)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string SetAccessRights(ulong SectionID, string OwnerID, ulong SecurityPolicyID, Welbeza.Solutions.Facade.CommonFacade.DAM_SecurityPolicyLevel Level)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string SetAsCurrentContentRevision(ulong DigitalAssetID, ulong ContentRevisionID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string SetSectionConfiguration(ulong SectionID, string ConfigurationXml, Welbeza.Solutions.Facade.CommonFacade.DAM_AssetDescriptorLevel Level)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UnFreeze(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISFROZEN", "0");
        }

        /// <summary>TODO</summary>
        public string UnLinkAssets(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UnLock(string InputXml)
        {
            return SetField("DIGITALASSET", InputXml, "ISLOCKED", "0");
        }

        /// <summary>TODO</summary>
        public string UnMarkAsSourceAssetForLink(string DigitalAssetID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateAssetRendition(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateCollection(string InputXml)
        {
            return UpdateAll("COLLECTION", InputXml);
        }

        /// <summary>TODO</summary>
        public string UpdateDigitalAsset(string InputXml)
        {
            return UpdateAll("DIGITALASSET", InputXml);
        }

        /// <summary>Sets the fields given in each DAMJOB of the XML (e.g. STATUS Canceled) on the job its DAMJOBID names.</summary>
        public string UpdateJob(string InputXml)
        {
            return UpdateAll("DAMJOB", InputXml);
        }

        /// <summary>TODO</summary>
        public string UpdateSection(string InputXml)
        {
            return UpdateAll("SECTION", InputXml);
        }

        /// <summary>TODO</summary>
        public string UpdateSecurityPolicy(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateSortOrder(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateVault(string InputXml)
        {
            throw new System.NotImplementedException();
        }
        #region Store helpers

        /// <summary>The calling user's id, from the session header.</summary>
        private string CallerID
        {
            get { return ALServiceHeaderValue == null ? null : ALServiceHeaderValue.UserID.ToString(); }
        }

        private static string Fail(string str_Code, string str_Message)
        {
            return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML(str_Code, str_Message);
        }

        /// <summary>The ids named by the {Type}ID elements of an XML, or by a plain comma-separated list.</summary>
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
                if (ulong.TryParse(obj_Id.InnerText.Trim(), out ul_Id) && !lst_Ids.Contains(ul_Id))
                    lst_Ids.Add(ul_Id);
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

        #endregion Store helpers
    }
}
