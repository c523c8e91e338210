/*
 * Collects what is needed for a new timer job: a class from an assembly, one of its public
 * constructors wrapped in SPSiteExplorer.ConstructorInfo, a title, an optional server and an
 * SPJobLockType. The caller sets Servers before showing the dialog and reads JobTitle, CI, Server
 * and LockType after OK. Browsing calls LoadAssembly, which uses DialogEventHandlerForm.LoadTypes
 * and selects the first job class; that selection raises classComboBox_SelectedIndexChanged, which
 * fills the constructor list. OK is enabled only while a constructor is selected.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.SharePoint.Administration;

namespace MOSSControls
{
    /// <summary>
    /// Dialog that picks a timer job class from an assembly, one of its constructors, a title,
    /// a server and a lock type for a new job definition.
    /// </summary>
    public class DialogJobDefinitionForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Kept as assigned so the getter returns the same collection the list was filled from.
        /// </summary>
        private SPServerCollection servers;

        public DialogJobDefinitionForm()
        {
            this.InitializeComponent();
            // Enum.GetValues yields boxed SPJobLockType values, which is what LockType unboxes.
            foreach (SPJobLockType lockType in Enum.GetValues(typeof(SPJobLockType)))
            {
                this.lockTypeComboBox.Items.Add(lockType);
            }
            // LockType unboxes SelectedItem directly, so a null selection would throw; selecting
            // index 0 here gives it a value from the start.
            this.lockTypeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The servers offered in the server list. None is preselected, so Server stays null
        /// unless the user picks one.
        /// </summary>
        public SPServerCollection Servers
        {
            get { return this.servers; }
            set
            {
                this.servers = value;
                // Clearing first means assigning twice does not duplicate servers; assigning null
                // leaves the list empty.
                this.serverComboBox.Items.Clear();
                if (value != null)
                {
                    foreach (SPServer server in value)
                    {
                        // The list shows each server through DisplayMember "Name", set in
                        // InitializeComponent.
                        this.serverComboBox.Items.Add(server);
                    }
                }
            }
        }

        public string JobTitle
        {
            get { return this.titleTextBox.Text; }
        }

        public SPSiteExplorer.ConstructorInfo CI
        {
            // Null when no class or no public constructor is selected.
            get { return this.constructorComboBox.SelectedItem as SPSiteExplorer.ConstructorInfo; }
        }

        public SPServer Server
        {
            get { return this.serverComboBox.SelectedItem as SPServer; }
        }

        public SPJobLockType LockType
        {
            get { return (SPJobLockType)this.lockTypeComboBox.SelectedItem; }
        }

        public Type SelectedClassType
        {
            get { return this.classComboBox.SelectedItem as Type; }
        }

        public string SelectedClassName
        {
            get { return this.SelectedClassType == null ? null : this.SelectedClassType.FullName; }
        }

        /// <summary>
        /// Loads the assembly at path and lists its non-abstract SPJobDefinition classes. Load
        /// errors are thrown to the caller.
        /// </summary>
        public void LoadAssembly(string path)
        {
            Type[] types = DialogEventHandlerForm.LoadTypes(path);

            this.assemblyTextBox.Text = path;
            this.classComboBox.Items.Clear();
            // Cleared here as well, so an assembly with no job class leaves no constructors from
            // the previous one that would keep CI set and OK enabled.
            this.constructorComboBox.Items.Clear();
            foreach (Type type in types)
            {
                // IsAssignableFrom accepts SPJobDefinition and classes derived from it at any
                // depth, and there is no visibility check, so non-public classes are listed too.
                if (type != null && type.IsClass && !type.IsAbstract && typeof(SPJobDefinition).IsAssignableFrom(type))
                {
                    this.classComboBox.Items.Add(type);
                }
            }
            if (this.classComboBox.Items.Count > 0)
            {
                // Moving from index -1 to 0 raises SelectedIndexChanged, which fills the
                // constructor list before CI is read below.
                this.classComboBox.SelectedIndex = 0;
            }
            // For example, one job class with two public constructors gives a class at index 0, a
            // constructor list of two with the first selected, and OK enabled.
            this.okButton.Enabled = this.CI != null;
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
                        // Caught here so a bad file shows its message and leaves the dialog open.
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the public constructors of the chosen class and selects the first one.
        /// </summary>
        private void classComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.constructorComboBox.Items.Clear();
            if (this.SelectedClassType != null)
            {
                // GetConstructors returns public instance constructors only, so a class with none
                // leaves the list empty and OK disabled.
                foreach (System.Reflection.ConstructorInfo ci in this.SelectedClassType.GetConstructors())
                {
                    this.constructorComboBox.Items.Add(new SPSiteExplorer.ConstructorInfo(ci));
                }
            }
            if (this.constructorComboBox.Items.Count > 0)
            {
                this.constructorComboBox.SelectedIndex = 0;
            }
            this.okButton.Enabled = this.CI != null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private System.Windows.Forms.Label assemblyLabel;
        private System.Windows.Forms.TextBox assemblyTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label classLabel;
        private System.Windows.Forms.ComboBox classComboBox;
        private System.Windows.Forms.Label constructorLabel;
        private System.Windows.Forms.ComboBox constructorComboBox;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.ComboBox serverComboBox;
        private System.Windows.Forms.Label lockTypeLabel;
        private System.Windows.Forms.ComboBox lockTypeComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        private void InitializeComponent()
        {
            this.assemblyLabel = new System.Windows.Forms.Label();
            this.assemblyTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.classLabel = new System.Windows.Forms.Label();
            this.classComboBox = new System.Windows.Forms.ComboBox();
            this.constructorLabel = new System.Windows.Forms.Label();
            this.constructorComboBox = new System.Windows.Forms.ComboBox();
            this.titleLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.serverLabel = new System.Windows.Forms.Label();
            this.serverComboBox = new System.Windows.Forms.ComboBox();
            this.lockTypeLabel = new System.Windows.Forms.Label();
            this.lockTypeComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // assemblyLabel
            // 
            this.assemblyLabel.AutoSize = true;
            this.assemblyLabel.Location = new System.Drawing.Point(12, 15);
            this.assemblyLabel.Name = "assemblyLabel";
            this.assemblyLabel.Size = new System.Drawing.Size(54, 13);
            this.assemblyLabel.TabIndex = 0;
            this.assemblyLabel.Text = "Assembly:";
            // 
            // assemblyTextBox
            // 
            this.assemblyTextBox.Location = new System.Drawing.Point(90, 12);
            this.assemblyTextBox.Name = "assemblyTextBox";
            this.assemblyTextBox.ReadOnly = true;
            this.assemblyTextBox.Size = new System.Drawing.Size(257, 20);
            this.assemblyTextBox.TabIndex = 1;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(353, 10);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // classLabel
            // 
            this.classLabel.AutoSize = true;
            this.classLabel.Location = new System.Drawing.Point(12, 44);
            this.classLabel.Name = "classLabel";
            this.classLabel.Size = new System.Drawing.Size(35, 13);
            this.classLabel.TabIndex = 3;
            this.classLabel.Text = "Class:";
            // 
            // classComboBox
            // 
            this.classComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.classComboBox.Location = new System.Drawing.Point(90, 41);
            this.classComboBox.Name = "classComboBox";
            this.classComboBox.Size = new System.Drawing.Size(338, 21);
            this.classComboBox.TabIndex = 4;
            this.classComboBox.SelectedIndexChanged += new System.EventHandler(this.classComboBox_SelectedIndexChanged);
            // 
            // constructorLabel
            // 
            this.constructorLabel.AutoSize = true;
            this.constructorLabel.Location = new System.Drawing.Point(12, 73);
            this.constructorLabel.Name = "constructorLabel";
            this.constructorLabel.Size = new System.Drawing.Size(64, 13);
            this.constructorLabel.TabIndex = 5;
            this.constructorLabel.Text = "Constructor:";
            // 
            // constructorComboBox
            // 
            this.constructorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.constructorComboBox.Location = new System.Drawing.Point(90, 70);
            this.constructorComboBox.Name = "constructorComboBox";
            this.constructorComboBox.Size = new System.Drawing.Size(338, 21);
            this.constructorComboBox.TabIndex = 6;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(12, 102);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(30, 13);
            this.titleLabel.TabIndex = 7;
            this.titleLabel.Text = "Title:";
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(90, 99);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(338, 20);
            this.titleTextBox.TabIndex = 8;
            // 
            // serverLabel
            // 
            this.serverLabel.AutoSize = true;
            this.serverLabel.Location = new System.Drawing.Point(12, 131);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(41, 13);
            this.serverLabel.TabIndex = 9;
            this.serverLabel.Text = "Server:";
            // 
            // serverComboBox
            // 
            this.serverComboBox.DisplayMember = "Name";
            this.serverComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.serverComboBox.Location = new System.Drawing.Point(90, 128);
            this.serverComboBox.Name = "serverComboBox";
            this.serverComboBox.Size = new System.Drawing.Size(338, 21);
            this.serverComboBox.TabIndex = 10;
            // 
            // lockTypeLabel
            // 
            this.lockTypeLabel.AutoSize = true;
            this.lockTypeLabel.Location = new System.Drawing.Point(12, 160);
            this.lockTypeLabel.Name = "lockTypeLabel";
            this.lockTypeLabel.Size = new System.Drawing.Size(58, 13);
            this.lockTypeLabel.TabIndex = 11;
            this.lockTypeLabel.Text = "Lock type:";
            // 
            // lockTypeComboBox
            // 
            this.lockTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lockTypeComboBox.Location = new System.Drawing.Point(90, 157);
            this.lockTypeComboBox.Name = "lockTypeComboBox";
            this.lockTypeComboBox.Size = new System.Drawing.Size(338, 21);
            this.lockTypeComboBox.TabIndex = 12;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(272, 196);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 13;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(353, 196);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 14;
            this.cancelButton.Text = "Cancel";
            // 
            // DialogJobDefinitionForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(440, 231);
            this.Controls.Add(this.assemblyLabel);
            this.Controls.Add(this.assemblyTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.classLabel);
            this.Controls.Add(this.classComboBox);
            this.Controls.Add(this.constructorLabel);
            this.Controls.Add(this.constructorComboBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.serverComboBox);
            this.Controls.Add(this.lockTypeLabel);
            this.Controls.Add(this.lockTypeComboBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogJobDefinitionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New job definition";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
