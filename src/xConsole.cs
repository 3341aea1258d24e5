using System;

namespace AlsaVik
{
    public class xConsole
    {
        /// <summary>
        /// Writes one line in the given colours and puts the previous colours back.
        /// </summary>
        public static void WriteColor(string Text, ConsoleColor Fore, ConsoleColor Back)
        {
            lock (typeof(xConsole))
            {
                ConsoleColor OldFore = Console.ForegroundColor, OldBack = Console.BackgroundColor;
                Console.ForegroundColor = Fore;
                Console.BackgroundColor = Back;
                Console.WriteLine(Text);
                Console.ForegroundColor = OldFore;
                Console.BackgroundColor = OldBack;
            }
        }
    }
}
