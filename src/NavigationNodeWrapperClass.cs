/*
 * Holds the settings of one navigation link in a plain mutable object: title, URL, target
 * audience, target, and flags for an external link and a heading. The full constructor assigns
 * through the properties, so any logic placed in a setter also runs at construction. The
 * parameterless constructor leaves the strings null and both flags false, to be filled through the
 * setters.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.WebControls;

namespace MOSSControls
{ 
    public partial class WrapperClasses
    { 
        public class NavigationNodeWrapperClass
        { 
            public NavigationNodeWrapperClass() { } 
            /// <summary>
            /// Arguments are stored as given with no checks, so null or empty strings pass through
            /// unchanged.
            /// </summary>
            public NavigationNodeWrapperClass(string Title, string Url, bool IsExternal, string TargetAudience, string Target, bool IsHeading)
            { 
                this.Title = Title; 
                this.Url = Url; 
                this.IsExternal = IsExternal; 
                this.TargetAudience = TargetAudience; 
                this.Target = Target; 
                this.IsHeading = IsHeading; 
            } 
 
            string title; 
            public string Title
            { 
                get
                { 
                    return title; 
                } 
                set
                { 
                    this.title = value; 
                } 
            } 
 
            string url; 
            public string Url
            { 
                get
                { 
                    return this.url; 
                } 
                set
                { 
                    this.url = value; 
                } 
            } 
 
            /// <summary>
            /// Nothing here derives IsExternal from Url; the caller's value is kept even if it
            /// disagrees with the URL.
            /// </summary>
            bool isExternal; 
            public bool IsExternal
            { 
                get
                { 
                    return this.isExternal; 
                } 
                set
                { 
                    this.isExternal = value; 
                } 
            } 
 
            /// <summary>
            /// Kept as one raw string; this class does no parsing or splitting of audiences.
            /// </summary>
            string targetAudience; 
            public string TargetAudience
            { 
                get
                { 
                    return this.targetAudience; 
                } 
                set
                { 
                    this.targetAudience = value; 
                } 
            } 
 
            string target; 
            public string Target
            { 
                get
                { 
                    return this.target; 
                } 
                set
                { 
                    this.target = value; 
                } 
            } 
 
            bool isHeading; 
            public bool IsHeading
            { 
                get
                { 
                    return this.isHeading; 
                } 
                set
                { 
                    this.isHeading = value; 
                } 
            } 
        } 
    } 
} 
