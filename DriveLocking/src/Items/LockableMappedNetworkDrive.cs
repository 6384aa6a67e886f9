using DriveLocking.BaseClasses;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using System.IO;

namespace DriveLocking.Items
{
    public class LockableMappedNetworkDrive : VolumeAbstractBase
    {
        public override string Mapping => NetworkPathHelper.GetUncPath(DriveLetter.TrimEnd('\\'));

        public LockableMappedNetworkDrive(string driveLetter) : base(driveLetter)
        {
            string networkpath = "\\" + NetworkPathHelper.GetUncPath(driveLetter.TrimEnd('\\')).TrimStart('\\');
            Label = System.IO.Path.GetFileName(networkpath);
            Path = networkpath;
        }
    }
}
