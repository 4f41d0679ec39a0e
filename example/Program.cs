/*
 * Creates a section through the section facade and reads its new SECTIONID from the XML passed by
 * ref. It then writes two temporary files and creates an asset for each in that section through
 * one widget. Finally it asks the same widget for the section's assets and prints them. Every call
 * returns an error string: any non-empty one is printed and ends the program with exit code 1, and
 * 0 means every step succeeded.
 */
using System;
using System.IO;
using Welbeza.Solutions.Facade.DAMFacade;
using Welbeza.Widgets.WidgetCommon;

namespace DAMFacadeExample
{
    /// <summary>Does what a widget does: creates a section and two assets in it, then lists the section's assets.</summary>
    public static class Program
    {
        public static int Main()
        {
            const string str_SessionID = "5001", str_UserID = "1", str_Tenant = "Example", str_Language = "en-US";
            string str_Section = "<SECTION><NAME>Campaign 2026</NAME><DESCRIPTION>Spring campaign</DESCRIPTION></SECTION>";
            string str_Error = new DAM_SectionFacad(str_SessionID, str_UserID, str_Tenant, str_Language).ManageSection(ref str_Section, "CREATE");
            if (!string.IsNullOrEmpty(str_Error)) { Console.WriteLine(str_Error); return 1; }
            // Element returns null, so Value throws, when the root of the returned XML has no
            // SECTIONID child.
            string str_SectionID = System.Xml.Linq.XElement.Parse(str_Section).Element("SECTIONID").Value;
            Console.WriteLine("Created section " + str_SectionID);

            AssetWidget ObjWidget = new AssetWidget(str_SessionID, str_UserID, str_Tenant, str_Language);
            foreach (string str_Name in new[] { "poster.png", "flyer.pdf" })
            {
                // The files go to the temp folder and are overwritten on each run; FILEPATH passes
                // their full paths.
                string str_File = Path.Combine(Path.GetTempPath(), str_Name);
                File.WriteAllText(str_File, "content of " + str_Name);
                string str_Asset = string.Format("<DIGITALASSET><NAME>{0}</NAME><SECTIONID>{1}</SECTIONID><FILEPATH>{2}</FILEPATH></DIGITALASSET>", str_Name, str_SectionID, str_File);
                str_Error = ObjWidget.CreateDigitalAsset(false, ref str_Asset);
                if (!string.IsNullOrEmpty(str_Error)) { Console.WriteLine(str_Error); return 1; }
                Console.WriteLine("Created asset " + str_Asset);
            }

            string str_Output = null;
            str_Error = ObjWidget.GetSectionAssets(str_SectionID, AssetList_InputType.SECTIONID, ref str_Output);
            if (!string.IsNullOrEmpty(str_Error)) { Console.WriteLine(str_Error); return 1; }
            Console.WriteLine("Assets of section " + str_SectionID + ":");
            // Re-parsing prints the output indented, and it throws when the output is not
            // well-formed XML.
            Console.WriteLine(System.Xml.Linq.XElement.Parse(str_Output).ToString());
            return 0;
        }
    }
}
