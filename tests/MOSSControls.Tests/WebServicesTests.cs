/*
 * Tests the site explorer in web-services mode against a SOAP server that is started on a free
 * loopback port for each test. WithServices starts the server, switches the explorer to web
 * services before loading the site, and then hands over the explorer and the site URL. The tests
 * look up tree nodes by text path and check their texts, colours and children. They also check
 * which forms open during clicks and when the server cannot be reached.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace MOSSControls.Tests
{
    public class WebServicesTests
    {
        static string FreePrefix()
        {
            // Binding port 0 lets the operating system choose a free port; the listener is stopped
            // so that the SOAP server or the explorer can use that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        // Starts the stand-in SOAP server on a free port and runs body on an explorer that loaded its site in this mode.
        static void WithServices(System.Action<SPSiteExplorer, string> body)
        {
            string prefix = FreePrefix();
            using (HttpListener server = SharePointServices.SoapServer.Start(prefix))
            {
                SiteExplorerTests.WithExplorer(explorer =>
                {
                    // The mode is set before RefreshTree so the site is read through the services
                    // and not directly.
                    explorer.UseWebServices = true;
                    explorer.RefreshTree(prefix + "sites/t");
                    body(explorer, prefix + "sites/t");
                });
            }
        }

        [Fact]
        public void UseWebServicesReadsTheSiteThroughTheSoapServices()
        {
            WithServices((explorer, url) =>
            {
                TreeNode web = SiteExplorerTests.Node(explorer, url, "Webs", "Root");
                Assert.Equal(new[] { "Tasks (4)" }, Texts(SiteExplorerTests.Node(web.Nodes, "SPList")));
                TreeNode gallery = SiteExplorerTests.Node(web.Nodes, "Libraries", "Master Page Gallery");
                // A hidden list is labelled with its item count and '(hidden)' and drawn in gray.
                Assert.Equal("Master Page Gallery (0) (hidden)", gallery.Text);
                Assert.Equal(Color.Gray, gallery.ForeColor);
                Assert.Contains("Docs (1)", Texts(SiteExplorerTests.Node(web.Nodes, "Libraries")));
                Assert.Equal(new[] { "Budget" }, Texts(SiteExplorerTests.Node(explorer, url, "Columns", "Custom Columns")));
                Assert.Equal(new[] { "Project" }, Texts(SiteExplorerTests.Node(explorer, url, "Content Types", "Custom Types")));
            });
        }

        [Fact]
        public void AClickFillsAWebsColumnsThroughTheServicesAndLeavesAColumnGroupAsItIs()
        {
            WithServices((explorer, url) =>
            {
                TreeNode columns = SiteExplorerTests.Node(explorer, url, "Webs", "Root", "Columns"), group = SiteExplorerTests.Node(explorer, url, "Columns", "Custom Columns");
                // Assert.Empty on the forms seen shows that neither click opened any box or
                // dialog, while the clicked columns node gains its column groups.
                Assert.Empty(Ui.Answering(f => DialogResult.OK, () => { SiteExplorerTests.Click(explorer, columns); SiteExplorerTests.Click(explorer, group); }, explorer.FindForm()));
                Assert.Equal(new[] { "Budget" }, Texts(SiteExplorerTests.Node(columns.Nodes, "Custom Columns")));
                Assert.Equal(new[] { "Budget" }, Texts(group));
            });
        }

        [Fact]
        public void AServerThatDoesNotAnswerGivesTheErrorMessage()
        {
            SiteExplorerTests.WithExplorer(explorer =>
            {
                explorer.UseWebServices = true;
                // No server listens on this new port, so the failed load is expected to open
                // exactly one form, a MessageBoxForm, which is answered OK.
                List<string> boxes = Ui.Answering(f => DialogResult.OK, () => explorer.RefreshTree(FreePrefix() + "sites/t"), explorer.FindForm());
                Assert.Equal(new[] { "MessageBoxForm" }, boxes);
            });
        }
    }
}
