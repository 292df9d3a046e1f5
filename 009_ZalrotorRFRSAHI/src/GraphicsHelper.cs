/*
 * Fills a small solid triangle whose tip sits at the given point and whose base lies behind it,
 * for use as an arrowhead in custom painting; the short overload uses a size of 5.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	public class GraphicsHelper
	{
		#region Arrow Draw Functions

		public enum ArrowOrientation 
		{ 
			Left,
			Right,
			Up,
			Down
		}

		public static void DrawArrow( Graphics g, int x, int y, GraphicsHelper.ArrowOrientation orientation, Brush brush )
		{
			DrawArrow( g, x, y, orientation, DefaultSize, brush );
		}

		public static int DefaultSize
		{
			get { return 5; }
		}

		public static void DrawArrow( Graphics g, int x, int y, GraphicsHelper.ArrowOrientation orientation, int size, Brush brush )
		{
			Point[] p = new Point[4];

			// The tip is both the first and the last vertex, so the polygon closes on it. With
			// Left, x=10, y=20 and size 5, the base corners are (20,25) and (20,15), so the
			// triangle is 10 wide, 10 tall and points left.
			p[0] = p[3] = new Point( x, y );

			switch(orientation) 
			{
				case GraphicsHelper.ArrowOrientation.Left:
					p[1] = new Point( x + 2*size, y + size );
					p[2] = new Point( x + 2*size, y - size );
					break;

				case GraphicsHelper.ArrowOrientation.Right:
					p[1] = new Point( x - 2*size, y + size );
					p[2] = new Point( x - 2*size, y - size );
					break;

				case GraphicsHelper.ArrowOrientation.Up:
					p[1] = new Point( x + size, y + 2*size );
					p[2] = new Point( x - size, y + 2*size );
					break;
          
				case GraphicsHelper.ArrowOrientation.Down:
					p[1] = new Point( x + size, y - 2*size );
					p[2] = new Point( x - size, y - 2*size );
					break;
			}
			g.FillPolygon( brush, p );
		}


		#endregion


	}
}
