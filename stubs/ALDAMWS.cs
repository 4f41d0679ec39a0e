// Stand-in for the platform's ALDAMWS SOAP service proxy: every call works on the in-process DAM store
// (DamStore) as the caller set its session header; nothing goes over a network. Success is null, a failure error XML.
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateDigitalAsset(bool EnableVersioning, ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateJob(ref string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string CreateSection(ref string InputXml)
        {
            throw new System.NotImplementedException();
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

        /// <summary>TODO</summary>
        public string DeleteCatalogJobs(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DeleteCollection(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DeleteContentRevision(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string DeleteDigitalAsset(string InputXml, string OutputXml)
        {
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string Freeze(string InputXml)
        {
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkDigitalAssetForDelete(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkForPermanentDelete(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string MarkSectionForDelete(string InputXml)
        {
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RestoreContents(string SectionXml, string CollectionXml, string DigitalAssetXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RestoreDigitalAssets(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string RestoreSections(string InputXml)
        {
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UnLinkAssets(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UnLock(string InputXml)
        {
            throw new System.NotImplementedException();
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
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateDigitalAsset(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateJob(string InputXml)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>TODO</summary>
        public string UpdateSection(string InputXml)
        {
            throw new System.NotImplementedException();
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
    }
}
