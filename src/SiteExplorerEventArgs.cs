using System;
using System.Windows.Forms;
using System.Xml;

namespace MOSSControls
{
    public delegate void DelegateSiteExplorerEvent(object sender, SiteExplorerEventArgs e);
    public delegate void DelegateWebEvent(object sender, WebEventArgs e);
    public delegate void DelegateContentTypeEvent(object sender, ContentTypeEventArgs e);
    public delegate void DelegateImportExportEvent(object sender, ImportExportEventArgs e);
    public delegate void DelegateStatusChangedEvent(object sender, StatusChangedEventArgs e);
    public delegate void DelegateNodeMouseClickEvent(object sender, NodeMouseClickEventArgs e);

    /// <summary>
    /// Event data of the site explorer: the URL of the site and, where a job was timed, its run.
    /// </summary>
    public class SiteExplorerEventArgs : EventArgs
    {
        public SiteExplorerEventArgs() { }

        public SiteExplorerEventArgs(string SiteUrl)
        {
            this.SiteUrl = SiteUrl;
        }

        public string SiteUrl { get; set; }

        public ExecutionData ExecutionData { get; set; }
    }

    /// <summary>
    /// Event data of an import or export: the XML that was written or read.
    /// </summary>
    public class ImportExportEventArgs : SiteExplorerEventArgs
    {
        public ImportExportEventArgs(string SiteUrl, XmlDocument Data)
            : base(SiteUrl)
        {
            this.Data = Data;
        }

        public XmlDocument Data { get; set; }
    }

    /// <summary>
    /// Event data naming the content type that was double-clicked.
    /// </summary>
    public class ContentTypeEventArgs : SiteExplorerEventArgs
    {
        public ContentTypeEventArgs(string SiteUrl, string ContentTypeName)
            : base(SiteUrl)
        {
            this.ContentTypeName = ContentTypeName;
        }

        public string ContentTypeName { get; set; }
    }

    /// <summary>
    /// A tree node click passed to the subscriber first: it may cancel the control's own handling
    /// or hand it the context menu to show.
    /// </summary>
    public class NodeMouseClickEventArgs : EventArgs
    {
        public NodeMouseClickEventArgs(TreeNodeMouseClickEventArgs e)
        {
            this.TreeNodeMouseClickEventArgs = e;
        }

        public TreeNodeMouseClickEventArgs TreeNodeMouseClickEventArgs { get; private set; }

        public bool DisableLocalHandler { get; set; }

        public ContextMenuStrip ContextMenu { get; set; }
    }
}
