/*
 * Turns XML item descriptions into HTML table markup, and adds thumbnail paths and linked-asset
 * counts to search-result XML. The one-argument PrepareHTMLStructure renders values held inline in
 * an ITEMDESCRIPTION document. The two-argument overload reads a field template and looks each
 * value up in a data node, using the XPath and GetFieldValueFromParent attributes that
 * PrepareHTMLFieldTemplate writes onto template fields. The first overload and
 * PrepareHTMLFieldTemplate sort fields by their numeric Order attribute, and both renderers share
 * GetValue for DAY/MONTH/YEAR dates. GetThumbnailAndUpdateSearchResults walks sections,
 * collections and digital assets, and spreads thumbnail URLs over numbered hosts through
 * checkForMultipleDomain and the nextNumber field.
 */
using System.IO;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization;
using System.Text;
using System.Web;
using System.Configuration;
using System;
using System.Xml.Serialization;
using System.Xml.Linq;

using Welbeza.Widgets.WidgetCommon;
using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
	public partial class DamCommon : DamFacadeBase
	{
		/// <summary>
		/// This method prefroms the following transformations
		/// 1. Xml nodes which are to be shown on the HTML will be extracted from the HTMLStructure document
		/// 2. For each of the node retrived, styles specified on the document will be applied
		///
		/// This method performs the transformation on a StringBuilder object.
		/// <param name="HTMLStructure" type="string"></param>
		/// <returns type="string"></returns>
		/// </summary>
		public string PrepareHTMLStructure(StringBuilder HTMLStructure)
		{
			XmlDocument XmlDoc_HTMLStructure = null;
			StringBuilder StrBldr_ToHTML = null;
			string DisplayText = "";
			bool isBold = false;
			bool isItalic = false;
			string strColor = "";
			string strFieldUIType = null;
			string strConvertedOutput = null;
			string strOutput;
			string[] strOutputArray;
			ALSolutionCommon objCommon = new ALSolutionCommon();
			FormFacade objFormFacade = new FormFacade(SessionID, UserID, TenantName, CurrentLanguage);

            //Sort the Item Description Widget Data based on XmlElement Order attribute
            StringBuilder strBldr_NewDoc = new StringBuilder();
            // The input is reparsed into a read-only XPathDocument only to reorder the top-level
            // fields; each field's attributes and content pass through unchanged via OuterXml.
            XPathDocument xpdoc_DocWithOrder = new XPathDocument(new StringReader(HTMLStructure.ToString()));
            XPathNavigator xpnav_DocWithOrder = xpdoc_DocWithOrder.CreateNavigator();
            XPathExpression xpexp_ExpDocWithOrder = xpnav_DocWithOrder.Compile("ITEMDESCRIPTION/*");
            // Sorting @Order as a number puts Order="10" after Order="9", where a text sort would
            // put it first.
            xpexp_ExpDocWithOrder.AddSort("@Order", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Number);
            XPathNodeIterator xpNodeIt_DocWithOrder = xpnav_DocWithOrder.Select(xpexp_ExpDocWithOrder);
            // Only element children are selected and concatenated, so text or comments directly
            // under the input root are dropped by this rebuild.
            strBldr_NewDoc.Append("<ITEMDESCRIPTION>");
            foreach (XPathNavigator node in xpNodeIt_DocWithOrder)
            {
                strBldr_NewDoc.Append(node.OuterXml);
            }
            strBldr_NewDoc.Append("</ITEMDESCRIPTION>");

			// The rebuilt root holds nothing but elements, which the XmlElement casts in the
			// render loop rely on.
			XmlDoc_HTMLStructure = new XmlDocument();
			XmlDoc_HTMLStructure.LoadXml(strBldr_NewDoc.ToString());


			// The extra rows are added only in application-modal mode, and only after the sort, so
			// they render after the ordered fields.
			if(XmlDoc_HTMLStructure!= null && _ScreenMode==AssetList_ScreenMode.ApplicationModal)
			{
				#region Download File Size And Estimated time Information
				string szFileSize=null;

				// //FILESIZE matches the first FILESIZE anywhere in the document, not only a
				// direct child of the root.
				XmlNode FileSizenode= XmlDoc_HTMLStructure.SelectSingleNode("//FILESIZE");
				if(FileSizenode!=null)
				{
					szFileSize = FileSizenode.InnerText;
				}

				// Without a non-empty FILESIZE, neither the download-time row nor the lock row is
				// added, because both sit inside this block.
				if(!string.IsNullOrEmpty(szFileSize))
				{
					// Convert.ToInt64 throws FormatException on non-numeric text. The division is
					// on longs, so kilobytes are truncated: 3000 bytes gives 2, not about 2.93.
					double fileSizeInKb = Convert.ToInt64(szFileSize)/1024;
					
					szFileSize = GetFileSize(szFileSize); 
 				
 				//Download Time has been calculated as 42Kb/5 secs=> 7Kb/sec
				XmlElement DownLoadTimeElem = XmlDoc_HTMLStructure.CreateElement("DownLoadTime"); 

				XmlAttribute NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("DisplayText");

				// The localized label is cached in LocalisedVal_AppDownLoadTime, so only the first
				// call on an instance does the resource lookup.
				if(string.IsNullOrEmpty(LocalisedVal_AppDownLoadTime))
				{
					 LocalisedVal_AppDownLoadTime = Localization.GetString("ALResource", TenantName, "DAM_DownloadZipFiles_ApproximateDownloadTime");
				}
				NewAttr_DisplayText.Value = LocalisedVal_AppDownLoadTime;
				DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
				// The same variable is reused for each new attribute; each CreateAttribute returns
				// a fresh node, so the attributes already appended stay on the element.
				NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("IsBold");
				NewAttr_DisplayText.Value = "No";
				DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
				NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("IsItalic");
				NewAttr_DisplayText.Value = "No";
				DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
				NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("Color");
				NewAttr_DisplayText.Value = "Black";
				DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);

				// At 7 KB per second, rounded up: 350 KB gives 50 seconds, 2 KB gives
				// ceiling(0.29) = 1 second, and 0 KB gives 0.
				double downloadTimeInSeconds = Math.Ceiling(fileSizeInKb/7);
				
				DownLoadTimeElem.InnerText=GetFormattedDownloadedTime(Convert.ToInt64(downloadTimeInSeconds));

				XmlDoc_HTMLStructure.DocumentElement.AppendChild(DownLoadTimeElem);

				#region Lock Information
				// The lock row reuses the DownLoadTimeElem variable after the download-time
				// element has been appended, so replacing the reference does not remove that row.
				if(IsAssetLocked)
				{
					
					DownLoadTimeElem = XmlDoc_HTMLStructure.CreateElement("Error"); 

					NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("DisplayText");
					NewAttr_DisplayText.Value = Localization.GetString("ALResource", TenantName, "Error_Shared");
					DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
					NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("IsBold");
					NewAttr_DisplayText.Value = "No";
					DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
					NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("IsItalic");
					NewAttr_DisplayText.Value = "No";
					DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);
					NewAttr_DisplayText = XmlDoc_HTMLStructure.CreateAttribute("Color");
					NewAttr_DisplayText.Value = "#ff0000";
					DownLoadTimeElem.Attributes.Append(NewAttr_DisplayText);

					// The lock message comes from the error resource set through an ID built from
					// module, solution and error code, while its label comes from the general
					// resource set.
					string strErrorCode=objCommon.GenerateResourceIDFromErrorCode("DAM","DAMSOLUTION","DIGITALASSETLOCKED");
					DownLoadTimeElem.InnerText = Localization.GetString("ALErrorResource", TenantName, strErrorCode);

					XmlDoc_HTMLStructure.DocumentElement.AppendChild(DownLoadTimeElem);
				}
				#endregion  
				}
				#endregion 
			}

            #region Preparing the html
 			StrBldr_ToHTML = new StringBuilder();

			StrBldr_ToHTML.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\"  >");
			
			foreach(XmlNode node in XmlDoc_HTMLStructure.DocumentElement.ChildNodes)
			{
				// Bold and italic are reset for each field so that one field's styling does not
				// carry over to the next.
				isBold = false;
				isItalic = false;
				strColor = ((XmlElement)node).GetAttribute("Color");

				#region "Display properties"
				// Without a DisplayText attribute, the element name itself, e.g. FILESIZE, becomes
				// the row label.
				if (node.Attributes.GetNamedItem("DisplayText") != null)
				{
					DisplayText = node.Attributes.GetNamedItem("DisplayText").Value;
				}
				else
				{
					DisplayText = node.LocalName;
				}
				#endregion "Display properties"

				StrBldr_ToHTML.Append("<tr valign='top'>");
			
				//append the tag information to the StringBuilder
				if(_ScreenMode == AssetList_ScreenMode.ApplicationModal)
				{
					StrBldr_ToHTML.AppendFormat("<td class=\"Text\" style=\"vertical-align:top;\">{0}: ", DisplayText);
					StrBldr_ToHTML.AppendFormat("<span style=\"color:{0};vertical-align:top\" class=\"Text\" >", strColor);
				}
				else
				{
					StrBldr_ToHTML.AppendFormat("<td class=\"Text\" style=\"vertical-align:top;\">{0}: ", DisplayText);
					StrBldr_ToHTML.AppendFormat("<span style=\"color:{0};vertical-align:top\" class=\"Text\">", strColor);
				}
				
				#region Properties
				// Only a case-insensitive YES turns styling on; No, a missing attribute or any
				// other value leaves the text plain.
				if(node.Attributes.GetNamedItem("IsBold") != null && node.Attributes.GetNamedItem("IsBold").Value.ToUpper().Equals("YES"))
				{
					isBold = true;
				}
				if(node.Attributes.GetNamedItem("IsItalic") != null && node.Attributes.GetNamedItem("IsItalic").Value.ToUpper().Equals("YES"))
				{
					isItalic = true;
				}
				#endregion "Properties"

				#region "Tag"
				// Tags open in the order b then i and close in the order i then b below, which
				// keeps them properly nested.
				if(isBold == true)
				{
					//append tag to stringBuilder
					StrBldr_ToHTML.Append("<b>");
				}
			
				if(isItalic == true)
				{
					//append tag to stringBuilder
					StrBldr_ToHTML.Append("<i>");
				}
				#endregion "Tag"

				#region "Data"
				// InnerXml is the raw value, so markup inside the field is kept until the encoding
				// step below.
				strOutput= node.InnerXml;
				// FILESIZE is matched by its trimmed, upper-cased name, while ISLOCKED and
				// ISFROZEN need an exact match. A value other than 1 or 0 for those two keeps its
				// raw text.
				if(node.Name.Trim().ToUpper() == "FILESIZE")
					strOutput = GetFileSize(strOutput);
				else
				if(node.Name.Equals("ISLOCKED")||node.Name.Equals("ISFROZEN"))
				{
					if(node.InnerText == "1")
					{
						strOutput = Localization.GetString("ALResource", TenantName, "Yes_Shared"); //"Yes";
					}
					else 
						if(node.InnerText == "0")
					{
						strOutput = Localization.GetString("ALResource", TenantName, "No_Shared"); //"No";
					}
				}
				else
					if(node.SelectSingleNode("YEAR") != null)
				{
					// A field with a YEAR child is treated as a date; if DAY, MONTH or YEAR is
					// missing or empty, GetValue leaves the raw InnerXml in place.
					GetValue(ref strOutput, node);
				}

				// TREEVIEW and CHECKBOX values are passed through the form facade with a comma
				// delimiter; an empty conversion result keeps the original text.
				strFieldUIType = ((XmlElement)node).GetAttribute("FieldUIType");
				if(!string.IsNullOrEmpty(strFieldUIType))
				{
					if(strFieldUIType.ToUpper().CompareTo("TREEVIEW") == 0 || strFieldUIType.ToUpper().CompareTo("CHECKBOX") == 0)
					{
						objFormFacade.ConvertDelimiterSeparatorToSeparator(strOutput,",",out strConvertedOutput,out strOutputArray,false);
						if(!string.IsNullOrEmpty(strConvertedOutput))
						{
							strOutput = strConvertedOutput;
						}
					}
				}

				//Account For Special Characters and add <br/> tag before writting it to HTML
				ALSolutionCommon.EncodeSpecialCharacters(ref strOutput);
				// Line breaks become <br/> only after the encoding call, so the inserted tags are
				// not passed through it.
				strOutput = strOutput.Replace("\n","<br/>");
				//append data to StringBuilder
				StrBldr_ToHTML.Append(strOutput);

				#endregion "Data"

				#region "Close tag"
				if(isItalic == true)
				{
					//append tag to stringBuilder
					StrBldr_ToHTML.Append("</i>");
				}
			
				if(isBold == true)
				{
					//append tag to stringBuilder
					StrBldr_ToHTML.Append("</b>");
				}
				#endregion "close tag"

				// Every field yields a row here, even an empty one, unlike the two-argument
				// overload, which skips empty values.
				StrBldr_ToHTML.Append("</span>");
				StrBldr_ToHTML.Append("</td>");
				StrBldr_ToHTML.Append("</tr>");
			}
			StrBldr_ToHTML.Append("</table>");
				
			return StrBldr_ToHTML.ToString();
			#endregion
		}
		


		/// <summary>
		/// This method is added to cater for relations in the configuration file
		/// For each feilds in the configuration xml it adds the XPath value attribute which will be used for getting back the data value
		/// </summary>
		/// <param name="xp_ConfigNode"></param>
		/// <returns></returns>
		public string PrepareHTMLFieldTemplate(XPathNavigator xp_ConfigNode)
		{
			StringBuilder StrB_FieldsHTML =null;
			string strXPath=null;
			string strRelationName =null;
			XmlNode nd_Entities =null;
			XmlNode nd_Indirectrelations=null;
			XmlNode nd_Currentnode =null;

			XmlNode XmlNode_ConfigCurrent = null;

			XmlDocument XmlDoc_Config = null;

			// The configuration is copied into a new XmlDocument, so the XPath attributes set
			// below change only the copy, not the document behind the navigator.
			XmlDoc_Config = new XmlDocument();
			XmlDoc_Config.LoadXml(xp_ConfigNode.OuterXml);
			XmlNode_ConfigCurrent = XmlDoc_Config.DocumentElement;
			StrB_FieldsHTML = new StringBuilder();
			// A direct child is kept only if it has DisplayText, or expanded if it is
			// RELATEDENTITIES or RELATEDFACETS; any other child contributes nothing.
			foreach(XmlNode node_Config in XmlNode_ConfigCurrent.ChildNodes)
			{
				// A plain field's XPath is just its own name, e.g. TITLE, which is later looked up
				// relative to the data node.
				if(node_Config.Attributes.GetNamedItem("DisplayText") != null)
				{
					//Create the xpath string
					((XmlElement)node_Config).SetAttribute("XPath",node_Config.LocalName);
					StrB_FieldsHTML.Append(node_Config.OuterXml);
				}
				else
				{
					 if (node_Config.LocalName.Equals("RELATEDENTITIES"))
					{
						foreach(XmlNode node_RelEntity in node_Config.ChildNodes)
						{
							// Under DIRECTRELATION, a field NAME under entity USER in relation
							// OWNER gets the XPath OWNER/USER/NAME.
							if(node_RelEntity.LocalName.Equals("DIRECTRELATION"))
							{
								foreach(XmlNode nd_RelEntity in node_RelEntity.ChildNodes)
								{
									strRelationName = nd_RelEntity.LocalName;
									// Only the first child of each relation is read as its entity,
									// so a second entity under the same relation adds no fields.
									nd_Entities = nd_RelEntity.FirstChild;
									foreach(XmlNode nd_Field in nd_Entities.ChildNodes)
									{
										strXPath = strRelationName + "/" + nd_Entities.LocalName + "/" + nd_Field.LocalName; ;
										((XmlElement)nd_Field).SetAttribute("XPath",strXPath);
										StrB_FieldsHTML.Append(nd_Field.OuterXml);
									}
								}
							}
							else if (node_RelEntity.LocalName.Equals("INDIRECTRELATION"))
							{
								string strSourceEntity =null;
								string strTargetEntity =null;
								foreach(XmlNode nd_RelEntity in node_RelEntity.ChildNodes)
								{
									strRelationName = nd_RelEntity.LocalName;
									nd_Indirectrelations = nd_RelEntity.FirstChild;
									nd_Currentnode = nd_Indirectrelations;
									// Indirect paths start with the relation element's
									// source-entity and target-entity attributes: source S, target
									// T, relation R, entity E and field F give S/T/R/E/F.
									strSourceEntity = ((XmlElement)nd_RelEntity).GetAttribute("RelationWithSourceEntity");
									strTargetEntity = ((XmlElement)nd_RelEntity).GetAttribute("TargetEntity");

									foreach(XmlNode nd_Field in nd_Currentnode.ChildNodes)
									{
										// FILESIZE points at the Original RENDITIONTYPE instead of
										// itself and is flagged GetFieldValueFromParent. The
										// renderer then climbs to that rendition and reads its
										// FILESIZE sibling, which picks the original file's size
										// among several renditions.
										if (nd_Field.LocalName == "FILESIZE")
										{
											strXPath = strSourceEntity  + "/" + strTargetEntity + "/" + strRelationName + "/" +  nd_Currentnode.LocalName + "/RENDITIONTYPE[text()='Original']";
											((XmlElement)nd_Field).SetAttribute("XPath",strXPath);
											((XmlElement)nd_Field).SetAttribute("GetFieldValueFromParent","true");
										}
										else
										{
											strXPath = strSourceEntity  + "/" + strTargetEntity + "/" + strRelationName + "/" +  nd_Currentnode.LocalName + "/" + nd_Field.LocalName; ;
											((XmlElement)nd_Field).SetAttribute("XPath",strXPath);
										}
										StrB_FieldsHTML.Append(nd_Field.OuterXml);
									}
								}
							}
						}
					}
					else if(node_Config.LocalName.Equals("RELATEDFACETS"))
					{
						// Facet relations follow the direct pattern of relation/entity/field,
						// again using only the first child of each relation.
						foreach(XmlNode nd_FacetRel in node_Config.ChildNodes)
						{
							strRelationName = nd_FacetRel.LocalName;
							nd_Entities = nd_FacetRel.FirstChild;
							nd_Currentnode = nd_Entities;
							foreach(XmlNode nd_Field in nd_Currentnode.ChildNodes)
							{
								strXPath = strRelationName + "/" + nd_Currentnode.LocalName + "/" + nd_Field.LocalName; ;
								((XmlElement)nd_Field).SetAttribute("XPath",strXPath);
								StrB_FieldsHTML.Append(nd_Field.OuterXml);
							}
						}
					}
				}
			}

			#region "Sorting items by item order"

			StringBuilder strBldr_Output = new StringBuilder();
			StringBuilder strBldr_NewDoc = new StringBuilder();
			// The collected fields are wrapped in a temporary root only so they can be sorted by
			// numeric Order. The returned string drops that root again, leaving a run of sibling
			// elements with no single root.
			strBldr_NewDoc.AppendFormat("<ITEMDESCRIPTION>{0}</ITEMDESCRIPTION>",StrB_FieldsHTML.ToString());
			XPathDocument xpdoc_DocWithOrder = new XPathDocument(new StringReader(strBldr_NewDoc.ToString()));
			XPathNavigator xpnav_DocWithOrder = xpdoc_DocWithOrder.CreateNavigator();
			XPathExpression xpexp_ExpDocWithOrder = xpnav_DocWithOrder.Compile("ITEMDESCRIPTION/*");
			xpexp_ExpDocWithOrder.AddSort("@Order", XmlSortOrder.Ascending, XmlCaseOrder.None, System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), XmlDataType.Number);
			XPathNodeIterator xpNodeIt_DocWithOrder = xpnav_DocWithOrder.Select(xpexp_ExpDocWithOrder);
			foreach (XPathNavigator node in xpNodeIt_DocWithOrder)
			{
				strBldr_Output.Append(node.OuterXml);
			}  
			// The builder is cleared and refilled so that the sorted sequence replaces the
			// unsorted one.
			StrB_FieldsHTML.Remove(0,StrB_FieldsHTML.Length);
			StrB_FieldsHTML.Append(strBldr_Output.ToString());

			#endregion "Sorting items by item order"

			return StrB_FieldsHTML.ToString();
			 
		}
		
		/// <summary>
		/// This method performs the actual work of transforming the document based on style
		/// </summary>
		/// <param name="HTMLStructure"></param>
		/// <param name="DataEntityNode"></param>
		/// <returns>string containing the theme information</returns>
		/// 
		public string PrepareHTMLStructure(StringBuilder HTMLStructure,XmlNode DataEntityNode)
		{
			XmlDocument XmlDoc_HTMLStructure =null;
			StringBuilder StrBldr_ToHTML =null;
			string DisplayText ="";
			bool isBold=false;
			bool isItalic=false;
			string strColor="";
			string strFieldUIType=null;
			string strConvertedOutput=null;
			string strOutput;
			string[] strOutputArray;
			string strXPath =null;
			string strFieldGetValueFlag =null;
			string strFieldDataType =null;
			XmlNode node=null;
			double downLoadFileSize =0;
			string strErrorCode=null;
			
			ALSolutionCommon objCommon = new ALSolutionCommon();
			FormFacade objFormFacade = new FormFacade(SessionID,UserID, TenantName, CurrentLanguage);
			XmlDoc_HTMLStructure = new XmlDocument();
			// The template must be well-formed with a single root element; LoadXml throws
			// otherwise.
			XmlDoc_HTMLStructure.LoadXml(HTMLStructure.ToString());

			StrBldr_ToHTML = new StringBuilder();

			//Retrieve all the element node which is to be shown on the HTML based on XPath specified in an attribute
			//Example NOde : <FILESIZE DisplayText="File Size" XPath="DIGITALASSET_CURRENTREVISION/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION/FILESIZE" VisibilityFlag="Yes"  FieldUIType="" Length="" IsBold="Yes" Color="Red" Tag="NoTag" />
			StrBldr_ToHTML.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\"  >");
			// Each template child is cast to XmlElement, so the template root must hold only
			// elements.
			foreach(XmlNode xn_xnode in XmlDoc_HTMLStructure.DocumentElement.ChildNodes)
			{
				isBold = false;
				isItalic = false;
				// Per-field state is reset so that a field with no value cannot reuse the previous
				// field's output or colour.
				DisplayText =null;
				strColor="black";
				strOutput =null;
				strXPath =  ((XmlElement)(xn_xnode)).GetAttribute("XPath");
				strFieldGetValueFlag  = ((XmlElement)(xn_xnode)).GetAttribute("GetFieldValueFromParent"); 
				strFieldDataType = ((XmlElement)(xn_xnode)).GetAttribute("DataType"); 
				//Find the associated xapth value using xpath [null means  just take the same element value to be shown]
				if(!string.IsNullOrEmpty(strXPath)&&string.IsNullOrEmpty(strFieldGetValueFlag))
				{
					// With an XPath and no parent flag, the value is the first match under
					// DataEntityNode; a path that matches nothing leaves node null, and strOutput
					// stays null.
					node = DataEntityNode.SelectSingleNode(strXPath);
				}
				else if(!string.IsNullOrEmpty(strXPath)&&!string.IsNullOrEmpty(strFieldGetValueFlag))
				{
					node = DataEntityNode.SelectSingleNode(strXPath);
					if(node!=null)
					{
						// For flagged fields the XPath lands on the marker node, e.g. the
						// RENDITIONTYPE whose text is Original. Its parent is then searched for a
						// child named like the template element, e.g. FILESIZE.
						node = node.ParentNode;
						node = node.SelectSingleNode(xn_xnode.LocalName);
					}
				}	
				else if(string.IsNullOrEmpty(strXPath))
				{
					// Without an XPath, the template element's own name is looked up directly
					// under DataEntityNode.
					node = DataEntityNode.SelectSingleNode(xn_xnode.LocalName);
				}
					
				if(node!=null)
				{
					if(node.SelectSingleNode("YEAR") != null)
					{
						// strOutput is still null at this point, so an incomplete date leaves it
						// null and the field is not rendered.
						GetValue(ref strOutput, node);
					}
					else
					{
						strOutput = node.InnerText;
					}
				}
				if(xn_xnode.Name.Trim().ToUpper() == "FILESIZE")
				{
					// The size is kept in whole kilobytes, truncated by long division, for the
					// download-time row after the loop. With several FILESIZE fields the last one
					// wins; with none the estimate uses 0, and a null value converts to 0.
					downLoadFileSize = Convert.ToInt64(strOutput)/1024;
					strOutput = GetFileSize(strOutput); 
				}
				else
				if((xn_xnode.Name.Equals("ISLOCKED")||xn_xnode.Name.Equals("ISFROZEN"))&&node!=null)
				{
					if(node.InnerText == "1")
					{
						strOutput = Localization.GetString("ALResource", TenantName, "Yes_Shared");
					}
					else 
					if(node.InnerText == "0")
					{
						strOutput = Localization.GetString("ALResource", TenantName, "No_Shared");
					}
				}

				else if(!string.IsNullOrEmpty(strFieldDataType)&&node!=null)
				{
					// DataType is matched case-insensitively and the helpers replace strOutput
					// from the data node; any other data type keeps the raw text.
					if(strFieldDataType.ToUpper() == "CURRENCY")
					{
						GetFormattedCurrency(ref strOutput,node);
					}
					if(strFieldDataType.ToUpper() == "FLOAT")
					{
						GetFormattedFloat(ref strOutput,node);
					}
					if(strFieldDataType.ToUpper() == "NUMBER")
					{
						GetFormattedNumeric(ref strOutput,node);
					}				
				}
				
				strFieldUIType = ((XmlElement)(xn_xnode)).GetAttribute("FieldUIType");
				if(!string.IsNullOrEmpty(strFieldUIType))
				{
					if(strFieldUIType.ToUpper().CompareTo("TREEVIEW") == 0 || strFieldUIType.ToUpper().CompareTo("CHECKBOX") == 0)
					{
						objFormFacade.ConvertDelimiterSeparatorToSeparator(strOutput,",",out strConvertedOutput,out strOutputArray,false);
						if(!string.IsNullOrEmpty(strConvertedOutput))
						{
							strOutput = strConvertedOutput;
						}
					}
				}
				 
				// A field whose final value is null or empty produces no row, so the table lists
				// only fields that have data.
				if(!string.IsNullOrEmpty(strOutput))
				{
					//Account For Special Characters and add <br/> tag before writting it to HTML
					ALSolutionCommon.EncodeSpecialCharacters(ref strOutput);
					strOutput = strOutput.Replace("\n","<br/>");
					strColor = ((XmlElement)(xn_xnode)).GetAttribute("Color");
					if(string.IsNullOrEmpty(strColor))
					{
						strColor="black";
					}
					#region "Display properties"
					// A non-empty DisplayTextID takes precedence and is resolved through the
					// resource set; DisplayText is used next, and the element name last.
					if(xn_xnode.Attributes.GetNamedItem("DisplayTextID")!=null && !string.IsNullOrEmpty(xn_xnode.Attributes.GetNamedItem("DisplayTextID").Value))
					{
						DisplayText = Localization.GetString("ALResource", TenantName, xn_xnode.Attributes.GetNamedItem("DisplayTextID").Value);
					}
					else if (xn_xnode.Attributes.GetNamedItem("DisplayText") != null)
					{
						DisplayText = xn_xnode.Attributes.GetNamedItem("DisplayText").Value;
					}
					else
					{
						DisplayText = xn_xnode.LocalName;
					}

					DisplayText = ALSolutionCommon.TrimAndReplaceSpecialChars(DisplayText);
										
					#endregion "Display properties"

					StrBldr_ToHTML.Append("<tr valign='top'>");
					StrBldr_ToHTML.AppendFormat("<td class=\"Text\" style=\"vertical-align:top;\">{0}: ",DisplayText);
					StrBldr_ToHTML.AppendFormat("<span style=\"color:{0};vertical-align:top;\" class=\"Text\">",strColor);
					
					#region "Properties"
					if(xn_xnode.Attributes.GetNamedItem("IsBold") != null && xn_xnode.Attributes.GetNamedItem("IsBold").Value.ToUpper().Equals("YES"))
					{
						isBold = true;
					}
					if(xn_xnode.Attributes.GetNamedItem("IsItalic") != null && xn_xnode.Attributes.GetNamedItem("IsItalic").Value.ToUpper().Equals("YES"))
					{
						isItalic = true;
					}
					#endregion "Properties"

					#region "Tag"
					if(isBold == true)
					{
						//append tag to stringBuilder
						StrBldr_ToHTML.Append("<b>");
					}
			
					if(isItalic == true)
					{
						//append tag to stringBuilder
						StrBldr_ToHTML.Append("<i>");
					}
					#endregion "Tag"

					#region "Data"				
					//append data to StringBuilder
					StrBldr_ToHTML.Append(strOutput);
					#endregion "Data"

					#region "Close tag"
					if(isItalic == true)
					{
						//append tag to stringBuilder
						StrBldr_ToHTML.Append("</i>");
					}
			
					if(isBold == true)
					{
						//append tag to stringBuilder
						StrBldr_ToHTML.Append("</b>");
					}
					#endregion "close tag"

					StrBldr_ToHTML.Append("</span>");
					StrBldr_ToHTML.Append("</td>");
					StrBldr_ToHTML.Append("</tr>");
				}
			}
			// These rows follow all field rows and use the downLoadFileSize gathered in the loop.
			if(_ScreenMode == AssetList_ScreenMode.ApplicationModal)
			{
				#region Additional time generation
				// The same 7 KB/s rule as the other overload applies: 14 KB gives 2 seconds, and
				// 15 KB gives ceiling(2.14) = 3.
				double downloadTimeInSeconds = Math.Ceiling(downLoadFileSize/7);
				StrBldr_ToHTML.Append("<tr valign='top'>");
				StrBldr_ToHTML.Append("<td class=\"Text\" style=\"vertical-align:top;\">");

				if(string.IsNullOrEmpty(LocalisedVal_AppDownLoadTime))
				{
					 LocalisedVal_AppDownLoadTime = Localization.GetString("ALResource", TenantName, "DAM_DownloadZipFiles_ApproximateDownloadTime");
				}
				StrBldr_ToHTML.AppendFormat("{0}: ",LocalisedVal_AppDownLoadTime);
				StrBldr_ToHTML.Append("<span style=\"color:black;vertical-align:top;\" class=\"Text\" >");
				StrBldr_ToHTML.AppendFormat(GetFormattedDownloadedTime( (long) downloadTimeInSeconds),new object[]{});
				StrBldr_ToHTML.Append("</span>");
				StrBldr_ToHTML.Append("</td>");
				StrBldr_ToHTML.Append("</tr>");
				#endregion
				#region Lock Information
				// Here the lock row does not depend on a file size, unlike the first overload,
				// which adds it only when FILESIZE is present.
				if(IsAssetLocked)
				{
					strErrorCode=objCommon.GenerateResourceIDFromErrorCode("DAM","DAMSOLUTION","DIGITALASSETLOCKED");
					StrBldr_ToHTML.Append("<tr valign='top'>");
					StrBldr_ToHTML.AppendFormat("<td class=\"Text\" style=\"vertical-align:top;\">{0}: ",
						Localization.GetString("ALResource", TenantName, "Error_Shared"));
					StrBldr_ToHTML.Append("<span style=\"color:#ff0000;vertical-align:top;\" class=\"Text\" >");
					StrBldr_ToHTML.Append(Localization.GetString("ALErrorResource", TenantName, strErrorCode));
					StrBldr_ToHTML.Append("</span>");
					StrBldr_ToHTML.Append("</td>");
					StrBldr_ToHTML.Append("</tr>");
				}
				#endregion  
			}
			StrBldr_ToHTML.Append("</table>");
				
			return StrBldr_ToHTML.ToString(); 
		}

		/// <summary>
		/// This method retrieves the value from the value/day/month/year structe and formats the date based on the 
		/// tenant specific format
		/// </summary>
		/// <param name="Value"></param>
		/// <param name="FieldNode"></param>
		private void GetValue(ref string Value, XmlNode FieldNode)
		{
			CultureInfo ClctrInf = null;
			XmlNode nd=null;
			string strDay ="";
			string strMonth ="";
			string strYear ="";
			string strFormat = null;
			string strLanguage =null;

			// Month and year are read only when a DAY child exists; without DAY the value is left
			// untouched.
			nd = FieldNode.SelectSingleNode("DAY");
			if(nd!=null)
			{
				strDay = nd.InnerText;
				nd = FieldNode.SelectSingleNode("MONTH");
				if(nd!=null)
				{	
					strMonth = nd.InnerText;
				}
				nd = FieldNode.SelectSingleNode("YEAR");
				if(nd!=null)
				{
					strYear = nd.InnerText;
				}
			
				// All three parts must be non-empty. The tenant's format and language then drive
				// the output, and new CultureInfo throws if the returned language name is not
				// recognised.
				if (strDay!="" && strMonth!="" && strYear!="")
				{
					strFormat = ALCommon.GetFormatDetails(TenantName,out strLanguage);
					ClctrInf = new CultureInfo(strLanguage);
					Value = ALCommon.FormatDateField(strFormat,strDay,strMonth,strYear,ClctrInf);
				}
			}
		}

		/// <summary>
		/// This method sets thumbnails for 'digitalasset', 'collection' & 'section' 
		///  This method is extracts xml node for thumbnails and calls and calls next method
		///  to download thumbnail, if thumbnail node & value is there.
		///  if exists, it replces thumbnail for base location
		/// </summary>
		/// <param name="Document"></param>
		public void GetThumbnailAndUpdateSearchResults(ref XmlDocument Document)
		{
			XmlNode lnNode =null;
			XmlNodeList lnNodeList =null;
			XmlNode lnChildNode =null;
			string szThumbnailFileName="";
			string szFilePath="";
			XmlNode aNode =null;
			string strFileFormat=null;
			string strDownloadFilePath =null;
			Welbeza.Solutions.Facade.CommonFacade.FileTransfer objFileTransfer =null;
 
			// The local download folder is resolved once and set on the file transfer object,
			// which is passed to GetThumbnailFile whenever a thumbnail is missing locally.
			strDownloadFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName);
			 objFileTransfer = new Welbeza.Solutions.Facade.CommonFacade.FileTransfer(SessionID,UserID,TenantName, CurrentLanguage);
			objFileTransfer.GetFilePath = strDownloadFilePath;
			// ObjFileFacade is replaced on every call, so it carries this call's session, user,
			// tenant and language.
			this.ObjFileFacade = new Welbeza.Solutions.Facade.CommonFacade.FileFacade(this.SessionID,this.UserID, this.TenantName, this.CurrentLanguage);
			
			#region Process Section Widget
			lnNode = Document.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION");
			if (lnNode!=null)
			{
				// Sections always get the theme's default section image, and no file lookup is
				// made for them.
				lnNodeList = lnNode.SelectNodes("SECTION");
				foreach(XmlNode lnCurrentNode in lnNodeList)
				{
					//Default thumbnails are in the tenant themes folder
					szThumbnailFileName = "/" + TenantName +"/App_Themes/"+ ThemeName + "/Images/Default_SectionThumbnail.gif";
					
					//add TAG for section icon, which is sent to UI on search result
					lnChildNode = Document.CreateNode(XmlNodeType.Element,"THUMBNAILFILE", "");
					lnChildNode.InnerText = szThumbnailFileName;
					lnCurrentNode.AppendChild(lnChildNode);
				}
			}
			#endregion
 
			#region Process Collection Widget
			lnNode = Document.SelectSingleNode("SEARCHOUTPUTXML/COLLECTIONCOLLECTION");
			if (lnNode!=null)
			{
				//Download & replce link in file transfer with local ink
				GetThumbnailFileTillOutBox(lnNode);

				lnNodeList = lnNode.SelectNodes("COLLECTION");
				// nextNumber restarts at 1 for each list, so the first non-default thumbnail in
				// each list goes to domain 1.
				nextNumber = 1;
				foreach(XmlNode lnCurrentNode in lnNodeList)
				{
					szThumbnailFileName="";
					aNode = lnCurrentNode.SelectSingleNode("descendant::FILESYSTEM");
					if (aNode!=null && !string.IsNullOrEmpty(aNode.InnerXml))
					{
						// The local file name is the FILESYSTEM entry's OBJECTID, a dot, and the
						// extension taken from its NAME, with + turned into spaces.
						szThumbnailFileName = aNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(aNode.FirstChild.SelectSingleNode("NAME").InnerText);
						szThumbnailFileName = szThumbnailFileName.Replace("+"," ");
						szFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName) + "/" + szThumbnailFileName;
						// A thumbnail already in the download folder is not fetched again. Only
						// missing ones go through GetThumbnailFile, whose return value becomes the
						// path.
						if (!File.Exists (szFilePath))
						{
							objFileTransfer.DownloadFileName=szThumbnailFileName;
							szThumbnailFileName = GetThumbnailFile(aNode,ref objFileTransfer, ref ObjFileFacade);
						}
						else
						{
							// UrlEncode writes spaces as +, and these are turned back into spaces,
							// so "my photo.jpg" stays "my photo.jpg" while other reserved
							// characters stay percent-encoded. The HTTP download path is then
							// prefixed.
							szThumbnailFileName = HttpUtility.UrlEncode (szThumbnailFileName);
							szThumbnailFileName = szThumbnailFileName.Replace("+"," ");
							szThumbnailFileName = ALSolutionCommon.GetHTTPDownloadFilePath(TenantName) + "/" + szThumbnailFileName;
						}
					}
					// An empty name falls back to the theme's default image, which never goes
					// through the multi-domain rewrite.
					if (string.IsNullOrEmpty(szThumbnailFileName))
					{
						//Default thumbnails are in the tenant themes folder
						szThumbnailFileName = "/" + TenantName + "/App_Themes/"+ ThemeName + "/Images/Default_CollectionThumbnail.gif";
					}
					else
					{
                        /*############## handle the Multi-Domain support Configuration ################*/
                        szThumbnailFileName = checkForMultipleDomain(szThumbnailFileName, nextNumber);
                        // The counter cycles from 1 to maxDomainCount: with a maximum of 3,
                        // successive thumbnails use 1, 2, 3, 1, 2. It moves only when a
                        // non-default thumbnail was produced.
                        if (nextNumber >= maxDomainCount)
                        {
                            nextNumber = 1;
                        }
                        else
                        {
                            nextNumber++;
                        }
                        /*############################# Configuration Support Changes end ################################*/
					}
					

					//add TAG for collection icon, which is sent to UI on search result
					lnChildNode = Document.CreateNode(XmlNodeType.Element,"THUMBNAILFILE", "");
					lnChildNode.InnerText = szThumbnailFileName;
					lnCurrentNode.AppendChild(lnChildNode);
				}
			}
			#endregion
 
			#region Process DigitalAsset Widget
			lnNode = Document.SelectSingleNode("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION");
			if (lnNode!=null)
			{
				//Download & replce link in file transfer with local ink
				if(!GetThumbnailsOnDemand)
				{
					GetThumbnailFileTillOutBox(lnNode);
				}
				
				lnNodeList = lnNode.SelectNodes("DIGITALASSET");
				nextNumber = 1;
				foreach(XmlNode lnCurrentNode in lnNodeList)
				{
					// With on-demand thumbnails, no THUMBNAILFILE is added to assets, but the
					// linked-asset count below is still computed.
					if(!GetThumbnailsOnDemand)
					{
						//Thumbnail file name is OBJECTID + original file extension
						szThumbnailFileName="";
						// Asset thumbnails come from the current thumbnail rendition's FILESYSTEM
						// entry, and are named and cached the same way as collection thumbnails.
						aNode = lnCurrentNode.SelectSingleNode("DIGITALASSET_CURRENTTHUMBNAILRENDITION/ASSETRENDITION/FILESYSTEM");
						if (aNode!=null && !string.IsNullOrEmpty(aNode.InnerXml))
						{
							szThumbnailFileName = aNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(aNode.FirstChild.SelectSingleNode("NAME").InnerText);
							szThumbnailFileName = szThumbnailFileName.Replace("+"," ");
							szFilePath = ALSolutionCommon.GetDownloadFilePath(TenantName) + "/" + szThumbnailFileName;
							if (!File.Exists (szFilePath))
							{
								objFileTransfer.DownloadFileName=szThumbnailFileName;
								szThumbnailFileName = GetThumbnailFile(aNode,ref objFileTransfer, ref ObjFileFacade);
							}
							else
							{
								szThumbnailFileName = HttpUtility.UrlEncode (szThumbnailFileName);
								szThumbnailFileName = szThumbnailFileName.Replace("+"," ");
								szThumbnailFileName = ALSolutionCommon.GetHTTPDownloadFilePath(TenantName) + "/" + szThumbnailFileName;
							}
						}
				
				
						if (string.IsNullOrEmpty(szThumbnailFileName))
						{
							// Without a stored thumbnail, the file format picks a format-specific
							// default. The format is read first from the Original rendition of the
							// current revision, else from the current original rendition.
							lnChildNode = lnCurrentNode.SelectSingleNode("DIGITALASSET_CURRENTREVISION/CONTENTREVISION/CONTENTREVISION_RENDITION/ASSETRENDITION/RENDITIONTYPE[text()='Original']");
							if(lnChildNode == null)
								lnChildNode = lnCurrentNode.SelectSingleNode("DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/FILEFORMAT");
						
							if (lnChildNode != null)
							{
								// Both lookups land inside an ASSETRENDITION, so stepping to the
								// parent and selecting FILEFORMAT reads that rendition's format
								// either way.
								lnChildNode = lnChildNode.ParentNode;
								lnChildNode = lnChildNode.SelectSingleNode("FILEFORMAT");
							
								
								if (lnChildNode != null)
								{
									strFileFormat = lnChildNode.InnerText;
									szThumbnailFileName = GetDefaultThumbnailAccordingToFileFormat(strFileFormat);
								}
							}
						}
						if (string.IsNullOrEmpty(szThumbnailFileName))
						{
							//Default thumbnails are in the tenant themes folder
							szThumbnailFileName = "/" + TenantName +"/App_Themes/"+ ThemeName + "/Images/Default_AssetThumbnail.gif";
						}
						else
						{
							/*############## handle the Multi-Domain support Configuration ################*/
							szThumbnailFileName = checkForMultipleDomain(szThumbnailFileName,nextNumber);
                            if (nextNumber >= maxDomainCount)
                            {
                                nextNumber = 1;
                            }
                            else
                            {
                                nextNumber++;
                            }
							/*############################# Configuration Support Changes end ################################*/
						}

						//add TAG for digitalasset icon, which is sent to UI on search result
						lnChildNode = Document.CreateNode(XmlNodeType.Element,"THUMBNAILFILE", "");
						lnChildNode.InnerText = szThumbnailFileName;
						lnCurrentNode.AppendChild(lnChildNode);
					}
					
					
					//This code gets the count of sections in which this asset is used and adds an xml node with the count
					lnNodeList = lnCurrentNode.SelectNodes("DIGITALASSET_LINKASSET/DIGITALASSET/SECTION_DIGITALASSET/SECTION");

					// LINKEDASSETCOUNT is the number of SECTION nodes reached through linked
					// assets; an asset with none gets 0.
					lnChildNode = Document.CreateNode(XmlNodeType.Element,"LINKEDASSETCOUNT", "");
					lnChildNode.InnerText = lnNodeList.Count.ToString();
					lnCurrentNode.AppendChild(lnChildNode);
				}
			}
			#endregion
		}
		/// <summary>
		/// To introduce multi-Domainsupport
		/// </summary>
		/// <param name="FilePath"></param>
		/// <param name="NextNumber"></param>
		/// <returns></returns>
		private string checkForMultipleDomain(string FilePath, int NextNumber)
		{
			StringBuilder strBldr = new StringBuilder(100);
			// Rewriting happens only when the feature is on and both prefix and suffix are set;
			// otherwise the path is returned unchanged.
			if(isMultiDomainSupport && !string.IsNullOrEmpty(suffixDomainName) && !string.IsNullOrEmpty(prefixDomainName))
			{
				// The result is protocol, prefix, number, a dot, suffix, then the path. Prefix
				// img, number 2 and suffix S give protocol + "img2.S" + FilePath, with no
				// separator added before FilePath.
				strBldr.AppendFormat("{0}{1}{2}.{3}{4}",this.str_CommunicationProtocol,prefixDomainName,NextNumber.ToString(),suffixDomainName,FilePath);
				return strBldr.ToString();
			}
			return FilePath;
		}
	}
  }
