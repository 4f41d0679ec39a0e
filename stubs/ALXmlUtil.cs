// Stand-in for the platform's ALXmlUtil helper: quotes a value as an XPath string literal.
namespace Welbeza.Solutions.Facade.CommonFacade
{
    /// <summary>XML helpers.</summary>
    public class ALXmlUtil
    {
        /// <summary>
        /// The value as an XPath string literal: 'x', "x", or concat(...) when it holds both kinds of quote.
        /// </summary>
        public static string GetXpathValueString(string Value)
        {
            Value = Value ?? "";
            if (Value.IndexOf('\'') < 0)
                return "'" + Value + "'";
            if (Value.IndexOf('"') < 0)
                return "\"" + Value + "\"";
            return "concat('" + Value.Replace("'", "', \"'\", '") + "')";
        }
    }
}
