// Stand-in for the SharePoint server object model (Microsoft.SharePoint): the built-in columns
// and content types every site collection has, and the set-up of a new list from its template.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint;

public static class SPBuiltInFieldId
{
    /// <summary>
    /// Only these two ids are defined in this stub, whereas SharePoint's SPBuiltInFieldId has a
    /// field for each built-in column.
    /// </summary>
    public static readonly Guid File_x0020_Size = new Guid("8fca95c0-9b7d-456f-8dae-b41ee2728b85");
    public static readonly Guid FileSizeDisplay = new Guid("78a07ba4-bda8-4357-9e0f-580d64487583");
}

internal static class Builtins
{
    // name, id, type, display name, hidden, document libraries only
    static readonly (string n, string id, string t, string d, bool h, bool lib)[] fields = {
        ("ID", "1d22ea11-1e32-424e-89ab-9fedbadb6ce1", "Counter", "ID", false, false),
        ("Title", "fa564e0f-0c70-4ab9-b863-0177e6ddd247", "Text", "Title", false, false),
        ("ContentType", "c042a256-787d-4a6f-8a8a-cf6ab767f12d", "Computed", "Content Type", false, false),
        ("ContentTypeId", "03e45e84-1992-4d42-9116-26f756012634", "ContentTypeId", "Content Type ID", true, false),
        ("Created", "8c06beca-0777-48f7-91c7-6da68bc07b69", "DateTime", "Created", false, false),
        ("Modified", "28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f", "DateTime", "Modified", false, false),
        ("Author", "1df5e554-ec7e-46a6-901d-d85a3881cb18", "User", "Created By", false, false),
        ("Editor", "d31655d1-1d5b-4511-95a1-7a09e9b75bf2", "User", "Modified By", false, false),
        ("_UIVersionString", "dce8262a-3ae9-45aa-aab4-83bd75fb738a", "Text", "Version", false, false),
        ("_ModerationStatus", "fdc3b2ed-5bf2-4835-a4bc-b885f3396a61", "ModStat", "Approval Status", true, false),
        ("_ModerationComments", "34ad21eb-75bd-4544-8c73-0e08330291fe", "Note", "Approver Comments", true, false),
        ("FileLeafRef", "8553196d-ec8d-4564-9861-3dbe931050c8", "File", "Name", false, false),
        ("FileRef", "94f89715-e097-4e8b-ba79-ea02aa8b7adb", "Lookup", "URL Path", true, false),
        ("FileDirRef", "56605df6-8fa1-47e4-a04c-5b384d59609f", "Lookup", "Path", true, false),
        ("FSObjType", "30bb605f-5bae-48fe-b4e3-1f81d9772af9", "Lookup", "Item Type", true, false),
        ("UniqueId", "4b7403de-8d94-43e8-9f0f-137a3e298126", "Lookup", "Unique Id", true, false),
        ("CheckoutUser", "3881510a-4e4a-4ee8-b102-8ee8e2d0dd4b", "User", "Checked Out To", false, true),
        ("File_x0020_Size", "8fca95c0-9b7d-456f-8dae-b41ee2728b85", "Lookup", "File Size", true, true),
        ("FileSizeDisplay", "78a07ba4-bda8-4357-9e0f-580d64487583", "Computed", "File Size", false, true) };

    static XElement Schema((string n, string id, string t, string d, bool h, bool lib) f) =>
        new XElement("Field", new XAttribute("ID", "{" + f.id + "}"), new XAttribute("Name", f.n), new XAttribute("StaticName", f.n), new XAttribute("DisplayName", f.d),
            new XAttribute("Type", f.t), new XAttribute("Group", "_Hidden"), new XAttribute("FromBaseType", "TRUE"), new XAttribute("SourceID", "http://schemas.microsoft.com/sharepoint/v3"),
            f.h ? new XAttribute("Hidden", "TRUE") : null, f.n == "Title" ? new XAttribute("Required", "TRUE") : null,
            f.t == "Lookup" || f.t == "Counter" || f.t == "Computed" || f.n == "Created" || f.n == "Modified" || f.n == "Author" || f.n == "Editor" || f.n == "_UIVersionString" ? new XAttribute("ReadOnly", "TRUE") : null);

    /// <summary>Gives a site collection's root web the built-in site columns, content types and master page gallery.</summary>
    internal static void AddTo(SPWeb root)
    {
        // Only the 19 columns in the table are added, whereas a SharePoint root web has many more
        // built-in site columns.
        foreach (var f in fields.Where(f => !root.fields.Any(x => x.InternalName == f.n)))
        {
            var sf = SPField.Make(Schema(f)); sf.web = root; root.fields.Add(sf);
        }
        void Ct(string id, string name, string group, params string[] links)
        {
            if (root.cts.Any(c => c.Id.ToString() == id)) return;
            var ct = new SPContentType { Id = new SPContentTypeId(id), Name = name, Group = group, web = root, Description = "Create a new " + name.ToLowerInvariant() + "." };
            foreach (var l in links) ct.links.Add(new SPFieldLink(root.fields.First(x => x.InternalName == l)));
            root.cts.Add(ct);
        }
        // Only Item, Document and Folder are created here, whereas a SharePoint root web gets many
        // more built-in content types.
        Ct("0x01", "Item", "List Content Types", "ContentType", "Title");
        Ct("0x0101", "Document", "Document Content Types", "ContentType", "FileLeafRef", "Title");
        Ct("0x0120", "Folder", "Folder Content Types", "ContentType", "FileLeafRef");
        if (!root.lists.Any(l => l.BaseTemplate == SPListTemplateType.MasterPageCatalog))
            root.Lists.Create("Master Page Gallery", "", "_catalogs/masterpage", SPListTemplateType.MasterPageCatalog).Hidden = true;
    }

    /// <summary>A new list's built-in columns, content types (Item or Document, and Folder),
    /// default view and forms, as its template gives them.</summary>
    internal static void SetUpList(SPList l)
    {
        bool lib = l.BaseType == SPBaseType.DocumentLibrary;
        foreach (var f in fields.Where(f => lib || !f.lib)) l.AddFieldCopy(SPField.Make(Schema(f)));
        var root = l.web.sm.Root;
        foreach (var id in new[] { lib ? "0x0101" : "0x01", "0x0120" })
            l.ContentTypes.Add(root.cts.First(c => c.Id.ToString() == id));
        string prefix = lib ? "Forms/" : "";
        if (lib) l.root.AddSub(new SPFolder(l.web, l, l.root, "Forms"));
        l.Views.Add("All Items", null, "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>", 30, true, true);
        foreach (var n in lib ? new[] { "FileLeafRef", "Modified", "Editor" } : new[] { "Title", "Modified", "Editor" }) l.views[0].fields.Add(n);
        foreach (var (t, f) in new[] { (PAGETYPE.PAGE_DISPLAYFORM, "DispForm.aspx"), (PAGETYPE.PAGE_EDITFORM, "EditForm.aspx"), (PAGETYPE.PAGE_NEWFORM, lib ? "Upload.aspx" : "NewForm.aspx") })
            l.forms.Add(new SPForm { Type = t, Url = SPBase.Join(l.root.Url, prefix + f) });
    }
}
