/*
 * Defines the Version5 composition and its settings, and converts both into the syreMex.Data
 * types. A composition is converted by casting each timeline through the Version5 TimeLineData
 * operator and the setting through CompositionSetting's operator. That operator picks the
 * renderer-setting conversion by runtime type. CompositionSetting.Copy builds a separate settings
 * object whose renderer setting is duplicated through its virtual Copy.
 */
using System;
using System.Drawing;

namespace syreMex.Data.Version5
{
    [Serializable]
    public class CompositionData
    {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;

        public static explicit operator syreMex.Data.CompositionData(CompositionData data)
        {
            var returnValue = new syreMex.Data.CompositionData();
            // Timelines must be non-null; the new array keeps its length and order.
            var timelines = new syreMex.Data.TimeLineData[data.Timelines.Length];

            for (int i = 0; i < timelines.Length; i++)
            {
                timelines[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
            }

            returnValue.Timelines = timelines;
            returnValue.Setting = (syreMex.Data.CompositionSetting)data.Setting;
            return returnValue;
        }
    }

    [Serializable]
    public class CompositionSetting
    {
        /// <summary>
        /// Size is a struct, so assigning it, as Copy and the conversion do, copies the width and
        /// height rather than sharing them.
        /// </summary>
        public Size CompositionSize = new Size();
        public string CompositionName = "";
        public SelectedRenderer Renderer;
        public int Length;
        public long CompositionCode;
        public double FrameRate;
        public RendererSetting RendererSetting;

        public CompositionSetting Copy()
        {
            CompositionSetting dataCopy = new CompositionSetting();
            dataCopy.CompositionCode = this.CompositionCode;
            dataCopy.CompositionName = this.CompositionName;
            dataCopy.CompositionSize = this.CompositionSize;
            dataCopy.FrameRate = this.FrameRate;
            dataCopy.Renderer = this.Renderer;
            // The virtual Copy keeps the runtime subclass, so a GDIRendererSetting stays one.
            // RendererSetting must be non-null here.
            dataCopy.RendererSetting = this.RendererSetting.Copy();
            dataCopy.Length = this.Length;
            return dataCopy;
        }

        public static explicit operator syreMex.Data.CompositionSetting(CompositionSetting setting)
        {
            var returnValue = new syreMex.Data.CompositionSetting();
            returnValue.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
            returnValue.CompositionSize = setting.CompositionSize;
            returnValue.CompositionName = setting.CompositionName;
            returnValue.Length = setting.Length;
            returnValue.CompositionCode = setting.CompositionCode;
            returnValue.FrameRate = setting.FrameRate;
            // Only two runtime types are handled. A GDIRendererSetting takes the first branch and
            // anything else is cast to OpenGLRendererSetting, so the setting must be one of those
            // two.
            if (setting.RendererSetting is GDIRendererSetting)
            {
                returnValue.RendererSetting = (syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }else
            {
                returnValue.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return returnValue;
        }
    }
}
