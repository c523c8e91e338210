namespace MOSSControls
{
    partial class DialogEditItemForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbFields = new System.Windows.Forms.ComboBox();
            this.lblFields = new System.Windows.Forms.Label();
            this.lblFieldDescription = new System.Windows.Forms.Label();
            this.tbFieldValue = new System.Windows.Forms.TextBox();
            this.bApply = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.cbReadHiddenFields = new System.Windows.Forms.CheckBox();
            this.rbSystemUpdate = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbUpdateOverwriteVersion = new System.Windows.Forms.RadioButton();
            this.rbUpdate = new System.Windows.Forms.RadioButton();
            this.rbSystemUpdateTrue = new System.Windows.Forms.RadioButton();
            this.bLoad = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.cbAutoPaging = new System.Windows.Forms.CheckBox();
            this.tbRecordsPerBatch = new System.Windows.Forms.TextBox();
            this.lblRecordsPerBatch = new System.Windows.Forms.Label();
            this.cbAutomaticBatches = new System.Windows.Forms.CheckBox();
            this.cbModeration = new System.Windows.Forms.CheckBox();
            this.tbModerationComment = new System.Windows.Forms.TextBox();
            this.lblModerationComment = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblUpdatingRecords = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cbCheckIn = new System.Windows.Forms.CheckBox();
            this.lblCheckIn = new System.Windows.Forms.Label();
            this.tbCheckInComment = new System.Windows.Forms.TextBox();
            this.cbCheckInType = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbFields
            // 
            this.cbFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFields.FormattingEnabled = true;
            this.cbFields.Location = new System.Drawing.Point(3, 34);
            this.cbFields.Name = "cbFields";
            this.cbFields.Size = new System.Drawing.Size(522, 21);
            this.cbFields.TabIndex = 0;
            this.cbFields.SelectedIndexChanged += new System.EventHandler(this.cbFields_SelectedIndexChanged);
            // 
            // lblFields
            // 
            this.lblFields.AutoSize = true;
            this.lblFields.Location = new System.Drawing.Point(0, 18);
            this.lblFields.Name = "lblFields";
            this.lblFields.Size = new System.Drawing.Size(29, 13);
            this.lblFields.TabIndex = 1;
            this.lblFields.Text = "Fields";
            // 
            // lblFieldDescription
            // 
            this.lblFieldDescription.AutoSize = true;
            this.lblFieldDescription.Location = new System.Drawing.Point(0, 58);
            this.lblFieldDescription.Name = "lblFieldDescription";
            this.lblFieldDescription.Size = new System.Drawing.Size(34, 13);
            this.lblFieldDescription.TabIndex = 2;
            this.lblFieldDescription.Text = "Value";
            // 
            // tbFieldValue
            // 
            this.tbFieldValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFieldValue.Location = new System.Drawing.Point(3, 74);
            this.tbFieldValue.Multiline = true;
            this.tbFieldValue.Name = "tbFieldValue";
            this.tbFieldValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbFieldValue.Size = new System.Drawing.Size(440, 79);
            this.tbFieldValue.TabIndex = 3;
            this.tbFieldValue.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tbFieldValue_MouseClick);
            this.tbFieldValue.Enter += new System.EventHandler(this.tbFieldValue_Enter);
            // 
            // bApply
            // 
            this.bApply.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bApply.Location = new System.Drawing.Point(175, 526);
            this.bApply.Name = "bApply";
            this.bApply.Size = new System.Drawing.Size(75, 23);
            this.bApply.TabIndex = 11;
            this.bApply.Text = "Apply";
            this.bApply.UseVisualStyleBackColor = true;
            this.bApply.Click += new System.EventHandler(this.bApply_Click);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(267, 526);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 12;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // cbReadHiddenFields
            // 
            this.cbReadHiddenFields.AutoSize = true;
            this.cbReadHiddenFields.Checked = true;
            this.cbReadHiddenFields.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbReadHiddenFields.Location = new System.Drawing.Point(3, 159);
            this.cbReadHiddenFields.Name = "cbReadHiddenFields";
            this.cbReadHiddenFields.Size = new System.Drawing.Size(149, 17);
            this.cbReadHiddenFields.TabIndex = 5;
            this.cbReadHiddenFields.Text = "Display Read Only Fields";
            this.cbReadHiddenFields.UseVisualStyleBackColor = true;
            this.cbReadHiddenFields.CheckedChanged += new System.EventHandler(this.cbReadHiddenFields_CheckedChanged);
            // 
            // rbSystemUpdate
            // 
            this.rbSystemUpdate.AutoSize = true;
            this.rbSystemUpdate.Checked = true;
            this.rbSystemUpdate.Location = new System.Drawing.Point(0, 3);
            this.rbSystemUpdate.Name = "rbSystemUpdate";
            this.rbSystemUpdate.Size = new System.Drawing.Size(216, 17);
            this.rbSystemUpdate.TabIndex = 7;
            this.rbSystemUpdate.TabStop = true;
            this.rbSystemUpdate.Text = "Update record(s) (prevent version creation)";
            this.rbSystemUpdate.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel1.Controls.Add(this.rbUpdateOverwriteVersion);
            this.panel1.Controls.Add(this.rbUpdate);
            this.panel1.Controls.Add(this.rbSystemUpdateTrue);
            this.panel1.Controls.Add(this.rbSystemUpdate);
            this.panel1.Location = new System.Drawing.Point(3, 463);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(459, 51);
            this.panel1.TabIndex = 30;
            // 
            // rbUpdateOverwriteVersion
            // 
            this.rbUpdateOverwriteVersion.AutoSize = true;
            this.rbUpdateOverwriteVersion.Location = new System.Drawing.Point(254, 26);
            this.rbUpdateOverwriteVersion.Name = "rbUpdateOverwriteVersion";
            this.rbUpdateOverwriteVersion.Size = new System.Drawing.Size(146, 17);
            this.rbUpdateOverwriteVersion.TabIndex = 10;
            this.rbUpdateOverwriteVersion.Text = "Update with overwrite version";
            this.rbUpdateOverwriteVersion.UseVisualStyleBackColor = true;
            // 
            // rbUpdate
            // 
            this.rbUpdate.AutoSize = true;
            this.rbUpdate.Location = new System.Drawing.Point(254, 3);
            this.rbUpdate.Name = "rbUpdate";
            this.rbUpdate.Size = new System.Drawing.Size(60, 17);
            this.rbUpdate.TabIndex = 9;
            this.rbUpdate.Text = "Update";
            this.rbUpdate.UseVisualStyleBackColor = true;
            // 
            // rbSystemUpdateTrue
            // 
            this.rbSystemUpdateTrue.AutoSize = true;
            this.rbSystemUpdateTrue.Location = new System.Drawing.Point(0, 26);
            this.rbSystemUpdateTrue.Name = "rbSystemUpdateTrue";
            this.rbSystemUpdateTrue.Size = new System.Drawing.Size(213, 17);
            this.rbSystemUpdateTrue.TabIndex = 8;
            this.rbSystemUpdateTrue.Text = "Update but keep system information equal";
            this.rbSystemUpdateTrue.UseVisualStyleBackColor = true;
            // 
            // bLoad
            // 
            this.bLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bLoad.Location = new System.Drawing.Point(449, 130);
            this.bLoad.Name = "bLoad";
            this.bLoad.Size = new System.Drawing.Size(75, 23);
            this.bLoad.TabIndex = 4;
            this.bLoad.Text = "Load";
            this.bLoad.UseVisualStyleBackColor = true;
            this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(3, 275);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(521, 173);
            this.dataGridView1.TabIndex = 6;
            // 
            // cbAutoPaging
            // 
            this.cbAutoPaging.AutoSize = true;
            this.cbAutoPaging.Enabled = false;
            this.cbAutoPaging.Location = new System.Drawing.Point(3, 183);
            this.cbAutoPaging.Name = "cbAutoPaging";
            this.cbAutoPaging.Size = new System.Drawing.Size(103, 17);
            this.cbAutoPaging.TabIndex = 31;
            this.cbAutoPaging.Text = "Batch Pagination";
            this.cbAutoPaging.UseVisualStyleBackColor = true;
            this.cbAutoPaging.CheckedChanged += new System.EventHandler(this.cbAutoPaging_CheckedChanged);
            // 
            // tbRecordsPerBatch
            // 
            this.tbRecordsPerBatch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRecordsPerBatch.Enabled = false;
            this.tbRecordsPerBatch.Location = new System.Drawing.Point(257, 178);
            this.tbRecordsPerBatch.Name = "tbRecordsPerBatch";
            this.tbRecordsPerBatch.Size = new System.Drawing.Size(267, 20);
            this.tbRecordsPerBatch.TabIndex = 32;
            this.tbRecordsPerBatch.Text = "500";
            // 
            // lblRecordsPerBatch
            // 
            this.lblRecordsPerBatch.AutoSize = true;
            this.lblRecordsPerBatch.Location = new System.Drawing.Point(191, 181);
            this.lblRecordsPerBatch.Name = "lblRecordsPerBatch";
            this.lblRecordsPerBatch.Size = new System.Drawing.Size(58, 13);
            this.lblRecordsPerBatch.TabIndex = 33;
            this.lblRecordsPerBatch.Text = "Limit Rows";
            // 
            // cbAutomaticBatches
            // 
            this.cbAutomaticBatches.AutoSize = true;
            this.cbAutomaticBatches.Enabled = false;
            this.cbAutomaticBatches.Location = new System.Drawing.Point(3, 206);
            this.cbAutomaticBatches.Name = "cbAutomaticBatches";
            this.cbAutomaticBatches.Size = new System.Drawing.Size(106, 17);
            this.cbAutomaticBatches.TabIndex = 34;
            this.cbAutomaticBatches.Text = "Pagination Mode";
            this.cbAutomaticBatches.UseVisualStyleBackColor = true;
            this.cbAutomaticBatches.CheckedChanged += new System.EventHandler(this.cbAutomaticBatches_CheckedChanged);
            // 
            // cbModeration
            // 
            this.cbModeration.AutoSize = true;
            this.cbModeration.Checked = true;
            this.cbModeration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbModeration.Location = new System.Drawing.Point(3, 229);
            this.cbModeration.Name = "cbModeration";
            this.cbModeration.Size = new System.Drawing.Size(89, 17);
            this.cbModeration.TabIndex = 35;
            this.cbModeration.Text = "Approve Items";
            this.cbModeration.UseVisualStyleBackColor = true;
            this.cbModeration.CheckedChanged += new System.EventHandler(this.cbModeration_CheckedChanged);
            // 
            // tbModerationComment
            // 
            this.tbModerationComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbModerationComment.Location = new System.Drawing.Point(257, 226);
            this.tbModerationComment.Name = "tbModerationComment";
            this.tbModerationComment.Size = new System.Drawing.Size(268, 20);
            this.tbModerationComment.TabIndex = 36;
            // 
            // lblModerationComment
            // 
            this.lblModerationComment.AutoSize = true;
            this.lblModerationComment.Location = new System.Drawing.Point(155, 230);
            this.lblModerationComment.Name = "lblModerationComment";
            this.lblModerationComment.Size = new System.Drawing.Size(101, 13);
            this.lblModerationComment.TabIndex = 37;
            this.lblModerationComment.Text = "Moderation Status";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblUpdatingRecords);
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Location = new System.Drawing.Point(33, 159);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(400, 84);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            this.groupBox1.Visible = false;
            // 
            // lblUpdatingRecords
            // 
            this.lblUpdatingRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUpdatingRecords.Location = new System.Drawing.Point(6, 16);
            this.lblUpdatingRecords.Name = "lblUpdatingRecords";
            this.lblUpdatingRecords.Size = new System.Drawing.Size(388, 20);
            this.lblUpdatingRecords.TabIndex = 1;
            this.lblUpdatingRecords.Text = "0";
            this.lblUpdatingRecords.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(6, 38);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(388, 20);
            this.progressBar1.TabIndex = 0;
            // 
            // cbCheckIn
            // 
            this.cbCheckIn.AutoSize = true;
            this.cbCheckIn.Location = new System.Drawing.Point(3, 249);
            this.cbCheckIn.Name = "cbCheckIn";
            this.cbCheckIn.Size = new System.Drawing.Size(94, 17);
            this.cbCheckIn.TabIndex = 41;
            this.cbCheckIn.Text = "Check In File";
            this.cbCheckIn.UseVisualStyleBackColor = true;
            this.cbCheckIn.CheckedChanged += new System.EventHandler(this.cbCheckIn_CheckedChanged);
            // 
            // lblCheckIn
            // 
            this.lblCheckIn.AutoSize = true;
            this.lblCheckIn.Location = new System.Drawing.Point(155, 253);
            this.lblCheckIn.Name = "lblCheckIn";
            this.lblCheckIn.Size = new System.Drawing.Size(98, 13);
            this.lblCheckIn.TabIndex = 43;
            this.lblCheckIn.Text = "Check in comments";
            // 
            // tbCheckInComment
            // 
            this.tbCheckInComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCheckInComment.Enabled = false;
            this.tbCheckInComment.Location = new System.Drawing.Point(257, 249);
            this.tbCheckInComment.Name = "tbCheckInComment";
            this.tbCheckInComment.Size = new System.Drawing.Size(268, 20);
            this.tbCheckInComment.TabIndex = 42;
            // 
            // cbCheckInType
            // 
            this.cbCheckInType.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbCheckInType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCheckInType.Enabled = false;
            this.cbCheckInType.FormattingEnabled = true;
            this.cbCheckInType.Items.AddRange(new object[] {
            "Major",
            "Minor"});
            this.cbCheckInType.Location = new System.Drawing.Point(92, 248);
            this.cbCheckInType.Name = "cbCheckInType";
            this.cbCheckInType.Size = new System.Drawing.Size(60, 21);
            this.cbCheckInType.TabIndex = 44;
            // 
            // DialogEditItemForm
            // 
            this.AcceptButton = this.bApply;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(526, 559);
            this.Controls.Add(this.cbCheckInType);
            this.Controls.Add(this.cbAutoPaging);
            this.Controls.Add(this.lblCheckIn);
            this.Controls.Add(this.tbCheckInComment);
            this.Controls.Add(this.cbCheckIn);
            this.Controls.Add(this.lblModerationComment);
            this.Controls.Add(this.tbModerationComment);
            this.Controls.Add(this.cbModeration);
            this.Controls.Add(this.cbAutomaticBatches);
            this.Controls.Add(this.lblRecordsPerBatch);
            this.Controls.Add(this.tbRecordsPerBatch);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.bLoad);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cbReadHiddenFields);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bApply);
            this.Controls.Add(this.tbFieldValue);
            this.Controls.Add(this.lblFieldDescription);
            this.Controls.Add(this.lblFields);
            this.Controls.Add(this.cbFields);
            this.Controls.Add(this.groupBox1);
            this.Name = "DialogEditItemForm";
            this.Text = "List Item Bulk Editor";
            this.Load += new System.EventHandler(this.DialogEditItemForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cbFields;
        private System.Windows.Forms.Label lblFields;
        private System.Windows.Forms.Label lblFieldDescription;
        private System.Windows.Forms.TextBox tbFieldValue;
        private System.Windows.Forms.Button bApply;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.CheckBox cbReadHiddenFields;
        private System.Windows.Forms.RadioButton rbSystemUpdate;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton rbUpdateOverwriteVersion;
        private System.Windows.Forms.RadioButton rbUpdate;
        private System.Windows.Forms.RadioButton rbSystemUpdateTrue;
        private System.Windows.Forms.Button bLoad;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox cbAutoPaging;
        private System.Windows.Forms.TextBox tbRecordsPerBatch;
        private System.Windows.Forms.Label lblRecordsPerBatch;
        private System.Windows.Forms.CheckBox cbAutomaticBatches;
        private System.Windows.Forms.CheckBox cbModeration;
        private System.Windows.Forms.TextBox tbModerationComment;
        private System.Windows.Forms.Label lblModerationComment;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblUpdatingRecords;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.CheckBox cbCheckIn;
        private System.Windows.Forms.Label lblCheckIn;
        private System.Windows.Forms.TextBox tbCheckInComment;
        private System.Windows.Forms.ComboBox cbCheckInType;
    }
}
