/*
 * Describes a composition (its timelines, its setting, a timeline scale and a shy flag) and
 * converts both the composition and its setting into the matching classes of the Version2 to
 * Version10 namespaces. Each CompositionData operator builds a new timeline array of equal length,
 * converts every timeline through that version's explicit operator, and then converts the setting
 * through the CompositionSetting operator for the same version. The setting operators differ by
 * target: up to Version4 they produce a rounded Time from Length and FrameRate, and from Version5
 * on they copy Length itself. In each one the renderer setting is dispatched on its runtime type.
 * Copy produces a separate CompositionSetting whose renderer setting comes from that object's own
 * Copy method.
 */
using System;

namespace syreMex.Data
{
    [Serializable]
    public class CompositionData
    {
        /// <summary>
        /// Every operator reads Timelines.Length first, so this must be non-null before any
        /// conversion. An empty array converts to an empty array.
        /// </summary>
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;
        /// <summary>
        /// Starts at 1. Only the Version6 to Version10 conversions assign it, so converting to
        /// Version2 through Version5 does not carry it over.
        /// </summary>
        public int TimelineScale = 1;
        /// <summary>
        /// Like TimelineScale, this is assigned only by the Version6 and later conversions.
        /// </summary>
        public bool Shy;

        /// <summary>
        /// Timelines are converted element by element rather than assigned as an array, because the
        /// target array has the versioned element type. A null element is handed to the
        /// TimeLineData operator as it is. Setting goes through the CompositionSetting operator
        /// below, which reads setting.Renderer at once, so a null Setting throws
        /// NullReferenceException there.
        /// </summary>
        public static explicit operator Version2.CompositionData(CompositionData data)
        {
            Version2.CompositionData res = new Version2.CompositionData();
            // Sized from the source, so index i in the loop always maps to the same index in the
            // result and timeline order is kept.
            Version2.TimeLineData[] tlds = new Version2.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version2.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            // Converted after the timelines, so the result ends up holding a newly built versioned
            // setting object rather than the source setting.
            res.Setting = (Version2.CompositionSetting)data.Setting;
            return res;
        }
        /// <summary>
        /// Same steps as the Version2 conversion. No target from Version2 to Version5 receives
        /// TimelineScale or Shy.
        /// </summary>
        public static explicit operator Version3.CompositionData(CompositionData data)
        {
            Version3.CompositionData res = new Version3.CompositionData();
            Version3.TimeLineData[] tlds = new Version3.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version3.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version3.CompositionSetting)data.Setting;
            return res;
        }
        public static explicit operator Version4.CompositionData(CompositionData data)
        {
            Version4.CompositionData res = new Version4.CompositionData();
            Version4.TimeLineData[] tlds = new Version4.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version4.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version4.CompositionSetting)data.Setting;
            return res;
        }
        public static explicit operator Version5.CompositionData(CompositionData data)
        {
            Version5.CompositionData res = new Version5.CompositionData();
            Version5.TimeLineData[] tlds = new Version5.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version5.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version5.CompositionSetting)data.Setting;
            return res;
        }
        public static explicit operator Version6.CompositionData(CompositionData data)
        {
            Version6.CompositionData res = new Version6.CompositionData();
            Version6.TimeLineData[] tlds = new Version6.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version6.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version6.CompositionSetting)data.Setting;
            // From Version6 on, the target also takes the timeline scale and the shy flag. The
            // earlier conversions do not assign these two fields at all.
            res.TimelineScale = data.TimelineScale;
            res.Shy = data.Shy;
            return res;
        }
        public static explicit operator Version7.CompositionData(CompositionData data)
        {
            Version7.CompositionData res = new Version7.CompositionData();
            Version7.TimeLineData[] tlds = new Version7.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version7.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version7.CompositionSetting)data.Setting;
            res.TimelineScale = data.TimelineScale;
            res.Shy = data.Shy;
            return res;
        }
        public static explicit operator Version8.CompositionData(CompositionData data)
        {
            Version8.CompositionData res = new Version8.CompositionData();
            Version8.TimeLineData[] tlds = new Version8.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version8.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version8.CompositionSetting)data.Setting;
            res.TimelineScale = data.TimelineScale;
            res.Shy = data.Shy;
            return res;
        }
        public static explicit operator Version9.CompositionData(CompositionData data)
        {
            Version9.CompositionData res = new Version9.CompositionData();
            Version9.TimeLineData[] tlds = new Version9.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version9.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version9.CompositionSetting)data.Setting;
            res.TimelineScale = data.TimelineScale;
            res.Shy = data.Shy;
            return res;
        }
        /// <summary>
        /// Highest target in this file. It follows the Version6 pattern exactly, with all four
        /// fields set.
        /// </summary>
        public static explicit operator Version10.CompositionData(CompositionData data)
        {
            Version10.CompositionData res = new Version10.CompositionData();
            Version10.TimeLineData[] tlds = new Version10.TimeLineData[data.Timelines.Length];
            for (int i = 0; i < tlds.Length; i++)
            {
                tlds[i] = (Version10.TimeLineData)data.Timelines[i];
            }
            res.Timelines = tlds;
            res.Setting = (Version10.CompositionSetting)data.Setting;
            res.TimelineScale = data.TimelineScale;
            res.Shy = data.Shy;
            return res;
        }
    }

    [Serializable]
    public class CompositionSetting
    {
        public SelectedRenderer Renderer;
        /// <summary>
        /// Size is a struct, so assigning it in Copy or in the operators copies the width and
        /// height rather than sharing them.
        /// </summary>
        public System.Drawing.Size CompositionSize = new System.Drawing.Size();
        public string CompositionName = "";
        /// <summary>
        /// Copied directly for Version5 and later. For Version2 to Version4 it is divided by
        /// FrameRate to produce Time instead.
        /// </summary>
        public int Length;
        public long CompositionCode;
        /// <summary>
        /// Divisor in the Time computation for the older targets. A zero here gives an infinite or
        /// NaN quotient, and the int cast of that value is unspecified in an unchecked context.
        /// </summary>
        public double FrameRate;
        /// <summary>
        /// Its runtime type decides which branch each conversion takes. Null fails both type tests
        /// and falls through to the OpenGL branch. A value that is none of GDIRendererSetting,
        /// Ex2DRendererSetting or OpenGLRendererSetting fails the OpenGL cast with
        /// InvalidCastException.
        /// </summary>
        public RendererSetting RendererSetting;

        /// <summary>
        /// Copies all seven fields into a new instance. The name is an immutable string and the
        /// size is a value, so only RendererSetting goes through its own Copy call instead of
        /// sharing the reference. That call is made on RendererSetting directly, with no null
        /// check.
        /// </summary>
        public CompositionSetting Copy()
        {
            CompositionSetting setting = new CompositionSetting();
            setting.CompositionCode = CompositionCode;
            setting.CompositionName = CompositionName;
            setting.CompositionSize = CompositionSize;
            setting.FrameRate = FrameRate;
            setting.Renderer = Renderer;
            setting.RendererSetting = RendererSetting.Copy();
            setting.Length = Length;
            return setting;
        }

        /// <summary>
        /// The Version2 to Version4 targets take Time instead of Length, so the value is computed
        /// as Length / FrameRate, rounded half to even. Every other field is copied or converted
        /// one to one.
        /// </summary>
        public static explicit operator Version2.CompositionSetting(CompositionSetting setting)
        {
            Version2.CompositionSetting res = new Version2.CompositionSetting();
            res.Renderer = (Version2.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            // Length is promoted to double, so this is not integer division. With FrameRate 30:
            // Length 75 gives 2.5 and Time 2, Length 105 gives 3.5 and Time 4, and Length 150
            // gives exactly 5.
            res.Time = (int)Math.Round(setting.Length / setting.FrameRate, 0, MidpointRounding.ToEven);
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            // The inner cast narrows the base value to the concrete current type, and the outer
            // cast invokes that type's own explicit operator into the versioned type.
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version2.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                // For this target, an Ex2D setting becomes Version2.GDIRendererSetting through
                // Ex2DRendererSetting's operator. The Version2 to Version7 conversions all map
                // Ex2D to GDI this way.
                res.RendererSetting = (Version2.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                // Catch-all branch: anything not matched above is cast to OpenGLRendererSetting.
                res.RendererSetting = (Version2.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version3.CompositionSetting(CompositionSetting setting)
        {
            Version3.CompositionSetting res = new Version3.CompositionSetting();
            res.Renderer = (Version3.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Time = (int)Math.Round(setting.Length / setting.FrameRate, 0, MidpointRounding.ToEven);
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version3.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version3.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version3.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version4.CompositionSetting(CompositionSetting setting)
        {
            Version4.CompositionSetting res = new Version4.CompositionSetting();
            res.Renderer = (Version4.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Time = (int)Math.Round(setting.Length / setting.FrameRate, 0, MidpointRounding.ToEven);
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version4.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version4.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version4.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version5.CompositionSetting(CompositionSetting setting)
        {
            Version5.CompositionSetting res = new Version5.CompositionSetting();
            res.Renderer = (Version5.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            // From Version5 on, the target stores Length itself, so no rounding or division by
            // FrameRate takes place and FrameRate has no effect on this value.
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version5.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version5.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version5.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version6.CompositionSetting(CompositionSetting setting)
        {
            Version6.CompositionSetting res = new Version6.CompositionSetting();
            res.Renderer = (Version6.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version6.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version6.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version6.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version7.CompositionSetting(CompositionSetting setting)
        {
            Version7.CompositionSetting res = new Version7.CompositionSetting();
            res.Renderer = (Version7.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version7.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version7.GDIRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version7.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version8.CompositionSetting(CompositionSetting setting)
        {
            Version8.CompositionSetting res = new Version8.CompositionSetting();
            res.Renderer = (Version8.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version8.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                // From Version8 on, an Ex2D setting keeps its own kind and converts to the
                // versioned Ex2DRendererSetting instead of the GDI class.
                res.RendererSetting = (Version8.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version8.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        public static explicit operator Version9.CompositionSetting(CompositionSetting setting)
        {
            Version9.CompositionSetting res = new Version9.CompositionSetting();
            res.Renderer = (Version9.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version9.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version9.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version9.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;
        }
        /// <summary>
        /// Same as Version8 and Version9: Length is copied, and each of the three renderer setting
        /// kinds is mapped to its namesake.
        /// </summary>
        public static explicit operator Version10.CompositionSetting(CompositionSetting setting)
        {
            Version10.CompositionSetting res = new Version10.CompositionSetting();
            res.Renderer = (Version10.SelectedRenderer)setting.Renderer;
            res.CompositionSize = setting.CompositionSize;
            res.CompositionName = setting.CompositionName;
            res.Length = setting.Length;
            res.CompositionCode = setting.CompositionCode;
            res.FrameRate = setting.FrameRate;
            if (setting.RendererSetting is GDIRendererSetting)
            {
                res.RendererSetting = (Version10.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
            }
            else if (setting.RendererSetting is Ex2DRendererSetting)
            {
                res.RendererSetting = (Version10.Ex2DRendererSetting)(Ex2DRendererSetting)setting.RendererSetting;
            }
            else
            {
                res.RendererSetting = (Version10.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
            }
            return res;

        }
    }
}
