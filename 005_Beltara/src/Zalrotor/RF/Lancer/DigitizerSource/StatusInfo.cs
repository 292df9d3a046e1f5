using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Wrapper for generic RSA6100x get_status condition complex.
    /// Each message can have one or more parameters that need to match
    /// up with the current input's Description property.
    /// get_status can return with "Message = '%1 &lt;message&gt;%2 %3 &lt;message&gt;'"
    /// Message = {0...2} ==> local message string for the enumeration
    /// Description = [0...2] ==> parameter for reading the local string message
    /// </summary>
    public class StatusInfo
    {
        #region Fields

        /// <summary>
        /// Identifier picks the message; Message holds its text with parameters filled from the
        /// input description.
        /// </summary>
        public int Identifier;
        public string Message;

        #endregion
    }
}
