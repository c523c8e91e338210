/*
 * Builds parts of a SharePoint explorer tree and acts on its nodes. It adds folder, security,
 * properties and taxonomy child nodes, and reports which farm features depend on a given feature.
 * It totals file sizes per web and per list with one cross-site query and shows the totals in a
 * sortable grid. It exports selected tree nodes as SharePoint "Elements" XML, dispatching on each
 * node's Tag. It also refreshes a node from a freshly opened web and keeps a size-capped text log
 * of errors in fWebServicesErrors. The methods are meant to be called from the control's event
 * handlers; long operations report progress through OnStatusChanged and optionally pump the
 * message loop.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;

using static MOSSControls.WrapperClasses;

#endregion USING DIRECTIVES

namespace MOSSControls
{
    #region OBJECTS

    public partial class SPSiteExplorer : UserControl
    {
        #region EVENTS

        /// <summary>
        /// Finds a readable name for featureId and lists every farm feature definition that
        /// declares an activation dependency on it, then shows both in a message box.
        /// </summary>
        protected void GetFeatureById(SPFeatureCollection features, Guid featureId)
        {
            // Stays empty until a match is found, so it also marks whether the first lookup
            // succeeded. A match first takes the GUID text and then the display name when one
            // exists.
            string featureName = string.Empty;
            foreach (SPFeature feature in features)
            {
                // Only the collection passed in is searched here. When the feature isn't in it,
                // the farm-wide definitions are searched below.
                if (feature.DefinitionId == featureId)
                {
                    featureName = feature.DefinitionId.ToString();
                    if (feature.Definition != null && !string.IsNullOrEmpty(feature.Definition.DisplayName))
                        featureName = string.Copy(feature.Definition.DisplayName);
                    break;
                }
            }

            // The farm fallback covers a feature that is installed but not activated in the given
            // scope.
            if (string.IsNullOrEmpty(featureName))
            {
                foreach (SPFeatureDefinition feature in SPFarm.Local.FeatureDefinitions)
                {
                    if (feature.Id == featureId)
                    {
                        featureName = feature.Id.ToString();
                        if (feature != null && !string.IsNullOrEmpty(feature.DisplayName))
                            featureName = string.Copy(feature.DisplayName);
                        break;
                    }
                }
            }

            StringBuilder message = new StringBuilder();
            message.AppendFormat("Feature id is required and active on:{0}", Environment.NewLine);
            // The whole farm is scanned for definitions whose ActivationDependencies contain
            // featureId. Each dependent definition is added once, because the inner loop breaks
            // after its first match.
            foreach (SPFeatureDefinition featureDefinition in SPFarm.Local.FeatureDefinitions)
            {
                // An exception from one definition is swallowed, so a single unreadable definition
                // doesn't stop the scan of the rest.
                try
                {
                    foreach (SPFeatureDependency dependency in featureDefinition.ActivationDependencies)
                    {
                        if (dependency.FeatureId == featureId)
                        {
                            string featureDefinitioName = featureDefinition.Id.ToString();
                            if (featureDefinition != null && !string.IsNullOrEmpty(featureDefinition.DisplayName))
                                featureDefinitioName = string.Copy(featureDefinition.DisplayName);

                            message.AppendFormat("- {0}{1}", featureDefinitioName, Environment.NewLine);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // The dependents list is shown only when a name was resolved. An id found in neither
            // lookup gives the plain "No dependencies found." message, even if dependents were
            // collected.
            if (!string.IsNullOrEmpty(featureName))
                MessageBox.Show(string.Format(@"The following Feature is required by the object selected:

{0}

Activated on:
{1}

{2}", featureName, message.ToString(), Environment.NewLine));
            else
                MessageBox.Show("No dependencies found.");
        }
        #endregion EVENTS

        #region METHODS
        /// <summary>
        /// Binds the folders.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="folder">The folder.</param>
        protected void BindFolders(TreeNode parentNode, SPFolder folder)
        {
            TreeNode node;
            // A list's root folder has no Item, so it gets no folder-detail node of its own.
            if (folder.Item != null)
            {
                node = parentNode.Nodes.Add(string.Format(@"Folder ({0}) Name: {1} - Url: {2}", folder.Item.ID, folder.Name, folder.Url));
                node.Tag = folder.Item;
                node.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Item;
                node.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Item;
            }

            // These string Tags identify fixed child nodes. Export(TreeNode) also switches on
            // Tag.ToString(), but only for "SiteColumn" and "ContentType".
            node = parentNode.Nodes.Add("Security");
            node.Tag = "Security";
            node.ImageIndex = 0;
            node.SelectedImageIndex = 0;

            // ParentWeb belongs to the folder and is still used by the caller and the tree: it
            // is not disposed here.
            SPWeb web = folder.ParentWeb;
            {
                // The extra "Properties" node is added only for document libraries. The list is
                // looked up by ParentListId on the folder's web.
                if (web.Lists[folder.ParentListId].BaseType == SPBaseType.DocumentLibrary)
                {
                    node = parentNode.Nodes.Add("Properties");
                    node.Tag = "Properties";
                    node.ImageIndex = 0;
                    node.SelectedImageIndex = 0;
                }
            }

            // Subfolders are wrapped in FolderData and copied into a list, so FolderDataComparer
            // can order them before any node is added.
            List<FolderData> subFolders = new List<FolderData>();
            foreach (SPFolder _folder in folder.SubFolders)
            {
                subFolders.Add(new FolderData(_folder));
            }
            
            subFolders.Sort(new FolderData.FolderDataComparer());

            foreach (FolderData folderData in subFolders)
            {
                SPFolder _folder = folderData.Folder;

                node = parentNode.Nodes.Add(string.Format(@"{0} Url: {1}", _folder.Name, _folder.Url));
                node.Tag = _folder;
                node.ImageIndex = 13;
                node.SelectedImageIndex = 13;
                node.ToolTipText = _folder.Url;

                // A subfolder without a list item, such as a system folder, is drawn in gray but
                // otherwise bound the same way.
                if (_folder.Item == null)
                {
                    node.ForeColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Shows the object in a modal property dialog owned by this control. The call blocks until
        /// the dialog closes.
        /// </summary>
        protected void BindProperties(object item)
        {
            DialogShowItemPropertiesForm form = new DialogShowItemPropertiesForm();
            form.SelectedObject = item;
            form.ShowDialog(this);
        }

        protected void BindTaxonomy(SPWeb spWeb, TreeNode parentNode)
        {
            TaxonomySession session = new TaxonomySession(spWeb.Site);
            TermStore ts = session.DefaultSiteCollectionTermStore;
            // The site collection's default term store is preferred. Otherwise the session's first
            // term store is used, if there is any.
            if (ts == null && session.TermStores.Count > 0)
                ts = session.TermStores[0];

            if (ts != null)
            {
                // Only term sets in the site collection's own group are listed, not global groups.
                Group group = ts.GetSiteCollectionGroup(spWeb.Site);
                foreach (TermSet termSet in group.TermSets)
                {
                    TreeNode termSetNode = new TreeNode(termSet.Name);
                    parentNode.Nodes.Add(termSetNode);
                    // maxLevels 3 with currentLevel 0 binds three tiers of terms under each term
                    // set node.
                    BindTaxonomyTerm(termSet.Terms, termSetNode, 3, 0);
                }
            }
            else
                MessageBox.Show("No content type found.");
        }

        protected void BindTaxonomyTerm(TermCollection terms, TreeNode parentNode, int maxLevels, int currentLevel)
        {
            // Recursion stops once currentLevel reaches maxLevels. For example, with maxLevels 3,
            // calls at levels 0, 1 and 2 add nodes and the call at level 3 returns at once.
            if (maxLevels == currentLevel)
                return;

            foreach (Term term in terms)
            {
                TreeNode node = null;
                string termName = term.Name;
                // The term's Id text is used as the node key, and the Term itself is kept in Tag.
                node = parentNode.Nodes.Add(term.Id.ToString(), termName);
                node.Tag = term;
                if (term.TermsCount > 0)
                {
                    BindTaxonomyTerm(term.Terms, node, maxLevels, currentLevel + 1);
                }
            }
        }

        /// <summary>
        /// Sums file sizes below a site, web, list or folder with one SPSiteDataQuery, then opens a
        /// grid with one row per web/list pair, one per web, and a grand total. Any exception is
        /// shown to the user.
        /// </summary>
        protected void CalculateFilesSize(object item)
        {
            try
            {
                SPSite site = null;
                SPWeb web = null;
                SPList list = null;

                SPSiteDataQuery odQuery = new SPSiteDataQuery();

                // Resolves the query's starting web and, for a list or folder, the single list to
                // restrict to. site is set only for an SPSite, and later decides how URLs are
                // looked up.
                if (item is SPSite)
                {
                    site = item as SPSite;
                    web = site.RootWeb;
                }
                else if (item is SPWeb)
                {
                    web = item as SPWeb;
                }
                else if (item is SPList)
                {
                    list = item as SPList;
                    web = list.ParentWeb;
                }
                else if (item is SPFolder)
                {
                    list = (item as SPFolder).ParentWeb.Lists[(item as SPFolder).ParentListId];
                    web = list.ParentWeb;
                }

                // Only a site collection widens the scope to all its webs. Without Webs set,
                // SPSiteDataQuery covers just the web it runs on.
                if (item is SPSite)
                    odQuery.Webs = "<Webs Scope=\"SiteCollection\" />";

                if (list != null)
                {
                    odQuery.Lists = string.Format("<Lists><List ID=\"{0}\" /></Lists>", list.ID);
                }
                else
                {
                    // Without a specific list, the query is limited to lists built on server
                    // template 101, the document library template.
                    odQuery.Lists = "<Lists ServerTemplate=\"101\" />";
                }

                // Field GUIDs in "B" format (braced) are used both as FieldRef names and as the
                // result column name read from each row below.
                string fieldsFileSize = SPBuiltInFieldId.File_x0020_Size.ToString("B");
                string fieldsFileSizeDisplay = SPBuiltInFieldId.FileSizeDisplay.ToString("B");

                odQuery.Query = string.Empty;
                odQuery.Query = odQuery.Query + @"<OrderBy>";
                odQuery.Query = odQuery.Query + @"<FieldRef Name=""" + fieldsFileSize + @""" Ascending=""False"" />";
                odQuery.Query = odQuery.Query + @" </OrderBy>";
                // FSObjType 1 marks folders, so folders are excluded. Only items with a
                // File_x0020_Size of zero or more pass.
                odQuery.Query += @"<Where><And><Neq><FieldRef Name=""FSObjType"" /><Value Type=""Lookup"">1</Value></Neq>";
                // For a folder, the code below nests this And inside another And with a BeginsWith
                // on the folder URL plus "/". For example, "/sites/a/Docs/Rep/" matches
                // "/sites/a/Docs/Rep/x.docx" but not "/sites/a/Docs/Rep2/y.docx".
                odQuery.Query += @"<Geq><FieldRef Name=""" + fieldsFileSize + @"""/><Value Type=""Number"">0</Value></Geq></And></Where>";
                // A folder counts only the files under its own URL.
                if (item is SPFolder)
                    odQuery.Query = odQuery.Query.Replace("<Where>", "<Where><And>").Replace("</Where>", string.Format(@"<BeginsWith><FieldRef Name=""FileRef"" /><Value Type=""Text"">{0}/</Value></BeginsWith></And></Where>", (item as SPFolder).ServerRelativeUrl));

                odQuery.ViewFields = @"<FieldRef Name=""" + fieldsFileSizeDisplay + @""" />";
                // Override asks SharePoint to skip list view throttling for this query, which
                // large libraries would otherwise hit.
                odQuery.QueryThrottleMode = SPQueryThrottleOption.Override;

                // Status is reported only when OnStatusChanged is set. Application.DoEvents runs only when fEnableApplicationDoEvents
                // is true, which lets the form repaint during the long query.
                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Reading data ..."));
                if (fEnableApplicationDoEvents) Application.DoEvents();

                // All matching rows are returned at once. Each row carries WebId and ListId as
                // strings plus the requested view field.
                DataTable dttData = web.GetSiteData(odQuery);

                long totalSize = 0;
                long currentSize = 0;
                long currentTotalSize = 0;
                string previousWebGuid = string.Empty;
                string previousListId = string.Empty;

                int fileCount = 0;

                // Totals are keyed by web GUID, and by web GUID and list GUID joined with "|". For
                // example, "w1|l1" accumulates every file of list l1 in web w1.
                Dictionary<string, long> dicWebTotalSize = new Dictionary<string,long>();
                Dictionary<string, long> dicWebListTotalSize = new Dictionary<string, long>();

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, string.Format("Processing {0} rows...", dttData.Rows.Count)));
                if (fEnableApplicationDoEvents) Application.DoEvents();

                foreach (DataRow row in dttData.Rows)
                {
                    string webGuid = row["WebId"] as string;
                    string listGuid = row["ListId"] as string;
                    //// Create Dictionaries
                    if (!dicWebTotalSize.ContainsKey(webGuid))
                        dicWebTotalSize.Add(webGuid, 0);

                    if (!dicWebListTotalSize.ContainsKey(webGuid + "|" + listGuid))
                        dicWebListTotalSize.Add(webGuid + "|" + listGuid, 0);


                    if (previousWebGuid != webGuid)
                    {
                        previousListId = string.Empty;
                        previousWebGuid = webGuid;
                    }

                    if (previousListId != listGuid)
                    {
                        previousListId = listGuid;
                    }

                    // The size is read from the FileSizeDisplay column and converted to int, so a
                    // value outside Int32 range throws, and the catch below reports it.
                    int fileSize = Convert.ToInt32(row[fieldsFileSizeDisplay]);

                    dicWebListTotalSize[webGuid + "|" + listGuid] = dicWebListTotalSize[webGuid + "|" + listGuid] + fileSize;

                    dicWebTotalSize[webGuid] = dicWebTotalSize[webGuid] + fileSize;

                    currentSize += fileSize;
                    currentTotalSize += fileSize;
                    totalSize += fileSize;
                    fileCount++;

                    // Progress is reported on every second row to limit event traffic. The message
                    // loop is still pumped on every row when fEnableApplicationDoEvents is set.
                    if (OnStatusChanged != null && fileCount % 2 == 0)
                        OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, string.Format("Processing {0} of {1}...", fileCount, dttData.Rows.Count)));

                    if (fEnableApplicationDoEvents) Application.DoEvents();
                }

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Generating result ..."));
                if (fEnableApplicationDoEvents) Application.DoEvents();

                #region DATA TABLE

                //// Create an in-memory DataTable to show calculations using DataViews
                DataTable t = new DataTable();
                // WRef holds a web GUID (or "All Lists" on the total row), and List holds a list
                // GUID or the "All Lists" label. Size keeps the raw number used for sorting.
                t.Columns.Add("WRef", typeof(string));
                t.Columns.Add("List", typeof(string));

                t.Columns.Add("SiteUrl", typeof(string));
                t.Columns.Add("ListUrl", typeof(string));
                //// It's better to have the size in string because we can show the sizes in kb, mb or gb..
                t.Columns.Add("Size", typeof(long));

                //// Get the URLS
                Dictionary<string, string> urlSites = new Dictionary<string, string>();

                // One grid row is made per web/list pair. ListUrl receives the formatted size
                // text, and SiteUrl receives the list's root folder URL.
                foreach (KeyValuePair<string, long> webSizePair in dicWebListTotalSize)
                {
                    DataRow row = t.NewRow();
                    // Splits the composite key at its first "|". For example, "w1|l1" gives WRef
                    // "w1" and List "l1".
                    row["WRef"] = webSizePair.Key.Substring(0, webSizePair.Key.IndexOf("|"));
                    row["List"] = webSizePair.Key.Substring(webSizePair.Key.IndexOf("|") + 1);

                    row["ListUrl"] = GetSizeLiteral( webSizePair.Value );

                    row["Size"] = webSizePair.Value;
                    if (site != null)
                    {
                        // For a site collection, each row's web is opened through AllWebs and
                        // disposed by using. Its URL is cached in urlSites so the per-web loop
                        // below can avoid reopening it.
                        using (SPWeb tmpWeb = site.AllWebs[new Guid(row["WRef"].ToString())])
                        {
                            row["SiteUrl"] = tmpWeb.Lists[new Guid(row["List"].ToString())].RootFolder.ServerRelativeUrl;
                            if (!urlSites.ContainsKey(row["WRef"].ToString()))
                                urlSites.Add(row["WRef"].ToString(), tmpWeb.ServerRelativeUrl);
                        }
                    }
                    else
                    {
                        // Outside a site collection all rows share one web, so the list comes from
                        // that web, or directly from the scoped list.
                        if (list != null)
                            row["SiteUrl"] = list.RootFolder.ServerRelativeUrl;
                        else
                            row["SiteUrl"] = web.Lists[new Guid(row["List"].ToString())].RootFolder.ServerRelativeUrl;
                    }

                    t.Rows.Add(row);
                }

                //// Group by Web Size All Lists
                foreach (KeyValuePair<string, long> webSizePair in dicWebTotalSize)
                {
                    // One "All Lists" row is added per web, carrying that web's total and its
                    // server-relative URL.
                    DataRow row = t.NewRow();
                    row["WRef"] = webSizePair.Key;
                    row["List"] = "All Lists";
                    row["ListUrl"] = GetSizeLiteral(webSizePair.Value);
                    row["Size"] = webSizePair.Value;
                    if (site != null)
                    {
                        if (!urlSites.ContainsKey(row["WRef"].ToString()))
                        {
                            // A web is opened here only if no list row already cached its URL.
                            using (SPWeb tmpWeb = site.AllWebs[new Guid(row["WRef"].ToString())]) row["SiteUrl"] = tmpWeb.ServerRelativeUrl;
                        }
                        else
                            row["SiteUrl"] = urlSites[row["WRef"].ToString()];
                    }
                    else
                        row["SiteUrl"] = web.ServerRelativeUrl;

                    t.Rows.Add(row);
                }

                // The grand total uses currentTotalSize, the sum over every processed row.
                DataRow rowTotal = t.NewRow();
                rowTotal["WRef"] = "All Lists";
                rowTotal["List"] = string.Empty;
                rowTotal["ListUrl"] = GetSizeLiteral(currentTotalSize);
                rowTotal["Size"] = currentTotalSize;
                t.Rows.Add(rowTotal);

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, string.Format("Done! opening windows ...")));
                if (fEnableApplicationDoEvents) Application.DoEvents();

                // AcceptChanges marks all added rows unchanged, and the CurrentRows view below
                // still includes them.
                t.AcceptChanges();

                #endregion DATA TABLE

                if (t.Rows.Count > 0)
                {
                    GridForm form = new GridForm();
                    // Sorting by Size descending puts the largest totals, usually the grand total,
                    // first.
                    form.DataSource = new DataView(t, string.Empty, "Size DESC", DataViewRowState.CurrentRows);
                    form.Show(this);
                }
                else
                    MessageBox.Show(string.Format("No files found"));
            }
            catch (Exception ex)
            {
                // Any failure, including query errors, invalid GUIDs or size conversion, is shown
                // in full in a message box instead of propagating.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Formats a byte count with binary units, rounded to two decimals by DivRounded. For
        /// example, 1536 gives "1.5 KB", 5242880 gives "5 MB", and values under 1024 are shown as a
        /// bare number with no unit.
        /// </summary>
        protected string GetSizeLiteral(long _size)
        {
            string sizeStr = string.Empty;

            if (_size < 1024)
                sizeStr = _size.ToString();
            else if (_size < Math.Pow(1024, 2))
                sizeStr = string.Format("{0} KB", DivRounded(_size, 1024).ToString());
            else if (_size < Math.Pow(1024, 3))
                sizeStr = string.Format("{0} MB", DivRounded(_size, Convert.ToInt32(Math.Pow(1024, 2))).ToString());
            else
                sizeStr = string.Format("{0} GB", DivRounded(_size, Convert.ToInt32(Math.Pow(1024, 3))).ToString());

            return sizeStr;
        }

        /// <summary>
        /// Divides as doubles and rounds to two decimal places, so 1000/1024 gives 0.98.
        /// </summary>
        protected double DivRounded(long a, long b)
        {
            return Math.Round((double)a / (double)b, 2);
        }

        /// <summary>
        /// Rebuilds the tree content for a site, web or list from freshly opened SharePoint
        /// objects. Other object types only produce the status messages.
        /// </summary>
        protected void RefreshItem(TreeNode node, object item)
        {
            SPSite site = null;
            SPWeb web = null;
            SPList list = null;
            try
            {
                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, string.Format("Refreshing...")));
                if (fEnableApplicationDoEvents) Application.DoEvents();

                // A site collection refresh rebuilds the whole tree.
                if (item is SPSite)
                {
                    RefreshTree();
                }
                else if (item is SPWeb)
                {
                    web = item as SPWeb;
                    // Reopens the web by ID from fSiteCollection to get current data. The old node
                    // is then replaced by a new one added under the same parent.
                    SPWeb refreshedWeb = fSiteCollection.OpenWeb(web.ID);

                    TreeNode parentNode = node.Parent;
                    node.Remove();
                    // Passes one less than fMaxSubSiteLevelAutoRetrieve as the remaining subsite
                    // depth for the rebuilt branch.
                    AddWebs(parentNode, refreshedWeb, fMaxSubSiteLevelAutoRetrieve - 1);
                }
                else if (item is SPList)
                {
                    list = item as SPList;
                    web = list.ParentWeb;
                    SPWeb refreshedWeb = fSiteCollection.OpenWeb(web.ID);
                    // The refreshed web is disposed once the list's children have been rebound.
                    // The list itself is refetched by ID from that web.
                    using (refreshedWeb)
                    {
                        list = refreshedWeb.Lists[list.ID];
                        node.Nodes.Clear();
                        BindList(list, null, node);
                    }
                }

                if (OnStatusChanged != null) OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, "Done! opening windows ..."));
                if (fEnableApplicationDoEvents) Application.DoEvents();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            { 
            }
        }

        /// <summary>
        /// Appends a formatted entry to the in-memory error text fWebServicesErrors and echoes it
        /// to the debug output.
        /// </summary>
        protected void LogError(string source, string message, EventLogEntryType type)
        {
            string separator = new string('-', 80);

            // With no source given, the calling method's name is used, taken from the stack frame
            // one level up.
            if (string.IsNullOrEmpty(source)) source = new StackFrame(1).GetMethod().Name;

            // Caps the log's growth. Past 10000 characters the oldest 5000 are dropped, so 12000
            // characters shrink to 7000 before the new entry is appended.
            if (!string.IsNullOrEmpty(fWebServicesErrors) && fWebServicesErrors.Length > 10000)
                fWebServicesErrors = fWebServicesErrors.Substring(5000);

            // Each entry is a blank line, then "source - type:", then the message, then an 80-dash
            // separator line.
            string information = string.Format(@"{0}{0}{1} - {2}:
{3}
{0}{4}{0}{0}", Environment.NewLine, source, type.ToString(), message, separator);

            fWebServicesErrors += information;

            Debug.WriteLine(information);
        }

        /// <summary>
        /// Export items based on the current user selection.
        /// </summary>
        public XmlDocument Export()
        {
            // Exports every checked node and merges their results under one Elements root. With no
            // checked nodes, only the selected node is exported.
            XmlDocument xmlDoc = null;
            StringBuilder previousXML = new StringBuilder();

            if (checkedNodes.Count > 0)
            {
                foreach (TreeNode node in checkedNodes)
                {
                    xmlDoc = Export(node);

                    if (xmlDoc != null && xmlDoc.DocumentElement != null)
                        previousXML.Append(xmlDoc.DocumentElement.InnerXml);
                }

                // The inner XML of each node's document is concatenated and rewrapped. If no node
                // produced content, the last node's own export result is returned unchanged, which
                // may be null.
                if (previousXML.Length > 0)
                {
                    xmlDoc = CreateXMLDoc(previousXML.ToString());
                }
            }
            else
                xmlDoc = Export(treeView.SelectedNode);

            return xmlDoc;
        }

        /// <summary>
        /// Exports the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public XmlDocument Export(TreeNode node)
        {
            // Returns null when the node can't be exported, after telling the user why.
            XmlDocument xmlDoc = null;

            if (node != null && node.Tag != null)
            {
                // String Tags for site column and content type nodes are exported by the node's
                // Text. Other Tags are dispatched by their SharePoint type below.
                switch (node.Tag.ToString())
                {
                    case "SiteColumn":
                        xmlDoc = ExportColumn(node.Text);
                        return xmlDoc;
                    case "ContentType":
                        xmlDoc = ExportContentType(node.Text);
                        return xmlDoc;
                    default:
                        break;
                }

                if (node.Tag is SPContentType)
                    xmlDoc = ExportContentType((SPContentType)node.Tag, null);
                else if (node.Tag is SPField)
                {
                    xmlDoc = ExportColumn(node);
                }
                else if (node.Tag is SPList)
                {
                    xmlDoc = ExportList((SPList)node.Tag, null);
                }
                else if (node.Tag is SPListItem)
                {
                    xmlDoc = ExportListItem((SPListItem)node.Tag, null);
                }
                else if (node.Tag is SPListItemVersion)
                {
                    xmlDoc = ExportListItemVersion((SPListItemVersion)node.Tag, null);
                }
                else if (node.Tag is SPFile)
                {
                    // Files and folders are exported through their list items.
                    xmlDoc = ExportListItem(((SPFile)node.Tag).Item, null);
                }
                else if (node.Tag is SPFolder)
                {
                    xmlDoc = ExportListItem(((SPFolder)node.Tag).Item, null);
                }
                else
                {
                    MessageBox.Show(this, "An export implementaiton for: " + node.Text + " has not been defined");
                }
            }
            else
            {
                MessageBox.Show(this, "An error has ocurred");
            }

            return xmlDoc;
        }

        /// <summary>
        /// Create an Xml document
        /// </summary>
        protected XmlDocument CreateXMLDoc()
        {
            // A new document has no DocumentElement, so root is null until it is replaced by the
            // created Elements element.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.DocumentElement;

            // Create the root element
            root = doc.CreateElement("Elements");
            root.SetAttribute("xmlns", "http://schemas.microsoft.com/sharepoint/");

            // Append the root element
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>
        /// Create an Xml document with the given xml as a
        /// user custom xml
        /// </summary>
        /// <param name="xml">The xml to be added.</param>
        protected XmlDocument CreateXMLDoc(string xml)
        {
            // Wraps the given XML fragments in one Elements root. LoadXml throws if the combined
            // text is not well-formed.
            XmlDocument doc = new XmlDocument();

            StringBuilder xmlContent = new StringBuilder();

            xmlContent.Append("<Elements xmlns=\"http://schemas.microsoft.com/sharepoint/\">");
            xmlContent.Append(xml);
            xmlContent.Append("</Elements>");

            doc.LoadXml(xmlContent.ToString());

            return doc;
        }

        #region EXPORT FUNCTIONS

        /// <summary>
        /// Export a column to a valid site columns element XML
        /// </summary>
        /// <param name="node">The node to be exported.</param>
        /// <returns>An XML version of the column</returns>
        public XmlDocument ExportColumn(TreeNode node)
        {
            // A "SiteColumn" string Tag exports by node text. An SPField Tag exports either its
            // raw SchemaXml or a generated element, depending on ExportColumnsUseSchemaXML.
            XmlDocument xmlDoc = null;
            if (node != null && node.Tag != null)
            {
                switch (node.Tag.ToString())
                {
                    case "SiteColumn":
                        xmlDoc = ExportColumn(node.Text);
                        break;
                    default:
                        break;
                }
                if (node.Tag is SPField)
                {
                    if (ExportColumnsUseSchemaXML)
                    {
                        xmlDoc = ExportColumnUseSchemaXML((SPField)node.Tag);
                    }
                    else
                        xmlDoc = ExportColumn((SPField)node.Tag, null);
                }
            }
            return xmlDoc;
        }

        /// <summary>
        /// Puts the field's SchemaXml, unchanged, inside an Elements root.
        /// </summary>
        protected XmlDocument ExportColumnUseSchemaXML(SPField field)
        {
            XmlDocument doc = new XmlDocument();

            StringBuilder xmlContent = new StringBuilder();

            xmlContent.Append("<Elements xmlns=\"http://schemas.microsoft.com/sharepoint/\">");
            xmlContent.Append(field.SchemaXml);
            xmlContent.Append("</Elements>");

            doc.LoadXml(xmlContent.ToString());

            return doc;
        }

        /// <summary>
        /// Builds one Elements document from the SchemaXml of every child of the currently selected
        /// tree node.
        /// </summary>
        protected XmlDocument ExportColumnUseSchemaXML(string groupName)
        {
            XmlDocument doc = new XmlDocument();

            StringBuilder xmlContent = new StringBuilder();

            xmlContent.Append("<Elements xmlns=\"http://schemas.microsoft.com/sharepoint/\">");

            // Each child's Tag must be an SPField, because the cast throws for any other Tag.
            foreach (TreeNode columnNode in treeView.SelectedNode.Nodes)
            {
                xmlContent.Append(((SPField)columnNode.Tag).SchemaXml);
            }

            xmlContent.Append("</Elements>");

            doc.LoadXml(xmlContent.ToString());

            return doc;
        }
        #endregion EXPORT FUNCTIONS

        #endregion METHODS
    }
    #endregion OBJECTS
}
