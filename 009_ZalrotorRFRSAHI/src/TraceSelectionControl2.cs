using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Drop-down list of the traces of a measurement; the selection is the trace a measurement
	/// marker is attached to, both ways.
	/// </summary>
	public class TraceSelectionControl2 : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.Container components = null;

		private ITraceParameters[] m_traces = new ITraceParameters[0];
		private IMeasurementMarkerParameter m_marker;
		/// <summary>
		/// Set while the list mirrors the marker, so OnSelectedIndexChanged does not write the
		/// same trace back.
		/// </summary>
		private bool inOnMarkerChanged = false;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

		public TraceSelectionControl2()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				m_notifyHelper.Dispose();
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
			this.components = new System.ComponentModel.Container();
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}
		#endregion

		/// <summary>
		/// Lists the traces of the collection and follows the marker's trace connection. Null for
		/// either clears the list.
		/// </summary>
		public void SetTraceCollection(ITraceParametersCollection traceCollection, IMeasurementMarkerParameter marker)
		{
			m_notifyHelper.RemoveAll();
			m_marker = marker;

			inOnMarkerChanged = true;
			BeginUpdate();
			Items.Clear();
			m_traces = (traceCollection != null && traceCollection.Traces != null && marker != null) ?
				traceCollection.Traces : new ITraceParameters[0];
			foreach (ITraceParameters trace in m_traces)
			{
				Items.Add(trace.ShortDescription);
			}
			EndUpdate();
			inOnMarkerChanged = false;

			if (m_marker != null)
			{
				m_notifyHelper.Add(m_marker, "TraceConnectionChanged", new EventHandler(OnTraceConnectionChanged), true);
				m_notifyHelper.Initialize();
			}
		}

		private void OnTraceConnectionChanged(object sender, EventArgs e)
		{
			inOnMarkerChanged = true;
			int index = -1;
			TraceSelection connection = m_marker.TraceConnection;
			for (int i = 0; i < m_traces.Length; i++)
			{
				if (m_traces[i].Trace == connection)
				{
					index = i;
					break;
				}
			}
			SelectedIndex = index;
			inOnMarkerChanged = false;
		}

		/// <summary>
		/// Attaches the marker to the chosen trace.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (m_marker != null && !inOnMarkerChanged)
			{
				int index = SelectedIndex;
				if (index >= 0 && index < m_traces.Length)
				{
					m_marker.TraceConnection = m_traces[index].Trace;
				}
			}
			base.OnSelectedIndexChanged(e);
		}
	}
}
