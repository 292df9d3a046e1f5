using System;
using System.Collections.Generic;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Helper class for inter-application shutdown sequencing using a named mutex.
    /// </summary>
    public class ShutdownSequencer
    {
        /// <summary>
        /// Separate from StartupSynchronizer's dictionary; holds only mutexes this process created
        /// and owns, keyed by name.
        /// </summary>
        static Dictionary<string, Mutex> mutexes = new Dictionary<string, Mutex>();

        /// <summary>
        /// Initialize the shutdown sequencer by creating a named mutex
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
            while (!initialized)
            {
                try
                {
                    // Create new named mutex
                    bool bWaitForInit;
                    // Initial ownership is requested; the name is prefixed with this type's full
                    // name, which keeps it apart from startup names.
                    mutexInstance = new Mutex(true, typeof(ShutdownSequencer).FullName + "," + name, out bWaitForInit);

                    // If we didn't actually create it, then something is wrong
                    if (!bWaitForInit)
                    {
                        // If the name already exists, this process does not own it, and control
                        // goes to the general catch, which ends without a mutex.
                        ((IDisposable)mutexInstance).Dispose();
                        mutexInstance = null;
                        throw new InvalidOperationException("Failed to create mutex");
                    }

                    initialized = true;
                }
                catch (AbandonedMutexException)
                {
                    // If we abandoned a mutext, other processes should just wait
                    // anyway. We might want to consider releasing ownership
                    // in this case since no one is obligated to do it.
                    if (mutexInstance != null)
                    {
                        // After an abandoned-mutex exception this thread owns the mutex, so it is
                        // released before disposal and creation is retried.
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
                        mutexInstance.ReleaseMutex();
                        ((IDisposable)mutexInstance).Dispose();
                        mutexInstance = null;
                    }
                    // Any other failure stops the loop; the finally block below throws because no
                    // mutex is held.
                    initialized = true;
                }
                finally
                {
                    // The finally block runs on success as well, so the owned mutex is stored
                    // here; Add throws if the name is already registered.
                    if (mutexInstance == null)
                        throw new InvalidOperationException("Failed to initialize");

                    // Save our release mutex so that we can easily release it later
                    // knowing that we own it at that time.
                    mutexes.Add(name, mutexInstance);
                }
            }
        }

        /// <summary>
        /// Method to signal that the shutdown is complete by releasing the mutex.
        /// </summary>
        /// <param name="name">name of the mutex to use</param>
        public static void ShutdownComplete(string name)
        {
            Mutex mutexInstance = GetMutex(name);
            if (mutexInstance != null)
            {
                // Must run on the same thread that called Initialize, since mutex ownership
                // belongs to a thread.
                mutexInstance.ReleaseMutex();
                mutexes.Remove(name);
            }
        }

        /// <summary>
        /// Method to allow a process to wait on a named mutex
        /// </summary>
        /// <param name="name">name of the mutex to use</param>
        ///<param name="abort">a WaitHandle that can be used to abort the operation</param>
        public static bool Wait(WaitHandle abort, string name)
        {
            bool bWaitResult = false;
            Mutex g = null;

            // Might need to wait for the creator to create the mutex
            for (int i = 0; i < 120 && (g == null); i++)
            {
                // Up to 120 tries 500 ms apart, about 60 s, for the other process to create the
                // mutex; the abort handle is not checked during this polling.
                Thread.Sleep(500);
                try
                {
                    g = Mutex.OpenExisting(typeof(ShutdownSequencer).FullName + "," + name);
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
                    try
                    {
                        // abort is used to stop the wait process
                        int waitResult = WaitHandle.WaitAny(new WaitHandle[] { g, abort });
                        // Index 0 is the mutex; index 1 means abort was signalled and the result
                        // stays false.
                        if (waitResult == 0)
                            bWaitResult = true;
                    }
                    catch (AbandonedMutexException)
                    {
                        // If a mutex is somehow abandoned, we should now own it.
                        // We should close it ASAP.
                        bWaitResult = true;
                    }
                }
                finally
                {
                    if (bWaitResult)
                    {
                        // Release only when ownership was gained, either by a normal acquire or by
                        // an abandoned-mutex exception.
                        g.ReleaseMutex();
                    }

                    // Sleep only so that we don't close the mutex before it has been opened
                    // and picked up by another waiting process.
                    g.Close();
                    // One extra second is spent after every successful open, whatever the result
                    // of the wait.
                    Thread.Sleep(1000);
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
