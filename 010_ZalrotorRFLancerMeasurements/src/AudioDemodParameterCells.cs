using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
  /// <summary>
  /// Audio demodulation settings for one measurement; mirrors them onto the receiver source and
  /// posts its warnings as status conditions.
  /// </summary>
  public class AudioDemodParameterCells : CompositeCell, IAudioDemodParameters
  {
    private ILancerAnalysisParameters m_systemParameters;
    private IStatusConditions m_statusConditions;
    private string m_measurementId;
    private BooleanCell m_enabled;
    private EnumCell<AudioDemodType> m_demodType;
    private NumericCell m_gain;
    private EnumCell<AudioDemodFrequencyControl> m_freqCtrl;
    private NumericCell m_freq;
    private NumericCell m_ifBandwidth;
    private IAnalysis m_analysis;
    private IMeasurementMarkerParameter m_markerDependee;
    private IRFInputSourceSettings m_source;
    private IsdbNotifyHelper m_notifyHelper;
    private AudioDemodulationStatus m_currentStatus;
    private Zalrotor.RF.RSA.Shared.STADelegator m_delegator;
    private VoidDelegate m_updateSettingsDelegate;

    ///////////////////////////////////////////////////////////////////////////
    // properties implementing the IAudioDemodParameters interface
    ///////////////////////////////////////////////////////////////////////////
    public IBooleanParameter Enabled
    {
      get { return m_enabled; }
    }

    public IEnumParameter<AudioDemodType> DemodType
    {
      get { return m_demodType; }
    }

    public INumericParameter Gain
    {
      get { return m_gain; }
    }

    public IEnumParameter<AudioDemodFrequencyControl> FreqControl
    {
      get { return m_freqCtrl; }
    }

    public IReadOnlyNumericSetting MeasurementFreq
    {
      get { return m_freq; }
    }

    public INumericParameter IFBandwidth
    {
      get { return m_ifBandwidth; }
    }

    ///////////////////////////////////////////////////////////////////////////
    // constructor
    ///////////////////////////////////////////////////////////////////////////
    internal AudioDemodParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, string measurementId)
      : base(db, name)
    {
      // we have an internal reference to a IAnalysisParameters that we 
      // cast as an ILancerAnalysisParameters. Why not just declare a 
      // reference to ILancerAnalysisParameters? Because there's no
      // need for anyone else to be able to see it. It's really a private
      // member for this class rather than a public one.
      m_analysis = analysis;
      m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
      m_measurementId = measurementId;
      m_statusConditions = analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(measurementId);
      m_delegator = ClientContext.ClientID.Delegator;
      m_updateSettingsDelegate = new VoidDelegate(OnUpdateSettings);

      // let composite cell create the children
      CreateChildren();
    }

    ///////////////////////////////////////////////////////////////////////////
    // public methods
    ///////////////////////////////////////////////////////////////////////////
    public void SetSource(IRFInputSourceSettings settings)
    {
      // if we already have a source but now the settings are null, that
      // means the RX sub system is now inactive
      if (settings == null && m_source != null)
      {
        // so we mark the audio settings as disabled
        m_source.AudioDemodSettings.Enable.Value = false;

        // and let the system apply the new settings, this essentially
        // disables the audio demodulation that was happening
        m_source.UpdateSettings();
      }

      // now set our internal source settings member to the new value
      m_source = settings;

      // then update the demod settings with the new source values
      InitializeFromSource();

      // if we're still active audio demodulation even after the above
      // code ran, then it's time to update the settings
      SetupSource();      
    }

    ///////////////////////////////////////////////////////////////////////////
    // overrides from CompositeCell
    ///////////////////////////////////////////////////////////////////////////
    public override void CreateChildren()
    {
      base.CreateChildren();

      m_enabled = new BooleanCell(ISDB, "enabled", false, false);
      m_enabled.UpdateFunction = UpdateSource;
      // Each cell depends on itself so a change to its own value runs its UpdateFunction, which
      // pushes the new settings to the source.
      m_enabled.MakeDependentOn(m_enabled);
      AddChild(m_enabled);

      m_demodType = new EnumCell<AudioDemodType>(ISDB, "type", AudioDemodType.FM, AudioDemodType.FM);
      m_demodType.UpdateFunction = UpdateSource;
      m_demodType.MakeDependentOn(m_demodType);
      AddChild(m_demodType);

      m_gain = new NumericCell(ISDB, "gain", 3, 3);
      m_gain.UpdateFunction = UpdateSource;
      m_gain.MakeDependentOn(m_gain);
      // Gain is whole steps of 1 in both increment modes.
      m_gain.IntegerMode = true;
      m_gain.InitIncrementPolicy(IncrementPolicySet.NormalMultiplier, IncrPolicy.Linear);
      m_gain.InitIncrementSize(IncrementPolicySet.NormalMultiplier, 1);
      m_gain.InitIncrementPolicy(IncrementPolicySet.EliteMultiplier, IncrPolicy.Linear);
      m_gain.InitIncrementSize(IncrementPolicySet.EliteMultiplier, 1);
      AddChild(m_gain);

      m_freqCtrl = new EnumCell<AudioDemodFrequencyControl>(ISDB, "freqCtrl", AudioDemodFrequencyControl.SelectedMarker, AudioDemodFrequencyControl.SelectedMarker);
      m_freqCtrl.UpdateFunction = UpdateSource;
      m_freqCtrl.MakeDependentOn(m_freqCtrl);
      AddChild(m_freqCtrl);

      // Read-only display of the demod frequency; it is set only internally from a marker or the
      // measurement frequency.
      m_freq = new NumericCell(ISDB, "freq", 0, 0);
      m_freq.SetDisplayAttributes(new DisplayAttributes("MeasurementFrequency", UnitsType.Hz, MetricPrefix.G, RoundMode.None, 0));
      m_freq.ReadOnly = true;
      m_freq.UpdateFunction = UpdateMeasurementFreq;    // the measurement freq will depend on the system's current measurement freq
      AddChild(m_freq);

      m_ifBandwidth = new NumericCell(ISDB, "ifBW", 30000, 30000);
      m_ifBandwidth.UpdateFunction = UpdateSource;
      m_ifBandwidth.MakeDependentOn(m_ifBandwidth);
      m_ifBandwidth.SetDisplayAttributes(new DisplayAttributes("IFBandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 0));
      m_ifBandwidth.InitIncrementPolicy(IncrementPolicySet.NormalMultiplier, IncrPolicy.Preferred1to3);
      m_ifBandwidth.InitIncrementPolicy(IncrementPolicySet.EliteMultiplier, IncrPolicy.Proportional);
      // In elite mode each step changes the IF bandwidth by 10% of its current value, e.g. 30 kHz
      // steps by 3 kHz.
      m_ifBandwidth.InitIncrementProportion(IncrementPolicySet.EliteMultiplier, 0.1m);
      AddChild(m_ifBandwidth);
    }

    public override void CreateDependencies()
    {
      base.CreateDependencies();

      // we are dependent on the settings being used in the containing
      // measurement, if those change, we want to update the settings in the
      // hardware
      this.MakeDependentOn(m_freqCtrl);
      this.MakeDependentOn(m_systemParameters.Markers);

      // create the dependency between the freq control and measurement freq
      // cells that are for the marker freq control enums
      CreateFrequencyDependency();
    }

    /// <summary>
    /// The notify helper exists only when the status was not a Cell.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      if (m_notifyHelper != null)
        m_notifyHelper.Dispose();
    }

    public override void Update()
    {
      base.Update();

      // if the markers changed, then set up new dependencies
      if (ISDB.ParameterChangeReasonIncludes(m_systemParameters.Markers, ChangeReason.StateChanged) ||
          ISDB.CellChangeReasonIncludes(m_freqCtrl, ChangeReason.Value))
      {
        CreateFrequencyDependency();
      }

      if (m_source != null && ISDB.CellChangeReasonIncludes(m_source.AudioDemodSettings.AudioDemodulationStatus as Cell, ChangeReason.Value))
      {
        this.SetStatusCondition();
      }
    }

    ///////////////////////////////////////////////////////////////////////////
    // private methods
    ///////////////////////////////////////////////////////////////////////////
    private void UpdateMeasurementFreq(Cell _cell)
    {
      UpdateMeasurementFreq(_cell, false);
    }

    private void UpdateMeasurementFreq(Cell _cell, bool updateAlways)
    {
      bool updated = false;

      // this function updates the measurement freq cell
      if (m_markerDependee != null)
      {
        // if the markers cell changed, then we might need to update
        if (updateAlways || ISDB.ParameterChangeReasonIncludes(m_markerDependee, ChangeReason.ChildChanged))
        {
          IMeasurementMarkerXDomain markerX = m_markerDependee.X[MarkerX.Frequency];
          m_freq.InternalSetValue(markerX.XValue);
          updated = true;
        }
      }

      // OR, if the measurement frequency of the system changed, we need to update      
      // this is priority after the check for marker because if the marker moves
      // we process that against the previous MeasFreq, and then make a dependency
      // on MeasFreq as the next change. If this check were first, the order of
      // the marker update hook function calls would be non-determinant
      if (updateAlways || ISDB.ParameterChangeReasonIncludes(m_systemParameters.MeasurementFrequency, ChangeReason.Value))
      {
        // When a marker drives the frequency, a measurement-frequency change leaves m_freq alone
        // but still forces SetupSource, because the tuning offset depends on both values.
        if (null == m_markerDependee)
        {
          m_freq.InternalSetValue(m_systemParameters.MeasurementFrequency.Value);
        }

        updated = true;
      }

      // if either of the values updated, then update our source too
      if (updated)
        SetupSource();
    }

    private void UpdateSource(Cell _cell)
    {
      SetupSource();
    }

    private void OnAudioDemodulationStatusChanged(object sender, System.EventArgs e)
    {
      this.SetStatusCondition();
    }

    private void OnUpdateSettings()
    {
      if (m_source != null)
      {
        m_source.UpdateSettings();
      }
    }

    private delegate void VoidDelegate();

    private void CreateFrequencyDependency()
    {
      IMarkers markers = m_systemParameters.Markers;
      IMarkerParameter dependMarker = null;

      m_markerDependee = null;

      switch (m_freqCtrl.Value)
      {
        case AudioDemodFrequencyControl.Marker0:
          dependMarker = markers.GetMarker(0);
          break;

        case AudioDemodFrequencyControl.Marker1:
          dependMarker = markers.GetMarker(1);
          break;

        case AudioDemodFrequencyControl.Marker2:
          dependMarker = markers.GetMarker(2);
          break;

        case AudioDemodFrequencyControl.Marker3:
          dependMarker = markers.GetMarker(3);
          break;

        case AudioDemodFrequencyControl.Marker4:
          dependMarker = markers.GetMarker(4);
          break;

        case AudioDemodFrequencyControl.SelectedMarker:
          dependMarker = markers.ActiveMarker;
          break;

        // MeasFreq and any unlisted value leave dependMarker null, so m_freq follows the system
        // measurement frequency.
        case AudioDemodFrequencyControl.MeasFreq:
          break;
      }

      // if we found a marker to depend on, this will be the measurement marker
      // that itself depends on the selected marker
      // we have to find out from the marker which measurement marker
      // corresponds to this measurement, then depend on the x value freq
      // marker parameter within that measurement marker object
      if (dependMarker != null)
      {
        // The marker itself is not used; the dependency is on the per-measurement marker found
        // through m_measurementId, which may be null.
        m_markerDependee = dependMarker.GetMeasurementMarker(m_measurementId);
      }

      // Dependencies are rebuilt from scratch each time so a marker chosen earlier stops driving
      // m_freq after the control changes.
      m_freq.RemoveAllDependees();

      if (m_markerDependee != null)
      {
        m_freq.MakeDependentOn(m_markerDependee);
      }

      m_freq.MakeDependentOn(m_systemParameters.MeasurementFrequency);
      // Forced refresh: right after rebuilding, no change reason is set yet, so without
      // updateAlways m_freq would keep the old marker's value.
      UpdateMeasurementFreq(m_freq, true);
    }

    private void InitializeFromSource()
    {
      if (m_source != null)
      {
        Cell statusCell = m_source.AudioDemodSettings.AudioDemodulationStatus as Cell;
        if (statusCell != null)
        {
          // A status exposed as a Cell is watched through the database dependency, handled in
          // Update; any other status is watched through an event via the notify helper.
          using (ISDB.BeginImplicitTransaction())
          {
            MakeDependentOn(statusCell);
          }
        }
        else
        {
          m_notifyHelper = new IsdbNotifyHelper();
          m_notifyHelper.Add(m_source.AudioDemodSettings.AudioDemodulationStatus, OnAudioDemodulationStatusChanged, false);
        }

        SetStatusCondition();

        // Gain and IF bandwidth ranges come from the source, so the cells only reject values the
        // receiver rejects.
        double min, max;
        m_source.AudioDemodSettings.AudioGain.GetRange(out min, out max);
        m_gain.SetRange(min, max);

        m_source.AudioDemodSettings.RequestedIFBandwidth.GetRange(out min, out max);
        m_ifBandwidth.SetRange(min, max);
      }
    }

    private void SetupSource()
    {
      if (m_source != null)
      {
        IAudioDemodSettings settings = m_source.AudioDemodSettings;

        // The receiver takes the demod frequency as an offset from the measurement frequency, e.g.
        // marker at 101.3 MHz with measurement frequency 100 MHz gives +1.3 MHz.
        settings.TuningOffsetFrequency.Value = m_freq.Value - m_systemParameters.MeasurementFrequency.Value;
        settings.Enable.Value = m_enabled.Value;
        settings.RequestedIFBandwidth.Value = m_ifBandwidth.Value;
        settings.AudioGain.Value = m_gain.Value;

        switch (m_demodType.Value)
        {
          case AudioDemodType.AM:
            settings.AudioDemodulationMode.Value = Lancer.Sources.AudioDemodulationMode.AM;
            break;
          case AudioDemodType.FM:
            settings.AudioDemodulationMode.Value = Lancer.Sources.AudioDemodulationMode.FM;
            break;
        }

        // The receiver update runs through the delegator rather than inline; the settings above
        // are written first so the deferred call sees all of them together.
        m_delegator.BlindInvoke(m_updateSettingsDelegate, null);
      }
    }

    private void SetStatusCondition()
    {
      if (m_source != null && m_statusConditions != null)
      {
        AudioDemodulationStatus status = m_source.AudioDemodSettings.AudioDemodulationStatus.Value;
        // Only a change of status touches conditions; two statuses mapping to the same identifier
        // leave the posted condition as is.
        if (status != m_currentStatus)
        {
          int oldStatusCondition = GetStatusConditionIdentifier(m_currentStatus);
          int newStatusCondition = GetStatusConditionIdentifier(status);

          if (newStatusCondition != oldStatusCondition)
          {
            // Negative identifiers mean no warning, so nothing is removed or added for them.
            if (oldStatusCondition >= 0)
            {
              m_statusConditions.RemoveStatusCondition(oldStatusCondition);
            }
            if (newStatusCondition >= 0)
            {
              m_statusConditions.AddStatusCondition(newStatusCondition);
            }
          }
          m_currentStatus = status;
        }
      }
    }

    /// <summary>
    /// Maps a status to a status-condition identifier; several warnings share one identifier, and
    /// -1 means no condition.
    /// </summary>
    private int GetStatusConditionIdentifier(AudioDemodulationStatus status)
    {
      switch (status)
      {
        case AudioDemodulationStatus.WarningIFBandwidthSetOutsideDemodSpan:
          return 1011;
        case AudioDemodulationStatus.WarningAudioRateUnusable:
        case AudioDemodulationStatus.WarningRequestedIFBandwidthOutsideDemodRange:
          return 1014;
        case AudioDemodulationStatus.WarningFMDeviationExceedsDemodRange:
        case AudioDemodulationStatus.WarningIFBandwidthGreaterThanSampleRate:
          return 1013;
        case AudioDemodulationStatus.WarningCannotUseOptimalIFBandwidthForDemodType:
          return 1012;
        default:
          return -1;
      }
    }
  }
}
