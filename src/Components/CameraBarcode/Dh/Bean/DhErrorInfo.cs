namespace TorviTro.Scan.Components.CameraBarcode.Dh.Bean
{
    /// <summary>
    /// 相机SDK状态码说明
    /// </summary>
    public static class DhErrorInfo
    {
        /// <summary>
        /// Names the SDK status code, so the message box and the log say which call failed how.
        /// </summary>
        public static string GetErrorMessage(int status)
        {
            return status == 0 ? "相机SDK执行成功" : "相机SDK执行失败, 状态码: " + status;
        }
    }
}
