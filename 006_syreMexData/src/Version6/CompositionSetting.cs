/*
 * Holds Version6 composition settings and converts them to the current
 * syreMex.Data.CompositionSetting. Copy makes a separate instance whose renderer setting is
 * duplicated through that setting's own Copy.
 */
using System;

using System.Drawing;

namespace syreMex.Data.Version6
{
    [Serializable]
    public class CompositionSetting
    {
        public Size CompositionSize = new Size();
        public string CompositionName = "";

        public SelectedRenderer Renderer;
        public int Length;
        public long CompositionCode;

        public double FrameRate;
        public RendererSetting RendererSetting;

        /// <summary>
        /// Size is a struct and strings are immutable, so only RendererSetting needs its own Copy
        /// for the result to stand apart from the source; a null RendererSetting throws at that
        /// call.
        /// </summary>
        public CompositionSetting Copy()
        {
            var result = new CompositionSetting();

            result.CompositionCode = this.CompositionCode;
            result.CompositionName = this.CompositionName;
            result.CompositionSize = this.CompositionSize;
            result.FrameRate = this.FrameRate;
            result.Renderer = this.Renderer;
            result.RendererSetting = this.RendererSetting.Copy();
            result.Length = this.Length;

            return result;
        }

        public static explicit operator syreMex.Data.CompositionSetting(Version6.CompositionSetting setting)
        {
            var result = new syreMex.Data.CompositionSetting();

            // The enum cast keeps the numeric value, so Ex2D (2) becomes whichever target member
            // has the value 2.
            result.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
            result.CompositionSize = setting.CompositionSize;
            result.CompositionName = setting.CompositionName;
            result.Length = setting.Length;
            result.CompositionCode = setting.CompositionCode;
            result.FrameRate = setting.FrameRate;

            // Only GDIRendererSetting is tested here; every other setting goes through the
            // OpenGLRendererSetting cast, which throws InvalidCastException for an object of any
            // other type.
            if (setting.RendererSetting is Version6.GDIRendererSetting)
            {
                result.RendererSetting = (syreMex.Data.GDIRendererSetting)(Version6.GDIRendererSetting)setting.RendererSetting;
            }
            else
            {
                result.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(Version6.OpenGLRendererSetting)setting.RendererSetting;
            }

            return result;
        }
    }
}
