/*
 * An MDI container window that shows one child view per measurement view of an analysis chain,
 * keeps those children in step with the chain's events, and tiles them. Assigning AnalysisChainID,
 * or loading the form with one already set, subscribes to the chain and, once the chain is
 * available, InitializeAnalysis registers as a client, creates the views and arranges them. Later
 * add and remove events then create or close single views. Activating the window makes its chain
 * the active analysis and routes front-panel messages here as keystrokes. Activating a child
 * requests that child as the chain's primary measurement view, and a primary-view change activates
 * the matching child. Closing runs through CloseRSAWindow, which calls the closer delegate and
 * waits in a modal notice that MyClose or OnClosing ends.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;


namespace Zalrotor.RF.RSA.HI

{
	
	/// <summary>
	/// Subclasses extend it through the virtual hooks ViewAdded, ViewClosed,
	/// ShowActiveMeasurementSettings, ReflectActiveStateOfAnalysis, InitializeAnalysis and
	/// SetFullScreenMode, most of which are empty or minimal here.
	/// </summary>
	public class RSAWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
		/// <summary>
		/// Identifier of the chain shown; null means no chain, and most handlers check it before
		/// asking the system for the chain.
		/// </summary>
		protected Zalrotor.RF.RSA.Shared.Identifier idChain;
		/// <summary>
		/// Set by InitializeAnalysis once views are being created and cleared on every
		/// AnalysisChainID assignment; it stops a second initialization and makes view add and
		/// remove events be ignored before initialization.
		/// </summary>
		private bool connected;
        /// <summary>
        /// True only while SetFullScreenMode runs, so the resize and move events it causes do not
        /// overwrite normalBounds with full-screen bounds.
        /// </summary>
        private bool settingFullScreen;
		/// <summary>
		/// Last bounds seen while the window state was Normal; leaving full-screen mode restores
		/// them.
		/// </summary>
		private Rectangle normalBounds;
		/// <summary>
		/// Its MessageDispatcher is pointed at Dispatch here and again on every activation, so the
		/// most recently activated window gets the panel's messages.
		/// </summary>
		protected FrontPanelDriver fp;
		protected ILancerSystem system;
		/// <summary>
		/// Child last seen as active; TrackActiveView compares the current active child against it.
		/// </summary>
		protected RSAView activeView;
		/// <summary>
		/// TileVertical tiles by columns; any other value tiles by rows.
		/// </summary>
		protected MdiLayout layout = MdiLayout.TileVertical;
		/// <summary>
		/// Views created by InitializeMeasurementView, in creation order, which is the order tiling
		/// places them in; view_Closed removes entries.
		/// </summary>
		private ArrayList mdiList = new ArrayList();
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// <summary>
		/// Modal notice shown by CloseRSAWindow between calling the closer and closing the window.
		/// </summary>
		ClosingRSAWindowForm closingRSAWindowForm = new ClosingRSAWindowForm();

		/// <summary>
		/// Reading Handle forces the window handle to be created, which Invoke and BeginInvoke need
		/// before the form is first shown.
		/// </summary>
		public RSAWindow()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Make sure we have a handle.
			_ = Handle;
		}

		public RSAWindow(ILancerSystem system, FrontPanelDriver fp, CloseWindowDelegate closer) : this()
		{

			this.system = system;
			this.closer = closer;
			this.fp = fp;
			// Messages from the panel reach this window even before it is first activated.
			fp.MessageDispatcher = new MessageDispatchDelegate(Dispatch);
			connected = false;

			// Hook up isdb event notifications

			helper.Add(system.AnalysisChains, "ActiveAnalysisChanged", new EventHandler(AnalysisChains_ActiveAnalysisChanged), false);
		}
		/// <summary>
		/// The notification helper drops the ActiveAnalysisChanged subscription made in the
		/// constructor.
		/// </summary>
		protected override void Dispose(bool disposing)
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

		/// <summary>
		/// Runs MyClose on the form's thread; an ObjectDisposedException from Invoke on an already
		/// disposed form is swallowed, so a late close request does nothing.
		/// </summary>
		public void InvokeClose()
		{
			try
			{
				Invoke(new MethodInvoker(MyClose));
			}
			catch (ObjectDisposedException) { }
		}

		public void MyClose()
		{
			// A form that the notice's ShowDialog has disabled is not closed under Mono, so an open
			// notice is closed here and CloseRSAWindow closes the window once ShowDialog returns.
			if (closingRSAWindowForm.Modal)
				closingRSAWindowForm.Close();
			else
				Close();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			// 
			// RSAWindow
			// 
			this.SuspendLayout();
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 546);
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.Name = "RSAWindow";
			this.Text = "RSAWindow";
			this.ResumeLayout(false);
			
			this.Icon = ApplicationInformation.Info.AppIcon;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// The setter closes every child window, unsubscribes from the old chain and requests its
		/// removal, stores the new id and clears connected before any new subscription.
		/// </summary>
		public virtual Identifier AnalysisChainID
		{
			get
			{
				return idChain;
			}
			set
			{
                foreach (Form childForm in MdiChildren)
                {
                    childForm.Close();
                }
				
				// Unsubscribe the old chain.

				if (idChain != null)
				{
                    // Invoke runs the unsubscribe on the form's thread with the old chain, looked
                    // up before its removal is requested.
                    this.Invoke(new AnalysisEventsSubscriptionDelegate(UnsubscribeFromAnalysisEvents), new Object[] { system.AnalysisChains.GetAnalysisChain(idChain) });
					system.AnalysisChains.RequestRemoveAnalysisChain(idChain);
				}

				idChain = value;

				connected = false;

				// A hidden form leaves subscription and initialization to OnLoad.
				if (idChain != null && this.Visible)
				{
                    IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(idChain);

                    this.Invoke(new AnalysisEventsSubscriptionDelegate(SubscribeToAnalysisEvents), new Object[] { chain });

                    if ((chain != null) && (chain.IsAvailable))
					{
						this.Invoke(new InitializeAnalysisDelegate(InitializeAnalysis)); 
					} 
				}
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Covers a chain assigned before the form is first shown, when the setter skipped
		/// subscribing.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (idChain != null)
			{
				IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(idChain);
				
				SubscribeToAnalysisEvents(chain);
				
				if ((chain != null) && (chain.IsAvailable))
				{
					InitializeAnalysis();
				}
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// Detaches from the current chain's events so none arrive while the window is going away.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			IAnalysisChainParameter chain = null;
			if (idChain != null)
			{
				chain = system.AnalysisChains.GetAnalysisChain(idChain);
			}

			if (chain != null)
			{
				UnsubscribeFromAnalysisEvents(chain);
			}

            // The closing notice is closed here too. A ShowDialog still open from CloseRSAWindow
            // has already been ended by MyClose, before CloseRSAWindow closed the window.
            closingRSAWindowForm.Close();

			base.OnClosing(e);
		}

        /// <summary>
        /// Blocks in ShowDialog until the notice is closed, by MyClose when the chain is done or by
        /// OnClosing.
        /// </summary>
        protected virtual void ShowClosingNotification()
        {
            closingRSAWindowForm.ShowDialog();
        }

		public void AnalysisChains_ActiveAnalysisChanged(object sender, EventArgs e)
		{
			ReflectActiveStateOfAnalysis();
		}

		/// <summary>
		/// Brings this window forward only when its own chain is the system's active analysis.
		/// </summary>
		protected virtual void ReflectActiveStateOfAnalysis()
		{
			if (system.AnalysisChains.ActiveAnalysis == idChain)
			{
				Activate();
			}
		}

		/// <summary>
		/// The three chain properties are read inside one ISDB transaction so they describe a
		/// single state; a removed chain is unsubscribed, and an available chain matching this
		/// window is initialized.
		/// </summary>
		private void chain_IsAvailableChanged(object sender, EventArgs e)
		{
			IAnalysisChainParameter chain = sender as IAnalysisChainParameter;

            bool isRemoved;
            bool isAvailable;
            Identifier analysisIdentifier;
            using (system.ISDB.BeginTransaction())
            {
                isRemoved = chain.IsRemoved;
                isAvailable = chain.IsAvailable;
                analysisIdentifier = chain.AnalysisIdentifier;
            }

            if (isRemoved)
            {
                UnsubscribeFromAnalysisEvents(chain);
                return;
            }

			if (isAvailable && analysisIdentifier == this.idChain)
			{
				InitializeAnalysis();
			}
		}

		private delegate void InitializeAnalysisDelegate();

		/// <summary>
		/// Returns early when already connected or when the chain or its analysis instance is not
		/// found; any exception is reported through Error.Fire and not rethrown.
		/// </summary>
		protected virtual void InitializeAnalysis()
		{
			if (connected)
			{
				return;
			}

			try
			{
				IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(this.idChain);

				if (chain == null)
				{
					return;
				}

				IAnalysis analysis = system.Analyses.GetAnalysisInstance(this.idChain);
								
				if (analysis == null)
				{
					return;
				}

                // Register us as a client of this analysis chain so that the server knows if we are running, 
                // or even just still in existence.  Server will set NeedsToRun false when it is possible to
                // stop if no one needs to run.
                chain.RegisterClient();
			
				Text = analysis.Info.DisplayName;

				// Set before the views are created, so add and remove events arriving from here on
				// are handled.
				connected = true;

				// Each string is split by MeasurementViewParser into a measurement identifier and
				// a view identifier.
				string[] measurementViews = chain.MeasurementViews;
				
				// Create the measurement views.
				foreach (string str in measurementViews)
				{
					InitializeMeasurementView(str);
				}
				
				// Arrange the various measurement view windows
				ArrangeViews();

				ReflectActiveStateOfAnalysis();

				// Deferred with BeginInvoke so the settings are shown after the current handling
				// ends, with all views in place.
				BeginInvoke(new ShowActiveMeasurementSettingsDelegate(ShowActiveMeasurementSettings));
			}
			catch (Exception ex)
			{
				new Error(ex).Fire(null);
			}
		}

        private delegate void AnalysisEventsSubscriptionDelegate(IAnalysisChainParameter p);

        /// <summary>
        /// A null chain is ignored; the four handlers here must match the four removed in
        /// UnsubscribeFromAnalysisEvents.
        /// </summary>
        private void SubscribeToAnalysisEvents(IAnalysisChainParameter chain)
        {
            if (chain != null)
            {
                chain.IsAvailableChanged += new EventHandler(chain_IsAvailableChanged);
                chain.MeasurementViewAdded += new EventHandler(chain_MeasurementViewsAdded);
                chain.MeasurementViewRemoved += new EventHandler(chain_MeasurementViewsRemoved);
                chain.PrimaryMeasurementViewChanged += new EventHandler(chain_PrimaryMeasurementViewChanged);
            }
        }

        private void UnsubscribeFromAnalysisEvents(IAnalysisChainParameter chain)
        {
            if (chain != null)
            {
                chain.IsAvailableChanged -= new EventHandler(chain_IsAvailableChanged);
                chain.MeasurementViewAdded -= new EventHandler(chain_MeasurementViewsAdded);
                chain.MeasurementViewRemoved -= new EventHandler(chain_MeasurementViewsRemoved);
                chain.PrimaryMeasurementViewChanged -= new EventHandler(chain_PrimaryMeasurementViewChanged);
            }
        }

		/// <summary>
		/// Acts only on events from this window's chain carrying MeasurementsNotifyArgs after
		/// initialization; it creates the view, reports it back with MeasurementViewAddedByClient
		/// and rearranges asynchronously.
		/// </summary>
		private void chain_MeasurementViewsAdded(object sender, EventArgs e)
		{
			// Check for valid arguments
			IAnalysisChainParameter chain = sender as IAnalysisChainParameter;
			if (chain == null || chain.AnalysisIdentifier != this.idChain)
			{
				return;
			}
			
			// All interested parties receive this event. Make sure this one is for us.
			ClientNotifyArgs cna = e as ClientNotifyArgs;
			if (cna == null)
			{
				return;
			}

			// Check for the correct argument type.
			MeasurementsNotifyArgs mna = cna.Argument as MeasurementsNotifyArgs;
			if (mna == null)
			{
				return;
			}

			// If this analysis is not fully initialized yet, then just return.
			if (!connected)
			{
				return;
			}
			
			// The measurement view is valid, so add it to our view.
			InitializeMeasurementView(mna.MeasurementViewIdentifier);
			chain.MeasurementViewAddedByClient(mna.MeasurementViewIdentifier, mna.MeasurementID);

			// Arrange the various measurement view windows
			BeginInvoke(new ArrangeViewsDelegate(ArrangeViews));
		}

		/// <summary>
		/// Same filtering as the add handler; it closes the matching view, reports the removal and
		/// then only retiles, leaving window states as they are.
		/// </summary>
		private void chain_MeasurementViewsRemoved(object sender, EventArgs e)
		{
			// Check for valid arguments
			IAnalysisChainParameter chain = sender as IAnalysisChainParameter;
			if (chain == null || chain.AnalysisIdentifier != this.idChain)
			{
				return;
			}
			
			// All interested parties receive this event. Make sure this one is for us.
			ClientNotifyArgs cna = e as ClientNotifyArgs;
			if (cna == null)
			{
				return;
			}

			// Check for the correct argument type.
			MeasurementsNotifyArgs mna = cna.Argument as MeasurementsNotifyArgs;
			if (mna == null)
			{
				return;
			}

			// If this analysis is not fully initialized yet, then just return.
			if (!connected)
			{
				return;
			}
			
			// The measurement view is removed, so act accordingly.
			RemoveMeasurementView(mna.MeasurementViewIdentifier);
			chain.MeasurementViewRemovedByClient(mna.MeasurementViewIdentifier, mna.MeasurementID);

			// Arrange the various measurement view windows
			BeginInvoke(new ResizeViewsDelegate(ResizeViews));
		}

		/// <summary>
		/// Collects the measurement view strings of the RSAView children in MdiChildren order,
		/// skipping any other child form.
		/// </summary>
		private StringCollection GetMeasurementViews()
		{
			StringCollection msCol = new StringCollection();

			foreach(Form frm in MdiChildren)
			{
				RSAView msView = frm as RSAView;
				if (msView != null)
				{
					msCol.Add(msView.MeasurementView);
				}
			}

			return msCol;
		}

		/// <summary>
		/// If mdiList already holds a view with the same measurement identifier, no view is
		/// created; when the analysis has more than one measurement of that type, for example two
		/// of the same identifier, an InvalidOperationException is thrown instead.
		/// </summary>
		private void InitializeMeasurementView(string measurementView)
		{
			// Check for an existing view instance.
			string measurementID = MeasurementViewParser.MeasurementIdentifier(measurementView);
			foreach (RSAView view in mdiList)
			{
				if (measurementID == view.MeasurementInformation.MeasurementIdentifier)
				{
					IAnalysisInternal analysisInfo = system.Analyses.GetAnalysisInstance(this.idChain) as IAnalysisInternal;
					int count = 0;
					foreach(IMeasurement m in analysisInfo.Measurements)
					{
						if (m.Type.MeasurementIdentifier == measurementID)
						{
							count ++;
						}
					}
					if (count > 1)
					{
						throw new InvalidOperationException("Duplicate measurement found: " + measurementID);
					}

					// Not one of our views, or one that is already there.
					return;
				}
			}

			// A null result from CreateMeasurementView leaves mdiList and the children unchanged.
			RSAView mdiChild = system.Analyses.CreateMeasurementView(this.idChain,
				MeasurementViewParser.MeasurementIdentifier(measurementView),
				MeasurementViewParser.ViewIdentifier(measurementView));

			if (mdiChild == null)
			{
				// Not one of our views, or one that is already there.
				return;
			}

			mdiList.Add(mdiChild);

			if (mdiChild != null)
			{
				mdiChild.MdiParent = this;
				mdiChild.Icon = this.Icon;

				// MdiChildren already counts the new child here; when others exist it starts at
				// the origin with zero size until the next tiling sizes it.
				if (MdiChildren.Length > 1)
				{
					mdiChild.StartPosition = FormStartPosition.Manual;
					mdiChild.Location = new System.Drawing.Point(0,0);
					mdiChild.ClientSize = new System.Drawing.Size(0,0);
				}

				// On a hidden window, OnVisibleChanged shows the children later.
				if (this.Visible)
				{
					mdiChild.Show();
				}

				// Activated and GotFocus both lead to TrackActiveView, which raises the child
				// activation at most once per change.
				mdiChild.Closed += new EventHandler(view_Closed);
				mdiChild.Activated += new EventHandler(view_Activated);
				mdiChild.GotFocus += new EventHandler(view_Activated);
				ViewAdded(mdiChild);
			}
		}


		protected virtual void ViewAdded(RSAView view)
		{
		}
		
		/// <summary>
		/// On becoming visible, stops the splash screen and shows every child; then activates
		/// itself if its chain is the active analysis.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			if (this.Visible)
			{
				// Hide the splash screen.
				SplashScreen.Stop();

				foreach (Form frm in MdiChildren)
				{
					frm.Visible = true;
				}
			}

			if (((system != null) && (this.idChain != null)))
			{
				if(system.AnalysisChains.ActiveAnalysis == this.idChain)
				{
					this.Activate();
				}
			}
		}

		/// <summary>
		/// Closes only the first child whose measurement view string matches; view_Closed then
		/// updates mdiList.
		/// </summary>
		private void RemoveMeasurementView(string mv)
		{
			Form[] children = (Form[])MdiChildren.Clone();
			foreach (Form frm in children)
			{
				RSAView rsaView = frm as RSAView;
				if (rsaView != null)
				{
					if (mv == rsaView.MeasurementView)
					{
						rsaView.Close();
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Deferred so the rearrangement runs after the closing child is gone.
		/// </summary>
		protected virtual void ViewClosed(RSAView view)
		{
			BeginInvoke(new ArrangeViewsDelegate(ArrangeViews));
		}

		/// <summary>
		/// Returns null when there is no analysis instance or its parameters are not
		/// ILancerAnalysisParameters.
		/// </summary>
		public ILancerAnalysisParameters GetAnalysisParameters()
		{
			ILancerAnalysisParameters analysisParams = null;

			IAnalysis analysis =  system.Analyses.GetAnalysisInstance(this.idChain);
			if (analysis != null)
			{
				analysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
			}

			return analysisParams;
		}

		/// <summary>
		/// Takes over the front-panel messages and makes this chain the system's active analysis.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			fp.MessageDispatcher = new MessageDispatchDelegate(Dispatch);
            if (idChain != null)
			{
                system.AnalysisChains.SetActiveAnalysis(idChain);
			}
			base.OnActivated(e);
		}

		private delegate void ShowActiveMeasurementSettingsDelegate();

		/// <summary>
		/// The system close command, from the title bar button or Alt+F4, goes through
		/// CloseRSAWindow instead of the default close. WM_ACTIVATE with WA_ACTIVE (1) is swallowed
		/// before the base handler, while click activation (2) still passes.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_SYSCOMMAND = (int)0x112;
			const int WM_ACTIVATE = (int)0x0006;
			const long SC_CLOSE = 0xF060;

			if ((m.Msg == WM_SYSCOMMAND) && (m.WParam == (System.IntPtr)SC_CLOSE))
			{
				this.CloseRSAWindow();
				return;
			}

			if ((m.Msg == WM_ACTIVATE) && ((int)(System.IntPtr)m.WParam == 1))
			{
				return;
			}
			
			base.WndProc(ref m);
		}

		public delegate void CloseWindowDelegate(Identifier idChain);
		CloseWindowDelegate closer = null;

		/// <summary>
		/// With a closer and a chain, the closer is told first, then ShowClosingNotification blocks
		/// until the notice is closed, and only then is the window closed; otherwise it closes at
		/// once.
		/// </summary>
		public void CloseRSAWindow()
		{
			if(closer != null && idChain != null)
			{
				closer(idChain);
                ShowClosingNotification();
                this.Close();
			}
			else
			{
				this.Close();
			}
		}

		/// <summary>
		/// Marshals the message to the form's thread, where DispatchInternal hands it to
		/// SendKeys.Send as keystrokes for the active window.
		/// </summary>
		private void Dispatch(string message)
		{
			this.Invoke(new MessageDispatchDelegate(DispatchInternal), new Object[] { message });
		}

		private void DispatchInternal(string message)
		{
			SendKeys.Send(message);
		}

		/// <summary>
		/// Ctrl+E presets the system; the key is marked handled, but base handling still runs.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.E) && (e.Control))
			{
				e.Handled = true;
				Preset();
			}
			
			base.OnKeyDown(e);
		}

		protected void Preset()
		{
			this.Focus();
			this.system.Preset();
		}

		private delegate void ArrangeViewsDelegate();
		/// <summary>
		/// A single child is maximized; with more, the children are tiled and set to Normal state,
		/// since a maximized child would cover the tiles.
		/// </summary>
		private void ArrangeViews()
		{
			if (MdiChildren.Length == 1)
			{
				Form frm = MdiChildren[0];
				if (frm.WindowState != FormWindowState.Maximized)
				{
					frm.WindowState = FormWindowState.Maximized;
				}
			}
			else
			{
				TileWindows(true, false);
			}
		}

		private delegate void ResizeViewsDelegate();
		/// <summary>
		/// Retiles without touching window states; OnResize calls it on every resize.
		/// </summary>
		protected void ResizeViews()
		{
			TileWindows(false, false);
		}

		/// <summary>
		/// Unhooks Closed, drops the view from mdiList, queues TrackActiveView to catch the change
		/// of active child, then calls ViewClosed.
		/// </summary>
		private void view_Closed(object sender, EventArgs e)
		{
			RSAView view = sender as RSAView;
			if (view != null)
			{
				view.Closed -= new EventHandler(view_Closed);
				mdiList.Remove(view);
			}
			BeginInvoke(new MethodInvoker(TrackActiveView));
			this.ViewClosed(view);
		}

		// Under Mono's MDI a child that the user activates is activated or gets the focus, but the
		// parent raises no MdiChildActivate (nor the child Activated again without a Deactivate, which
		// does not always come), nor does it as the last child closes. Checked after the event has run
		// where it is raised, the view is tracked once.
		private void view_Activated(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(TrackActiveView));
		}

		/// <summary>
		/// Raising OnMdiChildActivate only when the active child differs from activeView turns
		/// repeated Activated and GotFocus events into one.
		/// </summary>
		private void TrackActiveView()
		{
			if (this.ActiveMdiChild != activeView)
			{
				OnMdiChildActivate(EventArgs.Empty);
			}
		}

		/// <summary>
		/// With arrange set, the active child is moved to the end of mdiList; tiling fills cells
		/// from the last one back, so it lands at the top left.
		/// </summary>
		protected void TileWindows(bool normalize, bool arrange)
		{
			if (arrange && this.ActiveMdiChild != null)
			{
				this.mdiList.Remove(this.ActiveMdiChild);
				this.mdiList.Add(this.ActiveMdiChild);
			}

			Form[] forms = (Form[])this.mdiList.ToArray(typeof(Form));
			int n = forms.Length;
			if (n == 0)
			{
				return;
			}

			// Get the number of rows and columns.
			int columns = (int) Math.Floor(Math.Sqrt(n));
			int rows = (int) Math.Floor((double)n / columns);

			if (n == 3)
			{
				rows = 2;
			}

			// The remainder are added to some rows & columns.
			int extra = n - (rows * columns);
			
			// Find the client rectangle.
			Rectangle client = Rectangle.Empty;
			foreach(Control chld in Controls)
			{
				if (chld is MdiClient)
				{
					Rectangle r = chld.Bounds;
					
					// The MdiClient area, shrunk by 4 pixels each way, is the tiling area; without
					// an MdiClient it stays empty and every tile gets zero size.
					client = new Rectangle(
						new System.Drawing.Point(0, 0),
						new System.Drawing.Size(r.Width-4, r.Height-4));
					break;
				}
			}

			// Tile the windows using the above rectangle.
			if (layout == MdiLayout.TileVertical)
			{
				// Rows and columns are passed swapped here, so for n = 3 TileByColumns gets two
				// columns of one row, and the extra row goes to the right column: one tile on the
				// left, two stacked on the right.
				TileByColumns(rows, columns, extra, forms, client);
			} 
			else 
			{
				TileByRows(rows, columns, extra, forms, client);
			}

			if (normalize)
			{
				foreach(Form frm in this.MdiChildren)
				{
					frm.WindowState = FormWindowState.Normal;
				}
			}
		}

		/// <summary>
		/// Fills from the bottom row and right column backwards, taking forms in mdiList order; the
		/// last extra rows get one more column. Remainder pixels go to row 0 and column 0: a height
		/// of 301 in 2 rows gives row 1 y = 151, height 150, and row 0 y = 0, height 151.
		/// </summary>
		private void TileByRows(int rows, int columns, int extra, Form[] forms, Rectangle r)
		{
			IEnumerator e = forms.GetEnumerator();
			for(int row = rows-1; row >= 0; row--)
			{
				int height = r.Height / rows;
				int y = row * height;
				int extraHeight = r.Height - (height * rows);
				if (row == 0)
				{
					height += extraHeight;
				} 
				else 
				{
					y += extraHeight;
				}

				int thisCols = columns + ((row < rows - extra) ? 0 : 1);
				for(int col = thisCols-1; col >= 0; col--)
				{
					int width = r.Width / thisCols;
					int x = col * width;
					int extraWidth = r.Width - (width * thisCols);
					if (col == 0)
					{
						width += extraWidth;
					} 
					else 
					{
						x += extraWidth;
					}

					e.MoveNext();
					Form frm = (Form)e.Current;
					if (frm != null)
					{
						frm.Size = new Size(width, height); 
						frm.Location = new Point(x, y);
					}
				}
			}
		}

		/// <summary>
		/// Mirror of TileByRows: fills from the right column backwards, the last extra columns get
		/// one more row, and remainder pixels go to column 0 and row 0.
		/// </summary>
		private void TileByColumns(int columns, int rows, int extra, Form[] forms, Rectangle r)
		{
			IEnumerator e = forms.GetEnumerator();
			for(int col = columns-1; col >= 0; col--)
			{
				int width = r.Width / columns;
				int x = col * width;
				int extraWidth = r.Width - (width * columns);
				if (col == 0)
				{
					width += extraWidth;
				} 
				else 
				{
					x += extraWidth;
				}

				int thisRows = rows + ((col < columns - extra) ? 0 : 1);
				for(int row = thisRows-1; row >= 0; row--)
				{
					int height = r.Height / thisRows;
					int y = row * height;
					int extraHeight = r.Height - (height * thisRows);
					if (row == 0)
					{
						height += extraHeight;
					} 
					else 
					{
						y += extraHeight;
					}

					e.MoveNext();
					Form frm = (Form)e.Current;
					if (frm != null)
					{
						frm.Size = new Size(width, height); 
						frm.Location = new Point(x, y);
					}
				}
			}
		}
		#endregion

		#region Workspace windows

		// Tracks the mdi child window that is active on the workspace
		protected override void OnMdiChildActivate(EventArgs e)
		{
			// A non-RSAView or absent active child leaves activeView null and returns without
			// calling the base. Otherwise the chain is asked to make this view primary, and the
			// settings display is deferred.
			activeView = this.ActiveMdiChild as RSAView;
			if (activeView == null)
			{
				return;
			}

			IAnalysisChainParameter chain = this.system.AnalysisChains.GetAnalysisChain(this.idChain);
			if (chain == null)
			{
				return;
			}

			// Set the primary measurement view chain to the active child window's measurement.
			chain.RequestSetPrimaryMeasurementView(this.activeView.MeasurementView);

			// When one of the child window is selected, this needs to redisplay the measurement settings 
			// for respective measurement.
			BeginInvoke(new ShowActiveMeasurementSettingsDelegate(ShowActiveMeasurementSettings));

			base.OnMdiChildActivate(e);
		}

		/// <summary>
		/// Activates the child showing the chain's new primary measurement view unless it is
		/// already activeView, then refreshes the settings display.
		/// </summary>
		private void chain_PrimaryMeasurementViewChanged(object sender, EventArgs e)
		{
			IAnalysisChainParameter chain = sender as IAnalysisChainParameter;
			if (chain == null)
			{
				return;
			}

			foreach (Form frm in MdiChildren)
			{
				RSAView view = frm as RSAView;
				if (view.MeasurementView == chain.PrimaryMeasurementView)
				{
					if (activeView == view)
					{
						break;
					}
					view.Activate();
					break;
				}
			}
			ShowActiveMeasurementSettings();
		}

		/// <summary>
		/// Empty hook; subclasses show the settings of activeView's measurement.
		/// </summary>
		protected virtual void ShowActiveMeasurementSettings()
		{
		}

		#endregion

		#region Full-screen mode

		/// <summary>
		/// The window is hidden during the change; enabling makes it borderless over its whole
		/// screen, disabling restores a sizable border and normalBounds.
		/// </summary>
		protected virtual void SetFullScreenMode(bool enable)
		{
			this.settingFullScreen = true;
			this.Visible = false;
            
			if (enable)
			{
				FormBorderStyle = FormBorderStyle.None;
				this.Bounds = Screen.GetBounds(this);
			}
			else
			{
				FormBorderStyle = FormBorderStyle.Sizable;
				this.Bounds = this.normalBounds;
			}
			this.Visible = true;
			this.settingFullScreen = false;
		}

		/// <summary>
		/// Every resize retiles the children and may record the new normal bounds.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			this.ResizeViews();
			this.UpdateNormalBounds();
		}

		protected override void OnMove(EventArgs e)
		{
			this.UpdateNormalBounds();
			base.OnMove(e);
		}
		
		/// <summary>
		/// Records bounds only in Normal state outside a full-screen switch, so maximized,
		/// minimized and full-screen bounds are never kept.
		/// </summary>
		private void UpdateNormalBounds()
		{
			if (!this.settingFullScreen && this.WindowState == FormWindowState.Normal)
			{
				this.normalBounds = this.Bounds;
			}
		}

		#endregion
	}

}
