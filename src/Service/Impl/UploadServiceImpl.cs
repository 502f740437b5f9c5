/*
 * Chooses a file-upload control once, in the constructor, from ScanConfigParam.UploadModel: FTP
 * for Ftp, local for Local or any other value. Every call is forwarded unchanged, and Connect and
 * Reconnect pass an empty name. Changing UploadModel later does not affect an existing instance;
 * only a new instance picks up the new mode.
 */
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Components.FileUpload;
using TorviTro.Scan.Components.FileUpload.Ftp;
using TorviTro.Scan.Components.FileUpload.Local;
using System.Collections.Generic;

namespace TorviTro.Scan.Service.Impl
{
    /// <summary>
    /// 上传服务
    /// </summary>
    public class UploadServiceImpl : IUploadService
    {
        private readonly IFileUploadControl _control;

        public UploadServiceImpl()
        {
            switch (ScanConfigParam.UploadModel)
            {
                // The default label sits on the Local case, so unrecognised values fall back to
                // local upload.
                default:
                case UploadModelEnum.Local:
                    _control = new LocalFileUploadControl();
                    break;
                case UploadModelEnum.Ftp:
                    _control = new FtpFileUploadControl();
                    break;
            }
        }

        public bool Connect()
        {
            return _control.Connect("");
        }

        public bool Reconnect()
        {
            return _control.Reconnect("");
        }

        public void Set(Dictionary<string, object> paramList)
        {
            _control.Set(paramList);
        }

        public bool Disconnect()
        {
            return _control.Disconnect();
        }

        public bool Upload(string localFilePath)
        {
            return _control.Upload(localFilePath);
        }

        public bool Upload(string localFilePath, string remoteFilePath)
        {
            return _control.Upload(localFilePath, remoteFilePath);
        }

        /// <summary>
        /// Returns whatever list the control produces for the batch, without checking it.
        /// </summary>
        public List<string> Upload(List<string> localFilePaths)
        {
            return _control.Upload(localFilePaths);
        }

        public List<string> Upload(List<string> localFilePaths, string remoteFilePath)
        {
            return _control.Upload(localFilePaths, remoteFilePath);
        }

        public int GetStatus()
        {
            return _control.GetStatus();
        }

        public string Watch()
        {
            return _control.Watch();
        }
    }
}
