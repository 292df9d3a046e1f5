using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IMask.
	/// </summary>
	public interface IMask : IReadOnlyMask
	{
		/// <summary>
		/// Indexer.
		/// </summary>
		IMaskPoint this[int index] { get; }

		/// <summary>
		/// AddPoint.
		/// </summary>
		void AddPoint(double x, double y);

		/// <summary>
		/// DeletePoint.
		/// </summary>
		void DeletePoint(IMaskPoint point);

		/// <summary>
		/// BeginPointEdit.
		/// </summary>
		void BeginPointEdit();

		/// <summary>
		/// EndPointEdit.
		/// </summary>
		void EndPointEdit();

		/// <summary>
		/// Undo.
		/// </summary>
		void Undo();

		/// <summary>
		/// CreateFromPoints.
		/// </summary>
		void CreateFromPoints(double[] x, double[] y);

		/// <summary>
		/// CreateDefault.
		/// </summary>
		void CreateDefault(double span, double refLevel);
		
		/// <summary>
		/// GetPoints.
		/// </summary>
		void GetPoints(ref double[] x, ref double[] y);	

		/// <summary>
		/// GetPoints.
		/// </summary>
		void GetPoints(ref double[] x, ref double[] y, UnitsType yUnits);	
	
		/// <summary>
		/// Import.
		/// </summary>
		void Import(string filename);

		/// <summary>
		/// Export.
		/// </summary>
		void Export(string filename);

		/// <summary>
		/// DeletePoint.
		/// </summary>
		IMaskPoint SelectedPoint { get; }

		/// <summary>
		/// UndoAvailable (read-only).
		/// </summary>
		IBooleanParameter UndoAvailable { get; }

		/// <summary>
		/// PowerUnits (write only).
		/// </summary>
		IEnumParameter<AnalysisPowerUnits> PowerUnits { set; }

		/// <summary>
		/// AcquisitionSpan.
		/// </summary>
		double AcquisitionSpan { get; set; }

		/// <summary>
		/// SelectedIndexChanged.
		/// </summary>
		event EventHandler SelectedIndexChanged;
	}

	/// <summary>
	/// IMaskPoint.
	/// </summary>
	public interface IMaskPoint
	{
		/// <summary>
		/// X.
		/// </summary>
		INumericParameter X { get; }

		/// <summary>
		/// Y.
		/// </summary>
		INumericParameter Y { get; }

		/// <summary>
		/// Selected.
		/// </summary>
		bool Selected
		{
			// Read-only; reflects whether this point is the mask's SelectedPoint.
			get;
		}
	}
}
