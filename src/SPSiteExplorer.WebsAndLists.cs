/*
 * Builds the explorer's TreeView from a SharePoint hierarchy, either through the server object
 * model or, in the WS variant, from web service XML. The per-web AddWebs adds a node for one web
 * and then child nodes chosen by the MOSSObjects flag mask. It hands each list to BindList and
 * recurses through the collection overload, which orders subsites by URL with SortWebs. Most nodes
 * are placeholders whose Tag holds either a SharePoint object or a resource string naming the
 * node's kind; only counts and the column tree are filled here. The Sort helpers group fields and
 * content types into name-ordered SortedLists, and BindColumns uses SortFieldGroups to fill a
 * columns node and rebuild the shared fieldsWrapperList. The fEnableApplicationDoEvents field
 * decides whether Application.DoEvents pumps the message loop between steps, and the subsite
 * branch switches it off for large collections.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MOSSControls
{
    #region MOSS Objects

    public partial class SPSiteExplorer : UserControl
    {
        /// <summary>
        /// Adds a node for one web under sitesNode, then its child nodes in a fixed order: lists,
        /// libraries, event handlers, content types, columns, users, groups, subsites, features,
        /// properties, alerts and taxonomy, each only when its bit is set in MOSSObjects. The level
        /// argument is this web's depth. Subsites are added at level + 1 through the collection
        /// overload, which calls back into this method, so the two overloads recurse together.
        /// </summary>
        protected void AddWebs(TreeNode sitesNode, SPWeb web, int level)
        {
            TreeNode webNode = sitesNode.Nodes.Add(web.Title);
            // The web node's Tag holds the SPWeb object itself, unlike the placeholder nodes
            // below, whose Tags are resource strings.
            webNode.Tag = web;

            // Icon choice: a web where the feature whose Guid comes from
            // WebtemplateEnum.SearchServerDefinition is enabled at Web scope gets image 15, and
            // any other web gets image 16.
            if (IsFeatureEnabled(web.Features, new Guid(WebtemplateEnum.SearchServerDefinition), SPFeatureScope.Web))
            {
                webNode.ImageIndex = 15;
                webNode.SelectedImageIndex = 15;
            }
            else
            {
                webNode.ImageIndex = 16;
                webNode.SelectedImageIndex = 16;
            }

            // Stays null when the Lists bit is off. BindList then returns early for lists that
            // would go under it, because it needs either a parent or an existing node.
            TreeNode listSummaryNode = null;

            // The test (MOSSObjects & flag) == flag is true only when every bit of the flag is
            // set; the same test gates each optional node below.
            if ((MOSSObjects & MOSSObjectsEnum.Lists) == MOSSObjectsEnum.Lists)
            {
                listSummaryNode = webNode.Nodes.Add(SPSEResources.Lists);
                listSummaryNode.Tag = SPSEResources.Lists;
                listSummaryNode.ImageIndex = 29;
                listSummaryNode.SelectedImageIndex = 29;
            }

            TreeNode libraryRootNode = null;

            if ((MOSSObjects & MOSSObjectsEnum.Libraries) == MOSSObjectsEnum.Libraries)
            {
                libraryRootNode = webNode.Nodes.Add(SPSEResources.Libraries);
                libraryRootNode.ImageIndex = 30;
                libraryRootNode.SelectedImageIndex = 30;

                // The libraries root first gets an entry for the catalog returned for
                // MasterPageCatalog. That entry is built here rather than through BindList, with
                // only files, items, content types and columns placeholders.
                SPList formTemplatesList = web.GetCatalog(SPListTemplateType.MasterPageCatalog);

                // Label example: the FormTemplatesLabel format receives the title, the item count,
                // and either HiddenSuffix for a hidden catalog or an empty string. The same format
                // is reused for every list node in this file.
                TreeNode formTemplatesNode = libraryRootNode.Nodes.Add(string.Format(SPSEResources.FormTemplatesLabel, formTemplatesList.Title, formTemplatesList.ItemCount, (formTemplatesList.Hidden) ? SPSEResources.HiddenSuffix : string.Empty));

                // Hidden lists are shown in gray in addition to carrying the suffix in their text.
                if (formTemplatesList.Hidden == true)
                    formTemplatesNode.ForeColor = Color.Gray;

                formTemplatesNode.Tag = formTemplatesList;
                formTemplatesNode.ImageIndex = 12;
                formTemplatesNode.SelectedImageIndex = 12;

                if ((MOSSObjects & MOSSObjectsEnum.Files) == MOSSObjectsEnum.Files)
                {
                    TreeNode formTemplatesFilesNode = formTemplatesNode.Nodes.Add(SPSEResources.FilesLabelPlural);
                    formTemplatesFilesNode.Tag = SPSEResources.FilesLabelPlural;
                    formTemplatesFilesNode.ImageIndex = 0;
                    formTemplatesFilesNode.SelectedImageIndex = 0;
                }

                if ((MOSSObjects & MOSSObjectsEnum.Items) == MOSSObjectsEnum.Items)
                {
                    TreeNode formTemplatesItemsNode = formTemplatesNode.Nodes.Add(SPSEResources.Items);
                    formTemplatesItemsNode.Tag = SPSEResources.Items;
                    formTemplatesItemsNode.ImageIndex = 0;
                    formTemplatesItemsNode.SelectedImageIndex = 0;
                }

                if ((MOSSObjects & MOSSObjectsEnum.ContentTypes) == MOSSObjectsEnum.ContentTypes)
                {
                    TreeNode formTemplatesContentTypesNode = formTemplatesNode.Nodes.Add(SPSEResources.LibraryContentTypes);
                    formTemplatesContentTypesNode.Tag = SPSEResources.LibraryContentTypesLabel;
                    formTemplatesContentTypesNode.ImageIndex = 32;
                    formTemplatesContentTypesNode.SelectedImageIndex = 32;
                }

                if ((MOSSObjects & MOSSObjectsEnum.Columns) == MOSSObjectsEnum.Columns)
                {
                    TreeNode formTemplatesColumnsNode = formTemplatesNode.Nodes.Add(SPSEResources.LibraryColumns);
                    formTemplatesColumnsNode.Tag = SPSEResources.LibraryColumnsLabel;
                    formTemplatesColumnsNode.ImageIndex = 31;
                    formTemplatesColumnsNode.SelectedImageIndex = 31;
                }

            }

            // Pumping the message loop lets the form repaint and respond while the web's lists are
            // enumerated. It also means UI events can run before this method has finished building
            // the node.
            if (fEnableApplicationDoEvents == true)
                Application.DoEvents();

            // Each list goes to BindList with no existing node: document libraries under
            // libraryRootNode, all other base types under listSummaryNode. Either parent may be
            // null when its bit is off, and BindList then skips the list.
            foreach (SPList list in web.Lists)
            {
                if (list.BaseType == SPBaseType.DocumentLibrary)
                    BindList(list, libraryRootNode, null);
                else
                    BindList(list, listSummaryNode, null);

                if (fEnableApplicationDoEvents == true)
                    Application.DoEvents();
            }

            if ((MOSSObjects & MOSSObjectsEnum.EventHandlers) == MOSSObjectsEnum.EventHandlers)
            {
                TreeNode eventHandlersNode = webNode.Nodes.Add(SPSEResources.WorkflowEventHandlersLabel);
                eventHandlersNode.Tag = SPSEResources.WorkflowEventHandlers;
                eventHandlersNode.ImageIndex = 0;
                eventHandlersNode.SelectedImageIndex = 0;
            }

            if ((MOSSObjects & MOSSObjectsEnum.ContentTypes) == MOSSObjectsEnum.ContentTypes)
            {
                TreeNode contentTypesNode = webNode.Nodes.Add(SPSEResources.LibraryContentTypes);
                contentTypesNode.Tag = SPSEResources.ContentTypes;
                contentTypesNode.ImageIndex = 32;
                contentTypesNode.SelectedImageIndex = 32;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Columns) == MOSSObjectsEnum.Columns)
            {
                TreeNode columnsNode = webNode.Nodes.Add(SPSEResources.LibraryColumns);
                columnsNode.Tag = SPSEResources.Columns;
                columnsNode.ImageIndex = 31;
                columnsNode.SelectedImageIndex = 31;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Users) == MOSSObjectsEnum.Users)
            {
                // Three user nodes show the counts of web.Users, web.AllUsers and web.SiteUsers.
                // Each has a distinct Tag string, so the three can be told apart even though they
                // share image 25.
                TreeNode usersNode = webNode.Nodes.Add(string.Format(SPSEResources.UserCount, web.Users.Count));
                usersNode.Tag = SPSEResources.WebUserTag;
                usersNode.ImageIndex = 25;
                usersNode.SelectedImageIndex = 25;

                usersNode = webNode.Nodes.Add(string.Format(SPSEResources.AllUserCount, web.AllUsers.Count));
                usersNode.Tag = SPSEResources.AllUsers;
                usersNode.ImageIndex = 25;
                usersNode.SelectedImageIndex = 25;

                usersNode = webNode.Nodes.Add(string.Format(SPSEResources.SiteUserCount, web.SiteUsers.Count));
                usersNode.Tag = SPSEResources.SiteUsers;
                usersNode.ImageIndex = 25;
                usersNode.SelectedImageIndex = 25;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Groups) == MOSSObjectsEnum.Groups)
            {
                // A root web reads web.Groups and any other web reads web.SiteGroups, so the count
                // shown for a subsite comes from the site collection's groups.
                SPGroupCollection groups = web.Groups;
                if (!web.IsRootWeb)
                    groups = web.SiteGroups;

                TreeNode groupsNode = webNode.Nodes.Add(string.Format(SPSEResources.GroupCount, groups.Count));
                groupsNode.Tag = SPSEResources.Groups;
                groupsNode.ImageIndex = 26;
                groupsNode.SelectedImageIndex = 26;
            }

            // The Subsites node is added only when the web has at least one child web and the
            // SubSites bit is set; its label carries the count.
            if ((web.Webs.Count > 0) && ((MOSSObjects & MOSSObjectsEnum.SubSites) == MOSSObjectsEnum.SubSites))
            {
                TreeNode subSitesNode = webNode.Nodes.Add(string.Format(SPSEResources.SubSitesCount, web.Webs.Count));
                subSitesNode.Tag = SPSEResources.SubSitesTag;
                subSitesNode.ImageIndex = 28;
                subSitesNode.SelectedImageIndex = 28;

                // Recursion into subsites stops once the depth reaches fMaxSubSiteLevelAutoRetrieve; the Subsites node is
                // still added at that depth, just with no children under it.
                if (level < fMaxSubSiteLevelAutoRetrieve)
                {
                    // The current DoEvents setting is saved and later restored, so switching it
                    // off for a large collection affects only this subtree. Example: 11 subsites
                    // disable pumping for the whole recursion below, and 101 subsites also prompt
                    // the user first.
                    bool saved = fEnableApplicationDoEvents;
                    SPWebCollection webs = web.Webs;

                    if (webs.Count > 10)
                        fEnableApplicationDoEvents = false;

                    bool addWebs = true;

                    // Above 100 subsites the user is asked whether to load them. Answering No
                    // leaves the Subsites node showing its count but with no children.
                    if (webs.Count > 100)
                    {
                        if (MessageBox.Show(SPSEResources.SubSites1 + webs.Count.ToString() + SPSEResources.SubSites2, string.Empty, MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            addWebs = false;
                        }
                    }

                    if (addWebs == true)
                        AddWebs(subSitesNode, webs, level + 1);

                    // The saved setting is restored whether or not the subsites were loaded.
                    fEnableApplicationDoEvents = saved;
                }
            }

            if ((MOSSObjects & MOSSObjectsEnum.Features) == MOSSObjectsEnum.Features)
            {
                TreeNode featuresNode = webNode.Nodes.Add(SPSEResources.FeaturesLabel);
                featuresNode.Tag = SPSEResources.FeaturesLabel;
                featuresNode.ImageIndex = 23;
                featuresNode.SelectedImageIndex = 23;
            }

            //Properties
            if ((MOSSObjects & MOSSObjectsEnum.Properties) == MOSSObjectsEnum.Properties)
            {
                TreeNode propertiesNode = webNode.Nodes.Add(SPSEResources.WebPropertiesLabel);
                propertiesNode.Tag = SPSEResources.WebProperties;
                propertiesNode.ImageIndex = 6;
                propertiesNode.SelectedImageIndex = 6;
            }

            //Alerts
            if ((MOSSObjects & MOSSObjectsEnum.Alerts) == MOSSObjectsEnum.Alerts)
            {
                // Alerts and taxonomy nodes are plain placeholders whose Tag is the same resource
                // string as their label.
                TreeNode propertiesNode = webNode.Nodes.Add(SPSEResources.AlertsLabel);
                propertiesNode.Tag = SPSEResources.AlertsLabel;
                propertiesNode.ImageIndex = 0;
                propertiesNode.SelectedImageIndex = 0;
            }

            //Taxonomy
            if ((MOSSObjects & MOSSObjectsEnum.Taxonomy) == MOSSObjectsEnum.Taxonomy)
            {
                TreeNode taxonomyNode = webNode.Nodes.Add(SPSEResources.TaxonomySessionsLabel);
                taxonomyNode.Tag = SPSEResources.TaxonomySessionsLabel;
                taxonomyNode.ImageIndex = 0;
                taxonomyNode.SelectedImageIndex = 0;
            }

            if (fEnableApplicationDoEvents == true)
                Application.DoEvents();
        }

        /// <summary>
        /// Adds each web of the collection at the same level, in the URL order returned by
        /// SortWebs. Each web is fetched again from the collection by its Guid. An exception for
        /// one web is shown in a message box and the loop moves on, so one failing subsite does not
        /// stop its siblings.
        /// </summary>
        protected void AddWebs(TreeNode sitesNode, SPWebCollection webs, int level)
        {
            foreach (KeyValuePair<string, Guid> urlFromCollection in SortWebs(webs))
            {
                try
                {
                    SPWeb web = webs[urlFromCollection.Value];
                    AddWebs(sitesNode, web, level);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Adds or reuses a node for one list and appends placeholder children chosen by
        /// MOSSObjects. When existingListNode is given, its text is kept and only its color, Tag,
        /// image and children are set. Otherwise a new node is added under listsNode.
        /// </summary>
        protected void BindList(SPList list, TreeNode listsNode, TreeNode existingListNode)
        {
            // Early exit trace: when the Libraries bit is set, this test is always false. When
            // that bit is clear, document libraries always return here, and other lists return
            // unless the Lists bit is set.
            if (((list.BaseType == SPBaseType.DocumentLibrary) || ((MOSSObjects & MOSSObjectsEnum.Lists) != MOSSObjectsEnum.Lists)) && ((MOSSObjects & MOSSObjectsEnum.Libraries) != MOSSObjectsEnum.Libraries))
                return;

            // With neither a parent nor a node to reuse, there is nowhere to bind, so the list is
            // skipped. AddWebs passes a null parent when the matching Lists or Libraries bit is
            // off.
            if ((existingListNode == null) && (listsNode == null))
                return;

            // itemType prefixes the Tag strings of the child nodes below. This way the same child
            // kind is tagged differently for libraries (FilesCaps) and for other lists
            // (ItemsCapsLabel).
            string itemType = SPSEResources.ItemsCapsLabel;

            TreeNode listNode = null;

            if (existingListNode != null)
                listNode = existingListNode;
            else
                listNode = listsNode.Nodes.Add(string.Format(SPSEResources.FormTemplatesLabel, list.Title, list.ItemCount, (list.Hidden) ? SPSEResources.HiddenSuffix : string.Empty));

            if (list.Hidden == true)
                listNode.ForeColor = Color.Gray;

            listNode.Tag = list;
            listNode.ImageIndex = 12;
            listNode.SelectedImageIndex = 12;

            // Only document libraries get the Files placeholder.
            if (list.BaseType == SPBaseType.DocumentLibrary)
            {
                itemType = SPSEResources.FilesCaps;

                if ((MOSSObjects & MOSSObjectsEnum.Files) == MOSSObjectsEnum.Files)
                {
                    TreeNode filesNode = listNode.Nodes.Add(SPSEResources.FilesLabelPlural);
                    filesNode.Tag = SPSEResources.FilesLabelPlural;
                    filesNode.ImageIndex = 0;
                    filesNode.SelectedImageIndex = 0;
                }
            }

            if ((MOSSObjects & MOSSObjectsEnum.Items) == MOSSObjectsEnum.Items)
            {
                TreeNode itemsNode = listNode.Nodes.Add(SPSEResources.Items);
                itemsNode.Tag = SPSEResources.Items;
                itemsNode.ImageIndex = 0;
                itemsNode.SelectedImageIndex = 0;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Folders) == MOSSObjectsEnum.Folders)
            {
                TreeNode foldersNode = listNode.Nodes.Add(SPSEResources.Folders);
                // Unlike the other child nodes, the Folders node carries the list's RootFolder
                // object as its Tag instead of a marker string.
                foldersNode.Tag = list.RootFolder;
                foldersNode.ImageIndex = 0;
                foldersNode.SelectedImageIndex = 0;
            }


            if ((MOSSObjects & MOSSObjectsEnum.Forms) == MOSSObjectsEnum.Forms)
            {
                TreeNode FormsNode = listNode.Nodes.Add(SPSEResources.Forms);
                // Example: for a document library this Tag is FilesCaps followed by FormsCaps, and
                // for any other list it is ItemsCapsLabel followed by FormsCaps.
                FormsNode.Tag = itemType + SPSEResources.FormsCaps;
                FormsNode.ImageIndex = 33;
                FormsNode.SelectedImageIndex = 33;
            }

            if ((MOSSObjects & MOSSObjectsEnum.EventHandlers) == MOSSObjectsEnum.EventHandlers)
            {
                TreeNode eventHandlersNode = listNode.Nodes.Add(SPSEResources.WorkflowEventHandlersLabel);
                eventHandlersNode.Tag = itemType + SPSEResources.EventHandlersCaps;
                eventHandlersNode.ImageIndex = 0;
                eventHandlersNode.SelectedImageIndex = 0;
            }

            if ((MOSSObjects & MOSSObjectsEnum.ContentTypes) == MOSSObjectsEnum.ContentTypes)
            {
                TreeNode contentTypesNode = listNode.Nodes.Add(SPSEResources.LibraryContentTypes);
                contentTypesNode.Tag = itemType + SPSEResources.ContentTypesCapsLabel;
                contentTypesNode.ImageIndex = 32;
                contentTypesNode.SelectedImageIndex = 32;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Columns) == MOSSObjectsEnum.Columns)
            {
                TreeNode columnsNode = listNode.Nodes.Add(SPSEResources.LibraryColumns);
                columnsNode.Tag = itemType + SPSEResources.ColumnsCaps;
                columnsNode.ImageIndex = 31;
                columnsNode.SelectedImageIndex = 31;
            }

            if ((MOSSObjects & MOSSObjectsEnum.WorkflowAssociations) == MOSSObjectsEnum.WorkflowAssociations)
            {
                TreeNode workflowsNode = listNode.Nodes.Add(SPSEResources.WorkflowAssociations);
                workflowsNode.Tag = itemType + SPSEResources.WorkflowAssociationsCaps;
                workflowsNode.ImageIndex = 35;
                workflowsNode.SelectedImageIndex = 35;
            }

            if ((MOSSObjects & MOSSObjectsEnum.Properties) == MOSSObjectsEnum.Properties)
            {
                TreeNode propertiesNode = listNode.Nodes.Add(SPSEResources.ListPropertiesLabel);
                propertiesNode.Tag = itemType + SPSEResources.ListProperties;
                propertiesNode.ImageIndex = 6;
                propertiesNode.SelectedImageIndex = 6;
            }
        }

        /// <summary>
        /// Web service counterpart of AddWebs. It builds a node for the web at webUrl using
        /// WSWrapper calls with the stored credentials. It always adds lists, libraries, event
        /// handlers, content types and columns nodes, with no MOSSObjects test and no subsite
        /// recursion. Its nodes are tagged with strings, the URL or a list title, rather than
        /// SharePoint objects.
        /// </summary>
        protected void AddWebsWS(TreeNode sitesNode, string webUrl, int level)
        {
            XmlNode web = WSWrapper.GetWeb(webUrl, credentials);

            TreeNode webNode = sitesNode.Nodes.Add(WSWrapper.GetTitle(webUrl, credentials));
            webNode.Tag = webUrl;
            webNode.ImageIndex = 1;
            webNode.SelectedImageIndex = 1;

            TreeNode listRootNode = webNode.Nodes.Add(SPSEResources.Lists);
            listRootNode.Tag = SPSEResources.Lists;

            TreeNode librariesRootNode = webNode.Nodes.Add(SPSEResources.Libraries);

            //Lists
            if (fEnableApplicationDoEvents == true)
                Application.DoEvents();

            // The returned list collection is copied into a fresh XmlDocument so its NameTable can
            // back a namespace manager. The S prefix is bound before the GetListRowsXPATH query
            // runs. A null result adds no list nodes, but the nodes after this block are still
            // added.
            XmlDocument document = new XmlDocument();
            XmlNode listCollection = WSWrapper.GetLists(webUrl, credentials);
            if (listCollection != null)
            {
                document.LoadXml(listCollection.OuterXml);
                XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
                namespaces.AddNamespace(SPSEResources.S, SPSEResources.HTTP_SHAREPOINT_MICROSOFT_COM_SOAP_DIRECTORY_SOAPDIRECTORY_);

                XmlNodeList lists = document.SelectNodes(SPSEResources.GetListRowsXPATH, namespaces);
                foreach (XmlNode list in lists)
                {
                    // Each row must carry the TITLE, ITEMCOUNT, HIDDEN and BASETYPE attributes.
                    // GetNamedItem returns null for a missing one, and reading Value then throws
                    // out of this method.
                    string title = list.Attributes.GetNamedItem(SPSEResources.TITLE).Value;
                    string items = list.Attributes.GetNamedItem(SPSEResources.ITEMCOUNT).Value;
                    string hidden = list.Attributes.GetNamedItem(SPSEResources.HIDDEN).Value;

                    string baseType = list.Attributes.GetNamedItem(SPSEResources.BASETYPE).Value;
                    // The row's base type is compared as text against SPBaseType.DocumentLibrary
                    // formatted with the SPSEResources.D format string. A match goes under the
                    // libraries node with image 12; anything else goes under the lists node with
                    // image 11.
                    if (baseType != SPBaseType.DocumentLibrary.ToString(SPSEResources.D))
                    {
                        // HIDDEN is lowercased before it is compared with SPSEResources.True, both
                        // for the suffix and for the gray color.
                        TreeNode listNode = listRootNode.Nodes.Add(string.Format(SPSEResources.FormTemplatesLabel, title, items, (hidden.ToLower() == SPSEResources.True) ? SPSEResources.HiddenSuffix : string.Empty));

                        if (hidden.ToLower() == SPSEResources.True)
                            listNode.ForeColor = Color.Gray;

                        listNode.Tag = title;
                        listNode.ImageIndex = 11;
                        listNode.SelectedImageIndex = 11;
                    }
                    else
                    {
                        TreeNode listNode = librariesRootNode.Nodes.Add(string.Format(SPSEResources.FormTemplatesLabel, title, items, (hidden.ToLower() == SPSEResources.True) ? SPSEResources.HiddenSuffix : string.Empty));

                        if (hidden.ToLower() == SPSEResources.True)
                            listNode.ForeColor = Color.Gray;

                        listNode.Tag = title;
                        listNode.ImageIndex = 12;
                        listNode.SelectedImageIndex = 12;
                    }

                    if (fEnableApplicationDoEvents == true)
                        Application.DoEvents();
                }
            }

            // These three nodes are added even when GetLists returned null. Their Tags match the
            // object-model version's web-level nodes, but all of them use image 0.
            TreeNode eventHandlersNode = webNode.Nodes.Add(SPSEResources.WorkflowEventHandlersLabel);
            eventHandlersNode.Tag = SPSEResources.WorkflowEventHandlers;
            eventHandlersNode.ImageIndex = 0;
            eventHandlersNode.SelectedImageIndex = 0;

            TreeNode contentTypesNode = webNode.Nodes.Add(SPSEResources.LibraryContentTypes);
            contentTypesNode.Tag = SPSEResources.ContentTypes;
            contentTypesNode.ImageIndex = 0;
            contentTypesNode.SelectedImageIndex = 0;

            TreeNode columnsNode = webNode.Nodes.Add(SPSEResources.LibraryColumns);
            columnsNode.Tag = SPSEResources.Columns;
            columnsNode.ImageIndex = 0;
            columnsNode.SelectedImageIndex = 0;

            if (fEnableApplicationDoEvents == true)
                Application.DoEvents();
        }

        /// <summary>
        /// Groups the object-model fields by their Group into a SortedList, so groups come out
        /// ordered by name and, within each FieldGroup, fields ordered by key. Each key maps to the
        /// field's Id as a string, which BindColumns turns back into a Guid to fetch the field.
        /// </summary>
        protected SortedList<string, FieldGroup> SortFieldGroups(SPFieldCollection fields)
        {
            SortedList<string, FieldGroup> groups = new SortedList<string, FieldGroup>();

            foreach (object field in fields)
            {
                try
                {
                    // A non-SPField entry makes f null, and the f.Group access then throws. The
                    // outer catch logs that with GroupCastFailed and moves on to the next entry.
                    SPField f = field as SPField;

                    if (!groups.ContainsKey(f.Group))
                    {
                        groups.Add(f.Group, new FieldGroup(f.Group));
                    }

                    try
                    {
                        // Key choice: the title is used first. On a title clash, the StaticName is
                        // used, or StaticName_Id when the StaticName equals the title. Example:
                        // two fields titled Status, the second with StaticName Status, give the
                        // keys Status and Status_ followed by the second field's Guid. A key that
                        // still clashes makes Add throw, and the inner catch logs that field
                        // without stopping the loop.
                        if (groups[f.Group].Fields.ContainsKey(f.Title))
                        {
                            if (f.Title != f.StaticName)
                                groups[f.Group].Fields.Add(f.StaticName, f.Id.ToString());
                            else
                                groups[f.Group].Fields.Add(f.StaticName + "_" + f.Id.ToString(), f.Id.ToString());
                        }
                        else
                            groups[f.Group].Fields.Add(f.Title, f.Id.ToString());
                    }
                    catch (Exception ex)
                    {
                        LogError(null, string.Format(SPSEResources.Group_Field_FMT, f.Group, f.Title, ex.ToString()), EventLogEntryType.Error);
                    }
                }
                catch (Exception ex)
                {
                    LogError(null, string.Format(SPSEResources.GroupCastFailed, ex.ToString()), EventLogEntryType.Error);
                }
            }

            return groups;
        }

        /// <summary>
        /// Web service counterpart of SortFieldGroups for column XML nodes. The name is
        /// DISPLAYNAME, else NAME, else empty; the group is GROUP or empty, so ungrouped columns
        /// collect under the empty-string key. Key and value are both the name, and a repeated name
        /// within a group is only written to debug output and dropped.
        /// </summary>
        protected SortedList<string, FieldGroup> SortFieldGroupsWS(XmlNodeList cols)
        {
            SortedList<string, FieldGroup> fieldGroups = new SortedList<string, FieldGroup>();

            foreach (XmlNode col in cols)
            {
                XmlNode attr = col.Attributes.GetNamedItem(SPSEResources.DISPLAYNAME);
                string name = string.Empty;
                string group = string.Empty;

                if (attr != null)
                    name = attr.Value;
                else
                {
                    attr = col.Attributes.GetNamedItem(SPSEResources.NAME);
                    if (attr != null)
                        name = attr.Value;
                }

                attr = col.Attributes.GetNamedItem(SPSEResources.GROUP);
                if (attr != null)
                    group = attr.Value;

                if (!fieldGroups.ContainsKey(group))
                {
                    fieldGroups.Add(group, new FieldGroup(group));
                }
                
                try
                {
                    fieldGroups[group].Fields.Add(name, name);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(string.Format(SPSEResources.Group_Field_FMT, group, name, ex.ToString()));
                }
            }

            return fieldGroups;
        }

        /// <summary>
        /// Groups content types by Group, keyed and valued by Name. A second content type with the
        /// same name in one group throws on Add and is reported only through Debug.WriteLine.
        /// </summary>
        protected SortedList<string, ContentTypeGroup> SortContentTypeGroups(SPContentTypeCollection cts)
        {
            SortedList<string, ContentTypeGroup> groups = new SortedList<string, ContentTypeGroup>();

            foreach (SPContentType ct in cts)
            {
                if (!groups.ContainsKey(ct.Group))
                {
                    groups.Add(ct.Group, new ContentTypeGroup(ct.Group));
                }
                
                try
                {
                    groups[ct.Group].ContentTypes.Add(ct.Name, ct.Name);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(string.Format(SPSEResources.Group_Field_FMT, ct.Group, ct.Name, ex.ToString()));
                }
            }

            return groups;
        }

        /// <summary>
        /// XML version of SortContentTypeGroups. Every node must have both NAME and GROUP
        /// attributes, unlike SortFieldGroupsWS, which falls back to empty strings.
        /// </summary>
        protected SortedList<string, ContentTypeGroup> SortContentTypeGroupsWS(XmlNodeList cts)
        {
            SortedList<string, ContentTypeGroup> contentTypeGroups = new SortedList<string, ContentTypeGroup>();

            foreach (XmlNode ct in cts)
            {
                string name = ct.Attributes.GetNamedItem(SPSEResources.NAME).Value;
                string group = ct.Attributes.GetNamedItem(SPSEResources.GROUP).Value;

                if (!contentTypeGroups.ContainsKey(group))
                {
                    contentTypeGroups.Add(group, new ContentTypeGroup(group));
                }
                try
                {
                    contentTypeGroups[group].ContentTypes.Add(name, name);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(string.Format(SPSEResources.Group_Field_FMT, group, name, ex.ToString()));
                }
            }

            return contentTypeGroups;
        }

        /// <summary>
        /// Maps each web's URL to its ID in a SortedList, so callers visit webs ordered by URL. A
        /// repeated URL keeps the first entry and shows DuplicateWebFMT with the title, URL and ID
        /// of the later web. An exception while reading a web is shown, and that web is left out.
        /// </summary>
        protected SortedList<string, Guid> SortWebs(SPWebCollection webs)
        {
            SortedList<string, Guid> webUrls = new SortedList<string, Guid>();

            foreach (SPWeb web in webs)
            {
                try
                {
                    if (!webUrls.ContainsKey(web.Url))
                    {
                        webUrls.Add(web.Url, web.ID);
                    }
                    else
                        MessageBox.Show(string.Format(SPSEResources.DuplicateWebFMT, web.Title, web.Url, web.ID));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }

            return webUrls;
        }

        /// <summary>
        /// Fills columnsNode with one child per field group from rootWeb.Fields and one grandchild
        /// per field. It also rebuilds fieldsWrapperList so it holds a FieldWrapper for each field
        /// that was bound. Errors for single fields are gathered and shown together at the end. Any
        /// other failure shows AddingColumns with the exception and leaves the nodes added so far
        /// in place.
        /// </summary>
        protected void BindColumns(SPWeb rootWeb, TreeNode columnsNode)
        {
            try
            {
                StringBuilder errBuilder = new StringBuilder();
                // The shared list is emptied first, so repeated binding does not accumulate
                // wrappers from earlier calls.
                if (fieldsWrapperList.Count > 0)
                    fieldsWrapperList.Clear();

                // Iterate through the columns
                foreach (KeyValuePair<string, FieldGroup> fieldGroup in SortFieldGroups(rootWeb.Fields))
                {

                    TreeNode fieldGroupNode = columnsNode.Nodes.Add(fieldGroup.Value.GroupName);
                    // Group nodes are tagged with the ContentTypeColumnGroup marker string rather
                    // than an object.
                    fieldGroupNode.Tag = SPSEResources.ContentTypeColumnGroup;
                    fieldGroupNode.ImageIndex = 0;
                    fieldGroupNode.SelectedImageIndex = 0;

                    foreach (KeyValuePair<string, string> field in fieldGroup.Value.Fields)
                        try
                        {
                            // The stored Id string is turned back into a Guid to fetch the field.
                            // A failure here or in the steps below skips only this field and
                            // appends its exception to errBuilder.
                            SPField fld = rootWeb.Fields[new Guid(field.Value)];

                            // The node text combines the field's title with its StaticName, so
                            // fields that share a display title stay distinguishable.
                            TreeNode colNode = fieldGroupNode.Nodes.Add(string.Format(SPSEResources.InternalColumnNode, fld.Title, fld.StaticName));
                            colNode.Tag = fld;
                            colNode.ImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;
                            colNode.SelectedImageIndex = (int)Helper.Utils.Enumerations.ImageIndex.Field;

                            // The wrapper is added only after the node was created, so
                            // fieldsWrapperList matches the fields that appear in the tree.
                            fieldsWrapperList.Add(new WrapperClasses.FieldWrapper(fld, true));

                            if (fEnableApplicationDoEvents == true)
                                Application.DoEvents();
                        }
                        catch (Exception ex)
                        {
                            errBuilder.AppendFormat(SPSEResources.AdditionalCRLF_FMT, ex.ToString());
                        }

                    if (fEnableApplicationDoEvents == true)
                        Application.DoEvents();
                }

                // Per-field errors are shown in a single message box after all groups, rather than
                // one box per field.
                if (errBuilder.Length > 0)
                    MessageBox.Show(errBuilder.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format(SPSEResources.AddingColumns, ex.ToString()));
            }
        }
    }

    #endregion MOSS Objects
}
