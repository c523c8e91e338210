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
			this.tsbList = new System.Windows.Forms.ToolStripButton();
			this.tsbGrid = new System.Windows.Forms.ToolStripButton();
			this.tbSandBox = new System.Windows.Forms.ToolStripButton();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuExportSitemap = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportList = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportListUsingXSLT = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportListAll = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportColumnsOnly = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportSitemapAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExportContentTypesOnly = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportListGenericVersions = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportContentTypesUsingSchemaXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuBackupUsingCmdLet = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportListViewSchema = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportListByColumns = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRestoreUsingCmdLet = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuLoadWSPSolutionFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportNavigationSchema = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRevertContentStream = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportAllWebLists = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportAllSubwebLists = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuVersionInformation = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuUpgradeInformation = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExportFeaturesXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportContentTypesUsingSchemaXML = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExportListSchemaXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportListByColumns = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExportListItemsCSV = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportListItemsCSV = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportContentTypesUsingSimpleXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportContentTypesUsingSimpleXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportListSchemaXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRetractWSPSolutionFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOpenSetupPath = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImportListItemsSimpleXML = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExportBasePermissionXml = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuShowProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCalcSize = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRefreshMossItem = new System.Windows.Forms.ToolStripMenuItem();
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
			this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._onTreeNodeMouseClick);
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
            this.tsbList,
            this.tsbGrid,
            this.tbSandBox});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip1";
			this.toolStrip.Size = new System.Drawing.Size(389, 25);
			this.toolStrip.TabIndex = 42;
			this.toolStrip.Text = "toolStrip1";
			// 
			// tsbList
			// 
			this.tsbList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbList.Image = ((System.Drawing.Image)(resources.GetObject("tsbList.Image")));
			this.tsbList.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbList.Name = "tsbList";
			this.tsbList.Size = new System.Drawing.Size(60, 22);
			this.tsbList.Text = "TreeView";
			this.tsbList.Click += new System.EventHandler(this._onToolClick);
			// 
			// tsbTreeView
			// 
			this.tsbGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbGrid.Image = ((System.Drawing.Image)(resources.GetObject("tsbTreeView.Image")));
			this.tsbGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbGrid.Name = "tsbTreeView";
			this.tsbGrid.Size = new System.Drawing.Size(50, 22);
			this.tsbGrid.Text = "Grid";
			this.tsbGrid.Click += new System.EventHandler(this._onToolResultViewClick);
			// 
			// tbSandBox
			// 
			this.tbSandBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tbSandBox.Image = ((System.Drawing.Image)(resources.GetObject("tbSandBox.Image")));
			this.tbSandBox.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbSandBox.Name = "tbSandBox";
			this.tbSandBox.Size = new System.Drawing.Size(93, 22);
			this.tbSandBox.Text = "SandBoxes";
			this.tbSandBox.Click += new System.EventHandler(this.tbSandBox_Click);
			// 
			// mnuPopupMenue
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuExportSitemap,
            this.mnuExportList,
            this.mnuExportListUsingXSLT,
            this.mnuExportListAll,
            this.mnuExportColumnsOnly,
            this.mnuExportSitemapAll,
            this.toolStripSeparator1,
            this.mnuExportContentTypesOnly,
            this.mnuExportListGenericVersions,
            this.mnuExportContentTypesUsingSchemaXML,
            this.mnuBackupUsingCmdLet,
            this.mnuExportListViewSchema,
            this.mnuImportListByColumns,
            this.mnuRestoreUsingCmdLet,
            this.mnuLoadWSPSolutionFile,
            this.mnuExportNavigationSchema,
            this.mnuRevertContentStream,
            this.mnuExportAllWebLists,
            this.mnuExportAllSubwebLists,
            this.toolStripSeparator2,
            this.mnuVersionInformation,
            this.mnuUpgradeInformation,
            this.toolStripSeparator3,
            this.mnuExportFeaturesXML,
            this.mnuAbout,
            this.mnuImportContentTypesUsingSchemaXML,
            this.toolStripSeparator4,
            this.mnuExportListSchemaXML,
            this.mnuExportListByColumns,
            this.toolStripSeparator5,
            this.mnuExportListItemsCSV,
            this.mnuImportListItemsCSV,
            this.mnuExportContentTypesUsingSimpleXML,
            this.mnuImportContentTypesUsingSimpleXML,
            this.mnuImportListSchemaXML,
            this.mnuRetractWSPSolutionFile,
            this.mnuOpenSetupPath,
            this.mnuImportListItemsSimpleXML,
            this.mnuExportBasePermissionXml,
            this.mnuShowProperties,
            this.mnuCalcSize,
            this.mnuRefreshMossItem});
			this.contextMenuStrip.Name = "mnuPopupMenue";
			this.contextMenuStrip.Size = new System.Drawing.Size(234, 818);
			// 
			// mnuExportSitemap
			// 
			this.mnuExportSitemap.Name = "mnuExportSitemap";
			this.mnuExportSitemap.Size = new System.Drawing.Size(233, 22);
			this.mnuExportSitemap.Text = "Export Sitemap";
			this.mnuExportSitemap.Click += new System.EventHandler(this.mnuExportSitemap_Click);
			// 
			// mnuExportList
			// 
			this.mnuExportList.Name = "mnuExportList";
			this.mnuExportList.Size = new System.Drawing.Size(233, 22);
			this.mnuExportList.Text = "Export List using SPD2003 exportlist.xml";
			this.mnuExportList.Click += new System.EventHandler(this.mnuExportList_Click);
			// 
			// mnuExportListUsingXSLT
			// 
			this.mnuExportListUsingXSLT.Name = "mnuExportListUsingXSLT";
			this.mnuExportListUsingXSLT.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListUsingXSLT.Text = "Export List using Transformation (XSLT)";
			this.mnuExportListUsingXSLT.Click += new System.EventHandler(this.mnuExportListUsingXSLT_Click);
			// 
			// mnuExportListAll
			// 
			this.mnuExportListAll.Name = "mnuExportListAll";
			this.mnuExportListAll.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListAll.Text = "Export List using Cross XML";
			this.mnuExportListAll.Click += new System.EventHandler(this.mnuExportListAll_Click);
			// 
			// mnuExportColumnsOnly
			// 
			this.mnuExportColumnsOnly.Name = "mnuExportColumnsOnly";
			this.mnuExportColumnsOnly.Size = new System.Drawing.Size(233, 22);
			this.mnuExportColumnsOnly.Text = "Export Columns Only";
			this.mnuExportColumnsOnly.Click += new System.EventHandler(this.mnuExportColumnsOnly_Click);
			// 
			// mnuExportSitemapAll
			// 
			this.mnuExportSitemapAll.Name = "mnuExportSitemapAll";
			this.mnuExportSitemapAll.Size = new System.Drawing.Size(233, 22);
			this.mnuExportSitemapAll.Text = "Export Sitemap and list all files";
			this.mnuExportSitemapAll.Click += new System.EventHandler(this.mnuExportSitemapAll_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportContentTypesOnly
			// 
			this.mnuExportContentTypesOnly.Name = "mnuExportContentTypesOnly";
			this.mnuExportContentTypesOnly.Size = new System.Drawing.Size(233, 22);
			this.mnuExportContentTypesOnly.Text = "Export ContentTypes Only";
			this.mnuExportContentTypesOnly.Click += new System.EventHandler(this.mnuExportContentTypesOnly_Click);
			// 
			// mnuExportListGenericVersions
			// 
			this.mnuExportListGenericVersions.Name = "mnuExportListGenericVersions";
			this.mnuExportListGenericVersions.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListGenericVersions.Text = "Export List Item Versions to Excel";
			this.mnuExportListGenericVersions.Click += new System.EventHandler(this.mnuExportListGenericVersions_Click);
			// 
			// mnuExportContentTypesUsingSchemaXML
			// 
			this.mnuExportContentTypesUsingSchemaXML.Name = "mnuExportContentTypesUsingSchemaXML";
			this.mnuExportContentTypesUsingSchemaXML.Size = new System.Drawing.Size(233, 22);
			this.mnuExportContentTypesUsingSchemaXML.Text = "Export ContentTypes using SchemaXML";
			this.mnuExportContentTypesUsingSchemaXML.Click += new System.EventHandler(this.mnuExportContentTypesUsingSchemaXML_Click);
			// 
			// mnuBackupUsingCmdLet
			// 
			this.mnuBackupUsingCmdLet.Name = "mnuBackupUsingCmdLet";
			this.mnuBackupUsingCmdLet.Size = new System.Drawing.Size(233, 22);
			this.mnuBackupUsingCmdLet.Text = "Backup using CmdLet";
			this.mnuBackupUsingCmdLet.Click += new System.EventHandler(this.mnuBackupUsingCmdLet_Click);
			// 
			// mnuExportListViewSchema
			// 
			this.mnuExportListViewSchema.Name = "mnuExportListViewSchema";
			this.mnuExportListViewSchema.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListViewSchema.Text = "Export all View Schema Xml";
			this.mnuExportListViewSchema.Click += new System.EventHandler(this.mnuExportListViewSchema_Click);
			// 
			// mnuImportListByColumns
			// 
			this.mnuImportListByColumns.Name = "mnuImportListByColumns";
			this.mnuImportListByColumns.Size = new System.Drawing.Size(233, 22);
			this.mnuImportListByColumns.Text = "Import List By Columns";
			this.mnuImportListByColumns.Click += new System.EventHandler(this.mnuImportListByColumns_Click);
			// 
			// mnuRestoreUsingCmdLet
			// 
			this.mnuRestoreUsingCmdLet.Name = "mnuRestoreUsingCmdLet";
			this.mnuRestoreUsingCmdLet.Size = new System.Drawing.Size(233, 22);
			this.mnuRestoreUsingCmdLet.Text = "Restore using CmdLet";
			this.mnuRestoreUsingCmdLet.Click += new System.EventHandler(this.mnuRestoreUsingCmdLet_Click);
			// 
			// mnuLoadWSPSolutionFile
			// 
			this.mnuLoadWSPSolutionFile.Name = "mnuLoadWSPSolutionFile";
			this.mnuLoadWSPSolutionFile.Size = new System.Drawing.Size(233, 22);
			this.mnuLoadWSPSolutionFile.Text = "Load WSP Solution File";
			this.mnuLoadWSPSolutionFile.Click += new System.EventHandler(this.mnuLoadWSPSolutionFile_Click);
			// 
			// mnuExportNavigationSchema
			// 
			this.mnuExportNavigationSchema.Name = "mnuExportNavigationSchema";
			this.mnuExportNavigationSchema.Size = new System.Drawing.Size(233, 22);
			this.mnuExportNavigationSchema.Text = "Export Navigation SchemaXml";
			this.mnuExportNavigationSchema.Click += new System.EventHandler(this.mnuExportNavigationSchema_Click);
			// 
			// mnuRevertContentStream
			// 
			this.mnuRevertContentStream.Name = "mnuRevertContentStream";
			this.mnuRevertContentStream.Size = new System.Drawing.Size(233, 22);
			this.mnuRevertContentStream.Text = "Revert Page to Site Definition";
			this.mnuRevertContentStream.Click += new System.EventHandler(this.mnuRevertContentStream_Click);
			// 
			// mnuExportAllWebLists
			// 
			this.mnuExportAllWebLists.Name = "mnuExportAllWebLists";
			this.mnuExportAllWebLists.Size = new System.Drawing.Size(233, 22);
			this.mnuExportAllWebLists.Text = "Export All Lists in Web";
			this.mnuExportAllWebLists.Click += new System.EventHandler(this.mnuExportAllWebLists_Click);
			// 
			// mnuExportAllSubwebLists
			// 
			this.mnuExportAllSubwebLists.Name = "mnuExportAllSubwebLists";
			this.mnuExportAllSubwebLists.Size = new System.Drawing.Size(233, 22);
			this.mnuExportAllSubwebLists.Text = "Export All Lists in SubWebs";
			this.mnuExportAllSubwebLists.Click += new System.EventHandler(this.mnuExportAllSubwebLists_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuVersionInformation
			// 
			this.mnuVersionInformation.Name = "mnuVersionInformation";
			this.mnuVersionInformation.Size = new System.Drawing.Size(233, 22);
			this.mnuVersionInformation.Text = "Show Version Information";
			this.mnuVersionInformation.Click += new System.EventHandler(this.mnuVersionInformation_Click);
			// 
			// mnuUpgradeInformation
			// 
			this.mnuUpgradeInformation.Name = "mnuUpgradeInformation";
			this.mnuUpgradeInformation.Size = new System.Drawing.Size(233, 22);
			this.mnuUpgradeInformation.Text = "Check Upgrade Information";
			this.mnuUpgradeInformation.Click += new System.EventHandler(this.mnuUpgradeInformation_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportFeaturesXML
			// 
			this.mnuExportFeaturesXML.Name = "mnuExportFeaturesXML";
			this.mnuExportFeaturesXML.Size = new System.Drawing.Size(233, 22);
			this.mnuExportFeaturesXML.Text = "Export Feature to xml file";
			this.mnuExportFeaturesXML.Click += new System.EventHandler(this.mnuExportFeaturesXML_Click);
			// 
			// tsbAbout
			// 
			this.mnuAbout.Name = "tsbAbout";
			this.mnuAbout.Size = new System.Drawing.Size(233, 22);
			this.mnuAbout.Text = "About...";
			this.mnuAbout.Click += new System.EventHandler(this.tsbAbout_Click);
			// 
			// mnuImportContentTypesUsingSchemaXML
			// 
			this.mnuImportContentTypesUsingSchemaXML.Name = "mnuImportContentTypesUsingSchemaXML";
			this.mnuImportContentTypesUsingSchemaXML.Size = new System.Drawing.Size(233, 22);
			this.mnuImportContentTypesUsingSchemaXML.Text = "Import ContentTypes using SchemaXML";
			this.mnuImportContentTypesUsingSchemaXML.Click += new System.EventHandler(this.mnuImportContentTypesUsingSchemaXML_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListSchemaXML
			// 
			this.mnuExportListSchemaXML.Name = "mnuExportListSchemaXML";
			this.mnuExportListSchemaXML.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListSchemaXML.Text = "Export List SchemaXML";
			this.mnuExportListSchemaXML.Click += new System.EventHandler(this.mnuExportListSchemaXML_Click);
			// 
			// mnuExportListByColumns
			// 
			this.mnuExportListByColumns.Name = "mnuExportListByColumns";
			this.mnuExportListByColumns.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListByColumns.Text = "Export List by Columns";
			this.mnuExportListByColumns.Click += new System.EventHandler(this.mnuExportListByColumns_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListItemsCSV
			// 
			this.mnuExportListItemsCSV.Name = "mnuExportListItemsCSV";
			this.mnuExportListItemsCSV.Size = new System.Drawing.Size(233, 22);
			this.mnuExportListItemsCSV.Text = "Export List Items as CSV file";
			this.mnuExportListItemsCSV.Click += new System.EventHandler(this.mnuExportListItemsCSV_Click);
			// 
			// mnuImportListItemsCSV
			// 
			this.mnuImportListItemsCSV.Name = "mnuImportListItemsCSV";
			this.mnuImportListItemsCSV.Size = new System.Drawing.Size(233, 22);
			this.mnuImportListItemsCSV.Text = "Import List Items from a CSV File";
			this.mnuImportListItemsCSV.Click += new System.EventHandler(this.mnuImportListItemsCSV_Click);
			// 
			// mnuExportContentTypesUsingSimpleXML
			// 
			this.mnuExportContentTypesUsingSimpleXML.Name = "mnuExportContentTypesUsingSimpleXML";
			this.mnuExportContentTypesUsingSimpleXML.Size = new System.Drawing.Size(233, 22);
			this.mnuExportContentTypesUsingSimpleXML.Text = "Export ContentTypes using SimpleXML";
			this.mnuExportContentTypesUsingSimpleXML.Click += new System.EventHandler(this.mnuExportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportContentTypesUsingSimpleXML
			// 
			this.mnuImportContentTypesUsingSimpleXML.Name = "mnuImportContentTypesUsingSimpleXML";
			this.mnuImportContentTypesUsingSimpleXML.Size = new System.Drawing.Size(233, 22);
			this.mnuImportContentTypesUsingSimpleXML.Text = "Import ContentTypes using SimpleXML";
			this.mnuImportContentTypesUsingSimpleXML.Click += new System.EventHandler(this.mnuImportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportListSchemaXML
			// 
			this.mnuImportListSchemaXML.Name = "mnuImportListSchemaXML";
			this.mnuImportListSchemaXML.Size = new System.Drawing.Size(233, 22);
			this.mnuImportListSchemaXML.Text = "Import List using SchemaXML";
			this.mnuImportListSchemaXML.Click += new System.EventHandler(this.mnuImportListSchemaXML_Click);
			// 
			// mnuRetractWSPSolutionFile
			// 
			this.mnuRetractWSPSolutionFile.Name = "mnuRetractWSPSolutionFile";
			this.mnuRetractWSPSolutionFile.Size = new System.Drawing.Size(233, 22);
			this.mnuRetractWSPSolutionFile.Text = "Retract WSP Solution File";
			this.mnuRetractWSPSolutionFile.Click += new System.EventHandler(this.mnuRetractWSPSolutionFile_Click);
			// 
			// mnuOpenSetupPath
			// 
			this.mnuOpenSetupPath.Name = "mnuOpenSetupPath";
			this.mnuOpenSetupPath.Size = new System.Drawing.Size(233, 22);
			this.mnuOpenSetupPath.Text = "Open SetupPath Of Local Computer";
			this.mnuOpenSetupPath.Click += new System.EventHandler(this.mnuOpenSetupPath_Click);
			// 
			// mnuImportListItemsSimpleXML
			// 
			this.mnuImportListItemsSimpleXML.Name = "mnuImportListItemsSimpleXML";
			this.mnuImportListItemsSimpleXML.Size = new System.Drawing.Size(233, 22);
			this.mnuImportListItemsSimpleXML.Text = "Import List Items from a SimpleXML";
			this.mnuImportListItemsSimpleXML.Click += new System.EventHandler(this.mnuImportListItemsSimpleXML_Click);
			// 
			// mnuExportBasePermissionXml
			// 
			this.mnuExportBasePermissionXml.Name = "mnuExportBasePermissionXml";
			this.mnuExportBasePermissionXml.Size = new System.Drawing.Size(233, 22);
			this.mnuExportBasePermissionXml.Text = "Export Base Permission Xml";
			this.mnuExportBasePermissionXml.Click += new System.EventHandler(this.mnuExportBasePermissionXml_Click);
			// 
			// mnuShowProperties
			// 
			this.mnuShowProperties.Name = "mnuShowProperties";
			this.mnuShowProperties.Size = new System.Drawing.Size(233, 22);
			this.mnuShowProperties.Text = "Properties";
			this.mnuShowProperties.Click += new System.EventHandler(this.mnuShowProperties_Click);
			// 
			// mnuCalcSize
			// 
			this.mnuCalcSize.Name = "mnuCalcSize";
			this.mnuCalcSize.Size = new System.Drawing.Size(233, 22);
			this.mnuCalcSize.Text = "Show Size";
			this.mnuCalcSize.Click += new System.EventHandler(this.mnuCalcSize_Click);
			// 
			// mnuRefreshMossItem
			// 
			this.mnuRefreshMossItem.Name = "mnuRefreshMossItem";
			this.mnuRefreshMossItem.Size = new System.Drawing.Size(233, 22);
			this.mnuRefreshMossItem.Text = "Refresh";
			this.mnuRefreshMossItem.Click += new System.EventHandler(this.mnuRefreshMossItem_Click);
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
