using DriveLocking.BaseClasses;
using DriveLocking.Interfaces;
using Workspaces.Helper;

namespace DriveLocking.Items
{
    public class LucidLinkFilespace : VolumeAbstractBase, ICloudStorage
    {
        public bool IsAllowed { get; private set; }
        public override string Mapping => SubstHelper.IsSubstDrive(DriveLetter[0]) ? SubstHelper.GetLocalDriveMapping(DriveLetter[0]) : string.Empty;


        public LucidLinkFilespace(string driveLetter, string volumeLabel) : base(driveLetter, volumeLabel)
        {
        }

        public void SetAllowed(bool isAllowed)
        {
            IsAllowed = isAllowed;
        }
    }
}
