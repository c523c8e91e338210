// Stand-in for the SharePoint server object model (Microsoft.SharePoint): users, groups, role
// definitions and assignments, and alerts, on the in-memory model.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint;

public interface ISecurableObject
{
    SPRoleAssignmentCollection RoleAssignments { get; }
}

/// <summary>A web, list or item: holds its own role assignments or inherits its parent's.</summary>
public abstract class SPSecurableObject : ISecurableObject
{
    internal List<SPRoleAssignment> own;
    internal abstract SPSecurableObject InheritFrom { get; }
    internal List<SPRoleAssignment> RoleAssignmentList => own ?? (InheritFrom == null ? (own = new List<SPRoleAssignment>()) : InheritFrom.RoleAssignmentList);
    internal bool HasUniqueRoleAssignments => own != null || InheritFrom == null;
    public SPRoleAssignmentCollection RoleAssignments => new SPRoleAssignmentCollection(this);
}

[Flags]
public enum SPBasePermissions : ulong
{
    EmptyMask = 0, ViewListItems = 1, AddListItems = 2, EditListItems = 4, DeleteListItems = 8, ApproveItems = 16, OpenItems = 32,
    ViewVersions = 64, DeleteVersions = 128, ManageLists = 2048, ViewFormPages = 4096, Open = 65536, ViewPages = 131072,
    AddAndCustomizePages = 262144, BrowseUserInfo = 134217728, ManageWeb = 1073741824, FullMask = 9223372036854775807
}
public enum SPRoleType { None, Guest, Reader, Contributor, WebDesigner, Administrator, Editor }

public class SPRoleDefinition
{
    public int Id { get; internal set; }
    public string Name { get; set; }
    public string Description { get; set; } = "";
    public SPRoleType Type { get; internal set; }
    public SPBasePermissions BasePermissions { get; set; }
    internal static void AddDefaults(List<SPRoleDefinition> l)
    {
        const SPBasePermissions read = SPBasePermissions.ViewListItems | SPBasePermissions.OpenItems | SPBasePermissions.ViewVersions | SPBasePermissions.ViewFormPages | SPBasePermissions.Open | SPBasePermissions.ViewPages | SPBasePermissions.BrowseUserInfo;
        const SPBasePermissions edit = read | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems | SPBasePermissions.DeleteVersions;
        void Add(int id, string n, SPRoleType t, SPBasePermissions p, string d) => l.Add(new SPRoleDefinition { Id = id, Name = n, Type = t, BasePermissions = p, Description = d });
        Add(1073741829, "Full Control", SPRoleType.Administrator, SPBasePermissions.FullMask, "Has full control.");
        Add(1073741828, "Design", SPRoleType.WebDesigner, edit | SPBasePermissions.ManageLists | SPBasePermissions.AddAndCustomizePages | SPBasePermissions.ApproveItems, "Can view, add, update, delete, approve, and customize.");
        Add(1073741827, "Contribute", SPRoleType.Contributor, edit, "Can view, add, update, and delete list items and documents.");
        Add(1073741826, "Read", SPRoleType.Reader, read, "Can view pages and list items and download documents.");
        Add(1073741825, "Limited Access", SPRoleType.Guest, SPBasePermissions.Open | SPBasePermissions.BrowseUserInfo, "Can view specific lists, libraries, items, folders, or documents when given permissions.");
    }
}
public class SPRoleDefinitionCollection : SPBaseCollection<SPRoleDefinition>
{
    internal SPRoleDefinitionCollection(List<SPRoleDefinition> l) : base(l) { }
    public SPRoleDefinition this[string name] => items.FirstOrDefault(d => Eq(d.Name, name)) ?? throw new SPException("Permission level \"" + name + "\" cannot be found.");
}
public class SPRoleDefinitionBindingCollection : SPBaseCollection<SPRoleDefinition>
{
    internal SPRoleDefinitionBindingCollection(List<SPRoleDefinition> l) : base(l) { }
}

public class SPRoleAssignment
{
    internal List<SPRoleDefinition> bindings = new List<SPRoleDefinition>();
    public SPRoleAssignment(SPPrincipal principal) { Member = principal; }
    public SPPrincipal Member { get; }
    public SPRoleDefinitionBindingCollection RoleDefinitionBindings => new SPRoleDefinitionBindingCollection(bindings);
}
public class SPRoleAssignmentCollection : SPBaseCollection<SPRoleAssignment>
{
    internal SPRoleAssignmentCollection(SPSecurableObject o) : base(o.RoleAssignmentList) { }
    public SPRoleAssignment GetAssignmentByPrincipal(SPPrincipal principal) =>
        items.FirstOrDefault(a => a.Member.ID == principal.ID) ?? throw new ArgumentException("Value does not fall within the expected range.");
}

public abstract class SPPrincipal
{
    internal SPSiteModel sm;
    public int ID { get; internal set; }
    public abstract string Name { get; set; }
    public abstract string LoginName { get; }
    public SPWeb ParentWeb => sm.Root;
    /// <summary>
    /// Does nothing, because changes to a principal already apply to the in-memory model;
    /// SharePoint saves such changes to the content database only when Update is called.
    /// </summary>
    public void Update() { }
}
public class SPUser : SPPrincipal
{
    internal SPUser(string login) { LoginName = login; }
    public override string Name { get; set; }
    public override string LoginName { get; }
    public string Email { get; set; } = "";
    public bool IsSiteAdmin { get; set; }
    public bool IsDomainGroup { get; set; }
    public SPGroupCollection Groups => new SPGroupCollection(sm.Groups.Where(g => g.members.Contains(this)).ToList());
    public SPAlertCollection Alerts => new SPAlertCollection(sm.AllWebs.SelectMany(w => w.alerts).Where(a => a.User == this).ToList());
}
public class SPGroup : SPPrincipal
{
    internal List<SPUser> members = new List<SPUser>();
    public override string Name { get; set; }
    public override string LoginName => Name;
    public string Description { get; set; } = "";
    public SPPrincipal Owner { get; set; }
    public SPUserCollection Users => new SPUserCollection(members);
}

public class SPUserCollection : SPBaseCollection<SPUser>
{
    internal SPUserCollection(List<SPUser> l) : base(l) { }
    public SPUser this[string loginName] => items.FirstOrDefault(u => Eq(u.LoginName, loginName)) ?? throw new SPException("User cannot be found.");
    public SPUser GetByID(int id) => items.FirstOrDefault(u => u.ID == id) ?? throw new SPException("User cannot be found.");
}
public class SPGroupCollection : SPBaseCollection<SPGroup>
{
    internal SPGroupCollection(List<SPGroup> l) : base(l) { }
    public SPGroup this[string name] => items.FirstOrDefault(g => Eq(g.Name, name)) ?? throw new SPException("Group cannot be found.");
    public SPGroup GetByID(int id) => items.FirstOrDefault(g => g.ID == id) ?? throw new SPException("Group cannot be found.");
}

public enum SPAlertType { Item, List, Custom }
public enum SPAlertFrequency { Immediate, Daily, Weekly }
public enum SPAlertStatus { On, Off }
[Flags] public enum SPEventType { Add = 1, Modify = 2, Delete = 4, Discussion = 4080, All = -1 }

public class SPAlert
{
    internal SPWeb web;
    public Guid ID { get; } = Guid.NewGuid();
    public string Title { get; set; }
    public SPAlertType AlertType { get; set; } = SPAlertType.List;
    public SPEventType EventType { get; set; } = SPEventType.All;
    public SPAlertFrequency AlertFrequency { get; set; }
    public SPAlertStatus Status { get; set; }
    public SPUser User { get; set; }
    public SPList List { get; internal set; }
    /// <summary>
    /// Does nothing, because alert settings already apply to the model; in SharePoint an alert's
    /// changes are saved only by Update.
    /// </summary>
    public void Update() { }
}
public class SPAlertCollection : SPBaseCollection<SPAlert>
{
    internal SPAlertCollection(List<SPAlert> l) : base(l) { }
    public SPAlert this[Guid id] => items.FirstOrDefault(a => a.ID == id) ?? throw new ArgumentException(id.ToString());
    public void Delete(Guid idAlert) { var a = this[idAlert]; a.web.alerts.Remove(a); items.Remove(a); }
}

public static class SPSecurity
{
    public delegate void CodeToRunElevated();
    /// <summary>The stand-in has no other identity to switch to: the code just runs.</summary>
    public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode) => secureCode();
}
