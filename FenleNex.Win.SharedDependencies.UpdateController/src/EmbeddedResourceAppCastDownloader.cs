/*
 * Supplies appcast text to NetSparkleUpdater from resources embedded in this assembly instead of
 * downloading it. Both download methods map the URL to a manifest resource through
 * GetResourceStream, read the whole stream as text and dispose the stream and reader afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    internal class EmbeddedResourceAppCastDownloader : NetSparkleUpdater.Interfaces.IAppCastDataDownloader
    {
        public string DownloadAndGetAppCastData(string url)
        {
            using Stream resourceStream = this.GetResourceStream(url);
            using var reader = new StreamReader(resourceStream);
            return reader.ReadToEnd();
        }

        public async Task<string?> DownloadAndGetAppCastDataAsync(string url)
        {
            using Stream resourceStream = this.GetResourceStream(url);
            using var reader = new StreamReader(resourceStream);
            return await reader.ReadToEndAsync();
        }

        public Encoding GetAppCastEncoding()
        {
            // This matches the UTF-8 default of the StreamReader used by both download methods.
            return Encoding.UTF8;
        }

        private Stream GetResourceStream(string url)
        {
            string fileName = Path.GetFileName(new Uri(url).AbsolutePath);
            if (!string.IsNullOrEmpty(fileName))
            {
                string resourceName = $"{typeof(EmbeddedResourceAppCastDownloader).Name}.{fileName}";

                Assembly thisAssembly = typeof(EmbeddedResourceAppCastDownloader).Assembly;
                Stream? resourceStream = thisAssembly.GetManifestResourceStream(resourceName);
                if (resourceStream != null) return resourceStream;
            }
            // This is reached when the path ends in a slash (empty file name) or when no resource
            // has the built name.
            throw new Exception($"Invalid resource names. url: {url}");
        }
    }
}
