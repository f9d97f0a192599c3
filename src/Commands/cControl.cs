/*
 * Queries and sets controls by name, joining a numeric command code and its arguments with ';'.
 * Numeric replies are parsed with the invariant culture through cConvert. SetValue writes the
 * value in invariant format, so the decimal point is always '.'.
 */
using System.Collections.Generic;
using MBSControl.DataClasses;

namespace MBSControl.Commands
{
    public class cControl : cBasisClass
    {
        /// <summary>
        /// The client's result list is returned even when the send fails, so it may still hold the
        /// previous reply.
        /// </summary>
        public List<string> GetList(int type)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetListOfControl).ToString(), type.ToString() };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            return mClient.GetResultList;
        }

        public int GetType(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetTypeOfControl).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // 99 is returned when the send fails. A successful reply must start with integer text,
            // or parsing throws.
            return result ? mConvert.StringToInteger(mClient.GetResultList) : 99;
        }

        public double GetValue(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetValueOfControl).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            // A failed send yields 0, the same value a control set to 0 would report.
            return result ? mConvert.StringToDouble(mClient.GetResultList) : 0;
        }

        public bool SetValue(string name, double value)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetValueOfControl).ToString(), name, mConvert.DoubleToString(value) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
    }
}
