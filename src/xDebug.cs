/*
 * Static logging helpers that format a message with the calling stack frames, send it to Unity's
 * console and, when IsDump is set, append it to a log file. Log, LogWarning and LogError all build
 * their text through LogToString. Their params overloads pass a default depth so the frames of the
 * logging methods themselves are skipped. LogLimit counts calls per key in a shared dictionary and
 * forwards only the first Limit of them to Log. Dump serialises file writes on sLock, and
 * CallFunctionPos supplies the short caller position that xException puts in front of its message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace AlsaVik
{
    public class xDebug
    {
        /// <summary>
        /// Only Log checks this flag; LogWarning and LogError always write to the console.
        /// </summary>
        public static bool IsOutLog = false;
        /// <summary>
        /// When true, every message that reaches the console through these methods is also appended
        /// to a file by Dump.
        /// </summary>
        public static bool IsDump = false;
        public static string Header = "AlsaVik";

        /// <summary>
        /// Held by Dump around each file write so that messages from different threads are not
        /// interleaved in the file.
        /// </summary>
        public static object sLock = new object();

        /// <summary>
        /// Calls seen so far for each LogLimit key; it is locked on itself, apart from sLock.
        /// </summary>
        static Dictionary<string, int> sLimit = new Dictionary<string, int>();

        public static void Log(params object[] Values)
        {
            // Depth 3 skips LogToString, Log(int, ...) and this overload, so the first frame
            // printed is the caller.
            Log(3, Values);
        }

        public static void Log(int StartDepth, params object[] Values)
        {
            if (IsOutLog)
            {
                string Message = LogToString(StartDepth, Values);
    
                UnityEngine.Debug.Log(Message);

                // Dump runs only inside the IsOutLog check here, so Log writes nothing to file
                // while IsOutLog is false.
                if (IsDump)
                    Dump(Message);
            }
        }

        public static void LogWarning(params object[] Values)
        {
            LogWarning(3, Values);
        }

        public static void LogWarning(int StartDepth, params object[] Values)
        {
            string Message = LogToString(StartDepth, Values);
            UnityEngine.Debug.LogWarning(Message);

            if (IsDump)
                Dump(Message);
        }

        public static void LogError(params object[] Values)
        {
            LogError(3, Values);
        }

        public static void LogError(int StartDepth, params object[] Values)
        {
            string Message = LogToString(StartDepth, Values);
            UnityEngine.Debug.LogError(Message);

            if (IsDump)
                Dump(Message);
        }

        public static void LogLimit(string Key, object Values, int Limit = 1)
        {
            // Depth 4 is one more than Log's default because this overload adds a frame of its own
            // between the caller and LogToString.
            LogLimit(4, Key, Values, Limit);
        }

        public static void LogLimit(int StartDepth, string Key, object Values, int Limit = 1)
        {
            bool Flag = false;
            int Count = 0;

            lock (sLimit)
            {
                // Count is 0 on the first call for a key; with Limit 2 the first two calls log and
                // the third reads 2 and does not.
                if (sLimit.TryGetValue(Key, out Count))
                {
                    if (Count < Limit)
                        Flag = true;
                }
                else
                {
                    Flag = true;
                }

                // The count is stored even for suppressed calls, so it keeps rising and the key
                // stays silent for the rest of the run; a new key always logs once, even with
                // Limit 0.
                sLimit[Key] = ++Count;
            }

            // Logging happens after the lock is released, so console and file output never hold
            // sLimit.
            if (Flag)
                xDebug.Log(StartDepth, Values);
        }

        public static string LogToString(int StartDepth, params object[] Values)
        {
            StringBuilder Info = new StringBuilder();
            // The trace starts at this method, so frame 0 is LogToString and StartDepth counts
            // from here.
            StackTrace trace = new StackTrace(true);
            StackFrame[] frames = trace.GetFrames();

            Info.AppendFormat("[{0}] [{1}] {2}\n", xTime.NowToStringM(), Header, xString.ToString(Values));

            int Size = frames.Length;

            // At most two frames are printed: with StartDepth 3 and a 10-frame trace, Size becomes
            // 5 and frames 3 and 4 are shown; a shorter trace stops at its end, and a StartDepth
            // past the end prints none.
            if (StartDepth + 2 < frames.Length)
                Size = StartDepth + 2;

            for (int i = StartDepth; i < Size; i++)
            {
                StackFrame sf = frames[i];

                StringBuilder sb = new StringBuilder();
                ParameterInfo[] ps = sf.GetMethod().GetParameters();
                int c = 0;

                foreach (ParameterInfo p in ps)
                {
                    if (c != 0)
                        sb.Append(',');
 
                    sb.Append(p.ToString());
                    c++;
                }

                // File name and line come from debug information and can be null or 0 for a frame
                // that has none.
                Info.AppendFormat(" ⇒ {0}.{1}({2}) ▶ {3}:{4}\n",
                    sf.GetMethod().ReflectedType.Name,
                    sf.GetMethod().Name,
                    sb,
                    sf.GetFileName(),
                    sf.GetFileLineNumber());
            }
            Info.AppendFormat("-------------------------\n");

            return Info.ToString();
        }

        public static string StackTrace()
        {
            // Lists every frame from this method outward, one per line with CRLF endings and no
            // parameter lists.
            StackTrace trace = new StackTrace(true);
            StackFrame[] frames = trace.GetFrames();

            StringBuilder Message = new StringBuilder();

            foreach (StackFrame frame in frames)
                Message.AppendFormat("{0}.{1}({2}:{3})\r\n",
                    frame.GetMethod().ReflectedType.Name,
                    frame.GetMethod().Name,
                    frame.GetFileName(),
                    frame.GetFileLineNumber());

            return Message.ToString();
        }

        public static string CallFunctionPos(int StartDepth, bool AfterDepth = false)
        {
            string r;

            try
            {
                // Frame 0 is CallFunctionPos itself, so StartDepth 1 names its direct caller and 2
                // the caller's caller, which is the depth xException passes.
                StackTrace trace = new StackTrace(true);
                StackFrame[] frames = trace.GetFrames();
                StringBuilder sb = new StringBuilder();

                if (AfterDepth)
                {
                    int Index = 0;

                    foreach (StackFrame frame in frames)
                    {
                        // The walk stops at the first frame without a file name, so frames beyond
                        // it are omitted even if they have one.
                        if (frame.GetFileName() == null)
                            break;

                        // Frames from StartDepth outward are joined with " <= ", innermost first,
                        // e.g. "A.Run.10 <= B.Main.4" when B.Main calls A.Run.
                        if (Index >= StartDepth)
                        {
                            if (Index > StartDepth)
                                sb.Append(" <= ");
                            
                            sb.Append(frame.GetMethod().ReflectedType.Name);
                            sb.Append('.');
                            sb.Append(frame.GetMethod().Name);
                            sb.Append('.');
                            sb.Append(frame.GetFileLineNumber());
                        }

                        Index++;
                    }
                }
                else
                {
                    // A StartDepth beyond the trace throws here, and the exception text becomes
                    // the result.
                    StackFrame frame = frames[StartDepth];

                    sb.Append(frame.GetMethod().ReflectedType.Name);
                    sb.Append('.');
                    sb.Append(frame.GetMethod().Name);
                    sb.Append('.');
                    sb.Append(frame.GetFileLineNumber());
                }

                r = sb.ToString();
            }
            catch (ThreadAbortException te)
            {
                throw te;
            }
            catch (Exception ex)
            {
                // Any other failure is returned as the position string instead of propagating, so
                // building an xException message does not throw from here.
                r = ex.ToString();
            }

            return r;
        }

        public static void Dump(string Message, string FileName = null)
        {
            // Monitor.Exit in finally releases the lock on every path, including the early return
            // in the catch.
            Monitor.Enter(sLock);

            try
            {
                // The default name is relative, so it resolves against the process's current
                // directory; FileMode.Append creates the file if missing and writes at its end.
                if (FileName == null)
                    FileName = string.Format("{0}-{1}.log", Header, xTime.DateToString(DateTime.Now));

                //for ios 저장단위는 PersitantPath는 Documents폴더에만 저장가능하여 Application.internalAppPath를 사용할수없다
                using (FileStream fs = new FileStream(FileName, FileMode.Append))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.WriteLine(Message);
                    sw.Flush();
                    sw.Close();

                    fs.Close();
                }
            }
            catch (ThreadAbortException te)
            {
                throw te;
            }
            catch
            {
                // Any I/O failure is swallowed: the message is lost from the file and the caller
                // sees no exception.
                return;
            }
            finally
            {
                Monitor.Exit(sLock);
            }
        }
    }

}
