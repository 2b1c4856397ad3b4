using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obsaro.FPGAProgrammer.LocalizedStrings;

namespace Obsaro.FPGAProgrammer
{
    /// <summary>
    /// Asks which image of a package a slot takes.
    /// </summary>
    public partial class FileSelectForm : Form
    {
        Form parent;

        /// <summary>
        /// The chosen image name, or null when the dialog was closed without Select.
        /// </summary>
        public string Selected { get; private set; }

        public FileSelectForm(Form par, List<string> files, F6FPGAProgrammer.BoardProgInfo[] boards)
        {
            InitializeComponent();
            this.Text = this.btnSelect.Text = SR.FPGAProg_Select;
            this.Load += new EventHandler(FileSelectForm_Load);
            this.btnSelect.Click += new EventHandler(btnSelect_Click);
            this.parent = par;

            lstFiles.Items.AddRange(files.ToArray());
            // Preselects the first image that belongs to one of the slot's boards.
            lstFiles.SelectedIndex = files.FindIndex(a => boards.Any(b => b.ProgPN != null && a.StartsWith(b.ProgPN, StringComparison.CurrentCultureIgnoreCase)));
        }

        void btnSelect_Click(object sender, EventArgs e)
        {
            Selected = (string)lstFiles.SelectedItem;
            Close();
        }

        void FileSelectForm_Load(object sender, EventArgs e)
        {
            this.SetDesktopLocation(parent.DesktopLocation.X + parent.DesktopBounds.Width/2 - this.DesktopBounds.Width/2, parent.DesktopLocation.Y + parent.DesktopBounds.Height/2 - this.DesktopBounds.Height/2);
        }
    }
}
