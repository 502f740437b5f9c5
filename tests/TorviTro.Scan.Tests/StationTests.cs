/*
 * Checks two things. First, that the settings file round-trips through ScanConfigUtil into the
 * static ScanConfigParam values. Second, that PanelRecordViewModel pages the static
 * ScanWorkingParam.ScannedInfos list. Both tests reset the shared static state they read, since
 * that state lives on between tests.
 */
using System;
using System.IO;
using System.Linq;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.ViewModels;
using Xunit;

namespace TorviTro.Scan.Tests
{
    public class StationTests
    {
        [Fact]
        public void SettingsFileIsLoadedAndAChangedValueSurvivesSaveAndLoad()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, "{\"ScanModel\":4,\"PlatId\":\"P9\",\"WeightLimits\":\"0.1-30\",\"RemindSize\":[300,200],"
                                    + "\"Tcp\":{\"ServerIp\":\"127.0.0.1\",\"ServerPort\":9100,\"Reconnection\":true}}");
            try
            {
                // Clearing these first means the assertions below can only pass if Load sets them;
                // the file has no Ftp section, yet a non-null Ftp is expected.
                ScanConfigParam.IsSynced = false;
                ScanConfigParam.Ftp = null;
                ScanConfigUtil.Load(path);
                Assert.True(ScanConfigParam.IsSynced);
                Assert.Equal(ScanModelEnum.Scan4, ScanConfigParam.ScanModel);
                Assert.Equal("P9", ScanConfigParam.PlatId);
                Assert.Equal(new[] { 300, 200 }, ScanConfigParam.RemindSize);
                Assert.Equal(9100, ScanConfigParam.Tcp.ServerPort);
                Assert.NotNull(ScanConfigParam.Ftp);

                // As PanelSetting submits: values set, then the update flag.
                ScanConfigParam.PlatId = "P10";
                ScanConfigParam.Tcp.ServerPort = 9200;
                ScanConfigParam.Ftp.PicBasePath = "Pic/{plat}";
                ScanConfigParam.VolumeDeviceType = VolumeDeviceTypeEnum.Hk;
                ScanConfigParam.IsConfigUpdate = true;
                ScanConfigUtil.Save(path);

                // Blanking these values makes the reload, not leftover memory, responsible for
                // restoring them.
                ScanConfigParam.PlatId = null;
                ScanConfigParam.Tcp = null;
                ScanConfigParam.VolumeDeviceType = VolumeDeviceTypeEnum.Local;
                ScanConfigUtil.Load(path);
                Assert.Equal("P10", ScanConfigParam.PlatId);
                Assert.Equal(9200, ScanConfigParam.Tcp.ServerPort);
                Assert.Equal("Pic/{plat}", ScanConfigParam.Ftp.PicBasePath);
                Assert.Equal(VolumeDeviceTypeEnum.Hk, ScanConfigParam.VolumeDeviceType);
                // WeightLimits was never changed in memory, so this shows Save kept a value that
                // came from the original file.
                Assert.Equal("0.1-30", ScanConfigParam.WeightLimits);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RecordPagesHoldFifteenNewestFirst()
        {
            var start = new DateTime(2026, 1, 1);
            ScanWorkingParam.ScannedInfos.Clear();
            // Builds 31 records with receive times at minutes 0 through 30, so P30 is the newest
            // and P0 the oldest.
            ScanWorkingParam.ScannedInfos.AddRange(Enumerable.Range(0, 31).Select(i => new PacketInfo { Barcode = "P" + i, ReceiveTime = start.AddMinutes(i) }));
            var viewModel = new PanelRecordViewModel();

            viewModel.PageUpdated(1);
            // 31 records at 15 per page gives pages of 15, 15 and 1, so three pages.
            Assert.Equal(3, viewModel.PageCount);
            Assert.Equal(15, viewModel.DataList.Count);
            Assert.Equal("P30", viewModel.DataList[0].Barcode);

            viewModel.PageUpdated(3);
            // Page three holds only what is left after 30 records, the single oldest one, P0.
            Assert.Equal("P0", Assert.Single(viewModel.DataList).Barcode);
        }
    }
}
