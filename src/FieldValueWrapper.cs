/*
 * Holds a field name paired with an untyped value in a mutable object, filled either by the
 * two-argument constructor or by the parameterless one followed by the setters.
 */
using System;
using Microsoft.SharePoint;

namespace MOSSControls
{
    public partial class WrapperClasses
    {
        public class FieldValueWrapper
        {
            private string fieldName;
            /// <summary>
            /// Declared as Object, so a value type stored here is boxed and callers must cast it
            /// back to use it.
            /// </summary>
            private Object fieldValue;

            public FieldValueWrapper() { }
            public FieldValueWrapper(string fieldName, Object fieldValue)
            {
                this.fieldName = fieldName;
                this.fieldValue = fieldValue;
            }


            public string FieldName
            {
                get { return this.fieldName; }
                set { this.fieldName = value; }
            }
            public Object FieldValue
            {
                get { return this.fieldValue; }
                set { this.fieldValue = value; }
            }
        }
    }
}
