/*
 * Exposes two read-only application queries. Each property read sends a fresh request and returns
 * the reply's first entry, or the text "Error" if the send fails.
 */
using System;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cInfo : cBasisClass
    {
        #region method  

        public string Version
        {
            get
            {
                // These requests carry no arguments, so the command text is just the numeric code.
                string COMMAND = ((int)cEnums.Command.GetMbsVersion).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return mConvert.GetFirstString(mClient.GetResultList);
                else
                    return "Error";
            }
        }

        public string ApplicationPath
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetMbsApplicationPath).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return mConvert.GetFirstString(mClient.GetResultList);
                else
                    return "Error";
            }
        }
        #endregion
    }
}
