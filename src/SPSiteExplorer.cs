/*
 * Hosts a WinForms user control that loads a SharePoint site into a tree view. It reads the site
 * either through the server object model, using an SPSite opened from a URL or a site GUID, or,
 * when UseWebServices is set, through web-service helpers keyed by the address text. A refresh
 * starts at RefreshTree, which raises the begin event, runs the build with or without elevated
 * privileges, and then raises the end and status events. RefreshSharepointTreeinternal(url) opens
 * the site and resets the checked-node list, and the TreeNode overload rebuilds the root with
 * Webs, Content Types, Columns and farm-level group nodes. The open SPSite lives in
 * fSiteCollection and is replaced on each object-model refresh. Node Tags hold either SharePoint
 * objects or marker strings that name the group.
 */
namespace MOSSControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net;
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.SharePoint;
    using static MOSSControls.WrapperClasses;

    public partial class SPSiteExplorer : UserControl
    {
        ///<summary>
        /// Public variables
        ///</summary>
        public const string FEATURE_ID_PUBLISHING = "22A9EF51-737B-4ff2-9346-694633FE4416";
        /// <summary>
        /// Backing fields for the public designer properties below; fUseWebServices chooses between
        /// the object-model and web-service branches everywhere in the refresh code, and
        /// fUseElevatedPrivileges can be switched on by RefreshTree itself after an access failure.
        /// </summary>
        bool fUseWebServices = false;
        bool fAllowUpdateProperties = false;
        bool fUseElevatedPrivileges = false;
        bool fAllowContextMenu = false;
        bool fShowCheckboxes = false;
        bool fShowToolbar = false;
        /// <summary>
        /// The address bar is the only flag here that defaults to true; the text box behind it is
        /// also the URL property and the input of the parameterless RefreshTree.
        /// </summary>
        bool fShowAddressbar = true;
        /// <summary>
        /// Bit flags tested with a bitwise AND in the tree builder: each group node (Webs content,
        /// Content Types, Columns, Site Collections) is built only when its bit is set in this
        /// value.
        /// </summary>
        MOSSObjectsEnum fMOSSObjects = MOSSObjectsEnum.All;
        ///<summary>
        /// Public events
        ///</summary>
        public event DelegateSiteExplorerEvent OnSiteRefreshBegin;
        /// <summary>
        /// Raised only after the tree build returns without an exception escaping to RefreshTree; a
        /// failed refresh raises OnSiteRefreshBegin but not this event.
        /// </summary>
        public event DelegateSiteExplorerEvent OnSiteRefreshEnd;
        public event DelegateWebEvent OnWebSelected;
        public event DelegateContentTypeEvent OnContentTypeDoubleClicked;
        public event DelegateImportExportEvent OnImport;
        public event DelegateImportExportEvent OnExport;
        public event DelegateImportExportEvent OnImportPreview;
        public event DelegateImportExportEvent OnExportPreview;
        public event DelegateSiteExplorerEvent OnRemove;
        /// <summary>
        /// RefreshTree raises this after a successful load with the message text "{url} loaded".
        /// </summary>
        public event DelegateStatusChangedEvent OnStatusChanged;
        public event TreeNodeMouseClickEventHandler OnTreeviewNodeDoubleClicked;
        public event DelegateNodeMouseClickEvent OnTreeviewNodeMouseClick;

        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.Button btnGo;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.Label lblHost;
        private System.Windows.Forms.Panel panelAddress;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbList;
        private System.Windows.Forms.ToolStripButton tsbGrid;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnuExportSitemap;
        private System.Windows.Forms.ToolStripMenuItem mnuExportList;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListUsingXSLT;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListAll;
        private System.Windows.Forms.ToolStripMenuItem mnuExportColumnsOnly;
        private System.Windows.Forms.ToolStripMenuItem mnuExportContentTypesOnly;
        private System.Windows.Forms.ToolStripMenuItem mnuExportAllWebLists;
        private System.Windows.Forms.ToolStripMenuItem mnuExportAllSubwebLists;
        private System.Windows.Forms.ToolStripMenuItem mnuVersionInformation;
        private System.Windows.Forms.ToolStripMenuItem mnuUpgradeInformation;
        private System.Windows.Forms.ToolStripMenuItem mnuExportSitemapAll;
        private System.Windows.Forms.ToolStripMenuItem mnuExportFeaturesXML;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListSchemaXML;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListByColumns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListItemsCSV;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListGenericVersions;
        private System.Windows.Forms.ToolStripMenuItem mnuBackupUsingCmdLet;
        private System.Windows.Forms.ToolStripMenuItem mnuRestoreUsingCmdLet;
        private System.Windows.Forms.ToolStripMenuItem mnuExportContentTypesUsingSchemaXML;
        private System.Windows.Forms.ToolStripMenuItem mnuImportContentTypesUsingSchemaXML;
        private System.Windows.Forms.ToolStripButton tbSandBox;
        private System.Windows.Forms.ToolStripMenuItem mnuExportContentTypesUsingSimpleXML;
        private System.Windows.Forms.ToolStripMenuItem mnuImportContentTypesUsingSimpleXML;
        private System.Windows.Forms.ToolStripMenuItem mnuImportListSchemaXML;
        private System.Windows.Forms.ToolStripMenuItem mnuImportListByColumns;
        private System.Windows.Forms.ToolStripMenuItem mnuLoadWSPSolutionFile;
        private System.Windows.Forms.ToolStripMenuItem mnuRetractWSPSolutionFile;
        private System.Windows.Forms.ToolStripMenuItem mnuOpenSetupPath;
        private System.Windows.Forms.ToolStripMenuItem mnuExportBasePermissionXml;
        private System.Windows.Forms.ToolStripMenuItem mnuShowProperties;
        private System.Windows.Forms.ToolStripMenuItem mnuImportListItemsSimpleXML;
        private System.Windows.Forms.ToolStripMenuItem mnuCalcSize;
        private System.Windows.Forms.ToolStripMenuItem mnuExportListViewSchema;
        private System.Windows.Forms.ToolStripMenuItem mnuExportNavigationSchema;
        private System.Windows.Forms.ToolStripMenuItem mnuRefreshMossItem;
        private System.Windows.Forms.ToolStripMenuItem mnuRevertContentStream;
        private System.Windows.Forms.ToolStripMenuItem mnuImportListItemsCSV;

        /// <summary>
        /// Mutable state shared by the control's operations; checkedNodes is replaced with a fresh
        /// empty list on every URL-based refresh, so references to the old list stop tracking the
        /// tree.
        /// </summary>
        protected string OpenSaveFilePath = string.Empty;
        protected List<TreeNode> checkedNodes = new List<TreeNode>();
        /// <summary>
        /// Holds the currently opened site collection in object-model mode; it is disposed and set
        /// to null before a new one is opened, and stays null in web-service mode.
        /// </summary>
        private SPSite fSiteCollection = null;
        /// <summary>
        /// Starts as the process's default network credentials.
        /// </summary>
        protected ICredentials credentials = CredentialCache.DefaultCredentials;
        private bool fExportColumnsUseSchemaXML = false;
        private bool fExportContentTypesUseSchemaXML = false;
        private bool fExportListUseSchemaXML = false;
        private bool fExportContentTypesUseSimpleXML = true;
        protected List<FieldWrapper> fieldsWrapperList = new List<FieldWrapper>();
        /// <summary>
        /// Exposed as MaxSubSiteLevelAutoRetrieve with a default of 1.
        /// </summary>
        private int fMaxSubSiteLevelAutoRetrieve = 1;
        private int webOptions = 0;
        private bool fEnableContextMenu = false;
        private bool fEnableApplicationDoEvents = true;
        /// <summary>
        /// Returned as-is by ErrorsInfo; starts empty.
        /// </summary>
        private string fWebServicesErrors = string.Empty;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Composite format strings with one {0} placeholder; wsTreeRefreshException receives the
        /// full exception text and strSiteCollections the web application name.
        /// </summary>
        private string wsTreeRefreshException = "The tree could not be refreshed: {0}";
        private string strSiteCollections = "Site Collections of {0}";
        private string strWorkflows = "Workflows";
        private string strWorkflowsAndIDs = "Workflows and IDs";
        private string strWebApplications = "Web Applications";

        /// <summary>
        /// Indices into the tree's image list.
        /// </summary>
        public static class Helper
        {
            public static class Utils
            {
                public static class Enumerations
                {
                    /// <summary>
                    /// Named image positions; the tree builder in this file sets ImageIndex and
                    /// SelectedImageIndex with raw integers rather than with these members.
                    /// </summary>
                    public enum ImageIndex
                    {
                        Folder = 0,
                        Field = 8,
                        Item = 14,
                        Protected = 36
                    }
                }
            }
        }
        ///<summary>
        /// Property ExportColumnsUseSchemaXML
        ///</summary>
        [DefaultValue(false)]
        public bool ExportColumnsUseSchemaXML
        {
            // Plain flag storage with no validation or side effects, like the other simple
            // properties that follow.
            get { return fExportColumnsUseSchemaXML; }
            set { fExportColumnsUseSchemaXML = value; }
        }

        ///<summary>
        /// Property ExportContentTypesUseSchemaXML
        ///</summary>
        [DefaultValue(false)]
        public bool ExportContentTypesUseSchemaXML
        {
            get { return fExportContentTypesUseSchemaXML; }
            set { fExportContentTypesUseSchemaXML = value; }
        }

        ///<summary>
        /// Property ExportListUseSchemaXML
        ///</summary>
        [DefaultValue(false), ReadOnly(true)]
        public bool ExportListUseSchemaXML
        {
            // Marked ReadOnly(true) for the property grid, but the setter still assigns the field
            // when called from code.
            get { return fExportListUseSchemaXML; }
            set { fExportListUseSchemaXML = value; }
        }

        ///<summary>
        /// Property ExportContentTypesUseSimpleXML
        ///</summary>
        [DefaultValue(true), Description("If true, create simple XML file for use in MOSS feature.\n Else create XML file to use in MOSSTools import feature.")]
        public bool ExportContentTypesUseSimpleXML
        {
            get { return fExportContentTypesUseSimpleXML; }
            set { fExportContentTypesUseSimpleXML = value; }
        }

        ///<summary>
        /// Property MaxSubSiteLevelAutoRetrieve
        ///</summary>
        [DefaultValue(1)]
        public int MaxSubSiteLevelAutoRetrieve
        {
            // Accepts any int, including zero or negative values, without checks.
            get { return fMaxSubSiteLevelAutoRetrieve; }
            set { fMaxSubSiteLevelAutoRetrieve = value; }
        }
        
        ///<summary>
        /// Property EnableContextMenu
        ///</summary>
        [DefaultValue(false)]
        public bool EnableContextMenu
        {
            get { return fEnableContextMenu; }
            set { fEnableContextMenu = value; }
        }
        
        ///<summary>
        /// Property EnableApplicationDoEvents
        ///</summary>
        public bool EnableApplicationDoEvents
        {
            // When true, RefreshTree and the tree builder call Application.DoEvents between steps,
            // which lets the UI repaint but also lets other queued events, such as a second
            // refresh click, run in the middle of a build.
            get { return fEnableApplicationDoEvents; }
            set { fEnableApplicationDoEvents = value; }
        }        

        /// <summary>
        /// Gets or sets whether to use WebServices (WS) for all 
        /// Sharepoint calls.
        /// </summary>
        [DefaultValue(false)]
        public bool UseWebServices
        {
            // Changing this between refreshes changes where the next refresh reads from; it does
            // not close an already opened fSiteCollection.
            get { return fUseWebServices; }
            set { fUseWebServices = value; }
        }

        /// <summary>
        /// Gets or sets whether to allow user to update 
        /// some properties of the wrapped sharepoint object 
        /// by changing values in the ObjectInfo grid.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowUpdateProperties
        {
            get { return fAllowUpdateProperties; }
            set { fAllowUpdateProperties = value; }
        }

        /// <summary>
        /// Gets or sets whether elevation of priviliges is required
        /// for receiving objects from sharepoint.
        /// </summary>
        [DefaultValue(false)]
        public bool UseElevatedPrivileges
        {
            // RefreshTree sets this to true on its own after an UnauthorizedAccessException, and
            // the value stays true for all later refreshes.
            get { return fUseElevatedPrivileges; }
            set { fUseElevatedPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets whether to show standard context menu for selected sharepoint objects
        /// </summary>
        [DefaultValue(false)]
        public bool AllowContextMenu
        {
            get { return fAllowContextMenu; }
            set { fAllowContextMenu = value; }
        }

        /// <summary>
        /// Gets or sets whether to show checkboxes in the treeview of sharepoint objects.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowCheckBoxes
        {
            get { return fShowCheckboxes; }
            set { fShowCheckboxes = value; }
        }

        /// <summary>
        /// Gets or sets whether to show toolbar above the main treeview
        /// </summary>
        [DefaultValue(false)]
        public bool ShowToolbar
        {
            get { return fShowToolbar; }
            set { fShowToolbar = value; }
        }

        /// <summary>
        /// Gets or sets whether to show URL address bar above the main treeview
        /// </summary>
        [DefaultValue(true)]
        public bool ShowAddressBar
        {
            get { return fShowAddressbar; }
            set { fShowAddressbar = value; }
        }

        /// <summary>
        /// Gets or sets which sharepoint objects to retrieve and show in the treeview.
        /// </summary>
        [DefaultValue(typeof(MOSSObjectsEnum), "All")]
        public MOSSObjectsEnum MOSSObjects
        {
            get { return fMOSSObjects; }
            set { fMOSSObjects = value; }
        }

        ///<summary>
        /// Property SelectedNode
        ///</summary>
        public TreeNode SelectedNode
        {
            // Passes through TreeView.SelectedNode, so it is null when no node is selected.
            get { return this.treeView.SelectedNode; }
        }

        ///<summary>
        /// Property URL
        ///</summary>
        public string URL
        {
            // Reads and writes the address text box directly; RefreshTree(url) overwrites it with
            // the url it is given.
            get { return this.txtHost.Text; }
            set { this.txtHost.Text = value; }
        }

        ///<summary>
        /// Property SharepointSite
        ///</summary>
        public SPSite SharepointSite
        {
            // Returns the live SPSite, which the next object-model refresh disposes and replaces,
            // so callers should not keep it across a refresh; it is null before the first refresh
            // and in web-service mode.
            get { return fSiteCollection; }
        }

        ///<summary>
        /// Returns errors, possibility occured during data retrieving from Sharepoint 
        /// <para>in calls using Web Services protocol</para>
        ///</summary>
        public string ErrorsInfo
        {
            // Exposes the fWebServicesErrors text unchanged.
            get { return fWebServicesErrors; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SPSiteExplorer()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Runs after InitializeComponent, so the designer-created controls and menu item
            // fields already exist when the context menu is set up.
            InitializeContextMenu();
        }

        #region Support methods
        /// <summary>
        /// Some help methods for getting data from Sharepoint 2007
        /// </summary>

        /// <summary>
        /// Returns List template name for supplied template number
        /// according MOSS 2007 SDK
        /// </summary>
        /// <param name="templateNumber">List template number</param>
        /// <param name="LCID">LCID value for localized list</param>
        /// <returns></returns>
        public string GetListTemplate(int templateNumber, uint LCID)
        {
            // LCID 1049 selects the RU name table; any other value, including 1033 or 0, falls
            // through to the ENU table.
            if (LCID == 1049)
            {
                // Each case casts an SPListTemplateType member to int, so templateNumber must be
                // the numeric template id; for example, passing (int)SPListTemplateType.Tasks with
                // LCID 1049 returns ListTemplateNamesRU.Tasks.
                switch (templateNumber)
                {
                    case (int)SPListTemplateType.GenericList: return ListTemplateNamesRU.GenericList;
                    case (int)SPListTemplateType.DocumentLibrary: return ListTemplateNamesRU.DocumentLibrary;
                    case (int)SPListTemplateType.Survey: return ListTemplateNamesRU.Survey;
                    case (int)SPListTemplateType.Links: return ListTemplateNamesRU.Links;
                    case (int)SPListTemplateType.Announcements: return ListTemplateNamesRU.Announcements;
                    case (int)SPListTemplateType.Contacts: return ListTemplateNamesRU.Contacts;
                    case (int)SPListTemplateType.Events: return ListTemplateNamesRU.Events;
                    case (int)SPListTemplateType.Tasks: return ListTemplateNamesRU.Tasks;
                    case (int)SPListTemplateType.DiscussionBoard: return ListTemplateNamesRU.DiscussionBoard;
                    case (int)SPListTemplateType.PictureLibrary: return ListTemplateNamesRU.PictureLibrary;
                    case (int)SPListTemplateType.XMLForm: return ListTemplateNamesRU.XMLForm;
                    case (int)SPListTemplateType.CustomGrid: return ListTemplateNamesRU.CustomGrid;
                    case (int)SPListTemplateType.WebPageLibrary: return ListTemplateNamesRU.WebPageLibrary;
                    case (int)SPListTemplateType.IssueTracking: return ListTemplateNamesRU.IssueTracking;
                }
            }
            else
            {
                // Same fourteen template types as the RU branch, mapped to the ENU names.
                switch (templateNumber)
                {
                    case (int)SPListTemplateType.GenericList: return ListTemplateNamesENU.GenericList;
                    case (int)SPListTemplateType.DocumentLibrary: return ListTemplateNamesENU.DocumentLibrary;
                    case (int)SPListTemplateType.Survey: return ListTemplateNamesENU.Survey;
                    case (int)SPListTemplateType.Links: return ListTemplateNamesENU.Links;
                    case (int)SPListTemplateType.Announcements: return ListTemplateNamesENU.Announcements;
                    case (int)SPListTemplateType.Contacts: return ListTemplateNamesENU.Contacts;
                    case (int)SPListTemplateType.Events: return ListTemplateNamesENU.Events;
                    case (int)SPListTemplateType.Tasks: return ListTemplateNamesENU.Tasks;
                    case (int)SPListTemplateType.DiscussionBoard: return ListTemplateNamesENU.DiscussionBoard;
                    case (int)SPListTemplateType.PictureLibrary: return ListTemplateNamesENU.PictureLibrary;
                    case (int)SPListTemplateType.XMLForm: return ListTemplateNamesENU.XMLForm;
                    case (int)SPListTemplateType.CustomGrid: return ListTemplateNamesENU.CustomGrid;
                    case (int)SPListTemplateType.WebPageLibrary: return ListTemplateNamesENU.WebPageLibrary;
                    case (int)SPListTemplateType.IssueTracking: return ListTemplateNamesENU.IssueTracking;
                }
            }
            // Reached for any template number not listed in the active switch, such as a custom
            // list template, so callers get an empty string rather than an exception.
            return string.Empty;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Refresh treeview with specified sharepoint objects
        /// associated with specified site,
        /// address of which defined in the URL property.       
        /// </summary>
        public void RefreshTree()
        {
            // Uses whatever is currently typed in the address box, so an empty box is passed on as
            // an empty url.
            RefreshTree(this.txtHost.Text);
        }
        /// <summary>
        /// Refresh treeview with specified sharepoint objects
        /// associated with specified site,
        /// address of which defined in the parameter <paramref name="url"/>.      
        /// </summary>
        /// <param name="url"></param>
        public void RefreshTree(string url)
        {
            // Declared before the try so that the anonymous method below can be built only when
            // elevation is requested.
            Microsoft.SharePoint.SPSecurity.CodeToRunElevated code = null;
            try
            {
                // Writes the url back to the address box first, so the UI shows the address being
                // loaded even if the load then fails.
                txtHost.Text = url;
                // Raised before any SharePoint call; on the automatic elevated retry below this
                // event fires a second time for the same url.
                if (OnSiteRefreshBegin != null) OnSiteRefreshBegin(this, new SiteExplorerEventArgs(url));
                if (fEnableApplicationDoEvents) Application.DoEvents();
                if (fUseElevatedPrivileges)
                {
                    // The anonymous method captures url, so the elevated run works on the same
                    // address as the non-elevated path.
                    code = delegate
                    {
                        RefreshSharepointTreeinternal(url);
                    };
                    // RunWithElevatedPrivileges executes the delegate under the application pool
                    // identity; the whole build, including opening the SPSite, happens inside that
                    // call.
                    SPSecurity.RunWithElevatedPrivileges(code);
                }
                else
                    RefreshSharepointTreeinternal(url);
                // Not reached if the build throws; every exception that escapes the build lands in
                // the catch blocks, which show a message box and raise no further events.
                if (OnSiteRefreshEnd != null) OnSiteRefreshEnd(this, new SiteExplorerEventArgs(url));
                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(url, string.Format("{0} loaded", url)));
                if (fEnableApplicationDoEvents) Application.DoEvents();
            }
            catch (UnauthorizedAccessException e)
            {
                // If elevation was already on, the failure is final and is shown to the user;
                // otherwise the flag is switched on and the refresh is tried once more.
                if (fUseElevatedPrivileges)
                {
                    MessageBox.Show(this, string.Format(wsTreeRefreshException, e.ToString()));
                }
                else
                {
                    // Setting the flag before recursing bounds the retry to one level: a second
                    // UnauthorizedAccessException inside the recursive call sees the flag as true
                    // and shows the message instead of recursing again.
                    fUseElevatedPrivileges = true;
                    RefreshTree(url);
                }
            }
            catch (Exception e)
            {
                // Any other exception, including ones from opening the site or from an invalid
                // url, ends the refresh with a message box containing the full exception text.
                MessageBox.Show(this, string.Format(wsTreeRefreshException, e.ToString()));
            }
        }

        /// <summary>
        /// Refresh treeview with specified sharepoint objects.
        /// </summary>
        /// <param name="url"></param>
        private void RefreshSharepointTreeinternal(string url)
        {
            // Only object-model mode opens an SPSite; in web-service mode this method just resets
            // the checked nodes and rebuilds the tree from URL.
            if (!fUseWebServices)
            {
                // The previous site collection is disposed before the new one is opened, so an
                // exception while opening the new site leaves fSiteCollection null.
                if (fSiteCollection != null)
                {
                    fSiteCollection.Dispose();
                    fSiteCollection = null;
                }
                Guid spSiteId = Guid.Empty;
                try { if (!url.StartsWith("http:")) spSiteId = new Guid(url); }
                catch (Exception) { }
                // A successfully parsed GUID opens the site collection by its ID; otherwise the
                // SPSite URL constructor receives the raw text, which throws on addresses it
                // cannot resolve.
                if (!spSiteId.Equals(Guid.Empty))
                    fSiteCollection = new SPSite(spSiteId);
                else
                    fSiteCollection = new SPSite(url);
                // Sets the thread's UI culture to the first culture the root web supports and
                // stops; if the collection is empty, the current culture is left unchanged.
                foreach (CultureInfo lang in fSiteCollection.RootWeb.SupportedUICultures)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = lang;
                    break;
                }
            }
            // A new list is assigned rather than the old one cleared, so state from the previous
            // tree is dropped before the rebuild starts.
            checkedNodes = new List<TreeNode>();
            RefreshSharepointTreeinternal();
        }

        /// <summary>
        /// Refresh treeview 
        /// </summary>
        private void RefreshSharepointTreeinternal()
        {
            // A null parent tells the TreeNode overload to clear the tree and create a new root
            // node.
            RefreshSharepointTreeinternal((TreeNode)null);
        }
        
        /// <summary>
        /// Refresh treeview with specified MOSS objects.
        /// </summary>
        /// <param name="parentNode">Node in the treeview for refreshing.
        /// If null then the refreshing will be started with the root node</param>
        private void RefreshSharepointTreeinternal(TreeNode parentNode)
        {
            // With a non-null parentNode, the group nodes below are appended under that node
            // without clearing anything already there.
            if (parentNode == null)
            {
                // Nodes are disposed and cleared only when the tree is not empty, so the first
                // load skips DisposeObjects.
                if (this.treeView.Nodes.Count > 0)
                {
                    // disposing previously loaded objects
                    DisposeObjects(null);
                    this.treeView.Nodes.Clear();
                }
                if (fEnableApplicationDoEvents) Application.DoEvents();
                if (fUseWebServices)
                {
                    // In web-service mode the root node shows the address text and carries no Tag.
                    parentNode = this.treeView.Nodes.Add(URL);
                }
                else
                {
                    parentNode = this.treeView.Nodes.Add(fSiteCollection.Url);
                    // The root node's Tag holds the SPWeb returned by OpenWeb, so code that later
                    // handles this node receives a live web object rather than a string.
                    parentNode.Tag = fSiteCollection.OpenWeb();
                }
                parentNode.ImageIndex = 19;
                parentNode.SelectedImageIndex = 19;
                if (fEnableApplicationDoEvents) Application.DoEvents();
            }
            // The Webs node is added even when the Webs flag is off; in that case it stays empty.
            // Its Tag is the marker string "Webs".
            TreeNode websNode = parentNode.Nodes.Add("Webs");
            websNode.Tag = "Webs";
            websNode.ImageIndex = 28;
            websNode.SelectedImageIndex = 28;
            if ((fMOSSObjects & MOSSObjectsEnum.Webs) == MOSSObjectsEnum.Webs)
            {
                // Web enumeration starts at depth 0, either from the address text (web-service
                // mode) or from the root web of the open site collection.
                if (fUseWebServices)
                    AddWebsWS(websNode, URL, 0);
                else
                    AddWebs(websNode, fSiteCollection.RootWeb, 0);
            }
            // One try block covers both bindings: if content types fail to bind, the column
            // binding is skipped even though the Columns node has already been added, and the
            // error is shown without ending the refresh.
            try
            {
                TreeNode contentTypesNode = null;
                TreeNode columnsNode = null;
                if ((fMOSSObjects & MOSSObjectsEnum.ContentTypes) == MOSSObjectsEnum.ContentTypes)
                {
                    contentTypesNode = parentNode.Nodes.Add("Content Types");
                    // Group nodes carry marker strings as Tags (here "SPAvailableContentTypes",
                    // next "Columns"), which tell them apart from nodes whose Tag is a SharePoint
                    // object.
                    contentTypesNode.Tag = "SPAvailableContentTypes";
                    contentTypesNode.ImageIndex = 32;
                    contentTypesNode.SelectedImageIndex = 32;
                }
                if ((fMOSSObjects & MOSSObjectsEnum.Columns) == MOSSObjectsEnum.Columns)
                {
                    columnsNode = parentNode.Nodes.Add("Columns");
                    columnsNode.Tag = "Columns";
                    columnsNode.ImageIndex = 31;
                    columnsNode.SelectedImageIndex = 31;
                }
                // Each binding runs only when its flag created the node, so a null node means that
                // group was not requested.
                if (fUseWebServices)
                {
                    // fills bundled nodes
                    if (contentTypesNode != null)
                        BindContentTypesWS(URL, contentTypesNode, true);
                    if (columnsNode != null)
                        BindColumnsWS(URL, columnsNode);
                }
                else
                {
                    // Content types and columns are read from the root web of the collection, not
                    // from the web held in the root node's Tag.
                    SPWeb cSite = fSiteCollection.RootWeb;
                    if (contentTypesNode != null)
                        BindContentTypes(cSite, contentTypesNode, true);
                    if (columnsNode != null)
                        BindColumns(cSite, columnsNode);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this, string.Format(wsTreeRefreshException, e.ToString()));
            }
           
            // The site collection, workflow, timer job, feature and web application nodes exist
            // only in object-model mode and only when the SiteCollections flag is set.
            if (!fUseWebServices && (fMOSSObjects & MOSSObjectsEnum.SiteCollections) == MOSSObjectsEnum.SiteCollections)
            {
                //Adding sitecollections node with subnodes sitecollections web apps
                TreeNode scNode = parentNode.Nodes.Add(string.Format(strSiteCollections, fSiteCollection.WebApplication.Name));
                scNode.Tag = "SiteCollections";
                scNode.ImageIndex = 1;
                scNode.SelectedImageIndex = 1;
                TreeNode scWebAppNode = scNode.Nodes.Add("Web Application");
                scWebAppNode.Tag = "Web Application";
                scWebAppNode.ImageIndex = 28;
                scWebAppNode.SelectedImageIndex = 28;
                try
                {
                    // Each site collection in the web application gets a child node whose Tag is
                    // the SPSite object from the enumeration; if enumeration fails partway, the
                    // nodes already added stay, a message is shown, and the rest of the groups are
                    // still added.
                    foreach (SPSite scSite in fSiteCollection.WebApplication.Sites)
                    {
                        TreeNode scSiteNode = scWebAppNode.Nodes.Add(string.Format("SiteCollection {0}", scSite.Url));
                        scSiteNode.Tag = scSite;
                        scSiteNode.ImageIndex = 28;
                        scSiteNode.SelectedImageIndex = 28;
                    }

                }
                catch (Exception e)
                {
                    MessageBox.Show(this, string.Format(wsTreeRefreshException, e.ToString()));
                }

                // The two workflow nodes are added empty, with only marker Tags, after the site
                // collection list whether or not that list loaded.
                TreeNode scWorkflowsNode = scNode.Nodes.Add(strWorkflows);
                scWorkflowsNode.Tag = "Workflows";
                scWorkflowsNode.ImageIndex = 20;
                scWorkflowsNode.SelectedImageIndex = 20;
                TreeNode scWorkflowsAndIDsNode = scNode.Nodes.Add(strWorkflowsAndIDs);
                scWorkflowsAndIDsNode.Tag = "WorkflowsAndIDs";
                scWorkflowsAndIDsNode.ImageIndex = 22;
                scWorkflowsAndIDsNode.SelectedImageIndex = 22;
                // Timer Jobs, the two feature nodes and Web Applications are added to the root
                // node rather than under the Site Collections node, and are created empty with
                // marker Tags such as "Farm.JobDefinitions".
                TreeNode jobsNode = parentNode.Nodes.Add("Timer Jobs");
                jobsNode.Tag = "Farm.JobDefinitions";
                jobsNode.ImageIndex = 27;
                jobsNode.SelectedImageIndex = 27;
                TreeNode waFeaturesNode = parentNode.Nodes.Add("Web Application Features");
                waFeaturesNode.Tag = "Farm.Features";
                waFeaturesNode.ImageIndex = 23;
                waFeaturesNode.SelectedImageIndex = 23;
                TreeNode siteFeaturesNode = parentNode.Nodes.Add("Site Collection Features");
                siteFeaturesNode.Tag = "Farm.Scoped";
                siteFeaturesNode.ImageIndex = 23;
                siteFeaturesNode.SelectedImageIndex = 23;
                //Adding webapps node
                TreeNode waNode = parentNode.Nodes.Add(strWebApplications);
                // The last group node; with every flag set in object-model mode, the root ends
                // with Webs, Content Types, Columns, the Site Collections group, Timer Jobs, the
                // two feature nodes and Web Applications, in that order.
                waNode.Tag = "WebApplication";
                waNode.ImageIndex = 23;
                waNode.SelectedImageIndex = 23;
            }
        }
        #endregion

    }
}
