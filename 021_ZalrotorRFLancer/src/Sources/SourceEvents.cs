using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
  /// <summary>
  /// Implements the (kind of hack) way to fire the events in our model.
  /// </summary>
  /// <udbmap type="internal"/>
  public class SourceEvents : ISourceEvents, IDataSourceEvents
  {
    // Data Ready Definitions
    private EventHandler DRStorage;

    // Run Started Definitions and Methods
    private EventHandler RunStorage;

    // Stop Started Definitions and Methods
    private EventHandler StopStorage;

    /// <summary>
    /// Constructor
    /// </summary>
    public SourceEvents()
    {
    }

    /// <summary>
    /// These counts track how many handlers are attached to each event. They go up on add and down
    /// on remove, even when the delegate being removed was never added, so the count and the
    /// handler list can drift apart.
    /// </summary>
    private int runCount;

    /// <summary>
    /// Returns true if the run start event is connected.
    /// </summary>
    public bool RunEventConnected
    {
      get
      {
        if (runCount > 0)
        {
          return true;
        }
        return false;
      }
    }

    private int drCount;

    /// <summary>
    /// Returns true if the datarady event is connected.
    /// </summary>
    public bool DREventConnected
    {
      get
      {
        if (drCount > 0)
        {
          return true;
        }
        return false;
      }
    }

    private int stopCount;

    /// <summary>
    /// Returns true if the run stop event is connected.
    /// </summary>
    public bool StopEventConnected
    {
      get
      {
        if (stopCount > 0)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Fires the run started event.
    /// </summary>
    public void FireRunStarted(object sender, EventArgs ea)
    {
      // The delegate is read again between the null check and the call, so a handler removed on
      // another thread in that moment can make the call fail.
      if (RunStorage != null)
      {
        RunStorage(sender, ea);
      }
    }

    /// <summary>
    /// Fires the data ready event.
    /// </summary>
    public void FireDataReady(object sender, EventArgs ea)
    {
      if (DRStorage != null)
      {
        DRStorage(sender, ea);
      }
    }

    /// <summary>
    /// Fires the run stopped event.
    /// </summary>
    public void FireStopped(object sender, EventArgs ea)
    {
      if (StopStorage != null)
      {
        StopStorage(sender, ea);
      }
    }

    /// <summary>
    /// Exposes the RunStart event, if it is listened to, tell the lock that we have something interested
    /// </summary>
    public event EventHandler RunStarted
    {
      add
      {
        RunStorage += value;
        // The connected properties depend on this count being above zero, not on the delegate
        // being non-null.
        runCount++;
      }

      remove
      {
        RunStorage -= value;
        runCount--;
      }
    }

    /// <summary>
    /// Exposes the DataReady event, if it is listened to, tell the lock that we have something interested
    /// </summary>
    public event EventHandler DataReady
    {
      add
      {
        DRStorage += value;
        drCount++;
      }

      remove
      {
        DRStorage -= value;
        drCount--;
      }
    }

    /// <summary>
    /// Exposes the Stopped event, if it is listened to, tell the lock that we have something interested
    /// </summary>
    public event EventHandler RunStopped
    {
      add
      {
        StopStorage += value;
        stopCount++;
      }

      remove
      {
        StopStorage -= value;
        stopCount--;
      }
    }
  } // end class SourceEvents

}
