// Stand-in for the SharePoint server object model: reads the in-memory farm from XML (and writes a
// site collection for SPSiteCollection.Backup). The format is the stand-in's own.
//
// FARM FILE (farm.xml beside the assembly, or the file named by SPFARM_FILE; SPFarm.Load(path)
// replaces the farm). One element per object, attributes for properties, all optional but Url/Name:
// <Farm BuildVersion="14.0.7015.1000" NeedsUpgrade="FALSE">
//   <Server Name=""/>  <Solution Name="x.wsp" Deployed="TRUE"/>
//   <FeatureDefinition Id="guid" Name="" DisplayName="" Scope="Farm|WebApplication|Site|Web" Hidden="TRUE" DependsOn="guid guid"/>
//   <TermStore Name=""> <TermGroup Name="" Site="URL of the site collection owning the group">
//     <TermSet Name=""> <Term Name=""> <Term Name=""/> </Term> </TermSet> </TermGroup> </TermStore>
//   <WebApplication Name="" Url="http://localhost">  <Feature Id="guid"/>
//     <Job Name="" Title="" Schedule="every 5 minutes between 0 and 59|hourly between 0 and 59|daily between 01:00:00 and 02:00:00"
//          LockType="None|ContentDatabase|Job" Server="" Type="assembly-qualified SPJobDefinition subclass"/>
//     <Site Url="" Id="">
//       <User ID="" LoginName="" Name="" Email="" SiteAdmin="TRUE"/>  <Group ID="" Name="" Owner="" Description="" Members="login;login"/>
//       <RoleDefinition Name="" Type="" Permissions="ViewListItems, ApproveItems" Description=""/>  <Feature/>  <UserSolution Name=""/>
//       <Web Title="" Name="url segment, empty for the root web" Template="STS#0" Description="" Id="">
//         <Property Key="" Value=""/>  <Feature/>  <Role Principal="group or login" Roles="Full Control;Read"/> (Roles: unique permissions)
//         <Field .../> (a site column: its schema)  <ContentType ID="0x..." Name="" Group="" Description=""> <FieldRef Name=""
//           Required="TRUE"/> <EventReceiver/> <WorkflowAssociation/> </ContentType> (also inherits its parent's columns)
//         <EventReceiver Name="" Type="ItemAdded" Class="" Assembly="" SequenceNumber=""/>  <WorkflowAssociation Name="" TaskList="" HistoryList=""/>
//         <Alert Title="" User="login" List="title" Frequency="Daily" EventType="All"/>
//         <QuickLaunch> <Node Title="" Url="" External="FALSE"> <Node/> </Node> </QuickLaunch>  (also <TopNavigationBar>)
//         <List Title="" Url="" Template="100" Id="" Description="" Hidden="" EnableVersioning="" EnableMinorVersions="" EnableModeration=""
//               ContentTypesEnabled="" ...>
//           <FieldRef Name="site column"/>  <Field .../> (Lookup: List="title")  <ContentType Ref="site content type"/>
//           <View Title="" Url="x.aspx" Fields="Title;Status" RowLimit="" Default="TRUE"> CAML Where/OrderBy </View>
//           <EventReceiver/> <WorkflowAssociation/> <Role/>
//           <Item ID="" Title="" column="value" ModerationStatus="Pending" Recycled="TRUE"> <Value Name="column">text</Value>
//             <Version Label="1.0" Comment="" column="older value"/> (oldest first; the Item itself is the current version)
//             <Workflow Association="name" State="Running"/> </Item>
//           <Folder Name=""> ... </Folder>  <File Name="" Content="text" ContentBase64="" Customized="None|Uncustomized|Customized"
//             Template="site definition text" CheckedOutBy="login" column="value"> <Version/> <EventReceiver/> </File>
//         </List>  <Folder Name=""/> <File Name=""/> (the web's own)  <Web Name=""> (sub web) </Web>
// Values: dates ISO 8601, booleans TRUE/FALSE, users as logins, lookups as the target item's ID.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint;

internal static class FarmXml
{
    static readonly Dictionary<SPFarm, List<TermStore>> stores = new Dictionary<SPFarm, List<TermStore>>();
    internal static List<TermStore> TermStores(SPFarm f) { lock (stores) return stores.TryGetValue(f, out var l) ? l : stores[f] = new List<TermStore>(); }

    static string A(XElement e, string n, string def = null) => (string)e.Attribute(n) ?? def;
    static bool B(XElement e, string n) => A(e, n) is string s && (s == "1" || SPBase.Eq(s, "TRUE"));
    static Guid G(XElement e, string n) => Guid.TryParse(A(e, n), out Guid g) ? g : Guid.NewGuid();
    static int I(XElement e, string n, int def) => int.TryParse(A(e, n), out int i) ? i : def;
    static T E<T>(XElement e, string n, T def) where T : struct => Enum.TryParse(A(e, n), true, out T v) ? v : def;
    static string[] L(string s) => (s ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
    static byte[] Bytes(XElement e) => A(e, "ContentBase64") != null ? Convert.FromBase64String(A(e, "ContentBase64")) : A(e, "Content") != null ? Encoding.UTF8.GetBytes(A(e, "Content")) : null;

    internal static SPFarm Read(XElement root)
    {
        var f = new SPFarm { Name = A(root, "Name", "SharePoint_Config"), NeedsUpgrade = B(root, "NeedsUpgrade") };
        if (Version.TryParse(A(root, "BuildVersion"), out Version bv)) f.BuildVersion = bv;
        f.Servers.items.AddRange(root.Elements("Server").Select(s => new SPServer { Name = A(s, "Name") }));
        f.Solutions.items.AddRange(root.Elements("Solution").Select(s => new SPSolution { Name = A(s, "Name"), Deployed = B(s, "Deployed") }));
        f.FeatureDefinitions.items.AddRange(root.Elements("FeatureDefinition").Select(d => new SPFeatureDefinition
        {
            Id = G(d, "Id"), Name = A(d, "Name"), DisplayName = A(d, "DisplayName", A(d, "Name")), Scope = E(d, "Scope", SPFeatureScope.Web), Hidden = B(d, "Hidden"),
            deps = A(d, "DependsOn", "").Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new SPFeatureDependency { FeatureId = new Guid(x) }).ToList()
        }));
        foreach (var wa in root.Elements("WebApplication"))
        {
            var app = new SPWebApplication { Name = A(wa, "Name"), url = A(wa, "Url", "http://localhost").TrimEnd('/') };
            Features(wa, app.Features);
            foreach (var j in wa.Elements("Job"))
            {
                object[] args = { A(j, "Name"), app, f.Servers[A(j, "Server") ?? ""], E(j, "LockType", SPJobLockType.None) };
                var job = A(j, "Type") == null ? new SPJobDefinition(A(j, "Name"), app, (SPServer)args[2], (SPJobLockType)args[3]) : (SPJobDefinition)Activator.CreateInstance(Type.GetType(A(j, "Type"), true), args);
                if (A(j, "Title") != null) job.Title = A(j, "Title");
                if (A(j, "Schedule") != null) job.Schedule = SPSchedule.FromString(A(j, "Schedule"));
                if (DateTime.TryParse(A(j, "LastRun"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lr)) job.LastRunTime = lr;
                app.jobs.Add(job);
            }
            foreach (var s in wa.Elements("Site")) app.sites.Add(ReadSite(s, app));
            f.webApps.Add(app);
        }
        foreach (var ts in root.Elements("TermStore"))
        {
            var store = new TermStore { Name = A(ts, "Name", "Managed Metadata Service") };
            foreach (var g in ts.Elements("TermGroup"))
            {
                var grp = store.CreateGroup(A(g, "Name"));
                if (A(g, "Site") != null) grp.siteId = f.webApps.SelectMany(w => w.sites).FirstOrDefault(s => SPBase.Eq(s.Url, A(g, "Site").TrimEnd('/')))?.Id ?? Guid.Empty;
                foreach (var s in g.Elements("TermSet")) Terms(s, grp.CreateTermSet(A(s, "Name")).CreateTerm);
            }
            TermStores(f).Add(store);
        }
        return f;
    }
    static void Terms(XElement e, Func<string, Term> create) { foreach (var t in e.Elements("Term")) Terms(t, create(A(t, "Name")).CreateTerm); }
    static void Features(XElement e, SPFeatureCollection c) => c.items.AddRange(e.Elements("Feature").Select(x => new SPFeature { owner = c, DefinitionId = G(x, "Id") }));
    static void Receivers(XElement e, SPEventReceiverDefinitionCollection c) => c.items.AddRange(e.Elements("EventReceiver").Select(r => new SPEventReceiverDefinition
    { owner = c.items, Name = A(r, "Name", ""), Class = A(r, "Class", ""), Assembly = A(r, "Assembly", ""), Type = E(r, "Type", SPEventReceiverType.ItemAdded), SequenceNumber = I(r, "SequenceNumber", 10000), Data = A(r, "Data", "") }));
    static void Associations(XElement e, SPWorkflowAssociationCollection c) => c.items.AddRange(e.Elements("WorkflowAssociation").Select(a => new SPWorkflowAssociation
    { Name = A(a, "Name"), Description = A(a, "Description", ""), TaskListTitle = A(a, "TaskList", "Tasks"), HistoryListTitle = A(a, "HistoryList", "Workflow History") }));
    static void Roles(XElement e, SPSecurableObject o, SPSiteModel m)
    {
        if (e.Elements("Role").Any())
            o.own = e.Elements("Role").Select(r => new SPRoleAssignment(m.Principal(A(r, "Principal")) ?? m.EnsureUser(A(r, "Principal")))
            { bindings = L(A(r, "Roles")).Select(n => m.RoleDefs.First(d => SPBase.Eq(d.Name, n))).ToList() }).ToList();
    }

    internal static SPSiteModel ReadSite(XElement s, SPWebApplication app)
    {
        var m = new SPSiteModel { Url = A(s, "Url").TrimEnd('/'), App = app };
        if (A(s, "Id") != null) m.Id = G(s, "Id");
        foreach (var u in s.Elements("User"))
        {
            m.Users.Add(new SPUser(A(u, "LoginName")) { sm = m, ID = I(u, "ID", m.NextPrincipal), Name = A(u, "Name", A(u, "LoginName")), Email = A(u, "Email", ""), IsSiteAdmin = B(u, "SiteAdmin"), IsDomainGroup = B(u, "DomainGroup") });
            m.NextPrincipal = Math.Max(m.NextPrincipal, m.Users.Last().ID + 1);
        }
        foreach (var g in s.Elements("Group"))
        {
            var grp = new SPGroup { sm = m, ID = I(g, "ID", m.NextPrincipal), Name = A(g, "Name"), Description = A(g, "Description", "") };
            m.NextPrincipal = Math.Max(m.NextPrincipal, grp.ID + 1);
            m.Groups.Add(grp);
            grp.members.AddRange(L(A(g, "Members")).Select(login => m.EnsureUser(login)));
        }
        foreach (var g in s.Elements("Group")) m.Groups.First(x => x.Name == A(g, "Name")).Owner = A(g, "Owner") == null ? m.Admin : m.Principal(A(g, "Owner"));
        m.RoleDefs.AddRange(s.Elements("RoleDefinition").Select((r, k) => new SPRoleDefinition
        { Id = I(r, "Id", 1073741830 + k), Name = A(r, "Name"), Description = A(r, "Description", ""), Type = E(r, "Type", SPRoleType.None), BasePermissions = E(r, "Permissions", SPBasePermissions.EmptyMask) }));
        Features(s, m.Features);
        m.Solutions.AddRange(s.Elements("UserSolution").Select(u => new SPUserSolution { Name = A(u, "Name"), HasAssemblies = B(u, "HasAssemblies") }));
        m.SetRoot(new SPWeb());
        ReadWeb(s.Element("Web") ?? new XElement("Web", new XAttribute("Title", "Home")), m.Root);
        var lists = m.AllWebs.SelectMany(w => w.lists).ToList();
        foreach (var l in lists)
            foreach (var f in l.fields.OfType<SPFieldLookup>().Where(f => !(f is SPFieldUser) && !f.FromBaseType))
            {
                var target = lists.FirstOrDefault(x => x.ID.ToString("B") == f.LookupList) ?? l.web.lists.Concat(lists).FirstOrDefault(x => SPBase.Eq(x.Title, f.LookupList));
                if (target == null) continue;
                f.LookupList = target.ID.ToString("B"); f.LookupWebId = target.web.ID;
                foreach (var v in l.all.SelectMany(i => new[] { i.values }.Concat(i.vers.Select(d => d.Values))).Where(v => v.TryGetValue(f.InternalName, out object o) && o is string t && !t.Contains(";#")))
                    v[f.InternalName] = string.Join(";#", L((string)v[f.InternalName]).Select(id => id + ";#" + target.FindItem(int.TryParse(id, out int n) ? n : -1)?.Get(f.LookupField)));
            }
        return m;
    }

    static void ReadWeb(XElement e, SPWeb w)
    {
        var m = w.sm;
        w.Title = A(e, "Title", w.Name); w.Description = A(e, "Description", ""); w.WebTemplate = A(e, "Template", "STS#0"); w.Language = (uint)I(e, "Language", 1033);
        if (A(e, "Id") != null) w.ID = G(e, "Id");
        foreach (var p in e.Elements("Property")) w.Properties[A(p, "Key")] = (string)(w.AllProperties[A(p, "Key")] = A(p, "Value"));
        Features(e, w.Features);
        Roles(e, w, m);
        foreach (var f in e.Elements("Field")) w.Fields.AddFieldAsXml(f.ToString());
        foreach (var c in e.Elements("ContentType"))
        {
            var ct = new SPContentType { Id = new SPContentTypeId(A(c, "ID")), Name = A(c, "Name"), Group = A(c, "Group", "Custom Content Types"), Description = A(c, "Description", ""), Hidden = B(c, "Hidden"), ReadOnly = B(c, "ReadOnly"), Sealed = B(c, "Sealed"), web = w };
            var parent = w.AvailableContentTypes.items.Where(x => ct.Id.IsChildOf(x.Id)).OrderByDescending(x => x.Id.ToString().Length).FirstOrDefault();
            if (parent != null) ct.links = parent.links.Select(k => k.Clone()).ToList();
            foreach (var fr in c.Elements("FieldRef"))
            {
                var field = w.AvailableFields.GetField(A(fr, "Name"));
                var link = ct.links.FirstOrDefault(k => k.Id == field.Id);
                if (link == null) ct.links.Add(link = new SPFieldLink(field));
                link.Required |= B(fr, "Required"); link.Hidden |= B(fr, "Hidden");
            }
            Receivers(c, ct.EventReceivers);
            Associations(c, ct.WorkflowAssociations);
            w.cts.Add(ct);
        }
        Receivers(e, w.EventReceivers);
        Associations(e, w.WorkflowAssociations);
        Nav(e.Element("QuickLaunch"), w.Navigation.QuickLaunch);
        Nav(e.Element("TopNavigationBar"), w.Navigation.TopNavigationBar);
        foreach (var l in e.Elements("List")) ReadList(l, w);
        Content(e, null, w.RootFolder);
        foreach (var a in e.Elements("Alert"))
        {
            var list = w.lists.FirstOrDefault(l => SPBase.Eq(l.Title, A(a, "List")));
            w.alerts.Add(new SPAlert { web = w, Title = A(a, "Title", list?.Title), List = list, User = m.EnsureUser(A(a, "User")), AlertType = list == null ? SPAlertType.Custom : SPAlertType.List,
                EventType = E(a, "EventType", SPEventType.All), AlertFrequency = E(a, "Frequency", SPAlertFrequency.Immediate) });
        }
        foreach (var sub in e.Elements("Web"))
        {
            var sw = new SPWeb { name = A(sub, "Name") ?? throw new FormatException("A sub web needs a Name.") };
            w.AddWeb(sw); ReadWeb(sub, sw);
        }
    }
    static void Nav(XElement e, SPNavigationNodeCollection c)
    {
        foreach (var n in e?.Elements("Node") ?? Enumerable.Empty<XElement>()) Nav(n, c.AddAsLast(new SPNavigationNode(A(n, "Title"), A(n, "Url", ""), B(n, "External"))).Children);
    }

    static void ReadList(XElement e, SPWeb w)
    {
        var l = w.lists.FirstOrDefault(x => A(e, "Url") != null && SPBase.Eq(x.root.Url, A(e, "Url").Trim('/'))) ?? w.Lists.Create(A(e, "Title"), A(e, "Description", ""), A(e, "Url"), (SPListTemplateType)I(e, "Template", 100));
        l.Title = A(e, "Title", l.Title); l.Description = A(e, "Description", l.Description);
        if (A(e, "Id") != null) l.ID = G(e, "Id");
        l.Hidden = B(e, "Hidden"); l.OnQuickLaunch = B(e, "OnQuickLaunch"); l.EnableVersioning = B(e, "EnableVersioning"); l.EnableMinorVersions = B(e, "EnableMinorVersions");
        l.EnableModeration = B(e, "EnableModeration"); l.ForceCheckout = B(e, "ForceCheckout"); l.ContentTypesEnabled = B(e, "ContentTypesEnabled"); l.MajorVersionLimit = I(e, "MajorVersionLimit", 0);
        foreach (var c in e.Elements())
            switch (c.Name.LocalName)
            {
                case "FieldRef": var sc = w.AvailableFields.GetField(A(c, "Name")); if (!l.fields.Any(x => x.Id == sc.Id)) l.AddFieldCopy(sc); break;
                case "Field": l.Fields.AddFieldAsXml(c.ToString()); break;
                case "ContentType": l.ContentTypes.Add(w.AvailableContentTypes[A(c, "Ref")] ?? throw new FormatException("No content type " + A(c, "Ref") + ".")); break;
                case "View":
                    string q = string.Concat(c.Elements().Select(x => x.ToString(SaveOptions.DisableFormatting)));
                    var v = l.views.FirstOrDefault(x => SPBase.Eq(x.Title, A(c, "Title"))) ?? l.Views.Add(A(c, "Title"), null, q, 30, true, false);
                    v.Query = q; v.RowLimit = (uint)I(c, "RowLimit", 30); v.Scope = A(c, "Scope", ""); v.Hidden = B(c, "Hidden");
                    if (A(c, "Fields") != null) { v.fields.Clear(); v.fields.AddRange(L(A(c, "Fields"))); }
                    if (A(c, "Url") != null) v.Url = SPBase.Join(l.root.Url, (l.BaseType == SPBaseType.DocumentLibrary ? "Forms/" : "") + A(c, "Url"));
                    if (B(c, "Default")) { v.DefaultView = true; v.Update(); }
                    break;
            }
        Receivers(e, l.EventReceivers);
        Associations(e, l.WorkflowAssociations);
        Roles(e, l, w.sm);
        Content(e, l, l.root);
    }

    static void Content(XElement e, SPList l, SPFolder folder)
    {
        foreach (var c in e.Elements())
            switch (c.Name.LocalName)
            {
                case "Folder":
                    Content(c, l, l == null ? folder.AddSub(new SPFolder(folder.web, null, folder, A(c, "Name"))) : Item(c, l, folder, SPFileSystemObjectType.Folder, null).asFolder);
                    break;
                case "File":
                    var file = new SPFile(folder, A(c, "Name"), Bytes(c)) { CustomizedPageStatus = E(c, "Customized", SPCustomizedPageStatus.None) };
                    if (file.CustomizedPageStatus != SPCustomizedPageStatus.None) file.ghost = A(c, "Template") != null ? Encoding.UTF8.GetBytes(A(c, "Template")) : file.content;
                    folder.files.Add(file);
                    Receivers(c, file.EventReceivers);
                    if (l?.BaseType == SPBaseType.DocumentLibrary) Item(c, l, folder, SPFileSystemObjectType.File, file);
                    if (A(c, "CheckedOutBy") != null) { file.CheckOutType = SPFile.SPCheckOutType.Online; file.CheckedOutByUser = folder.web.sm.EnsureUser(A(c, "CheckedOutBy")); }
                    break;
                case "Item": if (l != null) Item(c, l, folder, SPFileSystemObjectType.File, null); break;
            }
    }

    static readonly HashSet<string> reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ID", "Name", "Content", "ContentBase64", "Customized", "Template", "CheckedOutBy", "ModerationStatus", "ModerationComment", "Label", "Comment", "Recycled" };
    /// <summary>An item with its versions: each Version element (oldest first), then the element
    /// itself, is a version; values carry over from one version to the next.</summary>
    static SPListItem Item(XElement e, SPList l, SPFolder folder, SPFileSystemObjectType type, SPFile file)
    {
        var m = l.web.sm;
        var item = new SPListItem(l, folder, type, A(e, "Name")) { file = file, ID = I(e, "ID", l.nextId) };
        l.nextId = Math.Max(l.nextId, item.ID + 1);
        if (file != null) file.item = item;
        if (type == SPFileSystemObjectType.Folder) { item.asFolder = folder.AddSub(new SPFolder(l.web, l, folder, A(e, "Name")) { item = item }); item.values["Title"] = A(e, "Name"); }
        l.all.Add(item);
        // Every item read gets the same fixed Created and Modified time, and the site admin as
        // Author and Editor when the site has one, whereas SharePoint records the actual time and
        // user when each item is added; later values from the element or its Version children can
        // override these.
        item.values["Created"] = item.values["Modified"] = new DateTime(2024, 1, 1, 9, 0, 0);
        if (m.Admin != null) item.values["Author"] = item.values["Editor"] = m.Admin.ID + ";#" + m.Admin.Name;
        int major = 0, minor = 0;
        foreach (var s in e.Elements("Version").Concat(new[] { e }))
        {
            foreach (var (n, val) in s.Attributes().Where(a => !reserved.Contains(a.Name.LocalName)).Select(a => (a.Name.LocalName, a.Value)).Concat(s.Elements("Value").Select(x => (A(x, "Name"), x.Value))))
                Set(item, n, val);
            if (file != null) file.content = Bytes(s) ?? file.content;
            var lbl = A(s, "Label")?.Split('.');
            if (lbl != null) { major = int.Parse(lbl[0]); minor = lbl.Length > 1 ? int.Parse(lbl[1]) : 0; } else { major++; minor = 0; }
            item.vers.Add(new SPVersionData { Major = major, Minor = minor, Values = new Dictionary<string, object>(item.values, StringComparer.OrdinalIgnoreCase), Content = file?.content, Created = item.Modified,
                By = m.Principal(int.TryParse((item.values["Editor"] as string ?? "0").Split(';')[0], out int uid) ? uid : 0) as SPUser ?? m.Admin, Comment = A(s, "Comment", "") });
        }
        item.modStatus = E(e, "ModerationStatus", SPModerationStatusType.Approved);
        item.modComment = A(e, "ModerationComment", "");
        foreach (var wf in e.Elements("Workflow"))
        {
            var assoc = l.WorkflowAssociations.Concat(l.cts.Concat(l.web.AvailableContentTypes).SelectMany(c => c.WorkflowAssociations)).FirstOrDefault(a => SPBase.Eq(a.Name, A(wf, "Association")));
            var wfl = new SPWorkflow { ParentAssociation = assoc, InternalState = E(wf, "State", SPWorkflowState.Running) };
            item.Workflows.items.Add(wfl);
            if (assoc != null && !wfl.IsCompleted) assoc.RunningInstances++;
        }
        if (B(e, "Recycled")) item.Recycle();
        return item;
    }
    /// <summary>Sets a value from the file: users by login; lookups stay as IDs until the site is read.</summary>
    static void Set(SPListItem item, string name, string text)
    {
        var f = item.list.fields.FirstOrDefault(x => SPBase.Eq(x.InternalName, name)) ?? item.list.fields.FirstOrDefault(x => SPBase.Eq(x.Title, name))
            ?? throw new FormatException("Item value '" + name + "' names no column of list '" + item.list.Title + "'.");
        if (f.Type == SPFieldType.User && !text.Contains(";#") && text != "")
            text = string.Join(";#", L(text).Select(login => item.list.web.sm.Principal(login) ?? item.list.web.sm.EnsureUser(login)).Select(p => p.ID + ";#" + p.Name));
        if (f is SPFieldLookup && !f.FromBaseType) item.values[f.InternalName] = text;
        else if (f.InternalName == "ContentType") item.values["ContentTypeId"] = (item.list.cts.FirstOrDefault(c => SPBase.Eq(c.Name, text)) ?? throw new FormatException("No content type " + text + " in list " + item.list.Title + ".")).Id;
        else item[f.InternalName] = f.Type == SPFieldType.Text || f.Type == SPFieldType.Note ? (object)text : f.Parse(text);
    }

    // ---- writing, for SPSiteCollection.Backup ---------------------------------------------
    static XAttribute X(string n, object v) => v == null ? null : new XAttribute(n, v is bool b ? (b ? "TRUE" : "FALSE") : v is DateTime d ? d.ToString("s") : Convert.ToString(v, CultureInfo.InvariantCulture));
    internal static XElement WriteSite(SPSiteModel m) => new XElement("Site", X("Url", m.Url), X("Id", m.Id),
        m.Users.Select(u => new XElement("User", X("ID", u.ID), X("LoginName", u.LoginName), X("Name", u.Name), X("Email", u.Email), X("SiteAdmin", u.IsSiteAdmin), X("DomainGroup", u.IsDomainGroup))),
        m.Groups.Select(g => new XElement("Group", X("ID", g.ID), X("Name", g.Name), X("Description", g.Description), X("Owner", g.Owner?.LoginName), X("Members", string.Join(";", g.members.Select(u => u.LoginName))))),
        m.RoleDefs.Skip(5).Select(d => new XElement("RoleDefinition", X("Id", d.Id), X("Name", d.Name), X("Type", d.Type), X("Permissions", d.BasePermissions), X("Description", d.Description))),
        m.Features.Select(f => new XElement("Feature", X("Id", f.DefinitionId))), m.Solutions.Select(s => new XElement("UserSolution", X("Name", s.Name))), WriteWeb(m.Root));
    static IEnumerable<XElement> Receivers(SPEventReceiverDefinitionCollection c) => c.Select(r => new XElement("EventReceiver", X("Name", r.Name), X("Type", r.Type), X("Class", r.Class), X("Assembly", r.Assembly), X("SequenceNumber", r.SequenceNumber), X("Data", r.Data)));
    static IEnumerable<XElement> Assocs(SPWorkflowAssociationCollection c) => c.Select(a => new XElement("WorkflowAssociation", X("Name", a.Name), X("TaskList", a.TaskListTitle), X("HistoryList", a.HistoryListTitle)));
    static IEnumerable<XElement> Roles(SPSecurableObject o) => o.own?.Select(a => new XElement("Role", X("Principal", a.Member.LoginName), X("Roles", string.Join(";", a.bindings.Select(d => d.Name)))));
    static IEnumerable<XElement> Nav(SPNavigationNodeCollection c) => c.Select(n => new XElement("Node", X("Title", n.Title), X("Url", n.Url), X("External", n.IsExternal), Nav(n.Children)));
    static XElement WriteWeb(SPWeb w) => new XElement("Web", X("Title", w.Title), X("Name", w.Name), X("Id", w.ID), X("Description", w.Description), X("Template", w.WebTemplate), X("Language", w.Language),
        w.AllProperties.Keys.Cast<object>().Select(k => new XElement("Property", X("Key", k), X("Value", w.AllProperties[k]))), w.Features.Select(f => new XElement("Feature", X("Id", f.DefinitionId))), Roles(w),
        w.fields.Where(f => !f.FromBaseType).Select(f => new XElement(f.schema)),
        w.cts.Where(c => c.Id.ToString().Length > 6).Select(c => new XElement("ContentType", X("ID", c.Id), X("Name", c.Name), X("Group", c.Group), X("Description", c.Description), X("Hidden", c.Hidden),
            c.links.Select(k => new XElement("FieldRef", X("Name", k.Name), X("Required", k.Required), X("Hidden", k.Hidden))), Receivers(c.EventReceivers), Assocs(c.WorkflowAssociations))),
        Receivers(w.EventReceivers), Assocs(w.WorkflowAssociations), new XElement("QuickLaunch", Nav(w.Navigation.QuickLaunch)), new XElement("TopNavigationBar", Nav(w.Navigation.TopNavigationBar)),
        w.lists.Select(WriteList), WriteContent(w.RootFolder, null),
        w.alerts.Select(a => new XElement("Alert", X("Title", a.Title), X("User", a.User?.LoginName), X("List", a.List?.Title), X("Frequency", a.AlertFrequency), X("EventType", a.EventType))), w.webs.Select(WriteWeb));
    static XElement WriteList(SPList l) => new XElement("List", X("Title", l.Title), X("Id", l.ID), X("Url", l.root.Url), X("Template", (int)l.BaseTemplate), X("Description", l.Description),
        X("Hidden", l.Hidden), X("OnQuickLaunch", l.OnQuickLaunch), X("EnableVersioning", l.EnableVersioning), X("EnableMinorVersions", l.EnableMinorVersions), X("EnableModeration", l.EnableModeration),
        X("ForceCheckout", l.ForceCheckout), X("ContentTypesEnabled", l.ContentTypesEnabled), X("MajorVersionLimit", l.MajorVersionLimit),
        l.cts.Where(c => c.Id.Parent.ToString().Length > 6).Select(c => new XElement("ContentType", X("Ref", c.Name))),
        l.fields.Where(f => !f.FromBaseType && !l.cts.Any(c => c.links.Any(k => k.Id == f.Id))).Select(f => l.web.AvailableFields.Contains(f.Id) ? new XElement("FieldRef", X("Name", f.InternalName)) : new XElement(f.schema)),
        l.views.Select(v => new XElement("View", X("Title", v.Title), X("Url", v.Url.Split('/').Last()), X("Fields", string.Join(";", v.fields)), X("RowLimit", v.RowLimit), X("Default", v.DefaultView), XElement.Parse("<Q>" + v.Query + "</Q>").Elements())),
        Receivers(l.EventReceivers), Assocs(l.WorkflowAssociations), Roles(l), WriteContent(l.root, l));
    static IEnumerable<XElement> WriteContent(SPFolder f, SPList l)
    {
        if (l == null)
            return f.subs.Where(s => s.list == null).Select(s => new XElement("Folder", X("Name", s.Name), WriteContent(s, null)))
                .Concat(f.files.Select(x => new XElement("File", X("Name", x.Name), X("ContentBase64", Convert.ToBase64String(x.content)), X("Customized", x.CustomizedPageStatus))));
        return l.all.Where(i => i.folder == f).OrderBy(i => i.ID).Select(i => new XElement(i.asFolder != null ? "Folder" : i.file != null ? "File" : "Item", X("ID", i.ID),
            i.file != null || i.asFolder != null ? X("Name", i.Name) : null, X("Customized", i.file?.CustomizedPageStatus), i.file?.ghost == null ? null : X("Template", Encoding.UTF8.GetString(i.file.ghost)),
            i.vers.Take(i.vers.Count - 1).Select(d => new XElement("Version", X("Label", d.Label), X("Comment", d.Comment), d.Content == null ? null : X("ContentBase64", Convert.ToBase64String(d.Content)), Values(d.Values, l))),
            Values(i.values, l), X("Label", i.vers.LastOrDefault()?.Label), i.file == null ? null : X("ContentBase64", Convert.ToBase64String(i.file.content)),
            l.EnableModeration ? X("ModerationStatus", i.modStatus) : null, i.asFolder == null ? null : WriteContent(i.asFolder, l)));
    }
    static IEnumerable<XAttribute> Values(Dictionary<string, object> v, SPList l) =>
        v.Where(kv => !(kv.Value is SPContentTypeId) && !reserved.Contains(kv.Key) && l.fields.Any(f => SPBase.Eq(f.InternalName, kv.Key))).Select(kv => X(kv.Key, kv.Value))
         .Append(v.TryGetValue("ContentTypeId", out object c) ? X("ContentType", l.cts.FirstOrDefault(x => x.Id.Equals(c))?.Name) : null);
}
