namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Tells whether a lower span is accepted.
   /// </summary>
   public interface IAcceptLowerSpan
   {
      /// <summary>
      /// Is true if a lower span is accepted.
      /// </summary>
      bool Enabled { get; }
   } // interface IAcceptLowerSpan

   /// <summary>
   /// Tells whether all options are enabled.
   /// </summary>
   public interface IAllOptions
   {
      /// <summary>
      /// Is true if all options are enabled.
      /// </summary>
      bool Enabled { get; }
      /// <summary>
      /// Message describing the options state.
      /// </summary>
      string Message { get; }
   } // interface IAllOptions
}
