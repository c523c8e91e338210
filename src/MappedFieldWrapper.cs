using Microsoft.SharePoint;

namespace MOSSControls
{
    public partial class WrapperClasses
    {
        /// <summary>
        /// Links a field of a data source control to a field of a linked data source.
        /// </summary>
        public class MappedFieldWrapper
        {
            private string dataSourceField;
            private string linkedDataSourceField;

            public MappedFieldWrapper(string DataSourcefield, string LinkedDataSourceField)
            {
                this.dataSourceField = DataSourcefield;
                this.linkedDataSourceField = LinkedDataSourceField;
            }

            /// <summary>
            /// The Data Source Field (i.e. The field defined by a control such as a Tree)
            /// </summary>
            public string DataSourceField
            {
                get { return this.dataSourceField; }
                set { this.dataSourceField = value; }
            }
            /// <summary>
            /// The Linked Data Source Field (i.e. The field that we are going to connect to the Data Source field)
            /// </summary>
            public string LinkedDataSourceField
            {
                get { return this.linkedDataSourceField; }
                set { this.linkedDataSourceField = value; }
            }

            /// <summary>
            /// Displays as "source - linked" in list controls.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} - {1}", DataSourceField, LinkedDataSourceField);
            }
        }
    }
}
