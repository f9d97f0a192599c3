/*
 * Base of every command class. Each instance gets its own converter, structures and enum objects,
 * plus the client from cClient.Instance.
 */
using MBSControl.DataClasses;
using MBSControl.Client;



namespace MBSControl
{
    public class cBasisClass
    {
        #region **********

        public cConvert mConvert = new cConvert();
        public cClient mClient = cClient.Instance;
        public MBS_Structures mStructur = new MBS_Structures();
        public cEnums mEnum = new cEnums();
        #endregion
    }
}
