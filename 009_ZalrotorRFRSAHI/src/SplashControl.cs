namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// This class is mimics a boolean type with a name like "IsDismissed", 
    /// meant to be used in a multi-thread situation where the property is 
    /// changed in one thread (main) and queried in the other (splash).
    /// It won't work in some languages because boolean datatypes may be read
    /// and written in blocks, which would have weird side effects from another thread.  
    /// But I think C# manages this fine.
    /// Note a compiler optimization might do something weird with a boolean 
    /// named "IsDismissed", this hides it in a way the compiler won't see.
    /// </summary>
    public class SplashControl
    {
        /// <summary>
        /// Written on the main thread and read on the splash thread.
        /// </summary>
        private bool dismissed;

        public bool Dismissed
        {
            get { return dismissed; }
            set { dismissed = value; }
        }
    }

}
