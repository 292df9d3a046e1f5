using System;
using System.Collections.Generic;
using System.Globalization;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    /// <summary>
    /// One named frequency range of a range table: an enable and a start and stop frequency,
    /// created by the derived class. Its export/import properties (the children in the
    /// ExportImport save subset) are read and written by the range table's CSV and results files.
    /// </summary>
    public abstract class MeasurementRange : CompositeCell, IMeasurementRange
    {
        private int m_index;
        private int m_total;
        private string m_rangeName;
        private bool m_enabledDefault;
        private ILancerAnalysisParameters m_analysisParameters;
        private BooleanCell m_enabled;
        private NumericCell m_startFrequency;
        private NumericCell m_stopFrequency;
        private MeasurementRange m_previousRange;
        private MeasurementRange m_nextRange;

        /// <param name="index">Position of this range in its table.</param>
        /// <param name="total">Number of ranges in the table; the length of each property array.</param>
        /// <param name="neighboursLinked">Not read by this class; every caller passes false.</param>
        protected MeasurementRange(InstrumentStateDatabase db, string name, int index, int total,
            ILancerAnalysisParameters analysisParameters, bool neighboursLinked, string rangeName, bool enabledDefault)
            : base(db, name)
        {
            m_index = index;
            m_total = total;
            m_analysisParameters = analysisParameters;
            m_rangeName = rangeName;
            m_enabledDefault = enabledDefault;
            ChildrenInheritSaveSubsetMembership = true;
            using (db.BeginTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
        }

        #region IMeasurementRange Members

        public string RangeName { get { return m_rangeName; } }
        public IBooleanParameter Enabled { get { return m_enabled; } }
        public INumericParameter StartFrequency { get { return m_startFrequency; } }
        public INumericParameter StopFrequency { get { return m_stopFrequency; } }

        #endregion

        public int Index { get { return m_index; } }

        public MeasurementRange PreviousRange
        {
            get { return m_previousRange; }
            set { m_previousRange = value; }
        }

        public MeasurementRange NextRange
        {
            get { return m_nextRange; }
            set { m_nextRange = value; }
        }

        protected ILancerAnalysisParameters AnalysisParameters
        {
            get { return m_analysisParameters; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_enabled = CreateEnableCell(ISDB, "enabled", m_enabledDefault);
            AddChild(m_enabled);
            m_startFrequency = CreateStartFrequencyCell(ISDB, "startFreq");
            AddChild(m_startFrequency);
            m_stopFrequency = CreateStopFrequencyCell(ISDB, "stopFreq");
            AddChild(m_stopFrequency);
        }

        protected abstract BooleanCell CreateEnableCell(InstrumentStateDatabase db, string name, bool def);
        protected abstract NumericCell CreateStartFrequencyCell(InstrumentStateDatabase db, string name);
        protected abstract NumericCell CreateStopFrequencyCell(InstrumentStateDatabase db, string name);

        /// <summary>
        /// Adds this range's export/import properties to elements, in column Index. With pretty
        /// the display text is given, otherwise the saved value (value and units).
        /// </summary>
        public void GetProperties(Dictionary<string, PropertyValue[]> elements, bool pretty)
        {
            foreach (KeyValuePair<string, Cell> kvp in Children)
            {
                Cell child = kvp.Value;
                if (!ChildShouldPersist(child, SaveSubset.ExportImport))
                    continue;
                PropertyValue[] values;
                if (!elements.TryGetValue(child.Name, out values))
                {
                    values = new PropertyValue[m_total];
                    elements.Add(child.Name, values);
                }
                values[m_index] = new PropertyValue(pretty ? child.ToString() : child.SaveValue(), null);
            }
        }

        /// <summary>
        /// Sets this range's export/import properties from column index of elements.
        /// </summary>
        public void SetProperties(Dictionary<string, PropertyValue[]> elements, int index)
        {
            foreach (KeyValuePair<string, Cell> kvp in Children)
            {
                Cell child = kvp.Value;
                string value = GetPropertyString(elements, child.Name, index);
                if (value != null && ChildShouldPersist(child, SaveSubset.ExportImport))
                {
                    child.RestoreValue(value);
                }
            }
        }

        /// <summary>
        /// Reads this range's start and stop frequency from loaded properties (column Index), so
        /// overlaps can be found before anything is committed.
        /// </summary>
        public void GetFrequencies(Dictionary<string, PropertyValue[]> elements, out decimal startF, out decimal stopF, out bool valid)
        {
            startF = stopF = 0;
            string start = GetPropertyString(elements, m_startFrequency.Name, m_index);
            string stop = GetPropertyString(elements, m_stopFrequency.Name, m_index);
            valid = start != null && stop != null
                && decimal.TryParse(start.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out startF)
                && decimal.TryParse(stop.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out stopF);
        }

        private static string GetPropertyString(Dictionary<string, PropertyValue[]> elements, string name, int index)
        {
            PropertyValue[] values;
            if (!elements.TryGetValue(name, out values) || index < 0 || index >= values.Length || values[index] == null)
                return null;
            PropertyValue value = values[index];
            return value.Units.HasValue ? value.Value + " " + value.Units.Value.ToString() : value.Value;
        }
    }
}
