// Stand-in for the SharePoint server object model (Microsoft.SharePoint): list items with their
// values, versions and moderation, on the in-memory model.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint;

public enum SPFileSystemObjectType { Invalid = -1, File = 0, Folder = 1, Web = 2 }
public enum SPModerationStatusType { Approved = 0, Denied = 1, Pending = 2, Draft = 3, Scheduled = 4 }
public enum SPFileLevel : byte { Published = 1, Draft = 2, Checkout = 255 }

/// <summary>One saved state of an item (and its file's content).</summary>
internal class SPVersionData
{
    public int Major, Minor;
    public Dictionary<string, object> Values;
    public byte[] Content;
    public DateTime Created = DateTime.Now;
    public SPUser By;
    public string Comment = "";
    public string Label => Major + "." + Minor;
    public int Id => Major * 512 + Minor;
}

public class SPModerationInformation
{
    readonly SPListItem item;
    internal SPModerationInformation(SPListItem i) { item = i; }
    public SPModerationStatusType Status { get => item.modStatus; set { item.modStatus = value; item.modSet = true; } }
    public string Comment { get => item.modComment; set => item.modComment = value; }
}

public class SPListItem : SPSecurableObject
{
    internal SPList list;
    internal SPFolder folder;
    internal Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    internal List<SPVersionData> vers = new List<SPVersionData>();
    internal SPFile file;
    internal SPFolder asFolder;
    internal string leaf;
    internal SPModerationStatusType modStatus = SPModerationStatusType.Approved;
    internal string modComment = "";
    internal bool modSet;

    internal SPListItem(SPList l, SPFolder f, SPFileSystemObjectType type, string leafName)
    {
        list = l; folder = f; FileSystemObjectType = type; leaf = leafName;
        var folderCt = new SPContentTypeId("0x0120");
        var ct = l.cts.FirstOrDefault(c => c.Id.IsChildOf(folderCt) == (type == SPFileSystemObjectType.Folder));
        if (ct != null) values["ContentTypeId"] = ct.Id;
        if (l.EnableModeration && type != SPFileSystemObjectType.Folder) modStatus = SPModerationStatusType.Pending;
    }

    public int ID { get; internal set; }
    public Guid UniqueId { get; } = Guid.NewGuid();
    public SPFileSystemObjectType FileSystemObjectType { get; }
    public SPList ParentList => list;
    public SPWeb Web => list.web;
    public SPFieldCollection Fields => list.Fields;
    public SPFile File => file;
    public SPFolder Folder => asFolder;
    public string Name => file?.Name ?? asFolder?.Name ?? leaf ?? ID + "_.000";
    public string Title => Get("Title") as string;
    public string Url => SPBase.Join(folder.Url, Name);
    public SPContentType ContentType => list.cts.FirstOrDefault(c => c.Id == ContentTypeId);
    internal SPContentTypeId ContentTypeId => values.TryGetValue("ContentTypeId", out object c) ? (SPContentTypeId)c : list.cts.FirstOrDefault()?.Id ?? SPContentTypeId.Empty;
    internal DateTime Modified => values.TryGetValue("Modified", out object m) && m is DateTime d ? d : DateTime.MinValue;
    public SPListItemVersionCollection Versions => new SPListItemVersionCollection(this);
    /// <summary>Null when the list has no content approval, as the real one.</summary>
    public SPModerationInformation ModerationInformation => list.EnableModeration ? new SPModerationInformation(this) : null;
    public SPWorkflowCollection Workflows { get; } = new SPWorkflowCollection();

    SPField Field(string n) => list.fields.FirstOrDefault(x => x.InternalName == n) ?? list.fields.FirstOrDefault(x => x.Title == n)
        ?? list.fields.FirstOrDefault(x => SPBase.Eq(x.InternalName, n) || SPBase.Eq(x.StaticName, n) || SPBase.Eq(x.Title, n));
    static ArgumentException NoField(string n) => new ArgumentException("Column '" + n + "' does not exist. It may have been deleted by another user.");
    public object this[string fieldName]
    {
        get => Get(Field(fieldName)?.InternalName ?? (values.ContainsKey(fieldName) ? fieldName : throw NoField(fieldName)));
        set => Set(Field(fieldName) ?? throw NoField(fieldName), value);
    }
    public object this[Guid fieldId]
    {
        get => Get((list.fields.FirstOrDefault(x => x.Id == fieldId) ?? throw NoField(fieldId.ToString())).InternalName);
        set => Set(list.fields.FirstOrDefault(x => x.Id == fieldId) ?? throw NoField(fieldId.ToString()), value);
    }
    void Set(SPField f, object value)
    {
        string n = f.InternalName;
        if (value is SPPrincipal p) value = p.ID + ";#" + p.Name;
        else if (value is string s && f.Type != SPFieldType.Text && f.Type != SPFieldType.Note && !(f is SPFieldLookup)) value = f.Parse(s);
        switch (n)
        {
            case "FileLeafRef": if (file != null) file.Rename(value as string); else if (asFolder != null) asFolder.name = value as string; else leaf = value as string; return;
            case "_ModerationStatus": modStatus = (SPModerationStatusType)Convert.ToInt32(value); modSet = true; return;
            case "_ModerationComments": modComment = value as string; return;
            case "ContentType": var ct = list.cts.FirstOrDefault(c => SPBase.Eq(c.Name, value as string)); if (ct != null) values["ContentTypeId"] = ct.Id; return;
            case "ID": case "FileRef": case "FileDirRef": case "FSObjType": case "_UIVersionString": case "File_x0020_Size": case "FileSizeDisplay": case "UniqueId": case "ContentTypeId": return;
        }
        if (value == null) values.Remove(n); else values[n] = value;
    }
    /// <summary>A value by internal name; file-system, version and moderation values come from the model.</summary>
    internal object Get(string n)
    {
        switch (n)
        {
            case "ID": return ID;
            case "FileLeafRef": return Name;
            case "FileRef": return SPBase.Join(folder.ServerRelativeUrl, Name);
            case "FileDirRef": return folder.ServerRelativeUrl;
            case "FSObjType": return (int)FileSystemObjectType;
            case "_UIVersionString": return vers.LastOrDefault()?.Label ?? "1.0";
            case "File_x0020_Size": case "FileSizeDisplay": return file?.Length.ToString();
            case "UniqueId": return UniqueId;
            case "ContentType": return ContentType?.Name;
            case "ContentTypeId": return ContentTypeId;
            case "_ModerationStatus": return list.EnableModeration ? (object)(int)modStatus : null;
            case "_ModerationComments": return modComment;
            case "CheckoutUser": var u = file?.CheckedOutByUser; return u == null ? null : u.ID + ";#" + u.Name;
        }
        return values.TryGetValue(n, out object o) ? o : null;
    }

    public void Update() => Save(true, true);
    public void SystemUpdate(bool incrementListItemVersion) => Save(false, incrementListItemVersion);
    public void UpdateOverwriteVersion() => Save(true, false);
    /// <summary>Saves: adds a new item to the list, stamps Modified/Editor, puts edits up for
    /// approval, and makes a version where the list keeps them (minor ones in libraries with
    /// minor versions; none while the file is checked out).</summary>
    internal void Save(bool stamp, bool newVersion)
    {
        var user = list.web.CurrentUser;
        bool isNew = ID == 0;
        if (isNew)
        {
            if (FileSystemObjectType == SPFileSystemObjectType.Folder && asFolder == null)
            {
                string name = leaf ?? Title ?? "New Folder";
                if (folder.subs.Any(s => SPBase.Eq(s.Name, name))) throw new SPException("A file or folder with the name " + name + " already exists.");
                asFolder = folder.AddSub(new SPFolder(list.web, list, folder, name) { item = this });
                if (!values.ContainsKey("Title")) values["Title"] = name;
            }
            ID = list.nextId++;
            values["Created"] = DateTime.Now;
            if (user != null) values["Author"] = user.ID + ";#" + user.Name;
            list.all.Add(this);
        }
        if (stamp || isNew) { values["Modified"] = DateTime.Now; if (user != null) values["Editor"] = user.ID + ";#" + user.Name; }
        if (list.EnableModeration && !modSet && stamp && FileSystemObjectType != SPFileSystemObjectType.Folder)
            modStatus = file != null && list.EnableMinorVersions ? SPModerationStatusType.Draft : SPModerationStatusType.Pending;
        modSet = false;
        if (file != null && file.CheckOutType != SPFile.SPCheckOutType.None) return;
        AddVersion(isNew || newVersion && list.EnableVersioning, file != null && list.EnableMinorVersions, "");
    }
    internal void AddVersion(bool asNew, bool minor, string comment)
    {
        var last = vers.LastOrDefault();
        var d = new SPVersionData { Values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase), Content = file?.content, By = list.web.CurrentUser, Comment = comment };
        if (!asNew && last != null) { vers.Remove(last); d.Major = last.Major; d.Minor = last.Minor; }
        else if (minor) { d.Major = last?.Major ?? 0; d.Minor = (last?.Minor ?? 0) + 1; }
        else d.Major = (last?.Major ?? 0) + 1;
        vers.Add(d);
        if (list.MajorVersionLimit > 0) while (vers.Select(x => x.Major).Distinct().Count() > list.MajorVersionLimit) vers.RemoveAt(0);
    }

    public void Delete() => Detach();
    public Guid Recycle()
    {
        Detach();
        return new SPRecycleBinItem(list.web, Name, file != null ? SPRecycleBinItemType.File : asFolder != null ? SPRecycleBinItemType.Folder : SPRecycleBinItemType.ListItem, Attach).ID;
    }
    /// <summary>Takes the item, with its file or its folder's contents, out of the list.</summary>
    internal void Detach()
    {
        if (asFolder != null) foreach (var i in list.all.Where(i => i.folder == asFolder).ToList()) i.Detach();
        list.all.Remove(this); folder.files.Remove(file); folder.subs.Remove(asFolder);
    }
    void Attach()
    {
        list.all.Add(this);
        if (file != null) folder.files.Add(file);
        if (asFolder != null) folder.subs.Add(asFolder);
    }
    /// <summary>Copies the item: a file to destinationUrl (as SPFile.CopyTo); with an empty URL a
    /// file is copied beside itself as "name_copy", and an item into the list at destinationUrl
    /// (its own list when empty) with the same values.</summary>
    public void CopyTo(string destinationUrl)
    {
        if (file != null)
        {
            if (string.IsNullOrEmpty(destinationUrl))
            {
                string n = System.IO.Path.GetFileNameWithoutExtension(file.Name), ext = System.IO.Path.GetExtension(file.Name);
                destinationUrl = n + "_copy" + ext;
                for (int k = 2; folder.files.Any(f => SPBase.Eq(f.Name, destinationUrl)); k++) destinationUrl = n + "_copy" + k + ext;
                destinationUrl = SPBase.Join(folder.ServerRelativeUrl, destinationUrl);
            }
            file.CopyTo(destinationUrl, false); return;
        }
        var target = string.IsNullOrEmpty(destinationUrl) ? list : list.web.GetList(destinationUrl);
        var copy = target.AddItem();
        foreach (var kv in values.Where(kv => kv.Key != "ContentTypeId" && target.fields.Any(f => SPBase.Eq(f.InternalName, kv.Key)))) copy.values[kv.Key] = kv.Value;
        copy.Save(true, true);
    }
    internal override SPSecurableObject InheritFrom => (SPSecurableObject)folder.item ?? list;
}

public class SPListItemCollectionPosition
{
    public SPListItemCollectionPosition(string pagingInfo) { PagingInfo = pagingInfo; }
    public string PagingInfo { get; }
}

public class SPListItemCollection : SPBaseCollection<SPListItem>
{
    readonly SPList list;
    internal SPListItemCollection(SPList l, IEnumerable<SPListItem> src) : base(src.ToList()) { list = l; }
    public SPListItemCollectionPosition ListItemCollectionPosition { get; internal set; }
    public SPListItem Add() => list.AddItem();
    /// <summary>The items as a table: one column per list column (internal names).</summary>
    public DataTable GetDataTable()
    {
        if (items.Count == 0) return null;
        var t = new DataTable(list.Title);
        foreach (var f in list.fields) t.Columns.Add(f.InternalName, typeof(object));
        foreach (var i in items) t.Rows.Add(list.fields.Select(f => i.Get(f.InternalName) ?? DBNull.Value).ToArray());
        return t;
    }
}

public class SPListItemVersion
{
    readonly SPListItem item; internal readonly SPVersionData d;
    internal SPListItemVersion(SPListItem i, SPVersionData data) { item = i; d = data; }
    public string VersionLabel => d.Label;
    public int VersionId => d.Id;
    public bool IsCurrentVersion => item.vers.LastOrDefault() == d;
    public SPFileLevel Level => d.Minor == 0 ? SPFileLevel.Published : SPFileLevel.Draft;
    /// <summary>
    /// Set from DateTime.Now, so this is local time, whereas SharePoint gives a version's Created
    /// in UTC.
    /// </summary>
    public DateTime Created => d.Created;
    public SPUser CreatedBy => d.By;
    public SPFieldCollection Fields => item.Fields;
    public object this[string fieldName] => d.Values.TryGetValue(item.list.fields.FirstOrDefault(x => SPBase.Eq(x.Title, fieldName))?.InternalName ?? fieldName, out object o) ? o : null;
    public void Delete() { if (IsCurrentVersion) throw new SPException("The current version cannot be deleted."); item.vers.Remove(d); }
}
/// <summary>An item's versions, newest (the current one) first.</summary>
public class SPListItemVersionCollection : SPBaseCollection<SPListItemVersion>
{
    internal SPListItemVersionCollection(SPListItem i) : base(Enumerable.Reverse(i.vers).Select(d => new SPListItemVersion(i, d)).ToList()) { }
}
