/*
 * Reads and writes project-wide settings through properties, where each getter or setter sends one
 * command. Getters return the reply's first entry, or a fallback when the send fails: "Error" for
 * text, 99 for the unit numbers and false for the flags. Setters send code;value, with booleans as
 * "1" or "0". Setters have no return value, so the caller gets no success report.
 * AnimationStartOverTime is the only method, and it returns its send result.
 */
using System;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cProject : cBasisClass
    {
        /// <summary>
        /// Each read sends a new request; nothing is kept between reads.
        /// </summary>
        public string Id
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetOpenProjectId).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return mConvert.GetFirstString(mClient.GetResultList);
                else
                    return "Error";
            }
        }

        public string Name
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetOpenProjectName).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return mConvert.GetFirstString(mClient.GetResultList);
                else
                    return "Error";
            }
        }

        public int LenghtUnit
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetLenghtUnit).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return Convert.ToInt32(mConvert.GetFirstString(mClient.GetResultList));
                else
                    return 99;
            }

            set
            {
                // The unit number is sent as plain integer text, so 2 becomes "2".
                string[] arg = new string[] { ((int)cEnums.Command.SetLengthUnit).ToString(), value.ToString() };
                string COMMAND = string.Join(";", arg);
                bool result = mClient.SendCommand(COMMAND);
            }
        }

        public int AngularUnit
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetAngularUnit).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return Convert.ToInt32(mConvert.GetFirstString(mClient.GetResultList));
                else
                    return 99;
            }

            set
            {
                string[] arg = new string[] { ((int)cEnums.Command.SetAngularUnit).ToString(), value.ToString() };
                string COMMAND = string.Join(";", arg);
                bool result = mClient.SendCommand(COMMAND);
            }
        }

        public bool AnimationEnable
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.IsAnimationOn).ToString();
                // A first entry of exactly "1" means on; any other entry, or a failed send, gives
                // false.
                return mClient.SendCommand(COMMAND) ? mConvert.StringToBool(mClient.GetResultList) : false;
            }

            set
            {
                // true is sent as "1" and false as "0".
                string[] arg = new string[] { ((int)cEnums.Command.SetAnimation).ToString(), value ? "1" : "0" };
                string COMMAND = string.Join(";", arg);
                bool result = mClient.SendCommand(COMMAND);
            }
        }

        public bool SoundEnable
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.IsSoundOn).ToString();
                // Decoded the same way as AnimationEnable: only "1" means on.
                return mClient.SendCommand(COMMAND) ? mConvert.StringToBool(mClient.GetResultList) : false;
            }

            set
            {
                string[] arg = new string[] { ((int)cEnums.Command.SetSound).ToString(), value ? "1" : "0" };
                string COMMAND = string.Join(";", arg);
                bool result = mClient.SendCommand(COMMAND);
            }
        }

        public bool AnimationStartOverTime(double seconds)
        {
            // The seconds are written in invariant format, so 2.5 is sent as "2.5" whatever the
            // machine's culture.
            string[] arg = new string[] { ((int)cEnums.Command.AnimationOverTime).ToString(), mConvert.DoubleToString(seconds) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
    }
}
