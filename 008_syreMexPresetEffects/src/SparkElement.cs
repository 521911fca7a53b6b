/*
 * Holds one spark's start, end and current positions and its speed.
 */
using System.Drawing;

namespace syreMex.PresetEffects {
	struct SparkElement {
		public Point StartPoint;
		public PointF EndPoint;
		public PointF NowPoint;
		public PointF Speed;
	}
}
