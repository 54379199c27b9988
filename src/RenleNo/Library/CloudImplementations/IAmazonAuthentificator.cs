namespace RenleNo.Library.CloudImplementations
{
    public interface IAmazonAuthentificator
    {
        AmazonSettings AuthentificationResult { get; set; }
        /// <summary>
        /// Named arguments must use the exact parameter name _callerPosition.
        /// </summary>
        bool ShowAuthentificationDialog(FormPosition _callerPosition = null);
    }
}
