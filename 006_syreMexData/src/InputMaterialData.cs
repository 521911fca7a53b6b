/*
 * Bundles an expression flag, an expression and a map from property names to keyframe arrays, and
 * converts them into the Version10 InputMaterialData type. The constructor stores its three
 * arguments as given. The cast passes the same Property dictionary reference and flag to the
 * Version10 constructor, converting only the expression.
 */
using System;
using System.Collections.Generic;

using syreMex.Plugin.Utils;

namespace syreMex.Data
{
    [Serializable()]
    /// <summary>
    /// 汎用入力素材用データ
    /// </summary>
    public class InputMaterialData
    {
        /// <summary>式を使用するかを設定します。</summary>
        public bool EnableExpression;

        /// <summary>式を設定します。</summary>
        public ExpressionData Expression;

        /// <summary>プロパティを格納する変数を設定します。</summary>
        public Dictionary<string, KeyFrame[]> Property;

        /// <summary>
        /// 汎用入力素材用データを初期化します。
        /// </summary>
        /// <param name="enableExpression">式を使用するかどうか</param>
        /// <param name="expression">式</param>
        /// <param name="property">プロパティ</param>
        public InputMaterialData(bool enableExpression,ExpressionData expression,Dictionary<string,KeyFrame[]> property)
        {
            this.EnableExpression = enableExpression;
            this.Expression = expression;
            this.Property = property;
        }

        /// <summary>
        /// キャストオペレータ
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static explicit operator syreMex.Data.Version10.InputMaterialData(InputMaterialData data)
        {
            // Only Expression goes through a cast, the ExpressionData conversion to Version10;
            // EnableExpression and Property are passed unconverted.
            return new Version10.InputMaterialData(data.EnableExpression,(syreMex.Data.Version10.ExpressionData)data.Expression,data.Property);
        }
    }
}
