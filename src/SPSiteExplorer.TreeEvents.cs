/*
 * Handles the WinForms events of the site explorer tree and the actions of its context menu. Check
 * and select events decide which nodes may be checked together and report selected webs. A mouse
 * click first lets subscribers act, then enables only the menu items that fit the clicked node's
 * Tag. The menu handlers read the selected node's Tag, open property, input or edit dialogs, and
 * call SharePoint update methods or the control's import, export and remove routines. Each raises
 * status and import/export events with txtHost.Text as their first argument.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using MOSSControls.LocalHelpers;

namespace MOSSControls
{
    public partial class SPSiteExplorer : UserControl
    {
        #region TreeView Selection Handling

        /// <summary>
        /// Keeps checkedNodes homogeneous: the first checked node fixes the kind of object, and
        /// later nodes are accepted only if their Tag has the same SharePoint type as
        /// checkedNodes[0]. For example, after an SPList node is checked, checking an SPField node
        /// fails the type tests and that node is unchecked again at once. Type tests use "is", so
        /// derived types such as a document library count as SPList.
        /// </summary>
        private void tvSiteExplorer_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Stays false unless one of the tests below matches; a checked node that matches none
            // of them is unchecked.
            bool isAllowedItem = false;

            //initial check
            if (checkedNodes.Count == 0 &&
                (e.Node.Tag is SPField ||
                e.Node.Tag is SPContentType ||
                e.Node.Tag is SPList ||
                e.Node.Tag is SPWeb ||
                e.Node.Tag is SPSite ||
                e.Node.Tag is SPListItem ||
                e.Node.Tag is SPAlert))
                isAllowedItem = true;
            else if (e.Node.Tag is SPField && checkedNodes[0].Tag is SPField)
                isAllowedItem = true;
            else if (e.Node.Tag is SPContentType && checkedNodes[0].Tag is SPContentType)
                isAllowedItem = true;
            else if (e.Node.Tag is SPList && checkedNodes[0].Tag is SPList)
                isAllowedItem = true;
            else if (e.Node.Tag is SPWeb && checkedNodes[0].Tag is SPWeb)
                isAllowedItem = true;
            else if (e.Node.Tag is SPSite && checkedNodes[0].Tag is SPSite)
                isAllowedItem = true;
            else if (e.Node.Tag is SPListItem && checkedNodes[0].Tag is SPListItem)
                isAllowedItem = true;
            else if (e.Node.Tag is SPAlert && checkedNodes[0].Tag is SPAlert)
                isAllowedItem = true;

            // Three outcomes: an allowed check adds the node, a rejected check undoes itself, and
            // an uncheck removes the node from the list.
            if (e.Node.Checked && isAllowedItem)
            {
                // The Contains test keeps each node in checkedNodes at most once if AfterCheck
                // fires again for a node that is already checked.
                if (!checkedNodes.Contains(e.Node))
                    checkedNodes.Add(e.Node);
            }
            else if (e.Node.Checked)
                e.Node.Checked = false;
            else if(checkedNodes.Contains(e.Node))
                checkedNodes.Remove(e.Node);
        }

        /// <summary>
        /// Only selecting an SPWeb node raises OnWebSelected. It passes the info text together with the
        /// web's Url and Title.
        /// </summary>
        private void tvSiteExplorer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is SPWeb)
            {
                // The event is raised only when at least one handler is attached; with none,
                // selecting a web has no effect here.
                if (OnWebSelected != null)
                    OnWebSelected(this, new WebEventArgs(txtHost.Text,
                        ((SPWeb)e.Node.Tag).Url,
                        ((SPWeb)e.Node.Tag).Title));
            }
        }
        
        /// <summary>
        /// Ctrl+C copies the label of the selected node, not the object in its Tag. Nothing happens
        /// without a selection or without the Control modifier.
        /// </summary>
        private void tvSiteExplorer_KeyUp(object sender, KeyEventArgs e)
        {
            if (treeView.SelectedNode != null)
            {
                if (e.Control == true)
                {
                    if (e.KeyCode == Keys.C)
                    {
                        // Any exception from the clipboard call ends in a message box and is not
                        // allowed to leave the key handler.
                        try
                        {
                            Clipboard.SetText(treeView.SelectedNode.Text);
                        }
                        catch (System.Exception)
                        {
                            MessageBox.Show("Operation not successful, not supported?!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click first goes to OnTreeviewNodeMouseClick subscribers. They can stop all local
        /// handling or supply their own menu. Local handling then runs only for a right-click while
        /// fAllowContextMenu is set, and it rebuilds the shared contextMenuStrip for the clicked
        /// node.
        /// </summary>
        private void tvSiteExplorer_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Stays null when there is no subscriber; the final else branch relies on that to tell
            // whether a subscriber menu was offered.
            NodeMouseClickEventArgs ex = null;
            if (OnTreeviewNodeMouseClick != null)
            {
                ex = new NodeMouseClickEventArgs(e);
                OnTreeviewNodeMouseClick(this, ex);
                // When a subscriber sets DisableLocalHandler, the method returns before any menu
                // assignment or item reset.
                if (ex.DisableLocalHandler)
                    return;
                if (ex.ContextMenu != null)
                {
                    // The subscriber's menu can still be replaced below, because every branch that
                    // matches a Tag assigns contextMenuStrip.
                    treeView.ContextMenuStrip = ex.ContextMenu;
                }
            }

            //show context menu on right mouse click and if local handling is not disabled
            if (e.Button == MouseButtons.Right && fAllowContextMenu)
            {
                // A right-click selects the clicked node, so the menu handlers that read
                // treeView.SelectedNode act on that node. With no node under the cursor, the
                // earlier selection stays.
                if (e.Node != null)
                    treeView.SelectedNode = e.Node;
                // Nodes without a Tag get no menu changes, and the strip already on the tree is
                // left as it is.
                if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
                {
                    // Every item is first disabled or hidden, so nothing enabled for an earlier
                    // node carries over. Each branch below then turns on only its own subset.
                    miShowProperties.Enabled = false;
                    miDeleteItem.Enabled = false;
                    miCopyItemToClipboard.Enabled = false;
                    miCopyItem.Enabled = false;
                    miCopyText.Enabled = false;
                    miMoveItem.Enabled = false;
                    mnuExportList.Enabled = false;
                    miImportContentTypes.Enabled = false;
                    mnuImportListSchemaXML.Enabled = false;
                    mnuRefreshMossItem.Enabled = false;
                    mnuImportListSchemaXML.Enabled = false;
                    mnuRefreshMossItem.Enabled = false;
                    miCreateNewItem.Enabled = false;
                    miUpdateItem.Enabled = false;
                    mnuImportListSchemaXML.Enabled = false;
                    miUpdateList.Enabled = false;
                    mnuImportListSchemaXML.Enabled = false;
                    mnuRefreshMossItem.Enabled = false;
                    miTriggerDispose.Enabled = false;
                    mnuExportContentTypesOnly.Visible = false;
                    miSepItemsAndContentTypes.Visible = false;
                    mnuExportAllSubwebLists.Visible = false;
                    mnuExportAllWebLists.Visible = false;
                    mnuExportColumnsOnly.Visible = false;
                    miExportContentTypesFromSite.Visible = false;
                    miSepExportColumnsAndContentTypes.Visible = false;
                    miImportColumns.Visible = false;
                    miSepColumnsAndLists.Visible = false;
                    miExportListItem.Visible = false;
                    miExportContentTypesFromWeb.Visible = false;
                    miAddListPermission.Visible = false;
                    miAddUserToGroup.Visible = false;
                    miAddWebPermission.Visible = false;
                    mnuExportColumnsOnly.Visible = false;
                    miEnableDisableFeature.Visible = false;
                    mnuExportContentTypesOnly.Visible = false;
                    miCopyMoveItems.Visible = false;
                    mnuImportListItemsSimpleXML.Visible = false;
                    miDownload.Visible = false;
                    // Runs after the reset and before the per-type choices, so the reset does not
                    // undo what it sets.
                    ShowExportImportEntries(treeView.SelectedNode);

                    // Tags that are marker strings are matched by their text. For any other Tag
                    // the switch matches only if ToString returns one of these exact strings, and
                    // otherwise falls through to the type tests below.
                    string typeofschema = treeView.SelectedNode.Tag.ToString();
                    switch (typeofschema)
                    {
                        // Example: a node tagged "type_Column" turns on properties, delete, copy
                        // to clipboard and copy item, then returns before the delete flag is
                        // recomputed below.
                        case "type_ContentType":
                        case "type_ContentTypeDefinition":
                            miShowProperties.Enabled = true;
                            miDeleteItem.Enabled = true;
                            miCopyItemToClipboard.Enabled = true;
                            miCopyItem.Enabled = true;
                            miCopyText.Enabled = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_Column":
                            miShowProperties.Enabled = true;
                            miDeleteItem.Enabled = true;
                            miCopyItemToClipboard.Enabled = true;
                            miCopyItem.Enabled = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_List":
                            mnuImportListSchemaXML.Enabled = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_DocumentLibrary":
                            miUpdateList.Enabled = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_ListItem":
                            mnuExportContentTypesOnly.Visible = true;
                            miSepItemsAndContentTypes.Visible = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_ListItemVersion":
                        case "type_File":
                        case "type_Folder":
                        case "type_Web":
                            mnuExportColumnsOnly.Visible = true;
                            miSepExportColumnsAndContentTypes.Visible = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        // Each case returns so that the type checks and the delete flag below are
                        // skipped for marker-string tags.
                        case "type_Site":
                            mnuExportList.Enabled = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_JobDefinition":
                        case "type_EventReceiver":
                        case "type_User":
                            mnuExportColumnsOnly.Visible = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_Alert":
                            mnuExportContentTypesOnly.Visible = true;
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                        case "type_Group":
                            treeView.ContextMenuStrip = contextMenuStrip;
                            return;
                    }

                    // Remove handles the objects; the "type_" markers above are not tags of this tree.
                    miDeleteItem.Enabled = !(treeView.SelectedNode.Tag is string);
                    //check for specific object types
                    //SPContentType
                    if (treeView.SelectedNode.Tag is SPContentType)
                    {
                        miShowProperties.Enabled = true;
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        miImportColumns.Visible = true;
                        // miSepColumnsAndLists is shown here; the reset above hides it for other nodes.
                        miSepColumnsAndLists.Visible = true;
                        // Each matching branch assigns the shared strip. If no branch matches, the
                        // items stay reset and the tree keeps whatever ContextMenuStrip it had
                        // before.
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPField
                    else if (treeView.SelectedNode.Tag is SPField)
                    {
                        miShowProperties.Enabled = true;
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPList
                    else if (treeView.SelectedNode.Tag is SPList)
                    {
                        // Lists get the widest set of actions, including item create/update,
                        // schema import, export, permissions and copy/move. Several of the
                        // handlers below cast the Tag to SPList and depend on this.
                        miShowProperties.Enabled = true;
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        miMoveItem.Enabled = true;
                        mnuImportListSchemaXML.Enabled = true;
                        // A few items are set twice here; the second assignment has the same value
                        // and changes nothing.
                        mnuRefreshMossItem.Enabled = true;
                        mnuImportListSchemaXML.Enabled = true;
                        mnuRefreshMossItem.Enabled = true;
                        miCreateNewItem.Enabled = true;
                        miUpdateItem.Enabled = true;
                        miUpdateList.Enabled = true;
                        mnuExportList.Enabled = true;
                        miImportContentTypes.Enabled = true;
                        miTriggerDispose.Enabled = true;
                        miAddListPermission.Visible = true;
                        miCopyMoveItems.Visible = true;
                        mnuImportListItemsSimpleXML.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPListItem
                    else if (treeView.SelectedNode.Tag is SPListItem)
                    {
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPListItemVersion
                    else if (treeView.SelectedNode.Tag is SPListItemVersion)
                    {
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPFile
                    else if (treeView.SelectedNode.Tag is SPFile)
                    {
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        // Download is offered for files only.
                        miDownload.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPFolder
                    else if (treeView.SelectedNode.Tag is SPFolder)
                    {
                        // Folders share the create, update, move and copy/move items with lists.
                        // miCopyMoveItems_Click accepts either an SPList or an SPFolder Tag.
                        miCopyItemToClipboard.Enabled = true;
                        miCopyText.Enabled = true;
                        miCreateNewItem.Enabled = true;
                        miUpdateItem.Enabled = true;
                        miMoveItem.Enabled = true;
                        miCopyMoveItems.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPWeb
                    else if (treeView.SelectedNode.Tag is SPWeb)
                    {
                        // Webs get schema import, refresh, list export and web permissions, but
                        // not properties or delete copying.
                        mnuImportListSchemaXML.Enabled = true;
                        mnuRefreshMossItem.Enabled = true;
                        miExportContentTypesFromWeb.Visible = true;
                        mnuExportList.Enabled = true;
                        miCopyText.Enabled = true;
                        miAddWebPermission.Visible = true;
                        miCopyMoveItems.Visible = true;
                        mnuImportListItemsSimpleXML.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPSite
                    else if (treeView.SelectedNode.Tag is SPSite)
                    {
                        miCopyText.Enabled = true;
                        mnuImportListItemsSimpleXML.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPJobDefinition
                    else if (treeView.SelectedNode.Tag is SPJobDefinition)
                    {
                        // Job definition nodes reuse the export-all-lists entries and their
                        // separator; the handlers behind them are not in this part.
                        mnuExportAllSubwebLists.Visible = true;
                        mnuExportAllWebLists.Visible = true;
                        miSepItemsAndContentTypes.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPEventReceiver
                    else if (treeView.SelectedNode.Tag is SPEventReceiverDefinition)
                    {
                        miExportContentTypesFromSite.Visible = true;
                        miSepExportColumnsAndContentTypes.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPUser
                    else if (treeView.SelectedNode.Tag is SPUser)
                    {
                        miAddListPermission.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPAlert
                    else if (treeView.SelectedNode.Tag is SPAlert)
                    {
                        miCopyText.Enabled = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPGroup
                    else if (treeView.SelectedNode.Tag is SPGroup)
                    {
                        miAddUserToGroup.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPFeature
                    else if (treeView.SelectedNode.Tag is SPFeature)
                    {
                        miEnableDisableFeature.Visible = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                    //SPWorkflowAssociation and Term: miShowProperties_Click saves their changes
                    else if (treeView.SelectedNode.Tag is SPWorkflowAssociation || treeView.SelectedNode.Tag is Term)
                    {
                        // Only properties is enabled, because the property form's save callback
                        // handles these two types.
                        miShowProperties.Enabled = true;
                        treeView.ContextMenuStrip = contextMenuStrip;
                    }
                }
            }
            else if (ex == null || ex.ContextMenu == null)
            {
                // Any click that is not a right-click, or a right-click while fAllowContextMenu is
                // off, removes the strip, unless a subscriber assigned its own menu above.
                treeView.ContextMenuStrip = null;
            }
        }

        #endregion

        #region ContextMenu for TreeView handling

        /// <summary>
        /// Opens a non-modal property grid for the selected node's Tag. AllowUpdateProperties
        /// controls whether the grid allows edits. Changes are saved only for the four types that
        /// get an update callback.
        /// </summary>
        private void miShowProperties_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode != null)
            {
                DialogShowItemPropertiesForm frm = new DialogShowItemPropertiesForm();
                frm.SelectedObject = treeView.SelectedNode.Tag;
                frm.AllowUpdate = AllowUpdateProperties;
                // Only these four types get the save callback; for any other Tag the form opens
                // without an update handler attached here.
                if (treeView.SelectedNode.Tag as SPWorkflowAssociation != null ||
                    treeView.SelectedNode.Tag as SPContentType != null ||
                    treeView.SelectedNode.Tag as SPField != null||
                    treeView.SelectedNode.Tag as Term != null) //enable update on Term object
                {
                    // The node is captured in a local so the callback keeps pointing at this node
                    // after the form has opened.
                    TreeNode node = treeView.SelectedNode;
                    frm.OnSelectedObjectUpdate += delegate(object s, DialogShowItemPropertiesForm.PropertyGridObjectUpdateEventArgs a) { frm_OnSelectedObjectUpdate(node, a); };
                }
                // Show is non-modal. The callback gets the node this form was opened for as its
                // sender, so it acts on that node whatever node is selected when it fires.
                frm.Show(this);
            }
        }

        /// <summary>
        /// Update SharePoint Object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_OnSelectedObjectUpdate(object sender, DialogShowItemPropertiesForm.PropertyGridObjectUpdateEventArgs e)
        {
            // The sender is the node the property form was opened for.
            TreeNode node = (TreeNode)sender;
            //update Workflow Association
            
            try
            {
                // Saves the edited object through the SharePoint API that fits its type. Any
                // exception, including a failed update, is shown in a message box instead of being
                // thrown back into the property form.
                if (node.Tag is SPWorkflowAssociation)
                {
                    // An association node is read as sitting two levels below its container. The
                    // grandparent's Tag decides whether the content type's or the list's
                    // association collection takes the update.
                    if (node.Parent.Parent.Tag is SPContentType)
                    {
                        //get parent container
                        SPContentType myContentType = node.Parent.Parent.Tag as SPContentType;
                        // The edited object is taken from the event args (e.SelectedItem), not
                        // from node.Tag.
                        myContentType.WorkflowAssociations.Update((SPWorkflowAssociation)e.SelectedItem);

                        // Propagating to child content types is optional and needs a separate call
                        // after the association update.
                        if (MessageBox.Show("Update SPWorkflowAssociations childs?", "SPWorkflowAssociation", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            myContentType.UpdateWorkflowAssociationsOnChildren();
                    }
                    else if (node.Parent.Parent.Tag is SPList)
                    {
                        //get parent container
                        SPList myList = node.Parent.Parent.Tag as SPList;
                        myList.WorkflowAssociations.Update((SPWorkflowAssociation)e.SelectedItem);
                    }
                }

                //update content type
                else if (node.Tag is SPContentType)
                {
                    // Content type saves depend on what changed. Structural changes (columns,
                    // field links or XML definition) first remove the cached schema document, then
                    // update the list content type or ask about site content type children. Other
                    // changes always ask about children.
                    SPContentType myContentType = node.Tag as SPContentType;

                    if (e.ChangedProperties.ContainsKey("Columns") ||
                        e.ChangedProperties.ContainsKey("FieldLinks") ||
                        e.ChangedProperties.ContainsKey("XmlDefinition"))
                    {
                        //try to delete schema cache
                        try
                        {
                            // The cached document is looked up by its namespace key and deleted
                            // only if present. Errors during removal are ignored so the content
                            // type update still runs.
                            object obj = myContentType.XmlDocuments["http://schemas.microsoft.com/sharepoint/soap/ContentTypes/"];
                            if (obj != null)
                                myContentType.XmlDocuments.Delete("http://schemas.microsoft.com/sharepoint/soap/ContentTypes/");
                        }
                        catch (System.Exception) { }
                        // A content type with a ParentList is a list content type: it is updated,
                        // then the list itself, with no push to children.
                        if (myContentType.ParentList != null)
                        {
                            myContentType.Update();
                            myContentType.ParentList.Update();
                        }
                        else
                        {
                            if (MessageBox.Show("Update ChildContentTypes?", "Field Link changes found!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                // Update(true) pushes the change down to derived content types;
                                // Update() changes only this one.
                                myContentType.Update(true);
                            }
                            else
                                myContentType.Update();
                        }
                    }
                    else
                    {
                        // With no structural change the same Yes/No choice is offered; answering
                        // Yes pushes the change to children.
                        if (MessageBox.Show("Update ChildContentTypes?", "Field Link changes found!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            myContentType.Update(true);
                        }
                        else
                            myContentType.Update();
                    }
                }

                //update Field
                else if (node.Tag is SPField)
                {
                    // Yes updates the field and pushes the change to where it is used; No updates
                    // the field alone.
                    SPField myContentColumn = node.Tag as SPField;

                    if (MessageBox.Show("Update ChildFields (SPFieldLinks)?", "Update Field or FieldLink?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        myContentColumn.Update(true);
                    else
                        myContentColumn.Update();
                }

                //update Term for Managed Metadata feature
                else if (node.Tag  is Term)
                {
                    Term myTerm = node.Tag as Term;
                    // CommitAll commits every pending change in the term's term store, not just
                    // changes to this term.
                    myTerm.TermStore.CommitAll();
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Edits a copy of the control's settings in a modal property grid. The copy goes back to
        /// the control only when the dialog returns OK, so Cancel leaves every setting unchanged.
        /// </summary>
        private void miSiteExplorerSettings_Click(object sender, EventArgs e)
        {
            DialogShowItemPropertiesForm frm = new DialogShowItemPropertiesForm();
            SPSiteExplorerProperties siteExplorerSettings = new SPSiteExplorerProperties();
            siteExplorerSettings.ExportColumnsUseSchemaXML = ExportColumnsUseSchemaXML;
            siteExplorerSettings.ExportContentTypesUseSchemaXML = ExportContentTypesUseSchemaXML;
            siteExplorerSettings.ExportContentTypesUseSimpleXML = ExportContentTypesUseSimpleXML;
            siteExplorerSettings.ExportListUseSchemaXML = ExportListUseSchemaXML;
            siteExplorerSettings.MaxSubSiteLevelAutoRetrieve = MaxSubSiteLevelAutoRetrieve;
            siteExplorerSettings.UseWebServices = UseWebServices;
            siteExplorerSettings.AllowUpdateProperties = AllowUpdateProperties;
            siteExplorerSettings.UseElevatedPrivileges = UseElevatedPrivileges;
            frm.SelectedObject = siteExplorerSettings;
            // Blocks the form's update-method call for this object; AllowUpdate still lets the
            // grid edit the values.
            frm.AllowCallUpdateMethod = false;
            frm.AllowUpdate = true;

            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                //save properties
                ExportColumnsUseSchemaXML = siteExplorerSettings.ExportColumnsUseSchemaXML;
                ExportContentTypesUseSchemaXML = siteExplorerSettings.ExportContentTypesUseSchemaXML;
                ExportContentTypesUseSimpleXML = siteExplorerSettings.ExportContentTypesUseSimpleXML;
                ExportListUseSchemaXML = siteExplorerSettings.ExportListUseSchemaXML;
                MaxSubSiteLevelAutoRetrieve = siteExplorerSettings.MaxSubSiteLevelAutoRetrieve;
                UseWebServices = siteExplorerSettings.UseWebServices;
                AllowUpdateProperties = siteExplorerSettings.AllowUpdateProperties;
                UseElevatedPrivileges = siteExplorerSettings.UseElevatedPrivileges;
            }
        }

        /// <summary>
        /// Applies the visibility flags when the control loads, so flags set before loading take
        /// effect. The host label from the machine's DNS name becomes the first argument of every
        /// event this control raises.
        /// </summary>
        private void _SPSiteExplorerLoad(object sender, EventArgs e)
        {
            txtHost.Text = "Site: " + System.Net.Dns.GetHostName();
            treeView.CheckBoxes = fShowCheckboxes;
            toolStrip.Visible = fShowToolbar;
            panelAddress.Visible = fShowAddressbar;
        }

        /// <summary>
        /// Calls Import(false) and gives the resulting XML to OnImport subscribers. The status
        /// events are raised before and after whatever Import returns.
        /// </summary>
        private void miContentTypesFromWebToClipboard_Click(object sender, EventArgs e)
        {
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start importing content type..."));
            XmlDocument xmlExportData = Import(false);
            if (OnImport != null) OnImport(this, new ImportExportEventArgs(txtHost.Text, xmlExportData));
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!"));
        }

        /// <summary>
        /// Export() result goes to OnExport subscribers; the file variant below differs only by
        /// raising OnExportPreview.
        /// </summary>
        private void miContentTypesFromSiteToClipboard_Click(object sender, EventArgs e)
        {
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start exporting content types..."));
            XmlDocument xmlExportData = Export();
            if (OnExport != null) OnExport(this, new ImportExportEventArgs(txtHost.Text, xmlExportData));
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!"));
        }

        private void miContentTypesFromSiteToFile_Click(object sender, EventArgs e)
        {
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start exporting content types..."));
            XmlDocument xmlExportData = Export();
            if (OnExportPreview != null) OnExportPreview(this, new ImportExportEventArgs(txtHost.Text, xmlExportData));
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!"));
        }

        /// <summary>
        /// Import(true) is the preview variant: its XML goes to OnImportPreview instead of
        /// OnImport.
        /// </summary>
        private void miImportContentType_Click(object sender, EventArgs e)
        {
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start importing content type..."));
            XmlDocument xmlExportData = Import(true);
            if (OnImportPreview != null) OnImportPreview(this, new ImportExportEventArgs(txtHost.Text, xmlExportData));
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!"));
        }

        /// <summary>
        /// Removal runs through Remove, whose ExecutionData goes out with the final status event so
        /// subscribers can read the outcome.
        /// </summary>
        private void miRemoveContentType_Click(object sender, EventArgs e)
        {
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start removing selected content type..."));
            ExecutionData exData = null;
            // exData starts as null and is filled by Remove through the out parameter.
            Remove(out exData);
            // Refresh only repaints the control. The tree data is reloaded by OnRemove
            // subscribers, if there are any.
            this.Refresh();
            if (OnRemove != null) OnRemove(this, new SiteExplorerEventArgs(txtHost.Text));
            if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!", exData));
        }

        /// <summary>
        /// Asks for an item Id and UniqueId, loads that item from the selected list, and passes its
        /// exported XML to OnExportPreview. This expects the selected node's Tag to be an SPList.
        /// </summary>
        private void miListItemToClipboard_Click(object sender, EventArgs e)
        {
            DialogInputForm frm = new DialogInputForm();
            // The helper starts with a null first argument and Id 0; the input dialog fills in the
            // Id and UniqueId it edits.
            frm.SelectedObject = new HelperContainerBase(null, 0);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                int id = ((HelperContainerBase)frm.SelectedObject).Id;
                Guid guid = ((HelperContainerBase)frm.SelectedObject).UniqueId;
                frm.Hide();

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start exporting content types..."));

                XmlDocument xmlExportData = null;
                ExecutionData exData = null;
                try
                {
                    // A failing cast, lookup or export is shown in a message box. xmlExportData
                    // then stays null and is still passed to OnExportPreview below.
                    xmlExportData = ExportListItem(GetRefreshedListItem((SPList)treeView.SelectedNode.Tag, id, guid, out exData), null);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }

                if(OnExportPreview != null) OnExportPreview(this, new ImportExportEventArgs(txtHost.Text, xmlExportData));
                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!", exData));
            }
            // Close runs whether the dialog was confirmed or cancelled.
            frm.Close();
        }

        /// <summary>
        /// Uses the same Id/UniqueId prompt as the export handler, then opens the edit form modally
        /// on the refreshed item from the selected list.
        /// </summary>
        private void miUpdateListItem_Click(object sender, EventArgs e)
        {
            DialogInputForm frm = new DialogInputForm();
            frm.SelectedObject = new HelperContainerBase(null, 0);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                int id = ((HelperContainerBase)frm.SelectedObject).Id;
                Guid guid = ((HelperContainerBase)frm.SelectedObject).UniqueId;
                frm.Hide();

                DialogEditItemForm itemForm = new DialogEditItemForm();
                try
                {
                    ExecutionData exData = null;
                    // The ExecutionData from the lookup is not used further in this handler.
                    itemForm.Item = GetRefreshedListItem((SPList)treeView.SelectedNode.Tag, id, guid, out exData);
                    itemForm.ShowDialog(this);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
            frm.Close();
        }

        /// <summary>
        /// Deletes one item chosen by Id/UniqueId from the selected list and confirms only when
        /// RemoveListItem returns true.
        /// </summary>
        private void miRemoveListItem_Click(object sender, EventArgs e)
        {
            DialogInputForm frm = new DialogInputForm();
            frm.SelectedObject = new HelperContainerBase(null, 0);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                int id = ((HelperContainerBase)frm.SelectedObject).Id;
                Guid guid = ((HelperContainerBase)frm.SelectedObject).UniqueId;
                frm.Hide();

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Start removing selected content type..."));
                
                ExecutionData exData = null;
                try
                {
                    // exData is filled first by the lookup and then overwritten by RemoveListItem,
                    // so the final status event carries the removal's data.
                    if (RemoveListItem(GetRefreshedListItem((SPList)treeView.SelectedNode.Tag, id, guid, out exData), out exData))
                        MessageBox.Show("SPListItem removed!!");
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Content types exported successfully!", exData));
            }
            frm.Close();
        }

        /// <summary>
        /// Opens the edit form in batch-create mode for the selected list. A Tag that is not an
        /// SPList makes the cast fail, and the message box shows the error.
        /// </summary>
        private void miCreateListItemsFromBatch_Click(object sender, EventArgs e)
        {
            try
            {
                DialogEditItemForm itemForm = new DialogEditItemForm();
                itemForm.List = (SPList)treeView.SelectedNode.Tag;
                itemForm.IsBatchCreate = true;
                itemForm.ShowDialog(this);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the edit form in batch-update mode for the selected list, either for all items or
        /// for a typed list of item ids.
        /// </summary>
        private void miUpdateListItemsFromBatch_Click(object sender, EventArgs e)
        {
            try
            {
                DialogEditItemForm itemForm = new DialogEditItemForm();
                itemForm.List = (SPList)treeView.SelectedNode.Tag;
                itemForm.IsBatchUpdate = true;

                // Answering No asks for specific IDs. Answering Yes opens the batch form with no
                // Ids set.
                if (MessageBox.Show("Choose all items? No select specific items!", string.Empty, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    // A second dialog collects the ids as one string. If it is cancelled, the
                    // batch form still opens below with no Ids set.
                    DialogInputForm frm = new DialogInputForm();
                    frm.SelectedObject = new HelperContainerItemsSearch(null);
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Example: "3, 7,,12" contains ',' and splits to "3", " 7", "12"; empty
                        // entries are dropped and trimming gives {3, 7, 12}. Text with both
                        // separators is split on ',' only.
                        string ids = ((HelperContainerItemsSearch)frm.SelectedObject).Ids;
                        string[] splitted;
                        // A comma list is split on ','; input that contains ';' is split on ';'.
                        if (ids.IndexOf(",") > -1)
                            splitted = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        else if (ids.IndexOf(";") > -1)
                            splitted = ids.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        else
                        {
                            // A single id without a separator is rejected here and the handler
                            // returns without opening the batch form.
                            MessageBox.Show("No valid input! Try ids splitted by ',' or ';'");
                            frm.Close();
                            return;
                        }

                        // Entries that int.TryParse cannot read stay 0 in idArray, so "4,x" gives
                        // {4, 0}.
                        int[] idArray=new int[splitted.Length];
                        for (int i = 0;i< splitted.Length; i++) 
                        {
                            if (!string.IsNullOrEmpty(splitted[i]))
                                int.TryParse(splitted[i].Trim(),out idArray[i]);
                        }
                        frm.Hide();
                        itemForm.Ids=idArray;
                    }
                    frm.Close();
                }
                // Runs for both answers: with all items chosen, with parsed ids, or after the id
                // dialog was cancelled.
                itemForm.ShowDialog(this);

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the move-items form as a copy task for the selected list or folder. Any other Tag
        /// leaves both List and Folder unset before the form is shown.
        /// </summary>
        private void miCopyMoveItems_Click(object sender, EventArgs e)
        {
            DialogMoveItemsForm itemForm = new DialogMoveItemsForm();
            try
            {
                if (treeView.SelectedNode.Tag is SPList)
                    itemForm.List = (SPList)treeView.SelectedNode.Tag;
                else if (treeView.SelectedNode.Tag is SPFolder)
                {
                    itemForm.Folder = (SPFolder)treeView.SelectedNode.Tag;                    
                }
                // Both flags are set for list and folder sources alike.
                itemForm.IsBatchUpdate = true;
                itemForm.IsCopyTask = true;
                itemForm.ShowDialog(this);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion
    }
}
