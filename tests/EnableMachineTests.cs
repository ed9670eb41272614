/*
 * Drives the EnableMachine window through its named controls after seeding the registry security
 * value with TestRegistry. Modal message boxes and file dialogs block the calling thread, so
 * Answering arms a timer that answers them from inside their own message loop. Tests then tick or
 * clear the checkbox, click buttons, and check the stored bytes and the window's results.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace NX_Security_Utility.Tests
{
    public class EnableMachineTests : IDisposable
    {
        private const string Caption = "NX Security Utility";
        private EnableMachine m_window;
        private string m_file = Path.Combine(Path.GetTempPath(), "site.nxdat");

        /// <summary>
        /// xUnit makes a new instance per test and calls Dispose after it, so the window is
        /// released even when an assertion fails.
        /// </summary>
        public void Dispose()
        {
            if (m_window != null)
            {
                m_window.Dispose();
            }
        }

        /// <summary>
        /// The key is recreated with one placeholder byte first, since WritesOnlyWhenTheKeyExists
        /// shows WriteSecurityFilePath writes nothing when the key is missing.
        /// </summary>
        private static void StoreDisabled()
        {
            TestRegistry.SetSecurityValue(new byte[] { 0 });
            SecurityUtils.WriteDisabledSecurityFilePath();
        }

        // Runs the action while a timer answers the first modal dialog it opens; gives that
        // dialog's caption, or null when none opened.
        private static string Answering(Action<Form> answer, Action action)
        {
            string caption = null;
            // A Windows Forms timer ticks through the message loop, including the nested loop a
            // modal dialog runs, so its handler still fires while action is blocked.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (sender, e) =>
            {
                // The newest open form is taken; while it is not modal, as the main window is, the
                // tick does nothing and polling continues.
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                if (dialog.Modal)
                {
                    // Stopping first means only the first modal dialog is answered; one opened by
                    // the answer itself is left alone.
                    timer.Stop();
                    caption = dialog.Text;
                    answer(dialog);
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return caption;
        }

        private static string ClosingMessageBox(Action action)
        {
            return Answering(dialog => dialog.Close(), action);
        }

        private string Open()
        {
            // The constructor may warn, for example about an undecryptable stored value, so it
            // runs under ClosingMessageBox; a null caption means no warning was shown.
            string caption = ClosingMessageBox(() => m_window = new EnableMachine());
            m_window.Show();
            return caption;
        }

        private Control Find(string name)
        {
            // Looks only among the window's direct children by Name; a missing name gives null and
            // the casts in Click and SetChecked then fail.
            return m_window.Controls[name];
        }

        private void Click(string name)
        {
            ((Button)Find(name)).PerformClick();
        }

        private void SetChecked(bool value)
        {
            ((CheckBox)Find("checkBoxEnableSecurity")).Checked = value;
        }

        [Fact]
        public void StartShowsStoredPath()
        {
            TestRegistry.SetSecurityValue(Encryption.Encrypt(m_file));

            Assert.Null(Open());
            Assert.True(((CheckBox)Find("checkBoxEnableSecurity")).Checked);
            Assert.Equal(m_file, Find("textBoxFileLocation").Text);
            Assert.True(Find("buttonBrowse").Enabled);
        }

        [Fact]
        public void StartWithDisabledMarkerIsClear()
        {
            StoreDisabled();

            Assert.Null(Open());
            Assert.False(((CheckBox)Find("checkBoxEnableSecurity")).Checked);
            Assert.Equal("", Find("textBoxFileLocation").Text);
            Assert.False(Find("buttonBrowse").Enabled);
        }

        [Fact]
        public void StartWithUndecryptableValueWarnsAndOpensClear()
        {
            // Three bytes that do not decrypt: the window must warn yet still open with the box
            // cleared.
            TestRegistry.SetSecurityValue(new byte[] { 1, 2, 3 });

            Assert.Equal(Caption, Open());
            Assert.True(m_window.Visible);
            Assert.False(((CheckBox)Find("checkBoxEnableSecurity")).Checked);
        }

        [Fact]
        public void OkWithBrowsedFileStoresItsPath()
        {
            File.WriteAllText(m_file, "");
            StoreDisabled();
            Open();
            SetChecked(true);

            // Types the file name into the dialog and presses Open, as a user would.
            Answering(dialog =>
            {
                foreach (Control control in dialog.Controls)
                {
                    // Exact type match skips classes derived from ComboBox, and only empty boxes
                    // are filled, so boxes already showing text keep it.
                    if (control.GetType() == typeof(ComboBox) && control.Text == "")
                    {
                        control.Text = m_file;
                    }
                }
                foreach (Control control in dialog.Controls)
                {
                    if (control is Button && control.Text == "Open")
                    {
                        ((Button)control).PerformClick();
                    }
                }
            }, () => Click("buttonBrowse"));
            Click("buttonOk");

            byte[] value = TestRegistry.GetSecurityValue();
            Assert.Equal(m_file, Encryption.Decrypt(value, value.Length));
            Assert.True(m_window.GetEnabled());
            Assert.Equal(m_file, m_window.GetSelectedFile());
            Assert.Equal(DialogResult.OK, m_window.DialogResult);
        }

        [Fact]
        public void OkWithoutFileWarnsAndWritesNothing()
        {
            StoreDisabled();
            byte[] before = TestRegistry.GetSecurityValue();
            Open();
            SetChecked(true);

            // OK with the box ticked but no file shows a warning, leaves the stored bytes as they
            // were, and keeps the window open.
            Assert.Equal(Caption, ClosingMessageBox(() => Click("buttonOk")));
            Assert.Equal(before, TestRegistry.GetSecurityValue());
            Assert.True(m_window.Visible);
        }

        [Fact]
        public void UntickAndOkStoresDisabledMarker()
        {
            TestRegistry.SetSecurityValue(Encryption.Encrypt(m_file));
            Open();
            SetChecked(false);
            Click("buttonOk");

            string path = null;
            Assert.False(SecurityUtils.ReadSecurityFilePath(ref path));
            Assert.Null(path);
            Assert.Null(m_window.GetSelectedFile());
        }

        [Fact]
        public void CancelStoresNothing()
        {
            byte[] before = Encryption.Encrypt(m_file);
            TestRegistry.SetSecurityValue(before);
            Open();
            SetChecked(false);
            Click("buttonCancel");

            Assert.Equal(before, TestRegistry.GetSecurityValue());
            Assert.Equal(DialogResult.Cancel, m_window.DialogResult);
        }

        [Fact]
        public void WritesOnlyWhenTheKeyExists()
        {
            // Null deletes the key tree, so both the existence check and the write fail, and no
            // value is created.
            TestRegistry.SetSecurityValue(null);
            Assert.False(SecurityUtils.SecurityKeyExists());
            Assert.False(SecurityUtils.WriteSecurityFilePath(m_file));
            Assert.Null(TestRegistry.GetSecurityValue());

            StoreDisabled();
            Assert.True(SecurityUtils.SecurityKeyExists());
        }
    }
}
