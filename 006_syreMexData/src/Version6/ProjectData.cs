/*
 * Converts a Version6 project into the current syreMex.Data.ProjectData by casting every
 * composition, every input and the directory through their Version6 explicit operators, which in
 * turn reach the settings and timelines.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version6
{
    [Serializable]
    public class ProjectData
    {
        public InputData[] Inputs;
        public CompositionData[] Compositions;

        public DirectoryData Directory;

        public KeyValuePair<long, int>[] TabTurn;

        public string ProjectName = "";
        public string ProjectPath = "";

        public long ProjectCode;

        public static explicit operator syreMex.Data.ProjectData(Version6.ProjectData data)
        {
            var result = new syreMex.Data.ProjectData();

            // Both arrays take the source lengths, so a null Compositions or Inputs throws before
            // any element is converted.
            var comp = new syreMex.Data.CompositionData[data.Compositions.Length];
            var inputs = new syreMex.Data.InputData[data.Inputs.Length];

            for (int i = 0; i < comp.Length; i++)
            {
                comp[i] = (syreMex.Data.CompositionData)data.Compositions[i];
            }

            for (int i = 0; i < inputs.Length; i++)
            {
                inputs[i] = (syreMex.Data.InputData)data.Inputs[i];
            }

            result.Compositions = comp;
            result.Inputs = inputs;
            result.Directory = (syreMex.Data.DirectoryData)data.Directory;
            // The TabTurn array is assigned, not copied, so the source and the result share one
            // array instance.
            result.TabTurn = data.TabTurn;
            result.ProjectName = data.ProjectName;
            result.ProjectPath = data.ProjectPath;
            result.ProjectCode = data.ProjectCode;

            return result;
        }
    }
}
