/*
 * Stores one effect's name, keyframed properties, enable flag, order, code and expression, and
 * converts them explicitly to syreMex.Data.EffectData.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;
using syreMex.Plugin;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class EffectData
    {
        public string EffectName = "";
        public Dictionary<string, KeyFrame[]> Propertys;

        public bool Enable = true;
        public int Turn;
        public int EffectCode;

        public ExpressionData Expression;
        public bool EnableExpression;

        public static explicit operator syreMex.Data.EffectData(EffectData data)
        {
            syreMex.Data.EffectData output = new syreMex.Data.EffectData();

            output.EffectName = data.EffectName;
            output.Enable = data.Enable;
            // The Propertys dictionary is handed over as it is, so the output's Property shares it
            // and its keyframe arrays with the source.
            output.Property = data.Propertys;
            output.Turn = data.Turn;
            output.EffectCode = data.EffectCode;
            // Goes through ExpressionData's operator, which reads Expression's fields, so
            // Expression must be non-null.
            output.Expression = (syreMex.Data.ExpressionData)data.Expression;
            output.EnableExpression = data.EnableExpression;

            return output;
        }
    }

}
