/*
 * Client-side proxies that turn property sets and method calls into queued actions on a
 * ClientRuntimeContext, and cache the values a server response brings back. Objects derived from
 * ClientObject keep loaded data in ObjectData. InitOnePropertyFromJson or
 * InitNonPropertyFieldFromJson fills that data while a response is parsed, and the getters check
 * that a value was loaded before reading it. Methods and setters run nothing themselves: each
 * builds a ClientAction and adds it to the context. Where a value comes back, a ClientResult is
 * registered under the action's id so the response can be matched to it. The static classes queue
 * static-method invocations keyed by a server type id, and ClientPeoplePickerQueryParameters is a
 * value object that writes its own fields to XML when it is passed as an argument.
 */
namespace Microsoft.BusinessData.Runtime{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Xml;
    using Microsoft.SharePoint.Client;
    /// <summary>
    /// Keeps the fields of an entity in one string-keyed dictionary rather than in named
    /// properties, so any field name can be read, set or reloaded without a matching member on this
    /// class.
    /// </summary>
    [ScriptType("SP.BusinessData.Runtime.EntityInstance", ServerTypeId="{c75b5d2d-1e0c-41e2-89d1-a3b6016ac9ce}")]
    [ComVisible(true)]
    public class EntityInstance : ClientObject{
        /// <summary>
        /// The dictionary is stored in ObjectData.MethodReturnObjects under "$m_dict" rather than
        /// in a field. That way the JSON reader, the indexer, SetFieldValue and LoadExpandoFields
        /// all share one instance tied to the object's data. It is created on first access. If the
        /// key holds something that is not a Dictionary&lt;string, object&gt;, the as-cast yields
        /// null and the entry is replaced with a new empty dictionary.
        /// </summary>
        public Dictionary<string, object> FieldValues{
            get{
                Dictionary<string, object> m_dict = null;
                object retObj = null;
                if (base.ObjectData.MethodReturnObjects.TryGetValue("$m_dict", out retObj)){
                    m_dict = retObj as Dictionary<string, object>;
                }
                if (m_dict == null){
                    m_dict = new Dictionary<string, object>();
                    base.ObjectData.MethodReturnObjects["$m_dict"] = m_dict;
                }
                return m_dict;
            }
        }
        /// <summary>
        /// Reading only consults the local cache through GetFieldValue and sends nothing to the
        /// server. Writing updates the cache and queues a SetFieldValue call. A field that was
        /// never loaded or set makes the getter throw.
        /// </summary>
        public object this[string fieldName]{
            [PseudoRemote(Name="GetFieldValue")]
            get{
                return this.GetFieldValue(fieldName);
            }
            [Remote(Name="SetFieldValue")]
            set{
                this.SetFieldValue(fieldName, value);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EntityInstance(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath){
        }
        /// <summary>
        /// Called for response members that are not named properties. Each member is read as one
        /// key/value pair and stored in FieldValues, so a key that appears twice keeps the last
        /// value read.
        /// </summary>
        protected override void InitNonPropertyFieldFromJson(string peekedName, JsonReader reader){
            KeyValuePair<string, object> kvp = reader.ReadKeyValue();
            this.FieldValues[kvp.Key] = kvp.Value;
        }
        [PseudoRemote]
        internal object GetFieldValue(string fieldName){
            object value = null;
            if (this.FieldValues.TryGetValue(fieldName, out value)){
                return value;
            }
            throw new PropertyOrFieldNotInitializedException();
        }
        /// <summary>
        /// Repeats the base load and then requests every field name already in the cache. Fields
        /// learned from earlier responses or set locally are therefore asked for again on the next
        /// round trip.
        /// </summary>
        public override void RefreshLoad(){
            base.RefreshLoad();
            this.LoadExpandoFields();
        }
        protected override void LoadExpandoFields(){
            // Issues one Retrieve per cached key; with an empty dictionary nothing beyond the base
            // load is requested.
            foreach (string next in this.FieldValues.Keys){
                base.Retrieve(new string[]{next});
            }
        }
        [Remote]
        internal void SetFieldValue(string fieldDotNotation, object value){
            ClientRuntimeContext context = base.Context;
            this.FieldValues[fieldDotNotation] = value;
            ClientAction action = new ClientActionInvokeMethod(this, "SetFieldValue", new object[]{fieldDotNotation, value});
            if (null != context){
                context.AddQuery(action);
            }
        }
        [Remote]
        public void CreateInstance(string fieldInstanceDotNotation, string fieldDotNotation){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "CreateInstance", new object[]{fieldInstanceDotNotation, fieldDotNotation});
            context.AddQuery(action);
        }
        [Remote]
        public void CreateCollectionInstance(string fieldDotNotation, int size){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "CreateCollectionInstance", new object[]{fieldDotNotation, size});
            context.AddQuery(action);
        }
        [Remote]
        public virtual EntityIdentity GetIdentity(){
            ClientRuntimeContext context = base.Context;
            EntityIdentity retObj = new EntityIdentity(context, new ObjectPathMethod(context, base.Path, "GetIdentity", null));
            return retObj;
        }
        [Remote]
        public virtual void DeleteObject(){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "DeleteObject", null);
            context.AddQuery(action);
        }
        [Remote]
        public virtual void Update(){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "Update", null);
            context.AddQuery(action);
            this.RefreshLoad();
        }
        [Remote]
        public virtual void FromXml(string xml){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "FromXml", new object[]{xml});
            context.AddQuery(action);
        }
        [Remote]
        public ClientResult<string> ToXml(){
            ClientRuntimeContext context = base.Context;
            ClientAction action = new ClientActionInvokeMethod(this, "ToXml", null);
            context.AddQuery(action);
            ClientResult<string> retObj = new ClientResult<string>();
            context.AddQueryIdAndResultObject(action.Id, retObj);
            return retObj;
        }
    }
    /// <summary>
    /// Proxy with an endpoint and two settable strings, all kept in ObjectData.Properties. Setting
    /// a value also queues a property-set action for the server.
    /// </summary>
    [ScriptType("SP.BusinessData.Runtime.NotificationCallback", ServerTypeId="{87d0a4ee-8341-4848-8078-5135a1357a9d}")]
    [ComVisible(true)]
    public sealed class NotificationCallback : ClientObject{
        /// <summary>
        /// Builds the object on the server through a constructor path with the endpoint as its only
        /// argument. The endpoint is not written into ObjectData here, so reading
        /// NotificationEndpoint depends on a later load.
        /// </summary>
        public NotificationCallback(ClientRuntimeContext context, string notificationEndpoint) : this(context, new ObjectPathConstructor(context, "{87d0a4ee-8341-4848-8078-5135a1357a9d}", new object[]{notificationEndpoint})){
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NotificationCallback(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath){
        }
        [Remote]
        public string NotificationContext{
            get{
                base.CheckUninitializedProperty("NotificationContext");
                return ((string)(base.ObjectData.Properties["NotificationContext"]));
            }
            set{
                base.ObjectData.Properties["NotificationContext"] = value;
                if (null != base.Context){
                    base.Context.AddQuery(new ClientActionSetProperty(this, "NotificationContext", value));
                }
            }
        }
        [Remote]
        public string NotificationEndpoint{
            get{
                base.CheckUninitializedProperty("NotificationEndpoint");
                return ((string)(base.ObjectData.Properties["NotificationEndpoint"]));
            }
        }
        [Remote]
        public string NotificationForwarderType{
            get{
                base.CheckUninitializedProperty("NotificationForwarderType");
                return ((string)(base.ObjectData.Properties["NotificationForwarderType"]));
            }
            set{
                base.ObjectData.Properties["NotificationForwarderType"] = value;
                if (null != base.Context){
                    base.Context.AddQuery(new ClientActionSetProperty(this, "NotificationForwarderType", value));
                }
            }
        }
        /// <summary>
        /// The base class gets the first chance at each name, and the cases below run only when it
        /// declines. An unknown name falls through with false and nothing read from the reader.
        /// </summary>
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader){
            bool retVal = base.InitOnePropertyFromJson(peekedName, reader);
            if (retVal){
                return retVal;
            }
            switch (peekedName){
                case "NotificationContext":
                    retVal = true;
                    // ReadName consumes the member name, which leaves the reader on the value that
                    // ReadString takes next.
                    reader.ReadName();
                    base.ObjectData.Properties["NotificationContext"] = reader.ReadString();
                    break;
                case "NotificationEndpoint":
                    retVal = true;
                    reader.ReadName();
                    base.ObjectData.Properties["NotificationEndpoint"] = reader.ReadString();
                    break;
                case "NotificationForwarderType":
                    retVal = true;
                    reader.ReadName();
                    base.ObjectData.Properties["NotificationForwarderType"] = reader.ReadString();
                    break;
            }
            return retVal;
        }
    }
    /// <summary>
    /// Proxy identified by an id map and a hash. Both are read-only here and are filled only from a
    /// response.
    /// </summary>
    [ScriptType("SP.BusinessData.Runtime.Subscription", ServerTypeId="{69aa7dd9-23a0-4e20-9464-0749fc0e6406}")]
    [ComVisible(true)]
    public sealed class Subscription : ClientObject{
        /// <summary>
        /// The id map and hash go to a server-side constructor without being cached, so Hash and ID
        /// need a load before they can be read.
        /// </summary>
        public Subscription(ClientRuntimeContext context, IDictionary<string, object> id, string hash) : this(context, new ObjectPathConstructor(context, "{69aa7dd9-23a0-4e20-9464-0749fc0e6406}", new object[]{id, hash})){
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Subscription(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath){
        }
        [Remote]
        public string Hash{
            get{
                base.CheckUninitializedProperty("Hash");
                return ((string)(base.ObjectData.Properties["Hash"]));
            }
        }
        [Remote]
        public IDictionary<string, object> ID{
            get{
                base.CheckUninitializedProperty("ID");
                return ((IDictionary<string, object>)(base.ObjectData.Properties["ID"]));
            }
        }
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader){
            bool retVal = base.InitOnePropertyFromJson(peekedName, reader);
            if (retVal){
                return retVal;
            }
            switch (peekedName){
                case "Hash":
                    retVal = true;
                    reader.ReadName();
                    base.ObjectData.Properties["Hash"] = reader.ReadString();
                    break;
                case "ID":
                    retVal = true;
                    reader.ReadName();
                    // ID arrives as a JSON object and is stored as a dictionary of object values,
                    // which matches the cast in the ID getter.
                    base.ObjectData.Properties["ID"] = reader.ReadDictionary<object>();
                    break;
            }
            return retVal;
        }
    }
}
namespace Microsoft.SharePoint.ApplicationPages.ClientPickerQuery{
    using Microsoft.SharePoint.Client;
    using Microsoft.SharePoint.Client.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Xml;
    /// <summary>
    /// Value object passed as a call argument rather than tracked as a server object. Its state
    /// lives in plain fields, and its setters queue nothing. It reaches the server only when
    /// WriteToXml runs as a call that takes it is serialized.
    /// </summary>
    [ScriptType("SP.UI.ApplicationPages.ClientPeoplePickerQueryParameters", ValueObject=true, ServerTypeId="{ac9358c6-e9b1-4514-bf6e-106acbfb19ce}")]
    [ComVisible(true)]
    public sealed class ClientPeoplePickerQueryParameters : ClientValueObject{
        private bool m_allowEmailAddresses;
        private bool m_allowMultipleEntities;
        private bool m_allowOnlyEmailAddresses;
        private bool m_allUrlZones;
        private string m_enabledClaimProviders;
        private bool m_forceClaims;
        private int m_maximumEntitySuggestions;
        private PrincipalSource m_principalSource;
        private PrincipalType m_principalType;
        private string m_queryString;
        private bool m_required;
        private int m_sharePointGroupID;
        private UrlZone m_urlZone;
        /// <summary>
        /// Sent as its own property next to m_urlZone. Nothing here links the two, so a caller sets
        /// both of them.
        /// </summary>
        private bool m_urlZoneSpecified;
        /// <summary>
        /// The only field holding a client object. WriteToXml writes it, but
        /// InitOnePropertyFromJson has no case for it, so parsing a response never changes it.
        /// </summary>
        private Web m_web;
        private Guid m_webApplicationID;
        /// <summary>
        /// Every field starts at its type's default: false, zero, null, Guid.Empty, or the zero
        /// value of each enum.
        /// </summary>
        public ClientPeoplePickerQueryParameters(){
        }
        [Remote]
        public bool AllowEmailAddresses{
            get{
                return this.m_allowEmailAddresses;
            }
            set{
                this.m_allowEmailAddresses = value;
            }
        }
        [Remote]
        public bool AllowMultipleEntities{
            get{
                return this.m_allowMultipleEntities;
            }
            set{
                this.m_allowMultipleEntities = value;
            }
        }
        [Remote]
        public bool AllowOnlyEmailAddresses{
            get{
                return this.m_allowOnlyEmailAddresses;
            }
            set{
                this.m_allowOnlyEmailAddresses = value;
            }
        }
        [Remote]
        public bool AllUrlZones{
            get{
                return this.m_allUrlZones;
            }
            set{
                this.m_allUrlZones = value;
            }
        }
        [Remote]
        public string EnabledClaimProviders{
            get{
                return this.m_enabledClaimProviders;
            }
            set{
                this.m_enabledClaimProviders = value;
            }
        }
        [Remote]
        public bool ForceClaims{
            get{
                return this.m_forceClaims;
            }
            set{
                this.m_forceClaims = value;
            }
        }
        /// <summary>
        /// Sent as given; this class enforces no lower or upper bound.
        /// </summary>
        [Remote]
        public int MaximumEntitySuggestions{
            get{
                return this.m_maximumEntitySuggestions;
            }
            set{
                this.m_maximumEntitySuggestions = value;
            }
        }
        [Microsoft.SharePoint.Client.Remote]
        public PrincipalSource PrincipalSource{
            get{
                return this.m_principalSource;
            }
            set{
                this.m_principalSource = value;
            }
        }
        [Microsoft.SharePoint.Client.Remote]
        public PrincipalType PrincipalType{
            get{
                return this.m_principalType;
            }
            set{
                this.m_principalType = value;
            }
        }
        [Remote]
        public string QueryString{
            get{
                return this.m_queryString;
            }
            set{
                this.m_queryString = value;
            }
        }
        [Remote]
        public bool Required{
            get{
                return this.m_required;
            }
            set{
                this.m_required = value;
            }
        }
        [Remote]
        public int SharePointGroupID{
            get{
                return this.m_sharePointGroupID;
            }
            set{
                this.m_sharePointGroupID = value;
            }
        }
        [Remote]
        public UrlZone UrlZone{
            get{
                return this.m_urlZone;
            }
            set{
                this.m_urlZone = value;
            }
        }
        [Remote]
        public bool UrlZoneSpecified{
            get{
                return this.m_urlZoneSpecified;
            }
            set{
                this.m_urlZoneSpecified = value;
            }
        }
        [Remote]
        public Web Web{
            get{
                return this.m_web;
            }
            set{
                this.m_web = value;
            }
        }
        [Remote]
        public Guid WebApplicationID{
            get{
                return this.m_webApplicationID;
            }
            set{
                this.m_webApplicationID = value;
            }
        }
        /// <summary>
        /// Matches the ServerTypeId in the ScriptType attribute, so the serializer labels this
        /// value with the same type id the server uses.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string TypeId{
            get{
                return "{ac9358c6-e9b1-4514-bf6e-106acbfb19ce}";
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteToXml(XmlWriter writer, SerializationContext serializationContext){
            // Both arguments are checked before anything is written, so a null argument never
            // leaves a half-written element behind.
            if (writer == null){
                throw new ArgumentNullException("writer");
            }
            if (serializationContext == null){
                throw new ArgumentNullException("serializationContext");
            }
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "AllowEmailAddresses");
            DataConvert.WriteValueToXmlElement(writer, this.AllowEmailAddresses, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "AllowMultipleEntities");
            DataConvert.WriteValueToXmlElement(writer, this.AllowMultipleEntities, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "AllowOnlyEmailAddresses");
            DataConvert.WriteValueToXmlElement(writer, this.AllowOnlyEmailAddresses, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "AllUrlZones");
            DataConvert.WriteValueToXmlElement(writer, this.AllUrlZones, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "EnabledClaimProviders");
            DataConvert.WriteValueToXmlElement(writer, this.EnabledClaimProviders, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "ForceClaims");
            DataConvert.WriteValueToXmlElement(writer, this.ForceClaims, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "MaximumEntitySuggestions");
            DataConvert.WriteValueToXmlElement(writer, this.MaximumEntitySuggestions, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "PrincipalSource");
            DataConvert.WriteValueToXmlElement(writer, this.PrincipalSource, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "PrincipalType");
            DataConvert.WriteValueToXmlElement(writer, this.PrincipalType, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "QueryString");
            DataConvert.WriteValueToXmlElement(writer, this.QueryString, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "Required");
            DataConvert.WriteValueToXmlElement(writer, this.Required, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "SharePointGroupID");
            DataConvert.WriteValueToXmlElement(writer, this.SharePointGroupID, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "UrlZone");
            DataConvert.WriteValueToXmlElement(writer, this.UrlZone, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "UrlZoneSpecified");
            DataConvert.WriteValueToXmlElement(writer, this.UrlZoneSpecified, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "Web");
            // Web is a client object rather than a simple value. It is handed to DataConvert with
            // the serialization context like every other property.
            DataConvert.WriteValueToXmlElement(writer, this.Web, serializationContext);
            writer.WriteEndElement();
            writer.WriteStartElement("Property");
            writer.WriteAttributeString("Name", "WebApplicationID");
            DataConvert.WriteValueToXmlElement(writer, this.WebApplicationID, serializationContext);
            writer.WriteEndElement();
            // The base output is written after all the named properties, so anything it adds ends
            // up last inside the parent element.
            base.WriteToXml(writer, serializationContext);
        }
        /// <summary>
        /// Reads the same names that WriteToXml writes, except Web, which reaches no case and
        /// returns false. Enum members use ReadEnum, and WebApplicationID uses ReadGuid, to match
        /// the field types.
        /// </summary>
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader){
            bool retVal = base.InitOnePropertyFromJson(peekedName, reader);
            if (retVal){
                return retVal;
            }
            switch (peekedName){
                case "AllowEmailAddresses":
                    retVal = true;
                    reader.ReadName();
                    this.m_allowEmailAddresses = reader.ReadBoolean();
                    break;
                case "AllowMultipleEntities":
                    retVal = true;
                    reader.ReadName();
                    this.m_allowMultipleEntities = reader.ReadBoolean();
                    break;
                case "AllowOnlyEmailAddresses":
                    retVal = true;
                    reader.ReadName();
                    this.m_allowOnlyEmailAddresses = reader.ReadBoolean();
                    break;
                case "AllUrlZones":
                    retVal = true;
                    reader.ReadName();
                    this.m_allUrlZones = reader.ReadBoolean();
                    break;
                case "EnabledClaimProviders":
                    retVal = true;
                    reader.ReadName();
                    this.m_enabledClaimProviders = reader.ReadString();
                    break;
                case "ForceClaims":
                    retVal = true;
                    reader.ReadName();
                    this.m_forceClaims = reader.ReadBoolean();
                    break;
                case "MaximumEntitySuggestions":
                    retVal = true;
                    reader.ReadName();
                    this.m_maximumEntitySuggestions = reader.ReadInt32();
                    break;
                case "PrincipalSource":
                    retVal = true;
                    reader.ReadName();
                    this.m_principalSource = reader.ReadEnum<PrincipalSource>();
                    break;
                case "PrincipalType":
                    retVal = true;
                    reader.ReadName();
                    this.m_principalType = reader.ReadEnum<PrincipalType>();
                    break;
                case "QueryString":
                    retVal = true;
                    reader.ReadName();
                    this.m_queryString = reader.ReadString();
                    break;
                case "Required":
                    retVal = true;
                    reader.ReadName();
                    this.m_required = reader.ReadBoolean();
                    break;
                case "SharePointGroupID":
                    retVal = true;
                    reader.ReadName();
                    this.m_sharePointGroupID = reader.ReadInt32();
                    break;
                case "UrlZone":
                    retVal = true;
                    reader.ReadName();
                    this.m_urlZone = reader.ReadEnum<UrlZone>();
                    break;
                case "UrlZoneSpecified":
                    retVal = true;
                    reader.ReadName();
                    this.m_urlZoneSpecified = reader.ReadBoolean();
                    break;
                case "WebApplicationID":
                    retVal = true;
                    reader.ReadName();
                    this.m_webApplicationID = reader.ReadGuid();
                    break;
            }
            return retVal;
        }
    }
    /// <summary>
    /// Static entry points for people-picker queries. Each one queues a static call on the server
    /// type named by the id and returns a string result bound to that call.
    /// </summary>
    [ScriptType("SP.UI.ApplicationPages.ClientPeoplePickerWebServiceInterface", ServerTypeId="{de2db963-8bab-4fb4-8a58-611aebc5254b}")]
    [ComVisible(true)]
    public static class ClientPeoplePickerWebServiceInterface{
        [Remote]
        public static ClientResult<string> ClientPeoplePickerSearchUser(ClientRuntimeContext context, ClientPeoplePickerQueryParameters queryParams){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{de2db963-8bab-4fb4-8a58-611aebc5254b}", "ClientPeoplePickerSearchUser", new object[]{queryParams});
            context.AddQuery(action);
            ClientResult<string> retVal = new ClientResult<string>();
            context.AddQueryIdAndResultObject(action.Id, retVal);
            return retVal;
        }
        [Remote]
        public static ClientResult<string> ClientPeoplePickerResolveUser(ClientRuntimeContext context, ClientPeoplePickerQueryParameters queryParams){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{de2db963-8bab-4fb4-8a58-611aebc5254b}", "ClientPeoplePickerResolveUser", new object[]{queryParams});
            context.AddQuery(action);
            ClientResult<string> retVal = new ClientResult<string>();
            context.AddQueryIdAndResultObject(action.Id, retVal);
            return retVal;
        }
    }
}
namespace Microsoft.SharePoint.Client{
    using Microsoft.SharePoint.Client.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Xml;
    /// <summary>
    /// Static calls that return nothing. Each one checks the context, packs its arguments in
    /// parameter order and queues the call.
    /// </summary>
    [ScriptType("SP.AccessRequests", ServerTypeId="{e7dae9f6-8aa5-4b86-92c8-61941d774c44}")]
    [ComVisible(true)]
    public static class AccessRequests{
        [Remote]
        public static void ChangeRequestStatus(ClientRuntimeContext context, int itemId, int newStatus, string convStr, string permType, int permissionLevel){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{e7dae9f6-8aa5-4b86-92c8-61941d774c44}", "ChangeRequestStatus", new object[]{itemId, newStatus, convStr, permType, permissionLevel});
            context.AddQuery(action);
        }
        [Remote]
        public static void ChangeRequestStatusBulk(ClientRuntimeContext context, IList<int> requestIds, int newStatus){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{e7dae9f6-8aa5-4b86-92c8-61941d774c44}", "ChangeRequestStatusBulk", new object[]{requestIds, newStatus});
            context.AddQuery(action);
        }
        [Remote]
        public static void UpdateConversation(ClientRuntimeContext context, int itemId, string convStr, Web web){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{e7dae9f6-8aa5-4b86-92c8-61941d774c44}", "UpdateConversation", new object[]{itemId, convStr, web});
            context.AddQuery(action);
        }
    }
    /// <summary>
    /// Read-only proxy for a URL and its zone. Both values are filled only from a response.
    /// </summary>
    [ScriptType("SP.AlternateUrl", ServerTypeId="{19e49ab8-90d1-44e1-b186-face114707f5}")]
    [ComVisible(true)]
    public class AlternateUrl : ClientObject{
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AlternateUrl(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath){
        }
        [Remote]
        public string Uri{
            get{
                base.CheckUninitializedProperty("Uri");
                return ((string)(base.ObjectData.Properties["Uri"]));
            }
        }
        [Remote]
        public UrlZone UrlZone{
            get{
                base.CheckUninitializedProperty("UrlZone");
                return ((UrlZone)(base.ObjectData.Properties["UrlZone"]));
            }
        }
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader){
            bool retVal = base.InitOnePropertyFromJson(peekedName, reader);
            if (retVal){
                return retVal;
            }
            switch (peekedName){
                case "Uri":
                    retVal = true;
                    reader.ReadName();
                    base.ObjectData.Properties["Uri"] = reader.ReadString();
                    break;
                case "UrlZone":
                    retVal = true;
                    reader.ReadName();
                    base.ObjectData.Properties["UrlZone"] = reader.ReadEnum<UrlZone>();
                    break;
            }
            return retVal;
        }
    }
}
namespace Microsoft.SharePoint.Client.Analytics{
    using Microsoft.SharePoint.Client;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Xml;
    /// <summary>
    /// Has no properties of its own. Its static methods queue logging calls that return nothing.
    /// </summary>
    [ScriptType("SP.Analytics.AnalyticsUsageEntry", ServerTypeId="{47228df5-e073-47ca-97a8-a0537b77a1df}")]
    [ComVisible(true)]
    public sealed class AnalyticsUsageEntry : ClientObject{
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AnalyticsUsageEntry(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath){
        }
        [Remote]
        public static void LogAnalyticsEvent(ClientRuntimeContext context, int eventTypeId, string itemId){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{47228df5-e073-47ca-97a8-a0537b77a1df}", "LogAnalyticsEvent", new object[]{eventTypeId, itemId});
            context.AddQuery(action);
        }
        [Remote]
        public static void LogAnalyticsEvent2(ClientRuntimeContext context, int eventTypeId, string itemId, Guid rollupScopeId, Guid siteId, string userId){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{47228df5-e073-47ca-97a8-a0537b77a1df}", "LogAnalyticsEvent2", new object[]{eventTypeId, itemId, rollupScopeId, siteId, userId});
            context.AddQuery(action);
        }
        [Remote]
        public static void LogAnalyticsAppEvent(ClientRuntimeContext context, Guid appEventTypeId, string itemId){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{47228df5-e073-47ca-97a8-a0537b77a1df}", "LogAnalyticsAppEvent", new object[]{appEventTypeId, itemId});
            context.AddQuery(action);
        }
        [Remote]
        public static void LogAnalyticsAppEvent2(ClientRuntimeContext context, Guid appEventTypeId, string itemId, Guid rollupScopeId, Guid siteId, string userId){
            if (context == null){
                throw new ArgumentNullException("context");
            }
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{47228df5-e073-47ca-97a8-a0537b77a1df}", "LogAnalyticsAppEvent2", new object[]{appEventTypeId, itemId, rollupScopeId, siteId, userId});
            context.AddQuery(action);
        }
    }
}
