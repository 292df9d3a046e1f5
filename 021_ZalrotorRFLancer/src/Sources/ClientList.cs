using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
	/// <summary>
	///  Represents a list of clients that should receive events from the RSA.
	/// </summary>
	/// <udbmap type="internal"/>
	public class ClientList
	{
        /// <summary>
        /// Keys are Identifier objects and values are Registration objects. Every member below
        /// takes a lock on this instance before it touches the dictionary.
        /// </summary>
        private ListDictionary    clientList;
		private Identifier        sourceID;
		private ISource           src;

		/// <udbmap type="internal"/>
		public ClientList(ISource src, Identifier srcID)
		{
			this.src = src;
			this.sourceID = srcID;

			clientList = new ListDictionary();
		}

		/// <summary>
		///  Checks the state of the ClientList object and determines if any client has settings
		///  that should be connected.
		///  Returns true if we should reset the RSA since we changed who has the active ISettings.
		/// </summary>
		/// <udbmap type="internal"/>
		public bool CheckSettingsConnection()
		{
			bool settingsChanged = false;

			// The lock covers the disconnect and the connect together, so no other caller can see
			// two registrations connected, or none, between the two steps.
			lock (this)
			{
				if (Count() == 0)
				{
					return settingsChanged;
				}

				Registration r = null;

				// With exactly one client, its settings are connected only when nothing is
				// connected yet. A client that already holds them is left alone, so no reset is
				// reported.
				if (Count() == 1)
				{
                    if (AnySettingsConnected())
                    {
                        return settingsChanged;
                    }
                    
					r = GetFirstRegistration();

                    ConnectSettings(r);
					settingsChanged = true;
				}
				else if (Count() >= 2)
				{
					// two anaysis are connected
					r = GetConnectedSettingsRegistration();

					// With two or more clients, control always moves to the primary analysis, even
					// when it already holds the settings. The return value is then true. If there
					// is no primary, both calls get null and do nothing, and the method still
					// returns true.
					DisconnectSettings(r);

					r = GetPrimaryRegistration();

					ConnectSettings(r);
                    settingsChanged = true;
				}

                int n = Count();
                bool b = AnySettingsConnected();
                
                return settingsChanged;
            }
		}
       
    /// <summary>
    /// Adds a new client to the list.
    /// </summary>
    public void Add(Identifier id, Registration reg)
    {
          lock (this)
          {
              // On a duplicate id, the count is raised on the registration already stored, whichever
              // object the caller passes in.
              if (clientList.Contains(id))
              {
                ((Registration)clientList[id]).ReferenceCount++;
              }
              else
              {
                clientList.Add(id, reg);
              }

          }
		}

		/// <summary>
		/// Determines the presence of a specified client.
		/// </summary>
		public bool Contains(Identifier id)
		{
			lock (this)
			{
				return clientList.Contains(id);
			}
		}
        
        /// <summary>
    /// Retrieves the count of objects currently in the collection.
    /// </summary>
    public int Count()
		{
			lock (this)
			{
				return clientList.Count;
			}
		}

    /// <summary>
    /// Removes a client from the list.
    /// </summary>
    public void Remove(Identifier id)
    {
      Registration r;

      lock (this) 
      {
        r = GetRegistration(id);

        if (r != null)
        {
          // The entry is removed and its helper and settings are disposed only when the last
          // reference goes. Earlier removals just lower the count.
          if(r.ReferenceCount <= 1)
          {
            if (r.Helper != null)
            {
              ((RemotableObject)r.Helper).Dispose();
            }

            r.ISettingsInternal.Dispose();

            clientList.Remove(id);
          }
          else
          {
            r.ReferenceCount--;
            // A client that has no data ready handler must not keep AllClientsFWD waiting, so its
            // pending flag is cleared here.
            if (!r.DataReadEventConnected)
            {
              r.WaitingForFWD = false;
            }
          }
          
        }
      }
    }

    /// <summary>
    /// Removes all clients from the list.
    /// </summary>
    public void RemoveAll()
    {
      Registration r;

      lock (this) 
      {
        // Each registration's helper and settings are disposed before the dictionary is cleared.
        // Reference counts are ignored here.
        foreach (DictionaryEntry e in clientList)
        {
          r = e.Value as Registration;

          if (r != null)
          {
            if (r.Helper != null)
            {
              ((RemotableObject)r.Helper).Dispose();
            }

            r.ISettingsInternal.Dispose();
          }
        }

        clientList.Clear();
      }
    }

    /// <summary>
    /// Returns true if one analysis objects has connected (passed the acceptance test)
    /// the settings for this source object.
    /// </summary>
    public bool AnySettingsConnected()
    {
      lock (this)
      {
        // Count the number of registrations that have said they are connected to the settings
        Registration r;
        int i = 0;

        foreach (DictionaryEntry e in clientList)
        {
          r = e.Value as Registration;

          if (r != null)
          {
            if (r.SettingsConnected == true)
            {
              i++;
            }
          }
        }

        // If just one registration is connected, then we're fine
        if (i == 1)
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Returns the number of clients that are connected to the data ready event.
    /// </summary>
		public int NumberDataReadyClients
		{
			get
			{
				lock (this)
				{
					// Count the number of registrations that have their data ready event connected.
					int dataReadyCount = 0;

					foreach (DictionaryEntry e in clientList)
					{
                        if (e.Value is Registration r && r.DataReadEventConnected)
						{
							dataReadyCount++;
						}
					}

					return dataReadyCount;
				}
			}
		}

    /// <summary>
    /// Returns a copy of the entries in the client list.
    /// </summary>
    public DictionaryEntry[] GetClientList()
    {
      lock (this)
      {
        var list = new DictionaryEntry[clientList.Count];

        // This is a snapshot. Callers can walk it outside the lock while clients are added or
        // removed.
        clientList.CopyTo(list, 0);

        return list;
      }
    }

    /// <summary>
    /// Gets a pointer to the registration in the client list that is currently muxed onto the settings object.
    /// </summary>
    public Registration GetConnectedSettingsRegistration()
    {
      lock (this)
      {
        Registration r = null;

        foreach (DictionaryEntry e in clientList)
        {
          // In a ListDictionary, "first" means insertion order, so the earliest client registered
          // that is still present wins.
          r = e.Value as Registration;

          if (r != null)
          {
            if (r.SettingsConnected)
            {
              return r;
            }
          }
        }

        return null;
      }
    }

    /// <summary>
    ///  Gets the analysis Id for the analysis object whose settings are currently connected.
    /// </summary>
	public Identifier GetConnectedAnalysisId()
	{
        Identifier analysisId = null;
		
		// This uses GetConnectedSettingsRegistration, which takes the lock itself, so this method
		// needs no lock of its own.
		Registration r = GetConnectedSettingsRegistration();

		if (r != null)
		{
			analysisId = r.Analysis.ID;
		}

		return analysisId;
	}

    /// <summary>
    /// Returns the first element of the client list.
    /// </summary>
    public Registration GetFirstRegistration()
    {
      lock (this)
      {
        Registration r = null;

        foreach (DictionaryEntry e in clientList)
        {
          r = e.Value as Registration;
						
          if (r != null)
          {
						return r;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Gets the client registration for the primary analysis user, if it exists.  Otherwise, null.
    /// </summary>
	public Registration GetPrimaryRegistration()
	{
		lock (this)
		{
			Registration r;

			foreach (DictionaryEntry e in clientList)
			{
				r = e.Value as Registration;
				
				if (r != null)
				{
					if (r.Analysis.PrimaryAnalysis == true)
					{
						return r;
					}
				}
			}

			return null;
		}
	}

    /// <summary>
    /// Returns the Id of the primary analysis object if one exists, or null if none exists.
    /// </summary>
    public Identifier GetPrimaryId()
    {
      Registration r = GetPrimaryRegistration();

      if (r != null)
      {
        return r.Analysis.ID;
      }

      return null;
    }

    /// <summary>
    /// Retrieves the Registration associated with the specified id.
    /// </summary>
    /// <param name="id">Client Id</param>
    public Registration GetRegistration(Identifier id)
    {
      lock (this) 
      {
        Registration r = null;

        if (clientList.Contains(id))
        {
          r = clientList[id] as Registration;
        }

        return r;
      }
    }

    /// <summary>
    /// Retrieves the settings object for the analysis that is currently connected.  Returns null if an analysis
    /// isn't currently connected.
    /// </summary>
    public ISourceSettings GetConnectedSettings()
    {
      lock(this)
      {
        foreach (DictionaryEntry d in clientList)
        {
					if (d.Value is Registration r && r.SettingsConnected == true)
					{
						return r.ISS != null ? r.ISS : null;
					}
				}

        return null;
      }
    }
        
    /// <summary>
    /// Connects the settings of the source object to allow access.
    /// </summary>
    private void ConnectSettings(Registration r)
    {
      lock (this)
      {
        if (r != null)
        {
          ISettingsInternal inter = r.ISS as ISettingsInternal;

          // The connected flag is copied back from the settings object, because ConnectSettings
          // may refuse the connection.
          inter.ConnectSettings(r);

          r.SettingsConnected = inter.Connected;
        }
      }
    }

    /// <summary>
    /// Disconnects the settings of the source object to disallow access.
    /// </summary>
    private void DisconnectSettings(Registration r)
    {
      lock (this) 
      {
        if (r != null)
        {
          // Stop completed data transfers
          if (r.Helper != null)
          {
            // Pending helper transfers are dropped before the settings are released, so they do
            // not finish after the client has lost control.
            r.Helper.RemoveAll();
          }
            
          ISettingsInternal inter = r.ISS as ISettingsInternal;

          inter.DisconnectSettings();

          r.SettingsConnected = inter.Connected;
        }
      }
    }

    /// <summary>
    /// Indicates that read is finished.
    /// </summary>
    public void FinishedWithData(Identifier id)
    {
      Registration r;

      lock (this) 
      {
        if (clientList.Contains(id) == false)
        {
          return;
        }

        r = (Registration)clientList[id];

        if (r != null)
        {
          // This marks that the client has returned from handling the data. AllClientsFWD waits
          // for every data ready client to do this.
          r.WaitingForFWD = false;
        }
      }
    }

    /// <summary>
    /// Checks if we're waiting for the client to return from FWD_
    /// </summary>
    public bool WaitingForFWDFromClient(Identifier id)
    {
      lock (this) 
      {
        // If our client isn't on the list, then we're not currently waiting
        if (clientList.Contains(id) == false)
        {
          // An id that is not on the list never counts as pending.
          return false;
        }

        Registration r = (Registration)clientList[id];

        return r.WaitingForFWD;
      }
    }

    /// <summary>
    /// Clears the waiting for FWD flag from all clients that are connected to the data ready event.
    /// </summary>
    public void ClearAllFWDClients()
    {
      lock (this)
      {
        foreach (DictionaryEntry d in clientList)
        {
          Registration r = d.Value as Registration;

          // Only clients with a data ready handler take part in the wait. The others keep whatever
          // flag they had.
          if (r.DataReadEventConnected)
          {
            r.WaitingForFWD = false;
          }
        }
      }
    }

    /// <summary>
    /// Sets the waiting for FWD flag from all clients that are connected to the data ready event.
    /// </summary>
    public void SetActiveFWDClients()
    {
      lock (this) 
      {
        foreach (DictionaryEntry d in clientList)
        {
          Registration r = d.Value as Registration;

          if (r.DataReadEventConnected)
          {
            r.WaitingForFWD = true;
          }
        }
      }
    }

    /// <summary>
    /// Returns true if all clients have returned.
    /// </summary>
    public bool AllClientsFWD()
    {
      lock (this)
      {
        // Check the waitingForFWD bit that is set for all clients that are connected to the
        // data ready event.  If the bit hasn't been cleared on all clients, then we still
        // need to wait.
        foreach (DictionaryEntry d in clientList)
        {
          // With no clients, or none with a data ready handler, this returns true at once.
          Registration r = d.Value as Registration;

          if (r.DataReadEventConnected)
          {
            if (r.WaitingForFWD)
            {
              return false;
            }
          }
        }

        // Done
        return true;
      }
    }

    /// <summary>
    /// Fires the run start event on all registered clients.
    /// </summary>
    public void FireRunStarted()
    {
      lock (this)
      {
        foreach (DictionaryEntry d in clientList)
        {
					// The run event fires only when all three events (run, stop and data ready)
					// have handlers.
					if (d.Value is Registration r && r.EventsConnected())
					{
						r.SourceEvents.FireRunStarted(src, null);
					}	
				}
      }
    }

    /// <summary>
    /// Fires the data ready event on all registered client objects.
    /// </summary>
    public void FireDataReady(SrcDataReadyEventArgs eADR)
    {
      // The targets are gathered under the lock, and the handlers are called after it is released.
      // That way a handler that calls back into this list cannot deadlock it or change it during
      // the loop.
      var clientEventObjects = new ArrayList();

      lock (this)
      {
        foreach (DictionaryEntry d in clientList)
        {
					if (d.Value is Registration r && r.DataReadEventConnected)
					{
						clientEventObjects.Add(r.SourceEvents);
					}
				}
      }

      for (int i = 0; i < clientEventObjects.Count; i++)
      {
        if (clientEventObjects[i] is SourceEvents ev)
        {
          ev.FireDataReady(this, eADR);
        }
			}
    }

    /// <summary>
    /// Fires the run stop event on all registered clients.
    /// </summary>
    public void FireRunStopped()
    {
      lock (this)
      {
        foreach (DictionaryEntry d in clientList)
        {

					if (d.Value is Registration r && r.EventsConnected())
					{
						r.SourceEvents.FireStopped(src, null);
					}
				}
      }
    }
  
	} // end class ClientList
}
