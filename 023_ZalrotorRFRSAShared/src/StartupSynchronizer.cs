using System;
using System.Collections.Generic;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Helper class for inter-application startup sequencing using a named mutex.
    /// </summary>
    public class StartupSynchronizer
    {
        /// <summary>
        /// Holds only mutexes this process created and still owns, keyed by the caller's name;
        /// static state, shared by all callers in the process.
        /// </summary>
        static Dictionary<string, Mutex> mutexes = new Dictionary<string, Mutex>();

        /// <summary>
        /// Initialize the startup sequencer by creating a named mutex
        /// </summary>
        /// <param name="name">name of the mutex to use</param>
        public static void Initialize(string name)
        {
            // Clear any existing mutex
            Mutex mutexInstance = GetMutex(name);
            // A mutex left from an earlier Initialize is disposed without release, so it stays
            // held until the thread exits or the handle closes.
            if (mutexInstance != null)
            {
                ((IDisposable)mutexInstance).Dispose();
                mutexInstance = null;
                mutexes.Remove(name);
            }

            bool initialized = false;
            // The loop ends once a mutex is stored or a failure is accepted; the finally block
            // throws when no mutex is held, so it never spins with a null instance.
            while (!initialized)
            {
                bool bWaitForInit = false;
                try
                {
                    // Create new named mutex
                    // Passing true asks for initial ownership; the name is prefixed with this
                    // type's full name so it cannot collide with ShutdownSequencer names.
                    mutexInstance = new Mutex(true, typeof(StartupSynchronizer).FullName + "," + name, out bWaitForInit);

                    // If we didn't actually create it, then something is wrong
                    if (!bWaitForInit)
                    {
                        // If another process already created the name, this one does not own it,
                        // and the exception sends control to the general catch.
                        throw new InvalidOperationException("Failed to create mutex");
                    }

                    initialized = true;
                }
                catch(AbandonedMutexException)
                {
                    // If we abandoned a mutext, other processes should just wait
                    // anyway. We might want to consider releasing ownership
                    // in this case since no one is obligated to do it.
                    if (mutexInstance != null)
                    {
                        // An abandoned mutex is owned after the exception, so it is released
                        // before disposal and creation is retried on the next pass.
                        mutexInstance.ReleaseMutex();
                        ((IDisposable)mutexInstance).Dispose();
                        mutexInstance = null;
                    }
                    else
                        initialized = true;
                }
                catch (Exception)
                {
                    // Something didn't work, clear out the mutex to the best of
                    // our ability
                    if (mutexInstance != null)
                    {
                        if (bWaitForInit)
                            mutexInstance.ReleaseMutex();
                        ((IDisposable)mutexInstance).Dispose();
                        mutexInstance = null;
                    }
                    // Any other failure ends the loop; with no mutex held, the finally block below
                    // turns it into "Failed to initialize".
                    initialized = true;
                }
                finally
                {
                    // The finally block also runs after a successful try, so this is where the
                    // owned mutex is recorded; Add throws if the name is already present.
                    if (mutexInstance == null)
                        throw new InvalidOperationException("Failed to initialize");

                    // Save our release mutex so that we can easily release it later
                    // knowing that we own it at that time.
                    mutexes.Add(name, mutexInstance);
                }
            }
        }

        /// <summary>
        /// Method to signal that the startup is complete by releasing the mutex.
        /// </summary>
        /// <param name="name">name of the mutex to use</param>
        public static void StartupCompleted(string name)
        {
            // Only a mutex created by Initialize in this process is released; unknown names are
            // ignored.
            Mutex mutexInstance = GetMutex(name);
            if (mutexInstance != null)
            {
                // ReleaseMutex must run on the thread that called Initialize, because mutex
                // ownership belongs to a thread.
                mutexInstance.ReleaseMutex();
                // The handle is removed from the dictionary but not closed here.
                mutexes.Remove(name);
            }
        }

        /// <summary>
        /// Method to allow a process to wait on a named mutex
        /// </summary>
        /// <param name="name">name of the mutex to use</param>
        public static bool Wait(string name)
        {
            bool bWaitResult = false;
            Mutex g = null;

            // Might need to wait for the creator to create the mutex
            for (int i = 0; i < 2 && (g==null); i++)
            {
                // Two tries 500 ms apart give the creating process about one second to create the
                // mutex before this call gives up and returns false.
                Thread.Sleep(500);
                try
                {
                    g = Mutex.OpenExisting(typeof(StartupSynchronizer).FullName + "," + name);
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    g = null;
                }
            }

            if (g != null)
            {
                try
                {
                    // Waits up to 60 s (1000 * 60 ms) for the creator to release; false means a
                    // timeout. An abandoned mutex throws out of this call.
                    bWaitResult = g.WaitOne(1000 * 60, false);
                }
                finally
                {
                    if (bWaitResult)
                    {
                        // The mutex was acquired only to learn that startup has finished, so it is
                        // released at once for other waiters.
                        g.ReleaseMutex();
                    }
                    g.Close();
                }
            }

            return bWaitResult;
        }

        private static Mutex GetMutex(string name)
        {
            Mutex mutexInstance = null;
            if (mutexes.ContainsKey(name))
            {
                mutexInstance = mutexes[name];
            }

            return mutexInstance;
        }
    }
}
