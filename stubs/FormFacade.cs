// Stand-in for the platform's FormFacade: the delimiter conversion of form field values.
using System;
using System.Linq;

namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>Form helpers.</summary>
    public class FormFacade : BaseFacade
    {
        // The delimiter between the items of a multi-value form field (tree view, check boxes).
        private const string ValueDelimiter = "$AL$";

        /// <summary>Creates the facade for one session.</summary>
        public FormFacade(string SessionID, string UserID, string TenantName, string CurrentLanguage)
            : base(SessionID, UserID, TenantName, CurrentLanguage) { }

        /// <summary>
        /// Splits a multi-value form field value at the form delimiter ($AL$) into its trimmed, non-empty items
        /// (Parts) and joins them with Separator (Converted). Flag is kept for the caller; the conversion is the
        /// same. Null on success, else error XML.
        /// </summary>
        public string ConvertDelimiterSeparatorToSeparator(string Input, string Separator, out string Converted, out string[] Parts, bool Flag)
        {
            Parts = (Input ?? "").Split(new[] { ValueDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            Converted = string.Join(Separator ?? "", Parts);
            return null;
        }
    }
}
