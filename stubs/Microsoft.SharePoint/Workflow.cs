// Stand-in for the SharePoint server object model (Microsoft.SharePoint.Workflow): only the
// members that MOSSControls calls.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Workflow
{
    /// <summary>A workflow bound to a list, a content type or a web.</summary>
    public class SPWorkflowAssociation
    {
        public string Name { get; set; }
        public Guid Id { get; set; } = Guid.NewGuid();
        public int RunningInstances { get; set; }
    }

    public class SPWorkflowAssociationCollection : List<SPWorkflowAssociation>
    {
    }
}

// The sources import these namespaces; an internal marker type makes each one exist.
namespace Microsoft.SharePoint.Navigation { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.WebControls { internal static class NamespaceMarker { } }
