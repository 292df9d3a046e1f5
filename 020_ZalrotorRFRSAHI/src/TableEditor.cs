/*
 * Edits a table of segment points in a grid and converts between grid rows and Table objects.
 * Initialize must be called first: it stores the table information and delegates, builds the
 * columns from that information and fills the rows. Each cell is checked when its edit ends; the
 * Table property then rebuilds segments from all rows. Save, Apply and OK read that property and
 * do nothing when it is null, while Open and Default refill the grid through ShowTable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Dialog that edits a table of segments: one row per point, with its segment number, its
	/// limit (upper or lower) and its values. The table is read from and written to files, reset
	/// to the default table and applied through the delegates given to Initialize.
	/// </summary>
	public class TableEditor : System.Windows.Forms.Form, ITableEditor
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelTableName;
		private System.Windows.Forms.DataGridView grid;
		private System.Windows.Forms.CheckBox checkBoxAbsolute;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonDefault;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		private ITableInformation metaData;
		private Table defaultTable;
		private LoadTableDelegate loadDelegate;
		private SaveTableDelegate saveDelegate;
		private ApplyDelegate applyDelegate;

		/// <summary>
		/// The value of the cell being edited, shown again when the entry is refused.
		/// </summary>
		private object editedValue;

		/// <summary>
		/// Grid columns ahead of the values: segment number and limit.
		/// </summary>
		private const int valueColumnOffset = 2;

		public TableEditor()
		{
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelTableName = new System.Windows.Forms.Label();
			this.grid = new System.Windows.Forms.DataGridView();
			this.checkBoxAbsolute = new System.Windows.Forms.CheckBox();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonDefault = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// labelTableName
			// 
			this.labelTableName.Location = new System.Drawing.Point(12, 9);
			this.labelTableName.Name = "labelTableName";
			this.labelTableName.Size = new System.Drawing.Size(360, 16);
			this.labelTableName.TabIndex = 0;
			// 
			// grid
			// 
			this.grid.AllowUserToResizeRows = false;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.Location = new System.Drawing.Point(12, 28);
			this.grid.Name = "grid";
			this.grid.RowHeadersVisible = false;
			this.grid.Size = new System.Drawing.Size(360, 240);
			this.grid.TabIndex = 1;
			this.grid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.grid_CellBeginEdit);
			this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
			// 
			// checkBoxAbsolute
			// 
			this.checkBoxAbsolute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxAbsolute.Location = new System.Drawing.Point(12, 274);
			this.checkBoxAbsolute.Name = "checkBoxAbsolute";
			this.checkBoxAbsolute.Size = new System.Drawing.Size(120, 20);
			this.checkBoxAbsolute.TabIndex = 2;
			this.checkBoxAbsolute.Text = "Absolute X";
			// 
			// buttonOpen
			// 
			this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpen.Location = new System.Drawing.Point(384, 28);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(80, 23);
			this.buttonOpen.TabIndex = 3;
			this.buttonOpen.Text = "Open...";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSave.Location = new System.Drawing.Point(384, 57);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(80, 23);
			this.buttonSave.TabIndex = 4;
			this.buttonSave.Text = "Save As...";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonDefault
			// 
			this.buttonDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDefault.Location = new System.Drawing.Point(384, 86);
			this.buttonDefault.Name = "buttonDefault";
			this.buttonDefault.Size = new System.Drawing.Size(80, 23);
			this.buttonDefault.TabIndex = 5;
			this.buttonDefault.Text = "Default";
			this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
			// 
			// buttonApply
			// 
			this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonApply.Location = new System.Drawing.Point(384, 187);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(80, 23);
			this.buttonApply.TabIndex = 6;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(384, 216);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.TabIndex = 7;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(384, 245);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			// 
			// TableEditor
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(476, 303);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonDefault);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonOpen);
			this.Controls.Add(this.checkBoxAbsolute);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.labelTableName);
			this.MinimizeBox = false;
			this.Name = "TableEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Table Editor";
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region ITableEditor

		/// <summary>
		/// metaData must not be null, because its SupportRelative is read here and CreateColumns
		/// reads more of it. Open, Save, Default and Apply are enabled only when their delegate or
		/// the default table exists, and their click handlers rely on that without null checks.
		/// </summary>
		public void Initialize(string editorName, string tableName,
			ITableInformation metaData, Table initialTable, Table defaultTable,
			LoadTableDelegate loadDelegate, SaveTableDelegate saveDelegate, ApplyDelegate applyDelegate)
		{
			this.metaData = metaData;
			this.defaultTable = defaultTable;
			this.loadDelegate = loadDelegate;
			this.saveDelegate = saveDelegate;
			this.applyDelegate = applyDelegate;

			if (editorName != null)
			{
				this.Text = editorName;
			}
			labelTableName.Text = (tableName != null) ? tableName : string.Empty;
			checkBoxAbsolute.Visible = metaData.SupportRelative;
			buttonOpen.Enabled = (loadDelegate != null);
			buttonSave.Enabled = (saveDelegate != null);
			buttonDefault.Enabled = (defaultTable != null);
			buttonApply.Enabled = (applyDelegate != null);

			// Columns must exist before ShowTable, which sizes every row by the column count.
			CreateColumns();
			ShowTable(initialTable);
		}

		/// <summary>
		/// The table as edited: the rows grouped into segments by segment number and limit, in
		/// the order they first appear. Null when a row has a value that does not parse or a segment
		/// has fewer or more points than the table information allows: such a table is not applied.
		/// </summary>
		public Table Table
		{
			get
			{
				// Commits a cell that is still being edited, so its text is counted.
				grid.EndEdit();
				List<TableEditor_ISegment> segments = new List<TableEditor_ISegment>();
				List<List<Triplet>> points = new List<List<Triplet>>();

				foreach (DataGridViewRow row in grid.Rows)
				{
					if (row.IsNewRow)
					{
						continue;
					}

					int number;
					Triplet point;
					if (!int.TryParse(CellText(row, 0), out number) || !ReadPoint(row, out point))
					{
						return null;
					}
					// Any limit text other than Lower, including an empty cell, counts as Upper.
					WhichLimit limit = (CellText(row, 1) == WhichLimit.Lower.ToString()) ? WhichLimit.Lower : WhichLimit.Upper;

					// Rows with the same number and limit join one segment even when they are not
					// next to each other; for example, rows (1, Upper), (2, Upper), (1, Upper)
					// give two segments, and the first has two points.
					int index = segments.FindIndex(delegate(TableEditor_ISegment s) { return s.Number == number && s.LimitType == limit; });
					if (index < 0)
					{
						TableEditor_ISegment segment = new TableEditor_ISegment();
						segment.Number = number;
						segment.LimitType = limit;
						segments.Add(segment);
						points.Add(new List<Triplet>());
						index = segments.Count - 1;
					}
					points[index].Add(point);
				}

				ISegment[] result = new ISegment[segments.Count];
				for (int i = 0; i < segments.Count; i++)
				{
					// Point counts are checked only after all rows are read, so a single short or
					// long segment makes the whole table null.
					if (points[i].Count < metaData.MinNumberPoints || points[i].Count > metaData.MaxNumberPoints)
					{
						return null;
					}
					segments[i].Points = points[i].ToArray();
					result[i] = segments[i];
				}
				return new Table(result, checkBoxAbsolute.Checked);
			}
		}

		#endregion

		#region Grid

		private void CreateColumns()
		{
			grid.Columns.Clear();

			// Columns 0 and 1 hold the segment number and the limit, which matches
			// valueColumnOffset; the value columns follow.
			grid.Columns.Add("Segment", "Segment");
			DataGridViewComboBoxColumn limitColumn = new DataGridViewComboBoxColumn();
			limitColumn.Name = "Limit";
			limitColumn.HeaderText = "Limit";
			// The items are the enum names, the same strings ShowTable writes and the Table
			// property compares.
			limitColumn.Items.Add(WhichLimit.Upper.ToString());
			limitColumn.Items.Add(WhichLimit.Lower.ToString());
			grid.Columns.Add(limitColumn);

			IValueInformation[] infos = ValueInformation;
			for (int i = 0; i < infos.Length; i++)
			{
				string header = "Value " + (i + 1);
				if (infos[i] != null)
				{
					// A column without value information keeps the numbered header.
					header = infos[i].DisplayName + " (" + AttributedEnum.ToString(infos[i].Units) + ")";
				}
				grid.Columns.Add("Value" + (i + 1), header);
			}
		}

		private IValueInformation[] ValueInformation
		{
			get
			{
				IValueInformation[] all = new IValueInformation[] { metaData.Val1Information, metaData.Val2Information, metaData.Val3Information };
				// Limits the count to 1 to 3 because a Triplet holds three values; for example,
				// NumberColumns 5 gives 3 columns and 0 gives 1.
				int n = Math.Max(1, Math.Min(3, metaData.NumberColumns));
				IValueInformation[] infos = new IValueInformation[n];
				Array.Copy(all, infos, n);
				return infos;
			}
		}

		private void ShowTable(Table table)
		{
			grid.Rows.Clear();
			if (table == null || table.Segments == null)
			{
				return;
			}

			checkBoxAbsolute.Checked = table.Absolute;
			// Only as many values as there are value columns are shown; with two columns, Val3 is
			// not shown.
			int n = grid.Columns.Count - valueColumnOffset;
			foreach (ISegment segment in table.Segments)
			{
				if (segment.Points == null)
				{
					continue;
				}
				foreach (Triplet point in segment.Points)
				{
					double[] values = new double[] { point.Val1, point.Val2, point.Val3 };
					object[] cells = new object[valueColumnOffset + n];
					// Written in the current culture, the same culture ReadPoint and
					// grid_CellEndEdit parse with, so the shown values read back.
					cells[0] = segment.Number.ToString(CultureInfo.CurrentCulture);
					cells[1] = segment.LimitType.ToString();
					for (int i = 0; i < n; i++)
					{
						cells[valueColumnOffset + i] = values[i].ToString("G", CultureInfo.CurrentCulture);
					}
					grid.Rows.Add(cells);
				}
			}
		}

		private static string CellText(DataGridViewRow row, int column)
		{
			object value = row.Cells[column].Value;
			// A null cell reads as empty text, which fails every parse.
			return (value != null) ? value.ToString().Trim() : string.Empty;
		}

		private bool ReadPoint(DataGridViewRow row, out Triplet point)
		{
			// Values beyond the shown columns stay 0; with one column, a row holding 5 becomes
			// Triplet(5, 0, 0).
			point = new Triplet();
			int n = grid.Columns.Count - valueColumnOffset;
			double[] values = new double[3];
			for (int i = 0; i < n; i++)
			{
				if (!double.TryParse(CellText(row, valueColumnOffset + i), NumberStyles.Float, CultureInfo.CurrentCulture, out values[i]))
				{
					return false;
				}
			}
			point = new Triplet(values[0], values[1], values[2]);
			return true;
		}

		private void grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// Saved before editing so that a refused entry can be put back.
			editedValue = grid[e.ColumnIndex, e.RowIndex].Value;
		}

		/// <summary>
		/// Enters the typed entry: one that does not parse is refused and the cell shows its value
		/// again; a value outside its column's range is limited to the range. The first column's
		/// range is absolute or relative as the table is; the others are absolute.
		/// </summary>
		private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewCell cell = grid[e.ColumnIndex, e.RowIndex];
			int number;
			double value;
			// A segment number that does not parse is refused; the limit column is left as
			// entered.
			if (e.ColumnIndex == 0 && !int.TryParse(CellText(cell.OwningRow, 0), out number))
			{
				cell.Value = editedValue;
			}
			else if (e.ColumnIndex >= valueColumnOffset)
			{
				if (!double.TryParse(CellText(cell.OwningRow, e.ColumnIndex), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				{
					cell.Value = editedValue;
					return;
				}
				IValueInformation info = ValueInformation[e.ColumnIndex - valueColumnOffset];
				if (info != null)
				{
					// Absolute is set before Minimum and Maximum are read; only the first value
					// column follows the check box. For example, 250 with a range of 0 to 100
					// becomes 100.
					info.Absolute = (e.ColumnIndex > valueColumnOffset) || checkBoxAbsolute.Checked;
					cell.Value = Math.Max(info.Minimum, Math.Min(info.Maximum, value)).ToString("G", CultureInfo.CurrentCulture);
				}
			}
		}

		#endregion

		#region Buttons

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				Table table;
				// A null table from the delegate leaves the grid unchanged.
				loadDelegate(dlg.FileName, metaData, out table);
				if (table != null)
				{
					ShowTable(table);
				}
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			// The table is read before the file dialog, so an invalid grid shows no dialog.
			Table table = Table;
			if (table != null && dlg.ShowDialog(this) == DialogResult.OK)
			{
				saveDelegate(dlg.FileName, metaData, table);
			}
		}

		private void buttonDefault_Click(object sender, EventArgs e)
		{
			// A null default table would only clear the grid, but Initialize disables the button
			// in that case.
			ShowTable(defaultTable);
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			Table table = Table;
			if (table != null)
			{
				applyDelegate(table);
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Table table = Table;
			if (table == null)
			{
				// An invalid table keeps the dialog open without a message.
				return;
			}
			// Unlike Apply, OK works without an apply delegate and still closes with OK.
			if (applyDelegate != null)
			{
				applyDelegate(table);
			}
			DialogResult = DialogResult.OK;
		}

		#endregion
	}
}
