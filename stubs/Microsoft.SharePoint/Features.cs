// Stand-in for the SharePoint server object model (Microsoft.SharePoint): features and their
// definitions, event receiver definitions, and the Workflow and Navigation namespaces.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public enum SPFeatureScope { ScopeInvalid = -1, Farm = 0, WebApplication = 1, Site = 2, Web = 3 }

    public class SPFeatureDependency { public Guid FeatureId { get; internal set; } }
    public class SPFeatureDefinition
    {
        internal List<SPFeatureDependency> deps = new List<SPFeatureDependency>();
        public Guid Id { get; internal set; }
        public string Name { get; internal set; }
        public string DisplayName { get; internal set; }
        public SPFeatureScope Scope { get; internal set; }
        public bool Hidden { get; internal set; }
        public IEnumerable<SPFeatureDependency> ActivationDependencies => deps;
    }
    public class SPFeatureDefinitionCollection : SPBaseCollection<SPFeatureDefinition>
    {
        public SPFeatureDefinition this[Guid featureId] => items.FirstOrDefault(f => f.Id == featureId);
    }

    public class SPFeature
    {
        internal SPFeatureCollection owner;
        public Guid DefinitionId { get; internal set; }
        public SPFeatureDefinition Definition => SPFarm.Local.FeatureDefinitions[DefinitionId];
        /// <summary>The SPWebApplication, SPSite or SPWeb the feature is active on.</summary>
        public object Parent => owner.parent();
    }
    /// <summary>The features active on a web application, site collection or web.</summary>
    public class SPFeatureCollection : SPBaseCollection<SPFeature>
    {
        internal readonly SPFeatureScope scope;
        internal Func<object> parent;
        internal SPFeatureCollection(SPFeatureScope s) { scope = s; }
        public SPFeature this[Guid featureId] => items.FirstOrDefault(f => f.DefinitionId == featureId);
            /// <summary>
            /// Only removes the entry from the list. Unlike SharePoint, which deactivates the
            /// feature and runs its deactivation receivers, no receiver code runs here. With force,
            /// a feature that is not active is ignored instead of raising SPException.
            /// </summary>
            public void Remove(Guid featureId, bool force)
        {
            if (items.RemoveAll(f => f.DefinitionId == featureId) == 0 && !force) throw new SPException("Feature '" + featureId + "' is not activated at this scope.");
        }
    }

    public enum SPEventReceiverType
    {
        InvalidReceiver = -1,
        ItemAdding = 1, ItemUpdating = 2, ItemDeleting = 3, ItemCheckingIn = 4, ItemCheckingOut = 5, ItemUncheckingOut = 6,
        ItemAttachmentAdding = 7, ItemAttachmentDeleting = 8, ItemFileMoving = 9, ItemVersionDeleting = 11,
        FieldAdding = 101, FieldUpdating = 102, FieldDeleting = 103, ListAdding = 104, ListDeleting = 105,
        SiteDeleting = 201, WebDeleting = 202, WebMoving = 203, WebAdding = 204,
        GroupAdding = 301, GroupUpdating = 302, GroupDeleting = 303, GroupUserAdding = 304, GroupUserDeleting = 305,
        RoleDefinitionAdding = 306, RoleDefinitionUpdating = 307, RoleDefinitionDeleting = 308, RoleAssignmentAdding = 309,
        RoleAssignmentDeleting = 310, InheritanceBreaking = 311, InheritanceResetting = 312, WorkflowStarting = 501,
        ItemAdded = 10001, ItemUpdated = 10002, ItemDeleted = 10003, ItemCheckedIn = 10004, ItemCheckedOut = 10005, ItemUncheckedOut = 10006,
        ItemAttachmentAdded = 10007, ItemAttachmentDeleted = 10008, ItemFileMoved = 10009, ItemFileConverted = 10010, ItemVersionDeleted = 10011,
        FieldAdded = 10101, FieldUpdated = 10102, FieldDeleted = 10103, ListAdded = 10104, ListDeleted = 10105,
        SiteDeleted = 10201, WebDeleted = 10202, WebMoved = 10203, WebProvisioned = 10204,
        GroupAdded = 10301, GroupUpdated = 10302, GroupDeleted = 10303, GroupUserAdded = 10304, GroupUserDeleted = 10305,
        RoleDefinitionAdded = 10306, RoleDefinitionUpdated = 10307, RoleDefinitionDeleted = 10308, RoleAssignmentAdded = 10309,
        RoleAssignmentDeleted = 10310, InheritanceBroken = 10311, InheritanceReset = 10312,
        WorkflowStarted = 10501, WorkflowPostponed = 10502, WorkflowCompleted = 10503, EmailReceived = 20000, ContextEvent = 32766
    }

    /// <summary>A registered receiver (recorded only: the stand-in runs no receiver code).</summary>
    public class SPEventReceiverDefinition
    {
        internal List<SPEventReceiverDefinition> owner;
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; } = "";
        public string Assembly { get; set; } = "";
        public string Class { get; set; } = "";
        public SPEventReceiverType Type { get; set; }
        public int SequenceNumber { get; set; } = 10000;
        public string Data { get; set; } = "";
        public void Update() { if (!owner.Contains(this)) owner.Add(this); }
        public void Delete() => owner.Remove(this);
    }
    public class SPEventReceiverDefinitionCollection : SPBaseCollection<SPEventReceiverDefinition>
    {
        public SPEventReceiverDefinition this[Guid eventReceiverId] => items.FirstOrDefault(r => r.Id == eventReceiverId) ?? throw new ArgumentException(eventReceiverId.ToString());
        /// <summary>A new definition, stored by its Update() as the real one is.</summary>
        public SPEventReceiverDefinition Add() => new SPEventReceiverDefinition { owner = items };
    }
}

namespace Microsoft.SharePoint.Workflow
{
    [Flags] public enum SPWorkflowState { None = 0, Locked = 1, Running = 2, Completed = 4, Cancelled = 8, Expiring = 16, Expired = 32, Faulting = 64, Terminated = 128, Suspended = 256, Orphaned = 512, HasNewEvents = 1024, NotStarted = 2048, All = 4095 }
    public class SPWorkflowAssociation
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; } = "";
        public string TaskListTitle { get; set; } = "Tasks";
        public string HistoryListTitle { get; set; } = "Workflow History";
        public bool Enabled { get; set; } = true;
        public int RunningInstances { get; internal set; }
    }
    public class SPWorkflowAssociationCollection : SPBaseCollection<SPWorkflowAssociation>
    {
        public SPWorkflowAssociation this[Guid associationId] => items.FirstOrDefault(a => a.Id == associationId);
        public SPWorkflowAssociation Add(SPWorkflowAssociation association) { if (!items.Contains(association)) items.Add(association); return association; }
        /// <summary>
        /// Stores nothing and returns the argument unchanged. Changes show anyway because the
        /// collection holds that same object, whereas SharePoint writes the association's settings
        /// back to the list or content type.
        /// </summary>
        public SPWorkflowAssociation Update(SPWorkflowAssociation association) => association;
        public void Remove(SPWorkflowAssociation association) => items.Remove(association);
    }
    public class SPWorkflow
    {
        public SPWorkflowAssociation ParentAssociation { get; internal set; }
        public SPWorkflowState InternalState { get; internal set; } = SPWorkflowState.Running;
        public bool IsCompleted => (InternalState & SPWorkflowState.Completed) != 0;
        public bool IsLocked => (InternalState & SPWorkflowState.Locked) != 0;
        public bool HasNewEvents => (InternalState & SPWorkflowState.HasNewEvents) != 0;
    }
    public class SPWorkflowCollection : SPBaseCollection<SPWorkflow> { }
}

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigation
    {
        internal int nextId = 2000;
        // As in SharePoint, the top-level nodes of each menu have the menu's root node as their parent.
        internal SPNavigation(SPWeb w) { QuickLaunch = Root(1025); TopNavigationBar = Root(1002); }
        SPNavigationNodeCollection Root(int id) { var root = new SPNavigationNode(id == 1025 ? "Quick launch" : "SharePoint Top Navbar", "", false) { Id = id }; return root.Children = new SPNavigationNodeCollection(this, root); }
        public SPNavigationNodeCollection QuickLaunch { get; }
        public SPNavigationNodeCollection TopNavigationBar { get; }
        static IEnumerable<SPNavigationNode> All(SPNavigationNodeCollection c) => c.items.SelectMany(n => new[] { n }.Concat(All(n.Children)));
        public SPNavigationNode GetNodeById(int id) => All(QuickLaunch).Concat(All(TopNavigationBar)).FirstOrDefault(n => n.Id == id);
    }
    public class SPNavigationNode
    {
        internal SPNavigationNodeCollection coll;
        public SPNavigationNode(string title, string url, bool isExternal) { Title = title; Url = url; IsExternal = isExternal; }
        public int Id { get; internal set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public bool IsExternal { get; }
        public bool IsVisible { get; set; } = true;
        public System.Collections.Hashtable Properties { get; } = new System.Collections.Hashtable();
        public SPNavigationNodeCollection Children { get; internal set; }
        public SPNavigationNode Parent => coll?.parent;
        /// <summary>
        /// Empty in this stub, whereas SharePoint's Update saves the node's changed title, URL and
        /// properties. Here the setters change the live node directly, so nothing is lost by
        /// skipping the call.
        /// </summary>
        public void Update() { }
        public void Delete() => coll?.items.Remove(this);
        public void MoveToFirst(SPNavigationNodeCollection collection) { Delete(); collection.AddAsFirst(this); }
        public void Move(SPNavigationNodeCollection collection, SPNavigationNode previousSibling) { Delete(); collection.Add(this, previousSibling); }
    }
    public class SPNavigationNodeCollection : SPBaseCollection<SPNavigationNode>
    {
        readonly SPNavigation nav; internal readonly SPNavigationNode parent;
        internal SPNavigationNodeCollection(SPNavigation n, SPNavigationNode p) { nav = n; parent = p; }
        SPNavigationNode Attach(SPNavigationNode node, int index)
        {
            if (node.Id == 0) node.Id = nav.nextId++;
            node.coll = this;
            if (node.Children == null) node.Children = new SPNavigationNodeCollection(nav, node);
            items.Insert(index, node);
            return node;
        }
        public SPNavigationNode AddAsFirst(SPNavigationNode node) => Attach(node, 0);
        public SPNavigationNode AddAsLast(SPNavigationNode node) => Attach(node, items.Count);
        public SPNavigationNode Add(SPNavigationNode node, SPNavigationNode previousNode) => Attach(node, items.IndexOf(previousNode) + 1);
    }
}
