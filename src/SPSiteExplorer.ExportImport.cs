/*
 * Turns SharePoint site columns, content types, lists, list items and item versions into XML
 * elements under one shared root, saves such documents through file dialogs, and reads them back
 * to create columns. Each exporter takes an optional XmlDocument. Given one, it appends its
 * element to that document's root and returns null; given null, it builds its own with
 * CreateXMLDoc and returns it, so a group export can pass one document through many calls. What
 * gets exported often follows the current tree selection, and flags switch between copying raw
 * SchemaXml and writing attributes one by one. Import loads a chosen file, picks an importer by
 * the name of the root's first child, and for columns checks duplicates and field types against
 * the selected web or list before adding each one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.SharePoint;
using System.Xml;
using System.Diagnostics;

namespace MOSSControls
{
  public partial class SPSiteExplorer : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// exports all columns of a fieldgroup to be imported later.
    /// </summary>
    /// <param name="groupName">name of the fieldgroup</param>
    protected XmlDocument ExportColumn(string groupName)
    {
      // The root comes from CreateXMLDoc; each field exported below appends one Field element
      // under it, in tree order.
      XmlDocument doc = CreateXMLDoc();
      // With ExportColumnsUseSchemaXML set, the whole result comes from ExportColumnUseSchemaXML,
      // and the document created above is replaced rather than filled.
      if (ExportColumnsUseSchemaXML)
      {
        doc = ExportColumnUseSchemaXML(groupName);
      }
      else
      {
        // used for exporting a group completely
        foreach (TreeNode node in treeView.SelectedNode.Nodes)
        {
          // Because a document is passed in, each call appends to it and returns null. That return
          // value is ignored here.
          ExportColumn((SPField)node.Tag, doc);
        }
      }
      return doc;
    }
    /// <summary>
    /// exports a single field as XmlDocument
    /// gets used by the lookup and other special fields 
    /// to add special attributes
    /// </summary>
    /// <param name="field">Field to be exported</param>
    /// <param name="doc">document to add the field to; if null a new document is created</param>
    /// <returns>the document, if it was created here; otherwise null</returns>
    protected XmlDocument ExportColumn(SPField field, XmlDocument doc)
    {
      // Holds true when the caller supplied the document. The element is then only appended, and
      // null is returned instead of the caller's own document.
      bool deliverDocumentOnly = true;
      if (doc == null)
      {
        doc = CreateXMLDoc();
        deliverDocumentOnly = false;
      }
      XmlElement docEl = doc.DocumentElement;
      XmlElement elField = null;
      XmlElement elDefaultValue = null;
      elField = doc.CreateElement("Field");
      elField.SetAttribute("ID", Json.EncodeJsString(field.Id.ToString()));
      elField.SetAttribute("DisplayName", field.Title);
      elField.SetAttribute("InternalName", field.StaticName);
      elField.SetAttribute("Name", field.InternalName);
      elField.SetAttribute("Group", field.Group);
      elField.SetAttribute("Type", field.Type.ToString());
      // bool.ToString gives "True" or "False", so the upper-casing writes "TRUE" or "FALSE".
      // Sealed and Hidden below use the same form.
      elField.SetAttribute("Required", field.Required.ToString().ToUpper());
      // Sealed and Hidden are written only when they are true; a false value leaves the attribute
      // out entirely.
      if (field.Sealed)
        elField.SetAttribute("Sealed", field.Sealed.ToString().ToUpper());
      if (field.Hidden)
        elField.SetAttribute("Hidden", field.Hidden.ToString().ToUpper());
      // A Default element is added only when the value is non-empty.
      if (!string.IsNullOrEmpty(field.DefaultValue))
      {
        elDefaultValue = doc.CreateElement("Default");
        elDefaultValue.InnerText = field.DefaultValue;
        elField.AppendChild(elDefaultValue);
      }
      // The switch is keyed on the type's name as a string. Each case casts to the matching
      // SPField subclass and adds the attributes or child elements that only that type carries.
      switch (field.Type.ToString())
      {
        # region switch
        // For a choice column, EditFormat is written as Format, and the options become a CHOICES
        // element with one CHOICE child per option, in their stored order.
        case "Choice":
          SPFieldChoice choiceField = (SPFieldChoice)field;
          elField.SetAttribute("Format", choiceField.EditFormat.ToString());
          elField.SetAttribute("FillInChoice", choiceField.FillInChoice.ToString().ToUpper());
          // A choice column with no options gets no CHOICES element at all, instead of an empty
          // one.
          if (choiceField.Choices.Count > 0)
          {
            XmlElement elChoices = doc.CreateElement("CHOICES");
            foreach (string choice in choiceField.Choices)
            {
              XmlElement elOption = doc.CreateElement("CHOICE");
              elOption.InnerText = choice;
              elChoices.AppendChild(elOption);
            }
            elField.AppendChild(elChoices);
          }
          break;
        // Multi-choice shares the CHOICES layout with the single-choice case but writes no Format
        // attribute.
        case "MultiChoice":
          SPFieldMultiChoice multiChoiceField = (SPFieldMultiChoice)field;
          elField.SetAttribute("FillInChoice", multiChoiceField.FillInChoice.ToString().ToUpper());
          if (multiChoiceField.Choices.Count > 0)
          {
            XmlElement elChoices = doc.CreateElement("CHOICES");
            foreach (string choice in multiChoiceField.Choices)
            {
              XmlElement elOption = doc.CreateElement("CHOICE");
              elOption.InnerText = choice;
              elChoices.AppendChild(elOption);
            }
            elField.AppendChild(elChoices);
          }
          break;
        case "Lookup":
          SPFieldLookup lookupField = (SPFieldLookup)field;

          // The user chooses between two layouts. Yes writes a nested Lookup element with the
          // target web, list and list title; No writes only List and ShowField straight on the
          // Field element.
          if (MessageBox.Show("You have to switch to the appropriate list first, otherwise the" +
            " exported column schema might become messed up!" +
            " Do you want to export the field anyway?", "Export Field",
            MessageBoxButtons.YesNo) == DialogResult.Yes)
          {
            // The AllowMultipleValues flag is written as "True" or "False", without the
            // upper-casing used for the other flags.
            XmlElement elLookup = doc.CreateElement("Lookup");

            elLookup.SetAttribute("AllowMultipleValues", lookupField.AllowMultipleValues.ToString());
            elLookup.SetAttribute("LookupField", lookupField.LookupField);
            // Without a LookupList value, the LookupList and LookupListTitle attributes are
            // skipped, but LookupWeb is still written.
            if (lookupField.LookupList!=null)
            {
              elLookup.SetAttribute("LookupList", lookupField.LookupList);
              // The list title is looked up through the lookup's own web id and the LookupList
              // GUID string. That web and that list have to be reachable from fSiteCollection when exporting.
              using (SPWeb lookupWeb = fSiteCollection.AllWebs[lookupField.LookupWebId])
                elLookup.SetAttribute("LookupListTitle", lookupWeb.Lists[new Guid(lookupField.LookupList)].Title);
            }
            elLookup.SetAttribute("LookupWeb", Json.EncodeJsString(lookupField.LookupWebId.ToString()));
            elField.AppendChild(elLookup);
          }
          else
          {
            // this is the namespace. not really intelligent. a bit problematic
            // because if the namespace changes, the lookup is broken.
            elField.SetAttribute("List", lookupField.LookupList);
            // ShowField receives the name of the column the lookup shows in the target list.
            elField.SetAttribute("ShowField", lookupField.LookupField);
          }
          break;
        case "DateTime":
          SPFieldDateTime dateField = (SPFieldDateTime)field;
          elField.SetAttribute("Format", dateField.DisplayFormat.ToString());
          break;
        case "Number":
          SPFieldNumber numberField = (SPFieldNumber)field;
          // The "F" format writes the enum member's name instead of its number.
          elField.SetAttribute("Decimals", numberField.DisplayFormat.ToString("F"));
          // Max and Min are written only when a bound was set. An unbounded maximum stays at
          // Double.MaxValue and is left out, while a maximum of 100 is written as "100".
          if (numberField.MaximumValue < Double.MaxValue)
            elField.SetAttribute("Max", numberField.MaximumValue.ToString());
          if (numberField.MinimumValue > Double.MinValue)
            elField.SetAttribute("Min", numberField.MinimumValue.ToString());
          if (numberField.ShowAsPercentage)
            elField.SetAttribute("Percentage", numberField.ShowAsPercentage.ToString().ToUpper());
          break;
        case "URL":
          SPFieldUrl urlField = (SPFieldUrl)field;
          elField.SetAttribute("Format", urlField.DisplayFormat.ToString());
          break;
        // User and Contribution columns share one handler, and both are cast to SPFieldUser.
        case "User":
        case "Contribution":
          SPFieldUser userField = (SPFieldUser)field;
          elField.SetAttribute("SelectionMode", userField.SelectionMode.ToString());
          elField.SetAttribute("SelectionGroup", userField.SelectionGroup.ToString());
          break;
        case "Note":
          SPFieldMultiLineText multiLineField = (SPFieldMultiLineText)field;
          elField.SetAttribute("RichText", multiLineField.RichText.ToString().ToUpper());
          elField.SetAttribute("RichTextMode", multiLineField.RichTextMode.ToString());
          elField.SetAttribute("UnlimitedLengthinDocumentLibrary", multiLineField.UnlimitedLengthInDocumentLibrary.ToString().ToUpper());
          break;
        case "Text":
          SPFieldText singleLineField = (SPFieldText)field;
          // Only lengths below 255 are written. A MaxLength of 100 gives MaxLength="100", while
          // 255 leaves the attribute out.
          if (singleLineField.MaxLength < 255)
            elField.SetAttribute("MaxLength", singleLineField.MaxLength.ToString());
          break;
        // Any other type keeps only the common attributes and the optional Default element.
        default:
          break;
      # endregion
      }
      // The Field element is attached to the root only after all of its type-specific parts have
      // been added.
      docEl.AppendChild(elField);
      return deliverDocumentOnly ? null : doc;
    }

    /// <summary>
    /// Exports the selected Contenttype. The output is an XmlDocument which can be stored to a file.
    /// </summary> 
    public XmlDocument ExportContentType()
    {
      XmlDocument doc = null;
      // Nothing is exported, and null is returned, when no node is selected or the node carries no
      // Tag.
      if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
      {
        switch (treeView.SelectedNode.Tag.ToString())
        {
          // A group node is matched by comparing its Tag's string form with ObjectType.Group. The
          // node text is passed along as the group name.
          case ObjectType.Group:
            doc = ExportContentType(treeView.SelectedNode.Text);
            break;
          default:
            // Any other node is exported only if its Tag is an SPContentType; otherwise the result
            // stays null.
            if (treeView.SelectedNode.Tag is SPContentType)
              doc = ExportContentType((SPContentType)treeView.SelectedNode.Tag, null);
            break;
        }
      }
      return doc;
    }

    /// <summary>
    /// exports all contenttypes of a group
    /// </summary>
    /// <param name="groupName">name of the contenttypegroup</param>
    protected XmlDocument ExportContentType(string groupName)
    {
      XmlDocument doc = CreateXMLDoc();
      List<SPContentType> types = new List<SPContentType>();
      // The content types are read from the children of the selected tree node, not looked up by
      // groupName. Each child's Tag has to be an SPContentType.
      foreach (TreeNode node in treeView.SelectedNode.Nodes)
      {
        types.Add((SPContentType)node.Tag);
      }
      // A parent's ID is the start of its child's ID, so in ID order each parent comes before its
      // children and the import finds it.
      types.Sort((a, b) => string.Compare(a.Id.ToString(), b.Id.ToString(), StringComparison.OrdinalIgnoreCase));
      // In that sorted order, an ID such as 0x0101 compares lower than its child 0x010100AB,
      // because a shorter prefix sorts first under an ordinal comparison.
      foreach (SPContentType ct in types)
        ExportContentType(ct, doc);
      return doc;
    }
    /// <summary>
    /// Exports an Sharepoint Content-Type
    /// </summary>
    protected XmlDocument ExportContentType(SPContentType ct, XmlDocument doc)
    {
      bool deliverDocumentOnly = true;
      if (doc == null)
      {
        doc = CreateXMLDoc();
        deliverDocumentOnly = false;
      }
      XmlElement docEl = doc.DocumentElement;
      XmlElement elContentType = null;
      XmlElement elSlot = null;
      XmlElement elField = null;
      elContentType = doc.CreateElement("ContentType");
      // With ExportContentTypesUseSchemaXML set, the content type's SchemaXml becomes the inner
      // markup of the ContentType element, and no Columns list is built.
      if (ExportContentTypesUseSchemaXML)
      {
        elContentType.InnerXml = ct.SchemaXml;
        docEl.AppendChild(elContentType);
      }
      else
      {
        elContentType.SetAttribute("ID", ct.Id.ToString());
        elContentType.SetAttribute("Name", ct.Name);
        elContentType.SetAttribute("Description", ct.Description);
        elContentType.SetAttribute("Group", ct.Group);
        // When fExportContentTypesUseSimpleXML is set, parent, version and state attributes are left out here and on each
        // column.
        if (!fExportContentTypesUseSimpleXML)
        {
          // A content type must have a Parent here, since both its ID and its Name are read.
          elContentType.SetAttribute("Parent", ct.Parent.Id.ToString());
          elContentType.SetAttribute("Version", ct.Version.ToString());
          elContentType.SetAttribute("Sealed", ct.Sealed.ToString());
          elContentType.SetAttribute("Hidden", ct.Hidden.ToString());
          elContentType.SetAttribute("ReadOnly", ct.ReadOnly.ToString());
          elContentType.SetAttribute("ParentName", ct.Parent.Name);
        }

        docEl.AppendChild(elContentType);
        elSlot = doc.CreateElement("Columns");

        elContentType.AppendChild(elSlot);
        // Only columns this content type adds itself are listed; the ones it inherits are left to
        // the parent's own export.
        foreach (SPField field in ct.Fields)
        {
          // Fields in the "_Hidden" group are skipped before the parent check runs.
          if (field.Group != "_Hidden")
          {
            // A field whose internal name the parent's fields already contain counts as inherited
            // and is not written.
            if (!ct.Parent.Fields.ContainsField(field.InternalName))
            {
              elField = doc.CreateElement("Column");
              elField.SetAttribute("ID", Json.EncodeJsString(field.Id.ToString()));
              elField.SetAttribute("Name", field.StaticName);
              elField.SetAttribute("DisplayName", field.Title);
              if (!fExportContentTypesUseSimpleXML)
              {
                elField.SetAttribute("Required", field.Required.ToString());
                elField.SetAttribute("Group", field.Group);
                elField.SetAttribute("Hidden", field.Hidden.ToString());
              }
              elSlot.AppendChild(elField);
            }
          }
        }
      }
      
      return deliverDocumentOnly ? null : doc;
    }

    /// <summary>
    /// exports a list with columns and contenttypes
    /// </summary>
    protected XmlDocument ExportList(SPList list, XmlDocument doc)
    {
      bool deliverDocumentOnly = true;
      if (doc == null)
      {
        doc = CreateXMLDoc();
        deliverDocumentOnly = false;
      }
      XmlElement docEl = doc.DocumentElement;
      XmlElement elList = null;
      XmlElement elColumns = null;
      XmlElement elColumn = null;
      XmlElement elContentTypes = null;
      XmlElement elContentType = null;
      elList = doc.CreateElement("List");
      // With ExportListUseSchemaXML set, the list's SchemaXml is copied in whole as the List
      // element's inner markup.
      if (ExportListUseSchemaXML)
      {
        elList.InnerXml = list.SchemaXml;
        docEl.AppendChild(elList);
      }
      else
      {
        // The schema is parsed only to read its DocTemplateUrl attribute, which the export then
        // copies onto the List element.
        XmlDocument docSchema = new XmlDocument();
        docSchema.LoadXml(list.SchemaXml);
        elList.SetAttribute("ID", Json.EncodeJsString(list.ID.ToString()));
        elList.SetAttribute("Title", list.Title);
        elList.SetAttribute("Description", list.Description);
        elList.SetAttribute("FeatureID", list.TemplateFeatureId.ToString());
        // BaseTemplate is written as its numeric value, not as the enum name.
        elList.SetAttribute("BaseTemplate", ((int)list.BaseTemplate).ToString());
        elList.SetAttribute("DocTemplateUrl", docSchema.DocumentElement.Attributes["DocTemplateUrl"].Value);
        elList.SetAttribute("QuickLaunchUrl", list.OnQuickLaunch.ToString());
        elList.SetAttribute("UseContentTypes", list.ContentTypesEnabled.ToString());
        elList.SetAttribute("RootFolder", list.RootFolder.ServerRelativeUrl);
        elList.SetAttribute("CreateNewFolders", list.EnableFolderCreation.ToString());
        elList.SetAttribute("Syndication", list.EnableSyndication.ToString());
        elList.SetAttribute("AllowEveryoneViewItems", list.AllowEveryoneViewItems.ToString());
        elList.SetAttribute("NoCrawl", list.NoCrawl.ToString());
        elList.SetAttribute("Attachments", list.EnableAttachments.ToString());
        elList.SetAttribute("Versioning", list.EnableVersioning.ToString());
        elList.SetAttribute("MinorVersioning", list.EnableMinorVersions.ToString());
        elList.SetAttribute("Moderation", list.EnableModeration.ToString());
        elList.SetAttribute("MajorVersionLimit", list.MajorVersionLimit.ToString());
        elList.SetAttribute("Checkout", list.ForceCheckout.ToString());
        // The "F" format writes DraftVersionVisibility as its enum name instead of a number.
        elList.SetAttribute("DraftVersionVisibility", list.DraftVersionVisibility.ToString("F"));
        docEl.AppendChild(elList);
        elColumns = doc.CreateElement("Columns");
        elList.AppendChild(elColumns);
        // Only visible fields are written, each with its ID, static name, title and flags; hidden
        // fields are skipped entirely.
        foreach (SPField field in list.Fields)
        {
          if (!field.Hidden)
          {
            elColumn = doc.CreateElement("Column");
            elColumn.SetAttribute("ID", Json.EncodeJsString(field.Id.ToString()));
            elColumn.SetAttribute("Name", field.StaticName);
            elColumn.SetAttribute("DisplayName", field.Title);
            elColumn.SetAttribute("Hidden", field.Hidden.ToString());
            elColumn.SetAttribute("Required", field.Required.ToString());
            elColumns.AppendChild(elColumn);
          }
        }
        elContentTypes = doc.CreateElement("ContentTypes");
        elList.AppendChild(elContentTypes);
        // Visible content types are written only by ID and Name, as references; their own columns
        // are not repeated here.
        foreach (SPContentType ct in list.ContentTypes)
        {
          if (!ct.Hidden)
          {
            elContentType = doc.CreateElement("ContentType");
            elContentType.SetAttribute("ID", Json.EncodeJsString(ct.Id.ToString()));
            elContentType.SetAttribute("Name", ct.Name);
            elContentTypes.AppendChild(elContentType);
          }
        }
      }
      
      return deliverDocumentOnly ? null : doc;
    }


    /// <summary>
    /// exports a listItem (or a DW file) and all it's columns to an xml file
    /// </summary>
    protected XmlDocument ExportListItem(SPListItem spItem, XmlDocument doc)
    {
      bool deliverDocumentOnly = true;
      if (doc == null)
      {
        doc = CreateXMLDoc();
        deliverDocumentOnly = false;
      }
      XmlElement docEl = doc.DocumentElement;
      XmlElement elItem = null;
      XmlElement elColumn = null;
      XmlElement elValue = null;
      elItem = doc.CreateElement("Item");
      // One Field element with a Value child is written for every field of the item, hidden ones
      // included, in the order of spItem.Fields.
      foreach (SPField field in spItem.Fields)
      {
        elColumn = doc.CreateElement("Field");
        elColumn.SetAttribute("Name", field.StaticName);
        elColumn.SetAttribute("DisplayName", field.Title);
        elColumn.SetAttribute("Type", field.Type.ToString());
        elValue = doc.CreateElement("Value");
        // The value is read by static name and converted with ToString. An empty value throws when
        // ToString is called on null, and so does a failing lookup.
        try
        {
          elValue.InnerText = spItem[field.StaticName].ToString();
        }
        catch (Exception)
        {
        }
        // Whatever the read did, the Value element is appended, so a field whose value was null or
        // could not be read still shows up with empty text.
        elColumn.AppendChild(elValue);
        elItem.AppendChild(elColumn);
      }
      docEl.AppendChild(elItem);
      return deliverDocumentOnly ? null : doc;
    }
    /// <summary>
    /// export the spListitemVersion
    /// </summary>
    protected XmlDocument ExportListItemVersion(SPListItemVersion spItemVersion, XmlDocument doc)
    {
      bool deliverDocumentOnly = true;
      if (doc == null)
      {
        doc = CreateXMLDoc();
        deliverDocumentOnly = false;
      }
      XmlElement docEl = doc.DocumentElement;
      XmlElement elItem = null;
      XmlElement elColumn = null;
      XmlElement elValue = null;
      elItem = doc.CreateElement("Item");
      // Follows the same layout as the list item export, so a version and a current item give the
      // same element structure.
      foreach (SPField field in spItemVersion.Fields)
      {
        elColumn = doc.CreateElement("Field");
        elColumn.SetAttribute("Name", field.StaticName);
        elColumn.SetAttribute("DisplayName", field.Title);
        elColumn.SetAttribute("Type", field.Type.ToString());
        elValue = doc.CreateElement("Value");
        try
        {
          // A null value or a failed read leaves the Value element empty, and the loop moves on to
          // the next field.
          elValue.InnerText = spItemVersion[field.StaticName].ToString();
        }
        catch (Exception)
        {
        }
        elColumn.AppendChild(elValue);
        elItem.AppendChild(elColumn);
      }
      docEl.AppendChild(elItem);
      return deliverDocumentOnly ? null : doc;
    }

    protected string ExportFileName()
    {
      string value = string.Empty;
      SaveFileDialog dialog = new SaveFileDialog();
      try
      {
        dialog.Filter = "xml Files (*.xml)|*.xml";
        // When no folder has been remembered yet, the dialog opens in the application's startup
        // folder.
        if (OpenSaveFilePath.Length == 0)
          OpenSaveFilePath = Application.StartupPath;
        dialog.InitialDirectory = OpenSaveFilePath;
        dialog.ShowDialog(this);
        // The dialog result is not checked. A cancelled dialog leaves FileName empty, and then an
        // empty string is returned.
        if (dialog.FileName.Length > 0)
        {
          value = dialog.FileName;
          // The folder of the chosen file is remembered and used as the starting point for the
          // next dialog.
          OpenSaveFilePath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(dialog.FileName));
        }
      }
      finally
      {
        // The dialog is disposed in the finally block, so it is released even if showing it
        // throws.
        if (dialog != null)
          dialog.Dispose();
      }
      return value;
    }
    /// <summary>
    /// saves the export-Document to an XML-File
    /// </summary>
    public void SaveExportFile(XmlDocument doc)
    {
      SaveExportFile(ExportFileName(), doc);
    }
    /// <summary>
    /// save the export doc to an XML-File
    /// </summary>
    /// <param name="fileName">Name of the file to save to</param>
    public void SaveExportFile(string fileName, XmlDocument doc)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        // An empty file name, as returned after a cancelled dialog, skips the save without any
        // message.
        if (!String.IsNullOrEmpty(fileName))
          doc.Save(fileName);
      }
      catch (Exception ex)
      {
        // Save failures are shown to the user in a message box instead of being passed up to the
        // caller.
        MessageBox.Show(ex.ToString());
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// imports an xmlfile and determines the type
    /// </summary>
    public XmlDocument Import(bool preview)
    {
      string fileName = string.Empty;
      XmlDocument doc = new XmlDocument();
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        fileName = ImportFileName();
        // A cancelled dialog skips loading, and the empty new document is still returned.
        if (fileName.Length > 0)
        {
          doc.Load(fileName);
          // The kind of import is decided by the first child of the document element. A root with
          // no children ends in the catch below, with a message box.
          XmlElement root = (XmlElement)doc.DocumentElement.ChildNodes[0];
          // "ContentType", "Field" and "List" match the element names the exporters write.
          // RefreshTree runs after each importer returns.
          switch (root.Name)
          {
            case "ContentType":
              ImportContentType(doc, preview);
              RefreshTree();
              break;
            case "Field":
              ImportColumn(doc, preview);
              RefreshTree();
              break;
            case "List":
              ImportList(doc, preview);
              RefreshTree();
              break;
            default:
              // An unknown first element only shows this message; the loaded document is still
              // returned.
              MessageBox.Show("xml file does not contain the supported root-node.");
              break;
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      // The loaded document is returned whether or not an importer ran, so a caller can look at
      // what was read.
      return doc;
    }
    /// <summary>
    /// Calls the OpenFileDialog and returns the chosen filename
    /// </summary>
    protected string ImportFileName()
    {
      string value = string.Empty;
      OpenFileDialog dialog = new OpenFileDialog();
      try
      {
        dialog.Filter = "xml Files (*.xml)|*.xml";
        if (OpenSaveFilePath.Length == 0)
          OpenSaveFilePath = Application.StartupPath;
        dialog.InitialDirectory = OpenSaveFilePath;
        dialog.ShowDialog(this);
        // The chosen folder is remembered in OpenSaveFilePath, which the save dialog also reads,
        // so both dialogs open where the last one was used.
        if (dialog.FileName.Length > 0)
        {
          value = dialog.FileName;
          OpenSaveFilePath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(dialog.FileName));
        }
      }
      finally
      {
        if (dialog != null)
          dialog.Dispose();
      }
      return value;
    }
    /// <summary>
    /// imports an xml as a columns to the site
    /// </summary>
    public void ImportColumn(XmlDocument doc, bool preview)
    {
      SPWeb spWeb = null;
      try
      {
        // Import runs only when a site-column or list-column group node, or a list, is selected.
        // Other selections are silently ignored.
        SPList list = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as SPList;
        if ((treeView.SelectedNode != null) && 
          ((treeView.SelectedNode.Tag.ToString() == ObjectType.SiteColumnGroup) ||
          (treeView.SelectedNode.Tag.ToString() == ObjectType.ListColumnGroup) || list != null))
        {
          Cursor.Current = Cursors.WaitCursor;
          // The target web comes from the parent of the group node, or is the list's web. If that
          // parent's tag is not an SPWeb, nothing is imported.
          if (list != null)
            spWeb = list.ParentWeb;
          else if (treeView.SelectedNode.Parent.Tag is SPWeb)
            spWeb = (SPWeb)treeView.SelectedNode.Parent.Tag;
          if (spWeb != null)
          {
            // A list's own columns are checked and take the columns; else the web's.
            SPFieldCollection existingFields = list != null ? list.Fields : spWeb.AvailableFields;

            // Every child of the root is treated as one column definition, in the order of the
            // file.
            foreach (XmlElement node in doc.DocumentElement.ChildNodes)
            {
              // Each column has its own try block. One failed column shows a message, and the loop
              // goes on to the next.
              try
              {
                bool fieldExists = false;
                try
                {
                  // When the InternalName attribute is missing, the indexer returns null, reading
                  // Value throws, and the catch falls back to Name.
                  fieldExists = existingFields.ContainsField(node.Attributes["InternalName"].Value);
                }
                catch
                {
                  // fallback for older exports that do not contain the internalName
                  fieldExists = existingFields.ContainsField(node.Attributes["Name"].Value);
                }
                //Now check to see if the column type is available
                bool typeUnavailable = false;
                // Only nodes that carry a Type attribute have their field type checked; others go
                // on as if the type were available.
                if (node.Attributes["Type"] != null)
                {
                  try
                  {
                    SPFieldTypeDefinition ftDefinition = spWeb.FieldTypeDefinitionCollection[node.Attributes["Type"].Value];
                    // A missing definition and an exception from the lookup both mark the type as
                    // unavailable.
                    if (ftDefinition == null) typeUnavailable = true;
                  }
                  catch (Exception)
                  {
                    typeUnavailable = true;
                  }
                }
                // For a web, duplicates are checked against AvailableFields, while the new column
                // is added to the web's own Fields, so a column already offered by that web also
                // counts as a duplicate.
                if (fieldExists)
                {
                  MessageBox.Show("Column '" + node.OuterXml + "' cannot be imported, duplicate column already exists.");
                }
                else if (typeUnavailable)
                {
                  MessageBox.Show("Column '" + node.OuterXml + "' cannot be imported, the column type is not available in this context.");
                }
                else
                {
                  // The test looks for the text Version="1" anywhere in the node's markup, and
                  // only then removes the node's Version attribute.
                  if (node.OuterXml.IndexOf("Version=\"1\"") > -1)
                    node.Attributes.RemoveNamedItem("Version");
                  // In preview, the duplicate and type checks and their messages still run, but
                  // nothing is added and no lookup dialog opens.
                  if (!preview)
                  {
                    bool proceedWithImport = true;
                    // Any "lookup" in the lower-cased markup opens the dialog: a Lookup type, a
                    // nested Lookup element, or even a name containing the word.
                    if (node.OuterXml.ToLower().IndexOf("lookup") > -1)
                    {
                      DialogSelectLookupListForm dlg = new DialogSelectLookupListForm();
                      dlg.Web = spWeb;
                      dlg.FieldName = string.Format("{0} ({1})", node.Attributes["DisplayName"].Value, node.Attributes["Name"].Value);
                      DialogResult result = dlg.ShowDialog(this.ParentForm);
                      proceedWithImport = (result == DialogResult.OK);
                      // Cancelling the dialog skips this column. Confirming without choosing a
                      // list imports the node unchanged.
                      if (proceedWithImport && !string.IsNullOrEmpty(dlg.SelectedList) && dlg.SelectedListId != Guid.Empty)
                      {
                        // These lines set the List and LookupWebId attributes, which the export
                        // writes only in part (List) or on its nested Lookup element.
                        node.SetAttribute("List", Json.EncodeJsString(dlg.SelectedListId.ToString()));
                        node.SetAttribute("LookupWebId", spWeb.ID.ToString());
                      }
                      // The dialog is closed and disposed whether the user confirmed or cancelled.
                      dlg.Close();
                      dlg.Dispose();
                    }
                    // The default-namespace declaration is cut out of the markup text before it is
                    // passed to AddFieldAsXml. With no namespace, the text xmlns="" is removed
                    // instead.
                    string singleNode = node.OuterXml.Replace(String.Format("xmlns=\"{0}\"", node.NamespaceURI), "");
                    System.Diagnostics.Debug.WriteLine("Going to import "+ singleNode);
                    // if a proceed (true) should be performed, or no Lookup/List node is found
                    if (proceedWithImport)
                      (list != null ? list.Fields : spWeb.Fields).AddFieldAsXml(singleNode);
                  }
                }
              }
              catch (Exception ex)
              {
                // The message shows the column's full markup together with the exception details.
                MessageBox.Show("Column '" + node.OuterXml+ "' cannot be imported. " + ex.ToString());
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Errors outside the per-column loop, such as reading the selection, end up here; the
        // finally block then restores the cursor.
        MessageBox.Show(ex.ToString());
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }
  }
}
