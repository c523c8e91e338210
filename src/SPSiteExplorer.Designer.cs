#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using System.DirectoryServices.ActiveDirectory;
#endregion

namespace MOSSControls {
	/// <summary>
	/// This Control Lists SharePoint Sites, Lists their properties and provides the 
	/// functionality to add, edit and delete them.
	/// It makes use of the Microsoft.SharePoint.dll assembly 
	/// (only in the SharePoint.3.0 or above) and will only run on SharePoint servers.
	/// </summary>
	public partial class SPSiteExplorer : System.Windows.Forms.UserControl {

		#region MOSSObjectsEnum

		/// <summary>
		/// These values define the SharePoint Objects, that can be performed with the search functions "RetrieveSites".
		/// </summary>
		/// <remarks>Use these values OR combined in the SearchSites properties (like opProperties | opContentTypes...) </remarks>
		public enum MOSSObjectsEnum {
			/// <summary>
			/// The sites itself.
			/// </summary>
			Webs = 1, 
			/// <summary>
			/// Collect the ContentTypes of a web
			/// </summary>
			ContentTypes = 2, 
			/// <summary>
			/// Collect the SPFields in the web
			/// </summary>
			Columns = 4, 
			/// <summary>
			/// Collect the Site Collections.
			/// </summary>
			SiteCollections = 8, 
			/// <summary>
			/// Retrieve the Users in a Web
			/// </summary>
			Users = 16, 
			/// <summary>
			/// Retrieve the Groups in the web
			/// </summary>
			Groups = 32, 
			/// <summary>
			/// Retrieves the EventReceivers of the list or activesites
			/// </summary>
			EventHandlers = 64, 
			/// <summary>
			/// Retrieves the Subsites of the web.
			/// </summary>
			SubSites = 128, 
			/// <summary>
			/// Collects the workflow associations of the list or activesites
			/// </summary>
			WorkflowAssociations = 256, 
			/// <summary>
			/// Retrieves the Items (not the content) of a TreeNode
			/// </summary>
			Items = 512, 
			/// <summary>
			/// Retrieves folders in a list or web.
			/// </summary>
			Folders = 1024, 
			/// <summary>
			/// Retrieves the files in web and folders.
			/// </summary>
			Files = 2048, 
			/// <summary>
			/// Retrives the Lists in a web
			/// </summary>
			Lists = 4096, 
			/// <summary>
			/// Retrives the libraries in a web
			/// </summary>
			Libraries = 8192, 
			/// <summary>
			/// Retrives the hidden lists in a web
			/// </summary>
			HiddenLists = 16384, 
			/// <summary>
			/// If true retrieves the Lists with forms, views and menufields
			/// </summary>
			Forms = 32768, 
			/// <summary>
			/// Collect the Features
			/// </summary>
			Features = 65536,
			/// <summary>
			/// Retrieve property bag data for Sites, Webs and files.
			/// </summary>
			Properties = 131072,
			/// <summary>
			/// Export alerts
			/// </summary>
			Alerts = 262144,
			/// <summary>
			/// Export Taxonomy
			/// </summary>
			Taxonomy = 524288,
			/// <summary>
			/// Retrieves all of the above options.
			/// </summary>
			All = Webs | Lists | Libraries | Columns | ContentTypes | SubSites | SiteCollections | Users | HiddenLists | Groups | Items | Folders | Files | Forms | EventHandlers | WorkflowAssociations | Features | Taxonomy | Properties | Alerts
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The container owns the ImageList and the ContextMenuStrip, which are created with it
			// in InitializeComponent, so disposing it releases both. This runs only when disposing
			// is true, because a finalizer must not touch managed objects.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Two handlers are each bound to events with different argument types: AfterSelect and
		/// KeyDown, and AfterCheck and NodeMouseDoubleClick. Their parameter must therefore stay a
		/// common base type of both. Every key release in the filter box goes to the same handler
		/// as the search button's Click.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MOSSControls.SPSiteExplorer));
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.txtHost = new System.Windows.Forms.TextBox();
			this.btnGo = new System.Windows.Forms.Button();
			this.lblHost = new System.Windows.Forms.Label();
			this.panelAddress = new System.Windows.Forms.Panel();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem17 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem20 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem18 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem33 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem25 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem19 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem26 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem34 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem36 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem21 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem15 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem16 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem37 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem22 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem23 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem24 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem27 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem28 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem31 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem29 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem30 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem32 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem35 = new System.Windows.Forms.ToolStripMenuItem();
			this.panelAddress.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// trSPTree
			// 
			this.treeView.CheckBoxes = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.ImageIndex = 0;
			this.treeView.ImageList = this.imageList;
			this.treeView.Location = new System.Drawing.Point(0, 53);
			this.treeView.Margin = new System.Windows.Forms.Padding(4);
			this.treeView.Name = "trSPTree";
			this.treeView.SelectedImageIndex = 0;
			this.treeView.Size = new System.Drawing.Size(389, 273);
			this.treeView.TabIndex = 37;
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._onTreeNodeCheck);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._onTreeNodeSelected);
			this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._oneTreeNodeSelected);
			this.treeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._onTreeNodeCheck);
			this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this._onTreeNodeSelected);
			// 
			// trViewImageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("trViewImageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			this.imageList.Images.SetKeyName(21, "");
			this.imageList.Images.SetKeyName(22, "");
			this.imageList.Images.SetKeyName(23, "");
			this.imageList.Images.SetKeyName(24, "");
			this.imageList.Images.SetKeyName(25, "");
			this.imageList.Images.SetKeyName(26, "");
			this.imageList.Images.SetKeyName(27, "");
			this.imageList.Images.SetKeyName(28, "");
			this.imageList.Images.SetKeyName(29, "");
			this.imageList.Images.SetKeyName(30, "");
			this.imageList.Images.SetKeyName(31, "");
			this.imageList.Images.SetKeyName(32, "");
			this.imageList.Images.SetKeyName(33, "");
			this.imageList.Images.SetKeyName(34, "");
			this.imageList.Images.SetKeyName(35, "");
			this.imageList.Images.SetKeyName(36, "");
			// 
			// txtFiltr
			// 
			this.txtHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtHost.Location = new System.Drawing.Point(38, 5);
			this.txtHost.Name = "txtFiltr";
			this.txtHost.Size = new System.Drawing.Size(319, 20);
			this.txtHost.TabIndex = 38;
			this.txtHost.Text = "http://*";
			this.txtHost.KeyUp += new System.Windows.Forms.KeyEventHandler(this._onButtonClick);
			// 
			// btSearch
			// 
			this.btnGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnGo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btSearch.BackgroundImage")));
			this.btnGo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnGo.FlatAppearance.BorderSize = 0;
			this.btnGo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnGo.ImageKey = "TreeView_Root.ico";
			this.btnGo.Location = new System.Drawing.Point(361, 3);
			this.btnGo.Name = "btSearch";
			this.btnGo.Size = new System.Drawing.Size(25, 22);
			this.btnGo.TabIndex = 39;
			this.btnGo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.btnGo.UseVisualStyleBackColor = true;
			this.btnGo.Click += new System.EventHandler(this._onButtonClick);
			// 
			// lblFilter
			// 
			this.lblHost.AutoSize = true;
			this.lblHost.Location = new System.Drawing.Point(3, 9);
			this.lblHost.Name = "lblFilter";
			this.lblHost.Size = new System.Drawing.Size(29, 13);
			this.lblHost.TabIndex = 40;
			this.lblHost.Text = "Filter";
			// 
			// panel1
			// 
			this.panelAddress.Controls.Add(this.lblHost);
			this.panelAddress.Controls.Add(this.txtHost);
			this.panelAddress.Controls.Add(this.btnGo);
			this.panelAddress.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelAddress.Location = new System.Drawing.Point(0, 25);
			this.panelAddress.Name = "panel1";
			this.panelAddress.Size = new System.Drawing.Size(389, 28);
			this.panelAddress.TabIndex = 41;
			// 
			// toolStrip1
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip1";
			this.toolStrip.Size = new System.Drawing.Size(389, 25);
			this.toolStrip.TabIndex = 42;
			this.toolStrip.Text = "toolStrip1";
			// 
			// tsbList
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("tsbList.Image")));
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "tsbList";
			this.toolStripButton1.Size = new System.Drawing.Size(60, 22);
			this.toolStripButton1.Text = "TreeView";
			this.toolStripButton1.Click += new System.EventHandler(this._onToolClick);
			// 
			// tsbTreeView
			// 
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("tsbTreeView.Image")));
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "tsbTreeView";
			this.toolStripButton2.Size = new System.Drawing.Size(50, 22);
			this.toolStripButton2.Text = "Grid";
			this.toolStripButton2.Click += new System.EventHandler(this._onToolResultViewClick);
			// 
			// tbSandBox
			// 
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("tbSandBox.Image")));
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "tbSandBox";
			this.toolStripButton3.Size = new System.Drawing.Size(93, 22);
			this.toolStripButton3.Text = "SandBoxes";
			this.toolStripButton3.Click += new System.EventHandler(this.tbSandBox_Click);
			// 
			// mnuPopupMenue
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem11,
            this.toolStripSeparator1,
            this.toolStripMenuItem6,
            this.toolStripMenuItem17,
            this.toolStripMenuItem20,
            this.toolStripMenuItem18,
            this.toolStripMenuItem33,
            this.toolStripMenuItem25,
            this.toolStripMenuItem19,
            this.toolStripMenuItem26,
            this.toolStripMenuItem34,
            this.toolStripMenuItem36,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripSeparator2,
            this.toolStripMenuItem9,
            this.toolStripMenuItem10,
            this.toolStripSeparator3,
            this.toolStripMenuItem12,
            this.toolStripMenuItem13,
            this.toolStripMenuItem21,
            this.toolStripSeparator4,
            this.toolStripMenuItem14,
            this.toolStripMenuItem15,
            this.toolStripSeparator5,
            this.toolStripMenuItem16,
            this.toolStripMenuItem37,
            this.toolStripMenuItem22,
            this.toolStripMenuItem23,
            this.toolStripMenuItem24,
            this.toolStripMenuItem27,
            this.toolStripMenuItem28,
            this.toolStripMenuItem31,
            this.toolStripMenuItem29,
            this.toolStripMenuItem30,
            this.toolStripMenuItem32,
            this.toolStripMenuItem35});
			this.contextMenuStrip.Name = "mnuPopupMenue";
			this.contextMenuStrip.Size = new System.Drawing.Size(234, 818);
			// 
			// mnuExportSitemap
			// 
			this.toolStripMenuItem1.Name = "mnuExportSitemap";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem1.Text = "Export Sitemap";
			this.toolStripMenuItem1.Click += new System.EventHandler(this.mnuExportSitemap_Click);
			// 
			// mnuExportList
			// 
			this.toolStripMenuItem2.Name = "mnuExportList";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem2.Text = "Export List using SPD2003 exportlist.xml";
			this.toolStripMenuItem2.Click += new System.EventHandler(this.mnuExportList_Click);
			// 
			// mnuExportListUsingXSLT
			// 
			this.toolStripMenuItem3.Name = "mnuExportListUsingXSLT";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem3.Text = "Export List using Transformation (XSLT)";
			this.toolStripMenuItem3.Click += new System.EventHandler(this.mnuExportListUsingXSLT_Click);
			// 
			// mnuExportListAll
			// 
			this.toolStripMenuItem4.Name = "mnuExportListAll";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem4.Text = "Export List using Cross XML";
			this.toolStripMenuItem4.Click += new System.EventHandler(this.mnuExportListAll_Click);
			// 
			// mnuExportColumnsOnly
			// 
			this.toolStripMenuItem5.Name = "mnuExportColumnsOnly";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem5.Text = "Export Columns Only";
			this.toolStripMenuItem5.Click += new System.EventHandler(this.mnuExportColumnsOnly_Click);
			// 
			// mnuExportSitemapAll
			// 
			this.toolStripMenuItem11.Name = "mnuExportSitemapAll";
			this.toolStripMenuItem11.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem11.Text = "Export Sitemap and list all files";
			this.toolStripMenuItem11.Click += new System.EventHandler(this.mnuExportSitemapAll_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportContentTypesOnly
			// 
			this.toolStripMenuItem6.Name = "mnuExportContentTypesOnly";
			this.toolStripMenuItem6.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem6.Text = "Export ContentTypes Only";
			this.toolStripMenuItem6.Click += new System.EventHandler(this.mnuExportContentTypesOnly_Click);
			// 
			// mnuExportListGenericVersions
			// 
			this.toolStripMenuItem17.Name = "mnuExportListGenericVersions";
			this.toolStripMenuItem17.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem17.Text = "Export List Item Versions to Excel";
			this.toolStripMenuItem17.Click += new System.EventHandler(this.mnuExportListGenericVersions_Click);
			// 
			// mnuExportContentTypesUsingSchemaXML
			// 
			this.toolStripMenuItem20.Name = "mnuExportContentTypesUsingSchemaXML";
			this.toolStripMenuItem20.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem20.Text = "Export ContentTypes using SchemaXML";
			this.toolStripMenuItem20.Click += new System.EventHandler(this.mnuExportContentTypesUsingSchemaXML_Click);
			// 
			// mnuBackupUsingCmdLet
			// 
			this.toolStripMenuItem18.Name = "mnuBackupUsingCmdLet";
			this.toolStripMenuItem18.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem18.Text = "Backup using CmdLet";
			this.toolStripMenuItem18.Click += new System.EventHandler(this.mnuBackupUsingCmdLet_Click);
			// 
			// mnuExportListViewSchema
			// 
			this.toolStripMenuItem33.Name = "mnuExportListViewSchema";
			this.toolStripMenuItem33.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem33.Text = "Export all View Schema Xml";
			this.toolStripMenuItem33.Click += new System.EventHandler(this.mnuExportListViewSchema_Click);
			// 
			// mnuImportListByColumns
			// 
			this.toolStripMenuItem25.Name = "mnuImportListByColumns";
			this.toolStripMenuItem25.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem25.Text = "Import List By Columns";
			this.toolStripMenuItem25.Click += new System.EventHandler(this.mnuImportListByColumns_Click);
			// 
			// mnuRestoreUsingCmdLet
			// 
			this.toolStripMenuItem19.Name = "mnuRestoreUsingCmdLet";
			this.toolStripMenuItem19.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem19.Text = "Restore using CmdLet";
			this.toolStripMenuItem19.Click += new System.EventHandler(this.mnuRestoreUsingCmdLet_Click);
			// 
			// mnuLoadWSPSolutionFile
			// 
			this.toolStripMenuItem26.Name = "mnuLoadWSPSolutionFile";
			this.toolStripMenuItem26.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem26.Text = "Load WSP Solution File";
			this.toolStripMenuItem26.Click += new System.EventHandler(this.mnuLoadWSPSolutionFile_Click);
			// 
			// mnuExportNavigationSchema
			// 
			this.toolStripMenuItem34.Name = "mnuExportNavigationSchema";
			this.toolStripMenuItem34.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem34.Text = "Export Navigation SchemaXml";
			this.toolStripMenuItem34.Click += new System.EventHandler(this.mnuExportNavigationSchema_Click);
			// 
			// mnuRevertContentStream
			// 
			this.toolStripMenuItem36.Name = "mnuRevertContentStream";
			this.toolStripMenuItem36.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem36.Text = "Revert Page to Site Definition";
			this.toolStripMenuItem36.Click += new System.EventHandler(this.mnuRevertContentStream_Click);
			// 
			// mnuExportAllWebLists
			// 
			this.toolStripMenuItem7.Name = "mnuExportAllWebLists";
			this.toolStripMenuItem7.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem7.Text = "Export All Lists in Web";
			this.toolStripMenuItem7.Click += new System.EventHandler(this.mnuExportAllWebLists_Click);
			// 
			// mnuExportAllSubwebLists
			// 
			this.toolStripMenuItem8.Name = "mnuExportAllSubwebLists";
			this.toolStripMenuItem8.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem8.Text = "Export All Lists in SubWebs";
			this.toolStripMenuItem8.Click += new System.EventHandler(this.mnuExportAllSubwebLists_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuVersionInformation
			// 
			this.toolStripMenuItem9.Name = "mnuVersionInformation";
			this.toolStripMenuItem9.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem9.Text = "Show Version Information";
			this.toolStripMenuItem9.Click += new System.EventHandler(this.mnuVersionInformation_Click);
			// 
			// mnuUpgradeInformation
			// 
			this.toolStripMenuItem10.Name = "mnuUpgradeInformation";
			this.toolStripMenuItem10.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem10.Text = "Check Upgrade Information";
			this.toolStripMenuItem10.Click += new System.EventHandler(this.mnuUpgradeInformation_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportFeaturesXML
			// 
			this.toolStripMenuItem12.Name = "mnuExportFeaturesXML";
			this.toolStripMenuItem12.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem12.Text = "Export Feature to xml file";
			this.toolStripMenuItem12.Click += new System.EventHandler(this.mnuExportFeaturesXML_Click);
			// 
			// tsbAbout
			// 
			this.toolStripMenuItem13.Name = "tsbAbout";
			this.toolStripMenuItem13.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem13.Text = "About...";
			this.toolStripMenuItem13.Click += new System.EventHandler(this.tsbAbout_Click);
			// 
			// mnuImportContentTypesUsingSchemaXML
			// 
			this.toolStripMenuItem21.Name = "mnuImportContentTypesUsingSchemaXML";
			this.toolStripMenuItem21.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem21.Text = "Import ContentTypes using SchemaXML";
			this.toolStripMenuItem21.Click += new System.EventHandler(this.mnuImportContentTypesUsingSchemaXML_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListSchemaXML
			// 
			this.toolStripMenuItem14.Name = "mnuExportListSchemaXML";
			this.toolStripMenuItem14.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem14.Text = "Export List SchemaXML";
			this.toolStripMenuItem14.Click += new System.EventHandler(this.mnuExportListSchemaXML_Click);
			// 
			// mnuExportListByColumns
			// 
			this.toolStripMenuItem15.Name = "mnuExportListByColumns";
			this.toolStripMenuItem15.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem15.Text = "Export List by Columns";
			this.toolStripMenuItem15.Click += new System.EventHandler(this.mnuExportListByColumns_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListItemsCSV
			// 
			this.toolStripMenuItem16.Name = "mnuExportListItemsCSV";
			this.toolStripMenuItem16.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem16.Text = "Export List Items as CSV file";
			this.toolStripMenuItem16.Click += new System.EventHandler(this.mnuExportListItemsCSV_Click);
			// 
			// mnuImportListItemsCSV
			// 
			this.toolStripMenuItem37.Name = "mnuImportListItemsCSV";
			this.toolStripMenuItem37.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem37.Text = "Import List Items from a CSV File";
			this.toolStripMenuItem37.Click += new System.EventHandler(this.mnuImportListItemsCSV_Click);
			// 
			// mnuExportContentTypesUsingSimpleXML
			// 
			this.toolStripMenuItem22.Name = "mnuExportContentTypesUsingSimpleXML";
			this.toolStripMenuItem22.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem22.Text = "Export ContentTypes using SimpleXML";
			this.toolStripMenuItem22.Click += new System.EventHandler(this.mnuExportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportContentTypesUsingSimpleXML
			// 
			this.toolStripMenuItem23.Name = "mnuImportContentTypesUsingSimpleXML";
			this.toolStripMenuItem23.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem23.Text = "Import ContentTypes using SimpleXML";
			this.toolStripMenuItem23.Click += new System.EventHandler(this.mnuImportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportListSchemaXML
			// 
			this.toolStripMenuItem24.Name = "mnuImportListSchemaXML";
			this.toolStripMenuItem24.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem24.Text = "Import List using SchemaXML";
			this.toolStripMenuItem24.Click += new System.EventHandler(this.mnuImportListSchemaXML_Click);
			// 
			// mnuRetractWSPSolutionFile
			// 
			this.toolStripMenuItem27.Name = "mnuRetractWSPSolutionFile";
			this.toolStripMenuItem27.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem27.Text = "Retract WSP Solution File";
			this.toolStripMenuItem27.Click += new System.EventHandler(this.mnuRetractWSPSolutionFile_Click);
			// 
			// mnuOpenSetupPath
			// 
			this.toolStripMenuItem28.Name = "mnuOpenSetupPath";
			this.toolStripMenuItem28.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem28.Text = "Open SetupPath Of Local Computer";
			this.toolStripMenuItem28.Click += new System.EventHandler(this.mnuOpenSetupPath_Click);
			// 
			// mnuImportListItemsSimpleXML
			// 
			this.toolStripMenuItem31.Name = "mnuImportListItemsSimpleXML";
			this.toolStripMenuItem31.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem31.Text = "Import List Items from a SimpleXML";
			this.toolStripMenuItem31.Click += new System.EventHandler(this.mnuImportListItemsSimpleXML_Click);
			// 
			// mnuExportBasePermissionXml
			// 
			this.toolStripMenuItem29.Name = "mnuExportBasePermissionXml";
			this.toolStripMenuItem29.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem29.Text = "Export Base Permission Xml";
			this.toolStripMenuItem29.Click += new System.EventHandler(this.mnuExportBasePermissionXml_Click);
			// 
			// mnuShowProperties
			// 
			this.toolStripMenuItem30.Name = "mnuShowProperties";
			this.toolStripMenuItem30.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem30.Text = "Properties";
			this.toolStripMenuItem30.Click += new System.EventHandler(this.mnuShowProperties_Click);
			// 
			// mnuCalcSize
			// 
			this.toolStripMenuItem32.Name = "mnuCalcSize";
			this.toolStripMenuItem32.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem32.Text = "Show Size";
			this.toolStripMenuItem32.Click += new System.EventHandler(this.mnuCalcSize_Click);
			// 
			// mnuRefreshMossItem
			// 
			this.toolStripMenuItem35.Name = "mnuRefreshMossItem";
			this.toolStripMenuItem35.Size = new System.Drawing.Size(233, 22);
			this.toolStripMenuItem35.Text = "Refresh";
			this.toolStripMenuItem35.Click += new System.EventHandler(this.mnuRefreshMossItem_Click);
			// 
			// SPSiteExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.panelAddress);
			this.Controls.Add(this.toolStrip);
			this.Name = "SPSiteExplorer";
			this.Size = new System.Drawing.Size(389, 326);
			this.Load += new System.EventHandler(this._SPSiteExplorerLoad);
			this.panelAddress.ResumeLayout(false);
			this.panelAddress.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

		#region private void mnuShowProperties_Click( object sender, EventArgs e )

		/// <summary>
		/// Only SPWeb, SPList and SPFolder tags are bound, so SPSite and SPFile nodes do nothing
		/// here.
		/// </summary>
		private void mnuShowProperties_Click( object sender, EventArgs e )
		{
			if (treeView.SelectedNode == null || treeView.SelectedNode.Tag == null)
				return;

			if (
				treeView.SelectedNode.Tag is SPWeb
				|| treeView.SelectedNode.Tag is SPList
				|| treeView.SelectedNode.Tag is SPFolder
				)
				this.BindProperties(treeView.SelectedNode.Tag);
		}
		#endregion

		#region private void mnuCalcSize_Click( object sender, EventArgs e )

		/// <summary>
		/// Unlike Properties, size is also offered for SPSite nodes. Any other Tag type is ignored
		/// silently.
		/// </summary>
		private void mnuCalcSize_Click( object sender, EventArgs e )
		{
			if (treeView.SelectedNode == null || treeView.SelectedNode.Tag == null)
				return;

			if (
				treeView.SelectedNode.Tag is SPSite
				|| treeView.SelectedNode.Tag is SPWeb
				|| treeView.SelectedNode.Tag is SPList
				|| treeView.SelectedNode.Tag is SPFolder
				)
				this.CalculateFilesSize(treeView.SelectedNode.Tag);
		}
		#endregion

		#region private void mnuRefreshMossItem_Click( object sender, EventArgs e )

		/// <summary>
		/// The "Containing Files" node is recognised by its label text, so changing that label
		/// where the node is built stops it from refreshing. Its Tag must still be non-null to get
		/// past the check above.
		/// </summary>
		private void mnuRefreshMossItem_Click( object sender, EventArgs e )
		{
			if (treeView.SelectedNode == null || treeView.SelectedNode.Tag == null)
				return;

			if (
				treeView.SelectedNode.Tag is SPWeb
				|| treeView.SelectedNode.Tag is SPList
				|| treeView.SelectedNode.Tag is SPFolder
				|| treeView.SelectedNode.Text == "Containing Files"
				)
				this.RefreshItem(treeView.SelectedNode, treeView.SelectedNode.Tag);
		}
		#endregion

		#region private void mnuRevertContentStream_Click( object sender, EventArgs e )

		/// <summary>
		/// Only files whose status is Customized are reverted. RevertContentStream discards the
		/// stored customized content so the page is served from its site definition again.
		/// </summary>
		private void mnuRevertContentStream_Click( object sender, EventArgs e )
		{
			if (treeView.SelectedNode == null || treeView.SelectedNode.Tag == null)
				return;

			if (!(treeView.SelectedNode.Tag is SPFile))
				return;

			try
			{
				SPFile file = treeView.SelectedNode.Tag as SPFile;
				// A file without a list item is left alone and no message is shown.
				if (file == null || file.Item == null)
					return;

				// A status of None means the page cannot be customized at all. Uncustomized means
				// it still follows the site definition, so there is nothing to revert.
				if (file.CustomizedPageStatus == SPCustomizedPageStatus.None)
					MessageBox.Show("This file cannot be customized.");
				else if (file.CustomizedPageStatus == SPCustomizedPageStatus.Uncustomized)
					MessageBox.Show("This file is not customized.");
				else if (file.CustomizedPageStatus == SPCustomizedPageStatus.Customized)
				{
					file.RevertContentStream();
					MessageBox.Show("The file has been reverted to its site definition.");
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from RevertContentStream, is shown in full rather
				// than rethrown.
				MessageBox.Show(ex.ToString());
			}
		}
		#endregion

		#region private void mnuImportListItemsCSV_Click( object sender, EventArgs e )

		/// <summary>
		/// Adds one item per row of a CSV file whose first row names the fields; a file whose
		/// first row names none of the list's fields adds nothing.
		/// </summary>
		private void mnuImportListItemsCSV_Click( object sender, EventArgs e )
		{
			SPList list = SelectedList();
			if (list == null)
				return;
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "CSV Files (*.csv)|*.csv";
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				List<List<string>> rows = ReadCsvFile(dialog.FileName);
				if (rows.Count == 0 || !rows[0].Exists(list.Fields.ContainsField))
				{
					MessageBox.Show(string.Format("The file names no column of {0}.", list.Title));
					return;
				}
				for (int i = 1; i < rows.Count; i++)
				{
					Dictionary<string, string> values = new Dictionary<string, string>();
					for (int j = 0; j < rows[0].Count && j < rows[i].Count; j++)
						values[rows[0][j]] = rows[i][j];
					AddListItem(list, values);
				}
				MessageBox.Show(string.Format("{0} items added to {1}.", Math.Max(rows.Count - 1, 0), list.Title));
			}
		}
		#endregion

		#region public class ConstructorInfo

		/// <summary>
		/// Inside SPSiteExplorer, an unqualified ConstructorInfo means this wrapper, so the
		/// reflection type must be written fully qualified.
		/// </summary>
		public class ConstructorInfo {
			System.Reflection.ConstructorInfo _CI;

			public ConstructorInfo(System.Reflection.ConstructorInfo ci) {
				_CI = ci;
			}

			public System.Reflection.ConstructorInfo CI {
				get {
					return _CI;
				}
				set {
					_CI = value;
				}
			}

			/// <summary>
			/// A constructor taking (string url, int n) gives "url (System.String), n
			/// (System.Int32), ". The result is empty when _CI is null or the constructor has no
			/// parameters.
			/// </summary>
			public override string ToString() {
				string ret = string.Empty;
				if (_CI != null) {
					StringBuilder buf = new StringBuilder();
					foreach (ParameterInfo pi in _CI.GetParameters()) {
						buf.AppendFormat("{0} ({1}), ", pi.Name, pi.ParameterType);
					}
					ret = buf.ToString();
				}
				return ret;
			}
		}
		#endregion

		#region protected class ContentTypeGroup

		/// <summary>
		/// ToString returns the group name so a tree node can show this object directly. Keys in
		/// ContentTypes are unique, and adding an existing key throws ArgumentException.
		/// </summary>
		protected class ContentTypeGroup {
			string _GroupName;
			SortedList<string, string> _ContentTypes;

			public ContentTypeGroup(string GroupName) {
				_GroupName = GroupName;
				this.ContentTypes = new SortedList<string, string>();
			}
			public string GroupName {
				get { return _GroupName; }
				set { _GroupName = value; }
			}
			public SortedList<string, string> ContentTypes {
				get {
					return _ContentTypes;
				}
				set {
					_ContentTypes = value;
				}
			}

			public override string ToString() {
				return _GroupName;
			}
		}
		#endregion

		#region protected class FieldGroup

		/// <summary>
		/// This class is used as a dummy class in the TreeViewlist to group columns (SPFields)
		/// </summary>
		protected class FieldGroup {
			string _GroupName;
			/// <summary>
			/// Field keys are unique within a group, and adding a duplicate key throws
			/// ArgumentException.
			/// </summary>
			SortedList<string, string> _Fields;

			/// <summary>
			/// Constructor of the FieldGroup class to place SPFields in the correct TreeViewList
			/// </summary>
			/// <param name="GroupName">Name of the group for this object</param>
			public FieldGroup(string GroupName) {
				_GroupName = GroupName;
				_Fields = new SortedList<string, string>();
			}
			/// <summary>
			/// name of the group
			/// </summary>
			public string GroupName {
				get { return _GroupName; }
				set { _GroupName = value; }
			}
			/// <summary>
			/// SortedList of the Fields, that are t this group.
			/// </summary>
			public SortedList<string, string> Fields {
				get { return _Fields; }
				set { _Fields = value; }
			}
			/// <summary>
			/// override of the standard ToString() for usage in the treeview node label
			/// </summary>
			/// <returns></returns>
			public override string ToString() {
				return _GroupName;
			}
		}
		#endregion

		#region public class SPSiteExplorerProperties

		/// <summary>
		/// Properties of the SPSiteExplorer class
		/// </summary>
		public class SPSiteExplorerProperties
		{
			/// <summary>
			/// Each initializer must match the property's [DefaultValue]. The designer and property
			/// grid use that attribute to decide what counts as changed and what Reset restores.
			/// </summary>
			bool _UseWebServices = false;
			bool _AllowUpdateProperties = false;
            bool _UseElevatedPrivileges = false;
            bool _ExportColumnsUseSchemaXML = true;
            bool _ExportContentTypesUseSchemaXML = false;
            bool _ExportListUseSchemaXML = false;
            bool _ExportContentTypesUseSimpleXML = false;
            /// <summary>
            /// The setter stores any value unchecked. Per the summary, 0 means all levels are
            /// retrieved.
            /// </summary>
            Int32 _MaxSubSiteLevelAutoRetrieve = 1;

			public SPSiteExplorerProperties()
			{

			}

			/// <summary>
			/// Columns in a list will saved using schemaXML instead of using SPD2003 format (see HTML in description property)
			/// </summary>
			[DefaultValue(true)]
			public bool ExportColumnsUseSchemaXML
			{
				get
				{
					return this._ExportColumnsUseSchemaXML;
				}
				set
				{
					this._ExportColumnsUseSchemaXML = value;
				}
			}


			/// <summary>
			/// if true exports ContentTypes using SchemaXML
			/// </summary>
			[DefaultValue(false)]
			public bool ExportContentTypesUseSchemaXML
			{
				get
				{
					return this._ExportContentTypesUseSchemaXML;
				}
				set
				{
					this._ExportContentTypesUseSchemaXML = value;
				}
			}


			/// <summary>
			/// if true exports whole list using SchemaXML instead of using SPD2003 format
			/// </summary>
			[DefaultValue(false)]
			[Description("If true, the exported file cannot be used as import file later.")]
			public bool ExportListUseSchemaXML
			{
				get
				{
					return this._ExportListUseSchemaXML;
				}
				set
				{
					this._ExportListUseSchemaXML = value;
				}
			}


			///<summary>
			/// if true create simple XML file for use in MOSS feature or import wizard
			///</summary>
			[Description("If true, create simple XML file for use in MOSS feature.\n Else create XML file to use in MOSSTools import feature.")]
			[DefaultValue(false)]
			public bool ExportContentTypesUseSimpleXML
			{
				get
				{
					return this._ExportContentTypesUseSimpleXML;
				}
				set
				{
					this._ExportContentTypesUseSimpleXML = value;
				}
			}


			/// <summary>
			/// number of subsites retrieved automatically or using the PlusNode (default=1, 0=retrieve all) 
			/// </summary>
			[DefaultValue(1)]
			public Int32 MaxSubSiteLevelAutoRetrieve
			{
				get
				{
					return this._MaxSubSiteLevelAutoRetrieve;
				}
				set
				{
					this._MaxSubSiteLevelAutoRetrieve = value;
				}
			}

			/// <summary>
			/// if true use SPD2003 WebServices instead of WSS Api's (Default=false)
			/// </summary>
			[DefaultValue(false)]
			public bool UseWebServices
			{
				get
				{
					return _UseWebServices;
				}
				set
				{
					_UseWebServices = value;
				}
			}
			/// <summary>
			/// if true allows to update SPFields (used in tools DesignChecker2.0, but is not activated yet)
			/// </summary>
			[DefaultValue(false)]
			public bool AllowUpdateProperties
			{
				get
				{
					return _AllowUpdateProperties;
				}
				set
				{
					_AllowUpdateProperties = value;
				}
			}
            /// <summary>
            /// if true allows to get unprotected information like unique permissions
            /// </summary>
            [DefaultValue(false)]
            public bool UseElevatedPrivileges
            {
                get
                {
                    return _UseElevatedPrivileges;
                }
                set
                {
                    _UseElevatedPrivileges = value;
                }
            }
            
		}

		#endregion
	}
}
