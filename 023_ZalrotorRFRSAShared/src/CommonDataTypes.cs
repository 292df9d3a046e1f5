/*
 * Holds shared value types: an immutable description of one axis of an array result, typed
 * wrappers over RSAArray<T>, a cross-process start-up handshake, and enum helpers for units.
 * ArrayResultDomain stores its nine settings once through Initialize and exposes them read-only.
 * RemoteService.Wait, run by a client, and RemoteService.Started, run by the service, meet on a
 * named semaphore that CreateOrOpen builds from a shared sync name, so the service's Started call
 * releases the client blocked in Wait. UnitsTypeHelper classifies units by reading
 * LogUnitsAttribute marks on UnitsType fields and by a fixed list of power units.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Zalrotor.RF.RSA.Shared
{
	/* Domain information */
	[Serializable()]
	public class ArrayResultDomain
	{
		/// <summary>
		/// Only Initialize writes these fields, so an instance never changes after construction and
		/// the properties below always return the constructor's values.
		/// </summary>
		private DomainAxis							m_axis;
		private string								m_id;
		private UnitsType 							m_units;
		private ReferencePosition					m_ref;
		private double								m_min;
		private double								m_max;
		private MetricPrefix						m_unitsPrefix;
		private RoundMode							m_roundMode;
		private int									m_numDigits;
		
		#region Construction
		/// <summary>
		/// Stores every argument as given: min is not compared with max, and the domain string is
		/// kept as passed.
		/// </summary>
		public ArrayResultDomain(DomainAxis axis, string domain, UnitsType units,
			double min, double max, MetricPrefix unitsPrefix, RoundMode roundingMode,
            int numDigits, ReferencePosition maskReference)
		{
            Initialize(axis, domain, units, min, max, unitsPrefix, roundingMode, 
                numDigits, maskReference);
		}
		/// <summary>
		/// A domain whose masks are drawn at absolute values.
		/// </summary>
		public ArrayResultDomain(DomainAxis axis, string domain, UnitsType units,
			double min, double max, MetricPrefix unitsPrefix, RoundMode roundingMode, int numDigits)
			: this(axis, domain, units, min, max, unitsPrefix, roundingMode, numDigits, ReferencePosition.Value)
		{
		}
		/// <summary>
		/// Copies field by field from another instance by reading its private fields directly, so
		/// domain must not be null.
		/// </summary>
		public ArrayResultDomain(ArrayResultDomain domain)
		{
            Initialize(domain.m_axis, domain.m_id, domain.m_units, domain.m_min, domain.m_max,
                domain.m_unitsPrefix, domain.m_roundMode, domain.m_numDigits, domain.m_ref);
		}
		#endregion Construction

        #region Properties

        #region Public Properties

        /// <summary>
        /// Y or X Axis
        /// </summary>
        public DomainAxis Axis
        {
            get { return m_axis; }
        }
        /// <summary>
        /// String identifying the domain
        /// </summary>
		public string Domain
		{
			get { return m_id; }
		}
        /// <summary>
        /// Measurement Mask Reference
        /// </summary>
        public ReferencePosition MaskReference
        {
            get { return m_ref; }
        }

        public double MinimumValue
        {
            get { return m_min; }
        }
		public double MaximumValue
		{
			get { return m_max; }
		}
        /// <summary>
        /// Units type
        /// </summary>
        public UnitsType Units
        {
            get { return m_units; }
        }
        /// <summary>
        /// "Units Prefix" which described the conversion to/from the 
        /// base unit specified by "Units".
        /// <para>
        /// e.g. If  "Units" specifies "seconds" and "Units Prefix" specifies "milli" 
        /// then the numbers are expessed in milli seconds.
        /// </para>
        /// </summary>
        public MetricPrefix UnitsPrefix
		{
			get { return m_unitsPrefix; }
		}

        /// <summary>
        /// Mode used for rounding up/down numbers.
        /// </summary>
        public RoundMode RoundingMode
		{
			get { return m_roundMode; }
		}
        /// <summary>
        /// Number of digits displayed for a numeric value
        /// </summary>
       public int NumberDigits
		{
			get { return m_numDigits; }
		}

        #endregion
        #endregion Properties

        #region Functions

        #region Private Functions
        /// <summary>
        /// The single place that assigns the fields, shared by the full constructor and the copy
        /// constructor so both set all nine values the same way; the domain string is stored by
        /// reference.
        /// </summary>
        private void Initialize(DomainAxis axis, string domain, UnitsType units,
			double min, double max, MetricPrefix unitsPrefix, RoundMode roundingMode,
            int numDigits, ReferencePosition maskReference)
		{
			m_axis			= axis;
			m_id			= domain;
			m_units         = units;
			m_min			= min;
			m_max			= max;
			m_unitsPrefix	= unitsPrefix;
			m_roundMode		= roundingMode;
			m_numDigits		= numDigits;
            m_ref			= maskReference;
        }
        #endregion Private Functions
        #endregion Functions
    }

    /// <summary>
    /// Integer ranks from 0 to 40 in steps of 10, with AfterRestore far above the rest at 1000;
    /// because they are const, callers compile the values into their own code.
    /// </summary>
    public class CreationOrders
    {
        public const int ErrorSystem = 0;
        public const int ISDB = 10;
        public const int Plugins = 20;
        public const int RTL = 30;
        public const int Client = 40;
        public const int AfterRestore = 1000;
    }

    /// <summary>
    /// InvalidValue is a static float field rather than a const, so callers read it at run time,
    /// and a sentinel test against it compares float values exactly.
    /// </summary>
    public class Constants
    {
        // arbitrary invalid value
        public static float InvalidValue = 9.91e+37f;
    }

    /// <summary>
    /// Gives the float form of RSAArray&lt;T&gt; its own Serializable class name; each constructor
    /// only forwards to the matching base constructor, and the double, short, int and uint arrays
    /// below follow the same pattern.
    /// </summary>
    [Serializable]
    public class FloatArray : RSAArray<float>
    {
        public FloatArray()
            : base()
        {
        }

        public FloatArray(int capacity)
            : base(capacity)
        {
        }

        public FloatArray(RSAArray<float> collection)
            : base(collection)
        {
        }

        public FloatArray(float[] collection)
            : base(collection)
        {
        }
    }

    [Serializable]
    public class DoubleArray : RSAArray<double>
    {
        public DoubleArray()
            : base()
        {
        }

        public DoubleArray(int capacity)
            : base(capacity)
        {
        }

        public DoubleArray(RSAArray<double> collection)
            : base(collection)
        {
        }

        public DoubleArray(double[] collection)
            : base(collection)
        {
        }
    }

    [Serializable]
    public class ShortArray : RSAArray<short>
    {
        public ShortArray() : base ()
        {
        }

        public ShortArray(int capacity)
            : base(capacity)
        {
        }

        public ShortArray(RSAArray<short> collection)
            : base(collection)
        {
        }

        public ShortArray(short[] collection)
            : base(collection)
        {
        }
    }

    [Serializable]
    public class IntArray : RSAArray<int>
    {
        public IntArray()
            : base()
        {
        }
        public IntArray(int capacity)
            : base(capacity)
        {
        }
        public IntArray(RSAArray<int> collection)
            : base(collection)
        {
        }

        public IntArray(int[] collection)
            : base(collection)
        {
        }
    }

    [Serializable]
    public class UIntArray : RSAArray<uint>
    {
        public UIntArray()
            : base()
        {
        }
        public UIntArray(int capacity)
            : base(capacity)
        {
        }
        public UIntArray(RSAArray<uint> collection)
            : base(collection)
        {
        }

        public UIntArray(uint[] collection)
            : base(collection)
        {
        }
    }

    /// <summary>
    /// An array of IQ objects
    /// </summary>
	[Serializable]
	public class IQArray : RSAArray<IQ>
	{
		public IQArray() : base()
		{
		}
        public IQArray(int capacity) : base(capacity)
		{
		}
        public IQArray(RSAArray<IQ> collection)
            : base(collection)
		{
		}
		public IQArray(IQ[] collection) : base(collection)
		{
        }

        /// <summary>
        /// Conditional("DEBUG") makes the compiler drop calls to Dump from callers built without
        /// the DEBUG symbol, so those builds never write the file.
        /// </summary>
        [Conditional("DEBUG")]
        public void Dump(string filename)
        {
            // new StreamWriter(filename) overwrites any existing file, and the using block closes
            // it even if a write throws.
            using (StreamWriter sw = new StreamWriter(filename))
            {

                for (int k = 0; k < this.Count; k++)
                {
                    IQ iq = this[k];
                    // Writes one line per element: I, then a comma and a space, then Q.
                    sw.WriteLine(iq.I + ", " + iq.Q);
                }
            }
		}
	}

	/// <summary>
	/// An array of IQDouble objects
	/// </summary>
	[Serializable()]
	public class IQDoubleArray : RSAArray<IQDouble>
	{
		public IQDoubleArray() : base()
		{
		}
		public IQDoubleArray(int capacity) : base(capacity)
		{
		}
		public IQDoubleArray(RSAArray<IQDouble> collection) : base(collection)
		{
		}
		public IQDoubleArray(IQDouble[] collection) : base(collection)
		{
		}
	}

    /// <summary>
    /// Start-up handshake over a named semaphore whose name joins this class's full name and the
    /// caller's sync name, so Wait and Started meet only when they are given the same syncName.
    /// </summary>
    public class RemoteService
    {
        // return true when the service is ready
        public static bool Wait(string serverExeName, WaitHandle abort, string syncName)
        {
            // ok stays true unless the abort handle wins the wait; a service that is already
            // running, or a semaphore that another process created, also leaves it true.
            bool ok = true;

            //handle cases where the service is already running
            Process[] processes = Process.GetProcessesByName(serverExeName);
            // GetProcessesByName matches the process name without its .exe extension; if any such
            // process exists, the semaphore step is skipped and only StartupSynchronizer.Wait
            // runs.
            if (processes.Length == 0)
            {
                bool created;
                // sem is null only when another process created the semaphore between this
                // process's open attempt and its create; this call then neither waits nor signals.
                Semaphore sem = CreateOrOpen(syncName, out created);
                try
                {
                    if (sem != null)
                    {
                        // Only the creator waits; a process that opened an existing semaphore goes
                        // straight on to StartupSynchronizer.Wait.
                        if (created) // we must start the service
                        {
                            // An AbandonedMutexException thrown by the wait is swallowed below,
                            // and ok stays true.
                            try
                            {
                                WaitHandle[] handles = new WaitHandle[] { 
                                        sem, 
                                        abort
                                    };
                                // Index 0 is the semaphore, released by Started in the service;
                                // any other index means abort was signaled first. WaitAny has no
                                // timeout, so it blocks until one of the two is signaled.
                                int whtIndex = WaitHandle.WaitAny(handles);
                                if (whtIndex != 0)
                                {
                                    // someone other than the service told us to abort; time to report the error
                                    ok = false;
                                }
                            }
                            catch (AbandonedMutexException) { }
                            finally
                            {
                                if (sem != null)
                                {
                                    // Runs on both outcomes. The semaphore starts at count 0, so
                                    // after a successful wait this returns the count that was
                                    // taken, and after an abort it raises the count from 0 to 1;
                                    // either way the count ends at 1.
                                    sem.Release();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (sem != null)
                    {
                        // Close drops only this process's handle; the named semaphore stays alive
                        // while another process still holds one.
                        sem.Close();
                    }
                }
            }
            if (ok)
            {
                // Runs after the semaphore step whenever ok is true, including when the service
                // was already running.
                StartupSynchronizer.Wait(syncName);
            }
            return ok;
        }

        /// <summary>
        /// Called by the service once it is ready. It releases and closes the semaphore only when a
        /// waiting process already created it.
        /// </summary>
        public static void Started(string syncName)
        {
            bool created;
            Semaphore sem = RemoteService.CreateOrOpen(syncName, out created);

            // only signal a semaphore that was created by a waiting process
            if (sem != null && !created)
            {
                sem.Release();
                sem.Close();
            }
        }

        /// <summary>
        /// Returns an open semaphore with created false when one already exists, a new one with
        /// created true when this call made it, or null when creation raced with another process.
        /// </summary>
        private static Semaphore CreateOrOpen(string syncName, out bool created)
        {
            Semaphore sem = null;
            created = false;

            // The same syncName always maps to the same name: for example, "abc" gives
            // RemoteService's full type name, a comma, and then "abc".
            string semName = SemaphoreName(syncName);

            // open the existing sempahore or create it if this is the first time
            try
            {
                // OpenExisting throws WaitHandleCannotBeOpenedException when no semaphore with
                // that name exists, and that exception triggers the create path.
                sem = Semaphore.OpenExisting(semName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // api will set created to true if we successfully created one, which means we are
                // the first process of our kind to do this, so we open it.
                sem = new Semaphore(0, 1, semName, out created);
                if (!created)
                {
                    // the semaphore was not created by us, so null it out here
                    // in order to break out of Wait properly.
                    sem = null;
                }
            }

            return sem;
        }

        private static string SemaphoreName(string name)
        {
            // prefix the name based on current class's type and namespace to try to avod collisions
            return typeof(RemoteService).FullName + "," + name;
        }
    }

    public class TransactionException : ApplicationException
    {
        public TransactionException() : base() { }
        public TransactionException(string msg) : base(msg) { }
    }

    public static class UnitsTypeHelper
    {
        /// <summary>
        /// Gets the declared name of the value through Enum.GetName, finds the field with that
        /// name, and returns true only when that field carries LogUnitsAttribute; the attribute is
        /// read by reflection on every call.
        /// </summary>
        public static bool IsLogaramithic(this UnitsType units)
        {
            bool res = false;
            Type t = typeof(UnitsType);

            string text = Enum.GetName(t, units);
            FieldInfo info = t.GetField(text);

            if (info != null)
            {  // has a field for each enumeration
                object[] attr = info.GetCustomAttributes(typeof(LogUnitsAttribute), false);
                res = attr.Length > 0;
            }

            return res;
        }

        /// <summary>
        /// Returns true for the four power units W, dBm, dBuW and dBW; every other UnitsType
        /// returns false, whether it is logarithmic or not.
        /// </summary>
        public static bool IsPower(this UnitsType units)
        {
            switch (units)
            {
                case UnitsType.W:
                case UnitsType.dBm:
                case UnitsType.dBuW:
                case UnitsType.dBW:
                    {
                        return true;
                    }
            }

            return false;
        }
    }

    /// <summary>
    /// Marker placed on UnitsType members to flag them for IsLogaramithic; AttributeUsage limits it
    /// to fields, which is what enum members are.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LogUnitsAttribute : Attribute
    {
        public LogUnitsAttribute() : base() { }
    }
}
