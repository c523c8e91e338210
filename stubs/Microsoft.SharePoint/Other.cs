// Stand-in for the SharePoint server object model: sandboxed solutions, the Utilities and
// Taxonomy (managed metadata) namespaces, and the namespaces the sources only import.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public enum SPUserSolutionStatus { Activated, Deactivated }
    /// <summary>A sandboxed solution of a site collection (recorded only).</summary>
    public class SPUserSolution
    {
        public string Name { get; internal set; }
        /// <summary>
        /// A new random id is made for each object here; in SharePoint the id comes from the
        /// solution package.
        /// </summary>
        public Guid SolutionId { get; } = Guid.NewGuid();
        public bool HasAssemblies { get; internal set; }
        public SPUserSolutionStatus Status { get; internal set; }
    }
    public class SPUserSolutionCollection : SPBaseCollection<SPUserSolution>
    {
        internal SPUserSolutionCollection(List<SPUserSolution> l) : base(l) { }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags] public enum SPPrincipalType { None = 0, User = 1, DistributionList = 2, SecurityGroup = 4, SharePointGroup = 8, All = 15 }
    [Flags] public enum SPPrincipalSource { None = 0, UserInfoList = 1, Windows = 2, MembershipProvider = 4, RoleProvider = 8, All = 15 }
    public class SPPrincipalInfo
    {
        public int PrincipalId { get; internal set; }
        public string LoginName { get; internal set; }
        public string DisplayName { get; internal set; }
        public SPPrincipalType PrincipalType { get; internal set; }
    }

    public static class SPUtility
    {
        public static string CreateISO8601DateTimeFromSystemDateTime(DateTime dtValue) => dtValue.ToString("yyyy-MM-ddTHH:mm:ssZ");
        /// <summary>Resolves a login, name or e-mail among the given users (else the site's users)
        /// and the site's groups; the stand-in has no directory to ask.</summary>
        public static SPPrincipalInfo ResolvePrincipal(SPWeb web, string input, SPPrincipalType scopes, SPPrincipalSource sources, SPUserCollection usersContainer, bool inputIsEmailOnly)
        {
            if (string.IsNullOrEmpty(input)) return null;
            var u = (scopes & SPPrincipalType.User) == 0 ? null : ((IEnumerable<SPUser>)usersContainer ?? web.SiteUsers).FirstOrDefault(x => SPBase.Eq(x.Email, input)
                || !inputIsEmailOnly && (SPBase.Eq(x.LoginName, input) || SPBase.Eq(x.Name, input) || x.LoginName.EndsWith("\\" + input, StringComparison.OrdinalIgnoreCase)));
            if (u != null) return new SPPrincipalInfo { PrincipalId = u.ID, LoginName = u.LoginName, DisplayName = u.Name, PrincipalType = SPPrincipalType.User };
            var g = (scopes & SPPrincipalType.SharePointGroup) == 0 || inputIsEmailOnly ? null : web.SiteGroups.FirstOrDefault(x => SPBase.Eq(x.Name, input));
            return g == null ? null : new SPPrincipalInfo { PrincipalId = g.ID, LoginName = g.Name, DisplayName = g.Name, PrincipalType = SPPrincipalType.SharePointGroup };
        }
        /// <summary>Local equivalent of the SharePoint root folder: a folder under the temp
        /// directory, created on demand.</summary>
        public static string GetGenericSetupPath(string strSubdir)
        {
            string p = Path.Combine(Path.GetTempPath(), "SharePointRoot", (strSubdir ?? "").Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
            Directory.CreateDirectory(p);
            return p;
        }
    }
    public static class SPHttpUtility
    {
        public static string HtmlEncode(string html) => System.Web.HttpUtility.HtmlEncode(html);
    }
}

namespace Microsoft.SharePoint.Taxonomy
{
    public abstract class TaxonomyItem
    {
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public string Name { get; set; }
        public DateTime LastModifiedDate { get; internal set; } = DateTime.Now;
        public TermStore TermStore { get; internal set; }
    }
    public class TaxonomyItemCollection<T> : SPBaseCollection<T> where T : TaxonomyItem
    {
        internal TaxonomyItemCollection(List<T> l) : base(l) { }
        public T this[string name] => items.FirstOrDefault(t => Eq(t.Name, name)) ?? throw new ArgumentOutOfRangeException(nameof(name), name);
    }
    public class TermStoreCollection : TaxonomyItemCollection<TermStore> { internal TermStoreCollection(List<TermStore> l) : base(l) { } }
    public class TermSetCollection : TaxonomyItemCollection<TermSet> { internal TermSetCollection(List<TermSet> l) : base(l) { } }
    public class TermCollection : TaxonomyItemCollection<Term> { internal TermCollection(List<Term> l) : base(l) { } }

    /// <summary>The term stores of the in-memory farm (its managed metadata service).</summary>
    public class TaxonomySession
    {
        /// <summary>
        /// The site argument is ignored, and every session reads the term stores of SPFarm.Local; a
        /// real TaxonomySession is tied to the given site and the managed metadata service
        /// connections of its web application.
        /// </summary>
        public TaxonomySession(SPSite site) { }
        public TermStoreCollection TermStores => new TermStoreCollection(FarmXml.TermStores(SPFarm.Local));
        public TermStore DefaultSiteCollectionTermStore => FarmXml.TermStores(SPFarm.Local).FirstOrDefault();
    }
    public class TermStore : TaxonomyItem
    {
        internal List<Group> groups = new List<Group>();
        internal Group CreateGroup(string name) { var g = new Group { Name = name, TermStore = this }; groups.Add(g); return g; }
        /// <summary>The site collection's own group, created when missing.</summary>
        public Group GetSiteCollectionGroup(SPSite currentSite) =>
            groups.FirstOrDefault(x => x.siteId == currentSite.ID) ?? CreateSiteGroup(currentSite);
        Group CreateSiteGroup(SPSite s) { var g = CreateGroup("Site Collection - " + new Uri(s.Url).Host + new Uri(s.Url).AbsolutePath.Replace('/', '-').TrimEnd('-')); g.siteId = s.ID; return g; }
        /// <summary>Edits apply to the model at once; CommitAll records the time.</summary>
        public void CommitAll() => LastModifiedDate = DateTime.Now;
    }
    public class Group : TaxonomyItem
    {
        internal List<TermSet> sets = new List<TermSet>();
        internal Guid siteId;
        public TermSetCollection TermSets => new TermSetCollection(sets);
        internal TermSet CreateTermSet(string name) { var s = new TermSet { Name = name, TermStore = TermStore }; sets.Add(s); return s; }
    }
    public class TermSet : TaxonomyItem
    {
        internal List<Term> terms = new List<Term>();
        public TermCollection Terms => new TermCollection(terms);
        internal Term CreateTerm(string name) { var t = new Term { Name = name, TermStore = TermStore }; terms.Add(t); return t; }
    }
    public class Term : TaxonomyItem
    {
        internal List<Term> terms = new List<Term>();
        public TermCollection Terms => new TermCollection(terms);
        public int TermsCount => terms.Count;
        internal Term CreateTerm(string name) { var t = new Term { Name = name, TermStore = TermStore }; terms.Add(t); return t; }
    }
}

// The sources import these namespaces without using a type from them.
namespace Microsoft.SharePoint.WebControls { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.WebPartPages { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.UserCode { internal static class NamespaceMarker { } }
