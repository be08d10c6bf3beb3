/*
 * Drives the FSXAP form end to end against a file-backed simulator and a pair of serial
 * pseudo-terminals. Each test gets a fresh temporary working directory with a zeroed 64 KiB
 * FSX.sim, plus a socat process that links COM3, which the form opens, to DEVICE, which the test
 * writes to as the panel would. Tests read the form's private controls by reflection and feed
 * panel lines through Receive. They also write or read the sim file directly, polling with Until
 * so that WinForms timers and the closer can run. Message boxes that the form raises are closed
 * automatically, and their titles are kept in _boxes for assertions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FSUIPC;
using Xunit;

// The tests share one COM3, one FSX.sim and one static FSUIPC connection.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FSXAP_DriverUI.Tests
{
    public class FSXAPTests : IDisposable
    {
        private readonly Process _panel;
        /// <summary>
        /// A WinForms timer ticks only while messages are pumped, that is, inside Until's DoEvents
        /// or inside a modal loop such as a message box's own.
        /// </summary>
        private readonly System.Windows.Forms.Timer _closer = new System.Windows.Forms.Timer();
        private readonly List<String> _boxes = new List<String>();
        private FSXAP _form;

        public FSXAPTests()
        {
            String dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The stub and socat both use relative paths, so the working directory decides which
            // sim file and which links the form sees.
            Directory.SetCurrentDirectory(dir);
            File.WriteAllBytes("FSX.sim", new byte[65536]);
            // Creates two linked raw pseudo-terminals. The form's port opens COM3 and Receive
            // writes into DEVICE; echo=0 keeps bytes from coming back to the writer.
            _panel = Process.Start(new ProcessStartInfo("socat", "pty,link=COM3,raw,echo=0 pty,link=DEVICE,raw,echo=0") { UseShellExecute = false });
            // socat makes the links asynchronously. The result of this wait is not checked, so a
            // missing link shows up later as a failing test.
            Until(() => File.Exists("COM3") && File.Exists("DEVICE"));

            // Closes each message box as a user would, and keeps its title.
            _closer.Interval = 100;
            _closer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips the form under test; every other open form is treated as a message
                    // box.
                    if (box == _form) continue;
                    _boxes.Add(box.Text);
                    box.Close();
                }
            };
            _closer.Start();
        }

        public void Dispose()
        {
            _closer.Dispose();
            // Closing the form is what closes the static FSUIPC connection (see
            // ClosingReleasesTheSimAndThePort), so the next test's Open does not throw
            // FSUIPC_ERR_OPEN.
            if (_form != null) _form.Close();
            _panel.Kill();
        }

        private void Start()
        {
            _form = new FSXAP();
            _form.Show();
        }

        private T Field<T>(String name)
        {
            // A wrong field name makes GetField return null, and the GetValue call then throws
            // NullReferenceException.
            return (T)typeof(FSXAP).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
        }

        private static Boolean Until(Func<Boolean> done)
        {
            // Polls for up to five seconds, pumping messages every 10 ms, then checks done() once
            // more so that a condition met at the deadline still counts. Until(() => false) is
            // therefore a plain five-second wait that keeps the timers running.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        private static void WriteSim(int address, int value)
        {
            using (FileStream sim = new FileStream("FSX.sim", FileMode.Open))
            {
                // BitConverter uses host byte order, which matches the sim's little-endian layout
                // only on little-endian machines.
                sim.Position = address;
                sim.Write(BitConverter.GetBytes(value), 0, 4);
            }
        }

        // Mono never raises DataReceived: raise it as the .NET Framework does once the panel's line is there.
        private void Receive(String line)
        {
            using (FileStream device = new FileStream("DEVICE", FileMode.Open, FileAccess.Write))
            {
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(line + "\n");
                device.Write(bytes, 0, bytes.Length);
            }
            // SerialDataReceivedEventArgs has no public constructor, so both it and the protected
            // OnDataReceived are reached by reflection on the form's serialPort1.
            object args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
            typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null).Invoke(Field<SerialPort>("serialPort1"), new[] { args });
        }

        [Fact]
        public void StartsWithoutThePanel()
        {
            File.Delete("COM3");
            // No Until is needed here: the box must already have been shown modally and closed by
            // the closer from inside that modal loop while Start ran.
            Start();
            Assert.True(_form.Visible);
            Assert.Equal(new[] { "FSXAP Module" }, _boxes);
        }

        [Fact]
        public void ShowsThePanelsGreeting()
        {
            Start();
            Receive("[AP] FSXAP panel");
            Label label = Field<Label>("label_WaitDevice");
            Assert.True(Until(() => label.Text == "Device found! [AP] FSXAP panel"));
        }

        [Fact]
        public void WritesThePanelsSettingsIntoTheSim()
        {
            Start();
            Receive("{\"en\":1,\"hdg\":90,\"spd\":250,\"vsp\":-500,\"alt\":35000}");
            // Waits for the value at 0x07D4 to leave zero, then checks all five values.
            Assert.True(Until(() => BitConverter.ToInt32(File.ReadAllBytes("FSX.sim"), 0x07D4) != 0));
            byte[] sim = File.ReadAllBytes("FSX.sim");
            Assert.Equal(1, BitConverter.ToInt32(sim, 0x07BC));
            // Heading 90 is expected as 90 × 65536 / 360 = 16384.
            Assert.Equal(16384, BitConverter.ToInt16(sim, 0x07CC));
            Assert.Equal(250, BitConverter.ToInt16(sim, 0x07E2));
            Assert.Equal(-500, BitConverter.ToInt16(sim, 0x07F2));
            // Altitude 35000 is expected as 35000 × 0.3048 = 10668, and 10668 × 65536 = 699138048.
            Assert.Equal(699138048, BitConverter.ToInt32(sim, 0x07D4));

            // A non-JSON line and a cut-off JSON line must leave the sim unchanged byte for byte,
            // even after five seconds of timer ticks.
            Receive("AP off");
            Receive("{\"en\":0,\"hdg\":");
            Until(() => false); // timer_FSX ticks for five seconds
            Assert.Equal(sim, File.ReadAllBytes("FSX.sim"));
        }

        [Fact]
        public void ShowsTheSimsAPMasterSwitch()
        {
            // Written before Start so the form's first read already sees 1; the form must then
            // follow later changes in the file.
            WriteSim(0x07BC, 1);
            Start();
            CheckBox ap = Field<CheckBox>("checkBox_AP_Enable");
            Assert.True(Until(() => ap.Checked));

            WriteSim(0x07BC, 0);
            Assert.True(Until(() => !ap.Checked));
        }

        [Fact]
        public void ConnectsToTheSimFromTheButton()
        {
            File.Delete("FSX.sim");
            Start();
            System.Windows.Forms.Timer fsx = Field<System.Windows.Forms.Timer>("timer_FSX");
            Assert.True(Until(() => !fsx.Enabled));
            // With no sim file the stub's Open throws, the form stops timer_FSX, and exactly these
            // two boxes appear, in this order.
            Assert.Equal(new[] { "FSXAP Module", "Error" }, _boxes);

            File.WriteAllBytes("FSX.sim", new byte[65536]);
            WriteSim(0x07BC, 1);
            Button button = Field<Button>("butt_connectFSX");
            // PerformClick raises Click synchronously, so the button must already be disabled when
            // the call returns.
            button.PerformClick();
            Assert.False(button.Enabled);
            CheckBox ap = Field<CheckBox>("checkBox_AP_Enable");
            Assert.True(Until(() => ap.Checked));
        }

        [Fact]
        public void LosingTheSimShowsTheLostConnection()
        {
            Start();
            File.Delete("FSX.sim");
            Assert.True(Until(() => _boxes.Count > 0));

            Assert.Equal(new[] { "FSXAP Module" }, _boxes);
            Assert.False(Field<System.Windows.Forms.Timer>("timer_FSX").Enabled);
            Assert.True(Field<Button>("butt_connectFSX").Enabled);
            // While open, the stub throws FSUIPC_ERR_SENDMSG when the file is gone, so
            // FSUIPC_ERR_NOTOPEN proves that the form closed the connection after the failure.
            FSUIPCException ex = Assert.Throws<FSUIPCException>(() => FSUIPCConnection.Process());
            Assert.Equal(FSUIPCError.FSUIPC_ERR_NOTOPEN, ex.FSUIPCErrorCode);
        }

        [Fact]
        public void ClosingReleasesTheSimAndThePort()
        {
            Start();
            SerialPort port = Field<SerialPort>("serialPort1");
            Assert.True(port.IsOpen);

            _form.Close();
            Assert.False(port.IsOpen);
            // Closing the form must release both the port and the static connection; otherwise the
            // next test's Open would throw FSUIPC_ERR_OPEN.
            FSUIPCException ex = Assert.Throws<FSUIPCException>(() => FSUIPCConnection.Process());
            Assert.Equal(FSUIPCError.FSUIPC_ERR_NOTOPEN, ex.FSUIPCErrorCode);
        }
    }
}
