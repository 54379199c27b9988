using System;



using System.ComponentModel;

using System.Security.Permissions;


using System.Xml;






namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Specifies the names and reasons for the validation failures of an update.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.ListDataValidationFailure", ValueObject=true, ServerTypeId="{6e0bc783-53a2-4506-827f-135040524794}")] 

    public class ListDataValidationFailure : ClientValueObject {

        /// <summary>

        /// Gets the display name for the field related to the validation failure.

        /// </summary>

        [Remote]

        public string DisplayName {

              get { return m_displayName; }

        }



        /// <summary>

        /// Gets a value that returns a message describing the specific validation failure.

        /// </summary>

        [Remote]

        public string Message {

              get { return m_message; }

        }



        /// <summary>

        /// Gets a value that returns the name of the field related to the validation failure.

        /// </summary>

        [Remote]

        public string Name {

              get { return m_name; }

        }



        /// <summary>

        /// Gets a value that specifies the reason for a validation failure.

        /// </summary>

        [Remote]

        public ListDataValidationFailureReason Reason {

              get { return m_reason; }

        }



        /// <summary>

        /// Gets a value that specifies the validation type for which the validation failure occurred.

        /// </summary>

        [Remote]

        public ListDataValidationType ValidationType {

              get { return m_validationType; }

        }





        #region Private Fields

        /// <summary>
        /// These fields are set only by InitOnePropertyFromJson; the public properties have no
        /// setters, so a failure is read-only on the client.
        /// </summary>
        private string m_displayName;

        private string m_message;

        private string m_name;

        private ListDataValidationFailureReason m_reason;

        private ListDataValidationType m_validationType;

        #endregion





        #region ClientValueObject Overrides



        /// <summary>

        /// Gets the type name in the client object model hierarchy.

        /// </summary>

        [EditorBrowsable(EditorBrowsableState.Never)]

        public override string TypeId            {

            // Must stay equal to the ServerTypeId in the ScriptType attribute on this class, since
            // both name the same server type.
            get { return "{6e0bc783-53a2-4506-827f-135040524794}";}

        }



        /// <summary>

        /// This method writes Xml of this instance properties to the Xml writer specified.

        /// </summary>

        /// <param name="writer">Xml element writer used to serialize the Xml element to.</param>

        /// <param name="serializationContext">Serialization context used during serialization operations.</param>

        [EditorBrowsable(EditorBrowsableState.Never)]

        public override void WriteToXml(System.Xml.XmlWriter writer, SerializationContext serializationContext)

        {

            // Both arguments are checked before anything is written, so a null argument never
            // leaves a half-written element.
            if (null == writer)

            {

                   throw new ArgumentNullException("writer");

            }

            if (null == serializationContext)

            {

                   throw new ArgumentNullException("serializationContext");

            }



            // Each value is written as a Property element whose Name attribute holds the property
            // name and whose content holds the value. The five are written in a fixed order:
            // DisplayName, Message, Name, Reason, ValidationType.
            writer.WriteStartElement("Property");

            writer.WriteAttributeString("Name", "DisplayName");

            DataConvert.WriteValueToXmlElement(writer, this.DisplayName, serializationContext);

            writer.WriteEndElement();



            writer.WriteStartElement("Property");

            writer.WriteAttributeString("Name", "Message");

            DataConvert.WriteValueToXmlElement(writer, this.Message, serializationContext);

            writer.WriteEndElement();



            writer.WriteStartElement("Property");

            writer.WriteAttributeString("Name", "Name");

            DataConvert.WriteValueToXmlElement(writer, this.Name, serializationContext);

            writer.WriteEndElement();



            writer.WriteStartElement("Property");

            writer.WriteAttributeString("Name", "Reason");

            DataConvert.WriteValueToXmlElement(writer, this.Reason, serializationContext);

            writer.WriteEndElement();



            writer.WriteStartElement("Property");

            writer.WriteAttributeString("Name", "ValidationType");

            DataConvert.WriteValueToXmlElement(writer, this.ValidationType, serializationContext);

            writer.WriteEndElement();



            // The base class writes its own properties after these five.
            base.WriteToXml(writer, serializationContext);

        }



        /// <summary>
        /// The base class gets the first chance at each property. Only when it declines does the
        /// switch run. An unknown name returns false without reading anything, so the reader stays
        /// where it was.
        /// </summary>
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader)

        {

            bool bLoadProperty = base.InitOnePropertyFromJson(peekedName, reader);

            if(bLoadProperty)

            {

                return bLoadProperty;

            }

            switch(peekedName)

            {

                case "DisplayName":

                {

                    bLoadProperty=true;

                    // The name token is consumed first; reading the value without this would read
                    // the name instead.
                    reader.ReadName();

                    this.m_displayName=reader.ReadString();

                    break;

                }

                case "Message":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    this.m_message=reader.ReadString();

                    break;

                }

                case "Name":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    this.m_name=reader.ReadString();

                    break;

                }

                case "Reason":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    // Reason and ValidationType are read as their enum types, not as strings.
                    this.m_reason=reader.ReadEnum<ListDataValidationFailureReason>();

                    break;

                }

                case "ValidationType":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    this.m_validationType=reader.ReadEnum<ListDataValidationType>();

                    break;

                }

            }

            return bLoadProperty;

        }

        #endregion



    }

}
