/*
 * Hosts a WebView2 page with a spinner laid over it, and hands chosen URI schemes to the operating
 * system instead of the browser. InitAsync must be awaited before CoreWebView2 is used. It stores
 * the protocol prefixes, builds an environment whose user data lives under the given cache path,
 * hooks external-scheme launches, and turns off the status bar, context menus, zoom, dev tools,
 * autofill and the built-in error page. The SpinnerColor dependency property passes each new brush
 * on to the embedded Spinner.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public partial class Browser : UserControl
{
    public static readonly DependencyProperty SpinnerColorProperty = DependencyProperty.Register(
        nameof(SpinnerColor),
        typeof(SolidColorBrush),
        typeof(Browser),
        new PropertyMetadata(Brushes.Black, OnSpinnerColorChanged));

    public SolidColorBrush SpinnerColor
    {
        get { return (SolidColorBrush)GetValue(SpinnerColorProperty); }
        set { SetValue(SpinnerColorProperty, value); }
    }

    private static void OnSpinnerColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Browser browser)
        {
            // The property takes only a SolidColorBrush, the one kind the Spinner accepts.
            browser.Spinner.SpinnerColor = (SolidColorBrush)e.NewValue;
        }
    }
    
    private string[] _urlProtocols;
    private string _cachePath;

    public Microsoft.Web.WebView2.Wpf.WebView2 WebView2 => WebView;

    public Browser()
    {
        InitializeComponent();
    }

    public async Task InitAsync(string cachePath, string[] urlProtocols = null)
    {
        _urlProtocols = urlProtocols;
        _cachePath = cachePath;

        CoreWebView2EnvironmentOptions options = new();
        CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, _cachePath, options);
        await WebView.EnsureCoreWebView2Async(env);

        WebView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
        WebView.CoreWebView2.LaunchingExternalUriScheme += CoreWebView2_LaunchingExternalUriScheme;
        // The spinner covers the page only until the first page has loaded.
        WebView.NavigationCompleted += (s, e) => Spinner.Visibility = Visibility.Collapsed;

        WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
        WebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
    
        WebView.CoreWebView2.Settings.IsZoomControlEnabled = false;
        WebView.CoreWebView2.Settings.AreDevToolsEnabled = false;          
        WebView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
        WebView.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;

        // A transparent default background lets the host show through until the page paints.
        WebView.DefaultBackgroundColor = System.Drawing.Color.Transparent;
    }

    void CoreWebView2_LaunchingExternalUriScheme(object sender, CoreWebView2LaunchingExternalUriSchemeEventArgs args)
    {
        // With no prefixes set, the launch is left alone and WebView2 handles it its own way.
        if (_urlProtocols == null) return;
        string url = args.Uri.ToString();
        // The prefix match ignores case, so a prefix of "mailto:" also matches "MAILTO:x". A match
        // cancels WebView2's launch, and the shell then opens the URI with the app registered for
        // its scheme.
        if (_urlProtocols.Any(protocol => url.StartsWith(protocol, StringComparison.InvariantCultureIgnoreCase)))
        {
            args.Cancel = true;
            Process.Start(new ProcessStartInfo
            {
                FileName = args.Uri,
                UseShellExecute = true,
            });
        }
    }
}
