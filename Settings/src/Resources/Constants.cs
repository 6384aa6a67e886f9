namespace Resources
{
    public static class Constants
    {
        /// <summary>
        /// The program's web page, opened from the About dialog.
        /// </summary>
        public const string WEBSITE_APP = "https://www.vendor.example/ixveno";
    }
}
