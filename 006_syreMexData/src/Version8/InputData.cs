/*
 * Serializable input records. An InputData names a file and a plugin and holds a list of
 * InputChildData entries. Its explicit operator converts that list by calling the child operator
 * on each entry, keeping their order.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version8
{
    [Serializable]
    public class InputData
    {
        public string Filename = "";
        public string PluginName = "";
        public List<InputChildData> ChildrenData;

        public static explicit operator Data.InputData(InputData data)
        {
            Data.InputData input = new Data.InputData();

            input.Filename = data.Filename;
            input.PluginName = data.PluginName;

            // A fresh list receives the converted children in the same order as the source.
            // ChildrenData must be non-null, and an empty list gives an empty result.
            input.ChildrenData = new List<Data.InputChildData>();
            for (int i = 0; i < data.ChildrenData.Count; i++)
            {
                input.ChildrenData.Add((Data.InputChildData)data.ChildrenData[i]);
            }
            return input;
        }
    }

    [Serializable]
    public class InputChildData
    {
        public string PluginName = "";
        public long InputCode = 0;
        public syreMex.Plugin.Utils.MediaType Type;
        public string ItemName = "";
        public string ItemDir = "";
        public int Turn = 0;
        public int Depth = 0;

        /// <summary>
        /// Copies every field one to one into a new syreMex.Data.InputChildData. Type is carried
        /// over without conversion.
        /// </summary>
        public static explicit operator Data.InputChildData(InputChildData data)
        {
            Data.InputChildData inputchild = new Data.InputChildData();
            inputchild.PluginName = data.PluginName;
            inputchild.InputCode = data.InputCode;
            inputchild.Type = data.Type;
            inputchild.ItemName = data.ItemName;
            inputchild.ItemDir = data.ItemDir;
            inputchild.Turn = data.Turn;
            inputchild.Depth = data.Depth;
            return inputchild;
        }
    }
}
