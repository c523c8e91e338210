/*
 * Lets the user choose an SPEventReceiverType member name, an event receiver class from an
 * assembly and a sequence text; after the dialog closes with OK the caller reads EventType,
 * SelectedClassType or SelectedClassName, and Sequence. The browse button opens a file dialog and
 * passes the chosen path to LoadAssembly, which gets the types through LoadTypes, keeps the
 * classes that IsEventReceiver accepts and fills the class list. OK stays disabled until that list
 * has a selected class. LoadTypes is also called by DialogJobDefinitionForm.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.SharePoint;

namespace MOSSControls
{
    /// <summary>
    /// Dialog that picks an event type, an event receiver class from an assembly and a sequence
    /// number for a new event receiver.
    /// </summary>
    public class DialogEventHandlerForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public DialogEventHandlerForm()
        {
            this.InitializeComponent();
            // Names are added in enum order, and selecting index 0 means EventType starts with the
            // first member rather than null.
            this.eventTypeComboBox.Items.AddRange(Enum.GetNames(typeof(SPEventReceiverType)));
            this.eventTypeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The chosen member name of SPEventReceiverType.
        /// </summary>
        public string EventType
        {
            get { return this.eventTypeComboBox.SelectedItem as string; }
        }

        public Type SelectedClassType
        {
            get { return this.classComboBox.SelectedItem as Type; }
        }

        public string SelectedClassName
        {
            // Null while the class list is empty or nothing is selected.
            get { return this.SelectedClassType == null ? null : this.SelectedClassType.FullName; }
        }

        /// <summary>
        /// The sequence number as typed; the caller parses it.
        /// </summary>
        public string Sequence
        {
            // Starts as "10000", the text set in InitializeComponent, and nothing here checks that
            // it is numeric.
            get { return this.sequenceTextBox.Text; }
        }

        /// <summary>
        /// Loads the assembly at path and lists its public non-abstract classes that have a base
        /// class whose name ends with "EventReceiver". Load errors are thrown to the caller.
        /// </summary>
        public void LoadAssembly(string path)
        {
            // Runs before any control is touched, so a failed load leaves the earlier path and
            // class list as they were.
            Type[] types = LoadTypes(path);

            this.assemblyTextBox.Text = path;
            this.classComboBox.Items.Clear();
            foreach (Type type in types)
            {
                // The null check is needed because LoadTypes can return the partial array of a
                // ReflectionTypeLoadException, whose failed entries are null.
                if (type != null && type.IsClass && !type.IsAbstract && (type.IsPublic || type.IsNestedPublic) && IsEventReceiver(type))
                {
                    // The items are Type objects, so the list shows each type's ToString text and
                    // SelectedClassType can cast the selection straight back.
                    this.classComboBox.Items.Add(type);
                }
            }
            if (this.classComboBox.Items.Count > 0)
            {
                this.classComboBox.SelectedIndex = 0;
            }
            // The list was cleared above, so loading an assembly with no matching class disables
            // OK even if an earlier assembly had enabled it.
            this.okButton.Enabled = this.SelectedClassType != null;
        }

        /// <summary>
        /// The types of the assembly at path; where some fail to load, the ones that did.
        /// </summary>
        internal static Type[] LoadTypes(string path)
        {
            // A missing or invalid file throws here; nothing in this method catches it.
            Assembly assembly = Assembly.LoadFrom(path);
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Keeps the types that did load; the array still has null entries for the ones
                // that failed.
                return e.Types;
            }
        }

        private static bool IsEventReceiver(Type type)
        {
            // Only base types are checked, never the type itself, and the whole chain is walked,
            // so indirect subclasses match; the test is by name alone.
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                if (baseType.Name.EndsWith("EventReceiver"))
                {
                    return true;
                }
            }
            return false;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        this.LoadAssembly(dialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the dialog open after a bad file, with the error
                        // text shown.
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private System.Windows.Forms.Label eventTypeLabel;
        private System.Windows.Forms.ComboBox eventTypeComboBox;
        private System.Windows.Forms.Label assemblyLabel;
        private System.Windows.Forms.TextBox assemblyTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label classLabel;
        private System.Windows.Forms.ComboBox classComboBox;
        private System.Windows.Forms.Label sequenceLabel;
        private System.Windows.Forms.TextBox sequenceTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        private void InitializeComponent()
        {
            this.eventTypeLabel = new System.Windows.Forms.Label();
            this.eventTypeComboBox = new System.Windows.Forms.ComboBox();
            this.assemblyLabel = new System.Windows.Forms.Label();
            this.assemblyTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.classLabel = new System.Windows.Forms.Label();
            this.classComboBox = new System.Windows.Forms.ComboBox();
            this.sequenceLabel = new System.Windows.Forms.Label();
            this.sequenceTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // eventTypeLabel
            // 
            this.eventTypeLabel.AutoSize = true;
            this.eventTypeLabel.Location = new System.Drawing.Point(12, 15);
            this.eventTypeLabel.Name = "eventTypeLabel";
            this.eventTypeLabel.Size = new System.Drawing.Size(63, 13);
            this.eventTypeLabel.TabIndex = 0;
            this.eventTypeLabel.Text = "Event type:";
            // 
            // eventTypeComboBox
            // 
            this.eventTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventTypeComboBox.Location = new System.Drawing.Point(90, 12);
            this.eventTypeComboBox.Name = "eventTypeComboBox";
            this.eventTypeComboBox.Size = new System.Drawing.Size(338, 21);
            this.eventTypeComboBox.TabIndex = 1;
            // 
            // assemblyLabel
            // 
            this.assemblyLabel.AutoSize = true;
            this.assemblyLabel.Location = new System.Drawing.Point(12, 44);
            this.assemblyLabel.Name = "assemblyLabel";
            this.assemblyLabel.Size = new System.Drawing.Size(54, 13);
            this.assemblyLabel.TabIndex = 2;
            this.assemblyLabel.Text = "Assembly:";
            // 
            // assemblyTextBox
            // 
            this.assemblyTextBox.Location = new System.Drawing.Point(90, 41);
            this.assemblyTextBox.Name = "assemblyTextBox";
            this.assemblyTextBox.ReadOnly = true;
            this.assemblyTextBox.Size = new System.Drawing.Size(257, 20);
            this.assemblyTextBox.TabIndex = 3;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(353, 39);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 4;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // classLabel
            // 
            this.classLabel.AutoSize = true;
            this.classLabel.Location = new System.Drawing.Point(12, 73);
            this.classLabel.Name = "classLabel";
            this.classLabel.Size = new System.Drawing.Size(35, 13);
            this.classLabel.TabIndex = 5;
            this.classLabel.Text = "Class:";
            // 
            // classComboBox
            // 
            this.classComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.classComboBox.Location = new System.Drawing.Point(90, 70);
            this.classComboBox.Name = "classComboBox";
            this.classComboBox.Size = new System.Drawing.Size(338, 21);
            this.classComboBox.TabIndex = 6;
            // 
            // sequenceLabel
            // 
            this.sequenceLabel.AutoSize = true;
            this.sequenceLabel.Location = new System.Drawing.Point(12, 102);
            this.sequenceLabel.Name = "sequenceLabel";
            this.sequenceLabel.Size = new System.Drawing.Size(59, 13);
            this.sequenceLabel.TabIndex = 7;
            this.sequenceLabel.Text = "Sequence:";
            // 
            // sequenceTextBox
            // 
            this.sequenceTextBox.Location = new System.Drawing.Point(90, 99);
            this.sequenceTextBox.Name = "sequenceTextBox";
            this.sequenceTextBox.Size = new System.Drawing.Size(100, 20);
            this.sequenceTextBox.TabIndex = 8;
            this.sequenceTextBox.Text = "10000";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(272, 138);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(353, 138);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancel";
            // 
            // DialogEventHandlerForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(440, 173);
            this.Controls.Add(this.eventTypeLabel);
            this.Controls.Add(this.eventTypeComboBox);
            this.Controls.Add(this.assemblyLabel);
            this.Controls.Add(this.assemblyTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.classLabel);
            this.Controls.Add(this.classComboBox);
            this.Controls.Add(this.sequenceLabel);
            this.Controls.Add(this.sequenceTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogEventHandlerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add event receiver";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
