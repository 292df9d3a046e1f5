using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	public class AmplitudeControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
	{
		/// <summary>
		/// Pairs a source's display name with its acquisition type; the combo box shows the name
		/// through ToString.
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

			#region overrides

			public override string ToString()
			{
			    return name;
			}

			/// <summary>
			/// Two items are equal only when both name and type match, so the source list keeps one
			/// entry per name and type pair.
			/// </summary>
			public override bool Equals(object obj)
			{
			    SourceItem item = obj as SourceItem;
			    return (item != null && item.name == this.name && item.type == this.type);
			}

			/// <summary>
			/// Hashes the same two fields Equals compares, keeping equal items in the same hash
			/// bucket.
			/// </summary>
			public override int GetHashCode()
			{
			    string hashableString = type + "." + name;
			    return hashableString.GetHashCode();
			}

			#endregion //overrides
		}

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxSources;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		EventHandler valid;
		private IAnalysisChainParameter chain;
		private IRSASystem system;
		private Control controlSourceSettings;

		public AmplitudeControlPanel(IRSASystem system)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.system = system;
		}

		#region ControlPanel interface implementation

		/// <summary>
		/// The panel counts as usable only while a source amplitude setup control is shown.
		/// </summary>
		public bool Valid
		{
			get
			{
				if (controlSourceSettings != null) return true;
				return false;
			}
		}

		public event EventHandler ValidChanged
		{
			add
			{
				valid += value;
			}
			remove
			{
				valid -= value;
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				//Release the analysis chain, remove subscribed to events.
				AnalysisChain = null;
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label2 = new System.Windows.Forms.Label();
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
            this.labelControlPanelName.Text = "Amplitude";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 104);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Data Source:";
            this.label2.Visible = false;
            // 
            // comboBoxSources
            // 
            this.comboBoxSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSources.Location = new System.Drawing.Point(8, 120);
            this.comboBoxSources.Name = "comboBoxSources";
            this.comboBoxSources.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSources.TabIndex = 4;
            this.comboBoxSources.Visible = false;
            // 
            // AmplitudeControlPanel
            // 
            this.Controls.Add(this.comboBoxSources);
            this.Controls.Add(this.label2);
            this.Name = "AmplitudeControlPanel";
            this.PanelName = "Amplitude";
            this.Controls.SetChildIndex(this.labelControlPanelName, 0);
            this.Controls.SetChildIndex(this.panelControlArea, 0);
            this.Controls.SetChildIndex(this.buttonRestoreDefaults, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.comboBoxSources, 0);
            this.ResumeLayout(false);

		}
		#endregion

		#region Analysis Properties

		public IAnalysisChainParameter AnalysisChain
		{
			set
			{
				// Assigning the same chain again does nothing, so handlers are never subscribed
				// twice; assigning null only unsubscribes and leaves the current controls in
				// place.
				if (chain != value)
				{
					if (chain != null)
					{
						//Unsubscribe from events.
						UnsubscribeFromAnalysisEvents(chain);
					}
					chain = value;
					if (chain != null)
					{
						//Subscribe to events of new analysis instance.
						SubscribeToAnalysisEvents(chain);
						//Update the analysis settings UI so it displays the proper source setting UI.
						UpdateSourceSettingsUI();
						//Update the list of valid sources for this chain.
						UpdateSourceList();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Allows each analysis control panels to request that Reference Level
		/// has higher priority over Center Frequency to have Acquisition Bandwidth.
		/// </summary>
		internal void SelectRefLevelControl()
		{
			ISelectRefLevel iSelectFreq = this.controlSourceSettings as ISelectRefLevel;
			if (iSelectFreq != null)
			{
				iSelectFreq.SelectRefLevelControl();
			}
		}

		private void UpdateSourceList()
		{
		    // Cleared first so a chain with no compatible sources leaves an empty list rather than
		    // the previous chain's entries.
		    comboBoxSources.Items.Clear();
			if (chain != null)
			{
			    IAnalysisMeasurementsInformation analysisM = system.Analyses.GetAnalysisInformation(chain.AnalysisType);
			    if (analysisM != null && analysisM.CompatibleSourceTypes != null)
			    {
			        foreach (string acquisitionType in analysisM.CompatibleSourceTypes)
			        {
			            IAcquisitionSourceInformation info = system.Sources.GetSourceInformation(acquisitionType);
			            if (info != null)
			            {
			                SourceItem item = new SourceItem(info.DisplayName, acquisitionType);
			                // Relies on SourceItem equality to drop duplicate types returned by
			                // the compatible source list.
			                if (!comboBoxSources.Items.Contains(item))
			                {
			                    comboBoxSources.Items.Add(item);
			                }
			            }
			        }
				}
				if (comboBoxSources.Items.Count > 0)
				{
				    //Select the first result since this compatibility list is filtered a bit further below
				    //based on the IProvideAmplitudeSetupUI interface.
				    comboBoxSources.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Rebuilds the amplitude control from the chain's current sources; it exits early with no
		/// control when there are no sources or no analysis parameters, and in those cases
		/// ValidChanged is raised only when a previous control was removed.
		/// </summary>
		private void UpdateSourceSettingsUI()
		{
			bool hadControl = controlSourceSettings != null;
			//Remove any existing source setting control.
			if (controlSourceSettings != null)
			{
				panelControlArea.Controls.Remove(controlSourceSettings);
				controlSourceSettings.Dispose();
				controlSourceSettings = null;
			}

			AcquisitionSourceInformation[] sources = null;
			//Query the source setting control needed for this chain's sources.
			using (system.ISDB.BeginTransaction())
			{
				sources = chain.Sources;
			}
			if (sources == null || sources.Length == 0)
			{
				if (hadControl && valid != null) valid(this, EventArgs.Empty);
				return;
			}

			//Get the reference level.
			ILancerAnalysisParameters lancerSystemParams = null;
			IAnalysis analysis = system.Analyses.GetAnalysisInstance(chain.AnalysisIdentifier);
			if (analysis != null)
			{
				lancerSystemParams = analysis.SystemParameters as ILancerAnalysisParameters;
			}
			if (lancerSystemParams == null)
			{
				if (hadControl && valid != null) valid(this, EventArgs.Empty);
				return;
			}

			//Search the sources for something that can provide us an amplitude setup panel.
			foreach(AcquisitionSourceInformation info in sources)
			{
				//Create an instance of the source.
				Identifier instanceSourceID = info.Identifier;
				// Only the first source that returns a setup object is used; every branch inside
				// ends the loop.
				object setupObject = system.Sources.GetInstanceSetupUIObject(typeof(IProvideAmplitudeSetupUI), instanceSourceID);
				if (setupObject != null)
				{
					IProvideAmplitudeSetupUI sourceAmplitude = setupObject as IProvideAmplitudeSetupUI;
					if (sourceAmplitude == null)
					{
						//5000B-12488: Only allow a single IProvideAmplitudeSetupUI source into the chain.
					    break;
					}

					// The new control starts from the analysis' current RF reference level.
					controlSourceSettings = sourceAmplitude.CreateAmplitudeSetupUI(chain.AnalysisIdentifier, lancerSystemParams.RFReferenceLevel);
					if (controlSourceSettings == null)
					{
						//5000B-12488: Only allow a single IProvideAmplitudeSetupUI source into the chain.
					    break;
					}
					panelControlArea.Controls.Add(controlSourceSettings);
					//Setup the amplitude settings to fill the space on the panel control.
					controlSourceSettings.Dock = DockStyle.Fill;
					break;
				}
			}
			//If the control source settings interface has changed, the valid value has changed.
			if (valid != null) valid(this, EventArgs.Empty);
		}

		#region Analysis Chain Events

		private void SubscribeToAnalysisEvents(IAnalysisChainParameter chain)
		{
			//Subscribe to events of the analysis instance.
			chain.SourceAdded += new EventHandler(chain_SourcesChanged);
			// The same handler covers both events, since adding or removing a source can change
			// which setup control applies.
			chain.SourceRemoved += new EventHandler(chain_SourcesChanged);
		}

		private void UnsubscribeFromAnalysisEvents(IAnalysisChainParameter chain)
		{
			//Unsubscribe from events of the analysis instance.
			chain.SourceAdded -= new EventHandler(chain_SourcesChanged);
			chain.SourceRemoved -= new EventHandler(chain_SourcesChanged);
		}
		#endregion

		/// <summary>
		/// Adds the selected source type to the chain unless a source of that type is already
		/// present, so choosing the same type again has no effect.
		/// </summary>
		private void listBoxSources_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.chain != null)
			{
				//Query the selected source from the list.
				SourceItem item = comboBoxSources.SelectedItem as SourceItem;
				if (item != null)
				{
					bool sourceAlreadyExists = false;
					foreach (AcquisitionSourceInformation srcInfo in chain.Sources)
					{
						if (srcInfo.AcquisitionSourceType == item.Type)
						{
							sourceAlreadyExists = true;
							break;
						}
					}
					if (!sourceAlreadyExists)
					{
						AcquisitionSourceInformation info = new AcquisitionSourceInformation(
						    Identifier.NewIdentifier(), item.Type);
						chain.RequestAddSource(info);
					}
				}
			}
		}

		#region Analysis event handlers
		private void chain_SourcesChanged(object sender, EventArgs e)
		{
			UpdateSourceSettingsUI();
		}
		#endregion
	}
}
