/*
 * Event data telling handlers whether a setup change aborts running measurements; the value is
 * fixed at construction.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public class SetupChangedArgs
    {
        private bool abort = true;
        public SetupChangedArgs(bool abort)
        {
            this.abort = abort;
        }
        public bool AbortMeasurements
        {
            get { return this.abort; }
        }
    }
}
