/*
 * A one-line strip that shows the readout text of a single selected trace from a trace collection.
 * It also offers a menu to switch traces, a Show checkbox bound to that trace's Enable value and a
 * Clear button that asks processed traces to reset. Setting TraceCollection hooks every trace's
 * Active value through collectionHelper. Whenever one of those values changes, the first active
 * trace is passed to SelectTrace, which rehooks traceHelper to that trace's SettingsDescription,
 * Enable and Valid values so the label, checkbox and enabled states follow it. TraceCollection
 * must be set before SelectedTrace, the menu or Clear are used, because those read the collection
 * directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	public class TraceReadoutControl : UserControl
	{
		private Label labelTraceReadout;
		private Label labelTraceSelection;
		private Label labelDownArrow;
		private Button buttonReset;
		private CheckBox checkBoxShow;
        
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// traceHelper holds only the subscriptions of the selected trace, while collectionHelper
		/// holds the Active subscription of every trace in the collection; each is emptied with
		/// RemoveAll when its target changes.
		/// </summary>
		private IsdbNotifyHelper traceHelper = new IsdbNotifyHelper();
		private IsdbNotifyHelper collectionHelper = new IsdbNotifyHelper();
		private Zalrotor.RF.RSA.Shared.ITraceParametersCollection traceCollection;
		/// <summary>
		/// Stays null until a trace is selected; the handlers hooked by traceHelper read their
		/// values from this field, not from the sender.
		/// </summary>
		private Zalrotor.RF.RSA.Shared.ITraceParameters selectedTraceParameters;

		public TraceReadoutControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				traceHelper.Dispose();
				collectionHelper.Dispose();

				if(components != null)
				{
					components.Dispose();
				}
				collectionHelper.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceReadoutControl));
            this.labelTraceReadout = new System.Windows.Forms.Label();
            this.labelTraceSelection = new System.Windows.Forms.Label();
            this.labelDownArrow = new System.Windows.Forms.Label();
            this.buttonReset = new System.Windows.Forms.Button();
            this.checkBoxShow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelTraceReadout
            // 
            this.labelTraceReadout.Location = new System.Drawing.Point(134, 5);
            this.labelTraceReadout.Name = "labelTraceReadout";
            this.labelTraceReadout.Size = new System.Drawing.Size(130, 16);
            this.labelTraceReadout.TabIndex = 3;
            this.labelTraceReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTraceReadout.Click += new System.EventHandler(this.labelTraceReadout_Click);
            // 
            // labelTraceSelection
            // 
            this.labelTraceSelection.Location = new System.Drawing.Point(16, 5);
            this.labelTraceSelection.Name = "labelTraceSelection";
            this.labelTraceSelection.Size = new System.Drawing.Size(56, 16);
            this.labelTraceSelection.TabIndex = 1;
            this.labelTraceSelection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelTraceSelection.Visible = false;
            this.labelTraceSelection.Click += new System.EventHandler(this.labelTraceSelection_Click);
            // 
            // labelDownArrow
            // 
            this.labelDownArrow.Image = ((System.Drawing.Image)(resources.GetObject("labelDownArrow.Image")));
            this.labelDownArrow.Location = new System.Drawing.Point(0, 3);
            this.labelDownArrow.Name = "labelDownArrow";
            this.labelDownArrow.Size = new System.Drawing.Size(16, 16);
            this.labelDownArrow.TabIndex = 0;
            this.labelDownArrow.Visible = false;
            this.labelDownArrow.Click += new System.EventHandler(this.labelDownArrow_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonReset.Location = new System.Drawing.Point(264, 1);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(40, 24);
            this.buttonReset.TabIndex = 4;
            this.buttonReset.Text = "Clear";
            this.buttonReset.Visible = false;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // checkBoxShow
            // 
            this.checkBoxShow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxShow.Location = new System.Drawing.Point(80, 0);
            this.checkBoxShow.Name = "checkBoxShow";
            this.checkBoxShow.Size = new System.Drawing.Size(56, 24);
            this.checkBoxShow.TabIndex = 2;
            this.checkBoxShow.Text = "Show";
            this.checkBoxShow.Visible = false;
            this.checkBoxShow.CheckedChanged += new System.EventHandler(this.checkBoxShow_CheckedChanged);
            // 
            // TraceReadoutControl
            // 
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.checkBoxShow);
            this.Controls.Add(this.labelTraceSelection);
            this.Controls.Add(this.labelDownArrow);
            this.Controls.Add(this.labelTraceReadout);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TraceReadoutControl";
            this.Size = new System.Drawing.Size(304, 24);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The setter needs TraceCollection to be set first. If no trace in the collection matches,
		/// the current selection stays. The getter gives Trace1 while nothing is selected.
		/// </summary>
		[DefaultValue(typeof(TraceSelection), "Trace1")]
		[Browsable(false)]
		public TraceSelection SelectedTrace
		{
			set
			{
				foreach( ITraceParameters trace in traceCollection.Traces )
				{
					if ( trace.Trace == value )
					{
						SelectTrace( trace );
						break;
					}
				}
			}

			get
			{
				TraceSelection ret = TraceSelection.Trace1;
				if ( selectedTraceParameters != null )
				{
					ret = selectedTraceParameters.Trace;
				}
				return ret;
			}
		}

		public ITraceParametersCollection TraceCollection
		{
			set 
			{ 
				
				traceCollection = value; 
				// Emptied before the null check, so the Active subscriptions of the previous
				// collection are dropped whether or not a new collection is given.
				collectionHelper.RemoveAll();

				// A null collection only shows OFF. It returns after unhooking the selected trace
				// and before the widgets are touched.
				if ( traceCollection == null )
				{
					traceHelper.RemoveAll();
					labelTraceReadout.Text = "OFF";
					return;
				}

				// Only enable the selection widgets 
				// if we have more than one trace.
				if ( traceCollection.Traces.Length > 1 )
				{
					labelDownArrow.Visible = true;
					labelTraceSelection.Visible = true;
					checkBoxShow.Visible = true;
				}

				// A single processed trace is enough to show the Clear button.
				foreach( ITraceParameters trace in traceCollection.Traces )
				{
					if ( trace is IProcessedTraceParameters )
					{
						buttonReset.Visible = true;
					}

					collectionHelper.Add( trace.Active, new EventHandler( Active_ValueChanged ), true );
				}
				// Called once after all traces are added, the same way SelectTrace does after
				// adding its three values.
				collectionHelper.Initialize();
			}
		}
		
		/// <summary>
		/// Replaces whatever traceHelper held, so it only ever carries the three values of the
		/// trace just selected.
		/// </summary>
		private void SelectTrace( ITraceParameters trace )
		{
			// Assigned before the handlers are hooked, because each handler reads its value
			// through this field.
			selectedTraceParameters = trace;
			traceHelper.RemoveAll();
			traceHelper.Add( trace.SettingsDescription, 
				new EventHandler( SettingsDescriptionChanged ), true );

			traceHelper.Add( trace.Enable, 
				new EventHandler( EnableChanged ), true );

			traceHelper.Add( trace.Valid, new EventHandler( ValidChanged ), true );

			traceHelper.Initialize();
			labelTraceSelection.Text = trace.ShortDescription;
		}

		protected string TraceText 
		{ 
			set 
			{ 
				labelTraceReadout.Text = value;
			}
		}
		
		public void ResetButtonVisible( bool visible )
		{
			buttonReset.Visible = visible;
		}

		private void SettingsDescriptionChanged( object sender, EventArgs e )
		{
			labelTraceReadout.Text = selectedTraceParameters.SettingsDescription.Value;
		}

		private void EnableChanged( object sender, EventArgs e )
		{
			// Setting Checked fires checkBoxShow_CheckedChanged only when the state differs, and
			// that handler writes the same value back to Enable.
			checkBoxShow.Checked = selectedTraceParameters.Enable.Value;
		}

		private void labelIcon_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void labelTraceReadout_Click( object sender, EventArgs e )
		{
			OnClick(e);
		}

		private void labelDownArrow_Click( object sender, EventArgs e )
		{
			ShowContextMenu();
		}

		private void labelTraceSelection_Click(object sender, EventArgs e)
		{
			ShowContextMenu();
		}

		/// <summary>
		/// The menu is rebuilt on every open and its items are added in the order of Traces, which
		/// lets menuItemTrace_Click map item.Index back to a trace; disabled traces get an Enable
		/// prefix and invalid ones are greyed out.
		/// </summary>
		private void ShowContextMenu()
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Clear();
			foreach( ITraceParameters trace in traceCollection.Traces )
			{
				MenuItem item;
				if ( trace.Enable.Value )
				{
					item = new MenuItem(trace.ShortDescription);
				}
				else
				{
					item = new MenuItem("Enable " + trace.ShortDescription);
				}

				item.Enabled = trace.Valid.Value;
				menu.MenuItems.Add( item );
				item.Click += new EventHandler( menuItemTrace_Click );
			}

			// Display the context menu.
			menu.Show( labelDownArrow, new Point(labelDownArrow.ClientRectangle.Left + 10, labelDownArrow.ClientRectangle.Bottom - 3 ) );
		}

		private void menuItemTrace_Click( object sender, EventArgs e )
		{
			MenuItem item = sender as MenuItem;
			// item.Index is the item's position in the menu, which equals the trace's position in
			// Traces.
			ITraceParameters trace = traceCollection.Traces[ item.Index ];
			// Enable follows Valid, and since invalid items are greyed out, a clicked trace is
			// normally switched on.
			trace.Enable.Value = trace.Valid.Value;
			trace.Active.Value = true;
			SelectTrace( trace );
		}

		/// <summary>
		/// The first active trace in collection order wins when several are active; if none is
		/// active, the selection stays unchanged.
		/// </summary>
		private void Active_ValueChanged( object sender, EventArgs e )
		{
			foreach( ITraceParameters trace in traceCollection.Traces )
			{
				if ( trace.Active.Value )
				{
					SelectTrace( trace );
					return;
				}
			}
		}

		private void ValidChanged( object sender, EventArgs e )
		{
			bool valid = selectedTraceParameters.Valid.Value;
			// An invalid trace greys out the checkbox, the readout and the Clear button together.
			checkBoxShow.Enabled = valid;
			labelTraceReadout.Enabled = valid;
			buttonReset.Enabled = valid;
		}

		private void buttonReset_Click( object sender, EventArgs e )
		{
			ResetClicked();
		}

		/// <summary>
		/// Overridable, so a derived control can replace what Clear does.
		/// </summary>
		protected virtual void ResetClicked()
		{
			// Pass reset back to all tied processed traces
			// even if they are not tied to the readout.
			foreach( ITraceParameters trace in traceCollection.Traces )
			{
				IProcessedTraceParameters proc = trace as IProcessedTraceParameters;
				if ( proc != null )
				{
					proc.ResetProcessing.Value = true;
				}
			}
		}

		private void checkBoxShow_CheckedChanged( object sender, EventArgs e )
		{
			// CheckedChanged can fire before any trace has been selected.
			if ( selectedTraceParameters == null )
			{
				return;
			}
			selectedTraceParameters.Enable.Value = checkBoxShow.Checked;
		}
	}
}
