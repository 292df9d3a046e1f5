using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.DSPLWrapper;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Provides graticule drawing for Digital Demod for GP analysis
	/// </summary>
	public class ConstellationGraticuleRenderer : Renderer
	{
		public ConstellationGraticuleRenderer()
		{
		}

		/// <summary>
		/// Each set registers OnGraticuleChanged again on the new ShowGraticule parameter.
		/// </summary>
		public IGraphParameters GraphParameters
		{
			set
			{
				graphParameters = value;
				NotifyHelper.Add(graphParameters.ShowGraticule, OnGraticuleChanged, false);
			}
		}

		/// <summary>
		/// The handler is called at once so landingPointsProvider is built from the current
		/// modulation before the first Draw.
		/// </summary>
		public IEnumParameter<GPModulationType> ModulationTypeParameter
		{
			set
			{
				modType = value;
				NotifyHelper.Add(modType, OnModulationTypeChanged, false);
				OnModulationTypeChanged(null, EventArgs.Empty);
			}
		}

		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
            // landingPointsProvider stays null for a modulation type with no case in
            // OnModulationTypeChanged. Then nothing is drawn, not even the border.
            if (graphParameters == null || landingPointsProvider == null)
            {
                // Program was not initialized enough for the class to do its work.
                return;
            }
			if (graphParameters.ShowGraticule.Value)
			{
				// Width and height are reduced by 1 so the right and bottom edges fall inside r.
				g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width - 1, r.Height - 1)));
				DrawLandingPoints(g, ct, pen);
			}
		}

		public override RenderingPlaneType RenderingPlane
		{
			get
			{
				return RenderingPlaneType.SelectedPlane;
			}
		}

		#region Private Methods

		private void OnModulationTypeChanged(object sender, EventArgs e)
		{
			// Cleared first so a type with no matching case leaves no stale points from the
			// previous modulation.
			landingPointsProvider = null;
			switch (modType.Value)
			{
				case GPModulationType.BPSK:
					landingPointsProvider = new BPSKGraticule();
					break;

				case GPModulationType.D8PSK:
					landingPointsProvider = new D8PSKGraticule();
					break;

				case GPModulationType.EightPSK:
					landingPointsProvider = new EightPSKGraticule();
					break;

				case GPModulationType.PIOverFourDQPSK:
					landingPointsProvider = new PIOverFourDQPSKGraticule();
					break;

				case GPModulationType.DQPSK:
					landingPointsProvider = new DQPSKGraticule();
					break;

				case GPModulationType.QPSK:
					landingPointsProvider = new QPSKGraticule();
					break;

				case GPModulationType.MSK_HP:
					landingPointsProvider = new MSK_HPGraticule();
					break;

				case GPModulationType.QAM16:
					landingPointsProvider = new QAM16Graticule();
					break;

				case GPModulationType.QAM32:
					landingPointsProvider = new QAM32Graticule();
					break;

				case GPModulationType.QAM64:
					landingPointsProvider = new QAM64Graticule();
					break;

				case GPModulationType.QAM128:
					landingPointsProvider = new QAM128Graticule();
					break;

				case GPModulationType.QAM256:
					landingPointsProvider = new QAM256Graticule();
					break;
			}
			RequestRedraw();
		}

		private void OnGraticuleChanged(object sender, EventArgs e)
        {
            RequestRedraw(); 
        }

		private void DrawLandingPoints(Graphics g, CoordinateTransform ct, Pen pen)
		{
			PointF[] landingPoints = landingPointsProvider.GetLandingPoints();
			foreach (PointF point in landingPoints)
			{
				DrawLandingPoint(point, g, ct, pen);
			}
		}

		/// <summary>
		/// Draws a plus sign centred on the point, with arms LandingPointSize world units long.
		/// With 0.15, each arm spans 0.3 across.
		/// </summary>
		private void DrawLandingPoint(PointF point, Graphics g, CoordinateTransform ct, Pen pen)
		{
			Point ptStart = ct.MapWorldToClientCoordinates(point.X - LandingPointSize, point.Y);
			Point ptEnd = ct.MapWorldToClientCoordinates(point.X + LandingPointSize, point.Y);
			g.DrawLine(pen, ptStart, ptEnd);
			ptStart = ct.MapWorldToClientCoordinates(point.X, point.Y - LandingPointSize);
			ptEnd = ct.MapWorldToClientCoordinates(point.X, point.Y + LandingPointSize);
			g.DrawLine(pen, ptStart, ptEnd);
		}

		/// <summary>
		/// A shared stock pen from Pens, so it is never disposed here.
		/// </summary>
		private static Pen pen = Pens.DimGray;
		private IGraphParameters graphParameters;
		private IGraticuleLandingPoints landingPointsProvider;
		private IEnumParameter<GPModulationType> modType;
		private const float LandingPointSize = .15f;

		#endregion Private Methods
	}

	#region Graticule classes

	/// <summary>
	/// Base class holding the landing points of a graticule.
	/// </summary>
	internal class GraticulePoints : IGraticuleLandingPoints
	{
		public PointF[] GetLandingPoints()
		{
			return landingPoints;
		}

		#region protected members

		protected PointF[] landingPoints;

		/// <summary>
		/// About 0.7071, so (±0.7071, ±0.7071) lies on the unit circle at odd multiples of pi/4.
		/// </summary>
		protected static float sqrRootOneHalf = (float)Math.Sqrt(.5);
		protected static PointF[] sqrRootOneHalfLandingPoints = new PointF[]
		{
			new PointF(sqrRootOneHalf, sqrRootOneHalf),		// 8PSK angle = pi/4
			new PointF(-sqrRootOneHalf, sqrRootOneHalf),	// 8PSK angle = 3pi/4
			new PointF(-sqrRootOneHalf, -sqrRootOneHalf),	// 8PSK angle = 5pi/4
			new PointF(sqrRootOneHalf, -sqrRootOneHalf),	// 8PSK angle = 7pi/4
		};
		protected static PointF[] squareLandingPoints = new PointF[]
		{
			new PointF(1, 0),	// 8PSK angle = 0
			new PointF(-1, 0),	// 8PSK angle = pi
			new PointF(0, 1),	// 8PSK angle = pi/2
			new PointF(0, -1),	// 8PSK angle = 3pi/2
		};


		#endregion protected members

	}

	/// <summary>
	/// The landing points for the QPSK modulation types.
	/// </summary>
	internal class QPSKGraticule : GraticulePoints
	{

		public QPSKGraticule()
		{
			landingPoints = sqrRootOneHalfLandingPoints;
		}

	}

	/// <summary>
	/// The landing points for the differential QPSK modulation types.
	/// </summary>
	internal class DQPSKGraticule : QPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the minimum shift keying.
	/// </summary>
	internal class MSK_HPGraticule : QPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the offset QPSK modulation types.
	/// </summary>
	internal class OQPSKGraticule : QPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the 8PSK modulation types.
	/// </summary>
	internal class EightPSKGraticule : GraticulePoints
	{
		public EightPSKGraticule()
		{
			// The four diagonal points plus the four axis points give 8 points on the unit circle,
			// spaced pi/4 apart.
			landingPoints = new PointF[]
			{
				sqrRootOneHalfLandingPoints[0],
				sqrRootOneHalfLandingPoints[1],
				sqrRootOneHalfLandingPoints[2],
				sqrRootOneHalfLandingPoints[3],
				squareLandingPoints[0],
				squareLandingPoints[1],
				squareLandingPoints[2],
				squareLandingPoints[3],
			};
		}

	}

	/// <summary>
	/// The landing points for the differential 8PSK modulation types.
	/// </summary>
	internal class D8PSKGraticule : EightPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the offset pi/4 Differential QPSK modulation types.
	/// </summary>
	internal class PIOverFourDQPSKGraticule : EightPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the BPSK modulation types.
	/// </summary>
	internal class BPSKGraticule : GraticulePoints
	{
		public BPSKGraticule()
		{
			landingPoints = new PointF[] { squareLandingPoints[0], // 2PSK angle = 0
											 squareLandingPoints[1] };   // 2PSK angle = Pi
		}

	}

	/// <summary>
	/// The landing points for the 2FSK (frequency shift keying) modulation types.
	/// </summary>
	internal class FSK2Graticule : BPSKGraticule
	{
	}

	/// <summary>
	/// The landing points for the GFSK (Gaussian frequency shift keying) modulation types.
	/// </summary>
	internal class GFSKGraticule : BPSKGraticule
	{

	}

	/// <summary>
	/// The landing points for the QAM modulation types.
	/// </summary>
	internal class QAMGraticule : GraticulePoints
	{

		#region public methods

		/// <summary>
		/// Builds an n by n grid running from +sqrRootOneHalf down to -sqrRootOneHalf on both axes,
		/// then removes a triangle at each corner. The array length is n*n - 4*Factorial(skip + 1).
		/// For n=6, skip=0: 36 - 4 = 32 points, with the four corners dropped. For skip=-1 nothing
		/// is dropped, so n=4 gives all 16 points.
		/// </summary>
		public static PointF[] ComputeLandingPoints(int n, int skip)
		{
			PointF[] points = new PointF[n * n - (Factorial(skip + 1) * 4)];
			// For n=4: -2*0.7071/3 = about -0.4714, giving the coordinates 0.7071, 0.2357, -0.2357
			// and -0.7071.
			float step = (-2 * sqrRootOneHalf) / (n - 1);
			int index = 0;
			int theMax = 2 * (n - 1) - skip;
			int diff = n - 1 - skip;
			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j < n; j++)
				{
					// Each of the four tests cuts one corner. A point is kept only when it is more
					// than skip + 1 diagonal rows in from every corner.
					if (i + j > skip && i + j < theMax && i - j < diff && j - i < diff)
					{
						points[index++] = new PointF(sqrRootOneHalf + step * i,
													 sqrRootOneHalf + step * j);
					}
				}
			}
			return points;
		}

		/// <summary>
		/// Returns n + (n-1) + ... + 1, for example 2 gives 3. Any value of 0 or less gives 0. That
		/// equals the number of grid points cut from one corner.
		/// </summary>
		public static int Factorial(int n)
		{
			if (n > 0)
			{
				return n + Factorial(n - 1);
			}
			return 0;
		}


		#endregion public methods

	}

	/// <summary>
	/// The landing points for the QAM16 modulation type.
	/// </summary>
	internal class QAM16Graticule : QAMGraticule
	{
		public QAM16Graticule()
		{
			landingPoints = ComputeLandingPoints(4, -1);
		}
	}

	/// <summary>
	/// The landing points for the QAM32 modulation type.
	/// </summary>
	internal class QAM32Graticule : QAMGraticule
	{
		public QAM32Graticule()
		{
			landingPoints = ComputeLandingPoints(6, 0);
		}
	}

	/// <summary>
	/// The landing points for the QAM64 modulation type
	/// </summary>
	internal class QAM64Graticule : QAMGraticule
	{
		public QAM64Graticule()
		{
			landingPoints = ComputeLandingPoints(8, -1);
		}
	}

	/// <summary>
	/// The landing points for the QAM128 modulation type
	/// </summary>
	internal class QAM128Graticule : QAMGraticule
	{
		public QAM128Graticule()
		{
			// 12*12 grid with a 2 by 2 square dropped at each corner: 144 - 16 = 128 points.
			float step = (-2 * sqrRootOneHalf) / 11;
			landingPoints = new PointF[128];
			int index = 0;
			for (int i = 0; i < 12; i++)
			{
				for (int j = 0; j < 12; j++)
				{
					bool edgeI = i < 2 || i > 9;
					bool edgeJ = j < 2 || j > 9;
					if (!(edgeI && edgeJ))
					{
						landingPoints[index++] = new PointF(sqrRootOneHalf + step * i,
															sqrRootOneHalf + step * j);
					}
				}
			}
		}
	}

	/// <summary>
	/// The landing points for the QAM256 modulation type
	/// </summary>
	internal class QAM256Graticule : QAMGraticule
	{
		public QAM256Graticule()
		{
			landingPoints = ComputeLandingPoints(16, -1);
		}
	}
	
	#endregion Graticule classes
}
