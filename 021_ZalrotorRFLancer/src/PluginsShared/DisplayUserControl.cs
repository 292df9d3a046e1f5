/*
 * Settings panel with three check boxes bound to graph display parameters for graticule, marker
 * readout and trace legend. Assigning GraphParameters binds each box to its matching parameter,
 * and the Show...Control setters let a host hide or show individual boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Summary description for DisplayUserControl.
    /// </summary>
    public class DisplayUserControl : System.Windows.Forms.UserControl
    {
        private ParameterCheckBox pcbShowLegend;
        private ParameterCheckBox pcbShowMarkerReadout;
		private ParameterCheckBox pcbShowGraticule;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Last graph parameters assigned; kept only here, never disposed by this control.
        /// </summary>
        private IGraphParameters graph;

        public DisplayUserControl()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                    components.Dispose();
            }
			base.Dispose( disposing );
        }

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.pcbShowMarkerReadout = new ParameterCheckBox();
			this.pcbShowLegend = new ParameterCheckBox();
			this.pcbShowGraticule = new ParameterCheckBox();
			this.SuspendLayout();
			// 
			// pcbShowMarkerReadout
			// 
			this.pcbShowMarkerReadout.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pcbShowMarkerReadout.Location = new System.Drawing.Point(207, 61);
			this.pcbShowMarkerReadout.Name = "pcbShowMarkerReadout";
			this.pcbShowMarkerReadout.Size = new System.Drawing.Size(312, 24);
			this.pcbShowMarkerReadout.TabIndex = 3;
			this.pcbShowMarkerReadout.Text = "Show Marker readout in graph (selected marker)";
			// 
			// pcbShowLegend
			// 
			this.pcbShowLegend.AutoSize = true;
			this.pcbShowLegend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pcbShowLegend.Location = new System.Drawing.Point(35, 98);
			this.pcbShowLegend.Name = "pcbShowLegend";
			this.pcbShowLegend.Size = new System.Drawing.Size(136, 19);
			this.pcbShowLegend.TabIndex = 3;
			this.pcbShowLegend.Text = "Show trace legend";
			this.pcbShowLegend.Visible = false;
			// 
			// pcbShowGraticule
			// 
			this.pcbShowGraticule.AutoSize = true;
			this.pcbShowGraticule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pcbShowGraticule.Location = new System.Drawing.Point(35, 64);
			this.pcbShowGraticule.Name = "pcbShowGraticule";
			this.pcbShowGraticule.Size = new System.Drawing.Size(113, 19);
			this.pcbShowGraticule.TabIndex = 3;
			this.pcbShowGraticule.Text = "Show graticule";
			// 
			// DisplayUserControl
			// 
			this.Controls.Add(this.pcbShowGraticule);
			this.Controls.Add(this.pcbShowLegend);
			this.Controls.Add(this.pcbShowMarkerReadout);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "DisplayUserControl";
			this.Size = new System.Drawing.Size(608, 144);
			this.ResumeLayout(false);
			this.PerformLayout();

    }
		
		public IGraphParameters GraphParameters
		{
			set
			{
				graph = value;
                // A null value is stored, but the boxes keep whatever parameters an earlier
                // assignment bound.
                if (graph != null)
                {
                    pcbShowGraticule.Parameter = graph.ShowGraticule;
                    pcbShowMarkerReadout.Parameter = graph.ShowMarkerReadout;
                    pcbShowLegend.Parameter = graph.ShowTraceLegend;
                }
			}
		}

        public bool ShowGraticuleControl
        {
            set { pcbShowGraticule.Visible = value; }
        }

        public bool ShowMarkerReadoutControl
        {
            set { pcbShowMarkerReadout.Visible = value; }
        }

        /// <summary>
        /// The designer starts this box hidden, so it appears only after this setter is given true.
        /// </summary>
        public bool ShowTraceLegendControl
        {
            set { pcbShowLegend.Visible = value; }
        }
    }

}
