/*
 * Two WinForms dialogs for inspecting objects. The first puts any object into a PropertyGrid and
 * records the first change made to each property label. When Update is clicked, it either raises
 * OnSelectedObjectUpdate with those recorded changes or, if nothing has subscribed, calls an
 * Update method on the object through reflection. The caller must set SelectedObject, and
 * AllowUpdate if the button should be usable, before the form loads, because Load copies them into
 * the grid. The second dialog lists SharePoint workflow associations in a list box, using a
 * wrapper whose ToString supplies each row's text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace MOSSControls
{
    /// <summary>
    /// Dialog that edits SelectedObject in a PropertyGrid and commits the edits when Update is
    /// clicked, either through subscribers or through the object's own Update method.
    /// </summary>
    public class DialogShowItemPropertiesForm : Form
    {
        #region Private Member Variables and Event Handlers

        /// <summary>
        /// Passed to OnSelectedObjectUpdate subscribers; the single-argument constructor leaves
        /// ChangedProperties null.
        /// </summary>
        public class PropertyGridObjectUpdateEventArgs : EventArgs
        {
            private object _selectedItem;
            private Dictionary<string, PropertyTracker> _propertiesChanged;

            public PropertyGridObjectUpdateEventArgs(object selectedItem)
            {
                _selectedItem = selectedItem;
            }
            public PropertyGridObjectUpdateEventArgs(object selectedItem, Dictionary<string, PropertyTracker> changedProperties)
                : this(selectedItem)
            {
                _propertiesChanged = changedProperties;
            }

            public object SelectedItem
            {
                get { return _selectedItem; }
                set { _selectedItem = value; }
            }

            public Dictionary<string, PropertyTracker> ChangedProperties
            {
                get { return _propertiesChanged; }
                set { _propertiesChanged = value; }
            }
        }

        /// <summary>
        /// One edited property: its grid label, the value before the edit and the value after it.
        /// </summary>
        public class PropertyTracker
        {
            private string _propertyName;
            private object _previousValue, _newValue;

            public PropertyTracker(string propertyName, object previousValue, object newValue)
            {
                _propertyName = propertyName;
                _previousValue = previousValue;
                _newValue = newValue;
            }

            public string PropertyName
            {
                get { return _propertyName; }
                set { _propertyName = value; }
            }

            public object PreviousValue
            {
                get { return _previousValue; }
                set { _previousValue = value; }
            }

            public object NewValue
            {
                get { return _newValue; }
                set { _newValue = value; }
            }
        }
        public DialogShowItemPropertiesForm()
        {
            InitializeComponent();
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set on any grid edit and reset to false in Load; exposed read-only through IsDitry.
        /// </summary>
        private bool _IsDirty = false;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.PGrid = new System.Windows.Forms.PropertyGrid();
            this.OkayButton = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();

            this.SuspendLayout();
            // 
            // PGrid
            // 
            this.PGrid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.PGrid.Location = new System.Drawing.Point(0, 0);
            this.PGrid.Name = "PGrid";
            this.PGrid.Size = new System.Drawing.Size(344, 309);
            this.PGrid.TabIndex = 0;
            this.PGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(PGrid_PropertyValueChanged);
            this.PGrid.Click += new EventHandler(PGrid_Click);

            // 
            // OkayButton
            // 
            this.OkayButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom));
            this.OkayButton.Enabled = false;
            this.OkayButton.Location = new System.Drawing.Point(83, 318);
            this.OkayButton.Name = "OkayButton";
            this.OkayButton.Size = new System.Drawing.Size(75, 23);
            this.OkayButton.TabIndex = 1;
            this.OkayButton.Text = "Update";
            this.OkayButton.UseVisualStyleBackColor = true;
            this.OkayButton.Click += new EventHandler(OkayButton_Click);

            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom));
            this.Cancel.DialogResult = DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(174, 318);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 2;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new EventHandler(CancelButton_Click);

            // 
            // DPOForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(345, 347);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OkayButton);
            this.Controls.Add(this.PGrid);
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Dialog Properties Object";            
            this.Text = "Edit Selected Object Properties";
            this.Load += new EventHandler(DPOForm_Load);
            this.ResumeLayout(false);
        }

        private PropertyGrid PGrid;
        private Button OkayButton;
        private Button Cancel;

        /// <summary>
        /// Backing delegate for OnSelectedObjectUpdate; null means no subscribers, which makes
        /// OkayButton_Click fall back to reflection.
        /// </summary>
        private EventHandler<PropertyGridObjectUpdateEventArgs> _selectedObjectUpdate;
        private object _CurrentSelecteditem;
        /// <summary>
        /// Defaults to false, so the Update button stays disabled unless the caller sets
        /// AllowUpdate to true before Load runs.
        /// </summary>
        private bool _AllowUpdate;
        /// <summary>
        /// When false, Update only closes the form with DialogResult.OK and commits nothing.
        /// </summary>
        private bool _AllowCallUpdate = true;
        /// <summary>
        /// Keyed by grid label, holding only the first change per label: editing Title from "A" to
        /// "B" and then to "C" leaves PreviousValue "A" and NewValue "B".
        /// </summary>
        private Dictionary<string, PropertyTracker> _PropertyChanged = new Dictionary<string, PropertyTracker>();

        #endregion Private Member Variables and Event Handlers

        #region Public Event Handler and Properties

        /// <summary>
        /// Add and remove use a compare-exchange loop: read the current delegate, build the
        /// combined or reduced one, and store it only if the field still holds what was read,
        /// retrying otherwise, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler<PropertyGridObjectUpdateEventArgs> OnSelectedObjectUpdate
        {
            add
            {
                EventHandler<PropertyGridObjectUpdateEventArgs> temp = _selectedObjectUpdate;
                EventHandler<PropertyGridObjectUpdateEventArgs> previous;
                do
                {
                    previous = temp;
                    temp = System.Threading.Interlocked.CompareExchange<EventHandler<PropertyGridObjectUpdateEventArgs>>(ref _selectedObjectUpdate, (EventHandler<PropertyGridObjectUpdateEventArgs>)System.Delegate.Combine(previous, value), previous);
                } while (temp != previous);
            }
            remove
            {
                EventHandler<PropertyGridObjectUpdateEventArgs> temp = _selectedObjectUpdate;
                EventHandler<PropertyGridObjectUpdateEventArgs> previous;
                do
                {
                    previous = temp;
                    temp = System.Threading.Interlocked.CompareExchange<EventHandler<PropertyGridObjectUpdateEventArgs>>(ref _selectedObjectUpdate, (EventHandler<PropertyGridObjectUpdateEventArgs>)System.Delegate.Remove(previous, value), previous);
                } while (temp != previous);
            }
        }

        /// <summary>
        /// Only stored here; Load pushes it into the grid, so a value set after the form has loaded
        /// does not reach the grid.
        /// </summary>
        public object SelectedObject
        {
            get { return _CurrentSelecteditem; }
            set { _CurrentSelecteditem = value; }
        }

        public bool AllowUpdate
        {
            get { return _AllowUpdate; }
            set { _AllowUpdate = value; }
        }

        public bool AllowCallUpdateMethod
        {
            get { return _AllowCallUpdate; }
            set { _AllowCallUpdate = value; }
        }

        public bool IsDitry
        {
            get { return _IsDirty; }
        }

        /// <summary>
        /// Returns the live dictionary the form keeps filling, the same instance that is passed to
        /// subscribers.
        /// </summary>
        public Dictionary<string, PropertyTracker> ChangedProperties
        {
            get { return _PropertyChanged; }
        }

        #endregion Public Event Handler and Properties

        #region Private Methods and Event Handlers

        /// <summary>
        /// With no selected object, Load returns early, leaving the grid empty, the title unchanged
        /// and Update disabled.
        /// </summary>
        private void DPOForm_Load(object sender, EventArgs e)
        {
            if (_CurrentSelecteditem == null)
                return;
            // Appends the runtime type name, for example "Edit Selected Object Properties - [
            // Foo]".
            Text = string.Format("{0} - [ {1}]", Text, _CurrentSelecteditem.GetType().Name);
            PGrid.SelectedObject = _CurrentSelecteditem;
            // The button starts disabled in InitializeComponent, and this line is the only place
            // that enables it.
            OkayButton.Enabled = _AllowUpdate;
            _IsDirty = false;
        }

        private void PGrid_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Redundant with Cancel's own DialogResult and CancelButton wiring, but it closes the form
        /// explicitly.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Commits the edits, then always closes with DialogResult.OK, even if committing failed or
        /// was skipped.
        /// </summary>
        private void OkayButton_Click(object sender, EventArgs e)
        {
            if (_AllowCallUpdate)
            {
                if (_selectedObjectUpdate == null)
                {
                    try
                    {
                        System.Reflection.MethodInfo mi = null;
                        try
                        {
                            // GetMethod finds a single public method named Update with any
                            // parameters, and throws AmbiguousMatchException when overloads exist.
                            mi = SelectedObject.GetType().GetMethod("Update");
                        }
                        catch (System.Reflection.AmbiguousMatchException)
                        {
                            // Overload fallback: scans the public methods and takes the first one
                            // named Update that takes no parameters.
                            System.Reflection.MethodInfo[] methods = SelectedObject.GetType().GetMethods();
                            if (methods != null && methods.Length > 0)
                            {
                                foreach (System.Reflection.MethodInfo method in
                                                                methods)
                                {
                                    if (method.Name == "Update" && method.GetParameters().Length == 0)
                                    {
                                        mi = method;
                                        break;
                                    }
                                }
                            }
                        }

                        // Invokes with no arguments; a parameter mismatch, or an exception thrown
                        // inside Update, is caught below and shown to the user.
                        if (mi != null)
                            mi.Invoke(SelectedObject, new object[0]);
                        else
                            MessageBox.Show(string.Format("No method in the selected object was found to update the changes made. "));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Unable to Commit Changes: \nMost likely the selected object does not contain an update method. {0}", ex.ToString()));
                    }
                }
                else
                {
                    // Subscribers receive the same dictionary instance that this form keeps, not a
                    // copy.
                    _selectedObjectUpdate(this, new PropertyGridObjectUpdateEventArgs(SelectedObject, _PropertyChanged));
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Marks the form dirty and records the first change for each label; ContainsKey prevents a
        /// duplicate-key exception on later edits of the same property.
        /// </summary>
        private void PGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            _IsDirty = true;
            if (!_PropertyChanged.ContainsKey(e.ChangedItem.Label))
            {
                _PropertyChanged.Add(e.ChangedItem.Label, new PropertyTracker(e.ChangedItem.Label, e.OldValue, e.ChangedItem.Value));
            }
        }

        #endregion Private Methods and Event Handlers
    }

    /// <summary>
    /// Dialog that shows the workflow associations assigned through WorkflowAssociations in a list
    /// box, one row per association.
    /// </summary>
    public class DialogShowWorkflowAssociationsForm : Form
    {
        public DialogShowWorkflowAssociationsForm()
        {
            InitializeComponent();
        }
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.WFAssociations = new System.Windows.Forms.ListBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // WFAssociations
            // 
            this.WFAssociations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.WFAssociations.FormattingEnabled = true;
            this.WFAssociations.Location = new System.Drawing.Point(1, 3);
            this.WFAssociations.Name = "WFAssociations";
            this.WFAssociations.Size = new System.Drawing.Size(487, 95);
            this.WFAssociations.TabIndex = 0;
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(1, 104);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(487, 287);
            this.dataGridView1.TabIndex = 1;
            // 
            // DialogShowWorkflowAssociationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 393);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.WFAssociations);
            this.Name = "DialogShowWorkflowAssociationsForm";
            this.Text = "Workflow Association";
            this.Load += new System.EventHandler(this.DialogShowWorkflowAssociationsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        private ListBox WFAssociations;
        private DataGridView dataGridView1;

        /// <summary>
        /// Display wrapper for a workflow association; the list box shows its ToString text.
        /// </summary>
        protected class WorkflowAssociationWrapper
        {
            private string _Name;
            private Guid _Id;
            private int _RunningInstances;

            public WorkflowAssociationWrapper()
            {
                _Id = Guid.Empty;
            }

            public WorkflowAssociationWrapper(string Name, Guid Id, int RunningInstances)
            {
                _Name = Name;
                _Id = Id;
                _RunningInstances = RunningInstances;
            }

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            public Guid Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            public int RunningInstances
            {
                get { return _RunningInstances; }
                set { _RunningInstances = value; }
            }
            /// <summary>
            /// Formats as name, running-instance count and Id, for example "Approval (2), [
            /// &lt;Id&gt;]".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} ({1}), [ {2}]", _Name, _RunningInstances, _Id);
            }
        }

        private SPWorkflowAssociationCollection _WorkflowAssociations;

        /// <summary>
        /// The setter clears the list and refills it with one wrapper per association; assigning
        /// null makes the foreach throw NullReferenceException after the list has already been
        /// cleared.
        /// </summary>
        public SPWorkflowAssociationCollection WorkflowAssociations
        {
            get { return _WorkflowAssociations; }
            set 
            { 
                _WorkflowAssociations = value;
                WFAssociations.Items.Clear();
                foreach (SPWorkflowAssociation hwf in _WorkflowAssociations)
                {
                    WFAssociations.Items.Add(new WorkflowAssociationWrapper(hwf.Name, hwf.Id, hwf.RunningInstances));
                }
            }
        }

        private void DialogShowWorkflowAssociationsForm_Load(object sender, EventArgs e)
        {
        }
    }

}
