/*
 * Converts a whole Version5 project into the syreMex.Data ProjectData type. It delegates to the
 * composition, input and directory conversions, then copies the name, path and code. Compositions
 * and Inputs must be non-null arrays and Directory a non-null tree, since all three are read; each
 * array keeps its length and order.
 */
using System;
using System.IO;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class ProjectData
    {
        public string ProjectName = "";
        public string ProjectPath = "";
        public InputData[] Inputs;
        public CompositionData[] Compositions;
        public DirectoryData Directory;
        public long ProjectCode;

        public static explicit operator syreMex.Data.ProjectData(ProjectData data)
        {
            var returnValue = new syreMex.Data.ProjectData();
            var compositions = new syreMex.Data.CompositionData[data.Compositions.Length];
            var inputs = new syreMex.Data.InputData[data.Inputs.Length];

            for (int i = 0; i < compositions.Length; i++)
            {
                compositions[i] = (syreMex.Data.CompositionData)data.Compositions[i];
            }

            for (int i = 0; i < inputs.Length; i++)
            {
                inputs[i] = (syreMex.Data.InputData)data.Inputs[i];
            }

            returnValue.Compositions = compositions;
            returnValue.Inputs = inputs;
            // The root cast converts the whole directory tree recursively, giving every node a
            // BaseName equal to its Name.
            returnValue.Directory = (syreMex.Data.DirectoryData)data.Directory;
            returnValue.ProjectName = data.ProjectName;
            returnValue.ProjectPath = data.ProjectPath;
            returnValue.ProjectCode = data.ProjectCode;
            return returnValue;
        }
    }

}
