/*
 * Shows the scalar results of a digital demodulation signal-quality measurement as a grid of
 * labelled values with a status bar underneath. The constructor builds the layout first. It then
 * takes the measurement's demodulation and system parameters and assigns Results. That setter
 * binds every scalar control to its result, creates the control panel, selects RMS EVM in the
 * results time window and subscribes to frequency-error-type changes, which relabel the frequency
 * row. The constructor then sets the status-message filter, the synchronizer and the status
 * control. Dispose releases the notify helper through the disposable container, along with the
 * designer components and the synchronizer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Displays the signal quality results of the digital demodulation analysis.
	/// </summary>
	public class SignalQualityView : RSAView
    {
	    //==================================================
	    
	    private System.Windows.Forms.Label label8;
	    private System.Windows.Forms.Label label9;
	    private System.Windows.Forms.Label label4;
	    private ScalarResultsControl scalarResultsControlEVMRMS;
	    private ScalarResultsControl scalarResultsControlEVMPeak;
	    private ScalarResultsControl scalarResultsControlEVMPeakLoc;
	    private ScalarResultsControl scalarResultsControlCarrierFeedThru;
	    private ScalarResultsControl scalarResultsControlGainImb;
	    private ScalarResultsControl scalarResultsControlFreqError;
	    private ScalarResultsControl scalarResultsControlQuadError;
	    private System.Windows.Forms.Label labelEVMRMS;
	    private System.Windows.Forms.Label label1;
	    private ScalarResultsControl scalarResultsControlRho;
        /// <summary>
        /// Given its ResultsToSynchronize in the constructor from GetResultsConsumedParameter;
        /// disposed in Dispose regardless of the disposing flag.
        /// </summary>
        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();
        /// <summary>
        /// Holds the FrequencyErrorType change registration made in the Results setter; it is owned
        /// by disposables, so Dispose(true) releases it.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
	    // Required designer variable.
	    private System.ComponentModel.Container components = null;
	    private DisposableContainer disposables = new DisposableContainer();
	    private ScalarResultsControl scalarResultsControlEVMRMSDB;
	    private ScalarResultsControl scalarResultsControlEVMPeakDB;
	    /// <summary>
	    /// Demodulation parameters looked up from the measurement's analysis; the Results setter
	    /// passes them to the control panel, so they must be set before Results.
	    /// </summary>
	    private IGPDigitalDemodParameters ddAnalysis;
	    private ILancerAnalysisParameters systemParameters;
	    private StatusMessageControl statusMessageControl1;
	    private ScalarResultsControl scalarResultsControlMagErrPeakLoc;
	    private ScalarResultsControl scalarResultsControlMagErrPeak;
	    private ScalarResultsControl scalarResultsControlMagErrRMS;
	    private System.Windows.Forms.Label labelMagErrRMS;
	    private ScalarResultsControl scalarResultsControlPhaseErrPeakLoc;
	    private ScalarResultsControl scalarResultsControlPhaseErrPeak;
	    private ScalarResultsControl scalarResultsControlPhaseErrRMS;
	    private System.Windows.Forms.Label labelPhaseErrRMS;
	    private System.Windows.Forms.Label label3;
	    private System.Windows.Forms.Label labelFreqError;
	    private System.Windows.Forms.Label label2;
	    private System.Windows.Forms.Label labelBurst;
	    private System.Windows.Forms.Label label5;
	    private System.Windows.Forms.Label label6;
	    private System.Windows.Forms.Label label7;
	    private System.Windows.Forms.Label labelMERRMS;
	    private ScalarResultsControl scalarResultsControlMERRMSDB;
        //=====================================================

        public SignalQualityView(IRSASystem system, IMeasurement measurement, int viewId) 
            : base(system, measurement, viewId)
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // Registering the helper here ties its lifetime to the view, since disposables is
            // disposed only when disposing is true.
            disposables.Add(notifyHelper);

            // The measurement must be a SignalQualityMeasurement; otherwise this cast yields null
            // and reading Results two steps later throws.
            signalqualityMeasurement = measurement as SignalQualityMeasurement;
            ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis); 
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Must follow the two parameter assignments above, because the setter builds the
            // control panel from ddAnalysis and systemParameters.
            Results = signalqualityMeasurement.Results;


            ILancerSystem lancerSystem = base.RSASystem as ILancerSystem;
            
            // global hardware interface parameters
            GlobalHICells hiParameters = lancerSystem.GlobalHIParameters as GlobalHICells;


            // initialize the status messages filter 
            IFilteredStatusConditions filteredStatusConditions = ((IAnalysisParameters)systemParameters).StatusManager.GetFilteredConditionsInterface();

            // specify the measurement type as the filter
            filteredStatusConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

            // initialize the synchronizer
            synchronizer.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);
        
            // initialize the status message 
            statusMessageControl1.Measurement = measurement;


        }


    private SignalQualityControlPanel signalQualityControlPanel;
    private SignalQualityMeasurement signalqualityMeasurement;
    /// <summary>
    /// Backing field for Results, also read by FrequencyErrorTypeValueChanged to pick the label
    /// text.
    /// </summary>
    private ISignalQualityResults results;
    
    /// The clean up of any resources being used.
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            disposables.Dispose();
            if(components != null)
            {
                components.Dispose();
            }
        }
        // Runs on both the disposing and finalizer paths, unlike the container and component
        // disposal above it.
        synchronizer.Dispose();
        
        base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    
    /// <summary>
    /// The single entry, SignalQualityMeasurement.Information, is what the static Information
    /// property returns for this view type.
    /// </summary>
    private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] {
		SignalQualityMeasurement.Information
    };
    static public IMeasurementViewInformation[] Information
    {
        get { return s_infos; }
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
		this.labelEVMRMS = new System.Windows.Forms.Label();
		this.labelFreqError = new System.Windows.Forms.Label();
		this.label8 = new System.Windows.Forms.Label();
		this.label9 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.scalarResultsControlEVMRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlEVMPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlEVMPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlCarrierFeedThru = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlGainImb = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlFreqError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlQuadError = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.label1 = new System.Windows.Forms.Label();
		this.scalarResultsControlRho = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlEVMRMSDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlEVMPeakDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.statusMessageControl1 = new Zalrotor.RF.RSA.HI.StatusMessageControl();
		this.scalarResultsControlMagErrPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlMagErrPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlMagErrRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.labelMagErrRMS = new System.Windows.Forms.Label();
		this.scalarResultsControlPhaseErrPeakLoc = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlPhaseErrPeak = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.scalarResultsControlPhaseErrRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.labelPhaseErrRMS = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.labelBurst = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.label6 = new System.Windows.Forms.Label();
		this.label7 = new System.Windows.Forms.Label();
		this.labelMERRMS = new System.Windows.Forms.Label();
		this.scalarResultsControlMERRMSDB = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
		this.SuspendLayout();
		// 
		// labelEVMRMS
		// 
		this.labelEVMRMS.Location = new System.Drawing.Point(57, 23);
		this.labelEVMRMS.Name = "labelEVMRMS";
		this.labelEVMRMS.Size = new System.Drawing.Size(40, 18);
		this.labelEVMRMS.TabIndex = 4;
		this.labelEVMRMS.Text = "EVM:";
		this.labelEVMRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// labelFreqError
		// 
		this.labelFreqError.Location = new System.Drawing.Point(186, 130);
		this.labelFreqError.Name = "labelFreqError";
		this.labelFreqError.Size = new System.Drawing.Size(104, 18);
		this.labelFreqError.TabIndex = 21;
		this.labelFreqError.Text = "Frequency Offset:";
		this.labelFreqError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label8
		// 
		this.label8.Location = new System.Drawing.Point(0, 150);
		this.label8.Name = "label8";
		this.label8.Size = new System.Drawing.Size(96, 18);
		this.label8.TabIndex = 23;
		this.label8.Text = "Gain Imbalance:";
		this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label9
		// 
		this.label9.Location = new System.Drawing.Point(186, 148);
		this.label9.Name = "label9";
		this.label9.Size = new System.Drawing.Size(104, 18);
		this.label9.TabIndex = 25;
		this.label9.Text = "Quadrature Error:";
		this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(0, 130);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(96, 18);
		this.label4.TabIndex = 19;
		this.label4.Text = "IQ Origin Offset:";
		this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// scalarResultsControlEVMRMS
		// 
		this.scalarResultsControlEVMRMS.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlEVMRMS.Location = new System.Drawing.Point(105, 23);
		this.scalarResultsControlEVMRMS.Name = "scalarResultsControlEVMRMS";
		this.scalarResultsControlEVMRMS.Result = null;
		this.scalarResultsControlEVMRMS.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlEVMRMS.TabIndex = 5;
		this.scalarResultsControlEVMRMS.Text = "-- ";
		// 
		// scalarResultsControlEVMPeak
		// 
		this.scalarResultsControlEVMPeak.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlEVMPeak.Location = new System.Drawing.Point(201, 23);
		this.scalarResultsControlEVMPeak.Name = "scalarResultsControlEVMPeak";
		this.scalarResultsControlEVMPeak.Result = null;
		this.scalarResultsControlEVMPeak.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlEVMPeak.TabIndex = 6;
		this.scalarResultsControlEVMPeak.Text = "-- ";
		// 
		// scalarResultsControlEVMPeakLoc
		// 
		this.scalarResultsControlEVMPeakLoc.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlEVMPeakLoc.Location = new System.Drawing.Point(297, 23);
		this.scalarResultsControlEVMPeakLoc.Name = "scalarResultsControlEVMPeakLoc";
		this.scalarResultsControlEVMPeakLoc.Result = null;
		this.scalarResultsControlEVMPeakLoc.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlEVMPeakLoc.TabIndex = 7;
		this.scalarResultsControlEVMPeakLoc.Text = "-- ";
		// 
		// scalarResultsControlCarrierFeedThru
		// 
		this.scalarResultsControlCarrierFeedThru.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlCarrierFeedThru.Location = new System.Drawing.Point(104, 130);
		this.scalarResultsControlCarrierFeedThru.Name = "scalarResultsControlCarrierFeedThru";
		this.scalarResultsControlCarrierFeedThru.Result = null;
		this.scalarResultsControlCarrierFeedThru.Size = new System.Drawing.Size(72, 18);
		this.scalarResultsControlCarrierFeedThru.TabIndex = 20;
		this.scalarResultsControlCarrierFeedThru.Text = "-- ";
		// 
		// scalarResultsControlGainImb
		// 
		this.scalarResultsControlGainImb.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlGainImb.Location = new System.Drawing.Point(104, 150);
		this.scalarResultsControlGainImb.Name = "scalarResultsControlGainImb";
		this.scalarResultsControlGainImb.Result = null;
		this.scalarResultsControlGainImb.Size = new System.Drawing.Size(72, 18);
		this.scalarResultsControlGainImb.TabIndex = 24;
		this.scalarResultsControlGainImb.Text = "-- ";
		// 
		// scalarResultsControlFreqError
		// 
		this.scalarResultsControlFreqError.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlFreqError.Location = new System.Drawing.Point(298, 129);
		this.scalarResultsControlFreqError.Name = "scalarResultsControlFreqError";
		this.scalarResultsControlFreqError.Result = null;
		this.scalarResultsControlFreqError.Size = new System.Drawing.Size(80, 21);
		this.scalarResultsControlFreqError.TabIndex = 22;
		this.scalarResultsControlFreqError.Text = "-- ";
		// 
		// scalarResultsControlQuadError
		// 
		this.scalarResultsControlQuadError.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlQuadError.Location = new System.Drawing.Point(298, 148);
		this.scalarResultsControlQuadError.Name = "scalarResultsControlQuadError";
		this.scalarResultsControlQuadError.Result = null;
		this.scalarResultsControlQuadError.Size = new System.Drawing.Size(80, 21);
		this.scalarResultsControlQuadError.TabIndex = 26;
		this.scalarResultsControlQuadError.Text = "-- ";
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(250, 111);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(40, 18);
		this.label1.TabIndex = 27;
		this.label1.Text = "Rho:";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// scalarResultsControlRho
		// 
		this.scalarResultsControlRho.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlRho.Location = new System.Drawing.Point(298, 111);
		this.scalarResultsControlRho.Name = "scalarResultsControlRho";
		this.scalarResultsControlRho.Result = null;
		this.scalarResultsControlRho.Size = new System.Drawing.Size(72, 18);
		this.scalarResultsControlRho.TabIndex = 28;
		this.scalarResultsControlRho.Text = "-- ";
		// 
		// scalarResultsControlEVMRMSDB
		// 
		this.scalarResultsControlEVMRMSDB.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlEVMRMSDB.Location = new System.Drawing.Point(105, 42);
		this.scalarResultsControlEVMRMSDB.Name = "scalarResultsControlEVMRMSDB";
		this.scalarResultsControlEVMRMSDB.Result = null;
		this.scalarResultsControlEVMRMSDB.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlEVMRMSDB.TabIndex = 8;
		this.scalarResultsControlEVMRMSDB.Text = "-- ";
		// 
		// scalarResultsControlEVMPeakDB
		// 
		this.scalarResultsControlEVMPeakDB.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlEVMPeakDB.Location = new System.Drawing.Point(201, 42);
		this.scalarResultsControlEVMPeakDB.Name = "scalarResultsControlEVMPeakDB";
		this.scalarResultsControlEVMPeakDB.Result = null;
		this.scalarResultsControlEVMPeakDB.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlEVMPeakDB.TabIndex = 9;
		this.scalarResultsControlEVMPeakDB.Text = "-- ";
		// 
		// statusMessageControl1
		// 
		this.statusMessageControl1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
					| System.Windows.Forms.AnchorStyles.Right ) ) );
		this.statusMessageControl1.BackColor = System.Drawing.Color.Yellow;
		this.statusMessageControl1.ForeColor = System.Drawing.Color.Black;
		this.statusMessageControl1.Location = new System.Drawing.Point(0, 184);
		this.statusMessageControl1.Name = "statusMessageControl1";
		this.statusMessageControl1.Size = new System.Drawing.Size(387, 32);
		this.statusMessageControl1.TabIndex = 31;
		this.statusMessageControl1.Text = "statusMessageControl1";
		this.statusMessageControl1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// scalarResultsControlMagErrPeakLoc
		// 
		this.scalarResultsControlMagErrPeakLoc.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlMagErrPeakLoc.Location = new System.Drawing.Point(297, 79);
		this.scalarResultsControlMagErrPeakLoc.Name = "scalarResultsControlMagErrPeakLoc";
		this.scalarResultsControlMagErrPeakLoc.Result = null;
		this.scalarResultsControlMagErrPeakLoc.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlMagErrPeakLoc.TabIndex = 17;
		this.scalarResultsControlMagErrPeakLoc.Text = "-- ";
		// 
		// scalarResultsControlMagErrPeak
		// 
		this.scalarResultsControlMagErrPeak.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlMagErrPeak.Location = new System.Drawing.Point(201, 79);
		this.scalarResultsControlMagErrPeak.Name = "scalarResultsControlMagErrPeak";
		this.scalarResultsControlMagErrPeak.Result = null;
		this.scalarResultsControlMagErrPeak.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlMagErrPeak.TabIndex = 16;
		this.scalarResultsControlMagErrPeak.Text = "-- ";
		// 
		// scalarResultsControlMagErrRMS
		// 
		this.scalarResultsControlMagErrRMS.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlMagErrRMS.Location = new System.Drawing.Point(105, 79);
		this.scalarResultsControlMagErrRMS.Name = "scalarResultsControlMagErrRMS";
		this.scalarResultsControlMagErrRMS.Result = null;
		this.scalarResultsControlMagErrRMS.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlMagErrRMS.TabIndex = 15;
		this.scalarResultsControlMagErrRMS.Text = "-- ";
		// 
		// labelMagErrRMS
		// 
		this.labelMagErrRMS.Location = new System.Drawing.Point(33, 79);
		this.labelMagErrRMS.Name = "labelMagErrRMS";
		this.labelMagErrRMS.Size = new System.Drawing.Size(64, 18);
		this.labelMagErrRMS.TabIndex = 14;
		this.labelMagErrRMS.Text = "Mag Error:";
		this.labelMagErrRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// scalarResultsControlPhaseErrPeakLoc
		// 
		this.scalarResultsControlPhaseErrPeakLoc.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlPhaseErrPeakLoc.Location = new System.Drawing.Point(297, 61);
		this.scalarResultsControlPhaseErrPeakLoc.Name = "scalarResultsControlPhaseErrPeakLoc";
		this.scalarResultsControlPhaseErrPeakLoc.Result = null;
		this.scalarResultsControlPhaseErrPeakLoc.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlPhaseErrPeakLoc.TabIndex = 13;
		this.scalarResultsControlPhaseErrPeakLoc.Text = "-- ";
		// 
		// scalarResultsControlPhaseErrPeak
		// 
		this.scalarResultsControlPhaseErrPeak.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlPhaseErrPeak.Location = new System.Drawing.Point(201, 61);
		this.scalarResultsControlPhaseErrPeak.Name = "scalarResultsControlPhaseErrPeak";
		this.scalarResultsControlPhaseErrPeak.Result = null;
		this.scalarResultsControlPhaseErrPeak.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlPhaseErrPeak.TabIndex = 12;
		this.scalarResultsControlPhaseErrPeak.Text = "-- ";
		// 
		// scalarResultsControlPhaseErrRMS
		// 
		this.scalarResultsControlPhaseErrRMS.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlPhaseErrRMS.Location = new System.Drawing.Point(105, 61);
		this.scalarResultsControlPhaseErrRMS.Name = "scalarResultsControlPhaseErrRMS";
		this.scalarResultsControlPhaseErrRMS.Result = null;
		this.scalarResultsControlPhaseErrRMS.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlPhaseErrRMS.TabIndex = 11;
		this.scalarResultsControlPhaseErrRMS.Text = "-- ";
		// 
		// labelPhaseErrRMS
		// 
		this.labelPhaseErrRMS.Location = new System.Drawing.Point(25, 61);
		this.labelPhaseErrRMS.Name = "labelPhaseErrRMS";
		this.labelPhaseErrRMS.Size = new System.Drawing.Size(72, 18);
		this.labelPhaseErrRMS.TabIndex = 10;
		this.labelPhaseErrRMS.Text = "Phase Error:";
		this.labelPhaseErrRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label3
		// 
		this.label3.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
					| System.Windows.Forms.AnchorStyles.Right ) ) );
		this.label3.BackColor = System.Drawing.SystemColors.ControlDark;
		this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
		this.label3.ForeColor = System.Drawing.SystemColors.ControlDark;
		this.label3.Location = new System.Drawing.Point(8, 105);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(370, 1);
		this.label3.TabIndex = 18;
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(250, 166);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(40, 18);
		this.label2.TabIndex = 29;
		this.label2.Text = "Burst:";
		this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.label2.Visible = false;
		// 
		// labelBurst
		// 
		this.labelBurst.Location = new System.Drawing.Point(297, 163);
		this.labelBurst.Name = "labelBurst";
		this.labelBurst.Size = new System.Drawing.Size(80, 21);
		this.labelBurst.TabIndex = 30;
		this.labelBurst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.labelBurst.Visible = false;
		// 
		// label5
		// 
		this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
		this.label5.Location = new System.Drawing.Point(105, 2);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(80, 21);
		this.label5.TabIndex = 1;
		this.label5.Text = "RMS";
		this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// label6
		// 
		this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
		this.label6.Location = new System.Drawing.Point(201, 2);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(80, 21);
		this.label6.TabIndex = 2;
		this.label6.Text = "Peak";
		this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// label7
		// 
		this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
		this.label7.Location = new System.Drawing.Point(297, 2);
		this.label7.Name = "label7";
		this.label7.Size = new System.Drawing.Size(80, 21);
		this.label7.TabIndex = 3;
		this.label7.Text = "Location";
		this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// labelMERRMS
		// 
		this.labelMERRMS.Location = new System.Drawing.Point(0, 109);
		this.labelMERRMS.Name = "labelMERRMS";
		this.labelMERRMS.Size = new System.Drawing.Size(97, 18);
		this.labelMERRMS.TabIndex = 4;
		this.labelMERRMS.Text = "MER(RMS):";
		this.labelMERRMS.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.labelMERRMS.Click += new System.EventHandler(this.label10_Click);
		// 
		// scalarResultsControlMERRMSDB
		// 
		this.scalarResultsControlMERRMSDB.BackColor = System.Drawing.SystemColors.Control;
		this.scalarResultsControlMERRMSDB.Location = new System.Drawing.Point(103, 113);
		this.scalarResultsControlMERRMSDB.Name = "scalarResultsControlMERRMSDB";
		this.scalarResultsControlMERRMSDB.Result = null;
		this.scalarResultsControlMERRMSDB.Size = new System.Drawing.Size(80, 18);
		this.scalarResultsControlMERRMSDB.TabIndex = 8;
		this.scalarResultsControlMERRMSDB.Text = "-- ";
		// 
		// SignalQualityView
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
		this.ClientSize = new System.Drawing.Size(386, 215);
		this.Controls.Add(this.statusMessageControl1);
		this.Controls.Add(this.label7);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.scalarResultsControlPhaseErrPeakLoc);
		this.Controls.Add(this.scalarResultsControlPhaseErrPeak);
		this.Controls.Add(this.scalarResultsControlPhaseErrRMS);
		this.Controls.Add(this.labelPhaseErrRMS);
		this.Controls.Add(this.scalarResultsControlMagErrPeakLoc);
		this.Controls.Add(this.scalarResultsControlMagErrPeak);
		this.Controls.Add(this.scalarResultsControlMagErrRMS);
		this.Controls.Add(this.labelMagErrRMS);
		this.Controls.Add(this.scalarResultsControlEVMPeakDB);
		this.Controls.Add(this.scalarResultsControlMERRMSDB);
		this.Controls.Add(this.scalarResultsControlEVMRMSDB);
		this.Controls.Add(this.scalarResultsControlRho);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.scalarResultsControlQuadError);
		this.Controls.Add(this.scalarResultsControlFreqError);
		this.Controls.Add(this.scalarResultsControlGainImb);
		this.Controls.Add(this.scalarResultsControlCarrierFeedThru);
		this.Controls.Add(this.scalarResultsControlEVMPeakLoc);
		this.Controls.Add(this.scalarResultsControlEVMPeak);
		this.Controls.Add(this.scalarResultsControlEVMRMS);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label9);
		this.Controls.Add(this.label8);
		this.Controls.Add(this.labelFreqError);
		this.Controls.Add(this.labelMERRMS);
		this.Controls.Add(this.labelEVMRMS);
		this.Controls.Add(this.labelBurst);
		this.Controls.Add(this.label2);
		this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
		this.Name = "SignalQualityView";
		this.Text = "Signal Quality";
		this.Load += new System.EventHandler(this.SignalQualityView_Load);
		this.Controls.SetChildIndex(this.label2, 0);
		this.Controls.SetChildIndex(this.labelBurst, 0);
		this.Controls.SetChildIndex(this.labelEVMRMS, 0);
		this.Controls.SetChildIndex(this.labelMERRMS, 0);
		this.Controls.SetChildIndex(this.labelFreqError, 0);
		this.Controls.SetChildIndex(this.label8, 0);
		this.Controls.SetChildIndex(this.label9, 0);
		this.Controls.SetChildIndex(this.label4, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlEVMRMS, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlEVMPeak, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlEVMPeakLoc, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlCarrierFeedThru, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlGainImb, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlFreqError, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlQuadError, 0);
		this.Controls.SetChildIndex(this.label1, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlRho, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlEVMRMSDB, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlMERRMSDB, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlEVMPeakDB, 0);
		this.Controls.SetChildIndex(this.labelMagErrRMS, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlMagErrRMS, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlMagErrPeak, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlMagErrPeakLoc, 0);
		this.Controls.SetChildIndex(this.labelPhaseErrRMS, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlPhaseErrRMS, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlPhaseErrPeak, 0);
		this.Controls.SetChildIndex(this.scalarResultsControlPhaseErrPeakLoc, 0);
		this.Controls.SetChildIndex(this.label3, 0);
		this.Controls.SetChildIndex(this.optimizedIndicator, 0);
		this.Controls.SetChildIndex(this.label5, 0);
		this.Controls.SetChildIndex(this.label6, 0);
		this.Controls.SetChildIndex(this.label7, 0);
		this.Controls.SetChildIndex(this.statusMessageControl1, 0);
		this.ResumeLayout(false);

    }
    #endregion


        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // Returns the panel created by the Results setter; because the constructor assigns
                // Results, this is set once construction finishes.
                return signalQualityControlPanel;
            }
        }


 
    private void SignalQualityView_Load(object sender, System.EventArgs e)
    {
                
    }

    /// <summary>
    /// Sets the signal quality results shown by the view.
    /// <br> </br>
    /// <br> BEHAVIOR:
    /// <br> Creates the control panel and binds the ScalarResults controls to the results.
    /// <br> Selects the RMS EVM result in the results time window.
    ///<br> Registers for changes of the frequency error type. </br>
    /// <br> CLASSES REFERENCED:
    /// <br> SignalQualityControlPanel
    /// <br> IGPDigitalDemodParameters
    /// <br> ILancerAnalysisParameters
    /// </br>
    /// </br>
    /// </summary>
    private ISignalQualityResults Results
    {
        get
        {
            return results;
        }
        set
        {
            // Stored before anything else, because the frequency-error handler registered below
            // reads the field rather than the value.
            results = value;        
            // A new panel is built on every assignment, replacing the one MeasurementControlPanel
            // returned before.
            signalQualityControlPanel = new SignalQualityControlPanel(ddAnalysis, systemParameters);

            // The designer leaves every scalar control with a null Result and "-- " as text until
            // this binding gives it a live result.
            scalarResultsControlEVMRMS.Result = results.RMSEVM;
            scalarResultsControlEVMRMSDB.Result = results.RMSEVMDB;
            scalarResultsControlEVMPeak.Result = results.PeakEVM;
            scalarResultsControlEVMPeakDB.Result = results.PeakEVMDB;
            scalarResultsControlEVMPeakLoc.Result = results.PeakEVMLocation;
                      
            scalarResultsControlMagErrRMS.Result = results.RMSMagnitudeError;
            scalarResultsControlMagErrPeak.Result = results.PeakMagnitudeError;
            scalarResultsControlMagErrPeakLoc.Result = results.PeakMagnitudeErrorLocation;

            scalarResultsControlPhaseErrRMS.Result = results.RMSPhaseError;
            scalarResultsControlPhaseErrPeak.Result = results.PeakPhaseError;
            scalarResultsControlPhaseErrPeakLoc.Result = results.PeakPhaseErrorLocation;
            scalarResultsControlCarrierFeedThru.Result = results.CarrierFeedthrough;
            
            scalarResultsControlFreqError.Result = results.FrequencyError;
            scalarResultsControlGainImb.Result = results.GainImbalance;
            scalarResultsControlQuadError.Result = results.QuadratureError;

            scalarResultsControlRho.Result = results.RHO;
            scalarResultsControlMERRMSDB.Result = results.RMSMERDB;
            
            // RMS EVM becomes the default selection in the results time window for this view.
            ResultsTimeWindow.SetSelectedResults(results.RMSEVM);
            //notify indicating frequency error type changed
            notifyHelper.Add(results.FrequencyErrorType,FrequencyErrorTypeValueChanged,true);
            // Each Results assignment adds another registration to the same helper before
            // Initialize is called again.
            notifyHelper.Initialize();
        }
    }

    /// <summary>
    /// This function will be called when the frequency error type changes.
    /// </summary>
    /// <param name="sender"> object</param>
    /// <param name="e">EventArgs </param>
    private void FrequencyErrorTypeValueChanged(object sender, System.EventArgs e)
    {
        // Only the Auto value (the measured error) switches to "Frequency Error:"; Manual
        // falls back to "Frequency Offset:", which is also the label text set at design time.
        if (results.FrequencyErrorType.Value == GPFrequencyErrorType.Auto)
        {
            labelFreqError.Text = "Frequency Error:";
        }
        else
        {
            labelFreqError.Text = "Frequency Offset:";
        }

    }

    private void label10_Click(object sender, EventArgs e)
    {

    }
 
	}
}
