/*
 * Lists the users of a SharePoint web whose name or login name contains the typed text, in a
 * read-only grid. The Search button, or Enter through AcceptButton, passes the text box to Search,
 * which rebuilds the grid's table and the window title on every call.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.SharePoint;

namespace MOSSControls
{
    /// <summary>
    /// Form that searches the users of a web by name or login name and shows the hits in a grid.
    /// </summary>
    public class DialogSearchUserForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public DialogSearchUserForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The web whose users (AllUsers) are searched.
        /// </summary>
        public SPWeb Web { get; set; }

        /// <summary>
        /// Shows the users of Web whose Name or LoginName contains text, ignoring case, and puts
        /// the count in the title. Empty text lists every user.
        /// </summary>
        public void Search(string text)
        {
            // A new table per search drops the earlier hits; with Web unset it stays empty and the
            // title reads "0 Items".
            DataTable table = new DataTable("Users");
            table.Columns.Add("Name");
            table.Columns.Add("LoginName");
            table.Columns.Add("Email");
            if (this.Web != null)
            {
                foreach (SPUser user in this.Web.AllUsers)
                {
                    // Email is only shown, never searched.
                    if (Contains(user.Name, text) || Contains(user.LoginName, text))
                    {
                        table.Rows.Add(user.Name, user.LoginName, user.Email);
                    }
                }
            }

            this.dataGridView.DataSource = table;
            this.Text = string.Format("{0} Items", table.Rows.Count);
        }

        private static bool Contains(string value, string text)
        {
            // A null value never matches. Null text counts as empty, and IndexOf with an empty
            // string returns 0, so every user with a name matches. Example: "ADM" matches "Site
            // Admin" at index 5.
            return value != null && value.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            this.Search(this.searchTextBox.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private System.Windows.Forms.Panel searchPanel;
        private System.Windows.Forms.TextBox searchTextBox;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.DataGridView dataGridView;

        private void InitializeComponent()
        {
            this.searchPanel = new System.Windows.Forms.Panel();
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.searchPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // searchPanel
            // 
            this.searchPanel.Controls.Add(this.searchTextBox);
            this.searchPanel.Controls.Add(this.searchButton);
            this.searchPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchPanel.Location = new System.Drawing.Point(0, 0);
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.Size = new System.Drawing.Size(439, 36);
            this.searchPanel.TabIndex = 0;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchTextBox.Location = new System.Drawing.Point(8, 8);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(342, 20);
            this.searchTextBox.TabIndex = 0;
            // 
            // searchButton
            // 
            this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchButton.Location = new System.Drawing.Point(356, 6);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.TabIndex = 1;
            this.searchButton.Text = "Search";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 36);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Size = new System.Drawing.Size(439, 333);
            this.dataGridView.TabIndex = 1;
            // 
            // DialogSearchUserForm
            // 
            this.AcceptButton = this.searchButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 369);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.searchPanel);
            this.Name = "DialogSearchUserForm";
            this.Text = "Search user";
            this.searchPanel.ResumeLayout(false);
            this.searchPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
