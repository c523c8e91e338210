/*
 * Drives the content-changing commands of SPSiteExplorer against the farm described in Content and
 * checks the farm afterwards. Each test gets an explorer over that farm through With. Right
 * selects a tree node with a right click so the context menu reflects it, and Run then clicks a
 * menu entry or calls a handler. While it runs, an Ask answers each dialog and message box and
 * records what appeared. Edit and Move fill the edit and move forms once they have loaded, and
 * Web, List and Items read the result back. The farm is changed step by step within a test, so
 * each assertion depends on the steps before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Xunit;
using static MOSSControls.Tests.SiteExplorerTests;
using static MOSSControls.Tests.Ui;

namespace MOSSControls.Tests
{
    /// <summary>The jobs that change content: delete, list item batches, edit, copy/move, recycle bin, revert, download.</summary>
    public class ContentJobTests
    {
        /// <summary>
        /// Short names for the answers placed in Ask.Boxes.
        /// </summary>
        const DialogResult Y = DialogResult.Yes, N = DialogResult.No, OK = DialogResult.OK;
        /// <summary>
        /// The tests rely on this farm. Tasks holds items 1, 2 and 3, item 5 in folder Done, and a
        /// recycled item 6. Reviews is moderated. The versioned Docs library holds a.txt with an
        /// older version and a customized p.aspx with its template content. Archive starts empty.
        /// The root web has child webs Sub, which holds Deep and the Notes list with a recycled
        /// item, and Leaf. A second site collection, other, lets a site collection be deleted.
        /// </summary>
        const string Content = @"<Farm><WebApplication Name='W' Url='http://test'><Site Url='http://test/sites/t'>
<User ID='1' LoginName='T\ann' Name='Ann' SiteAdmin='TRUE'/>
<Web Title='Root' Name=''>
<Field ID='{5a3d1c2b-1111-4a4a-9b9b-000000000001}' Name='Budget' Type='Number' Group='G'/>
<ContentType ID='0x0100AA' Name='Project' Group='Types'/>
<Alert Title='Watch' User='T\ann' List='Tasks'/>
<List Title='Tasks' Url='Lists/Tasks' Template='100'>
<Item ID='1' Title='One'/><Item ID='2' Title='Two'/><Item ID='3' Title='Three'/>
<Folder Name='Done'><Item ID='5' Title='Five'/></Folder><Item ID='6' Title='Gone' Recycled='TRUE'/>
</List>
<List Title='Reviews' Url='Lists/Reviews' Template='100' EnableModeration='TRUE'><Item Title='R' ModerationStatus='Pending'/></List>
<List Title='Docs' Url='Docs' Template='101' EnableVersioning='TRUE'>
<File Name='a.txt' Content='hello'><Version Content='old'/></File>
<File Name='p.aspx' Customized='Customized' Template='orig' Content='changed'/><Folder Name='Old'/>
</List>
<List Title='Archive' Url='Lists/Archive' Template='100'/>
<Web Name='sub' Title='Sub'><Web Name='deep' Title='Deep'/><List Title='Notes' Url='Lists/Notes' Template='100'><Item Title='N' Recycled='TRUE'/></List></Web>
<Web Name='leaf' Title='Leaf'/>
</Web></Site>
<Site Url='http://test/sites/other'><Web Title='Other'/></Site>
</WebApplication></Farm>";

        static void With(Action<SPSiteExplorer> body) => WithExplorer(body, null, Content);

        /// <summary>
        /// A new SPSite is opened on every access, so each check reads the farm as it is at that
        /// moment.
        /// </summary>
        static SPWeb Web => new SPSite(Url).RootWeb;
        static SPList List(string title) => Web.Lists[title];
        /// <summary>
        /// Renders items as "id:title" joined by commas; for example, after Tasks item 2 is deleted
        /// it gives "1:One,3:Three,5:Five". An item without a title gives "2:".
        /// </summary>
        static string Items(string list) => string.Join(",", List(list).Items.Cast<SPListItem>().Select(i => i.ID + ":" + i.Title));
        /// <summary>
        /// Builds a CAML equality filter; for example, Where("Title", "Text", "Three") matches the
        /// item titled Three.
        /// </summary>
        static string Where(string field, string type, string value) => $"<Where><Eq><FieldRef Name='{field}'/><Value Type='{type}'>{value}</Value></Eq></Where>";

        /// <summary>A right click on the node at path below the root web ("/" first: below the top), filling category nodes on the way.</summary>
        static TreeNode Right(SPSiteExplorer x, params string[] path)
        {
            // A leading "/" starts the path at the top node; otherwise it starts below Url > Webs
            // > Root. For example, ("SPList", "Tasks") becomes Url, Webs, Root, SPList, Tasks.
            string[] full = (path[0] == "/" ? new[] { Url } : new[] { Url, "Webs", "Root" }).Concat(path.SkipWhile(p => p == "/")).ToArray();
            // Nodes whose children are filled only on a click are clicked before their children
            // are looked up. These are names with a dot (such as List.Items, Docs/a.txt or
            // Web.Alerts), Folders and Versions. For
            // "Libraries>Docs>DocumentLibrary.Items>Docs/a.txt>Versions>Version - 1.0", the nodes
            // DocumentLibrary.Items, Docs/a.txt and Versions are clicked in turn.
            for (int i = 4; i < full.Length; i++)
                if (full[i - 1].Contains(".") || full[i - 1] == "Folders" || full[i - 1] == "Versions") Click(x, Node(x, full.Take(i).ToArray()));
            TreeNode node = Node(x, full);
            // The explorer's private handler is invoked with a right-button click; this is what
            // sets which menu entries are enabled for the node.
            Call(x, "_onTreeNodeMouseClick", x, new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0));
            // Closes the context menu so it is not left open for the next step.
            Field<ContextMenuStrip>(x, "contextMenuStrip").Close();
            return node;
        }

        /// <summary>Answers a job's forms: Ids or Id to the input dialog, Query to the CAML dialog, Boxes in
        /// turn (the last repeats) to message boxes, Dialog (retried until true) to the others; Seen keeps them.</summary>
        sealed class Ask
        {
            /// <summary>
            /// Ids goes to the item-search helper and Id to any other helper; box counts the
            /// message boxes answered so far.
            /// </summary>
            public string Ids, Query; public int Id; int box;
            /// <summary>
            /// By default every message box is answered Yes.
            /// </summary>
            public DialogResult[] Boxes = { Y };
            public Func<Form, bool> Dialog;
            public readonly List<string> Seen = new List<string>();

            public DialogResult Answer(Form f)
            {
                // A message box is recognized by its type name, and its text is taken as the first
                // non-empty string field read by reflection.
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Seen.Add(f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(fi => fi.GetValue(f) as string).First(s => !string.IsNullOrEmpty(s)));
                    // For example, Boxes { Y, N, OK } answers the first box Yes, the second No,
                    // and the third and all later ones OK.
                    return Boxes[Math.Min(box++, Boxes.Length - 1)];
                }
                Seen.Add(f.GetType().Name);
                if (f is DialogInputForm input && input.SelectedObject is HelperContainerItemsSearch search) search.Ids = Ids;
                else if (f is DialogInputForm other) ((HelperContainerBase)other.SelectedObject).Id = Id;
                if (f is DialogInputForm) return OK;
                // The query is typed and executed, and whatever result the form then holds is
                // returned.
                if (f is DialogCAMLQueryForm)
                {
                    Field<TextBox>(f, "txtQuery").Text = Query;
                    Field<Button>(f, "cmdExecute").PerformClick();
                    return f.DialogResult;
                }
                // Any other form is left to Dialog. A 100 ms timer calls it on each tick until it
                // returns true, then disposes itself, so Dialog must be set whenever such a form
                // can appear.
                Timer t = new Timer { Interval = 100 };
                t.Tick += delegate { if (Dialog(f)) t.Dispose(); };
                t.Start();
                return DialogResult.None;
            }
        }

        /// <summary>Runs a handler, or clicks a menu entry ("mi..." field); returns the forms and messages seen.</summary>
        static List<string> Run(SPSiteExplorer x, string handler, Ask a)
        {
            // A name ending in "_Click" is taken as a private handler and invoked with the
            // explorer as sender; any other name is a menu item field that gets clicked. Answering
            // routes the forms shown during the action to a.Answer.
            Answering(a.Answer, () => { if (handler.EndsWith("_Click")) Call(x, handler, x, EventArgs.Empty); else Field<ToolStripMenuItem>(x, handler).PerformClick(); }, x.FindForm());
            return a.Seen;
        }

        /// <summary>Fills the edit dialog once loaded: a field's value, then more settings, then Apply.</summary>
        static Func<Form, bool> Edit(string field, string value, Action<Form> more = null) => f =>
        {
            ComboBox fields = Field<ComboBox>(f, "cbFields");
            // Returning false makes the Ask timer try again, both while the field list is still
            // empty and while a CAML query dialog opened by the form is showing.
            if (fields.Items.Count == 0 || Application.OpenForms.OfType<DialogCAMLQueryForm>().Any(d => d.Visible)) return false;
            // Matching the field name plus a space keeps, for example, "Title" from matching a
            // longer field name that begins with it.
            fields.SelectedItem = fields.Items.Cast<object>().First(o => o.ToString().StartsWith(field + " "));
            Field<TextBox>(f, "tbFieldValue").Text = value;
            Field<Button>(f, "bLoad").PerformClick();
            more?.Invoke(f);
            Field<Button>(f, "bApply").PerformClick();
            f.Close();
            return true;
        };

        /// <summary>Once the move dialog's explorer is loaded, picks the target below the root web, moves, keeps the results tab.</summary>
        static Func<Form, bool> Move(List<string> results, params string[] target) => f =>
        {
            SPSiteExplorer inner = Field<SPSiteExplorer>(f, "splSitesExplorer");
            TreeView tree = Field<TreeView>(inner, "treeView");
            string[] path = new[] { Url, "Webs", "Root" }.Concat(target).ToArray(), parent = path.Take(path.Length - 1).ToArray();
            // Node throws until the target's parent exists in the dialog's own tree, which means
            // it has not loaded yet; false makes the timer retry.
            try { Node(tree.Nodes, parent); } catch (Exception) { return false; }
            // As in Right, a Folders node must be clicked before its folders exist as child nodes.
            if (parent.Last() == "Folders") Click(inner, Node(tree.Nodes, parent));
            tree.SelectedNode = Node(tree.Nodes, path);
            Field<Button>(f, "btnMoveItem").PerformClick();
            results.Add(Field<TextBox>(f, "tbResults").Text);
            f.Close();
            return true;
        };

        [Fact]
        public void DeleteRemovesEveryKindOfObjectItsNodeCarriesAndRaisesOnRemove()
        {
            With(x =>
            {
                int removed = 0;
                x.OnRemove += (s, e) => removed++;
                Right(x, "SPList");
                // On the lists category node itself, delete is disabled.
                Assert.False(Field<ToolStripMenuItem>(x, "miDeleteItem").Enabled);
                string file = "Libraries>Docs>DocumentLibrary.Items>Docs/a.txt";
                // The order matters. Leaf goes before Sub, so Webs.Count drops from 2 to 1 and
                // then to 0. Version 1.0 of a.txt goes before the file itself. Removing the Done
                // folder also removes item 5 inside it.
                var steps = new (string path, Func<bool> gone)[]
                {
                    ("/>Content Types>Types>Project", () => Web.ContentTypes.Cast<SPContentType>().All(c => c.Name != "Project")),
                    ("/>Columns>G>Budget", () => !Web.Fields.ContainsField("Budget")),
                    ("Sub Sites>Leaf", () => Web.Webs.Count == 1),
                    ("Sub Sites>Sub", () => Web.Webs.Count == 0),
                    ("/>Site Collections>Web Application>SiteCollection http://test/sites/other", () => Web.Site.WebApplication.Sites.Count == 1),
                    ("SPList>Tasks>List.Items>2.", () => Items("Tasks") == "1:One,3:Three,5:Five"),
                    (file + ">Versions>Version - 1.0", () => List("Docs").Items[0].Versions.Count == 1),
                    (file, () => Items("Docs") == "2:"),
                    ("SPList>Tasks>Folders>Done", () => Items("Tasks") == "1:One,3:Three"),
                    ("Web.Alerts>Watch", () => Web.Alerts.Count == 0),
                    ("SPList>Archive", () => Node(x, Url, "Webs", "Root", "SPList").Nodes.Cast<TreeNode>().All(n => !n.Text.StartsWith("Archive"))),
                };
                List<string> seen = new List<string>();
                foreach (var step in steps)
                {
                    Right(x, step.path.Split('>'));
                    seen.AddRange(Run(x, "miDeleteItem", new Ask()));
                    Assert.True(step.gone(), step.path);
                }
                // the web with child webs is removed with them when the user agrees
                Assert.Equal(12, seen.Count);
                // Sub is the fourth step; its first box confirms the delete and its second, at
                // index 4, warns about its child web Deep.
                Assert.StartsWith("This web contains child webs", seen[4]);
                Assert.Equal("Are you sure that you would like to remove the object 'Archive (0)'?", seen[11]);
                // OnRemove fires once for each of the 11 deletions.
                Assert.Equal(11, removed);
            });
        }

        [Fact]
        public void DeclinedOrFailedDeletesKeepTheObjectAndCheckedNodesGetOneSummaryOfTheFailures()
        {
            With(x =>
            {
                Right(x, "Sub Sites", "Sub");
                // With Yes, then No to the child-webs warning, the third message reports the
                // refusal.
                Assert.Contains("You can't delete a site that has subsites.", Run(x, "miDeleteItem", new Ask { Boxes = new[] { Y, N, OK } })[2]);
                Right(x, "Libraries", "Docs", "DocumentLibrary.Items", "Docs/a.txt", "Versions", "Version - 2.0");
                // With Yes, then OK, the second message reports that version 2.0 could not be
                // deleted.
                Assert.StartsWith("Unable to delete object '2.0'", Run(x, "miDeleteItem", new Ask { Boxes = new[] { Y, OK } })[1]);
                // Both child webs and both versions of a.txt are still there.
                Assert.Equal("2 2", Web.Webs.Count + " " + List("Docs").Items[0].Versions.Count);
                // Checking the nodes makes the delete cover both item 1 and item 2.
                Right(x, "SPList", "Tasks", "List.Items", "1.").Checked = true;
                Right(x, "SPList", "Tasks", "List.Items", "2.").Checked = true;
                List<string> seen = Run(x, "miDeleteItem", new Ask { Boxes = new[] { Y, N, OK } });
                // With Yes, No and OK, item 1 is removed, item 2 is counted as a failure, and the
                // third message sums this up.
                Assert.Equal(3, seen.Count);
                // the format string puts the failures in twice, for its {0}{0}
                Assert.StartsWith("The following items could not be removed:2. Two", seen[2]);
                Assert.Contains("There were 1 failures out of 2 attempts", seen[2]);
                Assert.Equal("2:Two,3:Three,5:Five", Items("Tasks"));
            });
        }

        [Fact]
        public void ListItemsAreRemovedByIdInBatchByTypedIdsOrACamlQueryAndAll()
        {
            With(x =>
            {
                Right(x, "SPList", "Tasks");
                // The input dialog is answered with Id 2, which removes that item.
                Assert.Contains("SPListItem removed!!", Run(x, "miRemoveListItem_Click", new Ask { Id = 2 }));
                // The CAML query selects Three, which is deleted even though the box is answered
                // No.
                Run(x, "DeleteItemsBatch_Click", new Ask { Boxes = new[] { N }, Query = Where("Title", "Text", "Three") });
                Assert.Equal("1:One,5:Five", Items("Tasks"));
                // Item 1 is deleted; 9 matches no item.
                Run(x, "DeleteItemsBatch_Click", new Ask { Ids = "1,9" });
                Assert.Equal(new[] { "-1942616485", "DialogInputForm", "-1942616534" }, Run(x, "DeleteItemsBatch_Click", new Ask { Ids = "5", Boxes = new[] { Y, OK } }));
                Assert.Equal("5:Five", Items("Tasks"));
                Run(x, "DeleteAllListItems_Click", new Ask());
                Assert.Equal(0, List("Tasks").ItemCount);
                // a library's items are deleted one by one; an unknown id is passed over
                Right(x, "Libraries", "Docs");
                Run(x, "DeleteItemsBatch_Click", new Ask { Ids = "1\n9" });
                Assert.Equal("2:", Items("Docs"));
                // in a batch, each document is named by its file's URL
                Call(x, "DeleteItemsBatch", List("Docs"), new[] { 2 });
                Assert.Equal("", Items("Docs"));
                // Even with an empty list, deleting all items asks once.
                Assert.Equal(new[] { "Remove all items of the list?" }, Run(x, "DeleteAllListItems_Click", new Ask()));
                Assert.Equal(0, List("Docs").ItemCount);
            });
        }

        [Fact]
        public void EditingOneItemSetsItsValuesWithCheckInApprovalAndTheChosenSaveMethod()
        {
            With(x =>
            {
                Right(x, "Libraries", "Docs");
                // Item 1 of Docs is a.txt. It is edited with check-in set to the first check-in
                // type and saved with Update.
                Run(x, "miUpdateItem", new Ask { Id = 1, Dialog = Edit("Title", "Checked", f =>
                {
                    Field<CheckBox>(f, "cbCheckIn").Checked = true;
                    Field<ComboBox>(f, "cbCheckInType").SelectedIndex = 0;
                    Field<RadioButton>(f, "rbUpdate").Checked = true;
                }) });
                SPListItem a = List("Docs").Items[0];
                // a.txt starts with versions 1.0 and 2.0, so the update adds 3.0, and the check-in
                // leaves the file with no checkout.
                Assert.Equal("Checked 3.0 None", a.Title + " " + a.Versions[0].VersionLabel + " " + a.File.CheckOutType);
                // versions added by SystemUpdate(false), SystemUpdate(true), Update, UpdateOverwriteVersion
                List<int> added = new List<int>();
                foreach (string method in new[] { "rbSystemUpdate", "rbSystemUpdateTrue", "rbUpdate", "rbUpdateOverwriteVersion" })
                {
                    int before = List("Docs").Items[1].Versions.Count;
                    // Each pass edits item 2 (p.aspx), uses the save method's name as the title,
                    // and picks that method's radio button.
                    Run(x, "miUpdateItem", new Ask { Id = 2, Dialog = Edit("Title", method, f => Field<RadioButton>(f, method).Checked = true) });
                    added.Add(List("Docs").Items[1].Versions.Count - before);
                }
                Assert.Equal(new[] { 0, 1, 1, 0 }, added);
                Assert.Equal("rbUpdateOverwriteVersion", List("Docs").Items[1].Title);
                Right(x, "SPList", "Reviews");
                // On the moderated Reviews list the edit counts as a change, and the item ends up
                // Approved.
                Assert.DoesNotContain("No modifications were set..", Run(x, "miUpdateItem", new Ask { Id = 1, Dialog = Edit("Title", "Approved") }));
                Assert.Equal(SPModerationStatusType.Approved, List("Reviews").Items[0].ModerationInformation.Status);
            });
        }

        [Fact]
        public void ItemsAreUpdatedInBatchByIdsOrACamlQueryPageByPageAndCreatedWithIdAndSame()
        {
            With(x =>
            {
                Right(x, "SPList", "Tasks");
                // Ids can be separated by semicolons.
                Run(x, "miUpdateList", new Ask { Ids = "1;2", Boxes = new[] { N, OK }, Dialog = Edit("Title", "Semi") });
                Assert.Equal("1:Semi,2:Semi,3:Three,5:Five", Items("Tasks"));
                // "Pagination Mode" sends the changes through ProcessBatchData
                Action<Form> batches = f => Field<CheckBox>(f, "cbAutomaticBatches").Checked = true;
                // With pagination turned on, commas in Ids work too, and the result is the same as
                // without it.
                Run(x, "miUpdateList", new Ask { Ids = "2,3", Boxes = new[] { N, OK }, Dialog = Edit("Title", "Auto", batches) });
                Assert.Equal("1:Semi,2:Auto,3:Auto,5:Five", Items("Tasks"));
                // approval checked on a list without it; each page sends its own items once (one version each)
                List("Tasks").EnableVersioning = true;
                int versions = List("Tasks").GetItemById(2).Versions.Count;
                // With one record per batch, the two matching items go out as two pages.
                Ask caml = new Ask { Boxes = new[] { Y, OK }, Query = Where("Title", "Text", "Auto"), Dialog = Edit("Title", "Caml", f => { batches(f); Field<TextBox>(f, "tbRecordsPerBatch").Text = "1"; Field<CheckBox>(f, "cbModeration").Checked = true; }) };
                Assert.Equal("2 Item(s) Completed Successfully", Run(x, "miUpdateList", caml).Last());
                Assert.Equal("1:Semi,2:Caml,3:Caml,5:Five", Items("Tasks"));
                // Even across pages, each item gains a single version.
                Assert.Equal(versions + 1, List("Tasks").GetItemById(2).Versions.Count);
                Right(x, "SPList", "Archive");
                // Three records are created, and $id is replaced by 0, 1 and 2 in turn.
                Run(x, "miCreateNewItem", new Ask { Dialog = Edit("Title", "New $id", f => Field<TextBox>(f, "tbRecordsPerBatch").Text = "3") });
                Assert.Equal("1:New 0,2:New 1,3:New 2", Items("Archive"));
                // $same is replaced by ten letters or digits, as the pattern checks.
                Run(x, "miCreateNewItem", new Ask { Dialog = Edit("Title", "S $same", f => Field<TextBox>(f, "tbRecordsPerBatch").Text = "1") });
                Assert.Matches("^S [a-zA-Z0-9]{10}$", List("Archive").Items[3].Title);
                // Toggling "Display Read Only Fields" in batch add lists the fields again.
                using (DialogEditItemForm add = new DialogEditItemForm { List = List("Archive"), IsBatchCreate = true })
                {
                    add.Show();
                    ComboBox fields = Field<ComboBox>(add, "cbFields");
                    int shown = fields.Items.Count;
                    Field<CheckBox>(add, "cbReadHiddenFields").Checked = false;
                    // The field count stays the same after the toggle, so the list is refilled
                    // rather than appended to.
                    Assert.True(shown > 0 && fields.Items.Count == shown);
                }
            });
        }

        [Fact]
        public void ItemsAreMovedAndCopiedToTheListOrFolderPickedInTheDialogsExplorer()
        {
            With(x =>
            {
                List<string> results = new List<string>();
                Right(x, "SPList", "Tasks");
                // Items 1 and 2 move into the Done folder, and their URLs become Done/1_.000 and
                // Done/2_.000.
                Run(x, "miMoveItem", new Ask { Ids = "1,2", Dialog = Move(results, "SPList", "Tasks", "Folders", "Done") });
                Assert.Equal("Lists/Tasks/Done/1_.000 Lists/Tasks/Done/2_.000", string.Join(" ", List("Tasks").Items.Cast<SPListItem>().Take(2).Select(i => i.Url)));
                Assert.Contains("Id 2 and url Lists/Tasks/Done/2_.000 has been successfully moved to /sites/t/Lists/Tasks/Done/", results[0]);
                // The CAML query selects item 3, which is copied into Archive, where it becomes
                // item 1; Tasks keeps its item count.
                Run(x, "miCopyMoveItems", new Ask { Boxes = new[] { N, OK }, Query = Where("ID", "Counter", "3"), Dialog = Move(results, "SPList", "Archive") });
                Assert.Equal("1:Three", Items("Archive"));
                Assert.Equal(5, List("Tasks").ItemCount);
                // an item of a list moves only inside its list
                Assert.Equal("0 items have been moved, 1 errors", Run(x, "miMoveItem", new Ask { Ids = "3,9", Boxes = new[] { Y, OK }, Dialog = Move(results, "SPList", "Archive") }).Last());
                Assert.Contains("***EXCEPTION - Item with Id 3", results[2]);
                Assert.Contains("INVALID ID - there was no record with id 9", results[2]);
                Right(x, "Libraries", "Docs", "Folders");
                // The trailing comma in "1," leaves a single id; a.txt moves into the Old folder.
                Run(x, "miMoveItem", new Ask { Ids = "1,", Dialog = Move(results, "Libraries", "Docs", "Folders", "Old") });
                Assert.Equal("Docs/Old/a.txt", List("Docs").Items[0].Url);
            });
        }

        [Fact]
        public void CopyTakesEveryPageAndDeletesTheSourceWhenAskedAndASingleItemMovesWithoutFilterDialogs()
        {
            With(x =>
            {
                List<string> results = new List<string>();
                // Sets the time limit to 1, then moves into Archive as Move does.
                Func<Form, bool> copy = f => { Field<TextBox>(f, "tbTimeLimit").Text = "1"; return Move(results, "SPList", "Archive")(f); };
                Right(x, "SPList", "Tasks");
                // The query ID < 3 copies items 1 and 2.
                Run(x, "miCopyMoveItems", new Ask { Boxes = new[] { N, OK }, Query = "<Where><Lt><FieldRef Name='ID'/><Value Type='Counter'>3</Value></Lt></Where>", Dialog = copy });
                Assert.Equal("1:One,2:Two", Items("Archive"));
                // Deleting after the copy removes item 3 from Tasks.
                Run(x, "miCopyMoveItems", new Ask { Boxes = new[] { N, OK }, Query = Where("ID", "Counter", "3"), Dialog = f => { Field<CheckBox>(f, "chkDeleteAfterCopy").Checked = true; return copy(f); } });
                Assert.Equal("1:One,2:Two,3:Three", Items("Archive"));
                Assert.Equal("1:One,2:Two,5:Five", Items("Tasks"));
                Ask single = new Ask { Ids = "1,", Dialog = Move(results, "SPList", "Tasks", "Folders", "Done") };
                // With Item set on the form, only the move dialog opens and no id is asked for.
                Answering(single.Answer, () => new DialogMoveItemsForm { Item = List("Tasks").GetItemById(1) }.ShowDialog(x), x.FindForm());
                Assert.DoesNotContain("DialogInputForm", single.Seen);
                Assert.Equal("Lists/Tasks/Done/1_.000", List("Tasks").GetItemById(1).Url);
            });
        }

        [Fact]
        public void TheRecycleBinIsMovedToTheSecondStageAndEmptiedForTheWebAndTheSite()
        {
            With(x =>
            {
                // Each entry is shown as its title plus the first letter of its state: F for the
                // first stage, S for the second.
                Func<string> states = () => string.Join(",", Web.Site.RecycleBin.Cast<SPRecycleBinItem>().Select(r => r.Title + " " + r.ItemState.ToString()[0]));
                // At the start, the bin holds Tasks item 6 and the item from the Notes list in
                // Sub.
                Assert.Equal("6_.000 F,1_.000 F", states());
                Right(x, "SPList", "Tasks");
                Run(x, "MoveRecycleBinToSecondStage_Click", new Ask { Boxes = new[] { Y, N } });
                // With Yes then No, only 6_.000 moves; the Notes entry stays in the first stage.
                Assert.Equal("6_.000 S,1_.000 F", states());
                List("Tasks").Items[0].Recycle();
                Run(x, "DeleteRecycleBin_Click", new Ask { Boxes = new[] { Y, N } });
                // Tasks item 1 was just recycled. With Yes then No, the listing is the same as
                // before the recycle, so the new entry is gone while the others stay as they were.
                Assert.Equal("6_.000 S,1_.000 F", states());
                Run(x, "MoveRecycleBinToSecondStage_Click", new Ask());
                // Answering Yes to everything moves the remaining first-stage entry as well.
                Assert.Equal("6_.000 S,1_.000 S", states());
                Run(x, "DeleteRecycleBin_Click", new Ask());
                Assert.Equal("", states());
            });
        }

        [Fact]
        public void ACustomizedPageIsRevertedOnceAndAFileIsDownloaded()
        {
            With(x =>
            {
                Right(x, "Libraries", "Docs", "DocumentLibrary.Items", "Docs/p.aspx");
                // p.aspx gets its template content "orig" back.
                Assert.Equal(new[] { "The file has been reverted to its site definition." }, Run(x, "mnuRevertContentStream_Click", new Ask()));
                Assert.Equal("orig", System.Text.Encoding.UTF8.GetString(List("Docs").RootFolder.Files["p.aspx"].OpenBinary()));
                // A second revert of p.aspx is refused, since it is no longer customized.
                Assert.Equal(new[] { "This file is not customized." }, Run(x, "mnuRevertContentStream_Click", new Ask()));
                Right(x, "Libraries", "Docs", "DocumentLibrary.Items", "Docs/a.txt");
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                // FileName answers the save dialog with path, so the download of a.txt lands
                // there.
                Answering(FileName(path), () => Field<ToolStripMenuItem>(x, "miDownload").PerformClick(), x.FindForm());
                Assert.Equal("hello", File.ReadAllText(path));
                File.Delete(path);
            });
        }
    }
}
