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

        /// <summary>TODO</summary>
        public string CancelCatalogJobs(string InputXml)
        {
            throw new System.NotImplementedException();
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

        /// <summary>TODO</summary>
        public string CreateJob(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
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
                if (obj_Name != null && DamStore.Instance.Find("SECURITYPOLICY", p => p.ContainsKey("POLICYNAME") && string.Equals(p["POLICYNAME"], obj_Name.InnerText.Trim(), System.StringComparison.OrdinalIgnoreCase) && p["SECURITYPOLICYID"] != str_Id).Count > 0)
                    return Fail("SECURITYPOLICY_NAMEEXISTS", "A security policy named " + obj_Name.InnerText.Trim() + " exists already.");
                foreach (XmlNode obj_Access in obj_Policy.SelectNodes("ACCESSLIST/ACCESS"))
                {
                    ulong ul_User;
                    string str_Right = obj_Access.SelectSingleNode("ACCESSRIGHT") == null ? "" : obj_Access.SelectSingleNode("ACCESSRIGHT").InnerText.Trim().ToUpperInvariant();
                    if (obj_Access.SelectSingleNode("USERID") == null || !ulong.TryParse(obj_Access.SelectSingleNode("USERID").InnerText.Trim(), out ul_User) || DamStore.Instance.Get("USER", ul_User) == null)
                        return Fail("SECURITYPOLICY_UNKNOWNUSER", "An ACCESS entry names no known USERID.");
                    if (System.Array.IndexOf(new[] { "READ", "WRITE", "DELETE", "FULLCONTROL" }, str_Right) < 0)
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
                if (DamStore.Instance.Find("VAULT", v => v.ContainsKey("NAME") && string.Equals(v["NAME"], obj_Name.InnerText.Trim(), System.StringComparison.OrdinalIgnoreCase)).Count > 0)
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

        /// <summary>TODO</summary>
        public string DeleteCatalogJobs(string InputXml)
        {
            throw new System.NotImplementedException();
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

        /// <summary>TODO</summary>
        public string DeleteFileNotificationJobs(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DeleteJob(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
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

        /// <summary>TODO</summary>
        public string UpdateJob(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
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

        /// <summary>TODO</summary>
        public string UpdateSortOrder(string InputXml)
        {
            throw new System.NotImplementedException();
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
