/*
 * Holds one serializable directory tree node and converts it, together with all of its
 * descendants, into a syreMex.Data.DirectoryData.
 */
using System;

namespace syreMex.Data.Version8
{
    [Serializable]
    public class DirectoryData
    {
        public string Name = "";
        public int Depth = 0;
        public int Turn = 0;
        public DirectoryData[] Children;

        public static explicit operator Data.DirectoryData(DirectoryData data)
        {
            Data.DirectoryData dir = new Data.DirectoryData();
            // Name is written to both Name and BaseName of the new node.
            dir.Name = dir.BaseName = data.Name;
            dir.Depth = data.Depth;
            dir.Turn = data.Turn;
            // Children must be non-null. A leaf needs an empty array and gets an empty child
            // array. Each child cast re-enters this operator, so the whole subtree is converted
            // depth first.
            dir.Children = new Data.DirectoryData[data.Children.Length];
            for (int i = 0; i < dir.Children.Length; i++)
            {
                dir.Children[i] = (Data.DirectoryData)data.Children[i];
            }
            return dir;
        }
    }
}
