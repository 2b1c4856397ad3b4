/*
 * Shows a progress dialog that stays on screen while a BackgroundWorker runs. When the user tries
 * to close it, it asks for confirmation and, if given, cancels the worker; the owner's Close call
 * shuts it without asking. UpdateProgress feeds the bar and status text, and the dialog opens
 * centred over its parent.
 */
using System;
using System.Windows.Forms;
using Obsaro.FPGAProgrammer.LocalizedStrings;
using System.ComponentModel;

namespace Obsaro.FPGAProgrammer
{
    public partial class ProgForm : Form
    {
        Form parent;
        BackgroundWorker bw;
        /// <summary>
        /// Stays false until Close or a confirmed cancel; while false, every close attempt prompts
        /// the user.
        /// </summary>
        bool allowclose;
        public ProgForm(Form par, BackgroundWorker bworker, string txt)
        {
            InitializeComponent();
            txtStatus.GotFocus += new EventHandler(txtStatus_GotFocus);
            this.Load += new EventHandler(ProgForm_Load);
            this.Text = txt;
            this.KeyUp += new KeyEventHandler(ProgForm_KeyUp);
            // Escape reaches the form even while the status box holds the focus.
            this.KeyPreview = true;
            this.FormClosing += new FormClosingEventHandler(ProgForm_FormClosing);
            this.parent = par;
            this.bw = bworker;
        }

        bool ConfirmClose()
        {
            if (MessageBox.Show(SR.FPGAProg_ProcessInterrupt,SR.FPGAProg_Warning,MessageBoxButtons.OKCancel,MessageBoxIcon.Warning) == DialogResult.OK)
                return true;

            return false;
        }
        
        /// <summary>
        /// Hides Form.Close rather than overriding it, so a call through a Form-typed reference
        /// still prompts.
        /// </summary>
        new public void Close()
        {
            this.allowclose = true;
            base.Close();
        }

        void ProgForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (allowclose)
                return;
            
            if(ConfirmClose())
            {
                bw.CancelAsync();
                allowclose = true;
            }
            if (!allowclose)
                e.Cancel = true;
        }

        void ProgForm_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape only cancels the worker and permits closing; the form stays open until
            // something calls Close.
            if(e.KeyData == Keys.Escape)
            {
                if (ConfirmClose())
                {
                    bw.CancelAsync();
                    allowclose = true;
                }
            }
        }

        void ProgForm_Load(object sender, EventArgs e)
        {
            // Centres over the parent: a parent at X=100 and 800 wide with this form 360 wide
            // gives X = 100 + 400 - 180 = 320.
            this.SetDesktopLocation(parent.DesktopLocation.X + parent.DesktopBounds.Width/2 - this.DesktopBounds.Width/2, parent.DesktopLocation.Y + parent.DesktopBounds.Height/2 - this.DesktopBounds.Height/2);
        }

        void txtStatus_GotFocus(object sender, EventArgs e)
        {
            this.Focus();
        }

        public void UpdateProgress(int percent, string text)
        {
            // percent must lie within the bar's Minimum to Maximum (0 to 100 unless changed), or
            // ProgressBar throws.
            this.progbar.Value = percent;
            this.txtStatus.Text = text;
        }
    }
}
