/*
 * A modal list picker. Setting Web fills the list box with the web's SPList objects, and setting
 * FieldName writes the prompt. OK copies the chosen list's title and ID into SelectedList and
 * SelectedListId, which the caller reads after ShowDialog returns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.SharePoint;

namespace MOSSControls
{
    /// <summary>
    /// Dialog that picks the list a lookup column points to from the lists of a web.
    /// </summary>
    public class DialogSelectLookupListForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private SPWeb web;
        private string fieldName;

        public DialogSelectLookupListForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The web whose lists are offered.
        /// </summary>
        public SPWeb Web
        {
            get { return this.web; }
            set
            {
                // Each assignment refills the box from scratch, so setting the same web twice
                // never duplicates entries; null leaves the box empty.
                this.web = value;
                this.listBox.Items.Clear();
                if (value != null)
                {
                    foreach (SPList list in value.Lists)
                    {
                        // The SPList objects themselves are the items, and DisplayMember "Title"
                        // makes the box show their titles.
                        this.listBox.Items.Add(list);
                    }
                }
            }
        }

        /// <summary>
        /// The column name shown in the prompt.
        /// </summary>
        public string FieldName
        {
            get { return this.fieldName; }
            set
            {
                this.fieldName = value;
                // string.Format writes a null FieldName as empty, leaving nothing after "column".
                this.promptLabel.Text = string.Format("Select the lookup list for column {0}", value);
            }
        }

        /// <summary>
        /// Title of the list chosen with OK; null before that.
        /// </summary>
        public string SelectedList { get; private set; }

        /// <summary>
        /// ID of the list chosen with OK; Guid.Empty before that.
        /// </summary>
        public Guid SelectedListId { get; private set; }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With nothing selected the properties keep their old values, yet okButton's
            // DialogResult still closes the form with OK, so the caller must check SelectedList
            // for null.
            SPList list = this.listBox.SelectedItem as SPList;
            if (list != null)
            {
                this.SelectedList = list.Title;
                this.SelectedListId = list.ID;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private System.Windows.Forms.Label promptLabel;
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        private void InitializeComponent()
        {
            this.promptLabel = new System.Windows.Forms.Label();
            this.listBox = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // promptLabel
            // 
            this.promptLabel.Location = new System.Drawing.Point(12, 9);
            this.promptLabel.Name = "promptLabel";
            this.promptLabel.Size = new System.Drawing.Size(360, 30);
            this.promptLabel.TabIndex = 0;
            this.promptLabel.Text = "Select the lookup list";
            // 
            // listBox
            // 
            this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox.DisplayMember = "Title";
            this.listBox.Location = new System.Drawing.Point(12, 42);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(360, 238);
            this.listBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(216, 291);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 291);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // DialogSelectLookupListForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 326);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "DialogSelectLookupListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select lookup list";
            this.ResumeLayout(false);

        }
    }
}
