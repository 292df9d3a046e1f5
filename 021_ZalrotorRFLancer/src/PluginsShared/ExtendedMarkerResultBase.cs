using Zalrotor.RF.RSA.Shared;



namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A class for implementing a marker result
    /// </summary>
    public class ExtendedMarkerResultBase : RemotableObject
    {
        #region Fields

        /// <summary>
        /// Units appended to formatted text unless GetUnits is overridden.
        /// </summary>
        private UnitsType m_baseUnits; //The output units
        private bool m_supportsDelta; //Delta value purpose
        private bool m_showInTable; //Table display purpose
        private string m_name; //For User interface

        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        /// <summary>
        /// Shared default returned for invalid results; callers must not modify it, as every
        /// instance returns the same array.
        /// </summary>
        protected static string[] s_invalid = new string[2] { "---", null };

        #endregion

        #region Construction

        /// <summary>
        /// ExtendedMarkerResultBase constructor
        /// </summary>
        /// <param name="baseUnits">Units type</param>
        /// <param name="supportsDelta">Supports detal value feature</param>
        /// <param name="showInTable">Showing in table</param>
        /// <param name="name">For user interface table display</param>
        public ExtendedMarkerResultBase(int numDigits, RoundMode roundMode, MetricPrefix unitsPrefix, UnitsType baseUnits, bool supportsDelta, bool showInTable, string name)
        {
            // Formatter settings are fixed at construction and apply to both normal and delta
            // text.
            m_formatter.NumberDigits = numDigits;
            m_formatter.RoundingMode = roundMode;
            m_formatter.UnitsPrefix = unitsPrefix;
            m_baseUnits = baseUnits;
            m_supportsDelta = supportsDelta;
            m_showInTable = showInTable;
            m_name = name;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Title or user friendly name of the result type
        /// Associated with the Measurement View 
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// A read-only raw value from trace data at the marker position.
        /// </summary>
        public double Value
        {
            get
            {
                // The valid flag is dropped here; an invalid result reads as the override's val,
                // 0.0 by default.
                bool isValid;
                double val;
                GetValue(out val, out isValid);
                return val;
            }
        }

        /// <summary>
        ///  Result value straoring purpose
        /// </summary>
        public void GetValue(out bool valid, out double val)
        {
            // Public overload with swapped out-parameter order; it forwards to the protected
            // virtual, so overrides apply.
            GetValue(out val, out valid);
        }

        /// <summary>
        /// A read-only boolean value indicates the result can be delta calculated.
        /// </summary>
        public bool SupportsDelta
        {
            get
            {
                return m_supportsDelta;
            }
        }

        /// <summary>
        /// A read-only raw value from trace data at the delta marker position.
        /// </summary>
        public double DeltaValue
        {
            get
            {
                // As with Value, validity is discarded and an invalid delta reads as its val.
                bool isValid;
                double val;
                GetDeltaValue(out val, out isValid);
                return val;
            }
        }

        /// <summary>
        /// Result Delta value storing purpose
        /// </summary>
        public void GetDeltaValue(out bool valid, out double val)
        {
            // get the delta value
            GetDeltaValue(out val, out valid);
        }

        /// <summary>
        /// Returns a formatted string representing the results
        /// </summary>
        public virtual string[] ToString(ExtendedMarkerResultAttribute attribute)
        {
            double val = 0;
             bool valid = false;
            bool delta = false;
            // Any attribute other than Normal or Delta leaves valid false and yields the invalid
            // text.
            switch (attribute)
            {
                case ExtendedMarkerResultAttribute.Normal:
                    GetValue(out val, out valid);
                    break;
                case ExtendedMarkerResultAttribute.Delta:
                    delta = true;
                    // A result without delta support always shows invalid in delta mode, without
                    // calling GetDeltaValue.
                    if (SupportsDelta)
                    {
                        GetDeltaValue(out val, out valid);
                    }
                    else
                    {
                        valid = false;
                    }
                    break;
            }

            // default to showing invalid
            string[] ans = s_invalid;

            // The number string is built only for valid results; otherwise the shared "---" pair
            // is returned.
            if (valid)
            {
                // get the string representation of the number from the formatter
                string[] str = m_formatter.GetNumberString(val);

                // set the units and combine it with value to give a result
                ans = new string[2];
                ans[0] = str[0];
                // The units suffix follows the value text, and delta mode may use different units
                // through GetUnits.
                ans[1] = str[1] + AttributedEnum.ToString(GetUnits(delta));
            }

            return ans;
        }

        #endregion // public properties

        #region Protected properties

        /// <summary>
        /// Read-only flag that indicates if the result should be 
        /// shown in the marker table. True indicates that this object
        /// should be shown.
        /// </summary>
        public virtual bool ShowInTable
        {
            get
            {
                return m_showInTable;
            }
        }

        #endregion // protected properties

        #region Protected methods
        /// <summary>
        /// Calculates the result with value and valid indication
        /// </summary>
        protected virtual void GetValue(out double val, out bool valid)
        {
            // Base result is always invalid; derived classes override to supply real values.
            val = 0.0;
            valid = false;
        }

        /// <summary>
        /// Calculates the delta result with value and valid indication
        /// </summary>
        protected virtual void GetDeltaValue(out double val, out bool valid)
        {
            val = 0.0;
            valid = false;
        }

        /// <summary>
        /// Give back the measurement result unit
        /// </summary>
        protected virtual UnitsType GetUnits(bool delta)
        {
            // Same units for normal and delta unless overridden.
            return m_baseUnits;
        }

        #endregion // Protected methods
    }
}
