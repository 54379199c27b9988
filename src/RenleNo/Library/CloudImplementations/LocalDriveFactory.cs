/*
 * Uses a local or network folder as the storage target. The folder and credentials the user enters
 * in a login dialog are serialized and serve as the token. Create deserializes them and builds a
 * LocalDriveCloud, and RefreshToken returns null.
 */
namespace RenleNo.Library.CloudImplementations
{
  using System;
  using System.IO;
  using RenleNo.BLTypes;
  using RenleNo.Client;
  using RenleNo.Storage;
  using RenleNo.Utils;

  public class LocalDriveFactory : CloudFactory
  {
    private ILoginInput loginInput_;
    private ILog logger_;

    public LocalDriveFactory(ILog logger, ILoginInput loginInput)
    {
      loginInput_ = loginInput;
      logger_ = logger;
    }

    #region CloudFactory Members

    public CloudType CloudType
    {
      get { return CloudType.LocalDrive; }
    }

    public TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null)
    {
      LocalDriveSettings local = null;
      // The dialog runs through InvokeUI, and its result is read from the captured variable once
      // that call returns.
      ThreadManager.Instance.InvokeUI(delegate()
      {
          local = loginInput_.ShowLoginInput();
      });

      if (local == null)
      {
        return new TokenAsStreamWrapper(null, AppOrCloudInitializationResult.CancelRequested);
      }

      return new TokenAsStreamWrapper(
        Tools.SerializeToStream(
          local));
    }

    public CloudWrapper Create(Stream tokenStream, TokenManager tokenManager)
    {
      logger_.Log(string.Format("LocalDriveFactory.Create: deserializing token..."));

      tokenStream.Seek(0, SeekOrigin.Begin);
      LocalDriveSettings localDriveSettings = null;

      Cloud cloud;
      try
      {
        localDriveSettings = Tools
          .DeserializeFromStream<LocalDriveSettings>(tokenStream);
        // The cloud is built inside the try. If the folder cannot be written to and connecting
        // with the stored credentials also fails, the LocalDriveCloud constructor throws, and the
        // token is reported as TokenIsCorrupted.
        cloud = new LocalDriveCloud(localDriveSettings, this.logger_);
      }
      catch (Exception ex)
      {
        logger_.Log(string.Format(
          "LocalDriveFactory.Create: error {0} {1}",
          ex.GetType().Name, ex.Message));

        return new CloudWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);
      }

      return new CloudWrapper(cloud);
    }

    public TokenWrapper RefreshToken(
      TokenBase token,
      TokenManager tokenManager,
      FormPosition callingFormPosition = null)
    { 
      return null;
    }

    #endregion // CloudFactory Members
  }
}
