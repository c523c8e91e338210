// Stand-in for the SharePoint server object model (Microsoft.SharePoint.Administration): the farm,
// web applications, servers, solutions and timer jobs of the in-memory model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration;

public class SPPersistedObject
{
    public virtual string Name { get; set; }
    public Guid Id { get; set; } = Guid.NewGuid();
    public virtual void Update() { }
    public virtual void Delete() { }
}

public sealed class SPFarm : SPPersistedObject
{
    static SPFarm local;
    static readonly object sync = new object();
    internal List<SPWebApplication> webApps = new List<SPWebApplication>();
    public SPFeatureDefinitionCollection FeatureDefinitions { get; } = new SPFeatureDefinitionCollection();
    public SPSolutionCollection Solutions { get; } = new SPSolutionCollection();
    public SPServerCollection Servers { get; } = new SPServerCollection();
    public Version BuildVersion { get; internal set; } = new Version(14, 0, 7015, 1000);
    public bool NeedsUpgrade { get; internal set; }
    internal IEnumerable<SPSiteModel> AllSites => webApps.SelectMany(w => w.sites);

    /// <summary>The farm of this process: read at first use from the file named by SPFARM_FILE,
    /// else from farm.xml beside the stand-in assembly.</summary>
    public static SPFarm Local
    {
        get
        {
            lock (sync)
            {
                if (local != null) return local;
                string path = Environment.GetEnvironmentVariable("SPFARM_FILE");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetDirectoryName(typeof(SPFarm).Assembly.Location), "farm.xml");
                return local = File.Exists(path) ? FarmXml.Read(XDocument.Load(path).Root) : new SPFarm { Name = "Farm" };
            }
        }
    }

    /// <summary>The stand-in's own entry, not in real SharePoint (for tests with their own
    /// farm files): replaces the in-memory farm with the one in the file (format: FarmXml.cs).</summary>
    public static SPFarm Load(string path)
    {
        var f = FarmXml.Read(XDocument.Load(path).Root);
        lock (sync) local = f;
        return f;
    }
}

public class SPServer : SPPersistedObject { }
public class SPServerCollection : SPBaseCollection<SPServer>
{
    public SPServer this[string name] => items.FirstOrDefault(s => Eq(s.Name, name));
}

public class SPWebService : SPPersistedObject
{
    public static SPWebService ContentService { get; } = new SPWebService();
    public SPWebApplicationCollection WebApplications => new SPWebApplicationCollection(SPFarm.Local.webApps);
}
public class SPWebApplicationCollection : SPBaseCollection<SPWebApplication>
{
    internal SPWebApplicationCollection(List<SPWebApplication> l) : base(l) { }
}

public class SPWebApplication : SPPersistedObject
{
    internal List<SPSiteModel> sites = new List<SPSiteModel>();
    internal List<SPJobDefinition> jobs = new List<SPJobDefinition>();
    internal string url = "http://localhost";
    SPContentDatabase db;
    public SPFarm Farm => SPFarm.Local;
    public string DisplayName => Name;
    public SPSiteCollection Sites => new SPSiteCollection(this);
    public SPJobDefinitionCollection JobDefinitions => new SPJobDefinitionCollection(jobs);
    public SPFeatureCollection Features { get; }
    public SPWebApplication() { Features = new SPFeatureCollection(SPFeatureScope.WebApplication) { parent = () => this }; }
    /// <summary>The stand-in keeps one content database per web application.</summary>
    internal SPContentDatabase ContentDatabase => db ?? (db = new SPContentDatabase { app = this, Name = "WSS_Content" });
}
public class SPContentDatabase : SPPersistedObject
{
    internal SPWebApplication app;
    public SPWebApplication WebApplication => app;
}

/// <summary>The site collections of a web application.</summary>
public class SPSiteCollection : IEnumerable
{
    readonly SPWebApplication app;
    internal SPSiteCollection(SPWebApplication a) { app = a; }
    SPSiteModel Find(string url) => app.sites.FirstOrDefault(s => SPBase.Eq(s.Url, SPBase.Abs(app.url, url).TrimEnd('/')));
    public int Count => app.sites.Count;
    public SPSite this[int index] => new SPSite(app.sites[index]);
    public SPSite this[string url] => new SPSite(Find(url) ?? throw new ArgumentException(url));
    public IEnumerator GetEnumerator() => app.sites.ToList().Select(s => new SPSite(s)).GetEnumerator();
    // Local equivalent of the farm backup: the site collection is written to the file as farm XML.
    public void Backup(string url, string filename, bool overwrite)
    {
        if (File.Exists(filename) && !overwrite) throw new IOException("The file " + filename + " exists.");
        FarmXml.WriteSite(Find(url) ?? throw new FileNotFoundException(url)).Save(filename);
    }
    // Local equivalent of the restore: reads a file written by Backup into a site collection at url.
    public void Restore(string url, string filename, bool overwrite)
    {
        var old = Find(url);
        if (old != null) { if (!overwrite) throw new IOException("The site collection " + url + " exists."); app.sites.Remove(old); }
        var el = XDocument.Load(filename).Root;
        el.SetAttributeValue("Url", SPBase.Abs(app.url, url).TrimEnd('/')); el.SetAttributeValue("Id", null);
        app.sites.Add(FarmXml.ReadSite(el, app));
    }
}

// Solutions are only recorded in the farm: there are no servers to deploy them to.
public class SPSolution : SPPersistedObject
{
    public bool Deployed { get; internal set; }
    public void Retract(DateTime dt) => Deployed = false;
}
public class SPSolutionCollection : SPBaseCollection<SPSolution>
{
    public SPSolution this[string name] => items.FirstOrDefault(s => Eq(s.Name, name));
    public SPSolution Add(string path)
    {
        if (this[Path.GetFileName(path)] != null) throw new SPException("A solution with the same name \"" + Path.GetFileName(path) + "\" already exists.");
        var s = new SPSolution { Name = Path.GetFileName(path) };
        items.Add(s); return s;
    }
}

public enum SPJobLockType { None, ContentDatabase, Job }
public class SPService : SPPersistedObject { }

/// <summary>A timer job; RunNow runs its own Execute at once (there is no timer service).</summary>
public class SPJobDefinition : SPPersistedObject
{
    string title;
    public SPJobDefinition() { }
    public SPJobDefinition(string name, SPWebApplication webApplication, SPServer server, SPJobLockType lockType)
    { Name = name; WebApplication = webApplication; Server = server; LockType = lockType; }
    public SPJobDefinition(string name, SPService service, SPServer server, SPJobLockType lockType)
    { Name = name; Server = server; LockType = lockType; }
    public string Title { get => title ?? Name; set => title = value; }
    public SPSchedule Schedule { get; set; }
    public SPWebApplication WebApplication { get; internal set; }
    public SPServer Server { get; internal set; }
    public SPJobLockType LockType { get; internal set; }
    public DateTime LastRunTime { get; internal set; }
    public virtual void Execute(Guid targetInstanceId) { }
    public void RunNow() { Execute(Guid.Empty); LastRunTime = DateTime.Now; }
    public void Update(bool ensure) => Update();
    /// <summary>Stores the job in its web application (the first one for a service job),
    /// replacing a job of the same name and type.</summary>
    public override void Update()
    {
        var app = WebApplication ?? SPFarm.Local.webApps.FirstOrDefault() ?? throw new SPException("The farm has no web application.");
        WebApplication = app;
        if (app.jobs.Contains(this)) return;
        app.jobs.RemoveAll(j => j.Name == Name && j.GetType() == GetType());
        app.jobs.Add(this);
    }
    public override void Delete() => WebApplication?.jobs.Remove(this);
}
public class SPJobDefinitionCollection : SPBaseCollection<SPJobDefinition>
{
    internal SPJobDefinitionCollection(List<SPJobDefinition> l) : base(l) { }
    public SPJobDefinition this[Guid id] => items.FirstOrDefault(j => j.Id == id);
}

public abstract class SPSchedule
{
    /// <summary>Reads the schedule strings the real one writes ("every 5 minutes between 0 and 59",
    /// "hourly between 0 and 59", "daily between 01:00:00 and 02:00:00").</summary>
    public static SPSchedule FromString(string s)
    {
        var w = s.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
        int N(int i) => i < w.Length && int.TryParse(w[i], out int v) ? v : 0;
        switch (w[0])
        {
            case "every": return new SPMinuteSchedule { Interval = N(1), BeginSecond = N(4), EndSecond = N(6) };
            case "hourly": return new SPHourlySchedule { BeginMinute = N(2), EndMinute = N(4) };
            case "daily": return new SPDailySchedule { BeginHour = N(2), BeginMinute = N(3), BeginSecond = N(4), EndHour = N(6), EndMinute = N(7), EndSecond = N(8) };
            default: throw new FormatException(s);
        }
    }
}
public class SPMinuteSchedule : SPSchedule
{
    public int BeginSecond { get; set; }
    public int EndSecond { get; set; }
    public int Interval { get; set; } = 1;
    public override string ToString() => $"every {Interval} minutes between {BeginSecond} and {EndSecond}";
}
public class SPHourlySchedule : SPSchedule
{
    public int BeginMinute { get; set; }
    public int EndMinute { get; set; }
    public override string ToString() => $"hourly between {BeginMinute} and {EndMinute}";
}
public class SPDailySchedule : SPSchedule
{
    public int BeginHour { get; set; }
    public int BeginMinute { get; set; }
    public int BeginSecond { get; set; }
    public int EndHour { get; set; }
    public int EndMinute { get; set; }
    public int EndSecond { get; set; }
    public override string ToString() => $"daily between {BeginHour:00}:{BeginMinute:00}:{BeginSecond:00} and {EndHour:00}:{EndMinute:00}:{EndSecond:00}";
}
