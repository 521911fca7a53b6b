/*
 * Version4 input records and their children convert up to their current Data counterparts.
 * InputData keeps Filename and PluginName and rebuilds ChildrenData as a new list. Each child is
 * converted in order through the InputChildData operator, which copies its six fields one to one.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version4
{
    [Serializable]
    public class InputData
    {
        public string Filename = "";
        public List<InputChildData> ChildrenData;
        public string PluginName = "";

        public static explicit operator Data.InputData(InputData data)
        {
            Data.InputData res = new Data.InputData();
            res.Filename = data.Filename;
            res.PluginName = data.PluginName;
            res.ChildrenData = new List<Data.InputChildData>();
            // ChildrenData must be non-null, because Count is read first. An empty list yields an
            // empty new list. A null child reaches the child operator, which reads its fields and
            // throws.
            for (int i = 0; i < data.ChildrenData.Count; i++)
            {
                res.ChildrenData.Add((Data.InputChildData)data.ChildrenData[i]);
            }
            return res;
        }
    }

    [Serializable]
    public class InputChildData
    {
        public string PluginName = "";
        public long InputCode;
        public MediaType Type;
        public string ItemName = "";
        public string ItemDir = "";
        public int Turn;

        public static explicit operator Data.InputChildData(InputChildData data)
        {
            Data.InputChildData res = new Data.InputChildData();
            res.PluginName = data.PluginName;
            res.InputCode = data.InputCode;
            res.Type = data.Type;
            res.ItemName = data.ItemName;
            res.ItemDir = data.ItemDir;
            res.Turn = data.Turn;
            return res;
        }
    }
}
