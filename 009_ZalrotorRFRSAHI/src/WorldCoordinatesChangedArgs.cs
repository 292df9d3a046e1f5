/*
 * Carries a new world-coordinate rectangle, its X and Y ranges, as read-only values for an event.
 */
using System;

namespace Zalrotor.RF.RSA.HI
{
    public class WorldCoordinatesChangedArgs : EventArgs
    {
        private double xMin;
        private double yMin;
        private double xMax = 1.0;
        private double yMax = 1.0;

        /// <summary>
        /// Arguments come as xMin, xMax, yMin, yMax, not in field order, and are stored exactly as
        /// given.
        /// </summary>
        public WorldCoordinatesChangedArgs(double xMin, double xMax, double yMin, double yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }

        public double XMin
        {
            get { return xMin; }
        }

        public double XMax
        {
            get { return xMax; }
        }

        public double YMin
        {
            get { return yMin; }
        }

        public double YMax
        {
            get { return yMax; }
        }
    }
}
