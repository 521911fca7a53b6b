/*
 * Stores a saved project's inputs, compositions, name, path and code. The explicit operator
 * converts it to syreMex.Data.ProjectData by converting each composition and input in order and
 * copying the rest.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using syreMex.Plugin;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class ProjectData
    {
        public InputData[] Inputs;
        public CompositionData[] Compositions;
        public long ProjectCode;

        public string ProjectName = "";
        public string ProjectPath = "";


        public static explicit operator syreMex.Data.ProjectData(ProjectData data)
        {
            syreMex.Data.ProjectData output = new syreMex.Data.ProjectData();


            // Both arrays take their length from the source, so Compositions and Inputs must be
            // non-null; empty ones give empty outputs.
            syreMex.Data.CompositionData[] compArr = new syreMex.Data.CompositionData[data.Compositions.Length];
            syreMex.Data.InputData[] inputArr = new syreMex.Data.InputData[data.Inputs.Length];


            for (int i = 0; i < compArr.Length; i++)
            {
                compArr[i] = (syreMex.Data.CompositionData)data.Compositions[i];
            }
            for (int i = 0; i < inputArr.Length; i++)
            {
                inputArr[i] = (syreMex.Data.InputData)data.Inputs[i];
            }

            output.Compositions = compArr;
            output.Inputs = inputArr;

            // Directory and TabTurn have no counterpart here, so they keep the values the target
            // type initialises them with.
            output.ProjectName = data.ProjectName;
            output.ProjectPath = data.ProjectPath;
            output.ProjectCode = data.ProjectCode;
            return output;
        }
    }
}
