/*
 * Holds a Version5 timeline entry and converts it into the syreMex.Data TimeLineData type. The
 * conversion starts a new, empty SpecialData dictionary and chooses the material conversion by
 * testing the runtime type of Material. It converts every effect and the interpolation, then
 * copies the file, plugin, position, flag and code fields unchanged.
 */
using System;
using System.Collections.Generic;

namespace syreMex.Data.Version5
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


        public bool Reverse;
        public bool Shy;
        public bool FixPoint;
        public bool SlipPoint;

        public static explicit operator syreMex.Data.TimeLineData(TimeLineData data)
        {
			var returnValue = new syreMex.Data.TimeLineData();

			// The Version5 entry has no special data, so the result always starts with an empty
			// dictionary rather than null.
			returnValue.SpecialData = new Dictionary<string, object>();

			// Each branch casts to the concrete Version5 subclass first, so the compiler binds
			// that subclass's operator and the result keeps the matching concrete material type.
			if (data.Material is GDIMaterialData)
			{
				returnValue.Material = (syreMex.Data.GDIMaterialData)(GDIMaterialData)data.Material;

			}
			else if(data.Material is GDICompositionMaterialData)
			{
				returnValue.Material = (syreMex.Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			}
            else if (data.Material is Ex2DMaterialData)
            {
                returnValue.Material = (syreMex.Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
            }
			else if (data.Material is Ex2DCompositionMaterialData)
            {
				returnValue.Material = (syreMex.Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
            }
            else if (data.Material is OpenGLMaterialData)
            {
                returnValue.Material = (syreMex.Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
            }
			else if (data.Material is OpenGLCompositionMaterialData)
            {
				returnValue.Material = (syreMex.Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
            }
			else if (data.Material is OpenGLCameraMaterialData)
			{
				returnValue.Material = (syreMex.Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			}
			else
			{
				// Anything not matched above is treated as AudioMaterialData, so Material must be
				// one of the eight Version5 subclasses tested here.
				returnValue.Material = (syreMex.Data.AudioMaterialData)(AudioMaterialData)data.Material;
			}

            // Effects must be non-null; each converted effect shares its property dictionary with
            // the source effect.
            var effects = new syreMex.Data.EffectData[data.Effects.Length];
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i] = (syreMex.Data.EffectData)data.Effects[i];
            }
            returnValue.Effects = effects;

			returnValue.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;
            returnValue.ParentFilename = data.ParentFilename;
            returnValue.ParentPluginName = data.ParentPluginName;            
            returnValue.Filename = data.Filename;
            returnValue.PluginName = data.PluginName;
            returnValue.TimelineName = data.TimelineName;
            returnValue.InputCode = data.InputCode;
            returnValue.MediaPosition = data.MediaPosition;
            // Positions and Duration are copied as they are; no relation among them is checked or
            // recomputed here.
            returnValue.StartPosition = data.StartPosition;
            returnValue.EndPosition = data.EndPosition;
            returnValue.Duration = data.Duration;
            returnValue.Turn = data.Turn;
            returnValue.TimelineCode = data.TimelineCode;
            returnValue.Enable = data.Enable;


            returnValue.Reverse = data.Reverse;
            returnValue.Shy = data.Shy;
            returnValue.FixPoint = data.FixPoint;
            returnValue.SlipPoint = data.SlipPoint;

            return returnValue;
        }

    }

}
