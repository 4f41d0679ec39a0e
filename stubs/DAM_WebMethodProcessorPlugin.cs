// Stand-in for the platform's DAM web-method processor plug-in: validates what is published and processes the
// outside service's answer.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Welbeza.Solutions.Facade.WebMethodProcessorPlugin
{
    /// <summary>Validation and output processing of web-service publishing.</summary>
    public class DAM_WebMethodProcessorPlugin
    {
        /// <summary>SUCCESS or ERROR after ProcessWebServiceOutput.</summary>
        public string Status;
        /// <summary>What went wrong when Status is ERROR, else what the service took.</summary>
        public string StatusString;

        /// <summary>Creates the plug-in for one session.</summary>
        public DAM_WebMethodProcessorPlugin(string SessionID, string UserID, string TenantName, string Language) { }

        /// <summary>
        /// Checks the XML to publish for an event (PUBLISHMETADATA, PUBLISHCONTENT): at least one
        /// SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET, each with DIGITALASSETID and NAME, and for PUBLISHCONTENT
        /// a DOWNLOADLINK. "" when it is valid, else what is wrong.
        /// </summary>
        public string ValidateInputXML(string EventName, ref string InputXml)
        {
            if (EventName != "PUBLISHMETADATA" && EventName != "PUBLISHCONTENT")
                return "Unknown event " + EventName + ".";
            XmlDocument obj_Doc = new XmlDocument();
            try
            {
                obj_Doc.LoadXml(InputXml ?? "");
            }
            catch (XmlException ex)
            {
                return "The input is not XML: " + ex.Message;
            }
            XmlNodeList lst_Assets = obj_Doc.SelectNodes("SEARCHOUTPUTXML/DIGITALASSETCOLLECTION/DIGITALASSET");
            if (lst_Assets.Count == 0)
                return "No digital asset to publish.";
            foreach (XmlNode obj_Asset in lst_Assets)
                foreach (string str_Field in EventName == "PUBLISHCONTENT" ? new[] { "DIGITALASSETID", "NAME", "DOWNLOADLINK" } : new[] { "DIGITALASSETID", "NAME" })
                {
                    XmlNode obj_Field = obj_Asset.SelectSingleNode(str_Field);
                    if (obj_Field == null || obj_Field.InnerText.Trim().Length == 0)
                        return "A digital asset has no " + str_Field + ".";
                }
            return "";
        }

        /// <summary>
        /// Reads the outside service's answer: Status ERROR with the service's MESSAGE when its STATUS is not OK or it
        /// took fewer items than the first input parameter holds; otherwise StatusString tells the items and receipt.
        /// Null unless the answer cannot be read.
        /// </summary>
        public string ProcessWebServiceOutput(string EventName, string WSConfigDetails, Dictionary<string, string> InputParams, Dictionary<string, string> OutputParams)
        {
            string str_Status, str_Count, str_Message, str_Receipt;
            if (OutputParams == null || !OutputParams.TryGetValue("STATUS", out str_Status))
                return "The web service gave no STATUS.";
            OutputParams.TryGetValue("MESSAGE", out str_Message);
            OutputParams.TryGetValue("RECEIPTID", out str_Receipt);
            int i_Taken, i_Sent = 0;
            int.TryParse(OutputParams.TryGetValue("ITEMCOUNT", out str_Count) ? str_Count : "", out i_Taken);
            foreach (string str_Value in InputParams == null ? new List<string>() : new List<string>(InputParams.Values))
            {
                i_Sent = str_Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                break;
            }
            if (!string.Equals(str_Status, "OK", StringComparison.OrdinalIgnoreCase))
            {
                Status = "ERROR";
                StatusString = string.IsNullOrEmpty(str_Message) ? "The web service answered " + str_Status + "." : str_Message;
            }
            else if (i_Taken < i_Sent)
            {
                Status = "ERROR";
                StatusString = "The web service took " + i_Taken + " of " + i_Sent + " items.";
            }
            else
            {
                Status = "SUCCESS";
                StatusString = EventName + ": " + i_Taken + " item(s) taken, receipt " + str_Receipt + ".";
            }
            return null;
        }
    }
}
