/*
 * Holds the context menu and toolbar handlers of the site explorer control. InitializeContextMenu
 * builds four sub menus whose entries call handlers here, and ShowExportImportEntries shows or
 * enables some of them for the clicked node. Nearly every handler starts from
 * treeView.SelectedNode, or from the web or site found through it, and returns early when nothing
 * fitting is selected. Export handlers build an XmlDocument, mostly through CreateXMLDoc and the
 * Export helpers, and pass it to SaveExportFile. Some of them switch the shared fExport flags for
 * one call and restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;

namespace MOSSControls
{
    /// <summary>
    /// The handlers that InitializeComponent wires, and the context menu entries that the menu
    /// set-up in SPSiteExplorer.TreeEvents.cs shows and hides.
    /// </summary>
    public partial class SPSiteExplorer : UserControl
    {
        /// <summary>
        /// Held in fields so the menu set-up can reach these entries by name and change their
        /// Visible or Enabled state per node.
        /// </summary>
        private ToolStripMenuItem miShowProperties;
        private ToolStripMenuItem miDeleteItem;
        private ToolStripMenuItem miCopyItemToClipboard;
        private ToolStripMenuItem miCopyItem;
        private ToolStripMenuItem miCopyText;
        private ToolStripMenuItem miMoveItem;
        private ToolStripMenuItem miCopyMoveItems;
        private ToolStripMenuItem miImportContentTypes;
        private ToolStripMenuItem miExportContentTypesFromWeb;
        private ToolStripMenuItem miExportContentTypesFromSite;
        private ToolStripMenuItem miImportColumns;
        private ToolStripMenuItem miExportListItem;
        private ToolStripMenuItem miCreateNewItem;
        private ToolStripMenuItem miUpdateItem;
        private ToolStripMenuItem miUpdateList;
        private ToolStripMenuItem miTriggerDispose;
        private ToolStripMenuItem miAddListPermission;
        private ToolStripMenuItem miAddWebPermission;
        private ToolStripMenuItem miAddUserToGroup;
        private ToolStripMenuItem miEnableDisableFeature;
        private ToolStripMenuItem miDownload;
        private ToolStripSeparator miSepItemsAndContentTypes;
        private ToolStripSeparator miSepExportColumnsAndContentTypes;
        private ToolStripSeparator miSepColumnsAndLists;

        #region Context menu entries

        /// <summary>
        /// Adds the entries of the other variants' menu to the one context menu, each wired to the
        /// handler of its purpose. They stand in four sub menus, since the designer's entries
        /// already fill a screen.
        /// </summary>
        private void InitializeContextMenu()
        {
            // Divides the designer's entries from the four sub menus added below.
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            // A header gets a null handler, so clicking it only opens its drop-down.
            ToolStripMenuItem objectMenu = AddMenuItem(contextMenuStrip.Items, "Selected Object", null);
            miShowProperties = AddMenuItem(objectMenu.DropDownItems, "Object Properties...", miShowProperties_Click);
            miCopyText = AddMenuItem(objectMenu.DropDownItems, "Copy Text", miCopyText_Click);
            miCopyItem = AddMenuItem(objectMenu.DropDownItems, "Copy Export XML", miCopyItem_Click);
            miCopyItemToClipboard = AddMenuItem(objectMenu.DropDownItems, "Export Selected Objects", miContentTypesFromSiteToClipboard_Click);
            miDeleteItem = AddMenuItem(objectMenu.DropDownItems, "Delete", miRemoveContentType_Click);
            miTriggerDispose = AddMenuItem(objectMenu.DropDownItems, "Dispose Objects", miTriggerDispose_Click);
            miSepExportColumnsAndContentTypes = AddMenuSeparator(objectMenu.DropDownItems);
            miExportContentTypesFromWeb = AddMenuItem(objectMenu.DropDownItems, "Import ContentTypes into Web", miContentTypesFromWebToClipboard_Click);
            miExportContentTypesFromSite = AddMenuItem(objectMenu.DropDownItems, "Export ContentTypes from Site", miContentTypesFromSiteToFile_Click);
            miImportContentTypes = AddMenuItem(objectMenu.DropDownItems, "Preview ContentTypes Import", miImportContentType_Click);
            miSepColumnsAndLists = AddMenuSeparator(objectMenu.DropDownItems);
            miImportColumns = AddMenuItem(objectMenu.DropDownItems, "Import Columns", miImportColumns_Click);
            miDownload = AddMenuItem(objectMenu.DropDownItems, "Download File...", miDownload_Click);

            ToolStripMenuItem itemsMenu = AddMenuItem(contextMenuStrip.Items, "List Items", null);
            miExportListItem = AddMenuItem(itemsMenu.DropDownItems, "Export List Item...", miListItemToClipboard_Click);
            miUpdateItem = AddMenuItem(itemsMenu.DropDownItems, "Update List Item...", miUpdateListItem_Click);
            AddMenuItem(itemsMenu.DropDownItems, "Remove List Item...", miRemoveListItem_Click);
            miSepItemsAndContentTypes = AddMenuSeparator(itemsMenu.DropDownItems);
            miCreateNewItem = AddMenuItem(itemsMenu.DropDownItems, "Create List Items in Batch...", miCreateListItemsFromBatch_Click);
            miUpdateList = AddMenuItem(itemsMenu.DropDownItems, "Update List Items in Batch...", miUpdateListItemsFromBatch_Click);
            AddMenuItem(itemsMenu.DropDownItems, "Delete Items in Batch...", DeleteItemsBatch_Click);
            AddMenuItem(itemsMenu.DropDownItems, "Delete All List Items", DeleteAllListItems_Click);
            miMoveItem = AddMenuItem(itemsMenu.DropDownItems, "Move Items...", MoveItems_Click);
            miCopyMoveItems = AddMenuItem(itemsMenu.DropDownItems, "Copy Items...", miCopyMoveItems_Click);
            AddMenuItem(itemsMenu.DropDownItems, "CAML Query...", CamlQuery_Click);

            ToolStripMenuItem siteMenu = AddMenuItem(contextMenuStrip.Items, "Site Information", null);
            AddMenuItem(siteMenu.DropDownItems, "Content Type Information...", ContentTypeInfo_Click);
            AddMenuItem(siteMenu.DropDownItems, "Field Information...", FieldInfo_Click);
            AddMenuItem(siteMenu.DropDownItems, "Workflow Associations...", ShowWorkflowAssociations_Click);
            AddMenuItem(siteMenu.DropDownItems, "Search User...", SearchUser_Click);
            // List and web permissions share one handler, which receives the clicked entry as
            // sender.
            miAddListPermission = AddMenuItem(siteMenu.DropDownItems, "List Permissions...", ManagePermissions_Click);
            miAddWebPermission = AddMenuItem(siteMenu.DropDownItems, "Web Permissions...", ManagePermissions_Click);
            miAddUserToGroup = AddMenuItem(siteMenu.DropDownItems, "Group Permissions...", ManageGroupPermissions_Click);
            AddMenuItem(siteMenu.DropDownItems, "Manage Navigation...", ManageNavigation_Click);

            ToolStripMenuItem farmMenu = AddMenuItem(contextMenuStrip.Items, "Administration", null);
            AddMenuItem(farmMenu.DropDownItems, "Add Timer Job...", AddJobDefinition_Click);
            AddMenuItem(farmMenu.DropDownItems, "Delete Timer Job", DeleteJobDefinition_Click);
            AddMenuItem(farmMenu.DropDownItems, "Run Timer Job", RunJobDefinition_Click);
            AddMenuItem(farmMenu.DropDownItems, "Add Event Receiver...", AddEventHandler_Click);
            AddMenuItem(farmMenu.DropDownItems, "Remove Event Receiver", RemoveEventHandler_Click);
            AddMenuItem(farmMenu.DropDownItems, "Feature Dependencies...", ActivateFeature_Click);
            miEnableDisableFeature = AddMenuItem(farmMenu.DropDownItems, "Deactivate Feature", DeactivateFeature_Click);
            AddMenuItem(farmMenu.DropDownItems, "Add Sub Site...", AddSubSite_Click);
            AddMenuItem(farmMenu.DropDownItems, "Delete Recycle Bin", DeleteRecycleBin_Click);
            AddMenuItem(farmMenu.DropDownItems, "Move Recycle Bin to Second Stage", MoveRecycleBinToSecondStage_Click);
            AddMenuItem(farmMenu.DropDownItems, "Refresh All", Refresh_Click);
            AddMenuItem(farmMenu.DropDownItems, "Settings...", miSiteExplorerSettings_Click);
        }

        /// <summary>
        /// Appends the entry and returns it so the caller can keep it in a field; a null handler
        /// wires no Click.
        /// </summary>
        private ToolStripMenuItem AddMenuItem(ToolStripItemCollection items, string text, EventHandler handler)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, handler);
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Returned so it can be kept in a field, the same as the entries.
        /// </summary>
        private ToolStripSeparator AddMenuSeparator(ToolStripItemCollection items)
        {
            ToolStripSeparator separator = new ToolStripSeparator();
            items.Add(separator);
            return separator;
        }

        /// <summary>
        /// Shows the export and import entries on the nodes their jobs act on, and gives the
        /// category nodes that those jobs select the menu: the set-up in SPSiteExplorer.TreeEvents.cs shows
        /// them only for "type_" tags that no node of this tree carries, or on other nodes.
        /// </summary>
        private void ShowExportImportEntries(TreeNode node)
        {
            // A node tagged with an SP object gives null here, so all five string tests fail and
            // only the "is" tests decide.
            string tag = node.Tag as string;
            bool columnGroup = tag == SPSEResources.ContentTypeColumnGroup, typeGroup = tag == ObjectType.Group, lists = tag == SPSEResources.Lists;
            bool columns = tag == ObjectType.SiteColumnGroup || tag == ObjectType.ListColumnGroup, types = tag == "SPAvailableContentTypes";
            // Each entry below is set on every call, so none of these states carry over from the
            // previously clicked node.
            mnuExportColumnsOnly.Visible = node.Tag is SPField || columnGroup;
            mnuExportContentTypesOnly.Visible = miExportContentTypesFromSite.Visible = node.Tag is SPContentType || typeGroup;
            mnuExportAllWebLists.Visible = mnuExportAllSubwebLists.Visible = node.Tag is SPWeb;
            miExportListItem.Visible = node.Tag is SPList;
            // Export Selected Objects is enabled only on a column group or content type group
            // node; Copy Export XML is also enabled on a single field, content type or list.
            miCopyItemToClipboard.Enabled = columnGroup || typeGroup;
            miCopyItem.Enabled = node.Tag is SPField || node.Tag is SPContentType || node.Tag is SPList || columnGroup || typeGroup;
            miImportColumns.Visible = columns;
            // One flag drives both: on a node tagged "SPAvailableContentTypes" the web entry shows
            // and the preview entry is enabled.
            miExportContentTypesFromWeb.Visible = miImportContentTypes.Enabled = types;
            mnuImportListSchemaXML.Enabled = lists;
            // This method only ever attaches the menu; it never removes it.
            if (columnGroup || typeGroup || lists || columns || types)
                treeView.ContextMenuStrip = contextMenuStrip;
        }

        #endregion

        #region Tree and toolbar handlers

        /// <summary>
        /// AfterCheck keeps the checked nodes to one kind; a double click is passed on to the
        /// subscribers of OnTreeviewNodeDoubleClicked.
        /// </summary>
        private void _onTreeNodeCheck(object sender, EventArgs e)
        {
            // The event args tell the two sources apart: TreeViewEventArgs comes from AfterCheck
            // and TreeNodeMouseClickEventArgs from a double click. Any other kind is ignored, and
            // so is a double click with no subscriber.
            if (e is TreeViewEventArgs)
                tvSiteExplorer_AfterCheck(sender, (TreeViewEventArgs)e);
            else if (e is TreeNodeMouseClickEventArgs && OnTreeviewNodeDoubleClicked != null)
                OnTreeviewNodeDoubleClicked(this, (TreeNodeMouseClickEventArgs)e);
        }

        /// <summary>
        /// AfterSelect raises OnWebSelected for a web; a key goes to the copy shortcut.
        /// </summary>
        private void _onTreeNodeSelected(object sender, EventArgs e)
        {
            // Same dispatch by args type: AfterSelect gives TreeViewEventArgs and KeyUp gives
            // KeyEventArgs.
            if (e is TreeViewEventArgs)
                tvSiteExplorer_AfterSelect(sender, (TreeViewEventArgs)e);
            else if (e is KeyEventArgs)
                tvSiteExplorer_KeyUp(sender, (KeyEventArgs)e);
        }

        /// <summary>
        /// Every click sets up the context menu; a left click on a node (not on its expander, which
        /// only opens or closes it) also fills the clicked node.
        /// </summary>
        private void _onTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Runs first, because the two checks below depend on the ContextMenuStrip it leaves.
            tvSiteExplorer_NodeMouseClick(sender, e);
            // The menu set-up attaches the menu for objects only; a category node (string tag) gets
            // it too, since the jobs on its contents (event receivers, timer jobs) start there.
            if (e.Button == MouseButtons.Right && fAllowContextMenu && treeView.ContextMenuStrip == null && e.Node.Tag is string)
                treeView.ContextMenuStrip = contextMenuStrip;
            // Mono shows a control's menu before NodeMouseClick runs, so the menu just set up for
            // the node is shown here.
            if (e.Button == MouseButtons.Right && treeView.ContextMenuStrip != null && !treeView.ContextMenuStrip.Visible)
                treeView.ContextMenuStrip.Show(treeView, e.Location);
            // Where in the node row the click fell. The plus/minus box opens or closes the node
            // and the state image is its check box, so neither of them fills the node.
            TreeViewHitTestLocations at = treeView.HitTest(e.Location).Location;
            if (e.Button == MouseButtons.Left && at != TreeViewHitTestLocations.PlusMinus && at != TreeViewHitTestLocations.StateImage)
                treeView_NodeMouseClick(sender, e);
        }

        private void _onToolClick(object sender, EventArgs e)
        {
            // Brings the tree back into view and gives it the keyboard focus.
            treeView.Visible = true;
            treeView.Focus();
        }

        /// <summary>
        /// Shows the child nodes of the selected node in a grid.
        /// </summary>
        private void _onToolResultViewClick(object sender, EventArgs e)
        {
            // With no selection, no grid is opened.
            if (treeView.SelectedNode == null)
                return;
            DataTable table = new DataTable(treeView.SelectedNode.Text);
            table.Columns.Add("Text");
            table.Columns.Add("Type");
            foreach (TreeNode node in treeView.SelectedNode.Nodes)
                table.Rows.Add(node.Text, node.Tag == null ? string.Empty : node.Tag.GetType().Name);
            GridForm grid = new GridForm();
            grid.DataSource = table;
            // Opened modeless with this control as owner, so several grids can stay open at once.
            grid.Show(this);
        }

        /// <summary>
        /// Shows the sandboxed solutions of the site collection in a grid.
        /// </summary>
        private void tbSandBox_Click(object sender, EventArgs e)
        {
            // Without a loaded site collection there are no solutions to list.
            if (fSiteCollection == null)
                return;
            DataTable table = new DataTable("SandBoxes");
            table.Columns.Add("Name");
            table.Columns.Add("SolutionId");
            table.Columns.Add("Status");
            foreach (SPUserSolution solution in fSiteCollection.Solutions)
                table.Rows.Add(solution.Name, solution.SolutionId, solution.Status);
            GridForm grid = new GridForm();
            grid.DataSource = table;
            grid.Show(this);
        }

        private void miCopyText_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null)
                return;
            try
            {
                // Clipboard access can throw, for example while another program holds the
                // clipboard; the failure only shows a message.
                Clipboard.SetText(treeView.SelectedNode.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Operation not successful, not supported?!");
            }
        }

        private void miCopyItem_Click(object sender, EventArgs e)
        {
            // A null from Export leaves the clipboard as it was.
            XmlDocument doc = Export(treeView.SelectedNode);
            if (doc != null)
                Clipboard.SetText(doc.OuterXml);
        }

        private void miTriggerDispose_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode != null)
                DisposeObjects(treeView.SelectedNode);
        }

        private void miImportColumns_Click(object sender, EventArgs e)
        {
            Import(false);
        }

        private void miDownload_Click(object sender, EventArgs e)
        {
            // Only a node tagged with an SPFile can be downloaded; any other node returns here.
            SPFile file = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as SPFile;
            if (file == null)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = file.Name;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    File.WriteAllBytes(dialog.FileName, file.OpenBinary());
            }
        }

        #endregion

        #region Export menu

        private SPList SelectedList()
        {
            // Null when nothing is selected or the selection is not a list.
            return treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as SPList;
        }

        /// <summary>
        /// The selected web, or the web at the root of the tree.
        /// </summary>
        private SPWeb SelectedWeb()
        {
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SPWeb)
                return (SPWeb)treeView.SelectedNode.Tag;
            // With no web selected, falls back to the tree's first root node; the result is null
            // if the tree is empty or that node is not a web.
            return treeView.Nodes.Count > 0 ? treeView.Nodes[0].Tag as SPWeb : null;
        }

        private void mnuExportSitemap_Click(object sender, EventArgs e)
        {
            ExportSitemap(false);
        }

        private void mnuExportSitemapAll_Click(object sender, EventArgs e)
        {
            ExportSitemap(true);
        }

        /// <summary>
        /// Writes the webs and lists below the selected web, with the files of the libraries when
        /// listFiles is set.
        /// </summary>
        private void ExportSitemap(bool listFiles)
        {
            SPWeb web = SelectedWeb();
            if (web == null)
                return;
            XmlDocument doc = new XmlDocument();
            // The selected web's element becomes the document root, with its sub webs nested
            // inside it.
            doc.AppendChild(SitemapElement(doc, web, listFiles));
            SaveExportFile(doc);
        }

        private XmlElement SitemapElement(XmlDocument doc, SPWeb web, bool listFiles)
        {
            XmlElement elWeb = doc.CreateElement("Web");
            elWeb.SetAttribute("Title", web.Title);
            elWeb.SetAttribute("Url", web.Url);
            // Each list gets its Title, the server-relative Url of its root folder and its
            // ItemCount; files are listed only for document libraries, and only when listFiles is
            // set.
            foreach (SPList list in web.Lists)
            {
                XmlElement elList = doc.CreateElement("List");
                elList.SetAttribute("Title", list.Title);
                elList.SetAttribute("Url", list.RootFolder.ServerRelativeUrl);
                elList.SetAttribute("ItemCount", list.ItemCount.ToString());
                if (listFiles && list.BaseType == SPBaseType.DocumentLibrary)
                {
                    foreach (SPListItem item in list.Items)
                    {
                        // Items with no File are skipped.
                        if (item.File == null)
                            continue;
                        XmlElement elFile = doc.CreateElement("File");
                        elFile.SetAttribute("Url", item.File.Url);
                        elList.AppendChild(elFile);
                    }
                }
                elWeb.AppendChild(elList);
            }
            // Recurses through sub webs at every depth, writing each web's lists before its sub
            // webs.
            foreach (SPWeb subWeb in web.Webs)
                elWeb.AppendChild(SitemapElement(doc, subWeb, listFiles));
            return elWeb;
        }

        private void mnuExportList_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list != null)
                SaveExportFile(ExportList(list, null));
        }

        private void mnuExportListSchemaXML_Click(object sender, EventArgs e)
        {
            // Switches the shared flag on for this one export and restores the previous value in
            // finally, even if the export throws.
            bool saved = fExportListUseSchemaXML;
            fExportListUseSchemaXML = true;
            try
            {
                mnuExportList_Click(sender, e);
            }
            finally
            {
                fExportListUseSchemaXML = saved;
            }
        }

        /// <summary>
        /// The list with all its items in one document.
        /// </summary>
        private void mnuExportListAll_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            // The list element comes first, then one entry per item, all in the same document.
            ExportList(list, doc);
            foreach (SPListItem item in list.Items)
                ExportListItem(item, doc);
            SaveExportFile(doc);
        }

        /// <summary>
        /// The visible columns of the list, in the format of the column export.
        /// </summary>
        private void mnuExportListByColumns_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            // Hidden fields are left out, as in the CSV exports.
            foreach (SPField field in list.Fields)
                if (!field.Hidden)
                    ExportColumn(field, doc);
            SaveExportFile(doc);
        }

        /// <summary>
        /// Transforms the list export with an XSLT file the user picks.
        /// </summary>
        private void mnuExportListUsingXSLT_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "XSLT Files (*.xsl;*.xslt)|*.xsl;*.xslt";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Compiles the chosen stylesheet, transforms the list export into a StringBuilder
                // using the stylesheet's own output settings, and saves the result without any XML
                // declaration.
                System.Xml.Xsl.XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform();
                transform.Load(dialog.FileName);
                StringBuilder output = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(output, transform.OutputSettings))
                    transform.Transform(ExportList(list, null), writer);
                SaveExportFile(CreateXMLDoc(XmlOutputFragment(output.ToString())));
            }
        }

        private static string XmlOutputFragment(string output)
        {
            // Strips a leading XML declaration. Example: for <?xml version="1.0"?><a/> the "?>"
            // starts at index 19, so the text from 21, <a/>, is kept; text without a declaration
            // is kept whole.
            int declarationEnd = output.StartsWith("<?xml") ? output.IndexOf("?>") + 2 : 0;
            return output.Substring(declarationEnd);
        }

        private void mnuExportColumnsOnly_Click(object sender, EventArgs e)
        {
            // ExportColumn works from the selected node itself; when it returns null, nothing is
            // saved.
            XmlDocument doc = ExportColumn(treeView.SelectedNode);
            if (doc != null)
                SaveExportFile(doc);
        }

        private void mnuExportContentTypesOnly_Click(object sender, EventArgs e)
        {
            XmlDocument doc = ExportContentType();
            if (doc != null)
                SaveExportFile(doc);
        }

        private void mnuExportContentTypesUsingSchemaXML_Click(object sender, EventArgs e)
        {
            bool saved = fExportContentTypesUseSchemaXML;
            fExportContentTypesUseSchemaXML = true;
            try
            {
                mnuExportContentTypesOnly_Click(sender, e);
            }
            finally
            {
                fExportContentTypesUseSchemaXML = saved;
            }
        }

        private void mnuExportContentTypesUsingSimpleXML_Click(object sender, EventArgs e)
        {
            // Both flags are set for this call, schema off and simple on, and both are put back in
            // finally.
            bool savedSchema = fExportContentTypesUseSchemaXML, savedSimple = fExportContentTypesUseSimpleXML;
            fExportContentTypesUseSchemaXML = false;
            fExportContentTypesUseSimpleXML = true;
            try
            {
                mnuExportContentTypesOnly_Click(sender, e);
            }
            finally
            {
                fExportContentTypesUseSchemaXML = savedSchema;
                fExportContentTypesUseSimpleXML = savedSimple;
            }
        }

        private void mnuExportAllWebLists_Click(object sender, EventArgs e)
        {
            SPWeb web = SelectedWeb();
            if (web == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            // Exports only the selected web's own lists; the sub web lists have their own entry.
            foreach (SPList list in web.Lists)
                ExportList(list, doc);
            SaveExportFile(doc);
        }

        private void mnuExportAllSubwebLists_Click(object sender, EventArgs e)
        {
            SPWeb web = SelectedWeb();
            if (web == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            ExportSubwebLists(web, doc);
            SaveExportFile(doc);
        }

        private void ExportSubwebLists(SPWeb web, XmlDocument doc)
        {
            // Recurses into sub webs at every depth but leaves out the starting web's own lists.
            // Example: for web A with sub web B, and B with sub web C, the lists of B are exported
            // and then those of C.
            foreach (SPWeb subWeb in web.Webs)
            {
                foreach (SPList list in subWeb.Lists)
                    ExportList(list, doc);
                ExportSubwebLists(subWeb, doc);
            }
        }

        private void mnuExportListViewSchema_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            // The view schemas are joined end to end and passed to CreateXMLDoc as one string.
            StringBuilder views = new StringBuilder();
            foreach (SPView view in list.Views)
                views.Append(view.SchemaXml);
            SaveExportFile(CreateXMLDoc(views.ToString()));
        }

        private void mnuExportNavigationSchema_Click(object sender, EventArgs e)
        {
            SPWeb web = SelectedWeb();
            if (web == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            // The quick launch and the top bar each become one child of the document element.
            doc.DocumentElement.AppendChild(NavigationElement(doc, "QuickLaunch", web.Navigation.QuickLaunch));
            doc.DocumentElement.AppendChild(NavigationElement(doc, "TopNavigationBar", web.Navigation.TopNavigationBar));
            SaveExportFile(doc);
        }

        private XmlElement NavigationElement(XmlDocument doc, string name, SPNavigationNodeCollection nodes)
        {
            XmlElement element = doc.CreateElement(name);
            foreach (SPNavigationNode node in nodes)
            {
                // Each node's element is first built by this same method from the node's children,
                // which keeps the navigation's nesting; Title and Url are then set on it.
                XmlElement elNode = NavigationElement(doc, "NavigationNode", node.Children);
                elNode.SetAttribute("Title", node.Title);
                elNode.SetAttribute("Url", node.Url);
                element.AppendChild(elNode);
            }
            return element;
        }

        private void mnuExportBasePermissionXml_Click(object sender, EventArgs e)
        {
            SPWeb web = SelectedWeb();
            if (web == null)
                return;
            XmlDocument doc = CreateXMLDoc();
            foreach (SPRoleDefinition role in web.RoleDefinitions)
            {
                XmlElement elRole = doc.CreateElement("RoleDefinition");
                elRole.SetAttribute("Name", role.Name);
                elRole.SetAttribute("Description", role.Description);
                // The ToString of the flags enum lists the granted permissions by name, separated
                // by commas.
                elRole.SetAttribute("BasePermissions", role.BasePermissions.ToString());
                doc.DocumentElement.AppendChild(elRole);
            }
            SaveExportFile(doc);
        }

        /// <summary>
        /// The selected feature, or the features of the selected web.
        /// </summary>
        private void mnuExportFeaturesXML_Click(object sender, EventArgs e)
        {
            List<SPFeature> features = new List<SPFeature>();
            // A selected feature node takes precedence over the web; with neither, an empty
            // document is saved.
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SPFeature)
                features.Add((SPFeature)treeView.SelectedNode.Tag);
            else if (SelectedWeb() != null)
                foreach (SPFeature feature in SelectedWeb().Features)
                    features.Add(feature);
            XmlDocument doc = CreateXMLDoc();
            foreach (SPFeature feature in features)
            {
                XmlElement elFeature = doc.CreateElement("Feature");
                elFeature.SetAttribute("Id", feature.DefinitionId.ToString());
                // Definition can be null, and then only the Id is written.
                if (feature.Definition != null)
                {
                    elFeature.SetAttribute("Title", feature.Definition.DisplayName);
                    elFeature.SetAttribute("Scope", feature.Definition.Scope.ToString());
                }
                doc.DocumentElement.AppendChild(elFeature);
            }
            SaveExportFile(doc);
        }

        private void mnuExportListItemsCSV_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            // The header and every row are built from this one field list, so the columns line up.
            List<SPField> fields = VisibleFields(list);
            List<string> header = new List<string>();
            foreach (SPField field in fields)
                header.Add(field.InternalName);
            List<List<string>> rows = new List<List<string>>();
            rows.Add(header);
            foreach (SPListItem item in list.Items)
            {
                List<string> row = new List<string>();
                foreach (SPField field in fields)
                    row.Add(Convert.ToString(item[field.InternalName]));
                rows.Add(row);
            }
            SaveCsvFile(rows);
        }

        /// <summary>
        /// One row per version of each item, for a spreadsheet.
        /// </summary>
        private void mnuExportListGenericVersions_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            List<SPField> fields = VisibleFields(list);
            // Two fixed columns come before the fields. Example: an item with versions 1.0 and 2.0
            // gives two rows, both starting with its ID.
            List<string> header = new List<string> { "ItemID", "VersionLabel" };
            foreach (SPField field in fields)
                header.Add(field.InternalName);
            List<List<string>> rows = new List<List<string>>();
            rows.Add(header);
            foreach (SPListItem item in list.Items)
            {
                foreach (SPListItemVersion version in item.Versions)
                {
                    List<string> row = new List<string> { item.ID.ToString(), version.VersionLabel };
                    foreach (SPField field in fields)
                        row.Add(Convert.ToString(version[field.InternalName]));
                    rows.Add(row);
                }
            }
            SaveCsvFile(rows);
        }

        private static List<SPField> VisibleFields(SPList list)
        {
            List<SPField> fields = new List<SPField>();
            foreach (SPField field in list.Fields)
                if (!field.Hidden)
                    fields.Add(field);
            return fields;
        }

        private void SaveCsvFile(List<List<string>> rows)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV Files (*.csv)|*.csv";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                StringBuilder csv = new StringBuilder();
                foreach (List<string> row in rows)
                    csv.AppendLine(string.Join(",", row.ConvertAll(value => "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"").ToArray()));
                // Encoding.UTF8 writes a byte order mark at the start of the file.
                File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
            }
        }

        #endregion

        #region Import menu

        /// <summary>
        /// Each import entry here makes the same Import(false) call.
        /// </summary>
        private void mnuImportContentTypesUsingSchemaXML_Click(object sender, EventArgs e)
        {
            Import(false);
        }

        private void mnuImportContentTypesUsingSimpleXML_Click(object sender, EventArgs e)
        {
            Import(false);
        }

        private void mnuImportListSchemaXML_Click(object sender, EventArgs e)
        {
            Import(false);
        }

        private void mnuImportListByColumns_Click(object sender, EventArgs e)
        {
            Import(false);
        }

        /// <summary>
        /// Adds one item per Item element of a list item export (Field elements with a Name
        /// attribute and a Value); other elements, such as the List of a Cross XML export, are
        /// skipped.
        /// </summary>
        private void mnuImportListItemsSimpleXML_Click(object sender, EventArgs e)
        {
            SPList list = SelectedList();
            if (list == null)
                return;
            // An empty name ends the import without reading anything.
            string fileName = ImportFileName();
            if (fileName.Length == 0)
                return;
            XmlDocument doc = new XmlDocument();
            try
            {
                // Only malformed XML is caught and shown; other load errors, such as a missing
                // file, propagate.
                doc.Load(fileName);
            }
            catch (XmlException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            int count = 0;
            // Only direct children of the root are read, and each one not named Item is skipped.
            foreach (XmlNode itemNode in doc.DocumentElement.ChildNodes)
            {
                if (itemNode.Name != "Item")
                    continue;
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (XmlNode fieldNode in itemNode.ChildNodes)
                    if (fieldNode.Attributes != null && fieldNode.Attributes["Name"] != null)
                        values[fieldNode.Attributes["Name"].Value] = fieldNode.InnerText;
                AddListItem(list, values);
                // Counted even when none of its names exist in the list, because AddListItem still
                // adds the item.
                count++;
            }
            MessageBox.Show(string.Format("{0} items added to {1}.", count, list.Title));
        }

        /// <summary>
        /// Sets the writable, visible fields that the list has and adds the item.
        /// </summary>
        private static void AddListItem(SPList list, Dictionary<string, string> values)
        {
            // The new item exists only in memory until the Update below.
            SPListItem item = list.Items.Add();
            foreach (KeyValuePair<string, string> value in values)
            {
                // Names the list does not have are skipped without an error.
                if (!list.Fields.ContainsField(value.Key))
                    continue;
                SPField field = list.Fields.GetFieldByInternalName(value.Key);
                // Read-only and hidden fields keep their defaults; the other values are assigned
                // as text.
                if (!field.ReadOnlyField && !field.Hidden)
                    item[field.InternalName] = value.Value;
            }
            // One save per item, after all its values are set.
            item.Update();
        }

        /// <summary>
        /// Rows of a CSV file; quoted values may hold commas, doubled quotes and line breaks.
        /// </summary>
        private static List<List<string>> ReadCsvFile(string fileName)
        {
            // The whole file is read at once. Rows split on \n, and \r outside quotes is dropped,
            // so both CRLF and LF endings work.
            string text = File.ReadAllText(fileName);
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Inside quotes everything except a quote is kept, commas and line breaks
                // included. A doubled quote adds one quote and skips the second; a single quote
                // ends the quoted part. Example: a,"b,""c""" gives the values a and b,"c.
                if (quoted)
                {
                    if (c != '"')
                        value.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        value.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(value.ToString());
                    value.Length = 0;
                }
                else if (c == '\n')
                {
                    row.Add(value.ToString());
                    value.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\r')
                    value.Append(c);
            }
            // Keeps the last row when the file does not end with a line break; after a final break
            // both are empty and nothing is added.
            if (value.Length > 0 || row.Count > 0)
            {
                row.Add(value.ToString());
                rows.Add(row);
            }
            return rows;
        }

        #endregion

        #region Farm menu

        /// <summary>
        /// The selected site collection, or the loaded one.
        /// </summary>
        private SPSite SelectedSite()
        {
            // A site node comes first, then the site of a selected web, then the loaded site
            // collection, which may be null.
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SPSite)
                return (SPSite)treeView.SelectedNode.Tag;
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SPWeb)
                return ((SPWeb)treeView.SelectedNode.Tag).Site;
            return fSiteCollection;
        }

        private void mnuBackupUsingCmdLet_Click(object sender, EventArgs e)
        {
            SPSite site = SelectedSite();
            if (site == null)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Backup Files (*.bak)|*.bak";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The last argument lets the backup overwrite an existing file.
                site.WebApplication.Sites.Backup(site.Url, dialog.FileName, true);
                MessageBox.Show(string.Format("{0} was backed up to {1}.", site.Url, dialog.FileName));
            }
        }

        private void mnuRestoreUsingCmdLet_Click(object sender, EventArgs e)
        {
            SPSite site = SelectedSite();
            if (site == null)
                return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Backup Files (*.bak)|*.bak";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The url is kept so the tree can be reloaded from it after the restore, which
                // overwrites the site collection at that url.
                string url = site.Url;
                site.WebApplication.Sites.Restore(url, dialog.FileName, true);
                RefreshTree(url);
            }
        }

        private void mnuLoadWSPSolutionFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Solution Files (*.wsp)|*.wsp";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    // Adds the package to the farm's solution store without deploying it; any
                    // failure, such as a duplicate solution, shows its message.
                    SPSolution solution = SPFarm.Local.Solutions.Add(dialog.FileName);
                    MessageBox.Show(string.Format("The solution {0} was added to the farm.", solution.Name));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void mnuRetractWSPSolutionFile_Click(object sender, EventArgs e)
        {
            DialogInputForm dialog = new DialogInputForm();
            dialog.Text = "Solution name";
            // The input dialog edits this container, and its Title is read back as the solution
            // name.
            dialog.SelectedObject = new HelperContainerBase(null, 0);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                string name = ((HelperContainerBase)dialog.SelectedObject).Title;
                SPSolution solution = SPFarm.Local.Solutions[name];
                if (solution == null)
                    MessageBox.Show(string.Format("The farm has no solution {0}.", name));
                else
                {
                    // Schedules a timer job that starts the retraction now.
                    solution.Retract(DateTime.Now);
                    MessageBox.Show(string.Format("The solution {0} was retracted.", name));
                }
            }
            // The dialog is closed whatever the result.
            dialog.Close();
        }

        private void mnuVersionInformation_Click(object sender, EventArgs e)
        {
            MessageBox.Show(string.Format("SharePoint version {0}", SPFarm.Local.BuildVersion));
        }

        private void mnuUpgradeInformation_Click(object sender, EventArgs e)
        {
            MessageBox.Show(SPFarm.Local.NeedsUpgrade ? "The farm needs an upgrade." : "The farm is up to date.");
        }

        private void mnuOpenSetupPath_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a folder path opens the folder in the shell; any failure
                // shows its message.
                Process.Start(SPUtility.GetGenericSetupPath(string.Empty));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tsbAbout_Click(object sender, EventArgs e)
        {
            // Name and version of the assembly that contains this control.
            AssemblyName name = typeof(SPSiteExplorer).Assembly.GetName();
            MessageBox.Show(string.Format("{0} {1}", name.Name, name.Version));
        }

        #endregion
    }
}
