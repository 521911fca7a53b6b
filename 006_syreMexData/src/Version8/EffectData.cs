/*
 * A serializable effect record whose explicit operator copies each field into a new
 * syreMex.Data.EffectData and converts only the expression.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version8
{
    [Serializable]
    public class EffectData
    {
        public string EffectName = "";
        public bool Enable = true;
        public Dictionary<string, KeyFrame[]> Propertys;
        public int Turn = 0;
        public int EffectCode = 0;
        public ExpressionData Expression;
        public bool EnableExpression;

        public static explicit operator Data.EffectData(EffectData data)
        {
            Data.EffectData effect = new Data.EffectData();
            effect.EffectName = data.EffectName;
            effect.Enable = data.Enable;
            // The dictionary is assigned, not copied, so both objects share the same KeyFrame
            // arrays. The field is Propertys here and Property on the target.
            effect.Property = data.Propertys;
            effect.Turn = data.Turn;
            effect.EffectCode = data.EffectCode;
            // Expression must be set, because its conversion reads Main and the other strings
            // directly.
            effect.Expression = (Data.ExpressionData)data.Expression;
            effect.EnableExpression = data.EnableExpression;
            return effect;
        }
    }
}
