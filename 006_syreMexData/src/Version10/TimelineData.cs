/*
 * Describes one timeline entry: item and parent file and plugin names, per-key special data, a
 * material, effects, interpolation, frame positions and flags. The explicit operator converts it
 * to syreMex.Data.TimeLineData in stages. Special-data values pass through ConvertSpecialData, and
 * the material is matched to its concrete type and converted. Then each effect and the
 * interpolation are converted, and the plain fields are copied last.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;
using syreMex.Plugin;
using System.Runtime.Serialization.Formatters.Binary;

namespace syreMex.Data.Version10
{
    [Serializable()]
    public class TimeLineData
    {
        public string ParentFilename = "";
        public string ParentPluginName = "";
        public string Filename = "";
        public string PluginName = "";
        public string TimelineName = "";

        /// <summary>
        /// Values may be of any type; on conversion only TextMaterialData and
        /// ShadowCopyMaterialData values are changed, and all others are carried over as the same
        /// object.
        /// </summary>
        public Dictionary<string, object> SpecialData;

        public MaterialData Material;
        public EffectData[] Effects;
        public FrameInterpolation Interpolation;
        public long InputCode;

        public int MediaPosition;
        public int StartPosition;
        public int EndPosition;

        public int Duration;

        public int Turn;
        public int TimelineCode;

        public bool Enable = true;
        public bool Reverse;
        public bool Shy;

        public bool FixPoint;
        public bool SlipPoint;

        public static explicit operator syreMex.Data.TimeLineData(TimeLineData data)
        {
            syreMex.Data.TimeLineData output = new syreMex.Data.TimeLineData();

            // A fresh dictionary is built instead of writing back into SpecialData, so the source
            // entries stay as they were. Keys are unique in the source, so Add never meets a
            // duplicate. A null SpecialData throws at the loop.
            Dictionary<string, object> dat = new Dictionary<string, object>();

            foreach (string pluginType in data.SpecialData.Keys)
            {
                dat.Add(pluginType, ConvertSpecialData(data.SpecialData[pluginType]));
            }

            output.SpecialData = dat;

            // The is-tests run top to bottom and the first match wins. Each branch casts to the
            // concrete type first so that type's own explicit operator is used. A value that
            // matches none of them falls to the audio branch, so a Material of another type fails
            // that cast.
            if (data.Material is GDIMaterialData)
            {
                output.Material = (syreMex.Data.GDIMaterialData)(GDIMaterialData)data.Material;
            }
            else if (data.Material is GDICompositionMaterialData)
            {
                output.Material = (syreMex.Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
            }
            else if (data.Material is Ex2DMaterialData)
            {
                output.Material = (syreMex.Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
            }
            else if (data.Material is Ex2DCompositionMaterialData)
            {
                output.Material = (syreMex.Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
            }
            else if (data.Material is OpenGLMaterialData)
            {
                output.Material = (syreMex.Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
            }
            else if (data.Material is OpenGLCompositionMaterialData)
            {
                output.Material = (syreMex.Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
            }
            else if (data.Material is OpenGLCameraMaterialData)
            {
                output.Material = (syreMex.Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
            }
            else
            {
                output.Material = (syreMex.Data.AudioMaterialData)(AudioMaterialData)data.Material;
            }


            // Effects must be non-null; the converted array keeps the same length and order.
            syreMex.Data.EffectData[] Effects = new syreMex.Data.EffectData[data.Effects.Length];
            for (int i = 0; i < Effects.Length; i++)
            {
                Effects[i] = (syreMex.Data.EffectData)data.Effects[i];
            }
            output.Effects = Effects;
            output.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;


            output.ParentFilename = data.ParentFilename;
            output.ParentPluginName = data.ParentPluginName;

            output.Filename = data.Filename;
            output.PluginName = data.PluginName;
            output.TimelineName = data.TimelineName;

            output.InputCode = data.InputCode;

            output.MediaPosition = data.MediaPosition;

            output.StartPosition = data.StartPosition;
            output.EndPosition = data.EndPosition;

            output.Duration = data.Duration;

            output.Turn = data.Turn;
            output.TimelineCode = data.TimelineCode;

            output.Enable = data.Enable;

            output.Reverse = data.Reverse;
            output.Shy = data.Shy;

            output.FixPoint = data.FixPoint;
            output.SlipPoint = data.SlipPoint;

            return output;
        }
        /// <summary>
        /// Returns a converted object for the two recognised material types and the input object
        /// itself otherwise, so any other plugin data survives the conversion unchanged.
        /// </summary>
        private static object ConvertSpecialData(object data)
        {
            if (data is TextMaterialData) { return (syreMex.Data.TextMaterialData)(TextMaterialData)data; }
            if (data is ShadowCopyMaterialData) { return (syreMex.Data.ShadowCopyMaterialData)(ShadowCopyMaterialData)data; }
            
            return data;
        }
    }
}
