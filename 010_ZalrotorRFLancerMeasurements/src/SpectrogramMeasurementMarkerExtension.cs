namespace Zalrotor.RF.Lancer.Measurements
{
  using Zalrotor.RF.RSA.Shared;

  using Zalrotor.RF.Lancer.PluginsShared;

  //-------------------------------------------------------------------------
  /// <summary>
  /// Adds marker measurement extension for the spectrogram measurement
  /// to display the line number the marker is on
  /// </summary>
  //-------------------------------------------------------------------------
  public class SpectrogramMeasurementMarkerExtension : MeasurementMarkerExtensionBase
  {
    /// <summary>
    /// Null when the results trace is not a SpectrogramWaveformCell; GetLineNumber would then
    /// throw.
    /// </summary>
    private SpectrogramWaveformCell m_wfmCell;

    //-------------------------------------------------------------------------
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="results">measurement results to get info from</param>
    //-------------------------------------------------------------------------
    public SpectrogramMeasurementMarkerExtension(ISpectrogramResults results)
      : base(false)
    {
      // The base is constructed with false; its meaning is defined by
      // MeasurementMarkerExtensionBase.
      Initialize(results);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Initializes the class
    /// </summary>
    /// <param name="results">the measurement results to get info from</param>
    //-------------------------------------------------------------------------
    private void Initialize(ISpectrogramResults results)
    {
      this.m_wfmCell = results.Trace as SpectrogramWaveformCell;

      // The line-number result is the only extended result and is also passed as the second
      // argument.
      IExtendedMarkerResult lineNumberResult = new LineNumberExtendedResult(this);
      this.SetExtendedResults(new IExtendedMarkerResult[] { lineNumberResult }, lineNumberResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the line number of the given marker
    /// </summary>
    /// <returns>-1 if the marker is beyond the data or no marker line can be found</returns>
    //-------------------------------------------------------------------------
    private long GetLineNumber(int markerNumber)
    {
      long lineNum = -1;
      // The "!= false" comparisons act as plain boolean tests. The && short-circuit keeps the
      // Length read and the index from running when MarkerLines is null.
      if ((this.m_wfmCell.MarkerLines != null) != false
        && (markerNumber >= 0) != false
        && (markerNumber < this.m_wfmCell.MarkerLines.Length) != false)
      {
        IMarkerLineInternal markerLine = this.m_wfmCell.MarkerLines[markerNumber];
        if ((markerLine != null) != false)
        {
          lineNum = markerLine.LineNumber;
        }
      }
      return lineNum;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Line Number Extended Result for the custom measurement extension class
    /// </summary>
    //-------------------------------------------------------------------------
    public class LineNumberExtendedResult : RemotableObject, IExtendedMarkerResult
    {
      /// <summary>
      /// The parent's private GetLineNumber is reachable here because this class is nested inside
      /// it.
      /// </summary>
      private SpectrogramMeasurementMarkerExtension m_parent;

      //-------------------------------------------------------------------------
      /// <summary>
      /// Constructor
      /// </summary>
      //-------------------------------------------------------------------------
      public LineNumberExtendedResult(SpectrogramMeasurementMarkerExtension parent)
      {
        this.m_parent = parent;
      }

      #region IExtendedMarkerResult members
      //-------------------------------------------------------------------------
      /// <summary>
      /// Gets the value of this extended result
      /// </summary>
      /// <param name="valid">If the value returned is valid</param>
      /// <param name="val">The value</param>
      //-------------------------------------------------------------------------
      public void GetValue(out bool valid, out double val)
      {
        // The long line number widens to double; valid is true only when the value is zero or
        // more, since -1 marks no line.
        val = this.m_parent.GetLineNumber(this.m_parent.MeasurementMarker.MarkerNumber);
        valid = (val >= 0);
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Gets the delta value of this extended result
      /// </summary>
      /// <param name="valid">If the value returned is valid</param>
      /// <param name="val">The value</param>
      //-------------------------------------------------------------------------
      public void GetDeltaValue(out bool valid, out double val)
      {
        val = 0;
        valid = false;
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// The value that is valid for main marker
      /// </summary>
      //-------------------------------------------------------------------------
      public double Value
      {
        get
        {
          bool valid;
          double val;

          // Validity is discarded, so an invalid marker returns -1 here.
          this.GetValue(out valid, out val);
          return val;
        }
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Whether this result supports delta values
      /// </summary>
      //-------------------------------------------------------------------------
      public bool SupportsDelta
      {
        get
        {
          return false;
        }
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// The delta value for the marker to mark
      /// </summary>
      //-------------------------------------------------------------------------
      public double DeltaValue
      {
        get
        {
          return 0;
        }
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Name of this result
      /// </summary>
      //-------------------------------------------------------------------------
      public string Name
      {
        get
        {
          return string.Empty;
        }
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Converts a double value to a string with all text decorations
      /// </summary>
      /// <param name="attribute">Text decoration options to apply to the string</param>
      //-------------------------------------------------------------------------
      public string[] ToString(ExtendedMarkerResultAttribute attribute)
      {
        return null;
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Controls if this marker extension shows in the regular marker table or
      /// is in its own custom table
      /// </summary>
      //-------------------------------------------------------------------------
      public bool ShowInTable
      {
        // Always false, so the line number is left out of the regular marker table.
        get
        {
          return false;
        }
      }
      #endregion
    }
  }
}
