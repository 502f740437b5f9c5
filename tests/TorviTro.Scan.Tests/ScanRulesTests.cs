/*
 * Pins the parcel rules in ScanUtil and StrUtil with fixed settings, without any device or
 * network. It covers the weight and volume-or-size limit codes, raising short sides to their lower
 * limits, default volume values, detection of repeated barcodes, splitting out a merchant id and
 * finding a timestamp in a name. Each test sets the static ScanConfigParam or ScanWorkingParam
 * values it reads, because they are shared.
 */
using System;
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Utils;
using TorviTro.Scan.Service.Common;
using Xunit;

namespace TorviTro.Scan.Tests
{
    public class ScanRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Station.Load runs before every test.
        /// </summary>
        public ScanRulesTests()
        {
            Station.Load();
        }

        [Fact]
        public void WeightLimitsRejectBelowAndAboveTheRange()
        {
            ScanConfigParam.WeightLimits = "0.1-50";
            // Below the range gives 1, both bounds count as inside and give 0, and above the range
            // gives 2.
            Assert.Equal(1, ScanUtil.CheckWeightLimits(0.05));
            Assert.Equal(0, ScanUtil.CheckWeightLimits(0.1));
            Assert.Equal(0, ScanUtil.CheckWeightLimits(50));
            Assert.Equal(2, ScanUtil.CheckWeightLimits(60));
            // An empty limit turns the check off, so even 1000 gives 0.
            ScanConfigParam.WeightLimits = "";
            Assert.Equal(0, ScanUtil.CheckWeightLimits(1000));
        }

        [Fact]
        public void OneVolumeRangeChecksTheVolumeAndThreeRangesCheckTheSides()
        {
            // With one range only the fourth argument, the volume, is checked: sides of 500 with a
            // volume of 5 give 1, zero sides with 500 give 0, and 1001 gives 2.
            ScanConfigParam.VolumeLimits = "10-1000";
            Assert.Equal(1, ScanUtil.CheckVolumeOrSizeLimits(500, 500, 500, 5));
            Assert.Equal(0, ScanUtil.CheckVolumeOrSizeLimits(0, 0, 0, 500));
            Assert.Equal(2, ScanUtil.CheckVolumeOrSizeLimits(1, 1, 1, 1001));

            // With three ranges, length, width and height are checked in that order and the volume
            // argument is ignored.
            ScanConfigParam.VolumeLimits = "5-100,5-80,1-60";
            Assert.Equal(0, ScanUtil.CheckVolumeOrSizeLimits(50, 40, 30, 0));
            // A width of 4 falls below 5 and gives 1; below it, a height of 61 exceeds 60 and
            // gives 2.
            Assert.Equal(1, ScanUtil.CheckVolumeOrSizeLimits(50, 4, 30, 0));
            Assert.Equal(2, ScanUtil.CheckVolumeOrSizeLimits(50, 40, 61, 0));
        }

        [Fact]
        public void SmallSidesAreRaisedToTheLowerLimitsAndLargeOnesKept()
        {
            ScanConfigParam.VolumeLimits = "5-100,5-80,1-60";
            double length = 2, width = 90, height = 0.5;
            // Length 2 rises to 5 and height 0.5 rises to 1, while width 90 stays at 90 although
            // it is above 80.
            ScanUtil.AdjustSizeWithinLimits(ref length, ref width, ref height);
            Assert.Equal(new[] { 5.0, 90.0, 1.0 }, new[] { length, width, height });
        }

        /// <summary>
        /// One value fills all four fields; two values fill the sides and then the volume; three
        /// fill the sides and leave the volume at "0"; four fill everything; an empty setting gives
        /// "0" for all.
        /// </summary>
        [Theory]
        [InlineData("5", "5", "5", "5", "5")]
        [InlineData("5,100", "5", "5", "5", "100")]
        [InlineData("3,4,5", "3", "4", "5", "0")]
        [InlineData("3,4,5,60", "3", "4", "5", "60")]
        [InlineData("", "0", "0", "0", "0")]
        public void DefaultVolumeValueFillsSidesAndVolume(string setting, string length, string width, string height, string volume)
        {
            ScanConfigParam.DefaultVolumeValue = setting;
            var packet = new PacketInfo();
            ScanUtil.DoVolumeDefaultValue(packet);
            Assert.Equal(new[] { length, width, height, volume }, new[] { packet.Length, packet.Width, packet.Height, packet.Volume });
        }

        [Fact]
        public void ABarcodeSetSharingASubsetWithARecentRequestIsARepeat()
        {
            // An earlier request may hold several codes joined by commas. A false result marks a
            // repeat: it comes whenever any requested code matches a code of an earlier entry, and
            // only an unseen code gives true.
            ScanWorkingParam.LastRequestBarcode = new List<string> { "A1111111", "B2222222,C3333333" };
            Assert.False(ScanUtil.CheckBarcodeIsRequested(new List<string> { "B2222222" }));
            Assert.False(ScanUtil.CheckBarcodeIsRequested(new List<string> { "A1111111", "D4444444" }));
            Assert.True(ScanUtil.CheckBarcodeIsRequested(new List<string> { "D4444444" }));
        }

        [Fact]
        public void SplitBarcodeTakesTheFirstIdWrappedCodeAsMerchantId()
        {
            // Entries are trimmed, and the first code wrapped in ID...ID becomes the merchant id.
            // The rest are joined with commas, so a later wrapped code stays unchanged.
            Assert.Equal(("abc", "111,IDdefID"), StrUtil.SplitBarcode(" IDabcID, 111 ,IDdefID"));
            // Without a wrapped code the merchant id is empty; input that is only blank gives two
            // empty strings.
            Assert.Equal(("", "111,222"), StrUtil.SplitBarcode("111,222"));
            Assert.Equal(("", ""), StrUtil.SplitBarcode(" "));
        }

        [Fact]
        public void FoundDateTimeTakesTheFirstValidTimestamp()
        {
            var fallback = new DateTime(2000, 1, 1);
            // The first 14-digit group has month 13, so it is skipped and the second, valid group
            // is used.
            Assert.Equal(new DateTime(2024, 3, 5, 14, 3, 4), StrUtil.FoundDateTime("X20241305000000_20240305140304.jpg", fallback));
            // Text with no timestamp, and a null name, both give the fallback.
            Assert.Equal(fallback, StrUtil.FoundDateTime("no time here at all", fallback));
            Assert.Equal(fallback, StrUtil.FoundDateTime(null, fallback));
        }
    }
}
