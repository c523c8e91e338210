/*
 * Exercises the SPSiteExplorer tree control against a farm described as XML, checking the node
 * texts it builds and the events, menus and clipboard text it produces. WithExplorer hosts one
 * explorer per test and loads the site collection at Url. Node then walks the tree by text
 * prefixes, and Click feeds a left click to the explorer's own mouse handler. Tests expect a click
 * on a category node to fill that node's children, so they click categories before reading them.
 * Setup callbacks run before the first load, so handlers and settings are already in place when it
 * happens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MOSSControls.Tests
{
    public class SiteExplorerTests
    {
        /// <summary>
        /// Equals the Site Url in Farm and is also the prefix of the top tree node's text, so Node
        /// paths start with it.
        /// </summary>
        public const string Url = "http://test/sites/t";

        /// <summary>
        /// One web application holding one site collection whose root web has a Tasks list, a Docs
        /// library and a Sub to Deep chain of subwebs. The expected strings in the tests come from
        /// these attribute values.
        /// </summary>
        public const string Farm = @"<Farm>
  <Server Name='SP01'/>
  <TermStore Name='Terms'><TermGroup Name='Site Terms' Site='http://test/sites/t'><TermSet Name='Regions'><Term Name='Europe'/></TermSet></TermGroup></TermStore>
  <WebApplication Name='Test - 80' Url='http://test'>
    <Feature Id='2510d73f-7109-4ccc-8a1c-314894deeb3a'/>
    <Job Name='job-a' Title='Job A' Schedule='hourly between 0 and 59'/>
    <Site Url='http://test/sites/t'>
      <User ID='1' LoginName='T\ann' Name='Ann' SiteAdmin='TRUE'/>
      <User ID='2' LoginName='T\bob' Name='Bob'/>
      <Group ID='3' Name='Owners' Owner='T\ann' Members='T\ann;T\bob'/>
      <RoleDefinition Name='Full Control' Type='Administrator' Permissions='FullMask'/>
      <Web Title='Root' Name=''>
        <Role Principal='Owners' Roles='Full Control'/>
        <Role Principal='T\bob' Roles='Full Control'/>
        <Property Key='Department' Value='IT'/>
        <EventReceiver Name='R' Type='WebDeleting' Class='T.WebReceiver' Assembly='T' SequenceNumber='10000'/>
        <Alert Title='Task alert' User='T\bob' List='Tasks' Frequency='Daily'/>
        <Field ID='{5a3d1c2b-1111-4a4a-9b9b-000000000001}' Name='Budget' DisplayName='Budget' Type='Number' Group='Custom Columns'/>
        <ContentType ID='0x0100AA' Name='Project' Group='Custom Types'><FieldRef Name='Budget'/></ContentType>
        <List Title='Tasks' Url='Lists/Tasks' Template='100'>
          <EventReceiver Name='L' Type='ItemAdded' Class='T.ListReceiver' Assembly='T' SequenceNumber='10000'/>
          <Item ID='1' Title='First'><Version Label='1.0' Title='First draft'/></Item>
          <Item ID='2' Title='Second'/>
          <Folder Name='Archive'><Item ID='3' Title='Old'/></Folder>
        </List>
        <List Title='Docs' Url='Docs' Template='101'><File Name='a.txt' Content='hello'/></List>
        <Web Name='sub' Title='Sub'><Web Name='deep' Title='Deep'/></Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>";

        /// <summary>
        /// Shows an explorer on a site collection of a farm (the test farm's, by default) and runs
        /// body on it.
        /// </summary>
        internal static void WithExplorer(Action<SPSiteExplorer> body, Action<SPSiteExplorer> setUp = null, string farm = Farm, string url = Url)
        {
            // Everything, including body, runs inside this callback, so the form and explorer are
            // still alive when body asserts on them.
            Ui.Sta(() =>
            {
                // The farm text is passed in before the explorer is created and before RefreshTree
                // asks for url.
                Ui.LoadFarm(farm);
                using (Form form = new Form())
                {
                    // Context menus and checkboxes are switched on because the right-click and
                    // checked-node tests depend on them.
                    SPSiteExplorer explorer = new SPSiteExplorer { Dock = DockStyle.Fill, AllowContextMenu = true, ShowCheckBoxes = true };
                    // setUp runs before the control is added, shown and refreshed. That is why the
                    // first test sees the begin, end and status events of the initial load, and
                    // why MaxSubSiteLevelAutoRetrieve already applies to it.
                    if (setUp != null) setUp(explorer);
                    form.Controls.Add(explorer);
                    // Showing the form gives the TreeView a handle and laid-out nodes, which
                    // Bounds and HitTest in the checkbox test rely on.
                    form.Show();
                    explorer.RefreshTree(url);
                    body(explorer);
                }
            });
        }

        /// <summary>
        /// Matches each path segment against the start of a child's text and takes the first match.
        /// "Tasks" therefore finds "Tasks (4)", and Url finds the top node. A missing segment fails
        /// the test with "no node" plus that segment, and an empty path returns null.
        /// </summary>
        public static TreeNode Node(TreeNodeCollection nodes, params string[] path)
        {
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.StartsWith(text));
                Assert.True(node != null, "no node " + text);
                nodes = node.Nodes;
            }
            return node;
        }

        public static TreeNode Node(SPSiteExplorer explorer, params string[] path)
        {
            // Starts the walk from the nodes of the explorer's treeView field.
            return Node(Ui.Field<TreeView>(explorer, "treeView").Nodes, path);
        }

        /// <summary>A left click on the node, through the handler the tree's NodeMouseClick runs.</summary>
        public static TreeNode Click(SPSiteExplorer explorer, TreeNode node)
        {
            // Calls the handler directly with location 0,0, away from the checkbox, so this counts
            // as a plain left click on the node.
            Ui.Call(explorer, "_onTreeNodeMouseClick", explorer, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
            return node;
        }

        /// <summary>
        /// Reads direct children only, not deeper descendants.
        /// </summary>
        static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        [Fact]
        public void RefreshTreeLoadsTheSiteCollectionAndCategoryClicksFillTheirNodes()
        {
            List<string> events = new List<string>();
            WithExplorer(explorer =>
            {
                // The initial RefreshTree has already raised begin, then end, then a status naming
                // the loaded URL.
                Assert.Equal(new[] { "begin", "end", Url + " loaded" }, events);
                TreeNode root = Node(explorer, Url, "Webs", "Root");
                Assert.Equal(new[] { "Tasks (4)" }, Texts(Node(root.Nodes, "SPList")));
                // Item 3 sits inside the Archive folder yet is listed with the other items, and
                // its path includes the folder.
                Assert.Equal(new[] { "1. First (Lists/Tasks/1_.000)", "2. Second (Lists/Tasks/2_.000)", "3. Old (Lists/Tasks/Archive/3_.000)" },
                    Texts(Click(explorer, Node(root.Nodes, "SPList", "Tasks", "List.Items"))));
                // The Users category yields Bob only, while the All Users case in the theory below
                // expects Ann.
                Assert.Equal(new[] { "Bob [T\\bob] [ID: 2]" }, Texts(Click(explorer, Node(root.Nodes, "Users"))));
                // The count of 2 matches the two logins in the group's Members attribute.
                Assert.Equal(new[] { "Owners [ID: 3] 2 User(s)" }, Texts(Click(explorer, Node(root.Nodes, "Groups"))));
                Assert.Equal(new[] { "Ann [T\\ann] [ID: 1]", "Bob [T\\bob] [ID: 2]" }, Texts(Click(explorer, Node(root.Nodes, "Groups", "Owners"))));
                Assert.Equal(new[] { "Sub" }, Texts(Node(root.Nodes, "Sub Sites")));
                Assert.Equal(new[] { "Deep" }, Texts(Click(explorer, Node(root.Nodes, "Sub Sites", "Sub", "Sub Sites"))));
                // Timer Jobs hangs off the site collection node, not off a web.
                Assert.Equal(new[] { "Job A, job-a" }, Texts(Click(explorer, Node(explorer, Url, "Timer Jobs"))));
                TreeNode project = Click(explorer, Node(explorer, Url, "Content Types", "Custom Types", "Project"));
                // Clicking a content type gives it three fixed categories, and Fields is filled
                // only by its own click.
                Assert.Equal(new[] { "Fields", "Event Receivers", "Workflow Associations" }, Texts(project));
                Assert.Contains("Budget -> Budget", Texts(Click(explorer, Node(project.Nodes, "Fields"))));
            }, explorer =>
            {
                explorer.OnSiteRefreshBegin += (s, e) => events.Add("begin");
                explorer.OnSiteRefreshEnd += (s, e) => events.Add("end");
                explorer.OnStatusChanged += (s, e) => events.Add(e.Status);
            });
        }

        /// <summary>
        /// Each path is split on '/' and walked from the root web. Only the last node is clicked,
        /// and the expected text must be one of its children.
        /// </summary>
        [Theory]
        [InlineData("Event Receivers", "class = T.WebReceiver, type = WebDeleting, sequenceNumber = 10000")]
        [InlineData("Content Types", "Custom Types")]
        [InlineData("Columns", "Custom Columns")]
        [InlineData("All Users", "Ann [T\\ann] [ID: 1]")]
        [InlineData("Site Users", "Bob [T\\bob] [ID: 2]")]
        [InlineData("Web.Alerts", "Task alert (List, All, Daily, On)")]
        [InlineData("Web.Taxonomy", "Regions")]
        [InlineData("SPList/Tasks/Event Receivers", "class = T.ListReceiver, type = ItemAdded, sequenceNumber = 10000")]
        [InlineData("SPList/Tasks/Columns", "Title -> Title")]
        [InlineData("SPList/Tasks/Content Types", "Item")]
        [InlineData("SPList/Tasks/Folders", "Archive Url: Lists/Tasks/Archive")]
        [InlineData("Libraries/Docs/DocumentLibrary.Items", "Docs/a.txt -> None")]
        [InlineData("Libraries/Docs/Forms and Views", "All Items -> Docs/Forms/AllItems.aspx")]
        [InlineData("Users/Bob/Alerts", "Task alert (List, All, Daily, On)")]
        public void EachCategoryTagMeetsItsBrowseCase(string path, string child)
        {
            WithExplorer(explorer =>
            {
                TreeNode web = Node(explorer, Url, "Webs", "Root");
                string[] parts = path.Split('/');
                // User nodes exist only after the Users category has been clicked, so a path
                // through Users clicks that category first.
                if (parts[0] == "Users")
                    Click(explorer, Node(web.Nodes, "Users"));
                Assert.Contains(child, Texts(Click(explorer, Node(web.Nodes, parts))));
            });
        }

        /// <summary>
        /// With levels 0 the root's Sub Sites stays empty, 1 adds Sub, and 2 also fills Sub's own
        /// Sub Sites with Deep.
        /// </summary>
        [Theory]
        [InlineData(0, new string[0])]
        [InlineData(1, new[] { "Sub" })]
        [InlineData(2, new[] { "Sub", "Deep" })]
        public void SubSitesAreRetrievedDownToMaxSubSiteLevelAutoRetrieve(int levels, string[] loaded)
        {
            WithExplorer(explorer =>
            {
                List<string> webs = new List<string>();
                TreeNode subSites = Node(explorer, Url, "Webs", "Root", "Sub Sites");
                // Follows the first child of each Sub Sites node without clicking anything, so
                // only webs retrieved during the load are counted.
                while (subSites != null && subSites.Nodes.Count > 0)
                {
                    webs.Add(subSites.Nodes[0].Text);
                    subSites = subSites.Nodes[0].Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.StartsWith("Sub Sites"));
                }
                Assert.Equal(loaded, webs);
            }, explorer => explorer.MaxSubSiteLevelAutoRetrieve = levels);
        }

        /// <summary>
        /// Checks the root web, the Tasks list, the Sub web and the Groups category. Only Root and
        /// Sub are kept, Tasks is unchecked because it is not a web, and the Groups category is not
        /// recorded.
        /// </summary>
        [Fact]
        public void CheckedNodesKeepToOneKindOfObject()
        {
            WithExplorer(explorer =>
            {
                TreeNode root = Node(explorer, Url, "Webs", "Root");
                root.Checked = true;
                Node(root.Nodes, "SPList", "Tasks").Checked = true;
                Node(root.Nodes, "Sub Sites", "Sub").Checked = true;
                Node(root.Nodes, "Groups").Checked = true;
                List<TreeNode> checkedNodes = Ui.Field<List<TreeNode>>(explorer, "checkedNodes");
                Assert.Equal(new[] { "Root", "Sub" }, checkedNodes.Select(n => n.Text));
                Assert.False(Node(root.Nodes, "SPList", "Tasks").Checked);
                // Unchecking Root removes it from checkedNodes and leaves Sub.
                root.Checked = false;
                Assert.Equal(new[] { "Sub" }, checkedNodes.Select(n => n.Text));
            });
        }

        [Fact]
        public void AClickOnTheCheckBoxOfAWebOnlyChecksIt()
        {
            WithExplorer(explorer =>
            {
                TreeNode sub = Node(explorer, Url, "Webs", "Root", "Sub Sites", "Sub");
                sub.EnsureVisible();
                sub.Checked = true;
                // The tree draws the checkbox to the left of the node's text. The point 28 pixels
                // left of Bounds is confirmed to be the state image by the HitTest assertion.
                Point box = new Point(sub.Bounds.Left - 28, sub.Bounds.Top + sub.Bounds.Height / 2);
                Assert.Equal(TreeViewHitTestLocations.StateImage, sub.TreeView.HitTest(box).Location);
                Ui.Call(explorer, "_onTreeNodeMouseClick", explorer, new TreeNodeMouseClickEventArgs(sub, MouseButtons.Left, 1, box.X, box.Y));
                // Assert.Same shows that a click on the checkbox does not rebuild or replace the
                // node, and checkedNodes still holds only Sub.
                Assert.Same(sub, Node(explorer, Url, "Webs", "Root", "Sub Sites", "Sub"));
                Assert.Equal(new[] { "Sub" }, Ui.Field<List<TreeNode>>(explorer, "checkedNodes").Select(n => n.Text));
            });
        }

        [Fact]
        public void SelectingAWebRaisesOnWebSelectedAndCtrlCCopiesTheNodeText()
        {
            List<string> selected = new List<string>();
            WithExplorer(explorer =>
            {
                TreeView tree = Ui.Field<TreeView>(explorer, "treeView");
                tree.SelectedNode = Node(explorer, Url, "Webs", "Root", "Sub Sites", "Sub");
                tree.SelectedNode = Node(explorer, Url, "Webs", "Root", "SPList");
                // Only the Sub web raised OnWebSelected, with its title and URL, and selecting the
                // SPList category raised nothing.
                Assert.Equal(new[] { "Sub http://test/sites/t/sub" }, selected);
                // With the SPList category selected, Ctrl+C is expected to put exactly that node's
                // text on the clipboard.
                Ui.Call(explorer, "_onTreeNodeSelected", tree, new KeyEventArgs(Keys.Control | Keys.C));
                Assert.Equal("SPList", Clipboard.GetText());
            }, explorer => explorer.OnWebSelected += (s, e) => selected.Add(e.WebTitle + " " + e.WebUrl));
        }

        [Fact]
        public void ARightClickShowsTheMenuOnObjectAndCategoryNodes()
        {
            WithExplorer(explorer =>
            {
                TreeView tree = Ui.Field<TreeView>(explorer, "treeView");
                TreeNode receivers = Node(explorer, Url, "Webs", "Root", "Event Receivers");
                // A left click alone leaves the tree without a context menu.
                Click(explorer, receivers);
                Assert.Null(tree.ContextMenuStrip);
                foreach (TreeNode node in new[] { receivers, Node(explorer, Url, "Webs", "Root", "SPList", "Tasks") })
                {
                    // A right click must select the node and show a visible menu, on both a
                    // category node and a list node. The menu is closed each time so the next pass
                    // has to open it again.
                    Ui.Call(explorer, "_onTreeNodeMouseClick", explorer, new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0));
                    Assert.Same(node, tree.SelectedNode);
                    Assert.True(tree.ContextMenuStrip != null && tree.ContextMenuStrip.Visible);
                    tree.ContextMenuStrip.Close();
                }
            });
        }

        [Fact]
        public void RefreshRebuildsTheSelectedNodeFromTheFarm()
        {
            WithExplorer(explorer =>
            {
                // An item is added through SPSite after the tree was built, so the Tasks count
                // changes only once the refresh menu rebuilds the node.
                using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(Url))
                    site.RootWeb.Lists["Tasks"].Items.Add().Update();
                TreeNode root = Node(explorer, Url, "Webs", "Root");
                Ui.Field<TreeView>(explorer, "treeView").SelectedNode = root;
                Ui.Call(explorer, "mnuRefreshMossItem_Click", explorer, EventArgs.Empty);
                // The node is found again after the refresh instead of reusing root, and the count
                // has gone from 4 to 5.
                Assert.Equal(new[] { "Tasks (5)" }, Texts(Node(explorer, Url, "Webs", "Root", "SPList")));
            });
        }

        [Fact]
        public void EnterLoadsTheTypedUrlAndAWrongUrlShowsTheErrorAndLeavesTheControlUsable()
        {
            WithExplorer(explorer =>
            {
                explorer.URL = "http://nowhere/sites/x";
                KeyEventArgs enter = new KeyEventArgs(Keys.Return);
                // The unreachable URL is expected to produce exactly one MessageBoxForm, answered
                // with OK.
                List<string> boxes = Ui.Answering(f => DialogResult.OK, () => Ui.Call(explorer, "_onButtonClick", explorer, enter), explorer.FindForm());
                Assert.Equal(new[] { "MessageBoxForm" }, boxes);
                explorer.URL = Url + "/sub";
                // The control still works after that failure. The top node keeps the site
                // collection's URL as its text, while its Tag is the web the typed URL points to,
                // here Sub.
                Ui.Call(explorer, "_onButtonClick", explorer, enter);
                Assert.NotNull(Node(explorer, Url, "Webs", "Root"));
                Assert.Equal("Sub", ((Microsoft.SharePoint.SPWeb)Node(explorer, Url).Tag).Title);
            });
        }
    }
}
