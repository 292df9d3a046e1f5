using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Triplet represents three double values that should be
    /// kept together.
    /// </summary>
    [Serializable]
    public struct Triplet
    {
        /// <summary>
        /// The first value.
        /// </summary>
        public double Val1;

        /// <summary>
        /// The second value.
        /// </summary>
        public double Val2;

        /// <summary>
        /// The third value.
        /// </summary>
        public double Val3;        

        /// <summary>
        /// Constructor.  Loads the data.
        /// </summary>
        /// <param name="val1">Val1.</param>
        /// <param name="val2">Val2.</param>
        /// <param name="val3">Val3.</param>
        public Triplet(double val1, double val2, double val3)
        {
            this.Val1 = val1;
            this.Val2 = val2;
            this.Val3 = val3;
        }

        /// <summary>
        /// Compare function, so that arrays of Triplets can be sorted by the first value.
        /// </summary>
        public static int CompareVal1(Triplet x, Triplet y)
        {
            // Equal values, including two NaNs or a NaN against any number, compare as 0, so NaN
            // entries do not have a defined position when sorting.
            if(x.Val1 < y.Val1)
                return -1;
            else if (x.Val1 > y.Val1)
                return 1;
            else
                return 0;
        }
    }
    //=========================================================================
}
