/*
 * A modal form picks a save path with a SaveFileDialog and then creates a new project file there.
 * Browse shows the dialog, and its FileOk handler copies the chosen name into the read-only path
 * box, so that box is only filled through the dialog. Make Project rejects an empty path and
 * disables every button. It then builds a projectHelper, calls initDb and runs two INSERT
 * statements, a version setting and a sample work row, stepping the progress bar after each of
 * those four steps. The database is closed in a finally block, and the form closes after both
 * success and a reported error.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace MyWorkTimer {
    /// <summary>
    /// This is the dialog for New Project.
    /// </summary>
    public class frmNewProjDialog : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbNPW;

        public frmNewProjDialog() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtProjFilePath;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.ProgressBar creationProgress;
        private System.Windows.Forms.Button btnMakeProj;
        private System.Windows.Forms.SaveFileDialog dialogBrowse;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Wired to FileOk, so the box changes only when the user confirms a file; cancelling the
        /// dialog keeps any earlier path.
        /// </summary>
        private void updateField(System.Object sender, System.ComponentModel.CancelEventArgs e) {
            txtProjFilePath.Text = dialogBrowse.FileName;
        }

        private void btnBrowse_click(System.Object sender, System.EventArgs e) {
            // The result of ShowDialog is ignored because updateField already handles the
            // confirmed case.
            dialogBrowse.ShowDialog();
        }

        private void btnMakeProj_Click(System.Object sender, System.EventArgs e) {
            // Set to 1 in the catch so that the code after finally skips the success message.
            int error_checker = 0;
            projectHelper newProject = null;

            // The box is read-only, so an empty value here means no file was ever confirmed in the
            // dialog.
            if (txtProjFilePath.Text == System.String.Empty) {
                MessageBox.Show("Please select where you want to save your project file.", 
                    "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // These are never enabled again, because the form closes on every path past this
            // check.
            btnBrowse.Enabled = false;
            btnCancel.Enabled = false;
            btnMakeProj.Enabled = false;

            try {
                // Read once and written as the time value of the sample work row.
                int current_time = helpers.getUnixTimestamp();

                newProject = new projectHelper(txtProjFilePath.Text, true);
                // Step is 25, so the four PerformStep calls move the bar from 0 to 100 under the
                // default Maximum.
                creationProgress.PerformStep();

                newProject.initDb();
                creationProgress.PerformStep();

                String v_stmt = "INSERT INTO settings VALUES ('mwt_version', '1.0')";

                // Sample work entry
                String stmt =
                    "INSERT INTO work ('time', 'amount', 'notes', 'worklogtext') VALUES (" + current_time.ToString() + ", 60, 'This is a test.', 'Test Work: delete this')";

                // Both statements run only after initDb, and each is followed by a progress step.
                newProject.executeQuery(v_stmt);
                creationProgress.PerformStep();

                newProject.executeQuery(stmt);
                creationProgress.PerformStep();
            }
            catch (System.Exception ex) {
                MessageBox.Show("Error making project. " + ex.Message, 
                    "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                error_checker = 1;
            }
            finally {
                // Closed here on success or failure, so the file is not held until the finalizer.
                if (newProject != null) {
                    // newProject is still null if the constructor threw, so this check avoids
                    // dereferencing it.
                    newProject.projectDb.Close();
                }
            }

            // The exception text has already been shown, so the form just closes.
            if (error_checker == 1) {
                this.Close();
                return;
            }

            MessageBox.Show("Your project has been made. You can now open it.", "Information",
                MessageBoxButtons.OK, MessageBoxIcon.Information);

            this.Close();
        }

        private void btnCancel_Click(System.Object sender, System.EventArgs e) {
            this.Close();
        }

        private void frmNewProjDialog_Load(System.Object sender, System.EventArgs e) {
            toolTip1.SetToolTip(this.btnBrowse, "Click this to select where to save your new project.");
            toolTip1.SetToolTip(this.btnMakeProj, "Click this to make the project. On older computers, this process may take a while.");
            toolTip1.SetToolTip(this.creationProgress, "This will show the progress of the creation of your new project file.");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if ((components != null)) {
                    // components owns toolTip1, so disposing it also releases the tooltip.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.gbNPW = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnMakeProj = new System.Windows.Forms.Button();
            this.creationProgress = new System.Windows.Forms.ProgressBar();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtProjFilePath = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.dialogBrowse = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbNPW.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbNPW
            // 
            this.gbNPW.Controls.Add(this.btnCancel);
            this.gbNPW.Controls.Add(this.btnMakeProj);
            this.gbNPW.Controls.Add(this.creationProgress);
            this.gbNPW.Controls.Add(this.btnBrowse);
            this.gbNPW.Controls.Add(this.txtProjFilePath);
            this.gbNPW.Controls.Add(this.lblInfo);
            this.gbNPW.Location = new System.Drawing.Point(12, 12);
            this.gbNPW.Name = "gbNPW";
            this.gbNPW.Size = new System.Drawing.Size(520, 147);
            this.gbNPW.TabIndex = 2;
            this.gbNPW.TabStop = false;
            this.gbNPW.Text = "Project creation";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(409, 108);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(105, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnMakeProj
            // 
            this.btnMakeProj.Location = new System.Drawing.Point(298, 108);
            this.btnMakeProj.Name = "btnMakeProj";
            this.btnMakeProj.Size = new System.Drawing.Size(105, 27);
            this.btnMakeProj.TabIndex = 4;
            this.btnMakeProj.Text = "Make Project";
            this.btnMakeProj.UseVisualStyleBackColor = true;
            this.btnMakeProj.Click += new System.EventHandler(this.btnMakeProj_Click);
            // 
            // creationProgress
            // 
            this.creationProgress.Location = new System.Drawing.Point(6, 61);
            this.creationProgress.Name = "creationProgress";
            this.creationProgress.Size = new System.Drawing.Size(508, 41);
            this.creationProgress.Step = 25;
            this.creationProgress.TabIndex = 3;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(409, 28);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(105, 27);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_click);
            // 
            // txtProjFilePath
            // 
            this.txtProjFilePath.Location = new System.Drawing.Point(6, 32);
            this.txtProjFilePath.Name = "txtProjFilePath";
            this.txtProjFilePath.ReadOnly = true;
            this.txtProjFilePath.Size = new System.Drawing.Size(397, 20);
            this.txtProjFilePath.TabIndex = 1;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(6, 16);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(315, 13);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Please choose the path where you want to make your project file.";
            // 
            // dialogBrowse
            // 
            this.dialogBrowse.DefaultExt = "wtproj";
            this.dialogBrowse.Filter = "myWorkTimer files|*.wtproj";
            this.dialogBrowse.Title = "Select project file...";
            this.dialogBrowse.FileOk += new System.ComponentModel.CancelEventHandler(this.updateField);
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            this.toolTip1.Tag = "btnBrowse";
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "Information";
            // 
            // frmNewProjDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 171);
            this.Controls.Add(this.gbNPW);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNewProjDialog";
            this.Text = "New project...";
            this.Load += new System.EventHandler(this.frmNewProjDialog_Load);
            this.gbNPW.ResumeLayout(false);
            this.gbNPW.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
