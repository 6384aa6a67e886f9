using DriveLocking.BaseClasses;
using Workspaces.Helper;

namespace DriveLocking.Items
{
    public class NonLockableFixedDrive : VolumeAbstractBase
    {
        public override string Mapping => SubstHelper.IsSubstDrive(DriveLetter[0]) ? SubstHelper.GetLocalDriveMapping(DriveLetter[0]) : string.Empty;

        public NonLockableFixedDrive(string driveLetter) : base(driveLetter)
        {
        }
    }
}
