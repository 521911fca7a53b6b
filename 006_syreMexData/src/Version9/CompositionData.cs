/*
 * Serializable composition and composition-setting records with explicit operators into
 * syreMex.Data. A composition converts each timeline through the TimeLineData operator. Its
 * setting goes through the operator below, which chooses the renderer-setting conversion by
 * runtime type. CompositionSetting.Copy makes a separate copy whose renderer setting is duplicated
 * through its virtual Copy.
 */
using System;
using System.Drawing;

namespace syreMex.Data.Version9
{
    [Serializable]
    public class CompositionData
    {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;
        public int TimelineScale = 1;
        public bool Shy = false;

        public static explicit operator Data.CompositionData(CompositionData data)
        {
            Data.CompositionData compo = new Data.CompositionData();

            // Timelines must be non-null. The result array keeps the same length and order, and an
            // empty array gives an empty one.
            Data.TimeLineData[] timeline = new Data.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < timeline.Length; i++)
            {
                timeline[i] = (Data.TimeLineData)data.Timelines[i];
            }

            compo.Timelines = timeline;
            compo.Setting = (Data.CompositionSetting)data.Setting;
            compo.TimelineScale = data.TimelineScale;
            compo.Shy = data.Shy;

            return compo;
        }
    }

    [Serializable]
    public class CompositionSetting
    {
        public Size CompositionSize = new Size(0, 0);
        public string CompositionName = "";
        public int Length = 0;
        public long CompositionCode = 0;
        public double FrameRate = 0.0;

        public SelectedRenderer Renderer;
        public RendererSetting RendererSetting;

        public CompositionSetting Copy()
        {
            CompositionSetting copy = new CompositionSetting();
            copy.CompositionCode = this.CompositionCode;
            copy.CompositionName = this.CompositionName;
            copy.CompositionSize = this.CompositionSize;
            copy.FrameRate = this.FrameRate;
            copy.Renderer = this.Renderer;
            // RendererSetting must be non-null. The virtual Copy keeps its subclass, so the copy
            // does not share the setting object with the original.
            copy.RendererSetting = this.RendererSetting.Copy();
            copy.Length = this.Length;
            return copy;
        }

        public static explicit operator Data.CompositionSetting(CompositionSetting setting)
        {
            Data.CompositionSetting comp = new syreMex.Data.CompositionSetting();
            comp.Renderer = (Data.SelectedRenderer)setting.Renderer;
            comp.CompositionSize = setting.CompositionSize;
            comp.CompositionName = setting.CompositionName;
            comp.Length = setting.Length;
            comp.CompositionCode = setting.CompositionCode;
            comp.FrameRate = setting.FrameRate;
            // User-defined conversions are chosen by static type, so each branch first casts down
            // to the concrete class to reach that class's operator. GDI and Ex2D are tested first,
            // and anything else is treated as OpenGLRendererSetting. A plain RendererSetting
            // therefore ends in an InvalidCastException.
            if (setting.RendererSetting is GDIRendererSetting)
                comp.RendererSetting = (Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            else if (setting.RendererSetting is Ex2DRendererSetting)
                comp.RendererSetting = (Data.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            else
                comp.RendererSetting = (Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            return comp;
        }
    }
}
