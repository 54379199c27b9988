namespace RenleNo.Library.SkyDrive.Objects
{
    using Newtonsoft.Json;

    /// <summary>
    /// Wraps the error returned by the OneDrive API.
    /// </summary>
    public class OneDriveErrorWrapperDTO
    {
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        [JsonProperty(PropertyName = "error")]
        public OneDriveErrorDTO Error
        {
            get;
            set;
        }
    }
}
