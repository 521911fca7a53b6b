/*
 * Stores a composition's size, name, renderer choice, length, code, frame rate and renderer
 * setting. Copy makes a new instance. The explicit operator maps every field onto
 * syreMex.Data.CompositionSetting and picks the renderer-setting conversion by the runtime type of
 * RendererSetting.
 */
using System;
using System.Drawing;
using syreMex.Plugin;

namespace syreMex.Data.Version10
{
    [Serializable()]
    public class CompositionSetting
    {
        public Size CompositionSize;
        public string CompositionName = "";

        public SelectedRenderer Renderer;
        public int Length;
        public long CompositionCode;
        public double FrameRate;

        public RendererSetting RendererSetting;
        /// <summary>
        /// Size is a struct and strings are immutable, so only RendererSetting needs its own Copy
        /// call; a null RendererSetting throws there.
        /// </summary>
        public CompositionSetting Copy()
        {
            CompositionSetting output = new CompositionSetting();
            output.CompositionCode = CompositionCode;
            output.CompositionName = CompositionName;
            output.CompositionSize = CompositionSize;
            output.FrameRate = FrameRate;
            output.Renderer = Renderer;
            output.RendererSetting = RendererSetting.Copy();
            output.Length = Length;
            return output;

        }
        public static explicit operator syreMex.Data.CompositionSetting(CompositionSetting setting)
        {
            syreMex.Data.CompositionSetting output = new syreMex.Data.CompositionSetting();
            output.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
            output.CompositionSize = setting.CompositionSize;
            output.CompositionName = setting.CompositionName;
            output.Length = setting.Length;
            output.CompositionCode = setting.CompositionCode;
            output.FrameRate = setting.FrameRate;
            // The inner cast selects the concrete type's own operator. GDI and Ex2D are tested
            // first, and every other value goes to the OpenGL branch, where a setting of any other
            // type fails the cast.
            if (setting.RendererSetting is GDIRendererSetting) { output.RendererSetting = (syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting; }
            else if (setting.RendererSetting is Ex2DRendererSetting) { output.RendererSetting = (syreMex.Data.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting; }
            else { output.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting; }
            
            return output;
        }

    }
}
