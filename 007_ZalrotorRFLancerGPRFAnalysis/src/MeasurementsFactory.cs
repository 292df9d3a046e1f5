/*
 * Registers the GPRF plugin's measurements and their views with the base factory, depending on
 * which software options are enabled. ACPR, CCDF, OBW and Spurious are always registered. MCPR and
 * its views need the MCPR option, and phase noise needs its own option. Everything is registered
 * before base.Initialize runs at the end.
 */
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.GPRFAnalysis.OBW;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
  public class MeasurementsFactory : Zalrotor.RF.Lancer.PluginsShared.MeasurementFactoryBase
  {
    public MeasurementsFactory()
    {

    }

    public override string Name
    {
      get
      {
        return "GPRF";
      }
    }



    public override void Initialize(IRSASystem system)
    {
      IEnabledOptions enabledOptions = system.Options.EnabledOptions;

      // Despite the variable name, this checks the MCPR software option.
      bool gsm3gppOptionEnabled = enabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.MCPR);
      bool pnOptionEnabled = enabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.PhaseNoise);

      AddMeasInfo(typeof(ACPRMeasurement),
                 ACPRMeasurement.Information);


      // if the 3gpp option isn't enabled, dont register the MCPR measurement
      if(gsm3gppOptionEnabled)
        AddMeasInfo(typeof(MCPRMeasurement),
        MCPRMeasurement.Information);

      // ACPRView.Information also lists views for MCPR; those whose MeasurementIdentifier equals
      // MCPRMeasurement.MeasId are skipped when the option is off.
      foreach(IMeasurementViewInformation viewInfo in ACPRView.Information)
      {
        // unless the 3gpp option is enabled, disable MCPR measurement views
        if (!gsm3gppOptionEnabled &&
          viewInfo.MeasurementIdentifier == MCPRMeasurement.MeasId)
        {
          continue;
        }

        AddViewInfo(typeof(ACPRView), viewInfo);
      }

      AddMeasInfo(typeof(CCDFMeasurement),
       CCDFMeasurement.Information);

      foreach (IMeasurementViewInformation viewInfo in CCDFView.Information)
      {
        AddViewInfo(typeof(CCDFView), viewInfo);
      }


      AddMeasInfo(typeof(OBWMeasurement),
       OBWMeasurement.Info);

      foreach(IMeasurementViewInformation viewInfo in OBWView.Information)
      {
        AddViewInfo(typeof(OBWView), viewInfo);
      }

      AddMeasInfo(typeof(SpuriousMeasurement),
        SpuriousMeasurement.Info);
      foreach(IMeasurementViewInformation viewInfo in SpuriousView.Information)
      {
        AddViewInfo(typeof(SpuriousView), viewInfo);
      }

      // if the PN option isn't enabled, dont register the PhaseNoise analysis
      if (pnOptionEnabled)
      {
        // The measurement and its views are only added together, inside the same option check.
        AddMeasInfo(typeof(PhaseNoiseMeasurement), PhaseNoiseMeasurement.Info);
        foreach (IMeasurementViewInformation viewInfo in PhaseNoiseView.Information)
        {
          AddViewInfo(typeof(PhaseNoiseView), viewInfo);
        }
      }

      // Called last, after every AddMeasInfo and AddViewInfo call above.
      base.Initialize(system);
    }
  }
}
