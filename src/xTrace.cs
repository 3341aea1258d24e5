/*
 * Records entry and exit of traced scopes into a shared, bounded message queue: creating an xTrace
 * logs the calling method with a > marker, and disposing it logs the same method with a < marker
 * and the time elapsed since creation. The nesting depth of each thread lives in sThreads and sets
 * how many tab characters come before the marker, so construction and Dispose must pair on the
 * same thread for the lines to align. Each live instance sits in sActives under its ID until
 * managed Dispose removes it. The first construction starts one background thread, which wakes
 * every second to check open entries against SlowFuncDelayTime and to drop records of ended
 * threads. Queued lines leave through Clear, DumpConsole or DumpFile, or are dropped by Enqueue
 * once over the limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace AlsaVik
{
    /// <summary>
    /// Class for trace the functions
    /// </summary>
    public class xTrace : IDisposable
    {
        /// <summary>
        /// Per-thread record created on that thread's first trace; Layer counts its open traces,
        /// and Thread lets ThreadCheckTime see that the thread has ended.
        /// </summary>
        public class xThread
        {
            public System.Threading.Thread Thread { get; set; }
            public int Layer { get; set; }

            public xThread(System.Threading.Thread thread)
            {
                Thread = thread;
                Layer  = 0;
            }
        }

        /// <summary>
        /// Open-trace entry kept in sActives from construction until managed Dispose;
        /// ThreadCheckTime compares CreateTime with the current xTime.Now() value.
        /// </summary>
        public class xActive
        {
            public double CreateTime { get; set; }
            public int ID { get; set; }

            public xActive(double create_time, int id)
            {
                CreateTime  = create_time;
                ID          = id;
            }
        }

        /// <summary>
        /// Background watcher running ThreadCheckTime; set once under lock(sActives) and never
        /// cleared.
        /// </summary>
        private static Thread    sThread          = null;

        /// <summary>
        /// Upper bound on queued lines, enforced by Enqueue one removal at a time.
        /// </summary>
        private static int       sMaxLogSize      = 10000;    // 最大记录值
        /// <summary>
        /// Age threshold for open traces, in the same units as xTime.Now(), because ThreadCheckTime
        /// compares it with Now minus CreateTime.
        /// </summary>
        private static double    sSlowFuncDelayTime = 1;      // 超时函数

        /// <summary>
        /// Shared FIFO of formatted lines; it is also the monitor taken by the MaxLogSize and
        /// SlowFuncDelayTime properties.
        /// </summary>
        protected static Queue<string>                    sMessages   = new Queue<string>();
        /// <summary>
        /// Open traces keyed by ID; the C# lock on this object also guards sID and the start of
        /// sThread.
        /// </summary>
        protected static Dictionary<long, xActive>        sActives    = new Dictionary<long, xActive>();
        /// <summary>
        /// Per-thread nesting records keyed by ManagedThreadId.
        /// </summary>
        private   static Dictionary<int, xThread>         sThreads    = new Dictionary<int, xThread>();
        /// <summary>
        /// Next trace ID, starting at 0 and taken once per construction.
        /// </summary>
        private static int sID = 0;
        private int      ID;
        /// <summary>
        /// xTime.Now() value taken in the constructor; Dispose subtracts it to report the elapsed
        /// time.
        /// </summary>
        private double   CreateTime;

        /// <summary>
        /// Set at the end of Dispose(bool), so any later call returns at once.
        /// </summary>
        private         bool            IsDispose   = false;


        /// <summary>
        /// The setter does not trim the queue; a new limit takes effect at the next Enqueue.
        /// </summary>
        public static int MaxLogSize
        {
            get
            {
                lock (sMessages)
                    return(sMaxLogSize);
            }

            set
            {
                lock (sMessages)
                    sMaxLogSize = value;
            }
        }

        public static double SlowFuncDelayTime
        {
            get
            {
                lock (sMessages)
                    return(sSlowFuncDelayTime);
            }

            set
            {
                lock (sMessages)
                    sSlowFuncDelayTime = value;
            }
        }

        /// <summary>
        /// Clear all message
        /// </summary>
        public static void Clear()
        {
            // Discards every queued line without writing it anywhere.
            xEntity.Lock(sMessages);
            try
            {
                try
                {
                    sMessages.Clear();
                }
                catch (Exception) { }
            }
            finally
            {
                xEntity.Unlock(sMessages, true);
            }
        }

        /// <summary>
        /// Write message to console
        /// </summary>
        public static void DumpConsole()
        {
            // Drains the queue oldest first, so a later dump shows only lines queued after this
            // call.
            xEntity.Lock(sMessages);
            try
            {
                try
                {
                    while (sMessages.Count > 0)
                    {
                        string Log;
                        Log = sMessages.Dequeue();
                        System.Console.WriteLine(Log);
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                xEntity.Unlock(sMessages, true);
            }
        }

        /// <summary>
        /// Write message to file
        /// </summary>
        /// <param name="title">Title of file</param>
        public static void DumpFile(string title)
        {
            // Does nothing when the queue is empty; otherwise trace.log in the current working
            // directory is created or truncated, so each dump replaces the previous file contents.
            xEntity.Lock(sMessages);
            try
            {
                try
                {
                    int Size;

                    Size = sMessages.Count;
                    if (Size > 0)
                    {
                        using (FileStream st = new FileStream("trace.log", FileMode.Create))
                        {
                            using (StreamWriter sw = new StreamWriter(st, System.Text.Encoding.UTF8))
                            {
                                sw.WriteLine("------------------------------------------------------------------");
                                // Header: the current UTC time, then the title on its own line.
                                sw.WriteLine(DateTime.UtcNow + "\r\n" + title);
                                sw.WriteLine("------------------------------------------------------------------");

                                while (Size > 0)
                                {
                                    string Log;

                                    Log = sMessages.Dequeue();
                                    sw.WriteLine(Log);

                                    // Count is read again after each Dequeue, so the loop ends
                                    // when the queue is empty.
                                    Size = sMessages.Count;
                                }
                                sw.Flush();
                                sw.Close();
                            }
                            st.Close();
                        }
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                xEntity.Unlock(sMessages, true);
            }
        }

        /// <summary>
        /// Write message to database
        /// </summary>
        /// <param name="title">Title of database</param>
        public static void DumpDB(string title)
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public xTrace()
        {

            // Every step sits inside a catch-all, so a failure partway leaves the earlier steps
            // done and the later ones skipped, with no error reaching the caller.
            try
            {
                // This check runs under a lock, so two first constructions at once start one
                // watcher. It is a background thread, so it does not keep the program running.
                lock (sActives)
                {
                    if (sThread == null)
                    {
                        sThread = new Thread(ThreadCheckTime);
                        sThread.IsBackground = true;
                        sThread.Start();
                    }
                }

                int ThreadID = Thread.CurrentThread.ManagedThreadId;

                // The thread is registered before AddLayer, which returns 0 for a thread it cannot
                // find, under the same lock as every other use of sThreads.
                xEntity.Lock(sThreads);
                try
                {
                    try
                    {
                        if (!sThreads.ContainsKey(ThreadID))
                        {
                            sThreads[ThreadID] = new xThread(Thread.CurrentThread);
                        }
                    }
                    catch (Exception) { }
                }
                finally
                {
                    xEntity.Unlock(sThreads, true);
                }

                //
                // Layer
                //
                string Layer = "";

                // AddLayer returns the depth before its increment: the first trace on a thread
                // gets no tab, and one created while that trace is still open gets one tab.
                int CurrentLayer = AddLayer(ThreadID);
                for (int iLayer = 0; iLayer < CurrentLayer; iLayer++)
                {
                    Layer += "\t";
                }

                //
                // ID
                //
                lock (sActives)
                    ID = sID++;

                //
                // Header
                //
                StackTrace   Caller = new StackTrace(true);
                // Frame 0 is this constructor, so frame 1 is the method that created the trace.
                StackFrame[] Frames = Caller.GetFrames();

                // Example: ID 42 on thread 7 at depth 1 gives 0000000042:<time>:00007, then a tab,
                // then >Foo::Bar; d10 and d05 pad the numbers with zeros.
                string Message = ID.ToString("d10") + ":" + xTime.GmtNowToString() + ":" + ThreadID.ToString("d05") + Layer + ">" + Frames[1].GetMethod().ReflectedType.Name + "::" + Frames[1].GetMethod().Name;

                // Taken after the stack walk, so the cost of that walk is not counted in the
                // elapsed time.
                CreateTime = xTime.Now();
                Enqueue(Message);

                //
                // Active
                //
                xEntity.Lock(sActives);
                try
                {
                    try
                    {
                        // The indexer overwrites an existing key instead of throwing.
                        sActives[ID] = new xActive(CreateTime, ID);
                    }
                    catch (Exception) { }
                }
                finally
                {
                    xEntity.Unlock(sActives, true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// With managed false, Dispose(bool) writes no exit line and removes nothing; it only sets
        /// IsDispose.
        /// </summary>
        ~xTrace()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) later for an instance that is
            // already disposed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool managed)
        {
            // IsDispose is set after the try even when logging throws, so a second call never logs
            // twice.
            if (IsDispose)
                return;

            try
            {
                if (managed)
                {
                    //
                    // ThreadID
                    //
                    int ThreadID = Thread.CurrentThread.ManagedThreadId;

                    //
                    // Time
                    //
                    double TimeOut = xTime.Now();

                    //
                    // Layer
                    //
                    string Layer = "";

                    // SubLayer decrements before it returns, so the exit line gets the same tab
                    // count as its entry line: depth 2 becomes 1 and one tab is written. This only
                    // matches when Dispose runs on the thread that constructed the trace.
                    int CurrentLayer = SubLayer(ThreadID);
                    for (int iLayer = 0; iLayer < CurrentLayer; iLayer++)
                    {
                        Layer += "\t";
                    }

                    //
                    // Caller
                    //
                    StackTrace Caller = new StackTrace(true);
                    // Frame 0 is Dispose(bool) and frame 1 is Dispose(), so frame 2 is the method
                    // that called Dispose, such as the one holding a using block.
                    StackFrame[] Frames = Caller.GetFrames();

                    // The suffix after => is TimeOut minus CreateTime in xTime.Now() units; for
                    // example, 10.25 minus 10.0 gives 0.25.
                    string Message = ID.ToString("d10") + ":" + xTime.GmtNowToString() + ":" + ThreadID.ToString("d05")  + Layer + "<" + Frames[2].GetMethod().ReflectedType.Name + "::" + Frames[2].GetMethod().Name + "=>" + (TimeOut - CreateTime);

                    Enqueue(Message);

                    xEntity.Lock(sActives);
                    try
                    {
                        try
                        {
                            // Dictionary.Remove returns false for a missing key rather than
                            // throwing.
                            sActives.Remove(ID);
                        }
                        catch { }
                    }
                    finally
                    {
                        xEntity.Unlock(sActives, true);
                    }
                }
            }
            catch (Exception) { }

            IsDispose = true;
        }



        /// <summary>
        /// Enqueue one message
        /// </summary>
        /// <param name="message">Message</param>
        public static void Enqueue(string message)
        {
            // One line is dropped per call, so the queue holds at most MaxLogSize entries while
            // the limit stays unchanged; with the default of 10000, the 10001st line pushes out
            // the oldest.
            xEntity.Lock(sMessages);
            try
            {
                try
                {
                    sMessages.Enqueue(message);
                    if (sMessages.Count > sMaxLogSize)
                        sMessages.Dequeue();
                }
                catch (Exception) { }
            }
            finally
            {
                xEntity.Unlock(sMessages, true);
            }
        }




        /// <summary>
        /// Returns the depth of the thread before incrementing it; a thread missing from sThreads
        /// raises KeyNotFoundException, which is caught here, so the result is 0 and nothing
        /// changes.
        /// </summary>
        public int AddLayer(int thread_id)
        {
            xEntity.Lock(sThreads);
            try
            {
                xThread Data = sThreads[thread_id];
                return(Data.Layer++);
            }
            catch(Exception) 
            { 
                return(0); 
            }
            finally
            {
                xEntity.Unlock(sThreads, true);
            }
        }

        /// <summary>
        /// Decrements first and returns the new depth; a thread that is not registered yields 0.
        /// </summary>
        public int SubLayer(int thread_id)
        {
            xEntity.Lock(sThreads);
            try
            {
                xThread Data = sThreads[thread_id];
                return(--Data.Layer);
            }
            catch(Exception)
            {
                return(0);
            }
            finally
            {
                xEntity.Unlock(sThreads, true);
            }
        }


        /// <summary>
        /// Thread for check time
        /// </summary>
        public void ThreadCheckTime()
        {
            // Runs forever on the background thread and wakes every 1000 ms; it is an instance
            // method but uses only static state.
            while(true)
            {
                Thread.Sleep(1000);

                double Now = xTime.Now();
                bool   Valid = false;

                xEntity.Lock(sActives);
                try
                {
                    try
                    {
                        int iCount = 0;
                        // iCount is checked after the age test, so at most ten entries are
                        // examined per pass, in dictionary enumeration order.
                        foreach(xActive Active in sActives.Values) 
                        {
                            if (Now - Active.CreateTime > sSlowFuncDelayTime)
                            {
                                Valid = true;
                                break;
                            }

                            iCount++;
                            if (iCount >= 10)
                                break;
                        }
                    }
                    catch(Exception) { }
                }
                finally
                {
                    xEntity.Unlock(sActives, true);
                }

                xEntity.Lock(sThreads);
                try
                {
                    try
                    {
                        int ID = 0;
                        // Removes at most one entry of a thread that has ended per pass, and only
                        // when its key is greater than 0.
                        foreach (KeyValuePair<int, xThread> Item in sThreads)
                        {
                            // The key is only noted here and removed after the loop, because
                            // changing a Dictionary during foreach throws
                            // InvalidOperationException.
                            if (!Item.Value.Thread.IsAlive)
                            {
                                ID = Item.Key;
                            }
                        }
                        if (ID > 0)
                        {
                            sThreads.Remove(ID);
                        }
                    }
                    catch(Exception) { }
                }
                finally
                {
                    xEntity.Unlock(sThreads, true);
                }
            }
        }
    }
}
