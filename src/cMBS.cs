/*
 * Entry point that bundles one object per command area and exposes them as public fields. The
 * constructor creates all twelve command objects, and each takes its client from cClient.Instance
 * through cBasisClass. Instance lazily creates one shared cMBS under a lock. The constructor is
 * public, though, so code calling new gets a separate set.
 */
using System;
using System.Windows.Forms;
using MBSControl.Client;
using MBSControl.Commands;
using System.Reflection;

namespace MBSControl
{
    public class cMBS
    {
        #region **********

        private static cMBS mInstance = null;
        private static object mLock = new object();
        public cClient Client = cClient.Instance;

        public cCamera Camera;
        public cControl Control;
        public cEngine Engine;
        public cGroupCommand GroupCommand;
        public cInfo Info;
        public cLight Light;
        public cObject Object;
        public cProject Project;
        public cRail Rail;
        public cRollingStock RollingStock;
        public cSignal Signal;
        public cVariable Variable;

        #endregion

        #region ********** 

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static cMBS Instance
        {
            get
            {
                // The lock makes the null check and the creation a single step, so concurrent
                // first reads cannot create two instances.
                lock (mLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new cMBS();
                    }
                    return mInstance;
                }
            }
        }

        public cMBS()
        {
            Camera = new cCamera();
            Control = new cControl();
            Engine = new cEngine();
            GroupCommand = new cGroupCommand();
            Info = new cInfo();
            Light = new cLight();
            Object = new cObject();
            Project = new cProject();
            Rail = new cRail();
            RollingStock = new cRollingStock();
            Signal = new cSignal();
            Variable = new cVariable();
        }

        public string GetInfo
        {
            get
            {
                string myVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                string[] arg = new string[] { "MBS_Control", myVersion.Split('.')[0], myVersion.Split('.')[1] };

                return string.Format("{0} v{1}.{2}", arg);
            }
        }
        #endregion
    }
}
