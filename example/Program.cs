// Example: uses MBSControl as its users do, against the MBS server (or its stand-in) on this machine.
using System;
using System.Threading;
using MBSControl;
using static MBSControl.MBS_Structures;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            cMBS mbs = cMBS.Instance;
            mbs.Client.UpdateEventText += text => Console.WriteLine("Event: " + text);
            mbs.Client.Connect();

            Console.WriteLine(mbs.GetInfo);
            Console.WriteLine("Server version: " + mbs.Info.Version);
            Console.WriteLine("Project: " + mbs.Project.Name);

            // The lists are the client's own and change with the next command, so copy them.
            foreach (string name in mbs.Object.GetList((int)cEnums.ObjectTyp.All).ToArray())
            {
                cEnums.ObjectTyp typ = (cEnums.ObjectTyp)mbs.Object.GetType(name);
                Coordinates pos = mbs.Object.GetPosition(name);
                Console.WriteLine("{0}: {1} at {2}; {3}; {4}", name, typ, pos.X, pos.Y, pos.Z);
            }

            Variable variable = mbs.Variable.GetList[0];
            mbs.Variable.SetValue(variable.name, variable.value + 1);
            string signal = mbs.Signal.GetList[0];
            mbs.Signal.SetState(signal, !mbs.Signal.GetState(signal));

            Console.WriteLine("{0} is now {1}", variable.name, mbs.Variable.GetValue(variable.name));
            Console.WriteLine("{0} is now {1}", signal, mbs.Signal.GetState(signal) ? "on" : "off");

            // Give the events time to arrive before the connection closes.
            Thread.Sleep(500);
            mbs.Client.Disconnect();
        }
    }
}
