/*
 * Tests drive the Manage Navigation dialog end to end, opening it from the site explorer over an
 * in-memory farm. WithDialog loads the farm, shows an explorer on a form, selects the Nav web and
 * starts the dialog from the explorer's menu handler. It then hands the open dialog to each test.
 * Select and Press change the dialog's tree selection and click its buttons. Any window a click
 * opens is answered with OK unless the test passes its own answer. Assertions read the navigation
 * back through a freshly opened SPWeb.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using Xunit;

namespace MOSSControls.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// The Nav web's QuickLaunch holds Lists, which has an internal and an external child,
        /// followed by the empty Links node. The tests index these by position, so QuickLaunch[0]
        /// is Lists and QuickLaunch[1] is Links until a test reorders them.
        /// </summary>
        const string Farm = @"<Farm><WebApplication Name='Test' Url='http://test'><Site Url='http://test/sites/n'>
  <Web Title='Nav' Name=''>
    <QuickLaunch>
      <Node Title='Lists'><Node Title='Tasks' Url='/sites/n/Lists/Tasks'/><Node Title='Issues' Url='http://tracker/issues' External='TRUE'/></Node>
      <Node Title='Links'/>
    </QuickLaunch>
    <TopNavigationBar><Node Title='Home' Url='/sites/n'/></TopNavigationBar>
    <List Title='Tasks' Url='Lists/Tasks' Template='100'/>
  </Web></Site></WebApplication></Farm>";

        /// <summary>
        /// Opens the dialog from the explorer's "Manage Navigation..." entry on the web and runs
        /// body on it.
        /// </summary>
        static void WithDialog(Action<DialogManageNavigationForm> body)
        {
            Ui.Sta(() =>
            {
                Ui.LoadFarm(Farm);
                using (Form form = new Form())
                {
                    SPSiteExplorer explorer = new SPSiteExplorer { Dock = DockStyle.Fill };
                    form.Controls.Add(explorer);
                    form.Show();
                    explorer.RefreshTree("http://test/sites/n");
                    // The menu handler acts on the explorer's selected node, so the Nav web must
                    // be selected before the click.
                    Ui.Field<TreeView>(explorer, "treeView").SelectedNode = SiteExplorerTests.Node(explorer, "http://test/sites/n", "Webs", "Nav");
                    Ui.Call(explorer, "ManageNavigation_Click", explorer, EventArgs.Empty);
                    // Single throws if no dialog or more than one is open, which is why the
                    // finally below closes the dialog after every body.
                    DialogManageNavigationForm dialog = Application.OpenForms.OfType<DialogManageNavigationForm>().Single();
                    // Pending window messages are processed so that the dialog has settled before
                    // the body inspects it.
                    Application.DoEvents();
                    try { body(dialog); }
                    finally { dialog.Close(); }
                }
            });
        }

        static TreeView Tree(DialogManageNavigationForm dialog)
        {
            return Ui.Field<TreeView>(dialog, "treeViewSharepointSite");
        }

        /// <summary>
        /// The dialog's buttons act on its tree selection, so the found node is selected as well as
        /// returned.
        /// </summary>
        static TreeNode Select(DialogManageNavigationForm dialog, params string[] path)
        {
            TreeNode node = SiteExplorerTests.Node(Tree(dialog).Nodes, path);
            Tree(dialog).SelectedNode = node;
            return node;
        }

        static string[] Titles(SPNavigationNodeCollection nodes)
        {
            return nodes.Cast<SPNavigationNode>().Select(n => n.Title).ToArray();
        }

        /// <summary>
        /// A new site and web are opened on each call, so assertions read the navigation the dialog
        /// stored rather than the dialog's own tree.
        /// </summary>
        static SPWeb Web()
        {
            return new SPSite("http://test/sites/n").OpenWeb();
        }

        static void Press(DialogManageNavigationForm dialog, string button, Func<Form, DialogResult> answer = null)
        {
            // Any form opened by the click is answered with answer, or with OK by default, so
            // confirmations and edit dialogs close without a user.
            Ui.Answering(answer ?? (f => DialogResult.OK), () => Ui.Field<Button>(dialog, button).PerformClick(), dialog, dialog.Owner);
        }

        [Fact]
        public void TheDialogShowsTheWebAndItsMenus()
        {
            WithDialog(dialog =>
            {
                // Only the two menus appear at the top level, and the Lists node lists its
                // children in stored order.
                Assert.Equal(new[] { "QuickLaunch", "TopNavigationBar" }, Tree(dialog).Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Tasks", "Issues" }, SiteExplorerTests.Node(Tree(dialog).Nodes, "QuickLaunch", "Lists").Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.NotNull(SiteExplorerTests.Node(Ui.Field<SPSiteExplorer>(dialog, "spSiteExplorer"), "http://test/sites/n", "Webs", "Nav"));
            });
        }

        [Fact]
        public void AddPutsTheExplorersObjectUnderTheSelectedNode()
        {
            WithDialog(dialog =>
            {
                SPSiteExplorer explorer = Ui.Field<SPSiteExplorer>(dialog, "spSiteExplorer");
                // The explorer's selection is the object to add, and the dialog's selection
                // (Links, set below) is the parent that receives it.
                Ui.Field<TreeView>(explorer, "treeView").SelectedNode = SiteExplorerTests.Node(explorer, "http://test/sites/n", "Webs", "Nav", "SPList", "Tasks");
                Select(dialog, "QuickLaunch", "Links");
                Press(dialog, "buttonAdd");
                SPNavigationNode added = Web().Navigation.QuickLaunch[1].Children[0];
                // The title takes the explorer node's text, including its "(0)" suffix, while the
                // Url is the list's web-relative address.
                Assert.Equal("Tasks (0)", added.Title);
                Assert.Equal("Lists/Tasks", added.Url);
            });
        }

        [Fact]
        public void AddWithNothingSelectedInTheExplorerAddsNothing()
        {
            WithDialog(dialog =>
            {
                // With no explorer selection the click has nothing to add, so Links keeps zero
                // children.
                Ui.Field<TreeView>(Ui.Field<SPSiteExplorer>(dialog, "spSiteExplorer"), "treeView").SelectedNode = null;
                Select(dialog, "QuickLaunch", "Links");
                Press(dialog, "buttonAdd");
                Assert.Equal(0, Web().Navigation.QuickLaunch[1].Children.Count);
            });
        }

        [Fact]
        public void MoveButtonsReorderAndEditAndLabelEditRename()
        {
            WithDialog(dialog =>
            {
                Select(dialog, "QuickLaunch", "Lists", "Tasks");
                // Moving Tasks down one place swaps it with Issues inside Lists.
                Press(dialog, "buttonMoveDown");
                Assert.Equal(new[] { "Issues", "Tasks" }, Titles(Web().Navigation.QuickLaunch[0].Children));
                Select(dialog, "QuickLaunch", "Links");
                // Moving Links up from position 1 puts it before Lists at the top of QuickLaunch.
                Press(dialog, "buttonMoveUp");
                Assert.Equal(new[] { "Links", "Lists" }, Titles(Web().Navigation.QuickLaunch));
                Select(dialog, "QuickLaunch", "Links");
                // The edit form's answer renames the wrapper it shows to "Web Links" and confirms
                // with OK, which the later assertion reads back from the web.
                Press(dialog, "buttonEdit", f => { ((WrapperClasses.NavigationNodeWrapperClass)((DialogInputForm)f).SelectedObject).Title = "Web Links"; return DialogResult.OK; });
                TreeNode home = Select(dialog, "TopNavigationBar", "Home");
                // The label-edit handler is raised directly with the new text "Start" instead of
                // editing the label through the UI.
                Ui.Call(dialog, "TreeViewSharepointSiteAfterLabelEdit", dialog, new NodeLabelEditEventArgs(home, "Start"));
                Assert.Equal(new[] { "Web Links", "Lists" }, Titles(Web().Navigation.QuickLaunch));
                Assert.Equal(new[] { "Start" }, Titles(Web().Navigation.TopNavigationBar));
            });
        }

        [Fact]
        public void RemoveTakesAnEmptyNodeAndRefusesOneWithChildren()
        {
            WithDialog(dialog =>
            {
                Select(dialog, "QuickLaunch", "Lists");
                // Lists still has two children, so its removal is refused, and the assertion below
                // shows it remains with both children.
                Press(dialog, "buttonRemove");
                Select(dialog, "QuickLaunch", "Links");
                // Links has no children and is removed, leaving only Lists in QuickLaunch.
                Press(dialog, "buttonRemove");
                Assert.Equal(new[] { "Lists" }, Titles(Web().Navigation.QuickLaunch));
                Assert.Equal(2, Web().Navigation.QuickLaunch[0].Children.Count);
            });
        }

        [Fact]
        public void ExportedNavigationImportsBackUnderItsParentsMatchedByTitleOrCreated()
        {
            WithDialog(dialog =>
            {
                // Export All writes its file beside the test host executable, and the import below
                // reads the same file.
                string file = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "exportNavigation.xml");
                Press(dialog, "buttonExportAll");
                Assert.Contains("title=\"Issues\"", File.ReadAllText(file));
                // Deleting QuickLaunch[0] removes Lists along with Tasks and Issues, so only the
                // import can bring them back.
                Web().Navigation.QuickLaunch[0].Delete();
                // The first import recreates Lists. The second import finds Lists by title and
                // reuses it, so the assertions below show no duplicates.
                for (int i = 0; i < 2; i++)
                {
                    Select(dialog, "QuickLaunch");
                    Ui.Answering(Ui.FileName(file), () => Ui.Call(dialog, "ImportToolStripMenuItemClick", dialog, EventArgs.Empty), dialog, dialog.Owner);
                }
                // The recreated Lists is appended after Links, which reverses the original order.
                Assert.Equal(new[] { "Links", "Lists" }, Titles(Web().Navigation.QuickLaunch));
                Assert.Equal(new[] { "Tasks", "Issues" }, Titles(Web().Navigation.QuickLaunch[1].Children));
                Assert.True(Web().Navigation.QuickLaunch[1].Children[1].IsExternal);
                // The dialog's tree node Name carries the id of the navigation node it stands for,
                // which ties the tree to the imported node.
                Assert.Equal(Web().Navigation.QuickLaunch[1].Children[1].Id.ToString(), SiteExplorerTests.Node(Tree(dialog).Nodes, "QuickLaunch", "Lists", "Issues").Name);
            });
        }
    }
}
