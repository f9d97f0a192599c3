/*
 * Drives each job of the library through Mbs against a cMbsServer serving the sample layout. Each
 * test compares the results with what cMbsServer.Run answers for that layout. A command that makes
 * the server send an event is followed by WaitForEvent with the event's leading code, for example
 * "60" for 60;Counter;4. Only then does the test read the state back. Tests of closing and
 * stopping call Server directly.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Threading;
using MBSControl.Client;
using MbsServer;
using Xunit;
using static MBSControl.MBS_Structures;

namespace MBSControl.Tests
{
    /// <summary>
    /// One test a job of the library, through cMBS.Instance connected to the stand-in server.
    /// </summary>
    public class JobTests : ServerTest
    {
        private static void AssertCoordinates(double x, double y, double z, Coordinates c)
        {
            // Compares the three coordinates as one array, so a failure shows x, y and z together.
            Assert.Equal(new[] { x, y, z }, new[] { c.X, c.Y, c.Z });
        }

        [Fact]
        public void ConnectDisconnectAndConnectAgain()
        {
            Assert.True(Mbs.Client.Disconnect());
            Assert.False(Mbs.Client.SendCommand("1"));
            // Reconnects with Port and Port + 1, the command and event ports in the order
            // cMbsServer takes them. Reading the project id proves the new connection answers.
            Assert.True(Mbs.Client.Connect("localhost", Port, Port + 1));
            Assert.Equal("4711", Mbs.Project.Id);
        }

        [Fact]
        public void EventsArriveAndProjectClosedDisconnects()
        {
            // A handler that throws does not stop the events that follow.
            cClient.EventNotification fail = text => { throw new System.InvalidOperationException(text); };
            Mbs.Client.UpdateEventText += fail;
            try
            {
                Assert.True(Mbs.Variable.SetValue("Counter", 4));
                // SetValueOfVariable makes the server send ValueOfVariableChanged as
                // code;name;value in the invariant culture. The second set shows that events still
                // arrive after the handler threw.
                Assert.Equal("60;Counter;4", WaitForEvent("60"));
                Assert.True(Mbs.Variable.SetValue("Counter", 5));
                Assert.Equal("60;Counter;5", WaitForEvent("60"));
            }
            finally
            {
                // Removed in finally, because the client is process-wide and the throwing handler
                // would otherwise reach later tests.
                Mbs.Client.UpdateEventText -= fail;
            }

            // Close sends ProjectClosed, "21", to the event clients and then closes every
            // connection. The sleep gives the client time to act on it before the command is
            // tried.
            Server.Close();
            Assert.Equal("21", WaitForEvent("21"));
            Thread.Sleep(200);
            Assert.False(Mbs.Client.SendCommand("1"));
            Assert.Equal(new[] { "Keine Verbindung zum Server." }, Mbs.Client.GetResultList);
        }

        [Fact]
        public void Info()
        {
            Assert.Equal(typeof(cMbsServer).Assembly.GetName().Version.ToString(), Mbs.Info.Version);
            Assert.Equal(typeof(cMbsServer).Assembly.Location, Mbs.Info.ApplicationPath);
        }

        [Fact]
        public void Project()
        {
            Assert.Equal("4711", Mbs.Project.Id);
            Assert.Equal("Sample layout", Mbs.Project.Name);
            // The server takes a unit only within InRange: 0 to 4 for length and 0 to 1 for angle.
            // Otherwise the set fails and the getter keeps the old value.
            Mbs.Project.LenghtUnit = (int)cEnums.LenghtUnit.Meter;
            Assert.Equal((int)cEnums.LenghtUnit.Meter, Mbs.Project.LenghtUnit);
            Mbs.Project.AngularUnit = (int)cEnums.AngularUnit.Radian;
            Assert.Equal((int)cEnums.AngularUnit.Radian, Mbs.Project.AngularUnit);
            Mbs.Project.AnimationEnable = true;
            Assert.True(Mbs.Project.AnimationEnable);
            Mbs.Project.AnimationEnable = false;
            Assert.False(Mbs.Project.AnimationEnable);
            Mbs.Project.SoundEnable = true;
            Assert.True(Mbs.Project.SoundEnable);

            // AnimationOverTime starts a one-shot timer of 0.3 × 1000 = 300 ms and turns animation
            // on. When the timer fires, the server turns animation off and sends
            // CountdownFinished, "50", so AnimationEnable reads false after that event.
            Assert.True(Mbs.Project.AnimationStartOverTime(0.3));
            Assert.True(Mbs.Project.AnimationEnable);
            Assert.Equal("50", WaitForEvent("50"));
            Assert.False(Mbs.Project.AnimationEnable);
        }

        [Fact]
        public void Variables()
        {
            List<Variable> list = Mbs.Variable.GetList;
            // GetList pairs the flat name;value fields that ListOfVariables sends. The expected
            // order is that of the variable lines in the layout.
            Assert.Equal(new[] { "Speed", "Counter" }, list.Select(v => v.name));
            Assert.Equal(new[] { 12.5, 3 }, list.Select(v => v.value));
            Assert.True(Mbs.Variable.SetValue("Speed", 20.25));
            Assert.Equal(20.25, Mbs.Variable.GetValue("Speed"));
            // The three-argument SetValue and the two-argument GetValue are expected to reach the
            // same variable as the dotted name. The server stores a name it does not know yet,
            // since SetValueOfVariable writes the dictionary without a lookup.
            Assert.True(Mbs.Variable.SetValue("Loco1", "speed", 7));
            Assert.Equal(7, Mbs.Variable.GetValue("Loco1.speed"));
            Assert.Equal(7, Mbs.Variable.GetValue("Loco1", "speed"));
        }

        [Fact]
        public void ObjectsPositionRotationScaleAndSize()
        {
            // Names treats type 0 as no filter. Any other type must be defined in the enum, or the
            // command fails.
            Assert.Equal(new[] { "Crossing" }, Mbs.Object.GetList((int)cEnums.ObjectTyp.Gate));
            Assert.Equal(4, Mbs.Object.GetList((int)cEnums.ObjectTyp.All).Count);
            Assert.Equal((int)cEnums.ObjectTyp.GeneralModel, Mbs.Object.GetType("Station"));

            Assert.True(Mbs.Object.SetPosition("Station", new Coordinates { X = 1.5, Y = -2, Z = 3 }));
            AssertCoordinates(1.5, -2, 3, Mbs.Object.GetPosition("Station"));
            Assert.True(Mbs.Object.SetRotation("Station", new Coordinates { X = 0, Y = 90, Z = 45.5 }));
            AssertCoordinates(0, 90, 45.5, Mbs.Object.GetRotation("Station"));
            Assert.True(Mbs.Object.SetScale("Station", 2.5));
            Assert.Equal(2.5, Mbs.Object.GetScale("Station"));
            // GetSizeOfObject returns Size times Scale, so 100;25;20 is the layout size 40;10;8
            // times 2.5.
            AssertCoordinates(100, 25, 20, Mbs.Object.GetSize("Station"));
        }

        [Fact]
        public void Selection()
        {
            // With true the selection is cleared first; with false names are appended and already
            // selected ones are skipped. Every name is looked up before the selection changes, so
            // one unknown name leaves the selection as it was.
            Assert.True(Mbs.Object.AddToGroup(true, new List<string> { "Station", "Shed" }));
            Assert.True(Mbs.Object.AddToGroup(false, new List<string> { "Crossing" }));
            Assert.Equal(new[] { "Station", "Shed", "Crossing" }, Mbs.Object.GetSelected);
            Assert.True(Mbs.Object.AddToGroup(true, new List<string> { "Shed" }));
            Assert.Equal(new[] { "Shed" }, Mbs.Object.GetSelected);
            Assert.Equal("Shed", Mbs.Object.GetName);
        }

        [Fact]
        public void CreateAndEditObjects()
        {
            // The server names a new object after the second argument when one is sent, otherwise
            // after the first. That is why the object is found under the id here and under "Tree"
            // below.
            Assert.True(Mbs.Object.Add("0f8fad5b-d9cb-469f-a165-70867728950e"));
            Assert.Equal((int)cEnums.ObjectTyp.GeneralModel, Mbs.Object.GetType("0f8fad5b-d9cb-469f-a165-70867728950e"));
            Assert.True(Mbs.Object.Add("7c9e6679-7425-40de-944b-e07fc1f90ae7", "Tree"));
            Assert.Equal((int)cEnums.ObjectTyp.GeneralModel, Mbs.Object.GetType("Tree"));

            // The clone is a member-wise copy, so Crossing2 gets Crossing's type and position.
            Assert.True(Mbs.Object.Clone("Crossing", "Crossing2"));
            Assert.Equal((int)cEnums.ObjectTyp.Gate, Mbs.Object.GetType("Crossing2"));
            AssertCoordinates(60, 40, 2, Mbs.Object.GetPosition("Crossing2"));

            Assert.True(Mbs.Object.Rename("Tree", "Oak"));
            // After Rename the old name is gone, and an unknown name makes GetType give 99.
            Assert.Equal(99, Mbs.Object.GetType("Tree"));
            Assert.True(Mbs.Object.Delete("Oak"));
            Assert.Equal(99, Mbs.Object.GetType("Oak"));
        }

        [Fact]
        public void GroupsAndLinks()
        {
            Assert.True(Mbs.Object.Group("Houses", new List<string> { "Station", "Shed" }));
            Assert.Equal((int)cEnums.ObjectTyp.ObjectGroup, Mbs.Object.GetType("Houses"));
            // Ungroup removes only the group's entry. Its members stay with their own types, so
            // Shed is still an EngineShed.
            Assert.True(Mbs.Object.Ungroup("Houses"));
            Assert.Equal(99, Mbs.Object.GetType("Houses"));
            Assert.Equal((int)cEnums.ObjectTyp.EngineShed, Mbs.Object.GetType("Shed"));

            // LinkObjects fails unless both names are objects, so BasePlate1 must be in the
            // layout.
            Assert.True(Mbs.Object.Link("Station", "BasePlate1"));
            Assert.Equal("BasePlate1", Mbs.Object.GetLink("Station"));
            Assert.True(Mbs.Object.Unlink("Station"));
            Assert.Equal("", Mbs.Object.GetLink("Station"));
        }

        [Fact]
        public void Animations()
        {
            // Lists the objects that have an animated line in the layout, in the order of their
            // object lines.
            Assert.Equal(new[] { "Crossing", "Shed" }, Mbs.Object.GetListOfAnimated);
            Assert.True(Mbs.Object.StartAnimation("Crossing", 1, true));
            Assert.True(Mbs.Object.StopAnimation("Crossing"));
            Assert.True(Mbs.Object.SetAnimation("Crossing", true));
            // Station has no animated line, and every animation command of the server fails for
            // such an object.
            Assert.False(Mbs.Object.SetAnimation("Station", false));
        }

        [Fact]
        public void Light()
        {
            ColorsOfLight colors = new ColorsOfLight { Sky = Color.SkyBlue, Enviroment = Color.White, Diffuse = Color.Gray };
            // The server only checks that the three colours are integers and the flag is 0 or 1,
            // then prints them. Nothing can be read back.
            Assert.True(Mbs.Light.SetColors(colors, true));
        }

        [Fact]
        public void Cameras()
        {
            Assert.Equal(new[] { "Overview", "Cockpit" }, Mbs.Camera.GetList);
            Assert.True(Mbs.Camera.SetActive("Cockpit", true));
            // ActivateCamera fails for a camera the layout lacks, stores the tech-view flag and
            // sends CameraActivated with the name.
            Assert.Equal("40;Cockpit", WaitForEvent("40"));
            string name;
            bool techView;
            Mbs.Camera.GetName(out name, out techView);
            Assert.Equal("Cockpit", name);
            Assert.True(techView);

            // The server writes a blank JPEG of exactly the width and height it receives to the
            // temp folder and returns its path. The width of 902, not 5000, therefore comes from
            // the library before sending.
            string path = Mbs.Camera.GetScreenshot("Overview", 5000, 300, 80);
            using (Image picture = Image.FromFile(path))
            {
                Assert.Equal(ImageFormat.Jpeg, picture.RawFormat);
                Assert.Equal(new Size(902, 300), picture.Size);
            }
            System.IO.File.Delete(path);
        }

        [Fact]
        public void Tracks()
        {
            Assert.Equal(new[] { "Straight1", "Switch1" }, Mbs.Rail.GetList((int)cEnums.TrackTyp.Straight));
            Assert.Equal((int)cEnums.TrackTyp.Curved, Mbs.Rail.GetType("Curve1"));
            Assert.Equal(2, Mbs.Rail.GetCountOfTrack("Switch1"));
            // Lane 1 is the second length on the track's layout line.
            Assert.Equal(78.5, Mbs.Rail.GetLenghtOfTrack("Switch1", 1));
            // ActivateTrackLane accepts 0 up to the lane count minus 1, here 0 or 1, and sends
            // PointSwitched as code;track;lane.
            Assert.True(Mbs.Rail.ActivateLane("Switch1", 1));
            Assert.Equal("100;Switch1;1", WaitForEvent("100"));
            Assert.Equal(1, Mbs.Rail.GetIndesOfActiveLane("Switch1"));
        }

        [Fact]
        public void RollingStock()
        {
            Assert.Equal(new[] { "Loco1", "Loco2", "Wagon1", "Wagon2" }, Mbs.RollingStock.GetList((int)cEnums.RollingStockTyp.All));
            // The track and lane filters apply only when they are sent, and type 0 keeps every
            // type.
            Assert.Equal(new[] { "Loco1", "Wagon1" }, Mbs.RollingStock.GetList(0, "Straight1"));
            Assert.Equal(new[] { "Loco2" }, Mbs.RollingStock.GetList((int)cEnums.RollingStockTyp.Engine, "Switch1", 1));
            Assert.Equal((int)cEnums.RollingStockTyp.Waggon, Mbs.RollingStock.GetType("Wagon2"));

            string track;
            int lane, direction;
            double relPos;
            // Track, lane, relative position and direction come from the rollingstock line in that
            // order.
            Assert.True(Mbs.RollingStock.GetTrack("Loco1", out track, out lane, out relPos, out direction));
            Assert.Equal("Straight1", track);
            Assert.Equal(new[] { 0, 1 }, new[] { lane, direction });
            Assert.Equal(0.25, relPos);
        }

        [Fact]
        public void Engine()
        {
            Assert.True(Mbs.Engine.SetSpeed("Loco1", 1, 40));
            // GetSpeedOfEngine checks that the speed type is a number but returns the stored speed
            // for any type.
            Assert.Equal(40, Mbs.Engine.GetSpeed("Loco1", 1));
            Assert.True(Mbs.Engine.SetLightState("Loco1", true));
            Assert.True(Mbs.Engine.GetLightState("Loco1"));
        }

        [Fact]
        public void Signals()
        {
            Assert.Equal(new[] { "Signal1", "Signal2" }, Mbs.Signal.GetList);
            Assert.True(Mbs.Signal.SetState("Signal1", true));
            // The server stores 1 or 0 and sends SignalStateChanged as code;name;state.
            Assert.Equal("200;Signal1;1", WaitForEvent("200"));
            Assert.True(Mbs.Signal.GetState("Signal1"));
        }

        [Fact]
        public void ControlElements()
        {
            Assert.Equal(new[] { "Dial1" }, Mbs.Control.GetList((int)cEnums.ControlElementTyp.Analogue));
            Assert.Equal((int)cEnums.ControlElementTyp.Digital, Mbs.Control.GetType("Lever1"));
            Assert.True(Mbs.Control.SetValue("Dial1", 7));
            // The double 7 is written as "7" in the invariant culture, so the event line has no
            // decimals.
            Assert.Equal("210;Dial1;7", WaitForEvent("210"));
            Assert.Equal(7, Mbs.Control.GetValue("Dial1"));
        }

        [Fact]
        public void FractionalValuesOnACommaDecimalSystem()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 2.5 written in the current culture becomes "2,5". The server parses in
            // the invariant culture, where the comma separates thousands, so it would read 25.
            // This test expects the library to send and read "2.5" either way.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(Mbs.Control.SetValue("Dial1", 2.5));
                Assert.Equal(2.5, Mbs.Control.GetValue("Dial1"));
                Assert.True(Mbs.Engine.SetSpeed("Loco1", 1, 12.5));
                Assert.Equal(12.5, Mbs.Engine.GetSpeed("Loco1", 1));
            }
            finally
            {
                // Restored in finally so later tests on this thread keep the original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnknownNamesGiveFailureValues()
        {
            Assert.Equal(99, Mbs.Object.GetType("Nothing"));
            // Unknown names give the failure values: 99 for a type, "Error" for a screenshot path,
            // and zero coordinates.
            Assert.Equal("Error", Mbs.Camera.GetScreenshot("Nothing", 10, 10, 10));
            AssertCoordinates(0, 0, 0, Mbs.Object.GetPosition("Nothing"));
            // 99 is not a defined track type, so Names fails and the list holds only "Error".
            Assert.Equal(new[] { "Error" }, Mbs.Rail.GetList(99));
            // Wagon1 exists but is not an engine, so the server's Engine check fails and the speed
            // comes back as 999.
            Assert.Equal(999, Mbs.Engine.GetSpeed("Wagon1", 1));
        }

        [Fact]
        public void ServerGoneIsReportedAsDisconnected()
        {
            // The first supervising check runs 5 s after Connect, then one every 2.5 s.
            Thread.Sleep(6000);
            // Collects the connection states the client reports. TryTake waits up to 4 s, which
            // spans the 2.5 s between checks.
            BlockingCollection<bool> states = new BlockingCollection<bool>();
            Mbs.Client.UpdateConnectionState += states.Add;
            try
            {
                // Stop closes every connection without sending ProjectClosed, so the client learns
                // of it only by its own check.
                Server.Stop();
                bool state;
                Assert.True(states.TryTake(out state, 4000));
                Assert.False(state);
                Assert.False(Mbs.Client.SendCommand("1"));
            }
            finally
            {
                Mbs.Client.UpdateConnectionState -= states.Add;
            }
        }
    }
}
