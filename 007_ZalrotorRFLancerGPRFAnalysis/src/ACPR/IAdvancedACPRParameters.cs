using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// This object contains the definitions of the channels, adjacent
    /// channels and alternate channels.
    /// </summary>
    public interface IAdvancedACPRParameters : IACPRParameters, IDefaultable
    {
        /// <summary>
        /// Main channels are set by a count, a bandwidth and a spacing. InactiveMains marks the
        /// ones that are turned off.
        /// </summary>
        INumericParameter MainCount { get;}
        INumericParameter MainBandwidth { get; }
        INumericParameter MainSpacing { get; }        
        IArrayParameter<Int16> InactiveMains { get; }

        /// <summary>
        /// Gives the display name and offset text of the main channel at this index.
        /// </summary>
        void GetMainChannelDescription(int index, out string name, out string offset);

        /// <summary>
        /// Definitions for adjacent/alternate pairs of channels
        /// </summary>
        IACPRChannelParametersCollection AdjacentPairs { get; }

        /// <summary>
        /// Adds an adjacent pair and returns its name. That name is the one used with
        /// FindAdjacentPair and DeleteAdjacentPair.
        /// </summary>
        string AddAdjacentPair(double offset, double bw);
        void DeleteAdjacentPair(string name);
        IACPRChannelParameters FindAdjacentPair(string name);
    }
}
