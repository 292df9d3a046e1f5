using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A window into a scaled axis made of an offset cell and a scale cell. The offset mode tells
    /// where on the window the offset lies (start, center or top); the plots zoom and pan the
    /// window by writing the two cells. Resetting the window sets the reset cell, whose owner
    /// then puts offset and scale back to the full view.
    /// </summary>
    public class AxisWindow : RemotableObject, IAxisWindow
    {
        #region Private fields
        private INumericParameter m_offset;
        private INumericParameter m_scale;
        private OffsetMode m_offsetMode;
        private IBooleanParameter m_resetScale;
        private double m_pivotPosition = 0.5;
        #endregion

        #region Construction
        /// <summary>
        /// resetScale may be null; ResetWindow then does nothing.
        /// </summary>
        public AxisWindow(INumericParameter offset, INumericParameter scale, OffsetMode offsetMode, IBooleanParameter resetScale)
        {
            m_resetScale = resetScale;
            SetParameters(offset, scale, offsetMode);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Points the window at other offset and scale cells, as when a vertical axis switches
        /// between log and linear mode.
        /// </summary>
        public void SetParameters(INumericParameter offset, INumericParameter scale, OffsetMode offsetMode)
        {
            lock (this)
            {
                m_offset = offset;
                m_scale = scale;
                m_offsetMode = offsetMode;
            }
        }

        public override void Dispose()
        {
            lock (this)
            {
                m_offset = null;
                m_scale = null;
                m_resetScale = null;
            }
            base.Dispose();
        }
        #endregion

        #region IAxisWindow Members
        public double PivotPosition
        {
            get { return m_pivotPosition; }
            set { m_pivotPosition = value; }
        }

        public INumericParameter Scale
        {
            get { return m_scale; }
        }

        public INumericParameter Offset
        {
            get { return m_offset; }
        }

        public void ResetWindow()
        {
            IBooleanParameter resetScale = m_resetScale;
            if (resetScale != null)
            {
                resetScale.Value = true;
            }
        }

        public OffsetMode OffsetMode
        {
            get { return m_offsetMode; }
        }
        #endregion
    }
}
