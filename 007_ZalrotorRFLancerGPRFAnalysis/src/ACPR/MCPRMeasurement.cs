using System;
using System.Drawing;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	/// <summary>
	/// MCPR measurement which will be called when user select MCPR from Measurements menu
	/// </summary>
	///
	internal class MCPRMeasurement : ACPRMeasurementBase
	{
		#region Private fields

		/// <summary>
		/// Any name other than "acpr" makes ACPRCells use the advanced parameter cells, so this
		/// measurement gets those.
		/// </summary>
		private static string s_measurementId = "mcpr";

		private static MeasurementViewInformation s_info;


		/// <summary>
		/// List of the source configurations that are supported by this measurement.
		/// </summary>
		private static Type[] s_supportSources = new Type[] {
			typeof(IRFInputSourceSettings)
			};

		#endregion

		#region Constructors and Finalizers

		/// <summary>
		/// Constructs an instance of this class for an instrument
		/// </summary>
		/// <param name="system">A reference to the RSA Control System<see cref="IRSASystem"/></param>
		public MCPRMeasurement (IRSASystem system) :
			base (system)
		{
		}

		#endregion



		#region Static constructor

		/// <summary>
		/// Runs once per type; s_info is ready before Information or Type is read.
		/// </summary>
		static MCPRMeasurement ()
		{

            // Uses the ACPRView assembly for the icon lookup, so this resource name must be
            // embedded there.
            Icon icon = MeasurementBase.GetIcon (typeof (ACPRView), "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.ACPR.HI.mcpr.ico");
            s_info = new MeasurementViewInformation (s_measurementId, 0, "MCPR", icon, false);

		}

		#endregion

		#region Internal properties

		/// <summary>
		/// Gets a reference to the measurement information.
		/// </summary>
		internal static MeasurementViewInformation Information
		{
			get { return s_info; }
		}


		internal static string MeasId
		{
			get { return s_measurementId; }
		}

		#endregion

		#region Public Overrides

		/// <summary>
		/// Gets the underlying measurement info object.
		/// </summary>
		public override IMeasurementViewInformation Type
		{
			get { return Information; }
		}
		/// <summary>
		/// Gets a list of the sources that are supported by this measurement.
		/// </summary>
		public override Type[] SupportedSourcesSettings
		{
			// The same single RF input source type as the ACPR measurement.
			get { return s_supportSources; }
		}

		#endregion
	}
}
