/*
 * Holds one spectrogram line of 801 amplitude points together with its x axis (start and range),
 * timing and record flags, and stores each amplitude as a short that encodes dBm clamped to
 * -180..60. Callers fill a line through SetPoint, SetSpectrum, CopyFrom or Restore, and read it
 * back through the indexer, GetSpectrum, GetWaveform or Save. Each read converts the stored dBm
 * code to the line's Units (or to explicit units), and Restore converts saved values back to dBm
 * first. XRange must be set before x lookups work, because it derives the per-point spacing. The
 * combine methods fold other lines in as max, min or a running average, and ContainsTime tests a
 * time against the line's window.
 */
using System;
using System.Text;
using System.Xml;
using Zalrotor.RF.RSA.Shared;
using Type = System.Type;

namespace Zalrotor.RF.Lancer.Measurements {
    [Serializable]
    public class SpectrogramLine {
        /// <summary>
        /// Fixed point count of every line; the arrays, Count, Length and the serialized data size
        /// all derive from it.
        /// </summary>
        private const int numPoints = 801;
        private const float maxDbm = 60;
        private const float minDbm = -180;
        private const float maxShort = 32766;
        /// <summary>
        /// Maps the clamped 240 dB span onto shorts -32766..32766: scaleIn is 65532/240 ≈ 273.05
        /// codes per dB, and scaleOut is its inverse, about 0.00366 dB per code, which is the
        /// storage resolution.
        /// </summary>
        private const float scaleIn = 2 * maxShort / (maxDbm - minDbm);
        private const float scaleOut = (maxDbm - minDbm) / (2 * maxShort);

        /// <summary>
        /// Start of the line. Restore writes its Seconds directly and relies on the later
        /// TimeLength assignment to refresh the mid-line value.
        /// </summary>
        private TimeStamp m_timestamp;
        /// <summary>
        /// Start plus half of m_timeLength, recomputed by UpdateMidlineTimestamp whenever the start
        /// or the time length changes through SetTimestamp or TimeLength.
        /// </summary>
        private TimeStamp m_midLineTimestamp;
        /// <summary>
        /// Amplitudes as dBm codes (see ConvertIn). It stays null until a setter, Combine or
        /// Restore allocates it, and a freshly allocated array of zeros reads back as -60 dBm.
        /// </summary>
        private short[] m_spectrum;
        /// <summary>
        /// Stays -1 until a caller or Restore assigns a record set.
        /// </summary>
        private int m_recordSetId = -1;

        /// <summary>
        /// Affects only how stored codes are presented and how restored data is interpreted; the
        /// codes themselves are always dBm.
        /// </summary>
        private UnitsType m_units = UnitsType.dBm;

        private bool m_valid;
        private double m_xStart;
        private double m_xRange;
        /// <summary>
        /// Both spacing fields are derived by the XRange setter and stay zero until it runs, so
        /// before that x lookups give index 0 and XValue returns XStart.
        /// </summary>
        private double m_xPerPoint;
        private double m_pointPerX;
        private double m_timeLength;
        private double m_rbw;
        private bool m_firstInRecord = true;
        private bool m_multipleRecords;
        /// <summary>
        /// Tolerance of 1e-12 that ContainsTime adds on both sides of the line's time window.
        /// </summary>
        private const decimal minTimeDiff = 0.000000000001m;

        public SpectrogramLine() {
        }

        #region Read-only properties

        public static float MaximumDbm {
            get { return SpectrogramLine.maxDbm; }
        }

        public static float MinimumDbm {
            get {
                return SpectrogramLine.minDbm;
            }
        }

        public static decimal MinimumTimeDifference {
            get {
                return SpectrogramLine.minTimeDiff;
            }
        }

        #endregion

        #region Valid

        public bool Valid {
            get { return m_valid; }
            set { m_valid = value; }
        }

        #endregion

        #region IndexedProperty

        /// <summary>
        /// Returns the point in the line's Units. It returns NaN when the point's x value is
        /// negative, and 0 whenever anything throws, such as a null spectrum or an index outside
        /// 0..800. With XStart -1e5 and 1e5 per point, index 0 gives NaN and index 1 gives the
        /// stored value.
        /// </summary>
        public float this[int index] {
            get {
                try {
                    if ( m_xStart + index * m_xPerPoint < 0 ) {
                        return Single.NaN;
                    }
                    return ConvertOut( this.m_spectrum[index] );
                } catch {
                    return 0;
                }
            }
        }

        #endregion

        #region Timestamp

        public TimeStamp Timestamp {
            get { return m_timestamp; }
            // Routes through SetTimestamp with a zero offset so the mid-line timestamp follows the
            // new start.
            set { this.SetTimestamp( value, 0 ); }
        }

        #endregion

        #region MidLineTimestamp

        public TimeStamp MidLineTimestamp {
            get { return m_midLineTimestamp; }
        }

        #endregion

        #region RecordSetId

        public int RecordSetId {
            get { return this.m_recordSetId; }
            set { this.m_recordSetId = value; }
        }

        #endregion

        #region Length

        public static int Length {
            get { return numPoints; }
        }

        #endregion

        #region Count

        /// <summary>
        /// Same fixed 801 as Length; Combine uses this instance form as its loop bound.
        /// </summary>
        public int Count {
            get { return numPoints; }
        }

        #endregion

        #region Units

        public UnitsType Units {
            get { return m_units; }
            set { m_units = value; }
        }

        #endregion
        #region XStart

        public double XStart {
            get { return m_xStart; }
            set { m_xStart = value; }
        }

        #endregion

        #region XRange

        public double XRange {
            get { return m_xRange; }
            set {
                m_xRange = value;
                // The 801 points span 800 intervals: a range of 80e6 gives 1e5 per point and 1e-5
                // points per unit. A zero range makes the spacing zero and its inverse infinite.
                m_xPerPoint = m_xRange / (double)( numPoints - 1 );
                m_pointPerX = 1 / m_xPerPoint;
            }
        }

        #endregion XRange

        /// <summary>
        /// Inverse of GetPointIndex: index 10 with XStart 1e9 and 1e5 per point gives 1.001e9.
        /// Indexes outside 0..800 are not checked.
        /// </summary>
        public double XValue( int index ) {
            return index * m_xPerPoint + m_xStart;
        }

        public double ResolutionBandwidth {
            get { return this.m_rbw; }
            set { this.m_rbw = value; }
        }

        /// <summary>
        /// Nearest point index for an x value, or -1 when the value falls off either end. With
        /// XStart 1e9 and 1e5 per point, 1.0002e9 gives 2, while 1.09e9 gives 900, which becomes
        /// -1.
        /// </summary>
        public int PointIndex( double xValue ) {
            int x = GetPointIndex( xValue );
            if ( x < 0 ) {
                x = -1;
            } else if ( x >= numPoints ) {
                x = -1;
            }
            return x;
        }

        #region TimeLength

        public double TimeLength {
            get { return m_timeLength; }
            set {
                // Changing the length moves the mid-line timestamp, which sits half of the length
                // after the start.
                m_timeLength = value;
                UpdateMidlineTimestamp();
            }
        }

        #endregion

        #region FirstInRecord

        public bool FirstInRecord {
            get { return m_firstInRecord; }
            set { m_firstInRecord = value; }
        }

        public bool MultipleRecords {
            get { return m_multipleRecords; }
            set { m_multipleRecords = value; }
        }

        #endregion

        #region SetTimestamp

        public void SetTimestamp( TimeStamp baseTime, decimal offset ) {
            // The base and offset go to TimeStamp.SetTime, and the mid-line value is then
            // recomputed from the new start.
            m_timestamp.SetTime( baseTime, offset );
            this.UpdateMidlineTimestamp();
        }

        #endregion


        #region SetSpectrum

        /// <summary>
        /// Allocates the array on first use; an index outside 0..800 throws. val is taken as dBm
        /// whatever Units says, and values outside -180..60 are clamped.
        /// </summary>
        public void SetPoint( int index, float val ) {
            if ( m_spectrum == null ) {
                m_spectrum = new short[numPoints];
            }
            m_spectrum[index] = ConvertIn( val );
        }

        /// <summary>
        /// A null input leaves the line untouched. A wrong-length input is ignored only after the
        /// array has been allocated, so a line that had no data ends up with every point at -60
        /// dBm.
        /// </summary>
        public void SetSpectrum( FloatArray spectrum ) {
            if ( spectrum == null ) {
                return;
            }

            if ( m_spectrum == null ) {
                m_spectrum = new short[numPoints];
            }
            if ( spectrum.Count != numPoints ) {
                return;
            }

            for ( int index = 0; index < numPoints; index++ ) {
                m_spectrum[index] = ConvertIn( spectrum[index] );
            }
        }
        #endregion

        #region GetSpectrum

        /// <summary>
        /// Writes all 801 points, converted to the line's Units, into the caller's array, which
        /// must already hold that many elements. With no data, it sets the caller's Count to 0
        /// instead.
        /// </summary>
        public void GetSpectrum( FloatArray spectrum ) {
            if ( m_spectrum != null ) {
                for ( int index = 0; index < m_spectrum.Length; index++ ) {
                    spectrum[index] = ConvertOut( m_spectrum[index] );
                }

            } else {
                spectrum.Count = 0;
            }

        }

        /// <summary>
        /// Works like the other overload, but converts to yUnits and ignores the line's own Units.
        /// </summary>
        public void GetSpectrum( FloatArray spectrum, UnitsType yUnits ) {
            if ( m_spectrum != null ) {
                for ( int index = 0; index < m_spectrum.Length; index++ ) {
                    spectrum[index] = ConvertOut( m_spectrum[index], yUnits );
                }

            } else {
                spectrum.Count = 0;
            }

        }
        #endregion


        #region GetWaveform

        /// <summary>
        /// Fills the waveform with one point per stored value, with minimum and maximum equal and x
        /// spread evenly from XStart to XStart + XRange. A null waveform is ignored, and a line
        /// without data empties it.
        /// </summary>
        public void GetWaveform( ImplicitXWaveform waveform ) {
            if ( waveform == null ) {
                return;
            }

            if ( m_spectrum == null ) {
                waveform.SetCount( 0 );
                return;
            }

            // One point object is reused for every index; only its y fields change on each pass.
            WaveformPoint wfp = new WaveformPoint( 0 );

            waveform.SetCount( m_spectrum.Length );
            waveform.SetXScaling( XStart, XStart + XRange, Units );
            for ( int i = 0; i < m_spectrum.Length; i++ ) {
                wfp.yMaximum = wfp.yMinimum = ConvertOut( m_spectrum[i] );
                waveform.SetPoint( i, wfp );
            }
        }

        #endregion GetWaveform

        #region SetValues

        /// <summary>
        /// Scalars are copied only from a valid source. If the source is invalid, this line is just
        /// marked invalid and keeps its old x, time and spectrum values.
        /// </summary>
        public void SetValues( SpectrogramLine lineWithoutSpectrum, FloatArray spectrum ) {
            SetScalarValues( lineWithoutSpectrum );
            if ( this.Valid ) {
                SetSpectrum( spectrum );
            }
        }

        #endregion

        #region CopyFrom

        /// <summary>
        /// The copied codes are dBm, so overriding Units afterwards changes only how they read out,
        /// not the stored data.
        /// </summary>
        public void CopyFrom( SpectrogramLine copyFromThisLine, UnitsType units ) {
            this.SetValues( copyFromThisLine, copyFromThisLine.m_spectrum );
            Units = units;
        }

        /// <summary>
        /// Resets Units to dBm, discarding the source's Units.
        /// </summary>
        public void CopyFrom( SpectrogramLine copyFromThisLine ) {
            this.CopyFrom( copyFromThisLine, UnitsType.dBm );
        }
        #endregion

        #region Clone

        /// <summary>
        /// The clone gets its own copy of the codes through the private SetSpectrum; an invalid
        /// source yields an invalid clone with no data.
        /// </summary>
        public SpectrogramLine Clone() {
            SpectrogramLine clone = new SpectrogramLine();
            clone.SetValues( this, this.m_spectrum );

            return clone;
        }
        #endregion

        #region ContainsTime

        /// <summary>
        /// Accepts a difference from the start that lies in 0..TimeLength, widened by 1e-12 on each
        /// side. Below that range, precedes becomes true; above it, precedes stays false; both
        /// cases return false. With TimeLength 0.01, a difference of -1e-9 gives false with
        /// precedes true, 0.02 gives false with precedes false, and 0.005 gives true.
        /// </summary>
        public bool ContainsTime( TimeStamp time, out bool precedes ) {
            precedes = false;
            double diff = (double)TimeStamp.Difference( time, m_timestamp );
            if ( diff < -(double)MinimumTimeDifference ) {
                precedes = true;
                return false;
            }
            if ( diff > m_timeLength + (double)MinimumTimeDifference ) {
                precedes = false;
                return false;
            }

            return true;
        }

        public bool ContainsTime( TimeStamp time ) {
            bool precedes;
            return ContainsTime( time, out precedes );
        }

        #endregion


        #region GetNearestXValue

        /// <summary>
        /// Snaps xValue to the nearest grid point, clamping to the first or last point. It returns
        /// true only when clamping happened, not for an ordinary snap.
        /// </summary>
        public bool GetNearestXValue( double xValue, out double nearestXValue ) {
            bool valueCorrected = false;

            int pointIndex = GetPointIndex( xValue );
            if ( pointIndex < 0 ) {// limit to the range [freqStart, freqStop]
                pointIndex = 0;
                valueCorrected = true;
            } else if ( pointIndex >= numPoints ) {
                pointIndex = numPoints - 1;
                valueCorrected = true;
            }

            nearestXValue = m_xStart + pointIndex * m_xPerPoint;

            return valueCorrected;
        }

        #endregion

        /// <summary>
        /// Snaps first so that delta counts whole points from a grid position, then snaps again to
        /// clamp. At index 798 with delta 5, the result is the x value of index 800.
        /// </summary>
        public double IncrementXValue( double xValue, int delta ) {
            double temp, newxval;
            GetNearestXValue( xValue, out temp );
            xValue = temp + delta * m_xPerPoint;
            GetNearestXValue( xValue, out newxval );

            return newxval;
        }

        #region MaxHoldCombine

        public void MaxHoldCombine( SpectrogramLine line ) {
            this.Combine( line, CombineType.Max, 0 );
        }
        #endregion

        #region MinHoldCombine

        public void MinHoldCombine( SpectrogramLine line ) {
            this.Combine( line, CombineType.Min, 0 );
        }
        #endregion

        #region AverageCombine

        public void AverageCombine( SpectrogramLine line, int numAdded ) {
            this.Combine( line, CombineType.Average, numAdded );
        }
        #endregion

        #region Combine helper function

        private enum CombineType {
            Max,
            Min,
            Average
        }

        /// <summary>
        /// When this line has no data yet, the other line's codes are copied whatever the type, so
        /// the first combined line seeds the result. A null spectrum in line makes Array.Copy
        /// throw.
        /// </summary>
        private void Combine( SpectrogramLine line, CombineType type, Int32 avgNumAdded ) {
            bool copyValues = false;

            if ( m_spectrum == null ) {
                m_spectrum = new short[numPoints];
                copyValues = true;
            }

            if ( copyValues ) {
                Array.Copy( line.m_spectrum, m_spectrum, Count );
            } else {
                switch ( type ) {
                    // Max and Min compare the codes directly; ConvertIn is increasing, so this
                    // gives the same result as comparing dBm.
                    case CombineType.Max:
                        for ( int index = 0; index < Count; index++ ) {
                            m_spectrum[index] = Math.Max( m_spectrum[index], line.m_spectrum[index] );
                        }
                        break;

                    case CombineType.Min:
                        for ( int index = 0; index < Count; index++ ) {
                            m_spectrum[index] = Math.Min( m_spectrum[index], line.m_spectrum[index] );
                        }
                        break;

                    // Running mean where avgNumAdded counts the lines including the new one: (new
                    // + (n-1)·old)/n. With n = 3, old 300 and new 0, the result is 200; the cast
                    // to short drops any fraction toward zero. With n = 1 it simply takes the new
                    // line.
                    case CombineType.Average:
                        float avgNumAddedAsFloat = avgNumAdded;

                        for ( int index = 0; index < Count; index++ ) {
                            m_spectrum[index] = (short)( ( line.m_spectrum[index] + ( avgNumAddedAsFloat - 1.0f ) * m_spectrum[index] ) / ( avgNumAddedAsFloat ) );
                        }
                        break;
                }
            }
        }

        #endregion Combine helper function

        #region Xml serialization

        /// <summary>
        /// Element names that Save writes and Restore expects, both in the same order.
        /// </summary>
        static string s_timeStampElementName = "TS";
        static string s_recordSetIdElementName = "RSID";
        static string s_unitsElementName = "Units";
        static string s_freqStartElementName = "XStart";
        static string s_freqRangeElementName = "XRange";
        static string s_timeLengthElementName = "TimeLen";
        static string s_validElementName = "Valid";
        static string s_rbwElementName = "RBW";
        static string s_firstInRecordElementName = "First";
        static string s_multipleRecordsElementName = "MultRecs";
        static string s_countElementName = "NumPoints";
        static string s_spectrumElementName = "Data";
        static int s_sizeOfFloat = 4;
        /// <summary>
        /// Scratch buffer holding 801 floats as 3204 bytes. It is static, so every instance's Save
        /// and Restore use the same buffer.
        /// </summary>
        static byte[] s_tempByteArray = new byte[numPoints * s_sizeOfFloat];

        /// <summary>
        /// Writes the scalar elements, then the spectrum as BinHex floats in the machine's byte
        /// order, converted to the line's Units; Restore converts them back to dBm using the saved
        /// Units. It needs data, because a null spectrum throws in the loop.
        /// </summary>
        public void Save( XmlWriter writer ) {
            writer.WriteElementString( s_timeStampElementName, XmlConvert.ToString( m_timestamp.Seconds ) );
            writer.WriteElementString( s_recordSetIdElementName, XmlConvert.ToString( m_recordSetId ) );
            writer.WriteElementString( s_unitsElementName, m_units.ToString() );
            writer.WriteElementString( s_freqStartElementName, XmlConvert.ToString( m_xStart ) );
            writer.WriteElementString( s_freqRangeElementName, XmlConvert.ToString( m_xRange ) );
            writer.WriteElementString( s_timeLengthElementName, XmlConvert.ToString( m_timeLength ) );
            writer.WriteElementString( s_validElementName, XmlConvert.ToString( m_valid ) );
            writer.WriteElementString( s_rbwElementName, XmlConvert.ToString( m_rbw ) );
            writer.WriteElementString( s_firstInRecordElementName, XmlConvert.ToString( m_firstInRecord ) );
            // NumPoints is written before MultRecs, and Restore reads them in this order.
            writer.WriteElementString( s_countElementName, XmlConvert.ToString( Length ) );
            writer.WriteElementString( s_multipleRecordsElementName, XmlConvert.ToString( m_multipleRecords ) );

            for ( int i = 0; i < numPoints; i++ ) {
                float val = ConvertOut( m_spectrum[i] );
                byte[] spectrumBytes = BitConverter.GetBytes( val );
                for ( int j = 0; j < s_sizeOfFloat; j++ ) {
                    s_tempByteArray[i * s_sizeOfFloat + j] = spectrumBytes[j];
                }
            }
            writer.WriteStartElement( s_spectrumElementName );
            writer.WriteBinHex( s_tempByteArray, 0, s_tempByteArray.Length );
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads elements in exactly Save's order; ReadElementString with a name throws if the
        /// current element has a different name. Setting TimeLength later also refreshes the
        /// mid-line value from the Seconds written here.
        /// </summary>
        public void Restore( XmlTextReader reader ) {
            m_timestamp.Seconds = XmlConvert.ToDecimal( reader.ReadElementString( s_timeStampElementName ) );
            RecordSetId = XmlConvert.ToInt32( reader.ReadElementString( s_recordSetIdElementName ) );

            string units = reader.ReadElementString( s_unitsElementName );
            // Units are set before the data is read, because the conversion back to dBm depends on
            // them.
            Units = (UnitsType)Enum.Parse( typeof( UnitsType ), units );

            XStart = XmlConvert.ToDouble( reader.ReadElementString( s_freqStartElementName ) );
            XRange = XmlConvert.ToDouble( reader.ReadElementString( s_freqRangeElementName ) );
            TimeLength = XmlConvert.ToDouble( reader.ReadElementString( s_timeLengthElementName ) );
            Valid = XmlConvert.ToBoolean( reader.ReadElementString( s_validElementName ) );
            ResolutionBandwidth = XmlConvert.ToDouble( reader.ReadElementString( s_rbwElementName ) );
            FirstInRecord = XmlConvert.ToBoolean( reader.ReadElementString( s_firstInRecordElementName ) );

            // The saved point count is read past and ignored; the fixed 801 is used.
            reader.ReadElementString( s_countElementName );

            // MultRecs is optional; when the element is absent, the flag is false.
            if ( reader.Name == s_multipleRecordsElementName ) {
                MultipleRecords = XmlConvert.ToBoolean( reader.ReadElementString( s_multipleRecordsElementName ) );
            } else {
                MultipleRecords = false;
            }

            int count = 0;
            count = reader.ReadElementContentAsBinHex( s_tempByteArray, 0, s_tempByteArray.Length );

            reader.ReadElementContentAsBinHex( s_tempByteArray, 0, s_tempByteArray.Length );
            // Fewer than 3204 bytes from the first read aborts before any point changes.
            if ( count < Length * s_sizeOfFloat ) {
                throw new InvalidOperationException( "Not enough data for line" );
            }

            if ( m_spectrum == null ) {
                m_spectrum = new short[numPoints];
            }

            for ( int i = 0; i < m_spectrum.Length; i++ ) {
                float val = BitConverter.ToSingle( s_tempByteArray, i * s_sizeOfFloat );
                // Saved values are in the saved Units, so they are converted to dBm before
                // encoding.
                if ( Units != UnitsType.dBm ) {
                    val = (float)AmplitudeConverter.convert( RSAMath.SafeConvert( val ), Units, UnitsType.dBm );
                }
                m_spectrum[i] = ConvertIn( val );
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Clamps to -180..60 dBm, then maps linearly onto -32766..32766: -60 gives 120·273.05 -
        /// 32766 = 0, 60 gives 32766, and -180 gives -32766.
        /// </summary>
        private short ConvertIn( float val ) {
            val = Math.Min( val, maxDbm );
            val = Math.Max( val, minDbm );
            return (short)( RSAMath.RoundInt( ( val - minDbm ) * scaleIn - maxShort ) );
        }

        private float ConvertOut( short p ) {
            return ConvertOut( p, m_units );
        }

        /// <summary>
        /// Inverse of ConvertIn: decodes to dBm, then converts to unitsOut. Code 0 gives
        /// 32766·0.00366 - 180 = -60 dBm.
        /// </summary>
        private float ConvertOut( short p, UnitsType unitsOut ) {
            float val = ( p + maxShort ) * scaleOut + minDbm;
            if ( unitsOut != UnitsType.dBm ) {
                val = (float)AmplitudeConverter.convert( RSAMath.SafeConvert( val ), UnitsType.dBm, unitsOut );
            }
            return val;
        }

        /// <summary>
        /// Assigns through the property setters so that XRange recomputes the spacing, and
        /// Timestamp and TimeLength refresh the mid-line value.
        /// </summary>
        private void SetScalarValues( SpectrogramLine lineWithoutSpectrum ) {
            if ( lineWithoutSpectrum.Valid ) {
                Valid = lineWithoutSpectrum.Valid;
                Timestamp = lineWithoutSpectrum.Timestamp;
                RecordSetId = lineWithoutSpectrum.RecordSetId;
                XStart = lineWithoutSpectrum.XStart;
                XRange = lineWithoutSpectrum.XRange;
                TimeLength = lineWithoutSpectrum.TimeLength;
                Units = lineWithoutSpectrum.Units;
                this.ResolutionBandwidth = lineWithoutSpectrum.ResolutionBandwidth;
                this.FirstInRecord = lineWithoutSpectrum.FirstInRecord;
                this.MultipleRecords = lineWithoutSpectrum.MultipleRecords;
            } else {
                this.m_valid = false;
            }
        }

        /// <summary>
        /// Copies into this line's own array so the source and this line never share storage; a
        /// wrong-length source leaves the data unchanged.
        /// </summary>
        private void SetSpectrum( short[] spectrum ) {
            if ( m_spectrum == null ) {
                m_spectrum = new short[numPoints];
            }
            if ( spectrum.Length != numPoints ) {
                return;
            }

            Array.Copy( spectrum, m_spectrum, numPoints );
        }

        private void SetValues( SpectrogramLine lineWithoutSpectrum, short[] spectrum ) {
            SetScalarValues( lineWithoutSpectrum );
            if ( this.Valid ) {
                SetSpectrum( spectrum );
            }
        }

        /// <summary>
        /// Rounds the fractional position (x - XStart)/spacing. The result is not bounded, so
        /// callers clamp or reject it.
        /// </summary>
        private int GetPointIndex( double x ) {
            return RSAMath.RoundInt( ( x - m_xStart ) * m_pointPerX );
        }

        private void UpdateMidlineTimestamp() {
            m_midLineTimestamp = new TimeStamp( m_timestamp, RSAMath.SafeConvert( m_timeLength / 2.0 ) );
        }
        #endregion

    }
}
