// Stand-in for the SharePoint server object model (Microsoft.SharePoint): lists and libraries,
// their views and forms, list templates and the recycle bin, on the in-memory model.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint;

public enum SPListTemplateType
{
    InvalidType = -1, NoListTemplate = 0, GenericList = 100, DocumentLibrary = 101, Survey = 102, Links = 103, Announcements = 104,
    Contacts = 105, Events = 106, Tasks = 107, DiscussionBoard = 108, PictureLibrary = 109, DataSources = 110, WebTemplateCatalog = 111,
    UserInformation = 112, WebPartCatalog = 113, ListTemplateCatalog = 114, XMLForm = 115, MasterPageCatalog = 116, NoCodeWorkflows = 117,
    WorkflowProcess = 118, WebPageLibrary = 119, CustomGrid = 120, SolutionCatalog = 121, NoCodePublic = 122, ThemeCatalog = 123,
    DataConnectionLibrary = 130, WorkflowHistory = 140, GanttTasks = 150, IssueTracking = 1100, AdminTasks = 1200
}
public enum SPBaseType { UnspecifiedBaseType = -1, GenericList = 0, DocumentLibrary = 1, Unused = 2, DiscussionBoard = 3, Survey = 4, Issue = 5 }
public enum DraftVisibilityType { Reader = 0, Author = 1, Approver = 2 }
public enum PAGETYPE { PAGE_INVALID = -1, PAGE_DEFAULTVIEW = 0, PAGE_NORMALVIEW = 1, PAGE_DIALOGVIEW = 2, PAGE_VIEW = 3, PAGE_DISPLAYFORM = 4, PAGE_DISPLAYFORMDIALOG = 5, PAGE_EDITFORM = 6, PAGE_EDITFORMDIALOG = 7, PAGE_NEWFORM = 8, PAGE_NEWFORMDIALOG = 9, PAGE_SOLUTIONFORM = 10 }

public class SPList : SPSecurableObject
{
    internal SPWeb web;
    internal List<SPField> fields = new List<SPField>();
    internal List<SPContentType> cts = new List<SPContentType>();
    internal List<SPView> views = new List<SPView>();
    internal List<SPForm> forms = new List<SPForm>();
    internal List<SPListItem> all = new List<SPListItem>();
    internal SPFolder root;
    internal int nextId = 1;

    public Guid ID { get; internal set; } = Guid.NewGuid();
    public string Title { get; set; }
    public string Description { get; set; } = "";
    public SPBaseType BaseType { get; internal set; }
    public SPListTemplateType BaseTemplate { get; internal set; }
    /// <summary>
    /// Always Guid.Empty in this stub, whereas SharePoint returns the ID of the feature that
    /// defines the list's template.
    /// </summary>
    public Guid TemplateFeatureId => Guid.Empty;
    public int ItemCount => all.Count;
    public bool Hidden { get; set; }
    public bool OnQuickLaunch { get; set; }
    public bool EnableVersioning { get; set; }
    public bool EnableMinorVersions { get; set; }
    public bool EnableModeration { get; set; }
    public bool ForceCheckout { get; set; }
    public bool ContentTypesEnabled { get; set; }
    public bool EnableFolderCreation { get; set; } = true;
    public bool EnableSyndication { get; set; } = true;
    public bool AllowEveryoneViewItems { get; set; }
    public bool NoCrawl { get; set; }
    public bool EnableAttachments { get; set; } = true;
    public int MajorVersionLimit { get; set; }
    public DraftVisibilityType DraftVersionVisibility { get; set; }
    public SPWeb ParentWeb => web;
    public SPFolder RootFolder => root;
    public SPListItemCollection Items => new SPListItemCollection(this, all.Where(i => i.FileSystemObjectType != SPFileSystemObjectType.Folder));
    public SPListItemCollection Folders => new SPListItemCollection(this, all.Where(i => i.FileSystemObjectType == SPFileSystemObjectType.Folder));
    public SPFieldCollection Fields => new SPFieldCollection(fields, null, this);
    public SPContentTypeCollection ContentTypes => new SPContentTypeCollection(cts, null, this);
    public SPViewCollection Views => new SPViewCollection(this);
    public SPView DefaultView => views.FirstOrDefault(v => v.DefaultView) ?? views.FirstOrDefault();
    public SPFormCollection Forms => new SPFormCollection(forms);
    public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();
    public SPWorkflowAssociationCollection WorkflowAssociations { get; } = new SPWorkflowAssociationCollection();

    public SPListItemCollection GetItems(SPQuery query) => Caml.Query(this, query);
    public SPListItem GetItemById(int id) => all.FirstOrDefault(i => i.ID == id) ?? throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
    public SPListItem GetItemByUniqueId(Guid uniqueId) => all.FirstOrDefault(i => i.UniqueId == uniqueId) ?? throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
    /// <summary>
    /// Also works on a document library, where it gives a file-type item with no file; SharePoint
    /// throws there and wants the file added through SPFileCollection.Add.
    /// </summary>
    public SPListItem AddItem() => new SPListItem(this, root, SPFileSystemObjectType.File, null);
    /// <summary>
    /// Both Update overloads do nothing, because property setters already change the in-memory
    /// list; in SharePoint, Update writes the changed properties to the content database.
    /// </summary>
    public void Update() { }
    public void Update(bool bFromMigration) { }
    public void Delete() { web.lists.Remove(this); root.parent.subs.Remove(root); }
    /// <summary>The list's schema, built from its model.</summary>
    public string SchemaXml => new XElement("List", new XAttribute("ID", ID.ToString("B")), new XAttribute("Title", Title), new XAttribute("Description", Description ?? ""), new XAttribute("DocTemplateUrl", ""),
        new XAttribute("BaseType", (int)BaseType), new XAttribute("ServerTemplate", (int)BaseTemplate), new XAttribute("Url", root.ServerRelativeUrl), new XAttribute("WebId", web.ID.ToString("B")),
        new XAttribute("ItemCount", ItemCount), new XAttribute("Hidden", Hidden), new XAttribute("EnableVersioning", EnableVersioning), new XAttribute("EnableMinorVersions", EnableMinorVersions),
        new XAttribute("EnableModeration", EnableModeration), new XAttribute("ForceCheckout", ForceCheckout), new XAttribute("AllowMultipleContentTypes", ContentTypesEnabled),
        new XAttribute("OnQuickLaunch", OnQuickLaunch), XElement.Parse(Fields.SchemaXml), new XElement("ContentTypes", cts.Select(c => XElement.Parse(c.SchemaXml))),
        new XElement("Views", views.Select(v => XElement.Parse(v.SchemaXml)))).ToString(SaveOptions.DisableFormatting);
    internal SPField AddFieldCopy(SPField f)
    {
        var c = f.Copy(); c.list = this; c.web = web;
        c.schema.SetAttributeValue("SourceID", "{" + web.ID + "}");
        fields.Add(c); return c;
    }
    internal SPListItem FindItem(int id) => all.FirstOrDefault(i => i.ID == id);
    internal override SPSecurableObject InheritFrom => web;
}
public class SPDocumentLibrary : SPList { }

public class SPListCollection : SPBaseCollection<SPList>
{
    readonly SPWeb web;
    internal SPListCollection(SPWeb w) : base(w.lists) { web = w; }
    public SPList this[string strListName] => items.FirstOrDefault(l => l.Title == strListName) ?? items.FirstOrDefault(l => Eq(l.Title, strListName)) ?? throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
    public SPList this[Guid uniqueID] => items.FirstOrDefault(l => l.ID == uniqueID) ?? throw new SPException("List does not exist. The page you selected contains a list that does not exist.");
    /// <summary>
    /// The feature ID and document template arguments are ignored; only the template type number
    /// picks the template.
    /// </summary>
    public Guid Add(string title, string description, string url, string strFeatureId, int templateType, string docTemplateType) => Create(title, description, url, (SPListTemplateType)templateType).ID;
    public Guid Add(string title, string description, SPListTemplateType templateType) => Create(title, description, null, templateType).ID;
    /// <summary>Creates a list from its template type: URL Lists/Title (libraries: Title) unless
    /// given, the template's columns, content types, default view and forms.</summary>
    internal SPList Create(string title, string description, string url, SPListTemplateType type)
    {
        if (items.Any(l => Eq(l.Title, title))) throw new SPException("A list, survey, discussion board, or document library with the specified title already exists in this Web site.");
        bool lib = SPListTemplate.IsLibrary(type);
        var parts = (string.IsNullOrEmpty(url) ? (lib ? title : "Lists/" + title) : url).Trim('/').Split('/');
        var l = lib ? new SPDocumentLibrary() : new SPList();
        l.web = web; l.Title = title; l.Description = description ?? ""; l.BaseTemplate = type;
        l.BaseType = lib ? SPBaseType.DocumentLibrary : type == SPListTemplateType.DiscussionBoard ? SPBaseType.DiscussionBoard : type == SPListTemplateType.Survey ? SPBaseType.Survey : type == SPListTemplateType.IssueTracking ? SPBaseType.Issue : SPBaseType.GenericList;
        var parent = web.root;
        foreach (var p in parts.Take(parts.Length - 1)) parent = parent.subs.FirstOrDefault(s => Eq(s.Name, p)) ?? parent.AddSub(new SPFolder(web, null, parent, p));
        if (parent.subs.Any(s => Eq(s.Name, parts.Last()))) throw new SPException("A file or folder with the name " + string.Join("/", parts) + " already exists.");
        l.root = parent.AddSub(new SPFolder(web, l, parent, parts.Last()));
        Builtins.SetUpList(l);
        items.Add(l);
        return l;
    }
}

public class SPListTemplate
{
    public string Name { get; internal set; }
    public SPListTemplateType Type { get; internal set; }
    internal static bool IsLibrary(SPListTemplateType t) => new[] { SPListTemplateType.DocumentLibrary, SPListTemplateType.PictureLibrary, SPListTemplateType.DataSources, SPListTemplateType.WebTemplateCatalog,
        SPListTemplateType.WebPartCatalog, SPListTemplateType.ListTemplateCatalog, SPListTemplateType.XMLForm, SPListTemplateType.MasterPageCatalog, SPListTemplateType.WebPageLibrary,
        SPListTemplateType.SolutionCatalog, SPListTemplateType.ThemeCatalog, SPListTemplateType.DataConnectionLibrary }.Contains(t);
}
/// <summary>The list templates every web offers, by their English names (or type names or numbers).</summary>
public class SPListTemplateCollection : SPBaseCollection<SPListTemplate>
{
    /// <summary>
    /// A fixed set of fourteen templates with English names; in SharePoint, the collection comes
    /// from the web's features and language.
    /// </summary>
    static readonly string[] names = { "100 Custom List", "101 Document Library", "102 Survey", "103 Links", "104 Announcements", "105 Contacts", "106 Calendar", "107 Tasks",
        "108 Discussion Board", "109 Picture Library", "115 Form Library", "119 Wiki Page Library", "120 Custom List in Datasheet View", "1100 Issue Tracking" };
    internal SPListTemplateCollection() : base(names.Select(n => new SPListTemplate { Type = (SPListTemplateType)int.Parse(n.Split(' ')[0]), Name = n.Substring(n.IndexOf(' ') + 1) }).ToList()) { }
    public SPListTemplate this[string strName] => items.FirstOrDefault(t => Eq(t.Name, strName) || Eq(t.Type.ToString(), strName) || ((int)t.Type).ToString() == strName) ?? throw new ArgumentException("Value does not fall within the expected range.");
}

public class SPViewFieldCollection : SPBaseCollection<string>
{
    internal SPViewFieldCollection(List<string> l) : base(l) { }
    public void Add(string strField) { if (!items.Any(f => Eq(f, strField))) items.Add(strField); }
    public string SchemaXml => "<ViewFields>" + string.Concat(items.Select(f => "<FieldRef Name=\"" + f + "\" />")) + "</ViewFields>";
}
public class SPView
{
    internal SPList list;
    internal List<string> fields = new List<string>();
    public Guid ID { get; } = Guid.NewGuid();
    public string Title { get; set; }
    public string Url { get; internal set; }
    public bool DefaultView { get; set; }
    public bool Hidden { get; set; }
    public uint RowLimit { get; set; } = 30;
    public string Query { get; set; } = "";
    public string Scope { get; set; } = "";
    public SPViewFieldCollection ViewFields => new SPViewFieldCollection(fields);
    public string SchemaXml => new XElement("View", new XAttribute("Name", ID.ToString("B")), new XAttribute("DisplayName", Title), new XAttribute("Url", SPBase.Join(list.web.ServerRelativeUrl, Url)),
        new XAttribute("DefaultView", DefaultView ? "TRUE" : "FALSE"), Hidden ? new XAttribute("Hidden", "TRUE") : null, Scope != "" ? new XAttribute("Scope", Scope) : null,
        XElement.Parse("<Query>" + Query + "</Query>"), XElement.Parse(ViewFields.SchemaXml), new XElement("RowLimit", RowLimit)).ToString(SaveOptions.DisableFormatting);
    /// <summary>
    /// Saves nothing, since the view is already live; it only makes this view the sole default when
    /// DefaultView is set.
    /// </summary>
    public void Update() { if (DefaultView) foreach (var v in list.views) v.DefaultView = v == this; }
}
public class SPViewCollection : SPBaseCollection<SPView>
{
    readonly SPList list;
    internal SPViewCollection(SPList l) : base(l.views) { list = l; }
    public SPView this[string displayName] => items.FirstOrDefault(v => Eq(v.Title, displayName)) ?? throw new ArgumentException("Value does not fall within the expected range.");
    /// <summary>
    /// bPaged is ignored; the view gets no paging setting.
    /// </summary>
    public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault)
    {
        var v = new SPView { list = list, Title = strViewName, Query = strQuery ?? "", RowLimit = iRowLimit, DefaultView = bMakeViewDefault || items.Count == 0,
            Url = SPBase.Join(list.root.Url, (list.BaseType == SPBaseType.DocumentLibrary ? "Forms/" : "") + strViewName.Replace(" ", "") + ".aspx") };
        if (strCollViewFields != null) v.fields.AddRange(strCollViewFields.Cast<string>());
        items.Add(v); v.Update();
        return v;
    }
    public void Delete(Guid viewId) => items.RemoveAll(v => v.ID == viewId);
}

public class SPForm
{
    public PAGETYPE Type { get; internal set; }
    public string Url { get; internal set; }
}
public class SPFormCollection : SPBaseCollection<SPForm>
{
    internal SPFormCollection(List<SPForm> l) : base(l) { }
    public SPForm this[PAGETYPE type] => items.FirstOrDefault(f => f.Type == type);
}

public enum SPRecycleBinItemType { File = 1, FileVersion = 2, ListItem = 3, List = 4, Folder = 5, ListItemVersion = 8, Web = 10 }
public enum SPRecycleBinItemState { None, FirstStageRecycleBin, SecondStageRecycleBin }
/// <summary>A deleted object; Restore puts it back into the model.</summary>
public class SPRecycleBinItem
{
    readonly Action restore; internal SPWeb web;
    internal SPRecycleBinItem(SPWeb w, string title, SPRecycleBinItemType type, Action restoreAction)
    {
        web = w; restore = restoreAction; Title = title; ItemType = type; DeletedBy = w.CurrentUser;
        w.sm.Recycle.Add(this);
    }
    public Guid ID { get; } = Guid.NewGuid();
    public string Title { get; }
    public SPRecycleBinItemType ItemType { get; }
    public SPRecycleBinItemState ItemState { get; internal set; } = SPRecycleBinItemState.FirstStageRecycleBin;
    public SPUser DeletedBy { get; }
    public DateTime DeletedDate { get; } = DateTime.Now;
    public void Restore() { restore(); web.sm.Recycle.Remove(this); }
    public void Delete() => web.sm.Recycle.Remove(this);
}
/// <summary>A site's recycle bin (both stages), or a web's first stage.</summary>
public class SPRecycleBinItemCollection : SPBaseCollection<SPRecycleBinItem>
{
    internal SPRecycleBinItemCollection(SPSiteModel m, SPWeb w) : base(m.Recycle.Where(r => w == null || r.web == w && r.ItemState == SPRecycleBinItemState.FirstStageRecycleBin).ToList()) { }
    public SPRecycleBinItem GetItemById(Guid id) => items.FirstOrDefault(r => r.ID == id) ?? throw new ArgumentException(id.ToString());
    public void DeleteAll() { foreach (var r in items) r.Delete(); items.Clear(); }
    public void MoveAllToSecondStage() { foreach (var r in items) r.ItemState = SPRecycleBinItemState.SecondStageRecycleBin; }
}
