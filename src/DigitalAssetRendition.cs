	/*
	 * Sends asset rendition requests to the DAM web service, choosing create or update from the
	 * operation name. It always returns XML text and never throws: failures and a missing service
	 * URL become error XML built by ALSolutionCommon.PrepareErrorXML.
	 */
	using System;
using System.Xml.XPath;

using Welbeza.Solutions.Facade.CommonFacade;
using Welbeza.Solutions.Common;
using Welbeza.Solutions.Core;
using Welbeza.WebServices.ALSearchWS;
using Welbeza.WebServices.ALDAMWS;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Class for DAM Asset Retional.
    /// </summary>
    public class DigitalAssetRendition : DamFacadeBase
    {
        #region Constructor

        public DigitalAssetRendition(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }
        #endregion Constructor

        #region Public Methods
        public string ManageDigitalAssetRendition(string InputXml, string OperationType)
        {
            string ResultXML = "";
            string WebServiceURL = "";
            ALServiceHeader RequestHeader = null;
            ALDAMWS ObjDAMWS = null;

            try
            {
                // The header carries the session and user identity from the constructor; the
                // service URL is looked up by the ALDAMWS key.
                RequestHeader = GetRequestHeader();
                WebServiceURL = base.GetWebServiceURL("ALDAMWS");
                if (!string.IsNullOrEmpty(WebServiceURL))
                {
                    ObjDAMWS = new ALDAMWS();
                    ObjDAMWS.ALServiceHeaderValue = RequestHeader;
                    ObjDAMWS.Url = WebServiceURL;

                    // Operation names are matched case-insensitively. Any other name calls nothing
                    // and returns an empty string, and a null name throws inside the try, so it
                    // comes back as error XML.
                    switch (OperationType.ToUpper())
                    {
                        case "CREATE":
                            // CreateAssetRendition takes InputXml by ref, but only the local
                            // parameter changes; the caller receives only ResultXML.
                            ResultXML = ObjDAMWS.CreateAssetRendition(ref InputXml);
                            break;
                        case "MODIFY":
                            ResultXML = ObjDAMWS.UpdateAssetRendition(InputXml);
                            break;
                    }
                    if (!string.IsNullOrEmpty(ResultXML))
                        return ResultXML;
                    else
                        return ResultXML;
                }
                else
                {
                    ResultXML = ALSolutionCommon.PrepareErrorXML("DAMWebService not Found.");
                    return ResultXML;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including service and header conversion errors, is returned as
                // error XML built from its message.
                ResultXML = ALSolutionCommon.PrepareErrorXML(ex.Message);
                return ResultXML;
            }
        }
        #endregion
    }

}
