/*
 * Tests run BluetoothSupport against a device list taken from the environment and check what each
 * request reports through its events. Search must report every listed name and then one
 * completion. Pair, connect and disconnect must each return true when started, then report their
 * action and outcome later through OnBTResult. The tests wait on that report with a five-second
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using CookingCenter.BluetoothControls;
using Xunit;

namespace CookingCenter.Tests
{
    public class BluetoothSupportTests
    {
        private readonly BluetoothSupport support = new BluetoothSupport();

        public BluetoothSupportTests()
        {
            // xUnit builds a new instance for each test, so every test starts with these two
            // devices in this order. The other tests treat "Garage Radio" as absent from the list.
            Environment.SetEnvironmentVariable("BTUTIL_DEVICES", "Kitchen Set;Chef Phone");
        }

        /// <summary>
        /// Subscribes, starts the request, which must be accepted, and waits for the report. It
        /// unsubscribes in finally, so a later call in the same test doesn't leave a second handler
        /// listening.
        /// </summary>
        private Tuple<BluetoothSupport.BTActions, bool> Result(Func<bool> start)
        {
            Tuple<BluetoothSupport.BTActions, bool> result = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            BluetoothSupport.ProcessBTResult handler = (act, status) => { result = Tuple.Create(act, status); done.Set(); };
            support.OnBTResult += handler;
            try
            {
                Assert.True(start());
                Assert.True(done.Wait(5000), "no result reported");
            }
            finally
            {
                support.OnBTResult -= handler;
            }
            return result;
        }

        [Fact]
        public void SearchReportsEachDeviceInRangeThenCompletion()
        {
            List<string> names = new List<string>();
            int completions = 0;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The handler copies each name as ANSI text of the given length and frees the buffer
            // with FreeHGlobal. This treats each reported name as an HGlobal block the receiver
            // owns.
            support.OnDeviceNameInquiry += (name, len) => { names.Add(Marshal.PtrToStringAnsi(name, len)); Marshal.FreeHGlobal(name); };
            support.OnInquiryCompleted += status => { Assert.True(status); completions++; done.Set(); };

            support.SearchBluetoothHeadsets();

            // Only completion is waited on, so the names must all be reported before it for the
            // order check below to hold.
            Assert.True(done.Wait(5000), "search never completed");
            Assert.Equal(new[] { "Kitchen Set", "Chef Phone" }, names);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void PairSendsTheNameBeforeTheBracket()
        {
            // Only "Kitchen Set" is in the list, so success means the bracketed suffix was not
            // part of the name sent. An unknown name must fail.
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.PAIR, true),
                Result(() => support.PairBluetoothHeadset("Kitchen Set [paired]", "0000")));
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.PAIR, false),
                Result(() => support.PairBluetoothHeadset("Garage Radio", "0000")));
        }

        [Fact]
        public void ConnectThenPairAtOnceEachUseTheirOwnName()
        {
            List<Tuple<BluetoothSupport.BTActions, bool>> results = new List<Tuple<BluetoothSupport.BTActions, bool>>();
            CountdownEvent done = new CountdownEvent(2);
            // The list is locked because reports may arrive on different threads. Contains is used
            // below because the order of the two reports is not fixed.
            support.OnBTResult += (act, status) => { lock (results) results.Add(Tuple.Create(act, status)); done.Signal(); };

            // Both requests start without waiting, so a shared name would make connect succeed or
            // pair fail. Pair is given an empty PIN.
            support.ConnectBluetoothHeadset("Garage Radio");
            support.PairBluetoothHeadset("Kitchen Set", "");

            Assert.True(done.Wait(5000), "a result was never reported");
            Assert.Contains(Tuple.Create(BluetoothSupport.BTActions.CONNECT, false), results);
            Assert.Contains(Tuple.Create(BluetoothSupport.BTActions.PAIR, true), results);
        }

        [Fact]
        public void ConnectAndDisconnectReportTheirOutcome()
        {
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.CONNECT, false),
                Result(() => support.ConnectBluetoothHeadset("Garage Radio")));
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.CONNECT, true),
                Result(() => support.ConnectBluetoothHeadset("Chef Phone")));
            // The first disconnect ends the Chef Phone connection. The second has nothing left to
            // disconnect and must report false.
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.DISCONNECT, true),
                Result(() => support.DisconnectBluetoothHeadset()));
            Assert.Equal(Tuple.Create(BluetoothSupport.BTActions.DISCONNECT, false),
                Result(() => support.DisconnectBluetoothHeadset()));
        }
    }
}
