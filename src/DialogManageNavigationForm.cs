/*
 * Lets a user view and change a SharePoint web's Quick Launch and top navigation bar as a tree,
 * pick objects in a site explorer to link to, and export or import that navigation as XML. Every
 * change goes straight to SharePoint through SPNavigationNode calls and is followed by
 * BindSiteNavigation, which disposes and reopens the shared spWeb, clears the tree, rebuilds it
 * and expands it to the affected node. Tree nodes are keyed by the navigation node id as a string,
 * while the menu roots use the KEY_ constants, so handlers tell them apart by whether int.TryParse
 * succeeds on TreeNode.Name. New and edited entries go through a DialogInputForm holding a
 * NavigationNodeWrapperClass. Export reuses the tree rebuild walk to write XML, and import reads
 * such a document back recursively, matching nodes by title and adding the missing ones.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static MOSSControls.WrapperClasses;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

using System.Xml;
using System.IO;


namespace MOSSControls
{
	/// <summary>
	/// Description of DialogManageNavigationForm.
	/// </summary>
	public partial class DialogManageNavigationForm : Form
	{

		/// <summary>
		/// Only checked in AddNewNode, where a parent tree node with this name adds nothing.
		/// </summary>
		protected const string KEY_GLOBAL_NODES = "GlobalNodes";
		/// <summary>
		/// Name and text of the Quick Launch root tree node and name of its element in exported
		/// XML; it is not a number, so TryParse on it fails.
		/// </summary>
		protected const string KEY_QUICK_LAUNCH = "QuickLaunch";
		/// <summary>
		/// Name and text of the top navigation root tree node and name of its element in exported
		/// XML; like the Quick Launch key it never parses as an id.
		/// </summary>
		protected const string KEY_TOP_NAVIGATION_BAR = "TopNavigationBar";
		/// <summary>
		/// Key of the taxonomy tree node that BindNavigationNode adds when it is given no parent
		/// tree node.
		/// </summary>
		protected const string KEY_TAXONOMY_NAVIGATION = "TaxonomyNavigation";
		/// <summary>
		/// Element name written for each exported navigation node, and the key Import checks to
		/// decide that an element describes a node.
		/// </summary>
		protected const string KEY_NAVIGATION_NODE = "NavNode";

		/// <summary>
		/// Disposed when the form closes, if set.
		/// </summary>
		protected SPSite spSite = null;
		/// <summary>
		/// Web whose navigation is edited; RefreshSPWeb disposes and reopens it on every rebind, so
		/// navigation node objects fetched before a rebind belong to a disposed web and must be
		/// fetched again.
		/// </summary>
		protected SPWeb spWeb = null;


		string webUrl;

		public DialogManageNavigationForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be set before the form loads; the Load handler does nothing when it is null or
		/// empty.
		/// </summary>
		public string WebUrl
		{
			get { return webUrl; }
			set { webUrl = value; }
		}


		/// <summary>
		/// Dialog schließen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonOkClick(object sender, EventArgs e)
		{
			Close();
		}
		
		#region Methods and constructors
		/// <summary>
		/// Dialog schließen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonCancelClick(object sender, EventArgs e)
		{
			// Wired to the Close button, which is also the form's CancelButton, so Escape reaches
			// the same path; Close raises FormClosing, which disposes the SharePoint objects.
			Close();
		}

		/// <summary>
		/// Site-Explorer und Navigation laden
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DialogManageNavigationFormLoad(object sender, EventArgs e)
		{
			// Any failure while loading, including opening the web, is shown with the full
			// exception text and the form stays open with whatever was loaded.
			try {
				if (!string.IsNullOrEmpty(webUrl)) {
					// Selects which kinds of SharePoint objects the explorer lists, so they can be
					// picked and linked through AddNode.
					spSiteExplorer.MOSSObjects = SPSiteExplorer.MOSSObjectsEnum.SiteCollections | SPSiteExplorer.MOSSObjectsEnum.Lists | SPSiteExplorer.MOSSObjectsEnum.Webs | SPSiteExplorer.MOSSObjectsEnum.Items | SPSiteExplorer.MOSSObjectsEnum.Forms | SPSiteExplorer.MOSSObjectsEnum.Folders | SPSiteExplorer.MOSSObjectsEnum.Forms;
					// The explorer is loaded first because RefreshSPWeb, called by
					// BindSiteNavigation, opens spWeb from the explorer's SharepointSite.
					spSiteExplorer.RefreshTree(webUrl);
					
					BindSiteNavigation();
				}
				
			} catch (Exception anyError) {
				MessageBox.Show(anyError.ToString());
			}
		}
		
		/// <summary>
		/// Ausgewähltes Element aus dem Site-Explorer zur Navigation hinzufügen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonAddClick(object sender, EventArgs e)
		{
			// Passes the explorer's selection; the new entry goes under the navigation tree's
			// current selection, not under the explorer node.
			this.AddNode(spSiteExplorer.SelectedNode);
		}
		
		/// <summary>
		/// Ausgewähltes Navigationselement entfernen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonRemoveNodeClick(object sender, EventArgs e)
		{
			// The selection is passed even when null; RemoveNode ignores a null node.
			RemoveNode(treeViewSharepointSite.SelectedNode);
		}
		
		/// <summary>
		/// Ein neues SharePoint Navigationselement basierend auf dem gewählten SharePoint-Objekt erstellen.
		/// </summary>
		/// <param name="node"></param>
		protected void AddNode(TreeNode node)
		{
			// Only explorer nodes whose Tag holds one of these six SharePoint types can be linked;
			// anything else, or no selection, does nothing.
			if ((node != null) && (node.Tag != null) &&
			    (
			     (node.Tag is SPWeb) ||
			     (node.Tag is SPList) ||
			     (node.Tag is SPFolder) ||
			     (node.Tag is SPView) ||
			     (node.Tag is SPForm) ||
			     (node.Tag is SPListItem)
			    )) {
				// The URL depends on the type: the web's Url, the list's root folder Url, or the
				// object's own Url property.
				string url = null;
				if (node.Tag is SPWeb)
					url = (node.Tag as SPWeb).Url;
				else if (node.Tag is SPList)
					url = (node.Tag as SPList).RootFolder.Url;
				else if (node.Tag is SPFolder)
					url = (node.Tag as SPFolder).Url;
				else if (node.Tag is SPView)
					url = (node.Tag as SPView).Url;
				else if (node.Tag is SPForm)
					url = (node.Tag as SPForm).Url;
				else if (node.Tag is SPListItem)
					url = (node.Tag as SPListItem).Url;
				
				// Opens the input dialog pre-filled with the explorer node's text and URL; with no
				// navigation node selected the dialog still shows, but AddNewNode adds nothing for
				// a null parent.
				AddNewNode(treeViewSharepointSite.SelectedNode, node.Text, url, false);
			}
		}
		
		/// <summary>
		/// Navigation element aus dem Navigationsbaum entfernen
		/// </summary>
		/// <param name="node"></param>
		protected void RemoveNode(TreeNode node)
		{
			if (node != null) {
				// Only leaves are deleted; a node with children, including a menu root that has
				// entries, gets a message instead.
				if (node.Nodes.Count == 0) {
					int id = -1;
					// Menu roots have non-numeric names, so selecting an empty root fails the
					// parse and nothing happens.
					if (int.TryParse(node.Name, out id)) {
						SPNavigationNode spNavNode = spWeb.Navigation.GetNodeById(id);
						
						// The parent is captured before Delete and its Id is read before
						// BindSiteNavigation reopens the web, so the rebuilt tree expands to the
						// parent when that id appears in the tree.
						SPNavigationNode spNavNodeParent = spNavNode.Parent;
						
						spNavNode.Delete();

						BindSiteNavigation(spNavNodeParent.Id.ToString());
					}
				} else {
					MessageBox.Show("Only empty folders can be deleted!");
				}
			}
		}
		
		/// <summary>
		/// Make it go up or down
		/// </summary>
		/// <param name="node"></param>
		/// <param name="directionDown"></param>
		protected void MoveNode(TreeNode node, bool directionDown)
		{
			if (node != null) {
				int id = -1;
				if (int.TryParse(node.Name, out id)) {
					SPNavigationNode itemnav1 = spWeb.Navigation.GetNodeById(id);
					SPNavigationNode itemnav2 = null;
					
					// The node's position is found by scanning its parent's children for a
					// matching Id.
					SPNavigationNodeCollection childrens = itemnav1.Parent.Children;
					int posItem1 = -1;
					for (int i = 0; i < childrens.Count; i++)
						if (childrens[i].Id == itemnav1.Id) {
							posItem1 = i;
							break;
						}
					
					// Move(collection, previousSibling) puts the node after the given sibling, so
					// moving down places it after its next sibling: index 2 of 5 goes after index
					// 3 and ends at index 3; the last element stays where it is.
					if (directionDown) {
						if (posItem1 < (childrens.Count - 1)) {
							itemnav2 = childrens[posItem1 + 1];
							itemnav1.Move(childrens, itemnav2);
						} else if (posItem1 == (childrens.Count - 1)) {
							// Move nicht möglich, da es das unterste Element ist
						}
					} else {
						// Moving up puts the node after the sibling two above it: index 3 goes
						// after index 1 and ends at index 2. At index 1 there is no such sibling,
						// so MoveToFirst is used; index 0 stays.
						if (posItem1 > 1) {
							itemnav2 = childrens[posItem1 - 2];
							itemnav1.Move(childrens, itemnav2);
						} else if (posItem1 == 1) {
							itemnav1.MoveToFirst(childrens);
						}
					}
					
					// The moved node keeps its id, so after the rebuild the tree expands to it and
					// the Find below reselects it, letting repeated clicks keep moving the same
					// entry.
					BindSiteNavigation(node.Name);
					
					TreeNode[] nodes1 = treeViewSharepointSite.Nodes.Find(node.Name, true);
					if (nodes1 != null && nodes1.Length > 0) {
						treeViewSharepointSite.SelectedNode = nodes1[0];
					}
				}
			}
		}
		/// <summary>
		/// Prepare binding Navigation node elements
		/// </summary>
		protected void BindSiteNavigation()
		{
			// Rebuilds the tree without expanding anything and without exporting.
			BindSiteNavigation(null, false, null);
		}

		/// <summary>
		/// Prepare binding Navigation node elements
		/// </summary>
		/// <param name="expandNodeToKey"></param>
		protected void BindSiteNavigation(string expandNodeToKey)
		{
			// Rebuilds the tree and expands it to the node with this key, without exporting.
			BindSiteNavigation(expandNodeToKey, false, null);
		}


		/// <summary>
		/// Prepare binding Navigation node elements
		/// </summary>
		/// <param name="expandNodeToKey"></param>
		/// <param name="doExport"></param>
		/// <param name="nodeKeyToExport"></param>
		protected XmlDocument BindSiteNavigation(string expandNodeToKey, bool doExport, string nodeKeyToExport)
		{
			// Stays null unless exporting, which is how the return value tells Export whether XML
			// was built.
			XmlDocument xmldoc = null;
			XmlElement rootElement = null;


			// The tree is rebuilt from scratch, so expansion is lost except for the path
			// re-expanded at the end.
			if (this.treeViewSharepointSite.Nodes.Count > 0)
				this.treeViewSharepointSite.Nodes.Clear();
			
			// Initialisiere SPWeb
			RefreshSPWeb();


			// The exported document's root is an SPWeb element with the web's url; each exported
			// menu becomes a child element named after its key.
			if (doExport) {
				xmldoc = new XmlDocument();
				rootElement = xmldoc.CreateElement("SPWeb");
				rootElement.SetAttribute("url", spWeb.Url);
				xmldoc.AppendChild(rootElement);
			}


			// Prepare QuickLaunch
			TreeNode rootTreeNode = this.treeViewSharepointSite.Nodes.Add(KEY_QUICK_LAUNCH, KEY_QUICK_LAUNCH);

			// A menu is written only when exporting everything (null or empty key) or when it is
			// the requested one; otherwise it is still bound to the tree with doExport false, so
			// nothing is written. Export("TopNavigationBar") gives an SPWeb root with only a
			// TopNavigationBar child.
			if (doExport && (string.IsNullOrEmpty(nodeKeyToExport) || nodeKeyToExport == KEY_QUICK_LAUNCH)) {
				rootElement = xmldoc.CreateElement(KEY_QUICK_LAUNCH);
				xmldoc.DocumentElement.AppendChild(rootElement);
				BindNavigationNode(spWeb.Navigation.QuickLaunch, rootTreeNode, rootElement, true);
			} else
				BindNavigationNode(spWeb.Navigation.QuickLaunch, rootTreeNode, rootElement, false);



			// Prepare TopNavigationBar
			rootTreeNode = this.treeViewSharepointSite.Nodes.Add(KEY_TOP_NAVIGATION_BAR, KEY_TOP_NAVIGATION_BAR);

			if (doExport && (string.IsNullOrEmpty(nodeKeyToExport) || nodeKeyToExport == KEY_TOP_NAVIGATION_BAR)) {
				rootElement = xmldoc.CreateElement(KEY_TOP_NAVIGATION_BAR);
				xmldoc.DocumentElement.AppendChild(rootElement);
				BindNavigationNode(spWeb.Navigation.TopNavigationBar, rootTreeNode, rootElement, true);
			} else
				BindNavigationNode(spWeb.Navigation.TopNavigationBar, rootTreeNode, rootElement, false);


			// Find searches every level by Name; the first match and all its ancestors are
			// expanded, and an unknown key leaves the tree collapsed.
			if (!string.IsNullOrEmpty(expandNodeToKey)) {
				TreeNode[] nodes1 = this.treeViewSharepointSite.Nodes.Find(expandNodeToKey, true);
				if (nodes1 != null && nodes1.Length > 0) {
					ExpandParentNode(nodes1[0], true);
				}
			}

			// Null when not exporting.
			return xmldoc;
		}
		
		/// <summary>
		/// Zuordnung der Navigationselemente zm Baum
		/// </summary>
		/// <param name="nodes"></param>
		/// <param name="parentNode"></param>
		protected void BindNavigationNode(SPNavigationNodeCollection nodes, TreeNode parentNode, XmlElement parentElement, bool doExport)
		{

			// Walks the collection depth first, adding each node keyed by its Id, so parsing a
			// tree node's Name later gives back the id for GetNodeById.
			foreach (SPNavigationNode node in nodes) {
				
				TreeNode treeNode = null;
				XmlElement navigationNodeElement = null;

				if (parentNode != null)
					treeNode = parentNode.Nodes.Add(node.Id.ToString(), node.Title);
				else
					treeNode = this.treeViewSharepointSite.Nodes.Add(node.Id.ToString(), node.Title);

				// An element is written only when exporting and a parent element exists; when not
				// exporting navigationNodeElement stays null and is passed down, so the whole
				// subtree writes nothing.
				if (doExport && parentElement != null) {
					navigationNodeElement = parentElement.OwnerDocument.CreateElement(KEY_NAVIGATION_NODE);

					navigationNodeElement.SetAttribute("title", node.Title);
					navigationNodeElement.SetAttribute("url", node.Url);
					// Booleans are written with ToString, giving True or False; Import compares
					// isExternal with bool.TrueString to read them back.
					navigationNodeElement.SetAttribute("isExternal", node.IsExternal.ToString());
					navigationNodeElement.SetAttribute("isVisible", node.IsVisible.ToString());
					// Dates use DateTime.ToString in the current culture, or an empty string when
					// the property is missing; Import does not read them, and imported nodes get
					// the current time from AddNavigationNode.
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_LAST_MODIFIED_DATE, node.Properties[ProfileConstants.PROPERTY_LAST_MODIFIED_DATE] != null ? ((DateTime)node.Properties[ProfileConstants.PROPERTY_LAST_MODIFIED_DATE]).ToString() : string.Empty);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_CREATED_DATE, node.Properties[ProfileConstants.PROPERTY_CREATED_DATE] != null ? ((DateTime)node.Properties[ProfileConstants.PROPERTY_CREATED_DATE]).ToString() : string.Empty);
					// String properties are read with as, so a missing or non-string value gives
					// null.
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_KEY, node.Properties[ProfileConstants.PROPERTY_KEY] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_SHOWN_WITH, node.Properties[ProfileConstants.PROPERTY_SHOWN_WITH] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_TARGET_AUDIENCE, node.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_TYPE, node.Properties[ProfileConstants.PROPERTY_TYPE] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_LINK_TYPE, node.Properties[ProfileConstants.PROPERTY_LINK_TYPE] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_TARGET, node.Properties[ProfileConstants.PROPERTY_TARGET] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_IMAGE, node.Properties[ProfileConstants.PROPERTY_IMAGE] as string);
					navigationNodeElement.SetAttribute(ProfileConstants.PROPERTY_DESCRIPTION, node.Properties[ProfileConstants.PROPERTY_DESCRIPTION] as string);

					parentElement.AppendChild(navigationNodeElement);
				}


				if (node.Children.Count > 0) {
					// Children recurse with the new tree node and element as parents, so the XML
					// nesting matches the tree.
					BindNavigationNode(node.Children, treeNode, navigationNodeElement, doExport);
				}
			}
			
			// The taxonomy placeholder is added at top level only when this call had no parent
			// tree node.
			if (parentNode == null)
				this.treeViewSharepointSite.Nodes.Add(KEY_TAXONOMY_NAVIGATION, "Taxonomy Navigation");
		}
		
		/// <summary>
		/// TreeNode aufklappen
		/// </summary>
		/// <param name="node"></param>
		/// <param name="expandAllParents"></param>
		protected void ExpandParentNode(TreeNode node, bool expandAllParents)
		{
			// Expands the node and, when asked, each ancestor up to the root, so a deep node
			// becomes visible.
			node.Expand();
			if (node.Parent != null) {
				if (expandAllParents) {
					ExpandParentNode(node.Parent, expandAllParents);
				}
			}
		}

		/// <summary>
		/// Navigationselement hinzufügen
		/// </summary>
		/// <param name="parentNodesCol"></param>
		/// <param name="title"></param>
		/// <param name="url"></param>
		/// <param name="isExternal"></param>
		/// <param name="isHeading"></param>
		protected void AddNavigationNode(SPNavigationNodeCollection parentNodesCol, string title, string url, bool isExternal, bool isHeading)
		{
			// Adds a link with no node type (so it becomes a Link), no audience and no target.
			AddNavigationNode(parentNodesCol, title, url, isExternal, isHeading, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Navigationslinkelement hinzufügen
		/// </summary>
		/// <param name="parentNodesCol"></param>
		/// <param name="title"></param>
		/// <param name="url"></param>
		/// <param name="isExternal"></param>
		protected SPNavigationNode AddNavigationNode(SPNavigationNodeCollection parentNodesCol, string title, string url, bool isExternal, bool isHeading, string nodeType, string audience, string target)
		{
			// The new node is attached to the collection as its last entry before its properties
			// are set; Update at the end saves them.
			SPNavigationNode itemnav = new SPNavigationNode(title, url, isExternal);
			parentNodesCol.AddAsLast(itemnav);

			// Both dates are set to now, also for nodes created by Import.
			itemnav.Properties[ProfileConstants.PROPERTY_LAST_MODIFIED_DATE] = DateTime.Now;
			itemnav.Properties[ProfileConstants.PROPERTY_CREATED_DATE] = DateTime.Now;
			itemnav.Properties[ProfileConstants.PROPERTY_KEY] = string.Empty;
			itemnav.Properties[ProfileConstants.PROPERTY_SHOWN_WITH] = string.Empty;
			itemnav.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] = audience;

			// An empty type becomes Link; the heading branch below overrides the type with
			// Heading.
			if (string.IsNullOrEmpty(nodeType))
				itemnav.Properties[ProfileConstants.PROPERTY_TYPE] = ProfileConstants.Type_Link;
			else
				itemnav.Properties[ProfileConstants.PROPERTY_TYPE] = nodeType;


			if (isHeading) {
				// A heading with no URL becomes a simple header and one with a URL a link header;
				// title "Teams" with URL "" gives LinkType_SimpleHeader.
				itemnav.Properties[ProfileConstants.PROPERTY_LINK_TYPE] = string.IsNullOrEmpty(url) ? ProfileConstants.LinkType_SimpleHeader : ProfileConstants.LinkType_LinkHeader;
				itemnav.Properties[ProfileConstants.PROPERTY_TARGET] = target;
				itemnav.Properties[ProfileConstants.PROPERTY_IMAGE] = "/_layouts/images/HEART.GIF";
				itemnav.Properties[ProfileConstants.PROPERTY_DESCRIPTION] = string.Empty;
				itemnav.Properties[ProfileConstants.PROPERTY_TYPE] = ProfileConstants.Type_Heading;
			}

			itemnav.Update();
			return itemnav;
		}
		
		/// <summary>
		/// SharePoint-Objekte beim Schließen freigeben
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DialogManageNavigationFormFormClosing(object sender, FormClosingEventArgs e)
		{
			// Releases the web opened by RefreshSPWeb, and the site if set, on every way the form
			// closes.
			if (this.spWeb != null)
				this.spWeb.Dispose();

			if (this.spSite != null)
				this.spSite.Dispose();
		}
		
		/// <summary>
		/// Änderung des NavigationsElementtitels
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void TreeViewSharepointSiteAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			int id = -1;
			// A numeric name means an existing navigation node, which is renamed and saved; if
			// Update throws, the edit is cancelled so the label reverts.
			if (int.TryParse(e.Node.Name, out id)) {
				SPNavigationNode spNavNode = this.spWeb.Navigation.GetNodeById(id);
				if (spNavNode != null) {
					spNavNode.Title = e.Label;
					try {
						spNavNode.Update();
					} catch (Exception) {
						e.CancelEdit = true;
					}
				}
			} else {
				// A non-numeric name means a menu root; the typed label pre-fills the dialog for a
				// new node under the root's parent, which is null, so nothing is added, the result
				// is false and the label reverts.
				bool result = AddNewNode(e.Node.Parent, e.Label, string.Empty, false);
				if (!result)
					e.CancelEdit = true;
			}
		}

		/// <summary>
		/// New link element defined
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void NewToolStripMenuItemClick(object sender, EventArgs e)
		{
			// Opens an empty input dialog; the new node goes under the selected tree node.
			if (this.treeViewSharepointSite.SelectedNode != null) {
				AddNewNode(this.treeViewSharepointSite.SelectedNode, string.Empty, string.Empty, false);
			}
		}

		/// <summary>
		/// Neues Navigationselement über den Eingabedialog anlegen
		/// </summary>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		protected bool AddNewNode(TreeNode parentNode, string title, string url, bool isExternal)
		{
			// Becomes true only when a node is added under an existing navigation node; for the
			// two menu roots the node is added but false is returned.
			bool retVal = false;
			DialogInputForm dlgInput = new DialogInputForm();
			// The dialog edits a wrapper pre-filled with title, URL and external flag, with no
			// audience or target and heading off.
			dlgInput.SelectedObject = new NavigationNodeWrapperClass(title, url, isExternal, null, null, false);
			if (dlgInput.ShowDialog(this) == DialogResult.OK) {
				NavigationNodeWrapperClass navItem = dlgInput.SelectedObject as NavigationNodeWrapperClass;
				try {
					if (parentNode != null) {
						// The parent's tree key picks the target: the two menu roots add to the
						// web's own collections, numeric keys add to that node's children, and
						// GlobalNodes or unknown names add nothing.
						switch (parentNode.Name) {
							case KEY_GLOBAL_NODES:
								break;
							case KEY_QUICK_LAUNCH:
								AddNavigationNode(this.spWeb.Navigation.QuickLaunch, navItem.Title, navItem.Url, navItem.IsExternal, navItem.IsHeading);
								BindSiteNavigation(KEY_QUICK_LAUNCH);
								break;
							case KEY_TOP_NAVIGATION_BAR:
								AddNavigationNode(this.spWeb.Navigation.TopNavigationBar, navItem.Title, navItem.Url, navItem.IsExternal, navItem.IsHeading);
								BindSiteNavigation(KEY_TOP_NAVIGATION_BAR);
								break;
							default:
								int navNodeId = -1;
								if (int.TryParse(parentNode.Name, out navNodeId)) {
									SPNavigationNode parentNode1 = this.spWeb.Navigation.GetNodeById(navNodeId);
									if (parentNode1 != null) {
										AddNavigationNode(parentNode1.Children, navItem.Title, navItem.Url, navItem.IsExternal, navItem.IsHeading);
										retVal = true;
										// The parent's id is read before the rebind reopens the
										// web, and the tree expands to that parent.
										BindSiteNavigation(parentNode1.Id.ToString());
									}
								}
								break;
						}
					}
				} catch (Exception anyError) {
					// SharePoint errors are shown with the full text; the dialog below is still
					// closed and disposed.
					MessageBox.Show(anyError.ToString());
				}
			}
			dlgInput.Close();
			dlgInput.Dispose();

			return retVal;
		}

		/// <summary>
		/// Navigationselement über den Eingabedialog bearbeiten
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		protected bool EditNode(TreeNode node)
		{
			bool retVal = false;
			int navNodeId = -1;
			// Only numeric-keyed nodes are edited; double-clicking a menu root does nothing.
			if (int.TryParse(node.Name, out navNodeId)) {
				try {
					SPNavigationNode spNavNode = this.spWeb.Navigation.GetNodeById(navNodeId);
					if (spNavNode != null) {
						DialogInputForm dlgInput = new DialogInputForm();
						// The dialog is pre-filled from the stored properties; the heading flag
						// comes from comparing the stored type with Type_Heading.
						dlgInput.SelectedObject = new NavigationNodeWrapperClass(spNavNode.Title, spNavNode.Url, spNavNode.IsExternal, spNavNode.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] as string, spNavNode.Properties[ProfileConstants.PROPERTY_TARGET] as string, spNavNode.Properties[ProfileConstants.PROPERTY_TYPE] as string == ProfileConstants.Type_Heading);
						if (dlgInput.ShowDialog(this) == DialogResult.OK) {
							NavigationNodeWrapperClass navItem = dlgInput.SelectedObject as NavigationNodeWrapperClass;
							spNavNode.Title = navItem.Title;
							spNavNode.Url = navItem.Url;

							// The audience is kept with a leading semicolon: "Members" becomes
							// ";Members", ";Members" stays, and an empty value clears the
							// property.
							if (!string.IsNullOrEmpty(navItem.TargetAudience)) {
								if (navItem.TargetAudience.StartsWith(";"))
									spNavNode.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] = navItem.TargetAudience;
								else
									spNavNode.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] = string.Format(";{0}", navItem.TargetAudience);

							} else
								spNavNode.Properties[ProfileConstants.PROPERTY_TARGET_AUDIENCE] = null;
							
							// The target is written as the dialog returns it, even when null.
							spNavNode.Properties[ProfileConstants.PROPERTY_TARGET] = navItem.Target;

							// Heading properties are written only when the flag is set; turning
							// the flag off leaves earlier values in place.
							if (navItem.IsHeading) {
								spNavNode.Properties[ProfileConstants.PROPERTY_LINK_TYPE] = string.IsNullOrEmpty(spNavNode.Url) ? ProfileConstants.LinkType_SimpleHeader : ProfileConstants.LinkType_LinkHeader;
								spNavNode.Properties[ProfileConstants.PROPERTY_IMAGE] = "/_layouts/images/HEART.GIF";
								spNavNode.Properties[ProfileConstants.PROPERTY_DESCRIPTION] = string.Empty;
								spNavNode.Properties[ProfileConstants.PROPERTY_SHOWN_WITH] = string.Empty;
								spNavNode.Properties[ProfileConstants.PROPERTY_TYPE] = ProfileConstants.Type_Heading;
							}

							spNavNode.Update();
						}
						dlgInput.Close();
						dlgInput.Dispose();

						// Rebinds even when the dialog was cancelled; the id is read before the
						// web is reopened.
						BindSiteNavigation(spNavNode.Id.ToString());
					}
				} catch (Exception e) {
					MessageBox.Show(e.ToString());
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Dispose und neu initialisieren
		/// </summary>
		protected void RefreshSPWeb()
		{
			// The previous web is disposed before a new one is opened, so the form holds one open
			// web at a time.
			if (this.spWeb != null)
				this.spWeb.Dispose();
			
			// Opened from the explorer's current site, so the edited navigation follows whatever
			// site the explorer last loaded.
			this.spWeb = this.spSiteExplorer.SharepointSite.OpenWeb();
		}

		protected void Export(string nodeKeyToExport)
		{
			// Reuses the tree rebuild walk to build the XML, so the tree is refreshed as a side
			// effect.
			XmlDocument xmlContent = BindSiteNavigation(null, true, nodeKeyToExport);
			if (xmlContent != null) {
				// Always the same name next to the executable, so each export overwrites the last
				// one.
				string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "exportNavigation.xml");
				xmlContent.Save(fileName);
				MessageBox.Show("Export to " + fileName);
			}
		}

		protected void Import(string nodeKeyToImport)
		{
			XmlDocument xmlContent = new XmlDocument();
			// A null resolver keeps Load from fetching external DTDs or entities the document
			// refers to.
			xmlContent.XmlResolver = null;
			OpenFileDialog ofd = new OpenFileDialog();
			// Starts in the executable's folder, where Export writes.
			ofd.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			if (ofd.ShowDialog() == DialogResult.OK) {
				try {
					xmlContent.Load(ofd.FileName);
					// Recursion starts at the document root with the selected menu key and no
					// collection, so only this top call reopens the web.
					Import(xmlContent.DocumentElement, nodeKeyToImport, null);
					// Rebuilds the tree and expands the menu that was imported into.
					BindSiteNavigation(nodeKeyToImport);
				} catch (Exception anyError) {
					// Only the exception message is shown.
					MessageBox.Show(anyError.Message);
				}
			}
		}

		protected void Import(XmlElement element, string navigationKey, SPNavigationNodeCollection nodes)
		{
			// Initialisiere SPWeb: only the top call, so the recursive calls keep the web that owns
			// the collection they were passed.
			if (nodes == null)
				RefreshSPWeb();


			try {
				SPNavigationNode nodeToAdd = null;

					// Only NavNode elements describe nodes; the root and menu elements just pass
					// control to their children.
					if (navigationKey == KEY_NAVIGATION_NODE) {
						string nodeTitle = null;

						// An element without a non-empty title creates nothing, and its children
						// go into the current collection through the fallback below.
						if (element.HasAttribute("title") && !string.IsNullOrEmpty(element.Attributes["title"].Value)) {
							nodeTitle = element.Attributes["title"].Value;

							// A sibling with the same title is reused instead of duplicated, so
							// importing the same document again matches existing nodes level by
							// level.
							foreach (SPNavigationNode node in nodes) {
								if (node.Title == nodeTitle) {
									nodeToAdd = node;
									break;
								}
							}
							

							if (nodeToAdd == null) {
								string url = element.HasAttribute("url") ? element.Attributes["url"].Value : string.Empty;
								// External only for the exact text True, as bool.ToString wrote
								// during export.
								bool isExternal = element.HasAttribute("isExternal") ? element.Attributes["isExternal"].Value == bool.TrueString : false;
								// The heading flag comes from the type attribute, which is also
								// passed on as the node type; AddNavigationNode sets Heading again
								// when the flag is on.
								bool isHeading = element.HasAttribute(ProfileConstants.PROPERTY_TYPE) ? element.Attributes[ProfileConstants.PROPERTY_TYPE].Value == ProfileConstants.Type_Heading : false;
								string target = element.HasAttribute(ProfileConstants.PROPERTY_TARGET) ? element.Attributes[ProfileConstants.PROPERTY_TARGET].Value : string.Empty;
								string audience = element.HasAttribute(ProfileConstants.PROPERTY_TARGET_AUDIENCE) ? element.Attributes[ProfileConstants.PROPERTY_TARGET_AUDIENCE].Value : string.Empty;
								string nodeType = element.HasAttribute(ProfileConstants.PROPERTY_TYPE) ? element.Attributes[ProfileConstants.PROPERTY_TYPE].Value : string.Empty;

								// The created node becomes the parent for this element's children.
								nodeToAdd = AddNavigationNode(nodes, nodeTitle, url, isExternal, isHeading, nodeType, audience, target);
							}
						}
					}


				if (element.HasChildNodes) {
					// Importing into QuickLaunch a document with SPWeb, QuickLaunch, NavNode
					// "Docs" and a child NavNode "Policies": TopNavigationBar is skipped, Docs is
					// matched or added in Quick Launch, then Policies under Docs.
					foreach (XmlElement el in element.ChildNodes) {
						// The menu other than the one chosen for the import is skipped.
						if ((el.Name == KEY_QUICK_LAUNCH && navigationKey == KEY_TOP_NAVIGATION_BAR) || (el.Name == KEY_TOP_NAVIGATION_BAR && navigationKey == KEY_QUICK_LAUNCH))
							continue;
						// Menu elements switch to the web's own collection, whatever collection
						// was passed in.
						if (el.Name == KEY_QUICK_LAUNCH)
							Import(el, el.Name, spWeb.Navigation.QuickLaunch);
						else if (el.Name == KEY_TOP_NAVIGATION_BAR)
							Import(el, el.Name, spWeb.Navigation.TopNavigationBar);
						else {
							// Child elements nest under the matched or created node, or stay in
							// the current collection when there is none.
							if (nodeToAdd != null)
								Import(el, el.Name, nodeToAdd.Children);
							else
								Import(el, el.Name, nodes);
						}
					}
				}
			} catch (Exception anyError) {
				// Errors are caught per call, so a failure in one element's subtree is reported
				// and the caller's loop goes on with the next sibling.
				MessageBox.Show(anyError.Message);
			}
		}
		
		/// <summary>
		/// Kontext Menu anzeigen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void TreeViewSharepointSiteNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// A right click selects the node first, so the menu actions, which act on
			// SelectedNode, target it.
			if (e.Button == MouseButtons.Right) {
				// Import and export are hidden first and shown only for the two menu roots.
				this.importToolStripMenuItem.Visible =  false;
				this.exportToolStripMenuItem.Visible = false;
				if (e.Node != null) {
					this.treeViewSharepointSite.SelectedNode = e.Node;
					if (e.Node.Name == KEY_QUICK_LAUNCH || e.Node.Name == KEY_TOP_NAVIGATION_BAR) {
						this.importToolStripMenuItem.Visible = true;
						this.exportToolStripMenuItem.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// Node editieren
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void TreeViewSharepointSiteNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node != null) {
				// EditNode ignores nodes whose names are not ids.
				EditNode(e.Node);
			}
		}
		
		/// <summary>
		/// Move the selected element downward.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonMoveDownClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// Passing true moves the entry one place down among its siblings.
				MoveNode(this.treeViewSharepointSite.SelectedNode, true);
			}
		}
		
		/// <summary>
		/// Get the selected element up.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonMoveUpClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// Passing false moves the entry one place up among its siblings.
				MoveNode(this.treeViewSharepointSite.SelectedNode, false);
			}
		}
		
		/// <summary>
		/// Edit
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonEditClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// Shared by the Edit button and the context menu Edit item.
				EditNode(this.treeViewSharepointSite.SelectedNode);
			}
		}
		
		/// <summary>
		/// Delete the selected element.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonRemoveClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// The context menu Delete item comes here, and removal follows the same leaf-only
				// rule as the Remove button.
				RemoveNode(this.treeViewSharepointSite.SelectedNode);
			}
		}
		
		/// <summary>
		/// Kontext-Action für Import der Navigation
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ImportToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// The selected node's name is a menu key, since this item is shown only for the
				// two roots.
				Import(this.treeViewSharepointSite.SelectedNode.Name);
			}
			
			// Hidden again after use; the next right click decides whether it shows.
			this.importToolStripMenuItem.Visible = false;
		}
		
		/// <summary>
		/// Export to disk.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ExportToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (this.treeViewSharepointSite.SelectedNode != null) {
				// Writes only the selected menu to the export document.
				Export(this.treeViewSharepointSite.SelectedNode.Name);
			}

			this.exportToolStripMenuItem.Visible = false;
		}


		/// <summary>
		/// Export all navigation elements to disk.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonExportAllClick(object sender, EventArgs e)
		{
			// A null key exports both menus into one document.
			Export (null);
		}
		
		#endregion

	}
}
