/*
 * Relays autopilot settings from a serial-attached device into the flight simulator through
 * FSUIPC. On load the form opens FSUIPC, starts the 200 ms simulator timer and opens the serial
 * port. Each serial line either identifies the device ("[AP]" prefix) or is a JSON object whose
 * fields are scaled and assigned to the FSUIPC offsets. The simulator timer's Process call
 * exchanges those offsets with the simulator, and the 250 ms update timer shows the device name.
 * _connected and _deviceName are set by the serial handler and read by the UI timer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FSUIPC;
using Newtonsoft.Json.Linq;

namespace FSXAP_DriverUI
{
    public partial class FSXAP : Form
    {
        private static readonly String AppTitle= "FSXAP Module";

        Boolean _connected = false;
        String _deviceName = "";

        /// <summary>
        /// Offsets are declared once as fields, so every Process call exchanges the values last
        /// assigned to them.
        /// </summary>
        FSUIPC.Offset<int> autopilot_enable = new Offset<int>(0x07bc);
        FSUIPC.Offset<short> autopilot_hdg = new Offset<short>(0x07cc);
        FSUIPC.Offset<short> autopilot_spd = new Offset<short>(0x07E2);
        FSUIPC.Offset<short> autopilot_vsp = new Offset<short>(0x07F2);
        FSUIPC.Offset<int> autopilot_altitude = new Offset<int>(0x07D4);

        public FSXAP()
        {
            InitializeComponent();
        }

        private void FSXAP_Load(object sender, EventArgs e)
        {
            openFSUIPC();

            timer_FSX.Enabled = true;

            // Connect to commport
            try
            {
                serialPort1.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The handler is attached even when Open failed, so it stays subscribed for the form's
            // lifetime.
            serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(p_DataReceived);

        }

        private void butt_connectFSX_Click(object sender, EventArgs e)
        {
            openFSUIPC();

            timer_FSX.Enabled = true;
        }

        private void openFSUIPC()
        {
            // Open FSUIPC connection
            try
            {
                FSUIPCConnection.Open();
                // The button stays disabled while connected and is re-enabled only when the
                // simulator timer detects a lost connection.
                butt_connectFSX.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                FSUIPCConnection.Close();
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// SerialPort raises this on a non-UI thread, so it only sets fields and offsets and leaves
        /// control updates to the timers.
        /// </summary>
        private void p_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                String line = serialPort1.ReadLine();

                // Lines shorter than four characters make Substring throw; the catch below drops
                // them.
                if (line.Substring(0,4).Equals("[AP]"))
                {
                    // Only the first identification line is kept; later ones are ignored.
                    if (_connected == false)
                    {
                        _connected = true;
                        _deviceName = line;
                    }
                }
                else
                {
                    if (!line.Substring(0, 1).Equals("{")) return;

                    // Parse JSON 
                    JObject o = JObject.Parse(line);

                    autopilot_enable.Value = (Int32)o["en"] > 0 ? 1 : 0;
                    // Degrees map onto a 16-bit circle: 90 gives 90*65536/360 = 16384, and 360
                    // gives 65536, which wraps to 0 in the short cast.
                    autopilot_hdg.Value = (short)(((Int32)o["hdg"]) * 65536 / 360);
                    autopilot_spd.Value = (short)((Int32)o["spd"]);
                    autopilot_vsp.Value = (short)((Int32)o["vsp"]);
                    // Feet become metres times 65536: 1000 ft gives 1000*65536*0.3048 =
                    // 19975372.8, truncated to 19975372.
                    autopilot_altitude.Value = (Int32)(((Int32)o["alt"]) * 65536L * 0.3048);

                }
            }
            catch (Exception ex)
            {
              System.Diagnostics.Debug.WriteLine(ex.Message);
            }

        }

        private void FSXAP_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void timer_Update_Tick(object sender, EventArgs e)
        {
            if (_connected == true)
            {
                label_WaitDevice.Text = "Device found! "+_deviceName;
            }
        }

        private void FSXAP_FormClosed(object sender, FormClosedEventArgs e)
        {
           FSUIPCConnection.Close(); 
           serialPort1.Close();
        }

        private void timer_FSX_Tick(object sender, EventArgs e)
        {
            try
            {
                // Process data with and from FSUIPC
                FSUIPCConnection.Process();
                // The checkbox mirrors the enable value as read back after Process.
                checkBox_AP_Enable.Checked = (autopilot_enable.Value > 0);


            }
            catch (FSUIPCException ex)
            {
                // Polling stops on any failure and restarts only through the connect button or a
                // reload.
                timer_FSX.Enabled = false;

                // Assume FSUIPC wrapper is giving error 12
                // it tells us connection to FSX has been lost.
                if (ex.FSUIPCErrorCode == FSUIPCError.FSUIPC_ERR_SENDMSG)
                {
                    FSUIPCConnection.Close();
                    butt_connectFSX.Enabled = true;
                    MessageBox.Show("The connection to Flight Sim has been lost.", AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                timer_FSX.Enabled = false;
            }

        }
    }
}
