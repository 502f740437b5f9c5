/*
 * Holds the program settings page's values as bindable properties: the business server, FTP link,
 * scan and upload modes, and device types. Each setter stores through SetProperty, which raises
 * PropertyChanged only on a real change. Nothing here validates, links or persists the values.
 */
using Prism.Mvvm;
using TorviTro.Scan.Common.Bean;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 设置页右侧: 服务器、FTP、模式与设备类型
    /// </summary>
    public class ProgramConfigModel : BindableBase
    {
        /// <summary>
        /// Fields start at CLR defaults: null strings, 0 ports, false reconnection, and enums at
        /// value 0 whether or not 0 names a member.
        /// </summary>
        private string _serverName;
        private string _serverIp;
        /// <summary>
        /// Ports are plain ints with no range check, so 0, negative values or values above 65535
        /// are accepted here.
        /// </summary>
        private int _serverPort;
        private bool _reconnection;
        private string _ftpHost;
        private int _ftpPort;
        private string _ftpUser;
        /// <summary>
        /// The FTP password is held as a plain string and raises PropertyChanged like every other
        /// property.
        /// </summary>
        private string _ftpPwd;
        private string _picBasePath;
        /// <summary>
        /// An enum property accepts any integer cast to its type, including values that name no
        /// member.
        /// </summary>
        private ScanModelEnum _scanModel;
        private UploadModelEnum _uploadModel;
        private BarcodeDeviceTypeEnum _barcodeDeviceType;
        private WeightDeviceTypeEnum _weightDeviceType;
        private VolumeDeviceTypeEnum _volumeDeviceType;

        /// <summary>
        /// 业务服务器名称
        /// </summary>
        public string ServerName
        {
            get => _serverName;
            set => SetProperty(ref _serverName, value);
        }

        /// <summary>
        /// 业务服务器地址
        /// </summary>
        public string ServerIp
        {
            get => _serverIp;
            set => SetProperty(ref _serverIp, value);
        }

        /// <summary>
        /// 业务服务器端口
        /// </summary>
        public int ServerPort
        {
            get => _serverPort;
            set => SetProperty(ref _serverPort, value);
        }

        /// <summary>
        /// 是否断线重连
        /// </summary>
        public bool Reconnection
        {
            get => _reconnection;
            set => SetProperty(ref _reconnection, value);
        }

        /// <summary>
        /// FTP主机
        /// </summary>
        public string FtpHost
        {
            get => _ftpHost;
            set => SetProperty(ref _ftpHost, value);
        }

        /// <summary>
        /// FTP端口
        /// </summary>
        public int FtpPort
        {
            get => _ftpPort;
            set => SetProperty(ref _ftpPort, value);
        }

        /// <summary>
        /// FTP用户名
        /// </summary>
        public string FtpUser
        {
            get => _ftpUser;
            set => SetProperty(ref _ftpUser, value);
        }

        /// <summary>
        /// FTP密码
        /// </summary>
        public string FtpPwd
        {
            get => _ftpPwd;
            set => SetProperty(ref _ftpPwd, value);
        }

        /// <summary>
        /// FTP图片上传目录
        /// </summary>
        public string PicBasePath
        {
            get => _picBasePath;
            set => SetProperty(ref _picBasePath, value);
        }

        /// <summary>
        /// 扫描模式
        /// </summary>
        public ScanModelEnum ScanModel
        {
            get => _scanModel;
            set => SetProperty(ref _scanModel, value);
        }

        /// <summary>
        /// 上传模式
        /// </summary>
        public UploadModelEnum UploadModel
        {
            get => _uploadModel;
            set => SetProperty(ref _uploadModel, value);
        }

        /// <summary>
        /// 条码设备类型
        /// </summary>
        public BarcodeDeviceTypeEnum BarcodeDeviceType
        {
            get => _barcodeDeviceType;
            set => SetProperty(ref _barcodeDeviceType, value);
        }

        /// <summary>
        /// 称重设备类型
        /// </summary>
        public WeightDeviceTypeEnum WeightDeviceType
        {
            get => _weightDeviceType;
            set => SetProperty(ref _weightDeviceType, value);
        }

        /// <summary>
        /// 体积设备类型
        /// </summary>
        public VolumeDeviceTypeEnum VolumeDeviceType
        {
            get => _volumeDeviceType;
            set => SetProperty(ref _volumeDeviceType, value);
        }
    }
}
