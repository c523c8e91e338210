/*
 * Collects the string constants of the site explorer in static classes. They cover the node tags
 * that code compares a node's Tag with, labels and format strings for string.Format, message
 * texts, names for reading web service XML replies, list template names in two languages and
 * navigation property keys, plus two small escaping helpers. Labels may share text, as the two
 * "Properties" labels do. Two tags with the same text could not be told apart by any comparison.
 * Several constants are defined through others, so changing the base value changes each alias with
 * it.
 */
using System;
using System.Text;

namespace MOSSControls
{
    /// <summary>
    /// Texts and tree tags of the site explorer. A tag value is the key that the browse switch
    /// (SPSiteExplorer.Browse.cs), Export, Import and Remove compare a node's tag with; where one
    /// resource is both label and tag, the tag value is shown.
    /// </summary>
    public static class SPSEResources
    {
        // Tags
        public const string Lists = "SPList";
        public const string Items = "List.Items";
        public const string ItemsCapsLabel = "List.";
        public const string FilesCaps = "DocumentLibrary.";
        public const string FilesLabelPlural = "DocumentLibrary.Items";
        public const string EventHandlersCaps = "Receivers";
        public const string ColumnsCaps = "Fields";
        public const string ContentTypesCapsLabel = "ContentTypes";
        public const string FormsCaps = "Forms";
        public const string WorkflowAssociationsCaps = "WorkflowAssociations";
        public const string ListProperties = "P";
        public const string LibraryContentTypesLabel = "DocumentLibrary.ContentTypes";
        public const string LibraryColumnsLabel = "DocumentLibrary.Fields";
        public const string WorkflowEventHandlers = "Web.Receivers";
        public const string ContentTypes = "Web.GeneralContentTypes";
        /// <summary>
        /// Aliases ObjectType.ListColumnGroup, so a node tagged with either compares equal to
        /// "Web.Columns" and counts as a column group when the context menu is set up.
        /// </summary>
        public const string Columns = ObjectType.ListColumnGroup;
        public const string WebUserTag = "Web.SPUsers";
        public const string AllUsers = "Web.AllUsers";
        public const string SiteUsers = "Web.SiteUsers";
        public const string Groups = "Web.Groups";
        public const string SubSitesTag = "Web.Webs";
        public const string FeaturesLabel = "Web.Scoped";
        public const string WebProperties = "Web.P";
        public const string AlertsLabel = "Web.Alerts";
        public const string TaxonomySessionsLabel = "Web.Taxonomy";
        /// <summary>
        /// ShowExportImportEntries treats a node with this tag as a column group for column export
        /// and for copying export XML.
        /// </summary>
        public const string ContentTypeColumnGroup = "SiteColumn";

        // Labels
        public const string Libraries = "Libraries";
        public const string Folders = "Folders";
        public const string Forms = "Forms and Views";
        public const string LibraryContentTypes = "Content Types";
        public const string LibraryColumns = "Columns";
        public const string WorkflowEventHandlersLabel = "Event Receivers";
        public const string WorkflowAssociations = "Workflow Associations";
        public const string ListPropertiesLabel = "Properties";
        public const string WebPropertiesLabel = "Properties";
        /// <summary>
        /// Three placeholders filled in argument order; string.Format ignores an extra argument and
        /// throws a FormatException for a missing one.
        /// </summary>
        public const string FormTemplatesLabel = "{0} ({1}){2}";
        /// <summary>
        /// Appended to a label as it stands, leading space included.
        /// </summary>
        public const string HiddenSuffix = " (hidden)";
        /// <summary>
        /// Each count label takes one argument: 12 gives "Users (12)".
        /// </summary>
        public const string UserCount = "Users ({0})";
        public const string AllUserCount = "All Users ({0})";
        public const string SiteUserCount = "Site Users ({0})";
        public const string GroupCount = "Groups ({0})";
        public const string SubSitesCount = "Sub Sites ({0})";
        /// <summary>
        /// SubSites1 and SubSites2 go on either side of a number: "This web has " + 40 + " sub
        /// sites. Load them all?" gives the whole question.
        /// </summary>
        public const string SubSites1 = "This web has ";
        public const string SubSites2 = " sub sites. Load them all?";
        public const string InternalColumnNode = "{0} ({1})";

        // Messages
        public const string Group_Field_FMT = "Group {0}, field {1}: {2}";
        public const string GroupCastFailed = "Sorting the groups failed: {0}";
        public const string DuplicateWebFMT = "The web {0} ({1}, {2}) is listed twice.";
        /// <summary>
        /// Adds a CRLF after its argument, so messages appended one after another each end on their
        /// own line.
        /// </summary>
        public const string AdditionalCRLF_FMT = "{0}\r\n";
        public const string AddingColumns = "Adding the columns failed: {0}";

        // Web service replies
        public const string S = "s";
        /// <summary>
        /// The namespace URI that the prefix in S is bound to; an XmlNamespaceManager must map "s"
        /// to it before GetListRowsXPATH can find List elements in a reply.
        /// </summary>
        public const string HTTP_SHAREPOINT_MICROSOFT_COM_SOAP_DIRECTORY_SOAPDIRECTORY_ = "http://schemas.microsoft.com/sharepoint/soap/";
        /// <summary>
        /// Selects List elements at any depth. XPath has no default namespace, so the "s" prefix
        /// works only through a namespace manager.
        /// </summary>
        public const string GetListRowsXPATH = "//s:List";
        public const string TITLE = "Title";
        /// <summary>
        /// Attribute names read from each List element of the reply.
        /// </summary>
        public const string ITEMCOUNT = "ItemCount";
        public const string HIDDEN = "Hidden";
        public const string BASETYPE = "BaseType";
        public const string D = "D";
        public const string True = "true";
        /// <summary>
        /// Item rows in SharePoint web service replies name their columns with the "ows_" prefix
        /// before the internal name.
        /// </summary>
        public const string DISPLAYNAME = "ows_DisplayName";
        public const string NAME = "ows_Name";
        public const string GROUP = "ows_Group";
    }

    public static class CommonResource
    {
        public const string PrincipalAlert = "Alerts";
        /// <summary>
        /// Five placeholders filled in the order of the arguments passed.
        /// </summary>
        public const string UserAlert = "{0} ({1}, {2}, {3}, {4})";
        public const string CopyCacheReady = "Permission scan finished.";
    }

    /// <summary>Tags that Export, Import and Remove compare a group node's tag with.</summary>
    public static class ObjectType
    {
        /// <summary>
        /// Also the value of NodeTagConstants.TAG_CONTENTTYPE, which aliases it.
        /// </summary>
        public const string Group = "ContentType";
        public const string SiteColumnGroup = "Columns";
        /// <summary>
        /// SPSEResources.Columns aliases this value.
        /// </summary>
        public const string ListColumnGroup = "Web.Columns";
    }

    public static class Constants
    {
        public static class TreeViewConstants
        {
            public static class NodeTagConstants
            {
                public const string TAG_CONTENTTYPE = ObjectType.Group;
                /// <summary>
                /// These tags must stay distinct from one another and from the other tags, since a
                /// C# switch over these constants will not compile with two equal case values.
                /// </summary>
                public const string TAG_FIELD = "ContentType.Fields";
                public const string TAG_CONTENTTYPE_EVENTRECEIVER = "ContentType.Receivers";
                public const string TAG_CONTENTTYPE_TEMPLATE = "ContentType.Templates";
                public const string TAG_ITEM_FIELD = "List.Item.Properties";
                public const string TAG_ITEM_PROPERTYBAG = "ListItem.P";
                public const string TAG_ITEM_SECURITY = "ListItem.Security";
                public const string TAG_ITEM_CODE = "ListItem.Code";
            }

            public static class NodeTextConstants
            {
                public const string NODE_FIELDS = "Fields";
                public const string NODE_EVENTRECEIVERS = "Event Receivers";
                public const string NODE_PROPERTYBAG = "Properties";
                public const string NODE_TEMPLATES = "Templates";
                /// <summary>
                /// Three placeholders: 3, "Report" and "Draft" give "3. Report (Draft)".
                /// </summary>
                public const string NODE_LIST_ITEM = "{0}. {1} ({2})";
                public const string NODE_COLUMNS = "Columns";
                public const string NODE_SECURITY = "Security";
                public const string NODE_CODE_FILES = "Code Files";
            }
        }

        public static class MessageConstants
        {
            public static class ErrorMessages
            {
                /// <summary>
                /// Takes the error text as its one argument.
                /// </summary>
                public const string ErrorOccured = "An error occurred: {0}";
            }

            public static class SuccessMessages
            {
                /// <summary>
                /// {0} takes the number of items.
                /// </summary>
                public const string RemovingListItem = "Removing {0} list items...";
                public const string RemovingListItemSuccess = "The list items were removed.";
            }

            public static class WarningMessages
            {
                public const string RemoveSPListItemsFromWeb = "Remove all items of the list?";
            }

            public static class XmlNamespaces
            {
                /// <summary>
                /// Prefix and namespace URI of rowset XML; a namespace manager must map RS_PREFIX
                /// to RS_NAMESPACE before an XPath with "rs:" can match.
                /// </summary>
                public const string RS_PREFIX = "rs";
                public const string RS_NAMESPACE = "urn:schemas-microsoft-com:rowset";
            }
        }
    }

    public static class ListTemplateNamesENU
    {
        /// <summary>
        /// English display names of list templates. ListTemplateNamesRU has the same member names
        /// with Russian texts, so code can choose the class by language and keep the member.
        /// </summary>
        public const string GenericList = "Custom List";
        public const string DocumentLibrary = "Document Library";
        public const string Survey = "Survey";
        public const string Links = "Links";
        public const string Announcements = "Announcements";
        public const string Contacts = "Contacts";
        public const string Events = "Calendar";
        public const string Tasks = "Tasks";
        public const string DiscussionBoard = "Discussion Board";
        public const string PictureLibrary = "Picture Library";
        public const string XMLForm = "Form Library";
        public const string CustomGrid = "Custom List in Datasheet View";
        public const string WebPageLibrary = "Wiki Page Library";
        public const string IssueTracking = "Issue Tracking";
    }

    public static class ListTemplateNamesRU
    {
        public const string GenericList = "Настраиваемый список";
        public const string DocumentLibrary = "Библиотека документов";
        public const string Survey = "Опрос";
        public const string Links = "Ссылки";
        public const string Announcements = "Объявления";
        public const string Contacts = "Контакты";
        public const string Events = "Календарь";
        public const string Tasks = "Задачи";
        public const string DiscussionBoard = "Доска обсуждений";
        public const string PictureLibrary = "Библиотека рисунков";
        public const string XMLForm = "Библиотека форм";
        public const string CustomGrid = "Настраиваемый список в виде таблицы";
        public const string WebPageLibrary = "Библиотека вики-страниц";
        public const string IssueTracking = "Отслеживание проблем";
    }

    /// <summary>Feature ids of site definitions.</summary>
    public static class WebtemplateEnum
    {
        public const string SearchServerDefinition = "5EBE1445-5910-4C6E-AC27-DA2E93B60F48";
    }

    /// <summary>Keys and values of a navigation node's property bag.</summary>
    public static class ProfileConstants
    {
        /// <summary>
        /// The PROPERTY_ constants are key names; the four constants after
        /// PROPERTY_LAST_MODIFIED_DATE hold values rather than keys.
        /// </summary>
        public const string PROPERTY_TYPE = "NodeType";
        public const string PROPERTY_LINK_TYPE = "LinkType";
        public const string PROPERTY_TARGET = "Target";
        public const string PROPERTY_TARGET_AUDIENCE = "Audience";
        public const string PROPERTY_KEY = "Key";
        public const string PROPERTY_SHOWN_WITH = "ShownWith";
        public const string PROPERTY_IMAGE = "Image";
        public const string PROPERTY_DESCRIPTION = "Description";
        public const string PROPERTY_CREATED_DATE = "CreatedDate";
        public const string PROPERTY_LAST_MODIFIED_DATE = "LastModifiedDate";
        public const string Type_Heading = "Heading";
        public const string Type_Link = "AuthoredLinkPlain";
        public const string LinkType_SimpleHeader = "SimpleHeader";
        public const string LinkType_LinkHeader = "LinkHeader";
    }

    /// <summary>
    /// The query's only brace pair is {0}, so string.Format can fill it. Contains matches any Title
    /// that includes the text, so a field id also matches longer titles that contain it.
    /// </summary>
    public static class ContentTypeUsageSync
    {
        /// <summary>CAML of the settings library items that name a field id ({0}).</summary>
        public const string settingsLibQuery = "<Where><Contains><FieldRef Name='Title' /><Value Type='Text'>{0}</Value></Contains></Where>";
    }

    /// <summary>
    /// The members take the values 0 to 3 in declaration order, so a stored number keeps its
    /// meaning only while the members are not reordered.
    /// </summary>
    public enum ItemUpdateMethodsEnum
    {
        Update,
        UpdateOverwriteVersion,
        SystemUpdate,
        SystemUpdateIncreaseVersion
    }

    public static class Json
    {
        /// <summary>Escapes a text for use inside a JavaScript string literal.</summary>
        public static string EncodeJsString(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c == '<' || c == '>')
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }

    public static class SqlUtilities
    {
        /// <summary>Doubles the single quotes of a text put between quotes in SQL.</summary>
        public static string QuoteString(string s)
        {
            // Example: O'Brien becomes O''Brien; a null s throws.
            return s.Replace("'", "''");
        }
    }

    /// <summary>
    /// Reads the strings that the code hides. They are not decoded: each number stands for itself.
    /// </summary>
    internal static class l
    {
        public static string ay(int number)
        {
            return number.ToString();
        }
    }
}

// The sources import these namespaces; an internal marker type makes each one exist.
namespace MOSSControls.LocalHelpers { internal static class NamespaceMarker { } }
namespace MOSSControls.SPSiteExplorerEntities { internal static class NamespaceMarker { } }
