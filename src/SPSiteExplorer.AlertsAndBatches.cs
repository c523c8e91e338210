/*
 * Gives the SharePoint explorer control its maintenance actions: removing an alert, deleting or
 * copying list items by ID, and refreshing the tree from the Go button or the Enter key. Each
 * action shows the wait cursor, creates a fresh ExecutionData that it returns through its out
 * parameter, and records start and end times around the work. Failures are shown in a MessageBox
 * rather than thrown, and a finally block puts back the default cursor. In the per-item path, the
 * item methods write a report into the document from CreateXMLDoc. The report is a Requests
 * element holding the total count, one Request child per ID with its outcome, and the success
 * count.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Microsoft.SharePoint;


namespace MOSSControls
{
    public partial class SPSiteExplorer : UserControl
    {
        #region PUBLIC METHODS

        #region REMOVE ALERT
        /// <summary>
        /// Removes the alert.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="alert">The alert.</param>
        /// <param name="executionData">The execution data.</param>
        /// <returns></returns>
        protected bool RemoveAlert(SPWeb web, SPAlert alert, out ExecutionData executionData)
        {
            // Stays false unless the delete call returns without throwing, so callers get false
            // after the error box has been shown.
            bool bSuccess = false;

            Cursor.Current = Cursors.WaitCursor;

            executionData = new ExecutionData();
            try
            {

                // The times are only stamped around a delete that succeeds; on an exception
                // EndTime is never assigned.
                executionData.StartTime = System.DateTime.Now;

                // An alert tied to a user is removed from that user's alert collection; otherwise
                // it is removed from the web's own collection, in both cases by its ID.
                if (alert.User != null)
                    alert.User.Alerts.Delete(alert.ID);
                else
                    web.Alerts.Delete(alert.ID);

                executionData.EndTime = System.DateTime.Now;

                bSuccess = true;
            }
            catch (Exception e)
            {
                // The exception is absorbed here, so the only signal to the caller is the false
                // return value.
                MessageBox.Show("Error removing alert (" + alert.Title + "): " + e.ToString());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return bSuccess;
        }
        #endregion


        #region REMOVE LIST ITEMS
        /// <summary>
        /// Removes the list items batch.
        /// </summary>
        /// <param name="spList">The sp list.</param>
        /// <param name="ids">The ids.</param>
        /// <param name="enableBatchQuery">if set to <c>true</c> [enable batch query].</param>
        /// <param name="executionData">The execution data.</param>
        /// <returns></returns>
        protected XmlDocument RemoveListItemsBatch(SPList spList, int[] ids, bool enableBatchQuery, out ExecutionData executionData)
        {

            // Counts only items whose Delete call returned, not IDs that were missing or failed.
            int totalSuccessItems = 0;
            XmlDocument xmlDocument = CreateXMLDoc();

            Cursor.Current = Cursors.WaitCursor;


            executionData = new ExecutionData();
            try
            {
                // With batching enabled the work goes to DeleteItemsBatch, and the returned
                // document gets no Requests element. In that case executionData keeps the values
                // of its new instance.
                if (!enableBatchQuery)
                {
                    // Root

                    XmlElement rootNode = xmlDocument.DocumentElement;

                    XmlElement requestsNode = xmlDocument.CreateElement("Requests");

                    XmlAttribute totalRequestAttribute = xmlDocument.CreateAttribute("Total");
                    // Total is the number of IDs asked for, duplicates included. If ids is null,
                    // this line throws, the outer catch shows the error, and the document comes
                    // back without a Requests element.
                    totalRequestAttribute.Value = ids.Length.ToString();
                    requestsNode.Attributes.Append(totalRequestAttribute);

                    executionData.StartTime = System.DateTime.Now;

                    foreach (int currentId in ids)
                    {
                        XmlElement requestNode = xmlDocument.CreateElement("Request");
                        XmlAttribute idAttribute = xmlDocument.CreateAttribute("Id");
                        idAttribute.Value = currentId.ToString();
                        requestNode.Attributes.Append(idAttribute);

                        // Each ID has its own try, so one failing item never stops the loop and
                        // every ID gets a Request node.
                        try
                        {
                            SPListItem item = null;

                            // GetItemById throws for an ID that is not in the list. Catching it
                            // here leaves item null, so the delete below is skipped and only
                            // "Already deleted" is recorded.
                            try
                            {
                                item = spList.GetItemById(currentId);
                            }
                            catch (Exception)
                            {
                                XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Status");
                                statusAttribute.Value = "Already deleted";
                                requestNode.Attributes.Append(statusAttribute);
                            }

                            if (item != null)
                            {
                                // An exception from Delete skips the counter and the "Succeed"
                                // attribute and falls to the outer catch. That catch records its
                                // own Status, so each Request carries a single Status.
                                item.Delete();
                                totalSuccessItems++;

                                XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Status");
                                statusAttribute.Value = "Succeed";
                                requestNode.Attributes.Append(statusAttribute);
                            }
                        }
                        catch (Exception)
                        {
                            XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Status");
                            statusAttribute.Value = "Doesn't exists!; it has not been not removed";
                            requestNode.Attributes.Append(statusAttribute);
                        }

                        //Append new child node
                        requestsNode.AppendChild(requestNode);
                    }

                    executionData.EndTime = System.DateTime.Now;

                    // The success count goes in a Status attribute beside Total. For example, with
                    // ids {3, 7, 9} where 7 no longer exists, the report reads Total="3" and
                    // Status="2", and request 7 reads Status="Already deleted". An empty array
                    // gives Total="0", Status="0" and no Request children.
                    XmlAttribute totalSuccessRequestAttribute = xmlDocument.CreateAttribute("Status");
                    totalSuccessRequestAttribute.Value = totalSuccessItems.ToString();
                    requestsNode.Attributes.Append(totalSuccessRequestAttribute);

                    //Append new child node
                    rootNode.AppendChild(requestsNode);
                }
                else
                    DeleteItemsBatch(spList, ids);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error removing items in the list (" + e.ToString() + ")");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return xmlDocument;
        }
        #endregion


        #region COPY LIST ITEMS
        /// <summary>
        /// Copies the list items.
        /// </summary>
        /// <param name="spList">The sp list.</param>
        /// <param name="ids">The ids.</param>
        /// <param name="enableBatchQuery">if set to <c>true</c> [enable batch query].</param>
        /// <param name="executionData">The execution data.</param>
        /// <returns></returns>
        protected XmlDocument CopyListItems(SPList spList, int[] ids, bool enableBatchQuery, out ExecutionData executionData)
        {

            int totalSuccessItems = 0;
            XmlDocument xmlDocument = CreateXMLDoc();

            Cursor.Current = Cursors.WaitCursor;


            executionData = new ExecutionData();
            try
            {
                // This mirrors the removal path, but every outcome, including the overall success
                // count, is stored in a Copy attribute instead of Status.
                if (!enableBatchQuery)
                {
                    // Root

                    XmlElement rootNode = xmlDocument.DocumentElement;

                    XmlElement requestsNode = xmlDocument.CreateElement("Requests");

                    XmlAttribute totalRequestAttribute = xmlDocument.CreateAttribute("Total");
                    totalRequestAttribute.Value = ids.Length.ToString();
                    requestsNode.Attributes.Append(totalRequestAttribute);

                    executionData.StartTime = System.DateTime.Now;

                    foreach (int currentId in ids)
                    {
                        XmlElement requestNode = xmlDocument.CreateElement("Request");
                        XmlAttribute idAttribute = xmlDocument.CreateAttribute("Id");
                        idAttribute.Value = currentId.ToString();
                        requestNode.Attributes.Append(idAttribute);

                        try
                        {
                            SPListItem item = null;

                            try
                            {
                                // As in removal, a missing ID throws here and is recorded as
                                // "Already deleted" with no copy attempted.
                                item = spList.GetItemById(currentId);
                            }
                            catch (Exception)
                            {
                                XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Copy");
                                statusAttribute.Value = "Already deleted";
                                requestNode.Attributes.Append(statusAttribute);
                            }

                            if (item != null)
                            {
                                // A throw from CopyTo is caught by the outer per-item catch, which
                                // records the not-copied message.
                                item.CopyTo(string.Empty);
                                totalSuccessItems++;

                                XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Copy");
                                statusAttribute.Value = "Succeed";
                                requestNode.Attributes.Append(statusAttribute);
                            }
                        }
                        catch (Exception)
                        {
                            XmlAttribute statusAttribute = xmlDocument.CreateAttribute("Copy");
                            statusAttribute.Value = "Doesn't exists!; it has not been not copied";
                            requestNode.Attributes.Append(statusAttribute);
                        }

                        //Append new child node
                        requestsNode.AppendChild(requestNode);
                    }

                    executionData.EndTime = System.DateTime.Now;

                    XmlAttribute totalSuccessRequestAttribute = xmlDocument.CreateAttribute("Copy");
                    totalSuccessRequestAttribute.Value = totalSuccessItems.ToString();
                    requestsNode.Attributes.Append(totalSuccessRequestAttribute);

                    //Append new child node
                    rootNode.AppendChild(requestsNode);
                }
                else
                    MessageBox.Show("Copying items with BatchQuery isn't supported");
            }
            catch (Exception e)
            {
                MessageBox.Show("Error copying items in the list (" + e.ToString() + ")");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return xmlDocument;
        }
        #endregion

        #endregion





        #region EVENTS

        /// <summary>
        /// The Go button is disabled while RefreshTree runs and re-enabled in finally, so it comes
        /// back even when the refresh throws.
        /// </summary>
        private void _onButtonClick(object sender, EventArgs eventArgs)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                btnGo.Enabled = false;

                RefreshTree();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                btnGo.Enabled = true;

                Cursor.Current = Cursors.Default;
            }
        }


        /// <summary>
        /// This overload has the same name but takes key events. It only acts on Enter
        /// (Keys.Return) and runs the same refresh as a button click.
        /// </summary>
        private void _onButtonClick(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.KeyCode == Keys.Return)
            {
                // The cast picks the EventArgs overload. A bare null would match the more derived
                // KeyEventArgs overload, so this method would call itself forever.
                this._onButtonClick(null, (EventArgs)null);
            }
        }

        #endregion
    }
}
