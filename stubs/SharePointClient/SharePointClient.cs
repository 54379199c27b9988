// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client, its Utilities and
// the Business Data runtime types), which no package registry serves. It holds only the members
// that src/Microsoft and the OneDrive for Business cloud call, so that they compile and run; it
// talks to no server. No job of this program reaches it: ExecuteQuery and the binary transfers
// report that no SharePoint server is available.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Security;
using System.Xml;

namespace Microsoft.SharePoint.Client
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ScriptTypeAttribute : Attribute
    {
        public ScriptTypeAttribute(string typeName) { }
        public string ServerTypeId { get; set; }
        public bool ValueObject { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RemoteAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PseudoRemoteAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public abstract class ObjectPath
    {
        protected ObjectPath(ClientRuntimeContext context) { Context = context; }
        public ClientRuntimeContext Context { get; private set; }
    }

    public class ObjectPathMethod : ObjectPath
    {
        public ObjectPathMethod(ClientRuntimeContext context, ObjectPath parent, string methodName, object[] parameters) : base(context) { }
    }

    public class ObjectPathStaticMethod : ObjectPath
    {
        public ObjectPathStaticMethod(ClientRuntimeContext context, string typeId, string methodName, object[] parameters) : base(context) { }
    }

    public class ObjectPathConstructor : ObjectPath
    {
        public ObjectPathConstructor(ClientRuntimeContext context, string typeId, object[] parameters) : base(context) { }
    }

    public abstract class ClientAction
    {
        static long _lastId;
        protected ClientAction() { Id = System.Threading.Interlocked.Increment(ref _lastId); }
        public long Id { get; private set; }
    }

    public class ClientActionInvokeMethod : ClientAction
    {
        public ClientActionInvokeMethod(ClientObject obj, string methodName, object[] parameters) { }
    }

    public class ClientActionInvokeStaticMethod : ClientAction
    {
        public ClientActionInvokeStaticMethod(ClientRuntimeContext context, string typeId, string methodName, object[] parameters) { }
    }

    public class ClientActionSetProperty : ClientAction
    {
        public ClientActionSetProperty(ClientObject obj, string propertyName, object value) { }
    }

    public class ClientRuntimeContext
    {
        readonly List<ClientAction> _queries = new List<ClientAction>();
        readonly Dictionary<long, object> _results = new Dictionary<long, object>();

        public ICredentials Credentials { get; set; }
        public bool ValidateOnClient { get; set; }

        public void AddQuery(ClientAction action) { _queries.Add(action); }
        public void AddQueryIdAndResultObject(long id, object obj) { _results[id] = obj; }
        /// <summary>
        /// Records nothing. In the client object model, Load queues the named properties for the
        /// next ExecuteQuery; here no property is ever filled from a server.
        /// </summary>
        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject { }

        public virtual void ExecuteQuery()
        {
            throw new WebException("No SharePoint server is available.", WebExceptionStatus.ConnectFailure);
        }
    }

    public class ClientContext : ClientRuntimeContext
    {
        public ClientContext(string webFullUrl)
        {
            Url = webFullUrl;
            Web = new Web(this, null);
            Site = new Site(this, null);
        }
        public string Url { get; private set; }
        public Web Web { get; private set; }
        public Site Site { get; private set; }
    }

    public class ClientObjectData
    {
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public Dictionary<string, object> MethodReturnObjects { get; } = new Dictionary<string, object>();
    }

    public abstract class ClientObject
    {
        protected ClientObject(ClientRuntimeContext context, ObjectPath objectPath)
        {
            Context = context;
            Path = objectPath;
        }

        public ClientRuntimeContext Context { get; private set; }
        public ObjectPath Path { get; private set; }
        protected internal ClientObjectData ObjectData { get; } = new ClientObjectData();

        protected void CheckUninitializedProperty(string propName)
        {
            if (!ObjectData.Properties.ContainsKey(propName))
                throw new PropertyOrFieldNotInitializedException();
        }

        public bool IsPropertyAvailable(string propertyName) { return ObjectData.Properties.ContainsKey(propertyName); }
        public void Retrieve(params string[] propertyNames) { }
        public virtual void RefreshLoad() { }
        protected virtual void LoadExpandoFields() { }
        protected virtual bool InitOnePropertyFromJson(string peekedName, JsonReader reader) { return false; }
        protected virtual void InitNonPropertyFieldFromJson(string peekedName, JsonReader reader) { }

        /// <summary>
        /// A property that was never set gives null, whereas the client object model throws
        /// PropertyOrFieldNotInitializedException for a property that was not loaded.
        /// </summary>
        protected T GetProperty<T>(string name) where T : class
        {
            object value;
            return ObjectData.Properties.TryGetValue(name, out value) ? (T)value : null;
        }
    }

    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();
        public ClientObjectCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class ClientValueObject
    {
        public abstract string TypeId { get; }
        public virtual void WriteToXml(XmlWriter writer, SerializationContext serializationContext) { }
        protected virtual bool InitOnePropertyFromJson(string peekedName, JsonReader reader) { return false; }
    }

    public class ClientResult<T>
    {
        public T Value { get; set; }
    }

    public class ClientListResultHandler<T>
    {
        public ClientListResultHandler(IList<T> list) { List = list; }
        public IList<T> List { get; private set; }
    }

    public class SerializationContext
    {
    }

    public static class DataConvert
    {
        public static void WriteValueToXmlElement(XmlWriter writer, object value, SerializationContext serializationContext)
        {
            writer.WriteString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Hands out queued, ready-made values in order, instead of parsing JSON text as the client
    /// library's reader does; a read past the end throws InvalidOperationException from Dequeue.
    /// </summary>
    public class JsonReader
    {
        readonly Queue<object> _values;
        public JsonReader(IEnumerable<object> values) { _values = new Queue<object>(values); }

        object Next() { return _values.Dequeue(); }
        public string ReadName() { return (string)Next(); }
        public string ReadString() { return (string)Next(); }
        public bool ReadBoolean() { return Convert.ToBoolean(Next()); }
        public int ReadInt32() { return Convert.ToInt32(Next()); }
        public Guid ReadGuid() { return new Guid(ReadString()); }
        public T ReadEnum<T>() { return (T)Enum.ToObject(typeof(T), Next()); }
        public KeyValuePair<string, object> ReadKeyValue() { return new KeyValuePair<string, object>(ReadName(), Next()); }
        public Dictionary<string, T> ReadDictionary<T>() { return (Dictionary<string, T>)Next(); }
    }

    public static class ClientUtility
    {
        public static ArgumentNullException CreateArgumentNullException(string paramName) { return new ArgumentNullException(paramName); }
        public static ArgumentException CreateArgumentException(string paramName) { return new ArgumentException("The value is not valid.", paramName); }
    }

    public class PropertyOrFieldNotInitializedException : InvalidOperationException
    {
        public PropertyOrFieldNotInitializedException() : base("The property or field has not been initialized.") { }
    }

    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }

    public class SharePointOnlineCredentialsWebRequestEventArgs : EventArgs
    {
        public HttpWebRequest WebRequest { get; set; }
    }

    public class SharePointOnlineCredentials : ICredentials
    {
        /// <summary>
        /// The password is not kept and GetCredential gives null, whereas the client library signs
        /// in with the password.
        /// </summary>
        public SharePointOnlineCredentials(string username, SecureString password) { UserName = username; }
        public string UserName { get; private set; }
        public NetworkCredential GetCredential(Uri uri, string authType) { return null; }
    }

    public enum UrlZone { Default, Intranet, Internet, Custom, Extranet }

    public enum ListTemplateType { InvalidType = -1, GenericList = 100, DocumentLibrary = 101 }

    public class ListTemplate : ClientObject
    {
        public ListTemplate(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class Web : ClientObject
    {
        public Web(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { Lists = new ListCollection(context, objectPath); }
        public ListCollection Lists { get; private set; }
        /// <summary>
        /// The server-relative address is ignored: the returned object gets this web's context and
        /// path, not an object of its own.
        /// </summary>
        public Folder GetFolderByServerRelativeUrl(string serverRelativeUrl) { return new Folder(Context, Path); }
        public File GetFileByServerRelativeUrl(string serverRelativeUrl) { return new File(Context, Path); }
    }

    public class Site : ClientObject
    {
        public Site(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        /// <summary>
        /// When unset, this gives a UsageInfo of zeros instead of throwing as an unloaded property
        /// does in the client object model.
        /// </summary>
        public UsageInfo Usage { get { return GetProperty<UsageInfo>("Usage") ?? new UsageInfo(); } }
    }

    public class UsageInfo
    {
        public long Storage { get; set; }
        public double StoragePercentageUsed { get; set; }
    }

    public class Folder : ClientObject
    {
        public Folder(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Name { get { return GetProperty<string>("Name"); } }
        /// <summary>
        /// UniqueId, TimeLastModified and Exists are fixed at Guid.Empty, DateTime.MinValue and
        /// false for any folder; the client object model gives the server's values once loaded and
        /// throws before that.
        /// </summary>
        public Guid UniqueId { get { return Guid.Empty; } }
        public DateTime TimeLastModified { get { return DateTime.MinValue; } }
        public bool Exists { get { return false; } }
        public FolderCollection Folders { get { return GetProperty<FolderCollection>("Folders") ?? new FolderCollection(Context, Path); } }
        public FileCollection Files { get { return GetProperty<FileCollection>("Files") ?? new FileCollection(Context, Path); } }
        /// <summary>
        /// Does nothing, whereas in the client object model DeleteObject queues a delete for the
        /// next ExecuteQuery.
        /// </summary>
        public void DeleteObject() { }
    }

    public class File : ClientObject
    {
        public File(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Name { get { return GetProperty<string>("Name"); } }
        /// <summary>
        /// As for Folder, these values are fixed whatever the file, and Length is always 0.
        /// </summary>
        public Guid UniqueId { get { return Guid.Empty; } }
        public DateTime TimeLastModified { get { return DateTime.MinValue; } }
        public bool Exists { get { return false; } }
        public long Length { get { return 0; } }
        public void DeleteObject() { }

        public static void SaveBinaryDirect(ClientContext context, string serverRelativeUrl, Stream stream, bool overwriteIfExists)
        {
            context.ExecuteQuery();
        }

        public static FileInformation OpenBinaryDirect(ClientContext context, string serverRelativeUrl)
        {
            context.ExecuteQuery();
            return null;
        }
    }

    public class FileInformation
    {
        public Stream Stream { get; set; }
    }

    public class FolderCollection : ClientObjectCollection<Folder>
    {
        public FolderCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        /// <summary>
        /// The address is ignored. The new folder is added only to this local collection, and
        /// enumerating the collection yields just the folders added this way.
        /// </summary>
        public Folder Add(string url) { var folder = new Folder(Context, Path); Items.Add(folder); return folder; }
    }

    public class FileCollection : ClientObjectCollection<File>
    {
        public FileCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class List : ClientObject
    {
        public List(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Folder RootFolder { get { return new Folder(Context, Path); } }
        public void Update() { }
        /// <summary>
        /// The query is ignored, and the returned collection is always empty.
        /// </summary>
        public ListItemCollection GetItems(CamlQuery query) { return new ListItemCollection(Context, Path); }
        public ListItem AddItem(ListItemCreationInformation parameters) { return new ListItem(Context, Path); }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        public ListCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        /// <summary>
        /// Any title gives a new, empty list; nothing checks that a list with that title exists.
        /// </summary>
        public List GetByTitle(string title) { return new List(Context, Path); }
        public List Add(ListCreationInformation parameters) { var list = new List(Context, Path); Items.Add(list); return list; }
    }

    public class ListItem : ClientObject
    {
        public ListItem(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Folder Folder { get { return new Folder(Context, Path); } }
        public object this[string fieldName]
        {
            get { object value; return ObjectData.Properties.TryGetValue(fieldName, out value) ? value : null; }
            set { ObjectData.Properties[fieldName] = value; }
        }
        public void Update() { }
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        public ListItemCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class ListCreationInformation
    {
        public int TemplateType { get; set; }
        public string Title { get; set; }
    }

    public class ListItemCreationInformation
    {
        public string LeafName { get; set; }
        public FileSystemObjectType UnderlyingObjectType { get; set; }
    }

    public class CamlQuery
    {
        public static CamlQuery CreateAllItemsQuery() { return new CamlQuery(); }
    }
}

namespace Microsoft.SharePoint.Client.Utilities
{
    public enum PrincipalType { None = 0, User = 1, DistributionList = 2, SecurityGroup = 4, SharePointGroup = 8, All = 15 }

    public enum PrincipalSource { None = 0, UserInfoList = 1, Windows = 2, MembershipProvider = 4, RoleProvider = 8, All = 15 }
}

namespace Microsoft.BusinessData.MetadataModel
{
    using Microsoft.SharePoint.Client;

    public class TypeDescriptor : ClientObject
    {
        public TypeDescriptor(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class EntityField : ClientObject
    {
        public EntityField(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class EntityIdentifier : ClientObject
    {
        public EntityIdentifier(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class LobSystemInstance : ClientObject
    {
        public LobSystemInstance(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }
}

namespace Microsoft.BusinessData.Runtime
{
    using Microsoft.SharePoint.Client;

    public class EntityIdentity : ClientObject
    {
        public EntityIdentity(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }
}
