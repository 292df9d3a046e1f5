using Stinger.Tests.Start;

namespace Stinger.Tests.Remote
{
    /// <summary>The running system published as Main publishes it with the /server switch.</summary>
    public class ServedSystem : RunningSystem
    {
        public ServedSystem() : base(null, true)
        {
        }
    }
}
