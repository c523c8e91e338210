/*
 * Carries a folder's name, URL, item ID and unique ID, either read from a SharePoint folder or
 * supplied directly, plus a comparer that orders such records by name. The SPFolder constructor
 * reads the values once, so later changes to the folder are not reflected in these fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace MOSSControls
{
    public partial class WrapperClasses
    {
        public class FolderData
        {
            /// <summary>
            /// Orders by Name with String.Compare, which is culture-sensitive and case-sensitive; a
            /// null folder sorts before any non-null one, so [B, null, A] becomes [null, A, B].
            /// </summary>
            public class FolderDataComparer : IComparer<FolderData>
            {
                int IComparer<FolderData>.Compare(FolderData a, FolderData b)
                {
                    if (a != null && b != null)
                        return String.Compare(a.Name, b.Name);
                    // Two null folders compare as equal.
                    if ((a != null))
                        return 1;
                    else
                        return (b != null) ? -1 : 0;
                }
            }

            /// <summary>
            /// folder must not be null, since its Name is read at once.
            /// </summary>
            public FolderData(SPFolder folder)
            {
                this.folder = folder;
                this.name = folder.Name;
                this.path = folder.Url;
                // A folder without a list item leaves id at 0 and uniqueId at Guid.Empty, so those
                // values mark that case.
                if (folder.Item != null)
                {
                    id = folder.Item.ID;
                    this.uniqueId = folder.UniqueId;
                }
            }
            /// <summary>
            /// No SPFolder is kept by this constructor; Folder stays null unless set later.
            /// </summary>
            public FolderData(string Name, string Path, Guid UniqueId, int Id)
            {
                this.name = Name;
                this.path = Path;
                this.uniqueId = UniqueId;
                this.id = Id;
            }
            SPFolder folder;
            public SPFolder Folder
            {
                get
                {
                    return this.folder;
                }
                set
                {
                    this.folder = value;
                }
            }
            string name;
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }
            string path;
            public string Path
            {
                get
                {
                    return this.path;
                }
                set
                {
                    this.path = value;
                }
            }
            Guid uniqueId;
            public Guid UniqueId
            {
                get
                {
                    return this.uniqueId;
                }
                set
                {
                    this.uniqueId = value;
                }
            }
            int id;
            public int Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }
        }
    }
}
