/*
 * Turns a search configuration node, plus any filters the user picked, into a SEARCHCOLLECTION
 * request document, and sends a search request to fetch security policies. PrepareSearchInputXml
 * writes the SEARCH header elements from the SearchTarget attributes. It then hands each filter to
 * PrepareSearchFilter and each column group to PrepareFieldCollectionColumns, and all of them add
 * nodes to the same caller-owned XmlDocument. PrepareSearchFilter can overwrite the SEARCHSTRING
 * text already placed in that document, so the header has to be built before the filters.
 * GetSecurityPolicies builds its request through SearchConfiguration rather than this class, and
 * loads the service's reply into the caller's document.
 */
using System;
using System.Linq;
using Welbeza.WebServices.ALSearchWS;
using System.Xml;
using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class Configuration : BaseFacade
    {
        public string ErrorXML;
        public Configuration(string SessionID,string UserID,string TenantName,string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage) { }
        /// <summary>
        /// Fills oSearchInputDoc, which must have no root element yet, because the SEARCHCOLLECTION
        /// root is appended to the document itself. iConfigurationNode must carry a SearchTarget
        /// child, since its attributes are read through casts. Returns 0 on every path, so failures
        /// surface only as exceptions.
        /// </summary>
        public int PrepareSearchInputXml(XmlNode iConfigurationNode, XmlNode iSelectedFiltersNode, XmlDocument oSearchInputDoc)
        {
            // Copied into every FILTER built below, so all filters share the target's
            // case-sensitivity setting.
            string isCaseSensitive = "False";
        XmlNode objNode;
        //create  SEARCHCollection Node
        XmlElement objSearchCollectionEle = oSearchInputDoc.CreateElement("SEARCHCOLLECTION");
        oSearchInputDoc.AppendChild(objSearchCollectionEle);
        // Get Search Target Node
        XmlNode objSearchTargetNode = iConfigurationNode.SelectSingleNode("SearchTarget");
        //Create SEARCH element
        XmlElement objSearchEle = oSearchInputDoc.CreateElement("SEARCH");
        objSearchCollectionEle.AppendChild(objSearchEle);
        //Create TargetOject element and appned it into search element
        XmlElement targetObjectEle = oSearchInputDoc.CreateElement("TARGETOBJECT");
        // GetAttribute yields an empty string for a missing attribute, so this and the following
        // header elements are always written, possibly empty.
        targetObjectEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("ObjectName");
        objSearchEle.AppendChild(targetObjectEle);

        //Create TargetObject Type element and appned it into search element
        XmlElement targetObjectTypeEle = oSearchInputDoc.CreateElement("TARGETOBJECTTYPE");
        targetObjectTypeEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("ObjectType");
        objSearchEle.AppendChild(targetObjectTypeEle);

        //Create SortColumn element and appned it into search element
        XmlElement sortColumnEle = oSearchInputDoc.CreateElement("SORTCOLUMN");
        sortColumnEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("SortColumn");
        objSearchEle.AppendChild(sortColumnEle);

        //Create sortOrder element and appned it into search element
        XmlElement sortOrderEle = oSearchInputDoc.CreateElement("SORTORDER");
        sortOrderEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("SortOrder");
        objSearchEle.AppendChild(sortOrderEle);

        //Create isCasesensitive element and appned it into search element
        XmlElement isCaseSensitiveEle = oSearchInputDoc.CreateElement("ISCASESENSITIVE");
        isCaseSensitiveEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("IsCasesensitive");
        // Kept separately so it can be handed to PrepareSearchFilter for each filter.
        isCaseSensitive = ((XmlElement)objSearchTargetNode).GetAttribute("IsCasesensitive");
        objSearchEle.AppendChild(isCaseSensitiveEle);

        //Create MaxSearchResult element and appned it into search element
        if ((objNode = objSearchTargetNode.Attributes.GetNamedItem("MaxSearchResult")) != null)
        {
            XmlElement maxSearchResultEle = oSearchInputDoc.CreateElement("MAXRESULTSIZE");
            maxSearchResultEle.InnerText = objNode.InnerText;
            objSearchEle.AppendChild(maxSearchResultEle);
        }

        //Create SearchString element and appned it into search element
        XmlElement searchStringEle = oSearchInputDoc.CreateElement("SEARCHSTRING");
        // SEARCHSTRING must already be in the document before the filters are processed, because
        // PrepareSearchFilter finds it with an XPath query on the whole document and overwrites it
        // with a simple-search value.
        searchStringEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("SearchString");
        objSearchEle.AppendChild(searchStringEle);

        // Create SearchAllFacets element and append it into the search element
        XmlElement SearchAllFacetsEle = oSearchInputDoc.CreateElement("SEARCHALLFACETS");
        SearchAllFacetsEle.InnerText = ((XmlElement)objSearchTargetNode).GetAttribute("SearchAllFacets");
        objSearchEle.AppendChild(SearchAllFacetsEle);

        //Create Filter Mode element and appned it into search element
        XmlElement filterModeEle = oSearchInputDoc.CreateElement("FILTERMODE");
        // The configuration's ApplyFilters attribute is written as an ApplyFilter attribute on
        // FILTERMODE, not as element text.
        filterModeEle.SetAttribute("ApplyFilter", ((XmlElement)objSearchTargetNode).GetAttribute("ApplyFilters"));
        objSearchEle.AppendChild(filterModeEle);

        //Create Search Filters node
        XmlElement filterListEle = oSearchInputDoc.CreateElement("FILTERLIST");
        //if UI selected value node is null (initital back loading no values are selected, so load default values from configuration
        //else load the selected filters from UI
        if (iSelectedFiltersNode == null || iSelectedFiltersNode.InnerXml == "")
        {
            // Getting filter details from configurations
            XmlNode objTargetObjectNode = objSearchTargetNode.SelectSingleNode("SearchFilters/TargetObject");
            // Default filters: every filter directly under TargetObject uses that TargetObject's
            // NavigationPath, and the FilterValueList stored in the configuration supplies its
            // values.
            string sNavigationPath = ((XmlElement)objTargetObjectNode).GetAttribute("NavigationPath");
            foreach (XmlNode objFilterNode in objTargetObjectNode.SelectNodes("Filter"))
            {
                // Filter with selected values
                XmlNode objSelectedValueNodeList = objFilterNode.SelectSingleNode("FilterValueList");
                PrepareSearchFilter(oSearchInputDoc, filterListEle, objFilterNode, objSelectedValueNodeList, sNavigationPath, isCaseSensitive);
            }

            // Process the filters with related entities
            XmlNodeList objRelatedFilterNodeList = objSearchTargetNode.SelectNodes("SearchFilters/RelatedFilter");
            // Each RelatedFilter group has its own NavigationPath, which replaces the target's
            // path for the filters inside it. FILTER order is target filters first, then the
            // related groups in document order.
            foreach (XmlNode objRelatedFilterNode in objRelatedFilterNodeList)
            {
                sNavigationPath = ((XmlElement)objRelatedFilterNode).GetAttribute("NavigationPath");

                foreach (XmlNode objFilterNode in objRelatedFilterNode.SelectNodes("Filter"))
                {
                    // Filter with selected values
                    XmlNode objSelectedValueNodeList = objFilterNode.SelectSingleNode("FilterValueList");
                    PrepareSearchFilter(oSearchInputDoc, filterListEle, objFilterNode, objSelectedValueNodeList, sNavigationPath, isCaseSensitive);
                }
            }

        }
        else
        {
            // User-selected filters: each Filter node carries its own NavigationPath, and no
            // configured filter is added, so a non-empty selection fully replaces the defaults.
            foreach (XmlNode objNodeResult in iSelectedFiltersNode.SelectNodes("Filter"))
            {
                // Filter with selected values
                XmlNode objSelectedValueNodeList = objNodeResult.SelectSingleNode("FilterValueList");
                string sNavigationPath = ((XmlElement)objNodeResult).GetAttribute("NavigationPath");
                PrepareSearchFilter(oSearchInputDoc, filterListEle, objNodeResult, objSelectedValueNodeList, sNavigationPath, isCaseSensitive);
            }
        }

        // FILTERLIST is attached only after it is filled; an empty FILTERLIST is still attached
        // when no filter had a value.
        objSearchEle.AppendChild(filterListEle);
        // adding field collection in search input xml.
        XmlElement fieldCollectionEle = oSearchInputDoc.CreateElement("FIELDCOLLECTION");
        objSearchEle.AppendChild(fieldCollectionEle);
        // Get Search field node. 
        XmlNodeList objColumnNodeList = iConfigurationNode.SelectNodes("SearchFields/TargetObject/Column");
        // Target columns pass empty navigation-path and apply-filter values, so TARGETENTITYFIELDS
        // never carries those attributes.
        if (objColumnNodeList != null)
            PrepareFieldCollectionColumns(oSearchInputDoc, fieldCollectionEle, objColumnNodeList, "TARGETENTITYFIELDS", string.Empty, string.Empty);

        //Search fields for the related entities
        XmlNodeList objRelatedEntityNodeList = iConfigurationNode.SelectNodes("SearchFields/RelatedEntities/RelatedEntity");
        if (objRelatedEntityNodeList != null)
            foreach (XmlNode objRelatedEntityNode in objRelatedEntityNodeList)
                PrepareFieldCollectionColumns(oSearchInputDoc, fieldCollectionEle, objRelatedEntityNode.SelectNodes("Column"), "RELATEDENTITYFIELDS", ((XmlElement)objRelatedEntityNode).GetAttribute("NavigationPath"), ((XmlElement)objRelatedEntityNode).GetAttribute("ApplyFilter"));

        //Search fields for the related Facets
        XmlNodeList objRelatedFacetNodeList = iConfigurationNode.SelectNodes("SearchFields/RelatedFacets/RelatedFacet");
        if (objRelatedFacetNodeList != null)
            foreach (XmlNode objRelatedFacet in objRelatedFacetNodeList)
                PrepareFieldCollectionColumns(oSearchInputDoc, fieldCollectionEle, objRelatedFacet.SelectNodes("Column"), "RELATEDFACETFIELDS", ((XmlElement)objRelatedFacet).GetAttribute("NavigationPath"), ((XmlElement)objRelatedFacet).GetAttribute("ApplyFilter"));

        return 0;
    }

        /// <summary>
        /// Prepare Search XML
        /// </summary>
    private void PrepareSearchFilter(XmlDocument ParentDocumnet, XmlNode oFilterListNode, XmlNode iSearchFilterNode, XmlNode iSelectedValueNodeList, string sNavigationPath, string sIsCaseSensitive)
        {
            // Adds one FILTER to oFilterListNode for each non-empty FilterValue under
            // iSelectedValueNodeList, which must not be null; empty values are skipped. A filter
            // marked IsSimpleSearchField instead writes its value into SEARCHSTRING, so when it
            // has several values the last non-empty one wins.
            string sFieldValue;
            bool isSimpleNode = false;
            // The comparison upper-cases first, so Yes and yes also mark a simple field.
            if (((XmlElement)iSearchFilterNode).GetAttribute("IsSimpleSearchField").ToUpper() == "YES")
                isSimpleNode = true;
            foreach (XmlNode iSelectedValueNode in iSelectedValueNodeList.SelectNodes("FilterValue"))
            {
                if (((XmlElement)iSelectedValueNode).InnerText != "")
                {
                    if (isSimpleNode)
                    {
                        // The query searches the whole document and takes the first SEARCHSTRING
                        // in document order.
                        XmlNode objSearchStringNode = ParentDocumnet.SelectSingleNode("//SEARCHSTRING");
                        objSearchStringNode.InnerText = iSelectedValueNode.InnerText;
                    }
                    else
                    {
                        //Creating Filter Node
                        XmlElement objFilterEle = ParentDocumnet.CreateElement("FILTER");
                        //Creating Field Element
                        string sFieldName = ((XmlElement)(iSearchFilterNode)).GetAttribute("Name");
                        string sFieldOpr = ((XmlElement)(iSearchFilterNode)).GetAttribute("Operator");
                        string sFieldUIType = ((XmlElement)(iSearchFilterNode)).GetAttribute("UIType");

                        XmlElement objFielNameEle = ParentDocumnet.CreateElement("FIELDNAME");
                        objFielNameEle.InnerText = sFieldName;
                        objFilterEle.AppendChild(objFielNameEle);

                        //Adding Operator
                        XmlElement objOperatorEle = ParentDocumnet.CreateElement("OPERATOR");
                        objOperatorEle.InnerText = sFieldOpr;
                        objFilterEle.AppendChild(objOperatorEle);

                        XmlElement objFielValueEle = ParentDocumnet.CreateElement("FIELDVALUE");
                        int Order;
                        // Operator names match case-sensitively, while UIType below is upper-cased
                        // first. Any operator other than EQUALTO, LIKE or INRANGE falls to the
                        // plain-text default.
                        switch (sFieldOpr)
                        {
                            case "EQUALTO":
                            case "LIKE":
                                switch (sFieldUIType.ToUpper())
                                {
                                    case "DATE":
                                        // The Date child must exist. Each of its children is
                                        // copied under its upper-cased name, so
                                        // <Date><Day>5</Day></Date> becomes
                                        // <FIELDVALUE><DAY>5</DAY></FIELDVALUE>.
                                        XmlNode sDateNode = iSelectedValueNode.SelectSingleNode("Date");
                                        foreach (XmlNode objFieldNode in sDateNode.ChildNodes)
                                        {
                                            XmlElement objEle = ParentDocumnet.CreateElement(objFieldNode.Name.ToUpper());
                                            objEle.InnerText = objFieldNode.InnerText;
                                            objFielValueEle.AppendChild(objEle);
                                        }
                                        break;
                                    case "LISTBOX":
                                    case "NAMEDHIERARCHY":
                                        XmlNode sValueNode = iSelectedValueNode.SelectSingleNode("Value");
                                        // An empty Value returns from the whole method, not just
                                        // this case, so later FilterValue entries of the same
                                        // filter are not processed either.
                                        if (sValueNode.InnerText == "")
                                            return;
                                        objFielValueEle.InnerText = sValueNode.InnerText;
                                        break;
                                    default:
                                        // Takes the FilterValue's full text, which for an element
                                        // with children is their text joined together.
                                        sFieldValue = ((XmlElement)iSelectedValueNode).InnerText;
                                        objFielValueEle.InnerText = sFieldValue;
                                        break;
                                }
                                break;

                        //if it is date operator ADDING startdate amd enddate values
                            case "INRANGE":
                                // Order numbers the children from 1, so StartDate then EndDate
                                // become VALUE with Order 1 and VALUE with Order 2. A child with
                                // any other name keeps its upper-cased name but still takes the
                                // next number.
                                Order = 1;
                                foreach (XmlNode objFieldNode in iSelectedValueNode.ChildNodes)
                                {
                                    string strFieldName = objFieldNode.Name.ToUpper();
                                    if (strFieldName == "STARTDATE" || strFieldName == "ENDDATE")
                                        strFieldName = "VALUE";
                                    XmlElement objFilterFieldEle = ParentDocumnet.CreateElement(strFieldName);
                                    objFilterFieldEle.SetAttribute("Order", Order.ToString());
                                    Order++;
                                    // Date parts inside each bound are copied under upper-cased
                                    // names, in the same way as the DATE case above.
                                    foreach (XmlNode objInnerFieldNode in objFieldNode.ChildNodes)
                                    {
                                        XmlElement objEle = ParentDocumnet.CreateElement(objInnerFieldNode.Name.ToUpper());
                                        objEle.InnerText = objInnerFieldNode.InnerText;
                                        objFilterFieldEle.AppendChild(objEle);
                                    }

                                    //adding the  hour minute, second ele because application not passing this value but facade need this value to search
                                    XmlElement objHourEle = ParentDocumnet.CreateElement("HOUR");
                                    objHourEle.InnerText = "0";
                                    objFilterFieldEle.AppendChild(objHourEle);
                                    XmlElement objMinuteEle = ParentDocumnet.CreateElement("MINUTE");
                                    objMinuteEle.InnerText = "0";
                                    objFilterFieldEle.AppendChild(objMinuteEle);
                                    XmlElement objSecondEle = ParentDocumnet.CreateElement("SECOND");
                                    objSecondEle.InnerText = "0";
                                    objFilterFieldEle.AppendChild(objSecondEle);

                                    objFielValueEle.AppendChild(objFilterFieldEle);
                                }
                                break;
                            //for text field just add the value to the node
                            default:
                                sFieldValue = ((XmlElement)iSelectedValueNode).InnerText;
                                objFielValueEle.InnerText = sFieldValue;
                                break;
                        }

                        // FILTER children come in this order: FIELDNAME, OPERATOR, FIELDVALUE,
                        // ISCASESENSITIVE, NAVIGATIONPATH.
                        objFilterEle.AppendChild(objFielValueEle);

                        //Adding CaseSensitive
                        XmlElement objCaseSensitiveEle = ParentDocumnet.CreateElement("ISCASESENSITIVE");
                        objCaseSensitiveEle.InnerText = sIsCaseSensitive;
                        objFilterEle.AppendChild(objCaseSensitiveEle);

                        //Adding NavigationPath
                        XmlElement objNavigationPathEle = ParentDocumnet.CreateElement("NAVIGATIONPATH");
                        objNavigationPathEle.InnerText = sNavigationPath;
                        objFilterEle.AppendChild(objNavigationPathEle);

                        // Each non-empty value yields its own FILTER, so a filter with two values
                        // adds two FILTER elements with the same FIELDNAME.
                        oFilterListNode.AppendChild(objFilterEle);
                    }
                }
            }
        }

        /// <summary>
        /// This funciton preparing FieldCollection element.
        /// </summary>
        private void PrepareFieldCollectionColumns(XmlDocument ParentDocumnet, XmlNode oFieldCollection, XmlNodeList iColumnsList, string CollectionEntityName, string sNavigationPath, string sApplyFilters)
        {
            // The wrapper element is named by CollectionEntityName and is appended even when
            // iColumnsList is empty.
            XmlElement entityCollectionEle = ParentDocumnet.CreateElement(CollectionEntityName);
            if (sNavigationPath != "")
                entityCollectionEle.SetAttribute("NavigationPath", sNavigationPath);
            // Only a case-insensitive YES sets ApplyFilter, and it is always written as Yes; any
            // other value, including empty, leaves the attribute off. sApplyFilters must not be
            // null.
            if (sApplyFilters.ToUpper() == "YES")
                entityCollectionEle.SetAttribute("ApplyFilter", "Yes");

            foreach (XmlNode objNode in iColumnsList)
            {                
                XmlElement fieldNameEle = ParentDocumnet.CreateElement("FIELD");
                // Each Column contributes its Name attribute as a FIELD; a Column without a Name
                // gives an empty FIELD.
                string columnName = ((XmlElement)(objNode)).GetAttribute("Name");
                fieldNameEle.InnerText = columnName;
                entityCollectionEle.AppendChild(fieldNameEle);
            }
            oFieldCollection.AppendChild(entityCollectionEle);
        }

        /// <summary>
        /// Runs the configured search and puts the result XML into oSecurityPolicyList; returns ""
        /// on success, or the service error (a message when the search returns nothing), in which
        /// case the list is set to null.
        /// </summary>
        public string GetSecurityPolicies(XmlNode ConfigTreeNode, ref XmlDocument oSecurityPolicyList)
        {
            // oSecurityPolicyList must be non-null on entry, because a successful reply is loaded
            // into its InnerXml.
            SearchConfiguration oSearchConfiguration = null;
            XmlDocument iDocument = null;
            string sServiceURL = "";
            string sOutputXML = "";
            string sRetVal = "";
            Search objSearch = null;


            // A missing service URL returns a plain message and leaves oSecurityPolicyList
            // untouched.
            sServiceURL = this.GetWebServiceURL("ALSearchWS");
            if (!string.IsNullOrEmpty(sServiceURL))
            {
                objSearch = new Search();
                objSearch.Url = sServiceURL;
                oSearchConfiguration = new SearchConfiguration(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
                iDocument = new XmlDocument();
                // Null is passed for the selected filters, so no user-chosen filters go into this
                // request.
                oSearchConfiguration.PrepareSearchInputXml(ConfigTreeNode, null, iDocument);
                // If the built request is empty, no search runs; the method returns an empty
                // string with the list unchanged, which is the same result as success.
                if (!string.IsNullOrEmpty(iDocument.OuterXml))
                {
                    sRetVal = objSearch.DoSearch(iDocument.OuterXml, ref sOutputXML);
                    if (string.IsNullOrEmpty(sRetVal) && !string.IsNullOrEmpty(sOutputXML))
                    {
                        // Assigning InnerXml replaces the caller's document contents; a reply that
                        // is not well-formed XML throws, and nothing in this method catches it.
                        oSecurityPolicyList.InnerXml = sOutputXML;
                    }
                    else
                    {
                        // The caller's reference is cleared, which is why the list is passed by
                        // ref.
                        oSecurityPolicyList = null;
                        return (string.IsNullOrEmpty(sRetVal) ? "Search returned no result." : sRetVal);
                    }
                }
            }
            else
            {
                return ("WebService not available.");
            }

            return "";
        }
    }
}
