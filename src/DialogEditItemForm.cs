using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.SharePoint;
using System.IO;
using System.Security.Cryptography;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using static MOSSControls.WrapperClasses;

namespace MOSSControls
{
    public partial class DialogEditItemForm : Form
    {
        /// <summary>
        /// The specific list item to use when this
        /// class is called from a list item editor form
        /// </summary>
        private SPListItem dbItem = null;
        /// <summary>
        /// the specific list to use when this
        /// class is called from a list editor form
        /// </summary>
        private SPList dbList = null;

        /// <summary>
        /// when this class is called from the
        /// list section, this determines whether
        /// to use batch update
        /// </summary>
        private bool isBatchUpdate = false;

        /// <summary>
        /// when this class is called from the
        /// list section, this determines whether
        /// to use batch add
        /// </summary>
        private bool isBatchAdd = false;

        /// <summary>
        /// when this class is called from the
        /// list section, this determines which
        /// records to update/add
        /// </summary>
        private int[] recordIds = null;

        /// <summary>
        /// the collection of fields to use
        /// </summary>
        private List<FieldValueWrapper> fieldWrapperCollection = new List<FieldValueWrapper>();

        /// <summary>
        /// the datagrid data whereby this class re-uses
        /// and re-creates the related batch xml statement
        /// </summary>
        private DataTable dataGridTable = new DataTable();

        /// <summary>
        /// when used type=list, this can be used to specify
        /// the query to implement. This is not saved to the 
        /// object accessor.
        /// </summary>
        private string listSpecificCAMLQuery = null;

        /// <summary>
        /// when set to true, the recursive option within
        /// the wss view element is a specified value in
        /// building the final caml query
        /// </summary>
        protected bool isRecursiveQuery = false;
        /// <summary>
        /// a flag for text selection to select all text
        /// in a text area when clicked on
        /// </summary>
        protected bool isTextSelected = false;
        public DialogEditItemForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// a valid SPListItem object from which to use
        /// </summary>
        public SPListItem Item
        {
            get
            {
                return dbItem;
            }
            set
            {
                dbItem = value;
            }
        }

        /// <summary>
        /// a valid SPList to use
        /// </summary>
        public SPList List
        {
            get
            {
                return dbList;
            }
            set
            {
                dbList = value;
            }
        }

        /// <summary>
        /// boolean flag to use batch updating
        /// </summary>
        public bool IsBatchUpdate
        {
            get
            {
                return isBatchUpdate;
            }
            set
            {
                isBatchUpdate = value;
            }
        }

        /// <summary>
        /// boolean flag to use batch adding
        /// </summary>
        public bool IsBatchCreate
        {
            get
            {
                return isBatchAdd;
            }
            set
            {
                isBatchAdd = value;
            }
        }

        /// <summary>
        /// the items or id's to use in batching
        /// </summary>
        public int[] Ids
        {
            get
            {
                return recordIds;
            }
            set
            {
                recordIds = value;
            }
        }

        /// <summary>
        /// format the form on load
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void DialogEditItemForm_Load(object sender, EventArgs e)
        {
            if ((isBatchUpdate || isBatchAdd) && dbList != null)
            {
                if (isBatchUpdate)
                {
                    // An explicit ID list skips the query dialog; without one, the user must
                    // choose a CAML query.
                    if (recordIds != null && recordIds.Length > 0)
                    {
                        // do nothing
                    }
                    else
                    {
                        // present the CAML page to select from
                        DialogCAMLQueryForm d = new DialogCAMLQueryForm();
                        d.ExecuteQuery = false;
                        d.SPLists.Add(dbList);
                        if (d.ShowDialog(this) == DialogResult.OK)
                        {
                            // set the query based on selection from the CAML page
                            listSpecificCAMLQuery = d.Query;
                            // A recursive query later adds Scope='Recursive' to the view
                            // attributes, which includes items in subfolders.
                            isRecursiveQuery = d.IsRecursiveQuery;
                            d.Close();
                        }
                        else
                        {
                            // user pressed cancel or pressed the close button
                            this.Close();
                        }
                        d.Dispose();
                    }
                }

                // getting the list
                foreach (SPField f in dbList.Fields)
                {
                    cbFields.Items.Add(new FieldWrapper(f, cbReadHiddenFields.Checked));
                }

                // set the other fields
                cbFields.Sorted = true;
                cbAutoPaging.Checked = true;
                // Approval defaults to on only when the list itself uses content approval.
                cbModeration.Checked = dbList.EnableModeration;
                cbCheckInType.SelectedIndex = 0;

                if (isBatchAdd)
                {
                    // Batch add disables version, approval and check-in options and forces a plain
                    // Update, so every new item is saved the same way.
                    panel1.Enabled = false;
                    cbModeration.Enabled = false;
                    tbModerationComment.Enabled = false;
                    rbUpdate.Checked = true;
                    cbAutoPaging.Checked = true;
                    cbAutoPaging.Enabled = false;
                    cbCheckIn.Checked = false;
                    cbCheckIn.Enabled = false;
                    tbRecordsPerBatch.Enabled = true;
                    lblRecordsPerBatch.Text = "Number of Records to Add";
                    // The value box starts with template text showing the expected CAML field
                    // form.
                    tbFieldValue.Text = string.Format("Caml Create Feature (CAML Field Separator):{0}<FieldRef Name='ID' /><Field Name='ColumnName'>Value</Field>", System.Environment.NewLine);
                }
                else
                {
                    cbCheckIn.Checked = false;
                    cbCheckIn.Enabled = false;
                    // Check-in only makes sense for files, so it is enabled just for document
                    // libraries.
                    if (dbList.BaseType == SPBaseType.DocumentLibrary) cbCheckIn.Enabled = true;
                }
            }
            else
            {
                // editing a single item
                if (dbItem != null)
                {
                    // getting the list
                    foreach (SPField f in dbItem.ParentList.Fields)
                    {
                        cbFields.Items.Add(new FieldWrapper(f, cbReadHiddenFields.Checked));
                    }
                    cbFields.Sorted = true;
                    cbModeration.Checked = dbItem.ParentList.EnableModeration;
                }
            }

            dataGridTable.Columns.Add("key", typeof(string));
            dataGridTable.Columns.Add("value", typeof(string));
            dataGridTable.Columns.Add("type", typeof(string));
            dataGridView1.DataSource = dataGridTable;
            // Key and value columns each get half the client width minus 20. A 521-pixel grid
            // gives 260 - 20 = 240 pixels each.
            dataGridView1.Columns["key"].Width = System.Convert.ToInt32(dataGridView1.ClientSize.Width / 2) - 20;
            dataGridView1.Columns["value"].Width = dataGridView1.Columns["key"].Width;
            // The type column stays hidden but drives the per-type conversion in UpdateFields and
            // GenerateBatch.
            dataGridView1.Columns["type"].Visible = false;
        }

        /// <summary>
        /// close this form
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void bCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// apply the selected modifications
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void bApply_Click(object sender, EventArgs e)
        {
            try
            {
                // With an empty grid nothing is written, and the form simply closes.
                if (dataGridTable != null && dataGridTable.Rows.Count > 0)
                {
                    if (isBatchUpdate && dbList != null)
                    {
                        RunUpdateBatch();
                    }
                    else if (isBatchAdd && dbList != null)
                    {
                        RunAddBatch();
                    }
                    else if (dbItem != null)
                    {
                        if (!UpdateFields(dbItem))
                            MessageBox.Show("No modifications were set..");
                    }
                }
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// based on selection, add the field and field description
        /// to the grid
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbFields.SelectedItem != null)
            {
                try
                {
                    object fieldValue = null;
                    if (dbItem != null)
                        fieldValue = dbItem[((FieldWrapper)cbFields.SelectedItem).Field.Title];
                    else lblFieldDescription.Text = 
                        string.Format("Value: '{0}'", ((FieldWrapper)cbFields.SelectedItem).Field.TypeAsString);

                    if (fieldValue != null)
                    {
                        tbFieldValue.Text = fieldValue.ToString();
                        lblFieldDescription.Text = string.Format("Value: '{0}'", ((FieldWrapper)cbFields.SelectedItem).Field.TypeAsString);
                    }
                    else
                    {
                        tbFieldValue.Text = string.Empty;
                        lblFieldDescription.Text = string.Empty;
                    }
                }
                catch (Exception)
                {
                    tbFieldValue.Text = string.Empty;
                    lblFieldDescription.Text = "Value";
                }
            }
            else
            {
                tbFieldValue.Text = string.Empty;
                lblFieldDescription.Text = "Value";
            }
        }

        /// <summary>
        /// re-loads the fields based on the selection from the
        /// ReadHiddenFields checkbox
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbReadHiddenFields_CheckedChanged(object sender, EventArgs e)
        {
            cbFields.Items.Clear();
            if ((isBatchUpdate || isBatchAdd) && dbList != null)
            {
                foreach (SPField f in dbList.Fields)
                {
                    cbFields.Items.Add(new FieldWrapper(f, cbReadHiddenFields.Checked));
                }
            }
            else if (dbItem != null)
            {
                // setting the fields
                foreach (SPField f in dbItem.ParentList.Fields)
                {
                    cbFields.Items.Add(new FieldWrapper(f, cbReadHiddenFields.Checked));
                }
            }
            cbFields.Sorted = true;
        }

        /// <summary>
        /// populate the data grid based on the selected entry
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void bLoad_Click(object sender, EventArgs e)
        {
            if (cbFields.SelectedItem != null)
            {
                string key = ((FieldWrapper)cbFields.SelectedItem).Field.Title;
                // Batch update keys rows by internal name because GenerateBatch writes the key as
                // the batch field name. Single-item editing uses the title with the item indexer.
                if (isBatchUpdate) key = ((FieldWrapper)cbFields.SelectedItem).Field.InternalName;

                // Single quotes are doubled for the DataTable filter syntax, so O'Brien becomes
                // 'O''Brien'. This keeps one row per key.
                DataRow[] dr = dataGridTable.Select(string.Format("key='{0}'", (key ?? string.Empty).Replace("'", "''")));
                DataRow dRow = null;
                if (dr != null && dr.Length > 0)
                {
                    dRow = dr[0];
                    dRow["key"] = key;
                    dRow["value"] = tbFieldValue.Text;
                    // Editing an existing row replaces its value but keeps the type stored when
                    // the row was first added.
                    dRow.AcceptChanges();
                }
                else
                {
                    dRow = dataGridTable.NewRow();
                    dRow["key"] = key;
                    dRow["value"] = tbFieldValue.Text;
                    dRow["type"] = ((FieldWrapper)cbFields.SelectedItem).Field.TypeAsString;
                    dataGridTable.Rows.Add(dRow);
                }
            }
        }

        /// <summary>
        /// enable/disable the batch options based on the auto paging selection
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbAutoPaging_CheckedChanged(object sender, EventArgs e)
        {
            if (isBatchUpdate)
            {
                // The paging options apply only to batch update; batch add reuses the box as a
                // record count.
                tbRecordsPerBatch.Enabled = cbAutoPaging.Checked;
                cbAutomaticBatches.Enabled = cbAutoPaging.Checked;
            }
        }

        /// <summary>
        /// enable/disable the update options based on the automatic batches selection
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbAutomaticBatches_CheckedChanged(object sender, EventArgs e)
        {
            if (isBatchUpdate)
            {
                // The batch XML path never calls UpdateFields, so the version options have no
                // effect there and are disabled.
                panel1.Enabled = !cbAutomaticBatches.Checked;
            }
        }

        /// <summary>
        /// enable/disable the moderation comment based on the moderation selection
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbModeration_CheckedChanged(object sender, EventArgs e)
        {
            tbModerationComment.Enabled = cbModeration.Checked;
        }

        /// <summary>
        /// applies the results of the selection of the checkin options
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void cbCheckIn_CheckedChanged(object sender, EventArgs e)
        {
            if (cbCheckIn.Checked)
            {
                tbRecordsPerBatch.Enabled = false;
                // Check-in needs the item-by-item path, so automatic batches are switched off
                // while it is selected.
                cbAutomaticBatches.Checked = false;
                cbAutomaticBatches.Enabled = false;
                cbCheckInType.Enabled = true;
                tbCheckInComment.Enabled = true;
            }
            else
            {
                tbRecordsPerBatch.Enabled = true;
                cbAutomaticBatches.Enabled = true;
                cbCheckInType.Enabled = false;
                tbCheckInComment.Enabled = false;
            }
        }

        /// <summary>
        /// updates the item with the values in the grid
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool UpdateFields(SPListItem item)
        {
            return UpdateFields(item, -1, false);
        }
        private bool UpdateFields(SPListItem item, int id, bool returnID)
        {
            bool retValue = false;
            foreach (DataRow dr in dataGridTable.Rows)
            {
                switch (dr["type"] as string)
                {
                    case "DateTime":
                        if (dr["value"] != null)
                        {
                            // "$same" in a date value produces a random date in the current year
                            // instead of parsing the text.
                            if (dr["value"].ToString().IndexOf("$same") > -1)
                                item[dr["key"] as string] = RandomDate();
                            else
                                item[dr["key"] as string] = DateTime.Parse(dr["value"] as string);
                        }
                        else
                            item[dr["key"] as string] = null;
                        break;
                    case "Number":
                        if (dr["value"] != null)
                        {
                            // "$same" in a number value produces a random non-negative integer.
                            if (dr["value"].ToString().IndexOf("$same") > -1)
                                item[dr["key"] as string] = RandomNumber();
                            else
                            {
                                int numVal = 0;
                                // Text that does not parse as an int leaves the field unchanged,
                                // and no error is reported.
                                if (int.TryParse((dr["value"] as string), out numVal)) item[dr["key"] as string] = numVal;
                            }
                        }
                        else item[dr["key"] as string] = null;
                        break;
                    case "Boolean":
                        // Boolean.Parse accepts only "true" or "false" in any case and throws on
                        // anything else, including an empty value.
                        item[dr["key"] as string] = Boolean.Parse(dr["value"] as string);
                        break;
                    case "User":
                        if (dr["value"] != null)
                        {
                            // EnsureUser resolves the login name typed in the value box into a
                            // site user, and that user is what the field stores.
                            item[dr["key"] as string] = item.Web.EnsureUser(dr["value"] as string);
                        }
                        else item[dr["key"] as string] = null;
                        break;
                    default:
                        // In text fields, "$id" is replaced by the running index and "$same" by a
                        // random 10-character string.
                        if (dr["value"] != null)
                        {
                            if (id > -1 &&
                                dr["value"].ToString().IndexOf("$id") > -1 || dr["value"].ToString().IndexOf("$same") > -1)
                            {
                                // replace
                                if (dr["value"].ToString().IndexOf("$id") > -1)
                                    item[dr["key"] as string] = (dr["value"] as string).Replace("$id", id.ToString());
                                if (dr["value"].ToString().IndexOf("$same") > -1)
                                    item[dr["key"] as string] = (dr["value"] as string).Replace("$id", id.ToString()).Replace("$same", RandomNumberStr(10));
                            }
                            else
                                item[dr["key"] as string] = (dr["value"] as string);
                        }
                        else
                            item[dr["key"] as string] = (dr["value"] as string);
                        break;
                }
            }
            // check out the file first
            if (cbCheckIn.Checked)
            {
                if (item.File != null)
                {
                    if (item.File.CheckOutType == SPFile.SPCheckOutType.None)
                    {
                        item.File.CheckOut();
                    }
                }
            }
            // Non-file items get Approved status before the save, so the save writes it. Files are
            // approved only after check-in.
            if (cbModeration.Checked && item.ParentList.EnableModeration)
            {
                if (item.ModerationInformation.Status == SPModerationStatusType.Draft ||
                    item.ModerationInformation.Status == SPModerationStatusType.Pending)
                {
                    if (item.File == null)
                    {
                        item.ModerationInformation.Status = SPModerationStatusType.Approved;
                        item.ModerationInformation.Comment = tbModerationComment.Text;
                    }
                }
            }
            // panel1 starts with rbSystemUpdate checked, and batch add forces rbUpdate, so one of
            // these branches always runs and saves the item. SystemUpdate(false) avoids creating a
            // new version; SystemUpdate(true) keeps the system fields unchanged as well.
            if (rbSystemUpdate.Checked)
            {
                item.SystemUpdate(false);
                retValue = true;
            }
            else if (rbSystemUpdateTrue.Checked)
            {
                item.SystemUpdate(true);
                retValue = true;
            }
            else if (rbUpdate.Checked)
            {
                item.Update();
                retValue = true;
            }
            else if (rbUpdateOverwriteVersion.Checked)
            {
                item.UpdateOverwriteVersion();
                retValue = true;
            }

            // last checkin the file
            if (cbCheckIn.Checked)
            {
                if (item.File != null)
                {
                    if (item.File.CheckOutType != SPFile.SPCheckOutType.None)
                    {
                        // The check-in type compares against the combo text, so renaming the
                        // "Major" item would turn every check-in into a minor one.
                        if (cbCheckInType.SelectedItem as string == @"Major")
                            item.File.CheckIn(tbCheckInComment.Text, SPCheckinType.MajorCheckIn);
                        else
                            item.File.CheckIn(tbCheckInComment.Text, SPCheckinType.MinorCheckIn);
                    }
                }
            }
            // Files are approved here, after the save and check-in, using the same comment as the
            // non-file path.
            if (cbModeration.Checked && item.ParentList.EnableModeration)
            {
                if (item.ModerationInformation.Status == SPModerationStatusType.Draft ||
                    item.ModerationInformation.Status == SPModerationStatusType.Pending)
                {
                    if (item.File != null)
                    {
                        item.File.Approve(tbModerationComment.Text);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// returns a non-negative random integer
        /// </summary>
        /// <returns>a signed integer</returns>
        private int RandomNumber()
        {
            // seed clause
            Random random = new Random(unchecked((int)DateTime.Now.Ticks));
            // return final
            return random.Next();
        }
        /// <summary>
        /// returns an integer between a min, max unsigned
        /// value
        /// </summary>
        /// <param name="min">the lower bound</param>
        /// <param name="max">the upper bound</param>
        /// <returns>an unsigned integer</returns>
        private int RandomNumber(int min, int max)
        {
            // seed clause
            Random random = new Random();
            double val = random.NextDouble();
            int mult = 10;
            if (max >= 1000) mult = 10000;
            else if (max >= 100) mult = 1000;
            else if (max >= 10) mult = 100;
            // it will create a value between 0 and 1
            // we need to map these values based
            // on 10,100,1000,10000 maker
            int value = Convert.ToInt32(val * mult);
            // check valid update
            if (value < min) value = min;
            if (value > max) value = max;
            return value;
        }
        /// <summary>
        /// returns a randmon date between a valid range
        /// </summary>
        /// <returns>the random date</returns>
        private DateTime RandomDate()
        {
            // we are generating a date between
            int day = RandomNumber(1, 30);
            int month = RandomNumber(1, 12);
            // Days range from 1 to 30, which fits every month except February, so only February is
            // capped at 28. The year is always the current one.
            if (month == 2 && day > 28) day = 28;
            return new DateTime(DateTime.Today.Year, month, day);
        }
        /// <summary>
        /// return a random string
        /// </summary>
        /// <param name="length">the length of the string</param>
        /// <returns>the random string</returns>
        private string RandomNumberStr(int length)
        {
            return RandomCharacters(length);
        }
        /// <summary>
        /// a generator of random characters
        /// </summary>
        /// <param name="length">the length of desired random string</param>
        /// <returns>a string of random characters of specified length</returns>
        private string RandomCharacters(int length)
        {
            char[] chars = new char[62];
            string str = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            chars = str.ToCharArray();
            int ends = length;
            byte[] data = new byte[1];
            RNGCryptoServiceProvider crypto = new RNGCryptoServiceProvider();
            crypto.GetNonZeroBytes(data);
            ends = length;
            data = new byte[ends];
            crypto.GetNonZeroBytes(data);
            StringBuilder result = new StringBuilder(ends);
            foreach (byte b in data)
            {
                // GetNonZeroBytes yields bytes 1 to 255, and taking them modulo one less than the
                // array length keeps every index inside the 62-character table.
                result.Append(chars[b % (chars.Length - 1)]);
            }
            return result.ToString();
        }

        /// <summary>
        /// the main batch process to update the selected records
        /// </summary>
        /// <returns>results of the update</returns>
        private string RunUpdateBatch()
        {
            StringBuilder sbUpdates = new StringBuilder();
            StringBuilder sbBatch = new StringBuilder();
            string xmlInput = string.Empty;
            DateTime startTime = DateTime.Now;
            int successes = 0;

            // OnError='Continue' lets the server carry on with later Method elements when one of
            // them fails.
            string xCaml = @"<Batch OnError='Continue'>{0}</Batch>";
            string xUpdate = @"<Method ID='{0}'>{1}{2}</Method>";

            SPWeb batchWeb = dbList.ParentWeb;
            try
            {
                string listid = dbList.ID.ToString();
                SPQuery selectedQuery = new SPQuery();
                
                selectedQuery.Query = listSpecificCAMLQuery;
                if (isRecursiveQuery)
                    selectedQuery.ViewAttributes = @"Scope='Recursive'";
                // uint.Parse throws on empty, negative or non-numeric text. The exception surfaces
                // as the message box in bApply_Click.
                selectedQuery.RowLimit = uint.Parse(tbRecordsPerBatch.Text);
                do
                {
                    if (recordIds != null && recordIds.Length > 0)
                    {
                        for (int i = 0; i < recordIds.Length; i++)
                        {
                            if (cbAutomaticBatches.Checked)
                            {
                                string caml = GenerateBatch(recordIds[i]);
                                sbUpdates.AppendFormat(xUpdate, recordIds[i], listid, caml);
                                successes += 1;
                            }
                            else
                            {
                                // Without automatic batches each ID is loaded and saved
                                // individually, which honours check-in, approval and version
                                // options.
                                if (UpdateFields(dbList.GetItemById(recordIds[i])))
                                    successes += 1;
                            }
                        }
                        // prepare the output
                        if (cbAutomaticBatches.Checked)
                        {
                            xmlInput = string.Format(xCaml, sbUpdates.ToString());
                            // All Method elements collected for this page go to the server in a
                            // single ProcessBatchData call.
                            sbBatch.Append(batchWeb.ProcessBatchData(xmlInput));
                        }
                    }
                    else
                    {
                        SPListItemCollection lic = dbList.GetItems(selectedQuery);
                        // Items on each page are processed from the last to the first.
                        for (int i = lic.Count - 1; i >= 0; i--)
                        {
                            if (cbAutomaticBatches.Checked)
                            {
                                string caml = GenerateBatch(lic[i].ID);
                                sbUpdates.AppendFormat(xUpdate, lic[i].ID, listid, caml);
                                successes += 1;
                            }
                            else
                            {
                                if (UpdateFields(lic[i]))
                                    successes += 1;
                            }
                        }
                        // prepare the output
                        if (cbAutomaticBatches.Checked)
                        {
                            xmlInput = string.Format(xCaml, sbUpdates.ToString());
                            sbBatch.Append(batchWeb.ProcessBatchData(xmlInput));
                            // the next page sends its own Method elements only
                            sbUpdates.Length = 0;
                        }
                        // Approval after a batch goes through File.Approve for every draft or
                        // pending file on the page, where the list uses content approval.
                        if (cbModeration.Checked && dbList.EnableModeration)
                        {
                            // handle cleanup tasks
                            for (int i = 0; i < lic.Count; i++)
                            {
                                if (lic[i].ModerationInformation.Status == SPModerationStatusType.Draft ||
                                    lic[i].ModerationInformation.Status == SPModerationStatusType.Pending)
                                {
                                    if (lic[i].File != null) lic[i].File.Approve(tbModerationComment.Text);
                                }
                            }
                        }
                        // move to the next page of the collection
                        selectedQuery.ListItemCollectionPosition = lic.ListItemCollectionPosition;
                    }
                }
                while (selectedQuery.ListItemCollectionPosition != null);
            }
            finally
            {
                // batchWeb belongs to dbList, which the caller owns: it is not disposed here
            }
            MessageBox.Show(string.Format("{0} Item(s) Completed Successfully", successes));
            return sbBatch.ToString();
        }
        /// <summary>
        /// when a list is selected from list editor panel
        /// then this method will be used for that side
        /// of the application
        /// </summary>
        /// <param name="id">a single id to use</param>
        /// <returns>the caml data to use</returns>
        private string GenerateBatch(int id)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"<Field Name='ID'>{0}</Field>", id);
            foreach (DataRow row in dataGridTable.Rows)
            {
                string str = null;
                switch (row["type"] as string)
                {
                    case "DateTime":
                        // Batch XML carries dates as ISO 8601 strings rather than in local display
                        // format.
                        str = SPUtility.CreateISO8601DateTimeFromSystemDateTime(DateTime.Parse(row["value"] as string));
                        break;
                    case "Number":
                        // int.Parse throws on a decimal or empty value, so a bad number aborts the
                        // whole batch before anything is sent.
                        str = int.Parse(row["value"] as string).ToString();
                        break;
                    case "Boolean":
                        // Booleans are written as 1 or 0 in batch XML, and Boolean.Parse throws on
                        // anything other than true or false.
                        str = (Boolean.Parse(row["value"] as string)) ? @"1" : @"0";
                        break;
                    default:
                        str = row["value"] as string;
                        break;
                }
                string str2 = row["key"] as string;
                str2.ToLower();
                str2 = @"ows_" + str2;
                // The value is HTML-encoded so that characters like '<' or '&' cannot break the
                // batch XML. The key, an internal field name, gets the ows_ prefix.
                sb.AppendFormat(@"<Field Name='{1}'>{0}</Field>", SPHttpUtility.HtmlEncode(str), str2);
            }
            return sb.ToString();
        }

        /// <summary>
        /// the batch process to create records in the list
        /// given certain sql field qualifiers
        /// </summary>
        private void RunAddBatch()
        {
            try
            {
                int records = 0;
                // Text that is not a positive integer leaves records at 0, and nothing is created.
                int.TryParse(tbRecordsPerBatch.Text, out records);
                if (records > 0)
                {
                    progressBar1.Minimum = 0;
                    progressBar1.Maximum = records;
                    lblUpdatingRecords.Text = string.Empty;
                    groupBox1.BringToFront();
                    groupBox1.Visible = true;
                    bApply.Enabled = false;
                    bCancel.Enabled = false;
                    // This lets the progress box paint before the loop occupies the UI thread. The
                    // loop calls DoEvents again after each item.
                    Application.DoEvents();
                    SPWeb web = dbList.ParentWeb;
                    try
                    {
                        SPQuery q = new SPQuery();
                        q.Query = "<OrderBy><FieldRef Name='ID' Ascending='FALSE' /></OrderBy>";
                        SPListItemCollection lic = dbList.GetItems(q);
                        for (int i = 0; i < records; i++)
                        {
                            // The collection is re-queried after every 1000 additions, at i =
                            // 1000, 2000 and so on.
                            if (i >= 1000 && (i % 1000) == 0)
                                lic = dbList.GetItems(q);
                            SPListItem item = lic.Add();

                            // The loop index i is what replaces "$id" in text values, so new items
                            // are numbered from 0.
                            UpdateFields(item, i, true);
                            progressBar1.Value += 1;
                            lblUpdatingRecords.Text = string.Format("{0} / {1}", progressBar1.Value, records);
                            Application.DoEvents();
                            // Large runs are throttled per item. 10000 records sleep 200 ms each,
                            // adding about 2000 seconds; above 20000 each item waits 500 ms.
                            if (records > 5000 && records <= 20000)
                                System.Threading.Thread.Sleep(200);
                            else if (records > 20000)
                                System.Threading.Thread.Sleep(500);
                        }
                    }
                    finally {
                        // web belongs to dbList, which the caller owns: it is not disposed here
                        ; }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // The progress box is hidden and the buttons are re-enabled even when creation
                // fails partway.
                groupBox1.Visible = false;
                groupBox1.SendToBack();
                bApply.Enabled = true;
                bCancel.Enabled = true;
            }
        }

        /// <summary>
        /// as a simple behavior, select all when the text box is entered
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void tbFieldValue_Enter(object sender, System.EventArgs e)
        {
            // Entering the box and clicking it both fire on one click. The flag makes the first
            // event select all and the second only reset, so the selection is not toggled off
            // again.
            if (!isTextSelected)
            {
                tbFieldValue.SelectAll();
                isTextSelected = true;
            }
            else
                isTextSelected = false;
        }
        /// <summary>
        /// as a simple behavior, select all on text box clicked event
        /// </summary>
        /// <param name="sender">the object calling this handler</param>
        /// <param name="e">system event arguments</param>
        private void tbFieldValue_MouseClick(object sender, MouseEventArgs e)
        {
            if (!isTextSelected)
            {
                tbFieldValue.SelectAll();
                isTextSelected = true;
            }
            else
                isTextSelected = false;
        }
    }
}
