/*
 * Converts a Version6 timeline into the current syreMex.Data.TimeLineData. Special data is rebuilt
 * into a new dictionary. The material is matched to one of eight Version6 material types and cast
 * to its counterpart. Effects are cast one by one, and the remaining fields are copied as is.
 * ConvertSpecialData is where text material values get converted, and CompositionData's operator
 * calls this operator for each timeline.
 */
using System;
using System.Collections.Generic;

using syreMex.Data;

namespace syreMex.Data.Version6
{
    [Serializable]
    public class TimeLineData
    {
        public string ParentFilename = "";
        public string ParentPluginName = "";
        public Dictionary<string, object> SpecialData;

        public MaterialData Material;
        public EffectData[] Effects;

        public FrameInterpolation Interpolation;

        public string Filename = "";
        public string PluginName = "";
        public string TimelineName = "";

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

        public static explicit operator syreMex.Data.TimeLineData(Version6.TimeLineData data)
        {
            var result = new syreMex.Data.TimeLineData();

            //マテリアル初期化
            //タイムラインエフェクト初期化
            {
                // Filling a new dictionary leaves the Version6 object's entries untouched; a null
                // SpecialData throws when Keys is read.
                var dic = new Dictionary<string, object>();

                // The keys come from a single dictionary, so Add never sees a duplicate; each
                // value goes through ConvertSpecialData.
                foreach (string item in data.SpecialData.Keys) dic.Add(item, ConvertSpecialData(data.SpecialData[item]));

                result.SpecialData = dic;
            }

            {
                {
                    // The checks run in order and the first match wins, so a type deriving from an
                    // earlier-tested one would take that earlier branch.
                    if (data.Material is Version6.GDIMaterialData)
                    {
                        result.Material = (syreMex.Data.GDIMaterialData)(Version6.GDIMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.GDICompositionMaterialData)
                    {
                        result.Material = (syreMex.Data.GDICompositionMaterialData)(Version6.GDICompositionMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.Ex2DMaterialData)
                    {
                        result.Material = (syreMex.Data.Ex2DMaterialData)(Version6.Ex2DMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.Ex2DCompositionMaterialData)
                    {
                        result.Material = (syreMex.Data.Ex2DCompositionMaterialData)(Version6.Ex2DCompositionMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.OpenGLMaterialData)
                    {
                        result.Material = (syreMex.Data.OpenGLMaterialData)(Version6.OpenGLMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.OpenGLCompositionMaterialData)
                    {
                        result.Material = (syreMex.Data.OpenGLCompositionMaterialData)(Version6.OpenGLCompositionMaterialData)data.Material;
                    }
                    else if (data.Material is Version6.OpenGLCameraMaterialData)
                    {
                        result.Material = (syreMex.Data.OpenGLCameraMaterialData)(Version6.OpenGLCameraMaterialData)data.Material;
                    }
                    else
                    {
                        // Anything that matched none of the seven tests is cast as
                        // AudioMaterialData, which throws InvalidCastException if it is some other
                        // type.
                        result.Material = (syreMex.Data.AudioMaterialData)(Version6.AudioMaterialData)data.Material;
                    }
                }
                //マテリアルキャスト

                var eff = new syreMex.Data.EffectData[data.Effects.Length];

                // Effects keep their order and count; a null Effects throws at the Length read
                // above.
                for (int i = 0; i < eff.Length; i++)
                {
                    eff[i] = (syreMex.Data.EffectData)data.Effects[i];
                }

                result.Effects = eff;
                //エフェクトキャスト
            }

            // The flags cast keeps the bit pattern, so Mix | Seamless (3) stays 3 in the target
            // enum.
            result.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;

            result.ParentFilename = data.ParentFilename;
            result.ParentPluginName = data.ParentPluginName;
            result.Filename = data.Filename;
            result.PluginName = data.PluginName;
            result.TimelineName = data.TimelineName;

            // Positions, duration, turn and codes are copied as plain numbers with no range
            // checks.
            result.InputCode = data.InputCode;
            result.MediaPosition = data.MediaPosition;
            result.StartPosition = data.StartPosition;
            result.EndPosition = data.EndPosition;
            result.Duration = data.Duration;
            result.Turn = data.Turn;

            result.TimelineCode = data.TimelineCode;

            result.Enable = data.Enable;
            result.Reverse = data.Reverse;
            result.Shy = data.Shy;
            result.FixPoint = data.FixPoint;
            result.SlipPoint = data.SlipPoint;

            return result;
        }

        /// <summary>
        /// Only Version6.TextMaterialData values are converted; anything else, including null, is
        /// returned as the same object.
        /// </summary>
        private static object ConvertSpecialData(object data)
        {
            if (data is Version6.TextMaterialData)
            {
                return (syreMex.Data.TextMaterialData)(Version6.TextMaterialData)data;
            }

            return data;
        }
    }
}
