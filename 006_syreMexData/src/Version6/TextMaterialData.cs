/*
 * Converts Version6 text material and its animators into the current syreMex.Data types.
 * TimeLineData reaches this through its special-data conversion, and each animator is cast one by
 * one before the material is built.
 */
using System;
using System.Collections.Generic;

using syreMex.Plugin.Utils;

namespace syreMex.Data.Version6
{
    [Serializable]
    public class TextMaterialData
    {
        public bool EnableExpression;
        public ExpressionData Expression;
        public Dictionary<string, KeyFrame[]> Property;
        public TextAnimatorData[] Animator;

        /// <summary>
        /// The result comes from the target's constructor rather than from field assignment;
        /// Property is passed as the same dictionary, so its KeyFrame arrays stay shared with the
        /// source.
        /// </summary>
        public static explicit operator syreMex.Data.TextMaterialData(Version6.TextMaterialData data)
        {
            var an = new syreMex.Data.TextAnimatorData[data.Animator.Length];

            for (int i = 0; i < an.Length; i++)
            {
                an[i] = (syreMex.Data.TextAnimatorData)data.Animator[i];
            }

            return new syreMex.Data.TextMaterialData(data.EnableExpression, (syreMex.Data.ExpressionData)data.Expression, data.Property, an);
        }
    }

    [Serializable]
    public class TextAnimatorData
    {
        public Dictionary<string, KeyFrame[]> Property;
        public string AnimatorName = "";
        public int Turn;
        public int AnimatorCode;
        public ExpressionData Expression;
        public bool Enable = true;
        public bool EnableExpression;

        public static explicit operator syreMex.Data.TextAnimatorData(Version6.TextAnimatorData data)
        {
            var result = new syreMex.Data.TextAnimatorData();

            result.AnimatorName = data.AnimatorName;
            result.AnimatorCode = data.AnimatorCode;
            result.Enable = data.Enable;
            result.EnableExpression = data.EnableExpression;
            result.Expression = (syreMex.Data.ExpressionData)data.Expression;
            // Property is shared by reference, as in the material conversion above, while
            // Expression goes through its own explicit operator.
            result.Property = data.Property;
            result.Turn = data.Turn;

            return result;
        }
    }
}
