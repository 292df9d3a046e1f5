/*
 * Keeps the per-trace spectrogram settings (processing function, detection and update time) as
 * database cells. Detection has three cells. The external cell is the one exposed through
 * Detection. Two internal cells remember separate detector choices for CISPR and non-CISPR modes.
 * Only the internal cell that matches the current CISPRMode is linked both ways to the external
 * cell. Picking a detector externally sets CISPRMode on the shared parameters, and a real-time
 * change of CISPRMode re-links the cells and copies the remembered detector back out.
 * CreateChildren must run before CreateDependencies and Update, since both use the cells it
 * creates.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
  public class SpectrogramTraceParametersCells : ProcessedTraceCells, ISpectrogramTraceParameters
  {
    //Measurement Parameters.
    private ISpectrogramParameters m_parameters;

    //ProcessedTraceCells
    private EnumCell<TraceProcessing> m_processing;
    /// <summary>
    /// Only this cell is exposed through Detection; the two cells below hold the value last chosen
    /// in each CISPR mode.
    /// </summary>
    private EnumCell<TraceDetection> m_detectionExternal;
    private EnumCell<TraceDetection> m_detection_NonCISPR;
    private EnumCell<TraceDetection> m_detection_CISPR;

    //TracePointsCells
    private NumericCell m_updateTime;

    /// <summary>
    /// The same trace file extension is passed for both extension arguments; the cells behind the
    /// properties are created later in CreateChildren, so the properties return null until then.
    /// </summary>
    public SpectrogramTraceParametersCells(InstrumentStateDatabase db, string name, string description, ISpectrogramParameters parameters, TraceSelection trace, bool defaultActive, bool defaultEnabled) :
                                      base(db, name, description, trace, SpectrogramTracesCells.TraceFileExtension, SpectrogramTracesCells.TraceFileExtension, defaultActive, defaultEnabled)
    {
      m_parameters = parameters;
    }

    public IEnumParameter<TraceProcessing> Processing
    {
      get { return m_processing; }
    }
    public IEnumParameter<TraceDetection> Detection
    {
      get { return m_detectionExternal; }
    }

    public INumericParameter UpdateTime
    {
      get { return m_updateTime; }
    }

    #region Cell Implementation

    public override void CreateChildren()
    {
      base.CreateChildren();

      {//Trace Processing belonging to Processed Trace
        m_processing = new EnumCell<TraceProcessing>(base.ISDB, "process", TraceProcessing.None, TraceProcessing.None);
        m_processing.SetDisplayAttributes("Function");
        m_processing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
        base.AddChild(m_processing);

        TraceDetection defaultDetection = TraceDetection.PositiveAndNegativePeak;
        m_detectionExternal = new EnumCell<TraceDetection>(base.ISDB, "detectionExternal", defaultDetection, defaultDetection); //External Detection cell
        // The external cell takes its save subset membership from its own setting (advanced mode)
        // instead of inheriting it, and it is not defaultable.
        m_detectionExternal.InheritSaveSubsetMembership = false;
        m_detectionExternal.SaveSubsetMembership = SaveSubset.AdvancedMode;
        m_detectionExternal.Defaultable = false;
        m_detectionExternal.UpdateFunction = UpdateDetectionExternal;
        // CISPRPk is allowed here so a user can pick a CISPR detector directly; FastFrameSupported
        // widens this list.
        m_detectionExternal.Range = new TraceDetection[] { TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.PositiveAndNegativePeak, TraceDetection.CISPRPk };
        m_detectionExternal.SetDisplayAttributes("Detection", "Detection");
        base.AddChild(m_detectionExternal);

        //Trace detection, used when CISPR is false.
        m_detection_NonCISPR = new EnumCell<TraceDetection>(base.ISDB, "detection", defaultDetection, defaultDetection);
        m_detection_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.AdvancedMode;
        m_detection_NonCISPR.UpdateFunction = UpdateDetectionInternal;
        // Excludes every CISPR detector, so this cell can only remember a non-CISPR choice.
        m_detection_NonCISPR.Range = new TraceDetection[] { TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.PositiveAndNegativePeak };
        base.AddChild(m_detection_NonCISPR);

        //Trace detection, used when CISPR is true.
        TraceDetection cisprDefaultDetection = TraceDetection.CISPRPk;
        m_detection_CISPR = new EnumCell<TraceDetection>(base.ISDB, "detection_cispr", cisprDefaultDetection, cisprDefaultDetection);
        m_detection_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.AdvancedMode;
        m_detection_CISPR.UpdateFunction = UpdateDetectionInternal;
        // Holds only CISPRPk until FastFrameSupported adds quasi-peak and CISPR average.
        m_detection_CISPR.Range = new TraceDetection[] { TraceDetection.CISPRPk };
        base.AddChild(m_detection_CISPR);

      }

      {//TracePointsCells

        //New Cells
        m_updateTime = new NumericCell(base.ISDB, "updateTime", 0.02m, 0.02m);
        // The lower bound is 1/60 s; the default is 0.02 s, shown to two significant digits.
        m_updateTime.InitRange(0.0166666666666666666666666667m, 60m);
        m_updateTime.SetDisplayAttributes(new DisplayAttributes("Update Time", UnitsType.s, MetricPrefix.None, RoundMode.Significant, 2));
        base.AddChild(m_updateTime);
      }
    }

    public override void CreateDependencies()
    {
      base.CreateDependencies();
      // Depending on CISPRMode lets Update see its changes; the call after it links the detection
      // cells for the mode as it stands now.
      base.MakeDependentOn(m_parameters.CISPRMode);
      ChangeCISPRMode(m_parameters.CISPRMode.Value);

      // Rebuilds the settings description whenever the function or the exposed detector changes.
      SettingsDescriptionCell.MakeDependentOn(m_processing);
      SettingsDescriptionCell.MakeDependentOn(m_detectionExternal);
    }

    protected override string GetDerivedSettingsDescription()
    {
      string settingsDescription = base.GetDerivedSettingsDescription();
      // A trace recalled from a file keeps the base description; otherwise it is replaced by detector
      // and function, for example "Peak Average".
      if (this.TraceContent.Value != TraceDataSource.File)
        settingsDescription = AttributedEnum.ToString(m_detectionExternal.Value) + " " + AttributedEnum.ToString(m_processing.Value);
      return settingsDescription;
    }

    public override void Update()
    { 
      base.Update();
      //update detection when CISPR power analysis enabled or disabled
      if (ISDB.ParameterChangeReasonIncludes(m_parameters.CISPRMode, ChangeReason.RealTimeChanged))
      {
        // Re-links only on a real-time change of CISPRMode; other change reasons leave the linking
        // as it is.
        ChangeCISPRMode(m_parameters.CISPRMode.Value);
      }
    }

    #endregion

    /// <summary>
    /// Runs when the external cell updates. It copies from the internal cell only when the internal
    /// cell for the current mode has itself changed in real time, so a change that started in the
    /// external cell is not overwritten.
    /// </summary>
    private void UpdateDetectionExternal(Cell _cell)
    {
      bool cisprMode = m_parameters.CISPRMode.Value;
      if ((cisprMode && ISDB.CellChangeReasonIncludes(m_detection_CISPR, ChangeReason.RealTimeChanged))
          || !cisprMode && ISDB.CellChangeReasonIncludes(m_detection_NonCISPR, ChangeReason.RealTimeChanged))
      {
        SetDetectionExternal(cisprMode);
      }
    }

    private void UpdateDetectionInternal(Cell _cell)
    {
      // Runs when an internal cell updates and the external cell has changed. CISPRMode is set
      // first from whether the detector is a CISPR one, and SetDetectionInternal then reads that
      // new mode. Example: with CISPR off, picking CISPRPk turns CISPRMode on, and CISPRPk is
      // stored in the CISPR cell.
      if (ISDB.CellChangeReasonIncludes(m_detectionExternal, ChangeReason.RealTimeChanged))
       {
         TraceDetection detection = m_detectionExternal.Value;
         m_parameters.CISPRMode.Value = DSPLWrapper.CISPRWrapper.IsCISPRDetector(SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(detection));         
         SetDetectionInternal(detection);
      }
    }
    /// <summary>
    /// Sets whether the fast frame traces are supported.
    /// </summary>
    public bool FastFrameSupported
    {
      set
      {
        // Passing false leaves both ranges as they are; nothing narrows them back.
        if (value)
        {
          m_detection_CISPR.Range = new TraceDetection[] { TraceDetection.CISPRQuasiPeak,
                                                                   TraceDetection.CISPRPk,
                                                                   TraceDetection.CISPRAvg };
          m_detectionExternal.Range = new TraceDetection[] {TraceDetection.PositivePeak,
                                                              TraceDetection.Average, 
                                                              TraceDetection.PositiveAndNegativePeak, 
                                                              TraceDetection.CISPRQuasiPeak,
                                                              TraceDetection.CISPRPk,
                                                              TraceDetection.CISPRAvg};
        }
      }
    }
    /// <summary>
    /// All four links are removed before two are added, so only one internal cell is linked to the
    /// external cell at a time. The external value is then refreshed from that cell.
    /// </summary>
    private void ChangeCISPRMode(bool cisprMode)
    {
      m_detectionExternal.RemoveDependencyOn(m_detection_CISPR);
      m_detectionExternal.RemoveDependencyOn(m_detection_NonCISPR);
      m_detection_CISPR.RemoveDependencyOn(m_detectionExternal);
      m_detection_NonCISPR.RemoveDependencyOn(m_detectionExternal);
          
      if (cisprMode)
      {
        m_detectionExternal.MakeDependentOn(m_detection_CISPR);
        m_detection_CISPR.MakeDependentOn(m_detectionExternal);
      }
      else
      {
        m_detectionExternal.MakeDependentOn(m_detection_NonCISPR);
        m_detection_NonCISPR.MakeDependentOn(m_detectionExternal);
      }
      SetDetectionExternal(cisprMode);
    }

    private void SetDetectionExternal(bool cisprMode)
    {
      // Example: in CISPR mode with the CISPR cell holding CISPRPk, the external cell becomes
      // CISPRPk.
      m_detectionExternal.Value = cisprMode ? m_detection_CISPR.Value : m_detection_NonCISPR.Value;
    }

    private void SetDetectionInternal(TraceDetection detection)
    {
      if (m_parameters.CISPRMode.Value)
        m_detection_CISPR.Value = detection;
      else
        m_detection_NonCISPR.Value = detection;       
    }
  }
}
