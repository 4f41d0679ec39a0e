// Stand-in for the enums of the platform's WidgetCommon assembly, with the values src/ uses.
namespace Welbeza.Widgets.WidgetCommon
{
    /// <summary>The screen an asset list is shown on. The *_ASSETLIST names select the list's state file.</summary>
    public enum AssetList_ScreenMode
    {
        Normal, Search, SearchResult, Cart, CollectionDetail, SectionDetail, Email, Revive, CheckoutDetail, RecycleBin,
        Recyclebin, Checkedout, MyJob, CBHome, CBMyWorkspace, CBOthersWorkspace, SearchWorkspace, ApplicationModal,
        BROWSE_ASSETBYSECTION, SECTIONCONTENTS, SECTIONDIRECTION, CHECKEDOUTASSETLIST, CHECKOUTASSETLIST, CHECKINASSET,
        DOCUMENTEDITION, FIRESTORM_MAIN, MEDIAHUB, SEARCH, RECYCLE_BIN,
        CART_ASSETLIST, COLLECTION_ASSETLIST, SECTION_ASSETLIST, EMAIL_ASSETLIST, SEARCHRESULT_ASSETLIST, REVIVE_ASSETLIST,
        CHECKOUT_ASSETLIST, OPERATION_FAILEDLIST, COMPOSITE_ASSETLIST, LINKED_ASSETLIST, REFERENCE_ASSETLIST
    }

    /// <summary>How an asset list is laid out.</summary>
    public enum AssetList_Layout { LIST, TILE, DBA_SORT_TILE }

    /// <summary>What the input of an asset list names.</summary>
    public enum AssetList_InputType { SECTIONID, SECTIONPATH, ASSETIDLIST, COLLECTIONIDLIST, ID }

    /// <summary>What an asset list shows.</summary>
    public enum AssetList_ContentType { ASSETLIST, COLLECTIONLIST, ASSETPLUSCOLLECTIONLIST, AssetsOnly }

    /// <summary>What the input of a checkout list is.</summary>
    public enum CHECKOUT_ASSETLIST_InputType { INPUTXML, IDLIST }

    /// <summary>What the input of a linked-asset list is.</summary>
    public enum LINKED_ASSETLIST_InputType { DIGITALASSETID, OUTPUTXML }

    /// <summary>What the input of a search-result list is.</summary>
    public enum SEARCHRESULT_ASSETLIST_InputType { INPUTTEXT, OUTPUTXML, OUTPUTFILE }

    /// <summary>The kind of an item inside a section.</summary>
    public enum SectionContentType { IsSubSection, IsCollection, IsAsset }
}
