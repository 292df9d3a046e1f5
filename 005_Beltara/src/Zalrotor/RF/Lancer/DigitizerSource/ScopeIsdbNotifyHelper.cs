/*
 * Keeps a list of subscriptions, each pairing an instrument parameter with a notify delegate, and
 * registers or removes that delegate on the parameter once per state change. Add subscribes at
 * once but only marks the handler for an initial call. Initialize later calls every marked handler
 * with an ArrayList holding its parameter. The protected subscribe- and unsubscribe-all methods
 * toggle registration for run and suspend. Dispose and RemoveAll detach everything and empty the
 * list. An Interlocked flag stops the bulk loops once disposal starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using InstrumentEvent = Beltara.Scope.ISDB.NotifyOnEvent;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
  public class ScopeIsdbNotifyHelper : IDisposable
  {
    /// <summary>
    /// One subscription; m_subscribed makes AddNotify and RemoveNotify idempotent, so repeated
    /// calls never double-register or double-remove.
    /// </summary>
    class NotifyHandler : IDisposable
    {
      private bool m_subscribed;
      private bool m_initialize;

      private ScopeIsdbNotifyHelper m_parent;
      private Beltara.Scope.ISDB.ParameterBase m_parameter;
      private InstrumentEvent m_localHandler;

      public NotifyHandler( ScopeIsdbNotifyHelper parent, Beltara.Scope.ISDB.ParameterBase p, InstrumentEvent lh, bool init )
      {
        this.m_parameter = p;
        initialize( parent, lh, init );
      }

      //
      // Apply the supplied handle to all the simultaneous parameters
      //
      public void Initialize()
      {
        // Each delegate in the chain is called separately through DynamicInvoke with a single
        // ArrayList argument, so handlers must accept that argument shape.
        if( m_initialize )
        {
          ArrayList initArgs = new ArrayList();
          initArgs.Add( m_parameter );

          Delegate[] arr = m_localHandler.GetInvocationList();
          foreach( Delegate d in arr )
          {
            d.DynamicInvoke( new Object[] { initArgs } );
          }
        }
      }

      public void Subscribe( bool initialize )
      {
        if( !m_subscribed )
        {
          m_parameter.AddNotify( m_localHandler );
          this.m_subscribed = true;
        }

        if( initialize )
        {
          Initialize();
        }
      }

      public void Subscribe()
      {
        Subscribe( false );
      }

      public void Unsubscribe()
      {
        if( m_subscribed )
        {
          m_parameter.RemoveNotify( this.m_localHandler );
          m_subscribed = false;
        }
      }
      public bool Subscribed
      {
        get { return this.m_subscribed; }
      }

      /// <summary>
      /// Passing false leaves the entry in the parent's list, which Disconnect relies on because it
      /// walks that list with foreach.
      /// </summary>
      public void Dispose( bool remove )
      {
        Unsubscribe();

        if( remove )
        {
          m_parent.RemoveHandler( this );
        }
      }

      public Beltara.Scope.ISDB.ParameterBase Parameter
      {
        get { return this.m_parameter; }
      }

      public InstrumentEvent LocalHandler
      {
        get { return this.m_localHandler; }
      }

      #region IDisposable Members

      /// <summary>
      /// The IDisposable returned from Add ends here, unsubscribing and dropping the entry from the
      /// parent.
      /// </summary>
      public void Dispose()
      {
        Dispose( true );
      }

      #endregion

      private void initialize( ScopeIsdbNotifyHelper parent, InstrumentEvent lh, bool init )
      {
        this.m_parent = parent;
        this.m_localHandler = lh;
        this.m_initialize = init;

        this.m_subscribed = false;
      }
    }

    private List<NotifyHandler> m_notifies;

    /// <summary>
    /// Held as int so Interlocked can read and write it; 1 means disposing.
    /// </summary>
    private int m_disposing;
    private bool Disposing
    {
      get
      {
        // Exchanging the field with its own value gives an interlocked read without changing it.
        return Interlocked.Exchange( ref m_disposing, m_disposing ) != 0;
      }
      set
      {
        Interlocked.Exchange( ref m_disposing, value == true ? 1 : 0 );
      }
    }

    public ScopeIsdbNotifyHelper()
    {
      this.m_notifies = new List<NotifyHandler>();
    }

    public IDisposable Add( Beltara.Scope.ISDB.ParameterBase parameter, InstrumentEvent localHandler )
    {
      return Add( parameter, localHandler, true );
    }

    //
    // If requested, initialize the control with its current value
    //
    public IDisposable Add( Beltara.Scope.ISDB.ParameterBase parameter, InstrumentEvent localHandler, bool initialize )
    {
      return AddInternal( parameter, localHandler, initialize );
    }

    /// <summary>
    /// Unlike Dispose, leaves the disposing flag clear, so the helper keeps working for later Add
    /// calls.
    /// </summary>
    public void RemoveAll()
    {
      Disconnect();
    }

    public void Initialize()
    {
      foreach( NotifyHandler nh in m_notifies )
      {
        if( nh != null )
        {
          nh.Initialize();
        }
      }
    }

    private void MyTargetIsDisposed( NotifyHandler handler )
    {
      handler.Dispose();
      m_notifies.Remove( handler );
    }

    #region IDisposable Members

    public void Dispose()
    {
      // The flag makes repeated Dispose calls do nothing.
      if( !Disposing )
      {
        Disposing = true;
        Disconnect();
      }
    }
    #endregion

    protected void InternalUnsubscribeAll()
    {
      // called by controller during suspend processing
      if( !Disposing )
      {
        try
        {
          // Disposing is rechecked on each entry so a dispose from elsewhere cuts the loop short;
          // exceptions are swallowed and never reach the caller.
          foreach( NotifyHandler nh in m_notifies )
          {
            if( Disposing )
            {
              break;
            }
            if( nh != null )
            {
              nh.Unsubscribe();
            }
          }
        }
        catch
        {
          // not its fault!
        }
      }
    }

    protected void InternalSubscribeAll()
    {
      // called by controller during running processing
      if( !Disposing )
      {
        try
        {
          foreach( NotifyHandler nh in m_notifies )
          {
            if( Disposing )
            {
              break;
            }
            if( nh != null )
            {
              // Re-registration only; handlers are not invoked again here.
              nh.Subscribe();
            }
          }
        }
        catch
        {
          // not its fault!
        }
      }
    }

    private NotifyHandler AddInternal( Beltara.Scope.ISDB.ParameterBase parameter, InstrumentEvent localHandler, bool initialize )
    {
      // A null parameter yields null instead of throwing, so the returned IDisposable may be null.
      if( parameter == null )
      {
        return null;
      }

      if( localHandler == null )
      {
        throw new ArgumentException( "localHandler can't be null" );
      }

      if( localHandler != null )
      {
        // The handler is registered before it enters the list; with initialize true it is still
        // not called until Initialize runs.
        NotifyHandler nh = new NotifyHandler( this, parameter, localHandler, initialize );
        nh.Subscribe();
        this.m_notifies.Add( nh );
        return nh;
      }
      return null;
    }

    private void RemoveHandler( NotifyHandler handler )
    {
      if( m_notifies.Contains( handler ) )
      {
        m_notifies.Remove( handler );
      }
    }

    private void Disconnect()
    {
      // fall in five times and then give up
      for( int i = 0; i < 5; i++ )
      {
        try
        {
          // A throw restarts the pass from the first entry; entries already unsubscribed are
          // skipped by their flag, and after at most five passes the list is cleared either way.
          foreach( NotifyHandler nh in m_notifies )
          {
            nh.Dispose( false );
          }
        }
        catch( Exception ex )
        {
          string message = ex.Message; // so we can see it in local scope 
          continue;
        }
        break;
      }
      // clear the left-overs
      m_notifies.RemoveRange( 0, m_notifies.Count );
    }
  }
}
