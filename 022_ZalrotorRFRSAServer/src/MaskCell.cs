/*
 * Holds a frequency mask as child MaskPointCells kept in x order, next to an unsavable
 * undoAvailable flag. Every structural edit goes through SetPoints: add, delete, end of a move,
 * undo, create and import. SetPoints throws away all point cells, builds new ones from value
 * arrays inside one implicit transaction, reselects, and raises ValueChanged. Before each edit,
 * SaveUndo snapshots the values, giving exactly one level of undo. A point move must be wrapped in
 * BeginPointEdit and EndPointEdit so the undo snapshot is taken first and x order is restored
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  /// <summary>
  /// Frequency mask of the mask editor: its points (MaskPointCell) kept in x order, x being the
  /// offset from the measurement frequency; the selected point; one step of undo; mask files
  /// (.msk) holding one "x,y" line per point.
  /// </summary>
  public class MaskCell : CompositeCell, IMask
  {
    List<MaskPointCell> points = new List<MaskPointCell>();
    int selectedIndex = -1;
    /// <summary>
    /// Only ever increases, so every rebuilt cell gets a child name not used before. Example: two
    /// points named point0 and point1 become point2 and point3 after one rebuild.
    /// </summary>
    int pointNumber = 0;
    /// <summary>
    /// A null snapshot means there is nothing to undo. Each SaveUndo overwrites the previous
    /// snapshot.
    /// </summary>
    double[] undoX;
    double[] undoY;
    BooleanCell undoAvailable;
    IEnumParameter<global::Zalrotor.RF.Lancer.AnalysisPowerUnits> powerUnits;
    double acquisitionSpan;

    public MaskCell(InstrumentStateDatabase db, String name) : base(db, name)
      {
      undoAvailable = new BooleanCell(db, "undoAvailable", false, false);
      // The undo state is not saved with the instrument state.
      undoAvailable.Savable = false;
      AddChild(undoAvailable);
      }

    #region IReadOnlyMask and IMask implementation

    IReadOnlyMaskPoint IReadOnlyMask.this[int index]
      {
      get { return points[index]; }
      }

    public IMaskPoint this[int index]
      {
      get { return points[index]; }
      }

    public int Count
      {
      get { return points.Count; }
      }

    public int SelectedIndex
      {
      get { return selectedIndex; }
      set
        {
        using (ISDB.BeginImplicitTransaction())
          {
          // The old point is deselected only if the index still falls in the list.
          if (selectedIndex >= 0 && selectedIndex < points.Count)
            points[selectedIndex].Select(false);
          // Any out-of-range value, -1 included, leaves no point selected.
          selectedIndex = (value >= 0 && value < points.Count) ? value : -1;
          if (selectedIndex >= 0)
            points[selectedIndex].Select(true);
          Changed(ChangeReason.Change1);
          }
        }
      }

    public IMaskPoint SelectedPoint
      {
      get { return selectedIndex >= 0 ? points[selectedIndex] : null; }
      }

    public IBooleanParameter UndoAvailable
      {
      get { return undoAvailable; }
      }

    public IEnumParameter<global::Zalrotor.RF.Lancer.AnalysisPowerUnits> PowerUnits
      {
      set
        {
        powerUnits = value;
        // Existing points take the new units here, and SetPoints gives the same units to every
        // point it creates later.
        foreach (MaskPointCell point in points)
          point.SetUnits(powerUnits.Value);
        }
      }

    public double AcquisitionSpan
      {
      get { return acquisitionSpan; }
      set { acquisitionSpan = value; }
      }

    public event EventHandler ValueChanged
      {
      add { addEvent(value, ChangeReason.ValueChanged); }
      remove { removeEvent(value, ChangeReason.ValueChanged); }
      }

    public event EventHandler SelectedIndexChanged
      {
      add { addEvent(value, ChangeReason.Change1); }
      remove { removeEvent(value, ChangeReason.Change1); }
      }

    /// <summary>
    /// The new point takes its place in x order and becomes the selected point.
    /// </summary>
    public void AddPoint(double x, double y)
      {
      SaveUndo();
      double[] xs, ys;
      GetValues(out xs, out ys);
      int index = 0;
      // The scan passes points with an equal x, so a new point goes after them. Example: xs {-5,
      // 0, 5} and x = 0 give index 2.
      while (index < xs.Length && xs[index] <= x)
        index++;
      List<double> newX = new List<double>(xs);
      List<double> newY = new List<double>(ys);
      newX.Insert(index, x);
      newY.Insert(index, y);
      SetPoints(newX.ToArray(), newY.ToArray(), index);
      }

    public void DeletePoint(IMaskPoint point)
      {
      int index = points.IndexOf(point as MaskPointCell);
      // A point that is not one of this mask's cells ends the call here, before any undo snapshot
      // is taken.
      if (index < 0)
        return;
      SaveUndo();
      double[] xs, ys;
      GetValues(out xs, out ys);
      List<double> newX = new List<double>(xs);
      List<double> newY = new List<double>(ys);
      newX.RemoveAt(index);
      newY.RemoveAt(index);
      // After a delete no point is selected.
      SetPoints(newX.ToArray(), newY.ToArray(), -1);
      }

    /// <summary>
    /// A point is about to be moved: the mask before the move is what Undo brings back.
    /// </summary>
    public void BeginPointEdit()
      {
      SaveUndo();
      }

    /// <summary>
    /// The moved point goes to its place in x order and stays selected.
    /// </summary>
    public void EndPointEdit()
      {
      MaskPointCell selected = SelectedPoint as MaskPointCell;
      double[] xs, ys;
      GetValues(out xs, out ys);
      // Sorts the x values and carries each y along with its x.
      Array.Sort(xs, ys);
      int index = -1;
      if (selected != null)
        index = Array.IndexOf(xs, ((IMaskPoint)selected).X.Value);
      SetPoints(xs, ys, index);
      }

    public void Undo()
      {
      if (undoX == null)
        return;
      // The restored points come back unselected. Clearing the snapshot makes a second Undo do
      // nothing, so Undo itself cannot be undone.
      SetPoints(undoX, undoY, -1);
      undoX = null;
      undoY = null;
      undoAvailable.Value = false;
      }

    public void CreateFromPoints(double[] x, double[] y)
      {
      SaveUndo();
      // The arrays are cloned so that sorting never reorders the caller's arrays. y must be at
      // least as long as x, or Array.Sort throws.
      double[] xs = (double[])x.Clone();
      double[] ys = (double[])y.Clone();
      Array.Sort(xs, ys);
      SetPoints(xs, ys, -1);
      }

    /// <summary>
    /// The default mask is a line at the reference level across the acquisition span.
    /// </summary>
    public void CreateDefault(double span, double refLevel)
      {
      acquisitionSpan = span;
      // Example: span 10e6 and reference -20 give the two points (-5e6, -20) and (5e6, -20).
      CreateFromPoints(new double[] { -span / 2, span / 2 }, new double[] { refLevel, refLevel });
      }

    public void GetPoints(ref double[] x, ref double[] y)
      {
      // The caller's arrays are replaced by new ones, and their old contents are ignored.
      GetValues(out x, out y);
      }

    public void GetPoints(ref double[] x, ref double[] y, UnitsType yUnits)
      {
      GetValues(out x, out y);
      // The y values are overwritten with each point's value in the requested units.
      for (int i = 0; i < points.Count; i++)
        y[i] = ((IMaskPoint)points[i]).Y.GetValue(yUnits);
      }

    public void Import(string filename)
      {
      List<double> xs = new List<double>();
      List<double> ys = new List<double>();
      foreach (string line in File.ReadAllLines(filename))
        {
        string[] values = line.Split(',');
        // Lines without exactly one comma are skipped. A malformed number throws before
        // CreateFromPoints runs, so the mask stays unchanged.
        if (values.Length != 2)
          continue;
        xs.Add(double.Parse(values[0], CultureInfo.InvariantCulture));
        ys.Add(double.Parse(values[1], CultureInfo.InvariantCulture));
        }
      CreateFromPoints(xs.ToArray(), ys.ToArray());
      }

    public void Export(string filename)
      {
      using (StreamWriter writer = new StreamWriter(filename))
        {
        foreach (IMaskPoint point in points)
          writer.WriteLine(point.X.Value.ToString("R", CultureInfo.InvariantCulture) + "," +
                           point.Y.Value.ToString("R", CultureInfo.InvariantCulture));
        }
      }

    #endregion

    #region Private Methods

    private void GetValues(out double[] x, out double[] y)
      {
      x = new double[points.Count];
      y = new double[points.Count];
      for (int i = 0; i < points.Count; i++)
        {
        x[i] = ((IMaskPoint)points[i]).X.Value;
        y[i] = ((IMaskPoint)points[i]).Y.Value;
        }
      }

    private void SaveUndo()
      {
      GetValues(out undoX, out undoY);
      undoAvailable.Value = true;
      }

    /// <summary>
    /// Replaces the points by new cells of the given values (in x order).
    /// </summary>
    private void SetPoints(double[] x, double[] y, int selected)
      {
      using (ISDB.BeginImplicitTransaction())
        {
        // Every edit replaces all point cells, so IMaskPoint references taken earlier are no
        // longer this mask's children afterwards.
        foreach (MaskPointCell point in points)
          RemoveChild(point);
        points.Clear();
        for (int i = 0; i < x.Length; i++)
          {
          MaskPointCell point = new MaskPointCell(ISDB, "point" + pointNumber++, x[i], y[i]);
          if (powerUnits != null)
            point.SetUnits(powerUnits.Value);
          points.Add(point);
          AddChild(point);
          }
        // Resetting first stops the SelectedIndex setter from deselecting an old index into the
        // rebuilt list.
        selectedIndex = -1;
        SelectedIndex = selected;
        Changed(ChangeReason.ValueChanged);
        }
      }

    #endregion
  }
}
