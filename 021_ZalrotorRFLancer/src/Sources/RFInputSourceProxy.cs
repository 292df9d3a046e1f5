/*
 * Proxies one RF input source for a measurement. It mirrors the source's center frequency, next
 * center frequency hint, span and fast-frame settings into its own instrument-state-database
 * cells, and adds proxy-only cells for multiple acquisitions, free-run trigger and dither control.
 * Other settings, events and queries pass straight through to manager.Source or the manager. When
 * a cell's update function runs for a Set change while a measurement is attached, the proxy queues
 * a matching change request with the manager. UpdateSettings then hands the proxy to
 * manager.RequestUpdate. Range changes on the source settings are copied onto the proxy cells only
 * while an atomically read flag is Enabled.
 */
using System;
using System.Threading;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.Sources
{
   /// <summary>
   /// The base SourceProxy declares the span, center frequency and hint cells that CreateCells
   /// fills in. It also holds Measurement, which RequestChange needs before it forwards anything.
   /// </summary>
   public class RFInputSourceProxy : SourceProxy, IDisposable, IRFInputSourceSettings
   {
      #region Public Methods
      /// <summary>
      /// Indicate activation of a measurement or the use of an analysis or other reason for enabling use of this proxy.
      /// </summary>
      /// <remarks>Not all RF input sources honor Activate /Deactivate.</remarks>
      public void ActivateMeasurement()
      {
         // Stores Enabled (1) with an atomic exchange, so RangeChanged handlers running on other
         // threads read the new value through their CompareExchange. The notify helper is then
         // reinitialized.
         System.Threading.Interlocked.Exchange(ref m_notifiesEnabled, Enabled);
         m_notifyHelper.Initialize();
         // After touching the cell collection, a signal-path change request is queued with the
         // manager, so activation always sends at least that request.
         cellCollection.Touch();
         SignalPathObjectUpdate();
      }

      /// <summary>
      /// Indicate closing of all measurements or analyses which used the source, or any other reason for disabling use of this proxy.
      /// </summary>
      /// <remarks>Not all RF input sources honor Activate /Deactivate.</remarks>
      public void DeactivateMeasurement()
      {
         // Only the flag changes and subscriptions stay in place. Each RangeChanged handler reads
         // the flag and skips copying the range while it is Disabled (0).
         System.Threading.Interlocked.Exchange(ref m_notifiesEnabled, Disabled);
      }

      #endregion

      #region Public Read Only Properties
      public IRFInputSourceSignalPath SignalPathInternalObject { get { return signalPathObject; } }

      public double MaximumRealtimeSpan { get { return manager.Source.MaximumRealtimeSpan; } }

      /// <summary>
      /// The dither cell belongs to the proxy. A Set on it reaches the source only as a
      /// DitherControl request through DitherControlUpdate and the manager.
      /// </summary>
      public IEnumSetting<DitherControl> DitherControl { get { return ditherControlCell; } }
      #endregion

      #region IRFInputSourceInternal Interface

      /// <summary>
      /// Referenced signalpathobject setting
      /// </summary>
      public IRFInputSourceSignalPath SignalPathObject { get { return signalPathObject; } }

      /// <summary>
      /// Referenced triggersettings object
      /// </summary>
      public ITriggerSettings TriggerSettings { get { return manager.Source.TriggerSettings; } }

      /// <summary>
      /// Referenced audiodemodsettings object
      /// </summary>
      public IAudioDemodSettings AudioDemodSettings { get { return manager.Source.AudioDemodSettings; } }

      /// <summary>
      /// Handlers are attached directly to the underlying source's event, and the proxy keeps no
      /// list of them.
      /// </summary>
      public event EventHandler AlignmentCompleted
      {
         add { manager.Source.AlignmentCompleted += value; }
         remove { manager.Source.AlignmentCompleted -= value; }
      }

      public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type)
      {
         return manager.Source.CreateSignalPathObject(type);
      }

      /// <summary>
      /// The manager receives this proxy along with the desired span and center frequency, so the
      /// limits it returns can depend on which proxy asks.
      /// </summary>
      public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
      {
         manager.GetSampleFreqAndSpanLimit(this, desiredSpan, desiredCenterFreq, out sampleFreq, out maxSpan, out maxBoardSpan);
      }

      public void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan)
      {
         manager.GetBoardSamplingInfo(this, span, out maxBoardSampleFreq, out maxBoardSpan);
      }

      #endregion

      /// <summary>
      /// Replace the referenced signalpathobject setting
      /// </summary>
      /// <param name="sigPathObj">New signalpathobject setting</param>
      public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj)
      {
         // Assigning the field is followed by a SignalPathObject request to the manager. That
         // request is sent even when no measurement is attached, unlike the cell-driven requests.
         signalPathObject = sigPathObj;
         SignalPathObjectUpdate();
      }

      /// <summary>
      /// Obsolete. Replaced by UpdateSettings().
      /// </summary>
      /// <returns></returns>
      public bool Update()
      {
         // Reports success without contacting the manager; only UpdateSettings reaches it.
         return true;
      }

      /// <summary>
      /// Update all proxied settings of the source, and return whether retrace is required.
      /// </summary>
      public int UpdateSettings()
      {
         // The returned integer comes unchanged from the manager's RequestUpdate for this proxy.
         return manager.RequestUpdate(this);
      }

      #region ISourceSettingsInternal Interface
      /// <summary>
      /// The length and trigger-position members below return 0.0 and their setters discard the
      /// value. Of this group, only Reanalysis reads and writes the manager.
      /// </summary>
      public IBooleanSetting MultipleAcquisitions { get { return cellMultiAcquisitions; } }
      public string Type { get { return null; } }
      public double AcquisitionLength { get { return 0.0; } set { } }
      public double PreAcquisitionLength { get { return 0.0; } set { } }
      public double PostAcquisitionLength { get { return 0.0; } set { } }
      public double MaxAcquisitionLength { get { return 0.0; } }
      public ReanalysisState Reanalysis { get { return manager.Reanalysis; } set { manager.Reanalysis = value; } }
      public double TriggerPosition { get { return 0.0; } }
      public event System.EventHandler InternalSettingsChanged
      {
         add { manager.Source.InternalSettingsChanged += value; }
         remove { manager.Source.InternalSettingsChanged -= value; }
      }
      public event EventHandler MaxAcquisitionLengthChanged
      {
         // Synchronized accessors lock the instance while the delegate field is combined or
         // removed, so concurrent subscriptions do not lose handlers.
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { m_MaxAcquisitionLengthChanged += value; }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { m_MaxAcquisitionLengthChanged -= value; }
      }
      public event EventHandler TriggerPositionChanged
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { m_TriggerPositionChanged += value; }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { m_TriggerPositionChanged -= value; }
      }
      #endregion
      #region ITriggerSettings Interface
      /// <summary>
      /// All trigger settings except free-run mode are read straight from the source. Free-run mode
      /// goes through the proxy's own cell, which a link cell ties to the source's setting.
      /// </summary>
      public IEnumReadOnlySetting<TriggerSource> Source { get { return manager.Source.TriggerSettings.Source; } }
      public IBooleanSetting FreeRunModeSetting { get { return cellTriggerFreeRunMode; } }
      public IEnumReadOnlySetting<TriggerType> SelectionSetting { get { return manager.Source.TriggerSettings.SelectionSetting; } }
      public IMask FrequencyViolationMaskInput { get { return manager.Source.TriggerSettings.FrequencyViolationMaskInput; } }
      public IReadOnlyNumericSetting PowerLevelSetting { get { return manager.Source.TriggerSettings.PowerLevelSetting; } }
      public INumericSetting PowerRequestedTDBWSetting { get { return manager.Source.TriggerSettings.PowerRequestedTDBWSetting; } }
      public INumericSetting FrequencyMaskMinLevelSetting { get { return manager.Source.TriggerSettings.FrequencyMaskMinLevelSetting; } }
      #endregion
      #region IFastFrameSettings Interface

      public IBooleanSetting Enable { get { return fastFrameEnable; } }

      public IReadOnlyBooleanSetting Available
      {
         get
         {
            // Returns null instead of throwing when the manager has no fast-frame object, so
            // callers must check the result.
            if (manager.FastFrame != null)
               return manager.FastFrame.Available;
            else
               return null;
         }
      }
      public INumericSetting RequestedFastFrames { get { return fastFrameRequestedFrames; } }
      public IReadOnlyNumericSetting ActualFastFrames
      {
         get
         {
            // Same null fallback as Available when fast frames are not supported.
            if (manager.FastFrame != null)
               return manager.FastFrame.ActualFastFrames;
            else
               return null;
         }
      }
      public INumericSetting FastFrameInterval { get { return fastFrameInterval; } }
      #endregion

      public RFInputSourceProxy(RFInputSourceProxyManager manager, IRSASystem system)
         : base(system)
      {
         // The manager must be stored before CreateCells runs, because each cell reads its initial
         // value from manager.Source or manager.FastFrame.
         this.manager = manager;
         this.CreateCells();
      }

      #region IDisposable Members
      public void Dispose()
      {
         // m_disposed turns any second Dispose call into a no-op, so the cells and helper are
         // released only once.
         if (!m_disposed)
         {
            m_disposed = true;
            if (cellCollection != null)
               cellCollection.Dispose();
            if (m_notifyHelper != null)
               m_notifyHelper.Dispose();
         }
      }
      #endregion

      #region Private Methods, Variables, Constructor
      private EventHandler m_MaxAcquisitionLengthChanged;
      private EventHandler m_TriggerPositionChanged;
      private CompositeCell cellCollection;
      private BooleanCell cellMultiAcquisitions;
      private Zalrotor.RF.RSA.Server.EnumCell<DitherControl> ditherControlCell;
      private IRFInputSourceSignalPath signalPathObject;
      private BooleanCell cellTriggerFreeRunMode;
      private BooleanCell fastFrameEnable;
      private NumericCell fastFrameRequestedFrames;
      private NumericCell fastFrameInterval;
      private RFInputSourceProxyManager manager;
      private bool m_disposed;
      /// <summary>
      /// Created with the object, before CreateCells registers RangeChanged handlers through it.
      /// </summary>
      private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
      /// <summary>
      /// Shared by the activate/deactivate calls and the RangeChanged handlers, and touched only
      /// through Interlocked. Its only values are Enabled (1) and Disabled (0). It starts Enabled,
      /// so range updates flow before any activation.
      /// </summary>
      private int m_notifiesEnabled = Enabled;
      private const int Enabled = 1;
      private const int Disabled = 0;

      private void CreateCells()
      {
         // Every cell is created inside one ISDB transaction. The finally block disposes the
         // transaction even if creating a cell throws.
         InstrumentStateDatabase isdb = system.ISDB as InstrumentStateDatabase;
         ITransaction t = isdb.BeginTransaction();
         try
         {
            // The collection must exist first, because CreateCell and each block below add their
            // cells to it as children.
            this.cellCollection = new CompositeCell(isdb, "RFProxy");

            //Center frequency
            this.cellCenterFrequency = this.CreateCell(isdb, manager.Source.CenterFrequency, "cfRFP",
               new Cell.CellUpdateFunction(this.CenterFrequencyUpdateFunction),
               new EventHandler(this.cellCenterFrequency_RangeChanged));

            //Next center frequency hint
            this.cellNextCenterFrequencyHint = this.CreateCell(isdb, manager.Source.NextCenterFrequencyHint, "ncfhRFP",
               new Cell.CellUpdateFunction(this.NextCenterFrequencyHintUpdateFunction),
               new EventHandler(this.cellNextCenterFrequencyHint_RangeChanged));
            // Disable NextCenterFrequencyHint cell to prevent changes until we know how to set it correctly.
            this.cellNextCenterFrequencyHint.Touchable = false;

            //Span
            this.cellSpan = this.CreateCell(isdb, manager.Source.Span, "spanRFP",
               new Cell.CellUpdateFunction(this.SpanUpdateFunction),
               new EventHandler(this.cellSpan_RangeChanged));

            //Multiple acquisitions
            this.cellMultiAcquisitions = new BooleanCell(isdb, "macqRFP", false, false);
            // Same wiring as CreateCell: an update function, a dependency on the cell itself, then
            // membership in the collection.
            this.cellMultiAcquisitions.UpdateFunction = new Cell.CellUpdateFunction(this.MultiAcqUpdate);
            this.cellMultiAcquisitions.MakeDependentOn(this.cellMultiAcquisitions);
            this.cellCollection.AddChild(this.cellMultiAcquisitions);

            this.cellTriggerFreeRunMode = new BooleanCell(isdb, "freeRunRFP", false, false);
            this.cellTriggerFreeRunMode.UpdateFunction = new Cell.CellUpdateFunction(this.FreeRunModeUpdate);
            this.cellTriggerFreeRunMode.MakeDependentOn(this.cellTriggerFreeRunMode);
            this.cellCollection.AddChild(this.cellTriggerFreeRunMode);
            // The link cell connects the proxy's free-run cell to the source's FreeRunModeSetting
            // and is added to the collection like the other cells.
            BooleanLinkCell link = new BooleanLinkCell(isdb, "freeRunLink", this.cellTriggerFreeRunMode, manager.Source.TriggerSettings.FreeRunModeSetting);
            this.cellCollection.AddChild(link);

            //DitherControl
            this.ditherControlCell = new Zalrotor.RF.RSA.Server.EnumCell<DitherControl>(isdb, "DitherControl", Zalrotor.RF.Lancer.Sources.DitherControl.DoNotCare, Zalrotor.RF.Lancer.Sources.DitherControl.DoNotCare);
            // The dither cell starts as DoNotCare (both values passed to the constructor) and uses
            // the same self-dependent wiring.
            this.ditherControlCell.UpdateFunction = new Cell.CellUpdateFunction(this.DitherControlUpdate);
            this.ditherControlCell.MakeDependentOn(this.ditherControlCell);
            this.cellCollection.AddChild(this.ditherControlCell);

            this.fastFrameEnable = new BooleanCell(isdb, "ffEnableRFP", false, false);
            // All three fast-frame cells are marked AlwaysChanged. This is the same flag that
            // SpanValid sets on the span cell whenever the span is not valid.
            this.fastFrameEnable.AlwaysChanged = true;
            this.fastFrameEnable.UpdateFunction = new Cell.CellUpdateFunction(this.FastFrameEnableUpdate);
            this.fastFrameEnable.MakeDependentOn(this.fastFrameEnable);
            this.cellCollection.AddChild(this.fastFrameEnable);

            INumericSetting setting = null;
            // Without a fast-frame object the setting stays null. CreateCell then starts the cell
            // at 0 and registers no RangeChanged handler.
            if (manager.FastFrame != null)
            {
               setting = manager.FastFrame.RequestedFastFrames;
            }
            this.fastFrameRequestedFrames = this.CreateCell(isdb, setting, "ffReqFramesRFP",
               new Cell.CellUpdateFunction(this.FastFrameRequestedFramesUpdate),
               new EventHandler(this.fastFrameRequestedFramesRangeChanged));
            this.fastFrameRequestedFrames.AlwaysChanged = true;

            // Same null fallback for the interval setting when the manager has no fast-frame
            // object.
            INumericSetting setting2 = null;
            if (manager.FastFrame != null)
            {
               setting2 = manager.FastFrame.FastFrameInterval;
            }
            this.fastFrameInterval = this.CreateCell(isdb, setting2, "ffIntervalRFP",
               new Cell.CellUpdateFunction(this.FastFrameIntervalUpdate),
               null);
            this.fastFrameInterval.AlwaysChanged = true;

            //Initialize the notification helper
            this.m_notifyHelper.Initialize();
         }
         finally
         {
            if (t != null)
               t.Dispose();
         }
      }

      /// <summary>
      /// Each update function maps its cell to one RequestedChange value and defers to
      /// RequestChange, which drops changes that were not caused by a Set.
      /// </summary>
      private void CenterFrequencyUpdateFunction(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.CenterFrequency);
      }

      private void NextCenterFrequencyHintUpdateFunction(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.NextCenterFrequencyHint);
      }

      private void SpanUpdateFunction(Cell cell)
      {
         // Setting SpanValid to true also clears AlwaysChanged on the span cell, through the
         // base-class setter, before the span request is queued.
         this.SpanValid = true;
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.Span);
      }

      private void MultiAcqUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.MultipleAcquisitions);
      }

      private void DitherControlUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.DitherControl);
      }

      private void SignalPathObjectUpdate()
      {
         // Calls the manager directly, bypassing RequestChange's measurement and Set-reason
         // checks.
         this.manager.RequestChange(RFInputSourceProxyManager.RequestedChange.SignalPathObject, this);
      }

      private void FreeRunModeUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.TriggerFreeRun);
      }

      private void FastFrameEnableUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.FastFrameEnable);
      }

      private void FastFrameRequestedFramesUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.FastFrameRequestedFrames);
      }

      private void FastFrameIntervalUpdate(Cell cell)
      {
         this.RequestChange(cell, RFInputSourceProxyManager.RequestedChange.FastFrameInterval);
      }

      // These event handlers respond to the RangeChanged events of config settings,
      // and update the operating settings so the host application can respond to the
      // range changes.
      private void cellCenterFrequency_RangeChanged
         (
         Object sender,
         System.EventArgs e
         )
      {
         // A compare-exchange that never writes is an atomic read of the enabled flag.
         if (Interlocked.CompareExchange(ref m_notifiesEnabled, 0, 0) == Enabled)
            setNumericRange(sender, this.cellCenterFrequency, UnitsType.Hz);
      }
      private void cellNextCenterFrequencyHint_RangeChanged
         (
         Object sender,
         System.EventArgs e
         )
      {
         // The same write-free CompareExchange read of the flag as the center-frequency handler.
         if (Interlocked.CompareExchange(ref m_notifiesEnabled, 0, 0) == Enabled)
            setNumericRange(sender, this.cellNextCenterFrequencyHint, UnitsType.Hz);
      }
      private void cellSpan_RangeChanged
         (
         Object sender,
         System.EventArgs e
         )
      {
         if (Interlocked.CompareExchange(ref m_notifiesEnabled, 0, 0) == Enabled)
            setNumericRange(sender, this.cellSpan, UnitsType.Hz);
      }
      private void fastFrameRequestedFramesRangeChanged
         (
         Object sender,
         System.EventArgs e
         )
      {
         if (Interlocked.CompareExchange(ref m_notifiesEnabled, 0, 0) == Enabled)
         {
            // A frame count has no unit, so the range is copied with UnitsType.None.
            this.setNumericRange(sender, fastFrameRequestedFrames, UnitsType.None);
         }
      }

      private void fastFrameIntervalRangeChanged
         (
         Object sender,
         System.EventArgs e
         )
      {
         if (Interlocked.CompareExchange(ref m_notifiesEnabled, 0, 0) == Enabled)
         {
            // An interval is a time, so its range is copied in seconds.
            this.setNumericRange(sender, fastFrameInterval, UnitsType.s);
         }
      }

      private void setNumericRange
         (
         Object sender,
         Zalrotor.RF.RSA.Server.NumericCell cell,
         UnitsType units
         )
      {
         // sender is the source setting whose range changed. Its minimum and maximum are copied
         // unchanged onto the proxy cell with the given units. For example, a source span range of
         // 0 to 100 gives the span cell a range of 0 to 100 Hz.
         INumericSetting setting = sender as INumericSetting;
         double min, max;
         setting.GetRange(out min, out max);
         cell.SetRange(min, max, units);
      }

      private void RequestChange(Cell cell, RFInputSourceProxyManager.RequestedChange what)
      {
         // Forwards only when a measurement is attached and the ISDB reports that this cell's
         // change included the Set reason. Before Measurement is assigned, or for changes with
         // other reasons, nothing is requested.
         if (this.Measurement != null && cell.ISDB.CellChangeReasonIncludes(cell, ChangeReason.Set))
         {
            this.manager.RequestChange(what, this);
         }
      }

      private NumericCell CreateCell
         (
         InstrumentStateDatabase isdb,
         INumericSetting setting,
         string name,
         Cell.CellUpdateFunction update,
         EventHandler handler
         )
      {
         // Both initial values of the cell come from the setting's current value, cast from double
         // to decimal. The value is 0 when the setting is null. For example, a source value of
         // 1500 starts the cell at 1500.
         double currentLevel = 0.0;
         if (setting != null)
         {
            currentLevel = setting.Value;
         }
         NumericCell cell = new NumericCell(isdb, name,
            (decimal)currentLevel, (decimal)currentLevel);
         // The self-dependency is added only together with an update function, so a cell created
         // without one never triggers a request.
         if (update != null)
         {
            cell.UpdateFunction = update;
            cell.MakeDependentOn(cell);
         }
         this.cellCollection.AddChild(cell);
         // A RangeChanged subscription needs both a handler and a source setting. The trailing
         // true is passed to the helper unchanged.
         if (handler != null && setting != null)
         {
            this.m_notifyHelper.Add(setting, "RangeChanged", handler, true);
         }
         return cell;
      }
      #endregion

   }
}
