using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// A delegate which defines the necessary arguments for a SubItemEventHandler
  /// </summary>
  public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

  /// <summary>
  /// A delegate which defines the necessary parameters for a SubItemEndEditingEventHandler method
  /// </summary>
  public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
