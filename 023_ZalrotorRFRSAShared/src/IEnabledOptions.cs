using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface to provide options state information.
	/// </summary>
	[Savable]
	public interface IEnabledOptions : IDisposable
	{
		/// <summary>
		/// Inquire on whether a software option is enabled.
		/// </summary>
		bool SoftwareOptionEnabled(int optionNumber);

		/// <summary>
		/// Inquire on whether the hardware meets the option requirement.
		/// </summary>
		bool HardwareOptionEnabled(int optionNumber);

		/// <summary>
		/// True if the hardware meets the product requirements.
		/// </summary>
		bool ApplicationEnabled { get; set; }
		
		/// <summary>
		/// The key string used to enable new options
		/// </summary>
		string OptionKeyString { get; }

		/// <summary>
		/// Sorted list of all enabled base options (and applications)
		/// stripped of the "RSA5100B-" and "RSA5104B-" base options, these options are sorted by number.
		/// Ex: 356, 351, 350, 346, 345, 342, 341, 340 
		/// </summary>
		string[] EnabledOptionsStrings { get; }

		/// <summary>
		/// Sorted list of all enabled base options (and applications)
		/// stripped of the "RSA5100B-" and "RSA5104B-" base options.  The base options appear first followed
		/// by the remaining options sorted by number.
		/// Ex: SLD, NTSC, TDMB, GUI, FDD, APD, LAD
		/// </summary>
		string[] EnabledOptionsShortStrings { get; }
	}
}
