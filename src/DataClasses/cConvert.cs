/*
 * Converts reply entries to values and values to command text. Readers take the first entries of a
 * reply list and parse them as numbers or flags. Writers format with the invariant culture, so '.'
 * is always the decimal separator. Every reader indexes the list directly, so a reply with too few
 * entries throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using static MBSControl.MBS_Structures;

namespace MBSControl.DataClasses
{
    public class cConvert
    {
        public bool StringToBool(List<string> resultList)
        {
            // Only exactly "1" is true; "true" or "0" give false.
            return resultList[0] == "1" ? true : false;
        }

        public string GetFirstString(List<string> resultList)
        {
            return resultList[0];
        }

        public Coordinates GetCoordinates(List<string> resultList)
        {
            Coordinates pos;

            pos.X = StringToDouble(resultList[0]);
            pos.Y = StringToDouble(resultList[1]);
            pos.Z = StringToDouble(resultList[2]);
            return pos;
        }

        public double GetValueAsDouble(List<string> resultList)
        {
            return (StringToDouble(resultList[0]));
        }

        public int GetValueAsInt(List<string> resultList)
        {
            // Unlike StringToInteger, this uses Convert.ToInt32, which parses with the current
            // culture.
            return Convert.ToInt32(resultList[0]);
        }

        public string SetCoordinates(Coordinates pos)
        {
            string[] arg = new string[] { pos.X.ToString(CultureInfo.InvariantCulture), pos.Y.ToString(CultureInfo.InvariantCulture) ,
                pos.Z.ToString(CultureInfo.InvariantCulture) };
            return string.Join(";", arg);
        }

        public double StringToDouble(string invariant)
        {
            // Parses with the invariant culture, writes the value back in the current culture,
            // then parses again with the current culture. So "3.5" yields 3.5 even on a machine
            // that uses ',' as its decimal separator. Non-numeric text throws FormatException.
            return Convert.ToDouble(double.Parse(invariant, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture));
        }

        public double StringToDouble(List<string> list)
        {
            return StringToDouble(list[0]);
        }

        public int StringToInteger(string invariant)
        {
            return Convert.ToInt32(int.Parse(invariant, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture));
        }

        public int StringToInteger(List<string> list)
        {
            return StringToInteger(list[0]);
        }

        public string DoubleToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
