/*
 * 他のトラックを指すプロパティです。選んだトラックはホストの GetTimeline() の番号として保持し、Timeline は
 * その番号でホストから探します (-1 は未選択で null)。Index はそのトラックから取り出すフレームです。
 * ホストはシリアル化しません。
 */
using System;

using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
    [Serializable]
    public class TimelineProperty : IEffectProperty {
        private string n;
        [NonSerialized]
        private IHost host;
        private int track;
        private int index;

        /// <summary>
        /// Track -1 means that no track is chosen, and the frame index starts at 0.
        /// </summary>
        public TimelineProperty(string name, IHost host) : this(name, host, -1, 0) { }

        public TimelineProperty(string name, IHost host, int track, int index) {
            this.n = name;
            this.host = host;
            this.track = track;
            this.index = index;
        }

        public string PropertyName { get { return n; } }
        /// <summary>選んだトラックの番号</summary>
        public object Value { get { return track; } set { this.track = (int)value; } }
        public int Track { get { return track; } }
        public int Index { get { return index; } }
        public IHost Host { get { return host; } }

        public ITimeline Timeline {
            get {
                if (host == null || track < 0) {
                    return null;
                }
                // The host's list is fetched on every read. A track number past its end gives null
                // instead of an exception; for example, track 3 with two timelines gives null.
                ITimeline[] tls = host.GetTimeline();
                return track < tls.Length ? tls[track] : null;
            }
        }
    }
}
