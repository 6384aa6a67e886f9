using DriveLocking.BaseClasses;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using System.IO;

namespace DriveLocking.Items
{
    public class LockableMappedNetworkDrive : VolumeAbstractBase
    {
        public override string Mapping => NetworkPathHelper.GetNetworkPath(DriveLetter);

        public LockableMappedNetworkDrive(string driveLetter) : base(driveLetter)
        {
            string networkpath = "\\" + NetworkPathHelper.GetNetworkPath(driveLetter).TrimStart('\\');
            Label = System.IO.Path.GetFileName(networkpath);
            Path = networkpath;
        }
    }
}
