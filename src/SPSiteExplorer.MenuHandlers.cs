using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Workflow;

using static MOSSControls.WrapperClasses;


namespace MOSSControls
{
	public partial class SPSiteExplorer : UserControl
	{
		/// <summary>
		/// Removes list items in batches
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteItemsBatch_Click(object sender, EventArgs e)
		{
			int[] ids;
			string idsText;
			string[] idParts;
			int index;
			int itemIndex;
			SPList list;

			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SPList)
			{
				ids = null;
				// Answering No builds the ID set from a CAML query against the selected list.
				// Answering Yes takes IDs typed by the user instead.
				if (MessageBox.Show(l.ay(-1942616485), string.Empty, MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					DialogCAMLQueryForm queryForm = new DialogCAMLQueryForm();
					// The dialog only composes the query here. This handler runs it itself below.
					queryForm.ExecuteQuery = false;
					queryForm.SPLists.Add(treeView.SelectedNode.Tag as SPList);
					queryForm.QueryType = DialogCAMLQueryForm.QueryTypeEnum.SPQuery;
	
					if (queryForm.ShowDialog(this) == DialogResult.OK)
					{
						SPQuery query = new SPQuery();
						query.Query = queryForm.Query;
						// RecursiveAll makes the query include items inside folders, not only
						// items at the list root.
						query.ViewAttributes = queryForm.IsRecursiveQuery ? "Scope=\"RecursiveAll\"" : string.Empty;

						SPListItemCollection items = (treeView.SelectedNode.Tag as SPList).GetItems(query);

						if (items.Count > 0)
						{
							// The array is sized to the result count, so every slot is filled by
							// the loop below.
							ids = new int[items.Count];
							itemIndex = 0;
							foreach (SPListItem item in items)
							{
								ids[itemIndex] = item.ID;
								itemIndex++;
							}
						}
					}
				}
				else
				{
                    DialogInputForm s = new DialogInputForm();
                    s.SelectedObject = new HelperContainerItemsSearch(null);
                    if (s.ShowDialog(this) == DialogResult.OK)
                    {
                        // Get the IDs out of the property
                        idsText = ((HelperContainerItemsSearch)s.SelectedObject).Ids;

                        // first, search for a separator
                        if (idsText.IndexOf(",") > -1)
                        {
                            // RemoveEmptyEntries drops gaps, so "3,7,,9" yields the three parts
                            // "3", "7" and "9".
                            idParts = idsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else if (idsText.IndexOf("\n") > -1)
                        {
                            idParts = idsText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            // Returning here skips the deletion entirely, because ids is still
                            // null.
                            MessageBox.Show(l.ay(-1942616534));
                            s.Close();
                            return;
                        }

                        // Convert to array
                        ids = new int[idParts.Length];
                        index = 0;

                        // loop
                        for (; index < idParts.Length; index++)
                        {
                            // The TryParse result is ignored. An entry that does not parse, such
                            // as one with surrounding spaces, leaves 0 in its slot.
                            int.TryParse(idParts[index], out ids[index]);
                        }

                        s.Hide();

                    }

                    s.Close();
				}

			    // Both input paths can leave ids null or empty, for example after a cancelled
			    // dialog or an empty query result. In that case nothing is deleted and no status
			    // is sent.
			    if (ids != null && ids.Length > 0)
			    {
			        // Notify the caller
			        if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942616687)));

			        // Store for logging
			        ExecutionData data = null;
			        // The "done" status below is sent even when the removal throws. In that case
			        // data may still be null.
			        try
			        {
			            list = (SPList) treeView.SelectedNode.Tag;

			            // Document libraries are passed false and all other list types true. The
			            // removal routine decides what that flag controls.
			            if (list.BaseTemplate == SPListTemplateType.DocumentLibrary)
			                RemoveListItemsBatch(list, ids, false, out data);
			            else
			                RemoveListItemsBatch(list, ids, true, out data);
			        }
			        catch (Exception ex)
			        {
			            MessageBox.Show(ex.ToString());
			        }

			        // Notify the caller
			        if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972), data));
			    }
			}

		}
		/// <summary>
		/// Moving items between lists and/or folders
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveItems_Click(object sender, EventArgs e)
		{
			DialogMoveItemsForm form = new DialogMoveItemsForm();
			try
			{
                // A node tagged with neither a list nor a folder still opens the dialog, just with
                // neither property set.
                if (treeView.SelectedNode.Tag is SPList)
                    form.List = (SPList)treeView.SelectedNode.Tag;
                else if (treeView.SelectedNode.Tag is SPFolder)
                {
                    form.Folder = (SPFolder)treeView.SelectedNode.Tag; 
                }

                form.IsBatchUpdate = true;
				form.ShowDialog(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		/// <summary>
		/// Retrieves information about a content type
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ContentTypeInfo_Click(object sender, EventArgs e)
		{
			DialogInputForm f = new DialogInputForm();
			f.SelectedObject = new HelperContainerBase(null, 0, Guid.Empty);
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				string contentTypeId = ((HelperContainerBase)f.SelectedObject).Title;
				// Retrieve the object
				f.Hide();
				// The lookup uses the web tagged on the first root node, not the currently
				// selected node. If that node is not an SPWeb, nothing is shown.
				if (treeView.Nodes[0].Tag is SPWeb)
				{
					SPWeb web = treeView.Nodes[0].Tag as SPWeb;
					try
					{
						// An unknown or malformed ID surfaces as an exception. The catch below
						// turns it into the not-found message.
						SPContentType contenttype = web.AvailableContentTypes[new SPContentTypeId(contentTypeId)];
                        MessageBox.Show(string.Format(l.ay(-1942608952), contenttype.Name, contenttype.Group));
					}
					catch (Exception) { MessageBox.Show(l.ay(-1942616377)); }
				}
			}
			f.Close();
		}
		/// <summary>
		/// Retrieves information about a field
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FieldInfo_Click(object sender, EventArgs e)
		{
			DialogInputForm f = new DialogInputForm();
			f.SelectedObject = new HelperContainerBase(null, 0, Guid.Empty);
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				// Since Guid is a value type, first check if something was passed
				if (((HelperContainerBase)f.SelectedObject).UniqueId != Guid.Empty)
				{
					// Was a Guid passed?
					Guid fieldGuid = ((HelperContainerBase)f.SelectedObject).UniqueId;
					// Retrieve the object
					f.Hide();
					if (treeView.Nodes[0].Tag is SPWeb)
					{
						SPWeb web = treeView.Nodes[0].Tag as SPWeb;
						try
						{
							SPField sharepointField = web.AvailableFields[fieldGuid];
							MessageBox.Show(string.Format(l.ay(-1942603107), sharepointField.Title, sharepointField.InternalName, sharepointField.Group));
						}
						catch (Exception) { MessageBox.Show(l.ay(-1942616348)); }
					}
				}
				else
				{
					// The field property holds name information
					if (!string.IsNullOrEmpty(((HelperContainerBase)f.SelectedObject).Title))
					{
						string field = ((HelperContainerBase)f.SelectedObject).Title;
						// Retrieve the object
						f.Hide();
						if (treeView.Nodes[0].Tag is SPWeb)
						{
							SPWeb web = treeView.Nodes[0].Tag as SPWeb;
							try
							{
								// The lookups run in order: by display name, then by internal
								// name, then by static name. Each step is tried only when the
								// previous one throws.
								SPField sharepointField = web.AvailableFields[field];
								MessageBox.Show(string.Format(l.ay(-1942603107), sharepointField.Title, sharepointField.InternalName, sharepointField.Group));
							}
							catch (Exception)
							{
								try
								{
									SPField sharepointField = web.AvailableFields.GetFieldByInternalName(field);
									MessageBox.Show(string.Format(l.ay(-1942603107), sharepointField.Title, sharepointField.InternalName, sharepointField.Group));
								}
								catch (Exception)
								{
									try
									{
										// TryGetFieldByStaticName returns null rather than
										// throwing, so it needs its own null check.
										SPField sharepointField = web.AvailableFields.TryGetFieldByStaticName(field);
										if (sharepointField != null) MessageBox.Show(string.Format(l.ay(-1942603107), sharepointField.Title, sharepointField.InternalName, sharepointField.Group));
										else MessageBox.Show(l.ay(-1942616348));
									}
									catch (Exception) { MessageBox.Show(l.ay(-1942616348)); }
								}
							}
						}
					}
				}
			}
			// Close runs on both OK and cancel, so the dialog is always released.
			f.Close();
		}
		/// <summary>
		/// Deletes the items from the recycle bin.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteRecycleBin_Click(object sender, EventArgs e)
		{
			if (treeView.Nodes[0].Tag is SPWeb)
			{
				SPWeb web = treeView.Nodes[0].Tag as SPWeb;
				try
				{

					if (MessageBox.Show(l.ay(-1942616320), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
                        // Notify the caller
                        if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942616687)));

                        // The web's bin is emptied first. The site collection's bin is offered
                        // only after that succeeds, as a second, separate confirmation.
                        web.RecycleBin.DeleteAll();
						if (MessageBox.Show(l.ay(-1942616272), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
							web.Site.RecycleBin.DeleteAll();
					}
				}
				catch (Exception ex)
				{
					// The finally block still sends the "done" status when the user answers No or
					// an exception occurs.
					MessageBox.Show(ex.ToString());
				}
				finally
				{
                    // Notify the caller
                    if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
                }
			}
		}
		/// <summary>
		/// Moves the items in the recycle bin
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveRecycleBinToSecondStage_Click(object sender, EventArgs e)
		{
			if (treeView.Nodes[0].Tag is SPWeb)
			{
				SPWeb web = treeView.Nodes[0].Tag as SPWeb;
				try
				{
					if (MessageBox.Show(l.ay(-1942616203), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
                        // Notify the caller
                        if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942616687)));
                        
                        // Items move from the web's bin first. The site collection's bin is
                        // offered only after that, as a second confirmation.
                        web.RecycleBin.MoveAllToSecondStage();
						if (MessageBox.Show(l.ay(-1942616159), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
							web.Site.RecycleBin.MoveAllToSecondStage();
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
				finally
				{
                    // Notify the caller
                    if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
				}
			}
		}
		/// <summary>
		/// Deletes all list items.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteAllListItems_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				if (treeView.SelectedNode.Tag is SPList)
				{
					// Notify the caller
					if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942616687)));

					// No try/catch here. An exception from DeleteAllListItems skips the "done"
					// status below.
					DeleteAllListItems(treeView.SelectedNode.Tag as SPList);
					
					// Notify the caller
					if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
				}
			}
		}
		/// <summary>
		/// Adds a job definition
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddJobDefinition_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				try
				{
					// Retrieve
					AddJobDefinition();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
		}
		/// <summary>
		/// Removes a job defintion
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteJobDefinition_Click(object sender, EventArgs e)
		{
			// The `is` test already rejects null, so the separate null check is redundant but
			// harmless.
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPJobDefinition)
			{
				try
				{
					// Retrieve
					DeleteJobDefinition(treeView.SelectedNode.Tag as SPJobDefinition);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
		}
		/// <summary>
		/// Sets the job defintion into motion
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RunJobDefinition_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPJobDefinition)
			{
				try
				{
					// The wait cursor is reset in finally, so a failing run never leaves the
					// cursor stuck.
					this.Cursor = Cursors.WaitCursor;
					// Notify the caller
					if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942616094)));

					// Retrieve
					RunJobDefinition(treeView.SelectedNode.Tag as SPJobDefinition);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
				finally
				{
					this.Cursor = Cursors.Default;
					// Notify the caller
					if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
				}
			}
		}
		/// <summary>
		/// Adds an event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddEventHandler_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Parent != null && treeView.SelectedNode.Parent.Tag != null)
			{
				// The selected node is the event receivers container. Its parent carries the
				// object that owns the receivers.
				if (treeView.SelectedNode.Parent.Tag is SPList || treeView.SelectedNode.Parent.Tag is SPContentType || treeView.SelectedNode.Parent.Tag is SPWeb)
				{
					try
					{
						// Retrieve
						AddEventHandler(treeView.SelectedNode.Parent.Tag);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.ToString());
					}
				}
			}
		}
		/// <summary>
		/// Removes an event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveEventHandler_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPEventReceiverDefinition)
			{
				try
				{
					SPEventReceiverDefinition definition = treeView.SelectedNode.Tag as SPEventReceiverDefinition;
					// Receiver nodes sit two levels below their owner, so the owner is read from
					// Parent.Parent.
					if (treeView.SelectedNode.Parent.Parent != null)
					{
						if (treeView.SelectedNode.Parent.Parent.Tag is SPList)
						{
							if (RemoveEventHandler(treeView.SelectedNode.Tag as SPEventReceiverDefinition))
							{
								((SPList)treeView.SelectedNode.Parent.Parent.Tag).Update();
								RefreshTree();
							}
						}
						else if (treeView.SelectedNode.Parent.Parent.Tag is SPContentType)
						{
							SPContentType sharepointContentType = (SPContentType)treeView.SelectedNode.Parent.Parent.Tag;
							// The content type and the receiver are fetched again from the parent
							// web's collection. Removal and Update then act on a live instance
							// rather than the copy stored in the tree tag.
							sharepointContentType = sharepointContentType.ParentWeb.ContentTypes[sharepointContentType.Id];
							definition = sharepointContentType.EventReceivers[definition.Id];
						    
							if (RemoveEventHandler(definition))
							{
								// Answering Yes calls Update(true, false), which pushes the change
								// down to content types that inherit from this one. Answering No
								// updates only this content type.
								if (MessageBox.Show(l.ay(-1942607671), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
									sharepointContentType.Update(true, false);
								else
									sharepointContentType.Update();

								RefreshTree();
							}

						}
						else if (treeView.SelectedNode.Parent.Parent.Tag is SPWeb)
						{
							if (RemoveEventHandler(treeView.SelectedNode.Tag as SPEventReceiverDefinition))
							{
								((SPWeb)treeView.SelectedNode.Parent.Parent.Tag).Update();
								RefreshTree();
							}
						}
					}

				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
		}
		/// <summary>
		/// Shows the workflows that are registered for the content type
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowWorkflowAssociations_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPContentType)
			{
				try
				{
					DialogShowWorkflowAssociationsForm f = new DialogShowWorkflowAssociationsForm();
					f.WorkflowAssociations = (treeView.SelectedNode.Tag as SPContentType).WorkflowAssociations;
					f.ShowDialog(this);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
		}
		/// <summary>
		/// Constructs and performs a CAML query
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CamlQuery_Click(object sender, EventArgs e)
		{
			try
			{
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && (treeView.SelectedNode.Tag is SPList || treeView.SelectedNode.Tag is SPWeb))
				{
					// Both of these are used to pass on the information of the web and/or list to be processed
					SPList selectedList = treeView.SelectedNode.Tag as SPList;
					// At most one of selectedList and selectedWeb is non-null, because the tag is either a
					// list or a web.
					SPWeb selectedWeb = treeView.SelectedNode.Tag as SPWeb;

					// Initialize the CAML form
					DialogCAMLQueryForm caml = new DialogCAMLQueryForm();

					// what kind of selection did we see?
					if (selectedList != null)
					{
						// checked nodes can be added
						bool listAdded = false;

						// Checked list nodes take over from the selected one. The selected list is
						// used only when no checked node holds a list.
						if (checkedNodes.Count > 0)
						{
							// loop through the checked nodes
							foreach (TreeNode node in checkedNodes)
							{
								// Be sure it is a list node
								if (node.Tag != null && node.Tag is SPList)
								{
									// Add to the lists names
									caml.SPLists.Add(node.Tag as SPList);
									listAdded = true;
								}
							}
						}

						// if no checked node is added, at least it should add the selected node
						if (!listAdded)
							caml.SPLists.Add(selectedList);
					}
					else if (selectedWeb != null)
					{
						// Add the fields
						caml.FieldsWrapperList = this.fieldsWrapperList;
                        caml.SPWebs.Add(selectedWeb);
					}

					// CAML query is performable
					caml.ExecuteQuery = true;
					// Show where we can execute the query against
					caml.Show(this);
				}
				else if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag.ToString() == l.ay(-1942607905))
				{
					SPList list = (SPList)treeView.SelectedNode.Parent.Tag;

					DialogCAMLQueryForm dialog = new DialogCAMLQueryForm();
					dialog.SPLists.Add(list);
					dialog.ExecuteQuery = false;

					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						ExecutionData data = null;
						// A null result means the query produced nothing to bind, and the existing
						// child nodes are kept.
						SPListItemCollection items = DialogCAMLQueryForm.ExecuteSimpleQuery(list, dialog.Query, dialog.ViewFields, dialog.IsRecursiveQuery, out data);
						if (items != null)
						{
							// Old child nodes are cleared first so results from a previous query
							// are not mixed in.
							if (treeView.SelectedNode.Nodes.Count > 0) treeView.SelectedNode.Nodes.Clear();
							BindListItems(treeView.SelectedNode.Nodes, items);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		/// <summary>
		/// Executed when the user clicks on <strong>Refresh</strong>
		/// </summary>
		/// <remarks>
		///  Re-initializes the nodes. SPWebService.WebApplications
		/// </remarks>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Refresh_Click(object sender, EventArgs e)
		{
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Notify the caller
                if (OnSiteRefreshBegin != null) OnSiteRefreshBegin.Invoke(this, new SiteExplorerEventArgs(string.Empty));
                // If there is a status label and should be updated
                if (fEnableApplicationDoEvents)
                    Application.DoEvents();

                // Remove first all items
                if (treeView.Nodes.Count > 0)
                {
                    // Tree tags hold webs opened with OpenWeb. Those objects are disposed before
                    // the nodes are cleared, while their references are still reachable.
                    DisposeObjects(null);
                    treeView.Nodes.Clear();
                }

                // Loop through the web applications
                foreach (SPWebApplication webApplication in SPWebService.ContentService.WebApplications)
                {
                    // Construct a treeview node
                    TreeNode webApplicationNode = treeView.Nodes.Add(string.Format(l.ay(-1942608952), webApplication.DisplayName, webApplication.Name));
                    // Image index 1 is used for web application nodes and 19 for site collection
                    // nodes.
                    webApplicationNode.ImageIndex = 1; webApplicationNode.SelectedImageIndex = 1;
                    // The tag is used a lot in the application. Do not forget to add it.
                    webApplicationNode.Tag = webApplication;

                    // If the web application has sites..
                    if (webApplication.Sites != null && webApplication.Sites.Count > 0)
                    {
                        // ..loop through the sites..
                        foreach (SPSite site in webApplication.Sites)
                        {
                            // ..and construct also a node for the site collection
                            TreeNode siteNode = webApplicationNode.Nodes.Add(string.Format(l.ay(-1942608119), site.Url));
                            siteNode.ImageIndex = 19; siteNode.SelectedImageIndex = 19;
                            // OpenWeb returns a new SPWeb that this tree now owns. It is released
                            // through DisposeObjects on the next refresh.
                            siteNode.Tag = site.OpenWeb();

                            // If there is a status label updated and should be updated
                            if (fEnableApplicationDoEvents)
                                Application.DoEvents();
                        }
                    }
                    // If there is a status label and should be updated
                    if (fEnableApplicationDoEvents)
                        Application.DoEvents();
                }

                // Notify the caller
                if (OnSiteRefreshEnd != null) OnSiteRefreshEnd.Invoke(this, new SiteExplorerEventArgs(string.Empty));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // The cursor is reset in finally, so an exception during loading never leaves the
                // wait cursor on.
                this.Cursor = Cursors.Default;
            }
		}
		/// <summary>
		/// Searches for a user in the current web
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SearchUser_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPWeb)
			{
				// Construct the dialog
				DialogSearchUserForm d = new DialogSearchUserForm();
				// Pass the tag
                d.Web = treeView.SelectedNode.Tag as SPWeb;
				// Display the result
				d.Show(this);
			}
		}
		/// <summary>
		/// Manages the permissions of a user or a list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManagePermissions_Click(object sender, EventArgs e)
		{
			// Forward
			try
			{
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPUser)
				{
					// Pass the tag to the principal property
					SPUser user = (SPUser)treeView.SelectedNode.Tag;
					// Users and groups share the same ScanSitePermissions(SPPrincipal) overload.
					ScanSitePermissions(user);
				}
				else if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPList)
				{
					SPList list = (SPList)treeView.SelectedNode.Tag;
					// The list's ParentWeb is the list's own, so it is not disposed here.
					ScanSitePermissions(list.ParentWeb, list);	
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				// The "done" status is sent even when no branch matched and nothing was shown.
				this.Cursor = Cursors.Default;
				// Notify the caller
				if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
			}
		}
		/// <summary>
		/// Managed the group permissions
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManageGroupPermissions_Click(object sender, EventArgs e)
		{
			// Forward
			try
			{
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPGroup)
				{
					// Pass the tag to the principal property
					SPGroup gp = (SPGroup)treeView.SelectedNode.Tag;
					ScanSitePermissions(gp);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				this.Cursor = Cursors.Default;
				// Notify the caller
				if (OnStatusChanged != null) OnStatusChanged.Invoke(this, new StatusChangedEventArgs(txtHost.Text, l.ay(-1942605972)));
			}
		}
		/// <summary>
		/// Shows the navigation of the web
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManageNavigation_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SPWeb)
			{
				// Construct the dialog
				DialogManageNavigationForm d = new DialogManageNavigationForm();
				// Pass the tag
				d.WebUrl = ((SPWeb)treeView.SelectedNode.Tag).Url;
				// Display the result
				d.Show(this);
			}
		}
		/// <summary>
		/// Activates a feature
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ActivateFeature_Click(object sender, EventArgs e)
		{
			// Validation
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				// Construct the dialog
				DialogInputForm dialog = new DialogInputForm();
				dialog.SelectedObject = new HelperContainerBase(null, 0, Guid.Empty);
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Hide the dialog until you are done
					dialog.Hide();
					// Based on the tag, decision are made
					switch (treeView.SelectedNode.Tag.ToString())
					{
						case SPSEResources.FeaturesLabel:
							// Web is a parent of the site features
							GetFeatureById(((SPWeb)treeView.SelectedNode.Parent.Tag).Features, ((HelperContainerBase)dialog.SelectedObject).UniqueId);
							break;
						case "Farm.Scoped":
							GetFeatureById(fSiteCollection.Features, ((HelperContainerBase)dialog.SelectedObject).UniqueId);
							break;
						case "Farm.Features":
							GetFeatureById(fSiteCollection.WebApplication.Features, ((HelperContainerBase)dialog.SelectedObject).UniqueId);
							break;
						// Any other tag text is ignored, and the dialog is just closed.
						default: break;
					}
				}
				dialog.Close();
			}
		}
		/// <summary>
		/// Deactivates a feature
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeactivateFeature_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				if (treeView.SelectedNode.Tag is SPFeature)
				{
					SPFeature feature = treeView.SelectedNode.Tag as SPFeature;
					// The feature is removed from the collection of its own parent scope. The
					// order of the checks selects web application, then site collection, then web.
					if (feature.Parent is SPWebApplication)
					{
						(feature.Parent as SPWebApplication).Features.Remove(feature.DefinitionId, true);
						RefreshTree();
					}
					else if (feature.Parent is SPSite)
					{
						(feature.Parent as SPSite).Features.Remove(feature.DefinitionId, true);
						RefreshTree();
					}
					else if (feature.Parent is SPWeb)
					{
						(feature.Parent as SPWeb).Features.Remove(feature.DefinitionId, true);
						RefreshTree();
					}
					else MessageBox.Show(l.ay(-1942618102) + feature.Parent.GetType().ToString());
				}
			}
		}
		/// <summary>
		/// Adds a new sub site
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddSubSite_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null)
			{
				// Only the sub sites container node qualifies, and its parent must hold the owning
				// SPWeb.
				if (treeView.SelectedNode.Tag.ToString() == l.ay(-1942609654) && treeView.SelectedNode.Parent != null && treeView.SelectedNode.Parent.Tag is SPWeb)
				{
					DialogInputForm d = new DialogInputForm();
					d.SelectedObject = new HelperContainerBase(null, 0, Guid.Empty);
					if (d.ShowDialog(this) == DialogResult.OK)
					{
						// Hide the dialog until you are done
						d.Hide();
						// Get the information required
						string title = ((HelperContainerBase)d.SelectedObject).Title;
						Guid uniqueID = ((HelperContainerBase)d.SelectedObject).UniqueId;
						// Based on the uniqueId, forward
						SPWeb web = null;
						// An empty Guid means no ID was entered, so the sub site is looked up by
						// the title instead.
						if (uniqueID == Guid.Empty)
							web = ((SPWeb)treeView.SelectedNode.Parent.Tag).Webs[title];
						else
							web = ((SPWeb)treeView.SelectedNode.Parent.Tag).Webs[uniqueID];
						// Now add it
						AddWebs(treeView.SelectedNode, web, 0);
					}
					d.Close();
				}
			}
		}
	}
}
