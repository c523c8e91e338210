/*
 * Part of the site explorer control: it fills tree nodes with site columns, content types and list
 * items, deletes list items in batches, and creates, schedules, deletes and runs timer job
 * definitions. Columns and content types come either from the web service wrapper (XML rows
 * grouped by the SortFieldGroupsWS and SortContentTypeGroupsWS helpers) or from the SharePoint
 * object model, and each becomes a folder-per-group subtree. The batch deletes turn item IDs into
 * CAML Method elements and send them through SPWeb.ProcessBatchData, reporting progress through
 * OnStatusChanged with txtHost's text as the source. Job creation runs a dialog, then
 * GetJobSchedule, then UpdateJobDefinition in that order. Most of these methods read the shared
 * fields credentials, fEnableApplicationDoEvents and fSiteCollection, and several call RefreshTree
 * when they finish.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Xml;
using System.Data;

namespace MOSSControls
{
    public partial class SPSiteExplorer : System.Windows.Forms.UserControl
    {
        #region Bind Columns without Object Model (Web Service)

        /// <summary>
        /// Gets the columns through WSWrapper.GetCollumns with this control's credentials, groups
        /// them with SortFieldGroupsWS, and adds one folder node per group under columnsNode with
        /// one leaf per column. A null result adds nothing. Any exception is shown in a message
        /// box, and nodes added before the failure stay in the tree.
        /// </summary>
        protected void BindColumnsWS(string webUrl, TreeNode columnsNode)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                XmlNode xmlGetCollumsResult = WSWrapper.GetCollumns(webUrl, this.credentials);
                if (xmlGetCollumsResult != null)
                {
                    // The returned node is reparsed from its OuterXml into a document of its own,
                    // and the namespace manager is built on that document's name table.
                    xmlDocument.LoadXml(xmlGetCollumsResult.OuterXml);
                    XmlNamespaceManager NSMgr = new XmlNamespaceManager(xmlDocument.NameTable);
                    NSMgr.AddNamespace(Constants.MessageConstants.XmlNamespaces.RS_PREFIX, Constants.MessageConstants.XmlNamespaces.RS_NAMESPACE);
                    // Matches every element at any depth that has an ows_ID attribute, in any
                    // namespace. These elements are the rows passed to the grouping step.
                    XmlNodeList nodes = xmlDocument.SelectNodes("//*[@ows_ID]", NSMgr);
                    foreach (KeyValuePair<string, FieldGroup> groups in this.SortFieldGroupsWS(nodes))
                    {
                        TreeNode groupNode = columnsNode.Nodes.Add(groups.Value.GroupName);
                        // A group folder's Tag is the TAG_FIELD constant, while each column leaf
                        // below it has its own display text as its Tag.
                        groupNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_FIELD;
                        groupNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                        groupNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                        foreach (KeyValuePair<string, string> tItem in groups.Value.Fields)
                        {
                            TreeNode subItem = groupNode.Nodes.Add(tItem.Value);
                            subItem.Tag = tItem.Value;
                            subItem.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                            subItem.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;

                            // When fEnableApplicationDoEvents is set, pending UI messages are processed during the build
                            // so the control stays responsive; re-entrant events can fire here
                            // while the tree is only partly built.
                            if (this.fEnableApplicationDoEvents)
                            {
                                Application.DoEvents();
                            }
                        }
                        // Pending messages are also processed once per group, after its last leaf,
                        // when DoEvents is enabled.
                        if (this.fEnableApplicationDoEvents)
                        {
                            Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format(Constants.MessageConstants.ErrorMessages.ErrorOccured, ex.ToString()));
            }
        }
        #endregion

        #region Bind Content Types without Object Model (Web Service)
        /// <summary>
        /// Web service counterpart of BindContentTypes. It gets content types through
        /// WSWrapper.GetContentTypes, groups them with SortContentTypeGroupsWS, and adds a folder
        /// per group with one node per content type. Each content type node gets an empty Fields
        /// child and, when addEventHandler is true, an empty Event Receivers child. Unlike the
        /// object model version, no Templates child is added. A null result adds nothing, and one
        /// exception ends the whole build with a message box.
        /// </summary>
        protected void BindContentTypesWS(string webUrl, TreeNode contentTypesNode, bool addEventHandler)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                XmlNode xmlGetContentTypesResult = WSWrapper.GetContentTypes(webUrl, this.credentials);
                if (xmlGetContentTypesResult != null)
                {
                    xmlDocument.LoadXml(xmlGetContentTypesResult.OuterXml);
                    XmlNamespaceManager NSMgr = new XmlNamespaceManager(xmlDocument.NameTable);
                    NSMgr.AddNamespace(Constants.MessageConstants.XmlNamespaces.RS_PREFIX, Constants.MessageConstants.XmlNamespaces.RS_NAMESPACE);
                    // Rows are found by their ows_Name attribute, in contrast to the ows_ID
                    // attribute used for columns.
                    XmlNodeList nodes = xmlDocument.SelectNodes("//*[@ows_Name]", NSMgr);
                    foreach (KeyValuePair<string, ContentTypeGroup> group in this.SortContentTypeGroupsWS(nodes))
                    {
                        TreeNode groupNode = contentTypesNode.Nodes.Add(group.Value.GroupName);
                        groupNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_CONTENTTYPE;
                        groupNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                        groupNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                        foreach (KeyValuePair<string, string> contentType in group.Value.ContentTypes)
                        {
                            TreeNode contentTypeNode = groupNode.Nodes.Add(contentType.Value);
                            // With no object model available, the Tag is only the content type's
                            // display text, not a content type object.
                            contentTypeNode.Tag = contentType.Value;
                            contentTypeNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                            contentTypeNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;

                            // This child is empty here; its TAG_FIELD tag marks what it stands
                            // for.
                            TreeNode contentTypeFieldNode = contentTypeNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_FIELDS);
                            contentTypeFieldNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_FIELD;
                            contentTypeFieldNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                            contentTypeFieldNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                            // The Event Receivers child is added only when the caller passes
                            // addEventHandler = true. Otherwise each content type node has only
                            // the Fields child.
                            if (addEventHandler)
                            {
                                TreeNode eventReceiverNode = contentTypeNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_EVENTRECEIVERS);
                                eventReceiverNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_CONTENTTYPE_EVENTRECEIVER;
                                eventReceiverNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                                eventReceiverNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                            }

                            if (this.fEnableApplicationDoEvents)
                            {
                                Application.DoEvents();
                            }
                        }
                        if (this.fEnableApplicationDoEvents)
                        {
                            Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format(Constants.MessageConstants.ErrorMessages.ErrorOccured, ex.ToString()));
            }
        }
        #endregion

        #region Bind Content Types with Object Model
        /// <summary>
        /// Builds the content type subtree from rootWeb.AvailableContentTypes. Groups and their
        /// order come from SortContentTypeGroups. Each content type node carries its SPContentType
        /// as Tag and gets Fields, optional Event Receivers and Templates children, which are left
        /// empty here. The outer catch ends the whole build, while the inner catch only skips the
        /// rest of one content type.
        /// </summary>
        protected void BindContentTypes(SPWeb rootWeb, TreeNode contentTypesNode, bool addEventHandler)
        {
            try
            {
                var sortedContentTypes = this.SortContentTypeGroups(rootWeb.AvailableContentTypes);

                foreach (KeyValuePair<string, ContentTypeGroup> ctGroup in sortedContentTypes)
                {
                    var contentTypeNode = contentTypesNode.Nodes.Add(ctGroup.Value.GroupName);
                    contentTypeNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_CONTENTTYPE;
                    contentTypeNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                    contentTypeNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                    foreach (KeyValuePair<string, string> ct in ctGroup.Value.ContentTypes)
                    {
                        // Errors are caught per content type, so one failing entry shows a message
                        // and the loop moves on to the next one. A node already added for that
                        // entry stays in the tree, possibly without its children.
                        try
                        {
                            var ctNode = contentTypeNode.Nodes.Add(ct.Value);
                            // The sorted entry's value is used as the key into
                            // AvailableContentTypes, and the collection is read again for each
                            // content type. The result becomes the Tag that later handlers can
                            // read.
                            ctNode.Tag = rootWeb.AvailableContentTypes[ct.Value];
                            ctNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                            ctNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;

                            TreeNode subCtFieldNode = ctNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_FIELDS);
                            subCtFieldNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_FIELD;
                            subCtFieldNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                            subCtFieldNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;


                            if (addEventHandler)
                            {
                                TreeNode subCtEventReceiverNode = ctNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_EVENTRECEIVERS);
                                subCtEventReceiverNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_CONTENTTYPE_EVENTRECEIVER;
                                subCtEventReceiverNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                                subCtEventReceiverNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                            }

                            // Templates is added for every content type, whatever addEventHandler
                            // is.
                            TreeNode subCtTemplateNode = ctNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_TEMPLATES);
                            subCtTemplateNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_CONTENTTYPE_TEMPLATE;
                            subCtTemplateNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;
                            subCtTemplateNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Folder;

                            if (this.fEnableApplicationDoEvents)
                            {
                                Application.DoEvents();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Unlike the outer handler, this message box has no owner window and
                            // no formatted error text.
                            MessageBox.Show(ex.ToString());
                        }
                    }
                    if (this.fEnableApplicationDoEvents)
                    {
                        Application.DoEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format(Constants.MessageConstants.ErrorMessages.ErrorOccured, ex.ToString()));
            }
        }
        #endregion

        #region Bind ListItems
        /// <summary>
        /// Adds one node per list item to nodes, with the SPListItem itself as Tag. Under it go
        /// four empty children: Columns, Property Bag, Security and Code Files, each marked by its
        /// own tag constant. A null collection adds nothing, and an empty collection adds nothing
        /// either.
        /// </summary>
        protected void BindListItems(TreeNodeCollection nodes, SPListItemCollection items)
        {
            if (items != null)
            {
                foreach (SPListItem tItem in items)
                {
                    string title = null;
                    try
                    {
                        // Title falls back to Name when Title is null or empty, or when reading
                        // Title throws.
                        title = String.IsNullOrEmpty(tItem.Title) ? tItem.Name : tItem.Title;
                    }
                    catch (Exception)
                    {
                        title = tItem.Name;
                    }
                    // The node text is NODE_LIST_ITEM formatted with the item's ID as {0}, the
                    // chosen title as {1} and its URL as {2}.
                    TreeNode tSubNode = nodes.Add(string.Format(Constants.TreeViewConstants.NodeTextConstants.NODE_LIST_ITEM, tItem.ID, title, tItem.Url));
                    tSubNode.Tag = tItem;
                    tSubNode.ImageIndex = (int)SPSiteExplorer.Helper.Utils.Enumerations.ImageIndex.Item;
                    tSubNode.SelectedImageIndex = (int)SPSiteExplorer.Helper.Utils.Enumerations.ImageIndex.Item;


                    //Columns Node of List Item
                    TreeNode tSubFieldNode = tSubNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_COLUMNS);
                    tSubFieldNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_ITEM_FIELD;

                    //Property Bag of List Item
                    TreeNode tSubPropertyBagNode = tSubNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_PROPERTYBAG);
                    tSubPropertyBagNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_ITEM_PROPERTYBAG;

                    //Security of List Item
                    TreeNode tSubSecurityNode = tSubNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_SECURITY);
                    tSubSecurityNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_ITEM_SECURITY;
                    // Only the Security child gets an image index here, the Protected image. The
                    // other three children keep whatever image the tree uses by default.
                    tSubSecurityNode.ImageIndex = (int)SPSiteExplorer.Helper.Utils.Enumerations.ImageIndex.Protected;
                    tSubSecurityNode.SelectedImageIndex = (int)SPSiteExplorer.Helper.Utils.Enumerations.ImageIndex.Protected;

                    //Code Files of List Item
                    TreeNode tSubCodeNode = tSubNode.Nodes.Add(Constants.TreeViewConstants.NodeTextConstants.NODE_CODE_FILES);
                    tSubCodeNode.Tag = Constants.TreeViewConstants.NodeTagConstants.TAG_ITEM_CODE;
                }
            }
        }
        #endregion

        #region Get Refreshed List Item
        /// <summary>
        /// Fetches the item again through a newly opened SPSite and SPWeb, found by the IDs of the
        /// given list's site, web and list. The result is read from the server at call time rather
        /// than from the caller's list object. executionData is set only once the web and list have
        /// been opened. If opening them throws, the exception reaches the caller.
        /// </summary>
        protected SPListItem GetRefreshedListItem(SPList spSelectedList, int id, Guid uniqueId, out ExecutionData executionData)
        {
            SPListItem item = null;
            SPSite site = new SPSite(spSelectedList.ParentWeb.Site.ID);
            {
                SPWeb web = site.OpenWeb(spSelectedList.ParentWeb.ID);
                {
                    SPList lookUpList = web.Lists[spSelectedList.ID];
                    // StartTime and EndTime cover only the item lookup, not the opening of the
                    // site and web.
                    executionData = new ExecutionData();
                    executionData.StartTime = DateTime.Now;
                    // A Guid.Empty uniqueId means the lookup is by the integer id. Any other value
                    // is looked up by unique ID, and id is then ignored.
                    if (uniqueId == Guid.Empty)
                        item = lookUpList.GetItemById(id);
                    else
                        item = lookUpList.GetItemByUniqueId(uniqueId);
                    executionData.EndTime = DateTime.Now;
                }
            }
            // The new site and web are not disposed: the returned item is read and updated through them.
            return item;
        }
        #endregion

        #region Delete All List Items
        /// <summary>
        /// Asks for confirmation, then deletes every item in the list in batches of up to 1000,
        /// reports progress through OnStatusChanged, and passes the batch results through OnExportPreview. The tree is
        /// refreshed afterwards in every case, even when the user answers No.
        /// </summary>
        protected void DeleteAllListItems(SPList spList)
        {
            // batchBuilder collects a log, as XML comments, of every batch sent and its
            // ProcessBatchData reply. returnDocument stays without a root element unless every
            // batch completes.
            StringBuilder batchBuilder = new StringBuilder();
            XmlDocument returnDocument = new XmlDocument();

            try
            {
                // On "No" nothing is queried or deleted, but the finally block and the tree
                // refresh below still run.
                if (MessageBox.Show(Constants.MessageConstants.WarningMessages.RemoveSPListItemsFromWeb, string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    SPSiteDataQuery query = new SPSiteDataQuery();
                    // An empty Query means no filter, so each round asks for the first items still
                    // present in the list.
                    query.Query = string.Empty;
                    // FileRef is requested with the ID, since the document library branch also
                    // reads the FileRef column from each row.
                    query.ViewFields = "<FieldRef Name='ID' /><FieldRef Name='FileRef' />";
                    // The Lists element limits the site data query to this one list, by its ID.
                    query.Lists = string.Format("<Lists> <List ID='{0}' /> </Lists>", spList.ID.ToString());
                    // Each round reads at most 1000 rows, so one batch holds at most 1000 Method
                    // elements.
                    query.RowLimit = 1000;

                    // The list's ParentWeb belongs to spList and not to this method, so it is not
                    // disposed here.
                    SPWeb web = spList.ParentWeb;
                    {
                        StringBuilder innerBuilder = new StringBuilder();

                        string methodCommand = null;
                        // Document libraries need the owsfileref variable with the file URL; other
                        // lists are deleted by ID alone. The list ID is fixed into the template
                        // once, so {0} and {1} are filled per row.
                        if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary)
                            methodCommand = @"<Method><SetList Force='TRUE'>" + spList.ID + @"</SetList><SetVar Name='Cmd'>Delete</SetVar><SetVar Name='ID'>{0}</SetVar><SetVar Name='owsfileref'>{1}</SetVar></Method>";
                        else
                            methodCommand = @"<Method><SetList Force='TRUE'>" + spList.ID + @"</SetList><SetVar Name='Cmd'>Delete</SetVar><SetVar Name='ID'>{0}</SetVar></Method>";

                        // previousRowCount starts at -1 so the first round can never match it.
                        // recordsToDelete is a running total over all rounds, and batchCounter
                        // numbers the rounds from 0.
                        int previousRowCount = -1;
                        int batchCounter = 0;
                        int recordsToDelete = 0;
                        // The same query is run again each round. Items deleted in the last round
                        // no longer appear, so the next round sees the next set. For 2500 items
                        // the rounds return 1000, 1000, 500 and then 0 rows, and the loop ends on
                        // the empty result.
                        while (true)
                        {
                            DataTable result = web.GetSiteData(query);
                            if (result.Rows.Count > 0)
                            {
                                innerBuilder.Append("<Batch>");
                                // The loop also stops when a round returns the same number of rows
                                // as the last one and that number is below RowLimit. For example,
                                // if 300 items survive their delete, the next query returns 300
                                // again and the loop ends instead of resending them.
                                if (previousRowCount == result.Rows.Count && previousRowCount < query.RowLimit)
                                {
                                    break;
                                }
                                previousRowCount = result.Rows.Count;
                                for (int iRow = 0; iRow < result.Rows.Count; iRow++)
                                {
                                    if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary)
                                    {
                                        // FileRef values may come as "id;#path"; only the part
                                        // after the first ";#" goes into owsfileref, and it is
                                        // XML-escaped because it is placed inside the batch
                                        // markup.
                                        string strEncodedAbsWebAbsUrl = result.Rows[iRow]["FileRef"].ToString();
                                        if (strEncodedAbsWebAbsUrl.IndexOf(";#") > -1)
                                        {
                                            strEncodedAbsWebAbsUrl = strEncodedAbsWebAbsUrl.Substring(strEncodedAbsWebAbsUrl.IndexOf(";#") + 2);
                                        }
                                        innerBuilder.Append(string.Format(methodCommand, result.Rows[iRow]["ID"].ToString(), System.Security.SecurityElement.Escape(strEncodedAbsWebAbsUrl)));
                                    }
                                    else
                                        innerBuilder.Append(string.Format(methodCommand, result.Rows[iRow]["ID"].ToString()));
                                    // This counts commands sent, not items confirmed as deleted.
                                    // The per-method outcome is in the ProcessBatchData reply
                                    // logged below.
                                    recordsToDelete++;
                                }
                                innerBuilder.Append("</Batch>");
                                if (this.OnStatusChanged != null)
                                {
                                    // The status text gets the running count of items sent so far.
                                    this.OnStatusChanged(this, new StatusChangedEventArgs(this.txtHost.Text, string.Format(Constants.MessageConstants.SuccessMessages.RemovingListItem, recordsToDelete)));
                                }
                                if (this.fEnableApplicationDoEvents)
                                {
                                    Application.DoEvents();
                                }
                                // The log entry for each batch holds the round number, the raw
                                // ProcessBatchData reply inside a comment, and a separator line.
                                batchBuilder.AppendFormat("<!-- Batch : from {0} items (Count = {1} ) -->", Environment.NewLine, batchCounter);
                                batchBuilder.AppendFormat("<!-- ProcessBatchData from {0} = {1} -->", Environment.NewLine, web.ProcessBatchData(innerBuilder.ToString()));
                                batchBuilder.AppendFormat("<!-- ***************************************** -->{0}", Environment.NewLine);
                            }
                            else
                                break;
                            // A fresh builder per round keeps each batch's markup apart, so only
                            // that round's Method elements are sent.
                            innerBuilder = new StringBuilder();
                            batchCounter++;
                        }
                        // The comments are wrapped in one <xml> root element so that LoadXml gets
                        // a document with a single root.
                        returnDocument.LoadXml(string.Format("<xml>{0}</xml>", batchBuilder.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure shows the full exception. returnDocument is then left without a root
                // element, so the success status below is skipped.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // These run even after an error or a "No" answer: the result document, possibly
                // empty, is still raised, the success status only once the result is loaded.
                if (this.OnStatusChanged != null && returnDocument.DocumentElement != null)
                {
                    this.OnStatusChanged(this, new StatusChangedEventArgs(this.txtHost.Text, Constants.MessageConstants.SuccessMessages.RemovingListItemSuccess));
                }
                if (this.OnExportPreview != null)
                {
                    this.OnExportPreview(this, new ImportExportEventArgs(this.txtHost.Text, returnDocument));
                }
            }

            // Refresh Tree
            this.RefreshTree();
        }
        #endregion

        #region Delete Items in Batch Mode
        /// <summary>
        /// Deletes the given item IDs from spList in ProcessBatchData batches of up to 1000, using
        /// the same Method templates as DeleteAllListItems. It asks for no confirmation, raises no
        /// preview event and does not refresh the tree. A null or empty ids array does nothing.
        /// Exceptions, such as a missing ID in a document library, reach the caller.
        /// </summary>
        protected void DeleteItemsBatch(SPList spList, int[] ids)
        {
            StringBuilder batchBuilder = new StringBuilder();

            XmlDocument returnDocument = new XmlDocument();

            if (ids != null && ids.Length > 0)
            {
                // The list's ParentWeb belongs to spList, not to this method: it is not disposed.
                SPWeb web = spList.ParentWeb;
                {
                    int batchCount = 1000;

                    StringBuilder innerBuilder = new StringBuilder();
                    string methodCommand = null;

                    if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary)
                        methodCommand = @"<Method><SetList Force='TRUE'>" + spList.ID + @"</SetList><SetVar Name='Cmd'>Delete</SetVar><SetVar Name='ID'>{0}</SetVar><SetVar Name='owsfileref'>{1}</SetVar></Method>";
                    else
                        methodCommand = @"<Method><SetList Force='TRUE'>" + spList.ID + @"</SetList><SetVar Name='Cmd'>Delete</SetVar><SetVar Name='ID'>{0}</SetVar></Method>";

                    int deleteRecords = 0;

                    while (deleteRecords < ids.Length)
                    {
                        innerBuilder.Append("<Batch>");
                        // maxCount is the end index, exclusive, of this batch. For 2500 IDs the
                        // batches cover [0,1000), [1000,2000) and [2000,2500), because the last
                        // remainder of 500 is not greater than 1000.
                        int maxCount = ((ids.Length - deleteRecords) > batchCount) ? (deleteRecords + batchCount) : ids.Length;
                        for (int iRow = deleteRecords; iRow < maxCount; iRow++)
                        {
                            if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary)
                            {
                                // The file URL is read from the item's FileRef; as in the delete of
                                // all items, only the part after a ";#" is sent, XML-escaped.
                                string strEncodedAbsWebAbsUrl = spList.GetItemById(ids[iRow])["FileRef"].ToString();
                                if (strEncodedAbsWebAbsUrl.IndexOf(";#") > -1)
                                {
                                    strEncodedAbsWebAbsUrl = strEncodedAbsWebAbsUrl.Substring(strEncodedAbsWebAbsUrl.IndexOf(";#") + 2);
                                }
                                innerBuilder.Append(string.Format(methodCommand, ids[iRow].ToString(), System.Security.SecurityElement.Escape(strEncodedAbsWebAbsUrl)));
                            }
                            else
                                innerBuilder.Append(string.Format(methodCommand, ids[iRow].ToString()));
                            // deleteRecords drives both the outer loop and the next batch's start
                            // index, so each ID is sent exactly once.
                            deleteRecords++;
                        }
                        innerBuilder.Append("</Batch>");
                        if (this.OnStatusChanged != null)
                        {
                            // The status message gets the number of IDs sent so far and the total
                            // count.
                            this.OnStatusChanged(this, new StatusChangedEventArgs(this.txtHost.Text, string.Format(Constants.MessageConstants.SuccessMessages.RemovingListItem, deleteRecords, ids.Length)));
                        }
                        if (this.fEnableApplicationDoEvents)
                        {
                            Application.DoEvents();
                        }
                        // Here "Count" in the log is the cumulative number of IDs sent, not a
                        // batch number.
                        batchBuilder.AppendFormat("<!-- Batch : from {0} items (Count = {1} ) -->", Environment.NewLine, deleteRecords);
                        batchBuilder.AppendFormat("<!-- ProcessBatchData from {0} = {1} -->", Environment.NewLine, web.ProcessBatchData(innerBuilder.ToString()));
                        batchBuilder.AppendFormat("<!-- ***************************************** -->{0}", Environment.NewLine);
                        innerBuilder = new StringBuilder();
                    }
                    returnDocument.LoadXml(string.Format("<xml>{0}</xml>", batchBuilder.ToString()));
                }
            }
        }
        #endregion

        #region Delete Folder Append Command Batch
        /// <summary>
        /// This method will open a folder, check for subfolders and process them recursively via calling this method. 
        /// </summary>
        protected void DeleteFoldersRecursiveAppendCommand(SPFolder spFolder, StringBuilder sbDelete, string command)
        {
            // First process all subfolders
            foreach (SPFolder subFolder in spFolder.SubFolders)
            {
                // Recursive method call
                this.DeleteFoldersRecursiveAppendCommand(subFolder, sbDelete, command);
            }
            // A folder whose Item is null adds no command, but its subfolders were still walked
            // above. For folders A containing B containing C, the commands come out in the order
            // C, B, A, so each folder's delete comes after those of its subfolders.
            if (spFolder.Item != null)
            {
                // Delete current folder after all subfolder have been deleted
                sbDelete.Append(String.Format(command, spFolder.Item.ID.ToString()));
            }
        }
        #endregion

        #region Add a new job definition
        /// <summary>
        /// Creates a job definition of a class chosen in DialogJobDefinitionForm and binds it to
        /// this site collection's web application. If a job with the same name exists, a message is
        /// shown and nothing is created. Otherwise the class's constructor is called by reflection,
        /// a minute schedule is set as the starting value, and the job is saved only if the user
        /// confirms the schedule dialog. The dialog is disposed on every path, and the tree is
        /// refreshed only when an instance was created.
        /// </summary>
        protected void AddJobDefinition()
        {
            MOSSControls.DialogJobDefinitionForm dlg = new MOSSControls.DialogJobDefinitionForm();
            bool bRefreshTree = false;
            // The dialog gets the farm's servers, taken from the web application of the current
            // site collection.
            dlg.Servers = this.fSiteCollection.WebApplication.Farm.Servers;

            bool bFound = false;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {//Job Title Prüfen

                // Names are compared exactly, with ordinal case-sensitive string equality, against
                // every existing job of the web application.
                foreach (SPJobDefinition J in this.fSiteCollection.WebApplication.JobDefinitions)
                {
                    if (J.Name == dlg.JobTitle)
                    {
                        bFound = true;
                        System.Windows.Forms.MessageBox.Show("Job_Title bereits vorhanden");
                        break;
                    }
                }

                if (!bFound)
                {
                    object oNewObject = null;
                    try
                    {
                        // Each constructor parameter is filled by its type alone: every string
                        // gets the job title, SPWebApplication gets this web application, SPServer
                        // gets the chosen server and SPJobLockType gets the chosen lock type. For
                        // example, a constructor (string, SPWebApplication, SPServer,
                        // SPJobLockType) receives title, web application, server and lock type in
                        // that order.
                        System.Reflection.ParameterInfo[] oParameterInfo = dlg.CI.CI.GetParameters();
                        object[] o = new object[oParameterInfo.Length];
                        for (int iPointer = 0; iPointer < oParameterInfo.Length; iPointer++)
                        {
                            if (oParameterInfo[iPointer].ParameterType == typeof(string))
                            {
                                o[iPointer] = dlg.JobTitle;
                            }
                            else if (oParameterInfo[iPointer].ParameterType == typeof(SPWebApplication))
                            {
                                o[iPointer] = this.fSiteCollection.WebApplication;
                            }
                            else if (oParameterInfo[iPointer].ParameterType == typeof(SPServer))
                            {
                                o[iPointer] = dlg.Server;
                            }
                            else 
                                if (oParameterInfo[iPointer].ParameterType == typeof(SPJobLockType))
                                {
                                    o[iPointer] = dlg.LockType;
                                }
                                else
                            {
                                // Any other parameter type throws here. The catch below shows the
                                // message and oNewObject stays null, so no job is created.
                                throw new Exception("Unknown object type =" + oParameterInfo[iPointer].Name + " and type = " + oParameterInfo[iPointer].ParameterType);
                            }
                        }

                        // The class named in the dialog is created from the assembly of the
                        // selected type, with case-sensitive name matching and the arguments in o
                        // bound to a matching constructor.
                        oNewObject = dlg.SelectedClassType.Assembly.CreateInstance(dlg.SelectedClassName, false, System.Reflection.BindingFlags.CreateInstance, null, o, null, null);
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.Message);
                    }

                    if (oNewObject != null)
                    {
                        // The default schedule covers seconds 0 to 59 with interval 1, and the
                        // schedule dialog opens with these values.
                        SPMinuteSchedule sps = new SPMinuteSchedule();
                        sps.BeginSecond = 0;
                        sps.EndSecond = 59;
                        sps.Interval = 1;

                        (oNewObject as SPJobDefinition).Schedule = sps;
                        // GetJobSchedule returns null when the user cancels. UpdateJobDefinition
                        // then does nothing, and Update is not called on the new job here.
                        UpdateJobDefinition(oNewObject as SPJobDefinition, GetJobSchedule(oNewObject as SPJobDefinition));

                        bRefreshTree = true;
                    }
                }
                // The dialog is closed before the refresh, so the rebuild happens with only this
                // control showing.
                dlg.Close();
                if (bRefreshTree) this.RefreshTree();
            }
            dlg.Dispose();
        }
        #endregion

        #region Job Schedule
        /// <summary>
        /// Copies the job's current schedule into a HelperContainerJobDefinition, lets the user
        /// edit it in DialogInputForm, and returns the edited container on OK or null on cancel.
        /// Minute, hourly and daily schedules are copied field by field. For any other schedule
        /// type, or if reading Schedule throws or gives null, the dialog opens with the container's
        /// initial values.
        /// </summary>
        protected HelperContainerJobDefinition GetJobSchedule(SPJobDefinition spJob)
        {
            HelperContainerJobDefinition hcontJobDefinition = new HelperContainerJobDefinition();

            SPSchedule spSchedule = null;
            try
            {
                // An exception while reading Schedule is only shown to the user. The method still
                // goes on to the dialog.
                spSchedule = spJob.Schedule;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }

            if (spSchedule != null)
            {
                // LastRun and AssemblyQualifiedName are filled only when a schedule was read.
                hcontJobDefinition.LastRun = spJob.LastRunTime.ToString();
                hcontJobDefinition.AssemblyQualifiedName = spJob.GetType().AssemblyQualifiedName;

                if (spSchedule is SPMinuteSchedule)
                {
                    // For minute schedules, Begin and End are seconds within the minute, and
                    // Interval is carried over as well.
                    hcontJobDefinition.Begin = (spSchedule as SPMinuteSchedule).BeginSecond;
                    hcontJobDefinition.End = (spSchedule as SPMinuteSchedule).EndSecond;
                    hcontJobDefinition.Interval = (spSchedule as SPMinuteSchedule).Interval;
                    hcontJobDefinition.SchedulerType = HelperContainerJobDefinition.JobSchedulerTypeEnum.Minute;
                }
                else if (spSchedule is SPHourlySchedule)
                {
                    hcontJobDefinition.Begin = (spSchedule as SPHourlySchedule).BeginMinute;
                    hcontJobDefinition.End = (spSchedule as SPHourlySchedule).EndMinute;
                    // For hourly schedules, Begin and End are minutes within the hour, and
                    // Interval is set to 0 because the hourly schedule has no interval to copy.
                    hcontJobDefinition.Interval = 0;
                    hcontJobDefinition.SchedulerType = HelperContainerJobDefinition.JobSchedulerTypeEnum.Hourly;
                }
                else if (spSchedule is SPDailySchedule)
                {
                    // For daily schedules, the six hour, minute and second fields are used instead
                    // of Begin and End.
                    hcontJobDefinition.BeginHour = (spSchedule as SPDailySchedule).BeginHour;
                    hcontJobDefinition.BeginMinute = (spSchedule as SPDailySchedule).BeginMinute;
                    hcontJobDefinition.BeginSecond = (spSchedule as SPDailySchedule).BeginSecond;

                    hcontJobDefinition.EndHour = (spSchedule as SPDailySchedule).EndHour;
                    hcontJobDefinition.EndMinute = (spSchedule as SPDailySchedule).EndMinute;
                    hcontJobDefinition.EndSecond = (spSchedule as SPDailySchedule).EndSecond;

                    hcontJobDefinition.SchedulerType = HelperContainerJobDefinition.JobSchedulerTypeEnum.Daily;
                }
            }

            DialogInputForm dRuntime = new DialogInputForm();
            // The dialog edits this same container instance, so on OK the returned object holds
            // the user's changes.
            dRuntime.SelectedObject = hcontJobDefinition;
            dRuntime.Text = dRuntime.Text + " von Job - " + spJob.Title;
            if (dRuntime.ShowDialog(this) == DialogResult.OK)
            {
                return hcontJobDefinition;
            }
            else
                return null;
        }

        /// <summary>
        /// Builds a new schedule of the chosen type from the container, assigns it to the job and
        /// saves the job with Update(true). A null container leaves the job untouched. Weekly,
        /// monthly and yearly choices only show a message, and the job is neither changed nor
        /// saved.
        /// </summary>
        protected void UpdateJobDefinition(SPJobDefinition spJob, HelperContainerJobDefinition helperJobDefinition)
        {
            if (helperJobDefinition != null)
            {
                switch (helperJobDefinition.SchedulerType)
                {
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Minute :
                        SPMinuteSchedule spMinuteScheduler = new SPMinuteSchedule();
                        spMinuteScheduler.BeginSecond = helperJobDefinition.Begin;
                        spMinuteScheduler.EndSecond = helperJobDefinition.End;
                        spMinuteScheduler.Interval = helperJobDefinition.Interval;
                        // A new schedule object replaces the old one rather than editing it. The
                        // job is saved right after assignment in each supported case.
                        spJob.Schedule = spMinuteScheduler;
                        spJob.Update(true);

                        break;
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Hourly :
                        // Hourly schedules take Begin and End as minutes, and the container's
                        // Interval is not used.
                        SPHourlySchedule spHourlyScheduler = new SPHourlySchedule();
                        spHourlyScheduler.BeginMinute = helperJobDefinition.Begin;
                        spHourlyScheduler.EndMinute = helperJobDefinition.End;

                        spJob.Schedule = spHourlyScheduler;
                        spJob.Update(true);

                        break;
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Daily :
                        SPDailySchedule spDailyScheduler = new SPDailySchedule();
                        spDailyScheduler.BeginHour = helperJobDefinition.BeginHour;
                        spDailyScheduler.BeginMinute = helperJobDefinition.BeginMinute;
                        spDailyScheduler.BeginSecond = helperJobDefinition.BeginSecond;

                        spDailyScheduler.EndHour = helperJobDefinition.EndHour;
                        spDailyScheduler.EndMinute = helperJobDefinition.EndMinute;
                        spDailyScheduler.EndSecond = helperJobDefinition.EndSecond;

                        spJob.Schedule = spDailyScheduler;
                        spJob.Update(true);

                        break;
                    // These three schedule types are refused, and no schedule is assigned.
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Weekly :
                        System.Windows.Forms.MessageBox.Show("Not supported at the moment ! ");
                        break;
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Monthly :
                        System.Windows.Forms.MessageBox.Show("Not supported at the moment ! ");
                        break;
                    case HelperContainerJobDefinition.JobSchedulerTypeEnum.Yearly :
                        System.Windows.Forms.MessageBox.Show("Not supported at the moment ! ");
                        break;
                }
            }
        }

        /// <summary>
        /// After the user answers Yes in a confirmation box, deletes the job, shows a notice and
        /// rebuilds the tree. On No, nothing is changed.
        /// </summary>
        protected void DeleteJobDefinition(SPJobDefinition spJob)
        {
            if (System.Windows.Forms.MessageBox.Show("Möchten Sie wirklich den Job löschen ?", "Job löschen", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                // Exceptions from Delete are not caught here and reach the caller, and the tree is
                // then not refreshed.
                spJob.Delete();
                System.Windows.Forms.MessageBox.Show("Job gelöscht", "Job löschen", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                this.RefreshTree();
            }
        }

        /// <summary>
        /// After the user answers Yes, runs the job once at once, passing the ID of this site
        /// collection's content database. The tree is not refreshed afterwards.
        /// </summary>
        protected void RunJobDefinition(SPJobDefinition spJob)
        {
            if (System.Windows.Forms.MessageBox.Show("Möchten Sie wirklich den Job starten ?", "Job löschen", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                spJob.Execute(this.fSiteCollection.ContentDatabase.Id);
            }
        }        

        #endregion
    }    
}
