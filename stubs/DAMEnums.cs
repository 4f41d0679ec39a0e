// Stand-in for the DAM enums of the platform's CommonFacade assembly: the levels at which a security policy
// or an asset descriptor is set on a section.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Where a security policy applies.</summary>
    public enum DAM_SecurityPolicyLevel { Section, AssetsInSection, SectionAndAssetsInSection }

    /// <summary>Where an asset descriptor applies.</summary>
    public enum DAM_AssetDescriptorLevel { Section, AssetsInSection }
}
