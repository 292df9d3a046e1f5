/*
 * Draws a horizontal marker across the plot at the display row of the spectrogram's selected line,
 * and redraws when that selection changes. The mapping passed to the constructor turns the
 * selected line number into a y coordinate. Draw uses raw GDI calls in inverting mode on the
 * Graphics object's device context. Nothing is drawn until Parameters has been assigned.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.HI;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class SpectrogramSelectedLineRenderer : Renderer {
        /// <summary>
        /// GDI raster mode that inverts the destination pixels, so the marker stays visible over
        /// any color and drawing it twice restores the image.
        /// </summary>
        private const int R2_NOT = 6;
        private readonly IMapSpectrogramLine mapping;
        private ISpectrogramParameters parameters;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT {
            public int x;
            public int y;
            public POINT( int x, int y ) {
                this.x = x;
                this.y = y;
            }
        }

        [DllImport( "gdi32.DLL" )]
        static extern int SetROP2( IntPtr hDC, int nDrawMode );

        [DllImport( "gdi32.dll" )]
        static extern bool MoveToEx( IntPtr hDC, int x, int y, ref POINT lpPoint );
        [DllImport( "gdi32.dll" )]
        static extern bool LineTo( IntPtr hDC, int x, int y );

        public SpectrogramSelectedLineRenderer( IMapSpectrogramLine mapping ) {
            this.mapping = mapping;
        }

        public override void Draw( System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r ) {
            if ( parameters == null ) {
                return;
            }
            // The Graphics object must not be used while its handle is held; ReleaseHdc below
            // hands the handle back.
            IntPtr hdc = g.GetHdc();
            // The selected line number is truncated to int before mapping.
            int y = mapping.MapSpectrogramLineToDisplayLine( (int)this.parameters.SelectedLineNumber.ValueDecimal );
            POINT start = new POINT( r.Left, y );
            POINT end = new POINT( r.Right, y );
            // Receives the previous pen position from MoveToEx; the value is not used.
            POINT pentPoint = new POINT();

            SetROP2( hdc, R2_NOT );

            MoveToEx( hdc, start.x, start.y, ref pentPoint );
            LineTo( hdc, end.x, end.y );
            g.ReleaseHdc( hdc );
        }

        public ISpectrogramParameters Parameters {
            set {
                this.parameters = value;
                // Subscribes to the selected line number so that each change requests a redraw.
                this.NotifyHelper.Add( this.parameters.SelectedLineNumber, "ValueChanged", this.SelectedLineNumber_ValueChanged, true );
            }
        }

        private void SelectedLineNumber_ValueChanged( object sender, EventArgs e ) {
            this.RequestRedraw();
        }

        public override RenderingPlaneType RenderingPlane {
            get { return RenderingPlaneType.Consumer; }
        }

    }
}
