/*
 * Holds an X, Y position together with an int value stored as DataPoint.
 */
namespace syreMex.PresetEffects {
    class ImagePoint {
        public int DataPoint;
        public int X, Y;

        public ImagePoint(int x, int y, int data) {
            X = x;
            Y = y;
            DataPoint = data;
        }
    }
}
