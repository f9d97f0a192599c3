/*
 * Sends the sky, environment and diffuse colours as ToArgb() values in decimal text, then a
 * head-lights flag of "1" or "0", in that field order.
 */
using MBSControl.DataClasses;
using static MBSControl.MBS_Structures;

namespace MBSControl.Commands
{
    public class cLight : cBasisClass
    {
        public bool SetColors(ColorsOfLight colorFromArgb, bool headLights)
        {
            string[] arg = new string[] { ((int)cEnums.Command.SetLightParameter).ToString(), colorFromArgb.Sky.ToArgb().ToString(), colorFromArgb.Enviroment.ToArgb().ToString(), colorFromArgb.Diffuse.ToArgb().ToString(), headLights ? "1" : "0" };
            string COMMAND = string.Join(";", arg);
            return mClient.SendCommand(COMMAND);
        }
    }
}
