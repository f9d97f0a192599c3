/*
 * Numbers the server protocol's event and command codes and the selector values for units and
 * object kinds, as enums nested in cEnums. The explicit numbers are what an (Int32) cast produces.
 * GetEvent, for example, turns ProjectClosed into the text "21" and matches it against the first
 * field of each event line, so renumbering a member changes which lines match. Codes are grouped
 * by topic in blocks of tens and hundreds, and get and set members mostly sit at consecutive
 * values.
 */
namespace MBSControl
{
    public class cEnums
    {
        /// <summary>
        /// Event lines whose code matches no member are still passed on through UpdateEventText;
        /// GetEvent acts only on ProjectClosed.
        /// </summary>
        public enum Event
        {
            ProjectOpend = 20,
            ProjectClosed = 21,

            CameraActivated = 40,
            
            CountdownFinished = 50,

            ValueOfVariableChanged = 60,

            PointSwitched = 100,

            EngineArrieved = 150,
            EngineLeaved = 151,

            SignalStateChanged = 200,

            ValueOfObjectChanged = 210
        }

        /// <summary>
        /// The numbering has gaps, such as between 62 and 80; a number cast from inside a gap is
        /// still a valid value of the enum type.
        /// </summary>
        public enum Command
        {
            GetMbsVersion = 1,
            GetMbsApplicationPath = 2,

            BeginCommandGroup = 10,
            EndCommandGroup = 11,

            GetOpenProjectId = 20,
            GetOpenProjectName = 21,

            GetLenghtUnit = 40,
            SetLengthUnit = 41,

            GetAngularUnit = 42,
            SetAngularUnit = 43,

            IsAnimationOn = 50,
            SetAnimation = 51,

            IsSoundOn = 52,
            SetSound = 53,

            ListOfVariables = 60,
            GetValueOfVariable = 61,
            SetValueOfVariable = 62,

            AnimationOverTime = 80,

            GetListOfObjectNames = 100,
            GetTypOfObject = 101,
            GetPositionOfObject = 102,
            SetPositionOfObject = 103,
            GetRotationOfObject = 104,
            SetRotationOfObject = 105,
            GetScaleOfObject = 106,
            SetScaleOfObject = 107,
            GetSizeOfObject = 108,

            GetNamesOfSelectedObjects = 130,
            AddObjectsToSelectedObjects = 131,

            AddNewObject = 134,
            CloneObject = 135,
            DeleteObject = 136,
            RenameObject = 137,

            GroupListOfObjects = 138,
            UngroupObjectGroup = 139,

            LinkObjects = 140,
            UnlinkObject = 141,
            GetNameOfLinkedObject = 142,

            GetListOfAnimatedObjects = 150,
            StartObjectAnimation = 151,
            StopObjectAnimation = 152,
            ResetObjectAnimation = 153,

            SetLightParameter = 201,

            GetListOfCameras = 250,
            GetScreenshot = 260,

            GetNameOfActiveCamera = 270,
            ActivateCamera = 271,

            GetListOfTracks = 300,
            GetTypeOfTrack = 301,
            GetCountOfTrackLanes = 302,
            GetLenghtOfTrackLane = 303,
            GetIndexOfActiveTrackLane = 304,
            ActivateTrackLane = 305,

            GetListOfRollingStock = 350,
            GetTypeOfRollingStock = 351,
            GetTrackOfRollingStock = 360,

            GetSpeedOfEngine = 370,
            SetSpeedOfEngine = 371,
            GetStateOfEngineLights = 380,
            SetStateOfEngineLights = 381,

            GetListOfSignals = 400,
            GetStateOfSignal = 401,
            SetStateOfSignal = 402,

            GetListOfControl = 450,
            GetTypeOfControl = 451,
            GetValueOfControl = 452,
            SetValueOfControl = 453
        }

        /// <summary>
        /// Meter is 3 and Zoll is 4: these are selector values, not scale factors.
        /// </summary>
        public enum LenghtUnit
        {
            MilliMeter = 0,
            CentiMeter = 1,
            DeciMeter = 2,
            Meter = 3,
            Zoll = 4
        }

        public enum AngularUnit
        {
            Degree = 0,
            Radian = 1
        }

        /// <summary>
        /// Every ...Typ enum here uses 0 for All and numbers its other kinds from 1.
        /// </summary>
        public enum ObjectTyp
        {
            All = 0,
            Track = 1,
            RollingStock = 2,
            Signal = 3,
            Gate = 4,
            EngineShed = 5,
            Catenary = 6,
            Camera = 7,
            Light = 8,
            BasePlate = 9,
            BaseBody = 10,
            ControlElement = 11,
            ObjectGroup = 12,
            GeneralModel = 13
        }

        public enum TrackTyp
        {
            All = 0,
            Straight = 1,
            Curved = 2
        }

        public enum RollingStockTyp
        {
            All = 0,
            Engine = 1,
            Waggon = 2
        }

        public enum CameraTyp
        {
            All = 0,
            FreeAnd2D = 1,
            UserDefined = 2,
            Cockpit = 3
        }

        public enum ControlElementTyp
        {
            All = 0,
            Analogue = 1,
            Digital = 2
        }
    }
}
