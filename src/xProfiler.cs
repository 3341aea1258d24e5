/*
 * Declares a name and start time as protected static fields, shared by all subclasses.
 */
namespace AlsaVik
{
    public class xProfiler
    {
        protected static string s_name;
        protected static double s_start_time;
    }
}
