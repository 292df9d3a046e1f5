/*
 * A plot drawn over its parent's background that can follow another plot's world coordinates.
 * Setting MainPlot moves the WorldCoordinatesChanged subscription from the old plot to the new
 * one. Each notification copies the four axis limits into this subplot.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// Summary description for Subplot.
  /// </summary>
  public class Subplot : Plot
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public Subplot() : base()
    {
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      this.ContextMenuStrip = null;
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      if (this.DesignMode)
      {
        // In the designer only, a one-pixel outline in the control-text color marks the control's
        // bounds.
        pe.Graphics.DrawRectangle(SystemPens.ControlText, 0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
      }
      base.OnPaint(pe);
    }
    
    /// <summary>
    /// Gets the background color
    /// </summary>
    /// <returns>the background color</returns>
    protected override Color GetBackground()
    {
      // Without a parent there is no color to inherit, so the system control color is used.
      if (this.Parent == null)
      {
        return SystemColors.Control;
      }
      else
      {
        return this.Parent.BackColor;
      }
    }

    #region Properties

    /// <summary>
    /// Get or set the main plot
    /// </summary>
    public Plot MainPlot
    {
      get { return this.plot; }
      set 
      {
        // Reassigning the same plot returns early, so its handler is not subscribed twice.
        if (this.plot == value)
        {
          return;
        }

        if (this.plot != null)
        {
          this.plot.WorldCoordinatesChanged -= new WorldCoordinatesChangedHandler(this.plot_WorldCoordinatesChanged);
        }

        this.plot = value;
        if (this.plot != null)
        {
          this.plot.WorldCoordinatesChanged += new WorldCoordinatesChangedHandler(this.plot_WorldCoordinatesChanged);
        }
      }
    }
    #endregion

    private void plot_WorldCoordinatesChanged(object sender, WorldCoordinatesChangedArgs args)
    {
      // All four limits are copied from the event arguments, so the subplot shows the same world
      // window as the main plot.
      this.XMin = args.XMin;
      this.XMax = args.XMax;
      this.YMin = args.YMin;
      this.YMax = args.YMax;
    }

    private Plot plot;
  }
}
