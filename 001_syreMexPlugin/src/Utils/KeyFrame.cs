/*
 * Holds one serializable keyframe: the frame number, the effect property value set at that frame,
 * and a KeyFrameType that edit controls switch on to choose interpolation toward the next
 * keyframe.
 */
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Utils
{
    [System.Serializable]
    public class KeyFrame
    {
        private int frame;
        private IEffectProperty proper;
        private KeyFrameType type;

        public int Frame
        {
            get { return frame; }
            set { frame = value; }
        }

        public IEffectProperty Property
        {
            get { return proper; }
            set { proper = value; }
        }

        public KeyFrameType Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
