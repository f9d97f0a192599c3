/*
 * Reads and sets an engine's speed and light state, addressing the engine by name. The speed
 * methods also send a type number as a separate field. Each call builds one ';'-joined command,
 * sends it once and decodes the first reply entry.
 */
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cEngine : cBasisClass
    {
        #region ***** implementation 

        public double GetSpeed(string name, int type)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetSpeedOfEngine).ToString(), name, type.ToString() };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // A failed send returns 999. On success the first entry is parsed with the invariant
            // culture, so "12.5" gives 12.5.
            if (result)
                return mConvert.StringToDouble(mClient.GetResultList[0]);
            else
                return 999;
        }

        public bool SetSpeed(string name, int type, double speed)
        {
            // The speed is written in invariant format, so 7.25 is sent as "7.25".
            string[] arg = new string[] { ((int)cEnums.Command.SetSpeedOfEngine).ToString(), name, type.ToString(), mConvert.DoubleToString(speed) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool GetLightState(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetStateOfEngineLights).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // Only a first entry of exactly "1" counts as on, and a failed send also reports
            // false.
            if (result)
                return mConvert.StringToBool(mClient.GetResultList);
            else
                return false;
        }

        public bool SetLightState(string name, bool state)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetStateOfEngineLights).ToString(), name, state ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        #endregion
    }
}
