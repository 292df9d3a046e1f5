/*
 * Status bar whose four panels show run status, the hardware status message, the digitizer
 * bandwidth and its sample rate. Setting AnalysisId re-registers everything: it looks up the
 * analysis and takes the source's settings object for it. It then hooks bandwidth, sampling
 * frequency, acquisition span and length, and the filtered status conditions, so their changes
 * repaint the matching panels. Run status is polled instead, by a 100 ms timer that reads
 * acquisition state, transfer progress and the analysis run and reanalysis flags. A null
 * m_settings marks that nothing is registered, and the timer and the setting handlers return early
 * on it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{

  /// <summary>
  /// A status bar showing the run status, hardware status messages, and the digitizer bandwidth and sample rate.
  /// </summary>
  public class SourceStatusBar : StatusBar
  {
    #region constants
    private StatusBarPanel panelRunStatus = new StatusBarPanel();
    private StatusBarPanel panelHWStatusMessage = new StatusBarPanel();
    private StatusBarPanel panelScopeBW = new StatusBarPanel();
    private StatusBarPanel panelSamplingFrequency = new StatusBarPanel();
    /// <summary>
    /// Holds every notification hook for the current analysis; emptied on each re-registration and
    /// disposed with the control.
    /// </summary>
    private IsdbNotifyHelper m_isdbNotifyHelperSource = new IsdbNotifyHelper();

    private System.Windows.Forms.Timer m_runStatusTimer = new System.Windows.Forms.Timer();

    #endregion

    #region data
    
    private Factory m_factory;
    private Identifier m_analysisId;
    private IAnalysis m_analysis;
    private IAcqSource m_src;
    private IRFInputSourceSettingsInternal m_settings;
    private IFilteredStatusConditions m_filteredStatusConditions;
    private string m_digitizerType;
    private IContainer components;

    /// <summary>
    /// AnalysisId is set last so that registration finds the panels built and the timer started; a
    /// null id skips registration because the field already starts null.
    /// </summary>
    public SourceStatusBar(Factory factory, Identifier analysisId)
    {
      InitializeComponent();

      m_factory = factory;

      ShowPanels = true;
      SizingGrip = false;

      // Use the grip area hidden behind the splitter...
      panelRunStatus.Width = 99;
      panelHWStatusMessage.Width = 285;
      panelScopeBW.Width = 150;
      panelSamplingFrequency.Width = 200;

      Panels.Add( panelRunStatus );
      Panels.Add( panelHWStatusMessage );
      Panels.Add( panelScopeBW );
      Panels.Add( panelSamplingFrequency );

      // A Windows Forms timer ticks on the UI thread, so TimerService can write panel text
      // directly.
      m_runStatusTimer.Tick += new EventHandler( TimerService );
      m_runStatusTimer.Interval = 100;
      m_runStatusTimer.Start();

      AnalysisId = analysisId;
    }

    public Identifier AnalysisId
    {
      get
      {
        return m_analysisId;
      }
      set
      {
        // Assigning the same id again does not re-register.
        if( m_analysisId != value )
        {
          m_analysisId = value;
          NewAnalysisRegistration( value );
        }
      }
    }

    private void BlankAllSourceRelatedPanels()
    {
      panelScopeBW.Text = "";
    }

    private void NewAnalysisRegistration( Identifier id )
    {
      // Cleared first, so timer ticks and callbacks see no settings while registration is under
      // way or after it bails out.
      m_settings = null;
      if( m_analysisId == null )
      {
        m_analysis = null;
        m_isdbNotifyHelperSource.RemoveAll();
        BlankAllSourceRelatedPanels();

        return;
      }


      m_analysis = RSASystem.System.Analyses.GetAnalysisInstance( m_analysisId );
      // Old hooks are removed before new ones are added, so a previous analysis stops updating the
      // panels.
      m_isdbNotifyHelperSource.RemoveAll();

      m_src = m_factory.AcquisitionSource;
      if( m_src != null )
      {
        // The cast throws if the source lacks IAcquisitionSourceInternal; a settings object of
        // another type becomes null and blanks the bandwidth panel.
        m_settings = ((IAcquisitionSourceInternal)m_src).GetSourceSettingsObject( m_analysisId ) as IRFInputSourceSettingsInternal;
        if( m_settings == null )
        {
          BlankAllSourceRelatedPanels();
          return;
        }

        // Title-cases the digitizer type, e.g. "SCOPE" becomes "Scope"; the type must have at
        // least one character because index 0 is written.
        System.Text.StringBuilder sb = new System.Text.StringBuilder( m_settings.AcquisitionSettings.DigitizerType.ToLower() );
        sb[0] = Char.ToUpper( sb[0] );
        m_digitizerType = sb.ToString();

        //Hook comomn settings
        m_isdbNotifyHelperSource.Add( m_settings.Bandwidth, new EventHandler( OnDigitizerBandwidthChanged ), true );
        m_isdbNotifyHelperSource.Add( m_settings.DigitizerSamplingFrequency, new EventHandler( OnDigitizerSamplingFrequencyChanged ), true );
        m_isdbNotifyHelperSource.Add( m_settings.AcquisitionSettings.AcquisitionSpan, new EventHandler( StatusMessageChanged ), true );
        m_isdbNotifyHelperSource.Add( m_settings.AcquisitionSettings.AcquisitionLength, new EventHandler( StatusMessageChanged ), true );

        // Because currentConditions is not available until the Analysis has been activated, we 
        // get the null case, and the callback supplemented with a timer...

        IStatusConditionsManager scm = m_analysis.SystemParameters.StatusManager;
        m_filteredStatusConditions = scm.GetFilteredConditionsInterface();
        if( m_filteredStatusConditions != null )
        {
          // Filters are set before subscribing, so the first condition set delivered already
          // reflects them.
          m_filteredStatusConditions.SetMeasurementFilter( null );
          m_filteredStatusConditions.SetSourceFilter( Identifier.Empty );
          m_filteredStatusConditions.SetGroupFilter( -2147483647, 0 );
          m_isdbNotifyHelperSource.Add( m_filteredStatusConditions, "CurrentConditionsChanged", new EventHandler( StatusMessageChanged ), true );
        }

        // get the possibly delayed init
        m_isdbNotifyHelperSource.Initialize();
      }
    }

    private void OnDigitizerBandwidthChanged( object sender, EventArgs e )
    {
      if( m_settings == null )
      {
        return;
      }

      panelScopeBW.ToolTipText = m_digitizerType + " Bandwidth";
      // With type "Scope", shows "Scope BW " followed by the bandwidth setting's own text.
      panelScopeBW.Text = m_digitizerType + " BW " + m_settings.Bandwidth.ToString();
    }

    private void OnDigitizerSamplingFrequencyChanged( object sender, EventArgs e )
    {
      if( m_settings == null )
      {
        return;
      }

      //
      // Update the digitizer sampling panel
      //
      
      string samplingFrequencyText = m_digitizerType + " sample rate";

      panelSamplingFrequency.ToolTipText = samplingFrequencyText;
      panelSamplingFrequency.Text = samplingFrequencyText + " " + m_settings.DigitizerSamplingFrequency.ToString();
    }

    private void StatusMessageChanged( object sender, EventArgs e )
    {
      string toolTipMessage = "Hardware Status Messages";
      try
      {
        // The condition list is read only after this check, so listing conditions requires a
        // current condition that carries a message.
        if( m_filteredStatusConditions != null && m_filteredStatusConditions.CurrentCondition != null && m_filteredStatusConditions.CurrentCondition.Message != null )
        {
          string message = m_filteredStatusConditions.CurrentCondition.Message;
 
          panelHWStatusMessage.Text = message;

          IStatusCondition[] currConds = m_filteredStatusConditions.CurrentConditions;
          toolTipMessage += ":";
          // Builds a tooltip such as "Hardware Status Messages:" followed by one indented line per
          // current condition.
          for( int i = 0; i < currConds.Length; i++ )
          {
            toolTipMessage += "\n  " + currConds[i].Message;
          }
        }
        else
        {
          // Must update bandwidth & record length to generate warning message.
          // the following uses the just updated values
          panelHWStatusMessage.Text = "Acq BW: " + m_settings.AcquisitionSettings.AcquisitionSpan.ToString()
                                                + ", Acq Length: " + m_settings.AcquisitionSettings.AcquisitionLength.ToString();
        }
      }
      catch( Exception )
      {
        // Any failure, including a null settings object in the fallback branch, leaves a single
        // space in the panel; the tooltip still gets whatever was built.
        panelHWStatusMessage.Text = " ";
      }
      panelHWStatusMessage.ToolTipText = toolTipMessage;
    }

    /// <summary>
    /// While reanalysing, the order is replay counter, then transfer, then whether any results
    /// producer is running. Otherwise transfer wins even when stopped, then stopped, then
    /// waiting-for-analysis or acquiring. Any other state leaves the previous text.
    /// </summary>
    private void TimerService( object sender, EventArgs e )
    {
      if( m_settings == null || m_src == null )
      {
        return;
      }

      if( m_analysis == null )
      {
        return;
      }

      panelRunStatus.ToolTipText = "Run Status";

      double transferProgress = m_settings.AcquisitionSettings.TransferProgress.Value;
      string transferProgressText = m_settings.AcquisitionSettings.TransferProgress.ToString();
      AcquisitionState acqState = m_settings.AcquisitionSettings.AcqState.Value;

      // RUN -> analysis is input, read from our analysis
      bool stopped = !m_analysis.SystemParameters.Run.Value;

      if( m_analysis.SystemParameters.Reanalysing.Value )
      {
        if( m_settings.Reanalysis == ReanalysisState.Analysis )
        {
          // The count is shown one-based: a ReanalysisCount of 0 displays "Replaying 1", while -1
          // gives 0 and shows plain "Replaying".
          int analysisCount = m_src.DataSrc.ReanalysisCount + 1;
          if( analysisCount > 0 )
          {
            panelRunStatus.Text = "Replaying " + analysisCount;
          }
          else
          {
            panelRunStatus.Text = "Replaying";
          }
          return;
        }
        if( acqState == AcquisitionState.Transferring )
        {
          // Zero or negative progress shows "Transfer" with no figure.
          if( transferProgress > 0 )
          {
            panelRunStatus.Text = "Transfer  " + transferProgressText;
          }
          else
          {
            panelRunStatus.Text = "Transfer";
          }
          return;
        }
        if( Analyzing )
        {
          panelRunStatus.Text = "Analyzing";
        }
        else
        {
          panelRunStatus.Text = "Stopped";
        }
        return;
      }

      if( acqState == AcquisitionState.Transferring )
      {
        if( transferProgress > 0 )
        {
          panelRunStatus.Text = "Transfer  " + transferProgressText;
        }
        else
        {
          panelRunStatus.Text = "Transfer";
        }
        return;
      }
      else if( stopped )
      {
        panelRunStatus.Text = "Stopped";
      }
      else if( acqState == AcquisitionState.WaitingForAnalysis )
      {
        panelRunStatus.Text = "Analyzing";
      }
      else if( acqState == AcquisitionState.Acquiring )
      {
        panelRunStatus.Text = "Acquiring";
      }
    }

    /// <summary>
    /// True as soon as any consumed results parameter has a producer that is available and not
    /// stopped; false for an empty list.
    /// </summary>
    private bool Analyzing
    {
      get
      {
        bool result = false;
        foreach( IResultsCollectionParameter cp in m_analysis.SystemParameters.ResultsConsumedParameters )
        {
          if( cp != null && cp.ProducerAvailable && !cp.ProducerStopped )
          {
            result = true;
            break;
          }
        }

        return result;
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }

        // The timer is stopped before the hook helper is disposed, so no tick reads settings while
        // the hooks are being detached.
        m_runStatusTimer.Stop();
        m_runStatusTimer.Dispose();

        m_isdbNotifyHelperSource.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
