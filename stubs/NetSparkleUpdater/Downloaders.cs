// Stand-in for NetSparkleUpdater's app cast downloaders: the local-file one the update controller names, and the
// default one that fetches an http, https or file URL.
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.Downloaders
{
    /// <summary>Reads the app cast "URL" as a local file: a path or a file URL.</summary>
    public class LocalFileAppCastDownloader : IAppCastDataDownloader
    {
        public async Task<string?> DownloadAndGetAppCastDataAsync(string url)
        {
            return await File.ReadAllTextAsync(new Uri(url).LocalPath);
        }
    }

    internal class WebAppCastDownloader : IAppCastDataDownloader
    {
        public async Task<string?> DownloadAndGetAppCastDataAsync(string url)
        {
            if (new Uri(url).IsFile)
            {
                return await new LocalFileAppCastDownloader().DownloadAndGetAppCastDataAsync(url);
            }
            using var client = new HttpClient();
            return await client.GetStringAsync(url);
        }
    }
}
