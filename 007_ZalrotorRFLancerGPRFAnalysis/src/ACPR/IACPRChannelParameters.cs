using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Holds the channel power results as an array.
    /// </summary>    
    public interface IACPRChannelPowersCollection
    {
        /// <summary>
        /// One power result per channel.
        /// </summary>
        IScalarResult[] ChannelPowers { get; }
    }

    /// <summary>
    /// Definition of a single ACPR channel.
    /// </summary>
    public interface IACPRChannelParameters : IParameter
	{
		/// <summary>
		/// Gets the channel label.
		/// </summary>
        string Name { get;}

        /// <summary>
        /// Gets the FrequencyOffset - Relative to 0 center freq of channel
        /// </summary>
        INumericParameter FrequencyOffset { get;}

		/// <summary>
		/// Gets the ChannelWidth
		/// </summary>
        INumericParameter Bandwidth { get;}

        /// <summary>
        /// Gets the Inactive flag for this channel
        /// </summary>
        IBooleanParameter Inactive { get; }

        /// <summary>
        /// Gets a boolean that lets us know which channel is the main channel
        /// </summary>
        bool IsMain { get; }

    }

    /// <summary>
    /// The collection of ACPR channel definitions.
    /// </summary>        
    public interface IACPRChannelParametersCollection : IParameter
    {
        /// <summary>
        /// Channel definitions. ChannelDefinitionRenderer shades the gaps between them in array
        /// order, so they are expected in rising frequency order.
        /// </summary>
        IACPRChannelParameters[] ChannelParameters { get; }

        /// <summary>
        /// All three events trigger a redraw in ChannelDefinitionRenderer.
        /// </summary>
        event EventHandler ChildAdded;
        event EventHandler ChildRemoved;
        event EventHandler ChildChanged;
    }

    public interface IACPRGraphParameters : IGraphParameters
    {
        /// <summary>
        /// Controls whether power labels are drawn under the channel names.
        /// </summary>
        IBooleanParameter ShowPowerLevelsInGraph { get; }
    }
}
