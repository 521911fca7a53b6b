/*
 * Converts an input child record from the syreMex.Data InputChildData type into the InputChildData
 * types of the Version2 through Version10 namespaces through explicit cast operators. Each
 * operator creates a new target object and copies fields by plain assignment. The copied set
 * depends on the target: Version2 and Version3 take only PluginName, InputCode and Type. Version4
 * adds ItemName, ItemDir and Turn, and Version5 to Version10 also take Depth. Fields a target does
 * not receive are simply not copied.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
    [Serializable]
    public class InputChildData
    {
        public string PluginName = "";
        /// <summary>
        /// A 64-bit value copied unchanged into every target version.
        /// </summary>
        public long InputCode;
        /// <summary>
        /// Assigned to every target without any cast, so the target field holds the same MediaType
        /// value.
        /// </summary>
        public MediaType Type;
        public string ItemName = "";
        public string ItemDir = "";
        /// <summary>
        /// Copied only to Version4 and later targets.
        /// </summary>
        public int Turn;
        /// <summary>
        /// Copied only to Version5 and later targets.
        /// </summary>
        public int Depth;

        public static explicit operator syreMex.Data.Version2.InputChildData(InputChildData data)
        {
            // Version2 gets just PluginName, InputCode and Type; item name, directory, turn and
            // depth are dropped.
            var returnValue = new syreMex.Data.Version2.InputChildData();
            // Strings are assigned as references with no default substituted, so a null PluginName
            // stays null on the target.
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version3.InputChildData(InputChildData data)
        {
            // Same three fields as the Version2 conversion.
            var returnValue = new syreMex.Data.Version3.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version4.InputChildData(InputChildData data)
        {
            // Version4 is the first target that receives ItemName, ItemDir and Turn, but it still
            // drops Depth.
            var returnValue = new syreMex.Data.Version4.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version5.InputChildData(InputChildData data)
        {
            // From Version5 on, all seven fields are copied. The Version5 through Version10
            // operators therefore have identical bodies apart from the target type.
            var returnValue = new syreMex.Data.Version5.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version6.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.Version6.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }


        public static explicit operator syreMex.Data.Version7.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.Version7.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version8.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.Version8.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }

        public static explicit operator syreMex.Data.Version9.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.Version9.InputChildData();
            returnValue.PluginName = data.PluginName;
            returnValue.InputCode = data.InputCode;
            returnValue.Type = data.Type;
            returnValue.ItemName = data.ItemName;
            returnValue.ItemDir = data.ItemDir;
            returnValue.Turn = data.Turn;
            returnValue.Depth = data.Depth;
            return returnValue;
        }

        /// <summary>
        /// Version10 takes all seven fields as well; adding a field to this class means extending
        /// each operator that should carry it.
        /// </summary>
        public static explicit operator syreMex.Data.Version10.InputChildData(InputChildData data)
        {
            var returnValue = new syreMex.Data.Version10.InputChildData();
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
