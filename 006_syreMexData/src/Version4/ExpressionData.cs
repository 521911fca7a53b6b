/*
 * Holds a Version4 expression as four strings and converts it to the current ExpressionData,
 * adding a computed flag.
 */
using System;

namespace syreMex.Data.Version4
{
    [Serializable]
    public class ExpressionData
    {
        public string Main = "";
        public string Method = "";
        public string UsingNamespace = "";
        public string Reference = "";

        public ExpressionData(string main, string method, string usingNamespace, string reference)
        {
            this.Main = main;
            this.Method = method;
            this.UsingNamespace = usingNamespace;
            this.Reference = reference;
        }

        public static explicit operator Data.ExpressionData(ExpressionData data)
        {
            // The fifth argument is true when Method, Reference or UsingNamespace is non-empty.
            // Main is ignored, so Main "x" with the other three empty gives false.
            return new Data.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference,
                !string.IsNullOrEmpty(data.Method) || !string.IsNullOrEmpty(data.Reference) || !string.IsNullOrEmpty(data.UsingNamespace));
        }
    }
}
