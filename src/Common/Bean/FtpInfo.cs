namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// Upload target settings. Each property keeps its built-in default until a loaded value
    /// replaces it.
    /// </summary>
    public class FtpInfo
    {
        /// <summary>
        /// FTP主机
        /// </summary>
        public string FtpHost { get; set; } = "127.0.0.1";
        /// <summary>
        /// FTP端口
        /// </summary>
        public int FtpPort { get; set; } = 21;
        /// <summary>
        /// FTP用户名
        /// </summary>
        public string FtpUser { get; set; } = "test";
        /// <summary>
        /// FTP密码
        /// </summary>
        public string FtpPwd { get; set; } = "test";
        /// <summary>
        /// FTP图片上传目录
        /// </summary>
        public string PicBasePath { get; set; } = "Pic";
    }
}
