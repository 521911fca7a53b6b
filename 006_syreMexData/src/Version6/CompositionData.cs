/*
 * Converts a Version6 composition into the current syreMex.Data.CompositionData, casting each
 * timeline and the setting through their own Version6 explicit operators and copying the scale and
 * shy flag as is.
 */
using System;

namespace syreMex.Data.Version6
{
    [Serializable]
    public class CompositionData
    {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;

        public int TimelineScale = 1;

        public bool Shy;

        public static explicit operator syreMex.Data.CompositionData(Version6.CompositionData data)
        {
            var result = new syreMex.Data.CompositionData();

            // The array takes the source length, so a null Timelines throws here, and an empty
            // array gives an empty result array.
            var tls = new syreMex.Data.TimeLineData[data.Timelines.Length];

            for (int i = 0; i < tls.Length; i++)
            {
                tls[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
            }

            result.Timelines = tls;
            result.Setting = (syreMex.Data.CompositionSetting)data.Setting;
            result.TimelineScale = data.TimelineScale;
            result.Shy = data.Shy;

            return result;
        }
    }
}
