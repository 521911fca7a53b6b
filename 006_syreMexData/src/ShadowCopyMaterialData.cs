/*
 * Material data that adds nothing to InputMaterialData beyond a conversion to its Version10
 * namesake.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
    [Serializable]
    public class ShadowCopyMaterialData : InputMaterialData
    {
        public ShadowCopyMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property)
            : base(enableExpression, expression, property)
        {
        }

        public static explicit operator Version10.ShadowCopyMaterialData(ShadowCopyMaterialData data)
        {
            // The expression is converted, but Property is passed as the same dictionary instance,
            // so both objects share its entries.
            Version10.ShadowCopyMaterialData res = new Version10.ShadowCopyMaterialData(data.EnableExpression, (Version10.ExpressionData)data.Expression, data.Property);
            
            return res;
        }
    }
}
