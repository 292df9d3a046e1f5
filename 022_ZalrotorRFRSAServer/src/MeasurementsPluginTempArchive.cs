/*
 * Saves measurement settings into an XML archive and restores them from it, using the stream,
 * reader and writer helpers of the base archive. The root element is Measurements and the child
 * elements are Measurement. Each element is tied to a measurement by comparing the name read for
 * it with that measurement type's MeasurementIdentifier. Saving merges: given measurements are
 * written anew, elements for other measurements are copied from the earlier archive copy, and
 * given measurements with no element are appended. Restoring hands each matched measurement its
 * element and sets every other given measurement to defaults, as an empty archive does for all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.RSA.Shared;
using System.Xml;
using System.Collections;

namespace Zalrotor.RF.RSA.Server
{
    public class MeasurementsPluginTempArchive : ComponentPluginTempArchive
    {
        /// <summary>
        /// These names reach the base class through the three overrides below, and
        /// MeasurementsElementName also exposes the root name statically.
        /// </summary>
        private const string s_rootElement = "Measurements";
        private const string s_measurementElement = "Measurement";
        private const string s_measurementElementNameAttribute = "name";

        public MeasurementsPluginTempArchive()
        {
        }

        public static string MeasurementsElementName
        {
            get { return s_rootElement; }
        }

        public override string ComponentsElement
        {
            get { return s_rootElement; }
        }

        public override string ComponentElement
        {
            get { return s_measurementElement; }
        }

        public override string ComponentElementNameAttribute
        {
            get { return s_measurementElementNameAttribute; }
        }

        #region Measurement Save/Restore
        /// <summary>
        /// Writes a complete new archive to the main stream, merging with the copy from
        /// GetMainStreamCopy when there is one; with no copy, only the given measurements are
        /// written.
        /// </summary>
        public void SaveMeasurements(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            Stream copyStream = GetMainStreamCopy();
            Stream mainStream = GetMainStream(false);
            m_writer = GetWriter(mainStream);

            WriteStartRootElement();

            try
            {
                if (copyStream == null)
                {
                    SaveMeasurementsWithoutInputStream(measurements, saveWhat);
                }
                else
                {
                    XmlTextReader reader = new XmlTextReader(copyStream);
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    m_reader = reader;
                    m_reader.MoveToContent();

                    SaveMeasurementsUsingInputStream(measurements, saveWhat);
                }
            }
            finally
            {
                // Runs even when a measurement's Save throws, so the root element is closed, the
                // writer flushed, both streams closed and m_writer reset before the exception
                // leaves.
                WriteEndRootElement();
                m_writer.Flush();

                Close(mainStream);
                Close(copyStream);
                m_writer = null;
            }
        }

        /// <summary>
        /// Wraps one measurement in a one-element array; other measurements already in the archive
        /// are still copied across by the merge.
        /// </summary>
        public void SaveMeasurementInstance(IMeasurementInternal measurement, SaveSubset saveWhat)
        {
            IMeasurementInternal[] measurements = new IMeasurementInternal[1];
            measurements[0] = measurement;
            SaveMeasurements(measurements, saveWhat);
        }

        /// <summary>
        /// A zero-length main stream counts as no archive, so every given measurement is defaulted
        /// instead of read.
        /// </summary>
        public void RestoreMeasurements(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            Stream mainStream = GetMainStream(true);
            if (mainStream.Length == 0)
            {
                RestoreMeasurementsWithoutInputStream(measurements, restoreWhat);
            }
            else 
            {
                XmlTextReader reader = new XmlTextReader(mainStream);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                m_reader = reader;

                RestoreMeasurementsUsingInputStream(measurements, restoreWhat);
            }
            Close(mainStream);
        }

        public void RestoreMeasurementInstance(IMeasurementInternal measurement, SaveSubset restoreWhat)
        {
            IMeasurementInternal[] measurements = new IMeasurementInternal[1];
            measurements[0] = measurement;
            RestoreMeasurements(measurements, restoreWhat);
        }

        /// <summary>
        /// Opens the main stream with the same false argument the save path writes with and closes
        /// it without writing, then defaults every given measurement.
        /// </summary>
        public void DefaultMeasurements(IMeasurementInternal[] measurements, SaveSubset defaultWhat)
        {
            Close(GetMainStream(false));
            RestoreMeasurementsWithoutInputStream(measurements, defaultWhat);
        }

        private void SaveMeasurementsUsingInputStream(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            string measurementName;
            ArrayList measurementsLocal = new ArrayList(measurements);

            // Records the root depth in the shared field before ReadStartComponent is called; the
            // loop ends when ReadStartComponent reports no further component.
            m_readerRootDepth = m_reader.Depth;
            while (true)
            {
                if (!ReadStartComponent(out measurementName))
                {
                    break;
                }

                // Example: the archive holds A and B and the caller passes B and C. A is copied
                // unchanged and B is written fresh. C, still left in measurementsLocal, is
                // appended after the loop.
                IMeasurementInternal currMeasurement = GetMeasurementSameType(measurements, measurementName);
                if (currMeasurement != null)
                {
                    // Moves the reader past the matched element's start tag before the fresh
                    // contents are written.
                    m_reader.Read();
                    m_reader.MoveToContent();

                    // Only the first measurement with this identifier is matched. A second archive
                    // element with the same name writes that measurement again, and a second
                    // passed measurement with the same identifier is appended after the loop.
                    measurementsLocal.Remove(currMeasurement);
                    SaveMeasurement(currMeasurement, saveWhat);
                }
                else
                {
                    // XmlWriter.WriteNode with false copies the current node and its children into
                    // the new archive and leaves the reader after it.
                    m_writer.WriteNode(m_reader, false);
                }
            }

            foreach (IMeasurementInternal mIn in measurementsLocal)
            {
                SaveMeasurement(mIn, saveWhat);
            }
        }

        private void SaveMeasurementsWithoutInputStream(IMeasurementInternal[] measurements, SaveSubset saveWhat)
        {
            foreach (IMeasurementInternal measurement in measurements)
            {
                SaveMeasurement(measurement, saveWhat);
            }
        }

        private void SaveMeasurement(IMeasurementInternal measurement, SaveSubset saveWhat)
        {
            // WriteEndComponent sits in finally so the element is closed even if the measurement's
            // own Save throws.
            WriteStartComponent(measurement.Type.MeasurementIdentifier);
            try
            {
                measurement.Save(m_writer, saveWhat);
            }
            finally
            {
                WriteEndComponent();
            }
        }

        /// <summary>
        /// Linear search that returns the first measurement whose type identifier equals name
        /// exactly, or null when none does.
        /// </summary>
        private IMeasurementInternal GetMeasurementSameType(IMeasurementInternal[] measurements, string name)
        {
            IMeasurementInternal currMeasurementInternal = null;
            
            foreach (IMeasurementInternal m in measurements)
            {
                if (m.Type.MeasurementIdentifier == name)
                {
                    currMeasurementInternal = m;
                    break;
                }
            }

            return currMeasurementInternal;
        }

        private void RestoreMeasurementsUsingInputStream(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            string measurementName;
            ArrayList measurementsLocal = new ArrayList(measurements);

            m_readerRootDepth = m_reader.Depth;
            while (true)
            {
                if (!ReadStartComponent(out measurementName))
                {
                    break;
                }                
                // Moves the reader into the element's content before the measurement's Restore
                // reads from it.
                m_reader.Read();
                m_reader.MoveToContent();

                IMeasurementInternal mInternal = GetMeasurementSameType(measurements, measurementName);
                if (mInternal != null)
                {
                    measurementsLocal.Remove(mInternal);
                    RestoreMeasurement(mInternal, restoreWhat);
                }

            }

            // Measurements with no element in the archive get Default rather than keeping their
            // current state.
            foreach (IMeasurementInternal measurementInternal in measurementsLocal)
            {
                DefaultMeasurement(measurementInternal, restoreWhat);
            }
        }

        private void RestoreMeasurementsWithoutInputStream(IMeasurementInternal[] measurements, SaveSubset restoreWhat)
        {
            foreach (IMeasurementInternal measurementInternal in measurements)
            {
                DefaultMeasurement(measurementInternal, restoreWhat);
            }
        }

        private void RestoreMeasurement(IMeasurementInternal measurement, SaveSubset restoreWhat)
        {
            if (measurement != null)
            {
                // StateInitialize is always added to the caller's subset when restoring from the
                // archive, but not when defaulting.
                measurement.Restore(m_reader, restoreWhat | SaveSubset.StateInitialize);
            }
        }

        private void DefaultMeasurement(IMeasurementInternal measurement, SaveSubset defaultWhat)
        {
            if (measurement != null)
            {
                measurement.Default(defaultWhat);
            }
        }
        #endregion
    }

}
