/*
 * Keeps a shared list of threads and, on request, writes every listed thread's stack trace to a
 * numbered text file. DumpStacks suspends each listed thread other than the caller and waits a
 * second. It then walks each thread's frames, writing type, method, file and line, and finally
 * resumes only the threads it suspended itself. A thread appears in the dump only if code
 * elsewhere has added it to Threads.
 */
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
    /// Class to handle reporting on the state of all the managed threads open
    /// </summary>
   public class ManagedThreads
   {
      public static ArrayList Threads = new ArrayList();
      /// <summary>
      /// Appended to the file name and increased after each file is opened, so repeated dumps in
      /// one process write RSA6100aDump0.txt, RSA6100aDump1.txt and so on.
      /// </summary>
      private static int fileId = 0;

      public static void DumpStacks()
      {
         StreamWriter f = null;
         try
         {
            f = new StreamWriter(@"c:\RSA6100aDump" + fileId + ".txt");            
            fileId++;
            // One flag per listed thread recording whether this call suspended it; the calling
            // thread, a thread already suspended beforehand, or one whose Suspend threw stays
            // false and is not resumed at the end.
            bool[] runningThread = new bool[Threads.Count];

            // Suspend everything so the stack traces are accurate
            for (int i=0; i<Threads.Count; i++)
            {
               Thread runThread = Threads[i] as Thread;               
               bool needsResume = runThread != Thread.CurrentThread;
               runningThread[i] = (runThread.ThreadState != System.Threading.ThreadState.Suspended) && needsResume;
               if (needsResume)
               {
                  try
                  {
                     runThread.Suspend();
                  }
                  catch (Exception ex)
                  {
                     runningThread[i] = false;
                     f.WriteLine("\nException while suspending thread " + runThread.Name + "\n" + ex.Message);
                  }
               }
            }

            GC.Collect();
            Thread.Sleep(1000); // give suspended items a chance to Suspend

            foreach (Thread runThread in Threads)
            {
               f.WriteLine("********** Stack Trace for " + runThread.Name + " *****************");
               try
               {
                  StackTrace trace = null;
                  if (runThread == Thread.CurrentThread)
                  {
                     trace = new StackTrace(true);
                  }
                  else
                  {
                     // This constructor needs the target thread suspended, which the first loop
                     // arranges; any failure is written to the file and the loop moves on to the
                     // next thread.
                     trace = new StackTrace(runThread, true);
                  }
                  f.WriteLine("");
                  for (int i=0; i<trace.FrameCount; i++)
                  {
                     StackFrame frame = trace.GetFrame(i);
                     if (frame != null)
                     {
                        string line = string.Empty;
                        MethodBase method = frame.GetMethod();                     
                        if (method != null)
                        {
                           if (method.DeclaringType != null)
                              line += method.DeclaringType.Name + ".";
                           line += method.Name;
                        }
                        // When debug symbols are missing, the file name is null and prints as
                        // empty, and the line number is 0.
                        line += " file:" + frame.GetFileName() + " line:" + frame.GetFileLineNumber();
                        f.WriteLine(line);
                     }
                  }
                  f.WriteLine("");
               }
               catch (Exception e)
               {
                  f.WriteLine("\nProblem getting stack trace\n" + e.Message);
               }
            }

            // Turn the other threads back on
            for (int i=0; i<Threads.Count; i++)
            {
               Thread runThread = Threads[i] as Thread;
               if (runningThread[i])
               {
                  try
                  {
                     runThread.Resume();
                  }
                  catch
                  {
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Errors not caught per thread end up here; the finally block still flushes and closes
            // the file if it was opened.
            MessageBox.Show("Unable to Dump Stack Traces\n" + ex.Message);
         }
         finally
         {
            if (f != null)
            {
               f.Flush();
               f.Close();
            }
         }
      }
   }
}
