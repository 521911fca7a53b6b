/*
 * Converts a directory tree from the syreMex.Data DirectoryData type into the DirectoryData types
 * of the Version5 through Version10 namespaces, with one explicit cast operator per target. Each
 * operator builds a new root node and copies Name, Depth and Turn. It then casts every child with
 * the same operator, so the whole tree is rebuilt depth-first in the target type. BaseName reaches
 * only the Version10 target; the Version5 to Version9 conversions drop it.
 */
using System;

namespace syreMex.Data
{
    [Serializable]
    public class DirectoryData
    {
        public string Name = "";
        /// <summary>
        /// Copied only by the Version10 conversion; the other five operators leave it behind.
        /// </summary>
        public string BaseName = "";
        public int Depth;
        public int Turn;
        /// <summary>
        /// Must be non-null on every node that is converted, because each operator reads
        /// Children.Length. A leaf needs an empty array, which yields an empty target array and
        /// ends the recursion on that branch.
        /// </summary>
        public DirectoryData[] Children;

        //キャストオペレータ
        public static explicit operator syreMex.Data.Version5.DirectoryData(DirectoryData data)
        {
            // A fresh target node is allocated for each source node, so the result shares no node
            // objects with the source tree.
            var returnValue = new syreMex.Data.Version5.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            // The target array has the same length as the source, and slot i always receives the
            // converted child i, so sibling order is kept.
            returnValue.Children = new syreMex.Data.Version5.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                // This cast calls the same operator again for the child, so the nesting of calls
                // is as deep as the tree. A root with one child that has one grandchild gives
                // three nested calls.
                returnValue.Children[i] = (syreMex.Data.Version5.DirectoryData)data.Children[i];
            }

            return returnValue;
        }

        public static explicit operator syreMex.Data.Version6.DirectoryData(DirectoryData data)
        {
            var returnValue = new syreMex.Data.Version6.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            // Same construction as the Version5 conversion, now producing Version6 nodes
            // throughout the tree.
            returnValue.Children = new syreMex.Data.Version6.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.Version6.DirectoryData)data.Children[i];
            }

            return returnValue;
        }

        public static explicit operator syreMex.Data.Version7.DirectoryData(DirectoryData data)
        {
            var returnValue = new syreMex.Data.Version7.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            returnValue.Children = new syreMex.Data.Version7.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.Version7.DirectoryData)data.Children[i];
            }

            return returnValue;
        }

        public static explicit operator syreMex.Data.Version8.DirectoryData(DirectoryData data)
        {
            var returnValue = new syreMex.Data.Version8.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            returnValue.Children = new syreMex.Data.Version8.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.Version8.DirectoryData)data.Children[i];
            }

            return returnValue;
        }

        public static explicit operator syreMex.Data.Version9.DirectoryData(DirectoryData data)
        {
            var returnValue = new syreMex.Data.Version9.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            returnValue.Children = new syreMex.Data.Version9.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.Version9.DirectoryData)data.Children[i];
            }

            return returnValue;
        }

        public static explicit operator syreMex.Data.Version10.DirectoryData(DirectoryData data)
        {
            // This is the only target that receives BaseName; for Version5 to Version9 its value
            // is lost.
            var returnValue = new syreMex.Data.Version10.DirectoryData();
            returnValue.Name = data.Name;
            returnValue.BaseName = data.BaseName;
            returnValue.Depth = data.Depth;
            returnValue.Turn = data.Turn;

            returnValue.Children = new syreMex.Data.Version10.DirectoryData[data.Children.Length];
            for (int i = 0; i < returnValue.Children.Length; i++)
            {
                returnValue.Children[i] = (syreMex.Data.Version10.DirectoryData)data.Children[i];
            }

            return returnValue;
        }
    }
}
