/*
 * Holds a set of print options and turns them into a WebView2 CoreWebView2PrintSettings object
 * made by the given environment. The four margins and the margin type stay linked in both
 * directions. Setting any margin re-derives the type from all four values. Setting a preset type
 * overwrites all four margins. Because of this link, the order of assignment matters: whichever of
 * the margins or the type is set last decides the final state.
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace FenleNex.Win.SharedDependencies.Utilities.PDF
{
    public class PdfPrintSettings
    {
        private PdfPrintOrientation _orientation;
        private double _scaleFactor;
        private double _pageWidth;
        private double _pageHeight;
        private double _marginTop;
        private double _marginBottom;
        private double _marginLeft;
        private double _marginRight;
        /// <summary>
        /// Derived from the four margin fields by ResolveMarginType whenever a margin setter runs,
        /// so it is only independent when assigned directly through MarginType.
        /// </summary>
        private MarginType _marginType;
        private bool _shouldPrintBackgrounds;
        private bool _shouldPrintHeaderAndFooter;
        private bool _shouldPrintSelectionOnly;
        private string? _headerTitle;
        private string? _footerUri;
        private string _pageRanges;
        private int _copies;
        private int _pagesPerSide;

        /// <summary>
        /// Defaults are a Landscape page of 8.5 by 11 with 0.4 margins. While the margins are set
        /// one by one the type passes through Custom, for example 0.4/0/0/0 after MarginTop, and
        /// reaches Default once the fourth margin is 0.4.
        /// </summary>
        public PdfPrintSettings()
        {
            Orientation = PdfPrintOrientation.Landscape;
            ScaleFactor = 1;
            PageWidth = 8.5;
            PageHeight = 11.0;
            MarginTop = .4;
            MarginBottom = .4;
            MarginLeft = .4;
            MarginRight = .4;
            // Resolves to the same 0.4 margins already set, so it restates Default rather than
            // changing the margins.
            MarginType = MarginType.Default;
            ShouldPrintBackgrounds = false;
            ShouldPrintHeaderAndFooter = false;
            ShouldPrintSelectionOnly = false;
            HeaderTitle = null;
            FooterUri = null;
            PageRanges = string.Empty;
            Copies = 1;
            PagesPerSide = 1;
        }

        /// <summary>
        /// Each property carries both a Newtonsoft.Json and a System.Text.Json name attribute, so
        /// either serializer reads and writes the same camelCase keys.
        /// </summary>
        [JsonProperty("orientation")]
        [JsonPropertyName("orientation")]
        public PdfPrintOrientation Orientation
        {
            get => _orientation;
            set => _orientation = value;
        }

        [JsonProperty("scaleFactor")]
        [JsonPropertyName("scaleFactor")]
        public double ScaleFactor
        {
            get => _scaleFactor;
            set => _scaleFactor = value;
        }

        [JsonProperty("pageWidth")]
        [JsonPropertyName("pageWidth")]
        public double PageWidth
        {
            get => _pageWidth;
            set => _pageWidth = value;
        }

        [JsonProperty("pageHeight")]
        [JsonPropertyName("pageHeight")]
        public double PageHeight
        {
            get => _pageHeight;
            set => _pageHeight = value;
        }

        [JsonProperty("marginTop")]
        [JsonPropertyName("marginTop")]
        public double MarginTop
        {
            get => _marginTop;
            // Each margin setter re-derives the type. Setting MarginTop to 0.2 while the others
            // stay 0.4 yields Custom. Setting the remaining three to 0.2 afterwards yields Narrow.
            set
            {
                _marginTop = value;
                _marginType = ResolveMarginType();
            }
        }

        [JsonProperty("marginBottom")]
        [JsonPropertyName("marginBottom")]
        public double MarginBottom
        {
            get => _marginBottom;
            set
            {
                _marginBottom = value;
                _marginType = ResolveMarginType();
            }
        }

        [JsonProperty("marginLeft")]
        [JsonPropertyName("marginLeft")]
        public double MarginLeft
        {
            get => _marginLeft;
            set
            {
                _marginLeft = value;
                _marginType = ResolveMarginType();
            }
        }

        [JsonProperty("marginRight")]
        [JsonPropertyName("marginRight")]
        public double MarginRight
        {
            get => _marginRight;
            set
            {
                _marginRight = value;
                _marginType = ResolveMarginType();
            }
        }

        [JsonProperty("marginType")]
        [JsonPropertyName("marginType")]
        public MarginType MarginType
        {
            get => _marginType;
            // Assigning a preset here overwrites all four margins. A deserializer that meets
            // "marginType" after the margin keys therefore replaces them, while margin keys read
            // afterwards re-derive the type.
            set
            {
                // Stored before the switch, so an unrecognised or Custom value is kept as given
                // even though the margins are left alone.
                _marginType = value;

                double? margin;
                switch (value)
                {
                    case MarginType.Default:
                        margin = 0.4;
                        break;
                    case MarginType.None:
                        margin = 0;
                        break;
                    case MarginType.Narrow:
                        margin = 0.2;
                        break;
                    case MarginType.Wide:
                        margin = 0.6;
                        break;
                    // Custom and any other unlisted value reach this branch, leaving the current
                    // margins untouched. Setting Custom therefore keeps whatever margins exist.
                    default:
                        margin = null;
                        break;
                }

                // The four margins are written to their fields directly rather than through their
                // setters, so ResolveMarginType is not run and cannot replace the type just
                // stored.
                if (margin.HasValue)
                {
                    _marginTop = margin.Value;
                    _marginBottom = margin.Value;
                    _marginLeft = margin.Value;
                    _marginRight = margin.Value;
                }
            }
        }

        [JsonProperty("shouldPrintBackgrounds")]
        [JsonPropertyName("shouldPrintBackgrounds")]
        public bool ShouldPrintBackgrounds
        {
            get => _shouldPrintBackgrounds;
            set => _shouldPrintBackgrounds = value;
        }

        [JsonProperty("shouldPrintHeaderAndFooter")]
        [JsonPropertyName("shouldPrintHeaderAndFooter")]
        public bool ShouldPrintHeaderAndFooter
        {
            get => _shouldPrintHeaderAndFooter;
            set => _shouldPrintHeaderAndFooter = value;
        }

        [JsonProperty("shouldPrintSelectionOnly")]
        [JsonPropertyName("shouldPrintSelectionOnly")]
        public bool ShouldPrintSelectionOnly
        {
            get => _shouldPrintSelectionOnly;
            set => _shouldPrintSelectionOnly = value;
        }

        [JsonProperty("headerTitle")]
        [JsonPropertyName("headerTitle")]
        public string? HeaderTitle
        {
            get => _headerTitle;
            set => _headerTitle = value;
        }

        [JsonProperty("footerUri")]
        [JsonPropertyName("footerUri")]
        public string? FooterUri
        {
            get => _footerUri;
            set => _footerUri = value;
        }

        [JsonProperty("pageRanges")]
        [JsonPropertyName("pageRanges")]
        public string PageRanges
        {
            get => _pageRanges;
            set => _pageRanges = value;
        }

        [JsonProperty("copies")]
        [JsonPropertyName("copies")]
        public int Copies
        {
            get => _copies;
            set => _copies = value;
        }

        [JsonProperty("pagesPerSide")]
        [JsonPropertyName("pagesPerSide")]
        public int PagesPerSide
        {
            get => _pagesPerSide;
            set => _pagesPerSide = value;
        }

        /// <summary>
        /// Maps the four margins back to a preset only when all four are exactly equal to that
        /// preset's value. The checks use exact double equality, so 0.4 read from a literal or JSON
        /// matches, while a value computed to something slightly different falls through to Custom.
        /// </summary>
        private MarginType ResolveMarginType()
        {
            double top = _marginTop;
            double bottom = _marginBottom;
            double left = _marginLeft;
            double right = _marginRight;

            if (top == 0 && bottom == 0 && left == 0 && right == 0)
                return MarginType.None;
            if (top == 0.4 && bottom == 0.4 && left == 0.4 && right == 0.4)
                return MarginType.Default;
            if (top == 0.2 && bottom == 0.2 && left == 0.2 && right == 0.2)
                return MarginType.Narrow;
            if (top == 0.6 && bottom == 0.6 && left == 0.6 && right == 0.6)
                return MarginType.Wide;

            // Reached for mixed margins such as 0.4/0.4/0.2/0.4, or for any uniform value that is
            // not a preset, such as 0.3 on all sides.
            return MarginType.Custom;
        }

        /// <summary>
        /// Copies every property except MarginType, which WebView2 does not take; only the four
        /// margin values are sent.
        /// </summary>
        public CoreWebView2PrintSettings ToCoreWebView2PrintSettings(CoreWebView2Environment environment)
        {
            // The environment creates the settings object, so the result belongs to that
            // environment's WebView2 instance.
            var settings = environment.CreatePrintSettings();

            // The cast converts by numeric value, so the result depends on PdfPrintOrientation's
            // members having the same underlying numbers as CoreWebView2PrintOrientation.
            settings.Orientation = (CoreWebView2PrintOrientation)this.Orientation;
            settings.ScaleFactor = this.ScaleFactor;
            settings.PageWidth = this.PageWidth;
            settings.PageHeight = this.PageHeight;
            settings.MarginTop = this.MarginTop;
            settings.MarginBottom = this.MarginBottom;
            settings.MarginLeft = this.MarginLeft;
            settings.MarginRight = this.MarginRight;
            settings.ShouldPrintBackgrounds = this.ShouldPrintBackgrounds;
            settings.ShouldPrintHeaderAndFooter = this.ShouldPrintHeaderAndFooter;
            settings.ShouldPrintSelectionOnly = this.ShouldPrintSelectionOnly;
            // Null header and footer values become empty strings. PageRanges has no such
            // substitution and is passed exactly as stored, which is empty by default.
            settings.HeaderTitle = this.HeaderTitle ?? string.Empty;
            settings.FooterUri = this.FooterUri ?? string.Empty;
            settings.PageRanges = this.PageRanges;
            settings.Copies = this.Copies;
            settings.PagesPerSide = this.PagesPerSide;

            return settings;
        }
    }
}
