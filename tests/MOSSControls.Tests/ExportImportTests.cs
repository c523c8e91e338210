/*
 * Tests that the SPSiteExplorer control's export handlers write columns, content types, lists,
 * items, versions, site maps and other schemas, and that its import handlers read those files back
 * into a web. Each test runs inside With, which passes the Farm XML and site a to WithExplorer.
 * Handlers are called by name through Ui.Call and act on the tree node picked with Sel or On. Run
 * answers each file dialog with the next queued path and records the text of every other form, so
 * asserts can check what a handler showed. Import tests export from site a, load site b with
 * RefreshTree, then check b's web through the SharePoint API.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.SharePoint;
using Xunit;
using static MOSSControls.Tests.SiteExplorerTests;

namespace MOSSControls.Tests
{
    /// <summary>Export and import jobs through the control's handlers, on a farm of two site collections.</summary>
    public class ExportImportTests
    {
        /// <summary>
        /// A and B are the first tree path segment for the two site collections. Early Job's
        /// content type ID is JobId with two more hex digits, so Early Job is a child of Job; the
        /// round trip checks this through Parent.Name.
        /// </summary>
        const string A = "http://test/sites/a", B = "http://test/sites/b", JobId = "0x0100A1B2C3D4E5F60718293A4B5C6D7E8F90";
        /// <summary>
        /// Site a holds the Status choice column in group Demo, the Job and Early Job content
        /// types, a Notes list, a versioned Jobs list with a lookup onto Notes, two items and
        /// folder F, a Docs library whose a.txt has one older version, and a sub web. Site b holds
        /// only Inbox. Item 2's title contains a comma and quotes so CSV quoting is exercised.
        /// </summary>
        const string Farm = @"<Farm><FeatureDefinition Id='6e53d4c1-1e43-4c7c-9a2a-1b7c3f0a7e11' DisplayName='Branding' Scope='Web'/><WebApplication Name='W' Url='http://test'>
  <Site Url='http://test/sites/a'><User ID='1' LoginName='T\ann' Name='Ann' SiteAdmin='TRUE'/>
    <Web Title='A' Name=''><Feature Id='6e53d4c1-1e43-4c7c-9a2a-1b7c3f0a7e11'/><QuickLaunch><Node Title='Jobs' Url='/sites/a/Lists/Jobs'/></QuickLaunch>
      <Field ID='{5a3d1c2b-1111-4a4a-9b9b-000000000001}' Name='Status' DisplayName='Status' Type='Choice' Group='Demo'><Default>Open</Default><CHOICES><CHOICE>Open</CHOICE><CHOICE>Done</CHOICE></CHOICES></Field>
      <ContentType ID='" + JobId + @"' Name='Job' Group='Demo Types'><FieldRef Name='Status'/></ContentType><ContentType ID='" + JobId + @"01' Name='Early Job' Group='Demo Types'/>
      <List Title='Notes' Url='Lists/Notes' Template='100'/>
      <List Title='Jobs' Url='Lists/Jobs' Template='100' ContentTypesEnabled='TRUE' EnableVersioning='TRUE'><ContentType Ref='Job'/>
        <Field ID='{5a3d1c2b-1111-4a4a-9b9b-000000000002}' Name='Note' DisplayName='Note' Type='Lookup' List='Notes'/>
        <Item ID='1' ContentType='Job' Title='One' Status='Open'><Version Title='Uno'/></Item><Item ID='2' ContentType='Job' Title='Two, ""2""'/><Folder Name='F'/></List>
      <List Title='Docs' Url='Docs' Template='101'><File Name='a.txt' Content='new'><Version Label='1.0' Content='old' Title='Old'/></File></List>
      <Web Name='sub' Title='Sub'><List Title='SubList' Url='Lists/SubList' Template='100'/></Web></Web></Site>
  <Site Url='http://test/sites/b'><User ID='1' LoginName='T\ann' Name='Ann' SiteAdmin='TRUE'/><Web Title='B' Name=''><List Title='Inbox' Url='Lists/Inbox' Template='100'/></Web></Site>
</WebApplication></Farm>";

        static void With(Action<SPSiteExplorer> body) => WithExplorer(body, null, Farm, A);

        /// <summary>
        /// Splits a slash path into tree segments after the site, so "Webs/A/SPList/Jobs" becomes
        /// site, Webs, A, SPList, Jobs. Empty segments are dropped, so stray slashes do not add
        /// levels.
        /// </summary>
        static TreeNode At(SPSiteExplorer x, string site, string path) => Node(x, new[] { site }.Concat(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        /// <summary>
        /// The handlers act on the tree's selected node. The assignment's value is the node, so
        /// callers can keep it, as jobs does in the item test.
        /// </summary>
        static TreeNode Sel(SPSiteExplorer x, string site, string path) => Ui.Field<TreeView>(x, "treeView").SelectedNode = At(x, site, path);
        /// <summary>
        /// Each call gives a new unique path in the temp folder. The files are left in place
        /// afterwards.
        /// </summary>
        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        /// <summary>
        /// Message boxes keep their text in a private msgbox_text field, read here by reflection.
        /// Forms without that field fall back to their caption, which is how the lookup test sees
        /// "Select lookup list".
        /// </summary>
        static string Text(Form f) => (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) ?? f.Text;
        static XmlDocument Xml(string text) { XmlDocument doc = new XmlDocument(); doc.LoadXml(text); return doc; }
        /// <summary>
        /// Formats a choice column as default, then its choices, giving "Open: Open Done" for
        /// Status.
        /// </summary>
        static string Choices(SPField field) => field.DefaultValue + ": " + string.Join(" ", ((SPFieldChoice)field).Choices.Cast<string>());
        /// <summary>
        /// Lists each child of the root element as its name plus its Name attribute, e.g. "Field
        /// Status". A missing attribute concatenates as empty, so list and item elements give "List
        /// " and "Item " with a trailing space.
        /// </summary>
        static string[] Children(string xml) => Xml(xml).DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name + " " + n.Attributes["Name"]?.Value).ToArray();

        /// <summary>Runs a handler, typing the paths into its file dialogs in turn; other forms are answered by other (default OK). Returns their texts.</summary>
        static List<string> Run(SPSiteExplorer x, string handler, Func<Form, DialogResult> other, params string[] paths)
        {
            // File dialogs take these paths in call order, so a handler that asks for a stylesheet
            // and then an output file gets both.
            Queue<string> files = new Queue<string>(paths);
            List<string> texts = new List<string>();
            Ui.Answering(f =>
            {
                // A file dialog is recognised by a "File name:" label. Once the queue is empty it
                // is cancelled, so extra dialogs write nothing. File dialogs are never added to
                // texts.
                if (f.Controls.Cast<Control>().Any(c => c is Label && c.Text == "File name:"))
                    return files.Count == 0 ? DialogResult.Cancel : Ui.FileName(files.Dequeue())(f);
                // The text is recorded before answering, so texts keeps the order in which the
                // handler showed its forms.
                texts.Add(Text(f));
                return other == null ? DialogResult.OK : other(f);
            }, () => Ui.Call(x, handler, x, EventArgs.Empty), x.FindForm());
            return texts;
        }

        /// <summary>
        /// With no answerer, every non-file form gets OK.
        /// </summary>
        static List<string> Run(SPSiteExplorer x, string handler, params string[] paths) => Run(x, handler, null, paths);
        /// <summary>
        /// Selects first because the handler reads the selected node when it runs.
        /// </summary>
        static List<string> On(SPSiteExplorer x, string site, string path, string handler, params string[] paths) { Sel(x, site, path); return Run(x, handler, paths); }

        /// <summary>Runs an export handler into a new file and returns the file's text.</summary>
        static string Export(SPSiteExplorer x, string handler, string ext = ".xml")
        {
            string path = Temp(ext);
            Run(x, handler, path);
            return File.ReadAllText(path);
        }

        /// <summary>Runs an export handler on the node at path in site a into a new file, then loads site b; returns the file.</summary>
        static string ExportToB(SPSiteExplorer x, string path, string handler)
        {
            string file = Temp(".xml");
            // The export happens while site a is loaded.
            On(x, A, path, handler, file);
            // Loads site b so the caller's next On(x, B, ...) finds b's nodes.
            x.RefreshTree(B);
            return file;
        }

        /// <summary>Exports site a's column group, content types (not simple), list Jobs and its items as CSV to files.</summary>
        static string[] ExportFromA(SPSiteExplorer x)
        {
            // Order of the files: columns, content types, the Jobs list, then the Jobs items as
            // CSV.
            string[] files = { Temp(".xml"), Temp(".xml"), Temp(".xml"), Temp(".csv") };
            // With simple XML off, the content type export writes a Parent attribute (asserted in
            // the content type test), so the imported types can find their parents.
            x.ExportContentTypesUseSimpleXML = false;
            On(x, A, "Columns/Demo", "mnuExportColumnsOnly_Click", files[0]);
            On(x, A, "Content Types/Demo Types", "mnuExportContentTypesOnly_Click", files[1]);
            On(x, A, "Webs/A/SPList/Jobs", "mnuExportList_Click", files[2]);
            // No Sel here: Jobs is still selected from the line before, and the CSV export reads
            // its items.
            Run(x, "mnuExportListItemsCSV_Click", files[3]);
            return files;
        }

        [Fact]
        public void ColumnExportsWriteAFieldOrGroupBuiltOrAsSchemaXml()
        {
            With(x =>
            {
                Sel(x, A, "Columns/Demo/Status");
                // With one column selected and default settings, the field is written attribute by
                // attribute in this order.
                Assert.Contains("InternalName=\"Status\" Name=\"Status\" Group=\"Demo\" Type=\"Choice\"", Export(x, "mnuExportColumnsOnly_Click"));
                Sel(x, A, "Columns/Demo");
                // With the group selected, the root holds one Field per column of the group, here
                // Status only.
                Assert.Equal(new[] { "Field Status" }, Children(Export(x, "mnuExportColumnsOnly_Click")));
                // The schema setting writes the field's own schema, which carries StaticName and
                // SourceID.
                x.ExportColumnsUseSchemaXML = true;
                Assert.Contains("StaticName=\"Status\" SourceID=", Export(x, "mnuExportColumnsOnly_Click"));
                XmlDocument exported = null;
                x.OnExport += (s, e) => exported = e.Data;
                // Checks columns in two groups, including the hidden Title. The clipboard export
                // gathers checked nodes and raises OnExport with Title before Status.
                At(x, A, "Columns/Demo/Status").Checked = At(x, A, "Columns/_Hidden/Title").Checked = true;
                Ui.Call(x, "miContentTypesFromSiteToClipboard_Click", x, EventArgs.Empty);
                Assert.Equal(new[] { "Field Title", "Field Status" }, Children(exported.OuterXml));
            });
        }

        [Fact]
        public void ContentTypeExportsFollowTheSchemaAndSimpleSettings()
        {
            With(x =>
            {
                Sel(x, A, "Content Types/Demo Types/Job");
                // The default content type export omits Parent.
                Assert.DoesNotContain("Parent=", Export(x, "mnuExportContentTypesOnly_Click"));
                // The schema export's first root child has no attributes and wraps a ContentType
                // element whose ID is JobId, as the joined string "0 ContentType <id>" checks.
                XmlNode schema = Xml(Export(x, "mnuExportContentTypesUsingSchemaXML_Click")).DocumentElement.FirstChild;
                Assert.Equal("0 ContentType " + JobId, schema.Attributes.Count + " " + schema.FirstChild.Name + " " + schema.FirstChild.Attributes["ID"].Value);
                x.ExportContentTypesUseSimpleXML = false;
                // With simple XML off the default export adds Parent="0x01". The explicit simple
                // handler on the next line still omits it.
                Assert.Contains("Parent=\"0x01\"", Export(x, "mnuExportContentTypesOnly_Click"));
                Assert.DoesNotContain("Parent=", Export(x, "mnuExportContentTypesUsingSimpleXML_Click"));
                // The explicit simple handler leaves both settings false, so it does not switch a
                // setting on.
                Assert.False(x.ExportContentTypesUseSimpleXML || x.ExportContentTypesUseSchemaXML);
                XmlDocument preview = null;
                x.OnExportPreview += (s, e) => preview = e.Data;
                Sel(x, A, "Content Types/Demo Types");
                // The group node exports both of its content types, in tree order.
                Assert.Equal(new[] { "ContentType Job", "ContentType Early Job" }, Children(Export(x, "mnuExportContentTypesOnly_Click")));
                Ui.Call(x, "miContentTypesFromSiteToFile_Click", x, EventArgs.Empty);
                // The to-file handler raises OnExportPreview with the same two types.
                Assert.Equal(new[] { "ContentType Job", "ContentType Early Job" }, Children(preview.OuterXml));
            });
        }

        [Fact]
        public void ListExportsWriteTheListSchemaItemsColumnsOrAllLists()
        {
            With(x =>
            {
                Sel(x, A, "Webs/A/SPList/Jobs");
                // The list export writes the list's own attributes: Title, an empty Description,
                // then FeatureID.
                Assert.Contains("Title=\"Jobs\" Description=\"\" FeatureID=", Export(x, "mnuExportList_Click"));
                Assert.Contains("ServerTemplate=\"100\"", Export(x, "mnuExportListSchemaXML_Click"));
                // The list element is followed by one Item per item. The two items give two Item
                // entries, and folder F adds none.
                Assert.Equal(new[] { "List ", "Item ", "Item " }, Children(Export(x, "mnuExportListAll_Click")));
                Assert.Contains("Field Note", Children(Export(x, "mnuExportListByColumns_Click")));
                // A right click through the mouse handler sets up the node menu, and miCopyItem
                // then puts the list XML on the clipboard.
                Ui.Call(x, "tvSiteExplorer_NodeMouseClick", x, new TreeNodeMouseClickEventArgs(At(x, A, "Webs/A/SPList/Jobs"), MouseButtons.Right, 1, 0, 0));
                Ui.Field<ToolStripMenuItem>(x, "miCopyItem").PerformClick();
                Assert.Contains("Title=\"Jobs\"", Clipboard.GetText());
                string xslt = Temp(".xslt"), output = Temp(".xml");
                // The stylesheet copies the list's Title into an N element, so the output shows
                // that the transform ran on the list export.
                File.WriteAllText(xslt, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><N><xsl:value-of select='//List/@Title'/></N></xsl:template></xsl:stylesheet>");
                // The stylesheet path is queued first because the handler asks for it before the
                // output file.
                Run(x, "mnuExportListUsingXSLT_Click", xslt, output);
                Assert.Contains("<N>Jobs</N>", File.ReadAllText(output));
                Sel(x, A, "Webs/A");
                // Web A's node gives four List children. Its sub web, which holds only SubList,
                // gives one.
                Assert.Equal(4, Children(Export(x, "mnuExportAllWebLists_Click")).Length);
                Assert.Equal(new[] { "List " }, Children(Export(x, "mnuExportAllSubwebLists_Click")));
            });
        }

        [Fact]
        public void ItemExportsWriteAnItemVersionFileFolderOrCsv()
        {
            With(x =>
            {
                XmlDocument exported = null;
                x.OnExportPreview += (s, e) => exported = e.Data;
                TreeNode jobs = Sel(x, A, "Webs/A/SPList/Jobs");
                // The item handler asks for an item ID in a DialogInputForm. Setting the selected
                // object's Id to 2 picks the item whose title has quotes.
                Ui.Answering(f => { ((HelperContainerBase)((DialogInputForm)f).SelectedObject).Id = 2; return DialogResult.OK; },
                    () => Ui.Call(x, "miListItemToClipboard_Click", x, EventArgs.Empty), x.FindForm());
                // In XML the quotes stay literal inside the Value element.
                Assert.Contains("<Value>Two, \"2\"</Value>", exported.OuterXml);
                // Every CSV field is quoted and inner quotes are doubled, so item 2's row starts
                // with ID, title and content type.
                Assert.Contains("\"2\",\"Two, \"\"2\"\"\",\"Job\"", Export(x, "mnuExportListItemsCSV_Click", ".csv"));
                // Item 1's version row holds item ID, label 1.0, an empty field, then the
                // version's Title Uno.
                Assert.Contains("\"1\",\"1.0\",\"\",\"Uno\"", Export(x, "mnuExportListGenericVersions_Click", ".csv"));
                // Clicking expands the library's items node. Its first child is a.txt's file node,
                // reused below.
                TreeNode file = Click(x, At(x, A, "Webs/A/Libraries/Docs/DocumentLibrary.Items")).Nodes[0];
                // Export on a node returns the document directly. The first child of the clicked
                // List.Items node is item One.
                Assert.Contains("<Value>One</Value>", x.Export(Click(x, Node(jobs.Nodes, "List.Items")).Nodes[0]).OuterXml);
                Assert.Contains("<Value>a.txt</Value>", x.Export(file).OuterXml);
                // The last Versions node is the older version, whose Title is Old.
                Assert.Contains("<Value>Old</Value>", x.Export(Click(x, Node(file.Nodes, "Versions")).LastNode).OuterXml);
                // The last Folders node is folder F.
                Assert.Contains("<Value>F</Value>", x.Export(Click(x, Node(jobs.Nodes, "Folders")).LastNode).OuterXml);
            });
        }

        [Fact]
        public void SiteExportsWriteSitemapViewsNavigationRolesFeaturesAndSaveExportFileReportsErrors()
        {
            With(x =>
            {
                Sel(x, A, "Webs/A");
                // The site map includes the sub web but no files. The All variant adds File
                // elements with web-relative URLs.
                Assert.Contains("<Web Title=\"Sub\"", Export(x, "mnuExportSitemap_Click"));
                Assert.DoesNotContain("<File", Export(x, "mnuExportSitemap_Click"));
                Assert.Contains("<File Url=\"Docs/a.txt\" />", Export(x, "mnuExportSitemapAll_Click"));
                Assert.Contains("<NavigationNode Title=\"Jobs\"", Export(x, "mnuExportNavigationSchema_Click"));
                Assert.Contains("<RoleDefinition Name=\"Full Control\"", Export(x, "mnuExportBasePermissionXml_Click"));
                // Feature definitions appear with their DisplayName as Title and their scope.
                Assert.Contains("Title=\"Branding\" Scope=\"Web\"", Export(x, "mnuExportFeaturesXML_Click"));
                Sel(x, A, "Webs/A/SPList/Jobs");
                // Jobs' view schema includes the All Items view.
                Assert.Contains("DisplayName=\"All Items\"", Export(x, "mnuExportListViewSchema_Click"));
                // SaveExportFile writes the document; a write error is shown; a cancelled dialog writes nothing.
                string path = Temp(".xml");
                x.SaveExportFile(path, Xml("<Elements><Field Name='X'/></Elements>"));
                Assert.Equal(new[] { "Field X" }, Children(File.ReadAllText(path)));
                // A path under an existing file cannot be written. The error appears in a
                // MessageBoxForm, and Answering returns the type names of the forms shown.
                Assert.Equal(new[] { "MessageBoxForm" }, Ui.Answering(f => DialogResult.OK, () => x.SaveExportFile(Path.Combine(path, "x"), Xml("<E/>")), x.FindForm()));
                // Cancelling the save DialogForm shows no further form.
                Assert.Equal(new[] { "DialogForm" }, Ui.Answering(f => DialogResult.Cancel, () => Ui.Call(x, "mnuExportListViewSchema_Click", x, EventArgs.Empty), x.FindForm()));
            });
        }

        [Fact]
        public void TheMenuShowsExportAndImportEntriesWhereTheyAct()
        {
            With(x =>
            {
                TreeView tree = Ui.Field<TreeView>(x, "treeView");
                foreach (string entry in new[] { "Columns/Demo/Status|mnuExportColumnsOnly", "Columns/Demo|mnuExportColumnsOnly", "Content Types/Demo Types/Job|mnuExportContentTypesOnly",
                    "Content Types/Demo Types|miExportContentTypesFromSite", "Webs/A|mnuExportAllWebLists", "Webs/A|mnuExportAllSubwebLists", "Webs/A/SPList/Jobs|miExportListItem",
                    "Columns|miImportColumns", "Content Types|miExportContentTypesFromWeb", "Content Types|miImportContentTypes", "Webs/A/SPList|mnuImportListSchemaXML" })
                {
                    string[] parts = entry.Split('|');
                    // Cleared on each pass so the assert proves that this right click set a menu
                    // again.
                    tree.ContextMenuStrip = null;
                    Ui.Call(x, "tvSiteExplorer_NodeMouseClick", tree, new TreeNodeMouseClickEventArgs(At(x, A, parts[0]), MouseButtons.Right, 1, 0, 0));
                    ToolStripItem item = Ui.Field<ToolStripItem>(x, parts[1]);
                    // The entry is the assert message, so a failure names the node and the menu
                    // item.
                    Assert.True(item.Available && item.Enabled && tree.ContextMenuStrip != null, entry);
                }
            });
        }

        [Fact]
        public void RoundTripIntoAnotherSiteAfterAPreviewThatChangesNothing()
        {
            With(x =>
            {
                string[] files = ExportFromA(x);
                List<string> events = new List<string>();
                // Each event records its kind and the first child element of its document.
                x.OnImportPreview += (s, e) => events.Add("preview " + e.Data.DocumentElement.FirstChild.Name);
                x.OnImport += (s, e) => events.Add("import " + e.Data.DocumentElement.FirstChild.Name);
                x.RefreshTree(B);
                foreach (string[] target in new[] { new[] { "Columns", files[0] }, new[] { "Webs/B/SPList", files[2] } })
                {
                    Sel(x, B, target[0]);
                    // Import(true) on the Columns and SPList nodes reads a file but, as the assert
                    // below shows, adds nothing.
                    Ui.Answering(Ui.FileName(target[1]), () => x.Import(true), x.FindForm());
                }
                On(x, B, "Content Types", "miImportContentType_Click", files[1]);
                SPWeb web = new SPSite(B).RootWeb;
                // After these steps b still has no Status column, no Job type and no Jobs list.
                Assert.Equal(new[] { false, false, false }, new[] { web.Fields.ContainsField("Status"), web.ContentTypes["Job"] != null, web.Lists.Cast<SPList>().Any(l => l.Title == "Jobs") });
                On(x, B, "Columns", "miImportColumns_Click", files[0]);
                On(x, B, "Content Types", "miContentTypesFromWebToClipboard_Click", files[1]);
                On(x, B, "Webs/B/SPList", "mnuImportListSchemaXML_Click", files[2]);
                // The CSV import reports how many items it added to the target list.
                Assert.Equal(new[] { "2 items added to Jobs." }, On(x, B, "Webs/B/SPList/Jobs", "mnuImportListItemsCSV_Click", files[3]));
                // Only the content type handlers raised events: the preview step first, then the
                // import.
                Assert.Equal(new[] { "preview ContentType", "import ContentType" }, events);
                // Parents resolve by name in b: Job's parent is Item and Early Job's parent is
                // Job.
                Assert.Equal("Item Job", web.ContentTypes["Job"].Parent.Name + " " + web.ContentTypes["Early Job"].Parent.Name);
                // Job's field link uses the ID of the Status column created in b.
                Assert.NotNull(web.ContentTypes["Job"].FieldLinks[web.Fields["Status"].Id]);
                Assert.Equal("Open: Open Done", Choices(web.Fields["Status"]));
                SPList jobs = web.Lists["Jobs"];
                Assert.True(jobs.EnableVersioning && jobs.ContentTypesEnabled);
                // The imported list carries Item, Folder and Job, in that order.
                Assert.Equal(new[] { "Item", "Folder", "Job" }, jobs.ContentTypes.Cast<SPContentType>().Select(c => c.Name));
                // Item 2 comes back with an empty Status, hence the trailing space.
                Assert.Equal(new[] { "One Open", "Two, \"2\" " }, jobs.Items.Cast<SPListItem>().Select(i => i.Title + " " + i["Status"]));
            });
        }

        [Theory]
        [InlineData("mnuExportContentTypesUsingSchemaXML_Click", "mnuImportContentTypesUsingSchemaXML_Click")]
        [InlineData("mnuExportContentTypesUsingSimpleXML_Click", "mnuImportContentTypesUsingSimpleXML_Click")]
        public void ContentTypesImportFromTheFormatTheirEntrysExportWrites(string export, string import)
        {
            With(x =>
            {
                // Each export format is read by its own import handler, and a successful import
                // shows no forms.
                Assert.Empty(On(x, B, "Content Types", import, ExportToB(x, "Content Types/Demo Types", export)));
                SPWeb web = new SPSite(B).RootWeb;
                Assert.Equal("Item Job", web.ContentTypes["Job"].Parent.Name + " " + web.ContentTypes["Early Job"].Parent.Name);
            });
        }

        [Fact]
        public void ListSchemaXmlImportCreatesTheListWithTheFieldsOfItsSchema()
        {
            With(x =>
            {
                Assert.Empty(On(x, B, "Webs/B/SPList", "mnuImportListSchemaXML_Click", ExportToB(x, "Webs/A/SPList/Jobs", "mnuExportListSchemaXML_Click")));
                SPList jobs = new SPSite(B).RootWeb.Lists["Jobs"];
                // Template 100 in the schema creates a generic list.
                Assert.Equal(SPListTemplateType.GenericList, jobs.BaseTemplate);
                Assert.True(jobs.Fields.ContainsField("Status") && jobs.Fields.ContainsField("Note"));
                // The imported choice column keeps its default and its choices.
                Assert.Equal("Open: Open Done", Choices(jobs.Fields["Status"]));
            });
        }

        [Fact]
        public void ListByColumnsImportAddsTheColumnsTheListLacksAndReportsTheOthers()
        {
            With(x =>
            {
                List<string> shown = On(x, B, "Webs/B/SPList/Inbox", "mnuImportListByColumns_Click", ExportToB(x, "Webs/A/SPList/Jobs", "mnuExportListByColumns_Click"));
                // Title already exists on Inbox. The message quotes the field XML and ends with
                // the duplicate text.
                Assert.Contains(shown, t => t.StartsWith("Column '<Field") && t.Contains("Name=\"Title\"") && t.EndsWith("duplicate column already exists."));
                SPList inbox = new SPSite(B).RootWeb.Lists["Inbox"];
                Assert.True(inbox.Fields.ContainsField("Status") && inbox.Fields.ContainsField("Note"));
                // The duplicate Title is not added a second time.
                Assert.Equal(1, inbox.Fields.Cast<SPField>().Count(f => f.InternalName == "Title"));
            });
        }

        [Fact]
        public void LookupColumnIsImportedOntoTheListPickedInTheDialog()
        {
            With(x =>
            {
                string nested = Temp(".xml"), plain = Temp(".xml");
                // Expands the list's Columns node so that the Note child exists to select.
                Click(x, At(x, A, "Webs/A/SPList/Jobs/Columns"));
                Sel(x, A, "Webs/A/SPList/Jobs/Columns/Note");
                // The export asks a question. Yes gives a file with a nested Lookup element,
                // checked below, and No gives the plain one.
                Run(x, "mnuExportColumnsOnly_Click", f => DialogResult.Yes, nested);
                Run(x, "mnuExportColumnsOnly_Click", f => DialogResult.No, plain);
                Assert.Contains("<Lookup ", File.ReadAllText(nested));
                // Each target is the node to import at, the file to import, and the list to pick
                // as the lookup target.
                foreach (string[] target in new[] { new[] { "Webs/A/Sub Sites/Sub/Columns", nested, "SubList" }, new[] { "Webs/A/Columns", plain, "Notes" } })
                {
                    Sel(x, A, target[0]);
                    Assert.Equal(new[] { "Select lookup list" }, Run(x, "miImportColumns_Click", f =>
                    {
                        // Forms without a list box, such as message boxes, just get OK.
                        ListBox lists = f.Controls.OfType<ListBox>().FirstOrDefault();
                        if (lists == null) return DialogResult.OK;
                        lists.SelectedItem = lists.Items.Cast<SPList>().First(l => l.Title == target[2]);
                        f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                        return DialogResult.OK;
                    }, target[1]));
                }
                SPWeb web = new SPSite(A).RootWeb, sub = web.Webs["sub"];
                // Each lookup points at the list chosen in the dialog, in its own web, not at the
                // source's Notes list.
                Assert.Equal(sub.Lists["SubList"].ID, new Guid(((SPFieldLookup)sub.Fields["Note"]).LookupList));
                Assert.Equal(web.Lists["Notes"].ID, new Guid(((SPFieldLookup)web.Fields["Note"]).LookupList));
            });
        }

        [Fact]
        public void ItemsAreImportedFromCsvOrXmlAndAnotherFileAddsNone()
        {
            With(x =>
            {
                string cross = Temp(".xml"), csv = Temp(".csv");
                On(x, A, "Webs/A/SPList/Jobs", "mnuExportListAll_Click", cross);
                Run(x, "mnuExportListItemsCSV_Click", csv);
                // The list-all XML export is read by the simple XML item importer, which adds both
                // items to Notes.
                Assert.Equal(new[] { "2 items added to Notes." }, On(x, A, "Webs/A/SPList/Notes", "mnuImportListItemsSimpleXML_Click", cross));
                Assert.Equal(new[] { "2 items added to Notes." }, Run(x, "mnuImportListItemsCSV_Click", csv));
                // The CSV importer finds none of Notes' column names in an XML file, so it adds
                // nothing.
                Assert.Equal(new[] { "The file names no column of Notes." }, Run(x, "mnuImportListItemsCSV_Click", cross));
                // The XML importer's parse error message is shown for CSV text.
                Assert.StartsWith("Data at the root level is invalid", Run(x, "mnuImportListItemsSimpleXML_Click", csv).Single());
                // Only the two successful imports added items.
                Assert.Equal(new[] { "One", "Two, \"2\"", "One", "Two, \"2\"" }, new SPSite(A).RootWeb.Lists["Notes"].Items.Cast<SPListItem>().Select(i => i.Title));
            });
        }

        [Fact]
        public void WrongFileOrDuplicateGivesTheImportsMessageAndChangesNothing()
        {
            With(x =>
            {
                string[] files = ExportFromA(x);
                string wrong = Temp(".xml");
                // A view schema file is used as a file of the wrong kind for the imports below.
                Run(x, "mnuExportListViewSchema_Click", wrong);
                SPWeb web = new SPSite(A).RootWeb;
                int fields = web.Fields.Count;
                // The column import rejects a root element it does not support.
                Assert.Equal(new[] { "xml file does not contain the supported root-node." }, On(x, A, "Columns", "miImportColumns_Click", wrong));
                // Importing site a's own columns back into site a reports each one as a duplicate.
                Assert.EndsWith("' cannot be imported, duplicate column already exists.", Run(x, "miImportColumns_Click", files[0]).Single());
                Assert.Contains("A content type with the name \"Job\" already exists.", On(x, A, "Content Types", "mnuImportContentTypesUsingSimpleXML_Click", files[1])[0]);
                // The by-columns import at the SPList node fails with this message (spelling as
                // shown).
                Assert.Contains("Unable to create a list defintion", On(x, A, "Webs/A/SPList", "mnuImportListByColumns_Click", files[2]).Single());
                // Field count unchanged, and still exactly one Job type and one Jobs list.
                Assert.Equal(new[] { fields, 1, 1 }, new[] { web.Fields.Count, web.ContentTypes.Count(c => c.Name == "Job"), web.Lists.Count(l => l.Title == "Jobs") });
            });
        }
    }
}
