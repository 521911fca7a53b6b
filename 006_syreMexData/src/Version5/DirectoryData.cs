/*
 * Converts a Version5 directory tree into the syreMex.Data DirectoryData type, rebuilding every
 * node recursively, copying Name, Depth and Turn and converting each child in order.
 */
using System;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class DirectoryData
    {
        public string Name = "";
        public int Depth;
        public int Turn;
        public DirectoryData[] Children;

        public static explicit operator syreMex.Data.DirectoryData(DirectoryData data)
        {
            var returnValue = new syreMex.Data.DirectoryData();
            // The Version5 node has no BaseName, so the converted node gets its Name as its
            // BaseName too.
            returnValue.Name = returnValue.BaseName = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;
            returnValue.Children = new syreMex.Data.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.DirectoryData)data.Children[i];
            }
            return returnValue;
        }
    }
}
