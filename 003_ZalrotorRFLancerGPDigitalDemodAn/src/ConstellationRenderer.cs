using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class ConstellationRenderer : TraceRenderer
	{	
		Pen penSymbols;
		IScalarResult pointsPerSymbol;

		public ConstellationRenderer()
		{
		}

		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (	TraceParameters == null ||
				TraceResult == null ||
				!TraceParameters.Valid.Value ||
				TraceResult.Count == 0 ||
				TraceResult.Status == ResultStatus.NoMemory)
				return;

			this.waveform = TraceResult.GetValue();
			if (TraceParameters.Enable.Value)
				DrawConnectedPoints(g, ct, r, false);
			DrawSymbols(g,ct,r);
		}

		/// <summary>
		/// Maps a waveform point to the plot, with I (stored in yMaximum) on x and Q (stored in
		/// yMinimum) on y.
		/// </summary>
		protected override void GetPoint(WaveformPoint wfm,out double x, out double y)
		{
			x  = wfm.yMaximum;
			y  = wfm.yMinimum;
		}

		protected override void UpdateColors()
		{
			base.UpdateColors ();
			this.penSymbols		= new Pen(this.CurrentPalette.ConstellationSymbols);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources ();
			DisposeObject(ref this.penSymbols);
		}

		public IConstellationResults Results
		{
			set 
			{
				this.TraceResult = value.Constellation;
				this.pointsPerSymbol = value.PointsPerSymbol;
			}
		}

		private void DrawSymbols(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if(waveform == null)
				return;
			int numSymbols = 0;
			bool valid = false;
			// The points-per-symbol value and status are read inside a database transaction. A
			// NoMemory status or a count of zero or less draws no symbols.
			using (RSASystem.System.ISDB.BeginTransaction())
			{
				// fetch the data only in this limited scope
				numSymbols = (int)this.pointsPerSymbol.Value;
				valid = !(this.pointsPerSymbol.Status == ResultStatus.NoMemory);  
			}
			if (!valid || numSymbols <= 0)
			{
				return;
			}

			Point p;
			WaveformPoint wfm;
			// Steps by points per symbol; e.g. 4 marks samples 0, 4, 8 and so on, the samples that
			// fall on the symbols.
			for (int i = 0; i < waveform.Count; i += numSymbols)
			{
				wfm = waveform[i];
				p = ct.MapWorldToClientCoordinates(wfm.yMaximum, wfm.yMinimum);

				try
				{
					g.DrawRectangle(this.penSymbols, p.X - 1, p.Y - 1, 2, 2);
				}
				catch
				{
				}
			}		
		}
	}
}
