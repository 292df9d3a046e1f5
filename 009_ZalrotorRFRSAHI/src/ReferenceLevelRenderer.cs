/*
 * Draws the reference level on the background plane as a horizontal line across the whole plot
 * area, at the height the coordinate transform gives for the parameter's value. Nothing is drawn
 * until a parameter is assigned, and a change of the parameter only requests a redraw. The pen is
 * rebuilt from the palette on each color update and disposed on cleanup.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.HI
{
	public class ReferenceLevelRenderer : Renderer
	{
		private Pen pen;

		private INumericParameter reflev = null;

		public override void Draw( Graphics g, CoordinateTransform ct, Rectangle r )
		{
			if( reflev == null )
			{
				return;
			}

			int y = ct.MapWorldYToClientY( this.ReferenceLevelValue );
			
			g.DrawLine( pen, r.Left, y, r.Right, y );
		}

		public override RenderingPlaneType RenderingPlane
		{ 
			get { return RenderingPlaneType.Background; }
		}

		protected override void UpdateColors()
		{
			base.UpdateColors ();

			pen = new Pen(CurrentPalette.RefLevel);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources ();

			DisposeObject(ref pen);
		}

		#region Public Interface

		public INumericParameter ReferenceLevel
		{
			get
			{
				return this.reflev;
			}

			set
			{
				this.reflev = value;

				this.NotifyHelper.Add( this.reflev,
					new EventHandler(reflev_ValueChanged), true );
			}
		}

		private void reflev_ValueChanged(Object sender, EventArgs e)
		{
			this.RequestRedraw();
		}

		#endregion Public Interface

		/// <summary>
		/// Virtual, so a subclass can place the line at a value other than the parameter's own.
		/// </summary>
		protected virtual double ReferenceLevelValue
		{
			get
			{
				return this.reflev.Value;
			}
		}
	}
}
