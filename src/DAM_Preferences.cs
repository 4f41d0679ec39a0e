using System;
using System.Linq;
using Welbeza;
using Welbeza.WebServices.ALDAMWS;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALPlannerScheduler;
using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.ALEAI;
using Welbeza.WebServices.ALTMSWS;
using Welbeza.EndorserHelper;
using System.Web;
using System.Web.UI;
namespace Welbeza.Solutions.Facade.DAMFacade
{
	/// <summary>
	/// Facade over the user/group management service for reading and writing a user's DAM
	/// personalization, such as the account preference and the root vault folders.
	/// </summary>
	public class DAM_Preferences : DamFacadeBase
	{
		#region Constructor
		/// <summary>
		/// Constructor for Preferences methods
		/// </summary>
		/// <param name="SessionID">Session ID of current user</param>
		/// <param name="UserID">User ID of current user</param>
		/// <param name="TenantName">Tenant Name of current user</param>
		/// <param name="CurrentLanguage">Language for this user session</param>
		public DAM_Preferences(string SessionID, string UserID, string TenantName, string CurrentLanguage)
			: base(SessionID, UserID, TenantName, CurrentLanguage)
		{
		}
		#endregion
		#region MyPreferences

		/// <summary>
		/// Updates the DAM personalization settings
		/// </summary>
		/// <param name="InputXml">XML InputFormat containing User details sent to webservice
		/// <UserDetails>
		///     <UserAccountpreference>ocean-blue</UserAccountpreference>
		///     <DAMRootFolders>
		///         <VAULTINFO NAME="SOLUTION_VAULT" ID="11111"/>
		///         <VAULTINFO NAME="TENANT_VAULT" ID="11112"/>
		///     </DAMRootFolders>
		/// </UserDetails>
		/// </param>
		/// <returns>Error message if any error exception is thrown</returns>
		public string UpdateUserDAMPesonalization(string InputXml)
		{
			Welbeza.WebServices.ALUserGroupManagementWS.ALUGMWS objUserGroup = null;
			string strUGMWSURL = "";
			try
			{
				// The service URL is looked up on every call; if none is configured, an error XML
				// is returned and no request is made.
				strUGMWSURL = this.GetWebServiceURL("ALUserGroupManagementWS");
				if (!string.IsNullOrEmpty(strUGMWSURL))
				{

					objUserGroup = new Welbeza.WebServices.ALUserGroupManagementWS.ALUGMWS();
					objUserGroup.Url = strUGMWSURL;

					Welbeza.WebServices.ALUserGroupManagementWS.ALServiceHeader objALStructServiceHeader = null;
					objALStructServiceHeader = new Welbeza.WebServices.ALUserGroupManagementWS.ALServiceHeader();
					// Convert.ToUInt64 throws on a non-numeric ID and turns null into 0; any
					// exception here is rethrown to the caller rather than turned into error XML.
					objALStructServiceHeader.SessionID = Convert.ToUInt64(base.SessionID);
					objALStructServiceHeader.UserID = Convert.ToUInt64(base.UserID);
					objALStructServiceHeader.Language = base.CurrentLanguage;
					objALStructServiceHeader.TenantName = base.TenantName;
					objUserGroup.ALServiceHeaderValue = objALStructServiceHeader;

					// call updateUser to update user.
					base.ErrorXML = objUserGroup.updateUser(ref InputXml);
				}
				else
				{
					return ALSolutionCommon.PrepareErrorXML("DAM Webservice not found.");
				}
			}
			catch (Exception appException)
			{
				throw appException;
			}
			return base.ErrorXML;
		}
		///<summary>
		///Get User's Preferences
		///</summary>
		///<param name="DAMUserPesonalizationInfo">
		///XML OutputFormat containing User details received from webservice
		/// <UserDetails id="11223344">
		///		<USERINFO>
		///			<USERTYPE>Administrator</USERTYPE>
		///			<NAME>Admin</NAME>
		///			<DISPLAYNAME>Admin</DISPLAYNAME>
		///		</USERINFO>
		///		<USERACCOUNTDETAILS>
		///			<USER_ID>456</USER_ID>
		///			<USER_REF_KEY/>
		///			<TENANTID>234</TENANTID>
		///			<TENANTNAME/>
		///			<USER_NAME/>
		///			<USER_LOGIN/>
		///			<USER_PASSWORD/>
		///			<USER_ACTIVE_YN>Y</USER_ACTIVE_YN>
		///			<USER_LOCKED_YN>N</USER_LOCKED_YN>
		///			<USER_OPERATOR_YN>Y</USER_OPERATOR_YN>
		///			<USER_OPERATOR_ROLE/>
		///			<USER_ADMIN_YN>N</USER_ADMIN_YN>
		///			<USER_ADMIN_ROLE/>
		///			<PERSONNEL_ID>1</PERSONNEL_ID>
		///			<USEROBJECT/>
		///		</USERACCOUNTDETAILS>
		///		<USERACCOUNTPREFERENCE>ocean-blue</USERACCOUNTPREFERENCE>
		///		<DAMROOTFOLDERS>
		///			<VAULTINFO NAME="SOLUTION_VAULT" ID="11111"/>
		///		</DAMROOTFOLDERS>
		/// </UserDetails>
		///</param>
		/// <returns>Error message if any error exception is thrown</returns>
		public string GetDAMUserPesonalization(ref string DAMUserPesonalizationInfo)
		{
			string DocumentResult = null;
			try
			{
				// DocumentResult is never read afterwards. Any exception is returned as error XML
				// holding its message, so this method reports failures instead of throwing them.
				return this.GetUserPesonalizationAndPredefineQrys(ref DAMUserPesonalizationInfo, ref DocumentResult);
			}
			catch (Exception appException)
			{
				return (ALSolutionCommon.PrepareErrorXML(appException.Message));
			}
		}
		#endregion
	}
}
