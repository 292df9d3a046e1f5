namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Parameters for a trace math measurement
	/// </summary>
	public interface IMathTraceParameters : ITraceParameters
	{
		/// <summary>
		/// The trace which should be used for the left operand
		/// </summary>
		IEnumParameter<TraceSelection> LeftOperand { get;}
		
		/// <summary>
		/// The trace which should be used for the right operand
		/// </summary>
		IEnumParameter<TraceSelection> RightOperand { get;}
	}
}
