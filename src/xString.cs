namespace AlsaVik
{
    public class xString
    {
        /// <summary>
        /// Joins the values with ','; a null value gives an empty part.
        /// </summary>
        public static string ToString(params object[] Values)
        {
            return string.Join(",", Values);
        }
    }
}
