/*
 * Text material data extends InputMaterialData with an array of animators, and each animator
 * carries its own property map, order, code, expression, name and flags. Both classes convert into
 * their Version6 to Version10 namesakes. The material conversion rebuilds the animator array by
 * running every animator through the TextAnimatorData operator for the same version, and it passes
 * the property dictionary across by reference. The Version6 to Version9 targets are filled field
 * by field after a parameterless constructor. Version10 takes everything through its constructor,
 * so its animators must be converted first. Only the Version7 and later animator targets receive
 * BaseMode.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
    [Serializable]
    public class TextMaterialData : InputMaterialData
    {
        /// <summary>
        /// Every conversion reads Animator.Length, so this must be non-null there. An empty array
        /// gives an empty converted array.
        /// </summary>
        public TextAnimatorData[] Animator;
        
        /// <summary>
        /// The base constructor sets the other three values first, and the given animator array is
        /// then stored as it is, without copying.
        /// </summary>
        public TextMaterialData(bool enableExpression, ExpressionData expression, Dictionary<String, KeyFrame[]> property, TextAnimatorData[] animator)
            : base(enableExpression, expression, property)
        {
            this.Animator = animator;
        }
        
        /// <summary>
        /// Expression goes through the version's ExpressionData operator, while Property stays the
        /// same dictionary instance. Later edits to that map's entries therefore show in both
        /// objects.
        /// </summary>
        public static explicit operator Version6.TextMaterialData(TextMaterialData data)
        {
            Version6.TextMaterialData res = new Version6.TextMaterialData();
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version6.ExpressionData)data.Expression;
            // A new array of the versioned element type, filled in source order, so animator
            // positions are kept.
            Version6.TextAnimatorData[] tad = new Version6.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < tad.Length; i++)
            {
                tad[i] = (Version6.TextAnimatorData)data.Animator[i];
            }
            res.Animator = tad;
            res.Property = data.Property;
            return res;
        }
        public static explicit operator Version7.TextMaterialData(TextMaterialData data)
        {
            Version7.TextMaterialData res = new Version7.TextMaterialData();
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version7.ExpressionData)data.Expression;
            Version7.TextAnimatorData[] tad = new Version7.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < tad.Length; i++)
            {
                tad[i] = (Version7.TextAnimatorData)data.Animator[i];
            }
            res.Animator = tad;
            res.Property = data.Property;
            return res;
        }
        public static explicit operator Version8.TextMaterialData(TextMaterialData data)
        {
            Version8.TextMaterialData res = new Version8.TextMaterialData();
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version8.ExpressionData)data.Expression;
            Version8.TextAnimatorData[] tad = new Version8.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < tad.Length; i++)
            {
                tad[i] = (Version8.TextAnimatorData)data.Animator[i];
            }
            res.Animator = tad;
            res.Property = data.Property;
            return res;
        }
        public static explicit operator Version9.TextMaterialData(TextMaterialData data)
        {
            Version9.TextMaterialData res = new Version9.TextMaterialData();
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version9.ExpressionData)data.Expression;
            Version9.TextAnimatorData[] tad = new Version9.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < tad.Length; i++)
            {
                tad[i] = (Version9.TextAnimatorData)data.Animator[i];
            }
            res.Animator = tad;
            res.Property = data.Property;
            return res;
        }
        /// <summary>
        /// Version10 is built with a four-argument constructor, so the converted animator array has
        /// to exist before the object does. That is why the loop runs before construction here,
        /// unlike the earlier targets.
        /// </summary>
        public static explicit operator Version10.TextMaterialData(TextMaterialData data)
        {
            Version10.TextAnimatorData[] tad = new Version10.TextAnimatorData[data.Animator.Length];
            for (int i = 0; i < tad.Length; i++)
            {
                tad[i] = (Version10.TextAnimatorData)data.Animator[i];
            }

            Version10.TextMaterialData res = new Version10.TextMaterialData(data.EnableExpression, (Version10.ExpressionData)data.Expression, data.Property, tad);
            return res;
        }
    }

    [Serializable]
    public class TextAnimatorData
    {
        /// <summary>
        /// Passed to every converted animator by reference and never cloned.
        /// </summary>
        public Dictionary<string, KeyFrame[]> Property;
        public int Turn;
        public int AnimatorCode;
        public ExpressionData Expression;
        public bool EnableExpression;
        /// <summary>
        /// Defaults to an empty string, and Enable defaults to true. A new animator keeps these
        /// values until they are assigned.
        /// </summary>
        public string AnimatorName = "";
        public bool Enable = true;
        /// <summary>
        /// Copied only by the Version7 and later operators. The Version6 conversion leaves it out.
        /// </summary>
        public int BaseMode;

        /// <summary>
        /// Copies every field except BaseMode. Expression is converted and Property is shared.
        /// </summary>
        public static explicit operator Version6.TextAnimatorData(TextAnimatorData data)
        {
            Version6.TextAnimatorData res = new Version6.TextAnimatorData();
            res.AnimatorCode = data.AnimatorCode;
            res.AnimatorName = data.AnimatorName;
            res.Enable = data.Enable;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version6.ExpressionData)data.Expression;
            res.Property = data.Property;
            res.Turn = data.Turn;
            return res;
        }
        /// <summary>
        /// From here on BaseMode is copied too, so all eight fields reach the target.
        /// </summary>
        public static explicit operator Version7.TextAnimatorData(TextAnimatorData data)
        {
            Version7.TextAnimatorData res = new Version7.TextAnimatorData();
            res.AnimatorCode = data.AnimatorCode;
            res.AnimatorName = data.AnimatorName;
            res.BaseMode = data.BaseMode;
            res.Enable = data.Enable;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version7.ExpressionData)data.Expression;
            res.Property = data.Property;
            res.Turn = data.Turn;
            return res;
        }
        public static explicit operator Version8.TextAnimatorData(TextAnimatorData data)
        {
            Version8.TextAnimatorData res = new Version8.TextAnimatorData();
            res.AnimatorCode = data.AnimatorCode;
            res.AnimatorName = data.AnimatorName;
            res.BaseMode = data.BaseMode;
            res.Enable = data.Enable;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version8.ExpressionData)data.Expression;
            res.Property = data.Property;
            res.Turn = data.Turn;
            return res;
        }
        public static explicit operator Version9.TextAnimatorData(TextAnimatorData data)
        {
            Version9.TextAnimatorData res = new Version9.TextAnimatorData();
            res.AnimatorCode = data.AnimatorCode;
            res.AnimatorName = data.AnimatorName;
            res.BaseMode = data.BaseMode;
            res.Enable = data.Enable;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version9.ExpressionData)data.Expression;
            res.Property = data.Property;
            res.Turn = data.Turn;
            return res;
        }
        public static explicit operator Version10.TextAnimatorData(TextAnimatorData data)
        {
            Version10.TextAnimatorData res = new Version10.TextAnimatorData();
            res.AnimatorCode = data.AnimatorCode;
            res.AnimatorName = data.AnimatorName;
            res.BaseMode = data.BaseMode;
            res.Enable = data.Enable;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Version10.ExpressionData)data.Expression;
            res.Property = data.Property;
            res.Turn = data.Turn;
            return res;
        }
    }

}
