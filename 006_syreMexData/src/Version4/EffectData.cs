/*
 * Effect data in the Version4 layout that converts up to the current Data.EffectData. Its
 * Propertys field lands in the current Property field as the same dictionary instance.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version4
{
    [Serializable]
    public class EffectData
    {
        public Dictionary<String, KeyFrame[]> Propertys;
        public int Turn;
        public int EffectCode;
        public ExpressionData Expression;
        public bool EnableExpression;
        public string EffectName = "";
        public bool Enable = true;

        public static explicit operator Data.EffectData(EffectData data)
        {
            Data.EffectData res = new Data.EffectData();
            res.EffectName = data.EffectName;
            res.Enable = data.Enable;
            res.Property = data.Propertys;
            res.Turn = data.Turn;
            res.EffectCode = data.EffectCode;
            // A null Expression throws NullReferenceException here, because the Version4
            // ExpressionData operator reads data.Main without a check.
            res.Expression = (Data.ExpressionData)data.Expression;
            res.EnableExpression = data.EnableExpression;
            return res;
        }
    }
}
