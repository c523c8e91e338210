// Stand-in for the SharePoint server object model (Microsoft.SharePoint): SPQuery and
// SPSiteDataQuery, evaluated in memory (CAML Where/OrderBy/RowLimit, scopes, folders, paging),
// and SPWeb.ProcessBatchData.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.SharePoint;

public enum SPQueryThrottleOption { Default, Override, Strict }

public sealed class SPQuery
{
    public string Query { get; set; } = "";
    public string ViewFields { get; set; } = "";
    public string ViewAttributes { get; set; } = "";
    public uint RowLimit { get; set; }
    public SPFolder Folder { get; set; }
    public SPListItemCollectionPosition ListItemCollectionPosition { get; set; }
    /// <summary>
    /// Caml.Query and Caml.SiteData do not read this mode, so no list view threshold is enforced in
    /// this stub, unlike SharePoint, which throttles large queries.
    /// </summary>
    public SPQueryThrottleOption QueryThrottleMode { get; set; }
}
public sealed class SPSiteDataQuery
{
    public string Query { get; set; } = "";
    public string ViewFields { get; set; } = "";
    public string Lists { get; set; } = "";
    public string Webs { get; set; } = "";
    public uint RowLimit { get; set; }
    public SPQueryThrottleOption QueryThrottleMode { get; set; }
}

internal static class Caml
{
    static XElement Wrap(string s) => XElement.Parse("<Q>" + (s ?? "") + "</Q>");
    static string Attr(string attrs, string name) { var m = Regex.Match(attrs ?? "", name + @"\s*=\s*['""]([^'""]*)['""]", RegexOptions.IgnoreCase); return m.Success ? m.Groups[1].Value : null; }

    /// <summary>The list's items in scope (folder, Scope attribute) that meet the query, ordered and paged.</summary>
    internal static SPListItemCollection Query(SPList list, SPQuery q)
    {
        var folder = q.Folder != null && q.Folder.Exists ? q.Folder : list.root;
        string scope = Attr(q.ViewAttributes, "Scope") ?? "";
        IEnumerable<SPListItem> src;
        if (SPBase.Eq(scope, "Recursive") || SPBase.Eq(scope, "RecursiveAll"))
        {
            bool all = SPBase.Eq(scope, "RecursiveAll");
            src = list.all.Where(i => Under(i.folder, folder) && (all || i.FileSystemObjectType != SPFileSystemObjectType.Folder));
        }
        else src = list.all.Where(i => i.folder == folder && (!SPBase.Eq(scope, "FilesOnly") || i.FileSystemObjectType != SPFileSystemObjectType.Folder));
        var res = Filter(src, Wrap(q.Query), (i, n) => i.Get(ResolveName(list, n))).ToList();
        int start = 0;
        var pos = q.ListItemCollectionPosition?.PagingInfo;
        if (pos != null && int.TryParse(Regex.Match(pos, @"p_ID=(\d+)").Groups[1].Value, out int lastId))
            start = res.FindIndex(i => i.ID == lastId) + 1;
        var page = res.Skip(start).Take(q.RowLimit > 0 ? (int)q.RowLimit : int.MaxValue).ToList();
        var c = new SPListItemCollection(list, page);
        // The position carries only p_ID; SharePoint also puts the values of the sort columns into
        // PagingInfo. Here, the next page begins after the item with that ID in the result as
        // sorted again for each call.
        if (start + page.Count < res.Count && page.Count > 0) c.ListItemCollectionPosition = new SPListItemCollectionPosition("Paged=TRUE&p_ID=" + page.Last().ID);
        return c;
    }
    static bool Under(SPFolder f, SPFolder root) { for (; f != null; f = f.parent) if (f == root) return true; return false; }

    /// <summary>A FieldRef's Name or ID (also "{guid}" names) as the list's internal name.</summary>
    internal static string ResolveName(SPList list, string n)
    {
        if (n == null) return null;
        if (Guid.TryParse(n, out Guid g)) return list.fields.FirstOrDefault(f => f.Id == g)?.InternalName ?? n;
        return list.fields.FirstOrDefault(f => f.InternalName == n)?.InternalName ?? list.fields.FirstOrDefault(f => SPBase.Eq(f.InternalName, n) || SPBase.Eq(f.Title, n))?.InternalName ?? n;
    }

    static IEnumerable<SPListItem> Filter(IEnumerable<SPListItem> src, XElement q, Func<SPListItem, string, object> get)
    {
        var where = q.Element("Where")?.Elements().FirstOrDefault();
        var res = where == null ? src : src.Where(i => Eval(where, n => get(i, n)));
        var order = q.Element("OrderBy")?.Elements("FieldRef").ToList();
        IOrderedEnumerable<SPListItem> o = null;
        if (order?.Count > 0)
            foreach (var fr in order)
            {
                string n = Ref(fr); bool desc = SPBase.Eq((string)fr.Attribute("Ascending"), "FALSE");
                Func<SPListItem, object> key = i => Key(get(i, n));
                o = o == null ? (desc ? res.OrderByDescending(key, ValueComparer.Instance) : res.OrderBy(key, ValueComparer.Instance)) : (desc ? o.ThenByDescending(key, ValueComparer.Instance) : o.ThenBy(key, ValueComparer.Instance));
            }
        else o = res.OrderBy(i => i.ID);
        return o;
    }
    static string Ref(XElement fr) => (string)fr.Attribute("Name") ?? (string)fr.Attribute("ID");
    static object Key(object v) => v is string s && s.Contains(";#") ? s.Substring(s.IndexOf(";#") + 2) : v;
    sealed class ValueComparer : IComparer<object>
    {
        public static readonly ValueComparer Instance = new ValueComparer();
        public int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNum(a) && IsNum(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (a is DateTime x && b is DateTime y) return x.CompareTo(y);
            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
    static bool IsNum(object o) => o is int || o is double || o is long || o is float || o is decimal;

    /// <summary>Evaluates a CAML condition against a value getter.</summary>
    internal static bool Eval(XElement e, Func<string, object> get)
    {
        string op = e.Name.LocalName;
        switch (op)
        {
            case "And": return e.Elements().All(c => Eval(c, get));
            case "Or": return e.Elements().Any(c => Eval(c, get));
            case "IsNull": return Empty(get(Ref(e.Element("FieldRef"))));
            case "IsNotNull": return !Empty(get(Ref(e.Element("FieldRef"))));
            // In this stub DateRangesOverlap matches every item, unlike SharePoint, which compares
            // the item's date range with the given one.
            case "DateRangesOverlap": return true;
        }
        var fr = e.Element("FieldRef");
        if (fr == null) throw new SPException("One or more field types are not installed properly. Go to the list settings page to delete these fields.");
        bool lookupId = SPBase.Eq((string)fr.Attribute("LookupId"), "TRUE");
        object v = get(Ref(fr));
        var values = op == "In" ? e.Element("Values")?.Elements("Value").ToList() ?? new List<XElement>() : e.Elements("Value").Take(1).ToList();
        if (values.Count == 0) throw new SPException("Cannot complete this action. Please try again. (" + op + " without a Value)");
        return values.Any(val => Test(op == "In" ? "Eq" : op, v, val, lookupId));
    }
    static bool Empty(object v) => v == null || v is string s && s.Length == 0;

    static bool Test(string op, object v, XElement val, bool lookupId)
    {
        string type = (string)val.Attribute("Type") ?? "Text";
        string text = val.Value;
        if (val.Element("Today") != null) text = DateTime.Today.AddDays((int?)val.Element("Today").Attribute("OffsetDays") ?? (int?)val.Element("Today").Attribute("Offset") ?? 0).ToString("s");
        if (val.Element("Now") != null) text = DateTime.Now.ToString("s");
        // In this stub UserID becomes an empty value, unlike SharePoint, which substitutes the
        // current user's ID, so an Eq against UserID never matches here.
        if (val.Element("UserID") != null) text = "";
        if (Empty(v)) return op == "Neq" && text != "";
        // multi-valued lookups: any of the values
        if (v is string ms && Regex.Matches(ms, ";#").Count > 1 && op != "Contains" && op != "BeginsWith")
        {
            var parts = ms.Split(new[] { ";#" }, StringSplitOptions.None);
            var vals = Enumerable.Range(0, parts.Length / 2).Select(k => (object)parts[2 * k + (lookupId ? 0 : 1)]);
            bool any = vals.Any(x => Test(op == "Neq" ? "Eq" : op, x, val, lookupId));
            return op == "Neq" ? !any : any;
        }
        if (v is string ls && ls.Contains(";#")) v = lookupId ? ls.Substring(0, ls.IndexOf(";#")) : ls.Substring(ls.IndexOf(";#") + 2);
        int c;
        if (op == "Contains" || op == "BeginsWith")
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            return op == "Contains" ? s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 : s.StartsWith(text, StringComparison.OrdinalIgnoreCase);
        }
        if (v is bool b) c = b.CompareTo(text == "1" || SPBase.Eq(text, "TRUE") || SPBase.Eq(text, "yes"));
        else if (IsNum(v) || type == "Number" || type == "Integer" || type == "Counter" || type == "Currency" || lookupId)
        {
            if (!double.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out double dv) ||
                !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double dt)) c = string.Compare(Convert.ToString(v, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
            else c = dv.CompareTo(dt);
        }
        else if (v is DateTime d || type == "DateTime")
        {
            DateTime.TryParse(Convert.ToString(v is DateTime dd ? dd.ToString("s") : v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime left);
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime right)) return false;
            if (text.EndsWith("Z")) right = right.ToLocalTime();
            if (!SPBase.Eq((string)val.Attribute("IncludeTimeValue"), "TRUE")) { left = left.Date; right = right.Date; }
            c = left.CompareTo(right);
        }
        else if (v is Guid g) c = Guid.TryParse(text, out Guid gt) && gt == g ? 0 : 1;
        else c = string.Compare(Convert.ToString(v, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
        switch (op)
        {
            case "Eq": return c == 0;
            case "Neq": return c != 0;
            case "Lt": return c < 0;
            case "Gt": return c > 0;
            case "Leq": return c <= 0;
            case "Geq": return c >= 0;
            default: throw new SPException("Unknown CAML operator <" + op + ">.");
        }
    }

    /// <summary>SPWeb.GetSiteData: ListId, WebId, ID and one string column per view field.</summary>
    internal static DataTable SiteData(SPWeb web, SPSiteDataQuery q)
    {
        var websEl = string.IsNullOrWhiteSpace(q.Webs) ? null : XElement.Parse(q.Webs);
        string scope = (string)websEl?.Attribute("Scope") ?? "";
        var webs = SPBase.Eq(scope, "SiteCollection") ? web.sm.AllWebs : SPBase.Eq(scope, "Recursive") ? web.sm.AllWebs.Where(w => w.Chain.Contains(web)) : new[] { web };
        var listsEl = string.IsNullOrWhiteSpace(q.Lists) ? new XElement("Lists") : XElement.Parse(q.Lists);
        var ids = listsEl.Elements("List").Select(x => Guid.TryParse((string)x.Attribute("ID"), out Guid g) ? g : Guid.Empty).ToList();
        string tmpl = (string)listsEl.Attribute("ServerTemplate"), baseType = (string)listsEl.Attribute("BaseType");
        bool hidden = SPBase.Eq((string)listsEl.Attribute("Hidden"), "TRUE");
        var fields = string.IsNullOrWhiteSpace(q.ViewFields) ? new List<XElement>() : Wrap(q.ViewFields).Elements("FieldRef").ToList();
        var t = new DataTable();
        t.Columns.Add("ListId", typeof(string)); t.Columns.Add("WebId", typeof(string)); t.Columns.Add("ID", typeof(string));
        foreach (var f in fields) if (!t.Columns.Contains(Ref(f))) t.Columns.Add(Ref(f), typeof(string));
        var rows = new List<(SPListItem i, SPList l)>();
        foreach (var w in webs)
            foreach (var l in w.lists)
            {
                if (ids.Count > 0 ? !ids.Contains(l.ID) : tmpl != null ? tmpl != ((int)l.BaseTemplate).ToString() : baseType != null ? baseType != ((int)l.BaseType).ToString() : l.BaseType != SPBaseType.GenericList) continue;
                if (ids.Count == 0 && l.Hidden && !hidden) continue;
                if (fields.Any(f => !SPBase.Eq((string)f.Attribute("Nullable"), "TRUE") && !l.fields.Any(x => SPBase.Eq(x.InternalName, ResolveName(l, Ref(f)))) && ResolveName(l, Ref(f)) != "ID")) continue;
                rows.AddRange(Filter(l.all, Wrap(q.Query), (i, n) => i.Get(ResolveName(l, n))).Select(i => (i, l)));
            }
        var order = Wrap(q.Query).Element("OrderBy")?.Elements("FieldRef").FirstOrDefault();
        if (order != null)
        {
            Func<(SPListItem i, SPList l), object> key = r => Key(r.i.Get(ResolveName(r.l, Ref(order))));
            rows = (SPBase.Eq((string)order.Attribute("Ascending"), "FALSE") ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance)).ToList();
        }
        foreach (var (i, l) in rows.Take(q.RowLimit > 0 ? (int)q.RowLimit : int.MaxValue))
        {
            var r = t.NewRow();
            r["ListId"] = l.ID.ToString("B").ToUpperInvariant(); r["WebId"] = l.web.ID.ToString("B").ToUpperInvariant(); r["ID"] = i.ID.ToString();
            foreach (var f in fields)
            {
                var val = i.Get(ResolveName(l, Ref(f)));
                r[Ref(f)] = val is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : val is bool b ? (b ? "1" : "0") : Convert.ToString(val, CultureInfo.InvariantCulture) ?? "";
            }
            t.Rows.Add(r);
        }
        return t;
    }

    /// <summary>SPWeb.ProcessBatchData: runs each Method (SetList, SetVar Cmd=Save|New|Delete,
    /// ID, owsfileref and urn:schemas-microsoft-com:office:office#Field values) and reports one Result per Method.</summary>
    internal static string ProcessBatch(SPWeb web, string batch)
    {
        var b = XElement.Parse(batch);
        bool stop = SPBase.Eq((string)b.Attribute("OnError"), "Return");
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Results>");
        foreach (var m in b.Elements("Method"))
        {
            string mid = (string)m.Attribute("ID") ?? "";
            var vars = m.Elements("SetVar").ToDictionary(s => (string)s.Attribute("Name") ?? "", s => s.Value, StringComparer.OrdinalIgnoreCase);
            string cmd = vars.TryGetValue("Cmd", out string c) ? c : (string)m.Attribute("Cmd");
            string id = vars.TryGetValue("ID", out string i) ? i : (string)m.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == "ID");
            try
            {
                string listRef = (string)m.Element("SetList") ?? m.Nodes().OfType<XText>().Select(x => x.Value.Trim()).FirstOrDefault(x => x != "");
                if (string.IsNullOrEmpty(listRef)) throw new SPException("The list is missing (SetList).");
                var list = Guid.TryParse(listRef, out Guid lg) ? web.lists.FirstOrDefault(l => l.ID == lg) : web.lists.FirstOrDefault(l => SPBase.Eq(l.Title, listRef));
                if (list == null) throw new SPException("List does not exist.", unchecked((int)0x81020026));
                if (cmd == null) cmd = id == null || SPBase.Eq(id, "New") ? "New" : "Save";
                SPListItem item;
                if (SPBase.Eq(cmd, "Delete"))
                {
                    item = list.FindItem(int.TryParse(id, out int d) ? d : -1) ?? throw new SPException("Item does not exist. It may have been deleted by another user.", unchecked((int)0x81020016));
                    // A library's item is deleted through its file: owsfileref names the file's URL.
                    if (list.BaseType == SPBaseType.DocumentLibrary && !SPBase.Eq((vars.TryGetValue("owsfileref", out string fr) ? fr : "").TrimStart('/'), ((string)item["FileRef"]).TrimStart('/')))
                        throw new SPException("The file name you specified could not be used. It may be the name of an existing file or directory, or you may not have permission to access the file.");
                    item.Delete();
                }
                else if (SPBase.Eq(cmd, "Save") || SPBase.Eq(cmd, "New"))
                {
                    bool isNew = SPBase.Eq(cmd, "New") || id == null || SPBase.Eq(id, "New");
                    item = isNew ? list.AddItem() : list.FindItem(int.TryParse(id, out int u) ? u : -1) ?? throw new SPException("Item does not exist. It may have been deleted by another user.", unchecked((int)0x81020016));
                    var values = vars.Where(kv => kv.Key.StartsWith("urn:schemas-microsoft-com:office:office#")).Select(kv => (kv.Key.Substring(kv.Key.IndexOf('#') + 1), kv.Value))
                        .Concat(m.Elements("Field").Select(f => (Regex.Replace((string)f.Attribute("Name") ?? "", "^ows_", ""), f.Value)));
                    foreach (var (n, val) in values)
                    {
                        if (n == "ID") continue;
                        var f = list.fields.FirstOrDefault(x => SPBase.Eq(x.InternalName, n)) ?? throw new SPException("Column '" + n + "' does not exist.");
                        item[f.Id] = f.Parse(System.Web.HttpUtility.HtmlDecode(val));
                    }
                    item.Update();
                }
                else throw new SPException("The command \"" + cmd + "\" is not supported.");
                sb.AppendFormat("<Result ID=\"{0}\" Code=\"0\"><ID>{1}</ID></Result>", mid + "," + cmd, item.ID);
            }
            catch (Exception ex)
            {
                sb.AppendFormat("<Result ID=\"{0}\" Code=\"{1}\"><ErrorText>{2}</ErrorText></Result>", mid + "," + cmd, ex.HResult, System.Security.SecurityElement.Escape(ex.Message));
                if (stop) break;
            }
        }
        return sb.Append("</Results>").ToString();
    }
}
