/*
 * Event arguments that add a web's URL and title to the SiteUrl property inherited from
 * SiteExplorerEventArgs.
 */
using System.DirectoryServices;
using System.Security.Principal;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace MOSSControls
{
    public class WebEventArgs : SiteExplorerEventArgs
    {
        string webUrl;
        string webTitle;

        /// <summary>
        /// Protected, so only derived classes can create an instance without values and fill it
        /// through the setters.
        /// </summary>
        protected WebEventArgs() { }
        public WebEventArgs(string SiteUrl, string WebUrl, string WebTitle)
        {
            this.SiteUrl = SiteUrl;
            this.webUrl = WebUrl;
            this.webTitle = WebTitle;

        }

        public string WebUrl
        {
            get { return this.webUrl; }
            set { this.webUrl = value; }
        }
        public string WebTitle
        {
            get { return this.webTitle; }
            set { this.webTitle = value; }
        }
    }
}
