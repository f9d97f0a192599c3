/*
 * Reads and writes named numeric variables. The two-name overloads join object and variable with
 * '.', so "Lamp" and "level" become "Lamp.level". They pass that joined text as the variable name
 * to the one-name overloads, which add the command code. GetList turns the flat reply into
 * name/value pairs.
 */
using System.Collections.Generic;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cVariable : cBasisClass
    {
        public List<Variable> GetList
        {
            get
            {
                List<Variable> varList = new List<Variable>();
                // Variable is a struct, so each Add stores a copy. Reusing tmp for the next pair
                // leaves earlier entries unchanged.
                Variable tmp;

                string COMMAND = ((int)cEnums.Command.ListOfVariables).ToString();
                // At least two entries are needed to form one pair. Otherwise the list holds a
                // single "Dummy" entry with value 0.
                if (mClient.SendCommand(COMMAND) && mClient.GetResultList.Count > 1)
                {
                    List<string> resultList = mClient.GetResultList;

                    // Entries alternate name, then value: ["a","1.5","b","0"] gives a = 1.5 and b
                    // = 0.
                    for (int i = 0; i < resultList.Count; i += 2)
                    {
                        tmp.name = resultList[i];
                        tmp.value = mConvert.StringToDouble(resultList[i + 1]);
                        varList.Add(tmp);
                    }
                }
                else
                {
                    varList.Clear();
                    tmp.name = "Dummy";
                    tmp.value = 0;
                    varList.Add(tmp);
                }

                return varList;
            }
        }

        public double GetValue(string varName)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetValueOfVariable).ToString(), varName };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            // A failed send returns 0, the same value a variable set to 0 would give.
            if (result)
                return mConvert.GetValueAsDouble(mClient.GetResultList);
            else
                return 0;
        }

        public double GetValue(string objName, string varName)
        {
            string[] arg = new string[] { objName, varName };
            string COMMAND = string.Join(".", arg);
            return GetValue(COMMAND);
        }

        public bool SetValue(string varName, double varValue)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetValueOfVariable).ToString(), varName, mConvert.DoubleToString(varValue) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool SetValue(string objName, string varName, double varValue)
        {
            string[] arg = new string[] { objName, varName };
            string COMMAND = string.Join(".", arg);
            return SetValue(COMMAND, varValue);
        }
    }
}
