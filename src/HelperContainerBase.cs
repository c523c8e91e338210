/*
 * A property holder with a title, a number and a Guid, where Title is edited with the multiline
 * string editor in a property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MOSSControls
{
    public class HelperContainerBase
    {
        private string title;

        private int id;

        private Guid uniqueId;

        /// <summary>
        /// UniqueId keeps its default, Guid.Empty, when this constructor is used.
        /// </summary>
        public HelperContainerBase(String Title, int Id)
        {
            this.title = Title;
            this.id = Id;
        }

        public HelperContainerBase(String Title, int Id, Guid UniqueId)
        {
            this.title = Title;
            this.id = Id;
            this.uniqueId = UniqueId;
        }

        /// <summary>
        /// Tells a PropertyGrid to edit Title in a multiline text editor instead of a single-line
        /// box.
        /// </summary>
        [Editor(
            typeof(System.ComponentModel.Design.MultilineStringEditor),
            typeof(System.Drawing.Design.UITypeEditor)
            )]
        public string Title
        {
          get { return this.title; }
          set { this.title = value; }
        }

        public int Id
        {
          get { return this.id; }
          set { this.id = value; }
        }

        public Guid UniqueId
        {
          get { return this.uniqueId; }
          set { this.uniqueId = value; }
        }
    }
}
