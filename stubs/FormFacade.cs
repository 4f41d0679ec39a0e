// Stand-in for the platform's FormFacade: the delimiter conversion of form field values.
using System;
using System.Collections.Generic;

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
            List<string> lst_Parts = new List<string>();
            foreach (string str_Part in (Input ?? "").Split(new[] { ValueDelimiter }, StringSplitOptions.RemoveEmptyEntries))
                if (str_Part.Trim().Length > 0)
                    lst_Parts.Add(str_Part.Trim());
            Parts = lst_Parts.ToArray();
            Converted = string.Join(Separator ?? "", Parts);
            return null;
        }
    }
}
