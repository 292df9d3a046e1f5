/*
 * Trigger settings for the digitizer source, exposed as a fixed set of cells: internal trigger
 * type, free run on, no trigger source, and a fixed power level of -10. The requested time-domain
 * bandwidth is the one cell not marked read-only; it defaults to 20000000 within 100 to
 * 1000000000. No cell is savable, and both frequency mask members return null.
 */
using System;

using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
  public class TriggerSettings : SettingsBase, ITriggerSettings
  {
    private EnumCell<TriggerSource> triggerSource;
    private BooleanCell freeRun;
    private EnumCell<TriggerType> triggerType;

    private NumericCell powerLevel;
    private NumericCell powerReqTDBW;

    public TriggerSettings( InstrumentStateDatabase db, IAcqSource parent )
      : base( db, "trigCells", String.Empty, parent )
    {
      // Creation runs inside the scope returned by BeginImplicitTransaction, which ends when the
      // using block disposes it.
      using( db.BeginImplicitTransaction() )
      {
        CreateChildren();
        CreateDependencies();
      }
    }

    public override void CreateChildren()
    {
      base.CreateChildren();
      this.triggerSource = new EnumCell<TriggerSource>( ISDB, "tSource", TriggerSource.None, TriggerSource.None );
      this.triggerSource.ReadOnly = true;
      this.triggerSource.Savable = false;
      AddChild( this.triggerSource );
      this.freeRun = new BooleanCell( ISDB, "freeRun", true, true );
      this.freeRun.ReadOnly = true;
      this.freeRun.Savable = false;
      AddChild( this.freeRun );
      this.triggerType = new EnumCell<TriggerType>( ISDB, "tType", TriggerType.Internal, TriggerType.Internal );
      this.triggerType.ReadOnly = true;
      this.triggerType.Savable = false;
      // Internal is the only allowed value, matching the default.
      this.triggerType.Range = new TriggerType[] { TriggerType.Internal };
      AddChild( this.triggerType );

      this.powerLevel = new NumericCell( ISDB, "pwrLvl", -10, -10 );
      this.powerLevel.ReadOnly = true;
      this.powerLevel.Savable = false;
      AddChild( this.powerLevel );
      this.powerReqTDBW = new NumericCell( ISDB, "tdbw", 20000000, 20000000 );
      // 20000000 lies inside this range, so the default stays valid once it is applied.
      this.powerReqTDBW.InitRange( 100, 1000000000 );
      this.powerReqTDBW.Savable = false;
      AddChild( this.powerReqTDBW );
    }

    public IEnumReadOnlySetting<TriggerSource> Source
    {
      get
      {
        return this.triggerSource;
      }
    }

    public IBooleanSetting FreeRunModeSetting
    {
      get { return this.freeRun; }
    }

    public IEnumReadOnlySetting<TriggerType> SelectionSetting
    {
      get { return this.triggerType; }
    }
    /// <summary>
    /// Always null, so callers must handle having no frequency mask and no minimum level setting.
    /// </summary>
    public IMask FrequencyViolationMaskInput
    {
      get
      {
        return null;
      }
    }
    public INumericSetting FrequencyMaskMinLevelSetting
    {
      get
      {
        return null;
      }
    }
    public IReadOnlyNumericSetting PowerLevelSetting
    {
      get
      {
        return this.powerLevel;
      }
    }
    public INumericSetting PowerRequestedTDBWSetting
    {
      get
      {
        return this.powerReqTDBW;
      }
    }
  }
}
