/*
 * Queries tracks and their lanes by track name and switches the active lane. Each method builds
 * one ';'-joined command. Queries parse the first reply entry with the invariant culture, falling
 * back to ["Error"], 99 or 0 when the send fails.
 */
using System.Collections.Generic;
using static MBSControl.MBS_Structures;
using MBSControl.DataClasses;

namespace MBSControl.Commands
{
    public class cRail : cBasisClass
    {
        public List<string> GetList(int type)
        {
            // The fallback list is built before sending and is returned only if the send fails.
            List<string> tmp = new List<string>();
            tmp.Add("Error");
            string[] arg = new string[] { ((int)cEnums.Command.GetListOfTracks).ToString(), type.ToString() };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND) ? mClient.GetResultList : tmp;
        }

        public int GetType(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetTypeOfTrack).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            // The reply is parsed with the invariant culture; 99 is returned on failure.
            return result ? mConvert.StringToInteger(mClient.GetResultList) : 99;
        }

        public int GetCountOfTrack(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetCountOfTrackLanes).ToString(), name };
            string COMMAND = string.Join(";", arg);
            // 0 lanes is the failure value.
            return mClient.SendCommand(COMMAND) ? mConvert.StringToInteger(mClient.GetResultList) : 0;
        }

        public double GetLenghtOfTrack(string name, int number)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetLenghtOfTrackLane).ToString(), name, number.ToString() };
            string COMMAND = string.Join(";", arg);
            // number selects the lane; a failed send returns a length of 0.
            return mClient.SendCommand(COMMAND) ? mConvert.StringToDouble(mClient.GetResultList) : 0;
        }

        public int GetIndesOfActiveLane(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetIndexOfActiveTrackLane).ToString(), name };
            string COMMAND = string.Join(";", arg);
            // 99 is returned when the send fails.
            return mClient.SendCommand(COMMAND) ? mConvert.StringToInteger(mClient.GetResultList) : 99;
        }

        public bool ActivateLane(string name, int number)
        {
            // The lane number is sent as integer text after the track name.
            string[] arg = new string[] { ((int)cEnums.Command.ActivateTrackLane).ToString(), name, number.ToString() };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
    }
}
