using NetSparkleUpdater;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public partial class CustomSparkleUpdater : SparkleUpdater
    {
    }
}
