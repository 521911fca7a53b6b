/*
 * Version4 material data that converts to Data.MaterialData: it copies Parent and EnableExpression
 * and converts Expression.
 */
using System;

namespace syreMex.Data.Version4
{
    [Serializable]
    public class MaterialData
    {
        /// <summary>
        /// Defaults to -1 and is copied unchanged.
        /// </summary>
        public int Parent = -1;
        public bool EnableExpression;
        public ExpressionData Expression;

        public static explicit operator Data.MaterialData(MaterialData data)
        {
            Data.MaterialData res = new Data.MaterialData();
            res.Parent = data.Parent;
            res.EnableExpression = data.EnableExpression;
            res.Expression = (Data.ExpressionData)data.Expression;
            return res;
        }
    }

}
