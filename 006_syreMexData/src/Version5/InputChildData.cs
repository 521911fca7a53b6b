/*
 * Converts a Version5 input child record into the syreMex.Data InputChildData type by copying all
 * seven fields one to one. Strings are assigned as references, and the MediaType value is carried
 * over without conversion.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class InputChildData
    {
        public string PluginName = "";
        public long InputCode;
        public MediaType Type;
        public string ItemName = "";
        public string ItemDir = "";
        public int Turn;
        public int Depth;

        public static explicit operator syreMex.Data.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }
    }
}
