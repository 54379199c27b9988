using RenleNo.Utils;

namespace RenleNo.Library
{
    /// <summary>
    /// Pairs a cloud with an outcome, as TokenWrapper does for tokens; a cloud passed alone
    /// reports Ok.
    /// </summary>
    public class CloudWrapper
    {
        public CloudWrapper(Cloud cloud) : this(cloud, AppOrCloudInitializationResult.Ok)
        {
        }

        public CloudWrapper(Cloud cloud, AppOrCloudInitializationResult result)
        {
            Cloud = cloud;
            AppOrCloudInitializationResult = result;
        }

        public Cloud Cloud { get; private set; }
        public AppOrCloudInitializationResult AppOrCloudInitializationResult { get; private set; }
    }
}
