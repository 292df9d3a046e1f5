/*
 * Draws a bar showing where a local start/stop range sits inside a global start/stop range, and
 * lets a horizontal mouse drag slide the local range. Four numeric cells are attached through
 * properties, and each one's ValueChanged invalidates the control. OnPaint recomputes the pixel
 * layout from their values into fields. OnMouseUp reuses those fields from the last valid paint to
 * turn a drag distance in pixels into a shift in value units, then writes both local cells.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
 
namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// A control that shows the local start / stop range within the global start / stop range.
  /// </summary>
  public class DomainWindow : System.Windows.Forms.Control
  {
    private System.ComponentModel.Container components;
    
    /// <summary>
    /// Nothing is drawn while any of these four is null; their setters ignore null, so once set a
    /// cell can only be replaced by another.
    /// </summary>
    INumericParameter gstart;
    INumericParameter gstop;
    INumericParameter lstart;
    INumericParameter lstop;
    
    /// <summary>
    /// Layout computed by OnPaint only when the cells are in order; after an out-of-order paint
    /// they keep their previous values, and OnMouseUp reads them.
    /// </summary>
    float div;
    float localStartStopWidth;
    float startHighlight;
    float stopHighlight;
    float highlightWidth;
    string start;
    string stop;
    /// <summary>
    /// X pixel of the last mouse-down, paired with the mouse-up X to get the drag distance.
    /// </summary>
    int dragStart;

    /// <summary>
    /// Constructor
    /// </summary>
    public DomainWindow()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true );
      this.SetStyle(ControlStyles.UserPaint, true );
      this.SetStyle(ControlStyles.DoubleBuffer, true );
      // ResizeRedraw matters because every position drawn in OnPaint is scaled from
      // ClientRectangle.
      this.SetStyle(ControlStyles.ResizeRedraw, true );

    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    [Browsable(false)]
    public INumericParameter GlobalStartCell
    {
      get 
      {
        return this.gstart;
      }
      set 
      {
        // not overwriting with null
        if (value != null)
        {
          this.gstart = value;
          // Each assignment adds a handler, so any later value change of this cell repaints the
          // control.
          this.gstart.ValueChanged += new EventHandler(OnGlobalStartValueChanged);
        }
      }
    }

    private void OnGlobalStartValueChanged(object sender, EventArgs e)
    {
      this.Invalidate();
    }

    [Browsable(false)]
    public INumericParameter GlobalStopCell
    {
      get 
      {
        return this.gstop;
      } 
      set 
      {
        // not overwriting with null
        if (value != null)
        {
          this.gstop = value;
          this.gstop.ValueChanged += new EventHandler(OnGlobalStopValueChanged);
        }
      }
    }

    private void OnGlobalStopValueChanged(object sender, EventArgs e)
    {
      this.Invalidate();
    }

    [Browsable(false)]
    public INumericParameter LocalStartCell
    {
      get 
      {
        return this.lstart;
      } 
      set 
      {
        // not overwriting with null
        if (value != null)
        {
          this.lstart = value;
          this.lstart.ValueChanged += new EventHandler(OnLocalStartValueChanged);
        }
      }
    }

    private void OnLocalStartValueChanged(object sender, EventArgs e)
    {
      this.Invalidate();
    }

    [Browsable(false)]
    public INumericParameter LocalStopCell
    {
      get 
      {
        return this.lstop;
      } 
      set 
      {
        // not overwriting with null
        if (value != null)
        {
          this.lstop = value;
          this.lstop.ValueChanged += new EventHandler(OnLocalStopValueChanged);
        }
      }
    }

    private void OnLocalStopValueChanged(object sender, EventArgs e)
    {
      this.Invalidate();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();

    }
    #endregion

    protected override void OnMouseDown(MouseEventArgs e)
    {
      dragStart = e.X;
      base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // Positive when the mouse moved left between press and release.
      int slideAmount = dragStart - e.X;

      // A drag in one direction is ignored once local start equals global start; in the other,
      // once local stop equals global stop.
      if(slideAmount > 0 && LocalStartCell.Value == GlobalStartCell.Value)
        return;
      if(slideAmount < 0 && LocalStopCell.Value == GlobalStopCell.Value)
        return;

      // Example: with highlightWidth 64 px, a 16 px left drag gives 0.25; with a local width of 40
      // units the start moves up by 10 and the stop is set 40 above the new start.
      double percent = slideAmount/highlightWidth;

      try
      {
        LocalStartCell.Value = LocalStartCell.Value + localStartStopWidth * percent;
        // Reads the start just written, so the range width stays unchanged.
        LocalStopCell.Value = LocalStartCell.Value + localStartStopWidth;
      }
      catch(Exception ex)
      {
        // Any exception from setting a cell is shown to the user instead of propagating, and
        // base.OnMouseUp still runs.
        MessageBox.Show(ex.Message);
      }

      base.OnMouseUp (e);
    }


    protected override void OnPaint(PaintEventArgs pe)
    {
      if (GlobalStartCell == null 
        || GlobalStopCell == null 
        || LocalStartCell == null 
        || LocalStopCell == null)
        return;

      bool valid = false;

      // Valid only when global start <= local start <= local stop <= global stop.
      if(GlobalStopCell.Value >= LocalStopCell.Value && 
        LocalStopCell.Value >= LocalStartCell.Value && 
        LocalStartCell.Value >= GlobalStartCell.Value)
        valid = true;

      pe.Graphics.DrawRectangle(Pens.Black, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 2, ClientRectangle.Height - 2);	
      
      if(valid == true)
      {
        // div is pixels per value unit. Example: width 200, global 0 to 100, local 20 to 60 gives
        // div 2 and a highlight from 48 to 112 px, width 64; the 8 px pull each edge inward.
        div = (ClientRectangle.Width / (float)(GlobalStopCell.Value - GlobalStartCell.Value));
        localStartStopWidth = (float)(LocalStopCell.Value - LocalStartCell.Value);
        startHighlight = (float)(LocalStartCell.Value - GlobalStartCell.Value) * div + 8f;
        stopHighlight = (float)(LocalStopCell.Value - GlobalStartCell.Value) * div - 8f;
        highlightWidth = stopHighlight - startHighlight;
        
        string[] stringArray = GlobalStartCell.ToStrings();
        // Labels join the first two strings from ToStrings with a space and append BaseUnits.
        start = stringArray[0] + " " + stringArray[1] + GlobalStartCell.BaseUnits;

        stringArray = GlobalStopCell.ToStrings();
        stop = stringArray[0] + " " + stringArray[1] + GlobalStopCell.BaseUnits;
      }

      // On an invalid paint, the bar and labels reuse the last computed layout and text.
      SolidBrush highlight = new SolidBrush(ForeColor);
      highlight.Color = Color.FromArgb(255, ForeColor);
      pe.Graphics.FillRectangle(highlight, startHighlight, ClientRectangle.Top + 2,highlightWidth, ClientRectangle.Height - 4);
      
      Point lineStartPoint = new Point(ClientRectangle.Left + 8, ClientRectangle.Top + 8);
      Point lineEndPoint = new Point(ClientRectangle.Right - 8, ClientRectangle.Top + 8);
      pe.Graphics.DrawLine(Pens.Black, lineStartPoint, lineEndPoint);
      Point label_start = new Point(ClientRectangle.X + 3,ClientRectangle.Height /2 - 2);

      pe.Graphics.DrawString(start, this.Font, new SolidBrush(Color.Black), label_start);

      SizeF stringSize = pe.Graphics.MeasureString(stop, this.Font);
      Point label_stop = new Point(ClientRectangle.Right - 3 - (int)stringSize.Width, ClientRectangle.Height /2 - 2); 

      pe.Graphics.DrawString(stop, this.Font, new SolidBrush(Color.Black), label_stop);

      base.OnPaint (pe);
    }
  }
}
