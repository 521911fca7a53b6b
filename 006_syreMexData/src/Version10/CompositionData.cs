/*
 * Holds one composition's timelines, setting, TimelineScale and Shy values, and converts it
 * explicitly into syreMex.Data.CompositionData. Each timeline and the setting go through their own
 * explicit operators, and TimelineScale and Shy are copied as they are.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version10
{
    [Serializable()]
    public class CompositionData
    {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;



        public int TimelineScale = 1;

        public bool Shy;

        public static explicit operator syreMex.Data.CompositionData(CompositionData data)
        {
            syreMex.Data.CompositionData output = new syreMex.Data.CompositionData();
            // The new array has the same length as Timelines, so a null Timelines throws here;
            // timelines keep their order by index.
            syreMex.Data.TimeLineData[] tls = new syreMex.Data.TimeLineData[data.Timelines.Length];

            for (int i = 0; i < tls.Length; i++)
            {
                tls[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
            }
            output.Timelines = tls;
            output.Setting = (syreMex.Data.CompositionSetting)data.Setting;

            output.TimelineScale = data.TimelineScale;
            output.Shy = data.Shy;
            return output;
        }
    }
}
