// Stand-in for the platform's cart SOAP service proxy (ALCartWS): copies items into the caller's cart in the
// in-process DAM store; nothing goes over a network.
namespace Welbeza.WebServices.ALCartWS
{
    /// <summary>Session header of the cart service.</summary>
    public class ALServiceHeader
    {
        /// <summary>Numeric session id.</summary>
        public ulong SessionID { get; set; }
        /// <summary>Numeric user id.</summary>
        public ulong UserID { get; set; }
        /// <summary>Caller's language.</summary>
        public string Language { get; set; }
        /// <summary>Caller's tenant.</summary>
        public string TenantName { get; set; }
    }

    /// <summary>Cart service proxy.</summary>
    public class ALCartWS
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }
        /// <summary>The caller's session header.</summary>
        public ALServiceHeader ALServiceHeaderValue { get; set; }

        /// <summary>
        /// Puts the sections, collections and assets the XML names into the caller's cart (the cart its CARTID
        /// attribute names, else the caller's own), as the DAM service does. Null on success, else error XML.
        /// </summary>
        public string CopyToCart(string CartContentXml)
        {
            Welbeza.WebServices.ALDAMWS.ALDAMWS obj_DamService = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
            if (ALServiceHeaderValue != null)
                obj_DamService.ALServiceHeaderValue = new Welbeza.WebServices.ALDAMWS.ALServiceHeader
                {
                    SessionID = ALServiceHeaderValue.SessionID,
                    UserID = ALServiceHeaderValue.UserID,
                    Language = ALServiceHeaderValue.Language,
                    TenantName = ALServiceHeaderValue.TenantName
                };
            return obj_DamService.CopyToCart(CartContentXml);
        }
    }
}
