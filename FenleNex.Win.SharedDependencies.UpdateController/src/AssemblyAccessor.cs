using System.Reflection;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    /// <summary>
    /// The assembly is fetched once, when an instance is created, and is not changed afterwards.
    /// </summary>
    internal class AssemblyAccessor : NetSparkleUpdater.Interfaces.IAssemblyAccessor
    {
        /// <summary>
        /// Read by every property below: the entry assembly, whose version the controller compares.
        /// </summary>
        private Assembly _assembly = Assembly.GetEntryAssembly();

        public string? AssemblyCopyright
        {
            // Each getter looks up the attribute again on every read. The null-conditional returns
            // null when the attribute is absent instead of throwing.
            get { return this._assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright; }
        }

        public string? AssemblyTitle
        {
            get { return this._assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title; }
        }

        public string? AssemblyProduct
        {
            get { return this._assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product; }
        }

        public string? AssemblyDescription
        {
            get { return this._assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description; }
        }

        public string? AssemblyCompany
        {
            get { return this._assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company; }
        }
    }
}
