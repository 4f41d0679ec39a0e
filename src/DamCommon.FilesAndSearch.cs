/*
 * Resolves DAM asset files to downloadable HTTP URLs, runs searches against the search and DAM web
 * services, and offers small helpers for dates, image scaling, file sizes and saved screen-state
 * files. File retrieval is a two-step chain: a FileFacade call fills in file metadata such as PATH
 * and ONMEDIASERVER, then a FileTransfer call copies the file into the tenant download folder
 * under the name OBJECTID plus extension, and the tenant's HTTP download path plus that encoded
 * name is returned. GetDigitalAssetRenditonFile feeds that chain by searching for an asset's
 * current rendition, and falls back to a default thumbnail chosen by file format when no file is
 * attached. Results and failures travel through shared members of the partial class: chiefly
 * ErrorXML, which most methods reset or overwrite and then return, and also OutputXml,
 * ObjSearchService, IsDefaultFileUsed and UseCachedFile.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Web;


using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Solutions.DataAccess.CommonDataAccess;
using Welbeza.WebServices.ALWS;
using Welbeza.Widgets.AssetList.ServerControl;
using Welbeza.Widgets.WidgetCommon;


namespace Welbeza.Solutions.Facade.DAMFacade
{
    public partial class DamCommon : DamFacadeBase
    {
        /// <summary>
        /// Get actual physical filename with extension
        /// </summary>
        /// <param name="FileSystemNode"></param>
        /// <returns></returns>
        public string GetFile(XmlNode FileSystemNode)
        {
            // Returns the HTTP URL of the downloaded file, or an empty string on any failure, with
            // the reason left in ErrorXML; when FileSystemNode is null, ErrorXML is not touched.
            // The node's first child must be an element, and that child is marked
            // FileRequired='YES' in place, so the caller's node is changed.
            string str_OutputXml = null;
            XmlNode targetPathNode = null;
            XmlNode xmlNode_ObjectId = null;
            FileTransfer objFileTransfer = null;
            string fileSourcePath = null;
            bool isOnMediaServer = false;

            try
            {
                if (FileSystemNode != null)
                {
                    ErrorXML = null;
                    // A fresh FileFacade is stored in the ObjFileFacade member on each call, bound
                    // to this session, user, tenant and language.
                    ObjFileFacade = new FileFacade(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);

                    ((XmlElement)FileSystemNode.FirstChild).SetAttribute("FileRequired", "YES");

                    
                    // The first OBJECTID found anywhere below the node is copied onto the node
                    // itself as an ObjectID attribute, so the request carries the id both as an
                    // attribute and as an element. Without an OBJECTID, the attribute is simply
                    // not set.
                    xmlNode_ObjectId = FileSystemNode.SelectSingleNode("descendant::OBJECTID");
                    if( xmlNode_ObjectId!=null )
                        ((XmlElement)FileSystemNode).SetAttribute("ObjectID",xmlNode_ObjectId.InnerText);
                    

                    // FileFacade.GetFile takes the serialized node and replaces the string with
                    // its reply XML. A non-empty ErrorXML ends the method with an empty string.
                    str_OutputXml = FileSystemNode.OuterXml;
                    ErrorXML = ObjFileFacade.GetFile(ref str_OutputXml);

                    if (ErrorXML != null && ErrorXML != "")
                        return "";
                    
                    // The reply is reparsed so that the FILESYSTEM node and its first child used
                    // below come from the facade's reply, not from the input node. If the reply
                    // has no FILESYSTEM element, the following lines throw, and the catch turns
                    // that into error XML.
                    XmlDocument outputDocument = new XmlDocument();
                    outputDocument.LoadXml(str_OutputXml);


                    //Get the Actual File Name from the file path 
                    FileSystemNode = outputDocument.SelectSingleNode("//FILESYSTEM");

                    // A SOURCEPATH element holding a copy of PATH is appended to the file element,
                    // so the transfer request carries the source location under that name.
                    targetPathNode = FileSystemNode.OwnerDocument.CreateElement("SOURCEPATH");
                    targetPathNode.InnerText = FileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;
                    FileSystemNode.FirstChild.AppendChild(targetPathNode);

                    // The tenant's download folder is where FileTransfer writes the copy.
                    fileSourcePath = ALSolutionCommon.GetDownloadFilePath(base.TenantName); 

                    objFileTransfer = new FileTransfer(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                    objFileTransfer.GetFilePath = fileSourcePath;
                    // OutputXml here is the class member, not a local, so the transfer request and
                    // its reply remain on the object after the call.
                    OutputXml = FileSystemNode.OuterXml;
                    ErrorXML = null;

                    // The local file is named from OBJECTID and the extension GetFileExtension
                    // takes from NAME, joined by a dot; for example, OBJECTID 1001 with extension
                    // pdf yields 1001.pdf.
                    objFileTransfer.DownloadFileName = FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText);

                   
                    //Code To Check for MediaServer Files For Streamlined Login
                    if (FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER") != null)
                    {
                        // ONMEDIASERVER must read True or False in any letter case; other text
                        // makes Boolean.Parse throw, and the catch reports that as error XML. When
                        // the element is missing, the file is treated as not on the media server.
                        isOnMediaServer = Boolean.Parse(FileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER").InnerText);
                    }
                   
                    
                    objFileTransfer.UseMediaServer = isOnMediaServer;
                    // Only a null ErrorXML counts as success here. The returned URL is the
                    // tenant's HTTP download path, a slash, and the URL-encoded form of the same
                    // name the transfer was given.
                    ErrorXML = objFileTransfer.GetFile(ref OutputXml);

                    if (ErrorXML == null)
                        return ALSolutionCommon.GetHTTPDownloadFilePath(base.TenantName) + "/" + HttpUtility.UrlEncode(FileSystemNode.FirstChild.SelectSingleNode("OBJECTID").InnerText + "." + GetFileExtension(FileSystemNode.FirstChild.SelectSingleNode("NAME").InnerText));
                }
            }
            catch (Exception e)
            {
                // Any exception, including a missing PATH, OBJECTID or NAME element, is wrapped by
                // PrepareErrorXML and reported through ErrorXML.
                ErrorXML = ALSolutionCommon.PrepareErrorXML(e.Message);
                return "";
            }
            // Reached when FileSystemNode is null or when the transfer returned error XML.
            return "";
        }
        
        /// <summary>
        /// Runs a hierarchical search built from InputDocument and the optional configuration. On
        /// success it replaces OutputDocument with the restructured result. Returns ErrorXML, which
        /// is assigned on every path that does not throw.
        /// </summary>
        public string GetDAMContentsEx(System.Xml.XmlDocument InputDocument, System.Xml.XmlDocument ConfigurationXML, ref System.Xml.XmlDocument OutputDocument)
        {
            System.Text.StringBuilder sb_SearchXML = null;
            Welbeza.WebServices.ALSearchWS.Search ObjSearchService = null;
            string OutPutXml = null;
            System.Text.StringBuilder sb_OutputDocument = new System.Text.StringBuilder();
            System.Xml.XPath.XPathNavigator xpNav_ConfigurationXML = null;

            if (ConfigurationXML != null)
            {
                // A null ConfigurationXML leaves the navigator null, and that null is passed to
                // PrepareNSearchXML and PrepareResultXmlStructure as is.
                xpNav_ConfigurationXML = ConfigurationXML.CreateNavigator();
            }
            
            // The request wraps the session info node and the search XML produced from
            // InputDocument in a SEARCHCOLLECTION root. InputDocument is passed by reference, so
            // PrepareNSearchXML can replace it for the caller.
            sb_SearchXML = new System.Text.StringBuilder();
            sb_SearchXML.Append("<SEARCHCOLLECTION>");
            sb_SearchXML.Append(GetSessionInfoNode());
            sb_SearchXML.Append(PrepareNSearchXML(null, null, null, ref InputDocument, xpNav_ConfigurationXML));
            sb_SearchXML.Append("</SEARCHCOLLECTION>");

            // WebServiceUrl is a class member here, so the resolved address stays on the object.
            WebServiceUrl = GetWebServiceURL("ALSearchWS");
            
            if ( string.IsNullOrEmpty(WebServiceUrl)==false ) 
            {
                
                ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
                ObjSearchService.Url = WebServiceUrl;
                ErrorXML = ObjSearchService.GetHierarchialDataEx(sb_SearchXML.ToString(), ref OutPutXml);

                // OutputDocument is replaced only when the service reports no error and returns a
                // non-empty reply; otherwise the caller's document is left as it was.
                if (String.IsNullOrEmpty(ErrorXML) && !String.IsNullOrEmpty(OutPutXml))
                {
                    OutputDocument = new XmlDocument();
                    OutputDocument.LoadXml(OutPutXml);

                    //code for the Thumbnail 
                    GetThumbnailAndUpdateSearchResults(ref OutputDocument);


                    // Thumbnail URLs are added to the raw reply first. PrepareResultXmlStructure
                    // then rebuilds the reply as text, which is parsed into a new document so the
                    // caller receives the restructured form.
                    sb_OutputDocument = PrepareResultXmlStructure(ref OutputDocument, xpNav_ConfigurationXML);

                    OutputDocument = new XmlDocument();
                    OutputDocument.LoadXml(sb_OutputDocument.ToString());
                }
            }
            else
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebService not Found.");
            }
            return ErrorXML;
        }

        /// <summary>
        /// Loads the saved state file for a screen mode from the session's temp folder and returns
        /// its XML through OutputDocument, or an empty string when the file does not exist. Modes
        /// outside the switch leave OutputDocument unchanged.
        /// </summary>
        public void GetStateXml(string ParentID, AssetList_Layout Layout, AssetList_ScreenMode ScreenMode, ref string OutputDocument)
        {
            string FilePath = "";
            XmlDocument xmlDoc_State = new XmlDocument();

            // Cart, collection and section files are keyed by ParentID; for example, ParentID 42
            // in Cart mode reads 42_Cart_ContentsList.xml in the session temp folder. The other
            // modes use one fixed file name per session.
            switch (ScreenMode)
            {
                case AssetList_ScreenMode.Cart:
                    // The keyed modes make sure the session temp folder exists before building the
                    // path; the fixed-name modes do not create it.
                    if (!System.IO.Directory.Exists(ALSolutionCommon.GetTempPath(base.SessionID)))
                    {
                        System.IO.Directory.CreateDirectory(ALSolutionCommon.GetTempPath(base.SessionID));
                    }
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\" + ParentID + "_Cart_ContentsList.xml";
                    break;
                case AssetList_ScreenMode.CollectionDetail:
                    if (!System.IO.Directory.Exists(ALSolutionCommon.GetTempPath(base.SessionID)))
                    {
                        System.IO.Directory.CreateDirectory(ALSolutionCommon.GetTempPath(base.SessionID));
                    }
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\" + ParentID + "_Collection_AssetList.xml";
                    break;
                case AssetList_ScreenMode.SectionDetail:
                    if (!System.IO.Directory.Exists(ALSolutionCommon.GetTempPath(base.SessionID)))
                    {
                        // CreateDirectory also creates any missing parent folders, so creating the
                        // ParentID subfolder brings the session temp folder into existence as
                        // well.
                        System.IO.Directory.CreateDirectory(ALSolutionCommon.GetTempPath(base.SessionID) + "\\" + ParentID);
                    }
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\" + ParentID + "_Section_ContentList.xml";
                    break;
                case AssetList_ScreenMode.Email:
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\Email_AssetList.xml";
                    break;
                case AssetList_ScreenMode.SearchResult:
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\SearchResult_AssetList.xml";
                    break;
                case AssetList_ScreenMode.Revive:
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\Revive_AssetList.xml";
                    break;
                case AssetList_ScreenMode.CheckoutDetail:
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\CheckOut_AssetList.xml";
                    break;
                case AssetList_ScreenMode.RecycleBin:
                    FilePath = ALSolutionCommon.GetTempPath(base.SessionID) + "\\RecycleBin_DamContents.xml";
                    break;
                default:
                    FilePath = "";
                    break;
            }

            if (FilePath != "")
            {
                // The file is parsed and reserialized rather than read as raw text, so a malformed
                // state file throws an XmlException to the caller.
                if (System.IO.File.Exists(FilePath))
                {
                    xmlDoc_State = new XmlDocument();
                    xmlDoc_State.Load(FilePath);

                    OutputDocument = xmlDoc_State.OuterXml;
                }
                else
                {
                    OutputDocument = "";
                }
            }
        }

        /// <summary>
        /// Splits a date into DAY, MONTH and YEAR elements written to OutPut, and returns ErrorXML,
        /// which is null on success. An empty Input leaves OutPut unchanged and returns null.
        /// </summary>
        public string ConvertDateTimeInOMFormat(string Input, string Format, ref string OutPut)
        {
            ErrorXML = null;

            string day = null;
            string month = null;
            string year = null;

            string[] stringArray = null;
            System.Text.StringBuilder OutputDoc = null;

            try
            {
                if( !string.IsNullOrEmpty(Input) )
                {
                    // Format is compared trimmed and upper-cased, so a null Format throws here and
                    // its message lands in ErrorXML.
                    switch (Format.Trim().ToUpper())
                    {
                        // Example: "07 May 2007" splits on spaces into 07, May and 2007, giving
                        // <DAY>07</DAY><MONTH>5</MONTH><YEAR>2007</YEAR>, so the day keeps its
                        // leading zero. Fewer than three parts raise IndexOutOfRangeException, and
                        // an unknown month name gives MONTH 0.
                        case "DD MMMM YYYY": //like 07 May 2007
                            GetSplitValue(Input, ref stringArray, " "); ;
                            day = stringArray[0];
                            month = GetMonthNumber(stringArray[1]).ToString();
                            year = stringArray[2];
                            break;
                        // Every other format is parsed with DateTime.TryParse under the current
                        // culture, so 12/23/2006 reads as 23 December 2006 only in a month-first
                        // culture. The numbers carry no leading zero, and a failed parse leaves
                        // all three elements empty.
                        default: //It is like 12/23/2006
                            DateTime DTime;
                            if( DateTime.TryParse(Input,out DTime) )
                            {
                                day = DTime.Day.ToString();
                                month = DTime.Month.ToString();
                                year = DTime.Year.ToString();
                            }
                            break;
                    }
                    OutputDoc = new System.Text.StringBuilder();
                    OutputDoc.AppendFormat("<DAY>{0}</DAY>" , day);
                    OutputDoc.AppendFormat("<MONTH>{0}</MONTH>" , month);
                    OutputDoc.AppendFormat("<YEAR>{0}</YEAR>" , year); 
                    OutPut = OutputDoc.ToString();
                }
            }
            catch(Exception e)
            {
                // ErrorXML receives the bare exception message, not PrepareErrorXML output as
                // elsewhere in this class.
                ErrorXML=e.Message;
            }

            return ErrorXML;
        }

        /// <summary>
        /// Every character of delimeter is a separate split point, so ", " splits on both the comma
        /// and the space. When Input or delimeter is null or empty, Output keeps whatever it held
        /// before.
        /// </summary>
        public void GetSplitValue(string Input, ref string[] Output, string delimeter)
        {
            char[] charArr_SplitChars = null;

            if( !string.IsNullOrEmpty(Input) && !string.IsNullOrEmpty(delimeter))
            {
                charArr_SplitChars = delimeter.ToCharArray();
                Output = Input.Split(charArr_SplitChars);
            }
        }

        /// <summary>
        /// Maps a full English month name, ignoring case and surrounding spaces, to 1 through 12.
        /// Abbreviations such as Jan, null, empty strings and unknown names all give 0.
        /// </summary>
        public int GetMonthNumber(string MonthName)
        {
            if (!string.IsNullOrEmpty(MonthName) )
            {
                switch (MonthName.Trim().ToUpper())
                {
                    case "JANUARY":
                        return 1;
                    case "FEBRUARY":
                        return 2;
                    case "MARCH":
                        return 3;
                    case "APRIL":
                        return 4;
                    case "MAY":
                        return 5;
                    case "JUNE":
                        return 6;
                    case "JULY":
                        return 7;
                    case "AUGUST":
                        return 8;
                    case "SEPTEMBER":
                        return 9;
                    case "OCTOBER":
                        return 10;
                    case "NOVEMBER":
                        return 11;
                    case "DECEMBER":
                        return 12;
                }
            }
            return 0;
        }

        /// <summary>
        /// Loads the configuration file at ConfigurationPath, picks the Configuration element whose
        /// ID attribute equals ConfigurationID, fills in its id filters and runs DoSearch, with the
        /// reply returned in OutputXml. Returns null on success and error XML otherwise; exceptions
        /// are caught and wrapped.
        /// </summary>
        public string ExecuteSearchForConfiguration(string SectionID, string DigitalAssetID, string ContentRevisionID, string AssetRenditionID, string ConfigurationID, string ConfigurationPath, ref string OutputXml)
        {
            // This WebServiceUrl is a local and hides the class member of the same name.
            String WebServiceUrl=null;
            
            System.Text.StringBuilder stringbuilder_SearchXml = null;
            ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
            ObjALSolutionCommon = new ALSolutionCommon();

            //Load the Configuration file
            XmlDocument xmldoc_DamConfig = new XmlDocument();
            XmlDocument SearchInputXmlDocument = new XmlDocument();
            XmlNode xmlNode_FilterValueList = null;

            Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration ObjSearchConfigFacade = new Welbeza.Solutions.Facade.CommonFacade.SearchConfiguration(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);

            try
            {
                WebServiceUrl = GetWebServiceURL("ALSearchWS");

                if( !string.IsNullOrEmpty(WebServiceUrl) )
                {
                    ObjSearchService.Url = WebServiceUrl;
                
                    // The configuration is edited only in this in-memory copy; the file on disk is
                    // not written back.
                    xmldoc_DamConfig.Load(ConfigurationPath);

                    //Get the Configuration with the given configuration ID
                    XmlNode xmlNode_Configuration = xmldoc_DamConfig.SelectSingleNode("//Configuration[@ID='" + ConfigurationID + "']");

                    if (xmlNode_Configuration != null)
                    {
                        //Assign the SectionID on the fly
                        if( ! string.IsNullOrEmpty(SectionID) )
                        {
                            // Each non-empty id replaces the text of the first FilterValue under
                            // the matching Filter, wrapped in parentheses, so SectionID 7 becomes
                            // (7). A configuration without that filter is left as it is, and empty
                            // ids keep the configured value.
                            xmlNode_FilterValueList = xmlNode_Configuration.SelectSingleNode("descendant::Filter[@Name='SECTIONID']/FilterValueList/FilterValue");
                            if( xmlNode_FilterValueList != null )
                                xmlNode_FilterValueList.InnerText = "(" + SectionID + ")";
                        }

                        if( ! string.IsNullOrEmpty(DigitalAssetID) )
                        {
                            xmlNode_FilterValueList = xmlNode_Configuration.SelectSingleNode("descendant::Filter[@Name='DIGITALASSETID']/FilterValueList/FilterValue");
                            if( xmlNode_FilterValueList != null )
                                xmlNode_FilterValueList.InnerText = "(" + DigitalAssetID + ")";
                        }


                        if( ! string.IsNullOrEmpty(ContentRevisionID) )
                        {
                            xmlNode_FilterValueList = xmlNode_Configuration.SelectSingleNode("descendant::Filter[@Name='CONTENTREVISIONID']/FilterValueList/FilterValue");
                            if( xmlNode_FilterValueList != null )
                                xmlNode_FilterValueList.InnerText = "(" + ContentRevisionID + ")";
                        }

                        if( ! string.IsNullOrEmpty(AssetRenditionID) )
                        {
                            xmlNode_FilterValueList = xmlNode_Configuration.SelectSingleNode("descendant::Filter[@Name='ASSETRENDITIONID']/FilterValueList/FilterValue");
                            if( xmlNode_FilterValueList != null )
                                xmlNode_FilterValueList.InnerText = "(" + AssetRenditionID + ")";
                        }

                        //Prepare Inputxml with the given Configuration
                        ObjSearchConfigFacade.PrepareSearchInputXml(xmlNode_Configuration, null, SearchInputXmlDocument);    
        
                        // OutputXml is reset to an empty string before the search fills it.
                        OutputXml="";
                
                        stringbuilder_SearchXml = new System.Text.StringBuilder();

                        stringbuilder_SearchXml.Append(SearchInputXmlDocument.OuterXml);

                         
                        // A non-null reply from DoSearch is returned at once; a null reply falls
                        // through to the final return of that same null ErrorXML.
                        ErrorXML = ObjSearchService.DoSearch(stringbuilder_SearchXml.ToString(),ref OutputXml);

                        if (ErrorXML != null)
                            return ErrorXML;
                        
                    }
                    else
                    {
                        ErrorXML = ALSolutionCommon.PrepareErrorXML("Search Configuration node not found.");
                    }
                }
                else
                {
                    ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebService not Found.");
                }
            }
            catch (Exception e)
            {
                // Failures such as a missing or malformed configuration file surface here as
                // wrapped error XML.
                return ALSolutionCommon.PrepareErrorXML(e.Message);
            } 
            
            return ErrorXML ;
        }

        /// <summary>
        /// Fits an image inside a box while keeping its proportions, writing the display size to
        /// DispHt and DispWdth. Images strictly smaller than the box in both dimensions keep their
        /// own size.
        /// </summary>
        public static void GetAspectRatio(long MaxHt,long MaxWdth,long ImgHt,long ImgWdth,
            ref long DispHt,
            ref long DispWdth)
        {
            if (ImgHt < MaxHt && ImgWdth < MaxWdth) 
            {
                DispHt = ImgHt;
                DispWdth = ImgWdth;
                return;	
            }
           
            // When the image is not strictly smaller and either dimension is zero, DispHt and
            // DispWdth keep the values the caller passed in.
            if (ImgHt != 0 && ImgWdth != 0)//check for zero 
            {
                double ImgTall,ImgWide;

                // Each factor is how far that side would have to scale to fill the box, and the
                // smaller factor is taken so both sides fit. Example: a box 100 high and 200 wide
                // with an image 400 high and 200 wide gives factors 0.25 and 1.0, so the result is
                // 100 by 50.
                ImgTall =((double)MaxHt) / ((double)ImgHt);
                
                ImgWide = ((double)MaxWdth) / ((double)ImgWdth);

                double ImgRatio;
                ImgRatio = ImgWide<ImgTall?ImgWide:ImgTall;
                
            
                if (ImgRatio > 1)
                {
                    DispHt = ImgHt;
                    DispWdth = ImgWdth;
                }
                
                else
                {
                    
                    // The products are truncated toward zero, so scaled sides are rounded down. A
                    // side exactly at the limit gives ratio 1 and keeps the image size, as with a
                    // 100 by 50 image in a 100 by 200 box.
                    DispHt = (int)(ImgRatio * ImgHt);
                    DispWdth = (int)(ImgRatio * ImgWdth);

                }
            }

        }
        
        /// <summary>
        /// Passes the search input and configuration straight to the DAM web service's
        /// ExecuteSearch, together with the request header and the configured timeout, and returns
        /// its error XML. The reply arrives in str_SearchOutputXML.
        /// </summary>
        public string ExecuteSearch(string str_SearchInputXML,  string str_SearchConfiguration, ref string str_SearchOutputXML)
        {
            String ConfigurationWebServiceUrl=null; 
            ObjALSolutionCommon = new ALSolutionCommon();

            ConfigurationWebServiceUrl = GetWebServiceURL("ALDAMWS"); 
            if(String.IsNullOrEmpty(ConfigurationWebServiceUrl)==false) 
            {
                ObjDamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamService.Url = ConfigurationWebServiceUrl;
                ObjDamService.ALServiceHeaderValue = GetRequestHeader() ;
            
                // The timeout comes from the base class setting rather than the proxy's default.
                ObjDamService.Timeout = base.GetWebServiceTimeout();
                ErrorXML = ObjDamService.ExecuteSearch(str_SearchInputXML,str_SearchConfiguration, ref str_SearchOutputXML);

                return ErrorXML;
            }
            else
            {
                ErrorXML = ALSolutionCommon.PrepareErrorXML("SearchWebService not Found.");    
                return ErrorXML;
            }
        }

        /// <summary>
        /// Returns the size in bytes from the media server's MTOM service when IsFileOnMediaServer
        /// is set, and otherwise from the local file system. Returns 0 when the local file is
        /// missing or when no media server service address is configured.
        /// </summary>
        public long GetFileSize(string FilePath, bool IsFileOnMediaServer)
        {
            Welbeza.WebServices.ALMTOMWS.ALMTOMService objALMTomService = null;
            string ALMTomWebServiceUrl = null;
            System.IO.FileInfo File; 

            if (IsFileOnMediaServer)
            {
                ALMTomWebServiceUrl = GetWebServiceURL("ALMEDIASERVERMTOMWS");
                if (String.IsNullOrEmpty(ALMTomWebServiceUrl) == false)
                {
                    objALMTomService = new Welbeza.WebServices.ALMTOMWS.ALMTOMService();
                    objALMTomService.Url = ALMTomWebServiceUrl;
 
                    return objALMTomService.GetFileSize(FilePath);
                }
            }
            else
            {
                File = new System.IO.FileInfo(FilePath);
                if (File.Exists) 
                {
                    return File.Length;
                }
            }

            return 0;
        }

        /// <summary>
        /// Get HTTP URL of the thumbnail file if it exists in the download path
        /// </summary>
        /// <param name="AssetRenditionNode"></param>
        /// <param name="DownloadPath"></param>
        /// <param name="DownloadHttpPath"></param>
        public string GetThumbnailURL(XmlNode AssetRenditionNode, string DownloadPath, string DownloadHttpPath)
        {
            // Builds OBJECTID.extension from the rendition's FILESYSTEM/FILE element and returns
            // DownloadHttpPath followed by that name, but only when the file already exists under
            // DownloadPath. Otherwise it returns an empty string; nothing is downloaded here.
            string fileName = null;
            string fileObjectID = null;
            XmlNode actualFile = null;
            System.Text.StringBuilder strbldr_OutputXml = null ;
            System.Text.StringBuilder strbldr_FileName = null ;
            System.Text.StringBuilder strbldr_MessageString = null;

            strbldr_OutputXml = new System.Text.StringBuilder(50);
            strbldr_FileName = new System.Text.StringBuilder(50);
            strbldr_MessageString = new System.Text.StringBuilder(50); 

            if (AssetRenditionNode != null)
            {
                actualFile = AssetRenditionNode.SelectSingleNode("FILESYSTEM/FILE");

                if (actualFile != null)
                {
                    // A FILE element without OBJECTID or NAME throws a NullReferenceException to
                    // the caller.
                    fileObjectID = actualFile.SelectSingleNode("OBJECTID").InnerText;
                    fileName = actualFile.SelectSingleNode("NAME").InnerText;

                    //Prepare File Name
                    strbldr_FileName.AppendFormat("{0}.{1}", fileObjectID,GetFileExtension(fileName));

                    //Prepare Message String
                    strbldr_MessageString.AppendFormat("{0}{1}", DownloadPath, strbldr_FileName.ToString());

                    // DownloadPath is joined to the name with no separator, so it must already end
                    // with one; the same holds for DownloadHttpPath below.
                    if (System.IO.File.Exists(strbldr_MessageString.ToString()))
                    {

                        //Prepare Message String with download http path
                        string ThumbFileName = System.Web.HttpUtility.UrlEncode(strbldr_FileName.ToString());
                        // UrlEncode writes spaces as plus signs, and this turns them back into
                        // spaces. A literal plus in the name was encoded as %2b and is not
                        // affected.
                        ThumbFileName = ThumbFileName.Replace("+", " ");
                        strbldr_OutputXml.AppendFormat("{0}{1}", DownloadHttpPath, ThumbFileName);

                    }
                }
            }

            return strbldr_OutputXml.ToString();

        }

        /// <summary>
        /// Called by DAM , Will Get Thumbnail Path from MessageString
        /// </summary>
        /// <param name="AssetRenditionNode"></param>
        /// <param name="DownloadPath"></param>
        /// <param name="DownloadHttpPath"></param>
        /// <returns></returns>
        public string GetThumbnailURL(System.Xml.XPath.XPathNavigator AssetRenditionNode, string DownloadPath, string DownloadHttpPath)
        {
            // Performs the same lookup as the XmlNode overload, read through an XPathNavigator,
            // with the same empty-string result when the file is not in DownloadPath.
            string fileName = null;
            string fileObjectID = null;
            System.Xml.XPath.XPathNavigator actualFile = null;


            System.Text.StringBuilder strbldr_OutputXml = null;
            System.Text.StringBuilder strbldr_FileName = null;
            System.Text.StringBuilder strbldr_MessageString = null;

            strbldr_OutputXml = new System.Text.StringBuilder(50);
            strbldr_FileName = new System.Text.StringBuilder(50);
            strbldr_MessageString = new System.Text.StringBuilder(50); ;

            if (AssetRenditionNode != null)
            {
                actualFile = AssetRenditionNode.SelectSingleNode("FILESYSTEM/FILE");

                if (actualFile != null)
                {
                    fileObjectID = actualFile.SelectSingleNode("OBJECTID").Value;
                    fileName = actualFile.SelectSingleNode("NAME").Value;

                    //Prepare File Name
                    strbldr_FileName.AppendFormat("{0}.{1}", fileObjectID, GetFileExtension(fileName));

                    //Prepare Message String
                    strbldr_MessageString.AppendFormat("{0}{1}", DownloadPath, strbldr_FileName.ToString());

                    if ( System.IO.File.Exists(strbldr_MessageString.ToString()) ) 
                    {
                        //Prepare Message String with download http path
                        string ThumbFileName = HttpUtility.UrlEncode(strbldr_FileName.ToString());
                        ThumbFileName = ThumbFileName.Replace("+", " ");
                        strbldr_OutputXml.AppendFormat("{0}{1}", DownloadHttpPath, ThumbFileName);
                    }
                }
            }

            return strbldr_OutputXml.ToString();
        }

        /// <summary>
        /// Get Orignal Or Thumbnail from current attached Rendition
        /// </summary>
        /// <param name="DigitalAssetID"></param>
        /// <param name="RenditionType"></param>
        /// <returns></returns>
        public string GetDigitalAssetRenditonFile(string DigitalAssetID, string RenditionType)
        {
            // Looks up the asset's current rendition of the requested kind and returns a download
            // URL for its file through the navigator GetFile overload. When no file is attached,
            // it returns a default thumbnail chosen by file format instead. Returns null when the
            // search fails or comes back empty, with any service error in ErrorXML.
            System.Text.StringBuilder sb_SearchXML = null;
            System.Xml.XPath.XPathDocument xpDoc_Response = null;
            System.Xml.XPath.XPathNavigator xpNav_ResponseDoc = null;
            System.Xml.XPath.XPathNavigator xpNav_FileSystemNode = null;
            System.Xml.XPath.XPathNavigator xpNav_TempNavigator = null;
            string RelationshipName = null;
            string OutputXml = null;


            ErrorXML = null;

            // ORIGINAL and PREVIEW are matched ignoring case; any other value, including
            // THUMBNAIL, selects the thumbnail relationship. A null RenditionType throws here.
            switch (RenditionType.ToUpper())
            {
                case "ORIGINAL":
                    RelationshipName = "DIGITALASSET_CURRENTORIGINALRENDITION";
                    break;
                case "PREVIEW":
                    RelationshipName = "DIGITALASSET_CURRENTPREVIEWRENDITION";
                    break;
                default: //Thumbnail
                    RelationshipName = "DIGITALASSET_CURRENTTHUMBNAILRENDITION";
                    break;
            }

            sb_SearchXML = new System.Text.StringBuilder(500);
            // The request asks for at most one asset, skips authorization and filters on
            // DIGITALASSETID. The id is escaped because it is placed inside element text.
            sb_SearchXML.AppendFormat(@"<SEARCH>
                                           <SESSIONINFO TenantName='{0}' Language='{1}' UserID='{2}' SessionID='{3}'/>
                                           <TARGETOBJECT>DIGITALASSET</TARGETOBJECT>
                                           <TARGETOBJECTTYPE>ENTITY</TARGETOBJECTTYPE>
                                           <AUTHORIZATIONREQUIRED>FALSE</AUTHORIZATIONREQUIRED>
                                           <MAXRESULTSIZE>1</MAXRESULTSIZE>
                                           <TARGETENTITY>
                                           <FILTERLIST>
                                                <FILTER>
                                                    <FILTERID>1</FILTERID>
                                                    <EXPRESSION>DIGITALASSETID</EXPRESSION>
                                                    <OPERATOR>EQUALTO</OPERATOR>
                                                    <EXPRESSIONVALUE>{4}</EXPRESSIONVALUE>
                                                    <ISCASESENSITIVE>False</ISCASESENSITIVE>
                                                </FILTER>
                                           </FILTERLIST>" , base.TenantName, base.CurrentLanguage, base.UserID, base.SessionID, System.Security.SecurityElement.Escape(DigitalAssetID));
            
            // For previews and thumbnails, the original rendition's FILEFORMAT is also requested,
            // so a default thumbnail can be picked when the chosen rendition has no file.
            if (RenditionType.ToUpper() != "ORIGINAL")
            {
                sb_SearchXML.AppendFormat(@"<RELATIONSHIP NAME='DIGITALASSET_CURRENTORIGINALRENDITION'>
                                                   <SELECTLIST>
                                                      <EXPRESSION>
                                                        <FIELDNAME>ASSETRENDITIONID</FIELDNAME>
                                                        <ALIAS>ASSETRENDITIONID</ALIAS>
                                                      </EXPRESSION>
                                                      <EXPRESSION>
                                                        <FIELDNAME>FILEFORMAT</FIELDNAME>
                                                        <ALIAS>FILEFORMAT</ALIAS>
                                                      </EXPRESSION>    
                                                    </SELECTLIST>
                                               </RELATIONSHIP>");
            }
            
            // The TARGETENTITY and SEARCH elements opened in the first block are closed only here,
            // so the three appends must stay in this order.
            sb_SearchXML.AppendFormat(@"<RELATIONSHIP NAME='{0}'>
                                                <SELECTLIST>
                                                  <EXPRESSION>
                                                    <FIELDNAME>ASSETRENDITIONID</FIELDNAME>
                                                    <ALIAS>ASSETRENDITIONID</ALIAS>
                                                  </EXPRESSION>
                                                  <EXPRESSION>
                                                    <FIELDNAME>ACTUALFILE</FIELDNAME>
                                                    <ALIAS>ACTUALFILE</ALIAS>
                                                  </EXPRESSION>    
                                                </SELECTLIST>
                                           </RELATIONSHIP>
                                           </TARGETENTITY>
                                       </SEARCH>", RelationshipName);
            
            ObjSearchService = new Welbeza.WebServices.ALSearchWS.Search();
            ObjSearchService.Url = GetWebServiceURL("ALSearchWS");
            ErrorXML = ObjSearchService.GetHierarchialData(sb_SearchXML.ToString(), ref OutputXml);


            if ((String.IsNullOrEmpty(ErrorXML)) && !String.IsNullOrEmpty(OutputXml))
            {
                xpDoc_Response = new System.Xml.XPath.XPathDocument(new System.IO.StringReader(OutputXml));
                xpNav_ResponseDoc = xpDoc_Response.CreateNavigator();

                // Only a FILESYSTEM element that actually contains a FILE counts. The path runs
                // through DIGITALASSETCOLLECTION and DIGITALASSET, then through an element named
                // after the chosen relationship.
                xpNav_FileSystemNode = xpNav_ResponseDoc.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/" + RelationshipName +  "/ASSETRENDITION/FILESYSTEM[FILE]");

                if (xpNav_FileSystemNode != null)
                {
                    // IsDefaultFileUsed tells the caller whether the returned URL points at a real
                    // rendition file or at the format's default thumbnail.
                    IsDefaultFileUsed = false;
                    return GetFile(xpNav_FileSystemNode);
                }
                else
                {
                    //Case where only Thumbnail got returned / otherwise check the file format return the default thumbnail
                    string fileFormat = null;
                    // When ORIGINAL was requested, FILEFORMAT was not in that relationship's
                    // select list, so fileFormat can stay null and
                    // GetDefaultThumbnailAccordingToFileFormat then receives null.
                    xpNav_TempNavigator = xpNav_ResponseDoc.SelectSingleNode("DIGITALASSETCOLLECTION/DIGITALASSET/DIGITALASSET_CURRENTORIGINALRENDITION/ASSETRENDITION/FILEFORMAT");
                    if( xpNav_TempNavigator!=null )
                        fileFormat=xpNav_TempNavigator.Value;

                    IsDefaultFileUsed = true;
                    return GetDefaultThumbnailAccordingToFileFormat(fileFormat);
                }
            }
            return null;
        }

        /// <summary>
        /// Copy File on to Download Path
        ///</summary>
        /// <param name="xpNav_FileSystemNode"></param>
        /// <returns></returns>
        public string GetFile(System.Xml.XPath.XPathNavigator xpNav_FileSystemNode)
        {
            // Returns the HTTP URL of OBJECTID.extension in the tenant download folder, copying
            // the file there first unless it already exists and UseCachedFile is true. Returns
            // null when either facade call reports an error. Exceptions, such as a missing
            // OBJECTID or NAME, are not caught here.
            string str_ErrorXml = null;
            FileFacade ObjFileFacade = null;

            //Stringbuilder to construct filepath element and appnd it in the ruturned file
            //system node follwed by objectid node
            System.Text.StringBuilder strbldr_TargetPathNode = new System.Text.StringBuilder(100);

            bool isOnMediaServer = false;

            //Object of FileTransfer class of Commin Facade
            Welbeza.Solutions.Facade.CommonFacade.FileTransfer objFileTransfer = null;
            
            //xml doc to get the Source path of the file and append it in the returned file system node follwed by in put obj id
            XmlDocument xmldoc_Temp = new XmlDocument();

            //Namescape ref for the file path and appnd it in the ruturned file
            XmlNode targetPathNode = null;

            // A plus sign in the name becomes a space before the name is used for both the cache
            // check and the transfer, so the lookup and the download use the same name.
            string str_ActualFileName = xpNav_FileSystemNode.SelectSingleNode("FILE/OBJECTID").Value + "." + GetFileExtension(xpNav_FileSystemNode.SelectSingleNode("FILE/NAME").Value);
            str_ActualFileName = str_ActualFileName.Replace("+", " ");

            string str_DownloadedFile = ALSolutionCommon.GetDownloadFilePath(base.TenantName) + "/" + str_ActualFileName;


            // The cached copy is reused only when it exists and UseCachedFile is true; if either
            // condition fails, the file is fetched again.
            if (System.IO.File.Exists(str_DownloadedFile) == false || UseCachedFile == false)
            {

                ObjFileFacade = new FileFacade(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);
                objFileTransfer = new FileTransfer(base.SessionID, base.UserID, base.TenantName, base.CurrentLanguage);

                //Set in put xml in GetFile method of the FileFacade class
                string str_InputXml = xpNav_FileSystemNode.SelectSingleNode("FILE").OuterXml;
                
                //Obeject element
                strbldr_TargetPathNode.Remove(0, strbldr_TargetPathNode.Length);
                // The attributes are inserted just before the first '>' of the FILE element's
                // serialized start tag, and the result is wrapped in a FILESYSTEM root, the same
                // shape the XmlNode overload sends. ObjectID is escaped because it sits in a
                // single-quoted attribute.
                strbldr_TargetPathNode.AppendFormat(" FileRequired='YES' ObjectID='{0}'" , System.Security.SecurityElement.Escape(xpNav_FileSystemNode.SelectSingleNode("FILE/OBJECTID").Value));

                //now insert the FileSystem element in recived File Node
                str_InputXml = str_InputXml.Insert(str_InputXml.IndexOf(">"), strbldr_TargetPathNode.ToString());
                str_InputXml = "<FILESYSTEM>" + str_InputXml + "</FILESYSTEM>";

                // FileFacade.GetFile replaces str_InputXml with its reply, which must again have
                // FILESYSTEM as its root, with the file element as its first child.
                str_ErrorXml = ObjFileFacade.GetFile(ref str_InputXml);

                if (string.IsNullOrEmpty(str_ErrorXml))
                {
                    objFileTransfer.GetFilePath = ALSolutionCommon.GetDownloadFilePath(base.TenantName);
                    objFileTransfer.DownloadFileName = str_ActualFileName;

                    xmldoc_Temp.LoadXml(str_InputXml);

                    //Get the Actual File Name from the file path 
                    XmlNode fileSystemNode = xmldoc_Temp.SelectSingleNode("FILESYSTEM");

                    // As in the XmlNode overload, PATH is copied into a SOURCEPATH element before
                    // the transfer.
                    targetPathNode = xmldoc_Temp.CreateElement("SOURCEPATH");
                    targetPathNode.InnerText = fileSystemNode.FirstChild.SelectSingleNode("PATH").InnerText;
                    fileSystemNode.FirstChild.AppendChild(targetPathNode);

                    //Code To Check for MediaServer Files For Streamlined Login
                    if (fileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER") != null)
                    {
                        // ONMEDIASERVER text other than True or False makes Boolean.Parse throw,
                        // and nothing in this method catches it.
                        isOnMediaServer = Boolean.Parse(fileSystemNode.FirstChild.SelectSingleNode("ONMEDIASERVER").InnerText);
                    }


                    str_InputXml = fileSystemNode.OuterXml;
                    str_ErrorXml=null;

                    objFileTransfer.UseMediaServer = isOnMediaServer;
                    str_ErrorXml = objFileTransfer.GetFile(ref str_InputXml);

                    if (string.IsNullOrEmpty(str_ErrorXml))
                    {
                        // The URL uses the same encoding as GetThumbnailURL: UrlEncode first, then
                        // plus signs turned back into spaces.
                        str_ActualFileName = System.Web.HttpUtility.UrlEncode(str_ActualFileName);
                        str_ActualFileName = str_ActualFileName.Replace("+", " ");
                        return ALSolutionCommon.GetHTTPDownloadFilePath(base.TenantName) + "/" + str_ActualFileName;
                    }
                }
            }
            else
            {
                str_ActualFileName = System.Web.HttpUtility.UrlEncode(str_ActualFileName);
                str_ActualFileName = str_ActualFileName.Replace("+", " ");
                return ALSolutionCommon.GetHTTPDownloadFilePath(base.TenantName) + "/" + str_ActualFileName;
            }

            // Reached only when one of the facade calls returned error XML. Unlike in the XmlNode
            // overload, that error text stays in a local and is not copied to ErrorXML.
            return null;
        }
    }
}
