// Stand-in for the SharePoint server object model (Microsoft.SharePoint): fields (columns) and
// content types. A field is its schema element: each property reads or writes an attribute,
// so SchemaXml is the model's own state and AddFieldAsXml parses its input into the model.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint;

public enum SPFieldType
{
    Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL, Computed, Threading,
    Guid, MultiChoice, GridChoice, Calculated, File, Attachments, User, Recurrence, CrossProjectLink, ModStat, Error,
    ContentTypeId, PageSeparator, ThreadIndex, WorkflowStatus, AllDayEvent, WorkflowEventType
}
public enum SPChoiceFormatType { Dropdown, RadioButtons }
public enum SPDateTimeFieldFormatType { DateOnly, DateTime }
public enum SPNumberFormatTypes { Automatic = -1, NoDecimal, OneDecimal, TwoDecimals, ThreeDecimals, FourDecimals, FiveDecimals }
public enum SPUrlFieldFormatType { Hyperlink, Image }
public enum SPFieldUserSelectionMode { PeopleOnly, PeopleAndGroups }
public enum SPRichTextMode { Compatible, FullHtml, HtmlAsXml, ThemeHtml }

public class SPField
{
    internal XElement schema;
    internal SPWeb web;
    internal SPList list;
    internal SPField(XElement schema) { this.schema = schema; }
    internal string A(string n) => (string)schema.Attribute(n);
    internal void S(string n, object v) => schema.SetAttributeValue(n, v is bool b ? (b ? "TRUE" : "FALSE") : v?.ToString());
    internal bool B(string n) => SPBase.Eq(A(n), "TRUE") || A(n) == "1";
    internal double D(string n, double def) => double.TryParse(A(n), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : def;

    public Guid Id => Guid.TryParse(A("ID"), out Guid g) ? g : Guid.Empty;
    public string InternalName => A("Name");
    public string StaticName { get => A("StaticName") ?? InternalName; set => S("StaticName", value); }
    public string Title { get => A("DisplayName") ?? InternalName; set => S("DisplayName", value); }
    public string TypeAsString => A("Type");
    public SPFieldType Type => TypeAsString == "UserMulti" ? SPFieldType.User : TypeAsString == "LookupMulti" ? SPFieldType.Lookup : Enum.TryParse(TypeAsString, out SPFieldType r) ? r : SPFieldType.Invalid;
    public string Group { get => A("Group") ?? ""; set => S("Group", value); }
    public string Description { get => A("Description") ?? ""; set => S("Description", value); }
    public bool Required { get => B("Required"); set => S("Required", value); }
    public bool Hidden { get => B("Hidden"); set => S("Hidden", value); }
    public bool ReadOnlyField { get => B("ReadOnly"); set => S("ReadOnly", value); }
    public bool Sealed { get => B("Sealed"); set => S("Sealed", value); }
    internal bool FromBaseType => B("FromBaseType");
    public string DefaultValue
    {
        get => (string)schema.Element("Default");
        set { schema.Element("Default")?.Remove(); if (value != null) schema.Add(new XElement("Default", value)); }
    }
    public string SchemaXml
    {
        get => schema.ToString(SaveOptions.DisableFormatting);
        set { var n = XElement.Parse(value); schema.ReplaceAttributes(n.Attributes()); schema.ReplaceNodes(n.Nodes()); }
    }
    public SPList ParentList => list;
    public void Update() => Update(false);
    /// <summary>Saves; with pushChangesToLists the site column's schema is copied to the list
    /// columns made from it (same ID) in the whole site collection.</summary>
    public void Update(bool pushChangesToLists)
    {
        // The setters have already written the schema element, so unlike SharePoint nothing is
        // saved. The method only acts when pushing a site column. It then copies every attribute
        // except SourceID, plus all child nodes, into each list column with the same ID across all
        // webs. This overwrites list-level changes such as a renamed title.
        if (!pushChangesToLists || list != null) return;
        foreach (var f in web.sm.AllWebs.SelectMany(w => w.lists).SelectMany(l => l.fields).Where(f => f.Id == Id))
        {
            foreach (var a in schema.Attributes().Where(a => a.Name != "SourceID")) f.schema.SetAttributeValue(a.Name, a.Value);
            f.schema.ReplaceNodes(schema.Nodes());
        }
    }
    public void Delete()
    {
        if (Sealed || FromBaseType) throw new SPException("The column \"" + Title + "\" cannot be deleted: it is sealed or built in.");
        if (list == null) { web.fields.Remove(this); return; }
        list.fields.Remove(this);
        foreach (var ct in list.cts) ct.links.RemoveAll(k => k.Id == Id);
    }
    /// <summary>A value from text, typed as the real object model returns it.</summary>
    internal object Parse(string s)
    {
        if (s == null) return null;
        switch (Type)
        {
            case SPFieldType.Counter: case SPFieldType.Integer: return int.TryParse(s, out int i) ? (object)i : s;
            case SPFieldType.Number: case SPFieldType.Currency: return s == "" ? null : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (object)d : s;
            case SPFieldType.DateTime: return s == "" ? null : DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t) ? (object)t : s;
            case SPFieldType.Boolean: return s == "1" || SPBase.Eq(s, "true");
            default: return s;
        }
    }
    internal static SPField Make(XElement e)
    {
        switch ((string)e.Attribute("Type"))
        {
            case "Text": return new SPFieldText(e);
            case "Note": return new SPFieldMultiLineText(e);
            case "Choice": return new SPFieldChoice(e);
            case "MultiChoice": return new SPFieldMultiChoice(e);
            case "Lookup": case "LookupMulti": return new SPFieldLookup(e);
            case "User": case "UserMulti": return new SPFieldUser(e);
            case "DateTime": return new SPFieldDateTime(e);
            case "Number": return new SPFieldNumber(e);
            case "URL": return new SPFieldUrl(e);
            default: return new SPField(e);
        }
    }
    internal SPField Copy() => Make(new XElement(schema));
    /// <summary>An internal name from a display name, encoded as the real one does (space = _x0020_).</summary>
    internal static string EncodeName(string display)
    {
        var sb = new StringBuilder();
        foreach (char c in display) sb.Append(char.IsLetterOrDigit(c) && c < 128 || c == '_' ? c.ToString() : "_x" + ((int)c).ToString("x4") + "_");
        return sb.Length > 32 ? sb.ToString(0, 32) : sb.ToString();
    }
}

public class SPFieldText : SPField
{
    internal SPFieldText(XElement e) : base(e) { }
    public int MaxLength { get => (int)D("MaxLength", 255); set => S("MaxLength", value); }
}
public class SPFieldMultiLineText : SPField
{
    internal SPFieldMultiLineText(XElement e) : base(e) { }
    public bool RichText { get => B("RichText"); set => S("RichText", value); }
    public SPRichTextMode RichTextMode { get => Enum.TryParse(A("RichTextMode"), out SPRichTextMode m) ? m : SPRichTextMode.Compatible; set => S("RichTextMode", value); }
    public bool UnlimitedLengthInDocumentLibrary { get => B("UnlimitedLengthInDocumentLibrary"); set => S("UnlimitedLengthInDocumentLibrary", value); }
}
public class SPFieldMultiChoice : SPField
{
    internal SPFieldMultiChoice(XElement e) : base(e) { }
    /// <summary>The CHOICES of the schema (a copy: set the schema to change them).</summary>
    public StringCollection Choices { get { var c = new StringCollection(); c.AddRange(schema.Element("CHOICES")?.Elements("CHOICE").Select(e => e.Value).ToArray() ?? new string[0]); return c; } }
    public bool FillInChoice { get => B("FillInChoice"); set => S("FillInChoice", value); }
}
public class SPFieldChoice : SPFieldMultiChoice
{
    internal SPFieldChoice(XElement e) : base(e) { }
    public SPChoiceFormatType EditFormat { get => A("Format") == "RadioButtons" ? SPChoiceFormatType.RadioButtons : SPChoiceFormatType.Dropdown; set => S("Format", value); }
}
public class SPFieldLookup : SPField
{
    internal SPFieldLookup(XElement e) : base(e) { }
    public string LookupList { get => A("List"); set => S("List", value); }
    public string LookupField { get => A("ShowField") ?? "Title"; set => S("ShowField", value); }
    public Guid LookupWebId { get => Guid.TryParse(A("WebId"), out Guid g) ? g : (list?.web ?? web)?.ID ?? Guid.Empty; set => S("WebId", value.ToString("B")); }
    public bool AllowMultipleValues { get => B("Mult") || TypeAsString.EndsWith("Multi"); set => S("Mult", value); }
}
public class SPFieldUser : SPFieldLookup
{
    internal SPFieldUser(XElement e) : base(e) { }
    public SPFieldUserSelectionMode SelectionMode { get => A("UserSelectionMode") == "PeopleAndGroups" ? SPFieldUserSelectionMode.PeopleAndGroups : SPFieldUserSelectionMode.PeopleOnly; set => S("UserSelectionMode", value); }
    public int SelectionGroup { get => (int)D("UserSelectionScope", 0); set => S("UserSelectionScope", value); }
}
public class SPFieldDateTime : SPField
{
    internal SPFieldDateTime(XElement e) : base(e) { }
    public SPDateTimeFieldFormatType DisplayFormat { get => A("Format") == "DateTime" ? SPDateTimeFieldFormatType.DateTime : SPDateTimeFieldFormatType.DateOnly; set => S("Format", value); }
}
public class SPFieldNumber : SPField
{
    internal SPFieldNumber(XElement e) : base(e) { }
    public SPNumberFormatTypes DisplayFormat { get => (SPNumberFormatTypes)(int)D("Decimals", -1); set => S("Decimals", (int)value); }
    public double MaximumValue { get => D("Max", double.MaxValue); set => S("Max", value.ToString(CultureInfo.InvariantCulture)); }
    public double MinimumValue { get => D("Min", double.MinValue); set => S("Min", value.ToString(CultureInfo.InvariantCulture)); }
    public bool ShowAsPercentage { get => B("Percentage"); set => S("Percentage", value); }
}
public class SPFieldUrl : SPField
{
    internal SPFieldUrl(XElement e) : base(e) { }
    public SPUrlFieldFormatType DisplayFormat { get => A("Format") == "Image" ? SPUrlFieldFormatType.Image : SPUrlFieldFormatType.Hyperlink; set => S("Format", value); }
}

public class SPFieldCollection : SPBaseCollection<SPField>
{
    internal SPWeb web; internal SPList list; readonly bool readOnly;
    internal SPFieldCollection(List<SPField> l, SPWeb w, SPList li, bool ro = false) : base(l) { web = w; list = li; readOnly = ro; }
    internal SPField Find(string name) => items.FirstOrDefault(f => f.InternalName == name) ?? items.FirstOrDefault(f => f.Title == name)
        ?? items.FirstOrDefault(f => Eq(f.InternalName, name) || Eq(f.StaticName, name) || Eq(f.Title, name));
    static ArgumentException Missing() => new ArgumentException("Value does not fall within the expected range.");
    /// <summary>
    /// Beyond the exact display name, this stub falls back to Find. Find also accepts internal and
    /// static names and case-insensitive matches, which SharePoint's display-name indexer does not.
    /// SharePoint offers that looser lookup through GetField instead.
    /// </summary>
    public SPField this[string displayName] => items.FirstOrDefault(f => f.Title == displayName) ?? Find(displayName) ?? throw Missing();
    public SPField this[Guid id] => items.FirstOrDefault(f => f.Id == id) ?? throw Missing();
    public SPField GetField(string strName) => Find(strName) ?? throw Missing();
    public SPField GetFieldByInternalName(string strName) => items.FirstOrDefault(f => Eq(f.InternalName, strName)) ?? throw Missing();
    public SPField TryGetFieldByStaticName(string staticName) => items.FirstOrDefault(f => Eq(f.StaticName, staticName));
    public bool ContainsField(string fieldName) => Find(fieldName) != null;
    public bool Contains(Guid id) => items.Any(f => f.Id == id);
    public string SchemaXml => "<Fields>" + string.Concat(items.Select(f => f.SchemaXml)) + "</Fields>";
    /// <summary>Adds a field from its schema: gives it an ID and a unique internal name (digits
    /// appended when taken), and returns the internal name.</summary>
    public string AddFieldAsXml(string strXml)
    {
        if (readOnly) throw new SPException("This collection is read-only.");
        var e = XElement.Parse(strXml);
        string display = (string)e.Attribute("DisplayName") ?? (string)e.Attribute("Name") ?? throw new SPException("The field has no name.");
        if (Guid.TryParse((string)e.Attribute("ID"), out Guid id) && items.Any(f => f.Id == id)) throw new SPException("A duplicate field name \"" + display + "\" was found.");
        if (id == Guid.Empty) e.SetAttributeValue("ID", Guid.NewGuid().ToString("B"));
        // A Name attribute is kept here as the internal name. SharePoint's one-argument
        // AddFieldAsXml instead derives the internal name from DisplayName. Code that relies on
        // Name can therefore get a different internal name on a real server than in this stub.
        string name = (string)e.Attribute("Name") ?? SPField.EncodeName(display);
        if (items.Any(f => Eq(f.InternalName, name))) { int n = 0; while (items.Any(f => Eq(f.InternalName, name + n))) n++; name += n; }
        e.SetAttributeValue("Name", name);
        if (e.Attribute("StaticName") == null) e.SetAttributeValue("StaticName", name);
        if (e.Attribute("DisplayName") == null) e.SetAttributeValue("DisplayName", display);
        e.SetAttributeValue("SourceID", "{" + (web ?? list.web).ID + "}");
        var field = SPField.Make(e);
        field.web = web ?? list.web; field.list = list;
        items.Add(field);
        return name;
    }
}

public class SPFieldTypeDefinition { public string TypeName { get; internal set; } }
public class SPFieldTypeDefinitionCollection : SPBaseCollection<SPFieldTypeDefinition>
{
    /// <summary>
    /// Holds only the SPFieldType names except Invalid. SharePoint's collection also lists types
    /// such as UserMulti and LookupMulti, and any custom field types installed on the farm. A
    /// lookup of those throws ArgumentException here.
    /// </summary>
    internal SPFieldTypeDefinitionCollection() : base(Enum.GetNames(typeof(SPFieldType)).Skip(1).Select(n => new SPFieldTypeDefinition { TypeName = n }).ToList()) { }
    public SPFieldTypeDefinition this[string typeName] => items.FirstOrDefault(t => Eq(t.TypeName, typeName)) ?? throw new ArgumentException(typeName);
}

public struct SPContentTypeId
{
    readonly string v;
    public SPContentTypeId(string id)
    {
        if (id == null || !System.Text.RegularExpressions.Regex.IsMatch(id, "^0x([0-9A-Fa-f]{2})*$")) throw new ArgumentException("Invalid content type id: " + id);
        v = "0x" + id.Substring(2).ToUpperInvariant();
    }
    public static readonly SPContentTypeId Empty = new SPContentTypeId("0x");
    public bool IsChildOf(SPContentTypeId id) => ToString().StartsWith(id.ToString(), StringComparison.OrdinalIgnoreCase);
    /// <summary>The parent's ID: without the last byte, or without "00"+GUID.</summary>
    public SPContentTypeId Parent
    {
        get
        {
            string s = ToString();
            if (s.Length <= 4) return Empty;
            return new SPContentTypeId(s.Substring(0, s.Length >= 38 && s.Substring(s.Length - 34, 2) == "00" ? s.Length - 34 : s.Length - 2));
        }
    }
    public override string ToString() => v ?? "0x";
    public override bool Equals(object obj) => obj is SPContentTypeId o && SPBase.Eq(o.ToString(), ToString());
    public override int GetHashCode() => ToString().GetHashCode();
    public static bool operator ==(SPContentTypeId a, SPContentTypeId b) => a.Equals(b);
    public static bool operator !=(SPContentTypeId a, SPContentTypeId b) => !a.Equals(b);
}

public class SPFieldLink
{
    public SPFieldLink(SPField field) { Id = field.Id; Name = field.InternalName; DisplayName = field.Title; Required = field.Required; Hidden = field.Hidden; }
    public Guid Id { get; }
    public string Name { get; }
    public string DisplayName { get; set; }
    public bool Required { get; set; }
    public bool Hidden { get; set; }
    internal SPFieldLink Clone() => (SPFieldLink)MemberwiseClone();
}
public class SPFieldLinkCollection : SPBaseCollection<SPFieldLink>
{
    internal SPFieldLinkCollection(List<SPFieldLink> l) : base(l) { }
    public SPFieldLink this[Guid id] => items.FirstOrDefault(k => k.Id == id);
    public void Add(SPFieldLink fieldLink)
    {
        if (items.Any(k => k.Id == fieldLink.Id)) throw new SPException("A duplicate field name \"" + fieldLink.Name + "\" was found.");
        items.Add(fieldLink);
    }
    public void Delete(Guid id) => items.RemoveAll(k => k.Id == id);
}

/// <summary>A content type's XML documents by namespace URI.</summary>
public class SPXmlDocumentCollection
{
    readonly Dictionary<string, string> docs = new Dictionary<string, string>();
    /// <summary>
    /// Nothing in this stub adds to docs, so the indexer returns null for every namespace.
    /// SharePoint's collection instead holds the XML documents stored in the content type's schema.
    /// Receivers registered here appear only in SchemaXml, which builds their events document
    /// itself.
    /// </summary>
    public string this[string namespaceUri] => docs.TryGetValue(namespaceUri, out string d) ? d : null;
    public void Delete(string namespaceUri) => docs.Remove(namespaceUri);
}

public class SPContentType
{
    internal SPWeb web; internal SPList list;
    internal List<SPFieldLink> links = new List<SPFieldLink>();
    internal SPContentType() { }
    /// <summary>A new content type inheriting parentContentType's columns (in no collection yet).</summary>
    public SPContentType(SPContentType parentContentType, SPContentTypeCollection parentCollection, string name)
    {
        Id = new SPContentTypeId(parentContentType.Id + "00" + Guid.NewGuid().ToString("N"));
        Name = name; web = parentCollection.web; list = parentCollection.list; Group = parentContentType.Group;
        links = parentContentType.links.Select(k => k.Clone()).ToList();
    }
    public SPContentTypeId Id { get; internal set; }
    public string Name { get; set; }
    public string Description { get; set; } = "";
    public string Group { get; set; } = "Custom Content Types";
    public bool Hidden { get; set; }
    public bool ReadOnly { get; set; }
    public bool Sealed { get; set; }
    public int Version { get; internal set; }
    public SPWeb ParentWeb => web ?? list.web;
    public SPList ParentList => list;
    /// <summary>The nearest content type up the ID chain (for a list type, the site type it came from).</summary>
    public SPContentType Parent
    {
        get
        {
            var all = (list != null ? list.cts.Concat(list.web.AvailableContentTypes) : web.AvailableContentTypes).ToList();
            for (var p = Id.Parent; p.ToString().Length > 2; p = p.Parent) { var c = all.FirstOrDefault(t => t.Id == p); if (c != null) return c; }
            return this;
        }
    }
    public SPFieldLinkCollection FieldLinks => new SPFieldLinkCollection(links);
    public SPFieldCollection Fields
    {
        get
        {
            var src = list != null ? list.fields : web.AvailableFields.items;
            return new SPFieldCollection(links.Select(k => src.FirstOrDefault(f => f.Id == k.Id)).Where(f => f != null).ToList(), web, list, true);
        }
    }
    public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();
    public SPWorkflowAssociationCollection WorkflowAssociations { get; } = new SPWorkflowAssociationCollection();
    public SPXmlDocumentCollection XmlDocuments { get; } = new SPXmlDocumentCollection();
    public string SchemaXml => new XElement("ContentType", new XAttribute("ID", Id), new XAttribute("Name", Name), new XAttribute("Group", Group ?? ""),
        new XAttribute("Description", Description ?? ""), new XAttribute("Version", Version), Hidden ? new XAttribute("Hidden", "TRUE") : null,
        ReadOnly ? new XAttribute("ReadOnly", "TRUE") : null, Sealed ? new XAttribute("Sealed", "TRUE") : null,
        new XElement("Folder", new XAttribute("TargetName", "_cts/" + Name)), new XElement("Fields", Fields.Select(f => new XElement(f.schema))),
        EventReceivers.Count == 0 ? null : new XElement("XmlDocuments", new XElement("XmlDocument", new XAttribute("NamespaceURI", "http://schemas.microsoft.com/sharepoint/events"),
            new XElement("Receivers", EventReceivers.Select(r => new XElement("Receiver", new XElement("Name", r.Name), new XElement("Type", r.Type),
                new XElement("SequenceNumber", r.SequenceNumber), new XElement("Assembly", r.Assembly), new XElement("Class", r.Class)))))))
        .ToString(SaveOptions.DisableFormatting);
    IEnumerable<SPContentType> Children => web.sm.AllWebs.SelectMany(w => w.cts.Concat(w.lists.SelectMany(l => l.cts))).Where(c => c != this && c.Id.IsChildOf(Id));
    /// <summary>Copies this type's workflow associations to the content types inheriting it.</summary>
    public void UpdateWorkflowAssociationsOnChildren()
    {
        if (list != null) return;
        foreach (var c in Children)
            foreach (var a in WorkflowAssociations.Where(a => !c.WorkflowAssociations.Any(o => o.Name == a.Name)))
                c.WorkflowAssociations.items.Add(new SPWorkflowAssociation { Name = a.Name, Description = a.Description, TaskListTitle = a.TaskListTitle, HistoryListTitle = a.HistoryListTitle });
    }
    public void Update() => Update(false);
    public void Update(bool updateChildren, bool throwOnSealedOrReadOnly)
    {
        if (throwOnSealedOrReadOnly && (Sealed || ReadOnly)) throw new SPException("The content type \"" + Name + "\" is read only.");
        Update(updateChildren);
    }
    /// <summary>Saves; with updateChildren the columns and event receivers are pushed to the
    /// inheriting content types in webs and lists (columns a list lacks are added to it).</summary>
    public void Update(bool updateChildren)
    {
        // Children get only the column links and receivers they lack, compared by field ID and by
        // Class plus Type. Links removed from or changed on this type are not pushed down, as
        // SharePoint's update of children would do. The Version count rises on every call,
        // including on list content types, which return right after.
        Version++;
        if (!updateChildren || list != null) return;
        foreach (var c in Children)
            foreach (var k in links.Where(k => !c.links.Any(o => o.Id == k.Id)))
            {
                c.links.Add(k.Clone());
                if (c.list != null && !c.list.fields.Any(f => f.Id == k.Id)) c.list.AddFieldCopy(web.AvailableFields[k.Id]);
            }
        foreach (var c in Children)
            c.EventReceivers.items.AddRange(EventReceivers.Where(r => !c.EventReceivers.Any(o => o.Class == r.Class && o.Type == r.Type)).Select(r => new SPEventReceiverDefinition
            { owner = c.EventReceivers.items, Name = r.Name, Assembly = r.Assembly, Class = r.Class, Type = r.Type, SequenceNumber = r.SequenceNumber, Data = r.Data }).ToList());
    }
    public void Delete()
    {
        if (ReadOnly || Sealed) throw new SPException("The content type \"" + Name + "\" is read only.");
        if (list != null) { list.cts.Remove(this); return; }
        if (Children.Any()) throw new SPException("The content type is in use.");
        web.cts.Remove(this);
    }
}

public class SPContentTypeCollection : SPBaseCollection<SPContentType>
{
    internal SPWeb web; internal SPList list; readonly bool readOnly;
    internal SPContentTypeCollection(List<SPContentType> l, SPWeb w, SPList li, bool ro = false) : base(l) { web = w; list = li; readOnly = ro; }
    public SPContentType this[SPContentTypeId id] => items.FirstOrDefault(c => c.Id == id);
    public SPContentType this[string name] => items.FirstOrDefault(c => c.Name == name) ?? items.FirstOrDefault(c => Eq(c.Name, name));
    /// <summary>Adds a content type: to a web as it is; to a list as a new list content type
    /// inheriting it, whose columns are added to the list.</summary>
    public SPContentType Add(SPContentType contentType)
    {
        if (readOnly) throw new SPException("This collection is read-only.");
        if (items.Any(c => Eq(c.Name, contentType.Name))) throw new SPException("A content type with the name \"" + contentType.Name + "\" already exists.");
        if (list == null)
        {
            if (items.Any(c => c.Id == contentType.Id)) throw new SPException("A duplicate content type was found.");
            contentType.web = web; contentType.list = null; items.Add(contentType);
            return contentType;
        }
        var lc = new SPContentType { Id = new SPContentTypeId(contentType.Id + "00" + Guid.NewGuid().ToString("N")), Name = contentType.Name, Description = contentType.Description,
            Group = contentType.Group, Hidden = contentType.Hidden, list = list, links = contentType.links.Select(k => k.Clone()).ToList() };
        var src = contentType.list?.fields ?? contentType.ParentWeb.AvailableFields.items;
        foreach (var f in lc.links.Select(k => src.FirstOrDefault(x => x.Id == k.Id)).Where(f => f != null && !list.fields.Any(x => x.Id == f.Id)).ToList()) list.AddFieldCopy(f);
        lc.EventReceivers.items.AddRange(contentType.EventReceivers.Select(r => new SPEventReceiverDefinition { owner = lc.EventReceivers.items, Name = r.Name, Assembly = r.Assembly, Class = r.Class, Type = r.Type, SequenceNumber = r.SequenceNumber, Data = r.Data }));
        items.Add(lc);
        return lc;
    }
    public void Delete(SPContentTypeId id) => this[id]?.Delete();
}
