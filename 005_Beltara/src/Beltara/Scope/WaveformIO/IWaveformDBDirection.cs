namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// this is used for both horizontal and vertical directions
    /// </summary>
    public interface IWaveformDBDirection
    {
        /// <summary>
        /// Count, Spacing and Offset define the bins; IndexToValue maps a bin index to a value.
        /// </summary>
        long Count
        {
            get;
            set;
        }

        double Spacing
        {
            get;
            set;
        }

        double Offset
        {
            get;
            set;
        }

        string Units
        {
            get;
            set;
        }

        double IndexToValue(double index);
        double ValueToIndex(double value);

        /// <summary>
        /// Fortunately, both vertical and horizontal
        /// have a standard scale and position, so
        /// we can create the function below.
        /// </summary>
        double Scale
        {
            get;
            set;
        }
    }
}
