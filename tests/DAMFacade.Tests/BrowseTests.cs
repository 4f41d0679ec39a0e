using System.IO;
using System.Xml;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;
using Xunit;

namespace DAMFacade.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void AssetIdListBecomesAssetNodes()
        {
            AssetWidget ObjWidget = new AssetWidget("101", "1", "Tenant1", "en-US");
            string str_Output = null;
            ObjWidget.GetSectionAssets("11,12", AssetList_InputType.ASSETIDLIST, ref str_Output);
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Output);
            Assert.Equal(2, obj_Doc.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID").Count);
        }
    }
}
