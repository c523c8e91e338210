/*
 * Wraps a SharePoint field with a display label built once in the constructor from its internal
 * name, title and type name. ToString returns that label, so anything that shows the object
 * through ToString shows the label.
 */
using Microsoft.SharePoint;

namespace MOSSControls
{
    public partial class WrapperClasses
    {
        public class FieldWrapper
        {
            public FieldWrapper(SPField Field, bool ShowInternalNameFirst)
            {
                this.Field = Field;
                this.ShowInternalNameFirst = ShowInternalNameFirst;
                // The label order depends on the flag: for internal name CustId, title Customer
                // and type Text, true gives "CustId - (Customer) - Text" and false gives "Customer
                // - (CustId) - Text".
                if (this.ShowInternalNameFirst)
                    this.title = string.Format("{0} - ({1}) - {2}", this.Field.InternalName, this.Field.Title, this.Field.TypeAsString);
                else
                    this.title = string.Format("{0} - ({1}) - {2}", this.Field.Title, this.Field.InternalName, this.Field.TypeAsString);
            }
            SPField field;
            public SPField Field
            {
                get
                {
                    return field;
                }
                set
                {
                    this.field = value;
                }
            }
            bool showInternalNameFirst;
            public bool ShowInternalNameFirst
            {
                get
                {
                    return showInternalNameFirst;
                }
                set
                {
                    this.showInternalNameFirst = value;
                }
            }
            /// <summary>
            /// Title is not rebuilt when Field or ShowInternalNameFirst change afterwards; only the
            /// constructor and this setter write it.
            /// </summary>
            string title;
            public string Title
            {
                get
                {
                    return this.title;
                }
                set
                {
                    this.title = value;
                }
            }
            public override string ToString()
            {
                return this.Title;
            }
        }
    }
}
