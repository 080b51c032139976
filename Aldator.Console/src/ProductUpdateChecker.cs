using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Aldator.Console
{
    /// <summary>The outcome of an update check: whether a newer version is offered, and its description.</summary>
    public class ProductUpdateCheckResult
    {
        public ProductVersionStatus VersionStatus { get; set; }
        public Version LatestVersion { get; set; }
        public string UpdateInfoHtml { get; set; }
        public Exception Error { get; set; }
    }

    /// <summary>
    /// Asks the update service (the UpdateCheckUrl setting) for the latest product version: a GET of
    /// {url}?version={this console's version}, answered by the version as text on the first line. A newer
    /// version is an update; with UpdateInterest.MaintenanceReleasesOnly only one of the same major version counts.
    /// </summary>
    public class ProductUpdateChecker
    {
        private readonly Config _config;

        public ProductUpdateChecker(Config config)
        {
            _config = config;
        }

        /// <summary>The installed product's version (as the update dialog shows it).</summary>
        public static Version CurrentVersion => Sydavan.ClientMgt.Library.Version;

        public IAsyncResult BeginCheck(AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(_ => Check(), state);
            if (callback != null) task.ContinueWith(t => callback(t));
            return task;
        }

        public ProductUpdateCheckResult EndCheck(IAsyncResult asyncResult)
        {
            return ((Task<ProductUpdateCheckResult>)asyncResult).Result;
        }

        public ProductUpdateCheckResult Check()
        {
            try
            {
                var current = CurrentVersion;
                var request = WebRequest.Create(_config.UpdateCheckUrl + "?version=" + Uri.EscapeDataString(current.ToString()));
                request.Timeout = 15000;
                string line;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    line = (reader.ReadLine() ?? "").Trim();

                var latest = new Version(line);
                bool newer = latest > current;
                if (newer && _config.UpdateInterest == UpdateInterest.MaintenanceReleasesOnly)
                    newer = latest.Major == current.Major;

                return new ProductUpdateCheckResult
                {
                    VersionStatus = newer ? ProductVersionStatus.UpdateAvailable : ProductVersionStatus.UpToDate,
                    LatestVersion = latest,
                    UpdateInfoHtml = newer ? string.Format(Properties.Resources.PRODUCT_UPDATE_HTML_TEMPLATE, latest) : null,
                };
            }
            catch (Exception ex)
            {
                return new ProductUpdateCheckResult { VersionStatus = ProductVersionStatus.ErrorDuringCheck, Error = ex };
            }
        }
    }
}
