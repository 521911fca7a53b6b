/*
 * One child entry of an input, made of plugin name, input code and media type; the explicit
 * operator copies it field by field into syreMex.Data.InputChildData.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class InputChildData
    {
        public string PluginName = "";
        public long InputCode;
        public MediaType Type;
        public static explicit operator syreMex.Data.InputChildData(InputChildData data)
        {
            syreMex.Data.InputChildData output = new syreMex.Data.InputChildData();

            output.PluginName = data.PluginName;
            output.InputCode = data.InputCode;
            output.Type = data.Type;

            return output;
        }

    }
}
