using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// The status renderer displays the message associated with the current status code.
	/// </summary>
	public class StatusRenderer : Renderer
	{
		#region Fields
		private IFilteredStatusConditions conditions;

		private string message = "** Status Area **";
		private Font font = new Font("Arial", 8.0F);
		private Brush brushStatus;
		private Brush brushBackground;
		private const int textX = 10;
		private const int textY = 10;
		/// <summary>
		/// Starts at Int32.MaxValue, so no mouse position turns tips on before the first draw.
		/// </summary>
		private int minimumY = Int32.MaxValue;
		private Redactor redactor = new Redactor();
        private StatusMessageToolTip toolTip;
		#endregion

		public StatusRenderer()
		{
			this.AddDisposable(this.font);
			this.AddDisposable(this.redactor);
		}

		#region Public Methods
		///<summary/>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (String.IsNullOrEmpty(message))
			{
				return;
			}
			SmoothingMode smoothingMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			SizeF size = g.MeasureString(this.message, font);
			// The text sits above the bottom edge; minimumY stores its top so mouse handling knows
			// where the status area starts.
			int y = r.Bottom - StatusRenderer.textY - (int)size.Height;
			this.minimumY = y;
			RectangleF rect = new RectangleF(r.Left + StatusRenderer.textX, y, size.Width, size.Height);
			Rectangle containingRect = Rectangle.Ceiling(rect);
			g.FillRectangle(this.brushBackground, containingRect);
			g.DrawString(this.message, this.font, this.brushStatus, containingRect.X, containingRect.Y);
			g.SmoothingMode = smoothingMode;
		}

		///<summary>
		/// Used by the graticule to determine the order in which renderers should be drawn. All renderers that return
		/// Background are drawn first, then all renderers that return Data, then all renderers that return Readout.
		///</summary>
		public override RenderingPlaneType RenderingPlane
		{
			get
			{
				return RenderingPlaneType.Readout;
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>Invalidate each of the GDI+ objects, forcing them to be recreated the next time
		/// Draw called.</summary>
		protected override void UpdateColors()
		{
			base.UpdateColors();
			this.brushStatus = new SolidBrush(this.CurrentPalette.StatusText);
			this.brushBackground = new SolidBrush(Color.FromArgb(160, this.CurrentPalette.Background));
		}

		///<summary>
		/// Releases all resources associated with this object.
		///</summary>
		protected override void DoDispose()
		{
			base.DoDispose();
			if (this.ParentControl != null)
				this.ParentControl.MouseMove -= this.OnParentMouseMove;
		}

		/// <summary>Releases any graphics resources used to display this renderer.</summary>
		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			this.DisposeObject<Brush>(ref this.brushStatus);
			this.DisposeObject<Brush>(ref this.brushBackground);
		}
		#endregion

		#region Implementation
		///<summary>
		/// The filtered status conditions from which the status to display should be taken.
		///</summary>
		public IFilteredStatusConditions StatusConditions
		{
			get {return conditions;}
			set
			{
				this.conditions = value;
				// Handlers from earlier conditions are removed first, so a replaced source no
				// longer updates this renderer.
				this.NotifyHelper.RemoveAll();
				this.NotifyHelper.Add(conditions, "CurrentConditionChanged", new EventHandler(conditions_CurrentConditionChanged), true);
				this.NotifyHelper.Add(conditions, "CurrentConditionsChanged", new EventHandler(conditions_CurrentConditionChanged), false);
				this.NotifyHelper.Add(redactor, "SecurityLevelChanged", new EventHandler(this.redactor_SecurityLevelChanged), false);
				this.NotifyHelper.Initialize();
				this.InitializeStatusToolTip();

			}
		}

		private void conditions_CurrentConditionChanged(object sender, System.EventArgs e)
		{
			this.UpdateConditionsReadout();
		}

		private void redactor_SecurityLevelChanged(object sender, System.EventArgs e)
		{
			this.UpdateConditionsReadout();
		}

		private void UpdateConditionsReadout()
		{
			IStatusCondition condition = this.conditions.CurrentCondition;
			if (condition == null)
				this.message = null;
			else
			{
				// Populate status message
				this.message = condition.Message;
				PIErrorInformation errInfo = condition.ErrorInformation;

				// Messages marked as sensitive pass through the redactor. A security level change
				// reruns this method so the text follows the new level.
				if (errInfo.Sensitive)
				{
					this.message = this.redactor.RedactString(this.message);
				}

                if (conditions.CurrentConditions.Length > 1)
                {
                    message += "... More>>";
                }
			}
			this.RequestRedraw();
		}

		///<summary/>
		public override Control ParentControl
		{
			get
			{
				return base.ParentControl;
			}
			set
			{
				base.ParentControl = value;
				if (value != null)
                {
					value.MouseMove += this.OnParentMouseMove;
                    InitializeStatusToolTip();
                }
			}
		}

        private void InitializeStatusToolTip()
        {
            // Needs both a parent and conditions, and either setter may come first. The null check
            // creates only one tooltip.
            if (ParentControl != null && StatusConditions != null && toolTip == null)
            {
                AddDisposable(toolTip = new StatusMessageToolTip(ParentControl, "Measurement Status Messages"));
                toolTip.StatusConditionsFilter = StatusConditions;
            }
        }

		private void OnParentMouseMove(object sender, MouseEventArgs e)
		{
			if (this.toolTip != null)
			{
				// Tooltips show only while the pointer is below the top of the status text.
				this.toolTip.ShowTips = e.Location.Y > this.minimumY;
			}
		}
		#endregion
	}
}
