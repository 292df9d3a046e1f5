using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// The occupied bandwidth measurement, exposing its parameters and results.
    /// </summary>
    public interface IOBWMeasurement : IMeasurement
	{
		/// <summary>
		/// Gets the OBW measurement parameters.
		/// </summary>
		IOBWParameters Parameters
		{
			get;
		}

		/// <summary>
		/// Gets the OBW measurement results.
		/// </summary>
		IOBWResults Results
		{
			get;
		}
	}
}
