/*
 * Lets the user switch security on the local machine on or off and choose the security file. The
 * constructor loads the stored path and flag through SecurityUtils, and the checkbox and Browse
 * then edit m_enabled and m_fileName. OK writes them back before closing with DialogResult.OK,
 * while Cancel writes nothing. Callers read the outcome through GetSelectedFile and GetEnabled.
 * Before showing the form they may call SetDefaultFolder and SetDefaultFile to seed Browse when no
 * file is stored.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NX_Security_Utility
{
    public partial class EnableMachine : Form
    {
#region Member_Variables

        private string m_fileName;
        private bool m_enabled;
        private string m_defaultFolder;
        private string m_defaultFile;

#endregion

        // we will be returning the currently selected file
        public string GetSelectedFile()
        {
            // Null after OK with security off; otherwise the path loaded at construction or last
            // picked with Browse.
            return m_fileName;
        }

        public EnableMachine()
        {
            InitializeComponent();
    
            try
            {
                // If this throws, the warning below shows and m_enabled stays false, so the form
                // opens unchecked.
                m_enabled = SecurityUtils.ReadSecurityFilePath(ref m_fileName);
            }
            catch(Exception)
            {
                MessageBox.Show("Invalid Security Setting.", "NX Security Utility", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            this.StartPosition = FormStartPosition.CenterScreen;

            // initial values of controls
            this.checkBoxEnableSecurity.Checked = m_enabled;
            // Assigning Checked above raises CheckedChanged only when the stored state is enabled,
            // and that handler also enables Browse.
            this.textBoxFileLocation.Text = m_fileName;
            this.textBoxFileLocation.Enabled = m_enabled;
        }

        private void checkBoxEnableSecurity_CheckedChanged(object sender, EventArgs e)
        {
            m_enabled = this.checkBoxEnableSecurity.Checked;
            this.textBoxFileLocation.Enabled = m_enabled;
            this.buttonBrowse.Enabled = m_enabled;

            // Only the shown path is cleared; m_fileName keeps its value, so after re-checking, OK
            // refuses until Browse picks a file again.
            if (!m_enabled)
            {
               this.textBoxFileLocation.Text = "";
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (m_enabled)
            {
                if (this.textBoxFileLocation.Text == "")
                {
                    MessageBox.Show("No Security File Selected", "NX Security Utility", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.textBoxFileLocation.Focus();
                    return;
                }
            }

            if (m_enabled)
            {
                // The read-only box only ever shows m_fileName or nothing, so once it is non-empty
                // it matches the path saved here.
                SecurityUtils.WriteSecurityFilePath(m_fileName);
            }
            else
            {
                SecurityUtils.WriteDisabledSecurityFilePath();
                // Null makes GetSelectedFile report that no file is in use.
                m_fileName = null;
            }

            DialogResult = DialogResult.OK;

            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;

            this.Close();
        }

        public bool GetEnabled()
        {
            return m_enabled;
        }

        public void SetDefaultFolder(string folder)
        {
            if (folder != null)
            {
                m_defaultFolder = folder;
            }
        }

        public void SetDefaultFile(string file)
        {
            if (file != null)
            {
                m_defaultFile = file;
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            try
            {
                // A stored path is preferred over the defaults; if Path.GetFullPath rejects it,
                // the catch warns and the dialog opens with its own defaults.
                if (m_fileName != null && m_fileName.Length > 0)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(m_fileName));
                    dialog.FileName = Path.GetFileName(m_fileName);
                }
                else
                {
                    dialog.InitialDirectory = m_defaultFolder;
                    dialog.FileName = m_defaultFile;
                }
            }
            catch
            {
                MessageBox.Show("Corrupted Security Setting.", "NX Security Utility", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            dialog.Title = "Enable Security File";
            dialog.Filter = "NX Security Files|*.nxdat";

            // Cancelling the file dialog keeps the previous path and box text.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                m_fileName = dialog.FileName;
                textBoxFileLocation.Text = m_fileName;
            }
            dialog.Dispose();
        }
    }
}
