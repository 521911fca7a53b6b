/*
 * Holds expression text in four parts and converts it explicitly to syreMex.Data.ExpressionData,
 * adding a fifth argument derived from those parts.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class ExpressionData
    {
        public string Main = "";
        public string Method = "";
        public string UsingNamespace = "";
        public string Reference = "";



        public ExpressionData(string main, string method,string usingNamespace, string reference)
        {
            Main = main;
            Method = method;
            UsingNamespace = usingNamespace;
            Reference = reference;
        } 
        public static explicit operator syreMex.Data.ExpressionData(ExpressionData data)
        {
            // The fifth argument is true when Method, Reference or UsingNamespace is non-empty.
            // Main is not tested, so Main set to "a" with the other three empty gives false.
            return new syreMex.Data.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference, !string.IsNullOrEmpty(data.Method) || !string.IsNullOrEmpty(data.Reference) || !string.IsNullOrEmpty(data.UsingNamespace));
        }
    }
}
