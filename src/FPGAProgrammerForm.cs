/*
 * Windows form that connects to an instrument over UDP or a serial port, lists its boards in a
 * grid and writes FPGA images to them through the F6FPGAProgrammer held in f6prog. Resets, scans,
 * waits and programming runs are not called straight from the handlers. The handlers queue them
 * with AddActions and run them in order with ExecuteActions. Each long step starts a
 * BackgroundWorker and blocks on a modal ProgForm kept in pf. The shared bw_RunWorkerCompleted
 * closes that form and leaves the worker's error message in errstring, which ExecuteActions reads
 * after the step. Grid rows carry their board's SlotInfo in Tag, and column 2 holds the chosen
 * file that a Program step writes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obsaro.FPGAProgrammer.LocalizedStrings;

namespace Obsaro.FPGAProgrammer
{
    /// <summary>
    /// The dgvBoards columns are addressed by index throughout: 0 board name, 1 revision text, 2
    /// chosen file path, 3 Select button, 4 Program button.
    /// </summary>
    public class FPGAProgrammerForm : Form
    {

        /// <summary>
        /// Open connection to the instrument; null while disconnected, and replaced on each Connect
        /// or Recover CPU FPGA.
        /// </summary>
        private F6FPGAProgrammer f6prog;
        /// <summary>
        /// Pending steps, consumed from the front by ExecuteActions; each callers clears it before
        /// queuing a new sequence.
        /// </summary>
        private List<Tuple<StateAction, Object>> Actions = new List<Tuple<StateAction, Object>>();
        /// <summary>
        /// Progress dialog of the step now running; each worker step creates a new one, and the
        /// progress and completion handlers use whichever is current.
        /// </summary>
        private ProgForm pf;
        /// <summary>
        /// Error message from the last worker step, or null; set by bw_RunWorkerCompleted and
        /// cleared by ExecuteActions after each step.
        /// </summary>
        private String errstring;
        /// <summary>
        /// Name of the board being programmed, shown in the progress text by bw_ProgressChanged.
        /// </summary>
        private string progboard;

        /// <summary>
        /// Mirrors the Advanced checkbox and decides whether UpdateDisplay shows or collapses the
        /// board grid.
        /// </summary>
        private bool advancedmode;
        /// <summary>
        /// Keeps the serial port warning to one showing for the life of the form.
        /// </summary>
        private bool shownserialmsg;

        private IContainer components;
        private TableLayoutPanel tableLayout;
        private GroupBox groupConn;
        private ComboBox comboComPort;
        private Label lblCommPort;
        private TextBox txtIPAddr;
        private Label lblIPAddress;
        private GroupBox grpCommMethod;
        private RadioButton rdioSerial;
        private RadioButton rdioEthernet;
        private Button btnConnect;
        private GroupBox groupDGV;
        private DataGridView dgvBoards;
        private GroupBox grpPgmOptions;
        private Button btnProg;
        private Button btnLoadPackage;
        private CheckBox chkAdvanced;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colFPGARev;
        private DataGridViewTextBoxColumn colFilename;
        private DataGridViewButtonColumn colBtnSelect;
        private DataGridViewButtonColumn colBtnProg;
        private ContextMenuStrip contextMenuConnect;
        private ToolStripMenuItem tsRecoverCPU;

        /// <summary>
        /// Step kinds understood by ExecuteActions; Program takes a grid row index, Delay takes
        /// seconds, Scan may take a Boolean for the synchronous full scan, and Message takes
        /// MessageOpts.
        /// </summary>
        private enum StateAction
        {
            Program,
            Reset,
            Scan,
            Message,
            UpdateDGV,
            CheckCPUFPGA,
            ManualReboot,
            Delay
        }

        /// <summary>
        /// Bit flags for a Message step; they can be combined with | and are tested with &amp;.
        /// </summary>
        private enum MessageOpts : int
        {
            None = 0,
            ShowPassMsg = 1 << 0,
            HaltOnErr = 1 << 1,
        }

        public FPGAProgrammerForm()
        {
            // InitializeLiterals must follow InitializeComponent so the localized texts replace
            // the designer's texts, including the title that the version is appended to below.
            InitializeComponent();
            InitializeLiterals();

            //modify window title to include version string
            Version version = Assembly.GetEntryAssembly().GetName().Version;
            // Only for an entry assembly named ProtectionSuite is the revision zero-padded to four
            // digits, so revision 12 shows as "0012" there and as "12" elsewhere, giving a title
            // such as "... - 1.2.3.0012".
            String revisiontext = Assembly.GetEntryAssembly().GetName().Name == "ProtectionSuite" ? version.Revision.ToString().PadLeft(4, '0') : version.Revision.ToString();
            Text = Text + String.Format(" - {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, revisiontext);

            // These handlers are attached here rather than in InitializeComponent; the others are
            // wired by the designer code.
            dgvBoards.CellClick += dgvBoards_CellClick;
            dgvBoards.KeyUp += dgvBoards_KeyUp;
            dgvBoards.SelectionChanged += dgvBoards_SelectionChanged;
            comboComPort.DropDown += comboComPort_DropDown;
            txtIPAddr.KeyDown += txtIPAddr_KeyDown;

            // The grid starts collapsed because advancedmode is false, so UpdateDisplay shrinks
            // the window at startup.
            UpdateComList();
            UpdateDisplay();
        }

        /// <summary>
        /// Initializes either Serial or ethernet channel's name based on value and sets up radio buttons accordingly
        /// </summary>
        
        public void InitializeChannelName(bool bIsSerial, string ipAddress, string sPortName)
        {
            // With neither value given the designer defaults stay, which means Ethernet is checked
            // and the IP box is empty.
            if(String.IsNullOrEmpty(ipAddress) && String.IsNullOrEmpty(sPortName))
            {
                return;
            }
            //Initialize the ethernet channel
            if (!bIsSerial && !String.IsNullOrEmpty(ipAddress))
            {
                txtIPAddr.Text = ipAddress;
                // The address is locked in the box, so the user connects to the given instrument
                // only.
                txtIPAddr.Enabled = false;
                rdioEthernet.Checked = true;
            }

            if (bIsSerial && !String.IsNullOrEmpty(sPortName))
            {
                // The port is selected only if it is in the current list; otherwise the combo is
                // left with no selection.
                SelectSerialPort(sPortName);
                // When this changes the state it raises rdioSerial_CheckedChanged, which enables
                // the port list and may show the serial warning.
                rdioSerial.Checked = true;
            }
        }


        /// <summary>
        /// The Delete key clears the file choice on every selected row and turns off Program once
        /// no row has a file left.
        /// </summary>
        private void dgvBoards_KeyUp(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
            {
                return;
            }
            foreach (DataGridViewRow row in dgvBoards.SelectedRows)
            {
                // Strips the package revision suffix that SelectFile added: "3 (5)" splits into
                // "3" and "(5)", and only "3" is kept. An empty cell gives no tokens and stays as
                // it is.
                String[] rev = ((String)row.Cells[1].Value).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (rev.Length != 0)
                {
                    row.Cells[1].Value = rev[0];
                }
                row.Cells[2].Value = "";

                // For Slot rows the chosen part number is dropped too, so the next package choice
                // asks again which image fits; the changed SlotInfo is stored back in Tag.
                if (((String)row.Cells[0].Value).StartsWith("Slot"))
                {
                    F6FPGAProgrammer.SlotInfo sinfo = (F6FPGAProgrammer.SlotInfo)row.Tag;
                    sinfo.BPI.ProgPN = null;
                    row.Tag = sinfo;
                    row.Cells[1].Value = SR.FPGAProg_NA;
                }
            }
            // Program stays enabled while any row still has a file.
            if(!dgvBoards.Rows.Cast<DataGridViewRow>().Any(a => ((String)a.Cells[2].Value) != ""))
            {
                btnProg.Enabled = false;
            }
        }

        private void UpdateDisplay()
        {
            if (!advancedmode)
            {
                groupDGV.Visible = false;
                // Shrinks the window by the grid row's share of the client area; RowStyles heights
                // are percentages, so with 70.52846 and a client height of 492 this subtracts
                // round(347.0 + 1) = 348 pixels.
                Height = Height - (int)Math.Round((tableLayout.RowStyles[1].Height / 100) * tableLayout.ClientSize.Height + 1);
                // The connection row then takes the whole table.
                tableLayout.RowStyles[0].Height = 100f;
                tableLayout.RowStyles[1].Height = 0f;
            }
            else
            {
                groupDGV.Visible = true;
                // Restores the percentages from InitializeComponent and a fixed window height.
                tableLayout.RowStyles[0].Height = 29.47154f;
                tableLayout.RowStyles[1].Height = 70.52846f;
                Height = 520;
            }
        }

        private void dgvBoards_SelectionChanged(Object sender, EventArgs e)
        {
            // Clicking any cell selects its whole row, so the Delete handler, which walks
            // SelectedRows, covers every row the user touched.
            foreach(Object cell in dgvBoards.SelectedCells)
            {
                ((DataGridViewCell)cell).OwningRow.Selected = true;
            }
        }

        private void txtIPAddr_KeyDown(Object sender, KeyEventArgs e)
        {
            // Enter in the address box acts as a click on Connect or Disconnect.
            if (e.KeyCode == Keys.Return)
            {
                btnConnect.PerformClick();
            }
        }

        private void dgvBoards_CellClick(Object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // A negative row index comes from a header click, which has no board.
            if (e.RowIndex < 0)
            {
                return;
            }

            // Column 3 is the Select button; a chosen file is shown in column 2.
            if (e.ColumnIndex == 3)
            {
                SelectFile(e.RowIndex);
            }
            // Column 4 programs this one row at once, without using the Program button.
            if (e.ColumnIndex == 4)
            {
                if ((String)dgv.Rows[e.RowIndex].Cells[2].Value == "")
                {
                    MessageBox.Show(SR.FPGAProg_NoFileSelected, SR.FPGAProg_Error, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                Actions.Clear();
                // The CPU, Slot 3 and Sampled Value boards are followed by a manual power cycle
                // and a 15 second wait before rescanning; every other board is followed by a CPU
                // reset.
                if ((String)dgv.Rows[e.RowIndex].Cells[0].Value == "CPU" ||
                    (String)dgv.Rows[e.RowIndex].Cells[0].Value == "Slot 3" ||
                    ((String)dgv.Rows[e.RowIndex].Cells[0].Value).StartsWith("Sampled Value"))
                {
                    // Queue: program the row, stop and report if it failed, ask for a power cycle
                    // and reconnect, wait 15 seconds, rescan, stop on error, rebuild the grid,
                    // then a final Message that shows errors only.
                    AddActions(
                        StateAction.Program, e.RowIndex,
                        StateAction.Message, MessageOpts.HaltOnErr,
                        StateAction.ManualReboot,
                        StateAction.Delay, 15,
                        StateAction.Scan,
                        StateAction.Message, MessageOpts.HaltOnErr,
                        StateAction.UpdateDGV,
                        StateAction.Message);
                }
                else
                {
                    AddActions(
                        StateAction.Program, e.RowIndex,
                        StateAction.Message, MessageOpts.HaltOnErr,
                        StateAction.Reset,
                        StateAction.Scan,
                        StateAction.Message, MessageOpts.HaltOnErr,
                        StateAction.UpdateDGV,
                        StateAction.Message);
                }
                // The result is not used; errors were already shown by the Message steps.
                ExecuteActions();
            }
        }

        private String RevToString(F6FPGAProgrammer.SlotInfo si,Int32 rev)
        {
            // Only V2 Sampled Value boards use a two-part revision; every other board shows the
            // number as plain decimal.
            if(si.BPI.SVBoard != F6FPGAProgrammer.SVBoardType.V2)
            {
                return rev.ToString();
            }

            // On a little-endian machine byte 0 is the low byte, so 515 (0x0203) becomes "2.3".
            Byte[] revArr = BitConverter.GetBytes(rev);

            return revArr[1].ToString() + "." + revArr[0].ToString();
        }

        /// <summary>
        /// Chooses a programming file for one grid row, or with row -1 applies a package to every
        /// row. Returns false when the dialog is cancelled, no matching image is found, row -1 is
        /// given a file that is not a package, or nothing needs updating. forceupdate selects every
        /// matching board, even one whose revision is already current or newer.
        /// </summary>
        private Boolean SelectFile(Int32 row,Boolean forceupdate = true)
        {
            // Row -1 has no board, so si keeps its default value; the loop below reads each row's
            // own SlotInfo.
            F6FPGAProgrammer.SlotInfo si = default(F6FPGAProgrammer.SlotInfo);
            if (row != -1)
            {
                si = (F6FPGAProgrammer.SlotInfo)dgvBoards.Rows[row].Tag;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = SR.FPGAProg_FileFilter;
            if (ofd.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }

            // A package file is a list of image names with their revisions, read by ReadPackage;
            // other files are taken as a single image.
            if (ofd.FileName.EndsWith(FPGAConstants.FPGAFileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                List<Tuple<String, Int32>> programmings = f6prog.ReadPackage(ofd.FileName);

                String ext;
                // Sampled Value boards take .mcs images and all others .jed, and a board's image
                // name is its ProgPN plus this extension, compared without case.
                if (si.BPI.SVBoard != F6FPGAProgrammer.SVBoardType.NA)
                {
                    ext = ".mcs";
                }
                else
                {
                    ext = ".jed";
                }

                if (row != -1)
                {
                    // The row goes ahead when its part number is not known yet, or when the
                    // package holds an image for it.
                    if (si.BPI.ProgPN == null ||
                        programmings.Any(a => String.Compare(a.Item1, si.BPI.ProgPN + ext, true) == 0))
                    {

                        if (si.BPI.ProgPN == null)
                        {
                            // With no part number, the slot's possible boards are looked up;
                            // exactly one candidate with an image in the package is taken at once,
                            // otherwise the user picks from FileSelectForm.
                            F6FPGAProgrammer.BoardProgInfo[] bpis = F6FPGAProgrammer.FindBoardsBySlot(si.BPI.SlotNo);
                            String progpn;
                            if (bpis.Length == 1 && programmings.Any(a => String.Compare(a.Item1, bpis[0].ProgPN + ext, true) == 0))
                            {
                                progpn = bpis[0].ProgPN;
                            }
                            else
                            {
                                FileSelectForm fsf = new FileSelectForm(this, programmings.Select(a => a.Item1).ToList(), bpis);
                                fsf.ShowDialog();
                                if (fsf.Selected == null)
                                {
                                    return false;
                                }
                                progpn = fsf.Selected;
                                if (progpn.EndsWith(ext))
                                {
                                    // Removes the four characters of ".mcs" or ".jed", leaving the
                                    // part number.
                                    progpn = progpn.Substring(0, progpn.Length - 4);
                                }
                            }
                            si.BPI.ProgPN = progpn;
                            dgvBoards.Rows[row].Tag = si;
                        }
                        // Shows the board's revision with the package revision in brackets, e.g.
                        // "3 (5)". Single requires exactly one package entry with that name.
                        dgvBoards[1, row].Value = (si.Detected ? si.FPGARev : SR.FPGAProg_NA) + " (" 
                            + RevToString(si, programmings.Single(a => String.Compare(a.Item1, si.BPI.ProgPN + ext, true) == 0).Item2) + ")";
                    }
                    else
                    {
                        // The package has no image for this board's part number.
                        MessageBox.Show(SR.FPGAProg_NoConfigurationFile, SR.FPGAProg_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else 
                {
                    Boolean someFileSelected = false;
                    foreach(DataGridViewRow row2 in dgvBoards.Rows)
                    {
                        // Every row in the grid is checked, including boards that were not
                        // detected.
                        si = (F6FPGAProgrammer.SlotInfo)row2.Tag;

                        if (si.BPI.SVBoard != F6FPGAProgrammer.SVBoardType.NA)
                        {
                            ext = ".mcs";
                        }
                        else
                        {
                            ext = ".jed";
                        }

                        // Rows with no matching image are cleared back to the board's revision, so a
                        // previous package's selection does not carry over.
                        row2.Cells[1].Value = si.Detected ? si.FPGARev : SR.FPGAProg_NA;
                        row2.Cells[2].Value = "";
                        // No "default" selections if the file doesn't have any matching programming information.
                        if (programmings.Any(a => String.Compare(a.Item1, si.BPI.ProgPN + ext, true) == 0))
                        {
                            // A board is selected only when the package revision is higher than
                            // its current numeric revision, unless forceupdate is set: with
                            // revision 4, a package revision 5 selects it and 4 does not. Load
                            // Package passes true only while Shift is held.
                            if (programmings.Single(a => String.Compare(a.Item1, si.BPI.ProgPN + ext, true) == 0).Item2 > si.FPGARevVal || forceupdate)
                            {
                                someFileSelected = true;
                                row2.Cells[1].Value = (si.Detected ? si.FPGARev : SR.FPGAProg_NA) + " (" 
                                    + RevToString(si, programmings.Single(a => String.Compare(a.Item1, si.BPI.ProgPN + ext, true) == 0).Item2) + ")";
                                row2.Cells[2].Value = ofd.FileName;
                            }
                        }
                    }

                    if(dgvBoards.Rows.Cast<DataGridViewRow>().Any(a=>((String)a.Cells[2].Value) != ""))
                    {
                        btnProg.Enabled = true;
                    }

                    // Nothing newer was found, which is reported as an up-to-date system.
                    if (!someFileSelected)
                    {
                        MessageBox.Show(SR.FPGAProg_SystemUpdated, SR.FPGAProg_NoUpdates,MessageBoxButtons.OK,MessageBoxIcon.Information);
                        return false;
                    }

                    return true;
                }
            }
            else
            {
                // A file that is not a package is used as it stands, with no revision shown and no
                // check against the board. Load Package (row -1) takes packages only.
                if (row == -1)
                {
                    MessageBox.Show(SR.FPGAProg_NotAFPGAFile(ofd.FileName), SR.FPGAProg_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // The row's SlotInfo is read again here; the revision cell loses any package
                // suffix from an earlier choice.
                si = (F6FPGAProgrammer.SlotInfo)dgvBoards.Rows[row].Tag;
                if (!si.Detected)
                {
                    dgvBoards[1, row].Value = SR.FPGAProg_NA;
                }
                else
                {
                    dgvBoards[1, row].Value = si.FPGARev;
                }
            }

            // Reached only for a single row, from either a package or a plain image.
            dgvBoards[2, row].Value = ofd.FileName;
            btnProg.Enabled = true;

            return true;
        }

        private void ProgramFile(Int32 row)
        {
            // A row with no file is a no-op for its queued Program step.
            if ((String)dgvBoards[2, row].Value == "")
            {
                return;
            }

            BackgroundWorker bw = new BackgroundWorker();
            // ProgramAsync runs on the worker thread and receives the SlotInfo and file path tuple
            // given to RunWorkerAsync.
            bw.DoWork += f6prog.ProgramAsync;

            bw.RunWorkerCompleted += this.bw_RunWorkerCompleted;
            bw.ProgressChanged += this.bw_ProgressChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;

            progboard = (String)dgvBoards[0, row].Value;

            // pf must exist before the worker starts, because its progress and completion handlers
            // use it.
            pf = new ProgForm(this, bw, SR.FPGAProg_Programming);

            bw.RunWorkerAsync(new Tuple<F6FPGAProgrammer.SlotInfo, String>((F6FPGAProgrammer.SlotInfo)dgvBoards.Rows[row].Tag,
                (String)dgvBoards[2, row].Value));

            // ShowDialog blocks until bw_RunWorkerCompleted closes the form, so ExecuteActions
            // sees the step finished and errstring set.
            pf.ShowDialog();
        }

        private void bw_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            // A progress value of -1 stands for the erase stage and is shown as 0 percent with the
            // erasing text.
            if (e.ProgressPercentage == -1)
            {
                pf.UpdateProgress(0, SR.FPGAProg_Erasing);
            }
            else
            {
                pf.UpdateProgress(e.ProgressPercentage, SR.FPGAProg_ProgrammingPlusBoardName(progboard));
            }
        }

        private void comboComPort_DropDown(Object sender, EventArgs e)
        {
            // Refreshes the port list as it opens while keeping the current choice; if that port
            // has gone, nothing stays selected.
            String hold = (String)comboComPort.SelectedItem;
            UpdateComList();
            SelectSerialPort(hold);
        }

        private Int32 SelectSerialPort(String cur)
        {
            //Update the COM port selection
            Int32 i;
            // Returns the index of the matching port, or Items.Count when it is not listed; a null
            // name matches no entry.
            for (i = 0; i < comboComPort.Items.Count; i++)
            {
                if (cur == (String)comboComPort.Items[i])
                {
                    break;
                }
            }

            //Select the current com port or none if it's not already listed
            if (i == comboComPort.Items.Count)
            {
                comboComPort.SelectedIndex = -1;
            }
            else
            {
                comboComPort.SelectedIndex = i;
            }
            return i;
        }

        private void UpdateComList()
        {
            // "COM" followed only by digits sorts by the number padded to three digits, so COM2
            // ("002") comes before COM10 ("010"); other names sort by their full text.
            IOrderedEnumerable<String> ports = Obsaro.Core.SerialPortHelper.GetPortNames().OrderBy(a =>
            {
                if (a.StartsWith("com", StringComparison.CurrentCultureIgnoreCase) && a.Length >= 4 &&
                        a.Substring(3).All(b => Char.IsDigit(b)))
                {
                    return a.Substring(3).PadLeft(3, '0');
                }
                return a;
            });

            //Create the list of options from the available com ports
            comboComPort.Items.Clear();
            foreach(String port in ports)
            {
                comboComPort.Items.Add(port);
            }
        }

        private void rdioEthernet_CheckedChanged(Object sender, EventArgs e)
        {
            // Only the input for the chosen method is enabled.
            comboComPort.Enabled = false;
            txtIPAddr.Enabled = true;
        }

        private void rdioSerial_CheckedChanged(Object sender, EventArgs e)
        {
            comboComPort.Enabled = true;
            txtIPAddr.Enabled = false;
            if (!shownserialmsg)
            {
                MessageBox.Show(SR.FPGAProg_SerialPortWarning, SR.FPGAProg_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                shownserialmsg = true;
            }
        }

        private void btnConnect_Click(Object sender, EventArgs e)
        {
            if (btnConnect.Text == SR.FPGAProg_btnConnect)
            {
                // Holding Ctrl and Shift while clicking Connect turns on the Advanced view and
                // makes the first scan the synchronous full one.
                Boolean advMode = (ModifierKeys & Keys.Shift)!=0&&(ModifierKeys & Keys.Control)!=0;

                try
                {
                    // A failure to open the connection is reported and the form stays
                    // disconnected.
                    if (rdioEthernet.Checked)
                    {
                        f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP,txtIPAddr.Text);
                    }
                    else
                    {
                        f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, (String)comboComPort.SelectedItem);
                    }
                }
                catch
                {
                    MessageBox.Show(SR.FPGAProg_CommToInst, SR.FPGAProg_Error,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (f6prog != null)
                    {
                        f6prog.Close();
                        f6prog = null;
                    }
                    return;
                }
                // The button text holds the connection state that the check at the top of this
                // method relies on.
                btnConnect.Text = SR.FPGAProg_Disconnect;


                if (advMode)
                {
                    chkAdvanced.Checked = true;
                }

                Actions.Clear();
                // Queue: reset the CPU, scan, stop and report on error, rebuild the grid, then a
                // final Message.
                AddActions(
                    StateAction.Reset,
                    StateAction.Scan, advMode,
                    StateAction.Message, MessageOpts.HaltOnErr,
                    StateAction.UpdateDGV,
                    StateAction.Message);
                // Any error in the sequence closes the connection and puts the button back to
                // Connect.
                if (!ExecuteActions())
                {
                    if (f6prog != null)
                    {
                        f6prog.Close();
                        f6prog = null;
                    }
                    btnConnect.Text = SR.FPGAProg_btnConnect;
                    return;
                }
                // Load Package becomes usable only once a scan has filled the grid.
                btnLoadPackage.Enabled = true;
            }
            else
            {
                // Disconnect empties the grid and turns off both programming buttons.
                dgvBoards.Rows.Clear();
                if (f6prog != null)
                {
                    f6prog.Close();
                    f6prog = null;
                }
                btnConnect.Text = SR.FPGAProg_btnConnect;
                btnProg.Enabled = false;
                btnLoadPackage.Enabled = false;
            }
        }

        /// <summary>
        /// Parses a flat list in which each StateAction may be followed by one non-StateAction
        /// parameter: (Program, 2, Message, HaltOnErr, Reset) becomes (Program, 2), (Message,
        /// HaltOnErr), (Reset, null). Two parameters in a row throw. Steps are appended, so callers
        /// clear Actions first.
        /// </summary>
        private void AddActions(params Object[] actions)
        {
            for (Int32 i = 0; i < actions.Length; i++)
            {
                if (!(actions[i] is StateAction))
                {
                    throw (new Exception(SR.FPGAProg_InvalidActionSequence));
                }
                if (i + 1 < actions.Length && !(actions[i + 1] is StateAction))
                {
                    Actions.Add(new Tuple<StateAction, Object>((StateAction)actions[i], actions[i + 1]));
                    i++;
                }
                else
                {
                    Actions.Add(new Tuple<StateAction, Object>((StateAction)actions[i], null));
                }
            }
        }

        private Boolean ExecuteActions()
        {
            String ealltext = "";
            String eslotrev = "";
            Boolean hasError = false;

            // Each step is taken off the front before it runs, so a Message step that clears the
            // queue ends the sequence at once.
            while (Actions.Count > 0)
            {
                var curaction = this.Actions[0].Item1;
                Object curparams = this.Actions[0].Item2;
                Actions.RemoveAt(0);
                switch (curaction)
                {
                    case StateAction.Program:
                        // Programs on a worker behind a modal dialog, then pauses one second on
                        // the UI thread before the next step.
                        ProgramFile((Int32)curparams);
                        System.Threading.Thread.Sleep(1000);
                        break;
                    case StateAction.Reset:
                        ResetCPU();
                        break;
                    case StateAction.Delay:
                        Delay((Int32)curparams);
                        break;
                    case StateAction.Scan:
                        // True runs ScanBoards(true, null) on the UI thread with no progress
                        // dialog; otherwise the scan runs on a worker.
                        if ((curparams != null) && ((Boolean)curparams))
                        {
                            f6prog.ScanBoards(true,null);
                        }
                        else
                        {
                            ScanBoards();
                        }
                        break;
                    case StateAction.UpdateDGV:
                        UpdateDGV();
                        break;
                    case StateAction.CheckCPUFPGA:
                        f6prog.CheckCPUFPGA();
                        break;
                    case StateAction.ManualReboot:
                        // The user is asked to power cycle the instrument; Reconnect runs after
                        // the box is closed.
                        MessageBox.Show(SR.FPGAProg_InstPowerCycled, SR.FPGAProg_Reboot,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        f6prog.Reconnect();
                        break;
                    case StateAction.Message:
                        MessageOpts mo;
                        if (curparams == null)
                        {
                            mo = MessageOpts.None;
                        }
                        else
                        {
                            mo = (MessageOpts)curparams;
                        }
                        // Once any step has failed, every Message step shows the collected text;
                        // with HaltOnErr it also drops the rest of the queue. Steps between a
                        // failure and the next Message still run: a failed Reset is still followed
                        // by the Scan before the report.
                        if (hasError)
                        {
                            MessageBox.Show(SR.FPGAProg_ErrorOccurred(ealltext), SR.FPGAProg_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            if ((mo & MessageOpts.HaltOnErr) != 0)
                            {
                                Actions.Clear();
                            }
                        }
                        else if ((mo & MessageOpts.ShowPassMsg) != 0)
                        {
                            MessageBox.Show(SR.FPGAProg_OperationSuccessful, SR.FPGAProg_Success, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                }
                if (ealltext == "" && errstring != null)
                {
                    ealltext += eslotrev;
                }

                // Program steps add a per-board line, either the board name with its error or the
                // name with the success suffix; other failing steps add just their error text.
                if (curaction == StateAction.Program)
                {
                    eslotrev += dgvBoards[0, (Int32)curparams].Value + SR.FPGAProg_ColonSuccess;
                    if (errstring != null)
                    {
                        ealltext += dgvBoards[0, (Int32)curparams].Value + ": " + errstring + "\n";
                    }
                    else if (ealltext != null)
                    {
                        ealltext += dgvBoards[0, (Int32)curparams].Value + SR.FPGAProg_ColonSuccess;
                    }
                }
                else if (errstring != null)
                {
                    ealltext += errstring + "\n";
                }
                // hasError stays set for the rest of this run and decides the return value.
                if (errstring != null)
                {
                    hasError = true;
                }
                // A user cancel from the progress dialog arrives as this message; the error is
                // shown and the loop ends with the remaining steps left in the queue.
                if (errstring == SR.FPGAProg_OperationInterrupted)
                {
                    MessageBox.Show(SR.FPGAProg_ErrorOccurred(ealltext), SR.FPGAProg_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                errstring = null;
            }
            // True when every step finished without error.
            return !hasError;
        }

        private void ResetCPU()
        {
            //Create the background worker and form
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += this.bw_ResetCPUCount;
            bw.RunWorkerCompleted += this.bw_RunWorkerCompleted;
            bw.ProgressChanged += this.bw_ResetProgressChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;

            pf = new ProgForm(this, bw, SR.FPGAProg_Resetting);

            //Reset the board
            f6prog.ResetCPU();

            //Begin updating the progress bar
            bw.RunWorkerAsync();

            pf.ShowDialog();
        }

        private void bw_ResetCPUCount(Object sender, DoWorkEventArgs e)
        {
            Int32 i;
            // 25 seconds, one progress report per second: i runs 0 to 24 and i / 24 * 100 gives 0
            // to 100, e.g. i = 12 reports 50.
            Int32 to = 25;     //Time out value in seconds

            BackgroundWorker bw = (BackgroundWorker)sender;

            //Update the progress bar once per second
            for (i = 0; i < to; i++)
            {
                // Cancelling from the dialog throws here; the message reaches errstring through
                // bw_RunWorkerCompleted, which ExecuteActions treats as an interruption.
                if (bw.CancellationPending)
                {
                    throw (new Exception(SR.FPGAProg_OperationInterrupted));
                }
                bw.ReportProgress((Int32)((Double)i / (Double)(to - 1) * 100));
                System.Threading.Thread.Sleep(1000);
            }
        }

        private void bw_ResetProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            pf.UpdateProgress(e.ProgressPercentage, SR.FPGAProg_Resetting);
        }

        private void Delay(Int32 seconds)
        {
            //Create the background worker and form
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += this.bw_DelayCount;
            bw.RunWorkerCompleted += this.bw_RunWorkerCompleted;
            bw.ProgressChanged += this.bw_DelayProgressChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;

            pf = new ProgForm(this, bw, SR.FPGAProg_Waiting);

            //Begin updating the progress bar
            bw.RunWorkerAsync(seconds);

            pf.ShowDialog();
        }

        private void bw_DelayCount(Object sender, DoWorkEventArgs e)
        {
            Int32 i;
            // Seconds come from RunWorkerAsync; with the 15 used by callers, i = 7 reports 7 / 14
            // * 100 = 50 percent.
            Int32 to = (Int32)e.Argument;     //Time out value in seconds

            BackgroundWorker bw = (BackgroundWorker)sender;

            //Update the progress bar once per second
            for (i = 0; i < to; i++)
            {
                if (bw.CancellationPending)
                {
                    throw (new Exception(SR.FPGAProg_OperationInterrupted));
                }
                bw.ReportProgress((Int32)((Double)i / (Double)(to - 1) * 100));
                System.Threading.Thread.Sleep(1000);
            }
        }

        private void bw_DelayProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            pf.UpdateProgress(e.ProgressPercentage, SR.FPGAProg_Waiting);
        }

        private void ScanBoards()
        {
            BackgroundWorker bw = new BackgroundWorker();
            // ScanBoardsAsync fills the programmer's board list, which UpdateDGV reads afterwards.
            bw.DoWork += this.f6prog.ScanBoardsAsync;
            bw.RunWorkerCompleted += this.bw_RunWorkerCompleted;
            bw.ProgressChanged += this.bw_ScanProgressChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;

            pf = new ProgForm(this, bw, SR.FPGAProg_Scanning);

            //Begin updating the progress bar
            bw.RunWorkerAsync();

            pf.ShowDialog();
        }

        /// <summary>
        /// Shared by every worker: closing pf ends the ShowDialog that the step is waiting on, and
        /// the error message, if any, is left for ExecuteActions.
        /// </summary>
        private void bw_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            pf.Close();
            if (e.Error != null)
            {
                this.errstring = e.Error.Message;
            }
            else
            {
                this.errstring = null;
            }
        }

        private void bw_ScanProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            pf.UpdateProgress(e.ProgressPercentage, SR.FPGAProg_Scanning);
        }

        private void UpdateDGV()
        {
            //Update the DataGridView with the modified rows
            dgvBoards.Rows.Clear();

            Int32 index;
            foreach (F6FPGAProgrammer.SlotInfo b in f6prog.BoardsPresent)
            {
                //default "Not Detected" and gray
                if (!b.Detected)
                {
                    index = dgvBoards.Rows.Add(
                        b.BPI.Name,
                        SR.FPGAProg_NA,
                        "",
                        SR.FPGAProg_SelectEllipse,
                        SR.FPGAProg_Program);
                    dgvBoards[0, index].Style.Font =
                        dgvBoards[1, index].Style.Font =
                        new Font(dgvBoards.Font, FontStyle.Italic);
                    dgvBoards[0, index].Style.ForeColor =
                        dgvBoards[1, index].Style.ForeColor =
                        Color.Gray;
                }
                else
                {
                    index = dgvBoards.Rows.Add(
                        b.BPI.Name,
                        b.FPGARev,
                        "",
                        SR.FPGAProg_SelectEllipse,
                        SR.FPGAProg_Program);
                }
                // The SlotInfo in Tag is what SelectFile and ProgramFile read back for this row.
                dgvBoards.Rows[index].Tag = b;
            }

            // No row has a file after the rebuild, so Program is turned off.
            btnProg.Enabled = false;
        }




        private void btnProg_Click(Object sender, EventArgs e)
        {
            String nfloc = "";
            Boolean sv = false;
            if (dgvBoards.Rows.Count == 0)
            {
                return;
            }
            // CPU and Slot 3 rows get key -1 and run first; other rows keep grid order. E.g. Slot
            // 1 and CPU both with files queue: Program CPU, ManualReboot, Delay 15, CheckCPUFPGA,
            // Program Slot 1, then the closing steps.
            IOrderedEnumerable<DataGridViewRow> rows = dgvBoards.Rows.Cast<DataGridViewRow>().OrderBy(a =>
            {
                if ((String)a.Cells[0].Value == "CPU" ||
                    (String)a.Cells[0].Value == "Slot 3")
                {
                    return -1;
                }
                else
                {
                    return a.Index;
                }
            });

            Actions.Clear();

            foreach (DataGridViewRow row in rows)
            {
                // Only rows with a chosen file are programmed.
                if ((String)row.Cells[2].Value == "")
                {
                    continue;
                }
                if (((String)row.Cells[0].Value).StartsWith("Sampled Value"))
                {
                    sv = true;
                }
                AddActions(StateAction.Program, row.Index);
                if ((String)row.Cells[0].Value == "CPU" ||
                    (String)row.Cells[0].Value == "Slot 3")
                {
                    // After a CPU board is programmed the user power cycles, the form waits 15
                    // seconds and the CPU FPGA is checked before other boards are written.
                    AddActions(StateAction.ManualReboot);
                    AddActions(StateAction.Delay, 15);
                    AddActions(StateAction.CheckCPUFPGA);
                }
            }

            if (nfloc != "")
            {
                MessageBox.Show(SR.FPGAProg_BoardsNeedFPkgFile(nfloc), SR.FPGAProg_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Actions.Clear();
                return;
            }
            // The first Message comes after all Program steps, so one board's failure does not
            // stop the later boards. A Sampled Value board needs a power cycle and wait; otherwise
            // a CPU reset is used before the rescan.
            if(sv)
            {
                AddActions(StateAction.Message, MessageOpts.HaltOnErr,StateAction.ManualReboot,
                StateAction.Delay, 15,
                StateAction.Scan,
                StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.UpdateDGV,
                StateAction.Message,MessageOpts.ShowPassMsg);
            }
            else
            {
                AddActions(StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.Reset,
                StateAction.Scan,
                StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.UpdateDGV,
                StateAction.Message,MessageOpts.ShowPassMsg);
            }
            ExecuteActions();
        }

        private void btnLoadPackage_Click(Object sender, EventArgs e)
        {
            // Row -1 applies the package to every row; Shift also selects boards that are already
            // current.
            SelectFile(-1,(ModifierKeys & Keys.Shift)!=0);
        }

        private void chkAdvanced_CheckedChanged(Object sender, EventArgs e)
        {
            advancedmode = (chkAdvanced.CheckState == CheckState.Checked);
            UpdateDisplay();
        }

        private void tsRecoverCPU_Click(Object sender, EventArgs e)
        {
            // An earlier connection is closed before the new one is made.
            if (f6prog != null)
            {
                f6prog.Close();
                f6prog = null;
            }
            try
            {
                if (rdioEthernet.Checked)
                {
                    f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.UDP,txtIPAddr.Text);
                }
                else
                {
                    f6prog = new F6FPGAProgrammer(F6XComm.F6XCommMethod.Serial, (String)comboComPort.SelectedItem);
                }
            }
            catch
            {
                MessageBox.Show(SR.FPGAProg_CommToInst, SR.FPGAProg_Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (f6prog != null)
                {
                    f6prog.Close();
                    f6prog = null;
                }
                return;
            }
            btnConnect.Text = SR.FPGAProg_Disconnect;

            Actions.Clear();
            AddActions(
                StateAction.Reset,
                StateAction.Scan, true,
                StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.UpdateDGV,
                StateAction.Message);
            if (!ExecuteActions())
            {
                if (f6prog != null)
                {
                    f6prog.Close();
                    f6prog = null;
                }
                btnConnect.Text = SR.FPGAProg_btnConnect;
                return;
            }

            btnLoadPackage.Enabled = true;

            // Single requires exactly one row named "Slot 3"; that row gets the recovery image.
            Int32 cpuslot = dgvBoards.Rows.Cast<DataGridViewRow>().Single(a => ((String)a.Cells[0].Value) == "Slot 3").Index;
            // Cancelling the file choice leaves the connection open with nothing programmed.
            if (!SelectFile(cpuslot))
            {
                return;
            }

            Actions.Clear();
            // Queue: program Slot 3, power cycle, wait 15 seconds, check the CPU FPGA, stop on
            // error, reset, rescan, stop on error, rebuild the grid and show a success message.
            AddActions(StateAction.Program, cpuslot);
            AddActions(StateAction.ManualReboot);
            AddActions(StateAction.Delay, 15);
            AddActions(StateAction.CheckCPUFPGA);
            AddActions(StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.Reset,
                StateAction.Scan,
                StateAction.Message, MessageOpts.HaltOnErr,
                StateAction.UpdateDGV,
                StateAction.Message, MessageOpts.ShowPassMsg);
            ExecuteActions();
        }

        #region Localization

        /// <summary>
        /// Replaces every designer caption with the localized text from SR.
        /// </summary>
        private void InitializeLiterals()
        {
            // Form text
            this.Text = SR.FPGAProg_Title;
            this.groupConn.Text = SR.FPGAProg_Connection;
            this.grpCommMethod.Text = SR.FPGAProg_grpCommMethod;
            this.rdioEthernet.Text = SR.FPGAProg_rbEthernet;
            this.rdioSerial.Text = SR.FPGAProg_rbSerial;
            this.lblIPAddress.Text = SR.FPGAProg_IPAddress;
            this.lblCommPort.Text = SR.FPGAProg_CommProt;
            this.btnConnect.Text = SR.FPGAProg_btnConnect;
            this.grpPgmOptions.Text = SR.FPGAProg_grpProgOptions;
            this.btnLoadPackage.Text = SR.FPGAProg_btnLoadPackage;
            this.btnProg.Text = SR.FPGAProg_btnProgram;
            this.chkAdvanced.Text = SR.FPGAProg_chkAdvancedOptions;
            this.groupDGV.Text = SR.FPGAProg_grpBoards;
            this.dgvBoards.Columns[0].HeaderText = SR.FPGAProg_colName;
            this.dgvBoards.Columns[1].HeaderText = SR.FPGAProg_colFPGARev;
            this.dgvBoards.Columns[2].HeaderText = SR.FPGAProg_colProgFilename;
        }

        #endregion Localization

        protected override void Dispose(bool disposing)
        {
            // components holds the context menu created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the Ethernet button starts checked with the port list disabled, and
        /// Load Package and Program start disabled until a connection and a file choice turn them
        /// on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tableLayout = new TableLayoutPanel();
            this.groupConn = new GroupBox();
            this.comboComPort = new ComboBox();
            this.lblCommPort = new Label();
            this.txtIPAddr = new TextBox();
            this.lblIPAddress = new Label();
            this.grpCommMethod = new GroupBox();
            this.rdioSerial = new RadioButton();
            this.rdioEthernet = new RadioButton();
            this.btnConnect = new Button();
            this.contextMenuConnect = new ContextMenuStrip(this.components);
            this.tsRecoverCPU = new ToolStripMenuItem();
            this.groupDGV = new GroupBox();
            this.dgvBoards = new DataGridView();
            this.colName = new DataGridViewTextBoxColumn();
            this.colFPGARev = new DataGridViewTextBoxColumn();
            this.colFilename = new DataGridViewTextBoxColumn();
            this.colBtnSelect = new DataGridViewButtonColumn();
            this.colBtnProg = new DataGridViewButtonColumn();
            this.grpPgmOptions = new GroupBox();
            this.chkAdvanced = new CheckBox();
            this.btnLoadPackage = new Button();
            this.btnProg = new Button();
            this.tableLayout.SuspendLayout();
            this.groupConn.SuspendLayout();
            this.grpCommMethod.SuspendLayout();
            this.contextMenuConnect.SuspendLayout();
            this.groupDGV.SuspendLayout();
            ((ISupportInitialize)(this.dgvBoards)).BeginInit();
            this.grpPgmOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayout
            // 
            this.tableLayout.ColumnCount = 2;
            this.tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
            this.tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            this.tableLayout.Controls.Add(this.groupConn, 0, 0);
            this.tableLayout.Controls.Add(this.groupDGV, 0, 1);
            this.tableLayout.Controls.Add(this.grpPgmOptions, 1, 0);
            this.tableLayout.Dock = DockStyle.Fill;
            this.tableLayout.Location = new Point(0, 0);
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.RowCount = 2;
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 29.47154F));
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 70.52846F));
            this.tableLayout.Size = new Size(894, 492);
            this.tableLayout.TabIndex = 0;
            // 
            // groupConn
            // 
            this.groupConn.Controls.Add(this.comboComPort);
            this.groupConn.Controls.Add(this.lblCommPort);
            this.groupConn.Controls.Add(this.txtIPAddr);
            this.groupConn.Controls.Add(this.lblIPAddress);
            this.groupConn.Controls.Add(this.grpCommMethod);
            this.groupConn.Controls.Add(this.btnConnect);
            this.groupConn.Dock = DockStyle.Fill;
            this.groupConn.Location = new Point(3, 3);
            this.groupConn.Name = "groupConn";
            this.groupConn.Size = new Size(592, 138);
            this.groupConn.TabIndex = 1;
            this.groupConn.TabStop = false;
            this.groupConn.Text = "Connection";
            // 
            // comboComPort
            // 
            this.comboComPort.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboComPort.Enabled = false;
            this.comboComPort.FormattingEnabled = true;
            this.comboComPort.Location = new Point(419, 48);
            this.comboComPort.Name = "comboComPort";
            this.comboComPort.Size = new Size(115, 21);
            this.comboComPort.TabIndex = 5;
            // 
            // lblCommPort
            // 
            this.lblCommPort.Location = new Point(230, 56);
            this.lblCommPort.Name = "lblCommPort";
            this.lblCommPort.Size = new Size(183, 13);
            this.lblCommPort.TabIndex = 4;
            this.lblCommPort.Text = "Comm Port";
            // 
            // txtIPAddr
            // 
            this.txtIPAddr.Location = new Point(419, 22);
            this.txtIPAddr.Name = "txtIPAddr";
            this.txtIPAddr.Size = new Size(115, 20);
            this.txtIPAddr.TabIndex = 3;
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.Location = new Point(230, 29);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new Size(183, 13);
            this.lblIPAddress.TabIndex = 2;
            this.lblIPAddress.Text = "IP Address";
            // 
            // grpCommMethod
            // 
            this.grpCommMethod.Controls.Add(this.rdioSerial);
            this.grpCommMethod.Controls.Add(this.rdioEthernet);
            this.grpCommMethod.Location = new Point(22, 19);
            this.grpCommMethod.Name = "grpCommMethod";
            this.grpCommMethod.Size = new Size(190, 81);
            this.grpCommMethod.TabIndex = 1;
            this.grpCommMethod.TabStop = false;
            this.grpCommMethod.Text = "Comm Method";
            // 
            // rdioSerial
            // 
            this.rdioSerial.Location = new Point(6, 50);
            this.rdioSerial.Name = "rdioSerial";
            this.rdioSerial.Size = new Size(178, 25);
            this.rdioSerial.TabIndex = 1;
            this.rdioSerial.Text = "Serial";
            this.rdioSerial.UseVisualStyleBackColor = true;
            this.rdioSerial.CheckedChanged += new EventHandler(this.rdioSerial_CheckedChanged);
            // 
            // rdioEthernet
            // 
            this.rdioEthernet.Checked = true;
            this.rdioEthernet.Location = new Point(6, 18);
            this.rdioEthernet.Name = "rdioEthernet";
            this.rdioEthernet.Size = new Size(178, 26);
            this.rdioEthernet.TabIndex = 0;
            this.rdioEthernet.TabStop = true;
            this.rdioEthernet.Text = "Ethernet";
            this.rdioEthernet.UseVisualStyleBackColor = true;
            this.rdioEthernet.CheckedChanged += new EventHandler(this.rdioEthernet_CheckedChanged);
            // 
            // btnConnect
            // 
            this.btnConnect.ContextMenuStrip = this.contextMenuConnect;
            this.btnConnect.Location = new Point(419, 88);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new Size(115, 35);
            this.btnConnect.TabIndex = 0;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
            // 
            // contextMenuConnect
            // 
            this.contextMenuConnect.Items.AddRange(new ToolStripItem[] {
            this.tsRecoverCPU});
            this.contextMenuConnect.Name = "contextMenuConnect";
            this.contextMenuConnect.Size = new Size(175, 26);
            // 
            // tsRecoverCPU
            // 
            this.tsRecoverCPU.Name = "tsRecoverCPU";
            this.tsRecoverCPU.Size = new Size(174, 22);
            this.tsRecoverCPU.Text = "Recover CPU FPGA";
            this.tsRecoverCPU.Click += new EventHandler(this.tsRecoverCPU_Click);
            // 
            // groupDGV
            // 
            this.tableLayout.SetColumnSpan(this.groupDGV, 2);
            this.groupDGV.Controls.Add(this.dgvBoards);
            this.groupDGV.Dock = DockStyle.Fill;
            this.groupDGV.Location = new Point(3, 147);
            this.groupDGV.Name = "groupDGV";
            this.groupDGV.Size = new Size(888, 342);
            this.groupDGV.TabIndex = 2;
            this.groupDGV.TabStop = false;
            this.groupDGV.Text = "Boards";
            // 
            // dgvBoards
            // 
            this.dgvBoards.AllowUserToAddRows = false;
            this.dgvBoards.AllowUserToDeleteRows = false;
            this.dgvBoards.AllowUserToResizeColumns = false;
            this.dgvBoards.AllowUserToResizeRows = false;
            this.dgvBoards.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvBoards.Columns.AddRange(new DataGridViewColumn[] {
            this.colName,
            this.colFPGARev,
            this.colFilename,
            this.colBtnSelect,
            this.colBtnProg});
            this.dgvBoards.Dock = DockStyle.Fill;
            this.dgvBoards.Location = new Point(3, 16);
            this.dgvBoards.Name = "dgvBoards";
            this.dgvBoards.RowHeadersVisible = false;
            this.dgvBoards.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvBoards.Size = new Size(882, 323);
            this.dgvBoards.TabIndex = 0;
            // 
            // colName
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colFPGARev
            // 
            this.colFPGARev.HeaderText = "FPGA Rev";
            this.colFPGARev.Name = "colFPGARev";
            this.colFPGARev.ReadOnly = true;
            // 
            // colFilename
            // 
            this.colFilename.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colFilename.HeaderText = "Programming Filename";
            this.colFilename.Name = "colFilename";
            this.colFilename.ReadOnly = true;
            // 
            // colBtnSelect
            // 
            this.colBtnSelect.HeaderText = " ";
            this.colBtnSelect.Name = "colBtnSelect";
            // 
            // colBtnProg
            // 
            this.colBtnProg.HeaderText = " ";
            this.colBtnProg.Name = "colBtnProg";
            // 
            // grpPgmOptions
            // 
            this.grpPgmOptions.Controls.Add(this.chkAdvanced);
            this.grpPgmOptions.Controls.Add(this.btnLoadPackage);
            this.grpPgmOptions.Controls.Add(this.btnProg);
            this.grpPgmOptions.Dock = DockStyle.Fill;
            this.grpPgmOptions.Location = new Point(601, 3);
            this.grpPgmOptions.Name = "grpPgmOptions";
            this.grpPgmOptions.Size = new Size(290, 138);
            this.grpPgmOptions.TabIndex = 3;
            this.grpPgmOptions.TabStop = false;
            this.grpPgmOptions.Text = "Programming Options";
            // 
            // chkAdvanced
            // 
            this.chkAdvanced.AutoSize = true;
            this.chkAdvanced.Location = new Point(29, 115);
            this.chkAdvanced.Name = "chkAdvanced";
            this.chkAdvanced.Size = new Size(144, 17);
            this.chkAdvanced.TabIndex = 3;
            this.chkAdvanced.Text = "Show Advanced Options";
            this.chkAdvanced.UseVisualStyleBackColor = true;
            this.chkAdvanced.CheckedChanged += new EventHandler(this.chkAdvanced_CheckedChanged);
            // 
            // btnLoadPackage
            // 
            this.btnLoadPackage.Enabled = false;
            this.btnLoadPackage.Location = new Point(45, 24);
            this.btnLoadPackage.Name = "btnLoadPackage";
            this.btnLoadPackage.Size = new Size(105, 30);
            this.btnLoadPackage.TabIndex = 2;
            this.btnLoadPackage.Text = "Load Package";
            this.btnLoadPackage.UseVisualStyleBackColor = true;
            this.btnLoadPackage.Click += new EventHandler(this.btnLoadPackage_Click);
            // 
            // btnProg
            // 
            this.btnProg.Enabled = false;
            this.btnProg.Location = new Point(45, 70);
            this.btnProg.Name = "btnProg";
            this.btnProg.Size = new Size(105, 30);
            this.btnProg.TabIndex = 1;
            this.btnProg.Text = "Program";
            this.btnProg.UseVisualStyleBackColor = true;
            this.btnProg.Click += new EventHandler(this.btnProg_Click);
            // 
            // FPGAProgrammerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(894, 492);
            this.Controls.Add(this.tableLayout);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FPGAProgrammerForm";
            this.Text = "F6 FPGA Field Programmer";
            this.tableLayout.ResumeLayout(false);
            this.groupConn.ResumeLayout(false);
            this.groupConn.PerformLayout();
            this.grpCommMethod.ResumeLayout(false);
            this.contextMenuConnect.ResumeLayout(false);
            this.groupDGV.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvBoards)).EndInit();
            this.grpPgmOptions.ResumeLayout(false);
            this.grpPgmOptions.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
