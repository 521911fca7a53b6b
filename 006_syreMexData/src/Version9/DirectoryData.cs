/*
 * A named directory node with depth, order and child nodes, converted explicitly to
 * syreMex.Data.DirectoryData by recursing through the children.
 */
using System;

namespace syreMex.Data.Version9
{
    [Serializable()]
    public class DirectoryData
    {
        public string Name = "";
        public int Depth;
        public int Turn;
        public DirectoryData[] Children;

        public static explicit operator syreMex.Data.DirectoryData(DirectoryData data)
        {
            syreMex.Data.DirectoryData output = new syreMex.Data.DirectoryData();

            // Name fills both Name and BaseName on the output.
            output.Name = output.BaseName = data.Name;
            output.Depth = data.Depth;
            output.Turn = data.Turn;

            // Children must be non-null at every level, so a leaf needs an empty array; the
            // recursion goes as deep as the tree.
            output.Children = new syreMex.Data.DirectoryData[data.Children.Length];

            for (int i = 0; i < output.Children.Length; i++)
            {
                output.Children[i] = (syreMex.Data.DirectoryData)data.Children[i];
            }

            return output;
        }

    }
}
