/*
 * Builds the XML search requests for the DAM asset list, one SEARCH block per kind of ID, with the
 * blocks concatenated into a single string. PrepareSearchXML and PrepareNSearchXML each take
 * section, collection and digital asset ID lists, either from a StringBuilder argument or, when
 * that argument is null, from InputDocument via GetIDs; each kind yields a block only when its
 * list is non-empty. PrepareSearchXML assembles blocks from a SearchConfiguration template and
 * from field collections. PrepareNSearchXML edits templates in the NSearchConfiguration file in
 * place. PrepareFieldCollectionNode turns the type node of secConfigDoc into a FIELDCOLLECTION and
 * captures any INDIRECTRELATION block in a by-ref document, which PrepareIndirectRelationSearchXML
 * expands into further SEARCH blocks. The screen mode decides whether section searches are built
 * and shapes some nodes, and SortArguments overrides template sort settings.
 */
using System.Xml;
using System.Xml.XPath;
using Welbeza.Solutions.Facade.CommonFacade;
using System;
using System.Configuration;
using Welbeza.Widgets.WidgetCommon;
using System.Text;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// This Class Acts as A Common For DAM Facades.
    /// </summary>
    
    public partial class DamCommon : DamFacadeBase
    {
        #region Private Methods       

        /// <summary>
        /// This Method Reads the Search Configuraion file and based upon the SectionIds/CollectionIds provided  
        /// will modify the Search Configuraion and returen the modified search Configuraion.       
        ///   
        /// </summary>
        /// <param name="InputDocument">Input Xml Consisting of SECTIONIDLIST, COLLECTIONIDLIST</param>
        /// <param name="sb_SectionIDList">CSV Of SectionIds</param>
        /// <param name="sb_CollectionIDList">CSV Of CollectionIds</param>
        /// <returns>Modified Search Xml</returns>
        private string PrepareSearchXML(StringBuilder sb_SectionIDList, StringBuilder sb_CollectionIDList,StringBuilder sb_DigitalAssetIDList, ref XmlDocument InputDocument,XPathNavigator secConfigDoc)
        {
            XmlDocument oConfigurationXmlDoc = null;
            XmlDocument oOutPutXmlDoc = null;
            XmlNode oConfigurationXmlNode = null;
            XmlNode oFilterValueXmlNode = null;
            XmlNode oSearchXmlNode = null;
            StringBuilder _SBQuery = null;
            XmlDocument oIndirectionDoc = null;
            XmlNode TargetEntityNode = null;
            XmlNode oNode = null;
            XmlNode oHeightNode = null;
            string tmpIdList = null;
            // _SBQuery collects every SEARCH block as plain text with no wrapping root element, so
            // the method returns an empty string when no block is produced.
            _SBQuery = new StringBuilder();
            // Section searches are built only in these three screen modes; the collection and
            // digital asset parts below run in every mode.
            if ((_ScreenMode == AssetList_ScreenMode.BROWSE_ASSETBYSECTION) || (_ScreenMode == AssetList_ScreenMode.SECTIONCONTENTS) || (_ScreenMode == AssetList_ScreenMode.SECTIONDIRECTION))
            {
                // A null builder means no list was supplied, so the IDs are read from
                // InputDocument; a non-null but empty builder gives an empty string and skips the
                // section search without falling back to GetIDs.
                if (sb_SectionIDList == null)
                {
                    tmpIdList = GetIDs(InputDocument, "SECTIONID");
                }
                else
                {
                    tmpIdList = sb_SectionIDList.ToString();
                }                
                if (!string.IsNullOrEmpty(tmpIdList))
                {
                    oConfigurationXmlDoc = new XmlDocument();
                    // The SearchConfiguration file is loaded only when section IDs exist; its path
                    // is resolved from the tenant, solution and widget names.
                    string tmpFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "SearchConfiguration");
                    oConfigurationXmlDoc.Load(tmpFilePath);
                    // The descendant axis returns the first Configuration with ID Get_Section
                    // anywhere in the file; if none exists, no section block is produced.
                    oConfigurationXmlNode = oConfigurationXmlDoc.SelectSingleNode("descendant::Configuration[@ID='Get_Section']");
                    if (oConfigurationXmlNode != null)
                    {
                        oFilterValueXmlNode = oConfigurationXmlNode.SelectSingleNode("descendant::Filter[@Name='SECTIONID']/FilterValueList/FilterValue");
                        if (oFilterValueXmlNode != null)
                        {
                            // The ID list is wrapped in parentheses, so "12,15" becomes "(12,15)".
                            // Only the in-memory document is changed; the file is not saved here.
                            oFilterValueXmlNode.InnerText = "(" + tmpIdList + ")";
                        }


                        oOutPutXmlDoc = new XmlDocument();
                        SearchConfiguration _SearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
                        // PrepareSearchInputXml receives the edited configuration node and writes
                        // its result into oOutPutXmlDoc; only the first SEARCH element found in
                        // that output is appended.
                        _SearchConfiguration.PrepareSearchInputXml(oConfigurationXmlNode, null, oOutPutXmlDoc);
                        oSearchXmlNode = oOutPutXmlDoc.SelectSingleNode("descendant::SEARCH");
                        if (oSearchXmlNode != null)
                        {
                            _SBQuery.Append(oSearchXmlNode.OuterXml);
                        }
                    }
                }
            }

            // tmpIdList is reused and from here holds collection IDs, with the same
            // null-versus-empty rule as for sections.
            if (sb_CollectionIDList == null)
            {
                tmpIdList = GetIDs(InputDocument, "COLLECTIONID");
            }
            else
            {
                tmpIdList = sb_CollectionIDList.ToString();
            }
            if (!string.IsNullOrEmpty(tmpIdList))
            {
                // The collection block is assembled as text: the opening SEARCH tag, a header, a
                // COLLECTIONID filter on the ID list, the field collection XML, then the closing
                // tag.
                _SBQuery.Append("<SEARCH>");
                _SBQuery.Append(PrepareSearchHeader("COLLECTION"));
                _SBQuery.Append(PrepareFilterList("COLLECTION", "COLLECTIONID",
                 tmpIdList, "COLLECTION"));
                // oIndirectionDoc is passed by ref; PrepareFieldCollectionNode replaces it with a
                // document holding the INDIRECTRELATION block, or sets it to null when there is
                // none.
                oIndirectionDoc = new XmlDocument();
                oOutPutXmlDoc = new XmlDocument();
                oOutPutXmlDoc.LoadXml(PrepareFieldCollectionNode("COLLECTION", secConfigDoc, ref oIndirectionDoc));
                TargetEntityNode = oOutPutXmlDoc.SelectSingleNode("descendant::TARGETENTITYFIELDS");
                // The field collection may lack TARGETENTITYFIELDS when the config lists no
                // displayed fields, so one is created under the FIELDCOLLECTION root to receive
                // the fields added below.
                if (TargetEntityNode == null)
                {
                    TargetEntityNode = oOutPutXmlDoc.CreateElement("TARGETENTITYFIELDS");
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                }
                if (TargetEntityNode != null)
                {
                    // THUMBNAILFILE is appended without a presence check, while NAME and
                    // MARKEDASDELETED are added only when no FIELD with that exact text exists
                    // yet.
                    oNode = oOutPutXmlDoc.CreateElement("FIELD");
                    oNode.InnerText = "THUMBNAILFILE";
                    TargetEntityNode.AppendChild(oNode);
                    oNode = null;

                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='NAME']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "NAME";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='MARKEDASDELETED']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "MARKEDASDELETED";
                        TargetEntityNode.AppendChild(oNode);
                    }
                }
                // The document's OuterXml is the FIELDCOLLECTION element, which is placed inside
                // the open SEARCH tag.
                _SBQuery.Append(oOutPutXmlDoc.OuterXml);
                _SBQuery.Append("</SEARCH>");
                // Indirect relation searches are appended after the closing tag as sibling SEARCH
                // blocks and are filtered by the same collection ID list.
                if (oIndirectionDoc != null)
                {
                    _SBQuery.Append(PrepareIndirectRelationSearchXML(ref oIndirectionDoc, tmpIdList));
                }
            }

            // tmpIdList now holds digital asset IDs, again read from InputDocument only when the
            // builder is null.
            if (sb_DigitalAssetIDList == null)
            {
                tmpIdList = GetIDs(InputDocument, "DIGITALASSETID");
            }
            else
            {
                tmpIdList = sb_DigitalAssetIDList.ToString();
            }
            if (!string.IsNullOrEmpty(tmpIdList))
            {
                _SBQuery.Append("<SEARCH>");
                _SBQuery.Append(PrepareSearchHeader("DIGITALASSET"));
                _SBQuery.Append(PrepareFilterList("DIGITALASSET", "DIGITALASSETID",
                 tmpIdList, "DIGITALASSET"));
                // A fresh oIndirectionDoc is created here, so the collection's indirect relations
                // are not repeated for digital assets.
                oIndirectionDoc = new XmlDocument();
                oOutPutXmlDoc = new XmlDocument();
                oOutPutXmlDoc.LoadXml(PrepareFieldCollectionNode("DIGITALASSET", secConfigDoc, ref oIndirectionDoc));
                TargetEntityNode = oOutPutXmlDoc.SelectSingleNode("descendant::TARGETENTITYFIELDS");
                if (TargetEntityNode == null)
                {
                    TargetEntityNode = oOutPutXmlDoc.CreateElement("TARGETENTITYFIELDS");
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                }

                if (TargetEntityNode != null)
                {

                    // Each standard asset field is matched by exact FIELD text and added only if
                    // absent, so a field already listed by the config is not duplicated.
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='NAME']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "NAME";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='ISLOCKED']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "ISLOCKED";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='ISFROZEN']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "ISFROZEN";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='CREATEDON']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "CREATEDON";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='DOWNLOADCOUNT']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "DOWNLOADCOUNT";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    //Add Additional Fields   
                    //ISCHILD
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='ISCHILD']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "ISCHILD";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }
                    //HASCHILDS
                    if (TargetEntityNode.SelectSingleNode("descendant::FIELD[text()='HASCHILDS']") == null)
                    {
                        oNode = oOutPutXmlDoc.CreateElement("FIELD");
                        oNode.InnerText = "HASCHILDS";
                        TargetEntityNode.AppendChild(oNode);
                        oNode = null;
                    }

                }
                //ACTUALFILE
                TargetEntityNode = oOutPutXmlDoc.SelectSingleNode("descendant::RELATEDENTITYFIELDS[@NavigationPath='DIGITALASSET.DIGITALASSET_CURRENTTHUMBNAILRENDITION']");
                if (TargetEntityNode == null)
                {
                    TargetEntityNode = oOutPutXmlDoc.CreateElement("RELATEDENTITYFIELDS");
                    ((XmlElement)TargetEntityNode).SetAttribute("NavigationPath", "DIGITALASSET.DIGITALASSET_CURRENTTHUMBNAILRENDITION");
                }
                if (TargetEntityNode != null)
                {
                    oNode = oOutPutXmlDoc.CreateElement("FIELD");
                    ((XmlElement)oNode).SetAttribute("FileRequired", "NO");
                    oNode.InnerText = "ACTUALFILE";
                    TargetEntityNode.AppendChild(oNode);

                    oHeightNode = oOutPutXmlDoc.CreateElement("FIELD");
                    oHeightNode.InnerText = "HEIGHT";
                    TargetEntityNode.AppendChild(oHeightNode);

                    XmlNode oWidthNode = oOutPutXmlDoc.CreateElement("FIELD");
                    oWidthNode.InnerText = "WIDTH";
                    TargetEntityNode.AppendChild(oWidthNode);

                    // AppendChild attaches a newly created node to the root. For a node already in
                    // the document, it moves the node to the end of the root, so the relation
                    // block ends up after the other field groups.
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                }
                //CONTENTREVISIONID
                TargetEntityNode = oOutPutXmlDoc.SelectSingleNode("descendant::RELATEDENTITYFIELDS[@NavigationPath='DIGITALASSET.DIGITALASSET_CURRENTREVISION']");
                // The same find-or-create pattern gives the current revision relation a
                // CONTENTREVISIONID field.
                if (TargetEntityNode == null)
                {
                    TargetEntityNode = oOutPutXmlDoc.CreateElement("RELATEDENTITYFIELDS");
                    ((XmlElement)TargetEntityNode).SetAttribute("NavigationPath", "DIGITALASSET.DIGITALASSET_CURRENTREVISION");
                }

                if (TargetEntityNode != null)
                {
                    oNode = oOutPutXmlDoc.CreateElement("FIELD");
                    oNode.InnerText = "CONTENTREVISIONID";
                    TargetEntityNode.AppendChild(oNode);
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                }
                //Added for Topic Navigation Path
                //TOPICID
                TargetEntityNode = oOutPutXmlDoc.SelectSingleNode("descendant::RELATEDENTITYFIELDS[@NavigationPath='DIGITALASSET.DIGITALASSET_TOPIC']");
                // The topic relation receives TOPICID and TOPICNUMBEROFPOSTS. Appending it to the
                // root twice leaves one copy at the end, because the second AppendChild moves the
                // node that is already there.
                if (TargetEntityNode == null)
                {
                    TargetEntityNode = oOutPutXmlDoc.CreateElement("RELATEDENTITYFIELDS");
                    ((XmlElement)TargetEntityNode).SetAttribute("NavigationPath", "DIGITALASSET.DIGITALASSET_TOPIC");
                }

                if (TargetEntityNode != null)
                {
                    oNode = oOutPutXmlDoc.CreateElement("FIELD");
                    oNode.InnerText = "TOPICID";
                    TargetEntityNode.AppendChild(oNode);
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                    // Added a new field TOPICNUMBEROFPOSTS
                    XmlNode TopicNumberOfPostsNode = oOutPutXmlDoc.CreateElement("FIELD");
                    TopicNumberOfPostsNode.InnerText = "TOPICNUMBEROFPOSTS";
                    TargetEntityNode.AppendChild(TopicNumberOfPostsNode);
                    oOutPutXmlDoc.DocumentElement.AppendChild(TargetEntityNode);
                }


                // The complete FIELDCOLLECTION, now including the three relation blocks, closes
                // the digital asset SEARCH.
                _SBQuery.Append(oOutPutXmlDoc.OuterXml);
                _SBQuery.Append("</SEARCH>");

                // As for collections, the indirect searches follow as separate blocks filtered by
                // the digital asset ID list.
                if (oIndirectionDoc != null)
                {
                    _SBQuery.Append(PrepareIndirectRelationSearchXML(ref oIndirectionDoc, tmpIdList));
                }
            }
            // The result holds the section, collection and digital asset blocks in that order,
            // each present only if its list was non-empty.
            return _SBQuery.ToString();
        }


        /// <summary>
        /// This Method Reads the NSearch Configuraion file and based upon the SectionIds/CollectionIds provided  
        /// will modify the NSearch Configuraion and returen the modified search Configuraion.       
        ///   
        /// </summary>
        /// <param name="InputDocument">Input Xml Consisting of SECTIONIDLIST, COLLECTIONIDLIST</param>
        /// <param name="sb_SectionIDList">CSV Of SectionIds</param>
        /// <param name="sb_CollectionIDList">CSV Of CollectionIds</param>
        /// <returns>Modified NSearch Xml</returns>
        private string PrepareNSearchXML(StringBuilder sb_SectionIDList, StringBuilder sb_CollectionIDList, StringBuilder sb_DigitalAssetIDList, ref XmlDocument InputDocument,XPathNavigator secConfigDoc)
        {
            XmlDocument oConfigurationXmlDoc = null;
            XmlNode oConfigurationXmlNode = null;
            XmlNode tmpNode = null;
            StringBuilder _SBQuery = null;
            string tmpIdList = null;
            string tmpFilePath = null;
            XmlNode SortNode = null;
            _SBQuery = new StringBuilder();
            // Unlike PrepareSearchXML, this method loads the NSearchConfiguration file at the
            // start of every call, even when every ID list turns out empty.
            tmpFilePath = ALSolutionCommon.GetConfigurationXMLPath(TenantName, SolutionName, WidgetName, "NSearchConfiguration");
            oConfigurationXmlDoc = new XmlDocument();
            oConfigurationXmlDoc.Load(tmpFilePath);
            // As in PrepareSearchXML, the section template is used only in these three screen
            // modes.
            if ((_ScreenMode == AssetList_ScreenMode.BROWSE_ASSETBYSECTION) || (_ScreenMode == AssetList_ScreenMode.SECTIONCONTENTS) || (_ScreenMode == AssetList_ScreenMode.SECTIONDIRECTION))
            {
                if (sb_SectionIDList == null)
                {
                    tmpIdList = GetIDs(InputDocument, "SECTIONID");
                }
                else
                {
                    tmpIdList = sb_SectionIDList.ToString();
                }

                if (!string.IsNullOrEmpty(tmpIdList))
                {

                    // The path is relative to the document root, so it finds only Configuration
                    // elements with Name SECTION that are direct children of an
                    // NSearchConfiguration root.
                    oConfigurationXmlNode = oConfigurationXmlDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='SECTION']");
                    if (oConfigurationXmlNode != null)
                    {
                        // For Overriding Sort Information from DAM UI Config
                        SortNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                        // The sort order from SortArguments replaces the template's order only
                        // when it is non-empty; otherwise the configured order stays.
                        if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                        {
                            SortNode.InnerText = SortArguments.SortOrder;
                        }

                        // The FILTER whose EXPRESSION text is SECTIONID is located, and its
                        // sibling EXPRESSIONVALUE receives the parenthesised list, for example
                        // "(3,8)".
                        tmpNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='SECTIONID']");

                        if (tmpNode != null)
                        {
                            tmpNode = tmpNode.ParentNode;
                            //<EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                            tmpNode = tmpNode.SelectSingleNode("EXPRESSIONVALUE");
                            tmpNode.InnerText = "(" + tmpIdList + ")";
                        }
                        // InnerXml gives the Configuration node's children, that is the SEARCH
                        // element, without the Configuration wrapper.
                        _SBQuery.Append(oConfigurationXmlNode.InnerXml);
                        oConfigurationXmlNode = null;
                    }
                }
            }
            if (sb_CollectionIDList == null)
            {
                tmpIdList = GetIDs(InputDocument, "COLLECTIONID");
            }
            else
            {
                tmpIdList = sb_CollectionIDList.ToString();
            }
            if (!string.IsNullOrEmpty(tmpIdList))
            {

                // The collection template follows the same steps: sort order override, then the
                // COLLECTIONID filter value.
                oConfigurationXmlNode = oConfigurationXmlDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='COLLECTION']");
                if (oConfigurationXmlNode != null)
                {
                    // For Overriding Sort Information from DAM UI Config
                    SortNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                    if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                    {
                        SortNode.InnerText = SortArguments.SortOrder;
                    }

                    tmpNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='COLLECTIONID']");

                    if (tmpNode != null)
                    {
                        tmpNode = tmpNode.ParentNode;
                        //<EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                        tmpNode = tmpNode.SelectSingleNode("EXPRESSIONVALUE");
                        tmpNode.InnerText = "(" + tmpIdList + ")";
                    }
                    // Added For CSL-7 changes         
                    PrepareNFieldCollectionNode("COLLECTION", secConfigDoc, ref oConfigurationXmlNode);

                    // PrepareNFieldCollectionNode gets the node by ref and runs before InnerXml is
                    // read, so anything it changes in the node is part of the appended text.
                    _SBQuery.Append(oConfigurationXmlNode.InnerXml);
                    oConfigurationXmlNode = null;
                }
            }

            if (sb_DigitalAssetIDList == null)
            {
                tmpIdList = GetIDs(InputDocument, "DIGITALASSETID");
            }
            else
            {
                tmpIdList = sb_DigitalAssetIDList.ToString();
            }
            if (!string.IsNullOrEmpty(tmpIdList))
            {

                // The checked-out asset list uses its own CHECKOUT_DIGITALASSET template; every
                // other mode uses the DIGITALASSET template.
                if (_ScreenMode == AssetList_ScreenMode.CHECKEDOUTASSETLIST)
                {
                    oConfigurationXmlNode = oConfigurationXmlDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='CHECKOUT_DIGITALASSET']");
                }
                else
                {
                    oConfigurationXmlNode = oConfigurationXmlDoc.SelectSingleNode("NSearchConfiguration/Configuration[@Name='DIGITALASSET']");
                }
                if (oConfigurationXmlNode != null)
                {
                    // Each key of RemoveRelationFromNSearch, upper-cased, names a RELATIONSHIP
                    // under TARGETENTITY to drop from this request. Only the keys are read, and
                    // SelectSingleNode removes at most the first match per key.
                    if(RemoveRelationFromNSearch != null && RemoveRelationFromNSearch.Count > 0)
                    {
                        foreach(string key in RemoveRelationFromNSearch.Keys )
                        {
                            tmpNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/RELATIONSHIP[@NAME='" + key.ToUpper() + "']");
                            if(tmpNode != null)
                            {
                                tmpNode.ParentNode.RemoveChild(tmpNode);
                            }
                        }
                    }

                    // For Overriding Sort Information from DAM UI Config
                    SortNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/COLUMNNAME");

                    // The sort column and then the sort order replace the template values only
                    // when SortArguments supplies non-empty strings.
                    if (!string.IsNullOrEmpty(SortArguments.SortColumn))
                    {
                        SortNode.InnerText = SortArguments.SortColumn;
                    }

                    SortNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SORTLIST/SORTEXPRESSION/SORTORDER");

                    if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                    {
                        SortNode.InnerText = SortArguments.SortOrder;
                    }

                    // The DIGITALASSETID filter gets the parenthesised asset ID list, the same way
                    // as for sections and collections.
                    tmpNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/FILTERLIST/FILTER/EXPRESSION[text()='DIGITALASSETID']");

                    if (tmpNode != null)
                    {
                        tmpNode = tmpNode.ParentNode;
                        //<EXPRESSIONVALUE>1</EXPRESSIONVALUE>
                        tmpNode = tmpNode.SelectSingleNode("EXPRESSIONVALUE");
                        tmpNode.InnerText = "(" + tmpIdList + ")";
                    }

                    // Added For CSL-7 changes         
                    PrepareNFieldCollectionNode("DIGITALASSET", secConfigDoc, ref oConfigurationXmlNode);


                    XmlNode oSelectExpressionNode = null;
                    XmlNode oParent = null;
                    XmlNode oFieldNameNode = null;
                    XmlNode oAliasNode = null;
                    // If a sort column is given and not already selected, it is added to the SELECTLIST as
                    // an EXPRESSION whose FIELDNAME and ALIAS are both the column name.
                    tmpNode = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SELECTLIST/EXPRESSION/FIELDNAME[text()='" + SortArguments.SortColumn + "']");
                    // The XPath is built from SortColumn, and a new SELECTLIST entry is added only
                    // when a non-empty column is not already selected. For example, SortColumn
                    // CREATEDON adds an EXPRESSION with FIELDNAME CREATEDON and ALIAS CREATEDON.
                    if (tmpNode == null && !string.IsNullOrEmpty(SortArguments.SortColumn))
                    {
                        oParent = oConfigurationXmlNode.SelectSingleNode("SEARCH/TARGETENTITY/SELECTLIST");
                        oSelectExpressionNode = oConfigurationXmlDoc.CreateElement("EXPRESSION");
                        oParent.AppendChild(oSelectExpressionNode);

                        oFieldNameNode = oConfigurationXmlDoc.CreateElement("FIELDNAME");
                        oFieldNameNode.InnerText = SortArguments.SortColumn;
                        oSelectExpressionNode.AppendChild(oFieldNameNode);

                        oAliasNode = oConfigurationXmlDoc.CreateElement("ALIAS");
                        oAliasNode.InnerText = SortArguments.SortColumn;
                        oSelectExpressionNode.AppendChild(oAliasNode);

                        // The EXPRESSION is already a child of oParent, so this second AppendChild
                        // only moves it to the same last position and does not duplicate it.
                        oParent.AppendChild(oSelectExpressionNode);
                    }

                    // The edits, including removed relations and the added select expression,
                    // remain in oConfigurationXmlDoc; only the SEARCH content is appended.
                    _SBQuery.Append(oConfigurationXmlNode.InnerXml);
                    oConfigurationXmlNode = null;
                }
            }

            return _SBQuery.ToString();
        }
        /// <summary>
        /// Stamps the tenant, language, user and session values as attributes on the
        /// SEARCH/SESSIONINFO element under configNode; it does nothing if that element is absent.
        /// </summary>
        private void SetSessionInfoNode(ref XmlNode configNode)
        {
            XmlNode oSearchNode = null;
            oSearchNode = configNode.SelectSingleNode("SEARCH/SESSIONINFO");
            if (oSearchNode != null)
            {
                ((XmlElement)oSearchNode).SetAttribute("TenantName", TenantName);
                ((XmlElement)oSearchNode).SetAttribute("Language", CurrentLanguage);
                ((XmlElement)oSearchNode).SetAttribute("UserID", UserID);
                ((XmlElement)oSearchNode).SetAttribute("SessionID", SessionID);
            }
        }

        /// <summary>
        /// This Method Returns the Search Query For Looping 
        /// ILC Nodes
        /// This Node provides the details of the ILC's the
        /// component is associated with.
        /// </summary>
        /// <param name="Indirectiondoc"></param>
        /// <returns></returns>
        private String PrepareIndirectRelationSearchXML(ref XmlDocument Indirectiondoc, string FilterValue)
        {
            string tmpSourceEntity = null;
            string tmpNavigationPath = null;
            string tmpFilter = null;
            XmlNode oFieldNode = null;

            StringBuilder _SbQuery = new StringBuilder();
            // This fixed FILTER restricts the CONTENTREVISION_RENDITION relation to the Original
            // rendition type. It is built once and passed as an extra filter to every indirect
            // search.
            StringBuilder _SBIndirection = new StringBuilder("<FILTER>");
            _SBIndirection.Append("<FIELDNAME>RENDITIONTYPE</FIELDNAME>\r\n                                <OPERATOR>EQUALTO</OPERATOR>\r\n                                <FIELDVALUE>Original</FIELDVALUE>\r\n                                <ISCASESENSITIVE>False</ISCASESENSITIVE>\r\n                                <NAVIGATIONPATH>CONTENTREVISION.CONTENTREVISION_RENDITION</NAVIGATIONPATH>\r\n                                </FILTER>");
            // Each child of the INDIRECTRELATION root produces one SEARCH block. Each child must
            // carry TargetEntity, RelationWithSourceEntity and RelatedFilter attributes.
            foreach (XmlNode tempNode in Indirectiondoc.DocumentElement.ChildNodes)
            {
                tmpSourceEntity = tempNode.Attributes.GetNamedItem("TargetEntity").Value;
                // The navigation path is the target entity joined to the relation name;
                // TargetEntity "A" with RelationWithSourceEntity "A_B" gives "A.A_B".
                tmpNavigationPath = tmpSourceEntity + "." + tempNode.Attributes.GetNamedItem("RelationWithSourceEntity").Value;
                tmpFilter = tempNode.Attributes.GetNamedItem("RelatedFilter").Value;

                _SbQuery.Append("<SEARCH>");
                _SbQuery.Append(PrepareSearchHeader(tmpSourceEntity));
                // The search runs on the target entity and filters the RelatedFilter field along
                // that path by the caller's ID list, combined with the rendition filter.
                _SbQuery.Append(PrepareFilterList(tmpSourceEntity, tmpFilter, FilterValue, tmpNavigationPath, _SBIndirection.ToString()));
                _SbQuery.Append("<FIELDCOLLECTION>");
                // The first related block returns the RelatedFilter field over the same path, so
                // each result carries the source ID it matched.
                _SbQuery.AppendFormat("<RELATEDENTITYFIELDS NavigationPath=\"{0}\">", tmpNavigationPath);
                _SbQuery.AppendFormat("<FIELD>{0}</FIELD>", tmpFilter);
                _SbQuery.Append("</RELATEDENTITYFIELDS>");
                //Code Added for DDAM Selection in Monitor Widget

                if (_ScreenMode == AssetList_ScreenMode.CHECKEDOUTASSETLIST)
                {
                    // The second related block follows the path from the target entity to the
                    // child element's own name. Only in the checked-out asset list is it left
                    // without ApplyFilter='Yes'.
                    _SbQuery.AppendFormat("<RELATEDENTITYFIELDS NavigationPath=\"{0}\">", tmpSourceEntity + "." + tempNode.LocalName);

                }
                else
                {
                    _SbQuery.AppendFormat("<RELATEDENTITYFIELDS NavigationPath=\"{0}\" ApplyFilter='Yes'>", tmpSourceEntity + "." + tempNode.LocalName);

                }


                // Only the first child node of each relation element is read, and the names of its
                // child elements become FIELDs. For example, children FILESIZE and NAME give FIELD
                // FILESIZE, FIELD RENDITIONTYPE and FIELD NAME.
                oFieldNode = tempNode.ChildNodes[0];
                foreach (XmlNode oTargetNode in oFieldNode.ChildNodes)
                {
                    if (oTargetNode.LocalName == "FILESIZE")
                    {
                        // Added for CSL-6718 - fetch Rendition type as thumbnail RENDITIONTYPE, so that File Size can be get from original and Thumbnail For thumbnails.
                        _SbQuery.AppendFormat("<FIELD>{0}</FIELD><FIELD>RENDITIONTYPE</FIELD>", oTargetNode.LocalName);
                    }
                    else
                    {
                        _SbQuery.AppendFormat("<FIELD>{0}</FIELD>", oTargetNode.LocalName);
                    }
                }

                // Closes the relation block, the field collection and the SEARCH for this
                // relation.
                _SbQuery.Append("</RELATEDENTITYFIELDS>\r\n                                      </FIELDCOLLECTION>\r\n                                      </SEARCH>");
            }

            return _SbQuery.ToString();
        }


        #endregion Private Methods

        /// <summary>
        /// This Method Prepares the Field Collection Xml node
        /// for The Target Entity and the Relationships.
        /// </summary>
        /// <returns></returns>
        public string PrepareFieldCollectionNode(string TypeName, XPathNavigator SecConfigdoc, ref XmlDocument IndirectionDoc)
        {
            XmlDocument oFieldDoc = null;
            XmlElement oFieldCollectionNode = null;
            XPathNavigator oTypeNodeNavigator = null;
            XmlNode oFieldNode = null;
            XmlNode oFieldsNode = null;
            XmlNode oFieldCollectionTmp = null;
            XmlNode oTargetNode = null;
            string navigation_path = null;

            // The FIELDCOLLECTION root is always created, so the result is at least an empty
            // FIELDCOLLECTION element even when nothing is configured.
            oFieldDoc = new XmlDocument();
            // Added For CSL-7 changes
            oFieldCollectionNode = oFieldDoc.CreateElement("FIELDCOLLECTION");
            oFieldDoc.AppendChild(oFieldCollectionNode);
            if (SecConfigdoc != null)
            {
                // The first descendant element named after TypeName, such as COLLECTION or
                // DIGITALASSET, holds the field definitions for that type.
                oTypeNodeNavigator = SecConfigdoc.SelectSingleNode("descendant::" + TypeName + "");
                if (oTypeNodeNavigator != null)
                {
                    // Each child element is classified in turn: one with a non-empty DisplayText
                    // attribute becomes a target field, RELATEDENTITIES supplies relations,
                    // RELATEDFACETS supplies facets, and any other element is ignored.
                    foreach (XPathNavigator navigator in oTypeNodeNavigator.SelectChildren(XPathNodeType.Element))
                    {
                        if (!(string.IsNullOrEmpty(navigator.GetAttribute("DisplayText", string.Empty))))
                        {
                            // TARGETENTITYFIELDS is created on the first displayed field only, so
                            // it is absent when none exist, which is why the callers check for it.
                            oFieldsNode = oFieldDoc.SelectSingleNode("descendant::TARGETENTITYFIELDS");
                            if (oFieldsNode == null)
                            {
                                oFieldsNode = oFieldDoc.CreateElement("TARGETENTITYFIELDS");
                                oFieldCollectionNode.AppendChild(oFieldsNode);
                            }
                            oFieldNode = oFieldDoc.CreateElement("FIELD");
                            oFieldNode.InnerText = navigator.LocalName;
                            oFieldsNode.AppendChild(oFieldNode);
                        }
                        else
                        {
                            if (navigator.LocalName.Equals("RELATEDENTITIES"))
                            {
                                foreach (XPathNavigator RelatedEntitiesNavigator in navigator.SelectChildren(XPathNodeType.Element))
                                {
                                    // Logic For Direct Relation
                                    if (RelatedEntitiesNavigator.LocalName.Equals("DIRECTRELATION"))
                                    {
                                        // Each relation element gives a RELATEDENTITYFIELDS block
                                        // with path TypeName.RelationName. For DIGITALASSET and a
                                        // relation element DIGITALASSET_TOPIC whose first child
                                        // contains TOPICID, the path is
                                        // "DIGITALASSET.DIGITALASSET_TOPIC" with FIELD TOPICID.
                                        foreach (XPathNavigator RelationName in RelatedEntitiesNavigator.SelectChildren(XPathNodeType.Element))
                                        {
                                            navigation_path = TypeName + "." + RelationName.LocalName;
                                            // MoveToFirstChild moves the loop navigator itself,
                                            // and DirectRelationNav refers to that same navigator,
                                            // now positioned on the relation's first child.
                                            RelationName.MoveToFirstChild();
                                            XPathNavigator DirectRelationNav = RelationName;

                                            oTargetNode = oFieldDoc.CreateElement("RELATEDENTITYFIELDS");
                                            ((XmlElement)oTargetNode).SetAttribute("NavigationPath", navigation_path);
                                            oFieldCollectionNode.AppendChild(oTargetNode);

                                            foreach (XPathNavigator xmlnode in DirectRelationNav.SelectChildren(XPathNodeType.Element))
                                            {
                                                oFieldNode = oFieldDoc.CreateElement("FIELD");
                                                oFieldNode.InnerText = xmlnode.LocalName;
                                                oTargetNode.AppendChild(oFieldNode);
                                            }
                                        }
                                        // A DIRECTRELATION element is fully handled here, so the
                                        // INDIRECTRELATION test is skipped for it.
                                        continue;
                                    }
                                    //Logic For Indirect Relation
                                    if (RelatedEntitiesNavigator.LocalName.Equals("INDIRECTRELATION"))
                                    {
                                        // The by-ref IndirectionDoc is replaced by a new document
                                        // whose root is the INDIRECTRELATION element; if several
                                        // exist, the last one wins.
                                        IndirectionDoc = new XmlDocument();
                                        IndirectionDoc.LoadXml(RelatedEntitiesNavigator.OuterXml);
                                    }
                                }
                                // After the related entities are processed, the facet test is
                                // skipped for this element.
                                continue;
                            }

                            if (navigator.LocalName.Equals("RELATEDFACETS"))
                            {

                                foreach (XPathNavigator RelatedFacetsNavigator in navigator.SelectChildren(XPathNodeType.Element))
                                {
                                    // Facets follow the direct relation pattern but produce
                                    // RELATEDFACETFIELDS blocks, with fields taken from the
                                    // children of each facet's first child.
                                    navigation_path = TypeName + "." + RelatedFacetsNavigator.LocalName;
                                    oFieldCollectionTmp = oFieldDoc.CreateElement("RELATEDFACETFIELDS");
                                    ((XmlElement)oFieldCollectionTmp).SetAttribute("NavigationPath", navigation_path);
                                    oFieldCollectionNode.AppendChild(oFieldCollectionTmp);
                                    RelatedFacetsNavigator.MoveToFirstChild();
                                    XPathNavigator RelatedFacetsNv = RelatedFacetsNavigator;
                                    foreach (XPathNavigator xmlnode in RelatedFacetsNv.SelectChildren(XPathNodeType.Element))
                                    {
                                        oFieldNode = oFieldDoc.CreateElement("FIELD");
                                        oFieldNode.InnerText = xmlnode.LocalName;
                                        oFieldCollectionTmp.AppendChild(oFieldNode);
                                    }

                                }
                            }
                        }
                    }
                    // A document that received no INDIRECTRELATION, such as the fresh empty one
                    // the callers pass, has empty OuterXml and is set to null; the callers' null
                    // checks then skip the indirect searches.
                    if (string.IsNullOrEmpty(IndirectionDoc.OuterXml))
                    {
                        IndirectionDoc = null;
                    }
                }
                else
                {
                    // When the type node is missing, IndirectionDoc is set to null and the
                    // returned FIELDCOLLECTION stays empty.
                    IndirectionDoc = null;
                }
            }
            else
            {
                IndirectionDoc = null;
            }
            // Only the field collection text is returned; any indirect relation data reaches the
            // caller solely through the by-ref IndirectionDoc.
            return oFieldDoc.OuterXml;
        }
    }
}
