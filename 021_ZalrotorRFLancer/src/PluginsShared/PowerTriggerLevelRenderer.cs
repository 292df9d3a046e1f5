/*
 * Draws a horizontal overlay line at the power trigger level across the plot area, so the user can
 * see where that level sits against the trace. Setting TriggerSettings subscribes to the trigger's
 * level, selection, free-run and source settings. Their handlers refresh either the cached level
 * in display units or the active flag, then request a redraw. PowerUnits and ShowTriggerLevel are
 * wired the same way. Draw reads only the cached fields, so nothing is drawn until the handlers
 * have set showTriggerLevel and powerTriggerActive.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	public class PowerTriggerLevelRenderer : Renderer
	{
		/// <summary>
		/// Units the cached level is converted into. It starts as dBm and is replaced whenever the
		/// PowerUnits cell reports a change.
		/// </summary>
		private UnitsType verticalDisplayUnits = UnitsType.dBm;

		private ITriggerSettings ts;
		private double powerTriggerLevel;
		private Pen pen;
		private bool powerTriggerActive;
		private bool showTriggerLevel;

		/// <summary>
		/// Maps the cached level through the coordinate transform to a client y and spans the full
		/// width of the given rectangle. It returns early unless settings are attached, the user
		/// asked to see the level and the power trigger is active.
		/// </summary>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (ts == null || !showTriggerLevel || !powerTriggerActive)
			{
				return;
			}

			int y = ct.MapWorldYToClientY(powerTriggerLevel);
			g.DrawLine(pen, r.Left, y, r.Right, y);
		}

		public override RenderingPlaneType RenderingPlane
		{
			get
			{
				return RenderingPlaneType.Overlay;
			}
		}

		protected override void UpdateColors()
		{
			base.UpdateColors();
			// A new pen is made from the palette's trigger pen each time the colors change;
			// CleanupGraphicsResources disposes of it.
			pen = new Pen(CurrentPalette.TriggerPen);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources();
			DisposeObject<Pen>(ref pen);
		}

		/// <summary>
		/// Gets or sets the <see cref="ITriggerSettings"/> holding state-relevant data.
		/// </summary>
		public ITriggerSettings TriggerSettings
		{
			get
			{
				return ts;
			}

			set
			{
				ts = value;
				if (ts != null)
				{
					// Each trigger setting gets its own handler. The level handler recomputes the
					// converted level, and the other three re-evaluate whether the power trigger
					// is active.
					NotifyHelper.Add(ts.PowerLevelSetting, "ValueChanged",
						new EventHandler(PowerLevelSetting_ValueChanged), true);
					NotifyHelper.Add(ts.SelectionSetting, "ValueChanged",
						new EventHandler(SelectionSetting_ValueChanged), true);
					NotifyHelper.Add(ts.FreeRunModeSetting, "ValueChanged",
						new EventHandler(FreeRunModeSetting_ValueChanged), false);
					NotifyHelper.Add(ts.Source, "ValueChanged",
						new EventHandler(Source_ValueChanged), false);
					NotifyHelper.Initialize();
				}
			}
		}

		private void PowerLevelSetting_ValueChanged(object sender, EventArgs e)
		{
			UpdatePowerLevel();
			RequestRedraw();
		}

		private void SelectionSetting_ValueChanged(object sender, EventArgs e)
		{
			DeterminePowerTriggerState();
			RequestRedraw();
		}

		private void FreeRunModeSetting_ValueChanged(object sender, EventArgs e)
		{
			DeterminePowerTriggerState();
			RequestRedraw();
		}

		private void Source_ValueChanged(object sender, EventArgs e)
		{
			DeterminePowerTriggerState();
			RequestRedraw();
		}

		/// <summary>
		/// Set to a cell holding the current amplitude units state
		/// </summary>
		public IEnumParameter<AnalysisPowerUnits> PowerUnits
		{
			set
			{
				NotifyHelper.Add(value, "ValueChanged",
					new EventHandler(PowerUnits_ValueChanged), true);
				NotifyHelper.Initialize();
			}
		}

		private void PowerUnits_ValueChanged(object sender, EventArgs e)
		{
			IEnumParameter<AnalysisPowerUnits> paramPowerUnits = sender as IEnumParameter<AnalysisPowerUnits>;
			if (paramPowerUnits != null)
			{
				AnalysisPowerUnits powerUnits = paramPowerUnits.Value;
				// Changing units also reconverts the stored level, because that level is held in
				// display units rather than dBm.
				this.verticalDisplayUnits = PowerUnitsFormatHelper.LookupDisplayUnits(powerUnits);
				UpdatePowerLevel();
				RequestRedraw();
			}
		}

		/// <summary>
		/// Set to a cell indicating if user wants to see the trigger level to aid
		/// setting the trigger level. 
		/// </summary>
		public IBooleanParameter ShowTriggerLevel
		{
			set
			{
				NotifyHelper.Add(value, "ValueChanged",
					new EventHandler(ShowTriggerLevel_ValueChanged), true);
				NotifyHelper.Initialize();
			}
		}

		private void ShowTriggerLevel_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter paramShowTriggerLevel = sender as IBooleanParameter;
			if (paramShowTriggerLevel != null)
			{
				this.showTriggerLevel = paramShowTriggerLevel.Value;
				RequestRedraw();
			}
		}

		private void UpdatePowerLevel()
		{
			if (ts == null)
			{
				return;
			}

			// The setting is held in dBm; converting it into the current vertical units keeps the
			// line aligned with a plot shown in those units.
			this.powerTriggerLevel = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(ts.PowerLevelSetting.Value),
					UnitsType.dBm, this.verticalDisplayUnits);
		}

		private void DeterminePowerTriggerState()
		{
			// Active only when triggering is not free-run, the trigger type is Power and the
			// source is ExternalIn1. Any other combination hides the line.
			this.powerTriggerActive = ts != null &&
				ts.FreeRunModeSetting.Value == false &&
				ts.SelectionSetting.Value == TriggerType.Power &&
				ts.Source.Value == TriggerSource.ExternalIn1;
		}
	}
}
