/*
 * Checks a requested VBW length against a required length when VBW is enabled. It reports
 * too-short or too-long measurement status conditions with a tolerance of one either side, and
 * returns a length capped at the required value. With VBW disabled the length is returned
 * unchanged and both conditions are reported as false.
 */
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class VBW_Helper
    {
        const int vbwLengthSpec = 1;

        /// <summary>
        /// The same with no additional message on the status.
        /// </summary>
        public static int GetValidVBWLength (MeasurementBase measurement, int length, int requiredLength, bool vbwEnabled)
        {
            return GetValidVBWLength(measurement, length, requiredLength, vbwEnabled, null);
        }

        public static int GetValidVBWLength (MeasurementBase measurement, int length, int requiredLength, bool vbwEnabled, string additionalMessage)
        {
            bool trigLengthLowStatus = false;
            bool trigLengthHighStatus = false;
            int validLength = length;
            
            if(vbwEnabled)
            {
                // With required 10: a length of 8 is below 9 and flags too short, while 9 flags
                // nothing. A length of 11 flags nothing, while 12 is above 11 and flags too long.
                trigLengthLowStatus = length < (requiredLength - vbwLengthSpec);
                trigLengthHighStatus = length > (requiredLength + vbwLengthSpec);
                // A length one short of the required value is raised to it (9 becomes 10). Any
                // other length is capped at the required value (12 becomes 10, 8 stays 8).
                if(length == (requiredLength - 1))
                {
                    validLength = requiredLength;
                }
                else
                {
                    validLength = System.Math.Min(requiredLength, length);
                }
            }

            // Both conditions are reported on every call, so a condition raised earlier is
            // reported false once the length is back in tolerance or VBW is off.
            measurement.MeasurementStatusCondition(MeasErrorCode.VBWLengthTooShort, trigLengthLowStatus, additionalMessage);
            measurement.MeasurementStatusCondition(MeasErrorCode.VBWLengthTooLong, trigLengthHighStatus, additionalMessage);

            return validLength;
        }

    }
}
