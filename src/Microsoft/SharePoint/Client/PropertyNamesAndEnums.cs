/*
 * Supplies the fixed strings and small numeric codes that client code uses to name server-side
 * properties and to describe states and options. Each static class ending in PropertyNames holds
 * public const strings, and each string's value is exactly its own identifier. The strings are
 * grouped by the object kind in the class name, with the ObjectPropertyNames classes holding a
 * second, separate set of names for the same kind. The enums give fixed integer or byte codes, and
 * some are marked [Flags] so they can be combined bitwise. IScriptTypeFactory turns a script type
 * name into an IFromJson object, which can then read its content from a JsonReader.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Xml;
    /// <summary>
    /// EditorBrowsable(Never) only hides the class from editor completion lists, and code that
    /// names it still compiles. ComVisible(true) marks it visible to COM interop. Every
    /// PropertyNames class below carries the same pair of attributes, so a new class of this kind
    /// should copy both to match.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldLookupPropertyNames
    {
        /// <summary>
        /// These are const fields, so the compiler copies each literal into every assembly that
        /// uses it. A changed value reaches callers only after they are rebuilt. Because each value
        /// equals its identifier, a rename must change both the identifier and the string, or
        /// lookups by the old text stop matching.
        /// </summary>
        public const string AllowMultipleValues = "AllowMultipleValues";
        public const string IsRelationship = "IsRelationship";
        public const string LookupField = "LookupField";
        public const string LookupList = "LookupList";
        public const string LookupWebId = "LookupWebId";
        public const string PrimaryFieldId = "PrimaryFieldId";
        public const string RelationshipDeleteBehavior = "RelationshipDeleteBehavior";
    }
    /// <summary>
    /// Groups the names for multi-choice fields. Choices is declared only here among the field
    /// classes, so code that needs it for another field kind must still reference this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldMultiChoicePropertyNames
    {
        public const string FillInChoice = "FillInChoice";
        public const string Mappings = "Mappings";
        public const string Choices = "Choices";
    }
    /// <summary>
    /// Groups the names for multi-line text fields. These six strings are plain labels: nothing in
    /// the class holds or enforces a line count, a rich-text setting or an append-only rule.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldMultiLineTextPropertyNames
    {
        public const string AllowHyperlink = "AllowHyperlink";
        public const string AppendOnly = "AppendOnly";
        public const string NumberOfLines = "NumberOfLines";
        public const string RestrictedMode = "RestrictedMode";
        public const string RichText = "RichText";
        public const string WikiLinking = "WikiLinking";
    }
    /// <summary>
    /// Holds only the two property names. No minimum or maximum value is stored or checked in this
    /// class, and no ordering between the two is enforced here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldNumberPropertyNames
    {
        public const string MaximumValue = "MaximumValue";
        public const string MinimumValue = "MinimumValue";
    }
    /// <summary>
    /// DescriptionResource and TitleResource are declared again, with identical values, in
    /// ListObjectPropertyNames. The two classes are independent, so a change to one does not carry
    /// over to the other.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldObjectPropertyNames
    {
        public const string DescriptionResource = "DescriptionResource";
        public const string TitleResource = "TitleResource";
    }
    /// <summary>
    /// Holds the general field names shared by every field kind. Title, Id, Description, Direction,
    /// Hidden, SchemaXml and the validation names also appear with the same text in other classes
    /// here, and each copy must be edited on its own.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldPropertyNames
    {
        public const string AutoIndexed = "AutoIndexed";
        public const string CanBeDeleted = "CanBeDeleted";
        public const string DefaultValue = "DefaultValue";
        public const string Description = "Description";
        public const string Direction = "Direction";
        public const string EnforceUniqueValues = "EnforceUniqueValues";
        public const string EntityPropertyName = "EntityPropertyName";
        public const string Filterable = "Filterable";
        public const string FromBaseType = "FromBaseType";
        public const string Group = "Group";
        public const string Hidden = "Hidden";
        public const string Id = "Id";
        public const string Indexed = "Indexed";
        public const string InternalName = "InternalName";
        public const string JSLink = "JSLink";
        public const string ReadOnlyField = "ReadOnlyField";
        public const string Required = "Required";
        /// <summary>
        /// SchemaXml is a prefix of SchemaXmlWithResourceTokens, so a lookup that matches by prefix
        /// instead of by the whole string would hit both names.
        /// </summary>
        public const string SchemaXml = "SchemaXml";
        public const string SchemaXmlWithResourceTokens = "SchemaXmlWithResourceTokens";
        public const string Scope = "Scope";
        public const string Sealed = "Sealed";
        public const string Sortable = "Sortable";
        public const string StaticName = "StaticName";
        public const string Title = "Title";
        /// <summary>
        /// FieldTypeKind and TypeAsString are two separate names that both describe the field type.
        /// Neither string is derived from the other.
        /// </summary>
        public const string FieldTypeKind = "FieldTypeKind";
        public const string TypeAsString = "TypeAsString";
        public const string TypeDisplayName = "TypeDisplayName";
        public const string TypeShortDescription = "TypeShortDescription";
        public const string ValidationFormula = "ValidationFormula";
        public const string ValidationMessage = "ValidationMessage";
    }
    /// <summary>
    /// Holds the rating-scale names: a start number and an end number, three text-range labels, a
    /// not-applicable option text and RangeCount. They are only names, and no relation between
    /// start, end and count is checked here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldRatingScalePropertyNames
    {
        public const string GridEndNumber = "GridEndNumber";
        public const string GridNAOptionText = "GridNAOptionText";
        public const string GridStartNumber = "GridStartNumber";
        public const string GridTextRangeAverage = "GridTextRangeAverage";
        public const string GridTextRangeHigh = "GridTextRangeHigh";
        public const string GridTextRangeLow = "GridTextRangeLow";
        public const string RangeCount = "RangeCount";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldTextPropertyNames
    {
        /// <summary>
        /// MaxLength is the only name declared for plain text fields.
        /// </summary>
        public const string MaxLength = "MaxLength";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldUrlPropertyNames
    {
        /// <summary>
        /// DisplayFormat is the only name declared for URL fields.
        /// </summary>
        public const string DisplayFormat = "DisplayFormat";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FieldUserPropertyNames
    {
        /// <summary>
        /// SelectionMode here is only a string. The numeric codes in FieldUserSelectionMode below
        /// are a separate declaration, and neither one refers to the other in this code.
        /// </summary>
        public const string AllowDisplay = "AllowDisplay";
        public const string Presence = "Presence";
        public const string SelectionGroup = "SelectionGroup";
        public const string SelectionMode = "SelectionMode";
    }
    /// <summary>
    /// The enum is not marked [Flags], so the two values are alternatives and not bits to combine.
    /// default(FieldUserSelectionMode) is 0, which makes an unset value read as PeopleOnly.
    /// </summary>
    [ComVisible(true)]
    public enum FieldUserSelectionMode
    {
        PeopleOnly = 0,
        PeopleAndGroups = 1,
    }
    /// <summary>
    /// Holds names such as Author, Versions and ListItemAllFields, kept apart from the scalar names
    /// in FilePropertyNames. ListItemAllFields also appears in FolderObjectPropertyNames with the
    /// same text.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FileObjectPropertyNames
    {
        public const string Author = "Author";
        public const string CheckedOutByUser = "CheckedOutByUser";
        public const string ListItemAllFields = "ListItemAllFields";
        public const string LockedByUser = "LockedByUser";
        public const string ModifiedBy = "ModifiedBy";
        public const string Versions = "Versions";
    }
    /// <summary>
    /// ServerRelativeUrl, TimeCreated, TimeLastModified, Name, Exists and UniqueId also appear in
    /// FolderPropertyNames with identical values. CheckInComment and Length also appear in
    /// FileVersionPropertyNames.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FilePropertyNames
    {
        public const string CheckInComment = "CheckInComment";
        public const string CheckOutType = "CheckOutType";
        public const string ContentTag = "ContentTag";
        public const string CustomizedPageStatus = "CustomizedPageStatus";
        public const string ETag = "ETag";
        public const string Exists = "Exists";
        public const string Length = "Length";
        public const string Level = "Level";
        public const string LinkingUrl = "LinkingUrl";
        public const string MajorVersion = "MajorVersion";
        public const string MinorVersion = "MinorVersion";
        public const string Name = "Name";
        public const string ServerRelativeUrl = "ServerRelativeUrl";
        public const string TimeCreated = "TimeCreated";
        public const string TimeLastModified = "TimeLastModified";
        public const string Title = "Title";
        public const string UIVersion = "UIVersion";
        public const string UIVersionLabel = "UIVersionLabel";
        public const string UniqueId = "UniqueId";
    }
    /// <summary>
    /// The underlying type is byte, so only values 0 to 255 fit, and Checkout takes the top value,
    /// 255. No member has the value 0, so default(FileLevel) prints as "0" rather than a name. A
    /// cast such as (FileLevel)3 compiles and yields a value with no name.
    /// </summary>
    [ComVisible(true)]
    public enum FileLevel : byte
    {
        Published = 1,
        Draft = 2,
        Checkout = 255,
    }
    /// <summary>
    /// Invalid is set to -1 so it sits below the real kinds. default(FileSystemObjectType) is 0, so
    /// an unset field reads as File, not Invalid.
    /// </summary>
    [ComVisible(true)]
    public enum FileSystemObjectType
    {
        Invalid = -1,
        File = 0,
        Folder = 1,
        Web = 2,
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FileVersionObjectPropertyNames
    {
        public const string CreatedBy = "CreatedBy";
    }
    /// <summary>
    /// Holds both Length and Size as separate names. ID is spelled in capitals here, while other
    /// classes use "Id", and under case-sensitive comparison the two strings differ.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FileVersionPropertyNames
    {
        public const string CheckInComment = "CheckInComment";
        public const string Created = "Created";
        public const string ID = "ID";
        public const string IsCurrentVersion = "IsCurrentVersion";
        public const string Length = "Length";
        public const string Size = "Size";
        public const string Url = "Url";
        public const string VersionLabel = "VersionLabel";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FolderObjectPropertyNames
    {
        public const string Files = "Files";
        public const string ListItemAllFields = "ListItemAllFields";
        public const string ParentFolder = "ParentFolder";
        public const string Properties = "Properties";
        public const string Folders = "Folders";
    }
    /// <summary>
    /// ContentTypeOrder and UniqueContentTypeOrder are two distinct names. IsWOPIEnabled and ProgID
    /// keep their mixed capitals exactly as written.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FolderPropertyNames
    {
        public const string ContentTypeOrder = "ContentTypeOrder";
        public const string Exists = "Exists";
        public const string IsWOPIEnabled = "IsWOPIEnabled";
        public const string ItemCount = "ItemCount";
        public const string Name = "Name";
        public const string ProgID = "ProgID";
        public const string ServerRelativeUrl = "ServerRelativeUrl";
        public const string TimeCreated = "TimeCreated";
        public const string TimeLastModified = "TimeLastModified";
        public const string UniqueContentTypeOrder = "UniqueContentTypeOrder";
        public const string UniqueId = "UniqueId";
        public const string WelcomePage = "WelcomePage";
    }
    /// <summary>
    /// FormType is the only name here not shared with another class. Id and ServerRelativeUrl
    /// repeat the text used in other classes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class FormPropertyNames
    {
        public const string Id = "Id";
        public const string ServerRelativeUrl = "ServerRelativeUrl";
        public const string FormType = "FormType";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class GroupObjectPropertyNames
    {
        public const string Owner = "Owner";
        public const string Users = "Users";
    }
    /// <summary>
    /// Types that implement this can fill themselves from a JsonReader. FromJson returns nothing,
    /// while CustomFromJson returns a bool that the caller can test before choosing how to go on.
    /// </summary>
    [ComVisible(true)]
    public interface IFromJson
    {
        void FromJson(JsonReader reader);
        bool CustomFromJson(JsonReader reader);
    }
    [ComVisible(true)]
    public interface IScriptTypeFactory
    {
        /// <summary>
        /// Maps a script type name, together with a ClientRuntimeContext, to a new IFromJson
        /// instance. The caller can then pass its JsonReader to that instance's FromJson, so this
        /// interface and IFromJson form one path from a JSON type name to a filled object.
        /// </summary>
        IFromJson CreateObjectFromScriptType(string scriptTypeName, ClientRuntimeContext context);
    }
    /// <summary>
    /// Lists only the names of the key's parts. The class holds no account key, account name or job
    /// value itself.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class IngestionTaskKeyPropertyNames
    {
        public const string IngestionTableAccountKey = "IngestionTableAccountKey";
        public const string IngestionTableAccountName = "IngestionTableAccountName";
        public const string JobId = "JobId";
        public const string TaskId = "TaskId";
        public const string TenantName = "TenantName";
    }
    /// <summary>
    /// This enum is internal, so only this assembly can use it. Its flags are separate bits, so
    /// DoNotUseEscapedToken | IgnoreStringValue equals 3, and either bit can be tested with a
    /// bitwise AND. HasFlag(None) is always true because None is 0.
    /// </summary>
    [Flags]
    internal enum JsonReaderOptions
    {
        None = 0,
        DoNotUseEscapedToken = 1,
        IgnoreStringValue = 2,
    }
    /// <summary>
    /// The values run without gaps from 0 to 14 and are not flags, so a token has exactly one type.
    /// Each number is written out, so reordering the members leaves the values unchanged. A new
    /// member needs an unused number, 15 or higher, to keep the existing values as they are.
    /// </summary>
    [ComVisible(true)]
    public enum JsonTokenType
    {
        ObjectStart = 0,
        ObjectEnd = 1,
        ArrayStart = 2,
        ArrayEnd = 3,
        String = 4,
        Long = 5,
        ULong = 6,
        Double = 7,
        Boolean = 8,
        DateTime = 9,
        Guid = 10,
        Null = 11,
        Name = 12,
        ByteArray = 13,
        StreamLink = 14,
    }
    /// <summary>
    /// Has two values, 0 and 1. default(ListDataValidationFailureReason) is DataFailure.
    /// </summary>
    [ComVisible(true)]
    public enum ListDataValidationFailureReason
    {
        DataFailure = 0,
        FormulaError = 1,
    }
    /// <summary>
    /// Has six values, 0 to 5, used as alternatives with no [Flags] marking. Combining them bitwise
    /// would produce numbers with no meaning; for example, RequiredField | ChoiceField equals 3,
    /// which is ChoiceField.
    /// </summary>
    [ComVisible(true)]
    public enum ListDataValidationType
    {
        UserFormulaField = 0,
        UserFormulaItem = 1,
        RequiredField = 2,
        ChoiceField = 3,
        MinMaxField = 4,
        TextField = 5,
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListItemCollectionPropertyNames
    {
        public const string ListItemCollectionPosition = "ListItemCollectionPosition";
    }
    /// <summary>
    /// GetDlpPolicyTip keeps the "Get" prefix inside its value. Code that builds this name from
    /// "DlpPolicyTip" alone would not match it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListItemObjectPropertyNames
    {
        public const string AttachmentFiles = "AttachmentFiles";
        public const string ContentType = "ContentType";
        public const string GetDlpPolicyTip = "GetDlpPolicyTip";
        public const string FieldValuesAsHtml = "FieldValuesAsHtml";
        public const string FieldValuesAsText = "FieldValuesAsText";
        public const string FieldValuesForEdit = "FieldValuesForEdit";
        public const string File = "File";
        public const string Folder = "Folder";
        public const string ParentList = "ParentList";
    }
    /// <summary>
    /// Client_Title includes the underscore in its value. FileSystemObjectType has the same
    /// spelling as the enum above, so nameof(FileSystemObjectType) yields this same string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListItemPropertyNames
    {
        public const string DisplayName = "DisplayName";
        public const string EffectiveBasePermissions = "EffectiveBasePermissions";
        public const string EffectiveBasePermissionsForUI = "EffectiveBasePermissionsForUI";
        public const string FileSystemObjectType = "FileSystemObjectType";
        public const string Id = "Id";
        public const string Client_Title = "Client_Title";
    }
    /// <summary>
    /// Names such as Fields, Views, RootFolder and ParentWeb are kept apart from the scalar names
    /// in ListPropertyNames. The two classes do not overlap.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListObjectPropertyNames
    {
        public const string ContentTypes = "ContentTypes";
        public const string CreatablesInfo = "CreatablesInfo";
        public const string DefaultView = "DefaultView";
        public const string DescriptionResource = "DescriptionResource";
        public const string EventReceivers = "EventReceivers";
        public const string Fields = "Fields";
        public const string Forms = "Forms";
        public const string InformationRightsManagementSettings = "InformationRightsManagementSettings";
        public const string ParentWeb = "ParentWeb";
        public const string RootFolder = "RootFolder";
        public const string TitleResource = "TitleResource";
        public const string UserCustomActions = "UserCustomActions";
        public const string Views = "Views";
        public const string WorkflowAssociations = "WorkflowAssociations";
    }
    /// <summary>
    /// Holds the largest set of list names. EffectiveBasePermissions and
    /// EffectiveBasePermissionsForUI repeat the values in ListItemPropertyNames, and Id, Title,
    /// Hidden and Description repeat the values in other classes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListPropertyNames
    {
        public const string AllowContentTypes = "AllowContentTypes";
        public const string BaseTemplate = "BaseTemplate";
        public const string BaseType = "BaseType";
        public const string BrowserFileHandling = "BrowserFileHandling";
        public const string ContentTypesEnabled = "ContentTypesEnabled";
        public const string CrawlNonDefaultViews = "CrawlNonDefaultViews";
        public const string Created = "Created";
        public const string DataSource = "DataSource";
        public const string DefaultContentApprovalWorkflowId = "DefaultContentApprovalWorkflowId";
        public const string DefaultDisplayFormUrl = "DefaultDisplayFormUrl";
        public const string DefaultEditFormUrl = "DefaultEditFormUrl";
        public const string DefaultNewFormUrl = "DefaultNewFormUrl";
        public const string DefaultViewUrl = "DefaultViewUrl";
        public const string Description = "Description";
        public const string Direction = "Direction";
        public const string DocumentTemplateUrl = "DocumentTemplateUrl";
        public const string DraftVersionVisibility = "DraftVersionVisibility";
        public const string EffectiveBasePermissions = "EffectiveBasePermissions";
        public const string EffectiveBasePermissionsForUI = "EffectiveBasePermissionsForUI";
        public const string EnableAttachments = "EnableAttachments";
        public const string EnableFolderCreation = "EnableFolderCreation";
        public const string EnableMinorVersions = "EnableMinorVersions";
        public const string EnableModeration = "EnableModeration";
        public const string EnableVersioning = "EnableVersioning";
        public const string EntityTypeName = "EntityTypeName";
        public const string FileSavePostProcessingEnabled = "FileSavePostProcessingEnabled";
        public const string ForceCheckout = "ForceCheckout";
        public const string HasExternalDataSource = "HasExternalDataSource";
        public const string Hidden = "Hidden";
        public const string Id = "Id";
        public const string ImageUrl = "ImageUrl";
        public const string IrmEnabled = "IrmEnabled";
        public const string IrmExpire = "IrmExpire";
        public const string IrmReject = "IrmReject";
        public const string IsApplicationList = "IsApplicationList";
        public const string IsCatalog = "IsCatalog";
        public const string IsPrivate = "IsPrivate";
        public const string IsSiteAssetsLibrary = "IsSiteAssetsLibrary";
        public const string ItemCount = "ItemCount";
        public const string LastItemDeletedDate = "LastItemDeletedDate";
        public const string LastItemModifiedDate = "LastItemModifiedDate";
        public const string ListItemEntityTypeFullName = "ListItemEntityTypeFullName";
        public const string MajorVersionLimit = "MajorVersionLimit";
        public const string MajorWithMinorVersionsLimit = "MajorWithMinorVersionsLimit";
        public const string MultipleDataList = "MultipleDataList";
        public const string NoCrawl = "NoCrawl";
        public const string OnQuickLaunch = "OnQuickLaunch";
        public const string ParentWebUrl = "ParentWebUrl";
        public const string ParserDisabled = "ParserDisabled";
        public const string SchemaXml = "SchemaXml";
        public const string ServerTemplateCanCreateFolders = "ServerTemplateCanCreateFolders";
        public const string TemplateFeatureId = "TemplateFeatureId";
        public const string Title = "Title";
        public const string ValidationFormula = "ValidationFormula";
        public const string ValidationMessage = "ValidationMessage";
    }
    /// <summary>
    /// BaseType, Hidden, ImageUrl, OnQuickLaunch and Description also appear in ListPropertyNames.
    /// ListTemplateTypeKind and IsCustomTemplate appear only here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ListTemplatePropertyNames
    {
        public const string AllowsFolderCreation = "AllowsFolderCreation";
        public const string BaseType = "BaseType";
        public const string Description = "Description";
        public const string FeatureId = "FeatureId";
        public const string Hidden = "Hidden";
        public const string ImageUrl = "ImageUrl";
        public const string InternalName = "InternalName";
        public const string IsCustomTemplate = "IsCustomTemplate";
        public const string Name = "Name";
        public const string OnQuickLaunch = "OnQuickLaunch";
        public const string ListTemplateTypeKind = "ListTemplateTypeKind";
        public const string Unique = "Unique";
    }
    /// <summary>
    /// The base type is int, and the values 0, 2 and 4 have gaps between them, with no [Flags]
    /// marking. A cast such as (MigrationJobState)1 gives a value that Enum.IsDefined rejects and
    /// that ToString prints as "1".
    /// </summary>
    [ComVisible(true)]
    public enum MigrationJobState : int
    {
        None = 0,
        Queued = 2,
        Processing = 4,
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class MountPointInfoPropertyNames
    {
        public const string Name = "Name";
        public const string RedirectUrl = "RedirectUrl";
    }
    /// <summary>
    /// ItemId and WebUrl also appear, with the same text, in ObjectSharingSettingsPropertyNames.
    /// HasEditPermission also appears in ObjectSharingInformationUserPropertyNames.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class MountedFolderInfoPropertyNames
    {
        public const string FolderUrl = "FolderUrl";
        public const string HasEditPermission = "HasEditPermission";
        public const string ItemId = "ItemId";
        public const string ListTemplateType = "ListTemplateType";
        public const string ListViewUrl = "ListViewUrl";
        public const string WebUrl = "WebUrl";
    }
    /// <summary>
    /// The values 1, 8 and 64 are bits 0, 3 and 6, so any mix of them can be combined without
    /// clashing. For example, Overwrite | BypassApprovePermission equals 65, and ToString gives
    /// "Overwrite, BypassApprovePermission". Bits 1, 2, 4 and 5 have no name here.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum MoveOperations
    {
        None = 0,
        Overwrite = 1,
        AllowBrokenThickets = 8,
        BypassApprovePermission = 64,
    }
    /// <summary>
    /// Children is the only name for a node's related set. The node's own scalar names are in
    /// NavigationNodePropertyNames.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class NavigationNodeObjectPropertyNames
    {
        public const string Children = "Children";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class NavigationNodePropertyNames
    {
        public const string Id = "Id";
        public const string IsDocLib = "IsDocLib";
        public const string IsExternal = "IsExternal";
        public const string IsVisible = "IsVisible";
        public const string Title = "Title";
        public const string Url = "Url";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class NavigationObjectPropertyNames
    {
        /// <summary>
        /// QuickLaunch and TopNavigationBar are the two names declared for the navigation object
        /// itself.
        /// </summary>
        public const string QuickLaunch = "QuickLaunch";
        public const string TopNavigationBar = "TopNavigationBar";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class NavigationPropertyNames
    {
        public const string UseShared = "UseShared";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingInformationObjectPropertyNames
    {
        public const string SharedWithUsersCollection = "SharedWithUsersCollection";
    }
    /// <summary>
    /// Holds the sharing flags and links for one object. The names of the related user collection
    /// are in ObjectSharingInformationObjectPropertyNames.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingInformationPropertyNames
    {
        public const string AnonymousEditLink = "AnonymousEditLink";
        public const string AnonymousViewLink = "AnonymousViewLink";
        public const string CanBeShared = "CanBeShared";
        public const string CanBeUnshared = "CanBeUnshared";
        public const string CanManagePermissions = "CanManagePermissions";
        public const string HasPendingAccessRequests = "HasPendingAccessRequests";
        public const string HasPermissionLevels = "HasPermissionLevels";
        public const string IsSharedWithCurrentUser = "IsSharedWithCurrentUser";
        public const string IsSharedWithGuest = "IsSharedWithGuest";
        public const string IsSharedWithMany = "IsSharedWithMany";
        public const string IsSharedWithSecurityGroup = "IsSharedWithSecurityGroup";
        public const string PendingAccessRequestsLink = "PendingAccessRequestsLink";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingInformationUserObjectPropertyNames
    {
        public const string Principal = "Principal";
        public const string User = "User";
    }
    /// <summary>
    /// Holds the per-user sharing names. Id, Name and LoginName-style values repeat the text used
    /// elsewhere, so matching on the name alone cannot tell which object kind a value belongs to.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingInformationUserPropertyNames
    {
        public const string CustomRoleNames = "CustomRoleNames";
        public const string Department = "Department";
        public const string Email = "Email";
        public const string HasEditPermission = "HasEditPermission";
        public const string HasViewPermission = "HasViewPermission";
        public const string Id = "Id";
        public const string IsDomainGroup = "IsDomainGroup";
        public const string IsSiteAdmin = "IsSiteAdmin";
        public const string JobTitle = "JobTitle";
        public const string LoginName = "LoginName";
        public const string Name = "Name";
        public const string Picture = "Picture";
        public const string SipAddress = "SipAddress";
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingSettingsObjectPropertyNames
    {
        public const string ObjectSharingInformation = "ObjectSharingInformation";
        public const string SharePointSettings = "SharePointSettings";
    }
    /// <summary>
    /// Holds the largest set of sharing-settings names. The read-only and read-write link names
    /// differ only in the words Readonly and ReadWrite, with lowercase "only" in the first.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true)]
    public static class ObjectSharingSettingsPropertyNames
    {
        public const string AccessRequestMode = "AccessRequestMode";
        public const string CanCurrentUserManageReadonlyLink = "CanCurrentUserManageReadonlyLink";
        public const string CanCurrentUserManageReadWriteLink = "CanCurrentUserManageReadWriteLink";
        public const string CanCurrentUserRetrieveReadonlyLink = "CanCurrentUserRetrieveReadonlyLink";
        public const string CanCurrentUserRetrieveReadWriteLink = "CanCurrentUserRetrieveReadWriteLink";
        public const string CanCurrentUserShareExternally = "CanCurrentUserShareExternally";
        public const string CanCurrentUserShareInternally = "CanCurrentUserShareInternally";
        public const string CanSendEmail = "CanSendEmail";
        public const string CanSendLink = "CanSendLink";
        public const string CanShareFolder = "CanShareFolder";
        public const string GroupsList = "GroupsList";
        public const string HasEditRole = "HasEditRole";
        public const string HasReadRole = "HasReadRole";
        public const string InheritingWebLink = "InheritingWebLink";
        public const string IsGuestUser = "IsGuestUser";
        public const string IsPictureLibrary = "IsPictureLibrary";
        public const string IsUserSiteAdmin = "IsUserSiteAdmin";
        public const string ItemId = "ItemId";
        public const string ItemName = "ItemName";
        public const string ItemUrl = "ItemUrl";
        public const string ListId = "ListId";
        public const string PermissionsOnlyMode = "PermissionsOnlyMode";
        public const string Roles = "Roles";
        public const string ShareByEmailEnabled = "ShareByEmailEnabled";
        public const string ShowExternalSharingWarning = "ShowExternalSharingWarning";
        public const string SimplifiedRoles = "SimplifiedRoles";
        public const string SupportsAclPropagation = "SupportsAclPropagation";
        public const string WebUrl = "WebUrl";
    }
    /// <summary>
    /// Internal, so only this assembly can implement or call it. The password arrives as a
    /// SecureString and the result is a string cookie. The caller passes both the failure mode and
    /// an optional handler for the web request that runs.
    /// </summary>
    internal interface ISharePointOnlineAuthenticationProvider
    {
        string GetAuthenticationCookie(Uri url, string userName, SecureString password, bool alwaysThrowOnFailure, EventHandler<SharePointOnlineCredentialsWebRequestEventArgs> executingWebRequest);
    }
    /// <summary>
    /// Marked [Flags] with one bit, so a value is either None (0) or InitNavigationCache (1).
    /// HasFlag(None) is always true, so test for InitNavigationCache instead.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum OpenWebOptions
    {
        None = 0,
        InitNavigationCache = 1,
    }
}
