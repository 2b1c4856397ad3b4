/*
 * Drives FPGAProgrammerForm and FileSelectForm the way a user would. Controls are found by name,
 * clicks go through PerformClick, and key presses go through Control's protected handlers by
 * reflection. Modal dialogs are answered from a Windows Forms Timer that ticks while the click
 * that opened them is still blocked. The connected tests pair the form with a Rig, so the grid
 * rows are the Stubs Instrument's boards, and grid cells are compared as "revision filename"
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obsaro.FPGAProgrammer;
using Obsaro.FPGAProgrammer.LocalizedStrings;
using Xunit;

namespace FPGAProgrammer.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Searches every nested control and requires exactly one match, so a renamed or duplicated
        /// control fails here.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Raises a key event on a control as a key press does
        /// </summary>
        static void Key(Control c, string handler, Keys key)
        {
            // handler must name a protected Control method that takes one KeyEventArgs, such as
            // OnKeyDown or OnKeyUp; calling it directly raises the event without any window
            // message or focus.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>
        /// Presses Load Package and answers its dialogs: the file dialog with the file, each message
        /// box with its button
        /// </summary>
        /// <returns>The message boxes' captions</returns>
        static List<string> LoadPackage(Form form, string file)
        {
            // A Windows Forms Timer ticks through the UI thread's message loop, which the modal
            // dialogs opened by the click keep pumping, so this handler runs while PerformClick
            // has not yet returned.
            List<string> captions = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms first, because clicking a dialog's button
                    // closes it and would change Application.OpenForms during the loop.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(a => a.Modal && a.Visible).ToList())
                    {
                        List<Control> controls = All(dialog).ToList();
                        // A dialog with an editable DropDown combo box is treated as the file
                        // dialog; its Open button is matched after the & accelerator marker is
                        // removed.
                        ComboBox name = controls.OfType<ComboBox>().FirstOrDefault(a => a.DropDownStyle == ComboBoxStyle.DropDown);
                        if (name != null)
                        {
                            name.Text = file;
                            controls.OfType<Button>().First(a => a.Text.Replace("&", "") == "Open").PerformClick();
                        }
                        else
                        {
                            // Any other modal dialog is treated as a message box: its caption is
                            // recorded and its first button is clicked.
                            captions.Add(dialog.Text);
                            controls.OfType<Button>().First().PerformClick();
                        }
                    }
                };
                timer.Start();
                // The timer is disposed once the click returns, so it cannot answer dialogs during
                // a later call.
                Find<Button>(form, "btnLoadPackage").PerformClick();
            }
            // The list is empty when the load raised no message box.
            return captions;
        }

        static IEnumerable<Control> All(Control c)
        {
            // Depth-first: each control comes before its own children.
            return c.Controls.Cast<Control>().SelectMany(a => new[] { a }.Concat(All(a)));
        }

        static string[] Grid(Form form)
        {
            // Joins columns 1 and 2 with a space, e.g. "4 (9) " plus the package path; an empty
            // filename cell leaves a trailing space, as in "5 ".
            return Find<DataGridView>(form, "dgvBoards").Rows.Cast<DataGridViewRow>().Select(a => a.Cells[1].Value + " " + a.Cells[2].Value).ToArray();
        }

        [Fact]
        public void MainWindowOpensWithItsTextsAndVersion()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                // The window title ends with a four-part version, such as 1.2.3.4.
                Assert.Matches(@"^F6 FPGA Field Programmer - \d+\.\d+\.\d+\.\d+$", form.Text);
                string[] texts = new[] { "groupConn", "grpCommMethod", "rdioEthernet", "rdioSerial", "lblIPAddress", "lblCommPort", "btnConnect", "grpPgmOptions", "btnLoadPackage", "btnProg", "chkAdvanced", "groupDGV" }
                    .Select(a => Find<Control>(form, a).Text).ToArray();
                Assert.Equal(new[] { "Connection", "Comm Method", "Ethernet", "Serial", "IP Address", "Comm Port", "Connect", "Programming Options", "Load Package", "Program", "Show Advanced Options", "Boards" }, texts);
                // Only the first three grid columns are checked.
                Assert.Equal(new[] { "Name", "FPGA Rev", "Programming Filename" }, Find<DataGridView>(form, "dgvBoards").Columns.Cast<DataGridViewColumn>().Take(3).Select(a => a.HeaderText));
            }
        }

        [Fact]
        public void HostProgramPresetsTheLinkAndReadsStringsByKey()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                // Presetting with false and an address selects Ethernet, fills in the address and
                // disables editing it.
                form.InitializeChannelName(false, "127.0.0.1", null);
                Assert.Equal("127.0.0.1", Find<TextBox>(form, "txtIPAddr").Text);
                Assert.False(Find<TextBox>(form, "txtIPAddr").Enabled);
                Assert.True(Find<RadioButton>(form, "rdioEthernet").Checked);
            }
            // Strings are looked up by key both through an FPGA instance and through the static
            // FPGA.Localizer.
            Assert.Equal("Disconnect", new FPGA().GetString(SR.Keys_SR.FPGAProg_Disconnect));
            Assert.Equal("N/A", FPGA.Localizer.GetString(SR.Keys_SR.FPGAProg_NA));
        }

        [Fact]
        public void AdvancedOptionsShowTheGridAndResizeTheWindow()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                // Shown first, so Height is measured on a real window before and after the toggle.
                form.Show();
                int height = form.Height;
                Find<CheckBox>(form, "chkAdvanced").Checked = true;
                Assert.True(Find<GroupBox>(form, "groupDGV").Visible);
                // Checking the box shows the Boards group and sets the height to exactly 520.
                Assert.Equal(520, form.Height);
                Find<CheckBox>(form, "chkAdvanced").Checked = false;
                Assert.False(Find<GroupBox>(form, "groupDGV").Visible);
                // Unchecking hides the group and returns the height to within 20 pixels below its
                // first value.
                Assert.InRange(form.Height, height - 20, height);
            }
        }

        [Fact]
        public void FileSelectDialogPreselectsTheSlotsImageAndGivesTheChoice()
        {
            // For slot 5 the dialog preselects the second image, 06A-0226-01.jed, so pressing
            // Select with no change returns it.
            List<string> images = new List<string> { "06A-0229-01.jed", "06A-0226-01.jed", "bootstrap.svf" };
            using (Form parent = new Form())
            using (FileSelectForm chosen = new FileSelectForm(parent, images, F6FPGAProgrammer.FindBoardsBySlot(5)))
            using (FileSelectForm closed = new FileSelectForm(parent, images, F6FPGAProgrammer.FindBoardsBySlot(5)))
            {
                chosen.Show();
                Find<Button>(chosen, "btnSelect").PerformClick();
                Assert.Equal("06A-0226-01.jed", chosen.Selected);
                closed.Show();
                // Closing without pressing Select leaves Selected null.
                closed.Close();
                Assert.Null(closed.Selected);
            }
        }

        [Fact]
        public void LoadPackageSelectsNewerImagesAndClearsTheRest()
        {
            // Judging by the rows the asserts fill, pkgA holds images for the Power Supply and
            // Logic I/O rows and pkgB one for the I Amp (Slot 5) row, all at revision 9.
            string pkgA = Files.Package(Tuple.Create("06A-0229-01.jed", "9", ""), Tuple.Create("06A-0228-01.jed", "9", ""));
            string pkgB = Files.Package(Tuple.Create("06A-0226-01.jed", "9", ""));
            string jed = Files.Write("slot.jed", "");
            using (Rig rig = new Rig())
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                form.Show();
                Find<TextBox>(form, "txtIPAddr").Text = rig.Address;
                // Connecting scans the boards, so the grid has its five rows before any package is
                // loaded.
                Find<Button>(form, "btnConnect").PerformClick();

                Assert.Empty(LoadPackage(form, pkgA));
                // A row with an image shows its current revision and then the package's revision
                // in parentheses, e.g. "4 (9)", with the package path as filename. Rows without an
                // image keep their bare revision and an empty filename.
                Assert.Equal(new[] { "5 ", "4 (9) " + pkgA, "7 (9) " + pkgA, "5 ", "2.3 " }, Grid(form));
                // Program becomes enabled once a row has a file.
                Assert.True(Find<Button>(form, "btnProg").Enabled);
                // A second package replaces the first: rows it has no image for are cleared
                Assert.Empty(LoadPackage(form, pkgB));
                Assert.Equal(new[] { "5 ", "4 ", "7 ", "5 (9) " + pkgB, "2.3 " }, Grid(form));
                // Load Package takes packages only
                Assert.Equal(new[] { "Error" }, LoadPackage(form, jed));
                Assert.Equal(new[] { "5 ", "4 ", "7 ", "5 (9) " + pkgB, "2.3 " }, Grid(form));
            }
        }

        [Fact]
        public void EnterConnectsAndListsBoardsThenDeleteAndDisconnectClear()
        {
            using (Rig rig = new Rig())
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                form.Show();
                Find<TextBox>(form, "txtIPAddr").Text = rig.Address;
                // Pressing Return in the address box connects, just as the Connect button does.
                Key(Find<TextBox>(form, "txtIPAddr"), "OnKeyDown", Keys.Return);

                DataGridView dgv = Find<DataGridView>(form, "dgvBoards");
                Assert.Equal("Disconnect", Find<Button>(form, "btnConnect").Text);
                Assert.True(Find<Button>(form, "btnLoadPackage").Enabled);
                Assert.Equal(new[] { "CPU 5", "Power Supply 4", "Logic I/O 7", "I Amp (Slot 5) 5", "Sampled Value V2 2.3" },
                    dgv.Rows.Cast<DataGridViewRow>().Select(a => a.Cells[0].Value + " " + a.Cells[1].Value));

                // Fills row 1 in the same "rev (new)" form a package would, so that Delete has
                // something to clear.
                dgv.Rows[1].Cells[1].Value = "4 (5)";
                dgv.Rows[1].Cells[2].Value = "update.fpkg";
                dgv.ClearSelection();
                dgv.Rows[1].Selected = true;
                // Delete is handled on key up: the selected row returns to its bare revision and
                // an empty filename.
                Key(dgv, "OnKeyUp", Keys.Delete);
                Assert.Equal("4", dgv.Rows[1].Cells[1].Value);
                Assert.Equal("", dgv.Rows[1].Cells[2].Value);

                // While connected, the same button disconnects, empties the grid and changes its
                // text back to Connect.
                Find<Button>(form, "btnConnect").PerformClick();
                Assert.Equal(0, dgv.Rows.Count);
                Assert.Equal("Connect", Find<Button>(form, "btnConnect").Text);
                Assert.False(Find<Button>(form, "btnLoadPackage").Enabled);
            }
        }
    }
}
