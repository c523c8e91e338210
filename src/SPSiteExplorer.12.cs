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
			if (disposing && (sn != null)) {
				sn.Dispose();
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
			this.sn = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MOSSControls.SPSiteExplorer));
			this.so = new System.Windows.Forms.TreeView();
			this.st = new System.Windows.Forms.ImageList(this.sn);
			this.sq = new System.Windows.Forms.TextBox();
			this.sp = new System.Windows.Forms.Button();
			this.sr = new System.Windows.Forms.Label();
			this.ss = new System.Windows.Forms.Panel();
			this.su = new System.Windows.Forms.ToolStrip();
			this.sv = new System.Windows.Forms.ToolStripButton();
			this.sw = new System.Windows.Forms.ToolStripButton();
			this.ty = new System.Windows.Forms.ToolStripButton();
			this.sx = new System.Windows.Forms.ContextMenuStrip(this.sn);
			this.sy = new System.Windows.Forms.ToolStripMenuItem();
			this.sz = new System.Windows.Forms.ToolStripMenuItem();
			this.ta = new System.Windows.Forms.ToolStripMenuItem();
			this.tb = new System.Windows.Forms.ToolStripMenuItem();
			this.tc = new System.Windows.Forms.ToolStripMenuItem();
			this.ti = new System.Windows.Forms.ToolStripMenuItem();
			this.tk = new System.Windows.Forms.ToolStripSeparator();
			this.td = new System.Windows.Forms.ToolStripMenuItem();
			this.tt = new System.Windows.Forms.ToolStripMenuItem();
			this.tw = new System.Windows.Forms.ToolStripMenuItem();
			this.tu = new System.Windows.Forms.ToolStripMenuItem();
			this.uk = new System.Windows.Forms.ToolStripMenuItem();
			this.uc = new System.Windows.Forms.ToolStripMenuItem();
			this.tv = new System.Windows.Forms.ToolStripMenuItem();
			this.ud = new System.Windows.Forms.ToolStripMenuItem();
			this.ul = new System.Windows.Forms.ToolStripMenuItem();
			this.un = new System.Windows.Forms.ToolStripMenuItem();
			this.te = new System.Windows.Forms.ToolStripMenuItem();
			this.tf = new System.Windows.Forms.ToolStripMenuItem();
			this.tl = new System.Windows.Forms.ToolStripSeparator();
			this.tg = new System.Windows.Forms.ToolStripMenuItem();
			this.th = new System.Windows.Forms.ToolStripMenuItem();
			this.tm = new System.Windows.Forms.ToolStripSeparator();
			this.tj = new System.Windows.Forms.ToolStripMenuItem();
			this.tn = new System.Windows.Forms.ToolStripMenuItem();
			this.tx = new System.Windows.Forms.ToolStripMenuItem();
			this.to = new System.Windows.Forms.ToolStripSeparator();
			this.tp = new System.Windows.Forms.ToolStripMenuItem();
			this.tq = new System.Windows.Forms.ToolStripMenuItem();
			this.tr = new System.Windows.Forms.ToolStripSeparator();
			this.ts = new System.Windows.Forms.ToolStripMenuItem();
			this.uo = new System.Windows.Forms.ToolStripMenuItem();
			this.tz = new System.Windows.Forms.ToolStripMenuItem();
			this.ua = new System.Windows.Forms.ToolStripMenuItem();
			this.ub = new System.Windows.Forms.ToolStripMenuItem();
			this.ue = new System.Windows.Forms.ToolStripMenuItem();
			this.uf = new System.Windows.Forms.ToolStripMenuItem();
			this.ui = new System.Windows.Forms.ToolStripMenuItem();
			this.ug = new System.Windows.Forms.ToolStripMenuItem();
			this.uh = new System.Windows.Forms.ToolStripMenuItem();
			this.uj = new System.Windows.Forms.ToolStripMenuItem();
			this.um = new System.Windows.Forms.ToolStripMenuItem();
			this.ss.SuspendLayout();
			this.su.SuspendLayout();
			this.sx.SuspendLayout();
			this.SuspendLayout();
			// 
			// trSPTree
			// 
			this.so.CheckBoxes = true;
			this.so.Dock = System.Windows.Forms.DockStyle.Fill;
			this.so.HideSelection = false;
			this.so.ImageIndex = 0;
			this.so.ImageList = this.st;
			this.so.Location = new System.Drawing.Point(0, 53);
			this.so.Margin = new System.Windows.Forms.Padding(4);
			this.so.Name = "trSPTree";
			this.so.SelectedImageIndex = 0;
			this.so.Size = new System.Drawing.Size(389, 273);
			this.so.TabIndex = 37;
			this.so.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._onTreeNodeCheck);
			this.so.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._onTreeNodeSelected);
			this.so.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._oneTreeNodeSelected);
			this.so.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._onTreeNodeCheck);
			this.so.KeyDown += new System.Windows.Forms.KeyEventHandler(this._onTreeNodeSelected);
			// 
			// trViewImageList
			// 
			this.st.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("trViewImageList.ImageStream")));
			this.st.TransparentColor = System.Drawing.Color.Transparent;
			this.st.Images.SetKeyName(0, "");
			this.st.Images.SetKeyName(1, "");
			this.st.Images.SetKeyName(2, "");
			this.st.Images.SetKeyName(3, "");
			this.st.Images.SetKeyName(4, "");
			this.st.Images.SetKeyName(5, "");
			this.st.Images.SetKeyName(6, "");
			this.st.Images.SetKeyName(7, "");
			this.st.Images.SetKeyName(8, "");
			this.st.Images.SetKeyName(9, "");
			this.st.Images.SetKeyName(10, "");
			this.st.Images.SetKeyName(11, "");
			this.st.Images.SetKeyName(12, "");
			this.st.Images.SetKeyName(13, "");
			this.st.Images.SetKeyName(14, "");
			this.st.Images.SetKeyName(15, "");
			this.st.Images.SetKeyName(16, "");
			this.st.Images.SetKeyName(17, "");
			this.st.Images.SetKeyName(18, "");
			this.st.Images.SetKeyName(19, "");
			this.st.Images.SetKeyName(20, "");
			this.st.Images.SetKeyName(21, "");
			this.st.Images.SetKeyName(22, "");
			this.st.Images.SetKeyName(23, "");
			this.st.Images.SetKeyName(24, "");
			this.st.Images.SetKeyName(25, "");
			this.st.Images.SetKeyName(26, "");
			this.st.Images.SetKeyName(27, "");
			this.st.Images.SetKeyName(28, "");
			this.st.Images.SetKeyName(29, "");
			this.st.Images.SetKeyName(30, "");
			this.st.Images.SetKeyName(31, "");
			this.st.Images.SetKeyName(32, "");
			this.st.Images.SetKeyName(33, "");
			this.st.Images.SetKeyName(34, "");
			this.st.Images.SetKeyName(35, "");
			this.st.Images.SetKeyName(36, "");
			// 
			// txtFiltr
			// 
			this.sq.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.sq.Location = new System.Drawing.Point(38, 5);
			this.sq.Name = "txtFiltr";
			this.sq.Size = new System.Drawing.Size(319, 20);
			this.sq.TabIndex = 38;
			this.sq.Text = "http://*";
			this.sq.KeyUp += new System.Windows.Forms.KeyEventHandler(this._onButtonClick);
			// 
			// btSearch
			// 
			this.sp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.sp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btSearch.BackgroundImage")));
			this.sp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.sp.FlatAppearance.BorderSize = 0;
			this.sp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.sp.ImageKey = "TreeView_Root.ico";
			this.sp.Location = new System.Drawing.Point(361, 3);
			this.sp.Name = "btSearch";
			this.sp.Size = new System.Drawing.Size(25, 22);
			this.sp.TabIndex = 39;
			this.sp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.sp.UseVisualStyleBackColor = true;
			this.sp.Click += new System.EventHandler(this._onButtonClick);
			// 
			// lblFilter
			// 
			this.sr.AutoSize = true;
			this.sr.Location = new System.Drawing.Point(3, 9);
			this.sr.Name = "lblFilter";
			this.sr.Size = new System.Drawing.Size(29, 13);
			this.sr.TabIndex = 40;
			this.sr.Text = "Filter";
			// 
			// panel1
			// 
			this.ss.Controls.Add(this.sr);
			this.ss.Controls.Add(this.sq);
			this.ss.Controls.Add(this.sp);
			this.ss.Dock = System.Windows.Forms.DockStyle.Top;
			this.ss.Location = new System.Drawing.Point(0, 25);
			this.ss.Name = "panel1";
			this.ss.Size = new System.Drawing.Size(389, 28);
			this.ss.TabIndex = 41;
			// 
			// toolStrip1
			// 
			this.su.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sv,
            this.sw,
            this.ty});
			this.su.Location = new System.Drawing.Point(0, 0);
			this.su.Name = "toolStrip1";
			this.su.Size = new System.Drawing.Size(389, 25);
			this.su.TabIndex = 42;
			this.su.Text = "toolStrip1";
			// 
			// tsbList
			// 
			this.sv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.sv.Image = ((System.Drawing.Image)(resources.GetObject("tsbList.Image")));
			this.sv.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.sv.Name = "tsbList";
			this.sv.Size = new System.Drawing.Size(60, 22);
			this.sv.Text = "TreeView";
			this.sv.Click += new System.EventHandler(this._onToolClick);
			// 
			// tsbTreeView
			// 
			this.sw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.sw.Image = ((System.Drawing.Image)(resources.GetObject("tsbTreeView.Image")));
			this.sw.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.sw.Name = "tsbTreeView";
			this.sw.Size = new System.Drawing.Size(50, 22);
			this.sw.Text = "Grid";
			this.sw.Click += new System.EventHandler(this._onToolResultViewClick);
			// 
			// tbSandBox
			// 
			this.ty.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.ty.Image = ((System.Drawing.Image)(resources.GetObject("tbSandBox.Image")));
			this.ty.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ty.Name = "tbSandBox";
			this.ty.Size = new System.Drawing.Size(93, 22);
			this.ty.Text = "SandBoxes";
			this.ty.Click += new System.EventHandler(this.tbSandBox_Click);
			// 
			// mnuPopupMenue
			// 
			this.sx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sy,
            this.sz,
            this.ta,
            this.tb,
            this.tc,
            this.ti,
            this.tk,
            this.td,
            this.tt,
            this.tw,
            this.tu,
            this.uk,
            this.uc,
            this.tv,
            this.ud,
            this.ul,
            this.un,
            this.te,
            this.tf,
            this.tl,
            this.tg,
            this.th,
            this.tm,
            this.tj,
            this.tn,
            this.tx,
            this.to,
            this.tp,
            this.tq,
            this.tr,
            this.ts,
            this.uo,
            this.tz,
            this.ua,
            this.ub,
            this.ue,
            this.uf,
            this.ui,
            this.ug,
            this.uh,
            this.uj,
            this.um});
			this.sx.Name = "mnuPopupMenue";
			this.sx.Size = new System.Drawing.Size(234, 818);
			// 
			// mnuExportSitemap
			// 
			this.sy.Name = "mnuExportSitemap";
			this.sy.Size = new System.Drawing.Size(233, 22);
			this.sy.Text = "Export Sitemap";
			this.sy.Click += new System.EventHandler(this.mnuExportSitemap_Click);
			// 
			// mnuExportList
			// 
			this.sz.Name = "mnuExportList";
			this.sz.Size = new System.Drawing.Size(233, 22);
			this.sz.Text = "Export List using SPD2003 exportlist.xml";
			this.sz.Click += new System.EventHandler(this.mnuExportList_Click);
			// 
			// mnuExportListUsingXSLT
			// 
			this.ta.Name = "mnuExportListUsingXSLT";
			this.ta.Size = new System.Drawing.Size(233, 22);
			this.ta.Text = "Export List using Transformation (XSLT)";
			this.ta.Click += new System.EventHandler(this.mnuExportListUsingXSLT_Click);
			// 
			// mnuExportListAll
			// 
			this.tb.Name = "mnuExportListAll";
			this.tb.Size = new System.Drawing.Size(233, 22);
			this.tb.Text = "Export List using Cross XML";
			this.tb.Click += new System.EventHandler(this.mnuExportListAll_Click);
			// 
			// mnuExportColumnsOnly
			// 
			this.tc.Name = "mnuExportColumnsOnly";
			this.tc.Size = new System.Drawing.Size(233, 22);
			this.tc.Text = "Export Columns Only";
			this.tc.Click += new System.EventHandler(this.mnuExportColumnsOnly_Click);
			// 
			// mnuExportSitemapAll
			// 
			this.ti.Name = "mnuExportSitemapAll";
			this.ti.Size = new System.Drawing.Size(233, 22);
			this.ti.Text = "Export Sitemap and list all files";
			this.ti.Click += new System.EventHandler(this.mnuExportSitemapAll_Click);
			// 
			// toolStripSeparator1
			// 
			this.tk.Name = "toolStripSeparator1";
			this.tk.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportContentTypesOnly
			// 
			this.td.Name = "mnuExportContentTypesOnly";
			this.td.Size = new System.Drawing.Size(233, 22);
			this.td.Text = "Export ContentTypes Only";
			this.td.Click += new System.EventHandler(this.mnuExportContentTypesOnly_Click);
			// 
			// mnuExportListGenericVersions
			// 
			this.tt.Name = "mnuExportListGenericVersions";
			this.tt.Size = new System.Drawing.Size(233, 22);
			this.tt.Text = "Export List Item Versions to Excel";
			this.tt.Click += new System.EventHandler(this.mnuExportListGenericVersions_Click);
			// 
			// mnuExportContentTypesUsingSchemaXML
			// 
			this.tw.Name = "mnuExportContentTypesUsingSchemaXML";
			this.tw.Size = new System.Drawing.Size(233, 22);
			this.tw.Text = "Export ContentTypes using SchemaXML";
			this.tw.Click += new System.EventHandler(this.mnuExportContentTypesUsingSchemaXML_Click);
			// 
			// mnuBackupUsingCmdLet
			// 
			this.tu.Name = "mnuBackupUsingCmdLet";
			this.tu.Size = new System.Drawing.Size(233, 22);
			this.tu.Text = "Backup using CmdLet";
			this.tu.Click += new System.EventHandler(this.mnuBackupUsingCmdLet_Click);
			// 
			// mnuExportListViewSchema
			// 
			this.uk.Name = "mnuExportListViewSchema";
			this.uk.Size = new System.Drawing.Size(233, 22);
			this.uk.Text = "Export all View Schema Xml";
			this.uk.Click += new System.EventHandler(this.mnuExportListViewSchema_Click);
			// 
			// mnuImportListByColumns
			// 
			this.uc.Name = "mnuImportListByColumns";
			this.uc.Size = new System.Drawing.Size(233, 22);
			this.uc.Text = "Import List By Columns";
			this.uc.Click += new System.EventHandler(this.mnuImportListByColumns_Click);
			// 
			// mnuRestoreUsingCmdLet
			// 
			this.tv.Name = "mnuRestoreUsingCmdLet";
			this.tv.Size = new System.Drawing.Size(233, 22);
			this.tv.Text = "Restore using CmdLet";
			this.tv.Click += new System.EventHandler(this.mnuRestoreUsingCmdLet_Click);
			// 
			// mnuLoadWSPSolutionFile
			// 
			this.ud.Name = "mnuLoadWSPSolutionFile";
			this.ud.Size = new System.Drawing.Size(233, 22);
			this.ud.Text = "Load WSP Solution File";
			this.ud.Click += new System.EventHandler(this.mnuLoadWSPSolutionFile_Click);
			// 
			// mnuExportNavigationSchema
			// 
			this.ul.Name = "mnuExportNavigationSchema";
			this.ul.Size = new System.Drawing.Size(233, 22);
			this.ul.Text = "Export Navigation SchemaXml";
			this.ul.Click += new System.EventHandler(this.mnuExportNavigationSchema_Click);
			// 
			// mnuRevertContentStream
			// 
			this.un.Name = "mnuRevertContentStream";
			this.un.Size = new System.Drawing.Size(233, 22);
			this.un.Text = "Revert Page to Site Definition";
			this.un.Click += new System.EventHandler(this.mnuRevertContentStream_Click);
			// 
			// mnuExportAllWebLists
			// 
			this.te.Name = "mnuExportAllWebLists";
			this.te.Size = new System.Drawing.Size(233, 22);
			this.te.Text = "Export All Lists in Web";
			this.te.Click += new System.EventHandler(this.mnuExportAllWebLists_Click);
			// 
			// mnuExportAllSubwebLists
			// 
			this.tf.Name = "mnuExportAllSubwebLists";
			this.tf.Size = new System.Drawing.Size(233, 22);
			this.tf.Text = "Export All Lists in SubWebs";
			this.tf.Click += new System.EventHandler(this.mnuExportAllSubwebLists_Click);
			// 
			// toolStripSeparator2
			// 
			this.tl.Name = "toolStripSeparator2";
			this.tl.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuVersionInformation
			// 
			this.tg.Name = "mnuVersionInformation";
			this.tg.Size = new System.Drawing.Size(233, 22);
			this.tg.Text = "Show Version Information";
			this.tg.Click += new System.EventHandler(this.mnuVersionInformation_Click);
			// 
			// mnuUpgradeInformation
			// 
			this.th.Name = "mnuUpgradeInformation";
			this.th.Size = new System.Drawing.Size(233, 22);
			this.th.Text = "Check Upgrade Information";
			this.th.Click += new System.EventHandler(this.mnuUpgradeInformation_Click);
			// 
			// toolStripSeparator3
			// 
			this.tm.Name = "toolStripSeparator3";
			this.tm.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportFeaturesXML
			// 
			this.tj.Name = "mnuExportFeaturesXML";
			this.tj.Size = new System.Drawing.Size(233, 22);
			this.tj.Text = "Export Feature to xml file";
			this.tj.Click += new System.EventHandler(this.mnuExportFeaturesXML_Click);
			// 
			// tsbAbout
			// 
			this.tn.Name = "tsbAbout";
			this.tn.Size = new System.Drawing.Size(233, 22);
			this.tn.Text = "About...";
			this.tn.Click += new System.EventHandler(this.tsbAbout_Click);
			// 
			// mnuImportContentTypesUsingSchemaXML
			// 
			this.tx.Name = "mnuImportContentTypesUsingSchemaXML";
			this.tx.Size = new System.Drawing.Size(233, 22);
			this.tx.Text = "Import ContentTypes using SchemaXML";
			this.tx.Click += new System.EventHandler(this.mnuImportContentTypesUsingSchemaXML_Click);
			// 
			// toolStripSeparator4
			// 
			this.to.Name = "toolStripSeparator4";
			this.to.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListSchemaXML
			// 
			this.tp.Name = "mnuExportListSchemaXML";
			this.tp.Size = new System.Drawing.Size(233, 22);
			this.tp.Text = "Export List SchemaXML";
			this.tp.Click += new System.EventHandler(this.mnuExportListSchemaXML_Click);
			// 
			// mnuExportListByColumns
			// 
			this.tq.Name = "mnuExportListByColumns";
			this.tq.Size = new System.Drawing.Size(233, 22);
			this.tq.Text = "Export List by Columns";
			this.tq.Click += new System.EventHandler(this.mnuExportListByColumns_Click);
			// 
			// toolStripSeparator5
			// 
			this.tr.Name = "toolStripSeparator5";
			this.tr.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuExportListItemsCSV
			// 
			this.ts.Name = "mnuExportListItemsCSV";
			this.ts.Size = new System.Drawing.Size(233, 22);
			this.ts.Text = "Export List Items as CSV file";
			this.ts.Click += new System.EventHandler(this.mnuExportListItemsCSV_Click);
			// 
			// mnuImportListItemsCSV
			// 
			this.uo.Name = "mnuImportListItemsCSV";
			this.uo.Size = new System.Drawing.Size(233, 22);
			this.uo.Text = "Import List Items from a CSV File";
			this.uo.Click += new System.EventHandler(this.mnuImportListItemsCSV_Click);
			// 
			// mnuExportContentTypesUsingSimpleXML
			// 
			this.tz.Name = "mnuExportContentTypesUsingSimpleXML";
			this.tz.Size = new System.Drawing.Size(233, 22);
			this.tz.Text = "Export ContentTypes using SimpleXML";
			this.tz.Click += new System.EventHandler(this.mnuExportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportContentTypesUsingSimpleXML
			// 
			this.ua.Name = "mnuImportContentTypesUsingSimpleXML";
			this.ua.Size = new System.Drawing.Size(233, 22);
			this.ua.Text = "Import ContentTypes using SimpleXML";
			this.ua.Click += new System.EventHandler(this.mnuImportContentTypesUsingSimpleXML_Click);
			// 
			// mnuImportListSchemaXML
			// 
			this.ub.Name = "mnuImportListSchemaXML";
			this.ub.Size = new System.Drawing.Size(233, 22);
			this.ub.Text = "Import List using SchemaXML";
			this.ub.Click += new System.EventHandler(this.mnuImportListSchemaXML_Click);
			// 
			// mnuRetractWSPSolutionFile
			// 
			this.ue.Name = "mnuRetractWSPSolutionFile";
			this.ue.Size = new System.Drawing.Size(233, 22);
			this.ue.Text = "Retract WSP Solution File";
			this.ue.Click += new System.EventHandler(this.mnuRetractWSPSolutionFile_Click);
			// 
			// mnuOpenSetupPath
			// 
			this.uf.Name = "mnuOpenSetupPath";
			this.uf.Size = new System.Drawing.Size(233, 22);
			this.uf.Text = "Open SetupPath Of Local Computer";
			this.uf.Click += new System.EventHandler(this.mnuOpenSetupPath_Click);
			// 
			// mnuImportListItemsSimpleXML
			// 
			this.ui.Name = "mnuImportListItemsSimpleXML";
			this.ui.Size = new System.Drawing.Size(233, 22);
			this.ui.Text = "Import List Items from a SimpleXML";
			this.ui.Click += new System.EventHandler(this.mnuImportListItemsSimpleXML_Click);
			// 
			// mnuExportBasePermissionXml
			// 
			this.ug.Name = "mnuExportBasePermissionXml";
			this.ug.Size = new System.Drawing.Size(233, 22);
			this.ug.Text = "Export Base Permission Xml";
			this.ug.Click += new System.EventHandler(this.mnuExportBasePermissionXml_Click);
			// 
			// mnuShowProperties
			// 
			this.uh.Name = "mnuShowProperties";
			this.uh.Size = new System.Drawing.Size(233, 22);
			this.uh.Text = "Properties";
			this.uh.Click += new System.EventHandler(this.mnuShowProperties_Click);
			// 
			// mnuCalcSize
			// 
			this.uj.Name = "mnuCalcSize";
			this.uj.Size = new System.Drawing.Size(233, 22);
			this.uj.Text = "Show Size";
			this.uj.Click += new System.EventHandler(this.mnuCalcSize_Click);
			// 
			// mnuRefreshMossItem
			// 
			this.um.Name = "mnuRefreshMossItem";
			this.um.Size = new System.Drawing.Size(233, 22);
			this.um.Text = "Refresh";
			this.um.Click += new System.EventHandler(this.mnuRefreshMossItem_Click);
			// 
			// SPSiteExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.so);
			this.Controls.Add(this.ss);
			this.Controls.Add(this.su);
			this.Name = "SPSiteExplorer";
			this.Size = new System.Drawing.Size(389, 326);
			this.Load += new System.EventHandler(this._SPSiteExplorerLoad);
			this.ss.ResumeLayout(false);
			this.ss.PerformLayout();
			this.su.ResumeLayout(false);
			this.su.PerformLayout();
			this.sx.ResumeLayout(false);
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
			if (so.SelectedNode == null || so.SelectedNode.Tag == null)
				return;

			if (
				so.SelectedNode.Tag is SPWeb
				|| so.SelectedNode.Tag is SPList
				|| so.SelectedNode.Tag is SPFolder
				)
				this.BindProperties(so.SelectedNode.Tag);
		}
		#endregion

		#region private void mnuCalcSize_Click( object sender, EventArgs e )

		/// <summary>
		/// Unlike Properties, size is also offered for SPSite nodes. Any other Tag type is ignored
		/// silently.
		/// </summary>
		private void mnuCalcSize_Click( object sender, EventArgs e )
		{
			if (so.SelectedNode == null || so.SelectedNode.Tag == null)
				return;

			if (
				so.SelectedNode.Tag is SPSite
				|| so.SelectedNode.Tag is SPWeb
				|| so.SelectedNode.Tag is SPList
				|| so.SelectedNode.Tag is SPFolder
				)
				this.CalculateFilesSize(so.SelectedNode.Tag);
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
			if (so.SelectedNode == null || so.SelectedNode.Tag == null)
				return;

			if (
				so.SelectedNode.Tag is SPWeb
				|| so.SelectedNode.Tag is SPList
				|| so.SelectedNode.Tag is SPFolder
				|| so.SelectedNode.Text == "Containing Files"
				)
				this.RefreshItem(so.SelectedNode, so.SelectedNode.Tag);
		}
		#endregion

		#region private void mnuRevertContentStream_Click( object sender, EventArgs e )

		/// <summary>
		/// Only files whose status is Customized are reverted. RevertContentStream discards the
		/// stored customized content so the page is served from its site definition again.
		/// </summary>
		private void mnuRevertContentStream_Click( object sender, EventArgs e )
		{
			if (so.SelectedNode == null || so.SelectedNode.Tag == null)
				return;

			if (!(so.SelectedNode.Tag is SPFile))
				return;

			try
			{
				SPFile file = so.SelectedNode.Tag as SPFile;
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

		private void mnuImportListItemsCSV_Click( object sender, EventArgs e )
		{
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
