using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Lancer
{
    /// <summary>
    /// Provides application-specific data.
    /// </summary>
    public class StingerAppInformation : ApplicationInformation
    {
        /// <summary>
        /// Creates the ApplicationInformation object with application-specific data.
        /// </summary>
        public StingerAppInformation()
        :
        base ("Zalrotor.RF.RSA.Lancer.Stinger.ico",
              "Zalrotor.RF.RSA.Lancer.StingerSplash.bmp",
              "Zalrotor Vector Signal Analysis Software",
              "Zalrotor SignalVu",
              "SignalVu")
        {
        }
    }
}
