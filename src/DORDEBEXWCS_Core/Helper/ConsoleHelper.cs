/*
 * Writes whole lines in a color. The lock makes setting the color, writing and resetting one step,
 * so lines from concurrent threads keep their own color. The two public methods differ only in
 * their default color.
 */
namespace DORDEBEXWCS_Core.Helper
{
    public static class ConsoleHelper
    {
        private static readonly object _lock = new object();

        public static void WriteSuccessLine(string str, ConsoleColor color = ConsoleColor.Green)
        {
            WriteColorLine(str, color);
        }

        public static void WriteErrorLine(string str, ConsoleColor color = ConsoleColor.Red)
        {
            WriteColorLine(str, color);
        }

        private static void WriteColorLine(string str, ConsoleColor color)
        {
            lock (_lock)
            {
                Console.ForegroundColor = color;
                Console.WriteLine(str);
                Console.ResetColor();
            }
        }
    }
}
