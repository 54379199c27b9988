/*
 * Tracks this installation's activation and license against a remote licensing service, caching
 * both as JSON files in the app data folder. CheckLicense is the main path: it loads or registers
 * the activation, optionally refreshes it, derives a trial expiry from it, then loads or fetches
 * the license for the first active license key and fills a LicensingContext. ActivateLicense binds
 * a key to the stored activation, so it needs an activation saved by CheckLicense first. The
 * network helpers return null on web failures, and the refresh steps in CheckLicense keep the
 * cached data when that happens.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;

namespace CloudClipboard.Infrastructure
{
    public class LicensingManager
    {
        /// <summary>
        /// Shared instance; the class has no instance fields, so all persistent state lives in the
        /// two files.
        /// </summary>
        public static readonly LicensingManager Instance = new LicensingManager();

        private const string ServiceUrlBase = @"http://privatix.example/AppLicenses/";

        /// <summary>
        /// The relative path and query are appended to ServiceUrlBase as given; only WebException
        /// is caught and mapped to null, so any other exception reaches the caller.
        /// </summary>
        protected string GetJson(string pathAndQuery)
        {
            try
            {
                string requestUrl = ServiceUrlBase + pathAndQuery;

                using (WebClient client = new WebClient())
                {
                    string json = client.DownloadString(requestUrl);
                    return json;
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the body as a string and returns the response text, or null on a WebException;
        /// both callers pass an empty body and carry their data in the query string.
        /// </summary>
        protected string PostJson(string pathAndQuery, string json)
        {
            try
            {
                string requestUrl = ServiceUrlBase + pathAndQuery;

                using (WebClient client = new WebClient())
                {
                    string resultJson = client.UploadString(requestUrl, json);
                    return resultJson;
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Both file paths are recomputed on every access through AppPathManager, so they follow
        /// whatever app data location it resolves at that moment.
        /// </summary>
        protected string CurrentActivationFilePath
        {
            get
            {
                var filePath = AppPathManager.Instance.NavigateAppDataPath("activation.dat");
                return filePath;
            }
        }

        protected string CurrentLicenseFilePath
        {
            get
            {
                var filePath = AppPathManager.Instance.NavigateAppDataPath("license.dat");
                return filePath;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or an IOException occurs while reading; malformed
        /// JSON is not caught here and its exception goes to the caller.
        /// </summary>
        protected AppLicenseDTO LoadCurrentLicense()
        {
            if (!File.Exists(CurrentLicenseFilePath))
                return null;

            AppLicenseDTO license = null;

            try
            {
                string json = File.ReadAllText(CurrentLicenseFilePath);
                license = JsonConvert.DeserializeObject<AppLicenseDTO>(json);
                return license;
            }
            catch (IOException) { }

            return license;
        }

        /// <summary>
        /// Overwrites the whole file; a null license is written as the JSON text null, which loads
        /// back as null.
        /// </summary>
        protected void SaveCurrentLicense(AppLicenseDTO license)
        {
            string json = JsonConvert.SerializeObject(license);
            File.WriteAllText(CurrentLicenseFilePath, json);
        }

        /// <summary>
        /// Same contract as LoadCurrentLicense: null for a missing file or an IOException, an
        /// exception for malformed JSON.
        /// </summary>
        protected AppUserActivationDTO LoadCurrentActivation()
        {
            if (!File.Exists(CurrentActivationFilePath))
                return null;

            AppUserActivationDTO license = null;

            try
            {
                string json = File.ReadAllText(CurrentActivationFilePath);
                license = JsonConvert.DeserializeObject<AppUserActivationDTO>(json);
                return license;
            }
            catch (IOException) { }

            return license;
        }

        protected void SaveCurrentActivation(AppUserActivationDTO license)
        {
            string json = JsonConvert.SerializeObject(license);
            File.WriteAllText(CurrentActivationFilePath, json);
        }

        /// <summary>
        /// Registers licenseKey against the stored activation and caches the returned license; any
        /// failure, such as no stored activation or a null service response reaching the
        /// deserializer, lands in the catch and returns false.
        /// </summary>
        public bool ActivateLicense(string licenseKey)
        {
            var appActivation = LoadCurrentActivation();

            try
            {
                string json = PostJson($"ActivateUserAppLicense?appGuid={appActivation.AppUserActivationId}&licenseKey={licenseKey}", string.Empty);
                AppLicenseDTO license = JsonConvert.DeserializeObject<AppLicenseDTO>(json);
                SaveCurrentLicense(license);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the local file only; no network access.
        /// </summary>
        public AppUserActivationDTO GetCurrentActivation()
        {
            AppUserActivationDTO activation = LoadCurrentActivation();
            return activation;
        }

        public AppLicenseDTO GetCurrentLicense()
        {
            AppLicenseDTO license = LoadCurrentLicense();
            return license;
        }

        /// <summary>
        /// With caching true the local files are trusted where they exist; with false the
        /// activation and license are re-read from the service when a connectivity probe succeeds.
        /// </summary>
        public LicensingContext CheckLicense(bool caching = true)
        {
            // When caching is true the probe is skipped and isOnline is simply true, so a missing
            // license file still triggers a fetch without checking the connection first.
            bool isOnline = caching || (InternetConnection.CheckAvailable());

            var context = new LicensingContext();
            context.IsTrial = true;
            context.ExpiredOn = DateTime.Now;

            AppUserActivationDTO activation = LoadCurrentActivation();

            // First run, or an activation without an id: register a new random GUID with the
            // current user and machine names, then store the service's reply as the activation.
            if (activation == null || string.IsNullOrEmpty(activation.AppUserActivationId))
            {
                Guid newGuid = Guid.NewGuid();
                string newGuidText = newGuid.ToString();

                string json = PostJson($"ActivateUserApp?appGuid={newGuidText}&userName={Environment.UserName}&machineName={Environment.MachineName}&appType=CloudClipboard", string.Empty);
                activation = JsonConvert.DeserializeObject<AppUserActivationDTO>(json);

                SaveCurrentActivation(activation);
            }
            else if (!caching)
            {
                if (isOnline)
                {
                    string json = GetJson($"GetAppUserActivation?appGuid={activation.AppUserActivationId}");
                    // A failed request returns null, so the locally loaded activation is kept.
                    if (json != null)
                    {
                        activation = JsonConvert.DeserializeObject<AppUserActivationDTO>(json);
                        SaveCurrentActivation(activation);
                    }
                }
            }

            context.ActivationId = activation.AppUserActivationId;

            context.IsTrial = true;
            // The trial runs 30 days from activation: activated at 09:00 on day 1, it expires at
            // 09:00 on day 31. This stays the result whenever no license is found below.
            context.ExpiredOn = activation.ActivatedOn.AddDays(30);

            // Only the first active entry is used; any further active entries are ignored.
            if (activation.ActivatedLicenses != null &&
                activation.ActivatedLicenses.Any(l => l.IsActiveLicense))
            {
                var activatedLicense = activation.ActivatedLicenses.First(l => l.IsActiveLicense);
                string licenseKey = activatedLicense.LicenseKey;

                AppLicenseDTO license = LoadCurrentLicense();

                // The license is fetched when none is cached or when caching is off.
                if (license == null || !caching)
                {
                    if (isOnline)
                    {
                        string json = GetJson($"GetLicense?licenseKey={licenseKey}");
                        if (json != null)
                        {
                            license = JsonConvert.DeserializeObject<AppLicenseDTO>(json);
                            SaveCurrentLicense(license);
                        }
                    }
                }

                // No license could be loaded or fetched: return the trial context, which still
                // carries the activation id and the 30-day expiry.
                if (license == null) return context;

                context.LicenseKey = license.LicenseKey;
                context.IsTrial = false;
                // The license must have ExpiredOn set; .Value throws InvalidOperationException
                // when it is null.
                context.ExpiredOn = license.ExpiredOn.Value;
                context.LicensedTo = license.LicensedTo;
            }

            return context;
        }
    }

    /// <summary>
    /// Shape of a license as returned by the service and stored in license.dat; Json.NET fills
    /// these properties from the service JSON by name.
    /// </summary>
    public class AppLicenseDTO
    {
        public string LicenseKey { get; set; }
        public DateTime InsertedOn { get; set; }
        public string TargetApp { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public DateTime? IssuedOn { get; set; }
        public DateTime? ExpiredOn { get; set; }
        public string LicensedTo { get; set; }
        public int MaxUserActivations { get; set; }
        public string Memo { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Activation record as returned by the service and stored in activation.dat; ActivatedOn
    /// anchors the trial period and ActivatedLicenses lists the keys bound to it.
    /// </summary>
    public class AppUserActivationDTO
    {
        public string AppUserActivationId { get; set; }
        public DateTime InsertedOn { get; set; }
        public string AppType { get; set; }
        public string UserName { get; set; }
        public string MachineName { get; set; }
        public DateTime ActivatedOn { get; set; }
        public bool IsEnabled { get; set; }
        public string Memo { get; set; }
        public AppUserActivatedLicense[] ActivatedLicenses { get; set; }
    }

    public class AppUserActivatedLicense
    {
        public string LicenseKey { get; set; }
        public string AppUserActivationId { get; set; }
        public DateTime InsertedOn { get; set; }
        public bool IsActiveLicense { get; set; }
    }

    /// <summary>
    /// Result of CheckLicense; IsExpired is evaluated against the clock on each read, so a held
    /// context can turn from unexpired to expired.
    /// </summary>
    public class LicensingContext
    {
        public string LicenseKey { get; set; }
        public string LicensedTo { get; set; }
        public string ActivationId { get; set; }
        public DateTime ExpiredOn { get; set; }
        public bool IsExpired
        {
            get
            {
                return ExpiredOn < DateTime.Now;
            }
        }
        public bool IsTrial { get; set; }
    }

    [Serializable]
    public class LicenseInfo
    {
        public bool IsValid { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime IssuedDate { get; set; }
    }

    [Serializable]
    public class TrialLicenseInfo : LicenseInfo
    {

    }

    [Serializable]
    public class PaidLicenseInfo : LicenseInfo
    {
        public string LicenseKey { get; set; }

        public string LicensedTo { get; set; }
    }
}
