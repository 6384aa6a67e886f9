using NetSparkleUpdater.Interfaces;

namespace FenleNex.Win.SharedDependencies.UpdateController.Interfaces
{
    /// <summary>
    /// The update UI an IUpdateUIFactory makes; the controller hands it to the updater as its UI factory.
    /// </summary>
    public interface IUpdateUI : IUIFactory
    {
    }
}
