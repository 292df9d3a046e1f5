using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
  /// <summary>
  /// Registration is a data structure used to keep track of the attachment of ISS objects to the Source and analysis.
  /// </summary>
  /// <metadata>
  /// <remarks>
  /// This will only be used internal to the server side ISS and should never cross any boundary.  As such, it is needed
  /// both in managed and unmanaged code.
  /// 
  /// A note about the internal and external ISS.  The analysis has a reference to the external ISS.  The source has a reference to 
  /// the internal ISS, and the source is attached to the external ISS.  So if the OnChanged method of the external is called, controlled
  /// within Lancer, only the internal ISS function will be called.  However, if the OnChanged method is called from a GPIB or remote
  /// interface, the OnChanged method of the external ISS will be called.
  /// </remarks>
  /// </metadata>
  /// <udbmap type="internal"/>
  public class Registration
  {
    /// <summary>
    /// This tracks one analysis attached to a source. ClientList counts duplicate Add calls in
    /// ReferenceCount.
    /// </summary>
    private IAnalysisInternal analysis;
    private ISourceSettings iSS;
    private ISettingsInternal iInternal;
    private bool settingsConnected;
    private IsdbNotifyHelper helper;
    private SourceEvents events;
    private bool waitingForFWD;
    /// <summary>
    /// This starts at 1 for the first Add. ClientList disposes and removes the entry only when the
    /// count is 1 or less.
    /// </summary>
    public int ReferenceCount;

    /// <summary>
    /// Constructor for the first reference
    /// </summary>
    public Registration(IAnalysisInternal analysis, ISourceSettings iss)
    {
      this.analysis = analysis;
      this.iSS = iss;
      // This is the same object as iSS, cast. It is null if iss does not implement
      // ISettingsInternal, and ClientList.Remove then fails on Dispose.
      this.iInternal = iss as ISettingsInternal;      

      settingsConnected = false;
      helper = null;

      // Each registration owns its own event hub. Both ISourceEvents and SourceEvents return this
      // same instance.
      events = new SourceEvents();

      this.ReferenceCount = 1;
    }

    /// <summary>
    /// Accesses the analysis.
    /// </summary>
    public IAnalysisInternal Analysis
    {
      get
      {
        return analysis;
      }
    }

    /// <summary>
    /// Accesses the external (analysis) ISS.
    /// </summary>
    public ISourceSettings ISS
    {
      get
      {
        return iSS;
      }
    }

    /// <summary>
    /// Accesses the internal ISS.  This is the internal objects ISS plugin object as known from the driver API's
    /// (see the CommitInternal and AnswerInternal methods in the ISettings object in RSA-Shared.dll)
    /// </summary>
    public ISettingsInternal ISettingsInternal
    {
      get
      {
        return iInternal;
      }
    }

    /// <summary>
    /// Accesses and sets the knowledge of if the settings object is connected to the underlying data source.
    /// </summary>
    public bool SettingsConnected
    {
      get
      {
        return settingsConnected;
      }

      set
      {
        settingsConnected = value;
      }
    }

    /// <summary>
    /// Accesses and sets the helper object.
    /// </summary>
    public IsdbNotifyHelper Helper
    {
      get
      {
        return helper;
      }

      set
      {
        helper = value;
      }
    }

    /// <summary>
    /// Accesses the ISourceEvents object.
    /// </summary>
    public ISourceEvents ISourceEvents
    {
      get
      {
        return events;
      }
    }

    /// <summary>
    /// Accesses the source events.
    /// </summary>
    public SourceEvents SourceEvents
    {
      get
      {
        return events;
      }
    }

    /// <summary>
    /// Sets and gets the state of the waiting for FWD flag.
    /// </summary>
    public bool WaitingForFWD
    {
      get
      {
        return waitingForFWD;
      }

      set
      {
        waitingForFWD = value;
      }
    }

    /// <summary>
    /// Returns true if run, stop, and FWD events are connected to the object.
    /// </summary>
    public bool EventsConnected()
    {
      // All three events must have handlers. ClientList fires run start and stop only on
      // registrations that pass this test.
      if (events.DREventConnected && events.RunEventConnected && events.StopEventConnected)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns true if the data ready event is connected to the object.
    /// </summary>
    public bool DataReadEventConnected
    {
      get
      {
        if (events.DREventConnected == true)
        {
          return true;
        }

        return false;
      }
    }
  } // end class registration
}
