namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Parameters that affect how an analysis graph is displayed.
	/// </summary>
	public interface IGraphParameters
	{
		/// <summary>
		/// If true, then the graticule will be drawn.
		/// </summary>
		IBooleanParameter ShowGraticule { get; }

		/// <summary>
		/// If true, then marker readout will be displayed.
		/// </summary>
		IBooleanParameter ShowMarkerReadout { get; }

		/// <summary>
		/// If true, then trace legend will be displayed.  app_graph_prefs.doc::06.13.03.04
		/// </summary>
		IBooleanParameter ShowTraceLegend { get; }
	}
}
