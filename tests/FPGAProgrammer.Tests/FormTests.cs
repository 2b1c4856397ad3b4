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
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Raises a key event on a control as a key press does
        /// </summary>
        static void Key(Control c, string handler, Keys key)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });
        }

        [Fact]
        public void MainWindowOpensWithItsTextsAndVersion()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                Assert.Matches(@"^F6 FPGA Field Programmer - \d+\.\d+\.\d+\.\d+$", form.Text);
                string[] texts = new[] { "groupConn", "grpCommMethod", "rdioEthernet", "rdioSerial", "lblIPAddress", "lblCommPort", "btnConnect", "grpPgmOptions", "btnLoadPackage", "btnProg", "chkAdvanced", "groupDGV" }
                    .Select(a => Find<Control>(form, a).Text).ToArray();
                Assert.Equal(new[] { "Connection", "Comm Method", "Ethernet", "Serial", "IP Address", "Comm Port", "Connect", "Programming Options", "Load Package", "Program", "Show Advanced Options", "Boards" }, texts);
                Assert.Equal(new[] { "Name", "FPGA Rev", "Programming Filename" }, Find<DataGridView>(form, "dgvBoards").Columns.Cast<DataGridViewColumn>().Take(3).Select(a => a.HeaderText));
            }
        }

        [Fact]
        public void HostProgramPresetsTheLinkAndReadsStringsByKey()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                form.InitializeChannelName(false, "127.0.0.1", null);
                Assert.Equal("127.0.0.1", Find<TextBox>(form, "txtIPAddr").Text);
                Assert.False(Find<TextBox>(form, "txtIPAddr").Enabled);
                Assert.True(Find<RadioButton>(form, "rdioEthernet").Checked);
            }
            Assert.Equal("Disconnect", new FPGA().GetString(SR.Keys_SR.FPGAProg_Disconnect));
            Assert.Equal("N/A", FPGA.Localizer.GetString(SR.Keys_SR.FPGAProg_NA));
        }

        [Fact]
        public void AdvancedOptionsShowTheGridAndResizeTheWindow()
        {
            using (FPGAProgrammerForm form = new FPGAProgrammerForm())
            {
                form.Show();
                int height = form.Height;
                Find<CheckBox>(form, "chkAdvanced").Checked = true;
                Assert.True(Find<GroupBox>(form, "groupDGV").Visible);
                Assert.Equal(520, form.Height);
                Find<CheckBox>(form, "chkAdvanced").Checked = false;
                Assert.False(Find<GroupBox>(form, "groupDGV").Visible);
                Assert.InRange(form.Height, height - 20, height);
            }
        }

        [Fact]
        public void FileSelectDialogPreselectsTheSlotsImageAndGivesTheChoice()
        {
            List<string> images = new List<string> { "06A-0229-01.jed", "06A-0226-01.jed", "bootstrap.svf" };
            using (Form parent = new Form())
            using (FileSelectForm chosen = new FileSelectForm(parent, images, F6FPGAProgrammer.FindBoardsBySlot(5)))
            using (FileSelectForm closed = new FileSelectForm(parent, images, F6FPGAProgrammer.FindBoardsBySlot(5)))
            {
                chosen.Show();
                Find<Button>(chosen, "btnSelect").PerformClick();
                Assert.Equal("06A-0226-01.jed", chosen.Selected);
                closed.Show();
                closed.Close();
                Assert.Null(closed.Selected);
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
                Key(Find<TextBox>(form, "txtIPAddr"), "OnKeyDown", Keys.Return);

                DataGridView dgv = Find<DataGridView>(form, "dgvBoards");
                Assert.Equal("Disconnect", Find<Button>(form, "btnConnect").Text);
                Assert.True(Find<Button>(form, "btnLoadPackage").Enabled);
                Assert.Equal(new[] { "CPU 5", "Power Supply 4", "Logic I/O 7", "I Amp (Slot 5) 5", "Sampled Value V2 2.3" },
                    dgv.Rows.Cast<DataGridViewRow>().Select(a => a.Cells[0].Value + " " + a.Cells[1].Value));

                dgv.Rows[1].Cells[1].Value = "4 (5)";
                dgv.Rows[1].Cells[2].Value = "update.fpkg";
                dgv.ClearSelection();
                dgv.Rows[1].Selected = true;
                Key(dgv, "OnKeyUp", Keys.Delete);
                Assert.Equal("4", dgv.Rows[1].Cells[1].Value);
                Assert.Equal("", dgv.Rows[1].Cells[2].Value);

                Find<Button>(form, "btnConnect").PerformClick();
                Assert.Equal(0, dgv.Rows.Count);
                Assert.Equal("Connect", Find<Button>(form, "btnConnect").Text);
                Assert.False(Find<Button>(form, "btnLoadPackage").Enabled);
            }
        }
    }
}
