// Stand-in for NetSparkleUpdater's app cast item and its app cast reader: an RSS feed in the Sparkle
// format, one <item> per release, its file in <enclosure url=".." sparkle:version=".."
// sparkle:signature="..">.
using System.Globalization;
using System.Xml.Linq;

namespace NetSparkleUpdater
{
    public class AppCastItem
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string DownloadLink { get; set; }
        /// <summary>Base64 signature of the download file, checked by the signature verifier.</summary>
        public string DownloadSignature { get; set; }
        public string ReleaseNotesLink { get; set; }
        public DateTime PublicationDate { get; set; }
    }
}

namespace NetSparkleUpdater.AppCastHandlers
{
    internal static class AppCastReader
    {
        private static readonly XNamespace Sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

        /// <summary>Every item of the feed, newest version first.</summary>
        public static List<AppCastItem> Read(string appCast)
        {
            return XDocument.Parse(appCast).Descendants("item").Select(item =>
            {
                XElement? enclosure = item.Element("enclosure");
                string? pubDate = (string?)item.Element("pubDate");
                return new AppCastItem
                {
                    Title = (string?)item.Element("title") ?? string.Empty,
                    Version = (string?)enclosure?.Attribute(Sparkle + "version") ?? (string?)item.Element(Sparkle + "version"),
                    DownloadLink = (string?)enclosure?.Attribute("url"),
                    DownloadSignature = (string?)enclosure?.Attribute(Sparkle + "signature"),
                    ReleaseNotesLink = (string?)item.Element(Sparkle + "releaseNotesLink"),
                    PublicationDate = pubDate == null ? DateTime.MinValue : DateTime.Parse(pubDate, CultureInfo.InvariantCulture)
                };
            }).OrderByDescending(x => System.Version.Parse(x.Version)).ToList();
        }
    }
}
