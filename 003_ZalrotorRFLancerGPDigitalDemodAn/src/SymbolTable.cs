/*
 * Shows an array of demodulated symbols as a grid in a details-view list view, with each symbol
 * formatted in hex or binary according to the symbol readout setting. Column 0 has zero width,
 * column 1 holds the array index of each row's first symbol, and symbol cells start at column 2.
 * Callers set SymbolArray and Parameters; Initialize creates the bold alternate font and lays out
 * the grid. Resizes and changes to the modulation type or readout rebuild the columns and rows,
 * then refill them. Protected helpers convert between array indices and row/column positions, find
 * the cell under a point, and let subclasses mark, highlight or embolden individual cells.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  [ToolboxBitmap( typeof( System.Windows.Forms.ListView))]
  public class SymbolTable : DoubleBufferedListView
  {
    /// <summary>
    /// Sequential layout matches the four-int Win32 RECT, so it can be marshalled by reference to
    /// SendMessage.
    /// </summary>
    [StructLayout( LayoutKind.Sequential)]
    private struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    [DllImport( "User32.dll")]
    private static extern int SendMessage( IntPtr hWnd, int msg, int wParam, ref RECT lParam);
    /// <summary>
    /// Symbol cells begin at m_hiddenColumns + m_headerColumns = 2, the same offset written as a
    /// literal 2 in the index helpers below.
    /// </summary>
    private const int m_hiddenColumns = 1;
    private const int m_headerColumns = 1;
    private const int LVM_FIRST = 0x1000;               //  List messages
    private const int LVM_GETSUBITEMRECT = ( LVM_FIRST + 56);
    private const int LVIR_BOUNDS = 0;

    private RSAArray<short> symbolArray;
    private IsdbNotifyHelper helper = new IsdbNotifyHelper();
    private IGPDigitalDemodParameters parameters;
    /// <summary>
    /// A value of zero or more overrides the symbol count for both layout and population; cells
    /// beyond symbolArray.Count are then left blank.
    /// </summary>
    private int fixedNumberSubitems = -1;
    /// <summary>
    /// Set while the grid is rebuilt, so resize events raised during the rebuild do not start a
    /// nested one.
    /// </summary>
    private bool suspendResize;
    private Font alternateFont;
    protected bool m_disposed = false;
    /// <summary>
    /// Until the first readout change event arrives, this holds the enum's default value, and any
    /// value other than Hex formats symbols as binary.
    /// </summary>
    private GPSymbolReadout radix;

    public SymbolTable()
    {
      GridLines = true;
      FullRowSelect = false;
      HeaderStyle = ColumnHeaderStyle.None;
      View = View.Details;
      AllowColumnReorder = false;
      HideSelection = true;
      MultiSelect = false;
    }

    /// <summary>
    /// SymbolArray must be set before this call because its Count is read directly. The bold font
    /// created here is what cell widths are measured with.
    /// </summary>
    public virtual void Initialize()
    {
      alternateFont = new Font( Font, FontStyle.Bold);
      ComputeNumberOfColumns( this.symbolArray.Count);
    }

    /// <summary>
    /// The m_disposed flag makes repeated calls do nothing. The notify helper is released only on
    /// explicit disposal, and exceptions from base disposal are swallowed.
    /// </summary>
    protected override void Dispose( bool disposing)
    {
      if( m_disposed)
        return;
      m_disposed = true;
      if( disposing)
        helper.Dispose();

      try
      {
        base.Dispose( disposing);
      }
      catch{}
    }

    /// <summary>
    /// The layout is recomputed only while the control has a parent, holds an array and is not
    /// already rebuilding.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      if (m_disposed || Parent == null)
        return;

      if (this.symbolArray != null && !suspendResize)
      {
        ComputeNumberOfColumns( this.symbolArray.Count);
      }
      base.OnResize(e);
    }

    #region Browser Visible Settings overrides
    [Browsable( false)]
    public new bool GridLines
    {
      get{ return base.GridLines;}
      set{ base.GridLines = value;}
    }

    [Browsable( false)]
    public new bool FullRowSelect
    {
      get{ return base.FullRowSelect;}
      set{ base.FullRowSelect = value;}
    }

    [Browsable( false)]
    public new View View
    {
      get{ return base.View;}
      set{ base.View = value;}
    }

    [Browsable( false)]
    public new bool AllowColumnReorder
    {
      get{ return base.AllowColumnReorder;}
      set{ base.AllowColumnReorder = value;}
    }

    [Browsable( false)]
    public new ColumnHeaderStyle HeaderStyle
    {
      get{ return base.HeaderStyle;}
      set{ base.HeaderStyle = value;}
    }

    [Browsable( false)]
    public RSAArray<short> SymbolArray
    {
      set{ symbolArray = value;}
    }

    [Browsable(false)]
    public IGPDigitalDemodParameters Parameters
    {
      // Subscribes to value changes of the modulation type and symbol readout. The final argument
      // of each Add and the helper's Initialize call follow the helper's own contract.
      set
      {
        parameters = value;
        helper.Add( parameters.ModulationType, "ValueChanged", new EventHandler( ModulationType_ValueChanged), true);
        helper.Add( parameters.SymbolReadout, "ValueChanged", new EventHandler( SymbolReadout_ValueChanged), true);
        helper.Initialize();
      }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Returns true once the columns have been rebuilt. It returns false without changes when no
    /// parameters are set or DigitsPerSymbol is negative, and also when an exception is thrown
    /// before the columns are cleared.
    /// </summary>
    protected bool ComputeNumberOfColumns( int numberItems)
    {
      bool retVal = false;

      if (fixedNumberSubitems >= 0)
      {
        numberItems = fixedNumberSubitems;
      }

      if (null == parameters || parameters.DigitsPerSymbol < 0)
        return ( retVal);

      try
      {
        suspendResize = true;

        int offsetWidth = 0;
        float symbolCellWidth = 0;

        using (System.Drawing.Graphics g = CreateGraphics())
        {
          // The offset column is sized to the widest index label, numberItems-1, plus 11 pixels.
          var width = (int)g.MeasureString( (numberItems-1).ToString(), this.Font).Width;
          offsetWidth = (int)Math.Floor( (float)width + 11);

          string temp = new string( '0', parameters.DigitsPerSymbol);
          // A symbol cell is as wide as DigitsPerSymbol zeros in the bold font, plus 8 pixels, or
          // plus 11.5 and the subclass's extra width when that extra width is nonzero.
          if (AdditionalWidthPerCell( g) == 0)
          {
            SizeF extent = g.MeasureString( temp, alternateFont);
            symbolCellWidth = (extent.Width + 8);
          }
          else
            symbolCellWidth = g.MeasureString( temp, alternateFont).Width + 11.5f + AdditionalWidthPerCell( g);
        }

        int scrollBarWidth = SystemInformation.VerticalScrollBarWidth + 2;
        int spareWidth = Width - scrollBarWidth - offsetWidth;

        // reduce cells per row to a power of 2 to reduce jitter while resizing
        int cellsInRow  = (int)Math.Floor( spareWidth / symbolCellWidth);
        // Example: 500 spare pixels and 40-pixel cells give floor 12.5 = 12, then 2^floor(log2 12)
        // = 8 cells. If fewer than one cell fits, the value becomes 0 and the integer division
        // below throws; the catch swallows it before the existing columns are touched.
        cellsInRow = (int)Math.Pow(2, Math.Floor(Math.Log(cellsInRow, 2)));

        int width2 = (int)(cellsInRow * symbolCellWidth);
        int remWidth = Width - scrollBarWidth - offsetWidth - width2;
        // Leftover width is shared out per cell. Continuing the example, 500 - 320 = 180 gives 22
        // extra pixels each, so each cell is 62 pixels wide.
        int remainder = remWidth / cellsInRow;
        
        int widthForOneCellElement = (int) symbolCellWidth + remainder;

        if (Columns.Count > 0)
          Columns.Clear();

        retVal = true;
        // The first column has zero width, so nothing shows through the list view's main item
        // text.
        Columns.Add( "", 0, HorizontalAlignment.Left);

        for (int i = 0; i < m_hiddenColumns; i++)
          Columns.Add( "", offsetWidth, HorizontalAlignment.Right);

        for (int i = 0; i < cellsInRow; i++)
          Columns.Add( "", widthForOneCellElement, HorizontalAlignment.Left);

        if (this.Items.Count > 0)
          Items.Clear();

        if (cellsInRow != 0)
        {
          // For example, 20 symbols at 8 per row need ceil(2.5) = 3 rows; the last row's 4 unused
          // cells are created empty.
          int rowCount = (int)Math.Ceiling( (double)numberItems / cellsInRow);
          for (int i = 0; i < rowCount; i++)
          {
            ListViewItem row = new ListViewItem("");
            row.UseItemStyleForSubItems = false;

            for (int j = 0; j < m_hiddenColumns; j++)
              row.SubItems.Add( "", SystemColors.ControlText, SystemColors.Control, Font);

            for (int j = 0; j < cellsInRow; j++)
              row.SubItems.Add( "", ForeColor, BackColor, Font);

            Items.Add( row);
          }
        }
        this.PopulateTable();
      }
      catch (System.Exception) { }
      finally
      {
        suspendResize = false;
      }

      return (retVal);
    }

    /// <summary>
    /// The new radix is taken from the sender, then the grid is rebuilt so the cells are
    /// reformatted and resized for it.
    /// </summary>
    private void SymbolReadout_ValueChanged( object sender, EventArgs e)
    {
      IEnumParameter<GPSymbolReadout> readout = sender as IEnumParameter<GPSymbolReadout>;
      if (readout != null)
      {
        this.radix = readout.Value;
      }

      if (symbolArray != null)
        ComputeNumberOfColumns( symbolArray.Count);
    }

    private void ModulationType_ValueChanged( object sender, EventArgs e)
    {
      if (this.symbolArray == null || m_disposed || this.Parent == null)
        return;

      ComputeNumberOfColumns( symbolArray.Count);
    }

    protected virtual void SubitemInitialized( int arrayIndex, ListViewItem.ListViewSubItem subItem)
    {}

    protected virtual float AdditionalWidthPerCell(Graphics g)
    { return 0; }

    /// <summary>
    /// Keeps the cell text up to its first space and, when add is true, appends a space and the
    /// given text. For example, "0101 A" becomes "0101", or "0101 B" when B is added.
    /// </summary>
    protected void SetSubitemExtraText( ListViewItem.ListViewSubItem subItem, string text, bool add)
    {
      if (subItem == null)
        return;

      string symbolText = subItem.Text;

      int index = symbolText.IndexOf(" ");
      if (index >= 0)
        symbolText = symbolText.Substring( 0, index);

      if (add)
        symbolText += " " + text;

      subItem.Text = symbolText;
    }

    protected void SetSubitemHighlight( ListViewItem.ListViewSubItem subItem, Color color, bool highlight)
    {
      if (subItem == null)
        return;

      if (highlight)
        subItem.BackColor = color;
      else
        subItem.BackColor = BackColor;
    }

    protected void SetSubitemAlternateFont( ListViewItem.ListViewSubItem subItem, bool alternate)
    {
      if (subItem == null)
        return;

      if (alternate)
      {
        subItem.Font = alternateFont;
      }
      else
      {
        subItem.Font = Font;
      }
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Fills the cells in row-major order starting at column 2, so the array index maps to a row
    /// and column in the same way ArrayIndex computes it. Exceptions stop the fill silently, but
    /// EndUpdate still runs.
    /// </summary>
    protected void PopulateTable()
    {
      if (null == this.symbolArray)
        return;

      int item = 0;
      int column = m_hiddenColumns + m_headerColumns;

      try
      {
        this.BeginUpdate();
        int num;
        if( fixedNumberSubitems < 0)
          num = symbolArray.Count;
        else
          num = fixedNumberSubitems;

        for (int i = 0; i < num; i++)
        {
          ListViewItem row = Items[item];

          // When a new row starts, its index column shows the array index of that row's first
          // symbol. With 8 cells per row, row 1 is labelled 8.
          if( column == m_hiddenColumns + m_headerColumns)
          {
            ListViewItem.ListViewSubItem headerSubItem = row.SubItems[1];
            headerSubItem.Text = i.ToString();
          }
          ListViewItem.ListViewSubItem subItem = row.SubItems[column];

          if (i < symbolArray.Count)
          {
            if (radix == GPSymbolReadout.Hex)
              subItem.Text = SymbolFormatter.ConvertToHex( symbolArray[i], parameters.DigitsPerSymbol, parameters.BitsPerSymbol);
            else
              subItem.Text = SymbolFormatter.ConvertToBinary( symbolArray[i], parameters.DigitsPerSymbol);
          }
          else
            subItem.Text = "";

          SubitemInitialized( i, subItem);

          // Once the last column is filled, the position wraps to column 2 of the next row.
          if (++column == Columns.Count)
          {
            column = m_hiddenColumns + m_headerColumns;
            item++;
          }
        }
      }
      catch (System.Exception ex) { string s = ex.Message; }
      finally
      {
        this.EndUpdate();
      }
    }

    /// <summary>
    /// Counts the non-empty cells from column 2 onward, which includes any extra text added by
    /// subclasses.
    /// </summary>
    protected int CountElements()
    {
      int count = 0;
      for(int i = 0; i < this.Items.Count; i++)
      {
        for(int j = 2; j < this.Items[i].SubItems.Count; j++)
        {
          if(this.Items[i].SubItems[j].Text != "")
            count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns -1 when the position falls outside the rows or outside the symbol columns. With 10
    /// columns, so 8 symbols per row, row 1 column 5 gives 1*8 + 3 = 11.
    /// </summary>
    protected int ArrayIndex( int row, int col)
    {
      if( row < 0 || Items.Count-1 < row)
        return -1;
      if( col < 2 || Columns.Count-1 < col)
        return -1;

      return (row * (Columns.Count - 2) + (col - 2));
    }

    /// <summary>
    /// This is the inverse of ArrayIndex. Index 11 with 8 symbols per row gives row 1 and column 2
    /// + 3 = 5; out-of-range results set both outputs to -1.
    /// </summary>
    protected void RowCol( int arrayIndex, out int row, out int col)
    {
      row = arrayIndex/(Columns.Count - 2);
      col = 2 + (arrayIndex - (row * (Columns.Count - 2)));

      if (row < 0 || Items.Count-1 < row || col < 2 || Columns.Count-1 < col)
      {
        row = -1;
        col = -1;
      }
    }

    protected ListViewItem GetItem( int arrayIndex)
    {
      int row;
      return GetItem( arrayIndex, out row);
    }

    protected ListViewItem.ListViewSubItem GetSubItem( int arrayIndex)
    {
      ListViewItem.ListViewSubItem subItem = null;

      if( arrayIndex < 0)
        return null;

      int row;
      ListViewItem item = GetItem( arrayIndex, out row);

      if (Columns.Count > 0)
      {
        int temp = 2 + (arrayIndex - (row * (Columns.Count - 2)));
        subItem = GetSubItem( item, temp);
      }

      return subItem;
    }

    protected int FixedNumberOfSubitems
    {
      set{ fixedNumberSubitems = value;}
    }
    #endregion
    
    /// <summary>
    /// Selecting and focusing the item under the point is a side effect of this method. Both
    /// outputs stay -1 when no selected item's cell contains the point.
    /// </summary>
    protected void GetRowColAt(int x, int y, out int row, out int col)
    {
      row = -1;
      col = -1;
      // Test to see which ListViewItem item's bounds contains the mouse point.
      foreach(ListViewItem lvi in this.Items)
      {
        if( lvi.Bounds.Contains( x, y))
        {
          lvi.Selected = true; // for some reason this makes the next if statement kick in !
          lvi.Focused = true;
          break;
        }
      }

      // Check if there is a selected item. If yes get the row and column and raise the event.
      if( this.SelectedItems.Count  > 0)
      {
        ListViewItem sItem = this.SelectedItems[0];
        for(int i = 1; i < sItem.SubItems.Count; i++)
        {
          // For LVM_GETSUBITEMRECT, Win32 reads the subitem index from the RECT's top field and
          // the LVIR_BOUNDS flag from its left field, then writes the cell bounds back into the
          // same RECT.
          RECT r=new RECT();
          r.top = i;
          r.left = 0;
          SendMessage( this.Handle, LVM_GETSUBITEMRECT, sItem.Index, ref r);
          Rectangle subItemRect = new Rectangle( r.left, r.top, r.right-r.left, r.bottom-r.top); 
          // Test to see which SubItem of the selected item bounds contains the mouse point.
          if( subItemRect.Contains(x, y))
          {
            row=sItem.Index;
            col=i;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Returns null with row -1 for a negative index, when no symbol columns exist, or when the
    /// computed row is past the last item.
    /// </summary>
    private ListViewItem GetItem( int arrayIndex, out int row)
    {
      ListViewItem lvi = null;

      row = -1;
      if( arrayIndex < 0)
        return null;

      if (Columns.Count > 0)
      {
        int temp = Columns.Count - 2;
        if( temp != 0)
        {
          int rw = arrayIndex / temp;
          if( rw < Items.Count)
          {
            lvi = Items[rw];
            row = rw;
          }
        }
      }

      return lvi;
    }

    /// <summary>
    /// Returns null rather than throwing when the item is null or n is past its last subitem.
    /// </summary>
    private ListViewItem.ListViewSubItem GetSubItem( ListViewItem item, int n)
    {
      ListViewItem.ListViewSubItem subItem = null;

      if (null != item && n < item.SubItems.Count)
        subItem = item.SubItems[n];

      return subItem;
    }
  }
}
