// Stand-in for the MBS server, which can't be had here: it serves a layout read from a text file
// over the command and event ports, and renders and simulates nothing. No part of the library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MBSControl;

namespace MbsServer
{
    /// <summary>
    /// One item of the layout: an object, track, rolling stock, signal or control element.
    /// </summary>
    public class cItem
    {
        public int Typ;
        public double[] Position = new double[3], Rotation = new double[3], Size = { 1, 1, 1 };
        public double Scale = 1;
        public string Link = "";
        public List<string> Members = new List<string>();
        /// <summary>
        /// Null for an object that is not animated.
        /// </summary>
        public string Animation;
        public double[] Lengths = new double[0];
        public int ActiveLane, Lane, Direction, SpeedType;
        public string Track = "";
        public double RelPos, Speed, Value;
        public bool Lights;

        public cItem Copy()
        {
            return (cItem)MemberwiseClone();
        }
    }

    public class cMbsServer
    {
        #region ********** layout state
        private readonly object mLock = new object();
        private string mProjectId = "", mProjectName = "", mActiveCamera = "";
        private int mLengthUnit, mAngularUnit;
        private bool mAnimation, mSound, mTechView;
        private int[] mLight = new int[4];
        private Timer mCountdown;
        private Dictionary<string, double> mVariables = new Dictionary<string, double>();
        private Dictionary<string, cItem> mObjects = new Dictionary<string, cItem>();
        private Dictionary<string, cItem> mTracks = new Dictionary<string, cItem>();
        private Dictionary<string, cItem> mRollingStock = new Dictionary<string, cItem>();
        private Dictionary<string, cItem> mSignals = new Dictionary<string, cItem>();
        private Dictionary<string, cItem> mControls = new Dictionary<string, cItem>();
        private List<string> mCameras = new List<string>();
        private List<string> mSelection = new List<string>();
        #endregion

        #region ********** network state
        private readonly int mCommandPort, mEventPort;
        private TcpListener mCommandListener, mEventListener;
        private volatile bool mRunning;
        private List<TcpClient> mConnections = new List<TcpClient>();
        private List<StreamWriter> mEventWriters = new List<StreamWriter>();
        #endregion

        #region ********** layout file
        public cMbsServer(string layoutFile, int commandPort, int eventPort)
        {
            mCommandPort = commandPort;
            mEventPort = eventPort;
            foreach (string text in File.ReadAllLines(layoutFile))
            {
                string line = text.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] f = line.Split(';');
                cItem item = new cItem();
                switch (f[0])
                {
                    case "project": mProjectId = f[1]; mProjectName = f[2]; break;
                    case "variable": mVariables[f[1]] = ParseDouble(f[2]); break;
                    case "object":
                        item.Typ = ParseInt(f[2]); item.Position = Coords(f, 3); item.Size = Coords(f, 6);
                        mObjects[f[1]] = item;
                        break;
                    case "track":
                        item.Typ = ParseInt(f[2]); item.Lengths = f.Skip(3).Select(ParseDouble).ToArray();
                        mTracks[f[1]] = item;
                        break;
                    case "rollingstock":
                        item.Typ = ParseInt(f[2]); item.Track = f[3]; item.Lane = ParseInt(f[4]);
                        item.RelPos = ParseDouble(f[5]); item.Direction = ParseInt(f[6]);
                        mRollingStock[f[1]] = item;
                        break;
                    case "signal": item.Value = ParseInt(f[2]); mSignals[f[1]] = item; break;
                    case "control": item.Typ = ParseInt(f[2]); item.Value = ParseDouble(f[3]); mControls[f[1]] = item; break;
                    case "camera": mCameras.Add(f[1]); break;
                    case "animated": Find(mObjects, f[1]).Animation = "stopped"; break;
                    default: throw new FormatException("Unknown layout line: " + line);
                }
            }
            mActiveCamera = mCameras.FirstOrDefault() ?? "";
        }
        #endregion

        #region ********** commands
        /// <summary>
        /// Answers one command line: "1" and the result fields, or "0;message".
        /// </summary>
        public string Execute(string line)
        {
            try
            {
                string[] a = line.Split(';');
                lock (mLock)
                {
                    return string.Join(";", new[] { "1" }.Concat(Run((cEnums.Command)ParseInt(a[0]), a)));
                }
            }
            catch (Exception exp)
            {
                return "0;" + exp.Message.Replace(';', ',').Replace('\r', ' ').Replace('\n', ' ');
            }
        }

        private List<string> Run(cEnums.Command code, string[] a)
        {
            cItem o;
            switch (code)
            {
                case cEnums.Command.GetMbsVersion: return Fields(Assembly.GetExecutingAssembly().GetName().Version);
                case cEnums.Command.GetMbsApplicationPath: return Fields(Assembly.GetExecutingAssembly().Location);
                case cEnums.Command.GetOpenProjectId: return Fields(mProjectId);
                case cEnums.Command.GetOpenProjectName: return Fields(mProjectName);
                case cEnums.Command.GetLenghtUnit: return Fields(mLengthUnit);
                case cEnums.Command.SetLengthUnit: mLengthUnit = InRange(a[1], 4); return Fields();
                case cEnums.Command.GetAngularUnit: return Fields(mAngularUnit);
                case cEnums.Command.SetAngularUnit: mAngularUnit = InRange(a[1], 1); return Fields();
                case cEnums.Command.IsAnimationOn: return Fields(mAnimation);
                case cEnums.Command.SetAnimation: mAnimation = Flag(a[1]); return Fields();
                case cEnums.Command.IsSoundOn: return Fields(mSound);
                case cEnums.Command.SetSound: mSound = Flag(a[1]); return Fields();

                case cEnums.Command.ListOfVariables: return mVariables.SelectMany(v => Fields(v.Key, v.Value)).ToList();
                case cEnums.Command.GetValueOfVariable: return Fields(Find(mVariables, a[1]));
                case cEnums.Command.SetValueOfVariable:
                    mVariables[a[1]] = ParseDouble(a[2]);
                    Event(cEnums.Event.ValueOfVariableChanged, a[1], mVariables[a[1]]);
                    return Fields();
                case cEnums.Command.AnimationOverTime:
                    int milliseconds = (int)(ParseDouble(a[1]) * 1000);
                    if (mCountdown != null)
                        mCountdown.Dispose();
                    mCountdown = new Timer(CountdownFinished, null, milliseconds, Timeout.Infinite);
                    mAnimation = true;
                    return Fields();

                case cEnums.Command.GetListOfObjectNames: return Names(mObjects, a[1], typeof(cEnums.ObjectTyp));
                case cEnums.Command.GetTypOfObject: return Fields(Find(mObjects, a[1]).Typ);
                case cEnums.Command.GetPositionOfObject: return Fields(Find(mObjects, a[1]).Position);
                case cEnums.Command.SetPositionOfObject: Find(mObjects, a[1]).Position = Coords(a, 2); return Fields();
                case cEnums.Command.GetRotationOfObject: return Fields(Find(mObjects, a[1]).Rotation);
                case cEnums.Command.SetRotationOfObject: Find(mObjects, a[1]).Rotation = Coords(a, 2); return Fields();
                case cEnums.Command.GetScaleOfObject: return Fields(Find(mObjects, a[1]).Scale);
                case cEnums.Command.SetScaleOfObject: Find(mObjects, a[1]).Scale = ParseDouble(a[2]); return Fields();
                case cEnums.Command.GetSizeOfObject:
                    o = Find(mObjects, a[1]);
                    return Fields(o.Size.Select(s => s * o.Scale).ToArray());

                case cEnums.Command.GetNamesOfSelectedObjects: return new List<string>(mSelection);
                case cEnums.Command.AddObjectsToSelectedObjects:
                    List<string> names = a.Skip(2).ToList();
                    names.ForEach(n => Find(mObjects, n));
                    if (Flag(a[1]))
                        mSelection.Clear();
                    mSelection.AddRange(names.Where(n => !mSelection.Contains(n)));
                    return Fields();

                case cEnums.Command.AddNewObject:
                    Add(a.Length > 2 ? a[2] : a[1], new cItem { Typ = (int)cEnums.ObjectTyp.GeneralModel });
                    return Fields();
                case cEnums.Command.CloneObject: Add(a[2], Find(mObjects, a[1]).Copy()); return Fields();
                case cEnums.Command.DeleteObject: Remove(a[1]); return Fields();
                case cEnums.Command.RenameObject:
                    o = Find(mObjects, a[1]);
                    Add(a[2], o);
                    Remove(a[1]);
                    return Fields();
                case cEnums.Command.GroupListOfObjects:
                    o = new cItem { Typ = (int)cEnums.ObjectTyp.ObjectGroup, Members = a.Skip(2).ToList() };
                    o.Members.ForEach(n => Find(mObjects, n));
                    Add(a[1], o);
                    return Fields();
                case cEnums.Command.UngroupObjectGroup:
                    if (Find(mObjects, a[1]).Typ != (int)cEnums.ObjectTyp.ObjectGroup)
                        throw new ArgumentException("Not an object group: " + a[1]);
                    Remove(a[1]);
                    return Fields();
                case cEnums.Command.LinkObjects: Find(mObjects, a[2]); Find(mObjects, a[1]).Link = a[2]; return Fields();
                case cEnums.Command.UnlinkObject: Find(mObjects, a[1]).Link = ""; return Fields();
                case cEnums.Command.GetNameOfLinkedObject: return Fields(Find(mObjects, a[1]).Link);

                case cEnums.Command.GetListOfAnimatedObjects:
                    return mObjects.Where(p => p.Value.Animation != null).Select(p => p.Key).ToList();
                case cEnums.Command.StartObjectAnimation:
                    return Animate(a[1], "running in direction " + ParseInt(a[2]) + (Flag(a[3]) ? ", repeated" : ""));
                case cEnums.Command.StopObjectAnimation: return Animate(a[1], "stopped");
                case cEnums.Command.ResetObjectAnimation:
                    return Animate(a[1], Flag(a[2]) ? "at its end position" : "at its start position");

                case cEnums.Command.SetLightParameter:
                    mLight = new[] { ParseInt(a[1]), ParseInt(a[2]), ParseInt(a[3]), Flag(a[4]) ? 1 : 0 };
                    Console.WriteLine("Light: sky {0}, environment {1}, diffuse {2}, headlights {3}",
                        Color.FromArgb(mLight[0]), Color.FromArgb(mLight[1]), Color.FromArgb(mLight[2]), mLight[3]);
                    return Fields();

                case cEnums.Command.GetListOfCameras: return new List<string>(mCameras);
                case cEnums.Command.GetScreenshot: return Fields(Screenshot(Camera(a[1]), ParseInt(a[2]), ParseInt(a[3]), ParseInt(a[4])));
                case cEnums.Command.GetNameOfActiveCamera: return Fields(mActiveCamera, mTechView);
                case cEnums.Command.ActivateCamera:
                    mActiveCamera = Camera(a[1]);
                    mTechView = Flag(a[2]);
                    Event(cEnums.Event.CameraActivated, mActiveCamera);
                    return Fields();

                case cEnums.Command.GetListOfTracks: return Names(mTracks, a[1], typeof(cEnums.TrackTyp));
                case cEnums.Command.GetTypeOfTrack: return Fields(Find(mTracks, a[1]).Typ);
                case cEnums.Command.GetCountOfTrackLanes: return Fields(Find(mTracks, a[1]).Lengths.Length);
                case cEnums.Command.GetLenghtOfTrackLane: return Fields(Find(mTracks, a[1]).Lengths[ParseInt(a[2])]);
                case cEnums.Command.GetIndexOfActiveTrackLane: return Fields(Find(mTracks, a[1]).ActiveLane);
                case cEnums.Command.ActivateTrackLane:
                    o = Find(mTracks, a[1]);
                    o.ActiveLane = InRange(a[2], o.Lengths.Length - 1);
                    Event(cEnums.Event.PointSwitched, a[1], o.ActiveLane);
                    return Fields();

                case cEnums.Command.GetListOfRollingStock:
                    List<string> stock = Names(mRollingStock, a[1], typeof(cEnums.RollingStockTyp));
                    return stock.Where(n => (a.Length < 3 || mRollingStock[n].Track == a[2])
                        && (a.Length < 4 || mRollingStock[n].Lane == ParseInt(a[3]))).ToList();
                case cEnums.Command.GetTypeOfRollingStock: return Fields(Find(mRollingStock, a[1]).Typ);
                case cEnums.Command.GetTrackOfRollingStock:
                    o = Find(mRollingStock, a[1]);
                    return Fields(o.Track, o.Lane, o.RelPos, o.Direction);

                case cEnums.Command.GetSpeedOfEngine: ParseInt(a[2]); return Fields(Engine(a[1]).Speed);
                case cEnums.Command.SetSpeedOfEngine:
                    o = Engine(a[1]);
                    o.SpeedType = ParseInt(a[2]);
                    o.Speed = ParseDouble(a[3]);
                    return Fields();
                case cEnums.Command.GetStateOfEngineLights: return Fields(Engine(a[1]).Lights);
                case cEnums.Command.SetStateOfEngineLights: Engine(a[1]).Lights = Flag(a[2]); return Fields();

                case cEnums.Command.GetListOfSignals: return mSignals.Keys.ToList();
                case cEnums.Command.GetStateOfSignal: return Fields((int)Find(mSignals, a[1]).Value);
                case cEnums.Command.SetStateOfSignal:
                    o = Find(mSignals, a[1]);
                    o.Value = Flag(a[2]) ? 1 : 0;
                    Event(cEnums.Event.SignalStateChanged, a[1], (int)o.Value);
                    return Fields();

                case cEnums.Command.GetListOfControl: return Names(mControls, a[1], typeof(cEnums.ControlElementTyp));
                case cEnums.Command.GetTypeOfControl: return Fields(Find(mControls, a[1]).Typ);
                case cEnums.Command.GetValueOfControl: return Fields(Find(mControls, a[1]).Value);
                case cEnums.Command.SetValueOfControl:
                    o = Find(mControls, a[1]);
                    o.Value = ParseDouble(a[2]);
                    Event(cEnums.Event.ValueOfObjectChanged, a[1], o.Value);
                    return Fields();

                default: throw new NotSupportedException("Unknown command: " + a[0]);
            }
        }

        private void CountdownFinished(object state)
        {
            lock (mLock)
            {
                mAnimation = false;
            }
            Event(cEnums.Event.CountdownFinished);
        }

        private string Screenshot(string camera, int width, int height, int quality)
        {
            // The stand-in renders nothing: the picture is blank.
            string path = Path.Combine(Path.GetTempPath(), "mbs_" + Guid.NewGuid().ToString("N") + ".jpg");
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(e => e.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            using (Bitmap picture = new Bitmap(width, height))
            {
                picture.Save(path, jpeg, parameters);
            }
            return path;
        }
        #endregion

        #region ********** helpers
        private static T Find<T>(Dictionary<string, T> items, string name)
        {
            T item;
            if (!items.TryGetValue(name, out item))
                throw new KeyNotFoundException("Unknown name: " + name);
            return item;
        }

        private List<string> Names(Dictionary<string, cItem> items, string typeFilter, Type typeEnum)
        {
            int typ = ParseInt(typeFilter);
            if (!Enum.IsDefined(typeEnum, typ))
                throw new ArgumentException("Unknown type: " + typeFilter);
            return items.Where(p => typ == 0 || p.Value.Typ == typ).Select(p => p.Key).ToList();
        }

        private void Add(string name, cItem item)
        {
            if (mObjects.ContainsKey(name))
                throw new ArgumentException("Name already used: " + name);
            mObjects[name] = item;
        }

        private void Remove(string name)
        {
            Find(mObjects, name);
            mObjects.Remove(name);
            mSelection.Remove(name);
        }

        private List<string> Animate(string name, string state)
        {
            cItem item = Find(mObjects, name);
            if (item.Animation == null)
                throw new ArgumentException("Not animated: " + name);
            item.Animation = state;
            Console.WriteLine("Animation of {0}: {1}", name, state);
            return Fields();
        }

        private string Camera(string name)
        {
            if (!mCameras.Contains(name))
                throw new KeyNotFoundException("Unknown camera: " + name);
            return name;
        }

        private cItem Engine(string name)
        {
            cItem item = Find(mRollingStock, name);
            if (item.Typ != (int)cEnums.RollingStockTyp.Engine)
                throw new ArgumentException("Not an engine: " + name);
            return item;
        }

        private static int InRange(string text, int max)
        {
            int value = ParseInt(text);
            if (value < 0 || value > max)
                throw new ArgumentException("Out of range: " + text);
            return value;
        }

        private static bool Flag(string text)
        {
            if (text != "0" && text != "1")
                throw new FormatException("Not 0 or 1: " + text);
            return text == "1";
        }

        private static double[] Coords(string[] fields, int first)
        {
            return new[] { ParseDouble(fields[first]), ParseDouble(fields[first + 1]), ParseDouble(fields[first + 2]) };
        }

        private static double ParseDouble(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static int ParseInt(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Result fields in the invariant culture; a bool is "1" or "0", a double[] gives one field a value.
        /// </summary>
        private static List<string> Fields(params object[] values)
        {
            List<string> fields = new List<string>();
            foreach (object value in values)
            {
                if (value is double[])
                    fields.AddRange(((double[])value).Select(v => v.ToString(CultureInfo.InvariantCulture)));
                else if (value is bool)
                    fields.Add((bool)value ? "1" : "0");
                else
                    fields.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return fields;
        }
        #endregion

        #region ********** network
        public void Start()
        {
            mCommandListener = new TcpListener(IPAddress.Loopback, mCommandPort);
            mEventListener = new TcpListener(IPAddress.Loopback, mEventPort);
            mCommandListener.Start();
            mEventListener.Start();
            mRunning = true;
            new Thread(AcceptCommands) { IsBackground = true }.Start();
            new Thread(AcceptEvents) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the project: sends ProjectClosed to the event clients, then closes every connection.
        /// </summary>
        public void Close()
        {
            Event(cEnums.Event.ProjectClosed);
            Stop();
        }

        /// <summary>
        /// Stops serving without a word to the clients, as if the server went away.
        /// </summary>
        public void Stop()
        {
            mRunning = false;
            mCommandListener.Stop();
            mEventListener.Stop();
            lock (mConnections)
            {
                mConnections.ForEach(c => c.Close());
                mConnections.Clear();
            }
            if (mCountdown != null)
                mCountdown.Dispose();
        }

        private void AcceptCommands()
        {
            try
            {
                while (mRunning)
                {
                    TcpClient client = mCommandListener.AcceptTcpClient();
                    lock (mConnections)
                        mConnections.Add(client);
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception) { } // the listener was stopped
        }

        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(Execute(line));
            }
            catch (Exception) { } // the connection was closed
            client.Close();
        }

        /// <summary>
        /// Event clients are taken from the listener's queue here and before each event is sent,
        /// so a client whose connect has returned gets every later event.
        /// </summary>
        private void AcceptEvents()
        {
            try
            {
                while (mRunning)
                {
                    AcceptPendingEvents();
                    Thread.Sleep(50);
                }
            }
            catch (Exception) { } // the listener was stopped
        }

        private void AcceptPendingEvents()
        {
            lock (mEventWriters)
            {
                while (mRunning && mEventListener.Pending())
                {
                    TcpClient client = mEventListener.AcceptTcpClient();
                    lock (mConnections)
                        mConnections.Add(client);
                    mEventWriters.Add(new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" });
                }
            }
        }

        private void Event(cEnums.Event code, params object[] fields)
        {
            string line = string.Join(";", new[] { ((int)code).ToString() }.Concat(Fields(fields)));
            Console.WriteLine("Event: " + line);
            lock (mEventWriters)
            {
                AcceptPendingEvents();
                foreach (StreamWriter writer in mEventWriters.ToList())
                {
                    try
                    {
                        writer.WriteLine(line);
                    }
                    catch (Exception)
                    {
                        mEventWriters.Remove(writer);
                    }
                }
            }
        }
        #endregion
    }
}
