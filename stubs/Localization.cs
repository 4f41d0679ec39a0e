// Stand-in for the platform's Localization facade: resource strings read from config/Resources/{file}.xml
// (<RESOURCES><STRING Key="...">text</STRING></RESOURCES>) and number formats of a culture.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Localised strings and number formats.</summary>
    public class Localization
    {
        private static readonly Dictionary<string, Dictionary<string, string>> dic_Resources = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Formats numbers for one tenant.</summary>
        public Localization(string TenantName)
        {
        }

        /// <summary>A resource string, or the key itself when the resource file does not hold it.</summary>
        public static string GetString(string ResourceFile, string TenantName, string Key)
        {
            return GetString(ResourceFile, TenantName, Key, Key);
        }

        /// <summary>A resource string, or DefaultValue when the resource file does not hold it.</summary>
        public static string GetString(string ResourceFile, string TenantName, string Key, string DefaultValue)
        {
            Dictionary<string, string> dic_Strings;
            lock (dic_Resources)
            {
                if (!dic_Resources.TryGetValue(ResourceFile, out dic_Strings))
                {
                    dic_Strings = new Dictionary<string, string>();
                    string str_Path = Welbeza.Solutions.ALSolutionCommon.GetConfigurationXMLPath(TenantName, null, "Resources", ResourceFile);
                    if (File.Exists(str_Path))
                    {
                        XmlDocument obj_Doc = new XmlDocument();
                        obj_Doc.Load(str_Path);
                        foreach (XmlElement obj_String in obj_Doc.SelectNodes("RESOURCES/STRING"))
                            dic_Strings[obj_String.GetAttribute("Key")] = obj_String.InnerText;
                    }
                    dic_Resources[ResourceFile] = dic_Strings;
                }
            }
            string str_Value;
            return Key != null && dic_Strings.TryGetValue(Key, out str_Value) ? str_Value : DefaultValue;
        }

        /// <summary>A number with two decimals in the culture's format.</summary>
        public string FormatFloatField(string Value, CultureInfo Culture)
        {
            return double.Parse(Value, CultureInfo.InvariantCulture).ToString("N2", Culture);
        }

        /// <summary>An amount in the culture's currency format.</summary>
        public string FormatCurrencyField(string Value, CultureInfo Culture)
        {
            return double.Parse(Value, CultureInfo.InvariantCulture).ToString("C", Culture);
        }

        /// <summary>A whole number with the culture's group separators.</summary>
        public string FormatNumericField(string Value, CultureInfo Culture)
        {
            return double.Parse(Value, CultureInfo.InvariantCulture).ToString("N0", Culture);
        }
    }
}
