/*
 * End-to-end xUnit tests for the DAM admin facades: vaults, security policies, cross-vault terms
 * checks, user personalisation and sort defaults, advanced-search state, administrator and tenant
 * look-ups, and error texts. Small helpers build request XML by string concatenation, call a
 * facade, and parse what comes back with XmlDocument so XPath can check single fields. Most facade
 * calls are expected to return null on success, but GetSecurityPolicies and DeleteVault are
 * expected to return an empty string. Files that facades write, such as the policy status file and
 * the predefined query list, are found through ALSolutionCommon.GetTempPath for the test's session
 * id.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using Welbeza.Solutions;
using Welbeza.Solutions.Facade.DAMFacade;
using Xunit;

namespace DAMFacade.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Appends the first 8 hex digits of a GUID; the "N" format has no hyphens, so "Marketing"
        /// becomes something like "Marketing 3f2a9c1b". Look-ups go by name in a shared store, so
        /// this keeps tests and repeated runs from matching each other's records.
        /// </summary>
        private static string Unique(string str_Name)
        {
            return str_Name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// LoadXml throws XmlException on malformed input, so a facade that returns broken XML
        /// fails the test here rather than at a later XPath.
        /// </summary>
        private static XmlDocument Load(string str_Xml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(str_Xml);
            return obj_Doc;
        }

        /// <summary>
        /// Builds a policy with one ACCESS entry that gives user 2 the requested right. The name is
        /// pasted in unescaped, so it must not contain XML special characters. The facade's result
        /// is returned unchanged, and callers assert null.
        /// </summary>
        private static string CreatePolicy(string str_Name, string str_Right)
        {
            string str_Policy = "<SECURITYPOLICY><POLICYNAME>" + str_Name + "</POLICYNAME><DESCRIPTION>first</DESCRIPTION><ACCESSLIST><ACCESS><USERID>2</USERID><ACCESSRIGHT>"
                + str_Right + "</ACCESSRIGHT></ACCESS></ACCESSLIST></SECURITYPOLICY>";
            return new SecurityPolicy("301", "1", "T", "en-US").ManageSecurityPolicy(str_Policy, "CREATESP");
        }

        /// <summary>
        /// Lists every policy, expecting "" as the success value, then picks the policy by
        /// POLICYNAME. It returns null when no policy has that name, and the deletion test relies
        /// on that.
        /// </summary>
        private static XmlNode FindPolicy(string str_Name)
        {
            XmlDocument obj_List = new XmlDocument();
            Assert.Equal("", new DAM_VaultFacade("301", "1", "T", "en-US").GetSecurityPolicies(ref obj_List));
            return obj_List.SelectSingleNode("SEARCHOUTPUTXML/SECURITYPOLICYCOLLECTION/SECURITYPOLICY[POLICYNAME='" + str_Name + "']");
        }

        /// <summary>Lists the vault of the given name in the mode given; the search output comes back through SearchOutput.</summary>
        private static XmlDocument VaultList(string str_Name, string str_Mode, out XmlDocument obj_SearchOutput)
        {
            // The configuration from SetProperties is built from the vault name filter. That same
            // configuration then feeds both getVaultListForDam, which gives the list in the
            // requested mode, and GetVaultList, which gives the search output. Both documents
            // therefore describe the same filtered vaults, and callers use the search output to
            // find the ids that the list rows should reference.
            DAM_VaultFacade obj_Facade = new DAM_VaultFacade("302", "1", "T", "en-US");
            string str_Config = null, str_List = null, str_Output = null;
            Assert.Null(obj_Facade.SetProperties("", str_Name, "20", "10", true, "NAME,DESCRIPTION", ref str_Config));
            Assert.Null(obj_Facade.getVaultListForDam(str_Config, str_Mode, ref str_List));
            Assert.Null(obj_Facade.GetVaultList(Load(str_Config).DocumentElement, ref str_Output));
            obj_SearchOutput = Load(str_Output);
            return Load(str_List);
        }

        /// <summary>
        /// Every vault gets the description "Brand files" and the type "User". The str_Extra
        /// argument is inserted inside VAULT to add optional fields such as SECURITYPOLICYID or
        /// TERMSANDCONDITIONSTYPE, or nothing when it is "".
        /// </summary>
        private static string CreateVault(string str_Name, string str_Extra)
        {
            return new DAM_VaultFacade("302", "1", "T", "en-US").CreateVault("<VAULT><NAME>" + str_Name + "</NAME><DESCRIPTION>Brand files</DESCRIPTION><VAULTTYPE>User</VAULTTYPE>" + str_Extra + "</VAULT>");
        }

        // Job 26
        [Fact]
        public void CreatedVaultIsListedWithItsPolicyForEditAndRead()
        {
            // The order matters: the policy must exist and its id must be read back by name before
            // the vault can reference it. Only after that can the vault be listed in EDIT and READ
            // mode.
            string str_Policy = Unique("Vault policy"), str_Vault = Unique("Marketing");
            Assert.Null(CreatePolicy(str_Policy, "READ"));
            string str_PolicyID = FindPolicy(str_Policy).SelectSingleNode("SECURITYPOLICYID").InnerText;
            Assert.Null(CreateVault(str_Vault, "<SECURITYPOLICYID>" + str_PolicyID + "</SECURITYPOLICYID>"));
            XmlDocument obj_Output;
            XmlDocument obj_Edit = VaultList(str_Vault, "EDIT", out obj_Output);
            // The first Row is taken as the vault's row. The vault id comes from the search output
            // rather than the list, so the URL and delete-link assertions check the list against
            // the stored id.
            XmlNode obj_Row = obj_Edit.SelectSingleNode("List/Data/Group/Row");
            string str_VaultID = obj_Output.SelectSingleNode("//VAULT_ROOTSECTION/VAULT/VAULTID").InnerText;
            Assert.Single(obj_Edit.SelectNodes("List/Data/Group/Row"));
            // In EDIT mode the NAME column carries a Url attribute with VAULTID=<id>, and the
            // DELETEVAULT column text carries SelectedVaultID=<id>. The stored type "User" is
            // expected to appear as "User defined".
            Assert.Contains("VAULTID=" + str_VaultID, ((XmlElement)obj_Row.SelectSingleNode("Column[@Name='NAME']")).GetAttribute("Url"));
            Assert.Contains("SelectedVaultID=" + str_VaultID, obj_Row.SelectSingleNode("Column[@Name='DELETEVAULT']").InnerText);
            Assert.Equal("User defined", obj_Row.SelectSingleNode("Column[@Name='VAULTTYPE']").InnerText);
            Assert.Equal("Brand files", obj_Row.SelectSingleNode("Column[@Name='DESCRIPTION']").InnerText);
            XmlDocument obj_Read = VaultList(str_Vault, "READ", out obj_Output);
            string str_Name = obj_Read.SelectSingleNode("List/Data/Group/Row/Column[@Name='NAME']").InnerText;
            // In READ mode the NAME column's text holds XML escaped as &lt;…&gt;, so the match is
            // against the escaped form of the id and the policy name.
            Assert.Contains("&lt;ID&gt;" + str_VaultID + "&lt;/ID&gt;", str_Name);
            Assert.Contains("&lt;POLICYNAME&gt;" + str_Policy + "&lt;/POLICYNAME&gt;", str_Name);
            string str_Config = null;
            // This second configuration passes "" as the fourth argument and a column list with a
            // space after the comma. DESCRIPTION is still expected to get DisplayState "Yes", and
            // MOUNTPOINT, which is not listed, gets "No".
            Assert.Null(new DAM_VaultFacade("302", "1", "T", "en-US").SetProperties("", str_Vault, "20", "", true, "NAME, DESCRIPTION", ref str_Config));
            Assert.Equal("Yes", Load(str_Config).SelectSingleNode("//Column[@Name='DESCRIPTION']/@DisplayState").Value);
            Assert.Equal("No", Load(str_Config).SelectSingleNode("//Column[@Name='MOUNTPOINT']/@DisplayState").Value);
        }

        [Fact]
        public void VaultRenamedThenDeletedLeavesTheListing()
        {
            string str_Vault = Unique("Archive"), str_NewName = Unique("Archive EU");
            DAM_VaultFacade obj_Facade = new DAM_VaultFacade("303", "1", "T", "en-US");
            Assert.Null(CreateVault(str_Vault, ""));
            XmlDocument obj_Output;
            // The READ listing's NAME text is an escaped VaultInfo element that carries the
            // vault's ID, and it is read before the rename so the id is known.
            string str_Info = VaultList(str_Vault, "READ", out obj_Output).SelectSingleNode("List/Data/Group/Row/Column[@Name='NAME']").InnerText;
            string str_VaultID = obj_Output.SelectSingleNode("//VAULT/VAULTID").InnerText;
            Assert.Contains("&lt;ID&gt;" + str_VaultID + "&lt;/ID&gt;", str_Info);
            Assert.Contains("&lt;/VaultInfo&gt;", str_Info);
            // The update sends only VAULTID and NAME. After it, filtering by the old name gives no
            // rows, while filtering by the new name gives the renamed row and a root SECTION with
            // the new name.
            Assert.Null(obj_Facade.UpdateVault("<VAULT><VAULTID>" + str_VaultID + "</VAULTID><NAME>" + str_NewName + "</NAME></VAULT>"));
            Assert.Empty(VaultList(str_Vault, "EDIT", out obj_Output).SelectNodes("List/Data/Group/Row"));
            Assert.Equal(str_NewName, VaultList(str_NewName, "EDIT", out obj_Output).SelectSingleNode("List/Data/Group/Row/Column[@Name='NAME']").InnerText);
            Assert.Equal(str_NewName, obj_Output.SelectSingleNode("//SECTION/NAME").InnerText);
            // DeleteVault signals success with "" rather than null, and afterwards the new name no
            // longer lists any row.
            Assert.Equal("", obj_Facade.DeleteVault(ulong.Parse(str_VaultID)));
            Assert.Empty(VaultList(str_NewName, "EDIT", out obj_Output).SelectNodes("List/Data/Group/Row"));
        }

        /// <summary>Creates a vault with the terms-and-conditions type and an asset in its root section; returns the asset's id.</summary>
        private static string AssetInVault(string str_TermsType)
        {
            // Lists the new vault only to get its root SECTIONID from the search output, then
            // creates an asset there from a temporary text file. CreateDigitalAsset writes the
            // created asset back into str_Asset by reference, and that is where DIGITALASSETID is
            // read from.
            string str_Vault = Unique("TC" + str_TermsType);
            Assert.Null(CreateVault(str_Vault, "<TERMSANDCONDITIONSTYPE>" + str_TermsType + "</TERMSANDCONDITIONSTYPE>"));
            XmlDocument obj_Output;
            VaultList(str_Vault, "EDIT", out obj_Output);
            string str_File = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(str_File, "terms");
            string str_Asset = "<DIGITALASSET><NAME>doc.txt</NAME><SECTIONID>" + obj_Output.SelectSingleNode("//SECTION/SECTIONID").InnerText + "</SECTIONID><FILEPATH>" + str_File + "</FILEPATH></DIGITALASSET>";
            Assert.Null(new AssetWidget("305", "1", "T", "en-US").CreateDigitalAsset(false, ref str_Asset));
            return Load(str_Asset).SelectSingleNode("//DIGITALASSETID").InnerText;
        }

        /// <summary>
        /// Each row gives: the first vault's terms type, the second vault's terms type ("" means
        /// one asset only), and the expected cross-vault, terms-required and default-terms flags.
        /// The terms-type values are passed to the vault exactly as they appear.
        /// </summary>
        [Theory]
        [InlineData("1", "", true, true, true)]
        [InlineData("0", "2", false, true, false)]
        [InlineData("0", "1", false, false, false)]
        public void CrossVaultDownloadFollowsTheVaultsTermsAndConditions(string str_First, string str_Second, bool b_Cross, bool b_TermsRequired, bool b_DefaultTerms)
        {
            // Each asset sits in its own new vault, so the input names one vault, or two when
            // str_Second is set.
            string str_Input = "<SEARCHCOLLECTION><DIGITALASSETCOLLECTION><DIGITALASSET><DIGITALASSETID>" + AssetInVault(str_First) + "</DIGITALASSETID></DIGITALASSET>";
            if (str_Second != "")
                str_Input += "<DIGITALASSET><DIGITALASSETID>" + AssetInVault(str_Second) + "</DIGITALASSETID></DIGITALASSET>";
            str_Input += "</DIGITALASSETCOLLECTION></SEARCHCOLLECTION>";
            bool b_IsCross, b_IsTerms, b_IsDefault, b_Reason;
            string str_Vaults, str_ReasonVault = null;
            // The check returns its three flags, a reason flag and an XML list of the vaults
            // involved through out parameters. The reason vault comes back by reference.
            Assert.Null(new DAMHelper("305", "1", "T", "en-US", "DAM", "Blue").CheckForCrossVaultFunctionality(str_Input, true, true,
                out b_IsCross, out b_IsTerms, out b_IsDefault, out b_Reason, out str_Vaults, ref str_ReasonVault));
            // The list is expected to hold one VAULT entry per vault created: 1 when str_Second is
            // "", otherwise 2.
            Assert.Equal(str_Second == "" ? 1 : 2, Load(str_Vaults).SelectNodes("VAULTCOLLECTION/VAULT").Count);
            // The three flags are compared as one array, so a failure shows all of them together.
            Assert.Equal(new[] { b_Cross, b_TermsRequired, b_DefaultTerms }, new[] { b_IsCross, b_IsTerms, b_IsDefault });
        }

        // Job 27
        [Fact]
        public void PolicyCreatedModifiedInTheBackgroundAndDeleted()
        {
            string str_Name = Unique("Editors read");
            Assert.Null(CreatePolicy(str_Name, "READ"));
            XmlNode obj_Policy = FindPolicy(str_Name);
            Assert.Equal("READ", obj_Policy.SelectSingleNode("ACCESSLIST/ACCESS[USERID='2']/ACCESSRIGHT").InnerText);
            string str_ID = obj_Policy.SelectSingleNode("SECURITYPOLICYID").InnerText;
            // MODIFYSP finishes in the background and reports through DAM_UpdateSPStatus.xml in
            // the session's temp path. The file is deleted first so that a file left by an earlier
            // run is not taken as this run's result.
            string str_Status = ALSolutionCommon.GetTempPath("306") + "DAM_UpdateSPStatus.xml";
            File.Delete(str_Status);
            SecurityPolicy obj_Facade = new SecurityPolicy("306", "1", "T", "en-US");
            Assert.Null(obj_Facade.ManageSecurityPolicy("<SECURITYPOLICY><SECURITYPOLICYID>" + str_ID + "</SECURITYPOLICYID><DESCRIPTION>second</DESCRIPTION>"
                + "<ACCESSLIST><ACCESS><USERID>2</USERID><ACCESSRIGHT>WRITE</ACCESSRIGHT></ACCESS></ACCESSLIST></SECURITYPOLICY>", "MODIFYSP"));
            // Polls at most 100 times at 50 ms, about 5 seconds in all. If the file never appears,
            // File.ReadAllText throws FileNotFoundException and the test fails there.
            for (int i = 0; i < 100 && !File.Exists(str_Status); i++)
                Thread.Sleep(50);
            // A successful modification leaves exactly "SUCCESS" in the file, and the reread
            // policy shows the new description and user 2's new right.
            Assert.Equal("SUCCESS", File.ReadAllText(str_Status));
            obj_Policy = FindPolicy(str_Name);
            Assert.Equal("second", obj_Policy.SelectSingleNode("DESCRIPTION").InnerText);
            Assert.Equal("WRITE", obj_Policy.SelectSingleNode("ACCESSLIST/ACCESS[USERID='2']/ACCESSRIGHT").InnerText);
            // A modification that fails (here an unescaped '&') leaves its error in the status file.
            File.Delete(str_Status);
            Assert.Null(obj_Facade.ManageSecurityPolicy("<SECURITYPOLICY><SECURITYPOLICYID>" + str_ID + "</SECURITYPOLICYID><DESCRIPTION>R&D</DESCRIPTION></SECURITYPOLICY>", "MODIFYSP"));
            for (int i = 0; i < 100 && !File.Exists(str_Status); i++)
                Thread.Sleep(50);
            Assert.Contains("<ERROR>", File.ReadAllText(str_Status));
            // After deletion the policy is no longer found by name. A second delete of the same id
            // must return error XML containing SECURITYPOLICY_NOTFOUND.
            Assert.Null(obj_Facade.DeleteSecurityPolicy("<SECURITYPOLICY><SECURITYPOLICYID>" + str_ID + "</SECURITYPOLICYID></SECURITYPOLICY>"));
            Assert.Null(FindPolicy(str_Name));
            Assert.Contains("SECURITYPOLICY_NOTFOUND", obj_Facade.DeleteSecurityPolicy("<SECURITYPOLICY><SECURITYPOLICYID>" + str_ID + "</SECURITYPOLICYID></SECURITYPOLICY>"));
        }

        // Job 28
        [Fact]
        public void SavedPersonalisationGivesTheSortArguments()
        {
            // The personalisation is saved in session 307 for user 2 and is then read by a helper
            // in session 308 for the same user. The sort settings are therefore expected to follow
            // the user, not the session.
            DAM_Preferences obj_Preferences = new DAM_Preferences("307", "2", "T", "en-US");
            Assert.Null(obj_Preferences.UpdateUserDAMPesonalization("<UserDetails><DAMPERSONALIZATION><CONFIGURATIONXML><DISPLAYLAYOUT><LAYOUT>LIST</LAYOUT>"
                + "<LISTROWCOUNT>10</LISTROWCOUNT><LISTCOLUMNCOUNT>1</LISTCOLUMNCOUNT><GRIDROWCOUNT>2</GRIDROWCOUNT><GRIDCOLUMNCOUNT>3</GRIDCOLUMNCOUNT></DISPLAYLAYOUT>"
                + "<SORTCONFIGURATION><SORTON>FILESIZE</SORTON><SORTORDER>DESC</SORTORDER><SORTDATATYPE>NUMBER</SORTDATATYPE></SORTCONFIGURATION></CONFIGURATIONXML></DAMPERSONALIZATION></UserDetails>"));
            string str_Info = null;
            Assert.Null(obj_Preferences.GetDAMUserPesonalization(ref str_Info));
            Assert.Equal("LIST", Load(str_Info).SelectSingleNode("//USER[USERID='2']/USER_DAMPERSONALISATION/DAMPERSONALIZATION/CONFIGURATIONXML/DISPLAYLAYOUT/LAYOUT").InnerText);
            string str_SortOn = null, str_SortOrder = null, str_DataType = null;
            // This four-argument DAMHelper constructor returns the three sort settings through
            // references, in the order sort-on, order, data type.
            Assert.Null(new DAMHelper("308", "2", "T", "en-US").GetSortArguments(ref str_SortOn, ref str_SortOrder, ref str_DataType));
            Assert.Equal(new[] { "FILESIZE", "DESC", "NUMBER" }, new[] { str_SortOn, str_SortOrder, str_DataType });
        }

        [Fact]
        public void WithoutPersonalisationTheApplicationDefaultsApply()
        {
            // User 9 has no personalisation saved in these tests, so the expected values NAME, ASC
            // and TEXT are the application's defaults.
            string str_SortOn = null, str_SortOrder = null, str_DataType = null;
            Assert.Null(new DAMHelper("309", "9", "T", "en-US").GetSortArguments(ref str_SortOn, ref str_SortOrder, ref str_DataType));
            Assert.Equal(new[] { "NAME", "ASC", "TEXT" }, new[] { str_SortOn, str_SortOrder, str_DataType });
        }

        [Fact]
        public void PredefinedQueriesAreWrittenForTheUser()
        {
            string str_Info = null, str_Queries = null;
            // Besides returning the predefined queries by reference, the call writes them to
            // "1/PredefinedSearchQueryList.xml" under the session's temp path. The returned string
            // must equal that file's text exactly.
            Assert.Null(new DAM_Preferences("310", "1", "T", "en-US").GetUserPesonalizationAndPredefineQrys(ref str_Info, ref str_Queries));
            Assert.Equal("Locked assets", Load(str_Queries).SelectSingleNode("USERCOLLECTION/USER[USERID='1']/USER_DAM_ADVANCEDSEARCHQUERY/ADVANCEDSEARCHQUERY/NAME").InnerText);
            Assert.Equal(str_Queries, File.ReadAllText(ALSolutionCommon.GetTempPath("310") + "1/PredefinedSearchQueryList.xml"));
        }

        // Job 29
        [Fact]
        public void SearchStateIsKeptInItsFile()
        {
            string str_Path = ALSolutionCommon.GetTempPath("311") + "advanced/state.xml";
            // Each instance reads the file at str_Path. The reread instance therefore sees only
            // what SetStateData and RemoveStateData wrote to disk: Q1 overwritten with "c", and Q2
            // removed.
            AdvancedSearchStateManagement obj_State = new AdvancedSearchStateManagement(str_Path);
            obj_State.SetStateData("Q1", "<FILTER>a</FILTER>");
            obj_State.SetStateData("Q2", "<FILTER>b</FILTER>");
            obj_State.SetStateData("Q1", "<FILTER>c</FILTER>");
            obj_State.RemoveStateData("Q2");
            AdvancedSearchStateManagement obj_Reread = new AdvancedSearchStateManagement(str_Path);
            string str_Data = null;
            XmlNode obj_Node = null;
            // GetStateData has a string overload and an XmlNode overload. A removed key leaves the
            // XmlNode null, and an overwritten key yields its last value rather than a duplicate
            // entry.
            obj_Reread.GetStateData("Q1", ref str_Data);
            obj_Reread.GetStateData("Q2", ref obj_Node);
            Assert.Equal("<FILTER>c</FILTER>", str_Data);
            Assert.Null(obj_Node);
            // RemoveAll must also persist, because a fresh instance then finds a root element with
            // no children.
            obj_Reread.RemoveAll();
            Assert.Empty(new AdvancedSearchStateManagement(str_Path).StateXMLDoc.DocumentElement.ChildNodes);
        }

        // Job 30
        [Theory]
        [InlineData("1", true)]
        [InlineData("2", false)]
        [InlineData("999", false)]
        public void AdministratorsAreKnownByTheirRoles(string str_UserID, bool b_Admin)
        {
            // User 1 is expected to be an administrator and user 2 not. Unknown user 999 gives
            // false rather than an exception.
            Assert.Equal(b_Admin, new DamCommon("312", str_UserID, "T", "en-US").IsUserAnAdministrator());
        }

        [Fact]
        public void TenantSettingAndWorkArea()
        {
            DamCommon obj_Common = new DamCommon("313", "2", "T", "en-US");
            // A known setting path returns its value, here "cataloger/mountpoint/". An unknown
            // path returns "", not null.
            Assert.Equal("cataloger/mountpoint/", obj_Common.GetTenantSettings("CATALOGER/MOUNTPOINT"));
            Assert.Equal("", obj_Common.GetTenantSettings("NO/SUCH/SETTING"));
            // CreateUserWorkArea returns nothing and reports through ErrorXML: null for user 2,
            // and error XML with USER_NOTFOUND for the unknown user 998.
            obj_Common.CreateUserWorkArea();
            Assert.Null(obj_Common.ErrorXML);
            DamCommon obj_Unknown = new DamCommon("313", "998", "T", "en-US");
            obj_Unknown.CreateUserWorkArea();
            Assert.Contains("USER_NOTFOUND", obj_Unknown.ErrorXML);
        }

        // Job 31
        [Fact]
        public void ErrorTextsComeFromTheirFiles()
        {
            DAM_VaultFacade obj_Facade = new DAM_VaultFacade("314", "1", "T", "en-US");
            // With "" as the third argument the message for VAULT_NAMEEXISTS is still found. An
            // unknown code comes back as the code itself.
            Assert.Equal("A vault with this name exists already.", obj_Facade.GetErrorMessage("DAM", "VAULT", "", "VAULT_NAMEEXISTS"));
            Assert.Equal("UNKNOWN_CODE", obj_Facade.GetErrorMessage("DAM", "VAULT", "ErrorMessage", "UNKNOWN_CODE"));
            // The static PrepareErrorXML yields ERROR/STATUS "ERROR" once trimmed, plus an
            // ERRORMESSAGE that holds the code's text and the given detail after literal
            // "<b>…</b>" markup.
            string str_Error = DAMWebServiceHandler.PrepareErrorXML("T", "DAM", "ERR_DAM_WEBSERVICEHANDLER_INVALIDXML", "", "bad tag", "", "");
            XmlDocument obj_Error = Load(str_Error);
            Assert.Equal("ERROR", obj_Error.SelectSingleNode("ERROR/STATUS").InnerText.Trim());
            Assert.Contains("The data to publish is not valid.", obj_Error.SelectSingleNode("ERROR/ERRORMESSAGE").InnerText);
            Assert.Contains("Details: </b>bad tag", obj_Error.SelectSingleNode("ERROR/ERRORMESSAGE").InnerText);
            string str_Url = null;
            // The session-invalid error URL is relative and is built from tenant, session, user,
            // language and theme, with the error code repeated as the message.
            new DAMHelper("314", "1", "T", "en-US", "DAM", "Blue").GetShowErrorPageUrlForSessionInvalid(ref str_Url);
            Assert.Equal("/T/Common/ASPX/ShowError.aspx?SessionID=314&UserID=1&TenantName=T&Language=en-US&ErrorCode=WELBEZA_INVALID_SESSION&ErrorMessage=WELBEZA_INVALID_SESSION&ThemeName=Blue", str_Url);
        }
    }
}
