// Stand-in for the SharePoint server object model (Microsoft.SharePoint): folders and files with
// check-in/out, approval, versions, copy/move and reverting customized pages, on the in-memory model.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint;

public enum SPCustomizedPageStatus { None, Uncustomized, Customized }
public enum SPCheckinType { MinorCheckIn, MajorCheckIn, OverwriteCheckIn }
[Flags] public enum SPMoveOperations { None = 0, Overwrite = 1 }

public class SPFolder
{
    internal SPWeb web; internal SPList list; internal SPFolder parent; internal string name;
    internal List<SPFolder> subs = new List<SPFolder>();
    internal List<SPFile> files = new List<SPFile>();
    internal SPListItem item;
    internal bool missing;
    internal SPFolder(SPWeb w, SPList l, SPFolder p, string n) { web = w; list = l; parent = p; name = n; }
    internal SPFolder AddSub(SPFolder f) { subs.Add(f); return f; }
    public string Name => name;
    /// <summary>Web-relative URL ("Shared Documents/Folder1").</summary>
    public string Url => parent == null ? name : SPBase.Join(parent.Url, name);
    public string ServerRelativeUrl => SPBase.Join(web.ServerRelativeUrl, Url);
    public Guid UniqueId { get; } = Guid.NewGuid();
    public bool Exists => !missing;
    public SPListItem Item => item;
    public SPWeb ParentWeb => web;
    public Guid ParentListId => list?.ID ?? Guid.Empty;
    public SPFolderCollection SubFolders => new SPFolderCollection(this);
    public SPFileCollection Files => new SPFileCollection(this);
    public void Delete()
    {
        if (item != null) item.Delete();
        else if (list?.root == this) list.Delete();
        else parent?.subs.Remove(this);
    }
}

public class SPFolderCollection : SPBaseCollection<SPFolder>
{
    readonly SPFolder owner;
    internal SPFolderCollection(SPFolder f) : base(f.subs) { owner = f; }
    public SPFolder this[string urlOfFolder] => items.FirstOrDefault(f => Eq(f.Name, urlOfFolder) || Eq(f.Url, urlOfFolder)) ?? throw new ArgumentException("Value does not fall within the expected range.");
    /// <summary>Creates a folder (in a list, with its folder item).</summary>
    public SPFolder Add(string strUrl)
    {
        var (target, leaf) = strUrl.Contains("/") ? owner.web.Target(strUrl) : (owner, strUrl);
        if (target.subs.Any(s => Eq(s.Name, leaf))) throw new SPException("A file or folder with the name " + leaf + " already exists.");
        if (target.list == null) return target.AddSub(new SPFolder(owner.web, null, target, leaf));
        var i = new SPListItem(target.list, target, SPFileSystemObjectType.Folder, leaf);
        i.Save(true, true);
        return i.asFolder;
    }
}

public class SPFile
{
    public enum SPCheckOutType { Online, Offline, None }
    internal SPFolder folder; internal string name; internal byte[] content; internal byte[] ghost;
    internal SPListItem item; internal bool missing;
    internal SPFile(SPFolder f, string n, byte[] c) { folder = f; name = n; content = c ?? new byte[0]; }
    public string Name => name;
    public string Url => SPBase.Join(folder.Url, name);
    public string ServerRelativeUrl => SPBase.Join(folder.ServerRelativeUrl, name);
    public Guid UniqueId { get; } = Guid.NewGuid();
    public bool Exists => !missing;
    public SPListItem Item => item;
    public long Length => content.Length;
    public SPCustomizedPageStatus CustomizedPageStatus { get; internal set; }
    public SPCheckOutType CheckOutType { get; internal set; } = SPCheckOutType.None;
    public SPUser CheckedOutByUser { get; internal set; }
    SPVersionData Cur => item?.vers.LastOrDefault();
    public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();

    public byte[] OpenBinary() => (byte[])content.Clone();
    /// <summary>Back to the page's site definition: its template content, Uncustomized.</summary>
    public void RevertContentStream()
    {
        if (ghost == null) throw new SPException("The file " + Url + " has no site definition to revert to.");
        content = (byte[])ghost.Clone(); CustomizedPageStatus = SPCustomizedPageStatus.Uncustomized;
        item?.Save(true, false);
    }
    public void CheckOut()
    {
        if (CheckOutType != SPCheckOutType.None) throw new SPException("The file \"" + Url + "\" is checked out for editing by " + CheckedOutByUser?.Name + ".");
        CheckOutType = SPCheckOutType.Online; CheckedOutByUser = folder.web.CurrentUser;
    }
    /// <summary>Checks in: a new minor or major version (minor only where the list keeps minor
    /// versions), or the current one overwritten; the result goes up for approval.</summary>
    public void CheckIn(string comment, SPCheckinType checkinType)
    {
        // This stub lets any user check in, because it never compares CheckedOutByUser with the
        // current user. SharePoint allows a check-in only by the user holding the checkout or by
        // one with the right to override it.
        if (CheckOutType == SPCheckOutType.None) throw new SPException("The file " + Url + " is not checked out.");
        CheckOutType = SPCheckOutType.None; CheckedOutByUser = null;
        if (item == null) return;
        bool minor = checkinType == SPCheckinType.MinorCheckIn && item.list.EnableMinorVersions || checkinType == SPCheckinType.OverwriteCheckIn && Cur?.Minor > 0;
        item.AddVersion(checkinType != SPCheckinType.OverwriteCheckIn && item.list.EnableVersioning, minor, comment ?? "");
        if (item.list.EnableModeration) item.modStatus = minor ? SPModerationStatusType.Draft : SPModerationStatusType.Pending;
    }
    /// <summary>Approves the item; a draft (minor) version becomes the next major one.</summary>
    public void Approve(string comment)
    {
        if (item == null || !item.list.EnableModeration) throw new SPException("Content approval is not enabled for the list.");
        item.modStatus = SPModerationStatusType.Approved; item.modComment = comment ?? "";
        if (Cur?.Minor > 0) item.AddVersion(true, false, comment ?? "");
    }
    /// <summary>Moves the file: inside its list the item keeps its ID and versions; into another
    /// list or web it is copied there (content and matching values) and removed here.</summary>
    public void MoveTo(string newUrl, SPMoveOperations flags)
    {
        var (target, leaf) = folder.web.Target(newUrl);
        Clear(target, leaf, (flags & SPMoveOperations.Overwrite) != 0);
        // A list item's own file: the item moves to the folder, inside its list only.
        if (item != null && item.file != this) { if (target.list != item.list) throw new SPException("A list item can only be moved to a folder of its list."); item.folder = target; item.Save(true, false); return; }
        if (target.list != folder.list) { CopyTo(newUrl, true); Delete(); return; }
        folder.files.Remove(this); folder = target; name = leaf; target.files.Add(this);
        if (item != null) { item.folder = target; item.Save(true, false); }
    }
    public void MoveTo(string newUrl) => MoveTo(newUrl, SPMoveOperations.None);
    public void CopyTo(string strNewUrl, bool bOverWrite)
    {
        var (target, leaf) = folder.web.Target(strNewUrl);
        Clear(target, leaf, bOverWrite);
        var copy = target.Files.Add(leaf, content, true);
        copy.CustomizedPageStatus = CustomizedPageStatus; copy.ghost = ghost;
        if (item == null || copy.item == null) return;
        foreach (var kv in item.values.Where(kv => kv.Key != "ContentTypeId" && copy.item.list.fields.Any(f => SPBase.Eq(f.InternalName, kv.Key)))) copy.item.values[kv.Key] = kv.Value;
        copy.item.Save(false, false);
    }
    static void Clear(SPFolder target, string leaf, bool overwrite)
    {
        var old = target.files.FirstOrDefault(f => SPBase.Eq(f.name, leaf));
        if (old == null) return;
        if (!overwrite) throw new SPException("A file with the name " + SPBase.Join(target.Url, leaf) + " already exists.");
        old.Delete();
    }
    internal void Rename(string n)
    {
        if (string.IsNullOrEmpty(n) || n == name) return;
        if (folder.files.Any(f => f != this && SPBase.Eq(f.name, n))) throw new SPException("A file with the name " + n + " already exists.");
        name = n;
    }
    public void Delete() { if (item != null) item.Delete(); else folder.files.Remove(this); }
}

public class SPFileCollection : SPBaseCollection<SPFile>
{
    readonly SPFolder owner;
    internal SPFileCollection(SPFolder f) : base(f.files) { owner = f; }
    public SPFile this[string urlOfFile] => items.FirstOrDefault(f => Eq(f.Name, urlOfFile) || Eq(f.Url, urlOfFile)) ?? throw new ArgumentException("Value does not fall within the expected range.");
    /// <summary>Uploads a file; in a library it gets its list item and first version.</summary>
    public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
    {
        var (target, leaf) = urlOfFile.Contains("/") ? owner.web.Target(urlOfFile) : (owner, urlOfFile);
        var old = target.files.FirstOrDefault(f => Eq(f.name, leaf));
        if (old != null)
        {
            if (!overwrite) throw new SPException("A file with the name " + SPBase.Join(target.Url, leaf) + " already exists.");
            old.content = (byte[])file.Clone(); old.item?.Save(true, true); return old;
        }
        var nf = new SPFile(target, leaf, (byte[])file.Clone());
        target.files.Add(nf);
        if (target.list?.BaseType == SPBaseType.DocumentLibrary) (nf.item = new SPListItem(target.list, target, SPFileSystemObjectType.File, null) { file = nf }).Save(true, true);
        return nf;
    }
}

