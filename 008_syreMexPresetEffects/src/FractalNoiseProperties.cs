/*
 * Holds eight public settings fields (integers, floats, a flag and a PointF position), with a
 * constructor that fills every one and an Equals overload that compares every one.
 */
using syreMex._2DUtils;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using System.Drawing;
using System.Drawing.Imaging;

namespace syreMex.PresetEffects
{
    internal class FractalNoiseProperties
    {
        public int Seed;
        public int Octave;
        public int Size;
        public float Angle;
        public float Amp;
        public float Threshold;
        public bool Quality;
        public PointF Position = new PointF();

        public FractalNoiseProperties()
        {
        }

        public FractalNoiseProperties(int seed, int oct, int size, float angle, float amp, float threshold, bool quality, PointF pos)
        {
            Seed = seed;
            Octave = oct;
            Size = size;
            Angle = angle;
            Amp = amp;
            Threshold = threshold;
            Quality = quality;
            Position = pos;
        }

        /// <summary>
        /// An overload taking this type, not an override of object.Equals. The float fields compare
        /// exactly with !=, so 0.1f and 0.10001f differ, and obj must be non-null because its
        /// fields are read directly.
        /// </summary>
        public bool Equals(FractalNoiseProperties obj)
        {
            if (Amp != obj.Amp || Angle != obj.Angle || Octave != obj.Octave || Position != obj.Position ||
                Quality != obj.Quality || Seed != obj.Seed || Size != obj.Size || Threshold != obj.Threshold)
            {
                return false;
            }

            return true;
        }
    }
}
