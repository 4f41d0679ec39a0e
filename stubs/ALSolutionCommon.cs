// Stand-in for the platform's ALSolutionCommon helper: the installation folder and the temp, download,
// configuration and XSLT folders under it, error XML, special-character encoding, download URLs and sorted XML.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;

namespace Welbeza.Solutions
{
    /// <summary>
    /// Paths, error XML and text helpers shared by the solutions' facades. Every folder it returns uses '/'
    /// and ends with '/'.
    /// </summary>
    public class ALSolutionCommon
    {
        /// <summary>
        /// The installation folder: the host's appSetting InstallationDir, else the folder of the running program.
        /// </summary>
        public static string GetInstallationDir()
        {
            string str_Dir = ConfigurationManager.AppSettings["InstallationDir"];
            if (string.IsNullOrEmpty(str_Dir))
                str_Dir = AppDomain.CurrentDomain.BaseDirectory;
            return AsFolder(str_Dir);
        }

        /// <summary>The session's temporary folder, created when missing.</summary>
        public static string GetTempPath(string SessionID)
        {
            return EnsureFolder(GetInstallationDir() + "temp/" + SessionID);
        }

        /// <summary>The tenant's local download folder, created when missing.</summary>
        public static string GetDownloadFilePath(string TenantName)
        {
            return EnsureFolder(GetInstallationDir() + "download/" + TenantName);
        }

        /// <summary>The session's own folder inside the tenant's download folder, created when missing.</summary>
        public static string GetDownloadFilePath(string TenantName, string SessionID)
        {
            return EnsureFolder(GetDownloadFilePath(TenantName) + SessionID);
        }

        /// <summary>
        /// The URL under which the tenant's download folder is served: the appSetting HTTPDownloadRoot (default
        /// http://localhost/download/) followed by the tenant.
        /// </summary>
        public static string GetHTTPDownloadFilePath(string TenantName)
        {
            string str_Root = ConfigurationManager.AppSettings["HTTPDownloadRoot"];
            if (string.IsNullOrEmpty(str_Root))
                str_Root = "http://localhost/download/";
            return AsFolder(str_Root) + TenantName + "/";
        }

        /// <summary>
        /// Path of a configuration file: config/{widget}/{name}.xml under the installation folder, or
        /// config/{name}.xml when no widget is named. A name that already ends in .xml is kept as it is.
        /// </summary>
        public static string GetConfigurationXMLPath(string TenantName, string SolutionName, string WidgetName, string ConfigName)
        {
            StringBuilder sb_Path = new StringBuilder(GetInstallationDir() + "config/");
            if (!string.IsNullOrEmpty(WidgetName))
                sb_Path.Append(WidgetName).Append('/');
            sb_Path.Append(ConfigName);
            if (!ConfigName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                sb_Path.Append(".xml");
            return sb_Path.ToString();
        }

        /// <summary>Path of a form configuration file: config/Forms/{name}.xml.</summary>
        public static string GetFormConfigurationXMLPath(string TenantName, string SolutionName, string FormConfigName)
        {
            return GetConfigurationXMLPath(TenantName, SolutionName, "Forms", FormConfigName);
        }

        /// <summary>The folder of the XSLT files: config/XSLT/.</summary>
        public static string GetXSLTPath(string TenantName, string SolutionName)
        {
            return GetInstallationDir() + "config/XSLT/";
        }

        /// <summary>Error XML for one message.</summary>
        public static string PrepareErrorXML(string Message)
        {
            return PrepareErrorXML("", Message);
        }

        /// <summary>Error XML for one error code and its detail.</summary>
        public static string PrepareErrorXML(string ErrorCode, string Message)
        {
            StringBuilder sb_Error = new StringBuilder("<ERRORCOLLECTION><ERROR>");
            sb_Error.AppendFormat("<ERRORCODE>{0}</ERRORCODE>", SecurityElement.Escape(ErrorCode ?? ""));
            sb_Error.AppendFormat("<ERRORMESSAGE>{0}</ERRORMESSAGE>", SecurityElement.Escape(Message ?? ""));
            sb_Error.Append("</ERROR></ERRORCOLLECTION>");
            return sb_Error.ToString();
        }

        /// <summary>Trims a value and escapes the characters that XML text cannot hold; null gives "".</summary>
        public static string TrimAndReplaceSpecialChars(string Value)
        {
            return Value == null ? "" : SecurityElement.Escape(Value.Trim());
        }

        /// <summary>Escapes the characters that XML text cannot hold.</summary>
        public static void EncodeSpecialCharacters(ref string Value)
        {
            if (Value != null)
                Value = SecurityElement.Escape(Value);
        }

        /// <summary>Turns escaped XML characters back into plain ones.</summary>
        public static void DecodeSpecialCharacters(ref string Value)
        {
            if (Value != null)
                Value = Value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// Start of a file-download URL, ready for key=value parameters: the appSetting FileDownloadPage (default
        /// http://localhost/FileDownload.aspx), or MediaServerDownloadPage for a file on the media server.
        /// </summary>
        public static string PrepareFileDownloadURL(bool OnMediaServer, string TenantName)
        {
            string str_Page = ConfigurationManager.AppSettings[OnMediaServer ? "MediaServerDownloadPage" : "FileDownloadPage"];
            if (string.IsNullOrEmpty(str_Page))
                str_Page = "http://localhost/FileDownload.aspx";
            return str_Page + "?";
        }

        /// <summary>Encodes the query values of a URL so that it survives a redirect.</summary>
        public string EncodeURLForResponseRedirects(string Url)
        {
            if (string.IsNullOrEmpty(Url) || Url.IndexOf('?') < 0)
                return Url;
            int i_Query = Url.IndexOf('?');
            string[] arr_Pairs = Url.Substring(i_Query + 1).Split('&');
            for (int i = 0; i < arr_Pairs.Length; i++)
            {
                int i_Eq = arr_Pairs[i].IndexOf('=');
                if (i_Eq > 0)
                    arr_Pairs[i] = arr_Pairs[i].Substring(0, i_Eq + 1) + HttpUtility.UrlEncode(HttpUtility.UrlDecode(arr_Pairs[i].Substring(i_Eq + 1)));
            }
            return Url.Substring(0, i_Query + 1) + string.Join("&", arr_Pairs);
        }

        /// <summary>Resource id of an error code: {module}_{solution}_{code}.</summary>
        public string GenerateResourceIDFromErrorCode(string Module, string Solution, string ErrorCode)
        {
            return string.Format("{0}_{1}_{2}", Module, Solution, ErrorCode);
        }

        /// <summary>
        /// Sorts the child elements of the root of InputXml by the text of their SortColumn child, as NUMBER,
        /// ALDate or TEXT, ASCENDING or DESCENDING; writes the sorted document to OutputXml.
        /// </summary>
        public static string GetSortedXML(string InputXml, string SortColumn, string SortDataType, string SortOrder, string TenantName, ref string OutputXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(InputXml);
            XmlElement obj_Root = obj_Doc.DocumentElement;
            List<XmlElement> lst_Items = new List<XmlElement>();
            foreach (XmlNode obj_Child in obj_Root.ChildNodes)
                if (obj_Child is XmlElement)
                    lst_Items.Add((XmlElement)obj_Child);
            List<object> lst_Keys = new List<object>();
            bool b_Desc = string.Equals(SortOrder, "DESCENDING", StringComparison.OrdinalIgnoreCase) || string.Equals(SortOrder, "DESC", StringComparison.OrdinalIgnoreCase);
            foreach (XmlElement obj_Item in lst_Items)
                lst_Keys.Add(SortKey(obj_Item, SortColumn, SortDataType));
            // Insertion sort: stable, so items with equal keys keep their order.
            for (int i = 1; i < lst_Items.Count; i++)
            {
                XmlElement obj_Item = lst_Items[i];
                object obj_Key = lst_Keys[i];
                int j = i - 1;
                while (j >= 0 && CompareSortKeys(lst_Keys[j], obj_Key, b_Desc) > 0)
                {
                    lst_Items[j + 1] = lst_Items[j];
                    lst_Keys[j + 1] = lst_Keys[j];
                    j--;
                }
                lst_Items[j + 1] = obj_Item;
                lst_Keys[j + 1] = obj_Key;
            }
            obj_Root.IsEmpty = true;
            foreach (XmlElement obj_Item in lst_Items)
                obj_Root.AppendChild(obj_Item);
            OutputXml = obj_Root.OuterXml;
            return null;
        }

        /// <summary>
        /// Sort key of an element: the text of its SortColumn child ("" when it has none), read as a number
        /// (double.MinValue when it is none) for NUMBER, as a date (DateTime.MinValue when it is none) for ALDate.
        /// </summary>
        private static object SortKey(XmlElement obj_Item, string str_SortColumn, string str_SortDataType)
        {
            string str_Text = obj_Item[str_SortColumn] == null ? "" : obj_Item[str_SortColumn].InnerText;
            if (string.Equals(str_SortDataType, "NUMBER", StringComparison.OrdinalIgnoreCase))
            {
                double d_Value;
                if (!double.TryParse(str_Text, out d_Value))
                    d_Value = double.MinValue;
                return d_Value;
            }
            if (string.Equals(str_SortDataType, "ALDate", StringComparison.OrdinalIgnoreCase))
            {
                DateTime dt_Value;
                if (!DateTime.TryParse(str_Text, out dt_Value))
                    dt_Value = DateTime.MinValue;
                return dt_Value;
            }
            return str_Text;
        }

        /// <summary>Compares two sort keys: texts case-insensitively, numbers and dates by value; reversed for a descending sort.</summary>
        private static int CompareSortKeys(object obj_First, object obj_Second, bool b_Desc)
        {
            int i_Result;
            if (obj_First is string)
                i_Result = StringComparer.OrdinalIgnoreCase.Compare((string)obj_First, (string)obj_Second);
            else
                i_Result = ((IComparable)obj_First).CompareTo(obj_Second);
            return b_Desc ? -i_Result : i_Result;
        }

        private static string AsFolder(string Path)
        {
            Path = Path.Replace('\\', '/');
            return Path.EndsWith("/") ? Path : Path + "/";
        }

        private static string EnsureFolder(string Path)
        {
            Path = AsFolder(Path);
            Directory.CreateDirectory(Path);
            return Path;
        }
    }
}
