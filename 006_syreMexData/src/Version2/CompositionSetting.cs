/*
 * Stores composition size, name, renderer, time, code, frame rate and renderer setting. Copy
 * clones the setting, and the explicit operator maps it to syreMex.Data.CompositionSetting,
 * turning Time into a frame count.
 */
using System;
using System.Drawing;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class CompositionSetting
    {
        public Size CompositionSize;
        public string CompositionName = "";

        public SelectedRenderer Renderer;
        public int Time;
        public long CompositionCode;
        public double FrameRate;

        public RendererSetting RendererSetting;
        /// <summary>
        /// RendererSetting.Copy is virtual, so a GDI or OpenGL setting copies as its own type; a
        /// null RendererSetting throws.
        /// </summary>
        public CompositionSetting Copy()
        {
            CompositionSetting output = new CompositionSetting();
            output.CompositionCode = this.CompositionCode;
            output.CompositionName = this.CompositionName;
            output.CompositionSize = this.CompositionSize;
            output.FrameRate = this.FrameRate;
            output.Renderer = this.Renderer;
            output.RendererSetting = this.RendererSetting.Copy();
            output.Time = this.Time;
            return output;

        }

        public static explicit operator syreMex.Data.CompositionSetting(CompositionSetting setting)
        {
            syreMex.Data.CompositionSetting output = new syreMex.Data.CompositionSetting();
            output.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
            output.CompositionSize = setting.CompositionSize;
            output.CompositionName = setting.CompositionName;
            // Length is Time times FrameRate, rounded to the nearest whole number with halves
            // going to the even neighbour. For example, 10 at 29.97 gives 299.7 and so 300, 1 at
            // 24.5 gives 24, and 3 at 12.5 gives 38.
            output.Length = (int)Math.Round((setting.Time * setting.FrameRate), 0, MidpointRounding.ToEven);
            output.CompositionCode = setting.CompositionCode;
            output.FrameRate = setting.FrameRate;

            if (setting.RendererSetting is GDIRendererSetting) { output.RendererSetting = (syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting; }
            else { output.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting; }

            return output;
        }
    }
}
