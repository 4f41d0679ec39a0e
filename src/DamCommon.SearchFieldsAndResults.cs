using System;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Web.Services.Protocols;
using System.Web;

using Welbeza.Solutions.Programs.DAMServiceReference;
using Welbeza.Solutions.Programs.DAMWebServiceInterface;
using Welbeza.Infrastructure.Facade.ErrorHandling;
using Welbeza.Infrastructure.Facade.ProcessMeter;
using Welbeza.Solutions.Sample.WebServiceMethods;
using Welbeza.Solutions.Sample;
using Welbeza.Solutions.Common;
using Welbeza.Infrastructure.Facade.Services;
using Welbeza.Infrastructure.Facade.WebMethods;
using Welbeza.Infrastructure.Facade.Audit;
using Welbeza.Infrastructure.Common;
using Welbeza.Solutions.Facade.Common;
using Welbeza.Solutions.WidgetCommon;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    ///    Class encapsulates all the methods that are common to other
    ///    DAM Facade classes.
    /// </summary>
    public partial class DamCommon : DamFacadeBase
    {
        #region Common Methods

        /// <summary>
        /// Method prepare N field collection node for Sections, Facets and Collections
        /// </summary>
        /// <param name="TypeName">Entity type</param>
        /// <param name="SecConfigdoc">XPAth navigator of section configuration file</param>
        /// <param name="NSearchXMLNode"></param>
        public void PrepareNFieldCollectionNode(string TypeName, XPathNavigator SecConfigdoc, ref XmlNode NSearchXMLNode)
        {
            XPathNavigator fieldNode = null;
            XmlNode OutPutNode = null;
            string RName = null;
            XmlDocument outputXmlDoc = null;
            XmlNode TargetEntityNode = null;
            XmlNode SelectListNode = null;
            XmlNode ExpressionNode = null;
            XmlNode RelationshipNode = null;
            XmlNode IndirectRelationshipNode = null;
            string indierctRelationName = null;

            // New elements are created from the search node's own document, because XmlDocument
            // only appends nodes it created. NSearchXMLNode must contain SEARCH/TARGETENTITY,
            // since the additions below use TargetEntityNode without a null check.
            outputXmlDoc = NSearchXMLNode.OwnerDocument;
            TargetEntityNode = NSearchXMLNode.SelectSingleNode("SEARCH/TARGETENTITY");

            // With no configuration navigator the search node is left unchanged.
            if (SecConfigdoc != null)
            {
                //fields for Sections
                fieldNode = SecConfigdoc.SelectSingleNode("descendant::" + TypeName);

                // Only the first element named TypeName anywhere in the configuration is used
                // (descendant axis), so a later element with the same name is ignored. When no
                // such element exists, nothing is added.
                if (fieldNode != null)   // Configured fields Exists
                {

                    // Each child element of the type node is either a plain field, marked by a
                    // non-empty DisplayText attribute, or a container (RELATEDENTITIES or
                    // RELATEDFACETS) whose nested elements describe fields on related entities.
                    // Other children without DisplayText add nothing.
                    foreach (XPathNavigator childnode in fieldNode.SelectChildren(XPathNodeType.Element))
                    {

                        if (!string.IsNullOrEmpty(childnode.GetAttribute("DisplayText", "")))
                        {
                            // The top-level SELECTLIST is created on the first displayable field,
                            // so a configuration with no such field adds no empty SELECTLIST.
                            SelectListNode = TargetEntityNode.SelectSingleNode("SELECTLIST");
                            if (SelectListNode == null)
                            {
                                SelectListNode = outputXmlDoc.CreateElement("SELECTLIST");
                                TargetEntityNode.AppendChild(SelectListNode);
                            }

                            // Fields are deduplicated by FIELDNAME text, so a repeated call or a
                            // field listed twice still leaves one EXPRESSION per name. Example: a
                            // config child NAME with DisplayText set adds SELECTLIST/EXPRESSION
                            // with FIELDNAME NAME and ALIAS NAME.
                            OutPutNode = SelectListNode.SelectSingleNode("EXPRESSION/FIELDNAME[text()='" + childnode.LocalName + "']");
                            if (OutPutNode == null)
                            {
                                ExpressionNode = outputXmlDoc.CreateElement("EXPRESSION");
                                SelectListNode.AppendChild(ExpressionNode);

                                OutPutNode = outputXmlDoc.CreateElement("FIELDNAME");
                                OutPutNode.InnerText = childnode.LocalName;
                                ExpressionNode.AppendChild(OutPutNode);

                                // ALIAS repeats the configuration element's local name, the same
                                // value as FIELDNAME.
                                OutPutNode = outputXmlDoc.CreateElement("ALIAS");
                                OutPutNode.InnerText = childnode.LocalName;
                                ExpressionNode.AppendChild(OutPutNode);
                                SelectListNode.AppendChild(ExpressionNode);
                            }
                        }

                        else
                        {
                            //Create Direct Related Entity SelectList
                            if (childnode.LocalName.Equals("RELATEDENTITIES"))
                            {
                                // Each child of RELATEDENTITIES is checked for DIRECTRELATION and
                                // then INDIRECTRELATION. Children with any other name contribute
                                // nothing.
                                foreach (XPathNavigator reletatedEntityNode in childnode.SelectChildren(XPathNodeType.Element))
                                {
                                    if (reletatedEntityNode.LocalName.Equals("DIRECTRELATION"))
                                    {
                                        foreach (XPathNavigator ardTypeNode in reletatedEntityNode.SelectChildren(XPathNodeType.Element))
                                        {
                                            // A direct relation nests three levels in the
                                            // configuration: the relation element, then an entity
                                            // element as its first child, then the field elements.
                                            // The relation name is read before the move below,
                                            // because afterwards the navigator stands on the
                                            // entity element.
                                            RName = ardTypeNode.LocalName;
                                            // MoveToFirstChild repositions this same navigator, so
                                            // AttributeDataTypeNode is not a copy. It is the
                                            // navigator now standing on the entity element, whose
                                            // children are the fields.
                                            ardTypeNode.MoveToFirstChild();
                                            XPathNavigator AttributeDataTypeNode = ardTypeNode;

                                            // RELATIONSHIP elements are reused by NAME, so
                                            // relations with the same name share one node.
                                            // Example: relation OWNER, entity USER, field
                                            // FIRSTNAME yields TARGETENTITY/RELATIONSHIP with NAME
                                            // OWNER, then SELECTLIST/EXPRESSION with FIELDNAME
                                            // FIRSTNAME. The entity name USER is not written.
                                            RelationshipNode = TargetEntityNode.SelectSingleNode("RELATIONSHIP[@NAME='" + RName + "']");
                                            if (RelationshipNode == null)
                                            {
                                                RelationshipNode = outputXmlDoc.CreateElement("RELATIONSHIP");
                                                ((XmlElement)RelationshipNode).SetAttribute("NAME", RName);
                                                TargetEntityNode.AppendChild(RelationshipNode);
                                            }

                                            // Each relationship gets its own SELECTLIST, separate
                                            // from the top-level one under TARGETENTITY.
                                            SelectListNode = RelationshipNode.SelectSingleNode("SELECTLIST");
                                            if (SelectListNode == null)
                                            {
                                                SelectListNode = outputXmlDoc.CreateElement("SELECTLIST");
                                                RelationshipNode.AppendChild(SelectListNode);
                                            }

                                            // The dedup-by-FIELDNAME rule applies here per
                                            // relationship SELECTLIST.
                                            foreach (XPathNavigator AttributeNode in AttributeDataTypeNode.SelectChildren(XPathNodeType.Element))
                                            {
                                                OutPutNode = SelectListNode.SelectSingleNode("EXPRESSION/FIELDNAME[text()='" + AttributeNode.LocalName + "']");
                                                if (OutPutNode == null)
                                                {
                                                    ExpressionNode = outputXmlDoc.CreateElement("EXPRESSION");
                                                    SelectListNode.AppendChild(ExpressionNode);

                                                    OutPutNode = outputXmlDoc.CreateElement("FIELDNAME");
                                                    OutPutNode.InnerText = AttributeNode.LocalName;
                                                    ExpressionNode.AppendChild(OutPutNode);

                                                    OutPutNode = outputXmlDoc.CreateElement("ALIAS");
                                                    OutPutNode.InnerText = AttributeNode.LocalName;
                                                    ExpressionNode.AppendChild(OutPutNode);

                                                    SelectListNode.AppendChild(ExpressionNode);
                                                }
                                            }
                                        }

                                    }

                                    // An indirect relation is reached through an intermediate
                                    // relation. The outer RELATIONSHIP is named by the
                                    // RelationWithSourceEntity attribute and holds a nested
                                    // RELATIONSHIP named after the configuration element.
                                    if (reletatedEntityNode.LocalName.Equals("INDIRECTRELATION"))
                                    {
                                        foreach (XPathNavigator ardTypeNode in reletatedEntityNode.SelectChildren(XPathNodeType.Element))
                                        {
                                            // When the attribute is absent, GetAttribute returns
                                            // an empty string, and the outer RELATIONSHIP is then
                                            // matched or created with an empty NAME.
                                            indierctRelationName = ardTypeNode.GetAttribute("RelationWithSourceEntity", "");

                                            RName = ardTypeNode.LocalName;
                                            ardTypeNode.MoveToFirstChild();
                                            XPathNavigator AttributeDataTypeNode = ardTypeNode;


                                            // Example: element PROJECT with
                                            // RelationWithSourceEntity ASSETLINK and field TITLE
                                            // under its entity element gives RELATIONSHIP NAME
                                            // ASSETLINK, then RELATIONSHIP NAME PROJECT, then
                                            // SELECTLIST/EXPRESSION with FIELDNAME TITLE. Several
                                            // indirect relations through ASSETLINK share the outer
                                            // node.
                                            RelationshipNode = TargetEntityNode.SelectSingleNode("RELATIONSHIP[@NAME='" + indierctRelationName + "']");
                                            if (RelationshipNode == null)
                                            {
                                                RelationshipNode = outputXmlDoc.CreateElement("RELATIONSHIP");
                                                ((XmlElement)RelationshipNode).SetAttribute("NAME", indierctRelationName);
                                                TargetEntityNode.AppendChild(RelationshipNode);
                                            }

                                            // The inner lookup is scoped to the outer
                                            // relationship, so the same inner name under two
                                            // different outer relations gives two separate nested
                                            // nodes.
                                            IndirectRelationshipNode = RelationshipNode.SelectSingleNode("RELATIONSHIP[@NAME='" + RName + "']");
                                            if (IndirectRelationshipNode == null)
                                            {
                                                IndirectRelationshipNode = outputXmlDoc.CreateElement("RELATIONSHIP");
                                                ((XmlElement)IndirectRelationshipNode).SetAttribute("NAME", RName);
                                                RelationshipNode.AppendChild(IndirectRelationshipNode);
                                            }



                                            SelectListNode = IndirectRelationshipNode.SelectSingleNode("SELECTLIST");
                                            if (SelectListNode == null)
                                            {
                                                SelectListNode = outputXmlDoc.CreateElement("SELECTLIST");
                                                IndirectRelationshipNode.AppendChild(SelectListNode);
                                            }

                                            // Fields are deduplicated within the nested
                                            // relationship's SELECTLIST only.
                                            foreach (XPathNavigator AttributeNode in AttributeDataTypeNode.SelectChildren(XPathNodeType.Element))
                                            {
                                                OutPutNode = SelectListNode.SelectSingleNode("EXPRESSION/FIELDNAME[text()='" + AttributeNode.LocalName + "']");
                                                if (OutPutNode == null)
                                                {
                                                    ExpressionNode = outputXmlDoc.CreateElement("EXPRESSION");
                                                    SelectListNode.AppendChild(ExpressionNode);

                                                    OutPutNode = outputXmlDoc.CreateElement("FIELDNAME");
                                                    OutPutNode.InnerText = AttributeNode.LocalName;
                                                    ExpressionNode.AppendChild(OutPutNode);

                                                    OutPutNode = outputXmlDoc.CreateElement("ALIAS");
                                                    OutPutNode.InnerText = AttributeNode.LocalName;
                                                    ExpressionNode.AppendChild(OutPutNode);

                                                    SelectListNode.AppendChild(ExpressionNode);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //Create Direct Related Facet SelectList
                            if (childnode.LocalName.Equals("RELATEDFACETS"))
                            {
                                // Facets follow the direct-relation layout without the
                                // DIRECTRELATION wrapper. Each child of RELATEDFACETS is a
                                // relation whose first child holds the value fields.
                                foreach (XPathNavigator RelatedFacetNode in childnode.SelectChildren(XPathNodeType.Element))
                                {
                                    RName = RelatedFacetNode.LocalName;

                                    RelationshipNode = TargetEntityNode.SelectSingleNode("RELATIONSHIP[@NAME='" + RName + "']");
                                    if (RelationshipNode == null)
                                    {
                                        RelationshipNode = outputXmlDoc.CreateElement("RELATIONSHIP");
                                        ((XmlElement)RelationshipNode).SetAttribute("NAME", RName);
                                        TargetEntityNode.AppendChild(RelationshipNode);
                                    }

                                    SelectListNode = RelationshipNode.SelectSingleNode("SELECTLIST");
                                    if (SelectListNode == null)
                                    {
                                        SelectListNode = outputXmlDoc.CreateElement("SELECTLIST");
                                        RelationshipNode.AppendChild(SelectListNode);
                                    }

                                    // The move comes after RName has been read and the
                                    // relationship created. Read after the move, RName would be
                                    // the value container's name.
                                    RelatedFacetNode.MoveToFirstChild();
                                    XPathNavigator valueFieldCollection = RelatedFacetNode;

                                    // Each value field becomes one EXPRESSION, unless its name is
                                    // already in this relationship's SELECTLIST.
                                    foreach (XPathNavigator valueField in valueFieldCollection.SelectChildren(XPathNodeType.Element))
                                    {
                                        OutPutNode = SelectListNode.SelectSingleNode("EXPRESSION/FIELDNAME[text()='" + valueField.LocalName + "']");
                                        if (OutPutNode == null)
                                        {
                                            ExpressionNode = outputXmlDoc.CreateElement("EXPRESSION");
                                            SelectListNode.AppendChild(ExpressionNode);

                                            OutPutNode = outputXmlDoc.CreateElement("FIELDNAME");
                                            OutPutNode.InnerText = valueField.LocalName;
                                            ExpressionNode.AppendChild(OutPutNode);

                                            OutPutNode = outputXmlDoc.CreateElement("ALIAS");
                                            OutPutNode.InnerText = valueField.LocalName;
                                            ExpressionNode.AppendChild(OutPutNode);

                                            SelectListNode.AppendChild(ExpressionNode);
                                        }
                                    }
                                }

                            }


                        }
                    }
                }



            }

        }

        /// <summary>
        /// Method to prepare Filter list
        /// </summary>
        /// <param name="TypeName">Entity type</param>
        /// <param name="FieldName"></param>
        /// <param name="FilterValue"></param>
        /// <param name="NavigationPath"></param>
        /// <returns>Returns filter list string</returns>
        public string PrepareFilterList(string TypeName, string FieldName, string FilterValue, string NavigationPath)
        {

            // This builds a single IN filter. None of the three values is XML-escaped, and
            // FilterValue is placed between parentheses as given. Example: FieldName SECTIONID,
            // FilterValue 3,7 and NavigationPath SECTION give FIELDVALUE (3,7). The line breaks
            // and indentation of the verbatim string become whitespace between FILTER children.
            StringBuilder sbInputXml = new StringBuilder("<FILTERLIST>");
            sbInputXml.AppendFormat(@"<FILTER><FIELDNAME>{0}</FIELDNAME><OPERATOR>IN</OPERATOR><FIELDVALUE>({1})</FIELDVALUE>
                                        <ISCASESENSITIVE>False</ISCASESENSITIVE><NAVIGATIONPATH>{2}</NAVIGATIONPATH>
                                        </FILTER></FILTERLIST>", FieldName, FilterValue, NavigationPath);

            return sbInputXml.ToString();
        }

        /// <summary>
        /// Method to prepare Filter list
        /// </summary>
        /// <param name="TypeName">Entity type</param>
        /// <param name="FieldName"></param>
        /// <param name="FilterValue"></param>
        /// <param name="NavigationPath"></param>
        /// <returns>Returns filter list string</returns>
        public string PrepareFilterList(string TypeName, string FieldName, string FilterValue, string NavigationPath, string ExtraFilter)
        {

            // ExtraFilter is inserted after the IN filter and before the closing FILTERLIST, so it
            // must be a well-formed fragment, such as further FILTER elements. A null or empty
            // ExtraFilter formats as nothing, leaving only the IN filter.
            StringBuilder sbInputXml = new StringBuilder("<FILTERLIST>");
            sbInputXml.AppendFormat(@"<FILTER><FIELDNAME>{0}</FIELDNAME><OPERATOR>IN</OPERATOR>
                                        <FIELDVALUE>({1})</FIELDVALUE><ISCASESENSITIVE>False</ISCASESENSITIVE>
                                        <NAVIGATIONPATH>{2}</NAVIGATIONPATH></FILTER>{3}</FILTERLIST>", FieldName, FilterValue, NavigationPath, ExtraFilter);
            return sbInputXml.ToString();
        }


        /// <summary>
        /// Method to prepare search header for search input xml
        /// </summary>
        /// <param name="TypeName">Entity type</param>
        /// <returns>Returns prepared search header</returns>
        public string PrepareSearchHeader(string TypeName)
        {
            // The result is a run of sibling elements with no single root, so it cannot be parsed
            // alone as a document. TypeName must not be null, because Equals is called on it.
            StringBuilder configXmlBuilder = new StringBuilder();
            configXmlBuilder.AppendFormat("<TARGETOBJECT>{0}</TARGETOBJECT><TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>" +
                "<ISCASESENSITIVE>False</ISCASESENSITIVE> <AUTHORIZATIONREQUIRED>FALSE</AUTHORIZATIONREQUIRED>", TypeName);

            // Sorting depends on the type, and the names are compared case-sensitively.
            // DIGITALASSET takes the column and order from the shared SortArguments, each only
            // when non-empty. SECTION and COLLECTION always sort by NAME. Any other type gets no
            // sort elements.
            if (TypeName.Equals("DIGITALASSET"))
            {
                if (!string.IsNullOrEmpty(SortArguments.SortColumn))
                {
                    configXmlBuilder.AppendFormat("<SORTCOLUMN>{0}</SORTCOLUMN>", SortArguments.SortColumn);
                }

                if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                {
                    configXmlBuilder.AppendFormat("<SORTORDER>{0}</SORTORDER>", SortArguments.SortOrder);
                }


            }
            else if (TypeName.Equals("SECTION") || TypeName.Equals("COLLECTION"))
            {
                // Example: SECTION with an empty SortOrder yields SORTCOLUMN NAME and SORTORDER
                // ASC. With SortOrder DESC it yields NAME and DESC.
                configXmlBuilder.AppendFormat("<SORTCOLUMN>NAME</SORTCOLUMN>");
                if (!string.IsNullOrEmpty(SortArguments.SortOrder))
                {
                    configXmlBuilder.AppendFormat("<SORTORDER>{0}</SORTORDER>", SortArguments.SortOrder);
                }
                else
                {
                    configXmlBuilder.AppendFormat("<SORTORDER>ASC</SORTORDER>");
                }
            }

            // The trailer is the same for every type: an empty SEARCHSTRING, SEARCHALLFACETS true,
            // and a FILTERMODE whose ApplyFilter attribute is empty.
            configXmlBuilder.AppendFormat("<SEARCHSTRING/><SEARCHALLFACETS>true</SEARCHALLFACETS><FILTERMODE ApplyFilter=''/>");
            return configXmlBuilder.ToString();
        }

        /// <summary>
        /// Merge Indirect related data to asset description collection
        /// </summary>
        /// <param name="Document"></param>
        /// <param name="xpnav_AssetDescRoot"></param>
        private void MergeIndirectRelationField(ref XmlDocument Document, XPathNavigator xpnav_AssetDescRoot)
        {
            XmlNode assetNode = null;
            XmlNode indirectRelationAssetNode = null;
            XmlNode matchedAssetNode = null;
            XmlNode indirectRelationNode = null;
            XmlNode indirectRelationShipNode = null;
            XPathNavigator assetNode_DirectTemplate = null;
            XPathNavigator assetNode_InDirectTemplate = null;
            string indirectEntityName = null;
            string relationType = null;
            bool indirectRelExists = false;

            // Runs only when the description configuration is present and the result holds a
            // DIGITALASSETCOLLECTION with at least one child, found at any depth.
            if (xpnav_AssetDescRoot != null)
            {
                assetNode = Document.SelectSingleNode("descendant::DIGITALASSETCOLLECTION");

                if ((assetNode != null) && (assetNode.ChildNodes.Count > 0))
                {
                    // Indirect relations are read from the first INDIRECTRELATION under the first
                    // DIGITALASSET of the description. If either is absent, the document is left
                    // unchanged.
                    assetNode_DirectTemplate = xpnav_AssetDescRoot.SelectSingleNode("descendant::DIGITALASSET");

                    if (assetNode_DirectTemplate != null)
                    {
                        assetNode_InDirectTemplate = assetNode_DirectTemplate.SelectSingleNode("descendant::INDIRECTRELATION");
                        if (assetNode_InDirectTemplate != null)
                        {
                            indirectRelExists = true;
                        }
                    }
                    string assetID = "";
                    if (indirectRelExists)
                    {
                        // Each INDIRECTRELATION child names, through TargetEntity, a sibling
                        // result collection. The child also names, through
                        // RelationWithSourceEntity, the element in each collection item that links
                        // back to an asset.
                        foreach (XPathNavigator attrib in assetNode_InDirectTemplate.SelectChildren(XPathNodeType.Element))
                        {

                            indirectEntityName = attrib.GetAttribute("TargetEntity", "");
                            relationType = attrib.GetAttribute("RelationWithSourceEntity", "");
                            // The collection is located from the document root, so the root must
                            // be SEARCHOUTPUTXML. Example: TargetEntity TASK looks up
                            // SEARCHOUTPUTXML/TASKCOLLECTION, and a missing collection is skipped.
                            indirectRelationNode = Document.SelectSingleNode("SEARCHOUTPUTXML/" + indirectEntityName + "COLLECTION");

                            if (indirectRelationNode != null)
                            {
                                // Items without the linking child are skipped.
                                foreach (XmlNode iRelation in indirectRelationNode.ChildNodes)
                                {
                                    indirectRelationShipNode = iRelation.SelectSingleNode(relationType);
                                    if (indirectRelationShipNode != null)
                                    {
                                        // A found link must contain DIGITALASSET/DIGITALASSETID,
                                        // because its text is read without a null check.
                                        assetID = indirectRelationShipNode.SelectSingleNode("DIGITALASSET/DIGITALASSETID").InnerText;
                                        //Need to do only if the asset is found in the collection
                                        matchedAssetNode = assetNode.SelectSingleNode("DIGITALASSET/DIGITALASSETID[text()='" + assetID + "']");
                                        // The item's child named like the configuration element is
                                        // the data to copy. Matching on DIGITALASSETID keeps items
                                        // that point at assets outside this result from being
                                        // merged.
                                        indirectRelationAssetNode = iRelation.SelectSingleNode(attrib.LocalName);

                                        if (indirectRelationAssetNode != null && matchedAssetNode != null)
                                        {
                                            // This steps up from the matched DIGITALASSETID to its
                                            // DIGITALASSET and appends the copy by rewriting
                                            // InnerXml, which reparses the asset's content.
                                            // Example: a TASK whose ASSETLINK holds DIGITALASSETID
                                            // 42 and which has a PROJECT child adds that PROJECT
                                            // element to asset 42. Each linking item appends its
                                            // own copy.
                                            matchedAssetNode = matchedAssetNode.ParentNode;
                                            matchedAssetNode.InnerXml = matchedAssetNode.InnerXml + indirectRelationAssetNode.OuterXml;
                                        }
                                    }
                                }
                            }

                        }

                    }
                }
            }

        }
        /// <summary>
        /// Create Final output xml after Inderecr Asset merging
        /// </summary>
        /// <param name="Document">Document object that has final resulting xml</param>
        private void CreateOutputXML(ref XmlDocument Document)
        {
            XmlNode assetNode = null;
            // Rebuilds the document so that only the items of the three main collections remain,
            // directly under a new SEARCHOUTPUTXML root, in the order sections, collections,
            // digital assets.
            StringBuilder sbSearchOutputXML = new StringBuilder(@"<SEARCHOUTPUTXML>");

            assetNode = Document.SelectSingleNode("descendant::SECTIONCOLLECTION");

            // A missing or empty collection contributes nothing. The collection wrapper elements
            // themselves are dropped.
            if ((assetNode != null) && (assetNode.InnerXml != ""))
            {
                sbSearchOutputXML.Append(assetNode.InnerXml);
            }
            assetNode = Document.SelectSingleNode("descendant::COLLECTIONCOLLECTION");

            if ((assetNode != null) && (assetNode.InnerXml != ""))
            {
                sbSearchOutputXML.Append(assetNode.InnerXml);
            }

            assetNode = Document.SelectSingleNode("descendant::DIGITALASSETCOLLECTION");

            if ((assetNode != null) && (assetNode.InnerXml != ""))
            {
                sbSearchOutputXML.Append(assetNode.InnerXml);
            }

            sbSearchOutputXML.Append("</SEARCHOUTPUTXML>");
            // Assigning InnerXml replaces the whole document. Any other collection is discarded,
            // including the indirect entity collections that MergeIndirectRelationField reads.
            Document.InnerXml = sbSearchOutputXML.ToString();

        }
        /// <summary>
        /// Prepares final output xml structure
        /// </summary>
        /// <param name="Document"></param>
        /// <param name="xpnav_AssetDescRoot"></param>
        /// <returns>performed string builder</returns>
        public StringBuilder PrepareResultXmlStructure(ref XmlDocument Document, XPathNavigator xpnav_AssetDescRoot)
        {
            XmlNode assetNode = null;
            XmlNodeList nodelist = null;
            StringBuilder sbFieldValueHTML = null;
            XPathNavigator assetNode_Description = null;
            string value = null;
            StringBuilder sbDataFields = new StringBuilder();

            // The output is built as text rather than nodes, in the order sections, collections,
            // digital assets.
            sbDataFields.Append("<SEARCHOUTPUTXML>");

            // Sections and collections are found at any depth with the descendant axis. Digital
            // assets are found only at SEARCHOUTPUTXML/DIGITALASSETCOLLECTION directly under the
            // root.
            assetNode = Document.SelectSingleNode("descendant::SECTIONCOLLECTION");

            if (assetNode != null)
            {
                nodelist = assetNode.SelectNodes("descendant::SECTION");
                foreach (XmlNode asset in nodelist)
                {
                    // Each SECTION must have SECTIONID, NAME and THUMBNAILFILE children, because
                    // their text is read without null checks. SECTIONID is written as is, while
                    // NAME and THUMBNAILFILE first pass through
                    // ALSolutionCommon.EncodeSpecialCharacters.
                    sbDataFields.AppendFormat("<SECTION><SECTIONID>{0}</SECTIONID>",
                                                   asset.SelectSingleNode("SECTIONID").InnerText);
                    value = asset.SelectSingleNode("NAME").InnerText;
                    ALSolutionCommon.EncodeSpecialCharacters(ref value);
                    sbDataFields.AppendFormat("<NAME>{0}</NAME>", value);

                    value = asset.SelectSingleNode("THUMBNAILFILE").InnerText;
                    ALSolutionCommon.EncodeSpecialCharacters(ref value);
                    sbDataFields.AppendFormat("<THUMBNAILFILE>{0}</THUMBNAILFILE>", value);

                    // Unlike collections and assets, a section's template comes from its own data
                    // rather than from the description configuration. Every child except SECTIONID
                    // and THUMBNAILFILE, NAME included, is copied into an ITEMDESCRIPTION wrapper
                    // built fresh for each section.
                    sbFieldValueHTML = new StringBuilder("<ITEMDESCRIPTION>");
                    foreach (XmlNode data in asset.ChildNodes)
                    {

                        if (!data.LocalName.Equals("SECTIONID") && !data.LocalName.Equals("THUMBNAILFILE"))
                        {
                            sbFieldValueHTML.Append(data.OuterXml);
                        }
                    }

                    sbFieldValueHTML.Append("</ITEMDESCRIPTION>");

                    // Whatever PrepareHTMLStructure returns for the section is wrapped in a
                    // further ITEMDESCRIPTION element.
                    sbDataFields.AppendFormat("<ITEMDESCRIPTION>{0}</ITEMDESCRIPTION></SECTION>",
                                            PrepareHTMLStructure(sbFieldValueHTML, asset));
                }
            }

            // Prepare output xml for collection
            assetNode = Document.SelectSingleNode("descendant::COLLECTIONCOLLECTION");
            if (assetNode != null)
            {
                // The collection template comes from the first COLLECTION in the description
                // configuration. It is built once and reused for every collection item.
                if (xpnav_AssetDescRoot != null)
                {
                    assetNode_Description = xpnav_AssetDescRoot.SelectSingleNode("descendant::COLLECTION");
                }

                if (assetNode_Description != null) // preparw item description(FIELD TEMPLATE)
                {
                    sbFieldValueHTML = new StringBuilder("<ITEMDESCRIPTION>");
                    sbFieldValueHTML.AppendFormat("{0}</ITEMDESCRIPTION>", PrepareHTMLFieldTemplate(assetNode_Description));
                }

                nodelist = assetNode.SelectNodes("descendant::COLLECTION");
                foreach (XmlNode asset in nodelist)
                {
                    sbDataFields.Append("<COLLECTION>");
                    // The collection's data is copied unchanged. Without a description template,
                    // its ITEMDESCRIPTION stays empty.
                    sbDataFields.Append(asset.InnerXml);
                    sbDataFields.Append("<ITEMDESCRIPTION>");
                    if (assetNode_Description != null)
                    {
                        //Performing parse task
                        sbDataFields.Append(PrepareHTMLStructure(sbFieldValueHTML, asset));
                    }
                    sbDataFields.Append("</ITEMDESCRIPTION>");
                    sbDataFields.Append("</COLLECTION>");
                }
            }

            // Add related data to digital assets - always add after adding collection data.
            assetNode = Document.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION");
            if (assetNode != null)
            {
                // assetNode_Description is reassigned here whenever the configuration is present,
                // so a COLLECTION template found above does not carry over. With no configuration
                // it stays null, and assets get an empty ITEMDESCRIPTION.
                if (xpnav_AssetDescRoot != null)
                {
                    assetNode_Description = xpnav_AssetDescRoot.SelectSingleNode("descendant::DIGITALASSET");
                }

                if (assetNode_Description != null)
                {
                    // The asset template is built once, wrapping PrepareHTMLFieldTemplate's output
                    // in ITEMDESCRIPTION, and is reused for every asset.
                    sbFieldValueHTML = new StringBuilder();
                    sbFieldValueHTML.AppendFormat("<ITEMDESCRIPTION>{0}</ITEMDESCRIPTION>", PrepareHTMLFieldTemplate(assetNode_Description));
                }

                // Only DIGITALASSET elements directly under the collection are taken. Anything
                // MergeIndirectRelationField appended to an asset is copied along with its
                // InnerXml.
                nodelist = assetNode.SelectNodes("DIGITALASSET");
                foreach (XmlNode asset in nodelist)
                {
                    // IsAssetLocked is reset for every asset and set only when ISLOCKED holds
                    // exactly the text 1. It therefore reflects the current asset when
                    // PrepareHTMLStructure runs for it, and the last asset after the loop. A
                    // missing ISLOCKED counts as unlocked.
                    this.IsAssetLocked = false;
                    sbDataFields.Append("<DIGITALASSET>");
                    sbDataFields.Append(asset.InnerXml);
                    if (asset.SelectSingleNode("ISLOCKED") != null && asset.SelectSingleNode("ISLOCKED").InnerText == "1")
                    {
                        this.IsAssetLocked = true;
                    }
                    sbDataFields.Append("<ITEMDESCRIPTION>");

                    if (assetNode_Description != null)
                    {
                        //Performing parse task
                        sbDataFields.Append(PrepareHTMLStructure(sbFieldValueHTML, asset));
                    }
                    sbDataFields.Append("</ITEMDESCRIPTION></DIGITALASSET>");
                }
            }
            sbDataFields.Append("</SEARCHOUTPUTXML>");
            return sbDataFields;
        }

        /// <summary>
        /// Method to merge the field display properties to data xml
        /// </summary>
        /// <param name="ConfigNode"></param>
        /// <param name="Node"></param>
        /// <returns>performed string</returns>
        public string PrepareHTMLFieldCollection(XPathNavigator ConfigNode, XmlNode Node)
        {


            XPathNavigator relatedFacetNode = null;
            XPathNavigator valueFieldCollection = null;
            XmlNode attributeNode = null;
            StringBuilder sbDataFields = null;
            string rName = null;
            string relationFieldName = null;
            string indierctRelationName = null;

            // Walks the configuration children in order and returns the concatenated OuterXml of
            // each data element it decorated. The output follows configuration order, not data
            // order, and is empty when nothing matches.
            sbDataFields = new StringBuilder();
            foreach (XPathNavigator nodeattrib in ConfigNode.SelectChildren(XPathNodeType.Element))
            {
                if (!string.IsNullOrEmpty(nodeattrib.GetAttribute("DisplayText", "")))
                {
                    rName = nodeattrib.GetAttribute("DisplayText", "");
                    // A field with DisplayText maps to the data child of the same name. Fields
                    // with no such data child are skipped.
                    attributeNode = Node.SelectSingleNode(nodeattrib.LocalName);

                    // The attributes are written onto the data node itself, so Node keeps them
                    // after the call. IsBold, IsItalic or Color missing from the configuration
                    // become empty attributes, because GetAttribute returns an empty string for an
                    // absent attribute.
                    if (attributeNode != null)
                    {
                        ((XmlElement)attributeNode).SetAttribute("DisplayText", rName);
                        ((XmlElement)attributeNode).SetAttribute("IsBold", nodeattrib.GetAttribute("IsBold", ""));
                        ((XmlElement)attributeNode).SetAttribute("IsItalic", nodeattrib.GetAttribute("IsItalic", ""));
                        ((XmlElement)attributeNode).SetAttribute("Color", nodeattrib.GetAttribute("Color", ""));
                        // Order ends up as the configured value, or empty when none is configured.
                        if (!string.IsNullOrEmpty(nodeattrib.GetAttribute("Order", "")))
                        {
                            ((XmlElement)attributeNode).SetAttribute("Order", nodeattrib.GetAttribute("Order", ""));
                        }
                        else
                        {
                            ((XmlElement)attributeNode).SetAttribute("Order", "");
                        }

                        sbDataFields.Append(attributeNode.OuterXml);
                    }
                }
                else
                {
                    //Create Direct Related Entity SelectList
                    if (nodeattrib.LocalName.Equals("RELATEDENTITIES"))
                    {
                        foreach (XPathNavigator reletatedEntityNode in nodeattrib.SelectChildren(XPathNodeType.Element))
                        {

                            // Direct relations expect the data to mirror the configuration path
                            // relation/entity/field. Example: config OWNER, then USER, then
                            // FIRSTNAME decorates Node/OWNER/USER/FIRSTNAME with FIRSTNAME's
                            // DisplayText, IsBold, IsItalic, Color and Order.
                            if (reletatedEntityNode.LocalName.Equals("DIRECTRELATION"))
                            {
                                foreach (XPathNavigator ardTypeNode in reletatedEntityNode.SelectChildren(XPathNodeType.Element))
                                {
                                    rName = ardTypeNode.LocalName;
                                    // After the move, ardTypeNode.LocalName in the path below is
                                    // the entity element's name, which is why rName is read first.
                                    ardTypeNode.MoveToFirstChild();

                                    foreach (XPathNavigator AttributeNode in ardTypeNode.SelectChildren(XPathNodeType.Element))
                                    {
                                        // Only the first matching element is decorated, even if
                                        // the data holds several entity elements under the
                                        // relation.
                                        attributeNode = Node.SelectSingleNode(rName + "/" + ardTypeNode.LocalName + "/" + AttributeNode.LocalName);

                                        if (attributeNode != null)
                                        {
                                            ((XmlElement)attributeNode).SetAttribute("DisplayText", AttributeNode.GetAttribute("DisplayText", ""));
                                            ((XmlElement)attributeNode).SetAttribute("IsBold", AttributeNode.GetAttribute("IsBold", ""));
                                            ((XmlElement)attributeNode).SetAttribute("IsItalic", AttributeNode.GetAttribute("IsItalic", ""));
                                            ((XmlElement)attributeNode).SetAttribute("Color", AttributeNode.GetAttribute("Color", ""));
                                            if (!string.IsNullOrEmpty(AttributeNode.GetAttribute("Order", "")))
                                            {
                                                ((XmlElement)attributeNode).SetAttribute("Order", AttributeNode.GetAttribute("Order", ""));
                                            }
                                            else
                                            {
                                                ((XmlElement)attributeNode).SetAttribute("Order", "");
                                            }

                                            sbDataFields.Append(attributeNode.OuterXml);
                                        }
                                    }
                                }

                            }
                            // Indirect relations use the configuration element's own name as the
                            // first path step. That matches the element MergeIndirectRelationField
                            // appends directly under each asset.
                            if (reletatedEntityNode.LocalName.Equals("INDIRECTRELATION"))
                            {
                                foreach (XPathNavigator ardTypeNode in reletatedEntityNode.SelectChildren(XPathNodeType.Element))
                                {
                                    rName = ardTypeNode.LocalName;
                                    ardTypeNode.MoveToFirstChild();
                                    XPathNavigator AttributeDataTypeNode = ardTypeNode;
                                    foreach (XPathNavigator AttributeNode in AttributeDataTypeNode.SelectChildren(XPathNodeType.Element))
                                    {
                                        // FILESIZE comes from the Original rendition: the first
                                        // RENDITIONTYPE with text Original under rName/entity is
                                        // found, then the FILESIZE beside it in the same parent.
                                        // Example: entity elements Preview with size 12 and
                                        // Original with size 3400 decorate the 3400 one. With no
                                        // Original, nothing is added.
                                        if (AttributeNode.LocalName == "FILESIZE")
                                        {
                                            attributeNode = Node.SelectSingleNode(rName + "/" + AttributeDataTypeNode.LocalName + "/RENDITIONTYPE[text()='Original']");

                                            if (attributeNode != null)
                                            {
                                                attributeNode = attributeNode.ParentNode.SelectSingleNode(AttributeNode.LocalName);
                                            }
                                        }
                                        else
                                        {
                                            attributeNode = Node.SelectSingleNode(rName + "/" + AttributeDataTypeNode.LocalName + "/" + AttributeNode.LocalName);
                                        }


                                        // Decorated the same way as plain and direct fields,
                                        // including the empty defaults.
                                        if (attributeNode != null)
                                        {
                                            ((XmlElement)attributeNode).SetAttribute("DisplayText", AttributeNode.GetAttribute("DisplayText", ""));
                                            ((XmlElement)attributeNode).SetAttribute("IsBold", AttributeNode.GetAttribute("IsBold", ""));
                                            ((XmlElement)attributeNode).SetAttribute("IsItalic", AttributeNode.GetAttribute("IsItalic", ""));
                                            ((XmlElement)attributeNode).SetAttribute("Color", AttributeNode.GetAttribute("Color", ""));

                                            if (!string.IsNullOrEmpty(AttributeNode.GetAttribute("Order", "")))
                                            {
                                                ((XmlElement)attributeNode).SetAttribute("Order", AttributeNode.GetAttribute("Order", ""));
                                            }
                                            else
                                            {
                                                ((XmlElement)attributeNode).SetAttribute("Order", "");
                                            }

                                            sbDataFields.Append(attributeNode.OuterXml);
                                        }

                                    }
                                }
                            }
                        }
                    }

                    //Create Direct Related Facet SelectList
                    if (nodeattrib.LocalName.Equals("RELATEDFACETS"))
                    {
                        // Related facets follow the layout relation, value container, field,
                        // without a DIRECTRELATION wrapper. rName is read before the move for the
                        // same reason as above.
                        foreach (XPathNavigator RelatedFacetNode in nodeattrib.SelectChildren(XPathNodeType.Element))
                        {
                            rName = RelatedFacetNode.LocalName;
                            RelatedFacetNode.MoveToFirstChild();
                            valueFieldCollection = RelatedFacetNode;

                            foreach (XPathNavigator valueField in valueFieldCollection.SelectChildren(XPathNodeType.Element))
                            {
                                // The path uses the value container's name, which
                                // valueFieldCollection holds after the move.
                                attributeNode = Node.SelectSingleNode(rName + "/" + valueFieldCollection.LocalName + "/" + valueField.LocalName);

                                if (attributeNode != null)
                                {
                                    ((XmlElement)attributeNode).SetAttribute("DisplayText", valueField.GetAttribute("DisplayText", ""));
                                    ((XmlElement)attributeNode).SetAttribute("IsBold", valueField.GetAttribute("IsBold", ""));
                                    ((XmlElement)attributeNode).SetAttribute("IsItalic", valueField.GetAttribute("IsItalic", ""));
                                    ((XmlElement)attributeNode).SetAttribute("Color", valueField.GetAttribute("Color", ""));
                                    // FieldUIType is copied only for facet fields, and only when
                                    // non-empty. The other branches never set it.
                                    if (!string.IsNullOrEmpty(valueField.GetAttribute("FieldUIType", "")))
                                    {
                                        ((XmlElement)attributeNode).SetAttribute("FieldUIType", valueField.GetAttribute("FieldUIType", ""));
                                    }
                                    // Order is copied as configured, which is an empty string when
                                    // the configuration omits it.
                                    if (valueField.GetAttribute("Order", "") != null)
                                    {
                                        ((XmlElement)attributeNode).SetAttribute("Order", valueField.GetAttribute("Order", ""));
                                    }
                                    else
                                    {
                                        ((XmlElement)attributeNode).SetAttribute("Order", "");
                                    }

                                    sbDataFields.Append(attributeNode.OuterXml);
                                }
                            }
                        }
                    }
                }
            }

            return sbDataFields.ToString();
        }

        #endregion


    }

}
