/*
 * Wraps the camera requests. Each method builds a command whose first field is the numeric code of
 * a cEnums.Command value, followed by its arguments, all joined with ';'. It sends the command
 * through the client inherited from cBasisClass and reads the answer from that client's result
 * list. GetName and SetActive carry the tech-view flag as "1" or "0".
 */
using System;
using System.Collections.Generic;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cCamera : cBasisClass
    {
        /// <summary>
        /// Sends a request on every read and returns the client's result list, whether or not the
        /// send succeeded.
        /// </summary>
        public List<string> GetList
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetListOfCameras).ToString();
                bool result = mClient.SendCommand(COMMAND);
                return mClient.GetResultList;
            }
        }

        public string GetScreenshot(string camName, int width, int hight, int compression)
        {
            // Each number is reduced with a modulus and then made positive. Width and height end
            // up from 0 to 2048 (5000 becomes 902, -10 becomes 10) and compression from 0 to 100.
            string[] arg = new string[] { ((int)cEnums.Command.GetScreenshot).ToString(), camName ,
                (Math.Abs(width % 2049)).ToString(), (Math.Abs(hight % 2049)).ToString(),
                (Math.Abs(compression % 101)).ToString() };
            string COMMAND = string.Join(";", arg);
            // On failure the literal "Error" is returned in place of the reply's first entry.
            return mClient.SendCommand(COMMAND) ? mConvert.GetFirstString(mClient.GetResultList) : "Error";
        }

        /// <summary>
        /// Both outputs keep their defaults (empty name, false) if the send fails. On success the
        /// reply must hold at least two entries: the name, then the flag.
        /// </summary>
        public void GetName(out string camName, out bool tecView)
        {
            camName = string.Empty;
            tecView = false;
            string COMMAND = ((int)cEnums.Command.GetNameOfActiveCamera).ToString();
            bool result = mClient.SendCommand(COMMAND);
            if (result)
            {
                camName = mClient.GetResultList[0];
                tecView = mClient.GetResultList[1] == "1";
            }
        }

        public bool SetActive(string camName, bool tecView)
        {
            string[] arg = new string[] { ((int)cEnums.Command.ActivateCamera).ToString(), camName, tecView ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
    }
}
