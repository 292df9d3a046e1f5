/*
 * Drives one instrument address on a GPIB bus. Most operations take this object's monitor, lock
 * the device's address on the bus, call the bus with the board address, device address and
 * timeout, unlock, and then let the bus check for errors. The NoLock variants skip the address
 * lock so a caller already holding it can chain calls, as getReplyForQuery does with a send and a
 * receive. Termination, EOT mode and timeout are only stored here and passed unchanged into each
 * bus call.
 */
using System;
using System.Text;
using SupportClass = SupportClasses.SupportClass;
namespace beltara.api.gpib
{
	
	public class GpibDevice
	{
		virtual public int Address
		{
			get
			{
				return address;
			}
			
			set
			{
				address = value;
			}
			
		}
		virtual public int DefaultDeseValue
		{
			get
			{
				return DESE_DEF;
			}
			
		}
		virtual public int DefaultEseValue
		{
			get
			{
				return ESE_DEF;
			}
			
		}
		virtual public int DefaultSreValue
		{
			get
			{
				return SRE_DEF;
			}
			
		}
		virtual public int EotMode
		{
			get
			{
				return eotMode;
			}
			
			set
			{
				eotMode = value;
			}
			
		}
		virtual public GpibBus GpibBus
		{
			get
			{
				return board;
			}
			
			set
			{
				board = value;
			}
			
		}
		virtual public int Termination
		{
			get
			{
				return termination;
			}
			
			set
			{
				termination = value;
			}
			
		}
		virtual public int Timeout
		{
			get
			{
				return timeout;
			}
			
			set
			{
				timeout = value;
			}
			
		}
		/// <summary>
		/// These defaults are only returned by the Default*Value properties; nothing in this class
		/// sends them to the device.
		/// </summary>
		private const int DESE_DEF = 88;
		private const int ESE_DEF = 72;
		private const int SRE_DEF = 32;
		private GpibBus board;
		private int eotMode;
		private int termination;
		private int timeout;
		/// <summary>
		/// Runs first in the constructor, so these defaults are in place before the bus and address
		/// are assigned.
		/// </summary>
		private void InitBlock()
		{
			eotMode = 1;
			termination = 0x100;
			timeout = 14;
		}
		/// <summary>
		/// The constructor always overwrites this initial value with its adr argument.
		/// </summary>
		private int address = 1;
		
		public GpibDevice(GpibBus bus, int adr)
		{
			InitBlock();
			board = bus;
			address = adr;
		}
		
		/// <summary>
		/// Unlocks before checkGpibErrors, so the error check runs without this address locked.
		/// </summary>
		public virtual void  devClear()
		{
			lock (this)
			{
				lock_Renamed();
				board.gpibDevClear(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
			}
		}
		
		public virtual void  enableLocal()
		{
			lock (this)
			{
				lock_Renamed();
				board.gpibEnableLocal(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
			}
		}
		
		public virtual void  enableRemote()
		{
			lock (this)
			{
				lock_Renamed();
				board.gpibEnableRemote(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
			}
		}
		
		/// <summary>
		/// Sends the query and reads the reply under one address lock, so the reply is read in the
		/// same locked session as the query.
		/// </summary>
		public virtual string getReplyForQuery(string aQueryString)
		{
			lock (this)
			{
				string reply = null;
				// A missing property becomes an empty string, so the Equals call below has a
				// string to work on.
				String osName = SupportClass.GetProperties()["os.name"] == null ? "" : SupportClass.GetProperties()["os.name"];
				
				// Holding the bus object's monitor keeps this query's send and receive together
				// against other code that locks the same bus object.
				lock (GpibBus)
				{
					if (osName.Equals("VxWorks"))
					{
						GpibBus.sendIFC();
					}
					//just calling lock_Renamed could result in timeout
					//perhaps the device wasn't found, so we must call sendIFC()
					//interface clear
					
					lock_Renamed();
					
					try
					{
						sendNoLock(aQueryString);
					
						try
						{
							reply = receiveNoLock();
						}
						catch (GpibTimeoutException gte)
						{
							// The query text is logged before the timeout is rethrown to the
							// caller.
							System.Console.Out.WriteLine("GpibDevice.getReplyForQuery(\"" + aQueryString + "\"): GpibTimeoutException");
							throw gte;
						}
					}
					finally
					{
						// The bus lock is released whether or not the query fails, so a failed
						// query does not leave the address locked.
						unlock();
					}
				}
				
				return reply;
			}
		}
		
		/// <summary>
		/// An ApplicationException from the bus is printed and not rethrown, so the caller's bus
		/// call still runs even if the lock was not obtained.
		/// </summary>
		public virtual void  lock_Renamed()
		{
			lock (this)
			{
				try
				{
					board.gpibLock(board.Address, address, timeout);
				}
				catch (System.ApplicationException e)
				{
					System.Console.WriteLine(e.ToString());
				}
			}
		}
		
		public virtual void  offline()
		{
			lock (this)
			{
				try
				{
					board.offline();
				}
				catch (System.ApplicationException e)
				{
					System.Console.WriteLine(e.ToString());
				}
			}
		}
		
		public virtual int readBytes(sbyte[] bytes, int length)
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.gpibReadBytes(board.Address, address, bytes, length, termination, timeout);
				unlock();
				board.checkGpibErrors();
				return x;
			}
		}
		
		/// <summary>
		/// The finally block releases the address lock even when receiveNoLock throws.
		/// </summary>
		public virtual string receive()
		{
			lock (this)
			{
				// Lock with timeout
				lock_Renamed();
				
				string ret;
				try
				{
					ret = receiveNoLock();
				}
				finally
				{
					unlock();
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Collects a reply that may arrive in several chunks and returns it trimmed of surrounding
		/// whitespace.
		/// </summary>
		public virtual string receiveNoLock()
		{
			lock (this)
			{
				var retVal = new StringBuilder();
				string str;
				do 
				{
					// Each call's text is appended, and the loop repeats until the bus status has
					// any bit of 0xE000 set; for example a status of 0x2100 gives 0x2000 and ends
					// the loop.
					str = board.gpibReceive(board.Address, address, termination, timeout);
					retVal.Append(str);
				}
				while ((board.ibsta() & 0xE000) == 0);
				
				str = retVal.ToString().Trim();
				// Errors are checked once after the whole loop, not after each chunk.
				board.checkGpibErrors();
				return str;
			}
		}
		
		public virtual void  receiveSetup()
		{
			lock (this)
			{
				lock_Renamed();
				try
				{
					receiveSetupNoLock();
				}
				finally
				{
					unlock();
				}
			}
		}
		
		/// <summary>
		/// Expects the caller to hold the address lock already, as receiveSetup does.
		/// </summary>
		public virtual void  receiveSetupNoLock()
		{
			lock (this)
			{
				board.gpibReceiveSetup(board.Address, address, timeout);
				board.checkGpibErrors();
			}
		}
		
		public virtual int send(string str)
		{
			lock (this)
			{
				lock_Renamed();
				
				int x;
				try
				{
					x = sendNoLock(str);
				}
				finally
				{
					unlock();
				}
				return x;
			}
		}
		
		/// <summary>
		/// Expects the caller to hold the address lock already; returns whatever gpibSend returns.
		/// </summary>
		public virtual int sendNoLock(string str)
		{
			lock (this)
			{
				var x = board.gpibSend(board.Address, address, str, eotMode, timeout);
				board.checkGpibErrors();
				return x;
			}
		}
		
		public virtual void  sendSetup()
		{
			lock (this)
			{
				lock_Renamed();
				
				board.gpibSendSetup(board.Address, address, timeout);
				
				unlock();
				board.checkGpibErrors();
			}
		}
		
		public virtual void  setRWLS()
		{
			lock (this)
			{
				lock_Renamed();
				board.gpibSetRWLS(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
			}
		}
		
		public virtual int status()
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.gpibDeviceStatus(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
				return x;
			}
		}
		
		/// <summary>
		/// The SRQ test is asked of the bus, not of this address, but the address is still locked
		/// around it.
		/// </summary>
		public virtual bool testSRQ()
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.testSRQ();
				unlock();
				return x;
			}
		}
		
		/// <summary>
		/// Unlike most operations here, the result goes back without a checkGpibErrors call.
		/// </summary>
		public virtual string transferUserEvents()
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.gpibUserEventsGet(board.Address, address, termination, timeout);
				unlock();
				return x;
			}
		}
		
		public virtual string transferVariableEvents()
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.gpibVariableEventsGet(board.Address, address, termination, timeout);
				unlock();
				return x;
			}
		}
		
		public virtual void  trigger()
		{
			lock (this)
			{
				lock_Renamed();
				board.gpibTrigger(board.Address, address, timeout);
				unlock();
				board.checkGpibErrors();
			}
		}
		
		/// <summary>
		/// Like lock_Renamed, an ApplicationException is printed rather than thrown, so callers in
		/// finally blocks do not get a second exception from it.
		/// </summary>
		public virtual void  unlock()
		{
			lock (this)
			{
				try
				{
					board.gpibUnlock(board.Address, address, timeout);
				}
				catch (System.ApplicationException e)
				{
					System.Console.WriteLine(e.ToString());
				}
			}
		}
		
		public virtual bool waitSRQ()
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.waitSRQ();
				unlock();
				return x;
			}
		}
		
		public virtual int writeBytes(sbyte[] bytes, int length)
		{
			lock (this)
			{
				lock_Renamed();
				var x = board.gpibWriteBytes(board.Address, address, bytes, length, eotMode, timeout);
				unlock();
				board.checkGpibErrors();
				return x;
			}
		}
	}
}
