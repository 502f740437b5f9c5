/*
 * String helpers for filling "{key}" placeholders, splitting a merchant id out of a
 * comma-separated barcode list, finding an embedded timestamp, and leniently parsing colours and
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace TorviTro.Scan.Common.Utils
{
    static class StrUtil
    {
        /// <summary>
        /// 替换单个字符串
        /// </summary>
        /// <param name="str">源字符串 s = 'my name is {name}. dlskfjksj {name}'</param>
        /// <param name="key">替换的key  name</param>
        /// <param name="value">替换的值  tom</param>
        /// <returns>'my name is tom. dlskfjksj tom'</returns>
        public static string Replace(string str, string key, string value)
        {
            // The key is wrapped in braces, so only "{name}" is replaced and a bare "name" is not.
            // Every occurrence is replaced.
            key = "{" + key + "}";
            return str.Contains(key) ? str.Replace(key, value) : str;
        }

        /// <summary>
        /// 分离商家id和普通条码
        /// </summary>
        public static (string merchantId, string barcodesStr) SplitBarcode(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return (string.Empty, string.Empty);

            var merchantId = string.Empty;
            var codeList = new List<string>();

            // The split drops empty pieces from ",,". A piece made only of spaces survives the
            // split and becomes an empty entry after Trim.
            var codes = str.Split(",", StringSplitOptions.RemoveEmptyEntries);
            // The pattern must start at "ID" and lazily captures up to the next "ID",
            // case-insensitively. "ID123ID" gives "123", and "idABCIdxyz" gives "ABC" with the
            // rest ignored.
            var regex = new Regex(@"^ID(.*?)ID", RegexOptions.IgnoreCase);
            foreach (var code in codes)
            {
                var c = code.Trim();
                var result = regex.Match(c);
                // Only the first matching piece becomes the merchant id, and later matches stay as
                // ordinary barcodes. "ID1ID, 678, ID2ID" yields ("1", "678,ID2ID").
                if (result.Success && string.IsNullOrEmpty(merchantId))
                {
                    merchantId = result.Groups[1].Value;
                    continue;
                }

                codeList.Add(c);
            }

            var barcodes = string.Join(",", codeList);
            return (merchantId, barcodes);
        }

        /// <summary>
        /// 从字符串中截取其中第一个yyyyMMddHHmmss格式的时间，如果没有，则使用默认值.
        /// </summary>
        /// <returns></returns>
        public static DateTime FoundDateTime(string str, DateTime defaultTime)
        {
            string format = "yyyyMMddHHmmss";
            // A string shorter than 14 characters cannot hold a yyyyMMddHHmmss stamp.
            if (str == null || str.Length < format.Length)
            {
                return defaultTime;
            }
            // A 14-character window slides one position at a time. The first all-digit window that
            // parses wins; a digit window with an impossible month or hour is skipped and the scan
            // continues.
            for (int i = 0; i <= str.Length - format.Length; i++)
            {
                var sub = str.Substring(i, format.Length);
                if (!sub.All(char.IsDigit))
                    continue;
                if (DateTime.TryParseExact(sub, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result))
                {
                    return result;
                }
            }

            return defaultTime;
        }

        /// <summary>
        /// 颜色转换
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        public static Brush GetBrushFromColor(this string colorString)
        {
            try
            {
                // Accepts colour names and "#..." hex forms. Null or any unparsable text falls
                // into the catch and yields a transparent brush.
                var color = (Color) ColorConverter.ConvertFromString(colorString);
                return new SolidColorBrush(color);
            }
            catch
            {
                return Brushes.Transparent;
            }
        }
        /// <summary>
        /// 安全转换
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static double ConvertToDouble(string strValue, double defaultValue = 0)
        {
            try
            {
                if (string.IsNullOrEmpty(strValue))
                {
                    return defaultValue;
                }
                return Convert.ToDouble(strValue);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
