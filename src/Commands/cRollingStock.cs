/*
 * Lists and locates rolling stock. The three GetList overloads send the same command with one, two
 * or three filter fields: type, then track name, then lane. They return the client's result list
 * whatever the send result. GetTrack decodes a four-entry reply into the track position of a named
 * vehicle.
 */
using System.Collections.Generic;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cRollingStock : cBasisClass
    {
        #region ********** 

        public List<string> GetList(int type, string trackName, int lane)
        {
            // Fields go out in the order code;type;track;lane, for example code;1;Main;2.
            string[] arg = new string[] { ((int)cEnums.Command.GetListOfRollingStock).ToString(), type.ToString(), trackName , lane.ToString() };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            return  mClient.GetResultList;
        }

        public List<string> GetList(int type, string trackName)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetListOfRollingStock).ToString(), type.ToString(), trackName };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            return  mClient.GetResultList;
        }

        public List<string> GetList(int type)
        {
            // Only the type filter is sent.
            string[] arg = new string[] { ((int)cEnums.Command.GetListOfRollingStock).ToString(), type.ToString() };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            return  mClient.GetResultList;
        }

        public int GetType(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetTypeOfRollingStock).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // 99 is returned when the send fails.
            return result ? mConvert.StringToInteger(mClient.GetResultList) : 99;
        }

        public bool GetTrack(string name, out string trackName, out int lane, out double relPos, out int direction)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetTrackOfRollingStock).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // A successful reply must hold at least four entries: track name, lane, relative
            // position and direction. The numbers are in invariant format.
            if (result)
            {
                trackName = mClient.GetResultList[0];
                lane = mConvert.StringToInteger(mClient.GetResultList[1]);
                relPos = mConvert.StringToDouble(mClient.GetResultList[2]);
                direction = mConvert.StringToInteger(mClient.GetResultList[3]);
            }
            else
            {
                // Out parameters must be assigned on every path, so failure sets empty or zero
                // values. The bool return tells the caller which case applies.
                trackName = string.Empty;
                lane = 0;
                relPos = 0;
                direction = 0;
            }

            return result;
        }

        #endregion
    }
}
