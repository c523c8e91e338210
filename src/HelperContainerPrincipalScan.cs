/*
 * Carries four scan switches and an optional principal name, set through the constructors and
 * editable afterwards through plain properties.
 */
using System;

namespace MOSSControls
{
    public class HelperContainerPrincipalScan
    {
        /// <summary>
        /// Leaves Principal null.
        /// </summary>
        public HelperContainerPrincipalScan(
            Boolean AllowSubsiteScan,
            Boolean AllowFolderScan,
            Boolean AllowItemScan,
            Boolean AllowItemScanMemebrshipGroup)
        {
            this.allowSubsiteScan = AllowSubsiteScan;
            this.allowFolderScan = AllowFolderScan;
            this.allowItemScan = AllowItemScan;
            this.allowItemScanMemebrshipGroup = AllowItemScanMemebrshipGroup;
        }

        /// <summary>
        /// Chains to the four-flag constructor and then sets Principal, so both constructors set
        /// the flags the same way.
        /// </summary>
        public HelperContainerPrincipalScan(
            Boolean AllowSubsiteScan,
            Boolean AllowFolderScan,
            Boolean AllowItemScan,
            Boolean AllowItemScanMemebrshipGroup,
            String Principal) : this(
                AllowSubsiteScan,
                AllowFolderScan,
                AllowItemScan,
                AllowItemScanMemebrshipGroup)
        {
            this.principal = Principal;
        }

        /// <summary>
        /// Null unless it is given to the five-argument constructor or set later.
        /// </summary>
        private string principal;

        public string Principal
        {
          get { return this.principal; }
          set { this.principal = value; }
        }

        private bool allowSubsiteScan;

        public bool AllowSubsiteScan
        {
          get { return this.allowSubsiteScan; }
          set { this.allowSubsiteScan = value; }
        }

        private bool allowFolderScan;

        public bool AllowFolderScan
        {
          get { return this.allowFolderScan; }
          set { this.allowFolderScan = value; }
        }

        private bool allowItemScan;

        public bool AllowItemScan
        {
          get { return this.allowItemScan; }
          set { this.allowItemScan = value; }
        }

        private bool allowItemScanMemebrshipGroup;

        public bool AllowItemScanMemebrshipGroup
        {
          get { return this.allowItemScanMemebrshipGroup; }
          set { this.allowItemScanMemebrshipGroup = value; }
        }
    }
}
