/*
 * Lists signals and reads or sets a signal's on/off state by name, with the state carried as "1"
 * or "0".
 */
using System.Collections.Generic;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cSignal : cBasisClass
    {
        #region method 

        /// <summary>
        /// Each read sends a request and returns the client's result list, even if the send fails.
        /// </summary>
        public List<string> GetList
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetListOfSignals).ToString();
                bool result = mClient.SendCommand(COMMAND);
                return mClient.GetResultList;
            }
        }

        public bool GetState(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetStateOfSignal).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            // Only a first entry of exactly "1" is true, and a failed send also gives false.
            return result ? mConvert.StringToBool(mClient.GetResultList) : false;
        }

        public bool SetState(string name, bool state)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetStateOfSignal).ToString(), name, state ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
        #endregion
    }
}
