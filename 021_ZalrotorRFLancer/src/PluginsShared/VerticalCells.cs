using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Auto scale helpers shared by the vertical (power) scale cells: the Y range of the shown
    /// traces, and placing the graph on that range.
    /// </summary>
    public static class VerticalCells
    {
        /// <summary>
        /// The smallest and largest valid Y over the enabled traces; a trace whose parameters are
        /// missing counts as enabled. False when no trace has a valid point.
        /// </summary>
        public static bool GetYRange(IWaveformResult[] results, ITraceParameters[] parameters, out float min, out float max)
        {
            bool found = false;
            min = float.MaxValue;
            max = float.MinValue;

            for (int i = 0; i < results.Length; i++)
            {
                IWaveformResult result = results[i];
                ITraceParameters trace = (parameters != null && i < parameters.Length) ? parameters[i] : null;
                if (result == null || (trace != null && !trace.Enable.Value))
                {
                    continue;
                }

                IWaveform waveform = result.GetValue();
                if (waveform == null)
                {
                    continue;
                }

                for (int p = 0; p < waveform.Count; p++)
                {
                    WaveformPoint point = waveform[p];
                    if (IsValid(point.yMaximum))
                    {
                        max = Math.Max(max, point.yMaximum);
                        min = Math.Min(min, point.yMaximum);
                        found = true;
                    }
                    if (IsValid(point.yMinimum))
                    {
                        min = Math.Min(min, point.yMinimum);
                        found = true;
                    }
                }
            }

            if (!found)
            {
                min = 0.0f;
                max = 0.0f;
            }
            return found;
        }

        /// <summary>
        /// Log scale: the top of graph is the largest value rounded up to a whole division, so the
        /// peak stays on screen (max -23.4 at 10 dB/div gives -20). defaultDbPerDiv first puts
        /// dB/div back to its default; fitRange widens dB/div until the whole range (ten
        /// divisions) fits below the top.
        /// </summary>
        public static void SetAutoScaleAndOffset(float min, float max, NumericCell dBperDiv, OffsetScaleCells cells,
            bool defaultDbPerDiv, bool fitRange)
        {
            if (defaultDbPerDiv)
            {
                dBperDiv.MakeDefaultCurrent();
            }

            double division = dBperDiv.Value;
            if (division <= 0)
            {
                return;
            }

            double top = Math.Ceiling(max / division) * division;
            if (fitRange && top - min > 10 * division)
            {
                dBperDiv.Value = Math.Ceiling((top - min) / 10);
                division = dBperDiv.Value;
                top = Math.Ceiling(max / division) * division;
            }

            cells.EndOfGraphCell.Value = top;
        }

        private static bool IsValid(float value)
        {
            return value != WaveformPoint.InvalidValue && !float.IsNaN(value);
        }
    }
}
