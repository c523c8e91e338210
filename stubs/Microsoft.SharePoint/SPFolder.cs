// Stand-in for the SharePoint server object model (Microsoft.SharePoint): an in-memory farm
// read from an XML file; only the members that MOSSControls calls.
using System;

namespace Microsoft.SharePoint
{
    /// <summary>A folder of a web or a list; Item is its list item, null for a web's folder.</summary>
    public class SPFolder
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public Guid UniqueId { get; set; } = Guid.NewGuid();
        public SPListItem Item { get; set; }
    }

    /// <summary>An item of a list.</summary>
    public class SPListItem
    {
        public int ID { get; set; }
    }
}
