using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.Sources
{
	public class CTSourceProxy : SourceProxy, ICTSourceSettings, ISourceSettings, IFrequencyDPSASettings, ISourceSettingsBase, IZeroSpanDPSASettings, IZeroSpanSettings, IDisposable
	{
		#region Private Members

		private CompositeCell				cellCollection;

		private EnumCell<ContinuousTimeMode>cellCTMode;
		private NumericCell					cellDecayTime;
		private NumericCell					cellDPScale;
		private NumericCell 				cellResBW;
		private BooleanCell					cellResBWComplaintDisable;
		private NumericCell					cellVertOffset;
		private NumericCell					cellVertScale;

		private EnumCell<AnalysisPowerUnits> cellPowerUnits;
		private BooleanCell cellAutoResetMinMaxTrace;

		// Continuous Time settings to Shared DSPL
		private UnsubscribableIsdbNotifyHelper ctpNotifyHelper = null;

		private CTSourceProxyManager manager;
		private bool m_disposed;
		#endregion Private Members

		#region Construction/Destruction

		public CTSourceProxy(
			CTSourceProxyManager		manager,
			IRSASystem		system)
			: base(system)
		{
			this.manager = manager;

			CreateCells();
		}

		#endregion Construction/Destruction

		#region Methods

		public void ActivateMeasurement()
		{
			// Activate a connection to update and parameter change events.
			ctpNotifyHelper.SubscribeAll();
			// Notification events must be enabled before initialize so that the UI is updated.
			ctpNotifyHelper.Initialize();
			// Touching the collection makes every child cell report as changed, refreshing
			// dependents with the current values.
			cellCollection.Touch();
		}

		public void DeactivateMeasurement()
		{
			// The lock serializes unsubscribing with Dispose, which locks the same helper object.
			lock (ctpNotifyHelper)
			{
				ctpNotifyHelper.UnsubscribeAll();
			}
		}

	
		#endregion Methods

		#region ICTSourceSettings Members

		public IEnumSetting<ContinuousTimeMode> Mode
		{
			// Mode and inhibit settings are read from the manager's shared settings, not from the
			// local cells.
			get { return manager.CTPSettings.Mode; }
		}

		public IBooleanSetting CTSourceInhibited
		{
			get { return manager.CTPSettings.CTSourceInhibited; }
		}

		public IFrequencyDPSASettings FrequencyDPSA
		{
			// One object serves all three settings views, so these properties return the proxy
			// itself.
			get { return this; }
		}

		public IZeroSpanDPSASettings ZeroSpanDPSA
		{
			get { return this; }
		}

		public IZeroSpanSettings ZeroSpan
		{
			get { return this; }
		}

		#endregion

		#region IFrequencyDPSASettings Members

		public INumericSetting DecayTime
		{
			get { return cellDecayTime; }
		}

		public INumericSetting DPScale
		{
			get { return cellDPScale; }
		}

		public INumericSetting ResolutionBandwidth
		{
			get { return cellResBW; }
		}

		public IBooleanSetting ResolutionBandwidthComplaintDisable
		{
			get { return cellResBWComplaintDisable; }
		}

		public INumericSetting VerticalOffset
		{
			get { return cellVertOffset; }
		}

		public INumericSetting VerticalScale
		{
			get { return cellVertScale; }
		}

        public IEnumSetting<AnalysisPowerUnits> BitMapPowerUnits
        {
            get { return this.cellPowerUnits; }
        }

        public IBooleanSetting AutoResetMinMaxTrace
        {
            get { return this.cellAutoResetMinMaxTrace; }
        }

        public void ResetAllTraces()
        {
            // The reset goes to the manager unconditionally, unlike cell changes, which
            // RequestChange filters by origin and activation.
            manager.RequestChange(CTSourceProxyManager.RequestedChange.ResetAllTraces, this);            
        }        

		#endregion	// Public Members

		public int UpdateSettings()
		{
			// Returns whatever the manager reports for this proxy's update request.
			return manager.RequestUpdate(this);
		}

		#region ISourceSettings Members

		/// <summary>
		/// Get the source type.
		/// </summary>
		public string Type
		{
			get
			{
				// This proxy reports no source type; callers must handle a null Type.
				return null; 
			}
		}

		/// <summary>
		/// In single shot mode, if true, source will generate trigger every time the shot is complete
		/// to acquire the next block of samples, until acquisition length is reached. 
		/// If false and acquisition length is specified, 
		/// the Blackman Harris dzfft algorithm will be used to evaluate one dzfft on the acquired I/Q.
		/// In continuous mode, this property has no effect.
		/// </summary>
		public IBooleanSetting MultipleAcquisitions
		{
			// Multiple acquisitions do not apply to this source; callers receive null rather than
			// a setting.
			get { return null; }
		}

		/// <summary>
		/// Acquisition length to use, in seconds. Internally this setting will be
		/// converted to numbr of samples or number of records using the sample rate of
		/// the source the same way it was implemented bellow PCV 4.5.
		/// In single-shot mode with multiple acquisitions, the analysis processing will be performed 
		/// on an integral number of blocks, so the acquired time 
		/// will be rounded up to the next block boundary.
		/// In the non-continuous auto mode an integral number of frames be acquired no longer than the
		/// next longest frame duration greater than the acquire length.
		/// The application of a Blackman Harris window and calculation of the dzfft will only be performed 
		/// if the acquired time meets this condition. In this case the entire acquisition duration will be
		/// evenly divided by an integral number of spans to arrive at the application of the dzfft calculations.
		/// No trace data will be available for whole acquisitions or portions of the acquisition that the dzfft
		/// was not calculated over. If no spectrum trace has been selected, then frames will be streamed without
		/// calculation or phase discontinuity and no trace data will be available.
		/// For Demodulation type and Spectrogram type traces none of the above applies for dzfft, but the same acquired
		/// time truncation rule for frames applies. Again, no trace data will be available for whole acquisitions or
		/// portions of the acquisition that the trace type was not calculated over.
		/// </summary>
		public double AcquisitionLength
		{
			// Acquisition lengths always read as zero here, and writes are ignored.
			get { return 0; }
			set { }
		}

		/// <summary>
		/// Pre-Acq length to use, in seconds.
		/// </summary>
		public double PreAcquisitionLength
		{
			get { return 0; }
			set { return; }
		}

		/// <summary>
		/// Post-Acq length to use, in seconds.
		/// </summary>
		public double PostAcquisitionLength
		{
			get { return 0; }
			set {  return; }
		}

		private EventHandler InternalSettingsChangedEvent;
		public event EventHandler InternalSettingsChanged 
		{
			add { InternalSettingsChangedEvent += value; }
			remove { InternalSettingsChangedEvent -= value; }
		}

		private EventHandler MaxAcquisitionLengthChangedEvent;
		public event EventHandler MaxAcquisitionLengthChanged
		{
			add { MaxAcquisitionLengthChangedEvent += value; }
			remove { MaxAcquisitionLengthChangedEvent -= value; }
		}

		private EventHandler TriggerPositionChangedEvent;
		public event EventHandler TriggerPositionChanged
		{
			add { TriggerPositionChangedEvent += value; }
			remove { TriggerPositionChangedEvent -= value; }
		}

		/// <summary>
		/// The percent of the acquisition ceiling to place the trigger with zero being no pretrigger length
		///	and 1 meaning the full extent of the acquisition ceiling.  Note that this is the percentage of
		///	the acquistion ceiling, not the current acquisition length.
		///	
		///	If post trigger is in use, trigger positon will always be zero.
		/// </summary>
		public double TriggerPosition
		{
			// Trigger position and maximum acquisition length are fixed at zero for this source.
			get { return 0; }
		}


		public double MaxAcquisitionLength
		{
			get { return 0; }
		}

		public ReanalysisState Reanalysis
		{
			// Reanalysis state is held by the manager, so every proxy sharing that manager sees
			// the same value.
			get { return this.manager.Reanalysis; }
			set { this.manager.Reanalysis = value; }
		}

		#endregion

		#region IDisposed Members
		public void Dispose()
		{
			// The flag makes repeated Dispose calls harmless; the cells are released before the
			// notify helper.
			if (!m_disposed)
			{
				m_disposed = true;
				if (cellCollection != null)
				{
					cellCollection.Dispose();
				}
				lock (ctpNotifyHelper)
				{
					ctpNotifyHelper.Dispose();
				}
			}
		}
		#endregion

		#region Private Methods

		// Connect cells: update callback and cell dependencies
		//	called from the database locked region
		private void CreateCells()
		{
			//Grab the Primary ISDB
			InstrumentStateDatabase isdb = this.system.ISDB as InstrumentStateDatabase;

			// All cells and subscriptions are created inside one database transaction, so the cell
			// collection and its children are registered together.
			using (isdb.BeginTransaction())
			{
				this.ctpNotifyHelper = new UnsubscribableIsdbNotifyHelper();
				this.cellCollection = new CompositeCell(isdb, "CTPProxy");
				this.cellCenterFrequency = this.CreateNumericCell(isdb, "cfCTP", CenterFrequencyUpdateFunction, null, manager.CTPSettings.FrequencyDPSA.CenterFrequency, true);
				this.cellSpan = this.CreateNumericCell(isdb, "spanCTP", SpanUpdateFunction, SpanRangeChanged, manager.CTPSettings.FrequencyDPSA.Span, true);
				cellDecayTime = CreateNumericCell(isdb, "dtCTP", DecayTimeUpdate, DecayTimeRangeChanged, manager.CTPSettings.FrequencyDPSA.DecayTime, false);
				cellDPScale = CreateNumericCell(isdb, "dpScaleCTP", DPScaleUpdate, DPScaleRangeChanged, manager.CTPSettings.FrequencyDPSA.DPScale, true);
				this.cellResBW = this.CreateNumericCell(isdb, "rbwCTP", RBWUpdate, ResBWRangeChanged, manager.CTPSettings.FrequencyDPSA.ResolutionBandwidth, true);

				//Register the ValueChanged event as master to keep the CTP update the ISDB
				//  Do it here because the Source is not Visa Proxied
				this.ctpNotifyHelper.Add(this.manager.CTPSettings.FrequencyDPSA.ResolutionBandwidth, "ValueChanged", this.OnResolutionBandwidthChanged, true);

				cellVertOffset = CreateNumericCell(isdb, "voCTP", VertOffsetUpdate, VertOffsetRangeChanged, manager.CTPSettings.FrequencyDPSA.VerticalOffset, false);
				cellVertScale = CreateNumericCell(isdb, "vsCTP", VertScaleUpdate, VertScaleRangeChanged, manager.CTPSettings.FrequencyDPSA.VerticalScale, false);

				this.cellCTMode = new EnumCell<ContinuousTimeMode>(isdb, "ctMode", ContinuousTimeMode.FrequencyDPSA, ContinuousTimeMode.FrequencyDPSA);
				cellCTMode.UpdateFunction = this.CTModeUpdate;
				// The mode cell depends only on itself, so its update function runs whenever its
				// own value changes; the same pattern is used for every cell built here.
				cellCTMode.MakeDependentOn(cellCTMode);
				this.cellCollection.AddChild(this.cellCTMode);

				// Need to make sure the first time we get a source update we set the correct power units (the proxies starting value might not be correct)
				this.cellPowerUnits = new EnumCell<AnalysisPowerUnits>(isdb, "bitMapPowerUnits", AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
				this.cellPowerUnits.UpdateFunction = this.BitMapPowerUnitsUpdate;
				this.cellPowerUnits.MakeDependentOn(this.cellPowerUnits);
				this.cellCollection.AddChild(this.cellPowerUnits);

				this.cellResBWComplaintDisable = this.CreateBooleanCell(isdb, "rbwComp", RBWComplaintUpdate);

				// only used for Frequency and Z-Span DPx
				cellAutoResetMinMaxTrace = CreateBooleanCell(isdb, "minmaxAutoReset", MinMaxAutoResetUpdate);
				// Now that we are connected and have gotten the updates we wanted, lets enable
				//  Source change notification
				ctpNotifyHelper.Initialize();
			}
		}

		// Here and below are Update funcitons
		private void CenterFrequencyUpdateFunction(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.CenterFrequency);
		}

		private void SpanUpdateFunction(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.Span);
		}

		private void DecayTimeUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.DecayTime);
		}

		private void DPScaleUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.DPScale);
		}

		private void RBWUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.ResBW);
		}

		private void VertOffsetUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.VerticalOffset);
		}

		private void VertScaleUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.VerticalScale);
		}

		private void CTModeUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.CTMode);
		}

		private void BitMapPowerUnitsUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.BitMapPowerUnits);
		}

		private void RBWComplaintUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.RBWComplaintDisable);
		}

		private void MinMaxAutoResetUpdate(Cell cell)
		{
			RequestChange(cell, CTSourceProxyManager.RequestedChange.MinMaxTraceAutoReset);
		}

		// Here and below are event handlers
		private void sourceCenterFrequency_ValueChanged(object sender, EventArgs e)
		{
			setNumericValue(sender, this.cellCenterFrequency);
		}

		private void sourceSpan_ValueChanged(object sender, EventArgs e)
		{
			setNumericValue(sender, this.cellSpan);
		}

		private void sourceCenterFrequency_RangeChanged(object dummy, EventArgs args)
		{
			setNumericRange(dummy, this.cellCenterFrequency);
		}

		private void sourceSpan_RangeChanged(object dummy, EventArgs args)
		{
			setNumericRange(dummy, this.cellSpan);
		}

		private void SpanRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored span to the maximum allowable 
			//  or it will default back to its max value (10 GHz)
			setNumericRange(sender, this.cellSpan);
		}

		private void DecayTimeRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored to the maximum allowable 
			//  or it will default back to its max value (100)
			setNumericRange(sender, this.cellDecayTime);
		}

		private void DPScaleRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored to the maximum allowable 
			//  or it will default back to its max value (100)
			setNumericRange(sender, this.cellDPScale);
		}

		private void ResBWRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored to the maximum allowable 
			//  or it will default back to its max value (10 MHz)
			setNumericRange(sender, this.cellResBW);
		}

		private void VertOffsetRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored to the maximum allowable 
			//  or it will default back to its max value (10 MHz)
			setNumericRange(sender, this.cellVertOffset);
		}

		private void VertScaleRangeChanged(object sender, EventArgs e)
		{
			//On a range change, we need to set the stored to the maximum allowable 
			//  or it will default back to its max value (1 GHz)
			setNumericRange(sender, this.cellVertScale);
		}

		private void OnResolutionBandwidthChanged(object dummy, EventArgs args)
		{
			setNumericValue(dummy, this.cellResBW);
		}

		// Utility functions
		private NumericCell CreateNumericCell(InstrumentStateDatabase db, string name,
				Cell.CellUpdateFunction update,  EventHandler RangeChangedHandler, INumericSetting parameter,
				bool integerMode)
		{
			// The cell starts at the manager's current value, used as both its initial and default
			// value; the double is cast to decimal, which throws OverflowException for NaN,
			// infinity or magnitudes beyond the decimal range.
			double val = parameter.Value;
			NumericCell c = new NumericCell(db, name, (decimal)val, (decimal)val);
			// Integer mode is requested for the center frequency, span, scale and bandwidth cells,
			// but not for decay time or the vertical offset and scale cells.
			c.IntegerMode = integerMode;
			// Without an update function the cell is not made self-dependent, so database edits to
			// it are never forwarded to the manager.
			if (update != null)
			{
				c.UpdateFunction = update;
				c.MakeDependentOn(c);
			}
			cellCollection.AddChild(c);
			// A null handler means the cell's range is never refreshed from the manager's setting
			// after creation.
			if (RangeChangedHandler != null)
			{
				this.ctpNotifyHelper.Add(parameter, "RangeChanged", RangeChangedHandler, true);
			}

			return c;
		}

		private BooleanCell CreateBooleanCell(
			InstrumentStateDatabase isdb,
			string name,
			Cell.CellUpdateFunction update)
		{
			// Boolean cells start true and default to true regardless of the manager's current
			// value; they only change when the database or a client sets them.
			BooleanCell c = new BooleanCell(isdb, name, true, true);
			c.UpdateFunction = update;
			c.MakeDependentOn(c);
			this.cellCollection.AddChild(c);
			return c;
		}

		private void setNumericRange(object sender, NumericCell cell)
		{
			// Assumes sender is a CTP class that implements INumericSetting
			INumericSetting s = sender as INumericSetting;
			double min;
			double max;
			// The cell's range is replaced wholesale with the setting's current min and max each
			// time the setting reports a range change.
			s.GetRange(out min, out max);
			cell.SetRange(min, max);
		}

		// Get the value from the CTP cell and put it in the ISDB cell
		private void setNumericValue(object sender, NumericCell cell)
		{
			// Assumes sender is a CTP class that implements INumericSetting
			INumericSetting s = sender as INumericSetting;
			// Writing the cell here comes from the manager side, so RequestChange filters it out
			// unless the database marks the change as remote.
			cell.Value = s.Value;
		}

		// Proxied methods now go through to the manager for oring of changes
		private void RequestChange(Cell cell, CTSourceProxyManager.RequestedChange what)
		{
			// only send update if the source window is open ( which means we are registered as the proxy )
			// and if the change came from the IDL client
			if(this.Measurement != null && cell.ISDB.CellChangeReasonIncludes(cell, ChangeReason.Remote))
				this.manager.RequestChange(what, this);
		}

		#endregion Private Methods
	}
}
