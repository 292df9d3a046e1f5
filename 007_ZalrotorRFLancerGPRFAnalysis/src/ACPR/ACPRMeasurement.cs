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
	/// ACPR measurement which will be called when user select ACPR from Measurements menu
	/// </summary>
	///
	internal class ACPRMeasurement : ACPRMeasurementBase
	{
		#region Private fields

		/// <summary>
		/// Identifier shared by the registration information and the MeasId property; it also
		/// selects the basic parameter cells when passed as the name to ACPRCells.
		/// </summary>
		private static string s_measurementId = "acpr";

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
		public ACPRMeasurement (IRSASystem system) :
			base (system)
		{
		}

		#endregion



		#region Static constructor

		/// <summary>
		/// Builds the view information once per type, before any instance or the static Information
		/// property is used.
		/// </summary>
		static ACPRMeasurement ()
		{

            // The icon is loaded by resource name from the assembly that holds ACPRView, so the
            // string must match the embedded resource path exactly.
            Icon icon = MeasurementBase.GetIcon (typeof (ACPRView), "Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.ACPR.HI.acpr.ico");
            s_info = new MeasurementViewInformation (s_measurementId, 0, "Chan Power and ACPR", icon, false);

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
			// Only RF input sources are accepted; other source settings types are not offered for
			// this measurement.
			get { return s_supportSources; }
		}

		#endregion
	}
}
