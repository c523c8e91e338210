using System.Drawing;
using System.Windows.Forms;
namespace MOSSControls
{
	partial class DialogManageNavigationForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		#region Fields
		private SplitContainer splitContainerMain;
		private SPSiteExplorer spSiteExplorer;
		private SplitContainer splitContainerBottom;
		private Button buttonMoveDown;
		private TreeView treeViewSharepointSite;
		private Button buttonMoveUp;
		private Button buttonRemove;
		private Button buttonEdit;
		#endregion
		
		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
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
			this.components = new System.ComponentModel.Container();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.spSiteExplorer = new MOSSControls.SPSiteExplorer();
			this.splitContainerBottom = new System.Windows.Forms.SplitContainer();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.treeViewSharepointSite = new System.Windows.Forms.TreeView();
			this.contextMenuStripTree = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonExportAll = new System.Windows.Forms.Button();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.splitContainerBottom.Panel1.SuspendLayout();
			this.splitContainerBottom.Panel2.SuspendLayout();
			this.splitContainerBottom.SuspendLayout();
			this.contextMenuStripTree.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
			this.splitContainerMain.Name = "splitContainerMain";
			// 
			// splitContainerMain.Panel1
			// 
			this.splitContainerMain.Panel1.Controls.Add(this.buttonMoveDown);
			this.splitContainerMain.Panel1.Controls.Add(this.buttonMoveUp);
			this.splitContainerMain.Panel1.Controls.Add(this.spSiteExplorer);
			// 
			// splitContainerMain.Panel2
			// 
			this.splitContainerMain.Panel2.Controls.Add(this.splitContainerBottom);
			this.splitContainerMain.Size = new System.Drawing.Size(534, 448);
			this.splitContainerMain.SplitterDistance = 262;
			this.splitContainerMain.TabIndex = 1;
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonMoveDown.Font = new System.Drawing.Font("Wingdings", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMoveDown.Location = new System.Drawing.Point(227, 212);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new System.Drawing.Size(32, 38);
			this.buttonMoveDown.TabIndex = 4;
			this.buttonMoveDown.Text = "J";
			this.buttonMoveDown.UseVisualStyleBackColor = true;
			this.buttonMoveDown.Click += new System.EventHandler(this.ButtonMoveDownClick);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonMoveUp.Font = new System.Drawing.Font("Wingdings", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMoveUp.Location = new System.Drawing.Point(227, 143);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(32, 38);
			this.buttonMoveUp.TabIndex = 3;
			this.buttonMoveUp.Text = "K";
			this.buttonMoveUp.UseVisualStyleBackColor = true;
			this.buttonMoveUp.Click += new System.EventHandler(this.ButtonMoveUpClick);
			// 
			// spSiteExplorer
			// 
			this.spSiteExplorer.Dock = System.Windows.Forms.DockStyle.Left;
			this.spSiteExplorer.EnableApplicationDoEvents = true;
			this.spSiteExplorer.Location = new System.Drawing.Point(0, 0);
			this.spSiteExplorer.Name = "spSiteExplorer";
			this.spSiteExplorer.ShowAddressBar = false;
			this.spSiteExplorer.Size = new System.Drawing.Size(221, 448);
			this.spSiteExplorer.TabIndex = 0;
			this.spSiteExplorer.URL = "http://spsite";
			// 
			// splitContainerBottom
			// 
			this.splitContainerBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerBottom.Location = new System.Drawing.Point(0, 0);
			this.splitContainerBottom.Name = "splitContainerBottom";
			this.splitContainerBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainerBottom.Panel1
			// 
			this.splitContainerBottom.Panel1.Controls.Add(this.buttonRemove);
			this.splitContainerBottom.Panel1.Controls.Add(this.buttonEdit);
			this.splitContainerBottom.Panel1.Controls.Add(this.treeViewSharepointSite);
			// 
			// splitContainerBottom.Panel2
			// 
			this.splitContainerBottom.Panel2.Controls.Add(this.buttonExportAll);
			this.splitContainerBottom.Panel2.Controls.Add(this.buttonOK);
			this.splitContainerBottom.Panel2.Controls.Add(this.buttonAdd);
			this.splitContainerBottom.Size = new System.Drawing.Size(268, 448);
			this.splitContainerBottom.SplitterDistance = 396;
			this.splitContainerBottom.TabIndex = 0;
			// 
			// buttonRemove
			// 
			this.buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonRemove.Location = new System.Drawing.Point(221, 212);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(44, 38);
			this.buttonRemove.TabIndex = 2;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.ButtonRemoveNodeClick);
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonEdit.Location = new System.Drawing.Point(221, 143);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(44, 38);
			this.buttonEdit.TabIndex = 1;
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.ButtonEditClick);
			// 
			// treeViewSharepointSite
			// 
			this.treeViewSharepointSite.ContextMenuStrip = this.contextMenuStripTree;
			this.treeViewSharepointSite.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewSharepointSite.HideSelection = false;
			this.treeViewSharepointSite.LabelEdit = true;
			this.treeViewSharepointSite.Location = new System.Drawing.Point(0, 0);
			this.treeViewSharepointSite.Name = "treeViewSharepointSite";
			this.treeViewSharepointSite.Size = new System.Drawing.Size(218, 396);
			this.treeViewSharepointSite.TabIndex = 0;
			this.treeViewSharepointSite.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.TreeViewSharepointSiteAfterLabelEdit);
			this.treeViewSharepointSite.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewSharepointSiteNodeMouseClick);
			this.treeViewSharepointSite.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewSharepointSiteNodeMouseDoubleClick);
			// 
			// contextMenuStripTree
			// 
			this.contextMenuStripTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.newToolStripMenuItem,
									this.editToolStripMenuItem,
									this.deleteToolStripMenuItem,
									this.exportToolStripMenuItem,
									this.importToolStripMenuItem});
			this.contextMenuStripTree.Name = "contextMenuStrip1";
			this.contextMenuStripTree.Size = new System.Drawing.Size(153, 136);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.newToolStripMenuItem.Text = "New";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.NewToolStripMenuItemClick);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.editToolStripMenuItem.Text = "Edit";
			this.editToolStripMenuItem.Click += new System.EventHandler(this.ButtonEditClick);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.ButtonRemoveClick);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonAdd.Location = new System.Drawing.Point(12, 13);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 0;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.ButtonAddClick);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Location = new System.Drawing.Point(98, 13);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "Close";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// buttonExportAll
			// 
			this.buttonExportAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonExportAll.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonExportAll.Location = new System.Drawing.Point(183, 13);
			this.buttonExportAll.Name = "buttonExportAll";
			this.buttonExportAll.Size = new System.Drawing.Size(75, 23);
			this.buttonExportAll.TabIndex = 2;
			this.buttonExportAll.Text = "Export All";
			this.buttonExportAll.UseVisualStyleBackColor = true;
			this.buttonExportAll.Click += new System.EventHandler(this.ButtonExportAllClick);
			// 
			// exportToolStripMenuItem
			// 
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.exportToolStripMenuItem.Text = "Export";
			this.exportToolStripMenuItem.Visible = false;
			this.exportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItemClick);
			// 
			// importToolStripMenuItem
			// 
			this.importToolStripMenuItem.Name = "importToolStripMenuItem";
			this.importToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.importToolStripMenuItem.Text = "Import";
			this.importToolStripMenuItem.Visible = false;
			this.importToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItemClick);
			// 
			// DialogManageNavigationForm
			// 
			this.AcceptButton = this.buttonAdd;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(534, 448);
			this.Controls.Add(this.splitContainerMain);
			this.Name = "DialogManageNavigationForm";
			this.Text = "Manage Sharepoint navigation";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DialogManageNavigationFormFormClosing);
			this.Load += new System.EventHandler(this.DialogManageNavigationFormLoad);
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			this.splitContainerMain.ResumeLayout(false);
			this.splitContainerBottom.Panel1.ResumeLayout(false);
			this.splitContainerBottom.Panel2.ResumeLayout(false);
			this.splitContainerBottom.ResumeLayout(false);
			this.contextMenuStripTree.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		

		#region Fields
		private ContextMenuStrip contextMenuStripTree;
		private ToolStripMenuItem newToolStripMenuItem;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private Button buttonExportAll;
		private Button buttonOK;
		private Button buttonAdd;
		private ToolStripMenuItem importToolStripMenuItem;
		private ToolStripMenuItem exportToolStripMenuItem;
		#endregion
	}
}
