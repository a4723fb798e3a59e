/*
 * Drives the new-project dialog through its buttons inside a real message loop and checks what it
 * leaves behind. Each test gets a fresh form, reaches its private controls by reflection, and
 * hands run a click action that fires once the form is shown. Meanwhile a timer closes any other
 * window that opens and records its caption. The checks then compare those captions, whether the
 * click itself closed the form, the progress bar, and the project file read back through
 * projectHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MyWorkTimer
{
    public class frmNewProjDialogTests
    {
        private frmNewProjDialog form = new frmNewProjDialog();
        private List<string> captions = new List<string>();
        /// <summary>
        /// True only when the form had already closed by the time click returned, which tells the
        /// dialog's own close apart from the fallback close in run.
        /// </summary>
        private bool closedByClick;

        private T field<T>(string name)
        {
            // A name with no matching private instance field gives a null FieldInfo, so the call
            // throws instead of returning a default.
            return (T)typeof(frmNewProjDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Runs the dialog and clicks once it is shown. Every other window that opens (a message
        /// box, the save dialog) is closed from a timer after onOther has run, and its caption kept.
        /// </summary>
        private void run(Action click, Action onOther = null)
        {
            bool closed = false;
            form.FormClosed += (s, e) => closed = true;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the open forms first, so closing windows inside the loop does not
                // change the collection being walked.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open == form) continue;
                    // Runs while the other window is still open, so it can act on it before its
                    // caption is kept and it is closed.
                    if (onOther != null) onOther();
                    captions.Add(open.Text);
                    open.Close();
                }
            };
            form.Shown += (s, e) =>
            {
                // Started before click, because a message box or save dialog opened by the click
                // runs its own modal loop, and only the timer's ticks can close it there.
                timer.Start();
                click();
                closedByClick = closed;
                // Closing here ends Application.Run even when the click left the form open.
                if (!closed) form.Close();
            };
            Application.Run(form);
            timer.Dispose();
        }

        private void makeProject(string path)
        {
            run(() =>
            {
                field<TextBox>("txtProjFilePath").Text = path;
                field<Button>("btnMakeProj").PerformClick();
            });
        }

        [Fact]
        public void makeProjectWritesTheProjectFile()
        {
            // A new GUID file name in the temp folder keeps separate runs from using the same
            // project file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wtproj");
            long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            makeProject(path);
            long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            Assert.Equal(new[] { "Information" }, captions);
            Assert.True(closedByClick);
            Assert.Equal(100, field<ProgressBar>("creationProgress").Value);
            projectHelper project = new projectHelper(path, false);
            Assert.Equal("1.0", project.getSetting("mwt_version"));
            DataRow entry = (DataRow)Assert.Single(project.getWork().Tables["work"].Rows);
            Assert.Equal(60L, entry["amount"]);
            // The stored start time must fall between the two readings taken around the click.
            Assert.InRange((long)entry["time"], start, end);
        }

        [Fact]
        public void makeProjectWithoutAPathAsksForOne()
        {
            bool enabled = false;
            run(() =>
            {
                field<Button>("btnMakeProj").PerformClick();
                // Read inside the click, while the form is still open, to check that all three
                // buttons are usable again after the error.
                enabled = field<Button>("btnMakeProj").Enabled && field<Button>("btnBrowse").Enabled && field<Button>("btnCancel").Enabled;
            });

            Assert.Equal(new[] { "Error" }, captions);
            Assert.False(closedByClick);
            Assert.True(enabled);
        }

        [Fact]
        public void makeProjectWhereNoFileCanBeMadeReportsAndCloses()
        {
            // The GUID folder does not exist, so no file can be made at this path.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "p.wtproj");
            makeProject(path);

            Assert.Equal(new[] { "Error" }, captions);
            Assert.True(closedByClick);
            Assert.Equal(0, field<ProgressBar>("creationProgress").Value);
        }

        [Fact]
        public void browseFillsThePathAndCancelCloses()
        {
            SaveFileDialog dialogBrowse = field<SaveFileDialog>("dialogBrowse");
            string chosen = null;
            run(() =>
            {
                field<Button>("btnBrowse").PerformClick();
                chosen = field<TextBox>("txtProjFilePath").Text;
                field<Button>("btnCancel").PerformClick();
            }, () =>
            {
                dialogBrowse.FileName = "/tmp/chosen.wtproj";
                // Calling the protected OnFileOk accepts the dialog with this file name as if it
                // had been picked, before the timer closes the window.
                typeof(FileDialog).GetMethod("OnFileOk", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialogBrowse, new object[] { new CancelEventArgs() });
            });

            Assert.Equal("/tmp/chosen.wtproj", chosen);
            Assert.Equal(new[] { "Select project file..." }, captions);
            Assert.True(closedByClick);
        }
    }
}
