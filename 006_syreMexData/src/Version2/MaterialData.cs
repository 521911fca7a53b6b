/*
 * Base material fields used by the derived material types: a parent index, an expression flag and
 * an expression.
 */
using System;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class MaterialData
    {
        public int Parent = -1;

        public bool EnableExpression;
        public ExpressionData Expression;

        public static explicit operator syreMex.Data.MaterialData(MaterialData data)
        {
            syreMex.Data.MaterialData output = new syreMex.Data.MaterialData();


            output.Parent = data.Parent;
            output.EnableExpression = data.EnableExpression;
            // Expression must be non-null, since its operator reads its fields.
            output.Expression = (syreMex.Data.ExpressionData)data.Expression;
            return output;
        }

    }
}
