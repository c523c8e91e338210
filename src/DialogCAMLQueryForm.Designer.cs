namespace MOSSControls
{
    partial class DialogCAMLQueryForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblList = new System.Windows.Forms.Label();
            this.lblWeb = new System.Windows.Forms.Label();
            this.lblViewFields = new System.Windows.Forms.Label();
            this.cmbWebs = new System.Windows.Forms.ComboBox();
            this.cmbLists = new System.Windows.Forms.ComboBox();
            this.txtViewFields = new System.Windows.Forms.TextBox();
            this.cmbFields = new System.Windows.Forms.ComboBox();
            this.cmdAddField = new System.Windows.Forms.Button();
            this.lblQuery = new System.Windows.Forms.Label();
            this.txtQuery = new System.Windows.Forms.TextBox();
            this.cmdAddLogic = new System.Windows.Forms.Button();
            this.cmdExecute = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.grdSPItems = new System.Windows.Forms.DataGridView();
            this.lblQueryInfo = new System.Windows.Forms.Label();
            this.pnlResults = new System.Windows.Forms.Panel();
            this.chkBoxIsJoin = new System.Windows.Forms.CheckBox();
            this.lblLinkedTitle = new System.Windows.Forms.Label();
            this.txtboxTitle = new System.Windows.Forms.TextBox();
            this.chkcmbLinkedQueryFields = new System.Windows.Forms.CheckedListBox();
            this.cmdLaunchFieldsDialog = new System.Windows.Forms.Button();
            this.cmbFieldRelation = new System.Windows.Forms.ComboBox();
            this.lblValue = new System.Windows.Forms.Label();
            this.radCrossSiteQry = new System.Windows.Forms.CheckBox();
            this.cmbFieldValue = new System.Windows.Forms.ComboBox();
            this.grpBoxMapFields = new System.Windows.Forms.GroupBox();
            this.lstBoxMaps = new System.Windows.Forms.ListBox();
            this.cmdUnmapField = new System.Windows.Forms.Button();
            this.cmdMapField = new System.Windows.Forms.Button();
            this.lstBoxLinkedField = new System.Windows.Forms.ListBox();
            this.lstBoxField = new System.Windows.Forms.ListBox();
            this.tabBottomTabs = new System.Windows.Forms.TabControl();
            this.tabResults = new System.Windows.Forms.TabPage();
            this.tabLinkedQuery = new System.Windows.Forms.TabPage();
            this.grpBoxLinkedQuery = new System.Windows.Forms.GroupBox();
            this.chkBoxIsParent = new System.Windows.Forms.CheckBox();
            this.tabMapFields = new System.Windows.Forms.TabPage();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.txtQueryResults = new System.Windows.Forms.TextBox();
            this.chkViewAttributes = new System.Windows.Forms.CheckBox();
            this.chkRecursive = new System.Windows.Forms.CheckBox();
            this.cmbWebsScope = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.grdSPItems)).BeginInit();
            this.pnlResults.SuspendLayout();
            this.grpBoxMapFields.SuspendLayout();
            this.tabBottomTabs.SuspendLayout();
            this.tabResults.SuspendLayout();
            this.tabLinkedQuery.SuspendLayout();
            this.grpBoxLinkedQuery.SuspendLayout();
            this.tabMapFields.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblList
            // 
            this.lblList.AutoSize = true;
            this.lblList.Location = new System.Drawing.Point(1, 44);
            this.lblList.Name = "lblList";
            this.lblList.Size = new System.Drawing.Size(28, 13);
            this.lblList.TabIndex = 0;
            this.lblList.Text = "List:";
            // 
            // lblWeb
            // 
            this.lblWeb.AutoSize = true;
            this.lblWeb.Location = new System.Drawing.Point(1, 17);
            this.lblWeb.Name = "lblWeb";
            this.lblWeb.Size = new System.Drawing.Size(35, 13);
            this.lblWeb.TabIndex = 2;
            this.lblWeb.Text = "Webs:";
            // 
            // lblViewFields
            // 
            this.lblViewFields.AutoSize = true;
            this.lblViewFields.Location = new System.Drawing.Point(1, 72);
            this.lblViewFields.Name = "lblViewFields";
            this.lblViewFields.Size = new System.Drawing.Size(60, 13);
            this.lblViewFields.TabIndex = 3;
            this.lblViewFields.Text = "ViewFields:";
            // 
            // cmbWebs
            // 
            this.cmbWebs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbWebs.FormattingEnabled = true;
            this.cmbWebs.Items.AddRange(new object[] {
            "",
            "(Select a web)"});
            this.cmbWebs.Location = new System.Drawing.Point(56, 9);
            this.cmbWebs.Name = "cmbWebs";
            this.cmbWebs.Size = new System.Drawing.Size(297, 21);
            this.cmbWebs.TabIndex = 0;
            this.cmbWebs.SelectedIndexChanged += new System.EventHandler(this.cmbWebs_SelectedIndexChanged);
            // 
            // cmbLists
            // 
            this.cmbLists.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLists.FormattingEnabled = true;
            this.cmbLists.Location = new System.Drawing.Point(56, 36);
            this.cmbLists.Name = "cmbLists";
            this.cmbLists.Size = new System.Drawing.Size(465, 21);
            this.cmbLists.TabIndex = 5;
            this.cmbLists.SelectedIndexChanged += new System.EventHandler(this.cmbLists_SelectedIndexChanged);
            // 
            // txtViewFields
            // 
            this.txtViewFields.AcceptsReturn = true;
            this.txtViewFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtViewFields.Location = new System.Drawing.Point(4, 88);
            this.txtViewFields.Multiline = true;
            this.txtViewFields.Name = "txtViewFields";
            this.txtViewFields.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtViewFields.Size = new System.Drawing.Size(205, 87);
            this.txtViewFields.TabIndex = 6;
            this.txtViewFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtViewFields_KeyDown);
            // 
            // cmbFields
            // 
            this.cmbFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFields.FormattingEnabled = true;
            this.cmbFields.Location = new System.Drawing.Point(215, 88);
            this.cmbFields.Name = "cmbFields";
            this.cmbFields.Size = new System.Drawing.Size(306, 21);
            this.cmbFields.TabIndex = 7;
            this.cmbFields.SelectedIndexChanged += new System.EventHandler(this.cmbFields_SelectedIndexChanged);
            // 
            // cmdAddField
            // 
            this.cmdAddField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddField.Location = new System.Drawing.Point(215, 115);
            this.cmdAddField.Name = "cmdAddField";
            this.cmdAddField.Size = new System.Drawing.Size(101, 23);
            this.cmdAddField.TabIndex = 8;
            this.cmdAddField.Text = "Add Field";
            this.cmdAddField.UseVisualStyleBackColor = true;
            this.cmdAddField.Click += new System.EventHandler(this.cmdAddField_Click);
            // 
            // lblQuery
            // 
            this.lblQuery.AutoSize = true;
            this.lblQuery.Location = new System.Drawing.Point(1, 186);
            this.lblQuery.Name = "lblQuery";
            this.lblQuery.Size = new System.Drawing.Size(35, 13);
            this.lblQuery.TabIndex = 9;
            this.lblQuery.Text = "Query:";
            // 
            // txtQuery
            // 
            this.txtQuery.AcceptsReturn = true;
            this.txtQuery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtQuery.Location = new System.Drawing.Point(4, 202);
            this.txtQuery.Multiline = true;
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtQuery.Size = new System.Drawing.Size(517, 128);
            this.txtQuery.TabIndex = 15;
            this.txtQuery.Text = "";
            this.txtQuery.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQuery_KeyDown);
            // 
            // cmdAddLogic
            // 
            this.cmdAddLogic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddLogic.Location = new System.Drawing.Point(322, 115);
            this.cmdAddLogic.Name = "cmdAddLogic";
            this.cmdAddLogic.Size = new System.Drawing.Size(101, 23);
            this.cmdAddLogic.TabIndex = 9;
            this.cmdAddLogic.Text = "Add Logic";
            this.cmdAddLogic.UseVisualStyleBackColor = true;
            this.cmdAddLogic.Click += new System.EventHandler(this.cmdAddLogic_Click);
            // 
            // cmdExecute
            // 
            this.cmdExecute.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdExecute.Location = new System.Drawing.Point(173, 336);
            this.cmdExecute.Name = "cmdExecute";
            this.cmdExecute.Size = new System.Drawing.Size(75, 23);
            this.cmdExecute.TabIndex = 16;
            this.cmdExecute.Text = "Execute";
            this.cmdExecute.UseVisualStyleBackColor = true;
            this.cmdExecute.Click += new System.EventHandler(this.cmdExecute_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(293, 335);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 17;
            this.cmdCancel.Text = "Close";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // grdSPItems
            // 
            this.grdSPItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdSPItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdSPItems.Location = new System.Drawing.Point(1, 22);
            this.grdSPItems.Name = "grdSPItems";
            this.grdSPItems.Size = new System.Drawing.Size(495, 143);
            this.grdSPItems.TabIndex = 14;
            // 
            // lblQueryInfo
            // 
            this.lblQueryInfo.AutoSize = true;
            this.lblQueryInfo.Location = new System.Drawing.Point(3, 6);
            this.lblQueryInfo.Name = "lblQueryInfo";
            this.lblQueryInfo.Size = new System.Drawing.Size(40, 13);
            this.lblQueryInfo.TabIndex = 15;
            this.lblQueryInfo.Text = "Results";
            // 
            // pnlResults
            // 
            this.pnlResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlResults.Controls.Add(this.grdSPItems);
            this.pnlResults.Controls.Add(this.lblQueryInfo);
            this.pnlResults.Location = new System.Drawing.Point(5, 6);
            this.pnlResults.Name = "pnlResults";
            this.pnlResults.Size = new System.Drawing.Size(501, 168);
            this.pnlResults.TabIndex = 16;
            // 
            // chkBoxIsJoin
            // 
            this.chkBoxIsJoin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkBoxIsJoin.AutoSize = true;
            this.chkBoxIsJoin.Checked = true;
            this.chkBoxIsJoin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoxIsJoin.Location = new System.Drawing.Point(116, 110);
            this.chkBoxIsJoin.Name = "chkBoxIsJoin";
            this.chkBoxIsJoin.Size = new System.Drawing.Size(87, 17);
            this.chkBoxIsJoin.TabIndex = 22;
            this.chkBoxIsJoin.Text = "Is Join";
            this.chkBoxIsJoin.UseVisualStyleBackColor = true;
            this.chkBoxIsJoin.CheckedChanged += new System.EventHandler(this.chkBoxIsJoin_CheckedChanged);
            // 
            // lblLinkedTitle
            // 
            this.lblLinkedTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLinkedTitle.AutoSize = true;
            this.lblLinkedTitle.Location = new System.Drawing.Point(17, 87);
            this.lblLinkedTitle.Name = "lblLinkedTitle";
            this.lblLinkedTitle.Size = new System.Drawing.Size(93, 13);
            this.lblLinkedTitle.TabIndex = 21;
            this.lblLinkedTitle.Text = "Linked Title:";
            // 
            // txtboxTitle
            // 
            this.txtboxTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtboxTitle.Location = new System.Drawing.Point(116, 84);
            this.txtboxTitle.Name = "txtboxTitle";
            this.txtboxTitle.Size = new System.Drawing.Size(375, 20);
            this.txtboxTitle.TabIndex = 20;
            this.txtboxTitle.Text = "Linked_";
            // 
            // chkcmbLinkedQueryFields
            // 
            this.chkcmbLinkedQueryFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkcmbLinkedQueryFields.FormattingEnabled = true;
            this.chkcmbLinkedQueryFields.Location = new System.Drawing.Point(116, 15);
            this.chkcmbLinkedQueryFields.MultiColumn = true;
            this.chkcmbLinkedQueryFields.Name = "chkcmbLinkedQueryFields";
            this.chkcmbLinkedQueryFields.Size = new System.Drawing.Size(375, 64);
            this.chkcmbLinkedQueryFields.TabIndex = 17;
            // 
            // cmdLaunchFieldsDialog
            // 
            this.cmdLaunchFieldsDialog.Location = new System.Drawing.Point(6, 19);
            this.cmdLaunchFieldsDialog.Name = "cmdLaunchFieldsDialog";
            this.cmdLaunchFieldsDialog.Size = new System.Drawing.Size(104, 23);
            this.cmdLaunchFieldsDialog.TabIndex = 16;
            this.cmdLaunchFieldsDialog.Text = "Linked Query";
            this.cmdLaunchFieldsDialog.UseVisualStyleBackColor = true;
            this.cmdLaunchFieldsDialog.Click += new System.EventHandler(this.cmdLaunchFieldsDialog_Click);
            // 
            // cmbFieldRelation
            // 
            this.cmbFieldRelation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFieldRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFieldRelation.FormattingEnabled = true;
            this.cmbFieldRelation.Items.AddRange(new object[] {
            "<GreaterThan>",
            "<GreaterThanOrEqual>",
            "<LessThan>",
            "<LessThanOrEqual>",
            "<Equal>",
            "<NotEqual>",
            "<BeginsWith>",
            "<Contains>",
            "<DateRangesOverlap>",
            "<IsNull>",
            "<IsNotNull>"});
            this.cmbFieldRelation.Location = new System.Drawing.Point(429, 115);
            this.cmbFieldRelation.Name = "cmbFieldRelation";
            this.cmbFieldRelation.Size = new System.Drawing.Size(92, 21);
            this.cmbFieldRelation.TabIndex = 10;
            // 
            // lblValue
            // 
            this.lblValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(319, 145);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(34, 13);
            this.lblValue.TabIndex = 19;
            this.lblValue.Text = "Value:";
            // 
            // radCrossSiteQry
            // 
            this.radCrossSiteQry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.radCrossSiteQry.AutoSize = true;
            this.radCrossSiteQry.Checked = true;
            this.radCrossSiteQry.CheckState = System.Windows.Forms.CheckState.Checked;
            this.radCrossSiteQry.Location = new System.Drawing.Point(395, 185);
            this.radCrossSiteQry.Name = "radCrossSiteQry";
            this.radCrossSiteQry.Size = new System.Drawing.Size(126, 17);
            this.radCrossSiteQry.TabIndex = 14;
            this.radCrossSiteQry.Text = "Cross Site Query";
            this.radCrossSiteQry.UseVisualStyleBackColor = true;
            // 
            // cmbFieldValue
            // 
            this.cmbFieldValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFieldValue.FormattingEnabled = true;
            this.cmbFieldValue.Location = new System.Drawing.Point(359, 142);
            this.cmbFieldValue.Name = "cmbFieldValue";
            this.cmbFieldValue.Size = new System.Drawing.Size(162, 21);
            this.cmbFieldValue.Sorted = true;
            this.cmbFieldValue.TabIndex = 11;
            // 
            // grpBoxMapFields
            // 
            this.grpBoxMapFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBoxMapFields.Controls.Add(this.lstBoxMaps);
            this.grpBoxMapFields.Controls.Add(this.cmdUnmapField);
            this.grpBoxMapFields.Controls.Add(this.cmdMapField);
            this.grpBoxMapFields.Controls.Add(this.lstBoxLinkedField);
            this.grpBoxMapFields.Controls.Add(this.lstBoxField);
            this.grpBoxMapFields.Location = new System.Drawing.Point(4, 3);
            this.grpBoxMapFields.Name = "grpBoxMapFields";
            this.grpBoxMapFields.Size = new System.Drawing.Size(502, 172);
            this.grpBoxMapFields.TabIndex = 25;
            this.grpBoxMapFields.TabStop = false;
            this.grpBoxMapFields.Text = "Map Fields";
            // 
            // lstBoxMaps
            // 
            this.lstBoxMaps.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBoxMaps.FormattingEnabled = true;
            this.lstBoxMaps.Location = new System.Drawing.Point(6, 109);
            this.lstBoxMaps.Name = "lstBoxMaps";
            this.lstBoxMaps.Size = new System.Drawing.Size(490, 56);
            this.lstBoxMaps.TabIndex = 4;
            // 
            // cmdUnmapField
            // 
            this.cmdUnmapField.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdUnmapField.Location = new System.Drawing.Point(242, 61);
            this.cmdUnmapField.Name = "cmdUnmapField";
            this.cmdUnmapField.Size = new System.Drawing.Size(26, 23);
            this.cmdUnmapField.TabIndex = 3;
            this.cmdUnmapField.Text = "-";
            this.cmdUnmapField.UseVisualStyleBackColor = true;
            this.cmdUnmapField.Click += new System.EventHandler(this.cmdUnmapField_Click);
            // 
            // cmdMapField
            // 
            this.cmdMapField.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdMapField.Location = new System.Drawing.Point(242, 32);
            this.cmdMapField.Name = "cmdMapField";
            this.cmdMapField.Size = new System.Drawing.Size(26, 23);
            this.cmdMapField.TabIndex = 2;
            this.cmdMapField.Text = "+";
            this.cmdMapField.UseVisualStyleBackColor = true;
            this.cmdMapField.Click += new System.EventHandler(this.cmdMapField_Click);
            // 
            // lstBoxLinkedField
            // 
            this.lstBoxLinkedField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBoxLinkedField.FormattingEnabled = true;
            this.lstBoxLinkedField.Location = new System.Drawing.Point(274, 21);
            this.lstBoxLinkedField.Name = "lstBoxLinkedField";
            this.lstBoxLinkedField.Size = new System.Drawing.Size(222, 82);
            this.lstBoxLinkedField.Sorted = true;
            this.lstBoxLinkedField.TabIndex = 1;
            // 
            // lstBoxField
            // 
            this.lstBoxField.FormattingEnabled = true;
            this.lstBoxField.Location = new System.Drawing.Point(6, 19);
            this.lstBoxField.Name = "lstBoxField";
            this.lstBoxField.Size = new System.Drawing.Size(230, 82);
            this.lstBoxField.Sorted = true;
            this.lstBoxField.TabIndex = 0;
            // 
            // tabBottomTabs
            // 
            this.tabBottomTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabBottomTabs.Controls.Add(this.tabResults);
            this.tabBottomTabs.Controls.Add(this.tabLinkedQuery);
            this.tabBottomTabs.Controls.Add(this.tabMapFields);
            this.tabBottomTabs.Controls.Add(this.tabLog);
            this.tabBottomTabs.Location = new System.Drawing.Point(4, 364);
            this.tabBottomTabs.Name = "tabBottomTabs";
            this.tabBottomTabs.SelectedIndex = 0;
            this.tabBottomTabs.Size = new System.Drawing.Size(517, 204);
            this.tabBottomTabs.TabIndex = 20;
            // 
            // tabResults
            // 
            this.tabResults.Controls.Add(this.pnlResults);
            this.tabResults.Location = new System.Drawing.Point(4, 22);
            this.tabResults.Name = "tabResults";
            this.tabResults.Padding = new System.Windows.Forms.Padding(3);
            this.tabResults.Size = new System.Drawing.Size(509, 178);
            this.tabResults.TabIndex = 0;
            this.tabResults.Text = "Results";
            this.tabResults.UseVisualStyleBackColor = true;
            // 
            // tabLinkedQuery
            // 
            this.tabLinkedQuery.Controls.Add(this.grpBoxLinkedQuery);
            this.tabLinkedQuery.Location = new System.Drawing.Point(4, 22);
            this.tabLinkedQuery.Name = "tabLinkedQuery";
            this.tabLinkedQuery.Padding = new System.Windows.Forms.Padding(3);
            this.tabLinkedQuery.Size = new System.Drawing.Size(509, 178);
            this.tabLinkedQuery.TabIndex = 1;
            this.tabLinkedQuery.Text = "Linked Query";
            this.tabLinkedQuery.UseVisualStyleBackColor = true;
            // 
            // grpBoxLinkedQuery
            // 
            this.grpBoxLinkedQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBoxLinkedQuery.Controls.Add(this.cmdLaunchFieldsDialog);
            this.grpBoxLinkedQuery.Controls.Add(this.chkBoxIsParent);
            this.grpBoxLinkedQuery.Controls.Add(this.txtboxTitle);
            this.grpBoxLinkedQuery.Controls.Add(this.chkBoxIsJoin);
            this.grpBoxLinkedQuery.Controls.Add(this.chkcmbLinkedQueryFields);
            this.grpBoxLinkedQuery.Controls.Add(this.lblLinkedTitle);
            this.grpBoxLinkedQuery.Location = new System.Drawing.Point(6, 6);
            this.grpBoxLinkedQuery.Name = "grpBoxLinkedQuery";
            this.grpBoxLinkedQuery.Size = new System.Drawing.Size(497, 166);
            this.grpBoxLinkedQuery.TabIndex = 24;
            this.grpBoxLinkedQuery.TabStop = false;
            this.grpBoxLinkedQuery.Text = "Linked Query";
            // 
            // chkBoxIsParent
            // 
            this.chkBoxIsParent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkBoxIsParent.AutoSize = true;
            this.chkBoxIsParent.Checked = true;
            this.chkBoxIsParent.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoxIsParent.Location = new System.Drawing.Point(116, 133);
            this.chkBoxIsParent.Name = "chkBoxIsParent";
            this.chkBoxIsParent.Size = new System.Drawing.Size(98, 17);
            this.chkBoxIsParent.TabIndex = 23;
            this.chkBoxIsParent.Text = "Is Parent Table";
            this.chkBoxIsParent.UseVisualStyleBackColor = true;
            // 
            // tabMapFields
            // 
            this.tabMapFields.Controls.Add(this.grpBoxMapFields);
            this.tabMapFields.Location = new System.Drawing.Point(4, 22);
            this.tabMapFields.Name = "tabMapFields";
            this.tabMapFields.Size = new System.Drawing.Size(509, 178);
            this.tabMapFields.TabIndex = 2;
            this.tabMapFields.Text = "Map Fields";
            this.tabMapFields.UseVisualStyleBackColor = true;
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.txtQueryResults);
            this.tabLog.Location = new System.Drawing.Point(4, 22);
            this.tabLog.Name = "tabLog";
            this.tabLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabLog.Size = new System.Drawing.Size(509, 178);
            this.tabLog.TabIndex = 3;
            this.tabLog.Text = "Log";
            this.tabLog.UseVisualStyleBackColor = true;
            // 
            // txtQueryResults
            // 
            this.txtQueryResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtQueryResults.Location = new System.Drawing.Point(6, 6);
            this.txtQueryResults.Multiline = true;
            this.txtQueryResults.Name = "txtQueryResults";
            this.txtQueryResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtQueryResults.Size = new System.Drawing.Size(498, 166);
            this.txtQueryResults.TabIndex = 0;
            // 
            // chkViewAttributes
            // 
            this.chkViewAttributes.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkViewAttributes.AutoSize = true;
            this.chkViewAttributes.Checked = true;
            this.chkViewAttributes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkViewAttributes.Location = new System.Drawing.Point(215, 185);
            this.chkViewAttributes.Name = "chkViewAttributes";
            this.chkViewAttributes.Size = new System.Drawing.Size(149, 17);
            this.chkViewAttributes.TabIndex = 13;
            this.chkViewAttributes.Text = "Show internal field names";
            this.chkViewAttributes.UseVisualStyleBackColor = true;
            this.chkViewAttributes.CheckedChanged += new System.EventHandler(this.chkViewAttributes_CheckedChanged);
            // 
            // chkRecursive
            // 
            this.chkRecursive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkRecursive.AutoSize = true;
            this.chkRecursive.Location = new System.Drawing.Point(395, 168);
            this.chkRecursive.Name = "chkRecursive";
            this.chkRecursive.Size = new System.Drawing.Size(105, 17);
            this.chkRecursive.TabIndex = 12;
            this.chkRecursive.Text = "Recursive Query";
            this.chkRecursive.UseVisualStyleBackColor = true;
            this.chkRecursive.CheckedChanged += new System.EventHandler(this.chkRecursive_CheckedChanged);
            // 
            // cmbWebsScope
            // 
            this.cmbWebsScope.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbWebsScope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebsScope.FormattingEnabled = true;
            this.cmbWebsScope.Items.AddRange(new object[] {
            "",
            "<Webs Scope=\"Recursive\" />",
            "<Webs Scope=\"SiteCollection\" />"});
            this.cmbWebsScope.Location = new System.Drawing.Point(359, 9);
            this.cmbWebsScope.Name = "cmbWebsScope";
            this.cmbWebsScope.Size = new System.Drawing.Size(162, 21);
            this.cmbWebsScope.TabIndex = 21;
            // 
            // DialogCAMLQueryForm
            // 
            this.AcceptButton = this.cmdExecute;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(524, 572);
            this.Controls.Add(this.cmbWebsScope);
            this.Controls.Add(this.chkRecursive);
            this.Controls.Add(this.chkViewAttributes);
            this.Controls.Add(this.tabBottomTabs);
            this.Controls.Add(this.cmbFieldValue);
            this.Controls.Add(this.radCrossSiteQry);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.cmbFieldRelation);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdExecute);
            this.Controls.Add(this.cmdAddLogic);
            this.Controls.Add(this.txtQuery);
            this.Controls.Add(this.lblQuery);
            this.Controls.Add(this.cmdAddField);
            this.Controls.Add(this.cmbFields);
            this.Controls.Add(this.txtViewFields);
            this.Controls.Add(this.cmbLists);
            this.Controls.Add(this.cmbWebs);
            this.Controls.Add(this.lblViewFields);
            this.Controls.Add(this.lblWeb);
            this.Controls.Add(this.lblList);
            this.Name = "DialogCAMLQueryForm";
            this.Text = "CAML Query";
            this.Load += new System.EventHandler(this.DialogCAMLQueryForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DialogCAMLQueryForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grdSPItems)).EndInit();
            this.pnlResults.ResumeLayout(false);
            this.pnlResults.PerformLayout();
            this.grpBoxMapFields.ResumeLayout(false);
            this.tabBottomTabs.ResumeLayout(false);
            this.tabResults.ResumeLayout(false);
            this.tabLinkedQuery.ResumeLayout(false);
            this.grpBoxLinkedQuery.ResumeLayout(false);
            this.grpBoxLinkedQuery.PerformLayout();
            this.tabMapFields.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.tabLog.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblList;
        private System.Windows.Forms.Label lblWeb;
        private System.Windows.Forms.Label lblViewFields;
        private System.Windows.Forms.ComboBox cmbWebs;
        private System.Windows.Forms.ComboBox cmbLists;
        private System.Windows.Forms.TextBox txtViewFields;
        private System.Windows.Forms.ComboBox cmbFields;
        private System.Windows.Forms.Button cmdAddField;
        private System.Windows.Forms.Label lblQuery;
        private System.Windows.Forms.TextBox txtQuery;
        private System.Windows.Forms.Button cmdAddLogic;
        private System.Windows.Forms.Button cmdExecute;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.DataGridView grdSPItems;
        private System.Windows.Forms.Label lblQueryInfo;
        private System.Windows.Forms.Panel pnlResults;
        private System.Windows.Forms.Button cmdLaunchFieldsDialog;
        private System.Windows.Forms.CheckedListBox chkcmbLinkedQueryFields;
        private System.Windows.Forms.ComboBox cmbFieldRelation;
        private System.Windows.Forms.Label lblValue;
        private System.Windows.Forms.Label lblLinkedTitle;
        private System.Windows.Forms.TextBox txtboxTitle;
        private System.Windows.Forms.CheckBox chkBoxIsJoin;
        private System.Windows.Forms.CheckBox radCrossSiteQry;
        private System.Windows.Forms.ComboBox cmbFieldValue;
        private System.Windows.Forms.GroupBox grpBoxMapFields;
        private System.Windows.Forms.ListBox lstBoxLinkedField;
        private System.Windows.Forms.ListBox lstBoxField;
        private System.Windows.Forms.Button cmdUnmapField;
        private System.Windows.Forms.Button cmdMapField;
        private System.Windows.Forms.ListBox lstBoxMaps;
        private System.Windows.Forms.TabControl tabBottomTabs;
        private System.Windows.Forms.TabPage tabResults;
        private System.Windows.Forms.TabPage tabLinkedQuery;
        private System.Windows.Forms.TabPage tabMapFields;
        private System.Windows.Forms.CheckBox chkBoxIsParent;
        private System.Windows.Forms.CheckBox chkViewAttributes;
        private System.Windows.Forms.CheckBox chkRecursive;
        private System.Windows.Forms.GroupBox grpBoxLinkedQuery;
        private System.Windows.Forms.ComboBox cmbWebsScope;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.TextBox txtQueryResults;
    }
}
