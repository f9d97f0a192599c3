/*
 * Gives each test a fresh server and a connected shared client: the constructor starts the server,
 * subscribes the event buffer and connects, and Dispose undoes those steps in reverse.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using MbsServer;
using Xunit;

namespace MBSControl.Tests
{
    /// <summary>
    /// Starts the stand-in server on the sample layout, on ports of its own, and connects
    /// cMBS.Instance to it; the events that arrive are kept for WaitForEvent.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        private static int mNextPort = 41000;
        private readonly BlockingCollection<string> mEvents = new BlockingCollection<string>();
        protected readonly int Port;
        protected readonly cMbsServer Server;
        protected readonly cMBS Mbs = cMBS.Instance;

        protected ServerTest()
        {
            // Interlocked.Add returns the new value, so the first instance gets 41002 and 41003,
            // and a step of 2 keeps port pairs from overlapping across instances.
            Port = Interlocked.Add(ref mNextPort, 2);
            string layout = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.txt");
            Server = new cMbsServer(layout, Port, Port + 1);
            Server.Start();
            Mbs.Client.UpdateEventText += mEvents.Add;
            Assert.True(Mbs.Client.Connect("localhost", Port, Port + 1));
        }

        protected string WaitForEvent(string code)
        {
            string line;
            // Each take waits up to 5000 ms, and lines with other codes are discarded along the
            // way.
            while (mEvents.TryTake(out line, 5000))
            {
                if (line.Split(';')[0] == code)
                    return line;
            }
            return null;
        }

        public void Dispose()
        {
            // Mbs is a shared singleton, so without unsubscribing, later tests' events would also
            // fill this buffer.
            Mbs.Client.UpdateEventText -= mEvents.Add;
            Mbs.Client.Disconnect();
            Server.Stop();
        }
    }
}
