// Stand-in for the MBS server, which can't be had here: a console program serving a layout file.
using System;
using System.IO;

namespace MbsServer
{
    public static class Program
    {
        /// <summary>
        /// Serves the layout file given, or the sample layout.txt beside the program, on 127.0.0.1
        /// ports 31285 (commands) and 31286 (events) until "close" is typed or the input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            string layout = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.txt");
            cMbsServer server = new cMbsServer(layout, 31285, 31286);
            server.Start();
            Console.WriteLine("MBS stand-in serving {0} on 127.0.0.1:31285 and 31286; type close to close the project.", layout);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "close")
            {
            }
            server.Close();
        }
    }
}
