/*
 * A renderer-setting base holding a background colour, with GDI and OpenGL subclasses. Copy is
 * virtual so each subclass copies as its own type, and each class has an explicit operator to the
 * same-named syreMex.Data type.
 */
using System;
using System.Drawing;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class RendererSetting
    {
        public Color BackColor;
        public RendererSetting(Color backColor)
        {
            BackColor = backColor;
        } 
        public virtual RendererSetting Copy()
        {
            return new RendererSetting(BackColor);
        }

        /// <summary>
        /// Gives a plain base setting even for a subclass instance, so callers pick a subclass
        /// operator by casting to the concrete type first.
        /// </summary>
        public static explicit operator syreMex.Data.RendererSetting(RendererSetting setting)
        {
            return new syreMex.Data.RendererSetting(setting.BackColor);
        }
    }
    [Serializable()]
    public class GDIRendererSetting : RendererSetting
    {
        public GDIRendererSetting(Color backColor):base(backColor)
        {
        }
        public override RendererSetting Copy()
        {
            return new GDIRendererSetting(this.BackColor);
        }
        public static explicit operator syreMex.Data.GDIRendererSetting(GDIRendererSetting setting)
        {
            // The second target constructor argument is fixed at false; only BackColor comes from
            // the source.
            return new syreMex.Data.GDIRendererSetting(setting.BackColor, false);
        }
    }

    [Serializable()]
    public class OpenGLRendererSetting : RendererSetting
    {
        public double PolygonSize = 1.0;
        public OpenGLRendererSetting(double polygonSize,Color backColor):base(backColor)
        {
            PolygonSize = polygonSize;
        }
        public override RendererSetting Copy()
        {
            return new OpenGLRendererSetting(PolygonSize, this.BackColor);
        }
        public static explicit operator syreMex.Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
        {
            // PolygonSize and BackColor come from the source, and the remaining arguments are
            // fixed at false.
            return new syreMex.Data.OpenGLRendererSetting(setting.PolygonSize, false, setting.BackColor, false, false);
        }

    }

}
