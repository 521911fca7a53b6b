/*
 * Holds a Version5 effect and converts it field by field into the syreMex.Data EffectData type.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class EffectData
    {
        public string EffectName = "";
        public bool Enable = true;
        public Dictionary<string, KeyFrame[]> Propertys;
        public int Turn;
        public int EffectCode;
        public ExpressionData Expression;
        public bool EnableExpression;

        public static explicit operator syreMex.Data.EffectData(EffectData data)
        {
            var returnValue = new syreMex.Data.EffectData();
            returnValue.EffectName = data.EffectName;
            returnValue.Enable = data.Enable;
            // The field name changes from Propertys to Property. The dictionary is assigned by
            // reference, so source and result share one dictionary and its keyframe arrays.
            returnValue.Property = data.Propertys;
            returnValue.Turn = data.Turn;
            returnValue.EffectCode = data.EffectCode;
            // Converted through the Version5 ExpressionData operator, which reads its fields, so
            // Expression must be set.
            returnValue.Expression = (syreMex.Data.ExpressionData)data.Expression;
            returnValue.EnableExpression = data.EnableExpression;
            return returnValue;
        }
    }

}
