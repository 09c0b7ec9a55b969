/*
 * Runs wireless headset search, pairing, connecting and disconnecting through the native
 * BTUtil.dll on background workers, so the caller's thread never waits on the native calls. Search
 * hands the current OnDeviceNameInquiry and OnInquiryCompleted delegates to native code as
 * callbacks and then starts the native search; device names and completion come back through those
 * callbacks. Connect and pair hand the name (and pin) to their own worker, which passes ANSI
 * copies of them to native code and frees the copies after the call. Every public method returns
 * true at once; the real outcome arrives only through OnBTResult, raised on the worker's thread
 * pool thread.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;



namespace CookingCenter.BluetoothControls
{
    public class BluetoothSupport : IBluetoothSupport
    {
        /// <summary>
        /// Each of these worker fields is replaced by a new worker on every call, so it refers only
        /// to the most recent operation of its kind.
        /// </summary>
        private BackgroundWorker PairHDWorker;
        private BackgroundWorker ConnectHDWorker;
        private BackgroundWorker worker;

        #region External Functions

        [DllImport("BTUtil.dll", EntryPoint = "ConnectBTHeadset")]
        private static unsafe extern bool ConnectBTHeadset(char* szHeadset);

        [DllImport("BTUtil.dll", EntryPoint = "BondBTHeadset")]
        private static unsafe extern bool BondBTHeadset(char* szHeadset, char* szPin);

        [DllImport("BTUtil.dll", EntryPoint = "SearchBTDevices")]
        private static extern bool SearchBTDevices();

        /// <summary>
        /// The native name and inquiry callbacks have the same parameter shapes as the
        /// ProcessDeviceNameInquiry and ProcessInquiryCompleted delegates declared below.
        /// </summary>
        [DllImport("BTUtil.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "BTDeviceNameCallback")]
        private static extern void BTDeviceNameCallback(IntPtr data, int memsize);

        [DllImport("BTUtil.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "BTSetDeviceNameCB")]
        private static extern void BTSetDeviceNameCB(IntPtr data, Delegate func);

        [DllImport("BTUtil.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "BTInqCallback")]
        private static extern void BTInqCallback(bool status);

        [DllImport("BTUtil.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "BTSetInquiryCallback")]
        private static extern void BTSetInquiryCallback(IntPtr data, Delegate func);

        [DllImport("BTUtil.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "DisconnectBTHeadset")]
        private static extern bool DisconnectBTHeadset();
        #endregion


        #region Methods
        public void SearchBluetoothHeadsets()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoDeviceInquiryWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_DeviceInquiryRunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Any exception here is only traced, so the completed handler always runs with no error to
        /// inspect.
        /// </summary>
        private void worker_DoDeviceInquiryWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The event fields hold delegates, which are immutable, so native code receives
                // only the handlers attached at this moment. Subscribe before calling
                // SearchBluetoothHeadsets, or the callbacks will not reach the new handlers.
                BTSetDeviceNameCB(IntPtr.Zero, OnDeviceNameInquiry);
                BTSetInquiryCallback(IntPtr.Zero, OnInquiryCompleted);
                SearchBTDevices();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("worker_DoDeviceInquiryWork StackTrace: " + ex.StackTrace);
                Trace.WriteLine("worker_DoDeviceInquiryWork Message: " + ex.Message);
            }
        }

        private void worker_DeviceInquiryRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        //  Bluetooth PAIRING AND CONNECTING SECTION
        public bool ConnectBluetoothHeadset(string HeadsetName)
        {
            ConnectHDWorker = new BackgroundWorker();
            ConnectHDWorker.WorkerSupportsCancellation = true;
            ConnectHDWorker.DoWork += new DoWorkEventHandler(ConnectHDWorker_DoWork);
            ConnectHDWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ConnectHDWorker_RunWorkerCompleted);
            ConnectHDWorker.RunWorkerAsync(HeadsetName);
            return true;
        }

        private unsafe void ConnectHDWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each worker reads the name (and pin) it was started with, so a later call can't
            // change an earlier worker's.
            string szHeadsetName = (string)e.Argument;
            try
            {
                // A null name passes this check and then throws on Split. The empty catch absorbs
                // that exception, so OnBTResult is not raised.
                if (szHeadsetName != String.Empty)
                {
                    // Only the text before the first '[' is sent, with trailing spaces removed:
                    // "Kitchen Set [paired]" becomes "Kitchen Set". A name with no '[' is sent
                    // whole.
                    string[] arrHSName = szHeadsetName.Split('[');
                    char* pszHeadsetName = (char*)Marshal.StringToHGlobalAnsi(arrHSName[0].TrimEnd()).ToPointer();
                    bool blnRes = ConnectBTHeadset(pszHeadsetName);
                    Marshal.FreeHGlobal((IntPtr)pszHeadsetName);
                    if (OnBTResult != null)
                    {
                        OnBTResult(BTActions.CONNECT, blnRes);
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        private void ConnectHDWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        public bool PairBluetoothHeadset(string HeadsetName, string Pin)
        {
            PairHDWorker = new BackgroundWorker();
            PairHDWorker.WorkerSupportsCancellation = true;
            PairHDWorker.DoWork += new DoWorkEventHandler(PairHDWorker_DoWork);
            PairHDWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(PairHDWorker_RunWorkerCompleted);
            PairHDWorker.RunWorkerAsync(new string[] { HeadsetName, Pin });
            return true;
        }

        private void PairHDWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private unsafe void PairHDWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string szHeadsetName = ((string[])e.Argument)[0];
            string szPinCode = ((string[])e.Argument)[1];
            try
            {
                if (szHeadsetName != String.Empty)
                {
                    string[] arrHSName = szHeadsetName.Split('[');
                    char* pszHeadsetName = (char*)Marshal.StringToHGlobalAnsi(arrHSName[0].TrimEnd()).ToPointer();
                    // The pin defaults to an empty ANSI string and is replaced only when a
                    // non-empty pin was given.
                    char* pszPin = (char*)Marshal.StringToHGlobalAnsi("").ToPointer();
                    if (szPinCode != String.Empty)
                    {
                        Marshal.FreeHGlobal((IntPtr)pszPin);
                        pszPin = (char*)Marshal.StringToHGlobalAnsi(szPinCode).ToPointer();
                    }
                    bool blnRes = BondBTHeadset(pszHeadsetName, pszPin);
                    Marshal.FreeHGlobal((IntPtr)pszHeadsetName);
                    Marshal.FreeHGlobal((IntPtr)pszPin);
                    if (OnBTResult != null)
                    {
                        OnBTResult(BTActions.PAIR, blnRes);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The native call takes no device name, so none of the shared fields are read. This worker
        /// has no try/catch, so an exception goes to RunWorkerCompleted's e.Error, which the empty
        /// handler ignores.
        /// </summary>
        public bool DisconnectBluetoothHeadset()
        {
            BackgroundWorker disconnectHDWorker = new BackgroundWorker();
            disconnectHDWorker.DoWork += new DoWorkEventHandler(DisconnectHDWorker_DoWork);
            disconnectHDWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DisconnectHDWorker_RunWorkerCompleted);
            disconnectHDWorker.RunWorkerAsync();
            return true;
        }

        private void DisconnectHDWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void DisconnectHDWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool blnRes = DisconnectBTHeadset();
            if (OnBTResult != null)
            {
                OnBTResult(BTActions.DISCONNECT, blnRes);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Tags each OnBTResult so one handler can tell which operation finished.
        /// </summary>
        public enum BTActions
        {
            PAIR,
            CONNECT,
            DISCONNECT,
            SEARCH
        }

        /// <summary>
        /// Receives a pointer to a device name and its length in bytes from the native name
        /// callback.
        /// </summary>
        public delegate void ProcessDeviceNameInquiry(IntPtr name, int len);
        public delegate void ReadyToConnectDelegate(BTActions action);
        public delegate void ProcessInquiryCompleted(bool status);
        public delegate void ProcessBTResult(BTActions act, bool status);

        public event ProcessDeviceNameInquiry OnDeviceNameInquiry;
        public event ProcessInquiryCompleted OnInquiryCompleted;
        public event ProcessBTResult OnBTResult;


        #endregion
    }
}
