/*
 * Imports content types and lists from XML into the SharePoint web shown in the tree, and deletes
 * the SharePoint objects behind tree nodes. Both import methods read the SPWeb from the Tag of the
 * selected node's parent and walk the child elements of the document's root in order. Remove
 * either loops over checkedNodes in batch mode or handles the selected node alone. It dispatches
 * on each node's Tag to a Remove helper that records start and end times in an ExecutionData and
 * reports success as a bool. Errors are mostly shown in message boxes rather than thrown, and the
 * wait cursor set on entry is reset to the default in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.SharePoint;
using System.Reflection;
using Microsoft.SharePoint.UserCode;
using System.Xml;
using Microsoft.SharePoint.WebControls;
using MOSSControls.SPSiteExplorerEntities;
using System.Data.SqlClient;
using Microsoft.SharePoint.Administration;

namespace MOSSControls
{
    public partial class SPSiteExplorer : UserControl
    {
        /// <summary>
        /// Creates one content type per child element of the root, in document order, in the web
        /// above the selected node. It acts only when the selected node is a content type category
        /// node whose parent holds an SPWeb; otherwise it returns without a message. In preview
        /// mode each type and its field links are built in memory and never added, so preview only
        /// checks that the file can be read. A parent type found by name must come earlier in the
        /// file than the types that derive from it.
        /// </summary>
        public void ImportContentType(XmlDocument doc, bool preview)
        {
            // Stays null unless the parent node's Tag is an SPWeb, and then the import does
            // nothing.
            SPWeb web = null;
            try
            {
                // Tag is compared by its ToString text. A selected node with a null Tag throws
                // here, and the outer catch shows the error.
                if (treeView.SelectedNode != null && (treeView.SelectedNode.Tag.ToString() == ("spcontenttype") || treeView.SelectedNode.Tag.ToString() == ("SPAvailableContentTypes")))
                {
                    // The finally block below resets the cursor even when the import fails part
                    // way.
                    Cursor.Current = Cursors.WaitCursor;

                    if (treeView.SelectedNode.Parent.Tag is SPWeb)
                        web = ((SPWeb)treeView.SelectedNode.Parent.Tag);

                    if (web != null)
                    {

                        // The foreach casts every child node to XmlElement, so a comment or text
                        // node directly under the root throws and ends the import through the
                        // outer catch.
                        foreach (XmlElement node in doc.DocumentElement.ChildNodes)
                        {
                            // A SchemaXML export wraps each type's schema in a ContentType element.
                            XmlElement element = node.FirstChild != null && node.FirstChild.Name == node.Name ? (XmlElement)node.FirstChild : node;
                            // The parent type is looked up by the Parent ID in the XML first; a file
                            // without Parent names it by the type's own ID, its parent's ID plus a
                            // suffix. The SPContentTypeId constructor throws on a malformed ID, and
                            // the outer catch reports that and stops the whole import.
                            SPContentTypeId parentId = element.Attributes["Parent"] != null ? new SPContentTypeId(element.Attributes["Parent"].Value) : new SPContentTypeId(element.Attributes["ID"].Value).Parent;
                            // The collection returns null when no available type has this ID. The
                            // name fallback below then gets its chance.
                            SPContentType contentTypeRef = web.AvailableContentTypes[parentId];
                            // Without ParentName, the parent's name is that of the file's type with
                            // the parent's ID, which this import has added before.
                            XmlAttribute parentName = element.Attributes["ParentName"];
                            // Once parentName is set it is no longer null, so the first matching
                            // ContentType element in the whole document wins. For example, with
                            // parentId 0x0101 an element with ID="0x0101" supplies its Name
                            // attribute.
                            foreach (XmlElement other in doc.GetElementsByTagName("ContentType"))
                                if (parentName == null && other.GetAttribute("ID") == parentId.ToString())
                                    parentName = other.Attributes["Name"];

                            // Any failure in the name lookup is turned into the version message
                            // below.
                            try
                            {
                                // The parent's name is only a fallback, used
                                // when the ID lookup found nothing.
                                if (parentName != null && contentTypeRef == null)
                                    contentTypeRef = web.AvailableContentTypes[parentName.Value];
                            }
                            catch (Exception)
                            {
                                // The new exception leaves the loop and is shown by the outer
                                // catch, so the elements after this one are not imported.
                                throw new Exception(string.Format("Could not find the content type reference: {0}. Ensure that the platform that you are importing the definition from is at least the same version as the platform that you are importing into.", parentName.Value));
                            }

                            // The type is only built in memory here against web.ContentTypes. It
                            // exists on the site only after the Add below succeeds.
                            SPContentType type = new SPContentType(contentTypeRef, web.ContentTypes, element.Attributes["Name"].Value);
                            // Set only after a successful Add, so Update is only called on a type
                            // that the collection accepted.
                            bool updated = false;

                            // An empty Name attribute skips this element. Description and Group
                            // are then required, and a missing one fails the whole import through
                            // the outer catch. Sealed, Hidden and ReadOnly keep the new type's
                            // defaults where the file does not carry them.
                            if (element.Attributes["Name"].Value.Length > 0)
                            {
                                type.Description = element.Attributes["Description"].Value;
                                type.Group = element.Attributes["Group"].Value;
                                // bool.Parse takes "true" or "false" in any letter case. Any other
                                // text throws, and the outer catch stops the import.
                                if (element.Attributes["Sealed"] != null)
                                    type.Sealed = bool.Parse(element.Attributes["Sealed"].Value);
                                if (element.Attributes["Hidden"] != null)
                                    type.Hidden = bool.Parse(element.Attributes["Hidden"].Value);
                                if (element.Attributes["ReadOnly"] != null)
                                    type.ReadOnly = bool.Parse(element.Attributes["ReadOnly"].Value);



                                // The type is added before its field links are attached, and
                                // Update(true) below then saves those links.
                                if (!preview)
                                {
                                    try
                                    {
                                        // A failed Add is shown, and the loop moves on with
                                        // updated still false. The links are then built but never
                                        // saved.
                                        web.ContentTypes.Add(type);
                                        updated = true;
                                    }

                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.ToString());
                                    }
                                }

                                // Field links are only read when the element has children; a type
                                // without them keeps what it inherits from its parent.
                                if (element.ChildNodes.Count > 0)
                                {
                                    // A schema's Fields element, else the first child element, is
                                    // read as the field link container. Other children are ignored.
                                    foreach (XmlElement fieldLink in (element["Fields"] ?? element.ChildNodes[0]).ChildNodes)
                                    {
                                        // Links are matched by the field's internal name among the
                                        // web's available fields. Names the web does not know are
                                        // skipped without a message.
                                        if (web.AvailableFields.ContainsField(fieldLink.Attributes["Name"].Value))
                                        {
                                            SPFieldLink flink = new SPFieldLink(web.AvailableFields.GetField(fieldLink.Attributes["Name"].Value));

                                            // DisplayName is required. A missing attribute throws,
                                            // and the outer catch ends the whole import.
                                            flink.DisplayName = fieldLink.Attributes["DisplayName"].Value;

                                            // A missing or unparsable Required or Hidden value
                                            // leaves the link's default, and a failed
                                            // FieldLinks.Add (for example a duplicate field) is
                                            // ignored.
                                            try { flink.Required = bool.Parse(fieldLink.Attributes["Required"].Value); }
                                            catch { }
                                            try { flink.Hidden = bool.Parse(fieldLink.Attributes["Hidden"].Value); }
                                            catch { }
                                            try { type.FieldLinks.Add(flink); }
                                            catch { }
                                        }
                                    }
                                }

                                // Both conditions are needed: preview never writes, and a type
                                // whose Add failed is not updated.
                                if (!preview && updated)
                                {

                                    try
                                    {
                                        // The true argument pushes the changes down to content
                                        // types that inherit from this one.
                                        type.Update(true);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.ToString());
                                    }
                                }
                            }
                            else
                                MessageBox.Show(string.Format("Unable to import the following content type defintion without a valid Name attribute:{0}", element.OuterXml));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Shows any error that escapes the per-element handling, and that error also stops
                // the elements still left in the loop.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Creates lists in the web above the selected node when that node is tagged "SPList". In
        /// preview mode the loop body is skipped, so nothing is created or checked. It reads two
        /// formats. In a SchemaXML export the list is created from its template type, and the
        /// schema's fields are added to it. A flat List element is instead created from a template
        /// looked up by BaseTemplate and language, then given its settings and content types. A
        /// failure in the flat format is shown and only that element is skipped. An error outside
        /// those inner catches ends the import.
        /// </summary>
        public void ImportList(XmlDocument doc, bool preview)
        {
            SPWeb web = null;
            try
            {
                if (treeView.SelectedNode != null && treeView.SelectedNode.Tag.ToString() == ("SPList"))
                {
                    Cursor.Current = Cursors.WaitCursor;

                    if (treeView.SelectedNode.Parent.Tag is SPWeb)
                        web = ((SPWeb)treeView.SelectedNode.Parent.Tag);

                    if (web != null)
                    {
                        // As in ImportContentType, every root child must be an element, or the
                        // cast throws and ends the import.
                        foreach (XmlElement element in doc.DocumentElement.ChildNodes)
                        {
                            if (!preview)
                            {
                                // A SchemaXML export wraps the list's schema in a List element: the
                                // list is created from its title, description and template, and gets
                                // the fields its schema lists.
                                if (element.FirstChild != null && element.FirstChild.Name == element.Name)
                                {
                                    // The schema path has no inner catch, so a bad ServerTemplate,
                                    // a missing Fields element or a failed Add ends the whole
                                    // import.
                                    XmlElement schema = (XmlElement)element.FirstChild;
                                    // Lists.Add returns the new list's Guid, which is used at once
                                    // to fetch the list. The integer is cast to the enum
                                    // unchecked; for example "100" gives GenericList.
                                    SPList created = web.Lists[web.Lists.Add(schema.GetAttribute("Title"), schema.GetAttribute("Description"), (SPListTemplateType)int.Parse(schema.GetAttribute("ServerTemplate")))];
                                    // Fields the template already put on the new list are matched
                                    // by internal name and skipped, so they are not added twice.
                                    foreach (XmlElement field in schema["Fields"].ChildNodes)
                                        if (!created.Fields.ContainsField(field.GetAttribute("Name")))
                                            created.Fields.AddFieldAsXml(field.OuterXml.Replace(String.Format("xmlns=\"{0}\"", field.NamespaceURI), ""));
                                    // The schema format skips all the flat-format handling below,
                                    // including the list settings and content types.
                                    continue;
                                }
                                // Guid.Empty marks "not created". It stays empty if the template
                                // is missing or Add throws, which skips all the configuration
                                // below.
                                Guid guid = new Guid();
                                try
                                {
                                    SPListTemplate template = null;
                                    // The key comes from GetListTemplate, which is given the
                                    // parsed BaseTemplate and the web's language, and it indexes
                                    // web.ListTemplates below.
                                    string templateKey = GetListTemplate(int.Parse(element.Attributes["BaseTemplate"].Value), web.Language);
                                    try
                                    {
                                        // A missing key throws here. The message shows the number,
                                        // the key and the language, and template stays null, so no
                                        // list is created.
                                        template = web.ListTemplates[templateKey];
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show(string.Format("Unknown template type. Unable to find template for {0} (key: {1}, specified language: {2}).", element.Attributes["BaseTemplate"].Value, templateKey, web.Language));
                                    }

                                    if (template != null)
                                    {
                                        // With no Url attribute, the list goes under "Lists/" plus
                                        // its Title. For example, Title "Tasks" gives "Lists/Tasks".
                                        string url = "Lists/" + element.Attributes["Title"].Value;
                                        
                                        // Url, when present, replaces the "Lists/" default
                                        // entirely rather than being appended to it.
                                        if (element.Attributes["Url"] != null)
                                            url = element.Attributes["Url"].Value;

                                        // Title, Description, FeatureID and BaseTemplate are
                                        // required here. A missing one is reported by the catch
                                        // below, and this element is skipped.
                                        guid = web.Lists.Add(element.Attributes["Title"].Value, element.Attributes["Description"].Value, url, element.Attributes["FeatureID"].Value, int.Parse(element.Attributes["BaseTemplate"].Value), element.Attributes["BaseTemplate"].Value);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Reports the exception and the element's XML. guid stays
                                    // empty, so the loop moves on to the next element.
                                    MessageBox.Show(string.Format("{0}\r\nUnable to create a list defintion from the following string:{1}", ex.ToString(), element.OuterXml));
                                }


                                // Only a list created in this pass is configured.
                                if (guid != Guid.Empty)
                                {
                                    // The settings below stay in memory until list.Update is
                                    // called.
                                    SPList list = web.Lists[guid];

                                    // UseContentTypes is always read. Every other setting
                                    // below is applied only when its attribute is present.
                                    list.ContentTypesEnabled = bool.Parse(element.Attributes["UseContentTypes"].Value);

                                    // The QuickLaunchUrl attribute must hold boolean text, since
                                    // it is parsed into OnQuickLaunch.
                                    if (element.Attributes["QuickLaunchUrl"] != null)
                                        list.OnQuickLaunch = bool.Parse(element.Attributes["QuickLaunchUrl"].Value);

                                    if (element.Attributes["CreateNewFolders"] != null)
                                        list.EnableFolderCreation = bool.Parse(element.Attributes["CreateNewFolders"].Value);

                                    if (element.Attributes["Syndication"] != null)
                                        list.EnableSyndication = bool.Parse(element.Attributes["Syndication"].Value);

                                    if (element.Attributes["AllowEveryoneViewItems"] != null)
                                        list.AllowEveryoneViewItems = bool.Parse(element.Attributes["AllowEveryoneViewItems"].Value);

                                    if (element.Attributes["NoCrawl"] != null)
                                        list.NoCrawl = bool.Parse(element.Attributes["NoCrawl"].Value);

                                    if (element.Attributes["Attachments"] != null)
                                        list.EnableAttachments = bool.Parse(element.Attributes["Attachments"].Value);

                                    // Versioning is set before MinorVersioning, so both values are
                                    // in place on the list before Update saves them.
                                    if (element.Attributes["Versioning"] != null)
                                        list.EnableVersioning = bool.Parse(element.Attributes["Versioning"].Value);

                                    if (element.Attributes["MinorVersioning"] != null)
                                        list.EnableMinorVersions = bool.Parse(element.Attributes["MinorVersioning"].Value);

                                    if (element.Attributes["Moderation"] != null)
                                        list.EnableModeration = bool.Parse(element.Attributes["Moderation"].Value);

                                    if (element.Attributes["Checkout"] != null)
                                        list.ForceCheckout = bool.Parse(element.Attributes["Checkout"].Value);

                                    // The value is parsed as a DraftVisibilityType name or number.
                                    if (element.Attributes["DraftVersionVisibility"] != null)
                                        list.DraftVersionVisibility = (DraftVisibilityType)Enum.Parse(typeof(DraftVisibilityType), element.Attributes["DraftVersionVisibility"].Value);

                                    // Saves the property settings before the content types are
                                    // changed, and a second Update below saves those changes.
                                    list.Update(true);

                                    // Element children include any child element at all, not only
                                    // ContentTypes.
                                    if (element.ChildNodes.Count > 0)
                                    {
                                        // Any child element at all clears every content type the
                                        // template gave the list. This happens even if no
                                        // ContentTypes element follows.
                                        for (int i = list.ContentTypes.Count - 1; i >= 0; i--)
                                        {
                                            // The loop runs from the last index down so that
                                            // deletions do not shift indices still to be visited.
                                            // For example, a count of 3 deletes indices 2, 1 and
                                            // then 0.
                                            list.ContentTypes.Delete(list.ContentTypes[i].Id);
                                        }

                                        // Every child must be an element here too, or the cast
                                        // throws and the outer catch ends the import.
                                        foreach (XmlElement typesElement in element.ChildNodes)
                                        {
                                            // Only ContentTypes child elements are read. Other
                                            // children still trigger the clearing above.
                                            if (typesElement.Name == ("ContentTypes"))
                                            {
                                                foreach (XmlElement typeElement in typesElement.ChildNodes)
                                                {
                                                    try
                                                    {
                                                        SPContentType type = null;
                                                        try
                                                        {
                                                            // Content types are looked up by Name, not by ID. A
                                                            // lookup that throws is reported here, and one that
                                                            // yields null adds nothing.
                                                            type = web.AvailableContentTypes[typeElement.Attributes["Name"].Value];
                                                        }
                                                        catch (Exception)
                                                        {
                                                            MessageBox.Show(string.Format("Unknown content type. The content type {0} does not exist on the site that this list is to be imported into.", typeElement.OuterXml));
                                                        }
                                                        if (type != null)
                                                            list.ContentTypes.Add(type);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // Catches a missing Name attribute or a failed
                                                        // ContentTypes.Add, shows the element's XML and
                                                        // moves on to the next content type.
                                                        MessageBox.Show(string.Format("Missing \"ID\" attribute. Is the list definition current? Unable to import content type defintion: {0}", typeElement.OuterXml));
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Saves the content type changes made after the first Update.
                                    list.Update(true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside the inner catches also stops any elements still waiting in the
                // loop.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Writes a definition straight into the ContentTypeUsage table through SQL, using the
        /// "SharePoint" connection string from the application configuration. It first reads the
        /// field's scope from dbo.Fields, taking ScopeId or SiteId when ScopeId is null. It then
        /// sets Definition on the rows with that scope and the given content type ID. When no scope
        /// row is found nothing is written, and any error is shown in a message box and not
        /// rethrown.
        /// </summary>
        protected void UpdateFieldDefinition(SPField field, string contentTypeId, string definition)
        {
            try
            {
                // A missing "SharePoint" connection string makes the lookup fail, and the catch
                // below reports it.
                using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["SharePoint"].ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = conn;

                        // The field ID is placed into the query text after
                        // SqlUtilities.QuoteString. The later values go in as parameters.
                        cmd.CommandText =
                            string.Format("select Coalesce(ScopeId,SiteId) from dbo.Fields where FieldId = '{0}'",
                                SqlUtilities.QuoteString(field.Id.ToString()));

                        // ExecuteScalar gives null when no Fields row matches, which skips the
                        // update.
                        byte[] scopeId = (byte[])cmd.ExecuteScalar();

                        if (scopeId != null)
                        {
                            if (scopeId.Length > 0)
                            {
                                // The same command is reused. Its parameters are added only now,
                                // since the first query used none.
                                cmd.CommandText =
                                    "update dbo.ContentTypeUsage set Definition = @definition where ManagedContentTypeId = @scopeId and ContentTypeId = CONVERT(varbinary(512), @contentTypeId, 1)";

                                // The content type's ID ("0x...") is converted to the bytes its column holds.
                                cmd.Parameters.AddWithValue("@contentTypeId", contentTypeId);

                                // A null definition is written as SQL NULL rather than failing on
                                // a null parameter value.
                                cmd.Parameters.AddWithValue("@definition", (object)definition ?? DBNull.Value);

                                // The type is given explicitly as VarBinary so the byte array
                                // compares with the binary scope column.
                                SqlParameter param = cmd.Parameters.Add("@scopeId", System.Data.SqlDbType.VarBinary);

                                param.Value = scopeId;

                                int retVal = cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the site and web by ID under elevated privileges, then runs the settings library
        /// query for the given field. The SPSite and SPWeb are created inside the delegate so they
        /// carry the elevated identity, and they are disposed when the delegate ends. Exceptions
        /// are not caught here, so they reach the caller.
        /// </summary>
        protected void UpdateList(Guid SiteId, Guid WebId, Guid FieldId)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite s = new SPSite(SiteId))
                {
                    using (SPWeb w = s.OpenWeb(WebId))
                    {
                        // The list is found by its title "SettingsLibrary".
                        SPList l = w.Lists["SettingsLibrary"];

                        SPQuery q = new SPQuery();

                        // settingsLibQuery is a format string whose {0} receives the field ID.
                        q.Query = string.Format(ContentTypeUsageSync.settingsLibQuery, FieldId);

                        SPListItemCollection li = l.GetItems(q);
                    }
                }
            }
            );
        }

        /// <summary>
        /// Removes every checked node in batch mode, or only the selected node when nothing is
        /// checked. Batch mode refreshes the tree once at the end instead of after each deletion.
        /// Each node still asks for confirmation, and a declined one returns false and is listed as
        /// a failure. executionData times the whole batch; the per-node timings in ed are
        /// overwritten by each call.
        /// </summary>
        public void Remove(out ExecutionData executionData)
        {
            int Errors = 0;
            StringBuilder sb = new StringBuilder();

            executionData = new ExecutionData();

            // With no checked nodes, the selected node is removed in non-batch mode, so that
            // single call refreshes the tree itself on success.
            if (checkedNodes.Count > 0)
            {
                ExecutionData ed = null;

                executionData.StartTime = DateTime.Now;

                foreach (TreeNode cn in checkedNodes)
                {
                    // The node's text is taken now, for the failure list.
                    string reference = cn.Text;
                    if (!Remove(cn, true, out ed))
                    {
                        sb.AppendFormat("{0}{1}", reference, Environment.NewLine);
                        Errors++;
                    }
                }

                executionData.EndTime = DateTime.Now;

                if (sb.Length > 0)
                {
                    // For example, 2 failed nodes out of 5 checked gives "There were 2 failures
                    // out of 5 attempts", followed by the duration of the whole batch.
                    MessageBox.Show(string.Format("The following items could not be removed:{0}{0}*** There were {1} failures out of {2} attempts to remove objects. Operation duration: {3}", sb.ToString(), Errors, checkedNodes.Count, executionData.DurationString));
                }

                // The tree is refreshed whether or not any removals failed.
                RefreshTree();
            }
            else
                Remove(treeView.SelectedNode, false, out executionData);
        }

        /// <summary>
        /// Asks for confirmation and then removes the object behind one node. Category nodes tagged
        /// "spfield", "spcontenttype" or "spitem" delete the children of treeView.SelectedNode,
        /// whichever node was passed in. Other nodes are dispatched on the Tag's runtime type. It
        /// returns false for a null node or Tag, a declined prompt, a kind it cannot remove or a
        /// failed deletion.
        /// </summary>
        public bool Remove(System.Windows.Forms.TreeNode node, bool enableBatchMode, out ExecutionData executionData)
        {
            bool result = false;

            executionData = new ExecutionData();

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (node != null)
                {
                    if (node.Tag != null)
                    {
                        // The prompt appears for every node, in batch mode as well.
                        if (MessageBox.Show(this, "Are you sure that you would like to remove the object '" + node.Text + "'?", "Delete Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            switch (node.Tag.ToString())
                            {
                                case "spfield":
                                    result = RemoveColumn(node.Text, out executionData);
                                    break;
                                case "spcontenttype":
                                    result = RemoveContentType(node.Text, out executionData);
                                    break;
                                case "spitem":
                                    result = RemoveListItem(out executionData);
                                    break;
                                default:
                                    // The type checks run in this order, and the first one that
                                    // matches decides which helper runs.
                                    if (node.Tag is SPContentType)
                                        result = RemoveContentType((SPContentType)node.Tag, out executionData);
                                    else if (node.Tag is SPField)
                                    {
                                        result = RemoveColumn((SPField)node.Tag, out executionData);
                                    }
                                    else if (node.Tag is SPList)
                                        result = RemoveList((SPList)node.Tag, out executionData);
                                    else if (node.Tag is SPWeb)
                                    {
                                        bool cascadeWebDelete = false;
                                        // The cascade prompt only appears when the web has child
                                        // webs. If declined, RemoveWeb tries to delete the web
                                        // alone. Any exception is shown by the catch below, and
                                        // result stays false.
                                        if (((SPWeb)node.Tag).Webs.Count > 0)
                                        {
                                            cascadeWebDelete = MessageBox.Show("This web contains child webs that would also need to be deleted for this delete to succeed. Would you like for them to be deleted as well?", string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes;
                                        }

                                        result = RemoveWeb((SPWeb)node.Tag, cascadeWebDelete, out executionData);
                                    }
                                    else if (node.Tag is SPSite)
                                        result = RemoveSite((SPSite)node.Tag, out executionData);
                                    else if (node.Tag is SPListItem)
                                        result = RemoveListItem((SPListItem)node.Tag, out executionData);
                                    else if (node.Tag is SPListItemVersion)
                                        result = RemoveListItemVersion((SPListItemVersion)node.Tag, out executionData);
                                    else if (node.Tag is SPFile)
                                        result = RemoveFile((SPFile)node.Tag, out executionData);
                                    else if (node.Tag is SPFolder)
                                        result = RemoveFolder((SPFolder)node.Tag, out executionData);
                                    else if (node.Tag is SPAlert)
                                    {
                                        SPWeb web = null;

                                        // An alert node sits two levels below its web. If the
                                        // grandparent's Tag is not an SPWeb, web stays null when
                                        // passed to RemoveAlert.
                                        if (node.Parent.Parent.Tag is SPWeb)
                                            web = (node.Parent.Parent.Tag as SPWeb);


                                        result = RemoveAlert(web, (SPAlert)node.Tag, out executionData);
                                    }
                                    else
                                    {
                                        result = false;
                                        MessageBox.Show("The node " + node.Text + " cannot be removed.");
                                    }
                                    break;
                            }

                            // In batch mode the caller refreshes the tree once after all nodes are
                            // done.
                            if (result && !enableBatchMode)
                                RefreshTree();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from helpers without their own catch, such as RemoveList, RemoveWeb
                // and RemoveSite, land here and leave result false.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes one field. It returns true only when Delete returns; on failure the error is
        /// shown and EndTime is left unset.
        /// </summary>
        protected bool RemoveColumn(SPField field, out ExecutionData executionData)
        {
            bool result = false;
            executionData = new ExecutionData();

            try
            {
                executionData.StartTime = DateTime.Now;

                field.Delete();

                executionData.EndTime = DateTime.Now;

                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete column '{0}'. Error details: {1}", field.Title, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes the SPField held by each child of the selected tree node. The result is true
        /// when at least one deletion succeeded. For example, three children with one failure still
        /// return true, and that one failure gets its own message.
        /// </summary>
        protected bool RemoveColumn(string groupName, out ExecutionData executionData)
        {
            bool result = false;
            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            // The tree's child nodes are not changed by the deletions, since the tree is only
            // rebuilt later by RefreshTree.
            foreach (TreeNode node in treeView.SelectedNode.Nodes)
            {
                try
                {
                    ((SPField)node.Tag).Delete();

                    result = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Unable to delete column '{0}'. Error details: {1}", ((SPField)node.Tag).Title, ex.ToString()));
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            executionData.EndTime = DateTime.Now;

            return result;
        }

        /// <summary>
        /// Fetches the type again by ID from its parent web's ContentTypes and deletes that copy.
        /// When the web no longer has the type, nothing is deleted and false is returned without a
        /// message.
        /// </summary>
        protected bool RemoveContentType(SPContentType ct, out ExecutionData executionData)
        {
            bool result = false;

            executionData = new ExecutionData();

            try
            {
                SPContentType t = ct.ParentWeb.ContentTypes[ct.Id];

                if (t != null)
                {
                    executionData.StartTime = DateTime.Now;

                    t.Delete();

                    executionData.EndTime = DateTime.Now;

                    result = true;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete content type '{0}'. Error details: {1}", ct.Name, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes the content type in each child node of the selected tree node, fetching each one
        /// again from its parent web first. It returns true when at least one deletion succeeded,
        /// and shows each failure separately.
        /// </summary>
        protected bool RemoveContentType(string groupName, out ExecutionData executionData)
        {
            bool result = false;

            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            foreach (TreeNode node in treeView.SelectedNode.Nodes)
            {
                try
                {
                    SPContentType t = ((SPContentType)node.Tag).ParentWeb.ContentTypes[((SPContentType)node.Tag).Id];

                    if (t != null)
                    {
                        t.Delete();

                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Unable to delete content type '{0}'. Error details: {1}", ((SPContentType)node.Tag).Name, ex.ToString()));
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            executionData.EndTime = DateTime.Now;

            return result;
        }

        /// <summary>
        /// Has no catch, so a failed Delete reaches the caller's catch. Returning true means only
        /// that Delete returned.
        /// </summary>
        protected bool RemoveList(SPList list, out ExecutionData executionData)
        {
            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            list.Delete();

            executionData.EndTime = DateTime.Now;

            return true;
        }

        /// <summary>
        /// With cascadeDelete set, child webs are removed depth first before the web itself, so the
        /// deepest webs go first. Without it, the web is deleted on its own, and errors are not
        /// caught here.
        /// </summary>
        protected bool RemoveWeb(SPWeb web, bool cascadeDelete, out ExecutionData executionData)
        {
            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            if (web.Webs.Count > 0 && cascadeDelete)
            {
                foreach (SPWeb child in web.Webs)
                {
                    RemoveWeb(child, cascadeDelete, out executionData);
                    // Each child SPWeb taken from Webs is disposed here, once its subtree has been
                    // deleted.
                    child.Dispose();
                }
            }

            // The web passed in is not disposed here; it is still held by the node's Tag.
            web.Delete();

            executionData.EndTime = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Deletes the whole site collection, with no confirmation beyond the caller's prompt and
        /// no catch of its own.
        /// </summary>
        protected bool RemoveSite(SPSite site, out ExecutionData executionData)
        {
            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            site.Delete();

            executionData.EndTime = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Deletes the SPListItem in each child of the selected tree node. It returns true when at
        /// least one item was deleted, and each failure is shown with the item's title.
        /// </summary>
        protected bool RemoveListItem(out ExecutionData executionData)
        {
            bool result = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();

            executionData.StartTime = DateTime.Now;

            foreach (TreeNode node in treeView.SelectedNode.Nodes)
            {
                try
                {
                    ((SPListItem)node.Tag).Delete();

                    result = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Unable to delete object '{0}'. Error details: {1}", ((SPListItem)node.Tag).Title, ex.ToString()));
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }

            executionData.EndTime = DateTime.Now;

            return result;
        }

        /// <summary>
        /// Deletes one list item, and a failure is shown with the item's title.
        /// </summary>
        protected bool RemoveListItem(SPListItem item, out ExecutionData executionData)
        {
            bool result = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();

            try
            {
                executionData.StartTime = DateTime.Now;
                
                item.Delete();
                
                executionData.EndTime = DateTime.Now;

                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete object '{0}'. Error details: {1}", item.Title, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes one version of an item; a failure message names the version by its label.
        /// </summary>
        protected bool RemoveListItemVersion(SPListItemVersion itemVersion, out ExecutionData executionData)
        {
            bool result = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();

            try
            {
                executionData.StartTime = DateTime.Now;

                itemVersion.Delete();

                executionData.EndTime = DateTime.Now;

                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete object '{0}'. Error details: {1}", itemVersion.VersionLabel, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes one file; a failure is shown with the file's name and returns false.
        /// </summary>
        protected bool RemoveFile(SPFile file, out ExecutionData executionData)
        {
            bool result = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();

            try
            {
                executionData.StartTime = DateTime.Now;

                file.Delete();

                executionData.EndTime = DateTime.Now;

                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete file '{0}'. Error details: {1}", file.Name, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        /// <summary>
        /// Deletes one folder through SPFolder.Delete; a failure is shown with the folder's name
        /// and returns false.
        /// </summary>
        protected bool RemoveFolder(SPFolder folder, out ExecutionData executionData)
        {
            bool result = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();

            try
            {
                executionData.StartTime = DateTime.Now;

                folder.Delete();

                executionData.EndTime = DateTime.Now;

                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to delete folder '{0}'. Error details: {1}", folder.Name, ex.ToString()));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }
 
    }
}
