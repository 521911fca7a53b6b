/*
 * A serializable project record whose explicit operator builds a syreMex.Data.ProjectData. It
 * converts each composition and input and the directory, then copies the remaining fields.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version9
{
    [Serializable]
    public class ProjectData
    {
        public string ProjectName = "";
        public string ProjectPath = "";
        public InputData[] Inputs;
        public CompositionData[] Compositions;
        public DirectoryData Directory;
        public KeyValuePair<long, int>[] TabTurn;
        public long ProjectCode;

        public static explicit operator Data.ProjectData(ProjectData data)
        {
            Data.ProjectData project = new Data.ProjectData();

            // Both arrays are sized from the source, so Compositions and Inputs must be non-null.
            // An empty array gives an empty result.
            Data.CompositionData[] compo = new syreMex.Data.CompositionData[data.Compositions.Length];
            Data.InputData[] input = new syreMex.Data.InputData[data.Inputs.Length];

            // Compositions convert before inputs. Each element goes through its own explicit
            // operator, and the order within each array is kept.
            for (int i = 0; i < compo.Length; i++)
            {
                compo[i] = (Data.CompositionData)data.Compositions[i];
            }

            for (int i = 0; i < input.Length; i++)
            {
                input[i] = (Data.InputData)data.Inputs[i];
            }

            project.Compositions = compo;
            project.Inputs = input;
            project.Directory = (Data.DirectoryData)data.Directory;
            // TabTurn is assigned by reference, so the converted project shares the same
            // KeyValuePair array.
            project.TabTurn = data.TabTurn;
            project.ProjectName = data.ProjectName;
            project.ProjectPath = data.ProjectPath;
            project.ProjectCode = data.ProjectCode;

            return project;
        }
    }
}
