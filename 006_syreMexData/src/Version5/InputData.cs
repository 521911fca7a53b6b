/*
 * Converts a Version5 input file entry into the syreMex.Data InputData type: its file name, plugin
 * name and list of child records.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class InputData
    {
        public string Filename = "";
        public string PluginName = "";
        public List<InputChildData> ChildrenData;

        public static explicit operator syreMex.Data.InputData(InputData data)
        {
            var returnValue = new syreMex.Data.InputData();
            returnValue.Filename = data.Filename;
            returnValue.PluginName = data.PluginName;
            // A new list is filled with each child converted in index order. ChildrenData must be
            // non-null, and an empty list yields an empty result.
            returnValue.ChildrenData = new List<syreMex.Data.InputChildData>();
            for (int i = 0; i < data.ChildrenData.Count; i++)
            {
                returnValue.ChildrenData.Add((syreMex.Data.InputChildData)data.ChildrenData[i]);
            }
            return returnValue;
        }
    }
}
