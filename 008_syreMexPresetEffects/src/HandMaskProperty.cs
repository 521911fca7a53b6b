/*
 * Wraps a list of MaskPoint values under the fixed name マスク, together with a canvas size kept
 * alongside them.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Interface;
using System.Drawing;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
    [Serializable]
    class HandMaskProperty : IEffectProperty
    {
        private List<MaskPoint> points = new List<MaskPoint>();
        private Size canvasSize = new Size();

        public HandMaskProperty(Size canvas, List<MaskPoint> ps)
        {
            canvasSize = canvas;
            // The list is kept by reference, not copied, so the caller's later edits to it show up
            // here.
            points = ps;
        }

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return "マスク"; }
        }

        public object Value
        {
            get
            {
                return points;
            }
            set
            {
                // A value that is not a List<MaskPoint> leaves points null.
                points = value as List<MaskPoint>;
            }
        }

        public List<MaskPoint> TypeSafeValue
        {
            get { return points; }
            set { points = value; }
        }

        public Size CanvasSize
        {
            get { return canvasSize; }
            set { canvasSize = value; }
        }

        #endregion
    }
}
