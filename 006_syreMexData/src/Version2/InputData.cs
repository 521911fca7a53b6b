/*
 * An input file with its plugin name and child entries, converted explicitly to
 * syreMex.Data.InputData.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class InputData
    {
        public string Filename = "";
        public string PluginName = "";
        public List<InputChildData> ChildrenData;
        public static explicit operator syreMex.Data.InputData(InputData data)
        {
            syreMex.Data.InputData output = new syreMex.Data.InputData();
            output.Filename = data.Filename;
            output.PluginName = data.PluginName;

            // A new list is always built and filled in order, so the output never shares the
            // source list. A null ChildrenData throws, and an empty one gives an empty list.
            output.ChildrenData = new List<syreMex.Data.InputChildData>();
            for (int i = 0; i < data.ChildrenData.Count; i++)
            {
                output.ChildrenData.Add((syreMex.Data.InputChildData)data.ChildrenData[i]);
            }
            
            return output;
        }

    }
}
