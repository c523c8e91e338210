/*
 * Parses the log files named in FileNames with ULSParser and shows the resulting Entries table in
 * a read-only grid through a DataView, with the selected row's message in a detail box below. The
 * top panel's list boxes, combo boxes and text boxes are turned into a RowFilter expression on
 * that view by FilterDataView. Load calls LoadAndBind, which binds the grid and fills the filter
 * controls from the parsed ULSData lists. Find saves the filter controls, reparses and rebinds,
 * restores the controls and then filters again. Next and Previous scan the grid's Message cells
 * for the correlation box's text, starting from the grid's current row. uLSDataView is the state
 * these share, and FilterDataView does nothing until LoadAndBind has created it.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace MOSSControls
{
    /// <summary>
    /// The dialog is driven by FileNames, which must be set before the form loads for anything to
    /// be shown.
    /// </summary>
    public class DialogULSViewerForm : Form
    {
        #region Constructors

        public DialogULSViewerForm()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.topPanel = new System.Windows.Forms.Panel();
            this.processesListBox = new System.Windows.Forms.ListBox();
            this.levelsListBox = new System.Windows.Forms.ListBox();
            this.findPreviousButton = new System.Windows.Forms.Button();
            this.findNextButton = new System.Windows.Forms.Button();
            this.eventIdLabel = new System.Windows.Forms.Label();
            this.eventIdComboBox = new System.Windows.Forms.ComboBox();
            this.findClearButton = new System.Windows.Forms.Button();
            this.threadIdTextBox = new System.Windows.Forms.TextBox();
            this.threadIdLabel = new System.Windows.Forms.Label();
            this.findButton = new System.Windows.Forms.Button();
            this.correlationTextBox = new System.Windows.Forms.TextBox();
            this.correlationLabel = new System.Windows.Forms.Label();
            this.levelLabel = new System.Windows.Forms.Label();
            this.levelComboBox = new System.Windows.Forms.ComboBox();
            this.categoryLabel = new System.Windows.Forms.Label();
            this.categoryComboBox = new System.Windows.Forms.ComboBox();
            this.areaLabel = new System.Windows.Forms.Label();
            this.areaComboBox = new System.Windows.Forms.ComboBox();
            this.processesLabel = new System.Windows.Forms.Label();
            this.processesComboBox = new System.Windows.Forms.ComboBox();
            this.exitButton = new System.Windows.Forms.Button();
            this.uLSDataGridView = new System.Windows.Forms.DataGridView();
            this.messageDetailTextBox = new System.Windows.Forms.TextBox();
            this.processLevelSplitContainer = new System.Windows.Forms.SplitContainer();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uLSDataGridView)).BeginInit();
            this.processLevelSplitContainer.Panel1.SuspendLayout();
            this.processLevelSplitContainer.Panel2.SuspendLayout();
            this.processLevelSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.processesListBox);
            this.topPanel.Controls.Add(this.levelsListBox);
            this.topPanel.Controls.Add(this.findPreviousButton);
            this.topPanel.Controls.Add(this.findNextButton);
            this.topPanel.Controls.Add(this.eventIdLabel);
            this.topPanel.Controls.Add(this.eventIdComboBox);
            this.topPanel.Controls.Add(this.findClearButton);
            this.topPanel.Controls.Add(this.threadIdTextBox);
            this.topPanel.Controls.Add(this.threadIdLabel);
            this.topPanel.Controls.Add(this.findButton);
            this.topPanel.Controls.Add(this.correlationTextBox);
            this.topPanel.Controls.Add(this.correlationLabel);
            this.topPanel.Controls.Add(this.levelLabel);
            this.topPanel.Controls.Add(this.levelComboBox);
            this.topPanel.Controls.Add(this.categoryLabel);
            this.topPanel.Controls.Add(this.categoryComboBox);
            this.topPanel.Controls.Add(this.areaLabel);
            this.topPanel.Controls.Add(this.areaComboBox);
            this.topPanel.Controls.Add(this.processesLabel);
            this.topPanel.Controls.Add(this.processesComboBox);
            this.topPanel.Controls.Add(this.exitButton);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(792, 129);
            this.topPanel.TabIndex = 0;
            // 
            // processesListBox
            // 
            this.processesListBox.FormattingEnabled = true;
            this.processesListBox.Location = new System.Drawing.Point(3, 25);
            this.processesListBox.Name = "processesListBox";
            this.processesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.processesListBox.Size = new System.Drawing.Size(239, 95);
            this.processesListBox.TabIndex = 20;
            // 
            // levelsListBox
            // 
            this.levelsListBox.FormattingEnabled = true;
            this.levelsListBox.Location = new System.Drawing.Point(668, 25);
            this.levelsListBox.Name = "levelsListBox";
            this.levelsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.levelsListBox.Size = new System.Drawing.Size(119, 95);
            this.levelsListBox.TabIndex = 19;
            // 
            // findPreviousButton
            // 
            this.findPreviousButton.Location = new System.Drawing.Point(425, 100);
            this.findPreviousButton.Name = "findPreviousButton";
            this.findPreviousButton.Size = new System.Drawing.Size(53, 23);
            this.findPreviousButton.TabIndex = 18;
            this.findPreviousButton.Text = "Previous";
            this.findPreviousButton.UseVisualStyleBackColor = true;
            this.findPreviousButton.Click += new System.EventHandler(this.findPreviousButton_Click);
            // 
            // findNextButton
            // 
            this.findNextButton.Location = new System.Drawing.Point(485, 100);
            this.findNextButton.Name = "findNextButton";
            this.findNextButton.Size = new System.Drawing.Size(53, 23);
            this.findNextButton.TabIndex = 17;
            this.findNextButton.Text = "&Next";
            this.findNextButton.UseVisualStyleBackColor = true;
            this.findNextButton.Click += new System.EventHandler(this.findNextButton_Click);
            // 
            // eventIdLabel
            // 
            this.eventIdLabel.AutoSize = true;
            this.eventIdLabel.Location = new System.Drawing.Point(248, 9);
            this.eventIdLabel.Name = "eventIdLabel";
            this.eventIdLabel.Size = new System.Drawing.Size(47, 13);
            this.eventIdLabel.TabIndex = 15;
            this.eventIdLabel.Text = "EventId";
            // 
            // eventIdComboBox
            // 
            this.eventIdComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventIdComboBox.FormattingEnabled = true;
            this.eventIdComboBox.Location = new System.Drawing.Point(248, 25);
            this.eventIdComboBox.Name = "eventIdComboBox";
            this.eventIdComboBox.Size = new System.Drawing.Size(62, 21);
            this.eventIdComboBox.TabIndex = 8;
            // 
            // findClearButton
            // 
            this.findClearButton.Location = new System.Drawing.Point(611, 100);
            this.findClearButton.Name = "findClearButton";
            this.findClearButton.Size = new System.Drawing.Size(53, 23);
            this.findClearButton.TabIndex = 15;
            this.findClearButton.Text = "Clea&r";
            this.findClearButton.UseVisualStyleBackColor = true;
            this.findClearButton.Click += new System.EventHandler(this.findClearButton_Click);
            // 
            // threadIdTextBox
            // 
            this.threadIdTextBox.Location = new System.Drawing.Point(488, 72);
            this.threadIdTextBox.Name = "threadIdTextBox";
            this.threadIdTextBox.Size = new System.Drawing.Size(176, 20);
            this.threadIdTextBox.TabIndex = 12;
            // 
            // threadIdLabel
            // 
            this.threadIdLabel.AutoSize = true;
            this.threadIdLabel.Location = new System.Drawing.Point(485, 56);
            this.threadIdLabel.Name = "threadIdLabel";
            this.threadIdLabel.Size = new System.Drawing.Size(69, 13);
            this.threadIdLabel.TabIndex = 11;
            this.threadIdLabel.Text = "ThreadId";
            // 
            // findButton
            // 
            this.findButton.Location = new System.Drawing.Point(545, 100);
            this.findButton.Name = "findButton";
            this.findButton.Size = new System.Drawing.Size(59, 23);
            this.findButton.TabIndex = 14;
            this.findButton.Text = "&Find...";
            this.findButton.UseVisualStyleBackColor = true;
            this.findButton.Click += new System.EventHandler(this.findButton_Click);
            // 
            // correlationTextBox
            // 
            this.correlationTextBox.Location = new System.Drawing.Point(248, 72);
            this.correlationTextBox.Name = "correlationTextBox";
            this.correlationTextBox.Size = new System.Drawing.Size(235, 20);
            this.correlationTextBox.TabIndex = 9;
            // 
            // correlationLabel
            // 
            this.correlationLabel.AutoSize = true;
            this.correlationLabel.Location = new System.Drawing.Point(248, 56);
            this.correlationLabel.Name = "correlationLabel";
            this.correlationLabel.Size = new System.Drawing.Size(75, 13);
            this.correlationLabel.TabIndex = 8;
            this.correlationLabel.Text = "Correlation";
            // 
            // levelLabel
            // 
            this.levelLabel.AutoSize = true;
            this.levelLabel.Location = new System.Drawing.Point(668, 9);
            this.levelLabel.Name = "levelLabel";
            this.levelLabel.Size = new System.Drawing.Size(33, 13);
            this.levelLabel.TabIndex = 7;
            this.levelLabel.Text = "Level";
            // 
            // levelComboBox
            // 
            this.levelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.levelComboBox.FormattingEnabled = true;
            this.levelComboBox.Location = new System.Drawing.Point(668, 25);
            this.levelComboBox.Name = "levelComboBox";
            this.levelComboBox.Size = new System.Drawing.Size(121, 21);
            this.levelComboBox.TabIndex = 6;
            this.levelComboBox.SelectedIndexChanged += new System.EventHandler(this.levelComboBox_SelectedIndexChanged);
            // 
            // categoryLabel
            // 
            this.categoryLabel.AutoSize = true;
            this.categoryLabel.Location = new System.Drawing.Point(485, 9);
            this.categoryLabel.Name = "categoryLabel";
            this.categoryLabel.Size = new System.Drawing.Size(49, 13);
            this.categoryLabel.TabIndex = 5;
            this.categoryLabel.Text = "Category";
            // 
            // categoryComboBox
            // 
            this.categoryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.categoryComboBox.FormattingEnabled = true;
            this.categoryComboBox.Location = new System.Drawing.Point(488, 25);
            this.categoryComboBox.Name = "categoryComboBox";
            this.categoryComboBox.Size = new System.Drawing.Size(176, 21);
            this.categoryComboBox.TabIndex = 4;
            // 
            // areaLabel
            // 
            this.areaLabel.AutoSize = true;
            this.areaLabel.Location = new System.Drawing.Point(315, 9);
            this.areaLabel.Name = "areaLabel";
            this.areaLabel.Size = new System.Drawing.Size(29, 13);
            this.areaLabel.TabIndex = 3;
            this.areaLabel.Text = "Area";
            // 
            // areaComboBox
            // 
            this.areaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.areaComboBox.FormattingEnabled = true;
            this.areaComboBox.Location = new System.Drawing.Point(315, 25);
            this.areaComboBox.Name = "areaComboBox";
            this.areaComboBox.Size = new System.Drawing.Size(168, 21);
            this.areaComboBox.TabIndex = 2;
            // 
            // processesLabel
            // 
            this.processesLabel.AutoSize = true;
            this.processesLabel.Location = new System.Drawing.Point(3, 9);
            this.processesLabel.Name = "processesLabel";
            this.processesLabel.Size = new System.Drawing.Size(45, 13);
            this.processesLabel.TabIndex = 1;
            this.processesLabel.Text = "Processes";
            // 
            // processesComboBox
            // 
            this.processesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.processesComboBox.FormattingEnabled = true;
            this.processesComboBox.Location = new System.Drawing.Point(3, 25);
            this.processesComboBox.Name = "processesComboBox";
            this.processesComboBox.Size = new System.Drawing.Size(166, 21);
            this.processesComboBox.TabIndex = 0;
            // 
            // exitButton
            // 
            this.exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.exitButton.Location = new System.Drawing.Point(491, 100);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(45, 23);
            this.exitButton.TabIndex = 16;
            this.exitButton.Text = "&Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // uLSDataGridView
            // 
            this.uLSDataGridView.AllowUserToAddRows = false;
            this.uLSDataGridView.AllowUserToDeleteRows = false;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.uLSDataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.uLSDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.uLSDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uLSDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uLSDataGridView.Location = new System.Drawing.Point(0, 0);
            this.uLSDataGridView.Name = "dataGridView";
            this.uLSDataGridView.ReadOnly = true;
            this.uLSDataGridView.Size = new System.Drawing.Size(792, 325);
            this.uLSDataGridView.TabIndex = 20;
            this.uLSDataGridView.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.uLSDataGridView_RowEnter);
            // 
            // messageDetailTextBox
            // 
            this.messageDetailTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageDetailTextBox.Location = new System.Drawing.Point(0, 0);
            this.messageDetailTextBox.Multiline = true;
            this.messageDetailTextBox.Name = "messageDetailTextBox";
            this.messageDetailTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.messageDetailTextBox.Size = new System.Drawing.Size(792, 115);
            this.messageDetailTextBox.TabIndex = 21;
            // 
            // processLevelSplitContainer
            // 
            this.processLevelSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.processLevelSplitContainer.Location = new System.Drawing.Point(0, 129);
            this.processLevelSplitContainer.Name = "processLevelSplitContainer";
            this.processLevelSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // processLevelSplitContainer.Panel1
            // 
            this.processLevelSplitContainer.Panel1.Controls.Add(this.uLSDataGridView);
            // 
            // processLevelSplitContainer.Panel2
            // 
            this.processLevelSplitContainer.Panel2.Controls.Add(this.messageDetailTextBox);
            this.processLevelSplitContainer.Size = new System.Drawing.Size(792, 444);
            this.processLevelSplitContainer.SplitterDistance = 325;
            this.processLevelSplitContainer.TabIndex = 22;
            // 
            // DialogULSViewerForm
            // 
            this.AcceptButton = this.findButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.exitButton;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.processLevelSplitContainer);
            this.Controls.Add(this.topPanel);
            this.MinimumSize = new System.Drawing.Size(800, 446);
            this.Name = "DialogULSViewerForm";
            this.Text = "Universal Log System (ULS) Viewer";
            this.Activated += new System.EventHandler(this.DialogULSViewerForm_Activated);
            this.Load += new System.EventHandler(this.DialogULSViewerForm_Load);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uLSDataGridView)).EndInit();
            this.processLevelSplitContainer.Panel1.ResumeLayout(false);
            this.processLevelSplitContainer.Panel2.ResumeLayout(false);
            this.processLevelSplitContainer.Panel2.PerformLayout();
            this.processLevelSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Private Fields

        private Panel topPanel;
        private DataGridView uLSDataGridView;
        private Label processesLabel;
        private ComboBox areaComboBox;
        private Label areaLabel;
        private ComboBox processesComboBox;
        private Label levelLabel;
        private ComboBox categoryComboBox;
        private ComboBox levelComboBox;
        private Label categoryLabel;
        private Label correlationLabel;
        private Button exitButton;
        private Button findButton;
        private TextBox messageDetailTextBox;
        private TextBox correlationTextBox;
        private Label eventIdLabel;
        private ComboBox eventIdComboBox;
        private Button findClearButton;
        private TextBox threadIdTextBox;
        private Label threadIdLabel;
        private Button findPreviousButton;
        private Button findNextButton;
        /// <summary>
        /// Read by LoadAndBind on load and on each Find; only the last name appears in the window
        /// title.
        /// </summary>
        private string[] filenames;
        /// <summary>
        /// Result of the latest parse. Its Processes and Levels lists are each bound to both a
        /// combo box and a multi-select list box.
        /// </summary>
        private ULSParser.ULSData uLSData = null;
        /// <summary>
        /// Stays null until a parse returns at least one row. A later parse with no rows leaves the
        /// previous view in place.
        /// </summary>
        private System.Data.DataView uLSDataView = null;
        private ListBox processesListBox;
        private ListBox levelsListBox;
        /// <summary>
        /// Lets the Activated handler focus the grid only on the first activation, so focus set
        /// later by the user is kept.
        /// </summary>
        private bool firstActivated = false;
        private SplitContainer processLevelSplitContainer;

        #endregion

        #region Public Property

        public string[] FileNames
        {
            get { return this.filenames; }
            set { this.filenames = value; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Parses and binds as soon as the form loads; with no file names the grid stays empty.
        /// </summary>
        private void DialogULSViewerForm_Load(object sender, EventArgs e)
        {
            this.LoadAndBind();
        }

        /// <summary>
        /// Setting CurrentCell from Next, Previous or LoadAndBind moves the current row as well, so
        /// those paths update the detail box through this handler too.
        /// </summary>
        private void uLSDataGridView_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // A row with a null Message leaves the previous row's text in the detail box.
            if (uLSDataGridView.Rows[e.RowIndex].Cells["Message"].Value != null)
                this.messageDetailTextBox.Text = uLSDataGridView.Rows[e.RowIndex].Cells["Message"].Value.ToString();
        }

        /// <summary>
        /// Builds a DataView RowFilter that joins each non-empty criterion with AND; the
        /// multi-select lists become parenthesised OR groups. For example, selecting process
        /// "app.exe (ID: 12)" and level "High" gives "((Process LIKE '*app.exe*')) AND ((Level =
        /// 'High'))". With nothing set, the filter is an empty string, which shows every row.
        /// </summary>
        private void FilterDataView(object sender, EventArgs e)
        {
            // Declared outside the try block so the catch can show the expression that failed.
            StringBuilder filter = new StringBuilder();

            // No file loaded or no rows read: there is no view to filter.
            if (this.uLSDataView == null)
                return;

            try
            {
                // Set once any clause has been written, so " AND " goes only between clauses and
                // never before the first one.
                bool filterStatementSpecified = false;

                // processes
                if (processesListBox.SelectedItems.Count > 0)
                {
                    StringBuilder processFilter = new StringBuilder();

                    // Same role as filterStatementSpecified, but for the " OR " between the
                    // selected processes.
                    bool filterProcessSpectified = false;

                    foreach (var process in processesListBox.SelectedItems)
                    {
                        string shortname = process.ToString();

                        // The " (ID: n" the parser appends is cut off, and '[' is escaped for LIKE.
                        int idStart = shortname.IndexOf(" (ID:");

                        if (idStart > -1)
                        {
                            shortname = shortname.Substring(0, idStart);
                        }

                        // The '*' wildcards on both sides match any Process value that contains
                        // the short name anywhere.
                        processFilter.AppendFormat("{0}(Process LIKE '*{1}*')",
                            (filterProcessSpectified) ? " OR " : String.Empty,
                                shortname.Replace("[", "[[]"));

                        filterProcessSpectified = true;
                    }

                    filter.AppendFormat("{0}({1})",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            processFilter.ToString());

                    filterStatementSpecified = true;
                }

                // area
                if (!String.IsNullOrEmpty(this.areaComboBox.Text))
                {
                    // Area and Cat use exact equality with the combo box text, unlike the
                    // substring match on Process.
                    filter.AppendFormat("{0}(Area = '{1}')",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            this.areaComboBox.Text);

                    filterStatementSpecified = true;
                }

                if (!String.IsNullOrEmpty(this.categoryComboBox.Text))
                {
                    filter.AppendFormat("{0}(Cat = '{1}')",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            this.categoryComboBox.Text);

                    filterStatementSpecified = true;
                }

                // messageLevel
                if (this.levelsListBox.SelectedItems.Count > 0)
                {
                    StringBuilder messageLevelFilter = new StringBuilder();

                    bool filterMessageLevelSpecified = false;

                    foreach (var messageType in this.levelsListBox.SelectedItems)
                    {
                        // Each selected level adds an equality test; any of them matching keeps
                        // the row.
                        messageLevelFilter.AppendFormat("{0}(Level = '{1}')",
                            (filterMessageLevelSpecified) ? " OR " : String.Empty, messageType.ToString());

                        filterMessageLevelSpecified = true;
                    }

                    filter.AppendFormat("{0}({1})",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            messageLevelFilter.ToString());

                    filterStatementSpecified = true;
                }

                if (!String.IsNullOrEmpty(this.eventIdComboBox.Text))
                {
                    // EventId is compared as a quoted string, taken from the combo box text.
                    filter.AppendFormat("{0}(EventId = '{1}')",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            this.eventIdComboBox.Text);

                    filterStatementSpecified = true;
                }

                if (!String.IsNullOrEmpty(this.correlationTextBox.Text))
                {
                    // Braces are stripped, so "{abc}" and "abc" both compare Session with "abc".
                    filter.AppendFormat("{0}(Session = '{1}')",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            this.correlationTextBox.Text.Replace("{", String.Empty).Replace("}", String.Empty));

                    filterStatementSpecified = true;
                }

                if (!String.IsNullOrEmpty(this.threadIdTextBox.Text))
                {
                    // The thread id box is matched exactly against TID, with no trimming.
                    filter.AppendFormat("{0}(TID = '{1}')",
                        (filterStatementSpecified) ? " AND " : String.Empty,
                            this.threadIdTextBox.Text);

                    filterStatementSpecified = true;
                }

                // set filter
                this.uLSDataView.RowFilter = filter.ToString();

                // After filtering, scrolls to the last screenful when the rows don't all fit. For
                // example, 500 rows with 20 displayed puts row 480 at the top. Fewer rows than fit
                // would give a negative index, so no scroll happens then.
                if (uLSDataGridView.Rows.Count > uLSDataGridView.DisplayedRowCount(false))
                {
                    uLSDataGridView.FirstDisplayedScrollingRowIndex =
                        uLSDataGridView.Rows.Count - uLSDataGridView.DisplayedRowCount(false);
                }

                // Returns keyboard focus to the grid so arrow keys move through the filtered rows
                // at once.
                uLSDataGridView.Focus();
            }
            catch (Exception ex)
            {
                // A bad expression, for example one with a quote typed into a text box, ends up
                // here with its text shown.
                MessageBox.Show(String.Format("Invalid filter settings.\n'{0}'\n{1}", filter.ToString(), ex));
            }
        }

        /// <summary>
        /// Activated fires on every return to the form, which is why the flag limits the focus to
        /// the first time.
        /// </summary>
        private void DialogULSViewerForm_Activated(object sender, EventArgs e)
        {
            if (!firstActivated)
            {
                this.uLSDataGridView.Focus();

                firstActivated = true;
            }
        }

        /// <summary>
        /// Clears the filters, the process and level selections among them, and reapplies the
        /// filter.
        /// </summary>
        private void findClearButton_Click(object sender, EventArgs e)
        {
            // Under Mono a bound list box selects its first item again when a selection away from
            // it is cleared (the list's position moves there), so each is cleared twice.
            for (int i = 0; i < 2; i++)
            {
                this.processesListBox.ClearSelected();
                this.levelsListBox.ClearSelected();
            }
            // Each field left empty adds no clause in FilterDataView, so the call below drops
            // these criteria from the filter.
            this.areaComboBox.Text = string.Empty;
            this.categoryComboBox.Text = string.Empty;    
            this.eventIdComboBox.Text = string.Empty;
            this.correlationTextBox.Text = string.Empty;
            this.threadIdTextBox.Text = string.Empty;

            // reset
            this.FilterDataView(null, null);
        }

        /// <summary>
        /// The button is also the form's CancelButton, so Esc ends up here as well.
        /// </summary>
        private void exitButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// New search, preserving prior filter settings as applicable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void findButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabling the panel and pumping messages lets "Searching..." paint and blocks
                // further clicks before the reparse, which blocks the UI thread.
                this.topPanel.Enabled = false;
                this.messageDetailTextBox.Text = "Searching...";
                Application.DoEvents();

                // capture current filter settings
                object[] selectedLevels = new object[this.levelsListBox.SelectedIndices.Count];
                // Selections are saved as indices because LoadAndBind rebinds the list boxes and
                // clears them. They are restored by position, so they select whatever items sit at
                // those positions in the reloaded lists. An index beyond a shorter list throws,
                // and the catch below reports it.
                this.levelsListBox.SelectedIndices.CopyTo(selectedLevels, 0);

                object[] selectedProcesses = new object[this.processesListBox.SelectedIndices.Count];
                this.processesListBox.SelectedIndices.CopyTo(selectedProcesses, 0);

                string selectedThreadId = this.threadIdTextBox.Text;
                string selectedCorrelation = this.correlationTextBox.Text;
                string selectedEventId = this.eventIdComboBox.Text;
                string selectedArea = this.areaComboBox.Text;
                // Text values are restored after LoadAndBind, because rebinding the combo boxes
                // changes their Text.
                string selectedCategory = this.categoryComboBox.Text;

                // reload entries
                this.LoadAndBind();

                // restore current selected values
                foreach (var index in selectedLevels)
                    this.levelsListBox.SelectedIndices.Add((int)index);

                foreach (var index in selectedProcesses)
                    this.processesListBox.SelectedIndices.Add((int)index);

                this.threadIdTextBox.Text = selectedThreadId;
                this.correlationTextBox.Text = selectedCorrelation;
                this.eventIdComboBox.Text = selectedEventId;
                this.areaComboBox.Text = selectedArea;
                this.categoryComboBox.Text = selectedCategory;

                this.FilterDataView(null, null);
            }
            catch (Exception ex)
            {
                // Errors go to the detail box rather than a dialog. The finally block still
                // re-enables the panel.
                this.messageDetailTextBox.Text = "Error Searching!\n" + ex.ToString();
            }
            finally
            {
                this.topPanel.Enabled = true;                
            }
         
        }

        /// <summary>
        /// Does nothing when no file names are set. When the parse returns no rows, only uLSData is
        /// replaced, while the grid, the view and the filter controls keep their earlier bindings.
        /// </summary>
        private void LoadAndBind()
        {
            if (this.filenames != null && this.filenames.Length > 0)
            {
                this.uLSData = ULSParser.ParseFiles(this.filenames);

                if (this.uLSData.Entries != null && this.uLSData.Entries.Rows.Count > 0)
                {
                    // A new view starts with no RowFilter, so after a reload the filter has to be
                    // applied again, as findButton_Click does.
                    this.uLSDataView = new DataView(this.uLSData.Entries);

                    this.uLSDataGridView.DataSource = this.uLSDataView;

                    // Shows the Timestamp column in the culture's universal sortable date-time
                    // pattern.
                    this.uLSDataGridView.Columns["Timestamp"].DefaultCellStyle.Format =
                        CultureInfo.CurrentUICulture.DateTimeFormat.UniversalSortableDateTimePattern;

                    this.uLSDataGridView.AllowUserToResizeColumns = true;

                    // scroll to last record and select last row
                    this.uLSDataGridView.FirstDisplayedScrollingRowIndex =
                        this.uLSDataGridView.Rows.Count - this.uLSDataGridView.DisplayedRowCount(false);

                    // Makes the last row current, so Next searches from there and Previous
                    // searches upward from the bottom.
                    this.uLSDataGridView.CurrentCell =
                        this.uLSDataGridView.Rows[this.uLSDataGridView.Rows.Count - 1].Cells[0];
                 
                    this.processesComboBox.DataSource = this.uLSData.Processes;
                    // The combo box gets the list first. The same list, with its empty entry
                    // removed, then goes to the list box, so a blank process can't be picked
                    // there.
                    this.uLSData.Processes.Remove(String.Empty);
                    this.processesListBox.DataSource = this.uLSData.Processes;
                    // Clears the selection left by binding, so the filter starts with no process
                    // clause; the levels list below is cleared the same way.
                    this.processesListBox.SelectedItems.Clear();

                    this.areaComboBox.DataSource = this.uLSData.Areas;
                    this.categoryComboBox.DataSource = this.uLSData.Categories;
                    
                    this.levelComboBox.DataSource = this.uLSData.Levels;
                    this.uLSData.Levels.Remove(String.Empty);
                    this.levelsListBox.DataSource = this.uLSData.Levels;
                    this.levelsListBox.SelectedItems.Clear();

                    this.eventIdComboBox.DataSource = this.uLSData.EventIds;

                    // Only the last file's name is shown, even when several files were parsed.
                    this.Text = "Universal Log System (ULS) Viewer - " +
                    Path.GetFileName(this.filenames[this.filenames.Length - 1]) + " File(s)";
                }
            }
        }

        /// <summary>
        /// Returns the index of the first row from startIndex onward whose Message contains the
        /// text, ignoring case. When nothing is found it offers to wrap. Yes restarts from row 0 by
        /// recursion, so the prompt can repeat while no row matches, and No returns -1. Each
        /// recursion level restores the cursor in its own finally block.
        /// </summary>
        private int FindFirst(string text, int startIndex)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                int count = 0;

                for (int index = startIndex; index < uLSDataGridView.Rows.Count; index++)
                {
                    string messageDetail = uLSDataGridView.Rows[index].Cells["Message"].Value as string;

                    if (!String.IsNullOrEmpty(messageDetail) && messageDetail.IndexOf(text,
                        StringComparison.InvariantCultureIgnoreCase) > -1)
                        return index; // found

                    count++;

                    // Pumps messages at counts 1000, 2000 and so on, so the window repaints during
                    // long scans.
                    if (count % 1000 == 0)
                        Application.DoEvents();
                }

                if (MessageBox.Show("Wrap search to top and continue?", "Search",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Row 0 is made current before the wrapped search, so it stays current if that
                    // search also ends with No.
                    uLSDataGridView.CurrentCell = uLSDataGridView.Rows[0].Cells[0];
                    return FindFirst(text, 0); // wrap to first
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            return -1;
        }

        /// <summary>
        /// Searches the messages for the correlation box's text, only when that box and the detail
        /// box have text. Starts one row after the current row.
        /// </summary>
        private void findNextButton_Click(object sender, EventArgs e)
        {
            // find next from current
            if (!String.IsNullOrEmpty(this.messageDetailTextBox.Text) && !String.IsNullOrEmpty(this.correlationTextBox.Text))
            {
                // Starts one row past the current row, so pressing Next again moves beyond the
                // match just found; for example, current row 10 searches from 11.
                int index = FindFirst(this.correlationTextBox.Text, this.uLSDataGridView.CurrentRow.Index >= 0 ?
                    this.uLSDataGridView.CurrentRow.Index+ 1 : 0);

                if (index > -1)
                {
                    // Scrolls the match to the top of the grid and makes it current, which updates
                    // the detail box.
                    this.uLSDataGridView.FirstDisplayedScrollingRowIndex = index;
                    this.uLSDataGridView.CurrentCell = uLSDataGridView.Rows[index].Cells[0];
                }

            }
        }

        /// <summary>
        /// Like Next, but searches upwards from the row above the current row and stops at the top.
        /// </summary>
        private void findPreviousButton_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.messageDetailTextBox.Text) && !String.IsNullOrEmpty(this.correlationTextBox.Text))
            {
                // Searches only upward from the row above the current one. It offers no wrap and
                // shows no wait cursor, and when nothing matches the selection stays where it was.
                for (int index = this.uLSDataGridView.CurrentRow.Index - 1; index >= 0; index--)
                {
                    string messageDetail = uLSDataGridView.Rows[index].Cells["Message"].Value as string;

                    if (!String.IsNullOrEmpty(messageDetail) && messageDetail.IndexOf(this.correlationTextBox.Text,
                        StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        this.uLSDataGridView.FirstDisplayedScrollingRowIndex = index;
                        this.uLSDataGridView.CurrentCell = uLSDataGridView.Rows[index].Cells[0];
                        return;
                    }
                }
            }
        }

        private void levelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        #endregion
    }
}
