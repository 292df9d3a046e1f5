using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Utility class for dealing with measurement view names and identifiers.
    /// </summary>
    public class MeasurementViewParser
    {
        private const string separator = "|";

        /// <summary>
        /// Can't instantiate this class
        /// </summary>
        private MeasurementViewParser()
        {
        }

        /// <summary>
        /// Reads the measurement (but not the view) identifier from the measurementViewIdentifier.
        /// </summary>
        /// <param name="measurementViewIdentifier">A string in the form of "measurement identifier|view identifier"</param>
        /// <returns></returns>
        public static string MeasurementIdentifier(string measurementViewIdentifier)
        {
            if (null != measurementViewIdentifier)
            {
                // Splits at the first separator only, so any later separators stay part of the
                // view part.
                string[] splitString = measurementViewIdentifier.Split(separator.ToCharArray(), 2);
                if (null != splitString && splitString.Length >= 1)
                {
                    // Cannonical form for null measurement is <null>.  Find that in the data
                    // and convert to null.
                    if (splitString[0] == nullMeasurement)
                    {
                        // The "<null>" placeholder written by MeasurementViewIdentifier reads back
                        // as an empty string, not null.
                        return string.Empty;
                    }
                    return splitString[0];
                }
                else // just pass it on
                {
                    return measurementViewIdentifier;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the view (but not the measurement) identifier from the measurementViewIndentifier.
        /// </summary>
        /// <param name="measurementViewIdentifier">A string in the form of "measurement identifier|view identifier"</param>
        /// <returns></returns>
        public static int ViewIdentifier(string measurementViewIdentifier)
        {
            if (null != measurementViewIdentifier)
            {
                string[] splitString = measurementViewIdentifier.Split(separator.ToCharArray(), 2);
                if (null != splitString && splitString.Length >= 2)
                {
                    try
                    {
                        // A non-numeric or missing view part falls back to view 0.
                        return Convert.ToInt32(splitString[1]);
                    }
                    catch (Exception)
                    {
                        // just fall through and take the default view identifier.
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Given a measurement identifier and a view identifier, constructs the measurement view string that
        /// represents both.
        /// </summary>
        /// <param name="measurementIdentifier">The measurement identifier as viewed by the measurement.</param>
        /// <param name="viewIdentifier">The view identifier as passed by the window with control over tables/view.</param>
        /// <returns>Returns a string in the form of measureIdentifier|viewIdentifier"</returns>
        public static string MeasurementViewIdentifier(string measurementIdentifier, int viewIdentifier)
        {
            if (null != measurementIdentifier)
            {
                return measurementIdentifier + separator + viewIdentifier.ToString();
            }
            // A null measurement id is written as "<null>" so the string always has two parts.
            return nullMeasurement + separator + viewIdentifier.ToString();
        }

        // Cannonical form for null measurement is <null>.  Sometimes verification tables will send
        // this along when the measurement id is really an empty string.
        private const string nullMeasurement = "<null>";
    }
}
