/*
 * Holds a composition's timelines and setting and converts them explicitly to
 * syreMex.Data.CompositionData, each timeline by index and the setting through its own operator.
 * TimelineScale and Shy on the output keep the values the target type initialises them with.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version2
{
    [Serializable()]
    public class CompositionData
    {
        public TimeLineData[] Timelines;
        public CompositionSetting Setting;
        public static explicit operator syreMex.Data.CompositionData(CompositionData data)
        {
            syreMex.Data.CompositionData output = new syreMex.Data.CompositionData();
            syreMex.Data.TimeLineData[] tls = new syreMex.Data.TimeLineData[data.Timelines.Length];
            

            for (int i = 0; i < tls.Length; i++)
            {
                tls[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
            }
            output.Timelines = tls;
            output.Setting = (syreMex.Data.CompositionSetting)data.Setting;
            return output;
        }
    }
}
