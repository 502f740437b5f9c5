/*
 * Tracks one disk's total and free size and shows the free share as a whole-number percent. Sync
 * refreshes both sizes from SystemUtil.GetHardDiskInfo for the drive named DiskName.
 */
using TorviTro.Scan.Common.Utils;
using System.Globalization;

namespace TorviTro.Scan.Common.Bean
{
    public class DiskInfo
    {
        public string DiskName { get; set; }
        public float TotalSize { get; set; }
        public float FreeSize { get; set; }

        public float Percent => FreeSize / TotalSize * 100f;
        public string PercentText
        {
            get
            {
                // The whole-number percent, e.g. 45.678 shows as "45%" and 100 as "100%".
                return ((int)Percent).ToString(CultureInfo.CurrentCulture) + "%";
            }
        }

        public void Sync()
        {
            var drive = SystemUtil.GetHardDiskInfo(DiskName);
            if (drive != null)
            {
                TotalSize = drive.TotalSize;
                FreeSize = drive.TotalFreeSpace;
            }
            else
            {
                // With no drive found, 1 and 0 make Percent 0 instead of the NaN that 0/0 would
                // give.
                TotalSize = 1;
                FreeSize = 0;
            }
        }

    }
}
