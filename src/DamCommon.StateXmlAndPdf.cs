#region USING DIRECTIVES

using System;
using System.Xml;
using System.Text;
using System.Configuration;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;

using Welbeza.Widgets.WidgetCommon;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Solutions.Facade.TMSFacade;
#endregion

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Implements persistent service for DamCommon.
    /// </summary>
    public partial class DamCommon : DamFacadeBase
    {
        #region Drag and Drop

        /// <summary>
        /// Gets the IDs passed from the UI as csv strings and Separate them to string arrays
        /// </summary>
        /// <param name="strSectionIDList">The string with comma saperated SectionIDs</param>
        /// <param name="strCollectionIDList">The string with comma saperated CollectionIDs</param>
        /// <param name="strDigitalAssetIDList">The string with comma saperated DigitalAssetIDs</param>
        /// <param name="str_SectionIDListArr">String Array To get SectionIDs</param>
        /// <param name="str_CollectionIDListArr">String Array To get CollectionIDs</param>
        /// <param name="str_DigitalAssetIDListArr">String Array To get DigitalAssetIDs</param>
        void GetSeparatedIDArrays(StringBuilder strSectionIDList, StringBuilder strCollectionIDList, StringBuilder strDigitalAssetIDList, ref string[] str_SectionIDListArr, ref string[] str_CollectionIDListArr, ref string[] str_DigitalAssetIDListArr)
        {
            string strSplitter = ",";
            char[] delimiter = strSplitter.ToCharArray();

            // Split keeps empty entries, so an empty builder or a trailing comma yields ""
            // elements. Callers that skip null or empty IDs rely on that check.
            str_SectionIDListArr = strSectionIDList.ToString().Split(delimiter);
            str_CollectionIDListArr = strCollectionIDList.ToString().Split(delimiter);
            str_DigitalAssetIDListArr = strDigitalAssetIDList.ToString().Split(delimiter);
        }

        /// <summary>
        /// Returns the value as an XPath string literal
        /// </summary>
        /// <param name="value">The value to quote</param>
        private static string XPathLiteral(string value)
        {
            // XPath 1.0 has no escape inside a string literal, so single quotes are used only when
            // the value holds none.
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // The value holds a single quote but no double quote, so double quotes can wrap it
            // whole.
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // Neither quote kind is free, so the value is cut at each single quote and rebuilt
            // with concat, where every single quote sits alone in a double-quoted piece. For
            // ab'c"d this gives concat('ab',"'",'c"d'), which XPath evaluates back to the original
            // text.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// To check whether the Data (for XML Forming/Group Search/XML of multupledata) has to be fetched from BackEnd or from the State XML
        /// <param name="IDListArr">Array of IDs to check for(Eg., str_SectionIDListArr)</param>
        /// <param name="NodeName">the String to be formed in Xpath expression(Eg., SECTIONID) </param>
        /// <param name="StateXmlDoc">the XMLDocument of State XML</param>
        /// </summary>
        private Boolean CheckforGetData(string[] IDListArr, string NodeName, XmlDocument StateXmlDoc)
        {
            // This overload returns true at the first ID that is missing from the state XML or not
            // marked usable. It does not report which IDs need fetching.
            XmlNode XmlOutputNode = null;
            Boolean IsGetDataRequired = false;
            StringBuilder XPathExpresionTocheck = null;

            // The search is document-wide (//), so a matching node anywhere in the state XML
            // counts, whatever its parent collection.
            foreach (string strid in IDListArr)
            {
                if (!string.IsNullOrEmpty(strid))//CheckForNull or empty
                {
                    XPathExpresionTocheck = new StringBuilder("");
                    //check this ID whether it present in state XML or not and also check DATA Availability
                    XPathExpresionTocheck.AppendFormat("//{0}[text()={1}]", NodeName, XPathLiteral(strid));
                    XmlOutputNode = StateXmlDoc.SelectSingleNode(XPathExpresionTocheck.ToString());
                    if (XmlOutputNode == null)//Node is not present
                    {
                        IsGetDataRequired = true;
                        break;
                    }
                    else if (XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable") == null || (XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable") != null && XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable").Value == "False"))//Node is present but it does not have Data Available to use
                    {
                        IsGetDataRequired = true;
                        break;
                    }
                }
            }
            return IsGetDataRequired;
        }

        /// <summary>
        /// To check whether the Data (for XML Forming/Group Search/XML of multupledata) has to be fetched from BackEnd or from the State XML
        /// <param name="IDListArr">Array of IDs to check for(Eg., str_SectionIDListArr)</param>
        /// <param name="NodeName">the String to be formed in Xpath expression(Eg., SECTIONID) </param>
        /// <param name="StateXmlDoc">the XMLDocument of State XML</param>
        /// <param name="sb_GetDataIDList">outPut string builder storing comma seperated IDs to fetch from backEnd</param>
        /// </summary>
        private Boolean CheckforGetData(string[] IDListArr, string NodeName, XmlDocument StateXmlDoc, ref StringBuilder sb_GetDataIDList)
        {
            XmlNode XmlOutputNode = null;
            Boolean IsGetDataRequired = false;
            StringBuilder XPathExpresionTocheck = null;
            String strTempSplitter = null;//temp csv spliter
            strTempSplitter = "";
            // One builder is reused across IDs and cleared at the end of each pass. The clear has
            // to run on every path, or the next ID's XPath would be appended to the old one.
            XPathExpresionTocheck = new StringBuilder();

            foreach (String strid in IDListArr)
            {
                if (!string.IsNullOrEmpty(strid))//CheckForNull or empty
                {
                    //check this ID whether it present in state XML or not and also check DATA Availability
                    if (NodeName.Equals("COLLECTIONID"))
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                    else if (NodeName.Equals("DIGITALASSETID"))
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                    else if (NodeName.Equals("SECTIONID"))
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));

                    XmlOutputNode = StateXmlDoc.SelectSingleNode(XPathExpresionTocheck.ToString());

                    // Each ID that is missing, or present but without DataAvailable="True", is
                    // appended to the output list. The pass does not stop early, so the caller
                    // gets every ID to fetch.
                    if (XmlOutputNode != null)//Node is present
                    {
                        if (XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable") == null || (XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable") != null && XmlOutputNode.ParentNode.Attributes.GetNamedItem("DataAvailable").Value == "False"))//Node is present but it does not have Data Available to use
                        {
                            // The separator starts empty and becomes "," after the first append,
                            // so the list has no leading comma. For IDs 4, 7 and 9 all needing
                            // data it reads "4,7,9".
                            sb_GetDataIDList.AppendFormat("{0}{1}", strTempSplitter, strid);
                            strTempSplitter = ",";
                        }
                    }
                    else
                    {
                        sb_GetDataIDList.AppendFormat("{0}{1}", strTempSplitter, strid);
                        strTempSplitter = ",";
                    }
                    XPathExpresionTocheck = XPathExpresionTocheck.Remove(0, XPathExpresionTocheck.Length);
                }
            }

            // The result depends on everything in sb_GetDataIDList, including text it held before
            // this call. A caller must pass an empty builder for the return value to reflect only
            // these IDs.
            if (!string.IsNullOrEmpty(sb_GetDataIDList.ToString()))
                IsGetDataRequired = true;

            return IsGetDataRequired;
        }

        /// <summary>
        /// To Merge the Data Available from StateXML
        /// </summary>
        /// <param name="IDListArr">Array of IDs to check for(Eg., str_SectionIDListArr)</param>
        /// <param name="NodeName">the String to be formed in Xpath expression(Eg., SECTIONID) </param>
        /// <param name="StateXmlDoc">the XMLDocument of State XML</param>
        /// <param name="OutputDocument">the XMLDocument which holds the output(data avaible which are merged from the state XML)</param>
        /// <param name="RootElement">the XMLELEMENT holds the root node of the output XML documnet</param>
        void PopulateOutputfromStateXML(string[] IDListArr, String NodeName, XmlDocument StateXmlDoc, ref XmlDocument OutputDocument, ref XmlElement RootElement)
        {
            XmlNode XmlOutputNode = null;
            XmlNode MergeElement = null;
            StringBuilder XPathExpresionTocheck = null;
            XPathExpresionTocheck = new StringBuilder();
            // Unlike the check methods, this loop does not skip empty IDs. NodeName here is the
            // entity name (COLLECTION, DIGITALASSET or SECTION), and "ID" is appended to form the
            // child element name.
            foreach (string strid in IDListArr)
            {
                switch (NodeName)
                {
                    case "COLLECTION":
                        //check this ID whether it present in state XML or not and also check DATA Availability
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/{0}ID[text()={1}]", NodeName, XPathLiteral(strid));
                        break;
                    case "DIGITALASSET":
                        //check this ID whether it present in state XML or not and also check DATA Availability
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/{0}ID[text()={1}]", NodeName, XPathLiteral(strid));
                        break;
                    case "SECTION":
                        //check this ID whether it present in state XML or not and also check DATA Availability
                        XPathExpresionTocheck.AppendFormat("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/{0}ID[text()={1}]", NodeName, XPathLiteral(strid));
                        break;
                }

                XmlOutputNode = StateXmlDoc.SelectSingleNode(XPathExpresionTocheck.ToString());

                // IDs not found in the state XML are silently left out, so the output can hold
                // fewer entries than the ID list.
                if (XmlOutputNode != null)//Node is present
                {
                    MergeElement = OutputDocument.CreateElement(NodeName);//Creat Node Element
                    XmlOutputNode = XmlOutputNode.ParentNode;//Get Complete Data Node
                    // Only the child markup is copied into a new element with the same name. The
                    // cached node's attributes, such as DataAvailable, are not carried over.
                    MergeElement.InnerXml = XmlOutputNode.InnerXml;//Merge Complete Data Node to Root Node
                    RootElement.AppendChild(MergeElement);
                }
                // The builder is cleared on every pass so the next ID starts from an empty
                // expression.
                XPathExpresionTocheck.Remove(0, XPathExpresionTocheck.Length);
            }
        }

        /// <summary>
        /// To Merge the Data Available from OutputDocument(Document which Contains DataAvailable from BackEnd)
        /// </summary>
        /// <param name="IDListArr">Array of IDs to check for(Eg., str_SectionIDListArr)</param>
        /// <param name="NodeName">the String to be formed in Xpath expression(Eg., SECTIONID) </param>
        /// <param name="StateXmlDoc">the XMLDocument of State XML</param>
        /// <param name="OutputDocument">the XMLDocument which holds the Data from Backend</param>
        void UpdateStateXMLmergeOutputData(string[] IDListArr, String NodeName, ref XmlDocument StateXmlDoc, ref XmlDocument OutputDocument)
        {
            XmlNode XmlOutputNode = null;
            XmlNode StateNode = null;
            StringBuilder XPathExpresionTocheckinStateXML = null;
            StringBuilder XPathExpresionTocheckinOutputDocument = null;

            XPathExpresionTocheckinStateXML = new StringBuilder();
            XPathExpresionTocheckinOutputDocument = new StringBuilder();

            foreach (string strid in IDListArr)
            {
                if (!string.IsNullOrEmpty(strid))//CheckForNull or empty
                {

                    // The state XML side depends on the screen mode, because the recycle bin file
                    // nests entities under RECYCLEBINCOLLECTION/RECYCLEBIN. The fetched document
                    // always has entities directly under SEARCHOUTPUTXML.
                    switch (NodeName)
                    {
                        case "COLLECTIONID":
                            if (_ScreenMode == AssetList_ScreenMode.RECYCLE_BIN)
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_COLLECTION/COLLECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            else
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            XPathExpresionTocheckinOutputDocument.AppendFormat("SEARCHOUTPUTXML/COLLECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            break;
                        case "DIGITALASSETID":
                            if (_ScreenMode == AssetList_ScreenMode.RECYCLE_BIN)
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_DIGITALASSET/DIGITALASSET/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            else
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            XPathExpresionTocheckinOutputDocument.AppendFormat("SEARCHOUTPUTXML/DIGITALASSET/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            break;
                        case "SECTIONID":
                            if (_ScreenMode == AssetList_ScreenMode.RECYCLE_BIN)
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_SECTION/SECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            else
                            {
                                XPathExpresionTocheckinStateXML.AppendFormat("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            }
                            XPathExpresionTocheckinOutputDocument.AppendFormat("SEARCHOUTPUTXML/SECTION/{0}[text()={1}]", NodeName, XPathLiteral(strid));
                            break;
                    }
                    //get the XPath Expression for tocheck whether it present in state XML or not and also check DATA Availability

                    StateNode = StateXmlDoc.SelectSingleNode(XPathExpresionTocheckinStateXML.ToString());
                    //Get Complete Data Node from Output Document
                    XmlOutputNode = OutputDocument.SelectSingleNode(XPathExpresionTocheckinOutputDocument.ToString());

                    // The state XML is updated only when the ID is found in both documents. IDs
                    // missing from either are left as they were, with no DataAvailable change.
                    if (StateNode != null && XmlOutputNode != null)//Node is present
                    {
                        StateNode = StateNode.ParentNode;
                        XmlOutputNode = XmlOutputNode.ParentNode;
                        // Replacing the cached node's children with the fetched ones, then marking
                        // it "True", lets CheckforGetData reuse it on later calls without a fetch.
                        StateNode.InnerXml = XmlOutputNode.InnerXml;//Merge the Complete Data Node to StateXML
                        ((XmlElement)StateNode).SetAttribute("DataAvailable", "True");
                    }
                    XPathExpresionTocheckinStateXML.Remove(0, XPathExpresionTocheckinStateXML.Length);//Clear the expressions for the next ID
                    XPathExpresionTocheckinOutputDocument.Remove(0, XPathExpresionTocheckinOutputDocument.Length);
                }
            }
        }
        /// <summary>
        /// To Get the Data from StateXML and returns XMLDocument which contains the data which are present in the State XML.
        /// </summary>
        /// <param name="str_SectionIDListArr">String array of SectionIDs</param>
        /// <param name="str_CollectionIDListArr">String array of CollectionIDs</param>
        /// <param name="str_DigitalAssetIDListArr">String array of DigitalAssetIDs</param>
        /// <param name="StateXmlDoc">XMLDocument representing State XML</param>
        XmlDocument GetDataFromStateXml(string[] str_SectionIDListArr, string[] str_CollectionIDListArr, string[] str_DigitalAssetIDListArr, XmlDocument StateXmlDoc)
        {
            XmlDocument RootDocument = null;
            XmlElement RootElement = null;

            // The result is a new document containing copies, so changing it does not alter
            // StateXmlDoc.
            RootDocument = new XmlDocument();//Creat New XML Document Object
            RootElement = RootDocument.CreateElement("SEARCHOUTPUTXML");//Create Root Element
            RootDocument.AppendChild(RootElement);//Append Root Element as child Node to ROotDocument

            //Merge All the SectionRelated Nodes to Output Document If present
            PopulateOutputfromStateXML(str_SectionIDListArr, "SECTION", StateXmlDoc, ref RootDocument, ref RootElement);

            //Merge All the CollectionRelated Nodes to Output Document If present
            PopulateOutputfromStateXML(str_CollectionIDListArr, "COLLECTION", StateXmlDoc, ref RootDocument, ref RootElement);

            //Merge All the DigitalAssetRelated Nodes to Output Document If present
            PopulateOutputfromStateXML(str_DigitalAssetIDListArr, "DIGITALASSET", StateXmlDoc, ref RootDocument, ref RootElement);

            return RootDocument;
        }


        /// <summary>
        /// To Genearte State XML Path Based On the Screen Mode
        /// </summary>
        /// <param name="ScreenMode">Screen Name/Screen Mode (Eg., SearchResult_List,
        /// Collection_List)</param>
        /// <param name="ParentID"> ID to Construct the Xml </param>
        public string GetStateXMLPath(string ScreenMode, string ParentID)
        {
            StringBuilder FilePath = new StringBuilder();
            string temppath = ALSolutionCommon.GetTempPath(base.SessionID);
            // ParentID becomes part of a file name, so path separators or other invalid characters
            // are refused. Otherwise the path could point outside the session temp folder.
            if (!string.IsNullOrEmpty(ParentID) && ParentID.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("ParentID is not a valid file name part.", "ParentID");
            // Modes that end in a fixed file name keep one state file per session folder, whatever
            // ParentID is. An unknown mode falls through every case and returns an empty string.
            switch (ScreenMode)//Prepare XML file Path Based on the "ScreenMode" variable value
            {
                case "CART_ASSETLIST":
                    // For ParentID 42 this gives <temp>\42_Cart_ContentsList.xml. An empty
                    // ParentID gives <temp>\_Cart_ContentsList.xml.
                    FilePath.AppendFormat("{0}\\{1}_Cart_ContentsList.xml", temppath, ParentID);
                    break;
                case "COLLECTION_ASSETLIST":
                    FilePath.AppendFormat("{0}\\{1}_Collection_AssetList.xml", temppath, ParentID);
                    break;
                case "SECTION_ASSETLIST":
                    FilePath.AppendFormat("{0}\\{1}_Section_ContentList.xml", temppath, ParentID);
                    break;
                case "EMAIL_ASSETLIST":
                    FilePath.AppendFormat("{0}\\Email_AssetList.xml", temppath);
                    break;
                case "SEARCHRESULT_ASSETLIST":
                    FilePath.AppendFormat("{0}\\SearchResult_AssetList.xml", temppath);
                    break;
                case "REVIVE_ASSETLIST":
                    FilePath.AppendFormat("{0}\\Revive_AssetList.xml", temppath);
                    break;
                case "CHECKOUT_ASSETLIST":
                    FilePath.AppendFormat("{0}\\CheckOut_AssetList.xml", temppath);
                    break;
                case "OPERATION_FAILEDLIST":
                    FilePath.AppendFormat("{0}\\Error_AssetList.xml", temppath);
                    break;
                case "RECYCLE_BIN":
                    FilePath.AppendFormat("{0}\\RecycleBin_DamContents.xml", temppath);
                    break;
                case "COMPOSITE_ASSETLIST":
                    FilePath.AppendFormat("{0}\\{1}_ChildList.xml", temppath, ParentID);
                    break;
                case "LINKED_ASSETLIST":
                    FilePath.AppendFormat("{0}\\{1}_LinkedAssetList.xml", temppath, ParentID);
                    break;
                case "REFERENCE_ASSETLIST":
                    FilePath.AppendFormat("{0}\\{1}_ReferenceAssetList.xml", temppath, ParentID);
                    break;
            }

            return FilePath.ToString();
        }


        #endregion
        #region GenaratePDF
        /// <summary>
        /// To GeneratePDF seleted digital assets
        /// </summary>

        public void GenaratePDF(string SelectedIDs)
        {
            XmlDocument inputXmlDoc = null;
            XmlDocument _ConfigDOM = null;
            XmlNode configNode = null;
            XmlNode searchFilterNode = null;
            SearchConfiguration _SearchConfigHelper = null;
            Welbeza.Solutions.Facade.TMSFacade.TMFacade _TMSFacade = null;
            XPathDocument xmlDoc = null;
            XPathNavigator xpNav = null;
            XPathNodeIterator subNodeIterator = null;
            XmlNode FieldCollectionNode = null;
            XmlNode FieldColNode = null;
            string SerachResultsXML = "";
            string newRelatedFieldName = "";
            string destinationXMLPath = "";
            string configXmlPath = "";
            string AssociatedSchemaXML = "";
            XslCompiledTransform xt = new XslCompiledTransform();
            XmlTextWriter writer = null;
            XmlReader reader = null;
            Stream xsltStream = null;


            string FileNameString = null;
            try
            {

                //initialize all XML and Strings here
                destinationXMLPath = ALSolutionCommon.GetTempPath(base.SessionID) + base.SessionID + "_DAM_AssetList_GeneratePDFData.xml";
                //Get the selected digital assets XML for PDF generation

                if (!string.IsNullOrEmpty(SelectedIDs))
                {
                    configXmlPath = ALSolutionCommon.GetConfigurationXMLPath(base.TenantName, base.SolutionName, "DAM_AssetListWidget", "SearchConfiguration");
                    _ConfigDOM = new XmlDocument();
                    _ConfigDOM.Load(configXmlPath);
                    // Only the Get_DigitalAssets configuration is used. If it is missing, no
                    // search runs, and any file left from an earlier run at the destination path
                    // is used instead.
                    configNode = _ConfigDOM.SelectSingleNode("SearchConfiguration/Configuration[@ID='Get_DigitalAssets']");
                    if (configNode != null)
                    {
                        //Add the DamIDs in search criterias
                        searchFilterNode = configNode.SelectSingleNode("SearchTarget/SearchFilters/TargetObject/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                        if (searchFilterNode != null)
                        {
                            // The selected IDs are wrapped in parentheses as one filter value, so
                            // SelectedIDs is expected as a comma-separated list, for example
                            // "(3,8,15)".
                            searchFilterNode.InnerText = "(" + SelectedIDs + ")";
                        }

                        _SearchConfigHelper = new SearchConfiguration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                        inputXmlDoc = new XmlDocument();
                        _SearchConfigHelper.PrepareSearchInputXml(configNode, null, inputXmlDoc);

                        //Get the Collections Facet associated with Digital Asset.
                        _TMSFacade = new TMFacade(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                        ErrorXML = _TMSFacade.GetAssociatedSchemaByName("ENTITY", "DIGITALASSET", "FACET",
                                                                                        "DESCENDENT", ref AssociatedSchemaXML);
                        // Each DIGITALASSET relationship in the schema adds a RELATEDFACETFIELDS
                        // request, so the search returns the related facet data that
                        // PreparePDFGeneratorXML later reads.
                        if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(AssociatedSchemaXML))
                        {
                            FieldCollectionNode = inputXmlDoc.SelectSingleNode("descendant::FIELDCOLLECTION");
                            if (FieldCollectionNode != null)
                            {
                                xmlDoc = new XPathDocument(new StringReader(AssociatedSchemaXML));
                                xpNav = xmlDoc.CreateNavigator();
                                subNodeIterator = xpNav.Select("descendant::TYPE");
                                foreach (XPathNavigator navNode in subNodeIterator)
                                {
                                    newRelatedFieldName = navNode.GetAttribute("RelationshipName", "");
                                    FieldColNode = inputXmlDoc.CreateNode(XmlNodeType.Element, "RELATEDFACETFIELDS", "");
                                    ((XmlElement)FieldColNode).SetAttribute("NavigationPath", "DIGITALASSET." + newRelatedFieldName);
                                    FieldCollectionNode.AppendChild(FieldColNode);
                                }
                            }
                        }
                        ErrorXML = _SearchConfigHelper.DoSearch(inputXmlDoc.OuterXml, ref SerachResultsXML);

                        // The results file is written only on success. A failed search leaves any
                        // earlier file in place, and the File.Exists check below does not tell the
                        // two cases apart.
                        if (string.IsNullOrEmpty(ErrorXML) && !string.IsNullOrEmpty(SerachResultsXML))
                        {
                            StreamWriter soutput = new StreamWriter(destinationXMLPath);
                            soutput.Write(SerachResultsXML);
                            soutput.Close();
                        }
                    }
                    //Format the Generated Xml to make it compatible with PDFGenerater XSLT

                    if (File.Exists(destinationXMLPath))
                    {

                        //GET the all the digital asset detail to be used to generate PDF (Preparing XML for PDF Generation)
                        PreparePDFGeneratorXML(destinationXMLPath, AssociatedSchemaXML);


                        //Get the asset data xml document
                        xmlDoc = new XPathDocument(destinationXMLPath);
                        xpNav = xmlDoc.CreateNavigator();
                        //Prepare the path for generating the html file used to generate the PDF
                        FileNameString = ALSolutionCommon.GetTempPath(base.SessionID) + base.SessionID + "_DAM_AssetList_GeneratePDF.htm";
                        writer = new XmlTextWriter(FileNameString, Encoding.UTF8);

                        //Prepare the path for source XSLT based on solution name
                        configXmlPath = ALSolutionCommon.GetConfigurationXMLPath(base.TenantName, base.SolutionName, "", "PDFGenerater.xml");
                        _ConfigDOM = new XmlDocument();
                        _ConfigDOM.Load(configXmlPath);
                        configNode = _ConfigDOM.SelectSingleNode("XSLT");
                        // The stylesheet is read from the InnerXml of the XSLT element in
                        // PDFGenerater.xml, so that element's content must be one complete
                        // stylesheet.
                        xsltStream = new MemoryStream(Encoding.UTF8.GetBytes(configNode.InnerXml));
                        reader = new XmlTextReader(xsltStream);
                        xt.Load(reader);
                        xt.Transform(xpNav, writer);
                        writer.Close();

                    }

                }
            }
            catch (Exception ex)
            {
                if (writer != null)
                    writer.Close();
                ErrorXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
        }


        /// <summary>
        /// Preparing XML for PDF Generation
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="AssociatedSchemaXML"></param>
        private void PreparePDFGeneratorXML(string FilePath, string AssociatedSchemaXML)
        {
            XmlDocument XmlDoc = null;
            XmlNodeList XmlNodeList = null;
            XmlNode node = null;
            XPathDocument xmlDoc = null;
            XPathNavigator xpNav = null;
            StringBuilder sbOutPutXML = null;
            string newRelatedFieldName = "";
            string PropertyPath = "";//To Hold the Path where all file saved
            string fileName = "";
            string DownloadFilePath = "";
            XmlNode FieldColNode = null;
            XmlNode RelatedColNode = null;
            XPathNavigator FieldNode = null;
            try
            {
                //Get all the Details required for PDF generaation
                XmlDoc = new XmlDocument();
                XmlDoc.Load(FilePath);
                if (!string.IsNullOrEmpty(AssociatedSchemaXML))
                {
                    xmlDoc = new XPathDocument(new StringReader(AssociatedSchemaXML));
                    xpNav = xmlDoc.CreateNavigator();
                }
                //Remove the Nodes if any to make Search and PDF Generater Compatible
                //Attemt to Prepare XML More Specfic to PDF GeneraterCompatible
                sbOutPutXML = new StringBuilder();
                sbOutPutXML.Append("<SEARCHOUTPUTXML>");
                sbOutPutXML.Append("<DIGITALASSETCOLLECTION>");
                XmlNodeList = XmlDoc.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET");
                foreach (XmlNode Childnode in XmlNodeList)
                {
                    sbOutPutXML.Append("<DIGITALASSET>");
                    sbOutPutXML.Append(Childnode.SelectSingleNode("DIGITALASSETID").OuterXml);
                    sbOutPutXML.Append(Childnode.SelectSingleNode("NAME").OuterXml);

                    //Get the Thumbnail Image path
                    sbOutPutXML.Append("<THUMBNAILFILEPATH>");
                    node = Childnode.SelectSingleNode("DIGITALASSET_CURRENTTHUMBNAILRENDITION/ASSETRENDITION/FILESYSTEM");
                    if (node != null && !string.IsNullOrEmpty(node.InnerXml))
                    {
                        // Cached thumbnails are named OBJECTID.extension. An existing file in the
                        // download folder is reused, and otherwise the file is retrieved through
                        // GetFile.
                        fileName = node.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(node.FirstChild.SelectSingleNode("NAME").InnerText);
                        DownloadFilePath = ALSolutionCommon.GetDownloadFilePath(base.TenantName) + "/" + fileName;
                        if (!System.IO.File.Exists(DownloadFilePath))
                            PropertyPath = GetFile(node);
                        else
                            PropertyPath = DownloadFilePath;
                    }
                    else
                        PropertyPath = "/" + base.TenantName + "/App_Themes/" + base.ThemeName + "/Images/Default_AssetThumbnail.gif";
                    sbOutPutXML.Append(PropertyPath);
                    sbOutPutXML.Append("</THUMBNAILFILEPATH>");
                    //Get the Assets and its Collections
                    sbOutPutXML.Append("<SEARCHINFORMATION>");
                    if (xpNav != null)
                    {
                        foreach (XPathNavigator navNode in xpNav.Select("descendant::TYPE"))
                        {
                            newRelatedFieldName = navNode.GetAttribute("RelationshipName", "");
                            // Only relationships that appear on the asset with non-empty content
                            // are written, each as an element named after the relationship.
                            if (Childnode.SelectSingleNode(newRelatedFieldName) != null && !string.IsNullOrEmpty(Childnode.SelectSingleNode(newRelatedFieldName).InnerXml))
                            {
                                sbOutPutXML.AppendFormat("<{0}>", newRelatedFieldName);
                                FieldColNode = Childnode.SelectSingleNode(newRelatedFieldName);
                                // Only the first child element of the relationship node is
                                // rendered, so any further related items are left out.
                                RelatedColNode = FieldColNode.SelectSingleNode("*");
                                if (RelatedColNode != null)
                                {
                                    sbOutPutXML.AppendFormat("<{0}>", RelatedColNode.LocalName);
                                    foreach (XmlNode RelatedFieldNode in RelatedColNode.ChildNodes)
                                    {
                                        // The field name is placed inside quotes in the XPath
                                        // without XPathLiteral. Element local names cannot hold
                                        // quote characters, so the literal stays well formed.
                                        FieldNode = navNode.SelectSingleNode("FIELDCOLLECTION/FIELD/FIELDNAME[text()='" + RelatedFieldNode.LocalName + "']");
                                        if (FieldNode != null)
                                        {
                                            FieldNode.MoveToParent();
                                            FieldNode = FieldNode.SelectSingleNode("ISPRIMARYKEY");
                                            // Primary key fields and fields with an empty
                                            // ISPRIMARYKEY are left out. Only a non-empty value
                                            // other than "TRUE" is included.
                                            if (FieldNode != null && !string.IsNullOrEmpty(FieldNode.InnerXml) && FieldNode.InnerXml != "TRUE")
                                            {
                                                FieldNode.MoveToParent();
                                                FieldNode = FieldNode.SelectSingleNode("DISPLAYNAME");
                                                if (FieldNode != null && !string.IsNullOrEmpty(FieldNode.Value))
                                                {
                                                    // The DisplayText attribute is written only when a
                                                    // display name exists; without one the field gets
                                                    // a plain opening tag.
                                                    sbOutPutXML.AppendFormat("<{0} DisplayText='{1}' >", RelatedFieldNode.LocalName, System.Security.SecurityElement.Escape(FieldNode.Value));
                                                }
                                                else
                                                    sbOutPutXML.AppendFormat("<{0}>", RelatedFieldNode.LocalName);
                                                sbOutPutXML.Append(System.Security.SecurityElement.Escape(RelatedFieldNode.InnerText));
                                                sbOutPutXML.AppendFormat("</{0}>", RelatedFieldNode.LocalName);
                                            }
                                        }
                                    }
                                    sbOutPutXML.AppendFormat("</{0}>", RelatedColNode.LocalName);
                                }
                                sbOutPutXML.AppendFormat("</{0}>", newRelatedFieldName);
                            }
                        }
                    }
                    sbOutPutXML.Append("</SEARCHINFORMATION>");
                    sbOutPutXML.Append("</DIGITALASSET>");
                }
                sbOutPutXML.Append("</DIGITALASSETCOLLECTION>");
                sbOutPutXML.Append("</SEARCHOUTPUTXML>");

                XmlDoc = null;
                // The file read at the start is overwritten with the reduced document. Any
                // exception goes to the caller, and the file then stays as it was.
                StreamWriter soutput = new StreamWriter(FilePath);
                soutput.Write(sbOutPutXML.ToString());
                soutput.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds an HTML table with the thumbnails of the digital assets
        /// </summary>
        /// <param name="DataElement">Element holding the DIGITALASSETCOLLECTION</param>
        /// <param name="AssociatedSchemaXML">Associated schema XML</param>
        /// <returns>The HTML table</returns>
        private string PrepareHTMLtoGeneratePDF(XmlElement DataElement, string AssociatedSchemaXML)
        {

            XPathDocument xmlDoc = null;
            XmlNode node = null;
            XmlNode DIGITALASSETNode = null;
            StringBuilder sbHtml = null;
            string fileName = "";
            string HTTPDownloadFilePath = "";
            sbHtml = new StringBuilder();
            sbHtml.Append("<table cellspacing='0' cellpadding='0' width='100%' border='0'>");
            sbHtml.Append("<tr><th>Asset Information</th></tr>");
            if (!string.IsNullOrEmpty(AssociatedSchemaXML))
            {
                xmlDoc = new XPathDocument(new StringReader(AssociatedSchemaXML));
                XPathNavigator xpNav = xmlDoc.CreateNavigator();
            }

            //Format the XMLOutput to make it compatible with PDFGenerater XSLT
            DIGITALASSETNode = DataElement.SelectSingleNode("DIGITALASSETCOLLECTION");

            // Every asset is expected to carry a thumbnail FILESYSTEM node. A missing one would
            // end the whole build with an exception.
            foreach (XmlNode Childnode in DIGITALASSETNode.SelectNodes("DIGITALASSET"))
            {
                sbHtml.Append("<tr>");
                sbHtml.Append("<td>");
                node = Childnode.SelectSingleNode("DIGITALASSET_CURRENTTHUMBNAILRENDITION/ASSETRENDITION/FILESYSTEM");
                fileName = node.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(node.FirstChild.SelectSingleNode("NAME").InnerText);
                HTTPDownloadFilePath = ALSolutionCommon.GetHTTPDownloadFilePath(base.TenantName) + "/" + fileName;

                sbHtml.AppendFormat("<img runat='server' alt='' id=\"img_{0}\" src=\"{1}\" >", node.FirstChild.SelectSingleNode("OBJECTID").InnerText, HTTPDownloadFilePath);
                sbHtml.Append("</td>");
                sbHtml.Append("<td>");
                sbHtml.Append("</td>");
                sbHtml.Append("</tr>");
            }
            sbHtml.Append("</table>");
            return sbHtml.ToString();
        }

        private void GetFormattedCurrency(ref string Value, XmlNode FieldNode)
        {
            string FloatValue = null;
            XmlNode CurrencyValue = null;
            XmlNode AmountValue = null;
            CurrencyValue = FieldNode.SelectSingleNode("CURRENCY");
            AmountValue = FieldNode.SelectSingleNode("AMOUNT");
            if (CurrencyValue != null && AmountValue != null)
            {
                FloatValue = AmountValue.InnerText;
            }
            // FloatValue stays null unless both CURRENCY and AMOUNT exist, so a missing part
            // results in an empty string.
            if (!string.IsNullOrEmpty(FloatValue))
            {
                // The currency code comes first, then a space, then the amount formatted for the
                // custom culture, for example "USD 1,234.50".
                Value = CurrencyValue.InnerText + " " + objLocal.FormatCurrencyField(FloatValue, customculture_Object);
            }
            else
                Value = "";
        }

        private void GetFormattedFloat(ref string Value, XmlNode FieldNode)
        {
            string FloatValue = null;
            FloatValue = FieldNode.InnerText;
            // Empty input leaves Value unchanged, unlike the currency formatter, which sets Value
            // to an empty string.
            if (!string.IsNullOrEmpty(FloatValue))
            {
                Value = objLocal.FormatFloatField(FloatValue, customculture_Object);
            }
        }

        private void GetFormattedNumeric(ref string Value, XmlNode FieldNode)
        {
            string NumericValue = null;
            NumericValue = FieldNode.InnerText;
            if (!string.IsNullOrEmpty(NumericValue))
            {
                Value = objLocal.FormatNumericField(NumericValue, customculture_Object);
            }
        }
        #endregion


    }
}
