/*
 * Tests exercise the site explorer's CAML query, information, properties, size, permission,
 * workflow and view jobs on a small farm. That farm has a term set, three users, an Owners group,
 * a Tasks list with a folder, a Notes list, a Docs library and a subweb with another library. Each
 * test runs inside With, which shows the explorer and disposes every form left open. A job's menu
 * handler is invoked by name through Run or Seen. Every window it opens is answered and recorded,
 * so a test can inspect the dialogs, message texts and result grids it produced. Input answers the
 * input dialogs that many jobs show first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Xunit;
using static MOSSControls.Tests.SiteExplorerTests;

namespace MOSSControls.Tests
{
    /// <summary>The CAML query, information, properties, size, permission and toolbar jobs.</summary>
    public class QueryInfoTests
    {
        const string Site = "http://q/sites/q";
        /// <summary>
        /// The numbers the tests expect come from this data. The files hold 5, 10 and 3 bytes. Only
        /// Tasks grants bob Contribute, Owners has roles on the root web alone, and Cy has no role
        /// anywhere.
        /// </summary>
        const string Farm = @"<Farm><TermStore Name='T'><TermGroup Name='G' Site='http://q/sites/q'><TermSet Name='S'><Term Name='Europe'/></TermSet></TermGroup></TermStore>
<WebApplication Name='Q' Url='http://q'><Site Url='http://q/sites/q'>
<User ID='1' LoginName='Q\ann' Name='Ann' SiteAdmin='TRUE'/><User ID='2' LoginName='Q\bob' Name='Bob'/><User ID='5' LoginName='Q\cy' Name='Cy'/><Group ID='3' Name='Owners' Members='Q\ann;Q\bob'/>
<Web Title='Root' Name=''><Role Principal='Owners' Roles='Full Control'/><Role Principal='Q\bob' Roles='Read'/>
<Field ID='{5a3d1c2b-1111-4a4a-9b9b-000000000001}' Name='Budget' DisplayName='Cost' Type='Number'/>
<ContentType ID='0x0100AA' Name='Project'><FieldRef Name='Budget'/><WorkflowAssociation Name='Review'/></ContentType>
<ContentType ID='0x0100AA01' Name='Sub Project'/>
<List Title='Tasks' Template='100'><FieldRef Name='Budget'/><Role Principal='Q\bob' Roles='Contribute'/>
<Item ID='1' Title='First'/><Item ID='2' Title='Second'/><Folder Name='Archive'><Item ID='3' Title='Old'/></Folder></List>
<List Title='Notes' Template='100'><Role Principal='Q\bob' Roles='Read'/><Item ID='1' Title='Other'/></List>
<List Title='Docs' Template='101'><File Name='a.txt' Content='hello'/><Folder Name='F'><File Name='b.txt' Content='0123456789'/></Folder></List>
<Web Name='sub' Title='Sub'><List Title='More' Template='101'><File Name='c.txt' Content='abc'/></List></Web>
</Web></Site></WebApplication></Farm>";

        /// <summary>Shows an explorer on the farm above and runs body with it, its tree and the root web's node.</summary>
        static void With(Action<SPSiteExplorer, TreeView, TreeNode> body)
        {
            // The finally block disposes every form except the explorer's own form, so modeless
            // windows kept open by Seen do not leak into other tests.
            SiteExplorerTests.WithExplorer(x =>
            {
                TreeView tree = Ui.Field<TreeView>(x, "treeView");
                try { body(x, tree, Node(tree.Nodes, Site, "Webs", "Root")); }
                finally { foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != x.FindForm()).ToArray()) open.Dispose(); }
            }, null, Farm, Site);
        }

        /// <summary>
        /// C searches nested controls and takes the first control with the name, and it throws if
        /// none exists.
        /// </summary>
        static T C<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];
        static void Set(Control form, string name, string text) => C<Control>(form, name).Text = text;
        /// <summary>
        /// Last is used because a linked query opens a second DialogCAMLQueryForm over the first,
        /// and the newest one is wanted.
        /// </summary>
        static T Opened<T>() where T : Form => Application.OpenForms.OfType<T>().Last();
        static DataGridView Grid(object form) => ((GridForm)form).Grid;
        static string[] Rows(Form caml, string column) => Cells(C<DataGridView>(caml, "grdSPItems"), column);
        /// <summary>
        /// The empty new-row placeholder is skipped, so only real rows are compared.
        /// </summary>
        static string[] Cells(DataGridView grid, string column) => grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        static TreeNode SiteCollection(TreeView tree) => Node(tree.Nodes, Site, "Site Collections", "Web Application", "SiteCollection");
        /// <summary>
        /// The first item whose text starts with prefix is selected. With no match FindIndex gives
        /// -1, which clears the selection.
        /// </summary>
        static void Pick(ListControl list, string prefix) =>
            list.SelectedIndex = (list is ComboBox ? (IList)((ComboBox)list).Items : ((ListBox)list).Items).Cast<object>().ToList().FindIndex(o => o.ToString().StartsWith(prefix));

        /// <summary>Runs action while answer fills each modal form it opens and gives the result to close it
        /// with. Returns the forms seen (a message box as its text); modeless forms stay open.</summary>
        static List<object> Seen(Action action, Func<Form, DialogResult> answer = null)
        {
            // Modal forms are recorded in the order they open, and modeless forms are appended
            // after them, so Run(...)[1] means the second modal window: the result that follows an
            // input dialog.
            List<object> seen = new List<object>();
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            // A modeless form cancels its closing while action runs, so it survives Answering and
            // can be inspected afterwards.
            FormClosingEventHandler keep = (s, e) => e.Cancel = true;
            Ui.Answering(f =>
            {
                // A form with a msgbox_text field is recorded as that text, which lets tests
                // compare message-box contents as strings.
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (!f.Modal) { f.FormClosing += keep; return DialogResult.None; }
                seen.Add(text != null ? text.GetValue(f) : f);
                return answer == null ? DialogResult.OK : answer(f);
            }, action, before);
            Form[] modeless = Application.OpenForms.Cast<Form>().Except(before).Except(seen.OfType<Form>()).ToArray();
            // The closing guard is removed again, so With's cleanup can dispose these forms.
            foreach (Form f in modeless) f.FormClosing -= keep;
            seen.AddRange(modeless);
            return seen;
        }

        static List<object> Run(Control target, string handler, Func<Form, DialogResult> answer = null) =>
            Seen(() => Ui.Call(target, handler, target, EventArgs.Empty), answer);

        /// <summary>
        /// The answer fills only DialogInputForm instances through their SelectedObject, and it
        /// answers OK to every form, message boxes included.
        /// </summary>
        static Func<Form, DialogResult> Input<T>(Action<T> fill) => f => { if (f is DialogInputForm d) fill((T)d.SelectedObject); return DialogResult.OK; };

        static DialogCAMLQueryForm Caml(SPSiteExplorer x, TreeView tree, TreeNode node)
        {
            tree.SelectedNode = node;
            Ui.Call(x, "CamlQuery_Click", x, EventArgs.Empty);
            return Opened<DialogCAMLQueryForm>();
        }

        [Fact]
        public void CamlQueryOnAListAddsViewFieldsAndRunsTheQueryIntoTheGridAndTheLog()
        {
            With((x, tree, root) =>
            {
                DialogCAMLQueryForm caml = Caml(x, tree, Node(root.Nodes, "SPList", "Tasks"));
                // radCrossSiteQry is a CheckBox, and clearing it selects the local list query that
                // the log below reports.
                C<CheckBox>(caml, "radCrossSiteQry").Checked = false;
                // With recursion on, the query reaches Old inside the Archive folder, and it is
                // the only title beginning with "O" in Tasks.
                C<CheckBox>(caml, "chkRecursive").Checked = true;
                Pick(C<ComboBox>(caml, "cmbFields"), "Budget");
                Ui.Call(caml, "cmdAddField_Click", caml, EventArgs.Empty);
                Assert.Equal("<FieldRef Name='Budget' />", C<TextBox>(caml, "txtViewFields").Text.Trim());
                Set(caml, "txtQuery", "<Where><BeginsWith><FieldRef Name='Title'/><Value Type='Text'>O</Value></BeginsWith></Where>");
                // An empty result means the run showed no message box.
                Assert.Empty(Run(caml, "cmdExecute_Click"));
                Assert.Equal(new[] { "Old" }, Rows(caml, "Title"));
                Assert.StartsWith("Query successfully retrieved 1 items", C<Label>(caml, "lblQueryInfo").Text);
                // The log must name the local query, contain the Where clause and set the
                // Recursive scope.
                Assert.Matches("local list query(.|\n)*<Where><BeginsWith>(.|\n)*Scope=\"Recursive\"", C<TextBox>(caml, "txtQueryResults").Text);
                // As a cross-site query it reads this list alone, not the web's other lists.
                C<CheckBox>(caml, "radCrossSiteQry").Checked = true;
                Set(caml, "txtViewFields", "<FieldRef Name='Title'/>");
                Run(caml, "cmdExecute_Click");
                // Notes holds "Other", which also begins with "O", so getting only "Old" proves
                // the cross-site query read Tasks alone.
                Assert.Equal(new[] { "Old" }, Rows(caml, "Title"));
                // A condition on a date goes first into the query's And element, as well-formed CAML.
                Set(caml, "txtQuery", "<Where><And><IsNotNull><FieldRef Name='Title'/></IsNotNull></And></Where>");
                Pick(C<ComboBox>(caml, "cmbFields"), "Modified -");
                C<ComboBox>(caml, "cmbFieldRelation").SelectedItem = "<LessThan>";
                Ui.Call(caml, "cmdAddLogic_Click", caml, EventArgs.Empty);
                // The new Lt condition on Modified comes before the existing IsNotNull child.
                Assert.Equal(new[] { "Lt", "IsNotNull" }, System.Xml.Linq.XElement.Parse(C<TextBox>(caml, "txtQuery").Text).Element("And").Elements().Select(e => e.Name.LocalName));
            });
        }

        [Fact]
        public void CamlQueryOnAWebQueriesTheListsOfTheChosenScopeAndAFailedRunLeavesTheDialogReady()
        {
            With((x, tree, root) =>
            {
                DialogCAMLQueryForm caml = Caml(x, tree, root);
                // The Lists element picks template-101 lists, so Docs is queried, including b.txt
                // in its folder F.
                Set(caml, "cmbLists", "<Lists ServerTemplate='101'/>");
                Set(caml, "txtViewFields", "<FieldRef Name='FileLeafRef'/>");
                Set(caml, "txtQuery", "<Where><Contains><FieldRef Name='FileLeafRef'/><Value Type='Text'>.txt</Value></Contains></Where>");
                Run(caml, "cmdExecute_Click");
                Assert.Equal(new[] { "a.txt", "b.txt" }, Rows(caml, "FileLeafRef"));
                // Index 2 of the webs scope widens the query to the subweb, which adds c.txt from
                // More.
                C<ComboBox>(caml, "cmbWebsScope").SelectedIndex = 2;
                Run(caml, "cmdExecute_Click");
                Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Rows(caml, "FileLeafRef"));
                Assert.Contains("global CrossSite query", C<TextBox>(caml, "txtQueryResults").Text);
                // The dialog's own "<Tasks>" entry is no Lists element: the error is shown, the button reset.
                C<ComboBox>(caml, "cmbLists").SelectedItem = "<Tasks>";
                Assert.Contains("XmlException", (string)Run(caml, "cmdExecute_Click").Single());
                // After the failed run the button reads Execute again, so another run can start.
                Assert.Equal("Execute", C<Button>(caml, "cmdExecute").Text);
            });
        }

        [Fact]
        public void LinkedQueryJoinsTheCheckedColumnsOnTheMappedFields()
        {
            With((x, tree, root) =>
            {
                DialogCAMLQueryForm caml = Caml(x, tree, Node(root.Nodes, "SPList", "Tasks"));
                Set(caml, "txtViewFields", "<FieldRef Name='Title'/>");
                // ID below 3 returns First and Second, which become the parent rows for the linked
                // query.
                Set(caml, "txtQuery", "<Where><Lt><FieldRef Name='ID'/><Value Type='Counter'>3</Value></Lt></Where>");
                Run(caml, "cmdExecute_Click");
                CheckedListBox columns = C<CheckedListBox>(caml, "chkcmbLinkedQueryFields");
                columns.SetItemChecked(columns.Items.IndexOf("ID"), true);
                columns.SetItemChecked(columns.Items.IndexOf("Title"), true);
                // The checked ID and Title columns are handed to the linked dialog, which becomes
                // the newest DialogCAMLQueryForm.
                Ui.Call(caml, "cmdLaunchFieldsDialog_Click", caml, EventArgs.Empty);
                DialogCAMLQueryForm linked = Opened<DialogCAMLQueryForm>();
                // The linked dialog is allowed to settle before its list boxes are used.
                Application.DoEvents();
                Pick(C<ListBox>(linked, "lstBoxField"), "ID");
                C<ListBox>(linked, "lstBoxLinkedField").SelectedItem = "ID";
                // Mapping ID to ID joins each linked row to the parent row with the same ID.
                Ui.Call(linked, "cmdMapField_Click", linked, EventArgs.Empty);
                C<TextBox>(linked, "txtViewFields").Text += "<FieldRef Name='Title'/>";
                Assert.Empty(Run(linked, "cmdExecute_Click"));
                Assert.Equal(new[] { "1", "2" }, Rows(linked, "Linked_ID"));
                // The joined rows carry the parent's Title under the Linked_ prefix, matching
                // their own Title.
                Assert.Equal(Rows(linked, "Title"), Rows(linked, "Linked_Title"));
                // Two mappings with the linked table as the child side make one relation on both.
                linked.LinkedQueryIsParentTable = false;
                Pick(C<ListBox>(linked, "lstBoxField"), "Title -");
                C<ListBox>(linked, "lstBoxLinkedField").SelectedItem = "Title";
                Ui.Call(linked, "cmdMapField_Click", linked, EventArgs.Empty);
                Assert.Empty(Run(linked, "cmdExecute_Click"));
                Assert.Equal(new[] { "1", "2" }, Rows(linked, "Linked_ID"));
                // With no mapping nothing joins; a Cancel click during the run ends it with no other run.
                C<ListBox>(linked, "lstBoxMaps").Items.Clear();
                // With the maps cleared, the run reports a message instead of rows.
                Assert.Equal(new object[] { "No query results to display!" }, Run(linked, "cmdExecute_Click"));
                // The posted second click is processed while the first run is still executing. The
                // empty result shows that no message box followed, although the cleared maps would
                // have produced one.
                linked.BeginInvoke(new Action(() => Ui.Call(linked, "cmdExecute_Click", linked, EventArgs.Empty)));
                Assert.Empty(Run(linked, "cmdExecute_Click"));
            });
        }

        [Fact]
        public void StaticExecuteSimpleQueryRunsTheQueryInOrBelowTheRootFolderAndTimesIt()
        {
            With((x, tree, root) =>
            {
                SPList tasks = (SPList)Node(root.Nodes, "SPList", "Tasks").Tag;
                ExecutionData data;
                string query = "<Where><Neq><FieldRef Name='Title'/><Value Type='Text'>First</Value></Neq></Where>";
                // Without recursion the query returns the root folder's items, so the Archive
                // folder appears as an item and Old inside it does not. Recursion swaps Archive
                // for Old.
                Assert.Equal(new[] { "Second", "Archive" }, DialogCAMLQueryForm.ExecuteSimpleQuery(tasks, query, "", false, out data).Cast<SPListItem>().Select(i => i.Title));
                Assert.Equal(new[] { "Second", "Old" }, DialogCAMLQueryForm.ExecuteSimpleQuery(tasks, query, "", true, out data).Cast<SPListItem>().Select(i => i.Title));
                // The out data carries real start and end times of the last run.
                Assert.True(data.EndTime >= data.StartTime && data.StartTime > DateTime.MinValue);
            });
        }

        [Fact]
        public void ContentTypeAndFieldInformationShowTheFoundObjectOrTheNotFoundMessage()
        {
            With((x, tree, root) =>
            {
                // Element [0] is the input dialog filled by fill, and element [1] is the message
                // text the handler shows next.
                Func<string, Action<HelperContainerBase>, object> info = (handler, fill) => Run(x, handler, Input(fill))[1];
                // An existing content type id and a missing one must give different messages.
                Assert.Equal("-1942608952", info("ContentTypeInfo_Click", h => h.Title = "0x0100AA"));
                Assert.Equal("-1942616377", info("ContentTypeInfo_Click", h => h.Title = "0x0100BB"));
                const string found = "-1942603107", missing = "-1942616348";
                // A field can be found by its id or by its display name Cost. Both lookups yield
                // the found text, and unknown values yield the missing text.
                Assert.Equal(found, info("FieldInfo_Click", h => h.UniqueId = new Guid("5a3d1c2b-1111-4a4a-9b9b-000000000001")));
                Assert.Equal(missing, info("FieldInfo_Click", h => h.UniqueId = Guid.NewGuid()));
                Assert.Equal(found, info("FieldInfo_Click", h => h.Title = "Cost"));
                Assert.Equal(missing, info("FieldInfo_Click", h => h.Title = "Nothing"));
            });
        }

        [Fact]
        public void SearchUserListsTheUsersOfTheWebMatchingTheText()
        {
            With((x, tree, root) =>
            {
                tree.SelectedNode = root;
                DialogSearchUserForm search = (DialogSearchUserForm)Run(x, "SearchUser_Click").Single();
                // "BO" matches Q\bob regardless of case, and it matches none of the other users.
                Set(search, "searchTextBox", "BO");
                C<Button>(search, "searchButton").PerformClick();
                Assert.Equal(new[] { "Q\\bob" }, Cells(C<DataGridView>(search, "dataGridView"), "LoginName"));
            });
        }

        [Fact]
        public void PropertiesShowsAFolderInThePropertyGridAndIgnoresASiteCollection()
        {
            With((x, tree, root) =>
            {
                // The Archive node is taken from the children of the Folders node returned by
                // Click.
                tree.SelectedNode = Node(Click(x, Node(root.Nodes, "SPList", "Tasks", "Folders")).Nodes, "Archive");
                Assert.Equal("Archive", ((SPFolder)((DialogShowItemPropertiesForm)Run(x, "mnuShowProperties_Click").Single()).SelectedObject).Name);
                tree.SelectedNode = SiteCollection(tree);
                // A site collection node opens no properties form.
                Assert.Empty(Run(x, "mnuShowProperties_Click"));
                TreeNode docs = Node(root.Nodes, "Libraries", "Docs", "Properties");
                // Clicking the Properties node under Docs shows the Docs list itself.
                Assert.Equal("Docs", ((SPList)((DialogShowItemPropertiesForm)Seen(() => Click(x, docs)).Single()).SelectedObject).Title);
            });
        }

        [Fact]
        public void ObjectPropertiesIsOfferedForAndSavesContentTypesFieldsWorkflowAssociationsAndTerms()
        {
            With((x, tree, root) =>
            {
                // Saving from the properties form is only done with AllowUpdateProperties set.
                x.AllowUpdateProperties = true;
                TreeNode project = Click(x, Node(tree.Nodes, Site, "Content Types", "Custom", "Project"));
                TreeNode term = Click(x, Node(root.Nodes, "Web.Taxonomy")).Nodes[0].Nodes[0];
                DateTime termSaved = ((Term)term.Tag).TermStore.LastModifiedDate;
                foreach (TreeNode node in new[] { project, Node(Click(x, Node(project.Nodes, "Fields")).Nodes, "Cost"), Click(x, Node(project.Nodes, "Workflow")).Nodes[0], term })
                {
                    // A right-click is raised so the handler can enable miShowProperties for the
                    // clicked node, and the assert names the node that failed.
                    Ui.Call(x, "tvSiteExplorer_NodeMouseClick", x, new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0));
                    Assert.True(Ui.Field<ToolStripMenuItem>(x, "miShowProperties").Enabled, node.Text);
                    Form grid = (Form)Run(x, "miShowProperties_Click").Single();
                    // Only the field is edited, and its new title Price must reach the Tasks
                    // list's Budget field.
                    if (node.Tag is SPField) ((SPField)node.Tag).Title = "Price";
                    // OK asks for confirmation, and Yes lets the save go ahead.
                    Seen(C<Button>(grid, "OkayButton").PerformClick, f => DialogResult.Yes);
                }
                SPWeb web = new SPSite(Site).RootWeb;
                // One save leaves Project at version 1.
                Assert.Equal(1, web.ContentTypes["Project"].Version);
                Assert.Equal("Price", web.Lists["Tasks"].Fields.GetFieldByInternalName("Budget").Title);
                // The association saved on Project is expected on Sub Project as well.
                Assert.Equal("Review", web.ContentTypes["Sub Project"].WorkflowAssociations.Single().Name);
                Assert.True(((Term)term.Tag).TermStore.LastModifiedDate > termSaved);
                // the form saves the object it shows, though another node is selected meanwhile
                tree.SelectedNode = Node(tree.Nodes, Site, "Content Types", "Custom", "Sub Project");
                Form sub = (Form)Run(x, "miShowProperties_Click").Single();
                tree.SelectedNode = project;
                // Project stays at version 1 while Sub Project reaches 1, which shows that the
                // form saved the object it was opened for.
                Seen(C<Button>(sub, "OkayButton").PerformClick, f => DialogResult.Yes);
                Assert.Equal(new[] { 1, 1 }, new[] { web.ContentTypes["Project"].Version, web.ContentTypes["Sub Project"].Version });
            });
        }

        [Fact]
        public void SettingsCopiesTheEditedValuesBackOnlyOnOk()
        {
            With((x, tree, root) =>
            {
                Func<bool, Func<Form, DialogResult>> edit = ok => f =>
                {
                    ((SPSiteExplorer.SPSiteExplorerProperties)((DialogShowItemPropertiesForm)f).SelectedObject).MaxSubSiteLevelAutoRetrieve = 3;
                    // Only the OK path clicks the form's OkayButton, so on Cancel the edited 3
                    // must not be copied back.
                    if (ok) C<Button>(f, "OkayButton").PerformClick();
                    return ok ? DialogResult.OK : DialogResult.Cancel;
                };
                Run(x, "miSiteExplorerSettings_Click", edit(false));
                Assert.Equal(1, x.MaxSubSiteLevelAutoRetrieve);
                Run(x, "miSiteExplorerSettings_Click", edit(true));
                Assert.Equal(3, x.MaxSubSiteLevelAutoRetrieve);
            });
        }

        [Fact]
        public void ShowSizeSumsTheLibraryFilesPerListAndWebOfASiteCollectionAndOfAList()
        {
            With((x, tree, root) =>
            {
                tree.SelectedNode = SiteCollection(tree);
                DataGridView grid = Grid(Run(x, "mnuCalcSize_Click").Single());
                // The empty SiteUrl row is the total. Docs holds 5 + 10 = 15 bytes and the
                // subweb's More holds 3, so the total is 15 + 3 = 18.
                Assert.Equal(new[] { "", "/sites/q/Docs", "/sites/q", "/sites/q/sub/More", "/sites/q/sub" }, Cells(grid, "SiteUrl"));
                Assert.Equal(new[] { "18", "15", "15", "3", "3" }, Cells(grid, "Size"));
                tree.SelectedNode = Node(root.Nodes, "Libraries", "Docs");
                grid = Grid(Run(x, "mnuCalcSize_Click").Single());
                // For a single library, the list, its web and the total all equal 15.
                Assert.Equal(new[] { "/sites/q/Docs", "/sites/q", "" }, Cells(grid, "SiteUrl"));
                Assert.Equal(new[] { "15", "15", "15" }, Cells(grid, "Size"));
                tree.SelectedNode = Node(Click(x, Node(root.Nodes, "Libraries", "Docs", "Folders")).Nodes, "F");
                // Folder F holds only b.txt, so every row shows 10.
                Assert.Equal(new[] { "10", "10", "10" }, Cells(Grid(Run(x, "mnuCalcSize_Click").Single()), "Size"));
            });
        }

        [Fact]
        public void PermissionsOfAUserAListAndAGroupAreScannedIntoAGrid()
        {
            With((x, tree, root) =>
            {
                tree.SelectedNode = Node(Click(x, Node(root.Nodes, "Users")).Nodes, "Bob");
                DataGridView grid = Grid(Run(x, "ManagePermissions_Click", Input<HelperContainerPrincipalScan>(h =>
                    h.AllowSubsiteScan = h.AllowFolderScan = h.AllowItemScan = h.AllowItemScanMemebrshipGroup = true))[1]);
                // Every one of these names must appear among the scanned objects.
                Assert.Empty(new[] { "sub", "F", "Archive", "Old", "c.txt" }.Except(Cells(grid, "Web")));
                // Bob's rights through Owners appear with the group as their type.
                Assert.Contains("Owners", Cells(grid, "Type"));
                tree.SelectedNode = Node(root.Nodes, "SPList", "Tasks");
                grid = Grid(Run(x, "ManagePermissions_Click", Input<HelperContainerPrincipalScan>(h => { h.Principal = "bob"; h.AllowItemScan = true; }))[1]);
                // The list and each of its items, including Old in Archive, carry bob's Contribute
                // role from Tasks.
                Assert.Equal(new[] { "Tasks", "First", "Second", "Old" }, Cells(grid, "Web"));
                Assert.Equal("Contribute", Cells(grid, "Role").Distinct().Single());
                // Owners holds no role on Tasks, so the scan reports a message instead of a grid.
                Assert.Equal("No principal entries found for Owners", Run(x, "ManagePermissions_Click", Input<HelperContainerPrincipalScan>(h => h.Principal = "Owners"))[1]);
                tree.SelectedNode = Node(Click(x, Node(root.Nodes, "Groups")).Nodes, "Owners");
                Assert.Equal(new[] { "Master Page Gallery", "Docs", "" }, Cells(Grid(Run(x, "ManageGroupPermissions_Click")[1]), "Web"));
                tree.SelectedNode = Node(Click(x, Node(root.Nodes, "Site Users")).Nodes, "Cy");
                // Cy holds no role, so the same message names Cy.
                Assert.Equal("No principal entries found for Cy", Run(x, "ManagePermissions_Click")[1]);
            });
        }

        [Fact]
        public void WorkflowAssociationsOfAContentTypeAreListed()
        {
            With((x, tree, root) =>
            {
                tree.SelectedNode = Click(x, Node(tree.Nodes, Site, "Content Types", "Custom", "Project"));
                Form shown = (Form)Run(x, "ShowWorkflowAssociations_Click").Single();
                // Project's one association, Review, is listed with this prefix.
                Assert.StartsWith("Review (0), [ ", C<ListBox>(shown, "WFAssociations").Items.Cast<object>().Single().ToString());
            });
        }

        [Fact]
        public void GridShowsTheChildNodesOfTheSelectedNodeAndTreeViewShowsTheTree()
        {
            With((x, tree, root) =>
            {
                tree.SelectedNode = root;
                DataGridView grid = Grid(Run(x, "_onToolResultViewClick").Single());
                // The grid lists the root node's children in tree order.
                Assert.Equal(root.Nodes.Cast<TreeNode>().Select(n => n.Text), Cells(grid, "Text"));
                Assert.Equal("String", Cells(grid, "Type")[0]);
                tree.Visible = false;
                // After the tree is hidden, the tool handler shows it again.
                Ui.Call(x, "_onToolClick", x, EventArgs.Empty);
                Assert.True(tree.Visible);
            });
        }

        [Fact]
        public void GetListTemplateNamesATemplateFromTheEnglishOrTheOtherTable()
        {
            SPSiteExplorer x = new SPSiteExplorer();
            Assert.Equal("Tasks", x.GetListTemplate(107, 1033));
            // Locale 1049 reads the RU table. A locale without its own table, such as 1032, falls
            // back to the English names, and an unknown template id gives an empty string.
            Assert.Equal(ListTemplateNamesRU.Tasks, x.GetListTemplate(107, 1049));
            Assert.Equal("Tasks", x.GetListTemplate(107, 1032));
            Assert.Equal("", x.GetListTemplate(999, 1033));
        }
    }
}
