// Stand-in for the SharePoint server object model (Microsoft.SharePoint): an in-memory farm
// read from an XML file; only the members that MOSSControls calls.
using System;

namespace Microsoft.SharePoint
{
    /// <summary>A column of a web or a list.</summary>
    public class SPField
    {
        public string InternalName { get; set; }
        public string Title { get; set; }
        public string TypeAsString { get; set; }
    }
}
