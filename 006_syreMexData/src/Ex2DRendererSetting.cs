/*
 * Renderer setting for Ex2D that adds a smooth-interpolation flag to the background colour kept by
 * RendererSetting, with Copy for duplication and explicit conversions into other namespaces.
 * Versions 2 to 7 receive a GDIRendererSetting and Version8 an Ex2DRendererSetting, all built from
 * the colour alone, while Version9 and Version10 also get SmoothInterpolation.
 */
using System;
using System.Drawing;

namespace syreMex.Data
{
    [Serializable()]
    public class Ex2DRendererSetting : RendererSetting
    {
		public bool SmoothInterpolation;

		public Ex2DRendererSetting(Color backColor, bool smooth) : base(backColor)
		{
			this.SmoothInterpolation = smooth;
		}

		/// <summary>
		/// Returns a new instance with the same colour and flag, so changing the copy's
		/// SmoothInterpolation leaves this one untouched.
		/// </summary>
		public override RendererSetting Copy()
		{
			return new Ex2DRendererSetting(this.BackColor, this.SmoothInterpolation);
		}

		/// <summary>
		/// The flag is dropped here because the GDI target is built from BackColor only.
		/// </summary>
		public static explicit operator Version2.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version2.GDIRendererSetting(setting.BackColor);
		}
		public static explicit operator Version3.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version3.GDIRendererSetting(setting.BackColor);
		}
		public static explicit operator Version4.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version4.GDIRendererSetting(setting.BackColor);
		}
		public static explicit operator Version5.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version5.GDIRendererSetting(setting.BackColor);
		}
		public static explicit operator Version6.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version6.GDIRendererSetting(setting.BackColor);
		}
		public static explicit operator Version7.GDIRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version7.GDIRendererSetting(setting.BackColor);
		}
		/// <summary>
		/// Version8 keeps the Ex2D type, but its constructor takes only the colour, so
		/// SmoothInterpolation is lost here as well.
		/// </summary>
		public static explicit operator Version8.Ex2DRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version8.Ex2DRendererSetting(setting.BackColor);
		}
		public static explicit operator Version9.Ex2DRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version9.Ex2DRendererSetting(setting.BackColor, setting.SmoothInterpolation);
		}
		public static explicit operator Version10.Ex2DRendererSetting(Ex2DRendererSetting setting)
		{
			return new Version10.Ex2DRendererSetting(setting.BackColor, setting.SmoothInterpolation);
		}
    }
}
