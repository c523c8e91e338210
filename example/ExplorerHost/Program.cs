using System;
using System.Linq;
using System.Windows.Forms;
using MOSSControls;

namespace ExplorerHost
{
    /// <summary>
    /// The library's example: a form holding an SPSiteExplorer that loads the site collection
    /// given as the first argument, or with --uls FILE... the ULS log viewer on those files.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 0 && args[0] == "--uls")
            {
                DialogULSViewerForm viewer = new DialogULSViewerForm();
                viewer.FileNames = args.Skip(1).ToArray();
                Application.Run(viewer);
                return;
            }

            Form form = new Form();
            form.Text = "Site Explorer";
            form.Width = 500;
            form.Height = 700;
            StatusStrip statusStrip = new StatusStrip();
            ToolStripStatusLabel status = new ToolStripStatusLabel();
            statusStrip.Items.Add(status);
            SPSiteExplorer explorer = new SPSiteExplorer();
            explorer.Dock = DockStyle.Fill;
            explorer.ShowToolbar = true;
            explorer.AllowContextMenu = true;
            explorer.ShowCheckBoxes = true;
            explorer.OnStatusChanged += delegate (object sender, StatusChangedEventArgs e) { status.Text = e.Status; };
            form.Controls.Add(explorer);
            form.Controls.Add(statusStrip);
            if (args.Length > 0)
                form.Shown += delegate { explorer.RefreshTree(args[0]); };
            Application.Run(form);
        }
    }
}
