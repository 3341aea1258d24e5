/*
 * Each virtual method joins its arguments with commas through ValueToString and sends the line to
 * xDebug or, for Print, to standard output. A subclass that overrides one of them sends that kind
 * of message elsewhere.
 */
using System;

namespace AlsaVik
{
    /// <summary>
    /// Base of the library's plain classes: log output that a subclass may redirect.
    /// </summary>
    public class xObject
    {
        public virtual void Log(params object[] values)
        {
            xDebug.Log(ValueToString(values));
        }

        public virtual void Print(params object[] values)
        {
            Console.WriteLine(ValueToString(values));
        }

        public virtual void Warning(params object[] values)
        {
            xDebug.LogWarning(ValueToString(values));
        }

        public virtual void Error(params object[] values)
        {
            xDebug.LogError(ValueToString(values));
        }

        public static string ValueToString(params object[] values)
        {
            return xString.ToString(values);
        }
    }
}
