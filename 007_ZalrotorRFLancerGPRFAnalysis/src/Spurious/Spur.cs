/*
 * Serializable record of one spur: its frequency and absolute amplitude in dBm.
 */
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
  [Serializable]
	public class Spur
	{
		public double Frequency;
		public double AbsoluteAmplitudeDbm;
	}
}
