/*
 * A serializable timeline record and its explicit operator into syreMex.Data.TimeLineData. The
 * operator rebuilds SpecialData through ConvertSpecialData and chooses the material conversion by
 * runtime type. It converts each effect and the interpolation, then copies the name, position,
 * code and flag fields one by one. SpecialData, Material and Effects must all be non-null for the
 * conversion to finish.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version9
{
    [Serializable]
    public class TimeLineData
    {
        public string ParentFilename = "";
        public string ParentPluginName = "";
        public string Filename = "";
        public string PluginName = "";
        public string TimelineName = "";
        public bool Enable = true;
        public Dictionary<string, object> SpecialData;

        public MaterialData Material;
        public EffectData[] Effects;
        public FrameInterpolation Interpolation;

        public long InputCode = 0;
        public int MediaPosition = 0;
        public int StartPosition = 0;
        public int EndPosition = 0;
        public int Duration = 0;
        public int Turn = 0;
        public int TimelineCode = 0;

        public bool Reverse = false;
        public bool Shy = false;
        public bool FixPoint = false;
        public bool SlipPoint = false;

        public static explicit operator Data.TimeLineData(TimeLineData data)
        {
            Data.TimeLineData timeline = new Data.TimeLineData();

            // A new dictionary keeps the same keys. Each value passes through ConvertSpecialData,
            // so only TextMaterialData values change type and the rest stay the same objects.
            var temp = new Dictionary<string, object>();
            foreach(var key in data.SpecialData.Keys)
            {
                temp.Add(key, ConvertSpecialData(data.SpecialData[key]));
            }
            timeline.SpecialData = temp;

            // The inner cast to the concrete class selects its user-defined operator, because
            // those are chosen by static type. Every listed class derives directly from
            // MaterialData, so the order of the checks does not change the outcome. Anything
            // unmatched, including a plain MaterialData, is cast to AudioMaterialData and throws
            // InvalidCastException unless it is one.
            if (data.Material is GDIMaterialData)
                timeline.Material = (Data.GDIMaterialData)(GDIMaterialData)data.Material;
            else if (data.Material is GDICompositionMaterialData)
                timeline.Material = (Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
            else if (data.Material is Ex2DMaterialData)
                timeline.Material = (Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
            else if (data.Material is Ex2DCompositionMaterialData)
                timeline.Material = (Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
            else if (data.Material is OpenGLMaterialData)
                timeline.Material = (Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
            else if (data.Material is OpenGLCompositionMaterialData)
                timeline.Material = (Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
            else if (data.Material is OpenGLCameraMaterialData)
                timeline.Material = (Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
            else
                timeline.Material = (Data.AudioMaterialData)(AudioMaterialData)data.Material;

            // Effects must be non-null. The converted array keeps the same length and order.
            Data.EffectData[] effect = new Data.EffectData[data.Effects.Length];
            for (int i = 0; i < effect.Length; i++)
            {
                effect[i] = (Data.EffectData)data.Effects[i];
            }
            timeline.Effects = effect;

            timeline.Interpolation = (Data.FrameInterpolation)data.Interpolation;

            // The remaining fields are plain strings, numbers and flags, copied without
            // conversion.
            timeline.ParentFilename = data.ParentFilename;
            timeline.ParentPluginName = data.ParentPluginName;
            timeline.Filename = data.Filename;
            timeline.PluginName = data.PluginName;
            timeline.TimelineName = data.TimelineName;
            timeline.InputCode = data.InputCode;
            timeline.MediaPosition = data.MediaPosition;
            timeline.StartPosition = data.StartPosition;
            timeline.EndPosition = data.EndPosition;
            timeline.Duration = data.Duration;
            timeline.Turn = data.Turn;
            timeline.TimelineCode = data.TimelineCode;
            timeline.Enable = data.Enable;
            timeline.Reverse = data.Reverse;
            timeline.Shy = data.Shy;
            timeline.FixPoint = data.FixPoint;
            timeline.SlipPoint = data.SlipPoint;

            return timeline;
        }

        /// <summary>
        /// Returns a converted syreMex.Data.TextMaterialData for a TextMaterialData value. Any
        /// other value, including null, is returned as the same object.
        /// </summary>
        private static object ConvertSpecialData(object data)
        {
            if (data is TextMaterialData)
            {
                return (Data.TextMaterialData)(TextMaterialData)data;
            }
            return data;
        }
    }
}
