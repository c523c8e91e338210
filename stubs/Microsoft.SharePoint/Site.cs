// Stand-in for the SharePoint server object model (Microsoft.SharePoint): site collections and
// webs of the in-memory farm. SPSite is a handle onto a site collection of the model; Dispose
// detaches nothing, so objects keep working after the control disposes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint;

internal static class SPBase
{
    internal static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    internal static string Abs(string host, string url) => url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? url : host.TrimEnd('/') + "/" + url.TrimStart('/');
    internal static string Join(string a, string b) => string.IsNullOrEmpty(a) ? b : string.IsNullOrEmpty(b) ? a : a.TrimEnd('/') + "/" + b.TrimStart('/');
    internal static bool UnderUrl(string url, string prefix) =>
        url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (url.Length == prefix.Length || url[prefix.Length] == '/' || url[prefix.Length] == '?');
}

/// <summary>Base of the stand-in's collections: a view onto a list of the model.</summary>
public abstract class SPBaseCollection<T> : IEnumerable<T>
{
    internal List<T> items;
    protected SPBaseCollection() { items = new List<T>(); }
    internal SPBaseCollection(List<T> l) { items = l ?? new List<T>(); }
    public virtual int Count => items.Count;
    public T this[int index] => items[index];
    public IEnumerator<T> GetEnumerator() => items.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    internal static bool Eq(string a, string b) => SPBase.Eq(a, b);
}

public class SPException : Exception
{
    public SPException(string message) : base(message) { }
    internal SPException(string message, int hresult) : base(message) { HResult = hresult; }
}

/// <summary>A site collection of the model (SPSite objects are handles onto it).</summary>
internal class SPSiteModel
{
    public Guid Id = Guid.NewGuid();
    public string Url;
    public SPWebApplication App;
    public SPWeb Root;
    public List<SPUser> Users = new List<SPUser>();
    public List<SPGroup> Groups = new List<SPGroup>();
    public List<SPRoleDefinition> RoleDefs = new List<SPRoleDefinition>();
    public SPFeatureCollection Features = new SPFeatureCollection(SPFeatureScope.Site);
    public List<SPRecycleBinItem> Recycle = new List<SPRecycleBinItem>();
    public List<SPUserSolution> Solutions = new List<SPUserSolution>();
    public int NextPrincipal = 1;
    public SPSiteModel() { Features.parent = () => new SPSite(this); SPRoleDefinition.AddDefaults(RoleDefs); }
    public string Host => new Uri(Url).GetLeftPart(UriPartial.Authority);
    public string Path => new Uri(Url).AbsolutePath.TrimEnd('/');
    public IEnumerable<SPWeb> AllWebs => Walk(Root);
    static IEnumerable<SPWeb> Walk(SPWeb w) => new[] { w }.Concat(w.webs.SelectMany(Walk));
    public SPUser Admin => Users.FirstOrDefault(u => u.IsSiteAdmin) ?? Users.FirstOrDefault();
    public void SetRoot(SPWeb w) { Root = w; w.sm = this; Builtins.AddTo(w); }
    public SPUser EnsureUser(string login, string name = null, string email = null)
    {
        var u = Users.FirstOrDefault(x => SPBase.Eq(x.LoginName, login));
        if (u == null) Users.Add(u = new SPUser(login) { sm = this, ID = NextPrincipal++, Name = name ?? login.Split('\\', '|').Last(), Email = email ?? "" });
        return u;
    }
    public SPPrincipal Principal(string nameOrLogin) =>
        (SPPrincipal)Groups.FirstOrDefault(g => SPBase.Eq(g.Name, nameOrLogin)) ?? Users.FirstOrDefault(u => SPBase.Eq(u.LoginName, nameOrLogin) || SPBase.Eq(u.Name, nameOrLogin));
    public SPPrincipal Principal(int id) => (SPPrincipal)Users.FirstOrDefault(u => u.ID == id) ?? Groups.FirstOrDefault(g => g.ID == id);
}

public class SPSite : IDisposable
{
    internal SPSiteModel m;
    readonly string opened;
    internal SPSite(SPSiteModel model) { m = model; opened = model.Url; }
    /// <summary>Opens the site collection whose URL is the longest prefix of requestUrl.</summary>
    public SPSite(string requestUrl)
    {
        opened = requestUrl.TrimEnd('/');
        m = SPFarm.Local.AllSites.Where(s => SPBase.UnderUrl(opened, s.Url)).OrderByDescending(s => s.Url.Length).FirstOrDefault()
            ?? throw new FileNotFoundException("The Web application at " + requestUrl + " could not be found. Verify that you have typed the URL correctly.");
    }
    public SPSite(Guid id)
    {
        m = SPFarm.Local.AllSites.FirstOrDefault(s => s.Id == id) ?? throw new FileNotFoundException("The site with the id " + id + " could not be found.");
        opened = m.Url;
    }
    public Guid ID => m.Id;
    public string Url => m.Url;
    public string ServerRelativeUrl => m.Path == "" ? "/" : m.Path;
    public SPWeb RootWeb => m.Root;
    public SPWebCollection AllWebs => new SPWebCollection(m.AllWebs.ToList());
    public SPWebApplication WebApplication => m.App;
    public SPFeatureCollection Features => m.Features;
    public SPContentDatabase ContentDatabase => m.App.ContentDatabase;
    public SPRecycleBinItemCollection RecycleBin => new SPRecycleBinItemCollection(m, null);
    public SPUserSolutionCollection Solutions => new SPUserSolutionCollection(m.Solutions);
    public bool AllowUnsafeUpdates { get; set; }
    /// <summary>The deepest web whose URL prefixes the URL this site was opened with.</summary>
    public SPWeb OpenWeb()
    {
        string rel = new Uri(opened).AbsolutePath.TrimEnd('/');
        return m.AllWebs.Where(w => SPBase.UnderUrl(rel, w.ServerRelativeUrl.TrimEnd('/'))).OrderByDescending(w => w.ServerRelativeUrl.Length).First();
    }
    public SPWeb OpenWeb(string strUrl)
    {
        string rel = (strUrl.StartsWith("/") ? strUrl : SPBase.Join(m.Path, strUrl)).TrimEnd('/');
        return m.AllWebs.FirstOrDefault(w => SPBase.Eq(w.ServerRelativeUrl.TrimEnd('/'), rel)) ?? throw new FileNotFoundException("There is no Web named \"" + strUrl + "\".");
    }
    public SPWeb OpenWeb(Guid gWebId) => m.AllWebs.FirstOrDefault(w => w.ID == gWebId) ?? throw new FileNotFoundException("There is no Web with the id " + gWebId + ".");
    public void Delete() => m.App.sites.Remove(m);
    public void Dispose() { }
}

public class SPWebCollection : SPBaseCollection<SPWeb>
{
    internal SPWebCollection(List<SPWeb> l) : base(l) { }
    public SPWeb this[string name] => items.FirstOrDefault(w => Eq(w.Name, name) || Eq(w.ServerRelativeUrl, name) || Eq(w.Url, name)) ?? throw new ArgumentException("There is no Web named \"" + name + "\".");
    public SPWeb this[Guid id] => items.FirstOrDefault(w => w.ID == id) ?? throw new ArgumentException("There is no Web with the id " + id + ".");
}

/// <summary>
/// Update does nothing because the dictionary is the only store; SharePoint writes the web's
/// property bag to the database only on Update.
/// </summary>
public class SPPropertyBag : System.Collections.Specialized.StringDictionary { public void Update() { } }

public class SPWeb : SPSecurableObject, IDisposable
{
    internal SPSiteModel sm;
    internal SPWeb parent;
    internal string name = "";
    internal List<SPWeb> webs = new List<SPWeb>();
    internal List<SPList> lists = new List<SPList>();
    internal List<SPField> fields = new List<SPField>();
    internal List<SPContentType> cts = new List<SPContentType>();
    internal List<SPAlert> alerts = new List<SPAlert>();
    internal SPFolder root;
    public SPWeb() { root = new SPFolder(this, null, null, ""); Navigation = new SPNavigation(this); Features = new SPFeatureCollection(SPFeatureScope.Web) { parent = () => this }; }
    internal void AddWeb(SPWeb w) { w.sm = sm; w.parent = this; webs.Add(w); }

    public Guid ID { get; internal set; } = Guid.NewGuid();
    public string Title { get; set; } = "";
    public string Name => name;
    public string Description { get; set; } = "";
    public string ServerRelativeUrl => parent == null ? (sm.Path == "" ? "/" : sm.Path) : SPBase.Join(parent.ServerRelativeUrl, name);
    public string Url => sm.Host + (ServerRelativeUrl == "/" ? "" : ServerRelativeUrl);
    public SPSite Site => new SPSite(sm);
    public SPWeb ParentWeb => parent;
    public bool IsRootWeb => parent == null;
    public string WebTemplate { get; set; } = "STS#0";
    public uint Language { get; set; } = 1033;
    /// <summary>
    /// Gives only the culture of the web's Language, so it has one entry; SharePoint also lists the
    /// web's enabled alternate languages.
    /// </summary>
    public IEnumerable<CultureInfo> SupportedUICultures => new[] { CultureInfo.GetCultureInfo((int)Language) };
    public bool AllowUnsafeUpdates { get; set; }
    /// <summary>
    /// Gives the first site admin, or else the first user of the site collection, or null when
    /// there are none; SharePoint gives the user of the current request.
    /// </summary>
    public SPUser CurrentUser => sm.Admin;

    public SPWebCollection Webs => new SPWebCollection(webs);
    public SPListCollection Lists => new SPListCollection(this);
    public SPFieldCollection Fields => new SPFieldCollection(fields, this, null);
    public SPFieldCollection AvailableFields => new SPFieldCollection(Chain.SelectMany(w => w.fields).ToList(), this, null, true);
    public SPContentTypeCollection ContentTypes => new SPContentTypeCollection(cts, this, null);
    public SPContentTypeCollection AvailableContentTypes => new SPContentTypeCollection(Chain.SelectMany(w => w.cts).ToList(), this, null, true);
    internal IEnumerable<SPWeb> Chain { get { for (var w = this; w != null; w = w.parent) yield return w; } }

    // Users/Groups: the principals with roles on this web (or the web it inherits from);
    // AllUsers adds the members of those groups and the site admins; SiteUsers and SiteGroups
    // are all of the site collection's.
    IEnumerable<SPPrincipal> Members => RoleAssignmentList.Select(a => a.Member);
    public SPUserCollection Users => new SPUserCollection(Members.OfType<SPUser>().Distinct().ToList());
    public SPUserCollection AllUsers => new SPUserCollection(Members.SelectMany(p => p is SPGroup g ? g.members : new List<SPUser> { (SPUser)p }).Concat(sm.Users.Where(u => u.IsSiteAdmin)).Distinct().OrderBy(u => u.ID).ToList());
    public SPUserCollection SiteUsers => new SPUserCollection(sm.Users);
    public SPGroupCollection Groups => new SPGroupCollection(Members.OfType<SPGroup>().Distinct().ToList());
    public SPGroupCollection SiteGroups => new SPGroupCollection(sm.Groups);
    public SPUser EnsureUser(string logonName) => sm.EnsureUser(logonName);
    public SPRoleDefinitionCollection RoleDefinitions => new SPRoleDefinitionCollection(sm.RoleDefs);

    public SPAlertCollection Alerts => new SPAlertCollection(alerts);
    public SPFeatureCollection Features { get; }
    public SPPropertyBag Properties { get; } = new SPPropertyBag();
    public Hashtable AllProperties { get; } = new Hashtable();
    public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();
    public SPWorkflowAssociationCollection WorkflowAssociations { get; } = new SPWorkflowAssociationCollection();
    public SPNavigation Navigation { get; }
    public SPRecycleBinItemCollection RecycleBin => new SPRecycleBinItemCollection(sm, this);
    public SPFieldTypeDefinitionCollection FieldTypeDefinitionCollection => new SPFieldTypeDefinitionCollection();
    public SPListTemplateCollection ListTemplates => new SPListTemplateCollection();
    public SPFolder RootFolder => root;

    string Rel(string url)
    {
        if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) url = new Uri(url).AbsolutePath;
        string p = ServerRelativeUrl.TrimEnd('/');
        if (url.StartsWith("/") && SPBase.UnderUrl(url, p)) url = url.Substring(p.Length);
        return Uri.UnescapeDataString(url).Trim('/');
    }
    /// <summary>A destination URL (web-relative, server-relative or absolute, in any web of the
    /// farm) as its existing parent folder and leaf name.</summary>
    internal (SPFolder folder, string leaf) Target(string url)
    {
        var w = this; string path = url;
        if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) { w = new SPSite(url).m.Root; path = new Uri(url).AbsolutePath; }
        if (path.StartsWith("/")) w = w.sm.AllWebs.Where(x => SPBase.UnderUrl(path, x.ServerRelativeUrl.TrimEnd('/'))).OrderByDescending(x => x.ServerRelativeUrl.Length).FirstOrDefault() ?? throw new FileNotFoundException(url);
        string rel = w.Rel(path); int i = rel.LastIndexOf('/');
        var folder = w.GetFolder(i < 0 ? "" : rel.Substring(0, i));
        if (!folder.Exists) throw new SPException("The folder " + folder.Url + " does not exist.");
        return (folder, rel.Substring(i + 1));
    }
    /// <summary>The folder at a URL; a missing folder comes back with Exists false, as the real one does.</summary>
    public SPFolder GetFolder(string strUrl)
    {
        var f = root;
        foreach (var part in Rel(strUrl).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            if ((f = f.subs.FirstOrDefault(s => SPBase.Eq(s.Name, part))) == null) return new SPFolder(this, null, null, Rel(strUrl)) { missing = true };
        return f;
    }
    internal static IEnumerable<SPFolder> AllFolders(SPFolder f) => new[] { f }.Concat(f.subs.SelectMany(AllFolders));
    public SPFile GetFile(string strUrl)
    {
        string rel = Rel(strUrl); int i = rel.LastIndexOf('/');
        var folder = GetFolder(i < 0 ? "" : rel.Substring(0, i));
        return folder.files.FirstOrDefault(x => SPBase.Eq(x.Name, rel.Substring(i + 1))) ?? new SPFile(folder, rel.Substring(i + 1), null) { missing = true };
    }
    /// <summary>A file by its or its item's id; a list item without a file gives its own file ("1_.000"), as the real one does.</summary>
    public SPFile GetFile(Guid uniqueId) => AllFolders(root).SelectMany(f => f.files).FirstOrDefault(f => f.UniqueId == uniqueId || f.Item?.UniqueId == uniqueId)
        ?? lists.SelectMany(l => l.all).Where(i => i.UniqueId == uniqueId && i.FileSystemObjectType == SPFileSystemObjectType.File).Select(i => new SPFile(i.folder, i.Name, null) { item = i }).FirstOrDefault()
        ?? throw new FileNotFoundException(uniqueId.ToString());
    public SPList GetList(string strUrl)
    {
        string rel = Rel(strUrl);
        return lists.Where(l => SPBase.UnderUrl(rel, l.RootFolder.Url)).OrderByDescending(l => l.RootFolder.Url.Length).FirstOrDefault() ?? throw new FileNotFoundException("The list " + strUrl + " does not exist.");
    }
    /// <summary>Galleries belong to the site collection: they are read from the root web.</summary>
    public SPList GetCatalog(SPListTemplateType typeCatalog) => sm.Root.lists.FirstOrDefault(l => l.BaseTemplate == typeCatalog) ?? throw new SPException("The catalog " + typeCatalog + " does not exist.");
    public DataTable GetSiteData(SPSiteDataQuery query) => Caml.SiteData(this, query);
    public string ProcessBatchData(string strBatchData) => Caml.ProcessBatch(this, strBatchData);
    /// <summary>
    /// Does nothing, because edits to a web already apply to the model; SharePoint saves a web's
    /// property changes only on Update.
    /// </summary>
    public void Update() { }
    public void Delete()
    {
        if (webs.Count > 0) throw new SPException("You can't delete a site that has subsites.");
        if (parent == null) throw new SPException("The root web is deleted with its site collection.");
        parent.webs.Remove(this);
    }
    public void Dispose() { }
    internal override SPSecurableObject InheritFrom => parent;
}
