/*
 * Declares the Version10 shadow-copy and text material records, both built on InputMaterialData,
 * plus the per-animator record of a text material. Each has an explicit conversion to the
 * same-named type under Data. Expressions are converted, while keyframe dictionaries pass through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version10
{
    [Serializable]
    public class ShadowCopyMaterialData : InputMaterialData
    {
        public ShadowCopyMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property) : base(enableExpression, expression, property)
        {
        }

		public static explicit operator Data.ShadowCopyMaterialData(ShadowCopyMaterialData data)
		{
			return new Data.ShadowCopyMaterialData(data.EnableExpression, (Data.ExpressionData)data.Expression, data.Property);
		}
	}

    [Serializable]
    public class TextMaterialData : InputMaterialData
    {
        public TextAnimatorData[] Animator;
        public TextMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property, TextAnimatorData[] animator) : base(enableExpression, expression, property)
        {
            this.Animator = animator;
        }

		public static explicit operator Data.TextMaterialData(TextMaterialData data)
		{
			// Animator must be non-null, since its Length sizes the result. Each animator is
			// converted in index order, and an empty array gives an empty one.
			Data.TextAnimatorData[] anim = new Data.TextAnimatorData[data.Animator.Length];
			for (int i = 0; i < anim.Length; i++)
				anim[i] = (Data.TextAnimatorData)data.Animator[i];
			return new Data.TextMaterialData(data.EnableExpression, (Data.ExpressionData)data.Expression, data.Property, anim);
		}
	}

    [Serializable]
    public class TextAnimatorData
    {
        public string AnimatorName = "";
        public Dictionary<string, KeyFrame[]> Property;
        public bool Enable = true;
        public int Turn;
        public int AnimatorCode;
        public ExpressionData Expression;
        public bool EnableExpression;
        public int BaseMode;
        
		/// <summary>
		/// Copies every field one at a time. Expression must be non-null because its operator reads
		/// its fields.
		/// </summary>
		public static explicit operator Data.TextAnimatorData(TextAnimatorData data)
		{
			Data.TextAnimatorData d = new Data.TextAnimatorData();
			d.AnimatorName = data.AnimatorName;
			d.AnimatorCode = data.AnimatorCode;
			d.BaseMode = data.BaseMode;
			d.Enable = data.Enable;
			d.EnableExpression = data.EnableExpression;
			d.Expression = (Data.ExpressionData)data.Expression;
			d.Property = data.Property;
			d.Turn = data.Turn;
			return d;
		}
    }
}
