/*
 * Shows acquisition settings for one analysis chain: a run-mode combo tied to the analysis's
 * FreeRun parameter, and a setup control supplied by one of the chain's sources. Setting
 * AnalysisChain drops the old subscriptions, looks up the analysis parameters, subscribes to
 * source add/remove and FreeRun changes through the notify helper, then rebuilds the setup control
 * and the source list. Picking a source type the chain lacks asks the chain to add one, and the
 * SourceAdded notification rebuilds the setup control. Each rebuild raises ValidChanged, and
 * FreeRun changes flow back into the combo under a guard flag.
 */
using Zalrotor.RF.RSA.Shared;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Acquisition parameter control panel
	/// </summary>
	public class AcquisitionControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxRunMode;
		private System.Windows.Forms.ComboBox comboBoxSources;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Events
		public event EventHandler ValidChanged;

        private IAnalysisChainParameter                          chain                        = null;
        private IAnalysisParameters                              parameters                   = null;
        /// <summary>
        /// Set while FreeRun_ValueChanged moves the combo, so the combo handler does not write the
        /// same value back to the parameter.
        /// </summary>
        private bool                                             inOnParameterChanged         = false;
        private IRSASystem                                       system                       = null;
        /// <summary>
        /// Setup control docked in panelControlArea; it is removed and disposed here whenever the
        /// setup UI is rebuilt.
        /// </summary>
        private Control                                          controlSourceSettings        = null;

		/// <summary>
		/// Combo entry pairing a display name with a source type name; equality uses both, so
		/// Items.Contains in UpdateSourceList skips repeated pairs.
		/// </summary>
		private class SourceItem
		{
			private string name;
			private string type;

			public SourceItem(string name, string type)
			{
				this.name = name;
				this.type = type;
			}

			public string Type
			{
				get { return type; }
			}

			public override string ToString()
			{
				return name;
			}

			public override bool Equals(object obj)
			{
				SourceItem rhs = obj as SourceItem;

				return 
					((rhs != null) &&
					(rhs.name == this.name) &&
					(rhs.type == this.type));
			}

			public override int GetHashCode()
			{
				// Built from the same two fields as Equals, so equal items hash alike.
				string str = type + "." + name;

				return str.GetHashCode();
			}
		}

		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		public AcquisitionControlPanel( IRSASystem system )
		{
			InitializeComponent();

            this.system = system;
		}

		public bool Valid
		{
			// True only when the last UpdateSourceSettingsUI call docked a setup control.
			get { return controlSourceSettings != null; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                helper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
#pragma warning disable
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxRunMode = new System.Windows.Forms.ComboBox();
            this.comboBoxSources = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // panelControlArea
            // 
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Size = new System.Drawing.Size(96, 32);
            this.labelControlPanelName.Text = "Acquire";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Data Source:";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Run:";
            // 
            // comboBoxRunMode
            // 
            this.comboBoxRunMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRunMode.Items.AddRange(new object[] {
            "Continuous",
            "Single"});
            this.comboBoxRunMode.Location = new System.Drawing.Point(8, 64);
            this.comboBoxRunMode.Name = "comboBoxRunMode";
            this.comboBoxRunMode.Size = new System.Drawing.Size(96, 22);
            this.comboBoxRunMode.TabIndex = 2;
            this.comboBoxRunMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxRunMode_SelectedIndexChanged);
            // 
            // comboBoxSources
            // 
            this.comboBoxSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSources.Location = new System.Drawing.Point(8, 120);
            this.comboBoxSources.Name = "comboBoxSources";
            this.comboBoxSources.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSources.TabIndex = 4;
            this.comboBoxSources.Visible = false;
            this.comboBoxSources.SelectedIndexChanged += new System.EventHandler(this.comboBoxSources_SelectedIndexChanged);
            // 
            // AcquisitionControlPanel
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxRunMode);
            this.Controls.Add(this.comboBoxSources);
            this.Name = "AcquisitionControlPanel";
            this.PanelName = "Acquire";
            this.Controls.SetChildIndex(this.comboBoxSources, 0);
            this.Controls.SetChildIndex(this.comboBoxRunMode, 0);
            this.Controls.SetChildIndex(this.labelControlPanelName, 0);
            this.Controls.SetChildIndex(this.panelControlArea, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.buttonRestoreDefaults, 0);
            this.ResumeLayout(false);

        }
#pragma warning restore
        #endregion

		/// <summary>
		/// Connects this control to the current analysis chain
		/// </summary>
		public IAnalysisChainParameter AnalysisChain
		{
			set
			{
				// Assigning the current chain again returns early, so helper subscriptions are not
				// added twice.
				if (chain == value)
				{
					return;
				}

				if (chain != null)
				{
					this.UnsubscribeFromAnalysisEvents( chain );
				}

				chain = value;

				if (chain != null)
				{
					// Must run before SubscribeToAnalysisEvents, which reads parameters.FreeRun.
					this.parameters = system.Analyses.GetAnalysisInstance( chain.AnalysisIdentifier ).SystemParameters;

					this.SubscribeToAnalysisEvents( chain );
					UpdateSourceSettingsUI();
					UpdateSourceList();
				}
			}
		}

		private void UpdateSourceList()
		{
			comboBoxSources.Items.Clear();

			// Fill in sources from the shared information for that analysis type
			// The index in the list also serves as its priority!!
			if (chain != null)
			{
				IAnalysisMeasurementsInformation information = system.Analyses.GetAnalysisInformation( chain.AnalysisType );

				if (information != null)
				{
					if (information.CompatibleSourceTypes != null)
					{
						foreach (string typeName in information.CompatibleSourceTypes)
						{
							IAcquisitionSourceInformation source = system.Sources.GetSourceInformation( typeName );
							if (source != null)
							{
								SourceItem sourceItem = new SourceItem( source.DisplayName, typeName );
								if (!comboBoxSources.Items.Contains( sourceItem ))
								{
									comboBoxSources.Items.Add( sourceItem );
								}							
							}
						}
					}
				}

				if (comboBoxSources.Items.Count > 0)
				{
					// After Clear the index is -1, so selecting entry 0 fires
					// comboBoxSources_SelectedIndexChanged, which may request a source of the
					// first type.
					comboBoxSources.SelectedIndex = 0;
				}
			}
		}

		private void UpdateSourceSettingsUI()
		{
			if (controlSourceSettings != null)
			{
				this.panelControlArea.Controls.Remove( controlSourceSettings );
				controlSourceSettings.Dispose();
				controlSourceSettings = null;
			}

			// Our id for this instance is chain.AnalysisIdentifier
			// We need to locate the source used.
			AcquisitionSourceInformation[] sources = null;

			using (system.ISDB.BeginTransaction())
			{
				sources = chain.Sources;
			}
	
			// With no sources the panel stays empty, Valid is false, and listeners still get
			// ValidChanged.
			if (sources == null || sources.Length == 0)
			{
				if (ValidChanged != null) ValidChanged( this, EventArgs.Empty );
				return;
			}

			// Only the first source that returns a setup UI object is used; the loop stops there
			// even if it yields no control.
			foreach (AcquisitionSourceInformation sourceInformation in sources)
			{
				Identifier sourceIdentifier = sourceInformation.Identifier;
				
				object source = system.Sources.GetInstanceSetupUIObject( typeof(IProvideAcquisitionSetupUI), sourceIdentifier );
				if (source != null)
				{
					IProvideAcquisitionSetupUI instanceUI = source as IProvideAcquisitionSetupUI;

					if (instanceUI == null)
						break;

					controlSourceSettings = instanceUI.CreateAcquisitionSetupUI( chain.AnalysisIdentifier );

					if (controlSourceSettings == null)
						break;

					this.panelControlArea.Controls.Add( controlSourceSettings );
					controlSourceSettings.Dock = DockStyle.Fill;
					break;
				}
			}			

			if (ValidChanged != null)
			{
				ValidChanged( this, EventArgs.Empty );
			}
		}

		private void SubscribeToAnalysisEvents( IAnalysisChainParameter chain_ )
		{
			// Both notifications go to chain_SourcesChanged, so adding or removing a source
			// rebuilds the setup control.
			helper.Add( chain_, "SourceAdded", new EventHandler( chain_SourcesChanged ), true );
			helper.Add( chain_, "SourceRemoved", new EventHandler( chain_SourcesChanged ), true );

            helper.Add(parameters.FreeRun, "ValueChanged", new EventHandler(FreeRun_ValueChanged), true);

			helper.Initialize();
		}

		private void UnsubscribeFromAnalysisEvents( IAnalysisChainParameter chain_ )
		{
			// Clears every subscription held by the helper, including the FreeRun one.
			helper.RemoveAll();
		}

		#region UI Event Handling

		private void comboBoxSources_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (chain != null)
			{
				// See if settings for this source type exist, if not, create them
				SourceItem item = comboBoxSources.SelectedItem as SourceItem;
				if (item == null)
					return;

				bool exists = false;
				// Matches on type only: if the chain already holds any source of the selected
				// type, nothing is added.
				foreach (AcquisitionSourceInformation info in chain.Sources)
				{
					if (info.AcquisitionSourceType == item.Type)
					{
						exists = true;
						break;
					}
				}

				if (!exists)
				{
					// A new identifier is created for the source; the setup control is not rebuilt
					// here but through the SourceAdded notification.
					AcquisitionSourceInformation source = new AcquisitionSourceInformation( Identifier.NewIdentifier(), item.Type );
					chain.RequestAddSource( source );
				}
			}
		}

		private void chain_SourcesChanged(object sender, EventArgs e)
		{
			UpdateSourceSettingsUI();
		}
        
        #endregion
        
        #region Device Control Event Handling

        private void comboBoxRunMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ((this.parameters == null) || this.inOnParameterChanged)
				return;

			// Index 0 is "Continuous", so it maps to FreeRun true; index 1, "Single", maps to
			// false.
			bool freeRun = (this.comboBoxRunMode.SelectedIndex == 0);
            this.parameters.FreeRun.Value = freeRun;
		}

        private void FreeRun_ValueChanged(object sender, System.EventArgs e)
        {
            bool freeRun = this.parameters.FreeRun.Value;

            // The flag brackets the assignment, so the SelectedIndexChanged it triggers returns
            // early instead of writing FreeRun again.
            this.inOnParameterChanged = true;
            this.comboBoxRunMode.SelectedIndex = freeRun ? 0 : 1;
            this.inOnParameterChanged = false;
        }

        #endregion
    }
}
