/*
 * A Windows Forms dialog that moves or copies SharePoint items or documents into a list, library
 * or folder picked in a site tree. The caller sets Item, List or Folder, and the IsBatchUpdate and
 * IsCopyTask flags, before showing it. On load it works out the source list and web URL; for a
 * batch it asks for either explicit IDs or a CAML query, then fills the destination tree. Clicking
 * Move reads the selected node and the chosen update method, then runs the batch path, the
 * single-item path, or both. Every move goes through MoveItem, which appends its outcome to the
 * shared sbResults log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.DirectoryServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace MOSSControls
{
    public class DialogMoveItemsForm : Form
    {
        private Button btnMoveItem;
        private Button btnCancel;
        private SPSiteExplorer splSitesExplorer;
        private Label lblSelectDestination;
        /// <summary>
        /// Single source item; when List and Folder are both unset, Load takes its parent list from
        /// this item.
        /// </summary>
        private SPListItem item = null;
        /// <summary>
        /// Source list: it scopes the batch ID lookups and CAML pages, and its base type decides
        /// whether the tree offers lists or libraries.
        /// </summary>
        private SPList list = null;
        /// <summary>
        /// When set, each batch query page is limited to this folder, and Load derives the list and
        /// webUrl from it if List is unset.
        /// </summary>
        private SPFolder folder = null;
        private bool isBatchUpdate = false;
        /// <summary>
        /// IDs typed into the filter dialog during Load; when non-empty, the batch moves these
        /// items and ignores the CAML query.
        /// </summary>
        private int[] arrId = null;
        /// <summary>
        /// CAML text captured from the query dialog; it is reapplied to every page of the batch
        /// loop together with isRecursiveQuery.
        /// </summary>
        protected string queryBatchUpdate = null;
        protected bool isRecursiveQuery = false;
        /// <summary>
        /// Root URL the destination tree is loaded from, taken from the source list's web.
        /// </summary>
        protected string webUrl = null;
        private bool isCopyTask = false;
        /// <summary>
        /// Log appended to by every MoveItem call; it is recreated on each Move click, so lines
        /// from one run do not carry into the next.
        /// </summary>
        protected StringBuilder sbResults = null;
        private TabControl tcMain;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TextBox tbResults;
        private Label lblTimeLimit;
        private TextBox tbTimeLimit;
        private Panel panel1;
        private RadioButton rbtnMethodUpdateOverwriteVersion;
        private RadioButton rbtnMethodUpdate;
        private RadioButton rbtnMethodSystemUpdateIncreaseVersion;
        private RadioButton rbtnMethodSystemUpdate;
        private CheckBox chkDeleteAfterCopy;

        private System.ComponentModel.IContainer components = null;
        public DialogMoveItemsForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnMoveItem = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.splSitesExplorer = new SPSiteExplorer();
            this.lblSelectDestination = new System.Windows.Forms.Label();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.chkDeleteAfterCopy = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbtnMethodUpdateOverwriteVersion = new System.Windows.Forms.RadioButton();
            this.rbtnMethodUpdate = new System.Windows.Forms.RadioButton();
            this.rbtnMethodSystemUpdateIncreaseVersion = new System.Windows.Forms.RadioButton();
            this.rbtnMethodSystemUpdate = new System.Windows.Forms.RadioButton();
            this.lblTimeLimit = new System.Windows.Forms.Label();
            this.tbTimeLimit = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tbResults = new System.Windows.Forms.TextBox();
            this.tcMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnMoveItem
            // 
            this.btnMoveItem.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnMoveItem.Location = new System.Drawing.Point(123, 438);
            this.btnMoveItem.Name = "btnMoveItem";
            this.btnMoveItem.Size = new System.Drawing.Size(75, 23);
            this.btnMoveItem.TabIndex = 11;
            this.btnMoveItem.Text = "Move Item";
            this.btnMoveItem.UseVisualStyleBackColor = true;
            this.btnMoveItem.Click += new System.EventHandler(this.btnMove_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(215, 438);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // splSitesExplorer
            // 
            this.splSitesExplorer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splSitesExplorer.EnableApplicationDoEvents = true;
            this.splSitesExplorer.Location = new System.Drawing.Point(3, 19);
            this.splSitesExplorer.Name = "splSitesExplorer";
            this.splSitesExplorer.ShowAddressBar = false;
            this.splSitesExplorer.Size = new System.Drawing.Size(400, 275);
            this.splSitesExplorer.TabIndex = 13;
            this.splSitesExplorer.URL = "";
            // 
            // lblSelectDestination
            // 
            this.lblSelectDestination.AutoSize = true;
            this.lblSelectDestination.Location = new System.Drawing.Point(3, 3);
            this.lblSelectDestination.Name = "lblSelectDestination";
            this.lblSelectDestination.Size = new System.Drawing.Size(103, 13);
            this.lblSelectDestination.TabIndex = 14;
            this.lblSelectDestination.Text = "Select Destination:";
            // 
            // tcMain
            // 
            this.tcMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tcMain.Controls.Add(this.tabPage1);
            this.tcMain.Controls.Add(this.tabPage2);
            this.tcMain.Location = new System.Drawing.Point(4, 5);
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new System.Drawing.Size(417, 427);
            this.tcMain.TabIndex = 15;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.chkDeleteAfterCopy);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Controls.Add(this.lblTimeLimit);
            this.tabPage1.Controls.Add(this.tbTimeLimit);
            this.tabPage1.Controls.Add(this.lblSelectDestination);
            this.tabPage1.Controls.Add(this.splSitesExplorer);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(409, 401);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Move Items";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // chkDeleteAfterCopy
            // 
            this.chkDeleteAfterCopy.AutoSize = true;
            this.chkDeleteAfterCopy.Location = new System.Drawing.Point(6, 324);
            this.chkDeleteAfterCopy.Name = "chkDeleteAfterCopy";
            this.chkDeleteAfterCopy.Size = new System.Drawing.Size(129, 17);
            this.chkDeleteAfterCopy.TabIndex = 37;
            this.chkDeleteAfterCopy.Text = "Delete after copying";
            this.chkDeleteAfterCopy.UseVisualStyleBackColor = true;
            this.chkDeleteAfterCopy.CheckedChanged += new System.EventHandler(this.chkDeleteAfterCopy_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.rbtnMethodUpdateOverwriteVersion);
            this.panel1.Controls.Add(this.rbtnMethodUpdate);
            this.panel1.Controls.Add(this.rbtnMethodSystemUpdateIncreaseVersion);
            this.panel1.Controls.Add(this.rbtnMethodSystemUpdate);
            this.panel1.Enabled = false;
            this.panel1.Location = new System.Drawing.Point(6, 344);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(397, 51);
            this.panel1.TabIndex = 36;
            // 
            // rbtnMethodUpdateOverwriteVersion
            // 
            this.rbtnMethodUpdateOverwriteVersion.AutoSize = true;
            this.rbtnMethodUpdateOverwriteVersion.Location = new System.Drawing.Point(244, 26);
            this.rbtnMethodUpdateOverwriteVersion.Name = "rbtnMethodUpdateOverwriteVersion";
            this.rbtnMethodUpdateOverwriteVersion.Size = new System.Drawing.Size(146, 17);
            this.rbtnMethodUpdateOverwriteVersion.TabIndex = 10;
            this.rbtnMethodUpdateOverwriteVersion.Text = "Update.  Overwrite version";
            this.rbtnMethodUpdateOverwriteVersion.UseVisualStyleBackColor = true;
            // 
            // rbtnMethodUpdate
            // 
            this.rbtnMethodUpdate.AutoSize = true;
            this.rbtnMethodUpdate.Location = new System.Drawing.Point(244, 3);
            this.rbtnMethodUpdate.Name = "rbtnMethodUpdate";
            this.rbtnMethodUpdate.Size = new System.Drawing.Size(60, 17);
            this.rbtnMethodUpdate.TabIndex = 9;
            this.rbtnMethodUpdate.Text = "Update";
            this.rbtnMethodUpdate.UseVisualStyleBackColor = true;
            // 
            // rbtnMethodSystemUpdateIncreaseVersion
            // 
            this.rbtnMethodSystemUpdateIncreaseVersion.AutoSize = true;
            this.rbtnMethodSystemUpdateIncreaseVersion.Location = new System.Drawing.Point(0, 26);
            this.rbtnMethodSystemUpdateIncreaseVersion.Name = "rbtnMethodSystemUpdateIncreaseVersion";
            this.rbtnMethodSystemUpdateIncreaseVersion.Size = new System.Drawing.Size(213, 17);
            this.rbtnMethodSystemUpdateIncreaseVersion.TabIndex = 8;
            this.rbtnMethodSystemUpdateIncreaseVersion.Text = "SystemUpdate.  Increment the version";
            this.rbtnMethodSystemUpdateIncreaseVersion.UseVisualStyleBackColor = true;
            // 
            // rbtnMethodSystemUpdate
            // 
            this.rbtnMethodSystemUpdate.AutoSize = true;
            this.rbtnMethodSystemUpdate.Checked = true;
            this.rbtnMethodSystemUpdate.Location = new System.Drawing.Point(0, 3);
            this.rbtnMethodSystemUpdate.Name = "rbtnMethodSystemUpdate";
            this.rbtnMethodSystemUpdate.Size = new System.Drawing.Size(216, 17);
            this.rbtnMethodSystemUpdate.TabIndex = 7;
            this.rbtnMethodSystemUpdate.TabStop = true;
            this.rbtnMethodSystemUpdate.Text = "SystemUpdate.  Don\'t increment version";
            this.rbtnMethodSystemUpdate.UseVisualStyleBackColor = true;
            // 
            // lblTimeLimit
            // 
            this.lblTimeLimit.AutoSize = true;
            this.lblTimeLimit.Location = new System.Drawing.Point(3, 304);
            this.lblTimeLimit.Name = "lblTimeLimit";
            this.lblTimeLimit.Size = new System.Drawing.Size(58, 13);
            this.lblTimeLimit.TabIndex = 35;
            this.lblTimeLimit.Text = "Time limit:";
            // 
            // tbTimeLimit
            // 
            this.tbTimeLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTimeLimit.Location = new System.Drawing.Point(67, 301);
            this.tbTimeLimit.Name = "tbTimeLimit";
            this.tbTimeLimit.Size = new System.Drawing.Size(88, 20);
            this.tbTimeLimit.TabIndex = 34;
            this.tbTimeLimit.Text = "1000";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.tbResults);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(409, 401);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Results";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tbResults
            // 
            this.tbResults.AcceptsReturn = true;
            this.tbResults.AcceptsTab = true;
            this.tbResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbResults.Location = new System.Drawing.Point(6, 6);
            this.tbResults.Multiline = true;
            this.tbResults.Name = "tbResults";
            this.tbResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbResults.Size = new System.Drawing.Size(371, 315);
            this.tbResults.TabIndex = 0;
            // 
            // DialogMoveItemsForm
            // 
            this.AcceptButton = this.btnMoveItem;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(423, 471);
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnMoveItem);
            this.Name = "DialogMoveItemsForm";
            this.Text = "Move item to...";
            this.Load += new System.EventHandler(this.DialogMoveItemsForm_Load);
            this.tcMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region class properties
        public SPListItem Item
        {
            get { return item; }
            set { item = value; }
        }

        public SPList List
        {
            get { return list; }
            set { list = value; }
        }

        public SPFolder Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        /// <summary>
        /// Read in Load, to ask for an ID or CAML filter, and in the Move click, to take the batch
        /// path; it must be set before the dialog is shown.
        /// </summary>
        public bool IsBatchUpdate
        {
            get
            {
                return isBatchUpdate;
            }
            set
            {
                isBatchUpdate = value;
            }
        }

        /// <summary>
        /// When true, items are copied rather than moved, and Load marks the title as a copy.
        /// </summary>
        public bool IsCopyTask
        {
            get { return isCopyTask; }
            set { isCopyTask = value; }
        }
        #endregion

        #region control event handling
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Resolves the destination URL from the tree selection and maps the radio buttons to an
        /// update method. It then hands off to the batch routine, the single-item routine, or both.
        /// </summary>
        private void btnMove_Click(object sender, EventArgs args)
        {
            try
            {
                sbResults = new StringBuilder();
                String currentFolderInSidebar = null;
                ItemUpdateMethodsEnum updateMethod;

                if (splSitesExplorer.SelectedNode != null && (splSitesExplorer.SelectedNode.Tag is SPList || splSitesExplorer.SelectedNode.Tag is SPFolder))
                {
                    // A list node maps to its root folder URL, so choosing a list means moving
                    // into its top level.
                    currentFolderInSidebar = splSitesExplorer.SelectedNode.Tag is SPFolder ? (splSitesExplorer.SelectedNode.Tag as SPFolder).ServerRelativeUrl :
                        (splSitesExplorer.SelectedNode.Tag is SPList ? (splSitesExplorer.SelectedNode.Tag as SPList).RootFolder.ServerRelativeUrl : null);
                    
                        // The default keeps updateMethod definitely assigned, because the if chain
                        // below can end with no branch assigning it.
                        updateMethod = ItemUpdateMethodsEnum.SystemUpdate;
                    if (rbtnMethodSystemUpdate.Checked)
                    {
                        updateMethod = ItemUpdateMethodsEnum.SystemUpdate;
                    }
                    else if (rbtnMethodSystemUpdateIncreaseVersion.Checked)
                    {
                        updateMethod = ItemUpdateMethodsEnum.SystemUpdateIncreaseVersion;
                    }
                    else
                    {
                        if (rbtnMethodUpdate.Checked)
                        {
                            updateMethod = ItemUpdateMethodsEnum.Update;
                        }
                        else
                        {
                            if (rbtnMethodUpdateOverwriteVersion.Checked)
                            {
                                updateMethod = ItemUpdateMethodsEnum.UpdateOverwriteVersion;
                            }
                        }
                    }
                    // The batch and single-item paths are independent checks: if both the batch
                    // flag and Item are set, both run in one click. After a batch the dialog stays
                    // open to show its results; the single-item path closes it.
                    if (isBatchUpdate && list != null)
                    {
                        // UInt32.Parse throws on empty, negative or non-numeric text, which the
                        // catch below shows as a message.
                        MoveItemsBatchUpdate(currentFolderInSidebar, UInt32.Parse(tbTimeLimit.Text), chkDeleteAfterCopy.Checked, updateMethod, IsCopyTask);
                    }
                    if (item != null)
                    {
                        // item.Web belongs to the item and is not disposed here; the dialog
                        // closes whether or not the move succeeded.
                        {
                            if (MoveItem(item.Web, item, currentFolderInSidebar, chkDeleteAfterCopy.Checked, updateMethod, IsCopyTask))
                                MessageBox.Show("Item has been successfully moved");
                            else
                                MessageBox.Show(sbResults.ToString());
                            Close();
                        }
                    }
                }
                else
                {
                    MessageBox.Show(this, "Please select the folder/document library or list where you want to move the item(s)");
                }
            }
            catch (Exception ex)
            {
                // Any unhandled failure is shown in full, and the dialog stays open.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Derives the list and web URL from whichever source was given. For a batch, it gathers a
        /// filter first; the destination tree is loaded only once a filter has been obtained, or at
        /// once for a single item.
        /// </summary>
        private void DialogMoveItemsForm_Load(object sender, EventArgs args)
        {
            if (isCopyTask) this.Text = "Move item to... (copy)";
            // A single item's list gives the web and the kind of list the destination tree shows.
            if (item != null && list == null && folder == null) list = item.ParentList;
            if (list != null)
            {
                // The list's web belongs to the list, which is kept for later use: it is not disposed.
                SPWeb tmpWeb = list.ParentWeb;
                {
                    webUrl = tmpWeb.Url;
                }
            }
            else if (folder != null)
            {
                // As in the list branch, this web is not disposed because its list is kept in the
                // list field for later use.
                SPWeb tmpWeb = folder.ParentWeb;
                webUrl = tmpWeb.Url;
                // Resolving the list here lets the batch query and the tree's list-or-library
                // choice work for a folder-only source.
                list = tmpWeb.Lists[folder.ParentListId];
            }
            // A single-item move needs no filter, so its destination tree is loaded at once.
            bool retrievedBatchUpdateQuery = !isBatchUpdate;
            // For a batch, answering Yes selects items by explicit IDs; No selects them by a CAML
            // query against the list.
            if (isBatchUpdate && MessageBox.Show("Do you want to filter items prior to executing the batch update?", string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                DialogInputForm dif = new DialogInputForm();
                dif.SelectedObject = new HelperContainerItemsSearch(null);
                if (dif.ShowDialog(this) == DialogResult.OK)
                {
                    string ids = ((HelperContainerItemsSearch)dif.SelectedObject).Ids;
                    string[] strArrIds;
                    // Commas take precedence: text containing both commas and newlines is split
                    // only on commas; one lone ID is taken as it is, other text with neither
                    // delimiter is rejected.
                    if (ids.IndexOf(",") > -1 || int.TryParse(ids, out int loneId))
                    {
                        // For example, "4,8,,15" gives 4, 8 and 15 because empty entries are
                        // dropped; a lone "42" has no comma and yields one entry.
                        strArrIds = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else if (ids.IndexOf(Environment.NewLine) > -1)
                    {
                        // For example, "4\r\n8" splits into "4\r" and "8"; int.TryParse allows
                        // trailing whitespace, so "4\r" still reads as 4.
                        strArrIds = ids.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        MessageBox.Show("Ids must be comma or linefeed delimited");
                        dif.Close();
                        return;
                    }
                    arrId = new int[strArrIds.Length];
                    for (int i = 0; i < strArrIds.Length; i++)
                    {
                        // An entry that fails to parse is left as 0 in arrId and is still looked
                        // up during the batch.
                        int.TryParse(strArrIds[i], out arrId[i]);
                    }
                    // Text such as ",,," yields no IDs, so the tree is not loaded.
                    retrievedBatchUpdateQuery = arrId.Length > 0;
                    dif.Hide();
                }
                dif.Close();
            }
            else if (isBatchUpdate)
            {
                DialogCAMLQueryForm dcqf = new DialogCAMLQueryForm();
                dcqf.ExecuteQuery = false;
                dcqf.SPLists.Add(list);
                if (dcqf.ShowDialog(this) == DialogResult.OK)
                {
                    queryBatchUpdate = dcqf.Query;
                    isRecursiveQuery = dcqf.IsRecursiveQuery;
                    dcqf.Close();
                    retrievedBatchUpdateQuery = true;
                }
                else
                {
                    // Cancelling the query dialog closes this dialog as well, since a batch has
                    // nothing to run without a filter.
                    Close();
                }
            }
            if (retrievedBatchUpdateQuery)
            {
                if (list.BaseType != SPBaseType.DocumentLibrary)
                {
                    splSitesExplorer.MOSSObjects = SPSiteExplorer.MOSSObjectsEnum.Lists;
                }
                else
                {
                    splSitesExplorer.MOSSObjects = SPSiteExplorer.MOSSObjectsEnum.Libraries;
                }
                // Folders, webs and subsites are added to the chosen list or library kind, so the
                // user can browse into other webs and pick a folder as the target.
                splSitesExplorer.MOSSObjects = splSitesExplorer.MOSSObjects | SPSiteExplorer.MOSSObjectsEnum.Folders | SPSiteExplorer.MOSSObjectsEnum.Webs | SPSiteExplorer.MOSSObjectsEnum.SubSites;
                splSitesExplorer.RefreshTree(webUrl);
            }
        }
        #endregion
        /// <summary>
        /// Moves or copies one item into the folder at url and logs the outcome. It returns false
        /// only when an exception escapes; a same-path warning still returns true.
        /// </summary>
        private bool MoveItem(SPWeb web, SPListItem item, string url, bool deleteAfterCopy, ItemUpdateMethodsEnum updateMethod, bool isCopyTask)
        {
            bool returnCode = true;
            SPFile file = web.GetFile(item.UniqueId);
            string title = item.Title;
            // For example, item.Url "Docs/Sub/report.docx" gives "report.docx". With url
            // "/sites/a/Target" this becomes "/sites/a/Target/report.docx".
            string filename = item.Url.Substring(item.Url.LastIndexOf("/") + 1);
            if (!url.EndsWith("/")) url += "/";
            string newUrl = string.Format("{0}{1}", url, filename);
            try
            {
                //checking if paths are the same
                string compareUrl = web.ServerRelativeUrl.TrimEnd('/') + "/" + item.Url;
                // item.Url is site-relative while the destination is server-relative; prefixing
                // the web's server-relative URL makes the two comparable, and the comparison is
                // case-insensitive.
                if (!compareUrl.StartsWith("/")) compareUrl = "/" + compareUrl;
                // When the target equals the current path, nothing is moved and only a warning is
                // logged.
                if (!newUrl.ToLower().Equals(compareUrl.ToLower()))
                {
                    if (!string.IsNullOrEmpty(file.Name)) title = file.Name;

                    SPListItem copiedItem = null;
                    if (isCopyTask)
                    {
                        // Libraries copy the file and overwrite any existing target; other lists
                        // get a new item built field by field in the destination list.
                        if (item.ParentList.BaseType == SPBaseType.DocumentLibrary)
                            file.CopyTo(newUrl, true);
                        else
                            copiedItem = CopyListItem(web, item, url);
                    }
                    else file.MoveTo(newUrl, SPMoveOperations.Overwrite);

                    // Logged before the optional re-save, so a later re-save failure adds a
                    // warning but does not turn this into an error.
                    sbResults.AppendFormat("Item with Id {0} and url {1} has been successfully moved to {2}{3}", item.ID, item.Url, url, Environment.NewLine);
                    if (deleteAfterCopy)
                    {
                        try
                        {
                            // The re-save below acts on the moved item, or on the copy (whose
                            // source is deleted afterwards), using the versioning mode picked in
                            // the radio panel.
                            SPListItem newItem = !isCopyTask ? file.Item : copiedItem ?? web.GetFile(newUrl).Item;
                            switch (updateMethod)
                            {
                                case ItemUpdateMethodsEnum.Update:
                                    newItem.Update();
                                    break;
                                case ItemUpdateMethodsEnum.UpdateOverwriteVersion:
                                    newItem.UpdateOverwriteVersion();
                                    break;
                                case ItemUpdateMethodsEnum.SystemUpdate:
                                    newItem.SystemUpdate(false);
                                    break;
                                case ItemUpdateMethodsEnum.SystemUpdateIncreaseVersion:
                                    newItem.SystemUpdate(true);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            sbResults.AppendFormat("***WARNING.  Item with Id {0} and url {1} has been successfully moved to {2} but could not have its modified values updated due to the following. Exception Details - {3} {4} {4}", item.ID, item.Url, url, ex.ToString(), Environment.NewLine);
                        }
                        // Only a copy leaves its source behind, so the source is deleted here.
                        // This runs even when the re-save above failed.
                        if (isCopyTask) item.Delete();
                    }
                }
                else
                {
                    sbResults.AppendFormat("***WARNING.  Item with Id {0} and url {1} could not be moved to {2} because there is already an item in the newly-specified folder with that path.{3}", item.ID, item.Url, url, Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                // Any failure before the log line for success marks the item as not moved; the
                // caller counts it as an error.
                returnCode = false;
                // The exception's full text goes into the log line.
                sbResults.AppendFormat("***EXCEPTION - Item with Id {0} and url {1} could not be moved to {2} because {3}.{4}", item.ID, item.Url, url, ex.ToString(), Environment.NewLine);
            }
            return returnCode;
        }
        /// <summary>
        /// Runs a batch over either the typed IDs or the paged CAML query, counting successes and
        /// errors. It then switches to the Results tab with the full log and a summary.
        /// </summary>
        private void MoveItemsBatchUpdate(String newFolderUrl, UInt32 rowLimit, bool deleteAfterCopy, ItemUpdateMethodsEnum updateMethod, bool isCopyTask)
        {
            DateTime dtStart = DateTime.Now;
            int updated = 0;
            int errors = 0;
            // The list's web belongs to the list: it is not disposed here.
            SPWeb web = list.ParentWeb;
            {
                int count;
                int tryCount;
                List<Guid> readItemIds = new List<Guid>();
                if (arrId != null && arrId.Length > 0)
                {
                    foreach (int i in arrId)
                    {
                        try
                        {
                            SPListItem item = null;
                            try
                            {
                                item = list.GetItemById(i);
                            }
                            catch (Exception)
                            {
                                // A failed lookup is logged and skipped without adding to the
                                // error count.
                                sbResults.AppendFormat("INVALID ID - there was no record with id {0} in the list.  Skipping item\r\n", i);
                            }
                            if (item != null)
                                if (MoveItem(web, item, newFolderUrl, deleteAfterCopy, updateMethod, isCopyTask))
                                    updated++;
                                else
                                    errors++;
                        }
                        catch (Exception ex)
                        {
                            errors++;
                            sbResults.AppendFormat("***EXCEPTION - Item with Id {0} could not be moved because of the following error {1}\r\n", i, ex.Message);
                        }
                    }
                }
                else
                {
                    // The query is repeated page by page, since copied items stay in the source
                    // result set; each pass takes up to rowLimit rows, e.g. 2,500 matches with a
                    // limit of 1000 need three or more passes.
                    SPListItemCollectionPosition position = null;
                    do
                    {
                        SPQuery query = new SPQuery();
                        query.Query = this.queryBatchUpdate;
                        if (this.isRecursiveQuery) query.ViewAttributes = "Scope=\"Recursive\"";
                        if (folder != null) query.Folder = folder;
                        query.RowLimit = rowLimit;
                        query.ListItemCollectionPosition = position;
                        SPListItemCollection items = list.GetItems(query);
                        position = items.ListItemCollectionPosition;
                        count = items.Count;
                        // tryCount counts only successful moves in this pass. The loop ends when a
                        // page is empty, or when it moves nothing new, e.g. every item was already
                        // seen or every move failed.
                        tryCount = 0;
                        // Walking backwards is done because moving items can change the
                        // collection's contents during the pass.
                        for (int i = items.Count - 1; i >= 0; i--)
                        {
                            // readItemIds keeps an item that shows up again in a later page from
                            // being processed twice.
                            if (!readItemIds.Contains(items[i].UniqueId))
                            {
                                readItemIds.Add(items[i].UniqueId);
                                if (MoveItem(web, items[i], newFolderUrl, deleteAfterCopy, updateMethod, isCopyTask))
                                {
                                    updated++;
                                    tryCount++;
                                }
                                else
                                    errors++;
                            }
                        }
                    } while (count > 0 && tryCount > 0);
                }
            }
            tcMain.SelectedTab = tabPage2;
            tbResults.Text = sbResults.ToString();
            // Disabling Move stops the same batch from running again from this dialog.
            btnMoveItem.Enabled = false;
            MessageBox.Show(string.Format("{0} items have been moved, {1} errors", updated, errors));
        }
        /// <summary>
        /// Builds a new item in the list that owns newUrl and copies each field the destination
        /// also has and that is not read-only. Missing and read-only fields are left at their
        /// defaults. The new item is saved once and returned.
        /// </summary>
        private SPListItem CopyListItem(SPWeb web, SPListItem item, string newUrl)
        {
            SPList destinationList = web.GetList(newUrl);
            SPListItem newItem = destinationList.Items.Add();
            foreach (SPField field in item.Fields)
            {
                // Fields are matched by ID, not by display name.
                if (destinationList.Fields.Contains(field.Id) && !field.ReadOnlyField)
                {
                    newItem[field.Id] = item[field.Id];
                }
            }
            newItem.Update();
            return newItem;
        }

        /// <summary>
        /// The update-method panel is enabled only when Delete after copying is checked, since
        /// MoveItem applies the chosen method only in that case.
        /// </summary>
        private void chkDeleteAfterCopy_CheckedChanged(object sender, EventArgs args)
        {
            panel1.Enabled = chkDeleteAfterCopy.Checked;
        }
    }
}
