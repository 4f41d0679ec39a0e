/*
 * Wraps the DAM web services for vault administration: vaults are created, updated and deleted
 * through the ALDAMWS proxy, and vault lists are fetched through the search service and turned
 * into list XML for a web page. A typical list request runs in two steps. SetProperties loads the
 * VaultSearch configuration, adjusts its layout and filters, and hands back the edited XML.
 * getVaultListForDam then takes that XML, runs GetVaultList, builds list XML with ListFacade, and
 * in EDIT or READ mode rewrites each row with links or a read-only popup. Every call carries the
 * session identity held by the base class, and most public methods return an exception's message
 * as a string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using Welbeza;
using Welbeza.WebServices.ALDAMWS;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALPlannerScheduler;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.ALEAI;
using Welbeza.WebServices.ALTMSWS;
using Welbeza.EndorserHelper;

namespace Welbeza.Solutions.Facade.DAMFacade
{
	/// <summary>
	/// Facade to interact with WS related to Vault Management
	/// </summary>
	public class DAM_VaultFacade : DamFacadeBase
	{
		#region Class Level Declarations
		/// <summary>
		/// Base name of the configuration file that SetProperties loads through
		/// GetConfigurationXMLPath; both constructors set it to "VaultSearch".
		/// </summary>
		public string ConfigurationFileName;
		/// <summary>
		/// Set by the caller after construction and copied into the edit-page URLs built by
		/// GetUpdateVaultUrl and PrepareUrl; if it is never set, those URLs carry an empty
		/// doPostBackID value.
		/// </summary>
		public string doPostBackID;
		/// <summary>
		/// Builds the search service's input document from a configuration node in GetVaultList,
		/// using the same session identity as this facade.
		/// </summary>
		private SearchConfiguration objSearchConfiguration;
		/// <summary>
		/// Used only to encode the delete and edit URLs before they are embedded in list rows.
		/// </summary>
		private ALSolutionCommon solcommon;
		#endregion

		#region Constructor

		/// <summary>
		/// Creates the vault facade for the given user session
		/// </summary>
		/// <param name="SessionID">Session ID of current user</param>
		/// <param name="UserID">User ID of current user</param>
		/// <param name="TenantName">Tenant Name of current user</param>
		/// <param name="CurrentLanguage">Language for this user session</param>
		public DAM_VaultFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
			: base(SessionID, UserID, TenantName, CurrentLanguage)
		{
			this.ConfigurationFileName = "VaultSearch";
			this.objSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
			this.solcommon = new ALSolutionCommon();
		}

		/// <summary>
		/// Creates the vault facade for the given user session, solution and theme
		/// </summary>
		/// <param name="SolutionName">Name of the solution</param>
		/// <param name="SessionID">Session ID of current user</param>
		/// <param name="UserID">User ID of current user</param>
		/// <param name="TenantName">Tenant Name of current user</param>
		/// <param name="CurrentLanguage">Language for this user session</param>
		/// <param name="ThemeName">Name of the Theme</param>
		public DAM_VaultFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage, string SolutionName, string ThemeName)
			: base(SessionID, UserID, TenantName, CurrentLanguage, SolutionName, ThemeName)
		{
			// Same three assignments as the other constructor. Only the base call differs: it also
			// passes the solution and theme names that the URL builders later read.
			this.ConfigurationFileName = "VaultSearch";
			this.objSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
			this.solcommon = new ALSolutionCommon();
		}
		#endregion


		#region Public Methods

		/// <summary>
		/// List of Vaults for DAM
		/// </summary>
		/// <param name="VaultListConfigXML">List Configuration File</param>
		/// <param name="mode">Readonly or Edit</param>
		/// <param name="strVaultSearchOutputXml">Search Output XML</param>
		/// <returns>Empty success or Error message</returns>
		public string getVaultListForDam(string VaultListConfigXML, string mode, ref string strVaultSearchOutputXml)
		{
			// Null means success throughout this method. It becomes non-null when the search
			// reports an error or when any step throws.
			string strErrorXML = null;
			string strSearchOutputXml = null;
			string strListOutXml = null;
			XmlDocument listInputDocument = null;
			ListFacade objListFacade;

			Search objALSearch = new Search();

			listInputDocument = new XmlDocument();
			XmlDocument resultDocument = new XmlDocument();
			XmlDocument ListResultDocument = new XmlDocument();
			string strConfigFilePath = GetConfigurationXMLPath(this.SolutionName, this.WidgetName, this.ConfigurationFileName); 
			Configuration objConfig = new Configuration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
			objListFacade = new ListFacade(this.SessionID, this.UserID, this.TenantName, this.CurrentLanguage);
			try
			{

				// Malformed configuration XML throws an XmlException here, which the catch below
				// turns into the returned message.
				listInputDocument.LoadXml(VaultListConfigXML);
				if (listInputDocument != null)
				{
					// GetVaultList runs the search and fills strSearchOutputXml. That output is
					// used twice: to build the list, and as the lookup source for the read-only
					// popups.
					strErrorXML = GetVaultList(listInputDocument.DocumentElement, ref strSearchOutputXml);
				}
				// The list is built only when the search reported no error. Otherwise
				// strListOutXml stays null, and the mode helpers below return the InnerXml of an
				// empty document, which is an empty string.
				if(strErrorXML == null)
				{
					objListFacade.PrepareListXml(listInputDocument.InnerXml, strSearchOutputXml, ref strListOutXml);
				}
				//Update List result as per mode.
				switch (mode.Trim().ToUpper())
				{
					// mode is trimmed and upper-cased first, so " edit " matches here. Any value
					// other than EDIT or READ leaves strVaultSearchOutputXml untouched, and a null
					// mode throws NullReferenceException, which is caught below.
					case "EDIT":
						strVaultSearchOutputXml = UpdateListXML(strListOutXml,strSearchOutputXml);
						break;
					case "READ":
						strVaultSearchOutputXml = UpdateListXMLReadOnly(strListOutXml, strSearchOutputXml);
						break;
				}
			}
			catch (Exception appException)
			{
				// The caller receives the raw exception text, not an error XML document.
				strErrorXML = appException.Message;
			}
			return strErrorXML;
		}

		/// <summary>
		/// Creation of Vault
		/// </summary>
		/// <param name="InputXml">Input XML</param>
		/// <returns>Empty success or Error message</returns>
		public string CreateVault(string InputXml)
		{
			// Returns the service's error text, or null or empty when the vault was created.
			string strErrorXML = null;
			string DAM_WebServiceURL = string.Empty;

			Welbeza.WebServices.ALDAMWS.ALServiceHeader objServiceHeader = null;
			Welbeza.WebServices.ALDAMWS.ALDAMWS objVault = null;
			try
			{
				// GetRequestHeader converts the session and user IDs to numbers, so non-numeric
				// IDs throw here and come back as the exception message.
				objServiceHeader = GetRequestHeader();
				DAM_WebServiceURL = base.GetWebServiceURL("ALDAMWS");
				if (!string.IsNullOrEmpty(DAM_WebServiceURL))
				{
					objVault = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
					objVault.ALServiceHeaderValue = objServiceHeader;
					// No Timeout is assigned here, unlike UpdateVault and DeleteVault, so this
					// call runs with the proxy's default timeout.
					objVault.Url = DAM_WebServiceURL;
				}
				else
				{
					// Plain text, not error XML, when no ALDAMWS URL is configured.
					return ("WebService not Found");
				}
				// The service receives InputXml by reference. Any value it writes back stays local
				// to this method, because the caller passed the string by value.
				strErrorXML = objVault.CreateVault(ref InputXml);
				if (!string.IsNullOrEmpty(strErrorXML))
				{
					return strErrorXML;
				}
			}
			catch (Exception appException)
			{
				strErrorXML = appException.Message;
				return strErrorXML;
			}
			return strErrorXML;
		}

		/// <summary>
		/// Update Vault
		/// </summary>
		/// <param name="InputXml">Input XML</param>
		/// <returns>Empty success or Error message</returns>
		public string UpdateVault(string InputXml)
		{
			string strErrorXML = null;
			string DAM_WebServiceURL = string.Empty;
			Welbeza.WebServices.ALDAMWS.ALServiceHeader objServiceHeader = null;
			Welbeza.WebServices.ALDAMWS.ALDAMWS objVault = null;
			try
			{
				objServiceHeader = GetRequestHeader();
				DAM_WebServiceURL = base.GetWebServiceURL("ALDAMWS");
				if (!string.IsNullOrEmpty(DAM_WebServiceURL))
				{
					objVault = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
					objVault.ALServiceHeaderValue = objServiceHeader;
					objVault.Url = DAM_WebServiceURL;
					// The timeout comes from GetWebServiceTimeout in the base class, so a long
					// vault update is bounded by that setting.
					objVault.Timeout = GetWebServiceTimeout();
				}
				else
				{
					return ("WebService not Found");
				}
				// Unlike CreateVault, the input is passed by value here.
				strErrorXML = objVault.UpdateVault(InputXml);
				if (!string.IsNullOrEmpty(strErrorXML) )
				{
					return strErrorXML;
				}
			}
			catch (Exception appException)
			{
				strErrorXML = appException.Message;
				return strErrorXML;
			}
			return strErrorXML;
		}

		/// <summary>
		/// Delete Vault
		/// </summary>
		/// <param name="VaultID">Vault ID</param>
		/// <returns>Empty success or Error message</returns>
		public string DeleteVault(ulong VaultID)
		{
			// This empty string is sent as the service's second argument; the service's result
			// comes back separately in strErrorXMLText.
			string strErrorXML = "";
			string strErrorXMLText = "";
			string DAM_WebServiceURL = "";
			Welbeza.WebServices.ALDAMWS.ALServiceHeader objServiceHeader = null;
			Welbeza.WebServices.ALDAMWS.ALDAMWS objVault = null;
			try
			{
				objServiceHeader = GetRequestHeader();
				DAM_WebServiceURL = base.GetWebServiceURL("ALDAMWS");
				if (!string.IsNullOrEmpty(DAM_WebServiceURL))
				{
					objVault = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
					objVault.ALServiceHeaderValue = objServiceHeader;
					objVault.Url = DAM_WebServiceURL;
					objVault.Timeout = GetWebServiceTimeout();
				}
				else
				{
					return ("WebService not Found");
				}
				// A non-empty return from the service is treated as the error and passed straight
				// back to the caller.
				strErrorXMLText = objVault.DeleteVault(VaultID, strErrorXML);
				if (!string.IsNullOrEmpty(strErrorXMLText))
				{
					return strErrorXMLText;
				}
			}
			catch (Exception appException)
			{
				strErrorXMLText = appException.Message;
				return strErrorXMLText;
			}
			// Success is reported as an empty string here, while CreateVault and UpdateVault can
			// return null.
			return "";
		}

		/// <summary>
		/// Get List of Vaults
		/// </summary>
		/// <param name="searchConfigXmlNode">Search Configuration File Node</param>
		/// <param name="SearchOutputXml">Search Output</param>
		/// <returns>Empty success or Error message</returns>
		public string GetVaultList(XmlNode searchConfigXmlNode, ref string SearchOutputXml)
		{
			// Unlike the other public methods, this one has no try/catch, so exceptions from the
			// URL lookup, input preparation or search reach the caller; getVaultListForDam catches
			// them.
			string strErrorXML = null;
			string DAM_WebServiceURL = null;
			Search objSearch = new Search();
			XmlDocument searchInputDocument = new XmlDocument();

			// A null configuration node skips the search entirely. The method then returns null,
			// which reads as success, and SearchOutputXml is left as it was.
			if (searchConfigXmlNode != null)
			{
				// The search service's URL is looked up here, not ALDAMWS's, even though the
				// variable reuses the DAM name.
				DAM_WebServiceURL = base.GetWebServiceURL("ALSearchWS");
				if (!string.IsNullOrEmpty(DAM_WebServiceURL))
				{
					objSearch.Url = DAM_WebServiceURL;
					// PrepareSearchInputXml writes the search request into searchInputDocument,
					// which is then serialized for DoSearch below.
					objSearchConfiguration.PrepareSearchInputXml(searchConfigXmlNode, null, searchInputDocument);
				}
				else
				{
					return "WebService not Found";
				}
				// DoSearch writes the results into SearchOutputXml and returns its error text, or
				// null when there is none.
				strErrorXML = objSearch.DoSearch(searchInputDocument.OuterXml.ToString(), ref SearchOutputXml);
			}

			return strErrorXML;
		}

		/// <summary>
		/// Get Security Policies
		/// </summary>
		/// <param name="oSecurityPolicyList">Security Policy List</param>
		/// <returns>Empty success or Error message</returns>
		public string GetSecurityPolicies(ref XmlDocument oSecurityPolicyList)
		{
			// Reads the GetSecurityPolicy configuration file and asks Configuration to fill
			// oSecurityPolicyList from it.
			string strErrorXML = null;
			string strSearchResultPath;
			XmlDocument configurationDocument = new XmlDocument();

			try
			{
				Configuration objConfig = new Configuration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
				strSearchResultPath = GetConfigurationXMLPath(this.SolutionName, this.WidgetName, "GetSecurityPolicy");
				// With no configuration path the method returns null and leaves
				// oSecurityPolicyList unchanged.
				if (!string.IsNullOrEmpty(strSearchResultPath))
				{
					configurationDocument.Load(strSearchResultPath);

					XmlNode SecurityPolicyNode;

					// Only the root Configuration element is passed on, so the file must use that
					// root name or a null node is sent.
					SecurityPolicyNode = configurationDocument.SelectSingleNode("Configuration");

					strErrorXML = objConfig.GetSecurityPolicies(SecurityPolicyNode, ref oSecurityPolicyList);
				}
			}
			catch (Exception appException)
			{
				strErrorXML = appException.Message;
				return strErrorXML;
			}
			return strErrorXML;
		}

		/// <summary>
		/// To get Particular error message from
		/// ErrorMessage.Configuration XML.
		/// </summary>
		/// <param name="SolutionName">Name of the Solution</param>
		/// <param name="BusinessObject">Any Object from BusinessObjectCollection from objectconfiguration file</param>
		/// <param name="ErrorMessageFileName">Name of File in which error messages should be stored</param>
		/// <param name="ErrorCode">Error Code for which message to be retrieved</param>
		/// <returns>Error Text or Error Code</returns>
		public string GetErrorMessage(string SolutionName, string BusinessObject, string ErrorMessageFileName, string ErrorCode)
		{
			// Looks up a message text by solution, business object and error code, and falls back
			// to the code itself.
			string strFilePath=null;
			string strErrorMsg=null;
			XmlDocument ErrorMessageXMLObj=null;
			XmlNode ErrorNode=null;

			string strXPath=null;

			ErrorMessageXMLObj = new XmlDocument();

			if (string.IsNullOrEmpty(ErrorMessageFileName))
			{
				// A null or empty file name falls back to the ErrorMessage configuration file.
				ErrorMessageFileName = "ErrorMessage";
			}
			// Preset so that a missing file or a missing entry returns the code unchanged, e.g.
			// "E100" comes back as "E100".
			strErrorMsg = ErrorCode;
			strFilePath=GetConfigurationXMLPath(SolutionName,"",ErrorMessageFileName);
			if(strFilePath != null)
			{
				ErrorMessageXMLObj.Load(strFilePath);
				if(ErrorMessageXMLObj != null)
				{
					// For SolutionName "DAM", BusinessObject "VAULT" and ErrorCode "E1", this
					// selects the ERROR element with ERRORCODE 'E1' under the matching
					// SOLUTIONNAME and BUSINESSOBJECT. The three values are placed between single
					// quotes exactly as given.
					strXPath = "ERRORCOLLECTION/SOLUTIONNAME[@Name='"+SolutionName+"']/BUSINESSOBJECT[@Name='"+BusinessObject+"'] /ERROR[@ERRORCODE='"+ ErrorCode +"']";
					ErrorNode = ErrorMessageXMLObj.SelectSingleNode(strXPath);
					if(ErrorNode !=null)
					{
						strErrorMsg = ErrorNode.InnerText;
					}
				}
			}

			return strErrorMsg;
		}

		/// <summary>
		/// This method is used to set Vault List related properties like
		/// VaultIds, VaultNames to show, Column Names to show, Rows to show, Row Height etc.
		/// </summary>
		/// <param name="VaultIDList">List of VaultIDs to be displayed</param>
		/// <param name="VaultNameList">List of VaultNames to be displayed</param>
		/// <param name="VaultListRowHeight">Vault List Row height in pixels</param>
		/// <param name="VaultListRows">number of rows to be shown in Vault list</param>
		/// <param name="ViewVaultListTitle">whether to show Title in List Or Not</param>
		/// <param name="FieldNamesToDisplay">list of columns to be shown in list</param>
		/// <param name="strListConfigXml">List configuration source, which is going to be set</param>
		/// <returns>Empty success or Error message</returns>
		public string SetProperties(string VaultIDList, string VaultNameList, string VaultListRowHeight,
						string VaultListRows, bool ViewVaultListTitle, string FieldNamesToDisplay,
						ref string strListConfigXml)
		{
			// Null on success. strListConfigXml is assigned only after the configuration has
			// loaded and been edited; a failure keeps the caller's value.
			string strErrorXML = null;
			string strSeparator;
			XmlNode nodeConfiguration;
			XmlNode tmpXmlNode = null;
			XmlAttribute newAttribute;
			XmlNode refConfigNode;
			XmlNode nameRefConfigNode;

			XmlNode configVaultIDs;
			XmlNode configVaultNames;

			XmlDocument searchconfigXml = null;

			try
			{
				searchconfigXml = new XmlDocument();
				string strConfigFilePath = GetConfigurationXMLPath(this.SolutionName, this.WidgetName, this.ConfigurationFileName);
				// With no path, searchconfigXml stays an empty document. The List lookup then
				// finds nothing, and strListConfigXml becomes an empty string.
				if (!string.IsNullOrEmpty(strConfigFilePath))
				{
					searchconfigXml.Load(strConfigFilePath);
				}
				if (searchconfigXml != null)
				{
					//Set List for Vault Display
					nodeConfiguration = searchconfigXml.SelectSingleNode("Configuration /DisplayLayout/List");
					// When the List node is missing, every setting below is skipped, but the
					// unedited configuration is still returned.
					if (nodeConfiguration != null)
					{
						if (!string.IsNullOrEmpty(VaultListRowHeight))
						{
							newAttribute = searchconfigXml.CreateAttribute("DataHeight");
							newAttribute.Value = VaultListRowHeight;
							// Appending an attribute whose name the element already has replaces
							// the old value, so these settings override the configuration file's
							// values.
							nodeConfiguration.Attributes.Append(newAttribute);
						}

						// Empty or "0" keeps the configured row count. A non-numeric value throws
						// FormatException, which the catch turns into the returned message.
						if (!string.IsNullOrEmpty(VaultListRows) && Convert.ToUInt64(VaultListRows) != 0)
						{
							newAttribute = searchconfigXml.CreateAttribute("NumberOfRows");
							newAttribute.Value = VaultListRows;
							nodeConfiguration.Attributes.Append(newAttribute);
						}
						if (!ViewVaultListTitle)
						{
							// Setting Name to an empty string clears the list's title in the
							// configuration.
							newAttribute = searchconfigXml.CreateAttribute("Name");
							newAttribute.Value = "";
							nodeConfiguration.Attributes.Append(newAttribute);
						}
						if (!string.IsNullOrEmpty(FieldNamesToDisplay))
						{
							//turning off visibility of few columns
							tmpXmlNode = searchconfigXml.SelectSingleNode("Configuration /DisplayLayout/List/DisplayColumns/TargetObject/Column[@Name='DESCRIPTION']");
							// Whenever a field list is supplied, these three columns are hidden
							// first, and the loop below switches back on whichever of them the
							// list names.
							if (tmpXmlNode != null)
							{
								newAttribute = searchconfigXml.CreateAttribute("DisplayState");
								newAttribute.Value = "No";
								tmpXmlNode.Attributes.Append(newAttribute);
							}
							tmpXmlNode = searchconfigXml.SelectSingleNode("Configuration /DisplayLayout/List/DisplayColumns/TargetObject/Column[@Name='MOUNTPOINT']");
							if (tmpXmlNode != null)
							{
								newAttribute = searchconfigXml.CreateAttribute("DisplayState");
								newAttribute.Value = "No";
								tmpXmlNode.Attributes.Append(newAttribute);
							}
							tmpXmlNode = searchconfigXml.SelectSingleNode("Configuration /DisplayLayout/List/DisplayColumns/TargetObject/Column[@Name='VAULTTYPE']");
							if (tmpXmlNode != null)
							{
								newAttribute = searchconfigXml.CreateAttribute("DisplayState");
								newAttribute.Value = "No";
								tmpXmlNode.Attributes.Append(newAttribute);
							}

							//Customized Columns starts
							string splitString = ",";
							// Example: "NAME, DESCRIPTION" hides DESCRIPTION, MOUNTPOINT and
							// VAULTTYPE, then the loop skips NAME and sets DisplayState on
							// DESCRIPTION to "Yes", so only MOUNTPOINT and VAULTTYPE stay hidden.
							char[] charSplitter = splitString.ToCharArray();

							string[] strArray = null;
							strArray = FieldNamesToDisplay.Split(charSplitter);

							foreach (string strValue in strArray)
							{
								//NAME should be always visible
								if (strValue.Trim().ToUpper().ToString().Equals("NAME"))
								{
								}
								else
								{
									// Field names are trimmed before the lookup, and a name with
									// no matching Column element is ignored.
									tmpXmlNode = searchconfigXml.SelectSingleNode("Configuration /DisplayLayout/List/DisplayColumns/TargetObject/Column[@Name='" + strValue.Trim() + "']");
									if (tmpXmlNode != null)
									{
										newAttribute = searchconfigXml.CreateAttribute("DisplayState");
										newAttribute.Value = "Yes";
										tmpXmlNode.Attributes.Append(newAttribute);
									}
								}
							}
							//Customized Columns Ends
						}
						if (!string.IsNullOrEmpty(VaultIDList))
						{
							strSeparator = ",";
							char[] splitter = strSeparator.ToCharArray();
							string[] vaultIDArray = null;
							// IDs are not trimmed, so "5, 7" adds FilterValue elements holding "5"
							// and " 7".
							vaultIDArray = VaultIDList.Split(splitter);
							// New FilterValue elements are appended after any the configuration
							// file already lists under the VAULTID filter.
							configVaultIDs = searchconfigXml.SelectSingleNode("Configuration/SearchTarget/SearchFilters/TargetObject[@ObjectName='VAULT']/Filter[@Name='VAULTID']/FilterValueList");
							foreach (string strVaultID in vaultIDArray)
							{
								refConfigNode = searchconfigXml.CreateElement("FilterValue");
								refConfigNode.InnerText = strVaultID;
								configVaultIDs.AppendChild(refConfigNode);
							}
						}
						if (!string.IsNullOrEmpty(VaultNameList))
						{
							strSeparator = ",";
							char[] splitter = strSeparator.ToCharArray();
							string[] vaultNameArray = null;
							vaultNameArray = VaultNameList.Split(splitter);
							// Same as the ID filter, but the names go under the NAME filter's
							// FilterValueList.
							configVaultNames = searchconfigXml.SelectSingleNode("Configuration/SearchTarget/SearchFilters/TargetObject[@ObjectName='VAULT']/Filter[@Name='NAME']/FilterValueList");
							foreach (string strVaultName in vaultNameArray)
							{
								nameRefConfigNode = searchconfigXml.CreateElement("FilterValue");
								nameRefConfigNode.InnerText = strVaultName;
								configVaultNames.AppendChild(nameRefConfigNode);
							}
						}

					}
					// The caller passes this string back as VaultListConfigXML to
					// getVaultListForDam.
					strListConfigXml = searchconfigXml.InnerXml.ToString();
				}
			}
			catch (Exception appException)
			{
				strErrorXML = appException.Message;
			}
			return strErrorXML;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method updates List xml - adding links for edit and delete
		/// </summary>
		/// <param name="ListInputxml">List InputXml</param>
		/// <param name="SearchResultxml">Search Output</param>
		/// <returns>Updated List XML</returns>
		private string UpdateListXML(string ListInputxml, string SearchResultxml)
		{
			// Edit mode: each row gets a ModifyVault link on its name, a delete link in
			// DELETEVAULT, and a localized vault-type label.
			XmlNodeList nodeList;
			XmlNode nameNode, deleteNode, typeNode;
			string strType = "", strTypeDisplay = "", strVaultID = "", strName = "";
			string strVaults = "";
			StringBuilder str = null;
			XmlDocument resultDocument = new XmlDocument();
			str = new StringBuilder();
			// Passed as the second argument of ModifyVault and used as the window-features string
			// for the edit page.
			string windowFeatures = "height= 600,width=900,status= no, resizable= no, scrollbars=yes, toolbar=no,location=no,menubar=no, dependent=no ,alwaysRaised=yes, titlebar=no";

			if (!string.IsNullOrEmpty(ListInputxml))
			{
				resultDocument.LoadXml(ListInputxml);
				// Only Row elements under List/Data/Group are rewritten; all other nodes pass
				// through unchanged.
				nodeList = resultDocument.SelectNodes("List/Data/Group/Row");
				foreach (XmlNode node in nodeList)
				{
					nameNode = node.SelectSingleNode("Column[@Name='NAME']");
					strName = nameNode.InnerText;
					// Each row is expected to carry NAME, VAULTID, DELETEVAULT and VAULTTYPE
					// columns.
					strVaultID = node.SelectSingleNode("Column[@Name='VAULTID']").InnerText;
					str = new StringBuilder();
					// For VAULTID "5" this gives javascript:ModifyVault('<encoded edit URL for
					// 5>','height= 600,...'), which is stored in the NAME column's Url attribute.
					str.AppendFormat("javascript:ModifyVault('{0}','{1}');", GetUpdateVaultUrl(strVaultID), windowFeatures);

					((XmlElement)nameNode).SetAttribute("Url", str.ToString());
					deleteNode = node.SelectSingleNode("Column[@Name='DELETEVAULT']");
					strVaults = "<table cellspacing=\"0\" cellpadding=\"0\" width=\"100%\"><tr>";
					// The table markup is stored as InnerText, so it is escaped when the document
					// is serialized. The list renderer must treat this column's text as HTML for
					// the link to appear.
					strVaults += "<td align=\"right\" style=\"cursor:hand;\"><a href=\"javascript:DeleteVault('" + GetDeleteVaultUrl(strVaultID) + "');\" class=\"SmallTextLink\">" + Localization.GetString("ALResource", base.TenantName, "Delete_Shared") + "</a></td>";
					strVaults += "</tr></table>";
					deleteNode.InnerText = strVaults;
					strVaults = "";

					typeNode = node.SelectSingleNode("Column[@Name='VAULTTYPE']");
					strType = typeNode.InnerText;
					// The comparison is exact and case-sensitive: only "System" gets the system
					// label, and any other value, including an empty one, gets the non-system
					// label.
					if (strType == "System")
					{
						strTypeDisplay = Localization.GetString("ALResource", base.TenantName, "DAM_VaultType_System");
					}
					else
					{
						strTypeDisplay = Localization.GetString("ALResource", base.TenantName, "DAM_VaultType_NonSystem");
					}
					typeNode.InnerText = strTypeDisplay;

				}
			}
			// Empty input returns the InnerXml of an empty document, which is an empty string.
			return (resultDocument.InnerXml.ToString());
		}

		/// <summary>
		/// This method updates list with Read only features
		/// </summary>
		/// <param name="ListInputxml">Input List XML</param>
		/// <param name="SearchResultxml">Search Output XML</param>
		/// <returns>Update List XML</returns>
		private string UpdateListXMLReadOnly(string ListInputxml, string SearchResultxml)
		{
			// Read-only mode: each NAME cell is replaced by a table cell that calls
			// ShowPopUpMenuReadOnly with that vault's details when the mouse moves over it.
			XmlNodeList nodeNames;
			string strName = "";
			string strDocInfo = "";
			string strModified = "";
			XmlDocument resultDocument = new XmlDocument();

			if (!string.IsNullOrEmpty(ListInputxml))
			{
				resultDocument.LoadXml(ListInputxml);
				nodeNames = resultDocument.SelectNodes("List/Data/Group/Row/Column[@Name='NAME']");
				foreach (XmlNode node in nodeNames)
				{
					strName = node.InnerText;
					strModified = "<table><tr><td class=\"text\" onmouseover=\"ShowPopUpMenuReadOnly('";
					// The popup data is matched by the displayed name, so two vaults with the same
					// name both show the first match's details.
					strDocInfo = GetVaultInfo(strName, SearchResultxml);

					// GetVaultInfo has already escaped each value for a single-quoted script
					// string. HtmlEncode is applied on top of that because the browser decodes the
					// attribute before running the script, which brings back the script-escaped
					// text.
					strName = strModified + HttpUtility.HtmlEncode(strDocInfo) + "')\">" + HttpUtility.HtmlEncode(strName) + "</td></tr></table>";
					node.InnerText = strName;
					strName = "";
				}
			}
			return (resultDocument.InnerXml.ToString());
		}

		/// <summary>
		/// returns prepared url which could be put in 'Modify' hyperlink text
		/// </summary>
		/// <param name="VaultName">Vault Name which is used to modify details of vault</param>
		/// <param name="SearchResult">Search Output</param>
		/// <returns>URL</returns>
		private string PrepareUrl(string VaultName, string SearchResult)
		{
			XmlDocument resultDocument = new XmlDocument();
			XmlNode docNode, docDetailNode, securityNode, tmpXmlNode, sectionNode;

			// A relative path into the vault widget. The field values are appended unencoded,
			// unlike GetUpdateVaultUrl, which passes its URL through solcommon.
			string strURL = "../../Widgets/DAM_VaultWidget/ASPX/Vault_VaultAdd_Edit.aspx?mode=Edit";
			if (!string.IsNullOrEmpty(SearchResult))
			{
				resultDocument.LoadXml(SearchResult);
				if (resultDocument != null)
				{
					// The vault's fields come from the VAULT element whose NAME text equals
					// VaultName exactly; the name is placed between single quotes as given.
					docNode = resultDocument.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/VAULT_ROOTSECTION/VAULT/NAME[text()='" + VaultName + "']");
					if (docNode != null)
					{
						docDetailNode = docNode.ParentNode;
						tmpXmlNode = docDetailNode.SelectSingleNode("NAME");
						if (tmpXmlNode != null)
						{
							strURL += "&NAME=" + tmpXmlNode.InnerText;
						}
						tmpXmlNode = docDetailNode.SelectSingleNode("VAULTID");
						if (tmpXmlNode != null)
						{
							strURL += "&VAULTID=" + tmpXmlNode.InnerText;
						}
						tmpXmlNode = docDetailNode.SelectSingleNode("DESCRIPTION");
						if (tmpXmlNode != null)
						{
							strURL += "&DESCRIPTION=" + tmpXmlNode.InnerText;
						}
						tmpXmlNode = docDetailNode.SelectSingleNode("MOUNTPOINT");
						if (tmpXmlNode != null)
						{
							strURL += "&MOUNTPOINT=" + tmpXmlNode.InnerText;
						}
						tmpXmlNode = docDetailNode.SelectSingleNode("MAXALLOWEDDISKSPACE");
						if (tmpXmlNode != null)
						{
							strURL += "&MAXALLOWEDDISKSPACE=" + tmpXmlNode.InnerText;
						}
						tmpXmlNode = docDetailNode.SelectSingleNode("VAULTTYPE");
						if (tmpXmlNode != null)
						{
							strURL += "&VAULTTYPE=" + tmpXmlNode.InnerText;
						}
					}
					// The security policy comes from the SECTION whose own NAME matches, which is
					// a separate lookup from the VAULT element above.
					securityNode = resultDocument.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/NAME[text()='" + VaultName + "']");
					if (securityNode != null)
					{
						sectionNode = securityNode.ParentNode;
						securityNode = sectionNode.SelectSingleNode("SECTION_SECURITYPOLICY/SECURITYPOLICY");
						if (securityNode != null)
						{
							tmpXmlNode = securityNode.SelectSingleNode("SECURITYPOLICYID");
							if (tmpXmlNode != null)
							{
								strURL += "&SECURITYPOLICYID=" + tmpXmlNode.InnerText;
							}
							tmpXmlNode = securityNode.SelectSingleNode("POLICYNAME");
							if (tmpXmlNode != null)
							{
								strURL += "&POLICYNAME=" + tmpXmlNode.InnerText;
							}
						}
					}
					// Solution, widget, theme, postback and session values are added only when
					// SearchResult is non-empty; otherwise the bare edit path is returned.
					strURL += "&SolutionName=" + this.SolutionName;
					strURL += "&WidgetName=" + this.WidgetName;
					strURL += "&ThemeName=" + this.ThemeName;
					strURL += "&doPostBackID=" + this.doPostBackID;
					strURL += GetSessionInfoString();
				}
			}
			return strURL;
		}

		/// <summary>
		/// Gets a short detail of the Vault
		/// </summary>
		/// <param name="VaultName">Vault Name</param>
		/// <param name="SearchResult">Search Output</param>
		/// <returns>Vault detail</returns>
		private string GetVaultInfo(string VaultName, string SearchResult)
		{
			// Builds a small VaultInfo XML string, e.g.
			// <VaultInfo><ID>5</ID><NAME>Main</NAME>...</VaultInfo>, with every value escaped for
			// a single-quoted script string.
			XmlDocument resultDocument = new XmlDocument();
			XmlNode mainNode, detailNode;
			XmlNode tmpXmlNode, searchDetailNode, searchSectionNode, securityPolicyNode;
			StringBuilder strbuilder = new StringBuilder();
			try
			{
				if (!string.IsNullOrEmpty(SearchResult))
				{
					resultDocument.LoadXml(SearchResult);
					// An empty SearchResult returns an empty string with no VaultInfo wrapper.
					strbuilder.Append("<VaultInfo>");
					if (resultDocument != null)
					{
						// The name is turned into an XPath literal by
						// ALXmlUtil.GetXpathValueString, instead of being placed inside quotes as
						// PrepareUrl and GetVaultID do.
						detailNode = resultDocument.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/VAULT_ROOTSECTION/VAULT/NAME[text()=" + ALXmlUtil.GetXpathValueString(VaultName) + "]");
						if (detailNode != null)
						{
							mainNode = detailNode.ParentNode;
							strbuilder.Append("<ID>");
							tmpXmlNode = mainNode.SelectSingleNode("VAULTID");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</ID>");
							strbuilder.Append("<NAME>");
							tmpXmlNode = mainNode.SelectSingleNode("NAME");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</NAME>");
							strbuilder.Append("<DESCRIPTION>");
							tmpXmlNode = mainNode.SelectSingleNode("DESCRIPTION");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</DESCRIPTION>");
							strbuilder.Append("<MOUNTPOINT>");
							tmpXmlNode = mainNode.SelectSingleNode("MOUNTPOINT");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</MOUNTPOINT>");
							strbuilder.Append("<MAXALLOWEDDISKSPACE>");
							tmpXmlNode = mainNode.SelectSingleNode("MAXALLOWEDDISKSPACE");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText.ToString()));
							}
							strbuilder.Append("</MAXALLOWEDDISKSPACE>");
							strbuilder.Append("<TOTALUSEDSPACE>");
							tmpXmlNode = mainNode.SelectSingleNode("TOTALUSEDSPACE");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText.ToString()));
							}
							strbuilder.Append("</TOTALUSEDSPACE>");
							strbuilder.Append("<SECURITYPOLICY>");
							tmpXmlNode = mainNode.SelectSingleNode("SECURITYPOLICY");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</SECURITYPOLICY>");
							strbuilder.Append("<VAULTTYPE>");
							tmpXmlNode = mainNode.SelectSingleNode("VAULTTYPE");
							if (tmpXmlNode != null)
							{
								strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
							}
							strbuilder.Append("</VAULTTYPE>");
						}
						// The policy elements are emitted only when the matching section has a
						// SECURITYPOLICY; otherwise they are left out entirely rather than written
						// empty.
						searchDetailNode = resultDocument.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/NAME[text()=" + ALXmlUtil.GetXpathValueString(VaultName) + "]");
						if (searchDetailNode != null)
						{
							searchSectionNode = searchDetailNode.ParentNode;
							securityPolicyNode = searchSectionNode.SelectSingleNode("SECTION_SECURITYPOLICY/SECURITYPOLICY");
							if (securityPolicyNode != null)
							{
								strbuilder.Append("<SECURITYPOLICYID>");
								tmpXmlNode = securityPolicyNode.SelectSingleNode("SECURITYPOLICYID");
								if (tmpXmlNode != null)
								{
									strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
								}
								strbuilder.Append("</SECURITYPOLICYID>");
								strbuilder.Append("<POLICYNAME>");
								tmpXmlNode = securityPolicyNode.SelectSingleNode("POLICYNAME");
								if (tmpXmlNode != null)
								{
									strbuilder.Append(EscapeScriptString(tmpXmlNode.InnerText));
								}
								strbuilder.Append("</POLICYNAME>");
							}
						}
					}
					strbuilder.Append("</VaultInfo>");
				}
			}
			catch (Exception ex)
			{
				// The escaped exception message is appended after whatever had been built so far,
				// so the result may be a partial VaultInfo followed by the message text.
				strbuilder.Append(EscapeScriptString(ex.Message));
			}
			return strbuilder.ToString();
		}

		/// <summary>
		/// Escapes a value for use inside a single-quoted script string
		/// </summary>
		/// <param name="value">Value to escape</param>
		/// <returns>Escaped value</returns>
		private static string EscapeScriptString(string value)
		{
			// Null or empty input is returned unchanged.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			// Backslashes are doubled first so that the backslashes added by the later
			// replacements are not doubled again; e.g. it's becomes it\'s and a\b becomes a\\b.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// gets Info which is used as a part of query string in URL
		/// </summary>
		/// <returns>Session Info in a String</returns>
		private string GetSessionInfoString()
		{
			string sessionString;
			// Produces, for example, "&SessionID=101&UserID=7&TenantName=T1&Language=en", which is
			// always appended at the end of a URL that already has a query string.
			sessionString = "&SessionID=" + base.SessionID + "&UserID=" + base.UserID + "&TenantName=" + base.TenantName + "&Language=" + base.CurrentLanguage;
			return sessionString;
		}

		/// <summary>
		/// Gets Vault ID
		/// </summary>
		/// <param name="VaultName">Vault Name</param>
		/// <param name="SearchResult">Search Output</param>
		/// <returns>Vault ID</returns>
		private string GetVaultID(string VaultName, string SearchResult)
		{
			// Returns the VAULTID text of the VAULT whose NAME equals VaultName, or null when
			// there is no match.
			XmlNode detailNode = null;
			XmlNode mainNode = null; ;
			XmlNode tmpXmlNode = null;
			XmlDocument resultDocument = null;
			string strVaultID = null;

			resultDocument = new XmlDocument();
			try
			{
				if (!string.IsNullOrEmpty(SearchResult))
				{
					resultDocument.LoadXml(SearchResult);
					if (resultDocument != null)
					{
						detailNode = resultDocument.SelectSingleNode("SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/VAULT_ROOTSECTION/VAULT/NAME[text()='" + VaultName + "']");
						if (detailNode != null)
						{
							mainNode = detailNode.ParentNode;
							tmpXmlNode = mainNode.SelectSingleNode("VAULTID");
							if (tmpXmlNode != null)
							{
								strVaultID = tmpXmlNode.InnerText;
							}
						}
					}
				}
			}
			catch (Exception appException)
			{
				// A parse failure returns the exception message in the same slot as an ID would
				// be, so callers cannot tell the two apart by type.
				return appException.Message;
			}
			return strVaultID;
		}

		/// <summary>
		/// Gets Request Header
		/// </summary>
		/// <returns>service request header </returns>
		private Welbeza.WebServices.ALDAMWS.ALServiceHeader GetRequestHeader()
		{
			// Builds a new ALDAMWS header from the base session values on each call. The vault
			// methods attach it to their proxy before calling the service.
			Welbeza.WebServices.ALDAMWS.ALServiceHeader objRequestHeader = null;

			objRequestHeader = new Welbeza.WebServices.ALDAMWS.ALServiceHeader();
			// Convert.ToUInt64 returns 0 for a null string and throws for non-numeric or negative
			// text; the calling methods catch this and return the message.
			objRequestHeader.SessionID = Convert.ToUInt64(base.SessionID);
			objRequestHeader.UserID = Convert.ToUInt64(base.UserID);
			objRequestHeader.Language = base.CurrentLanguage;
			objRequestHeader.TenantName = base.TenantName;
			return objRequestHeader;
		}

		/// <summary>
		/// Gets URL for deleting vault
		/// </summary>
		/// <param name="vaultID">Vault ID</param>
		/// <returns>Delete URL</returns>
		private string GetDeleteVaultUrl(string vaultID)
		{
			// Rooted at the tenant name; e.g. tenant "T1" and ID "5" give
			// /T1/Widgets/DAM_VaultWidget/ASPX/DAM_Vault_EventHandler.aspx?ActionDone=Delete&SelectedVaultID=5
			// followed by the solution, widget, theme and session values.
			string strURL = @"/" + TenantName + @"/Widgets/DAM_VaultWidget/ASPX/DAM_Vault_EventHandler.aspx?ActionDone=Delete&SelectedVaultID=" + vaultID;
			strURL += "&SolutionName=" + this.SolutionName;
			strURL += "&WidgetName=" + this.WidgetName;
			strURL += "&ThemeName=" + this.ThemeName;
			strURL += GetSessionInfoString();
			// The finished URL goes through EncodeURLForResponseRedirects before UpdateListXML
			// places it inside the DeleteVault script call.
			return solcommon.EncodeURLForResponseRedirects(strURL);
		}

		/// <summary>
		/// Gets URL for Updating Vault
		/// </summary>
		/// <param name="VaultID">Vault ID</param>
		/// <returns>URL</returns>
		private string GetUpdateVaultUrl(string VaultID)
		{
			// Opens the same edit page as PrepareUrl, but rooted at the tenant and identified only
			// by VAULTID, with doPostBackID included so the edit page can post back.
			string strURL = @"/" + TenantName + @"/Widgets/DAM_VaultWidget/ASPX/Vault_VaultAdd_Edit.aspx?mode=Edit&VAULTID=" + VaultID;
			strURL += "&SolutionName=" + this.SolutionName;
			strURL += "&WidgetName=" + this.WidgetName;
			strURL += "&doPostBackID=" + this.doPostBackID;
			strURL += "&ThemeName=" + this.ThemeName;
			strURL += GetSessionInfoString();
			return solcommon.EncodeURLForResponseRedirects(strURL);
		}
		#endregion
	}
}
