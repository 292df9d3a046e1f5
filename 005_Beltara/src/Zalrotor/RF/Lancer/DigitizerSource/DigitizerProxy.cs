/*
 * Wraps a digitizer acquisition control and a time-data store behind both interfaces, forwarding
 * nearly every member to the two held objects. Three flags decide which setup changes get through.
 * Sampling-frequency writes, record-length writes, and vertical writes (scale, termination) are
 * dropped unless their flag is set. The parameterless FinishedWithSetupChanges passes the same
 * flags on to the control. IAcqControl.Initialize replaces the held control with a new
 * ScopeAcqControl. ITimeData.Initialize then builds a new Datastore bound to whichever control is
 * held at that moment, so the acquisition side must be initialized first. Event add and remove go
 * straight to the held objects.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
  public class DigitizerProxy : IAcqControl, ITimeData
  {
    #region data
    /// <summary>
    /// When false, writes to SamplingFrequency are silently discarded and the control keeps its own
    /// value.
    /// </summary>
    bool m_controlSF;

    /// <summary>
    /// When false, writes to RecordLength are silently discarded.
    /// </summary>
    bool m_controlAcqParameters;

    /// <summary>
    /// Gates VerticalScale and Termination writes, and is passed along with every InputSelected
    /// write.
    /// </summary>
    bool m_controlVertParameters;
    
    /// <summary>
    /// Target of all IAcqControl forwarding; replaced when IAcqControl.Initialize runs.
    /// </summary>
    IAcqControl m_control;

    /// <summary>
    /// Target of all ITimeData forwarding; replaced when ITimeData.Initialize runs.
    /// </summary>
    ITimeData m_data;
    #endregion

    #region static members
    /// <summary>
    /// Runs Datastore's class-level setup through a throwaway instance, which is disposed right
    /// after.
    /// </summary>
    public static void InitClass()
    {
      ITimeData data = new Datastore();
      data.InitClass();
      data.Dispose();
    }
    #endregion

    /// <summary>
    /// Either argument may later be replaced by the Initialize methods; until then every member
    /// reads through these objects, so a null one fails on first use.
    /// </summary>
    public DigitizerProxy( IAcqControl control, ITimeData timeData )
    {		
      this.m_control = control;
      this.m_data = timeData;
    }

    #region IAcqControl Members

    public bool ControlSamplingFrequency
    {
      get { return m_controlSF; }
      set { m_controlSF = value; }
    }

    public bool ControlAcqParameters
    {
      get { return m_controlAcqParameters; }
      set { m_controlAcqParameters = value; }
    }

    public bool ControlVertParameters
    {
      get { return m_controlVertParameters; }
      set { m_controlVertParameters = value; }
    }
    public string DigitizerType
    {
      get { return m_control.DigitizerType; }
    }

    public double SamplingFrequency
    {
      get { return m_control.SamplingFrequency; }
      set
      {
        if( ControlSamplingFrequency )
        {
          m_control.SamplingFrequency = value;
        }
      }
    }
    public double MaxSamplingFrequency
    {
      get { return m_control.MaxSamplingFrequency; }
    }

    public double MinSamplingFrequency
    {
      get { return m_control.MinSamplingFrequency; }
    }

    /// <summary>
    /// Handlers attach to the control held at subscribe time, so handlers added before
    /// IAcqControl.Initialize stay on the object it replaces.
    /// </summary>
    public event EventHandler SamplingFrequencyChanged
    {
      add { m_control.SamplingFrequencyChanged += value; }
      remove { m_control.SamplingFrequencyChanged -= value; }
    }

    public event EventHandler MaxSamplingFrequencyChanged
    {
      add { m_control.MaxSamplingFrequencyChanged+= value; }
      remove { m_control.MaxSamplingFrequencyChanged -= value; }
    }

    public event EventHandler MinSamplingFrequencyChanged
    {
      add { m_control.MinSamplingFrequencyChanged += value; }
      remove { m_control.MinSamplingFrequencyChanged -= value; }
    }

    public long RecordLength
    {
      get { return m_control.RecordLength; }
      set
      {
        if (ControlAcqParameters)
        {
          m_control.RecordLength = value;
        }
      }
    }
    public long MaxRecordLength
    {
      get { return m_control.MaxRecordLength; }
    }

    public long MinRecordLength
    {
      get { return m_control.MinRecordLength; }
    }

    public event EventHandler RecordLengthChanged
    {
      add { m_control.RecordLengthChanged += value; }
      remove { m_control.RecordLengthChanged -= value; }
    }

    public event EventHandler MaxRecordLengthChanged
    {
      add { m_control.MaxRecordLengthChanged += value; }
      remove { m_control.MaxRecordLengthChanged -= value; }
    }

    public event EventHandler MinRecordLengthChanged
    {
      add { m_control.MinRecordLengthChanged += value; }
      remove { m_control.MinRecordLengthChanged -= value; }
    }
    /// <summary>
    /// Write-only here; the run state is read back through Running.
    /// </summary>
    bool IAcqControl.Run
    {
      set { m_control.Run = value; }
    }

    public bool Running
    {
      get { return m_control.Running; }
    }

    public event EventHandler RunningChanged
    {
      add { m_control.RunningChanged += value; }
      remove { m_control.RunningChanged -= value; }
    }

    public string InputDescription
    {
      get { return m_control.InputDescription; }
    }

    public ISourceOfData[] InputsAvailable
    {
      get { return m_control.InputsAvailable; }
    }
    /// <summary>
    /// Unlike the other gated setters, this one always forwards and lets the control decide, using
    /// the vertical flag.
    /// </summary>
    public int InputSelected
    {
      get { return m_control.InputSelected; }
      set
      {
        m_control.SetInputSelected( value, ControlVertParameters );
      }
    }
    public void SetInputSelected( int selInput, bool controlVert )
    {
      // NO OP
    }
    public double Bandwidth
    {
      get { return m_control.Bandwidth; }
    }

    public double MaximumBandwidth
    {
      get { return m_control.MaximumBandwidth; }
    }

    public event EventHandler BandwidthChanged
    {
      add { m_control.BandwidthChanged += value; }
      remove { m_control.BandwidthChanged -= value; }
    }

    public event EventHandler MaxBandwidthChanged
    {
      add { m_control.MaxBandwidthChanged += value; }
      remove { m_control.MaxBandwidthChanged -= value; }
    }
    public double VerticalScale
    {
      get { return m_control.VerticalScale; }
      set
      {
        if (ControlVertParameters)
        {
          m_control.VerticalScale = value;
        }
      }
    }

    public string Coupling
    {
      get { return m_control.Coupling; }
    }
    public event EventHandler CouplingChanged
    {
      add { m_control.CouplingChanged += value; }
      remove { m_control.CouplingChanged -= value; }
    }

    public InputTermination Termination
    {
      get { return m_control.Termination; }
      set
      {
        if( ControlVertParameters )
        {
          m_control.Termination = value;
        }
      }
    }

    public InputTermination[] SupportedTerminations
    {
      get { return m_control.SupportedTerminations; }
    }

    public event EventHandler TerminationChanged
    {
      add { m_control.TerminationChanged += value; }
      remove { m_control.TerminationChanged -= value; }
    }

    public event EventHandler SupportedTerminationsChanged
    {
      add { m_control.SupportedTerminationsChanged += value; }
      remove { m_control.SupportedTerminationsChanged -= value; }
    }
    public double TriggerPositionPercent
    {
      get { return m_control.TriggerPositionPercent; }
    }

    public event EventHandler TriggerPositionPercentChanged
    {
      add { m_control.TriggerPositionPercentChanged += value; }
      remove { m_control.TriggerPositionPercentChanged -= value; }
    }
    public event EventHandler InternalParameterChanged
    {
      add { m_control.InternalParameterChanged += value; }
      remove { m_control.InternalParameterChanged -= value; }
    }

    // This one, with three args, is a noop, because we're already scheduled 
    // to send all the properties.
    public void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert)
    {
      // NO OP on this side
    }
    
    // This one, with no Args, is our call to the local one.
    public void FinishedWithSetupChanges()
    {
      m_control.FinishedWithSetupChanges(ControlSamplingFrequency, ControlAcqParameters, ControlVertParameters);
    }

    /// <summary>
    /// The proxy does not start hardware itself; startup waiting happens on the real control inside
    /// IAcqControl.Initialize.
    /// </summary>
    public bool WaitForStartup()
    {
      throw new InvalidOperationException( "not valid on proxy" );
    }
    /// <summary>
    /// Startup must finish on the new control before its Initialize is called, so the order of the
    /// three steps below matters.
    /// </summary>
    void IAcqControl.Initialize()
    {
      InitClass();
      // instantiate real source here
      this.m_control = new ScopeAcqControl();
      this.m_control.WaitForStartup();
      this.m_control.Initialize();
    }

    public void SetToDefaultSettings()
    {
      m_control.SetToDefaultSettings();
    }

    public bool GetConfiguration(out string nomenclature, out string sn,
      out Zalrotor.RF.RSA.Options.OptionMaskWrapper optionMask)
    {
      return m_control.GetConfiguration(out nomenclature,
        out sn, out optionMask);
    }

    public double GetVerticalScaleMargin()
    {
      return m_control.GetVerticalScaleMargin();
    }

    #endregion
    #region ITimeData Members

    /// <summary>
    /// Binds the new store to m_control, so IAcqControl.Initialize has to run first or the store
    /// gets the control that was passed to the constructor.
    /// </summary>
    void ITimeData.Initialize()
    {
      m_data = new Datastore();
      m_data.Control = this.m_control;
      m_data.Initialize();
    }

    /// <summary>
    /// Class setup goes through the static InitClass instead.
    /// </summary>
    void ITimeData.InitClass()
    {
      throw new InvalidOperationException( "not valid on proxy" );
    }

    public IAnalysis Analysis
    {
      get { return m_data.Analysis; }
      set { m_data.Analysis = value; }
    }

    public void FinishedWithData(long dataID)
    {
      m_data.FinishedWithData(dataID);
    }

    public ITimeDataRecord GetData(long offset, long length)
    {
      return m_data.GetData(offset, length);
    }

    public void Abort()
    {
      m_data.Abort();
    }

    public string DataSource
    {
      get { return m_data.DataSource; }
      set { m_data.DataSource = value; }
    }

    public int MaximumDataWindow
    {
      get { return m_data.MaximumDataWindow; }
    }

    public long Count
    {
      get { return m_data.Count; }
    }

    bool ITimeData.Run
    {
      get { return m_data.Run; }
      set { m_data.Run = value; }
    }

    public TimeStamp Timestamp
    {
      get { return m_data.Timestamp; }
    }

    public event DataAvailableDelegate DataAvailable
    {
      add { m_data.DataAvailable += value; }
      remove { m_data.DataAvailable -= value; }
    }

    /// <summary>
    /// Write-only; forwards to the store, so the store can be pointed at a control other than the
    /// one this proxy forwards to.
    /// </summary>
    public IAcqControl Control
    {
      set { m_data.Control = value; }
    }

    #endregion


    /// <summary>
    /// Each interface's Dispose releases only its own target, so both have to be called through
    /// their interfaces to release everything.
    /// </summary>
    void IAcqControl.Dispose()
    {
      m_control.Dispose();
    }

    void ITimeData.Dispose()
    {
      m_data.Dispose();
    }
  }
}
