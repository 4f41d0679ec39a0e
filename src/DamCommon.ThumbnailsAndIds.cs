/*
 * Provides helper logic for a digital asset facade. It maps file formats to themed icon URLs and
 * fetches asset files through file facades, writing the results back into the caller's entity XML.
 * It splits '#'-separated selection tokens into section, collection and digital asset IDs, pages
 * those IDs across three lists, and formats sizes, durations and timestamps with localized units.
 * Many methods read session context members such as TenantName, ThemeName, SessionID, UserID and
 * CurrentLanguage. Several methods report failure by writing the shared ErrorXML member, so a
 * value left by one call stays visible until another call clears or overwrites it. Paging reads
 * the _ScreenMode member to locate the IDs and hands each list to GetIDListValue, which keeps a
 * running count across all three lists so the page stops at PageSize.
 */
#region Namespace Declaration

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.XPath;
using System.Xml;
using System.Collections;

using Welbeza.WebServices.ALSettingWS;
using WebServices.ALWebReferences.ALDAMServices;
using Welbeza.Widgets.WidgetCommon;

using Welbeza.Solutions.Facade.UGMFacade;
using Welbeza.Solutions.Facade.TMSFacade;
using Welbeza.Solutions.Facade.UGMFacade.Association;
using Welbeza.Solutions.Facade.CommonFacade;

#endregion

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public partial class DamCommon : DamFacadeBase
    {
        #region Methods

        /// <summary>
        /// Builds a site-relative URL of the form
        /// "/&lt;TenantName&gt;/App_Themes/&lt;ThemeName&gt;/Images/&lt;icon&gt;.gif". The format
        /// is upper-cased before matching, so "jpg" and "JPG" both give PShopJPG.gif. A null or
        /// empty format, an unknown format and a format written with a leading dot such as ".doc"
        /// all fall back to Default_AssetThumbnail.gif.
        /// </summary>
        public string GetDefaultThumbnailAccordingToFileFormat(string FileFormat)
        {
            string strDefaultImage = "";
            if (!string.IsNullOrEmpty(FileFormat))
            {
                switch (FileFormat.ToUpper())
                {
                    case "DOC":
                        strDefaultImage = "/"+ base.TenantName + "/App_Themes/" + ThemeName + "/Images/WinWord.gif";
                        break ;
                    case "DOCX":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Icon_DOCX.gif";
                        break;
                    case "EPS":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopEPS.gif";
                        break;
                    case "XLS":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/XLS.gif";
                        break;
                    case "XLSX":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Icon_XLSX.gif";
                        break;
                    // The three video formats share one icon. Case labels stacked this way all run
                    // the same assignment.
                    case "MPG":
                    case "AVI":
                    case "MOV":
                        strDefaultImage= "/"+TenantName+"/App_Themes/" + ThemeName + "/Images/Mplayer.gif";
                        break;
                    case "PDF":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/AcroExch.gif";
                        break;
                    case "TIFF":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopTIFF.gif";
                        break;
                    case "JPEG":
                    case "JPG":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopJPG.gif";
                        break;
                    case "TXT":
                    case "TEXT":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/NotePad.gif";
                        break;
                    case "PPT":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/ppt.gif";
                        break;
                    case "PPTX":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Icon_PPTX.gif";
                        break;
                    case "HTM":
                    case "HTML":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Iexplore.gif";
                        break;
                    case "BMP":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Pbrush.gif";
                        break;
                    case "GIF":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopGIF.gif";
                        break;

                    case "PSD":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopPHOTO.gif";
                        break;
                    case "PICT":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/PShopPICT.gif";
                        break;
                    case "MP3":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/mp3.gif";
                        break;
                    case "WMA":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/wma.gif";
                        break;
                    // These keys are not file extensions. A caller passes the extension plus the
                    // "_MOUSEOVERPREVIEW" suffix, for example "MP3_MOUSEOVERPREVIEW", to get the
                    // larger audio icon. Plain "MP3" still gives the small one.
                    case "MP3_MOUSEOVERPREVIEW":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/mp3_large.gif";
                        break;
                    case "WMA_MOUSEOVERPREVIEW":
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/wma_large.gif";
                        break;
                    // Any format not listed above, for example "ZIP", ends here and gets the same
                    // generic thumbnail as an empty format.
                    default:
                        strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Default_AssetThumbnail.gif";
                        break;
                }
            }
            else
                strDefaultImage = "/" + TenantName + "/App_Themes/" + ThemeName + "/Images/Default_AssetThumbnail.gif";

            return strDefaultImage;
        }

        /// <summary>
        /// This method copies the files from assets in craft box to asset out box.
        /// It gets the media server file if configured for the tenant.
        /// Or copies file from source DAM server file system to media server file system
        /// </summary>
        /// <param name="EntityCollectionNode"></param>
        /// <returns></returns>
        private string GetThumbnailFileTillOutBox(System.Xml.XmlNode EntityCollectionNode)
        {
            string strErrorXML = null;
            System.Xml.XmlNode tmpNode = null;
            XmlNodeList FileList;

            StringBuilder strFilePath = null;
            StringBuilder strXPathQuery = null;

            StringBuilder strFileName = null;
            XmlDocument InputDoc;

            System.Xml.XmlNode FileSystemCollecitonNode = null;
            string FileSystemCollectionXML = null;
            System.Xml.XmlNode ExistedFileSystem = null;
            string FileSystemObjectID = null;

            System.Xml.XmlNode ParentFileSystem = null;

            try
            {
                // Clears the shared error first, so a value left by an earlier call is not taken
                // for a GetFile failure by the test further down.
                base.ErrorXML = null;
                InputDoc = new System.Xml.XmlDocument();
                strFilePath = new StringBuilder();
                strXPathQuery = new StringBuilder();
                strFileName = new StringBuilder();
                // The request collection is created in the entity's own document. Clones made from
                // that document can then be appended to it, because AppendChild rejects nodes
                // owned by a different document.
                FileSystemCollecitonNode = EntityCollectionNode.OwnerDocument.CreateElement("FILESYSTEMCOLLECTION");
                //The following xpath query will try to find the FILESYSTEM nodes and create a new collection

                FileList = EntityCollectionNode.SelectNodes("descendant::FILESYSTEM");

                //for each file generate the XPath Query
                foreach (System.Xml.XmlNode FileNode in FileList)
                {
                    //now the File system node is having the File system id
                    if (!string.IsNullOrEmpty(FileNode.InnerXml))
                    {
                        // The builders are reused for every FILESYSTEM node, so they are emptied
                        // before each file name and path is built.
                        strFilePath.Remove(0, strFilePath.Length);
                        strFileName.Remove(0, strFileName.Length);
                        // The local file name is the OBJECTID text, a dot, and the extension
                        // GetFileExtension takes from NAME. If OBJECTID or NAME is missing under
                        // the first child, the null reference is caught below and its message is
                        // returned.
                        strFileName.AppendFormat("{0}.{1}", FileNode.FirstChild.SelectSingleNode("OBJECTID").InnerText, GetFileExtension(FileNode.FirstChild.SelectSingleNode("NAME").InnerText));
                        // The expected copy lives in the tenant's download folder given by
                        // ALSolutionCommon.GetDownloadFilePath, under the ObjectID-based name
                        // rather than the original file name.
                        strFilePath.AppendFormat("{0}/{1}", ALSolutionCommon.GetDownloadFilePath(TenantName), strFileName);

                        //Validation Block - Check the Crafbox and assetout box
                        if (!(System.IO.File.Exists(strFilePath.ToString())))
                        {
                            ((System.Xml.XmlElement)FileNode.FirstChild).SetAttribute("FileRequired", "YES");
                            // Only files absent from the download folder are cloned into the
                            // request collection. The FileRequired attribute is set on the
                            // original before cloning, so both the entity node and its clone carry
                            // YES. Files already present are marked NO and are not requested.
                            FileSystemCollecitonNode.AppendChild(FileNode.CloneNode(true));
                        }
                        else
                        {
                            ((System.Xml.XmlElement)FileNode.FirstChild).SetAttribute("FileRequired", "NO");
                        }

                        // The ObjectID attribute is added after the clone above was taken.
                        // Requested clones therefore lack it, while every non-empty FILESYSTEM
                        // node in the entity tree gets it, whether or not its file was present.
                        ExistedFileSystem = FileNode.SelectSingleNode("descendant::OBJECTID");
                        if (ExistedFileSystem != null)
                        {
                            ((XmlElement)FileNode).SetAttribute("ObjectID", ExistedFileSystem.InnerText);
                        }
                    }
                }
                //now we need to call the Get file of the new FileSystemCollecitonNode
                if (FileSystemCollecitonNode.SelectSingleNode("descendant::FILESYSTEM") != null)
                {
                    // GetFile takes the request XML by ref and hands back the rewritten
                    // collection. Any non-empty error returns the fixed text "Get file failed". In
                    // that case the entity tree keeps its FileRequired and ObjectID attributes,
                    // but no nodes are replaced.
                    FileSystemCollectionXML = FileSystemCollecitonNode.OuterXml;
                    base.ErrorXML = ObjFileFacade.GetFile(ref FileSystemCollectionXML);

                    if (ErrorXML != null && ErrorXML != "")
                    {
                        return "Get file failed";
                    }
                    // The returned XML is parsed back into the request element. The descendant
                    // query then finds the FILESYSTEM nodes at any depth in what came back.
                    FileSystemCollecitonNode.InnerXml = FileSystemCollectionXML;
                    FileList = FileSystemCollecitonNode.SelectNodes("descendant::FILESYSTEM");
                    foreach (System.Xml.XmlNode FileNode in FileList)
                    {
                        strXPathQuery.Remove(0, strXPathQuery.Length);
                        FileSystemObjectID = FileNode.FirstChild.SelectSingleNode("OBJECTID").InnerText;
                        // The ID is placed in the XPath without quotes, so XPath compares it as a
                        // number. For example, OBJECTID 42 gives
                        // descendant::FILESYSTEM[descendant::OBJECTID[text()=42]].
                        strXPathQuery.AppendFormat("descendant::FILESYSTEM[descendant::OBJECTID[text()={0}]]", FileSystemObjectID);
                        ExistedFileSystem = EntityCollectionNode.SelectSingleNode(strXPathQuery.ToString());
                        // If no entity node matches the returned ID, ExistedFileSystem is null.
                        // The null reference is then caught and its message is returned instead of
                        // null.
                        ParentFileSystem = ExistedFileSystem.ParentNode;
                        // A copy of each returned FILESYSTEM node replaces the node in the entity
                        // tree that has the same OBJECTID, so the list being read keeps its nodes.
                        // The caller sees the updated XML in place.
                        ParentFileSystem.ReplaceChild(FileNode.CloneNode(true), ExistedFileSystem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the method with its message. Success returns null, so callers
                // tell success from failure by testing for null.
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// To get the path of the Input Xml's accessible file
        /// if file not exists in asset out box then it will create file using Craft box
        /// </summary>
        /// <param name="FileSystemNode">Input must be a FileCollection Node</param>
        /// <param name="FTObj">File Facade  to handle file trasfer</param>
        /// <param name="ObjFileFacade">File Facade  to handle IO Management</param>
        /// <returns></returns>
        public string GetThumbnailFile(System.Xml.XmlNode FileSystemNode, ref FileTransfer FTObj, ref FileFacade ObjFileFacade)
        {
            System.Xml.XmlNode SrcPath = null;
            string strFilePath = null;
            // Resets the shared error so the null test after GetFile reflects only this call.
            ErrorXML = null;

            string strFileFormat;
            bool blnUseMedialServer = false;
            try
            {
                // SOURCEPATH is appended to the caller's node, not to a copy. The input XML is
                // therefore changed in place, and each further call on the same node adds another
                // SOURCEPATH element.
                SrcPath = FileSystemNode.OwnerDocument.CreateElement("SOURCEPATH");
                strFilePath = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;

                SrcPath.InnerText = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;
                FileSystemNode.FirstChild.AppendChild(SrcPath);
                
                //if file stored in media server then there should be a node ONMEDIASERVER with value true
                if (FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER") != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case. Other text
                    // throws a FormatException, which the catch below turns into an empty result.
                    // Without the ONMEDIASERVER node the media server flag stays false.
                    blnUseMedialServer = System.Convert.ToBoolean(FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER").InnerText);
                }
                //The input xml to FileTransfer will be the FileSystemNode
                OutputXml = FileSystemNode.OuterXml;
                // OutputXml is a member, not a local. It carries the request into FTObj.GetFile
                // and holds whatever FTObj writes back after the call.
                ErrorXML = null;

                FTObj.UseMediaServer = blnUseMedialServer;
                // The media server flag must be set on the transfer object before GetFile so that
                // the transfer knows where to read the file.
                ErrorXML = FTObj.GetFile(ref OutputXml);

                // Only null counts as success here, so even an empty error string makes the method
                // return "". The test after the facade call in GetThumbnailFileTillOutBox also
                // treats an empty string as success.
                if (ErrorXML != null)
                {
                    return "";
                }
                else
                {
                    //here the output path will be 
                    //Path\ObjectID.Extension
                    strFilePath = FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText ;
                    //To handle the space into the file name the space is encoded by '+' character
                    //So before preparing the path we need to replace the '+' character with ' ' so that the file
                    //can be found in the Asset Out box

                    strFilePath = System.Web.HttpUtility.UrlEncode(strFilePath);
                    // UrlEncode turns spaces into '+', and this line turns them back. Other
                    // special characters stay percent-encoded. For example, "my file.png" ends as
                    // "my file.png", while "a&b.png" becomes "a%26b.png". Only the extension of
                    // this string is used on the next line.
                    strFilePath = strFilePath.Replace("+", " ");

                    // The result is the tenant's HTTP download path, "/", the OBJECTID and the
                    // extension. For example, OBJECTID 42 with a .png name ends in "/42.png".
                    // Failures and exceptions both return an empty string.
                    return ALSolutionCommon.GetHTTPDownloadFilePath(base.TenantName)+ "/" + FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(strFilePath);
                }
            }
            catch (Exception ex)
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// This function returns the string containing comma separated ObjectIds
        /// for a node having specified name.
        /// </summary>
        /// <param name="InputDocument">Xml Document</param>
        /// <param name="TargetID">Node name</param>
        /// <returns>Comma separated String</returns>
        private string GetIDs(System.Xml.XmlDocument InputDocument, string TargetID)
        {
            XmlNodeList CollectionIDList = null;
            string IDCollection = "";
            // TargetID is inserted into the XPath as-is, so it must be a valid element name.
            // Elements of that name at any depth are collected in document order.
            CollectionIDList = InputDocument.SelectNodes("descendant::" + TargetID);
            foreach (System.Xml.XmlNode CollectionData in CollectionIDList)
            {
                // Example: three matching nodes with texts 5, 7 and 9 build "5,7,9," before the
                // trailing comma is cut off below.
                IDCollection = IDCollection + CollectionData.InnerText + ",";
            }
            // Only the last comma is removed. No matches give "", and two matching nodes that are
            // both empty give ",".
            if (!string.IsNullOrEmpty(IDCollection))
                IDCollection = IDCollection.Substring(0, IDCollection.LastIndexOf(","));
            return IDCollection;
        }

        private string GetSessionInfoNode()
        {
            // Builds one self-closing SESSIONINFO element whose four attributes come straight from
            // the current session members.
            return "<SESSIONINFO TenantName=\"" + TenantName + "\" Language=\"" + CurrentLanguage + "\" UserID=\"" + UserID + "\" SessionID=\"" + SessionID + "\" />";
        }

        /// <summary>
        /// This method will call the DAM search and get the file format list for all the contents in the collection.
        /// The file format list will be written to a file "SessionID_FileFormats.xml" under the temp directory.
        /// </summary>
        /// <param name="AssetIDList"> comma separated assetid string</param>
        private void GetFileFormat(string AssetIDList)
        {
            string strFileFormatXml = "";
            StringBuilder strSearch = null;

            System.Xml.XmlDocument xmlDoc = null;
            System.Xml.XmlDocument matchInputXml = null;
            System.Xml.XmlNode matchparent = null;
            System.Xml.XmlNode matchchild = null;
            SearchConfiguration objSearchConfiguration = null;

            string strConfigFile = "";
            string strSearchError = "";
            // The search helper is created with the current session context. It locates the DAM
            // search configuration file, loads the search input and runs the search.
            objSearchConfiguration = new SearchConfiguration(SessionID, UserID, TenantName, CurrentLanguage);
            strConfigFile = objSearchConfiguration.GetConfigurationXMLPath("DAM", "", "SearchConfiguration");
            xmlDoc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the configuration file
            // are not fetched during Load.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(strConfigFile);
            // If the configuration has no entry with ID Get_Asset_FileFormat, the method returns
            // without searching or writing any file.
            System.Xml.XmlNode SearchFileFormatNode = xmlDoc.SelectSingleNode("//Configuration[@ID='Get_Asset_FileFormat']");
            if (SearchFileFormatNode != null)
            {
                matchparent = SearchFileFormatNode.SelectSingleNode("SearchTarget/SearchFilters/RelatedFilter[@ObjectName='DIGITALASSET']/Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                if (matchparent != null)
                {
                    // The asset filter becomes the ID list in parentheses, for example "(5,7)" for
                    // "5,7". The change is made only to the loaded document and is never saved
                    // back to the configuration file. If the filter path is absent, the configured
                    // value is used unchanged.
                    matchparent.InnerText = "(" + AssetIDList + ")";
                }
                matchInputXml = new System.Xml.XmlDocument();
                // The search input is built from the edited configuration node, so the edit above
                // must happen before this call to take effect.
                objSearchConfiguration.PrepareSearchInputXml(SearchFileFormatNode, null, matchInputXml);
                strFileFormatXml = "";
                strSearch = new StringBuilder();
                strSearch.Append(matchInputXml.OuterXml);
                // DoSearch returns an error string and passes the result XML back by ref. The
                // result is written only if the error is empty and the result is not.
                strSearchError = objSearchConfiguration.DoSearch(strSearch.ToString(), ref strFileFormatXml);
                // The file format list is written only when the search succeeds.
                if (string.IsNullOrEmpty(strSearchError) && !string.IsNullOrEmpty(strFileFormatXml))
                {
                    // The file goes to the session's temp folder as "<SessionID>_FileFormats.xml".
                    // StreamWriter replaces any existing file of that name. Exceptions from
                    // loading, searching or writing are not caught in this method and reach the
                    // caller.
                    string s = ALSolutionCommon.GetTempPath(base.SessionID) + "\\" + SessionID + "_FileFormats.xml";
                    StreamWriter sw = new StreamWriter(s);
                    sw.Write(strFileFormatXml);
                    sw.Close();
                }
            }

        }

        /// <summary>
        /// This method will give the list of ids in the assets to be exported or to be downloaded
        /// </summary>
        /// <param name="SelectedIDList">Comma Separated selected Ids</param>
        /// <param name="SelDigitalAssetIDList"> Digital Asset id Arraylist</param>
        /// <param name="SelSectionIDList">section id Arraylist</param>
        /// <param name="SelCollectionIDList">collection id Arraylist</param>
        public void GetSelectedDAMContentsIDs(string SelectedIDList, ref ArrayList SelDigitalAssetIDList, ref ArrayList SelSectionIDList, ref ArrayList SelCollectionIDList)
        {
            char[] separator = null;
            string[] strIDArray = null;
            string strSeparator = null;
            StringBuilder stringBuild = new StringBuilder();
            strSeparator = "#";
            separator = strSeparator.ToCharArray();
            strIDArray = null;
            // Tokens are separated by '#' and shaped like TYPE_ID, for example
            // "COLLECTION_8#DIGITALASSET_12#". Empty tokens from leading, trailing or doubled '#'
            // are skipped. A null SelectedIDList throws from Split.
            strIDArray = SelectedIDList.Split(separator);

            int Firstindex = 0;


            foreach (string strNewID in strIDArray)
            {
                if (!(string.IsNullOrEmpty(strNewID)))
                {
                    // The ID is everything after the first underscore, so "DIGITALASSET_12_a"
                    // yields "12_a". The three tests use Contains anywhere in the token and are
                    // independent. A token matching more than one pattern goes into every matching
                    // list, and one matching none is ignored.
                    Firstindex = strNewID.IndexOf("_");
                    if (strNewID.Contains("COLLECTION_"))
                    {
                        // The lists are appended to, never cleared, so IDs accumulate if the
                        // caller passes lists that already hold items. A null list throws when the
                        // first matching token is added.
                        SelCollectionIDList.Add(strNewID.Substring(Firstindex + 1));

                    }
                    if (strNewID.Contains("SECTION_"))
                    {
                        SelSectionIDList.Add(strNewID.Substring(Firstindex + 1));
                    }
                    if (strNewID.Contains("DIGITALASSET_"))
                    {

                        SelDigitalAssetIDList.Add(strNewID.Substring(Firstindex + 1));

                    }
                }

            }
        }

        /// <summary>
        /// This method will give the list of ids in the assets to be exported or to be downloaded
        /// </summary>
        /// <param name="SelectedIDList">Comma Separated selected Ids</param>
        /// <param name="SelectedIDListXml"> 2 Newly listed Ids </param>
        public void GetSelectedDAMContentsIDs(string SelectedIDList, ref string SelectedIDListXml)
        {
            char[] separator = null;
            string[] strIDArray = null;
            string strSeparator = null;
            // Builds the result as one XML string. Sections come first, then collections, then
            // digital assets, whatever order the tokens arrive in. For example,
            // "DIGITALASSET_12#SECTION_3" gives the SECTION 3 entry before the DIGITALASSET 12
            // entry.
            StringBuilder strSelectedIdXml = new StringBuilder();
            StringBuilder strSelectedDigitalAssetIdXml = new StringBuilder();
            StringBuilder strSelectedSectionIdXml = new StringBuilder();
            StringBuilder strSelectedCollectionIdXml = new StringBuilder();
            //Root Node Open
            strSelectedIdXml.Append("<SEARCHCOLLECTION>");
            strSelectedDigitalAssetIdXml.Append("<DIGITALASSETCOLLECTION>");
            strSelectedSectionIdXml.Append("<SECTIONCOLLECTION>");
            // The collection list element is written with a leading space, and the matching close
            // tag below has one too. The result therefore holds whitespace text around
            // COLLECTIONLIST.
            strSelectedCollectionIdXml.Append(" <COLLECTIONLIST>");
            strSeparator = "#";
            separator = strSeparator.ToCharArray();
            strIDArray = null;
            strIDArray = SelectedIDList.Split(separator);

            int Firstindex = 0;


            foreach (string strNewID in strIDArray)
            {
                if (!(string.IsNullOrEmpty(strNewID)))
                {
                    // As in the ArrayList overload, the ID is the text after the first underscore
                    // and the type tests are independent Contains checks. IDs are inserted into
                    // the markup without escaping.
                    Firstindex = strNewID.IndexOf("_");
                    //If selected content is collection
                    if (strNewID.Contains("COLLECTION_"))
                    {
                        strSelectedCollectionIdXml.AppendFormat("<COLLECTION><COLLECTIONID>{0}</COLLECTIONID></COLLECTION>", strNewID.Substring(Firstindex + 1));

                    }
                    //If selected content is Section
                    if (strNewID.Contains("SECTION_"))
                    {
                        strSelectedSectionIdXml.AppendFormat("<SECTION><SECTIONID>{0}</SECTIONID></SECTION>", strNewID.Substring(Firstindex + 1));
                    }
                    //If selected content is digital asset
                    if (strNewID.Contains("DIGITALASSET_"))
                    {

                        strSelectedDigitalAssetIdXml.AppendFormat("<DIGITALASSET><DIGITALASSETID>{0}</DIGITALASSETID></DIGITALASSET>", strNewID.Substring(Firstindex + 1));

                    }

                }

            }
            // Closing Collection For Digital Asset to maintain Proper Xml format
            strSelectedDigitalAssetIdXml.Append("</DIGITALASSETCOLLECTION>");
            // Closing Collection for Section to maintain Proper Xml format
            strSelectedSectionIdXml.Append("</SECTIONCOLLECTION>");
            // Closing Collection For Collection to maintain Proper Xml format
            strSelectedCollectionIdXml.Append(" </COLLECTIONLIST>");
            // Appending all type of contents to  root node
            strSelectedIdXml.Append(strSelectedSectionIdXml.ToString());
            // Input with no valid tokens still yields the root with three empty wrappers, so
            // callers can rely on every wrapper element being present.
            strSelectedIdXml.Append(strSelectedCollectionIdXml.ToString());
            strSelectedIdXml.Append(strSelectedDigitalAssetIdXml.ToString());
            // Closing Root Node
            strSelectedIdXml.Append("</SEARCHCOLLECTION>");
            //Assigning produced XMl to outer Parameter.
            SelectedIDListXml = strSelectedIdXml.ToString();


        }

        /// <summary>
        /// Splits the selected ids into comma separated id lists per content type
        /// </summary>
        /// <param name="SelectedIDList">'#' separated selected Ids</param>
        /// <param name="SelDigitalAssetIDList">Comma separated digital asset ids</param>
        /// <param name="SelSectionIDList">Comma separated section ids</param>
        /// <param name="SelCollectionIDList">Comma separated collection ids</param>
        public void GetSelectedDAMContentsIDs(string SelectedIDList, ref string SelDigitalAssetIDList, ref string SelSectionIDList, ref string SelCollectionIDList)
        {
            char[] separator = null;
            string[] strIDArray = null;
            string strSeparator = null;
            StringBuilder sb_DigitalAssetIDList = null;
            StringBuilder sb_SectionIDList = null;
            StringBuilder sb_CollectionIDList = null;
            // Each counter records how many IDs of its type have been written. A comma goes in
            // only from the second ID onward, so there is never a leading or trailing comma.
            int DigitalAssetCount = 0;
            int SectionCount = 0;
            int CollectionCount = 0;
            sb_DigitalAssetIDList = new StringBuilder();
            sb_SectionIDList = new StringBuilder();
            sb_CollectionIDList = new StringBuilder();

            //Spliting selected Content;
            strSeparator = "#";
            separator = strSeparator.ToCharArray();
            strIDArray = null;
            // Splitting on '#' works as in the other overloads, and empty tokens are skipped. A
            // null SelectedIDList throws here.
            strIDArray = SelectedIDList.Split(separator);

            int Firstindex = 0;


            foreach (string strNewID in strIDArray)
            {
                if (!(string.IsNullOrEmpty(strNewID)))
                {
                    Firstindex = strNewID.IndexOf("_");
                    //If selected content is collection
                    if (strNewID.Contains("COLLECTION_"))
                    {

                        if (CollectionCount > 0)
                        {
                            sb_CollectionIDList.Append(",");
                        }
                        // Example: "SECTION_3#DIGITALASSET_12#DIGITALASSET_15" gives assets
                        // "12,15", sections "3" and collections "".
                        sb_CollectionIDList.Append(strNewID.Substring(Firstindex + 1));
                        CollectionCount = CollectionCount + 1;

                    }
                    //If selected content is Section
                    if (strNewID.Contains("SECTION_"))
                    {
                        if (SectionCount > 0)
                        {
                            sb_SectionIDList.Append(",");
                        }
                        sb_SectionIDList.Append(strNewID.Substring(Firstindex + 1));
                        SectionCount = SectionCount + 1;
                    }
                    //If selected content is digital asset
                    if (strNewID.Contains("DIGITALASSET_"))
                    {
                        if (DigitalAssetCount > 0)
                        {
                            sb_DigitalAssetIDList.Append(",");
                        }
                        sb_DigitalAssetIDList.Append(strNewID.Substring(Firstindex + 1));
                        DigitalAssetCount = DigitalAssetCount + 1;

                    }

                }

            }
            // Unlike the ArrayList overload, the ref strings are overwritten, not appended to. A
            // type with no tokens comes back as an empty string.
            SelDigitalAssetIDList = sb_DigitalAssetIDList.ToString();
            SelSectionIDList = sb_SectionIDList.ToString();
            SelCollectionIDList = sb_CollectionIDList.ToString();
        }

        /// <summary>
        /// This method will prepare the column with Month,Day,Year,Hour,Minute,Second,
        /// values from system DateTime object
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public System.Xml.XmlNode GetCurrntDateTimeInOMFormt(string ColumnName, ref System.Xml.XmlDocument oXmlDocument)
        {
            // The element is created in the given document but not attached to it, so the caller
            // must append the returned node. ColumnName must be a valid XML name or CreateElement
            // throws.
            System.Xml.XmlElement ParentNode = oXmlDocument.CreateElement(ColumnName);
            System.Xml.XmlElement ChildNode = null;
            ChildNode = oXmlDocument.CreateElement("DAY");
            // Parts come from local time, without leading zeros, with the hour on a 24-hour clock.
            // For example, 14:07:09 gives HOUR 14, MINUTE 7 and SECOND 9.
            ChildNode.InnerText = DateTime.Now.Day.ToString();
            ParentNode.AppendChild(ChildNode);

            ChildNode = oXmlDocument.CreateElement("MONTH");
            ChildNode.InnerText = DateTime.Now.Month.ToString();
            ParentNode.AppendChild(ChildNode);

            ChildNode = oXmlDocument.CreateElement("YEAR");
            ChildNode.InnerText = DateTime.Now.Year.ToString();
            ParentNode.AppendChild(ChildNode);

            ChildNode = oXmlDocument.CreateElement("HOUR");
            ChildNode.InnerText = DateTime.Now.Hour.ToString();
            ParentNode.AppendChild(ChildNode);

            ChildNode = oXmlDocument.CreateElement("MINUTE");
            ChildNode.InnerText = DateTime.Now.Minute.ToString();
            ParentNode.AppendChild(ChildNode);

            ChildNode = oXmlDocument.CreateElement("SECOND");
            ChildNode.InnerText = DateTime.Now.Second.ToString();
            ParentNode.AppendChild(ChildNode);

            return ParentNode;

        }

        /// <summary>
        /// This method will read the user's group membership to find whether the current user is
        /// a administrator or not
        /// </summary>

        public bool IsUserAnAdministrator()
        {
            UserFacade objUserFacade = null;
            StringBuilder strInputUserDetailsXml = new StringBuilder();
            StringBuilder strOutputXml = new StringBuilder();
            string strOutputUserDetailsXml = null;
            string strUserDetailsXml = null;

            string strInputXml = null;
            bool blnResult = false;

            
            strInputUserDetailsXml.Append("<USER/>");
            // Asks only for the user's GROUP_MEMBERUSER relation, which is enough to read the
            // names of the groups the user belongs to.
            strOutputXml.Append("<ASSOCIATION><GROUP_MEMBERUSER Type=\"RELATION\"/></ASSOCIATION>");
            strInputXml = strInputUserDetailsXml.ToString();
            strOutputUserDetailsXml = strOutputXml.ToString();
            objUserFacade = new UserFacade(SessionID, UserID, TenantName, CurrentLanguage);
            // UserID must hold a non-negative whole number. Otherwise Convert.ToUInt64 throws, and
            // nothing in this method catches it.
            objUserFacade.GetUser(Convert.ToUInt64(UserID), "", strOutputUserDetailsXml, ref strUserDetailsXml);
            // A null response leaves the result false, so a failed lookup reads as "not an
            // administrator".
            if (strUserDetailsXml != null)
            {
                XPathDocument objXPathDocument = null;
                XPathNavigator objXPathNavigator = null;
                XPathNavigator objUserNavigator = null;
                XPathNodeIterator objGroupMemberShipIterator = null;


                objXPathDocument = new XPathDocument(new StringReader(strUserDetailsXml));
                objXPathNavigator = objXPathDocument.CreateNavigator();
                // The path is taken from the document root. Only the first GROUP_MEMBERUSER under
                // the first USER is examined.
                objUserNavigator = objXPathNavigator.SelectSingleNode("USERCOLLECTION/USER/GROUP_MEMBERUSER");
                blnResult = false;
                if (objUserNavigator == null)
                {
                    blnResult = false;
                }
                else
                {
                    objGroupMemberShipIterator = objUserNavigator.Select("GROUP/GROUPNAME");
                    while (objGroupMemberShipIterator.MoveNext())
                    {
                        // Group names are upper-cased before comparing, so "Administrators" and
                        // "administrators" both match. The loop stops at the first match.
                        if (objGroupMemberShipIterator.Current.Value.ToUpper().CompareTo("ADMINISTRATORS") == 0)
                        {
                            blnResult = true;
                            break;
                        }
                    }
                }

                // Clearing these locals only drops the references. It has no effect on the result.
                objXPathDocument = null;
                objXPathNavigator = null;
                objUserNavigator = null;
                objGroupMemberShipIterator = null;
            }
            return blnResult;
        }


        public string IncrementDownloadCount(string InputXML)
        {
            Welbeza.WebServices.ALDAMWS.ALDAMWS DAMWebObject = null;

            try
            {
                // A new service proxy is made on each call. It gets the request header and the URL
                // configured under "ALDAMWS", which is also kept in the shared WebServiceUrl
                // member.
                DAMWebObject = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                DAMWebObject.ALServiceHeaderValue = GetRequestHeader();
                WebServiceUrl = base.GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    DAMWebObject.Url = WebServiceUrl;
                    // The service reply is stored in ErrorXML and returned unchanged. A missing
                    // URL or an exception instead returns error XML built by
                    // ALSolutionCommon.PrepareErrorXML.
                    ErrorXML = DAMWebObject.IncrementDownloadCounts(InputXML);
                }
                else
                {
                    return ALSolutionCommon.PrepareErrorXML("DAM Webservice not found.");
                }
            }
            catch (Exception ex)
            {
                return ALSolutionCommon.PrepareErrorXML(ex.Message);
            }
            return ErrorXML;
        }

        public String GetTenantSettings(String Key)
        {
            string strValue = "";
            // The infrastructure facade returns an error string and passes the setting back by
            // ref. The error is also kept in the shared ErrorXML.
            ErrorXML = new Welbeza.Solutions.Facade.InfrastructureFacade.InfrastructureFacadeClass(SessionID, UserID, TenantName, CurrentLanguage).GetTenantSetting(Key, ref strValue);
            // The caller gets the setting value on success and the error XML on failure, both as
            // one string.
            return string.IsNullOrEmpty(ErrorXML) ? strValue : ErrorXML;
        }

        /// <summary>
        /// This method will convert the size in bytes to the format in '3 KB', '2 MB' etc format 
        /// and return the value.
        /// </summary>
        /// <param name="FileSizeInBytes"> The file size in bytes.</param>
        /// <returns>String with appropriate KB, MB format.</returns>
        public string GetFileSize(string FileSizeInBytes)
        {
            ulong ul_FileSizeInBytes;
            String returnFileSize;
            String strSuffix;
            String strDecimalSeparator;
            string strFileSize = string.Empty;
            try
            {
                // A null string converts to 0 and gives a zero-byte result. Empty, non-numeric or
                // negative text throws, and the catch below turns that into "-".
                ul_FileSizeInBytes = Convert.ToUInt64(FileSizeInBytes);
                double dblFileSize = 0;
                if (ul_FileSizeInBytes < 1024)
                {
                    // Sizes under 1024 return at once as a whole number with the localized byte
                    // unit appended directly, with no space. This path skips the two-decimal
                    // trimming and float formatting below.
                    return ul_FileSizeInBytes.ToString() + Localization.GetString("ALResource", TenantName, "FileSize_Bytes_Shared", "Bytes"); ;
                }
                else if (ul_FileSizeInBytes < 1048576)
                {
                    // Each range divides by 1024 raised to the unit's power. For example, 1536
                    // bytes gives 1.5 KB, and 1500000 bytes gives 1500000 / 1048576 = 1.4305...
                    // MB.
                    dblFileSize = (ul_FileSizeInBytes / 1024.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_KB_Shared", "KB");
                }
                else if (ul_FileSizeInBytes < 1073741824)
                {
                    dblFileSize = (ul_FileSizeInBytes / 1048576.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_MB_Shared", "MB");
                }
                else if (ul_FileSizeInBytes < 1099511627776)
                {
                    dblFileSize = (ul_FileSizeInBytes / 1073741824.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_GB_Shared", "GB");
                }
                else if (ul_FileSizeInBytes < 1125899906842624)
                {
                    dblFileSize = (ul_FileSizeInBytes / 1099511627776.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_TB_Shared", "TB");
                }
                else if (ul_FileSizeInBytes < 1152921504606846976)
                {
                    dblFileSize = (ul_FileSizeInBytes / 1125899906842624.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_PB_Shared", "PB");
                }
                else
                {
                    // Anything from 1024^6 up is shown in EB. A ulong tops out near 16 EB, so no
                    // further unit is needed.
                    dblFileSize = (ul_FileSizeInBytes / 1152921504606846976.00);
                    strFileSize = " " + Localization.GetString("ALResource", TenantName, "FileSize_EB_Shared", "EB");
                }

                // The fraction is cut, not rounded, to at most two digits. "1.4305..." becomes
                // "1.43", while "1.5" has fewer than two digits after the separator and stays as
                // it is. The separator is taken from the UI culture.
                returnFileSize = dblFileSize.ToString();
                strDecimalSeparator = Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator;
                if ((returnFileSize.IndexOf(strDecimalSeparator) != -1) && (returnFileSize.Length - returnFileSize.IndexOf(strDecimalSeparator) >= 3))
                {
                    returnFileSize = returnFileSize.Substring(0, returnFileSize.IndexOf(strDecimalSeparator) + 3);
                }
            }
            catch (Exception ex)
            {
                return "-";
            }

            // The trimmed number goes through objLocal.FormatFloatField with customculture_Object
            // before the unit, which already starts with a space, is appended.
            return objLocal.FormatFloatField(returnFileSize, customculture_Object) + strFileSize;
        }

        /// <summary>
        /// Created as part of the fix for the issue 303.
        /// Displays the Download time in appropriate format given the time in seconds
        /// </summary>
        /// <param name="DownloadTime">The downloadtime in secoonds</param>
        /// <returns>The appropriate downloading time</returns>
        public string GetFormattedDownloadedTime(long DownloadTime)
        {
            TimeSpan timeSpn;
            StringBuilder strDownloadTime = null;
            // The seconds are converted to ticks so TimeSpan can split them into minutes and
            // seconds. Each part that is zero is left out, so 3605 seconds gives the hour and
            // second parts but no minute part.
            timeSpn = new TimeSpan(TimeSpan.TicksPerSecond * DownloadTime);
            strDownloadTime = new StringBuilder(100);
            // Whole days are counted in the hours. For example, 90061 seconds gives 25 hours,
            // 1 minute and 1 second.
            if ((long)timeSpn.TotalHours > 0)
            {
                // The hour and minute parts end with a space. A duration of exactly 3600 seconds
                // therefore gives "1" plus the hour label and a trailing space.
                strDownloadTime.AppendFormat("{0}{1} ", (long)timeSpn.TotalHours, Localization.GetString("ALResource", TenantName, "Hours_Shared"));
            }
            if (timeSpn.Minutes > 0)
            {
                strDownloadTime.AppendFormat("{0}{1} ", timeSpn.Minutes, Localization.GetString("ALResource", TenantName, "Minutes_Shared"));
            }
            if (timeSpn.Seconds > 0)
            {
                strDownloadTime.AppendFormat("{0}{1}", timeSpn.Seconds, Localization.GetString("ALResource", TenantName, "Seconds_Shared"));
            }
            // Zero seconds would otherwise give an empty string, so it is shown as "0" with the
            // seconds label. A negative value under one minute, such as -30, fails every test
            // above and this one too, and returns "".
            if ((long)timeSpn.TotalHours == 0 && timeSpn.Minutes == 0 && timeSpn.Seconds == 0)
            {
                strDownloadTime.AppendFormat("{0}{1}", timeSpn.Seconds, Localization.GetString("ALResource", TenantName, "Seconds_Shared"));
            }
            return strDownloadTime.ToString();
        }

        public void CreateUserWorkArea()
        {
            Welbeza.WebServices.ALDAMWS.ALDAMWS DAMWebObject = null;

            try
            {
                // The method returns nothing, so the outcome is visible only through ErrorXML.
                // When no URL is found, ErrorXML keeps whatever value it had before the call.
                DAMWebObject = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                DAMWebObject.ALServiceHeaderValue = GetRequestHeader();
                WebServiceUrl = base.GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceUrl))
                {
                    DAMWebObject.Url = WebServiceUrl;
                    // When the URL is empty nothing is called. An exception is returned in
                    // ErrorXML like the service's own errors.
                    ErrorXML = DAMWebObject.CreateUserWorkArea();
                }
            }
            catch (Exception e)
            {
                // An exception thrown while building the proxy or calling the service is also
                // turned into error XML and stored in ErrorXML.
                ErrorXML = ALSolutionCommon.PrepareErrorXML(e.Message);
            }
        }

        /// <summary>
        /// This function prepares 3 different types of string containing comma separated ObjectIds
        /// (sections, collections and digital assets) for the requested page.
        /// </summary>
        /// <param name="InputDocument"></param>
        /// <param name="PageSize"></param>
        /// <param name="CurrentPage"></param>
        /// <param name="strSectionIDList"></param>
        /// <param name="strCollectionIDList"></param>
        /// <param name="strDigitalAssetIDList"></param>
        private void GetSeparatedIDList(System.Xml.XmlDocument InputDocument, int PageSize, int CurrentPage, ref System.Text.StringBuilder strSectionIDList, ref System.Text.StringBuilder strCollectionIDList, ref System.Text.StringBuilder strDigitalAssetIDList)
        {
            int iInitPage = 0;
            int StartCount = 0;
            int AllItemsCount = 0;
            int TotalItems = 0;
            System.Xml.XmlNodeList IDCollectionList = null;
            System.Xml.XmlNodeList CollIDCollectionList = null;
            System.Xml.XmlNodeList AssetIDCollectionList = null;


            // The screen mode decides where the three ID lists sit in the input. Search-style
            // modes read under SEARCHOUTPUTXML, the recycle bin reads under RECYCLEBINCOLLECTION,
            // and the workspace search reads one level deeper. Any other mode takes every
            // SECTIONID, COLLECTIONID and DIGITALASSETID element at any depth.
            switch (_ScreenMode)
            {
                case (AssetList_ScreenMode.Normal):
                case (AssetList_ScreenMode.Search):
                case (AssetList_ScreenMode.Checkedout):
                case (AssetList_ScreenMode.MyJob):
                case (AssetList_ScreenMode.CBHome):
                case (AssetList_ScreenMode.CBMyWorkspace):
                case (AssetList_ScreenMode.CBOthersWorkspace):
                    IDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/SECTIONCOLLECTION/SECTION/SECTIONID");
                    CollIDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/COLLECTIONCOLLECTION/COLLECTION/COLLECTIONID");
                    AssetIDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID");
                    break;
                case AssetList_ScreenMode.Recyclebin:
                    IDCollectionList = InputDocument.SelectNodes("/RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_SECTION/SECTION/SECTIONID");
                    CollIDCollectionList = InputDocument.SelectNodes("/RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_COLLECTION/COLLECTION/COLLECTIONID");
                    AssetIDCollectionList = InputDocument.SelectNodes("/RECYCLEBINCOLLECTION/RECYCLEBIN/RECYCLEBIN_DIGITALASSET/DIGITALASSET/DIGITALASSETID");
                    break;

                case AssetList_ScreenMode.SearchWorkspace:
                    IDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/SEARCHCOLLECTION/SECTIONCOLLECTION/SECTION/SECTIONID");
                    CollIDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/SEARCHCOLLECTION/COLLECTIONCOLLECTION/COLLECTION/COLLECTIONID");
                    AssetIDCollectionList = InputDocument.SelectNodes("/SEARCHOUTPUTXML/SEARCHCOLLECTION/DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSETID");
                    break;

                default:
                    IDCollectionList = InputDocument.SelectNodes("//SECTIONID");
                    CollIDCollectionList = InputDocument.SelectNodes("//COLLECTIONID");
                    AssetIDCollectionList = InputDocument.SelectNodes("//DIGITALASSETID");
                    break;

            }

            // Items are paged as one list in a fixed order: the IDCollectionList nodes first, then
            // CollIDCollectionList, then AssetIDCollectionList. iInitPage is the 1-based position
            // of the first item on the requested page. Example: PageSize 10 and CurrentPage 2 give
            // position 11.
            iInitPage = PageSize * (CurrentPage - 1) + 1;        // current page the first paing page index
            // AllItemsCount is the length of the combined list. The third range test uses it to
            // skip pages that start beyond the last item, so such a page fills no list.
            AllItemsCount = IDCollectionList.Count + CollIDCollectionList.Count + AssetIDCollectionList.Count;
            if (iInitPage <= IDCollectionList.Count)
            {
                StartCount = iInitPage - 1;
                // A page number of 0 or below makes iInitPage zero or negative, so this clamp
                // starts from the first item. With an empty first list, iInitPage then moves to 1
                // and paging continues normally, making such pages behave like page 1.
                if (StartCount < 0)
                {
                    StartCount = 0;
                }
                // TotalItems starts at 0 and is shared by all three GetIDListValue calls. It
                // counts the items already placed on the page, so each later list adds only what
                // is still missing.
                GetIDListValue(ref IDCollectionList, StartCount, PageSize, ref TotalItems, out strSectionIDList);
                // When the first list fills the page, iInitPage stays inside that list's range and
                // the two later tests fail. When it does not, iInitPage jumps to the first
                // position of the next list.
                if (TotalItems < PageSize)
                {
                    iInitPage = IDCollectionList.Count + 1;
                }
            }
            // Example: 4 IDCollectionList items, 8 CollIDCollectionList items, PageSize 10, page
            // 2. Position 11 falls here, so StartCount is 6 and two items are taken. The start
            // then moves to 13 for the last list.
            if ((iInitPage > IDCollectionList.Count) && (iInitPage <= CollIDCollectionList.Count + IDCollectionList.Count))
            {
                StartCount = iInitPage - IDCollectionList.Count - 1;
                if (StartCount < 0)
                {
                    StartCount = 0;
                }
                // In the example above, the start index 6 and the shared count make this call take
                // the items at indexes 6 and 7. It then stops when the collection list ends.
                GetIDListValue(ref CollIDCollectionList, StartCount, PageSize, ref TotalItems, out strCollectionIDList);
                if (TotalItems < PageSize)
                {
                    iInitPage = IDCollectionList.Count + CollIDCollectionList.Count + 1;
                }
            }
            // Continuing the example, the assets start at index 13 - 12 - 1 = 0. GetIDListValue
            // adds up to 8 assets, because TotalItems is already 2 and stops the page at 10.
            if ((iInitPage > CollIDCollectionList.Count + IDCollectionList.Count) && (iInitPage <= AllItemsCount))
            {
                StartCount = iInitPage - (CollIDCollectionList.Count + IDCollectionList.Count) - 1;
                if (StartCount < 0)
                {
                    StartCount = 0;
                }

                // Only the builders of ranges actually entered are replaced through out. The
                // builders of the other lists are left as the caller passed them.
                GetIDListValue(ref AssetIDCollectionList, StartCount, PageSize, ref TotalItems, out strDigitalAssetIDList);
            }
        }

        //This function prepares comma separated string containing ObjectIds for a specific range between StartCount
        //and PageSize.
        private void GetIDListValue(ref System.Xml.XmlNodeList IDCollectionList, int StartCount, int PageSize, ref int TotalItems, out System.Text.StringBuilder IDCollection)
        {
            string strSeparator = null;
            // A fresh builder is always assigned, so any earlier content in the caller's builder
            // is discarded.
            IDCollection = new StringBuilder();
            // Reading starts at StartCount and ends at the list's end or when the shared count
            // reaches PageSize, whichever comes first. If TotalItems starts at zero, a PageSize of
            // zero or less never meets the break, so the rest of the list is taken.
            for (int iIndex = StartCount; iIndex < IDCollectionList.Count; iIndex++)
            {
                System.Xml.XmlNode DataNode = IDCollectionList[iIndex];
                // The separator is null for the first ID, and string formatting turns a null into
                // an empty string. Texts "31" and "32" therefore build "31,32" with no leading
                // comma.
                IDCollection.AppendFormat("{0}{1}", strSeparator, DataNode.InnerText);
                strSeparator = ",";
                TotalItems = TotalItems + 1;
                if (TotalItems == PageSize)
                {
                    break;
                }
            }
        }

        #endregion
    }
}
