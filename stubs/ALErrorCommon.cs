// Stand-in for the platform's ALErrorCommon helper: collects errors into one error-collection XML.
using System;
using System.Security;
using System.Text;

namespace Welbeza
{
    /// <summary>Collects errors of one operation into ERRORCOLLECTION XML.</summary>
    public class ALErrorCommon
    {
        private StringBuilder sb_Errors = new StringBuilder();

        /// <summary>Adds one error: its code, where it happened, the exception's message and any inner error XML.</summary>
        public void AppendError(string ErrorCode, string ClassName, string MethodName, Exception Ex, string InnerErrorXML)
        {
            sb_Errors.Append("<ERROR>");
            sb_Errors.AppendFormat("<ERRORCODE>{0}</ERRORCODE>", SecurityElement.Escape(ErrorCode ?? ""));
            sb_Errors.AppendFormat("<CLASSNAME>{0}</CLASSNAME><METHODNAME>{1}</METHODNAME>", SecurityElement.Escape(ClassName ?? ""), SecurityElement.Escape(MethodName ?? ""));
            sb_Errors.AppendFormat("<ERRORMESSAGE>{0}</ERRORMESSAGE>", Ex == null ? "" : SecurityElement.Escape(Ex.Message));
            if (!string.IsNullOrEmpty(InnerErrorXML))
                sb_Errors.AppendFormat("<INNERERROR>{0}</INNERERROR>", InnerErrorXML);
            sb_Errors.Append("</ERROR>");
        }

        /// <summary>The errors collected so far, or null when there are none.</summary>
        public string ErrorCollectionXML
        {
            get { return sb_Errors.Length == 0 ? null : "<ERRORCOLLECTION>" + sb_Errors + "</ERRORCOLLECTION>"; }
        }
    }
}
