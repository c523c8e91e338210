/*
 * Builds CAML query strings (view fields, query, lists, webs) from SharePoint lists or webs
 * supplied by the caller, then either hands them back or runs them and shows the rows. The caller
 * fills SPLists or SPWebs before the form loads. Load picks list mode when SPLists is non-empty
 * and web mode otherwise, and the selection handlers fill the field pickers that Add Field, Add
 * Logic and the mapping buttons write from. On Execute, cmdExecute_Click copies the control values
 * into the private fields behind the properties, then hides with DialogResult.OK or runs
 * ExecuteSimpleQuery (SPSiteDataQuery when the cross-site box is checked, SPQuery otherwise) or
 * ExecuteLinkedQuery. A linked query opens a second instance of this form with the first one's
 * result table, runs its own list query, and joins the two tables through mapped column pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using static MOSSControls.WrapperClasses;

namespace MOSSControls
{
    public partial class DialogCAMLQueryForm : Form
    {
        #region Enumerations

        /// <summary>
        /// Read only in Load, where SPSiteDataQuery checks the cross-site box and SPQuery clears
        /// it; the field below defaults to SPSiteDataQuery, so the box starts checked unless the
        /// caller sets SPQuery first.
        /// </summary>
        public enum QueryTypeEnum
        {
            SPQuery,
            SPSiteDataQuery,
        }

        #endregion

        #region Variable Declarations

        /// <summary>
        /// Set by cmdExecute_Click when Execute is pressed while a query runs. It is read only in
        /// ExecuteLinkedQuery's row loop, because all querying runs on the UI thread and a second
        /// click is handled only during Application.DoEvents there.
        /// </summary>
        protected bool cancelQuery = false;
        /// <summary>
        /// Set by ExecuteSimpleQuery and ExecuteLinkedQuery. While it is true, the Execute button
        /// (relabelled "Cancel") only requests cancellation. The finally blocks in cmdExecute_Click
        /// clear it even when a query throws.
        /// </summary>
        protected bool queryStarted = false;
        /// <summary>
        /// Holds the parsed query text from the last Execute; it is only used to find a Where
        /// element.
        /// </summary>
        protected XmlDocument doc = null;

        // List of possible ListIDs
        private List<SPList> _spLists = new List<SPList>();
        // List of possible WebIDs
        private List<SPWeb> _spWebs = new List<SPWeb>();

        // ExecuteQuery True/False
        private bool _executeQuery;
        // Query
        private string _query;
        // ViewFields
        private string _viewFields;
        // Lists
        private string _lists;
        // Webs
        private string _webs;
        // ViewAttributes
        private string _viewAttributes;
        // IsRecursiveQuery
        private bool _isRecursiveQuery;
        // QueryType
        private QueryTypeEnum _QueryType = QueryTypeEnum.SPSiteDataQuery;
        // Linked Query Datasource
        private DataTable _linkedQueryDataSource;
        // Linked Query Fields
        private List<string> _linkedQueryFields = new List<string>();
        // Linked Query toggle
        private bool _linkedQuery;
        // Linked Query Title
        private string _linkedQueryTitle;
        // Linked Query is parent table
        private bool _linkedQueryIsParentTable;
        // Linked Query is join
        private bool _linkedQueryIsJoin;
        // Fields wrapper list
        private List<FieldWrapper> _fieldsWrapperList;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Default .ctor
        /// </summary>
        public DialogCAMLQueryForm()
        {
            // Only builds and wires the controls. Nothing is loaded from SharePoint until Load
            // runs, so SPLists, SPWebs and the other settings must be filled between construction
            // and showing the form.
            InitializeComponent();
        }

        #endregion

        #region Public Property Accessor(s)

        /// <summary>
        /// Gets the SPLists
        /// </summary>
        public List<SPList> SPLists
        {
            // Returns the live list, so callers add to it directly, as cmdLaunchFieldsDialog_Click
            // does with AddRange. When it has at least one entry it takes priority over SPWebs in
            // Load.
            get { return _spLists; }
        }

        /// <summary>
        /// Gets the SPWebs
        /// </summary>
        public List<SPWeb> SPWebs
        {
            // Used by Load only when SPLists is empty; each entry becomes an item of the web
            // combo.
            get { return _spWebs; }
        }

        /// <summary>
        /// Gets and Sets the boolean which determines if the query should
        /// be executed or whether it should be return to the caller.
        /// </summary>
        public bool ExecuteQuery
        {
            // When false, Load hides the result tabs and Execute returns the query to the caller
            // with DialogResult.OK instead of running it.
            get { return _executeQuery; }
            set { _executeQuery = value; }
        }

        /// <summary>
        /// Gets the Query
        /// </summary>
        public string Query
        {
            // Null until Execute is first clicked. Afterwards it is the trimmed text without
            // carriage returns or tabs, reduced to its Where element when one is found.
            get { return _query; }
        }

        /// <summary>
        /// Gets the ViewFields
        /// </summary>
        public string ViewFields
        {
            // Set on each Execute from the view-fields box, with carriage returns and tabs removed
            // and the text trimmed.
            get { return _viewFields; }
        }

        /// <summary>
        /// Gets the Lists
        /// </summary>
        public string Lists
        {
            // Either a Lists element naming the selected list by ID (list mode) or the web-mode
            // combo text. It keeps its old value when neither a list nor a web is selected.
            get { return _lists; }
        }

        /// <summary>
        /// Gets the Webs
        /// </summary>
        public string Webs
        {
            // Set only when a web item is selected; it then holds the scope combo text, which may
            // be empty.
            get { return _webs; }
        }

        /// <summary>
        /// Gets the ViewAttributes
        /// </summary>
        public string ViewAttributes
        {
            // Assigned only when a non-cross-site query runs with Recursive checked, and never
            // cleared afterwards.
            get { return _viewAttributes; }
        }

        /// <summary>
        /// Gets the boolean which determines if the query is recursive or not
        /// </summary>
        public bool IsRecursiveQuery
        {
            // Copied from the Recursive box on every Execute, whether or not the query runs.
            get { return _isRecursiveQuery; }
        }

        /// <summary>
        /// Gets or Sets the QueryType
        /// </summary>
        public QueryTypeEnum QueryType
        {
            // Only read during Load, so setting it after the form has loaded has no effect on the
            // checkbox.
            get { return _QueryType; }
            set { _QueryType = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query datasource
        /// </summary>
        public DataTable LinkedQueryDataSource
        {
            // The result table of the dialog that launched this one. ExecuteLinkedQuery renames it
            // and merges a copy of it as the child table; it must have rows or the linked query
            // does nothing.
            get { return _linkedQueryDataSource; }
            set { _linkedQueryDataSource = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query fields
        /// </summary>
        public List<string> LinkedQueryFields
        {
            // Column names of the linked source to copy into this dialog's results. Load also
            // offers each one as a "<name>" value and as a mapping choice.
            get { return _linkedQueryFields; }
            set { _linkedQueryFields = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query toggle
        /// </summary>
        public bool LinkedQuery
        {
            // When true, Load marks the title and enables mapping, and Execute in list mode runs
            // ExecuteLinkedQuery instead of a plain query.
            get { return _linkedQuery; }
            set { _linkedQuery = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query title
        /// </summary>
        public string LinkedQueryTitle
        {
            // Prefix for the copied columns: with the default "Linked_" and a linked field
            // "Title", the added column is "Linked_Title".
            get { return _linkedQueryTitle; }
            set { _linkedQueryTitle = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query is parent table toggle
        /// </summary>
        public bool LinkedQueryIsParentTable
        {
            // Chooses the direction of the relation built in ExecuteLinkedQuery and therefore
            // whether GetChildRows or GetParentRows finds the matching rows.
            get { return _linkedQueryIsParentTable; }
            set { _linkedQueryIsParentTable = value; }
        }

        /// <summary>
        /// Gets or Sets the linked query is join toggle
        /// </summary>
        public bool LinkedQueryIsJoin
        {
            get { return _linkedQueryIsJoin; }
            set { _linkedQueryIsJoin = value; }
        }

        /// <summary>
        /// Gets or Sets the fields wrapper list
        /// </summary>
        public List<FieldWrapper> FieldsWrapperList
        {
            // When non-empty, selecting a web fills both field pickers from these wrappers instead
            // of the web's AvailableFields.
            get { return _fieldsWrapperList; }
            set { _fieldsWrapperList = value; }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Esc also triggers this, because the form's CancelButton is this button.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Close form
            this.DialogResult = DialogResult.Cancel;
            // Hiding rather than closing keeps the form and its properties readable by the caller
            // after the dialog returns.
            this.Hide();
        }

        /// <summary>
        /// Has two roles. While a query runs, it only flags cancellation. Otherwise it copies the
        /// text boxes and combos into the private fields, then runs the query or returns it to the
        /// caller.
        /// </summary>
        private void cmdExecute_Click(object sender, EventArgs e)
        {
            if (true == queryStarted)
            {
                cancelQuery = true;
            }
            else
            {
                // Get the query
                _query = txtQuery.Text
                        .Replace("\r", string.Empty)
                        .Replace("\t", string.Empty)
                        .Trim();

                // Check if 'Query' is not wrapped in 'Where' or 'OrderBy' tags and wrap accordingly
                doc = new XmlDocument();
                // XPath prefix for the Where lookup: empty when the text parses as it stands,
                // "/Where" when it had to be wrapped.
                string querySuffix = string.Empty;
                try
                {
                    // Fails for text with more than one root element, for example
                    // "<Where>…</Where><OrderBy>…</OrderBy>", and for empty text.
                    doc.LoadXml(_query);
                }
                catch (Exception)
                {
                    // Wrapping gives one root element. The OrderBy example becomes
                    // "<Where><Where>…</Where><OrderBy>…</OrderBy></Where>", and "/Where/Where"
                    // then selects only the inner Where. Empty text becomes "<Where></Where>",
                    // where nothing is found and _query stays empty.
                    doc.LoadXml("<Where>" + _query + "</Where>");
                    querySuffix = "/Where";
                }

                // Keep the 'Where' element if it exists, without what follows it
                XmlNode childNode = doc.SelectSingleNode(querySuffix + "/Where");
                // With no Where element, _query keeps the cleaned text as typed. A lone
                // "<Eq>…</Eq>" therefore passes through without a Where around it.
                if (null != childNode)
                {
                    // OuterXml drops any sibling such as OrderBy, so only the filter reaches the
                    // query objects.
                    _query = childNode.OuterXml;
                }

                // Get the view fields
                _viewFields = txtViewFields.Text
                        .Replace("\r", string.Empty)
                        .Replace("\t", string.Empty)
                        .Trim();

                // Webs takes the scope element from cmbWebsScope, such as "<Webs Scope=\"Recursive\"
                // />", and not the selected web. It is set only when a web is selected and
                // otherwise keeps its earlier value.
                if (null != cmbWebs.SelectedItem)
                    _webs = cmbWebsScope.Text;

                // Taken on every Execute. ExecuteSimpleQuery itself reads the checkbox directly,
                // not this field.
                _isRecursiveQuery = chkRecursive.Checked;

                // A selected list gives a Lists element that names the list by its ID. In web mode
                // the combo text, such as "<Tasks>", is used as typed.
                if (null != cmbLists.SelectedItem && cmbLists.SelectedItem is SPList)
                {
                    // In list mode the list is named by its ID, for example <Lists><List ID="…"
                    // /></Lists>, which scopes the site data query to that one list.
                    _lists = string.Format("<Lists><List ID=\"{0}\" /></Lists>", ((SPList)cmbLists.SelectedItem).ID);
                }
                else if (null != cmbWebs.SelectedItem && cmbWebs.SelectedItem is SPWeb)
                {
                    _lists = cmbLists.Text;
                }

                // The query strings above are gathered in both branches, so a returned query and
                // an executed one see the same values.
                if (_executeQuery)
                {
                    // List mode is tested first. Web mode is reached only when the list combo
                    // holds strings, which is the case when Load bound the web combo instead.
                    if (null != cmbLists.SelectedItem && cmbLists.SelectedItem is SPList)
                    {
                        // Execute the query
                        try
                        {
                            this.Cursor = Cursors.WaitCursor;
                            // Relabelling lets the next click reach the queryStarted branch above
                            // and request cancellation.
                            cmdExecute.Text = "Cancel";

                            // A linked query is possible only here, in list mode, because Load
                            // disables the linked-query group in web mode.
                            if (true == this.LinkedQuery)
                                this.ExecuteLinkedQuery((SPList)cmbLists.SelectedItem);
                            else
                                this.ExecuteSimpleQuery((SPList)cmbLists.SelectedItem, true);
                        }
                        catch (Exception ex)
                        {
                            // Alert the user that something unexpected has occurred.
                            MessageBox.Show(ex.ToString());
                        }
                        finally
                        {
                            // Runs after success, failure or cancellation, so the button, cursor
                            // and both flags always return to their idle state.
                            cmdExecute.Text = "Execute";
                            this.Cursor = Cursors.Default;
                            queryStarted = false;
                            cancelQuery = false;
                        }
                    }
                    else if (null != cmbWebs.SelectedItem && cmbWebs.SelectedItem is SPWeb)
                    {
                        // Execute the query
                        try
                        {
                            this.Cursor = Cursors.WaitCursor;
                            cmdExecute.Text = "Cancel";
                            // In web mode only the cross-site path uses the web passed here; the
                            // list-query path needs a list.
                            this.ExecuteSimpleQuery((SPWeb)cmbWebs.SelectedItem, true);
                        }
                        catch (Exception ex)
                        {
                            // Alert the user that something unexpected has occurred.
                            MessageBox.Show(ex.ToString());
                        }
                        finally
                        {
                            cmdExecute.Text = "Execute";
                            this.Cursor = Cursors.Default;
                            queryStarted = false;
                            cancelQuery = false;
                        }
                    }
                }
                else
                {
                    // Return query to caller
                    this.DialogResult = DialogResult.OK;
                    this.Hide();
                }
            }
        }

        private void DialogCAMLQueryForm_Load(object sender, EventArgs e)
        {
            // The checkbox, not QueryType, decides the query kind at run time, so the user can
            // still change it unless it is disabled below.
            radCrossSiteQry.Checked = this.QueryType == QueryTypeEnum.SPSiteDataQuery ? true : false;

            // Hide query execution features if true == !_executeQuery
            if (false == _executeQuery)
            {
                // Shrinks the form by the tab control's height so the hidden results area leaves
                // no empty space.
                this.Height -= tabBottomTabs.Height;
                tabBottomTabs.Visible = false;
                radCrossSiteQry.Enabled = false;
            }

            // Populate dialog combo boxes
            if (null != _spLists
                && _spLists.Count > 0)
            {
                // Binding selects the first list and raises cmbLists_SelectedIndexChanged, which
                // fills cmbFields before the linked-query code below reads it.
                cmbLists.DataSource = _spLists;

                // In list mode the web and scope combos stay unused, so Execute leaves Webs at its
                // previous value.
                cmbWebs.Enabled = false;
                cmbWebsScope.Enabled = false;
            }
            else if (null != _spWebs
                    && _spWebs.Count > 0)
            {
                cmbWebs.DataSource = _spWebs;
                // The first scope entry is empty, so Webs starts as an empty string until another
                // scope is chosen.
                cmbWebsScope.SelectedIndex = 0;

                // These string entries are not SPList objects, so the list-only branches skip them
                // and Execute passes the chosen text as Lists.
                cmbLists.Items.Add("<Events>");
                cmbLists.Items.Add("<Files>");
                cmbLists.Items.Add("<Links>");
                cmbLists.Items.Add("<Tasks>");
                cmbLists.Items.Add("<Queues>");

                // Recursive, cross-site toggling and linked queries need a list, so they are
                // switched off in web mode.
                chkRecursive.Enabled = false;
                radCrossSiteQry.Enabled = false;
                grpBoxLinkedQuery.Enabled = false;
            }

            // Starts on the first relation, "<GreaterThan>", so Add Logic always has a relation to
            // parse.
            cmbFieldRelation.SelectedIndex = 0;

            // If Linked Query is toggled on,
            // populate fields wrapper and add mapping options
            if (true == this.LinkedQuery)
            {
                this.Text = this.Text + " - Linked Table";
                foreach (string fieldInternalName in _linkedQueryFields)
                {
                    // Offering "<name>" as a value lets Add Logic write the linked field's name as
                    // the comparison value.
                    cmbFieldValue.Items.Add(string.Format("<{0}>", fieldInternalName));
                    lstBoxLinkedField.Items.Add(fieldInternalName);
                }

                // Reads the items added by the list-selection event during binding; each must be a
                // FieldWrapper or the cast in the loop throws.
                foreach (FieldWrapper fw in cmbFields.Items)
                {
                    lstBoxField.Items.Add(fw);
                }

                // Opens the mapping tab, because a linked query needs at least one mapping to join
                // anything.
                tabBottomTabs.SelectedTab = tabBottomTabs.TabPages["tabMapFields"];
            }
            else
            {
                // Mapping only matters for a linked query, so the group stays disabled for
                // ordinary queries.
                grpBoxMapFields.Enabled = false;
            }
        }

        /// <summary>
        /// Ignores string items from web mode. For a real list, both field pickers are rebuilt from
        /// that list's fields, labelled according to the internal-name checkbox.
        /// </summary>
        private void cmbLists_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null != cmbLists.SelectedItem && cmbLists.SelectedItem is SPList)
            {
                // Populate the cmbFields box with fields list from the chosen list
                SPList tmpList = (SPList)cmbLists.SelectedItem;

                // Clear controls of items
                cmbFields.Items.Clear();
                lstBoxField.Items.Clear();

                foreach (SPField tmpField in tmpList.Fields)
                {
                    // Separate wrapper objects go to each control, so changing one control's items
                    // never touches the other's.
                    cmbFields.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                    lstBoxField.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                }
                // Setting Sorted after the items are added sorts the existing entries by their
                // display text.
                cmbFields.Sorted = true;
            }
        }

        /// <summary>
        /// The cast assumes an SPWeb item, which holds while the combo is bound to SPWebs in web
        /// mode.
        /// </summary>
        private void cmbWebs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null != cmbWebs.SelectedItem)
            {
                // Populate the cmbFields box with fields list from the chosen list
                SPWeb tmpWeb = (SPWeb)cmbWebs.SelectedItem;

                // Clear controls of items
                cmbFields.Items.Clear();
                lstBoxField.Items.Clear();

                // A caller-supplied wrapper list replaces the web's own field collection. The same
                // wrapper instances are shared by both controls.
                if (null != _fieldsWrapperList && _fieldsWrapperList.Count > 0)
                {
                    FieldWrapper[] fwArray = _fieldsWrapperList.ToArray();
                    cmbFields.Items.AddRange(fwArray);
                    lstBoxField.Items.AddRange(fwArray);
                }
                else
                {
                    foreach (SPField tmpField in tmpWeb.AvailableFields)
                    {
                        cmbFields.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                        lstBoxField.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                    }
                }

                cmbFields.Sorted = true;
            }
        }

        /// <summary>
        /// Adds a FieldRef for the selected field unless its internal name already appears anywhere
        /// in the text. This is a plain substring test, so "Title" is skipped when "LinkTitle" is
        /// already present.
        /// </summary>
        private void cmdAddField_Click(object sender, EventArgs e)
        {
            // Append the selected column to the view fields
            if (null != cmbFields.SelectedItem
                && -1 == txtViewFields.Text.IndexOf(((FieldWrapper)cmbFields.SelectedItem).Field.InternalName))
            {
                // Each FieldRef starts on a new line, so the first one follows a leading newline.
                // Execute's Trim removes that newline.
                txtViewFields.Text = string.Format("{0}{1}<FieldRef Name=\'{2}\' />",
                                        txtViewFields.Text,
                                        System.Environment.NewLine,
                                        ((FieldWrapper)cmbFields.SelectedItem).Field.InternalName);
            }
        }

        /// <summary>
        /// Builds one CAML comparison for the selected field, relation and value, and adds it to
        /// the query text.
        /// </summary>
        private void cmdAddLogic_Click(object sender, EventArgs e)
        {
            if (null != cmbFields.SelectedItem)
            {
                // Get the operation name
                int startIndex = cmbFieldRelation.Text.IndexOf("<") + 1;
                int endIndex = cmbFieldRelation.Text.IndexOf(">");
                // Strips the angle brackets: for "<GreaterThanOrEqual>", start is 1 and end is 19,
                // so the 18 characters give "GreaterThanOrEqual".
                string relationName = cmbFieldRelation.Text.Substring(startIndex, endIndex - startIndex);

                // Get the operation
                string operationString = null;
                string fieldValueType = string.Empty;
                string fieldValueString = cmbFieldValue.Text;

                // Only DateTime fields get special treatment; every other type passes the value
                // through as typed.
                switch (((FieldWrapper)cmbFields.SelectedItem).Field.TypeAsString)
                {
                    case "DateTime":
                        // The leading space lets this attribute be appended directly after the
                        // Type attribute in the format string below.
                        fieldValueType = " IncludeTimeValue=\"false\"";
                        DateTime dtTmp;
                        if (true == DateTime.TryParse(fieldValueString, out dtTmp))
                        {
                            // Uses the current culture to parse. Text that does not parse, such as
                            // a "<field>" token, is kept unchanged as the value.
                            fieldValueString = SPUtility.CreateISO8601DateTimeFromSystemDateTime(dtTmp);
                        }
                        break;
                }

                switch (relationName)
                {
                    case "GreaterThan":
                    case "GreaterThanOrEqual":
                    case "LessThan":
                    case "LessThanOrEqual":
                    case "Equal":
                    case "NotEqual":
                    case "BeginsWith":
                    case "Contains":
                        // The element is the relation's CAML name: GreaterThan is Gt, and so on.
                        Dictionary<string, string> camlNames = new Dictionary<string, string> {
                            { "GreaterThan", "Gt" }, { "GreaterThanOrEqual", "Geq" }, { "LessThan", "Lt" }, { "LessThanOrEqual", "Leq" },
                            { "Equal", "Eq" }, { "NotEqual", "Neq" }, { "BeginsWith", "BeginsWith" }, { "Contains", "Contains" } };
                        // For field Title of type Text, relation Equal and value abc, this gives
                        // <Eq><FieldRef Name='Title' /><Value Type='Text'>abc</Value></Eq>.
                        // Placeholder {4} carries the DateTime attribute, or nothing.
                        operationString = string.Format("<{0}><FieldRef Name=\'{1}\' /><Value Type=\'{2}\'{4}>{3}</Value></{0}>",
                            camlNames[relationName],
                            ((FieldWrapper)cmbFields.SelectedItem).Field.InternalName,
                            ((FieldWrapper)cmbFields.SelectedItem).Field.TypeAsString,
                            fieldValueString, fieldValueType);
                        break;
                    case "IsNull":
                    case "IsNotNull":
                        // IsNull and IsNotNull take no value, and their element name is the
                        // relation name itself.
                        operationString = string.Format("<{0}><FieldRef Name=\'{1}\' /></{0}>",
                            relationName, ((FieldWrapper)cmbFields.SelectedItem).Field.InternalName);
                        break;
                }

                // Insert the operation as the first condition of the query's And element, or
                // append it to a query that has none
                if (-1 != txtQuery.Text.IndexOf("<And>"))
                {
                    // Only the first "<And>" counts. "<Where><And><Eq/></And></Where>" becomes
                    // "<Where><And>", a newline, the new condition, then "<Eq/></And></Where>".
                    txtQuery.Text = string.Format("{0}<And>{2}{3}{1}",
                        txtQuery.Text.Substring(0, txtQuery.Text.IndexOf("<And>")),
                        txtQuery.Text.Substring(txtQuery.Text.IndexOf("<And>") + "<And>".Length),
                        Environment.NewLine,
                        operationString);
                }
                else
                    txtQuery.Text = string.Format("{0}{1}{2}", txtQuery.Text, Environment.NewLine, operationString);
            }
        }

        /// <summary>
        /// Opens a second instance of this form as an owned, non-modal window, in list mode with
        /// linked-query settings. The current grid table becomes its linked source.
        /// </summary>
        private void cmdLaunchFieldsDialog_Click(object sender, EventArgs e)
        {
            // Create an instance of the dialog
            DialogCAMLQueryForm dialog = new DialogCAMLQueryForm();
            // Only lists are passed, so the new dialog always opens in list mode. This button sits
            // in the group that Load disables in web mode.
            dialog.SPLists.AddRange(_spLists);
            dialog.ExecuteQuery = true;
            // The as-cast yields null when the grid holds no DataTable; the new dialog's linked
            // query then does nothing.
            dialog.LinkedQueryDataSource = grdSPItems.DataSource as DataTable;
            dialog.LinkedQuery = true;
            dialog.LinkedQueryTitle = txtboxTitle.Text;
            dialog.LinkedQueryIsJoin = chkBoxIsJoin.Checked;
            dialog.LinkedQueryIsParentTable = chkBoxIsParent.Checked;
            // The checked names come from the column list that each successful query refills with
            // its result columns.
            foreach (object selectedItem in chkcmbLinkedQueryFields.CheckedItems)
            {
                if (false == string.IsNullOrEmpty(selectedItem as string))
                    dialog.LinkedQueryFields.Add(selectedItem as string);
            }
            dialog.Show(this);
        }

        protected DataTable ExecuteSimpleQuery(SPList spList, bool bindGrid)
        {
            // List overload: the cross-site path runs against the list's parent web, and the
            // list-query path against the list itself.
            return this.ExecuteSimpleQuery(null, spList, bindGrid);
        }

        protected DataTable ExecuteSimpleQuery(SPWeb spWeb, bool bindGrid)
        {
            // Web overload: only the cross-site path can use it, because the list-query path reads
            // items from a list.
            return this.ExecuteSimpleQuery(spWeb, null, bindGrid);
        }

        /// <summary>
        /// Runs the query from the fields that cmdExecute_Click set and returns the table. With
        /// bindGrid false, as ExecuteLinkedQuery calls it, the grid is left alone and queryStarted
        /// stays set.
        /// </summary>
        protected DataTable ExecuteSimpleQuery(SPWeb spWeb, SPList spList, bool bindGrid)
        {
            // Holds the query results
            DataTable dataTable = null;

            // Holds execution information
            ExecutionData executionData = new ExecutionData();

            queryStarted = true;

            // The checkbox state decides the query kind here, so a change the user made after Load
            // takes effect on the next Execute.
            if (radCrossSiteQry.Checked)
            {
                // Create site data query
                SPSiteDataQuery query = new SPSiteDataQuery();
                // All four strings come from the fields set in cmdExecute_Click; Webs may be null
                // or empty if no web was ever selected.
                query.Query = _query;
                query.Lists = _lists;
                query.Webs = _webs;
                query.ViewFields = _viewFields;

                // The list wins when both are given. The Lists and Webs strings, not the list
                // object, set which lists GetSiteData reads.
                if (null != spList)
                {
                    // The list's ParentWeb belongs to the list, and a web passed in by the caller
                    // to the caller: neither is disposed here.
                    SPWeb listParentWeb = spList.ParentWeb;
                    executionData.StartTime = DateTime.Now;
                    dataTable = listParentWeb.GetSiteData(query);
                    executionData.EndTime = DateTime.Now;
                }
                else if (null != spWeb)
                {
                    executionData.StartTime = DateTime.Now;
                    dataTable = spWeb.GetSiteData(query);
                    executionData.EndTime = DateTime.Now;
                }

                // Written only after GetSiteData returns; if it throws, the log keeps the previous
                // run's text.
                LogQueryInfo(true);
            }
            else
            {
                // Create query
                SPQuery query = new SPQuery();
                query.Query = _query;
                query.ViewFields = _viewFields;
                // Recursive scope is applied only to list queries here; the cross-site path gets
                // its scope from the Webs string.
                if (chkRecursive.Checked)
                {
                    _viewAttributes = "Scope=\"Recursive\"";
                    query.ViewAttributes = _viewAttributes;
                }

                executionData.StartTime = DateTime.Now;
                SPListItemCollection tempSPItems = spList.GetItems(query);
                // The timing covers both the item fetch and the table conversion. A null table is
                // handled by the check below.
                dataTable = tempSPItems.GetDataTable();
                executionData.EndTime = DateTime.Now;

                LogQueryInfo(false);
            }

            if (true == bindGrid)
            {
                // Bind datagrid to returned data
                if (null != dataTable
                    && dataTable.Rows.Count > 0)
                {
                    // The grid then owns this table, and a later linked dialog receives it through
                    // cmdLaunchFieldsDialog_Click.
                    grdSPItems.DataSource = dataTable;
                    lblQueryInfo.Text = string.Format("Query successfully retrieved {0} items in {1}.",
                                                        dataTable.Rows.Count.ToString(),
                                                        executionData.DurationString);

                    // Refilled from the result's columns so that a linked query launched next can
                    // choose among them.
                    chkcmbLinkedQueryFields.Items.Clear();
                    foreach (DataColumn dc in dataTable.Columns)
                    {
                        chkcmbLinkedQueryFields.Items.Add(dc.ColumnName);
                    }

                    tabBottomTabs.SelectedTab = tabResults;
                }
                else
                {
                    MessageBox.Show("No query results to display!");
                }
            }

            // A linked query (bindGrid false) is still running and clears the flag itself.
            if (true == bindGrid)
                queryStarted = false;

            // Return the results
            return dataTable;
        }

        /// <summary>
        /// Runs this dialog's own list query, adds the chosen linked columns, relates its rows to
        /// the launching dialog's table through the mapped pairs, and shows only the rows that
        /// matched. Without a non-empty linked source it returns at once with nothing shown.
        /// </summary>
        protected void ExecuteLinkedQuery(SPList spList)
        {
            if (null != _linkedQueryDataSource
                && _linkedQueryDataSource.Rows.Count > 0)
            {
                queryStarted = true;

                #region Populate datatables
                // Create the relation
                DataSet dsRelation = new DataSet();

                // Create the parent datatable
                DataTable dtParentTable = new DataTable();

                // Create the child datatable
                DataTable dtChildTable = new DataTable();

                // Holds execution information
                ExecutionData executionData = new ExecutionData();

                // Saved so the window title can be restored once the join finishes.
                string thisText = this.Text;
                string origQueryAsString = _query;
                // Unbound run, so the grid still shows the previous results until the join
                // completes.
                dtParentTable = this.ExecuteSimpleQuery(spList, false);
                if (null != dtParentTable)
                {
                    dtParentTable.TableName = "[Parent]";

                    executionData.StartTime = DateTime.Now;
                    // Lets the window repaint and handle clicks, including the Cancel click
                    // checked in the row loop.
                    Application.DoEvents();

                    foreach (string selectedLinkedField in _linkedQueryFields)
                    {
                        if (true == _linkedQueryDataSource.Columns.Contains(selectedLinkedField))
                        {
                            // One string column is added per chosen linked field that exists in
                            // the source, for example "Linked_Title".
                            dtParentTable.Columns.Add(_linkedQueryTitle + selectedLinkedField);
                            Application.DoEvents();
                        }
                    }

                    dsRelation.Tables.Add(dtParentTable);
                    // This renames the launching dialog's own table object, which is the same
                    // reference.
                    _linkedQueryDataSource.TableName = "[Child]";

                    // Merge adds a copy of the linked table to the set as "[Child]". Later lookups
                    // by that name read the copy, not the original.
                    dsRelation.Merge(_linkedQueryDataSource);

                    #endregion

                    // The valid mappings make one relation named "LinkedRelations" on all their
                    // columns, rebuilt as each is added. Passing false creates no constraints, so
                    // the key columns need not be unique.
                    List<DataColumn> parentColumns = new List<DataColumn>(), childColumns = new List<DataColumn>();
                    // Each item was added by cmdMapField_Click and pairs a column of this query
                    // with a column of the linked source.
                    foreach (MappedFieldWrapper mappedFieldWrapperItem in lstBoxMaps.Items)
                    {
                        // Add the relation
                        if (true == dtParentTable.Columns.Contains(mappedFieldWrapperItem.DataSourceField)
                            && true == dsRelation.Tables["[Child]"].Columns.Contains(mappedFieldWrapperItem.LinkedDataSourceField))
                        {
                            // With the parent-table option set, the linked source is the parent
                            // side of the relation. GetChildRows below then returns the matching
                            // rows of this query's table; without it, GetParentRows does.
                            parentColumns.Add(dtParentTable.Columns[mappedFieldWrapperItem.DataSourceField]);
                            // Paired columns must have matching data types, or adding the relation
                            // throws; cmdExecute_Click then reports the exception. With mappings
                            // A→X then B→Y, the relation is rebuilt over [A,B] and [X,Y].
                            childColumns.Add(dsRelation.Tables["[Child]"].Columns[mappedFieldWrapperItem.LinkedDataSourceField]);
                            if (dsRelation.Relations.Contains("LinkedRelations"))
                                dsRelation.Relations.Remove("LinkedRelations");
                            if (true == _linkedQueryIsParentTable)
                                dsRelation.Relations.Add("LinkedRelations",
                                    childColumns.ToArray(),
                                    parentColumns.ToArray(),
                                    false);
                            else
                                dsRelation.Relations.Add("LinkedRelations",
                                    parentColumns.ToArray(),
                                    childColumns.ToArray(),
                                    false);
                        }
                        else
                        {
                            if (false == dtParentTable.Columns.Contains(mappedFieldWrapperItem.DataSourceField))
                                MessageBox.Show(string.Format("Parent table does not contain column {0}.", mappedFieldWrapperItem.DataSourceField));

                            if (false == dsRelation.Tables["[Child]"].Columns.Contains(mappedFieldWrapperItem.LinkedDataSourceField))
                                MessageBox.Show(string.Format("Linked datasource does not contain column {0}.", mappedFieldWrapperItem.LinkedDataSourceField));

                            // The first unusable mapping ends the scan. Mappings before it still
                            // form the relation, and mappings after it are ignored.
                            break;
                        }
                    }

                    // Did a parent-child link occur?
                    DataSet dsResults = new DataSet();
                    // Walks the copied linked rows. The original source table is only used for its
                    // column list.
                    foreach (DataRow drChildTableRow in dsRelation.Tables["[Child]"].Rows)
                    {
                        // Returning here skips the result binding and title restore;
                        // cmdExecute_Click's finally resets the button and flags.
                        Application.DoEvents();
                        // A Cancel click, read here, ends the query without a result.
                        if (true == cancelQuery)
                            return;
                        // For each linked-source row, the matching rows of this query's table are
                        // found through the relation; with no valid mapping there is none.
                        DataRow[] drRows = !dsRelation.Relations.Contains("LinkedRelations") ? null
                            : true == _linkedQueryIsParentTable ? drChildTableRow.GetChildRows("LinkedRelations")
                            : drChildTableRow.GetParentRows("LinkedRelations");

                        if (null != drRows
                            && drRows.Length > 0)
                        {
                            foreach (string selectedLinkedField in _linkedQueryFields)
                            {
                                if (true == _linkedQueryDataSource.Columns.Contains(selectedLinkedField))
                                {
                                    foreach (DataRow drChildRow in drRows)
                                    {
                                        // Every matched row of this query receives the linked
                                        // value. When several linked rows match the same row, the
                                        // last one processed wins.
                                        drChildRow[_linkedQueryTitle + selectedLinkedField] = drChildTableRow[selectedLinkedField];
                                    }
                                }
                                Application.DoEvents();
                            }
                            // Matched rows are gathered into a fresh data set, whose first table
                            // becomes the displayed result.
                            dsResults.Merge(drRows);
                        }
                    }

                    // The timing covers only the join, not this dialog's own query that ran before
                    // it.
                    executionData.EndTime = DateTime.Now;

                    DataTable dtResults = null;
                    // Bind datagrid to returned data
                    if (true == dsResults.Tables.Count > 0)
                        dtResults = dsResults.Tables[0];

                    if (null != dtResults
                        && dtResults.Rows.Count > 0)
                    {
                        grdSPItems.DataSource = dtResults;
                        lblQueryInfo.Text = string.Format("Query successfully retrieved {0} items in {1}.",
                                                            dtResults.Rows.Count.ToString(),
                                                            executionData.DurationString);

                        chkcmbLinkedQueryFields.Items.Clear();
                        foreach (DataColumn dc in dtResults.Columns)
                        {
                            chkcmbLinkedQueryFields.Items.Add(dc.ColumnName);
                        }

                        tabBottomTabs.SelectedTab = tabResults;
                    }
                    else
                    {
                        MessageBox.Show("No query results to display!");
                    }
                    // The flags are cleared here as well as in cmdExecute_Click's finally block.
                    this.Text = thisText;
                    queryStarted = false;
                    cancelQuery = false;
                }
            }
        }

        /// <summary>
        /// Static helper with no UI or logging. It runs a list query from the given strings and
        /// returns the raw item collection, reporting the timing through the out parameter.
        /// </summary>
        public static SPListItemCollection ExecuteSimpleQuery(SPList spList, string query, string viewFields, bool isRecursiveQuery, out ExecutionData executionData)
        {
            // Holds execution information
            executionData = new ExecutionData();

            // Create query
            SPQuery spQuery = new SPQuery();
            spQuery.Query = query;
            spQuery.ViewFields = viewFields;
            // Same recursive scope attribute as the instance path, but it is not stored anywhere.
            if (isRecursiveQuery)
                spQuery.ViewAttributes = "Scope=\"Recursive\"";

            executionData.StartTime = DateTime.Now;
            SPListItemCollection tempSPItems = spList.GetItems(spQuery);
            executionData.EndTime = DateTime.Now;

            // Return query+executionData to caller
            return tempSPItems;
        }

        /// <summary>
        /// Replaces the Log tab text with the strings used by the last run. ViewAttr can show a
        /// value left over from an earlier recursive list query.
        /// </summary>
        protected void LogQueryInfo(bool isCrossSiteQuery)
        {
            // Build the log string
            StringBuilder sbLogString = new StringBuilder();

            if (isCrossSiteQuery)
            {
                sbLogString.AppendFormat("Performing global CrossSite query...{0}", Environment.NewLine);
            }
            else
            {
                sbLogString.AppendFormat("Performing local list query...{0}", Environment.NewLine);
            }
            sbLogString.AppendFormat(" ... Query:      {0}{1}", Environment.NewLine, _query);
            sbLogString.AppendFormat(" ... ViewFields: {0}{1}", Environment.NewLine, _viewFields);
            sbLogString.AppendFormat(" ... ViewAttr:   {0}{1}", Environment.NewLine, _viewAttributes);
            sbLogString.AppendFormat(" ... Webs:       {0}{1}", Environment.NewLine, _webs);
            sbLogString.AppendFormat(" ... Lists:      {0}{1}", Environment.NewLine, _lists);

            // Set the log string
            txtQueryResults.Text = sbLogString.ToString();
        }
        #endregion

        #region Event Handles
        private void chkBoxIsJoin_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pairs the selected field's internal name with the selected linked field's text and
        /// records the pair for ExecuteLinkedQuery.
        /// </summary>
        private void cmdMapField_Click(object sender, EventArgs e)
        {
            if (null != lstBoxField.SelectedItem
                && null != lstBoxLinkedField.SelectedItem)
            {
                string tmpField = ((FieldWrapper)lstBoxField.SelectedItem).Field.InternalName;
                lstBoxMaps.Items.Add(new MappedFieldWrapper(tmpField, lstBoxLinkedField.Text));

                // Append the selected column to the view fields
                if (txtViewFields.Text.IndexOf(tmpField) == -1)
                    txtViewFields.Text += string.Format("<FieldRef Name=\'{0}\' />{1}", tmpField,
                                        System.Environment.NewLine);
            }
        }

        private void cmdUnmapField_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so the click then does nothing.
            if (-1 < lstBoxMaps.SelectedIndex)
                lstBoxMaps.Items.RemoveAt(lstBoxMaps.SelectedIndex);
        }

        private void cmbFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Casting a null selection is allowed, and the index test below short-circuits before
            // selectedField is used.
            FieldWrapper selectedField = (FieldWrapper)cmbFields.SelectedItem;
            // Only Choice fields refill the value list. For other types the values already listed,
            // such as linked "<field>" entries or earlier choices, stay in place.
            if (-1 < cmbFields.SelectedIndex
                && selectedField.Field.TypeAsString == "Choice")
            {
                cmbFieldValue.Items.Clear();
                foreach (string choice in ((SPFieldChoice)selectedField.Field).Choices)
                {
                    cmbFieldValue.Items.Add(choice);
                }
                // Preselects the first choice so Add Logic has a value without further input.
                if (0 < cmbFieldValue.Items.Count)
                    cmbFieldValue.SelectedIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components only; SharePoint objects held in the lists are not
            // disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void txtQuery_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 or Ctrl+R runs Execute from the query box, the same as clicking the button.
            if (e.KeyCode == Keys.F5 ||
                e.Control &&
                e.KeyCode == Keys.R)
            {
                // The click handler ignores its arguments, so null sender and args are safe to
                // pass here.
                this.cmdExecute_Click(null, null);
            }
            else if (e.Control &&
                e.KeyCode == Keys.A)
            {
                (sender as TextBox).SelectAll();
            }
        }

        private void DialogCAMLQueryForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5 || 
                e.Control && 
                e.KeyCode == Keys.R)
            {
                // Same shortcut as in the query box, at form level.
                this.cmdExecute_Click(null, null);
            }
        }

        private void txtViewFields_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control &&
                e.KeyCode == Keys.A)
            {
                (sender as TextBox).SelectAll();
            }
        }

        /// <summary>
        /// Rebuilds only cmbFields with the new label style; the mapping list keeps the wrappers it
        /// already holds.
        /// </summary>
        private void chkViewAttributes_CheckedChanged(object sender, EventArgs e)
        {
            if (null != cmbLists.SelectedItem && cmbLists.SelectedItem is SPList)
            {
                // Populate the cmbFields box with fields list from the chosen list
                SPList tmpList = (SPList)cmbLists.SelectedItem;

                // Add fields if no fields already exist
                cmbFields.Items.Clear();
                foreach (SPField tmpField in tmpList.Fields)
                {
                    cmbFields.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                }
                cmbFields.Sorted = true;
            }
            else if (null != cmbWebs.SelectedItem && cmbWebs.SelectedItem is SPWeb)
            {
                // Populate the cmbFields box with fields list from the chosen web
                SPWeb tmpWeb = (SPWeb)cmbWebs.SelectedItem;

                // Clear controls of items
                cmbFields.Items.Clear();

                // The web branch always reads AvailableFields, even when a caller-supplied
                // FieldsWrapperList filled the pickers on selection.
                foreach (SPField tmpField in tmpWeb.AvailableFields)
                {
                    cmbFields.Items.Add(new FieldWrapper(tmpField, chkViewAttributes.Checked));
                }
                cmbFields.Sorted = true;
            }
        }

        private void chkRecursive_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
