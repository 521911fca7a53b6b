/*
 * Prepares tone-curve points before they are applied. TrimProperty turns a user's point list into
 * a curve sorted by input with fixed endpoints, and CheckProperty reports whether that curve
 * changes any value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// トーンカーブの点を処理の前に整えます。
    /// </summary>
    internal static class ColorCurveUtils
    {
        /// <summary>
        /// 有効な点だけを範囲内に収めて入力の順に並べ、両端(min,min)と(max,max)を補います。
        /// 入力が同じ点は先のものを残します。
        /// </summary>
        public static ColorCurveProperty[] TrimProperty(ColorCurveProperty[] points, float max, float min)
        {
            List<ColorCurveProperty> list = new List<ColorCurveProperty>();
            foreach (ColorCurveProperty p in points)
            {
                if (p.Enable)
                {
                    // Input and output are clamped to [min, max], and every copy is marked
                    // enabled.
                    list.Add(new ColorCurveProperty(p.PropertyName, Math.Min(Math.Max(p.Input, min), max), Math.Min(Math.Max(p.Output, min), max), true));
                }
            }
            // 同じ入力の点は元の順を保つ(OrderByは安定)
            List<ColorCurveProperty> result = new List<ColorCurveProperty>();
            result.Add(new ColorCurveProperty("", min, min, true));
            foreach (ColorCurveProperty p in list.OrderBy(p => p.Input))
            {
                // For a repeated input, later points are dropped. The one exception is the first
                // user point at input min, which replaces the (min, min) anchor; for example, with
                // min 0 the points (0, 50) and (0, 80) leave (0, 50).
                if (p.Input == result[result.Count - 1].Input)
                {
                    if (result.Count == 1) result[0] = p;
                }
                else
                {
                    result.Add(p);
                }
            }
            // (max, max) is added only when no point already lies at input max.
            if (result[result.Count - 1].Input != max)
            {
                result.Add(new ColorCurveProperty("", max, max, true));
            }
            return result.ToArray();
        }

        /// <summary>
        /// 入力と出力が違う点があれば(処理が必要なら)trueを返します。
        /// </summary>
        public static bool CheckProperty(ColorCurveProperty[] points)
        {
            foreach (ColorCurveProperty p in points)
            {
                // Only exact inequality counts, so a curve of just the two endpoints returns
                // false.
                if (p.Input != p.Output) return true;
            }
            return false;
        }
    }
}
