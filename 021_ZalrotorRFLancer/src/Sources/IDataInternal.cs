namespace Zalrotor.RF.Lancer.Sources
{
	/// <summary>
	/// Hook used inside the source layer to push state conditions and acquisition settings into a
	/// data instance.
	/// </summary>
	public interface IDataInternal
	{
		#region Source State Condition reporting
		/// <summary>
		/// Forward new current data conditions to this data instance
		/// </summary>
		/// <param name="curDataConditions">Current condition list</param>
		void AddStatusConditions(Zalrotor.RF.RSA.Shared.IStatusCondition[] curDataConditions);
		#endregion

        /// <summary>
        /// Takes an untyped object, so the receiver has to know the concrete settings type.
        /// </summary>
        void CacheAcquisitionSettings(object settings);

    }
}
