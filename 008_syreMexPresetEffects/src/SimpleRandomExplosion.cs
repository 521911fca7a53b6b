/*
 * Draws random firework bursts onto successive frames, keeping live bursts in a list that persists
 * between ProcessingImage calls. Each call reads its settings by name and may spawn one burst,
 * whose sparks spread evenly from a random point. It then draws every live burst through
 * Explosion.DrawExplosion, advances each one, and removes a burst once its progress reaches its
 * time limit. When the reset flag is set, all existing bursts are disposed first and drawing is
 * skipped for that frame. Initialize must run first, because it stores the host and the MediaInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex.PresetEffects
{
	public class SimpleRandomExplosion : IEffect
	{
		IHost ho;
        MediaInfo inf = new MediaInfo();
        /// <summary>
        /// Live bursts carried from frame to frame. Their bitmaps are disposed on expiry, on reset
        /// and in Dispose.
        /// </summary>
        List<ExplosionPoint> points = new List<ExplosionPoint>();

		public string PluginName{get{return "花火(ランダム)";}}
		public string Category{get{return "シミュレーション";}}
		public bool PresetProperty{get{return false;}}

		public MediaType CorrespondingType{get{return MediaType.Image | MediaType.Video;}}

		public void Initialize(IHost host, MediaInfo info)
		{
            ho = host;
            inf = info;
		}

		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[] {new Int32EditControl("発射頻度"),
				new Int32EditControl("拡散速度"),
                new Int32EditControl("爆発規模"),
                new Int32EditControl("粉の数"),
                new SelectableEditControl("粉の種類"),
                new ImageEditControl("イメージ", new System.Drawing.Size(20, 20)),
                new ColorEditControl("色"),
                new Int32EditControl("大きさ"),
				new ResetPointEditControl("リセット")
			};
		}

		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[] {new Int32Property("発射頻度",500,2000,0),
				new Int32Property("拡散速度",100,500,1),
                new Int32Property("爆発規模", 50, 200, 10),
                new Int32Property("粉の数", 2000, 10000, 1),
                new SelectableProperty("粉の種類", new string[] { "粒子", "イメージ" }, 0),
                new ImageProperty("イメージ",null),
                new ColorProperty("色", Color.Red),
                new Int32Property("大きさ", 3, 20, 1),
                new ResetPointProperty("リセット",false)
			};
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new NotSupportedException();
		}

		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
            int intensity = 0;
            float speed = 1f;
            int range = 10;
            int num = 1;
            int type = 0;
            int size = 1;
            bool reset = false;
            Bitmap sparkImage = null;
            Color color = Color.Red;
            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "発射頻度":
                        intensity = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "拡散速度":
                        // Divided by 100, so a setting of 100 gives a speed of 1.
                        speed = ((Int32Property)property[i]).TypeSafeValue/100f;
                        break;
                    case "爆発規模":
                        range = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "粉の数":
                        num = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "粉の種類":
                        type = ((SelectableProperty)property[i]).TypeSafeValue;
                        break;
                    case "イメージ":
                        sparkImage = ((ImageProperty)property[i]).TypeSafeValue;
                        break;
                    case "色":
                        color = ((ColorProperty)property[i]).TypeSafeValue;
                        break;
                    case "大きさ":
                        size = ((Int32Property)property[i]).TypeSafeValue;
                        break;
                    case "リセット":
                        reset = ((ResetPointProperty)property[i]).TypeSafeValue;
                        break;
                }
            }

            // Reset disposes and drops every burst before anything else happens this frame.
            if (reset)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    points[i].Dispose();
                }
                points.Clear();
            }

            if (intensity > 0)
            {
                // Seeded from the image's hash code, so the spawn decision and the positions
                // follow that value.
                Random rnd = new Random(image.GetHashCode());
                // Next(2000) yields 0 to 1999, so a burst spawns with chance (intensity - 1) /
                // 2000. An intensity of 500 gives 499 in 2000, about one frame in four.
                if (rnd.Next(2000) > 2000 - intensity)
                {
                    ExplosionPoint ep = new ExplosionPoint();
                    if (type == 0)
                    {
                        // Particle mode draws each spark as a square of size by size pixels filled
                        // with the chosen color.
                        ep.SparkImage = new Bitmap(size, size);
                        using (Graphics g = Graphics.FromImage(ep.SparkImage))
                        {
                            g.Clear(color);
                        }
                    }
                    else
                    {
                        // Image mode uses the bitmap read from the image property, which is null
                        // when none is set; in that case no burst is made.
                        ep.SparkImage = sparkImage;
                    }

                    if (ep.SparkImage != null)
                    {
                        // Progress per frame is speed divided by the frame rate, and Timelimit is
                        // 1. At speed 1 and 30 fps, a burst therefore lasts about 30 frames.
                        ep.Speed = (float)(1f * speed / ho.ProjectFrameRate);
                        ep.Timelimit = 1f;
                        ep.Now = 0f;
                        // The centre is a random point within the canvas size from MediaInfo.
                        Point cp = new Point(rnd.Next(inf.Size.Width), rnd.Next(inf.Size.Height));
                        // Sparks are spaced at equal angles; a num of 4 gives steps of 90 degrees.
                        double step = 2 * Math.PI / num;
                        SparkElement[] spk = new SparkElement[num];
                        for (int i = 0; i < num; i++)
                        {
                            SparkElement se = new SparkElement();
                            se.StartPoint = cp;
                            se.NowPoint = cp;
                            // Each spark gets its own random reach below range/2; a range of 50
                            // gives 0 to 24 pixels.
                            int r = rnd.Next(range/2);
                            se.EndPoint = new PointF((float)(r * Math.Sin(step * i)) + cp.X, (float)(r * Math.Cos(step * i)) + cp.Y);
                            // Per-frame movement is the reach scaled by the burst's progress step,
                            // so a spark covers its reach as Now goes from 0 to 1. A reach of 20
                            // at 1/30 per frame moves about 0.67 pixels a frame.
                            se.Speed = new PointF((float)(r * Math.Sin(step * i) * ep.Speed), (float)(r * Math.Cos(step * i) * ep.Speed));
                            
                            spk[i] = se;
                        }
                        ep.Sparks = spk;
                        points.Add(ep);
                    }
                }
            }

            if (points.Count > 0)
            {
                for (int i = 0; i < points.Count;i++ )
                {
                    ExplosionPoint ep = points[i];
                    // On a reset frame, a burst spawned during this call is advanced but not
                    // drawn.
                    if (!reset)
                    {
                        Explosion.DrawExplosion(image, ep);
                    }
                    // Progress advances after drawing, so each burst is first drawn at Now 0.
                    ep.Now += ep.Speed;
                    if (ep.Timelimit <= ep.Now)
                    {
                        points.Remove(ep);
                        ep.Dispose();
                        // Steps back so that the item which slid into this slot is not skipped.
                        i--;
                    }
                    else
                    {
                        for (int c = 0; c < ep.Sparks.Length; c++)
                        {
                            SparkElement se = ep.Sparks[c];
                            // Moves each spark by its per-frame speed, ready for the next draw.
                            se.NowPoint = new PointF(se.NowPoint.X + se.Speed.X, se.NowPoint.Y + se.Speed.Y);
                            ep.Sparks[c] = se;
                        }
                    }
                }

                
            }
            return image;
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new NotSupportedException();
		}

        public void Dispose()
        {
            // Frees each live burst's bitmap, leaving the list itself as it is.
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Dispose();
            }
        }
	}
}
