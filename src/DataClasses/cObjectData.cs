/*
 * Holds one object's name, type number and transform values. The constructor sets only Name; the
 * other fields keep their defaults.
 */
using System;
using static MBSControl.MBS_Structures;

namespace MBSControl.DataClasses
{
    public class cObjectData
    {
        public String Name;
        public Int32 Typ;
        public Coordinates Position;
        public Coordinates Rotation;
        public Double Scale;
        public Coordinates Size;

        public cObjectData(string name)
        {
            Name = name;
        }
    }
}
