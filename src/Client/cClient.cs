/*
 * Runs a TCP client with two connections to one server: one for request/reply commands and one for
 * a stream of pushed event lines, reached through a lazily created singleton. Connect opens the
 * command socket first and then the event socket. It then starts a timer that polls both sockets
 * and a background thread that reads event lines and raises UpdateEventText. SendCommand writes
 * one line and blocks until it reads one reply line, which it splits on semicolons into the shared
 * result list. The flag m_HasDisconnected is written by the caller's thread, the event thread and
 * Disconnect, and it gates both Connect and SendCommand.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace MBSControl.Client
{
    public class cClient
    {
        // Standard-Portnummer
        private const int c_Port1 = 31285;
        private const int c_Port2 = 31286;

        // ***** Singelton *******************
        private static cClient mInstance = null;
        /// <summary>
        /// Guards only the lazy creation in Instance; the constructor is public, so instances made
        /// with new bypass it.
        /// </summary>
        private static Object mLock = new Object();
        /// <summary>
        /// Static, so SendCommand calls are serialized across every instance, not just the
        /// singleton.
        /// </summary>
        private static Object mSendLock = new Object();
        public static cClient Instance
        {
            get
            {
                lock (mLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new cClient();
                    }

                    return mInstance;
                }
            }
        }
        // ***********************************

        // ***** Event Handling ***************

        // Delegate Function
        public delegate void EventNotification(String EventText);

        //Register Event
        public event EventNotification UpdateEventText;

        // ***********************************

        // ***** Event Handling - Verbindungsstatus ***************

        // Delegate Function
        public delegate void ConnectionStateChangedNotification(Boolean state);

        //Register Event
        public event ConnectionStateChangedNotification UpdateConnectionState;

        // ***********************************
        #region --- Supervision (verify Connection) ---
        private bool mIsConnected;
        /// <summary>
        /// Last state reported to UpdateConnectionState; it starts false, so the first tick that
        /// finds both sockets up raises the event with true.
        /// </summary>
        private bool m_LastCoonectionState;

        private Timer mSupervisingTimer;
        #endregion
        /// <summary>
        /// True before the first Connect and after Disconnect, a ProjectClosed event or the end of
        /// the event stream; Connect and SendCommand both test it first.
        /// </summary>
        private bool m_HasDisconnected = true;
        private TcpClient m_CommandClient = null;
        private TcpClient m_EventClient = null;
        private NetworkStream m_CommandStream = null;
        private NetworkStream m_EventStream = null;
        private StreamWriter m_CommandWriter = null;
        private StreamReader m_CommandReader = null;
        private StreamReader m_EventReader = null;
        /// <summary>
        /// Holds the reply fields of the latest SendCommand and is cleared at the start of each
        /// call.
        /// </summary>
        private System.Collections.Generic.List<String> m_List = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Written only on the not-connected path of SendCommand.
        /// </summary>
        private String m_ResultCode = String.Empty;

        #region --- Threads ---
        private Thread EventThread;
        #endregion

        // ***** Constructors ****************
        public cClient()
        {
        }
        // ***********************************


        #region --- Variablen ---

        // GetResultList()
        public System.Collections.Generic.List<string> GetResultList
        {
            get
            {
                // Returns the live list, not a copy; the next SendCommand clears and refills it.
                return (m_List);
            }
        }
        #endregion
        // ------------------

        #region --- Connect ---
        public bool Connect()
        {
            return (Connect("localhost", c_Port1, c_Port2));
        }
        public bool Connect(String IP)
        {
            return (Connect(IP, c_Port1, c_Port2));
        }
        public bool Connect(String IP, Int32 Port1, Int32 Port2)
        {
            // An open connection is reused as is, so a call with a different IP or different ports
            // still returns true without reconnecting.
            if (m_HasDisconnected == false)
            {
                return (true);
            }

            // Throws before any socket is created, so a bad configuration leaves the current
            // connection state untouched.
            checkCanRun(IP, Port1, Port2);

            // Closes what a ProjectClosed event or a lost connection left open.
            Disconnect();

            m_CommandClient = new TcpClient();
            m_EventClient = new TcpClient();
            try
            {
                // The command connection is opened before the event connection; if either connect
                // fails, both clients are closed and the flag stays true.
                m_CommandClient.Connect(IP, Port1);
                m_CommandStream = m_CommandClient.GetStream();
                m_CommandWriter = new StreamWriter(m_CommandStream);
                m_CommandReader = new StreamReader(m_CommandStream);

                m_EventClient.Connect(IP, Port2);
                m_EventStream = m_EventClient.GetStream();
                m_EventReader = new StreamReader(m_EventStream);
            }
            catch (Exception exp)
            {
                m_CommandClient.Close();
                m_EventClient.Close();
                throw (new MbsClientException(exp.Message));
            }
            m_HasDisconnected = false;

            // First tick comes after 5 seconds, then every 2.5 seconds, on a thread-pool thread.
            mSupervisingTimer = new System.Threading.Timer(Supervising, null, 5000, 2500);

            // Background, so a reader blocked in ReadLine does not keep the process alive.
            EventThread = new Thread(new ParameterizedThreadStart(GetEvent));
            EventThread.IsBackground = true;
            EventThread.Start();

            return (true);
        }
        /// <summary>
        /// Virtual so a subclass can change the checks; ports are only tested against zero, not
        /// against a range.
        /// </summary>
        protected virtual void checkCanRun(String IP, Int32 Port1, Int32 Port2)
        {
            if (Port1 == 0)
                throw new MbsClientException("Konfigurationsfehler: Port1 nicht gesetzt.");
            if (Port2 == 0)
                throw new MbsClientException("Konfigurationsfehler: Port2 nicht gesetzt.");
            if (String.IsNullOrWhiteSpace(IP))
                throw new MbsClientException("Konfigurationsfehler: IP-Adresse nicht gesetzt.");
        }
        #endregion


        #region --- Disconnect ---
        public bool Disconnect()
        {
            // The timer lives from a successful Connect until here, so while it exists the sockets
            // are open, even after a ProjectClosed event or a lost connection.
            if (m_HasDisconnected && mSupervisingTimer == null)
            {
                return (true);
            }

            // Set before closing the sockets, because EventThread is cleared below, and after that
            // the event thread no longer writes the flag itself.
            m_HasDisconnected = true;

            mSupervisingTimer.Dispose();
            mSupervisingTimer = null;

            m_CommandClient.Close();
            m_CommandStream.Close();
            m_CommandWriter.Close();
            m_CommandReader.Close();

            m_EventClient.Close();
            m_EventStream.Close();
            m_EventReader.Close();

            if (EventThread != null)
            {
                try
                {
                    // The finally clears the reference even if Abort throws.
                    EventThread.Abort();
                }
                finally
                {
                    EventThread = null;
                }
            }

            return (true);
        }
        #endregion

        #region --- Supervision (verify Connection) ---
        private void Supervising(Object stateObject)
        {
            // The flag is ANDed in, so after a ProjectClosed event the state reports false even
            // while both sockets are still open.
            mIsConnected =
                IsConnected(m_CommandClient.Client) &&
                IsConnected(m_EventClient.Client) &&
                !m_HasDisconnected;

            if (mIsConnected != m_LastCoonectionState)
            {
                // Handlers are notified before the last state is stored.
                OnConnectionStateChanged();

                m_LastCoonectionState = mIsConnected;
            }
        }
        public static bool IsConnected(Socket socket)
        {
            try
            {
                // Poll waits 1000 microseconds and returns true when data is waiting or the peer
                // has closed. For example, a closed peer gives part1 true and Available 0, so the
                // result is false. Pending data gives Available above 0, so the result is true,
                // and an idle open socket gives part1 false, so the result is true.
                bool part1 = socket.Poll(1000, SelectMode.SelectRead);
                bool part2 = (socket.Available == 0);
                return !(part1 && part2);
            }
            catch (Exception)
            {
                // Any exception, such as one from a disposed socket, counts as not connected.
                return false;
            }
        }
        private void OnConnectionStateChanged()
        {
            if (UpdateConnectionState != null)
            {
                UpdateConnectionState(mIsConnected);
            }
        }
        #endregion

        #region --- GetEvent ---
        // Thread 2: Laufend Events empfangen
        public void GetEvent(Object stateInfo)
        {
            String scr = String.Empty;
            try
            {
                // Runs until a disconnect is flagged, the stream ends (null line) or reading fails;
                // a handler's exception is caught and the next event is read.
                while (!m_HasDisconnected)
                {
                    // Blocks until a full line arrives, so the while condition is only rechecked
                    // after each line.
                    scr = m_EventReader.ReadLine();
                    if (scr == null)
                    {
                        break;
                    }
                    if (!String.IsNullOrEmpty(scr))
                    {
                        if (UpdateEventText != null)
                        {
                            try
                            {
                                UpdateEventText(scr);
                            }
                            catch (Exception) { }
                        }

                        // Only the first semicolon-separated field is read as the event code; the
                        // whole line goes to UpdateEventText unparsed.
                        String[] eventArr = scr.Split(';');
                        // ProjectClosed casts to 21, so a line such as "21;x" ends the loop, and
                        // SendCommand answers not connected until the next Connect.
                        if (eventArr[0] == ((Int32)cEnums.Event.ProjectClosed).ToString())
                        {
                            m_HasDisconnected = true;
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (System.IO.IOException) { }
            catch (Exception) { }

            // The end of the stream marks the client disconnected, unless Disconnect has already
            // let go of this thread and a new Connect may be running.
            if (EventThread == Thread.CurrentThread)
            {
                m_HasDisconnected = true;
            }
        }
        #endregion

        #region --- SendCommand ---
        public bool SendCommand(String[] sArr)
        {
            // Joined with semicolons, the same separator used to split replies, so a field that
            // contains a semicolon reaches the server as extra fields.
            String Str = String.Join(";", sArr);
            return (SendCommand(Str));
        }

        public bool SendCommand(String Command)
        {
            // Methode darf nur sequenziell mittels lock aufgerufen werden
            lock (mSendLock)
            {
                // Cleared inside the lock, so between calls the list holds only the latest reply.
                m_List.Clear();

                if (m_HasDisconnected == true)
                {
                    m_ResultCode = "0";
                    m_List.Add("Keine Verbindung zum Server.");
                    // This path always returns false, with the message as the only list entry.
                    return (m_ResultCode == "1");
                }
                m_CommandWriter.WriteLine(Command);
                // Flush is needed because StreamWriter buffers output; without it the line may not
                // be sent and ReadLine below would wait.
                m_CommandWriter.Flush();

                try
                {
                    // If the server closed the stream, ReadLine returns null, Split then throws,
                    // and the error surfaces as MbsClientException.
                    String scr = m_CommandReader.ReadLine();
                    String[] sArr = scr.Split(';');
                    foreach (String s in sArr)
                    {
                        m_List.Add(s);
                    }

                    // The first field is the result flag. For example, reply "1;A;B" gives the
                    // list [1,A,B], the flag is removed to leave [A,B], and the call returns true.
                    // Reply "0" has only one field, so it stays in the list and the call returns
                    // false.
                    scr = m_List[0];
                    if (m_List.Count > 1)
                    {
                        m_List.RemoveAt(0);
                    }

                    return (scr == "1");
                }
                catch (Exception exp)
                {
                    throw (new MbsClientException(exp.Message));
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries message-only errors; Connect and SendCommand pass on the original exception's
    /// message, not the exception itself.
    /// </summary>
    public class MbsClientException : System.ApplicationException
    {
        public MbsClientException(String msg)
            : base(msg) { }

        public MbsClientException(String fmt, params object[] args)
            : base(String.Format(fmt, args)) { }
        public MbsClientException(String msg, Exception innerException)
            : base(msg, innerException) { }
    }
}
