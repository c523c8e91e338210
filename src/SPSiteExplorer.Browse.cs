/*
 * Fills the explorer tree on demand when a node is clicked. The clicked node's Tag decides what is
 * loaded, and the data usually comes from the SharePoint object stored in the Tag of the parent
 * node, or sometimes the grandparent. A switch on string tags handles category nodes such as
 * "List.Fields", and a chain of type checks then handles nodes whose Tag is a SharePoint object.
 * Child nodes made here get tags that this same handler recognises on a later click, so tag
 * strings and case labels must stay in step. The fUseWebServices flag diverts or skips some cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Drawing;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Taxonomy;

namespace MOSSControls
{
    public partial class SPSiteExplorer : UserControl
    {           
        /// <summary>
        /// Browse Tree
        /// </summary>
        void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The wait cursor is set inside the try so that the finally block resets it whether
            // binding succeeds, throws or leaves a case early.
            try
            {
                //Wait cursor
                Cursor = Cursors.WaitCursor;

                //Process node
                if (e.Node.Tag != null)
                {
                    // Category nodes carry string tags. For nodes whose tag is an object, the
                    // switch still runs on ToString, but the type checks after the switch do the
                    // work.
                    string t = e.Node.Tag.ToString();
                    switch (t)
                    {
                        case "ContentType.Receivers":
                            {
                                // The web services give nothing for this node, nor for the web's
                                // event receivers or the column and content type fields nodes:
                                // in that mode a click leaves them as they are.
                                if (fUseWebServices) break;
                                // Most cases clear existing children before refilling, so each
                                // click reloads from the server instead of appending duplicate
                                // nodes.
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // The parent node holds the content type whose receivers are
                                // listed. Each receiver node shows class, type and sequence
                                // number, and keeps the definition object as its tag.
                                SPContentType ct = e.Node.Parent.Tag as SPContentType;
                                if (ct.EventReceivers != null)
                                    foreach (SPEventReceiverDefinition f in ct.EventReceivers)
                                    {
                                        // For example, an ItemAdding receiver with sequence number
                                        // 10000 is shown as "class = <class name>, type =
                                        // ItemAdding, sequenceNumber = 10000".
                                        TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                        r.Tag = f;
                                        r.ImageIndex = 10;
                                        r.SelectedImageIndex = 10;
                                    }
                                break;
                            }
                        case "Web.Receivers":
                            {
                                if (fUseWebServices) break;
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // Uses the same layout as the content type receivers, read here
                                // from the web held by the parent node.
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                foreach (SPEventReceiverDefinition f in w.EventReceivers)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                    r.Tag = f;
                                    r.ImageIndex = 10;
                                    r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        // This case has no fUseWebServices check, so it runs in both modes and
                        // reads an SPDocumentLibrary from the parent node.
                        case "DocumentLibrary.Receivers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPDocumentLibrary dl = e.Node.Parent.Tag as SPDocumentLibrary;
                                foreach (SPEventReceiverDefinition f in dl.EventReceivers)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                    r.Tag = f;
                                    r.ImageIndex = 10;
                                    r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "DocumentLibrary.ContentTypes":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPDocumentLibrary dl = e.Node.Parent.Tag as SPDocumentLibrary;
                                // Each content type node carries the SPContentType itself. A later
                                // click on it reaches the SPContentType branch near the end of
                                // this handler, which adds the Fields, Event Receivers and
                                // Workflow Associations subnodes.
                                foreach (SPContentType ct in dl.ContentTypes)
                                {
                                    TreeNode r = e.Node.Nodes.Add(ct.Name); r.Tag = ct; r.ImageIndex = 8; r.SelectedImageIndex = 8;
                                }
                                break;
                            }
                        case "DocumentLibrary.Fields":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPDocumentLibrary dl = e.Node.Parent.Tag as SPDocumentLibrary;
                                foreach (SPField field in dl.Fields)
                                {
                                    // Labels read "Title -> StaticName". For example, a field
                                    // titled "Created By" with static name Author shows as
                                    // "Created By -> Author".
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", field.Title, field.StaticName));
                                    r.Tag = field; r.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field; r.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                                }
                                break;
                            }
                        case "DocumentLibrary.Items":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();

                                //Get Items
                                SPListItemCollection li = null; SPFolder folder = null;
                                // The Items node may sit under the library itself, under a folder
                                // node, or one level deeper under the library. folder is set only
                                // in the last two cases, and the files fallback below depends on
                                // that.
                                if (e.Node.Parent.Tag is SPDocumentLibrary)
                                {
                                    SPDocumentLibrary dl = e.Node.Parent.Tag as SPDocumentLibrary; li = dl.Items;
                                }
                                else if (e.Node.Parent.Tag is SPFolder)
                                {
                                    SPFolder folder1 = e.Node.Parent.Tag as SPFolder;
                                    // The folder is remembered so its Files collection can be
                                    // listed when its item query comes back empty.
                                    li = GetFolderItems(folder1); folder = folder1;
                                }
                                else if (e.Node.Parent.Parent.Tag is SPDocumentLibrary)
                                {
                                    SPDocumentLibrary dl = e.Node.Parent.Parent.Tag as SPDocumentLibrary;
                                    // Here the items come from the library's root folder rather
                                    // than from dl.Items.
                                    li = GetFolderItems(dl.RootFolder);
                                    folder = dl.RootFolder;
                                }

                                //Add Items
                                foreach (SPListItem item in li)
                                {
                                    // Items that have no file are skipped, so only document items
                                    // become nodes in this loop.
                                    if (item.File != null)
                                    {
                                        // Add(key, text) sets the key to "ID.Name.Url" and the
                                        // text to "Url -> status". For example, item 5 holding
                                        // a.docx at Shared Documents/a.docx gets key
                                        // "5.a.docx.Shared Documents/a.docx" and text "Shared
                                        // Documents/a.docx -> None".
                                        TreeNode r = e.Node.Nodes.Add(string.Format("{0}.{1}.{2}", item.ID, item.File.Name, item.Url), string.Format("{0} -> {1}", item.Url, item.File.CustomizedPageStatus.ToString())); r.Tag = item.File; r.ImageIndex = 14; r.SelectedImageIndex = 14;

                                        // Status None is drawn blue and Customized is drawn red.
                                        // Any other status keeps the default colour.
                                        if (item.File.CustomizedPageStatus == SPCustomizedPageStatus.None)
                                            r.ForeColor = Color.Blue;

                                        else if (item.File.CustomizedPageStatus == SPCustomizedPageStatus.Customized)
                                            r.ForeColor = Color.Red;

                                        // The File.Receivers, File.Workflows and File.Versions
                                        // cases fill these three category nodes when they are
                                        // clicked, so the tags must match those labels.
                                        TreeNode p = r.Nodes.Add("Event Receivers"); p.Tag = "File.Receivers";
                                        TreeNode q = r.Nodes.Add("Workflows"); q.Tag = "File.Workflows"; q.ImageIndex = 35; q.SelectedImageIndex = 35;
                                        TreeNode s = r.Nodes.Add("Versions"); s.Tag = "File.Versions";
                                    }
                                }

                                //Add Folder Items
                                if (li.Count == 0 && folder != null && folder.Files.Count > 0)
                                {
                                    // Fallback for when the item query returned nothing but the
                                    // folder has files: the files are listed directly with the
                                    // same colouring, but without the three category subnodes. It
                                    // never runs when the parent is the library, because folder
                                    // stays null on that path.
                                    foreach (SPFile file in folder.Files)
                                    {
                                        if (file != null)
                                        {
                                            // The first part of the key is the file object's own
                                            // string form, not an item ID as in the loop above.
                                            TreeNode r = e.Node.Nodes.Add(string.Format("{0}.{1}.{2}", file, file.Name, file.Url), string.Format("{0} -> {1}", file.Url, file.CustomizedPageStatus.ToString())); r.Tag = file; r.ImageIndex = 14; r.SelectedImageIndex = 14;

                                            if (file.CustomizedPageStatus == SPCustomizedPageStatus.None)
                                                r.ForeColor = Color.Blue;

                                            else if (file.CustomizedPageStatus == SPCustomizedPageStatus.Customized)
                                                r.ForeColor = Color.Red;
                                        }
                                    }
                                }
                                break;
                            }
                        case "DocumentLibrary.Folders":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();

                                SPDocumentLibrary dl = e.Node.Parent.Tag as SPDocumentLibrary;
                                // Folder nodes are built from the library's root folder. A later
                                // click on a folder node reaches the SPFolder branch further down.
                                BindFolders(e.Node, dl.RootFolder);

                                break;
                            }
                        case "List.Folders":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList; BindFolders(e.Node, dl.RootFolder);
                                break;
                            }
                        case "List.Forms":
                        case "DocumentLibrary.Forms":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // A document library is also an SPList, so the cast works for both
                                // labels. Forms are listed first and views second, each with its
                                // URL as the tooltip.
                                SPList dl = e.Node.Parent.Tag as SPList;
                                foreach (SPForm f in dl.Forms)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", f.Type.ToString(), f.Url)); r.Tag = f; r.ImageIndex = 0; r.SelectedImageIndex = 0; r.ToolTipText = f.Url;
                                }
                                foreach (SPView f in dl.Views)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", f.Title, f.Url)); r.Tag = f; r.ImageIndex = 0; r.SelectedImageIndex = 0; r.ToolTipText = f.Url;
                                }
                                break;
                            }
                        case "List.FormsAndViews":
                            {
                                // Produces the same forms-then-views listing as the Forms case
                                // above, under its own tag.
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList;
                                foreach (SPForm f in dl.Forms)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", f.Type.ToString(), f.Url)); r.Tag = f; r.ImageIndex = 0; r.SelectedImageIndex = 0; r.ToolTipText = f.Url;
                                }
                                foreach (SPView f in dl.Views)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", f.Title, f.Url)); r.Tag = f; r.ImageIndex = 0; r.SelectedImageIndex = 0; r.ToolTipText = f.Url;
                                }
                                break;
                            }
                        case "List.Receivers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList;
                                foreach (SPEventReceiverDefinition f in dl.EventReceivers)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                    r.Tag = f;
                                    r.ImageIndex = 10;
                                    r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "List.Items":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();

                                //Get Items
                                SPListItemCollection li = null;
                                // The item source mirrors the document library case: the list, a
                                // folder, or the list on the grandparent node. The resulting
                                // collection is handed to BindListItems.
                                if (e.Node.Parent.Tag is SPList)
                                {
                                    SPList dl = e.Node.Parent.Tag as SPList; li = dl.Items;
                                }
                                else if (e.Node.Parent.Tag is SPFolder)
                                {
                                    SPFolder folder = e.Node.Parent.Tag as SPFolder; li = GetFolderItems(folder);
                                }
                                else if (e.Node.Parent.Parent.Tag is SPList)
                                {
                                    SPList dl = e.Node.Parent.Parent.Tag as SPList;
                                    li = GetFolderItems(dl.RootFolder);
                                }

                                //Bind List Items
                                BindListItems(e.Node.Nodes, li);
                                break;
                            }
                        case "ListItem.Receivers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPListItem li = e.Node.Parent.Tag as SPListItem;
                                // Lists the receivers of the item's parent list, not receivers
                                // registered on the item itself, because it reads
                                // li.ParentList.EventReceivers.
                                SPList dl = li.ParentList;
                                foreach (SPEventReceiverDefinition f in dl.EventReceivers)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                    r.Tag = f;
                                    r.ImageIndex = 10;
                                    r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "File.Receivers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // The parent is a file node made in the DocumentLibrary.Items
                                // case, whose tag is the SPFile.
                                SPFile file = e.Node.Parent.Tag as SPFile;
                                foreach (SPEventReceiverDefinition f in file.EventReceivers)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("class = {0}, type = {1}, sequenceNumber = {2}", f.Class, f.Type.ToString(), f.SequenceNumber.ToString()));
                                    r.Tag = f;
                                    r.ImageIndex = 10;
                                    r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "List.ContentTypes":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList;
                                foreach (SPContentType ct in dl.ContentTypes)
                                {
                                    TreeNode r = e.Node.Nodes.Add(ct.Name); r.Tag = ct; r.ImageIndex = 8; r.SelectedImageIndex = 8;
                                }
                                break;
                            }
                        case "List.Fields":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList;
                                foreach (SPField field in dl.Fields)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", field.Title, field.StaticName));
                                    r.Tag = field; r.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field; r.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                                }
                                break;
                            }
                        case "Web.GeneralContentTypes":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // In web services mode the parent's tag is the web's URL.
                                if (fUseWebServices) { BindContentTypesWS((string)e.Node.Parent.Tag, e.Node, false); break; }
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                BindContentTypes(w, e.Node, false);
                                break;
                            }
                        case "Web.Columns":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // As with content types, web services mode reads a URL string from
                                // the parent tag instead of an SPWeb.
                                if (fUseWebServices) { BindColumnsWS((string)e.Node.Parent.Tag, e.Node); break; }
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                BindColumns(w, e.Node);
                                break;
                            }
                        case "ContentType.Fields":
                            {
                                if (fUseWebServices) break;
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // The content type comes from the parent node, which is one of the
                                // Fields nodes made by the SPContentType branch near the end of
                                // this handler.
                                SPContentType ct = e.Node.Parent.Tag as SPContentType;
                                foreach (SPField field in ct.Fields)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} -> {1}", field.Title, field.StaticName));
                                    r.Tag = field; r.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field; r.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                                }
                                break;
                            }
                        case "DocumentLibrary.WorkflowAssociations":
                        case "List.WorkflowAssociations":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPList dl = e.Node.Parent.Tag as SPList;
                                // List and library workflow associations share this case because a
                                // library is an SPList. Each node shows the association name and
                                // the titles of its task and history lists.
                                foreach (SPWorkflowAssociation association in dl.WorkflowAssociations)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("Name = {0}, TaskList = {1}, HistoryList = {2}", association.Name, association.TaskListTitle, association.HistoryListTitle));
                                    r.Tag = association; r.ImageIndex = 34; r.SelectedImageIndex = 34;
                                }
                                break;
                            }
                        case "ContentType.WorkflowAssociations":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPContentType ct = e.Node.Parent.Tag as SPContentType;
                                foreach (SPWorkflowAssociation association in ct.WorkflowAssociations)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("Name = {0}, TaskList = {1}, HistoryList = {2}", association.Name, association.TaskListTitle, association.HistoryListTitle));
                                    r.Tag = association; r.ImageIndex = 10; r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "List.Item.Properties":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPListItem li = e.Node.Parent.Tag as SPListItem;
                                foreach (SPField f in li.Fields)
                                {
                                    // Each line is "InternalName - TypeAsString - value", with the
                                    // value read by field Id. For example, a Text field named
                                    // Title holding Q1 shows as "Title - Text - Q1".
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0} - {1} - {2}", f.InternalName, f.TypeAsString, li[f.Id]));
                                    r.Tag = f; r.ImageIndex = 14; r.SelectedImageIndex = 14;
                                }
                                break;
                            }
                        case "ListItem.Versions":
                        case "File.Versions":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPListItem li = null;
                                // The parent is either a list item or a file node from the items
                                // listing. A file is mapped to its list item, so both paths read
                                // the same Versions collection. A parent tag of any other type
                                // fails the cast, and the exception reaches the catch block.
                                if (e.Node.Parent.Tag is SPListItem) li = e.Node.Parent.Tag as SPListItem;
                                else li = ((SPFile)e.Node.Parent.Tag).Item;

                                foreach (SPListItemVersion f in li.Versions)
                                {
                                    // For example, a current published major version shows as
                                    // "Version - 2.0, VersionID - 1024, Current - True, Level -
                                    // Published".
                                    TreeNode r = e.Node.Nodes.Add(string.Format("Version - {0}, VersionID - {1}, Current - {2}, Level - {3}",
                                        f.VersionLabel, f.VersionId, f.IsCurrentVersion, f.Level.ToString()));
                                    r.Tag = f; r.ImageIndex = 14; r.SelectedImageIndex = 14;
                                }
                                break;
                            }
                        case "File.Workflows":
                        case "Listitem.Workflows":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPListItem li = null;
                                // Resolves the item the same way as the versions case. Each
                                // workflow on the item is labelled with its parent association's
                                // name and its completion, lock, state and new-event flags.
                                if (e.Node.Parent.Tag is SPListItem) li = e.Node.Parent.Tag as SPListItem;
                                else li = ((SPFile)e.Node.Parent.Tag).Item;

                                foreach (SPWorkflow wf in li.Workflows)
                                {
                                    TreeNode r = e.Node.Nodes.Add(string.Format("Name = {0}, Completed = {1}, Locked = {2}, InternalState = {3}, NewEvents = {4}",
                                        wf.ParentAssociation.Name, wf.IsCompleted, wf.IsLocked, wf.InternalState.ToString(), wf.HasNewEvents));
                                    r.Tag = wf; r.ImageIndex = 10; r.SelectedImageIndex = 10;
                                }
                                break;
                            }
                        case "Web.Webs":
                            {
                                // Unlike the other cases, subwebs are loaded only while the node
                                // is still empty. Clicking the node again keeps the existing
                                // children instead of querying again.
                                if (e.Node.Nodes.Count == 0)
                                    AddWebs(e.Node, (e.Node.Parent.Tag as SPWeb).Webs, webOptions);
                                break;
                            }

                        /// FARM / ADMINISTRATION //////////////////////////////

                        case "Farm.JobDefinitions":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();

                                //Sort by Job Name
                                List<string> jobKeys = new List<string>();
                                // Maps each unique display key back to its job's Guid, so the keys
                                // can be sorted and each one can still locate its job.
                                Dictionary<string, Guid> jobIds = new Dictionary<string, Guid>();
                                // Jobs come from the web application of the site collection in
                                // fSiteCollection. Titles are collected first so the nodes can be
                                // added in sorted order.
                                foreach (SPJobDefinition j in fSiteCollection.WebApplication.JobDefinitions)
                                {
                                    // A repeated title gets " @ <job Id>" appended, so two jobs
                                    // titled "Cleanup" become "Cleanup" and "Cleanup @ <guid>".
                                    // Without this, jobIds.Add would throw on the duplicate key.
                                    // jobKeys.Contains compares against the raw titles already added, so
                                    // only the second and later duplicates are suffixed.
                                    string key = string.Copy(j.Title);
                                    if (jobKeys.Contains(j.Title))
                                        key = string.Format("{0} @ {1}", j.Title, j.Id.ToString());
                                    jobKeys.Add(key); jobIds.Add(key, j.Id);
                                }
                                // Sort uses the default culture-sensitive string comparer. A
                                // suffixed duplicate such as "Cleanup @ <guid>" sorts after its
                                // plain "Cleanup" title.
                                jobKeys.Sort();
                                foreach (string key in jobKeys)
                                {
                                    // Each job is looked up again in the collection by its Guid.
                                    // The node tag is that looked-up definition, not the instance
                                    // from the first loop.
                                    SPJobDefinition j = fSiteCollection.WebApplication.JobDefinitions[jobIds[key]];
                                    TreeNode r = e.Node.Nodes.Add(string.Format("{0}, {1}", j.Title, j.Name)); r.Tag = j;
                                    r.ImageIndex = 27; r.SelectedImageIndex = 27;
                                }
                                break;
                            }
                        case "Farm.Features":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // Three scopes share BindFeatures: web application features here,
                                // site collection features for Farm.Scoped, and the parent web's
                                // features for Web.Scoped. Each call passes the matching
                                // SPFeatureScope.
                                BindFeatures(e.Node, fSiteCollection.WebApplication.Features, SPFeatureScope.WebApplication);
                                break;
                            }
                        case "Farm.Scoped":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                BindFeatures(e.Node, fSiteCollection.Features, SPFeatureScope.Site);
                                break;
                            }
                        case "Web.Scoped":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                BindFeatures(e.Node, (e.Node.Parent.Tag as SPWeb).Features, SPFeatureScope.Web);
                                break;
                            }

                        /// SECURITY PRINCIPAL /////////////////////////////////

                        case "Web.SPUsers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                // Three user sets from the same parent web go through BindUsers:
                                // Users here, then AllUsers and SiteUsers in the next two cases.
                                BindUsers(w.Users, e.Node);
                                break;
                            }
                        case "Web.AllUsers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                BindUsers(w.AllUsers, e.Node);
                                break;
                            }
                        case "Web.SiteUsers":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                BindUsers(w.SiteUsers, e.Node);
                                break;
                            }
                        case "User.Alerts":
                        case "Web.Alerts":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                // One case serves both user and web alert nodes, and the type of
                                // the parent tag picks the collection. A parent of any other type
                                // leaves the node empty after the clear.
                                if (e.Node.Parent.Tag is SPUser)
                                {
                                    SPUser u = e.Node.Parent.Tag as SPUser; BindUserAlerts(u.Alerts, e.Node);
                                }
                                else if (e.Node.Parent.Tag is SPWeb)
                                {
                                    SPWeb w = e.Node.Parent.Tag as SPWeb;
                                    BindUserAlerts(w.Alerts, e.Node);
                                }
                                break;
                            }
                        case "Web.Groups":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                SPWeb w = e.Node.Parent.Tag as SPWeb;
                                // The root web binds its Groups collection, and any subweb binds
                                // SiteGroups instead.
                                if (w.IsRootWeb)
                                    BindGroups(w.Groups, e.Node);
                                else
                                    BindGroups(w.SiteGroups, e.Node);
                                break;
                            }

                        /// PROPERTIES /////////////////////////////////////////

                        case "Web.Taxonomy":
                            {
                                if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                                BindTaxonomy(e.Node.Parent.Tag as SPWeb, e.Node);
                                break;
                            }
                        case "Web.P":
                        case "List.P":
                        case "DocumentLibrary.P":
                        case "ListItem.P":
                            {
                                // All property nodes share one case: the parent's tag, whatever
                                // its type, goes to BindProperties. Unlike the other cases, this
                                // node's own children are not cleared.
                                BindProperties(e.Node.Parent.Tag);
                                break;
                            }
                    }
                }

                /// CONTENT TYPES //////////////////////////////////////////////

                if (e.Node.Tag is SPContentType)
                {
                    // Reached for nodes whose Tag is an SPContentType, such as those made by the
                    // content type cases above. The three category subnodes are rebuilt on every
                    // click, so any fields or receivers already expanded under them are discarded.
                    // Subscribers to OnContentTypeDoubleClicked then receive the tree's text and
                    // the content type's name.
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();

                    //Fields
                    TreeNode fieldsNode = e.Node.Nodes.Add("Fields"); fieldsNode.Tag = "ContentType.Fields"; fieldsNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder; fieldsNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                    //Receivers
                    TreeNode receiversNode = e.Node.Nodes.Add("Event Receivers"); receiversNode.Tag = "ContentType.Receivers"; receiversNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder; receiversNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                    //Workflow Associations
                    TreeNode workflowAssociationsNode = e.Node.Nodes.Add("Workflow Associations"); workflowAssociationsNode.Tag = "ContentType.WorkflowAssociations"; workflowAssociationsNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder; workflowAssociationsNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                    //Show In
                    if (OnContentTypeDoubleClicked != null) OnContentTypeDoubleClicked(this, new ContentTypeEventArgs(treeView.Text, (((SPContentType)e.Node.Tag).Name)));
                }

                /// JOBS ///////////////////////////////////////////////////////

                else if (e.Node.Tag is SPJobDefinition)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    // GetJobSchedule is evaluated first as an argument, and its result is passed
                    // with the same job to UpdateJobDefinition.
                    UpdateJobDefinition(e.Node.Tag as SPJobDefinition, GetJobSchedule(e.Node.Tag as SPJobDefinition));
                }

                /// SITES AND WEBS /////////////////////////////////////////////

                else if (e.Node.Tag is SPSite)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    // Site and web nodes both clear their children and rebuild the tree from the
                    // object's URL through RefreshTree.
                    RefreshTree((e.Node.Tag as SPSite).Url);
                }
                else if (e.Node.Tag is SPWeb)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    RefreshTree((e.Node.Tag as SPWeb).Url);
                }

                /// LISTS AND DOCUMENT LIBRARIES ///////////////////////////////

                else if (e.Node.Tag is SPList)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    // SPDocumentLibrary derives from SPList, so library nodes also take this
                    // branch.
                    BindList(e.Node.Tag as SPList, null, e.Node);
                }

                /// CONTENT FOLDERS  ///////////////////////////////////////////

                else if (e.Node.Tag is SPFolder)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    // A folder node is cleared and refilled from the folder itself. It uses the
                    // same BindFolders that binds the root folder of a list or library.
                    BindFolders(e.Node, e.Node.Tag as SPFolder);
                }

                /// GROUPS /////////////////////////////////////////////////////

                else if (e.Node.Tag is SPGroup)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    SPGroup g = (SPGroup)e.Node.Tag;
                    // A group node lists the group's users through the same BindUsers used by the
                    // web user cases.
                    BindUsers(g.Users, e.Node);
                }

                /// TERM MANAGEMENT ////////////////////////////////////////////

                else if (e.Node.Tag is Term)
                {
                    if (e.Node.Nodes.Count > 0) e.Node.Nodes.Clear();
                    // A term node is cleared, and its child terms from t1.Terms are bound beneath
                    // it.
                    Term t1 = (Term)e.Node.Tag;
                    BindTaxonomyTerm(t1.Terms, e.Node, 2, 0);
                }
                
                // OnTreeviewNodeDoubleClicked is raised after the children are bound. It is skipped if
                // binding threw, because the catch handler takes over.
                if (OnTreeviewNodeDoubleClicked != null) { OnTreeviewNodeDoubleClicked(this, e); }
            }
            catch (Exception ex)
            {
                // ex.ToString() gives the exception type, message and stack trace, and all of it
                // is shown to the user. The click then ends without raising
                // OnTreeviewNodeDoubleClicked.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Runs after success, an early break or an exception, so the control does not stay
                // on the wait cursor.
                Cursor = Cursors.Default;
            }
        }
    }
}
