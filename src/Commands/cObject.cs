/*
 * Covers the scene-object commands: listing, reading and setting transforms, selection, creation,
 * cloning, grouping, linking and animation. Every method joins a numeric cEnums.Command code and
 * its arguments with ';' and sends the result through the shared client. It then either returns
 * the send result or decodes the client's result list with cConvert. When a send fails, read
 * methods fall back to the list ["Error"], the text "Error", 99, 0 or a default Coordinates.
 * Add(guid, name) and Group(name, list) first pack their extra fields into one string, then pass
 * it to the single-argument overload, which prepends the code.
 */
using System.Collections.Generic;
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cObject : cBasisClass
    {
        #region method

        #region *****  funktion - 
        /// <summary>
        /// Returns the client's result list on success, or a new list holding only "Error" on
        /// failure.
        /// </summary>
        public List<string> GetList(int type)
        {
            List<string> resultList = new List<string>();

            string[] arg = new string[] { ((int)cEnums.Command.GetListOfObjectNames).ToString(), type.ToString() };
            string COMMAND = string.Join(";", arg);

            bool result = mClient.SendCommand(COMMAND);

            if (result)
            {
                resultList = mClient.GetResultList;
            }
            else {
                resultList.Add("Error");
            }

            return resultList;
        }

        public int GetType(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetTypOfObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // Unlike the other GetType methods, this one uses GetValueAsInt, which parses with the
            // current culture. 99 is the failure value.
            return result ? mConvert.GetValueAsInt(mClient.GetResultList) : 99;
        }

        public Coordinates GetPosition(string name)
        {
            // A default Coordinates, so a failed send returns X, Y and Z all 0.
            Coordinates pos = new Coordinates();
            string[] arg = new string[] { ((int)cEnums.Command.GetPositionOfObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // The reply needs at least three entries, read as X, Y and Z in invariant format.
            return result ? mConvert.GetCoordinates(mClient.GetResultList) : pos;
        }

        public bool SetPosition(string name, Coordinates pos)
        {
            // SetCoordinates yields "X;Y;Z", so after the join the command has five fields, for
            // example code;Box;1.5;0;-2.
            string[] arg = new string[] { ((int)cEnums.Command.SetPositionOfObject).ToString(), name, mConvert.SetCoordinates(pos) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public Coordinates GetRotation(string name)
        {
            Coordinates pos = new Coordinates { };
            string[] arg = new string[] { ((int)cEnums.Command.GetRotationOfObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            // Decoded the same way as GetPosition: three entries, or zeros when the send fails.
            return result ? mConvert.GetCoordinates(mClient.GetResultList) : pos;
        }

        public bool SetRotation(string name, Coordinates pos)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetRotationOfObject).ToString(), name, mConvert.SetCoordinates(pos) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public double GetScale(string name)
        {
            // Stays 0 when the send fails.
            double result = 0;

            string[] arg = new string[] { ((int)cEnums.Command.GetScaleOfObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool isOK = mClient.SendCommand(COMMAND);

            if (isOK)
            {
                // The first reply entry is parsed with the invariant culture.
                result = mConvert.GetValueAsDouble(mClient.GetResultList);
            }

            return result;
        }

        /// <summary>
        /// The name and the scale value are sent.
        /// </summary>
        public bool SetScale(string name, double scale)
        {
            // The scale is written in invariant format.
            string[] arg = new string[] { ((int)cEnums.Command.SetScaleOfObject).ToString(), name, mConvert.DoubleToString(scale) };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public Coordinates GetSize(string name)
        {
            // A zero size is the fallback when the send fails.
            Coordinates size = new Coordinates();

            string[] arg = new string[] { ((int)cEnums.Command.GetSizeOfObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);

            return result ? mConvert.GetCoordinates(mClient.GetResultList) : size;
        }

        /// <summary>
        /// Sends the same command as GetName but returns the whole reply list, or ["Error"] on
        /// failure.
        /// </summary>
        public List<string> GetSelected
        {
            get
            {
                List<string> resultList = new List<string>();

                string COMMAND = ((int)cEnums.Command.GetNamesOfSelectedObjects).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                {
                    resultList = mClient.GetResultList;
                }
                else
                {
                    resultList.Add("Error");
                }

                return resultList;
            }
        }

        /// <summary>
        /// Returns only the first name from the selected-objects reply. A successful reply with no
        /// entries makes GetFirstString throw.
        /// </summary>
        public string GetName
        {
            get
            {
                string COMMAND = ((int)cEnums.Command.GetNamesOfSelectedObjects).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                    return mConvert.GetFirstString(mClient.GetResultList);
                else
                    return "Error";
            }
        }

        public bool AddToGroup(bool replace, List<string> objNames)
        {
            // The argument array is two slots longer than the list. Slot 0 holds the code, slot 1
            // the replace flag, and the names fill slot 2 onward. For replace = true and ["A",
            // "B"] the command is code;1;A;B, and an empty list sends just code;1.
            int count = objNames.Count;
            string[] arg = new string[count + 2];
            arg[0] = ((int)cEnums.Command.AddObjectsToSelectedObjects).ToString();
            arg[1] = replace ? "1" : "0";
            for (int i = 2; i < count + 2; ++i)
            {
                arg[i] = objNames[i - 2];
            }

            // string.Join copes with the variable length, placing ';' between every slot.
            string COMMAND = string.Join(";", arg);

            return mClient.SendCommand(COMMAND);
        }

        public bool Add(string guid, string objName)
        {
            // The guid and name are joined first, for example "g1;Lamp". Add(string) then prepends
            // the AddNewObject code, giving code;g1;Lamp.
            string[] arg = new string[] { guid, objName };
            string COMMAND = string.Join(";", arg);
            return Add(COMMAND);
        }

        public bool Add(string guid)
        {
            // This method also finishes Add(guid, objName), so guid may already contain further
            // ';'-separated fields.
            string[] arg = new string[] { ((int)cEnums.Command.AddNewObject).ToString(), guid };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Clone(string master, string copy)
        {
            // The source name is sent before the new name.
            string[] arg = new string[] { ((int)cEnums.Command.CloneObject).ToString(), master, copy };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Delete(string name)
        {
            string[] arg = new string[] { ((int)cEnums.Command.DeleteObject).ToString(), name };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Rename(string name1, string name2)
        {
            // Arguments are sent in parameter order: name1, then name2.
            string[] arg = new string[] { ((int)cEnums.Command.RenameObject).ToString(), name1, name2 };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Group(string groupName, List<string> objects)
        {
            // Slot 0 gets the group name and the object names follow, so "G" with ["A", "B"]
            // becomes "G;A;B". Group(string) then prepends the GroupListOfObjects code.
            int count = objects.Count;
            string[] arg = new string[count + 1];
            arg[0] = groupName;

            for (int i = 1; i < count + 1; ++i)
            {
                arg[i] = objects[i - 1];
            }

            string COMMAND = string.Join(";", arg);

            return Group(COMMAND);
        }

        public bool Group(string groupName)
        {
            // When called from Group(name, list), groupName already carries the member names after
            // ';'.
            string[] arg = new string[] { ((int)cEnums.Command.GroupListOfObjects).ToString(), groupName };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Ungroup(string groupName)
        {
            string[] arg = new string[] { ((int)cEnums.Command.UngroupObjectGroup).ToString(), groupName};
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Link(string objNameA, string objNameB)
        {
            // Object A is sent before object B.
            string[] arg = new string[] { ((int)cEnums.Command.LinkObjects).ToString(), objNameA, objNameB };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool Unlink(string objName)
        {
            // Only the one object name is sent after the code.
            string[] arg = new string[] { ((int)cEnums.Command.UnlinkObject).ToString(), objName };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public string GetLink(string objName)
        {
            string[] arg = new string[] { ((int)cEnums.Command.GetNameOfLinkedObject).ToString(), objName };
            string COMMAND = string.Join(";", arg);
            bool result = mClient.SendCommand(COMMAND);
            // A failed send returns "Error" in place of the linked name.
            return result ? mConvert.GetFirstString(mClient.GetResultList) : "Error";
        }

        /// <summary>
        /// Sends a fresh request on every read. Returns the client's list on success, otherwise a
        /// new list holding "Error".
        /// </summary>
        public List<string> GetListOfAnimated
        {
            get
            {
                List<string> resultList = new List<string>();

                string COMMAND = ((int)cEnums.Command.GetListOfAnimatedObjects).ToString();
                bool result = mClient.SendCommand(COMMAND);

                if (result)
                {
                    return mClient.GetResultList;
                }
                else
                {
                    resultList.Add("Error");
                    return resultList;
                }
            }
        }

        public bool StartAnimation(string objName, int dir, bool repeat)
        {
            // dir is sent as integer text and repeat as "1" or "0", both after the object name.
            string[] arg = new string[] { ((int)cEnums.Command.StartObjectAnimation).ToString(), objName, dir.ToString(), repeat ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        public bool StopAnimation(string objName)
        {
            // Stopping needs only the object name, with no direction or repeat flag.
            string[] arg = new string[] { ((int)cEnums.Command.StopObjectAnimation).ToString(), objName };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }

        /// <summary>
        /// Sets the object's animation to its start (false) or end (true) position.
        /// </summary>
        public bool SetAnimation(string objName, bool endPos)
        {
            string[] arg = new string[] { ((int)cEnums.Command.ResetObjectAnimation).ToString(), objName, endPos ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
        #endregion
        #endregion
    }
}
