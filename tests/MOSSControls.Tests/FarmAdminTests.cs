/*
 * Tests SPSiteExplorer's farm administration handlers: timer job schedules, adding, running and
 * deleting jobs, event receivers on lists, webs and content types, feature dependencies and
 * deactivation, Refresh All, backup and restore, solutions, the sandbox grid and information
 * boxes. Every test runs its body through WithFarm on FarmXml. Handlers are called by name, and
 * their dialog chains are answered by composed answer functions (Fill, Schedule, NewJob,
 * NewReceiver), where each function handles its own form and passes the rest on. Run records each
 * message box text, or else the form's type name, in order, so asserts check both dialogs and
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using static MOSSControls.Tests.SiteExplorerTests;
using Sched = MOSSControls.HelperContainerJobDefinition.JobSchedulerTypeEnum;

namespace MOSSControls.Tests
{
    /// <summary>A job class for the job dialog: Execute records that it ran (also in the temp folder's RecordingJob.log).</summary>
    public class RecordingJob : SPJobDefinition
    {
        /// <summary>
        /// Static and shared by all tests, so the run test clears it before use.
        /// </summary>
        public static List<string> Runs = new List<string>();
        /// <summary>
        /// Name, web application, server and lock type are the values the job dialog fills. The add
        /// test checks server and lock type on the created job.
        /// </summary>
        public RecordingJob(string name, SPWebApplication webApplication, SPServer server, SPJobLockType lockType) : base(name, webApplication, server, lockType) { }
        public override void Execute(Guid targetInstanceId)
        {
            Runs.Add(Name + " " + targetInstanceId);
            // Also appends the same line to a log file in the temp folder.
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "RecordingJob.log"), Runs.Last() + Environment.NewLine);
        }
    }
    /// <summary>
    /// Its constructor takes a string and an int, which the job dialog refuses with a message
    /// naming count and Int32.
    /// </summary>
    public class OddJob : SPJobDefinition { public OddJob(string name, int count) { } }
    public class TestEventReceiver { }
    /// <summary>
    /// The receiver class the receiver dialog picks. Audit finds it by this class's full name.
    /// </summary>
    public class AuditReceiver : TestEventReceiver { }

    public class FarmAdminTests
    {
        /// <summary>
        /// Feature definition IDs: A is Base, B is Brand and depends on A, W is a web application
        /// feature, S is a site feature.
        /// </summary>
        const string A = "aaaaaaaa-0000-0000-0000-000000000001", B = "aaaaaaaa-0000-0000-0000-000000000002",
            W = "aaaaaaaa-0000-0000-0000-000000000003", S = "aaaaaaaa-0000-0000-0000-000000000004";

        /// <summary>
        /// job-r's Type is RecordingJob, so running it calls Execute. Project has the child Sub
        /// Project and one receiver, and Tasks has one receiver. BuildVersion and NeedsUpgrade feed
        /// the version and upgrade messages.
        /// </summary>
        static readonly string FarmXml = $@"<Farm BuildVersion='14.0.1.2' NeedsUpgrade='TRUE'>
  <Server Name='SP01'/><Server Name='SP02'/><Solution Name='old.wsp' Deployed='TRUE'/>
  <FeatureDefinition Id='{A}' DisplayName='Base' Scope='Web'/><FeatureDefinition Id='{B}' DisplayName='Brand' Scope='Web' DependsOn='{A}'/>
  <FeatureDefinition Id='{W}' DisplayName='AppF' Scope='WebApplication'/><FeatureDefinition Id='{S}' DisplayName='SiteF' Scope='Site'/>
  <WebApplication Name='Test - 80' Url='http://test'>
    <Feature Id='{W}'/>
    <Job Name='job-a' Title='Job A' Schedule='hourly between 0 and 59'/>
    <Job Name='job-r' Title='Job R' Schedule='hourly between 0 and 59' Type='{typeof(RecordingJob).AssemblyQualifiedName}'/>
    <Site Url='{Url}'>
      <Feature Id='{S}'/><UserSolution Name='box.wsp'/>
      <Web Title='Root' Name=''>
        <Feature Id='{A}'/><Feature Id='{B}'/>
        <ContentType ID='0x0100AA' Name='Project' Group='Custom Types'><EventReceiver Name='C' Type='ItemAdded' Class='T.CtReceiver' Assembly='T'/></ContentType>
        <ContentType ID='0x0100AA01' Name='Sub Project' Group='Custom Types'/>
        <List Title='Tasks' Url='Lists/Tasks' Template='100'><EventReceiver Name='L' Type='ItemAdded' Class='T.ListReceiver' Assembly='T'/></List>
      </Web>
    </Site>
    <Site Url='http://test/sites/u'><Web Title='U' Name=''/></Site>
  </WebApplication>
  <WebApplication Name='Admin' Url='http://admin:2010'><Site Url='http://admin:2010'><Web Title='CA' Name=''/></Site></WebApplication>
</Farm>";

        static void WithFarm(Action<SPSiteExplorer> body) => SiteExplorerTests.WithExplorer(body, null, FarmXml, Url);

        static SPSite Site() { return new SPSite(Url); }
        /// <summary>
        /// Reads the definitions again on each call and gives null when no job has the name.
        /// </summary>
        static SPJobDefinition Job(string name) { return Site().WebApplication.JobDefinitions.FirstOrDefault(j => j.Name == name); }
        static string[] Texts(TreeNode node) { return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }
        /// <summary>
        /// Tree paths below the site's own node.
        /// </summary>
        static TreeNode At(SPSiteExplorer x, params string[] path) { return Node(x, new[] { Url }.Concat(path).ToArray()); }
        static TreeNode Select(SPSiteExplorer x, TreeNode node) { return Ui.Field<TreeView>(x, "treeView").SelectedNode = node; }
        static readonly Func<Form, DialogResult> OK = f => DialogResult.OK, Yes = f => DialogResult.Yes, No = f => DialogResult.No, Cancel = f => DialogResult.Cancel;

        // Runs the action answering its forms; returns what they showed (a box's text, else the form's type).
        static List<string> Run(SPSiteExplorer x, Action action, Func<Form, DialogResult> answer)
        {
            List<string> seen = new List<string>();
            Ui.Answering(f =>
            {
                // Message boxes keep their text in msgbox_text. Other forms are recorded by type
                // name, e.g. "DialogInputForm".
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                seen.Add(text == null ? f.GetType().Name : (string)text.GetValue(f));
                return answer(f);
            }, action, x.FindForm());
            return seen;
        }

        static List<string> Run(SPSiteExplorer x, string handler, Func<Form, DialogResult> answer)
        {
            return Run(x, () => Ui.Call(x, handler, x, EventArgs.Empty), answer);
        }

        // Fills a form of type T and presses OK; other forms (message boxes) get box.
        static Func<Form, DialogResult> Fill<T>(Action<T> fill, DialogResult box = DialogResult.Yes) where T : Form
        {
            // A form of type T is filled and answered OK. Any other form gets box, which defaults
            // to Yes.
            return f => { if (!(f is T)) return box; fill((T)f); return DialogResult.OK; };
        }

        static Func<Form, DialogResult> Schedule(Action<HelperContainerJobDefinition> fill)
        {
            // The schedule dialog's selected object is the job's schedule holder. Message boxes
            // get OK.
            return Fill<DialogInputForm>(d => fill((HelperContainerJobDefinition)d.SelectedObject), DialogResult.OK);
        }

        static Func<Form, DialogResult> NewJob(Type type, string title, Func<Form, DialogResult> schedule)
        {
            // One answerer for the add-job chain: the job form is filled here, and every other
            // form, such as the schedule dialog after it, goes to schedule.
            return f =>
            {
                DialogJobDefinitionForm d = f as DialogJobDefinitionForm;
                if (d == null)
                    return schedule(f);
                d.LoadAssembly(type.Assembly.Location);
                Ui.Field<ComboBox>(d, "classComboBox").SelectedItem = type;
                Ui.Field<TextBox>(d, "titleTextBox").Text = title;
                // Index 1 is the second server, which the add test checks is SP02.
                Ui.Field<ComboBox>(d, "serverComboBox").SelectedIndex = 1;
                Ui.Field<ComboBox>(d, "lockTypeComboBox").SelectedItem = SPJobLockType.Job;
                return DialogResult.OK;
            };
        }

        /// <summary>
        /// box answers the other forms of the chain, such as the question about child content
        /// types.
        /// </summary>
        static Func<Form, DialogResult> NewReceiver(string type, string sequence, DialogResult box = DialogResult.OK)
        {
            return Fill<DialogEventHandlerForm>(d =>
            {
                d.LoadAssembly(typeof(AuditReceiver).Assembly.Location);
                Ui.Field<ComboBox>(d, "eventTypeComboBox").SelectedItem = type;
                Ui.Field<TextBox>(d, "sequenceTextBox").Text = sequence;
            }, box);
        }

        static string Audit(SPEventReceiverDefinitionCollection receivers)
        {
            // Gives type, sequence number and whether the assembly matches, e.g. "ItemUpdated 200
            // True", or null when no receiver uses AuditReceiver.
            SPEventReceiverDefinition r = receivers.FirstOrDefault(e => e.Class == typeof(AuditReceiver).FullName);
            return r == null ? null : r.Type + " " + r.SequenceNumber + " " + (r.Assembly == typeof(AuditReceiver).Assembly.FullName);
        }

        [Fact]
        public void ClickingATimerJobShowsItsScheduleAndSavesTheOneEntered()
        {
            WithFarm(x =>
            {
                // Clicking expands the node. Each job reads "Title, Name".
                TreeNode jobs = Click(x, At(x, "Timer Jobs"));
                Assert.Equal(new[] { "Job A, job-a", "Job R, job-r" }, Texts(jobs));
                string shown = null;
                // Clicking a job opens its schedule. The answer records what was shown, then sets
                // daily from 1:30 to 2:00.
                Run(x, () => Click(x, jobs.Nodes[0]), Schedule(h =>
                {
                    shown = h.SchedulerType + " " + h.Begin + "-" + h.End;
                    h.SchedulerType = Sched.Daily; h.BeginHour = 1; h.BeginMinute = 30; h.EndHour = 2;
                }));
                // Hourly between 0 and 59 is shown as Begin 0 and End 59.
                Assert.Equal("Hourly 0-59", shown);
                Assert.Equal("daily between 01:30:00 and 02:00:00", Job("job-a").Schedule.ToString());
                // Cancel changes nothing; a weekly schedule is refused with a message.
                Run(x, () => Click(x, jobs.Nodes[0]), Cancel);
                // A weekly schedule gets a message after the dialog, and the saved schedule stays
                // daily.
                Assert.Equal(new[] { "DialogInputForm", "Not supported at the moment ! " },
                    Run(x, () => Click(x, jobs.Nodes[0]), Schedule(h => h.SchedulerType = Sched.Weekly)));
                Assert.Equal("daily between 01:30:00 and 02:00:00", Job("job-a").Schedule.ToString());
            });
        }

        [Fact]
        public void AddTimerJobBuildsTheChosenClassAndRefusesATakenTitle()
        {
            WithFarm(x =>
            {
                string shown = null;
                Select(x, At(x, "Timer Jobs"));
                // The schedule dialog follows the job form. A new job starts as Minute 0-59/1, and
                // hourly 5 to 10 is saved.
                Run(x, "AddJobDefinition_Click", NewJob(typeof(RecordingJob), "Audit", Schedule(h =>
                {
                    shown = h.SchedulerType + " " + h.Begin + "-" + h.End + "/" + h.Interval;
                    h.SchedulerType = Sched.Hourly; h.Begin = 5; h.End = 10;
                })));
                Assert.Equal("Minute 0-59/1", shown);
                SPJobDefinition job = Job("Audit");
                Assert.IsType<RecordingJob>(job);
                Assert.Equal(new object[] { "SP02", SPJobLockType.Job, "hourly between 5 and 10" }, new object[] { job.Server.Name, job.LockType, job.Schedule.ToString() });
                // The new node reads "Audit, Audit" because title and name are both Audit.
                Assert.Contains("Audit, Audit", Texts(Click(x, At(x, "Timer Jobs"))));

                Select(x, At(x, "Timer Jobs"));
                // job-a's title is taken, so a message follows the job form.
                Assert.Equal(new[] { "DialogJobDefinitionForm", "Job_Title bereits vorhanden" }, Run(x, "AddJobDefinition_Click", NewJob(typeof(RecordingJob), "job-a", OK)));
                // A cancelled schedule saves nothing; a constructor taking other types is refused.
                Run(x, "AddJobDefinition_Click", NewJob(typeof(RecordingJob), "Later", Cancel));
                Assert.Equal(new[] { "DialogJobDefinitionForm", "Unknown object type =count and type = System.Int32" },
                    Run(x, "AddJobDefinition_Click", NewJob(typeof(OddJob), "Odd", OK)));
                // Only Audit was added. The cancelled Later and the refused Odd are absent.
                Assert.Equal(new[] { "job-a", "job-r", "Audit" }, Site().WebApplication.JobDefinitions.Select(j => j.Name));
            });
        }

        [Fact]
        public void RunAndDeleteTimerJobActOnTheSelectedJobAfterYes()
        {
            WithFarm(x =>
            {
                RecordingJob.Runs.Clear();
                TreeNode jobs = Click(x, At(x, "Timer Jobs"));
                // The second node is job-r, the RecordingJob.
                Select(x, jobs.Nodes[1]);
                // No runs nothing.
                Run(x, "RunJobDefinition_Click", No);
                Assert.Empty(RecordingJob.Runs);
                Run(x, "RunJobDefinition_Click", Yes);
                // The run targets the site's content database ID.
                Assert.Equal(new[] { "job-r " + Site().ContentDatabase.Id }, RecordingJob.Runs);

                Select(x, jobs.Nodes[0]);
                Run(x, "DeleteJobDefinition_Click", No);
                Assert.NotNull(Job("job-a"));
                Assert.Equal(new[] { "Möchten Sie wirklich den Job löschen ?", "Job gelöscht" }, Run(x, "DeleteJobDefinition_Click", Yes));
                Assert.Null(Job("job-a"));
                // Only job-r's node remains after the delete.
                Assert.Equal(new[] { "Job R, job-r" }, Texts(Click(x, At(x, "Timer Jobs"))));
            });
        }

        [Fact]
        public void AddEventReceiverRegistersTheChosenClassOnAListAndAWeb()
        {
            WithFarm(x =>
            {
                Select(x, At(x, "Webs", "Root", "SPList", "Tasks", "Event Receivers"));
                // The dialog, then a confirmation message.
                Assert.Equal(new[] { "DialogEventHandlerForm", "Eventhandler added" }, Run(x, "AddEventHandler_Click", NewReceiver("ItemUpdated", "200")));
                Assert.Equal("ItemUpdated 200 True", Audit(Site().RootWeb.Lists["Tasks"].EventReceivers));
                // The receiver node text lists class, type and sequence number.
                Assert.Contains("class = MOSSControls.Tests.AuditReceiver, type = ItemUpdated, sequenceNumber = 200",
                    Texts(Click(x, At(x, "Webs", "Root", "SPList", "Tasks", "Event Receivers"))));
                // A sequence that is no number keeps 10000.
                Select(x, At(x, "Webs", "Root", "Event Receivers"));
                // "first" is not a number, so the sequence stays 10000.
                Run(x, "AddEventHandler_Click", NewReceiver("WebDeleting", "first"));
                Assert.Equal("WebDeleting 10000 True", Audit(Site().RootWeb.EventReceivers));
            });
        }

        [Fact]
        public void AddEventReceiverToAContentTypeReachesItsChildrenOnlyOnYes()
        {
            WithFarm(x =>
            {
                Select(x, At(x, "Content Types", "Custom Types", "Project", "Event Receivers"));
                // No to the child question registers the receiver on Project only.
                Run(x, "AddEventHandler_Click", NewReceiver("ItemDeleting", "2", DialogResult.No));
                SPContentTypeCollection types = Site().RootWeb.ContentTypes;
                Assert.Equal("ItemDeleting 2 True", Audit(types["Project"].EventReceivers));
                Assert.Null(Audit(types["Sub Project"].EventReceivers));
                Select(x, At(x, "Content Types", "Custom Types", "Project", "Event Receivers"));
                Assert.Equal(new[] { "DialogEventHandlerForm", "Update child content types?", "Eventhandler added" },
                    Run(x, "AddEventHandler_Click", NewReceiver("ItemAdded", "1", DialogResult.Yes)));
                // Sub Project then holds two AuditReceiver entries, matching the two that Project
                // now has.
                Assert.Equal(2, types["Sub Project"].EventReceivers.Count(r => r.Class == typeof(AuditReceiver).FullName));
            });
        }

        [Fact]
        public void RemoveEventReceiverDeletesItFromItsListOrContentTypeAfterYes()
        {
            WithFarm(x =>
            {
                Select(x, Click(x, At(x, "Webs", "Root", "SPList", "Tasks", "Event Receivers")).Nodes[0]);
                Run(x, "RemoveEventHandler_Click", No);
                // No keeps the list's single receiver.
                Assert.Equal(1, Site().RootWeb.Lists["Tasks"].EventReceivers.Count);
                Assert.Equal(new[] { "Do you really want to delete this event handler?", "The event handler was deleted." }, Run(x, "RemoveEventHandler_Click", Yes));
                Assert.Equal(0, Site().RootWeb.Lists["Tasks"].EventReceivers.Count);

                Select(x, Click(x, At(x, "Content Types", "Custom Types", "Project", "Event Receivers")).Nodes[0]);
                // Deleting from a content type shows three forms.
                Assert.Equal(3, Run(x, "RemoveEventHandler_Click", Yes).Count);
                Assert.Equal(0, Site().RootWeb.ContentTypes["Project"].EventReceivers.Count);
            });
        }

        // Feature Dependencies... on the feature node of each scope, with the ID typed in the input dialog.
        [Fact]
        public void FeatureDependenciesNameTheDefinitionsThatNeedTheFeature()
        {
            WithFarm(x =>
            {
                // Selects the feature node, runs ActivateFeature_Click with the given ID typed in,
                // and returns the last text shown.
                Func<TreeNode, Guid, string> dependencies = (node, id) =>
                {
                    Select(x, node);
                    return Run(x, "ActivateFeature_Click", Fill<DialogInputForm>(d => ((HelperContainerBase)d.SelectedObject).UniqueId = id, DialogResult.OK)).Last();
                };
                string shown = dependencies(At(x, "Webs", "Root", "Web.Scoped"), new Guid(A));
                Assert.Contains("Base", shown);
                // Brand depends on Base, so it is listed under it with a dash.
                Assert.Contains("- Brand", shown);
                Assert.Contains("SiteF", dependencies(At(x, "Site Collection Features"), new Guid(S)));
                // A random ID has no dependents.
                Assert.Equal("No dependencies found.", dependencies(At(x, "Web Application Features"), Guid.NewGuid()));
            });
        }

        [Fact]
        public void DeactivateFeatureRemovesItAtWebSiteAndWebApplicationScope()
        {
            WithFarm(x =>
            {
                Action<TreeNode, string> deactivate = (features, name) =>
                {
                    // Clicking expands the scope's features. The named one is selected for the
                    // handler.
                    Select(x, Node(Click(x, features).Nodes, name));
                    Ui.Call(x, "DeactivateFeature_Click", x, EventArgs.Empty);
                };
                deactivate(At(x, "Webs", "Root", "Web.Scoped"), "Base");
                Assert.Null(Site().RootWeb.Features[new Guid(A)]);
                deactivate(At(x, "Site Collection Features"), "SiteF");
                Assert.Null(Site().Features[new Guid(S)]);
                deactivate(At(x, "Web Application Features"), "AppF");
                Assert.Null(Site().WebApplication.Features[new Guid(W)]);
            });
        }

        // Inactive definitions without a display name, or whose name another inactive one has, are listed green.
        [Fact]
        public void InactiveFeatureDefinitionsWithoutOrWithARepeatedNameAreListed()
        {
            // Three inactive site definitions: one without a display name and two sharing Twin.
            string defs = "<FeatureDefinition Id='aaaaaaaa-0000-0000-0000-000000000005' Scope='Site'/><FeatureDefinition Id='aaaaaaaa-0000-0000-0000-000000000006' DisplayName='Twin' Scope='Site'/><FeatureDefinition Id='aaaaaaaa-0000-0000-0000-000000000007' DisplayName='Twin' Scope='Site'/>";
            SiteExplorerTests.WithExplorer(x =>
            {
                // Clicking shows no form.
                Assert.Empty(Run(x, () => Click(x, At(x, "Site Collection Features")), OK));
                // All three are listed as definition nodes in green.
                Assert.Equal(3, At(x, "Site Collection Features").Nodes.Cast<TreeNode>().Count(n => n.Tag is SPFeatureDefinition && n.ForeColor == System.Drawing.Color.Green));
            }, null, FarmXml.Replace("<Server Name='SP01'/>", "<Server Name='SP01'/>" + defs), Url);
        }

        [Fact]
        public void RefreshAllListsEveryWebApplicationWithItsSiteCollections()
        {
            WithFarm(x =>
            {
                // Roots are tagged with web applications. Their children are tagged with each site
                // collection's root web.
                Ui.Call(x, "Refresh_Click", x, EventArgs.Empty);
                TreeNodeCollection roots = Ui.Field<TreeView>(x, "treeView").Nodes;
                Assert.Equal(new[] { "Test - 80", "Admin" }, roots.Cast<TreeNode>().Select(n => ((SPWebApplication)n.Tag).Name));
                Assert.Equal(new[] { Url, "http://test/sites/u" }, roots[0].Nodes.Cast<TreeNode>().Select(n => ((SPWeb)n.Tag).Url));
            });
        }

        [Fact]
        public void BackupWritesTheSelectedSiteCollectionAndRestoreBringsItBack()
        {
            WithFarm(x =>
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bak");
                Select(x, Node(x, Url));
                // The backup message names the site and the file.
                Assert.Equal(Url + " was backed up to " + file + ".", Run(x, "mnuBackupUsingCmdLet_Click", Ui.FileName(file, OK)).Last());
                Site().RootWeb.Lists["Tasks"].Delete();
                // Restores from the file written before Tasks was deleted.
                Run(x, "mnuRestoreUsingCmdLet_Click", Ui.FileName(file));
                // Tasks is back, empty.
                Assert.Equal(new[] { "Tasks (0)" }, Texts(At(x, "Webs", "Root", "SPList")));

                // A site collection node under Site Collections backs up that site, whose file
                // holds web U.
                Select(x, At(x, "Site Collections", "Web Application", "SiteCollection http://test/sites/u"));
                Run(x, "mnuBackupUsingCmdLet_Click", Ui.FileName(file + "u", OK));
                Assert.Contains("Title=\"U\"", File.ReadAllText(file + "u"));
                // A site node of the Refresh All tree carries its root web.
                Ui.Call(x, "Refresh_Click", x, EventArgs.Empty);
                // Picks the Refresh All node whose root web URL ends in /u.
                Select(x, Ui.Field<TreeView>(x, "treeView").Nodes[0].Nodes.Cast<TreeNode>().Single(n => ((SPWeb)n.Tag).Url.EndsWith("/u")));
                Assert.Equal("http://test/sites/u was backed up to " + file + "r.", Run(x, "mnuBackupUsingCmdLet_Click", Ui.FileName(file + "r", OK)).Last());
            });
        }

        [Fact]
        public void LoadAndRetractWspChangeTheFarmsSolutions()
        {
            WithFarm(x =>
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wsp"), name = Path.GetFileName(file);
                File.WriteAllText(file, "wsp");
                // Adds the file to the farm under its file name.
                Assert.Equal("The solution " + name + " was added to the farm.", Run(x, "mnuLoadWSPSolutionFile_Click", Ui.FileName(file, OK)).Last());
                Assert.NotNull(SPFarm.Local.Solutions[name]);
                // A second load of the same name is refused.
                Assert.Contains("already exists", Run(x, "mnuLoadWSPSolutionFile_Click", Ui.FileName(file, OK)).Last());

                Func<string, Func<Form, DialogResult>> retract = solution => Fill<DialogInputForm>(d => ((HelperContainerBase)d.SelectedObject).Title = solution, DialogResult.OK);
                // The solution's name is typed in a DialogInputForm, then the retract message
                // follows.
                Assert.Equal(new[] { "DialogInputForm", "The solution old.wsp was retracted." }, Run(x, "mnuRetractWSPSolutionFile_Click", retract("old.wsp")));
                Assert.False(SPFarm.Local.Solutions["old.wsp"].Deployed);
                // An unknown name gets this message.
                Assert.Equal("The farm has no solution none.wsp.", Run(x, "mnuRetractWSPSolutionFile_Click", retract("none.wsp")).Last());
            });
        }

        [Fact]
        public void SandBoxesShowsTheSiteCollectionsSolutionsInAGrid()
        {
            WithFarm(x =>
            {
                Ui.Call(x, "tbSandBox_Click", x, EventArgs.Empty);
                // The grid lists the site collection's sandboxed solution. using closes the form.
                using (GridForm grid = Application.OpenForms.OfType<GridForm>().Single())
                    Assert.Equal(new[] { "box.wsp" }, ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r["Name"]));
            });
        }

        [Fact]
        public void VersionUpgradeAboutAndSetupPathShowTheirResult()
        {
            WithFarm(x =>
            {
                Assert.Equal(new[] { "SharePoint version 14.0.1.2" }, Run(x, "mnuVersionInformation_Click", OK));
                Assert.Equal(new[] { "The farm needs an upgrade." }, Run(x, "mnuUpgradeInformation_Click", OK));
                Assert.Equal(new[] { "MOSSControls " + typeof(SPSiteExplorer).Assembly.GetName().Version }, Run(x, "tsbAbout_Click", OK));
                // Opens the folder, or where no program opens folders (as under Mono here) says why.
                Assert.True(Run(x, "mnuOpenSetupPath_Click", OK).Count <= 1);
            });
        }
    }
}
