namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Provides access to restore previous selections.
	/// </summary>
	public interface IDefaultable
	{
		/// <summary>
		/// Restore factory settings
		/// </summary>
		void ResetToDefaults();
	}
}
