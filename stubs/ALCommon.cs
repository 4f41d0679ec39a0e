// Stand-in for the platform's ALCommon helper: the log file, culture and date formats, unique ids, download
// file names, service checks and registry values.
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using Microsoft.Win32;

namespace Welbeza
{
    /// <summary>Common platform helpers.</summary>
    public class ALCommon
    {
        private static long l_LastUniqueID;
        private static readonly object obj_LogLock = new object();

        /// <summary>Appends one line to logs/{tenant}.log under the installation folder.</summary>
        public static void WriteLog(string TenantName, string Module, string SourceFile, string SessionID, string Message)
        {
            string str_Dir = Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + "logs/";
            Directory.CreateDirectory(str_Dir);
            lock (obj_LogLock)
                File.AppendAllText(str_Dir + (string.IsNullOrEmpty(TenantName) ? "platform" : TenantName) + ".log",
                    string.Format("{0:s}\t{1}\t{2}\t{3}\t{4}{5}", DateTime.Now, Module, SourceFile, SessionID, Message, Environment.NewLine));
        }

        /// <summary>Name of the culture of the current thread, en-US when it has none.</summary>
        public static string GetCurrentCulture()
        {
            string str_Name = Thread.CurrentThread.CurrentCulture.Name;
            return string.IsNullOrEmpty(str_Name) ? "en-US" : str_Name;
        }

        /// <summary>The tenant's date format (appSetting DateFormat, default MM/dd/yyyy) and its language.</summary>
        public static string GetFormatDetails(string TenantName, out string Language)
        {
            Language = GetCurrentCulture();
            string str_Format = ConfigurationManager.AppSettings["DateFormat"];
            return string.IsNullOrEmpty(str_Format) ? "MM/dd/yyyy" : str_Format;
        }

        /// <summary>A date given as day, month and year, written in the format.</summary>
        public static string FormatDateField(string Format, string Day, string Month, string Year, CultureInfo Culture)
        {
            return new DateTime(int.Parse(Year), int.Parse(Month), int.Parse(Day)).ToString(Format, Culture);
        }

        /// <summary>Sets Id to an id that no earlier call of this process returned.</summary>
        public static void GenerateUniqueID(ref ulong Id)
        {
            long l_Now = DateTime.UtcNow.Ticks, l_Last, l_Next;
            do
            {
                l_Last = Interlocked.Read(ref l_LastUniqueID);
                l_Next = Math.Max(l_Now, l_Last + 1);
            } while (Interlocked.CompareExchange(ref l_LastUniqueID, l_Next, l_Last) != l_Last);
            Id = (ulong)l_Next;
        }

        /// <summary>Download file name of an asset: its name with the rendition's format as extension.</summary>
        public static string GetDigitalAssetDownloadFileName(string AssetName, string FileFormat, int Mode, string RenditionType, string TenantName)
        {
            AssetName = AssetName ?? "";
            if (string.IsNullOrEmpty(FileFormat) || AssetName.EndsWith("." + FileFormat, StringComparison.OrdinalIgnoreCase))
                return AssetName;
            return AssetName + "." + FileFormat.ToLowerInvariant();
        }

        /// <summary>Trims a value and escapes the characters that XML text cannot hold; null gives "".</summary>
        public static string TrimAndReplaceSpecialChars(string Value)
        {
            return Value == null ? "" : SecurityElement.Escape(Value.Trim());
        }

        /// <summary>URL of a platform web service, from the host's appSettings.</summary>
        public static string GetWebServiceURL(string ServiceName)
        {
            string str_Url = ConfigurationManager.AppSettings[ServiceName];
            return string.IsNullOrEmpty(str_Url) ? "inproc://localhost/" + ServiceName : str_Url;
        }

        /// <summary>
        /// A value under HKEY_LOCAL_MACHINE (under Mono, its registry folder: MONO_REGISTRY_PATH or Mono's default), e.g.
        /// SOFTWARE\WELBEZA CatalogerInstalled; null when the key or the value is missing.
        /// </summary>
        public static string ReadRegistryValue(string SubKey, string ValueName)
        {
            using (RegistryKey obj_Key = Registry.LocalMachine.OpenSubKey(SubKey.TrimEnd('\\')))
            {
                object obj_Value = obj_Key == null ? null : obj_Key.GetValue(ValueName);
                return obj_Value == null ? null : obj_Value.ToString();
            }
        }

        /// <summary>Whether a process of this name runs on this machine.</summary>
        public static bool IsServiceRunning(string ServiceName)
        {
            return Process.GetProcessesByName(ServiceName).Length > 0;
        }

        /// <summary>Whether the tenant serves files from a media server (appSetting MediaServerActivated).</summary>
        public static bool IsMediaServerActivated(string TenantName)
        {
            return string.Equals(ConfigurationManager.AppSettings["MediaServerActivated"], "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
