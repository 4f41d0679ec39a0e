// Stand-in for the platform's FormFacade: the delimiter conversion of form field values.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Form helpers.</summary>
    public class FormFacade : BaseFacade
    {
        /// <summary>Creates the facade for one session.</summary>
        public FormFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>TODO</summary>
        public string ConvertDelimiterSeparatorToSeparator(string Input, string Separator, out string Converted, out string[] Parts, bool Flag)
        {
            throw new System.NotImplementedException();
        }
    }
}
