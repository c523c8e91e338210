/*
 * Wraps one string, Ids, and attaches the multiline string editor so a property grid can edit it
 * over several lines.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MOSSControls
{
    public class HelperContainerItemsSearch
    {
        public HelperContainerItemsSearch(String ids)
        {
            this.ids = ids;
        }

        private string ids;

        [Editor(
            typeof(System.ComponentModel.Design.MultilineStringEditor),
            typeof(System.Drawing.Design.UITypeEditor)
            )]
        public string Ids
        {
          get { return this.ids; }
          set { this.ids = value; }
        }
    }
}
