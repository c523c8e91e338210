/*
 * Part of a WinForms tree control for browsing a SharePoint site: it adds and deletes event
 * receivers, fills tree nodes with users, alerts, groups and features, and builds permission
 * reports. Each bind method stores a SharePoint object in the node's Tag, and DisposeObjects later
 * disposes any Tag that is IDisposable. A permission scan starts from an input dialog that returns
 * a HelperContainerPrincipalScan. It then walks the web, its lists, and optionally folders, items
 * and subwebs, while AddPrincipalToTable writes one row per role binding into a DataTable shown in
 * a GridForm. Feature binding merges the activated features with the farm definitions of the same
 * scope that are not activated.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

#endregion

namespace MOSSControls
{
	public partial class SPSiteExplorer : UserControl
	{
		#region event - handlers

		/// <summary>
		/// Shows the event handler dialog and, on OK, registers a receiver when the target is an
		/// SPList, SPContentType or SPWeb. Any other target leaves _ok false and shows the failure
		/// message; the tree is refreshed in every case.
		/// </summary>
		protected void AddEventHandler(object target)
		{

			DialogEventHandlerForm dlg = new DialogEventHandlerForm();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				bool _ok = false;

				//SPList        a target list
				if (target is SPList)
				{
					SPList tmp = (SPList)target;
					SPEventReceiverDefinition event_receiver = tmp.EventReceivers.Add();
					// The dialog's event type text must be the name of an SPEventReceiverType
					// member, otherwise Enum.Parse throws.
					event_receiver.Type = (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), dlg.EventType);
					// The receiver is identified by the assembly full name of the selected type
					// together with the class name from the dialog.
					event_receiver.Assembly = dlg.SelectedClassType.Assembly.FullName;
					event_receiver.Class = dlg.SelectedClassName;


					int sequence = 10000;
					// An empty or invalid entry keeps the sequence number 10000.
					if (!int.TryParse(dlg.Sequence, out sequence)) sequence = 10000;

					event_receiver.SequenceNumber = sequence;
					// The definition is saved first, then the owning list is updated.
					event_receiver.Update();
					tmp.Update();
					_ok = true;
				}
				else if (target is SPContentType)
				{
					SPContentType tmp = (SPContentType)target;
					// Reads the content type again from its parent web's collection by Id, so the
					// receiver is added to that web's instance rather than to the object held by
					// the node.
					tmp = tmp.ParentWeb.ContentTypes[tmp.Id];

					SPEventReceiverDefinition event_receiver = tmp.EventReceivers.Add();
					event_receiver.Type = (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), dlg.EventType);
					event_receiver.Assembly = dlg.SelectedClassType.Assembly.FullName;
					event_receiver.Class = dlg.SelectedClassName;

					int sequence = 10000;
					if (!int.TryParse(dlg.Sequence, out sequence)) sequence = 10000;
					event_receiver.SequenceNumber = sequence;
					event_receiver.Update();
					// Yes calls Update(true, false), which also pushes the change to child content
					// types; No updates only this content type.
					if (MessageBox.Show("Update child content types?", string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
						tmp.Update(true, false);
					else
						tmp.Update();
					_ok = true;
				}

				else if (target is SPWeb)
				{
					SPWeb tmp = (SPWeb)target;
					SPEventReceiverDefinition event_receiver = tmp.EventReceivers.Add();
					event_receiver.Type = (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), dlg.EventType);
					event_receiver.Assembly = dlg.SelectedClassType.Assembly.FullName;
					event_receiver.Class = dlg.SelectedClassName;

					int sequence = 10000;
					if (!int.TryParse(dlg.Sequence, out sequence)) sequence = 10000;
					event_receiver.SequenceNumber = sequence;
					event_receiver.Update();
					tmp.Update();
					_ok = true;

				}

				if (_ok)
					MessageBox.Show("Eventhandler added", "Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				else
					MessageBox.Show("Failed to add the event handler.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				dlg.Close();

				RefreshTree();

			} //if


		}

		/// <summary>
		/// Returns true only when the user confirms and Delete has run. Cancelling leaves the
		/// receiver in place and returns false, so callers can use the result to decide whether to
		/// drop the node.
		/// </summary>
		protected bool RemoveEventHandler(SPEventReceiverDefinition eventHandler)
		{
			bool _res = false;
			if (MessageBox.Show("Do you really want to delete this event handler?", "Information", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				eventHandler.Delete();
				_res = true;
				MessageBox.Show("The event handler was deleted.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			return _res;
		}

		#endregion

		#region control functions

		/// <summary>
		/// Walks the tree depth-first and disposes every node Tag that is IDisposable, children
		/// before their parent, then clears the Tag so it is not disposed twice. A null parentNode
		/// means start from the roots of treeView.
		/// </summary>
		protected void DisposeObjects(TreeNode parentNode)
		{

			// Any exception stops the walk and is shown in a message box, so nodes after the
			// failing one keep their Tags.
			try
			{

				if (parentNode != null)
				{
					foreach (TreeNode tn in parentNode.Nodes)
					{
						// Recursing first makes each child's objects get disposed before the node
						// holding the parent object.
						if (tn.Nodes.Count > 0) DisposeObjects(tn);

						if (tn.Tag != null && tn.Tag is IDisposable)
						{
							((IDisposable)tn.Tag).Dispose();
							tn.Tag = null;
						}

						// Lets the UI process messages between nodes while fEnableApplicationDoEvents is set, so a large
						// tree does not freeze the form.
						if (fEnableApplicationDoEvents) Application.DoEvents();
					}
				}
				else
				{
					// Applies the same steps as the branch above to each root node.
					foreach (TreeNode tn in treeView.Nodes)
					{
						if (tn.Nodes.Count > 0) DisposeObjects(tn);

						if (tn.Tag != null && tn.Tag is IDisposable)
						{
							((IDisposable)tn.Tag).Dispose();
							tn.Tag = null;
						}

						if (fEnableApplicationDoEvents) Application.DoEvents();
					}

				}

			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format("DisposeObjects failed: {0}", ex.ToString()), "Information");
			}

		}


		/// <summary>
		/// Returns the items of the folder's list, limited to that folder through SPQuery.Folder.
		/// Returns null if the lookup or the query throws, so callers must handle null.
		/// </summary>
		protected SPListItemCollection GetFolderItems(SPFolder spFolder)
		{
			SPListItemCollection items = null;
			try
			{
				// The list is found through the folder's parent web by ParentListId.
				SPList spList = spFolder.ParentWeb.Lists[spFolder.ParentListId];
				SPQuery query = new SPQuery();
				query.Folder = spFolder;
				//get all items
				items = spList.GetItems(query);

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}

			return items;
		}

		/// <summary>
		/// Adds one node per user, sorted by a display key. Example: name "A", login "B", ID 7
		/// gives "A [B] [ID: 7]". The key holds the ID, so users with the same name and login do
		/// not collide in the dictionary.
		/// </summary>
		protected void BindUsers(SPUserCollection usersCollection, TreeNode usersNode)
		{

			List<string> ulist = new List<string>();
			Dictionary<string, int> udict = new Dictionary<string, int>();

			foreach (SPUser spUser in usersCollection)
			{
				string ukey = string.Format("{0} [{1}] [ID: {2}]", spUser.Name, spUser.LoginName, spUser.ID);
				ulist.Add(ukey);
				udict.Add(ukey, spUser.ID);

			}

			ulist.Sort();

			foreach (string ukey in ulist)
			{
				TreeNode usersSubnode = usersNode.Nodes.Add(ukey);
				// The Tag is fetched again from the collection by ID instead of keeping the
				// enumerated user.
				usersSubnode.Tag = usersCollection.GetByID(udict[ukey]);
				usersSubnode.ImageIndex = 25;
				usersSubnode.SelectedImageIndex = 25;

				TreeNode alertsNode = usersSubnode.Nodes.Add(CommonResource.PrincipalAlert);
				// Placeholder child carrying the string "User.Alerts" as its Tag, so the user node
				// shows an expander and the alerts are bound when it is clicked.
				alertsNode.Tag = "User.Alerts";
			}


		}

		/// <summary>
		/// Adds one child per alert, using the CommonResource.UserAlert format with title, alert
		/// type, event type, frequency and status in that order. Each child keeps its SPAlert as
		/// Tag.
		/// </summary>
		protected void BindUserAlerts(SPAlertCollection alerts, TreeNode alertsNode)
		{
			foreach (SPAlert spUserAlert in alerts)
			{
				TreeNode node = alertsNode.Nodes.Add(string.Format(CommonResource.UserAlert, spUserAlert.Title, spUserAlert.AlertType, spUserAlert.EventType,
					spUserAlert.AlertFrequency, spUserAlert.Status));
				node.Tag = spUserAlert;
				node.ImageIndex = 8;
				node.SelectedImageIndex = 8;
			}

		}

		/// <summary>
		/// Works like BindUsers for groups: the ID in the key keeps groups with equal names apart.
		/// The member count in the key is read once, when the node is bound.
		/// </summary>
		protected void BindGroups(SPGroupCollection groupsCollection, TreeNode groupsNode)
		{
			List<string> glist = new List<string>();
			Dictionary<string, int> gdict = new Dictionary<string, int>();


			foreach (SPGroup spGroup in groupsCollection)
			{
				string gkey = string.Format("{0} [ID: {1}] {2} User(s)", spGroup.Name, spGroup.ID, spGroup.Users.Count);
				glist.Add(gkey);
				gdict.Add(gkey, spGroup.ID);
			}

			glist.Sort();
			foreach (string gkey in glist)
			{
				TreeNode gnode = groupsNode.Nodes.Add(gkey);
				gnode.Tag = groupsCollection.GetByID(gdict[gkey]);
				gnode.ImageIndex = 26;
				gnode.SelectedImageIndex = 26;
			}

		}

		/// <summary>
		/// Creates the empty schema that every scan fills. These column names must match the ones
		/// written in AddPrincipalToTable and the "Scope, Path" sort and hidden "PrincipalId"
		/// column used by the grid.
		/// </summary>
		private DataTable CreatePermissionTable()
		{
			DataTable tbl = new DataTable();
			tbl.Columns.Add("Web", typeof(string));
			tbl.Columns.Add("Scope", typeof(string));
			tbl.Columns.Add("Path", typeof(string));
			tbl.Columns.Add("Principal", typeof(string));
			tbl.Columns.Add("PrincipalId", typeof(int));
			tbl.Columns.Add("Type", typeof(string));
			tbl.Columns.Add("Role", typeof(string));
			tbl.Columns.Add("BasePermissions", typeof(string));

			return tbl;
		}

		/// <summary>
		/// Scans from the principal's parent web, which belongs to the principal and is not
		/// disposed here.
		/// </summary>
		private void ScanSitePermissions(SPPrincipal principal)
		{

			DialogInputForm dlg = new DialogInputForm();
			dlg.SelectedObject = new HelperContainerPrincipalScan(false, false, false, false);

			// Cancelling returns before the cursor or status changes.
			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			HelperContainerPrincipalScan helper = (HelperContainerPrincipalScan)dlg.SelectedObject;

			this.Cursor = Cursors.WaitCursor;

			if (OnStatusChanged != null)
				OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, CommonResource.CopyCacheReady));

			SPWeb parentWeb = principal.ParentWeb;
			{
				DataTable tbl = CreatePermissionTable();
				// Starts the recursive scan at web level, so the flags in helper decide whether
				// folders, items and subwebs are visited.
				ScanSitePermissions(parentWeb, principal, tbl, helper);
				// AcceptChanges marks the added rows unchanged; the CurrentRows view still
				// includes them.
				tbl.AcceptChanges();

				if (tbl.Rows.Count > 0)
				{
					GridForm dialog = new GridForm();
					dialog.DataSource = new DataView(tbl, string.Empty, "Scope, Path", DataViewRowState.CurrentRows);
					dialog.Grid.Columns["PrincipalId"].Visible = false;
					dialog.Show(this);
				}
				else
					MessageBox.Show(string.Format("No principal entries found for {0}", principal.Name));
			}
		}

		/// <summary>
		/// Scans one securable object for a principal typed in the dialog. Only an SPList scope
		/// produces rows; any other scope leaves the table empty and shows the "No principal
		/// entries" message.
		/// </summary>
		private void ScanSitePermissions(SPWeb web, ISecurableObject scope)
		{
			DialogInputForm dlg = new DialogInputForm();
			dlg.SelectedObject = new HelperContainerPrincipalScan(false, false, false, false);

			if (dlg.ShowDialog(this) != DialogResult.OK) return;

			HelperContainerPrincipalScan helper = (HelperContainerPrincipalScan)dlg.SelectedObject;

			this.Cursor = Cursors.WaitCursor;
			if (OnStatusChanged != null)
				OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, CommonResource.CopyCacheReady));

			// Resolves the name typed in the dialog against all users and the groups of the web;
			// nothing is shown when it cannot be resolved.
			SPPrincipalInfo info = SPUtility.ResolvePrincipal(web,
				helper.Principal,
				SPPrincipalType.All,
				SPPrincipalSource.All,
				web.AllUsers, false);

			if (info != null)
			{

				// A SharePoint group is looked up in SiteGroups and any other principal type in
				// AllUsers, using the resolved ID.
				SPPrincipal principal = info.PrincipalType == SPPrincipalType.SharePointGroup ? (SPPrincipal)web.SiteGroups.GetByID(info.PrincipalId) : web.AllUsers.GetByID(info.PrincipalId);
				DataTable tbl = CreatePermissionTable();

				if (scope is SPList)
				{
					ScanSitePermissions((SPList)scope, principal, tbl, helper);
				}
				tbl.AcceptChanges();

				if (tbl.Rows.Count > 0)
				{
					GridForm dialog = new GridForm();
					dialog.DataSource = new DataView(tbl, string.Empty, "Scope, Path", DataViewRowState.CurrentRows);
					dialog.Grid.Columns["PrincipalId"].Visible = false;
					dialog.Show(this);
				}
				else
					MessageBox.Show(string.Format("No principal entries found for {0}", principal.Name));
			}
		}

		/// <summary>
		/// Adds the web's own assignments, then every list, then each subweb recursively when
		/// AllowSubsiteScan is set. Each subweb opened from web.Webs is disposed after its scan,
		/// while the starting web is left to its owner.
		/// </summary>
		private void ScanSitePermissions(SPWeb web, SPPrincipal principal, DataTable tbl, HelperContainerPrincipalScan helper)
		{
			if (OnStatusChanged != null)
				OnStatusChanged(this, new StatusChangedEventArgs(txtHost.Text, string.Format("Scanning web {0}", web.Title)));

			// add is true, so a user's group memberships on this web are listed as well.
			AddPrincipalToTable(web, principal, tbl, true,
				web.Name, web.Url, web.ID.ToString(), "Web", null);

			ScanSitePermissions(web.Lists, principal, tbl, helper);

			if (helper.AllowSubsiteScan)
			{
				foreach (SPWeb subWeb in web.Webs)
				{
					ScanSitePermissions(subWeb, principal, tbl, helper);
					subWeb.Dispose();
				}
			}
		}

		/// <summary>
		/// Scope gets the scope type, Path the path, Principal the principal's name, and
		/// PrincipalId a number for the scope type. The grid sorts Scope then Path and hides the
		/// PrincipalId column.
		/// </summary>
		private void AddPrincipalToTable(ISecurableObject scope, SPPrincipal principal, DataTable tbl, bool add, string Web, string Path, string ScopeId, string ScopeType, string Group)
		{
			#region first add role assignments for principal

			try
			{
				// Any exception in this section, such as a principal with no assignment at this
				// scope, ends it without adding rows.
				SPRoleAssignment roleAssignment = scope.RoleAssignments.GetAssignmentByPrincipal(principal);

				foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
				{

					//Ignore limited access permissions
					if (roleDefinition.Type != SPRoleType.Guest)
					{
						DataRow row = tbl.NewRow();
						row["Web"] = Web;
						row["Scope"] = ScopeType;
						row["Path"] = Path;
						row["Principal"] = principal.Name;
						// Example: ScopeType "Folder" stores 3, and an unknown scope type stores
						// 100.
						switch (ScopeType)
						{
							case "Web":
								row["PrincipalId"] = 1;
								break;
							case "Document Library":
								row["PrincipalId"] = 2;
								break;
							case "Folder":
								row["PrincipalId"] = 3;
								break;
							case "Item":
								row["PrincipalId"] = 4;
								break;
							default:
								row["PrincipalId"] = 100;
								break;
						}
						// Type is null for the principal's own assignments and holds the group
						// name for rows reached through membership.
						row["Type"] = Group;
						row["Role"] = roleDefinition.Name;
						row["BasePermissions"] = roleDefinition.BasePermissions.ToString();
						tbl.Rows.Add(row);
					}
				}
			}
			catch (Exception)
			{

			}

			#endregion

			#region next handle group memebership permissions

			try
			{
				// Recursing with each of the user's groups as principal lists rights that come
				// through membership. A group is not an SPUser, so its own call adds no further
				// groups and the depth stays at one level.
				if (add)
				{
					SPGroupCollection groups = null;
					if (principal is SPUser)
						groups = ((SPUser)principal).Groups;

					if (groups != null)
					{
						foreach (SPGroup group in groups)
						{
							AddPrincipalToTable(scope, group, tbl, add, Web, Path, ScopeId, ScopeType, group.Name);
						}
					}
				}

			}
			catch (Exception)
			{
			}

			#endregion

		}

		/// <summary>
		/// Visits every list of the web in collection order.
		/// </summary>
		private void ScanSitePermissions(SPListCollection lists, SPPrincipal principal, DataTable tbl, HelperContainerPrincipalScan helper)
		{
			foreach (SPList list in lists)
			{
				ScanSitePermissions(list, principal, tbl, helper);
			}
		}

		private void ScanSitePermissions(SPList list, SPPrincipal principal, DataTable tbl, HelperContainerPrincipalScan helper)
		{
			AddPrincipalToTable(list, principal, tbl, true,
				list.Title, list.RootFolder.ServerRelativeUrl, list.ID.ToString(), "Document Library", null);

			if (helper.AllowFolderScan)
			{
				// Folders are scanned like items but with scope type "Folder". For both folder and
				// item scans, the add flag comes from AllowItemScanMemebrshipGroup, so membership
				// rows at those levels are optional.
				ScanSitePermissions(list, list.Folders, principal, tbl, "Folder", helper.AllowItemScanMemebrshipGroup);
			}

			if (helper.AllowItemScan)
			{
				ScanSitePermissions(list, list.Items, principal, tbl, "Item", helper.AllowItemScanMemebrshipGroup);
			}

		}

		/// <summary>
		/// Writes list-level rows for a group, with the group's name in the Type column; it does
		/// not visit folders or items.
		/// </summary>
		private void ScanSitePermissions(SPGroup principal, SPList list, DataTable tbl, HelperContainerPrincipalScan helper)
		{
			AddPrincipalToTable(list, principal, tbl, true,
				list.Title, list.RootFolder.ServerRelativeUrl, list.ID.ToString(), "Document Library", principal.Name);
		}

		/// <summary>
		/// Each item has its own try, so a failing item is skipped and the rest are still scanned.
		/// </summary>
		private void ScanSitePermissions(SPList list, SPListItemCollection items, SPPrincipal principal, DataTable tbl, string scopeType, bool add)
		{
			foreach (SPListItem item in items)
			{
				try
				{
					if (item != null)
					{
						// Uses the title and falls back to the file name when the title is empty;
						// with no file, name stays the empty or null title.
						string name = item.Title;
						if (string.IsNullOrEmpty(item.Title))
						{
							if (item.File != null)
								name = item.File.Name;
						}

						AddPrincipalToTable(item, principal, tbl, add,
							name, item.Url, item.ID.ToString(), scopeType, null);
					}

				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Builds a sorted feature list for one scope. Activated features come first from features,
		/// then every farm definition of that scope not yet seen, with " Not activated" added. dkey
		/// maps each display key back to its Id.
		/// </summary>
		protected void BindFeatures(TreeNode featuresNode, SPFeatureCollection features, SPFeatureScope scope)
		{
			List<string> lstf = new List<string>();
			List<Guid> lstfid = new List<Guid>();
			Dictionary<string, Guid> dkey = new Dictionary<string, Guid>();

			foreach (SPFeature feature in features)
			{
				// A feature whose definition is missing is kept at any scope so it still shows up.
				if (feature.Definition == null || feature.Definition.Scope == scope)
				{
					string key = feature.DefinitionId.ToString();

					if (feature.Definition != null && !string.IsNullOrEmpty(feature.Definition.DisplayName))
						key = string.Copy(feature.Definition.DisplayName);

					// A repeated display name gets the Id appended: a second "X" becomes "X
					// [<id>]", while the first keeps its plain name.
					if (lstf.Contains(key))
						key = string.Format("{0} [{1}]", key, feature.DefinitionId.ToString());

					lstf.Add(key);
					dkey.Add(key, feature.DefinitionId);
					lstfid.Add(feature.DefinitionId);
				}

				if (feature.Definition == null)
					Debug.WriteLine(string.Format("Activated feature {0} is unlicenced.", feature.DefinitionId.ToString()));
				else
					Debug.WriteLine(string.Format("Scope: {0} feature {1} [{2}]", feature.Definition.Scope, feature.Definition.DisplayName, feature.DefinitionId.ToString()));

			}


			foreach (SPFeatureDefinition fd in SPFarm.Local.FeatureDefinitions)
			{
				try
				{
					if (fd != null && fd.Scope == scope)
					{
						if (!lstfid.Contains(fd.Id))
						{
							string key = fd.Id.ToString();
							if (!string.IsNullOrEmpty(fd.DisplayName))
								key = string.Copy(fd.DisplayName);

							// Applies the same duplicate rule to inactive definitions, checked
							// against the suffixed form.
							if (lstf.Contains(key + " Not activated"))
								key = string.Format("{0} [{1}]", key, fd.Id.ToString());
							// The later loop uses this suffix, through EndsWith, to tell inactive
							// definitions from activated features.
							key += " Not activated";

							lstf.Add(key);
							dkey.Add(key, fd.Id);
							lstfid.Add(fd.Id);
						}
					}

				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}

			// Sorting the combined keys mixes activated and inactive entries in one alphabetical
			// order.
			lstf.Sort();


			foreach (string fkey in lstf)
			{
				TreeNode fnode = null;

				// Inactive definitions are drawn green and keep their SPFeatureDefinition as Tag.
				if (fkey.EndsWith("Not activated"))
				{
					SPFeatureDefinition fd = SPFarm.Local.FeatureDefinitions[dkey[fkey]];

					string txt = fd.Id.ToString();
					if (fd != null && !string.IsNullOrEmpty(fd.DisplayName))
						txt = fd.DisplayName;

					fnode = featuresNode.Nodes.Add(string.Format("{0} [{1}]", txt, fd.Id));
					fnode.ForeColor = Color.Green;
					fnode.Tag = fd;
				}
				else
				{
					// Activated features are fetched back from the collection by definition Id.
					SPFeature feature = features[dkey[fkey]];

					string txt = feature.DefinitionId.ToString();
					if (feature.Definition != null && !string.IsNullOrEmpty(feature.Definition.DisplayName))
						txt = feature.Definition.DisplayName;

					fnode = featuresNode.Nodes.Add(string.Format("{0} [{1}]", txt, feature.DefinitionId));

					// txt equals the Id only when the definition is missing or has no display
					// name, and those nodes are drawn red; hidden definitions are drawn gray.
					if (txt == feature.DefinitionId.ToString())
					{
						fnode.ForeColor = Color.Red;
					}
					else
					{
						//hidden = gray
						fnode.ForeColor = feature.Definition.Hidden ? Color.Gray : fnode.ForeColor;
					}

					fnode.Tag = feature;
				}

				fnode.ImageIndex = 18;
				fnode.SelectedImageIndex = 18;


			}

		}

		/// <summary>
		/// Returns true at the first feature whose DefinitionId matches and whose definition is
		/// missing or has the given scope. Returns false otherwise, including for an empty
		/// collection.
		/// </summary>
		protected bool IsFeatureEnabled(SPFeatureCollection features, Guid featureId, SPFeatureScope scope)
		{

			foreach (SPFeature feature in features)
			{
				if (feature.Definition == null || feature.Definition.Scope == scope)
				{
					if (feature.DefinitionId == featureId)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion
	}
}
