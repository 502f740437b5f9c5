using TorviTro.Net.Ftp;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.FileUpload.Ftp
{
    /// <summary>
    /// FTP文件上传
    /// </summary>
    public class FtpFileUploadControl : IFileUploadControl
    {
        /// <summary>
        /// FTP客户端
        /// </summary>
        private CusFtpClient _client;

        /// <summary>
        /// 地址
        /// </summary>
        private string _ftpHost;

        /// <summary>
        /// 端口
        /// </summary>
        private int _ftpPort;

        /// <summary>
        /// 用户名
        /// </summary>
        private string _ftpUser;

        /// <summary>
        /// 密码
        /// </summary>
        private string _ftpPwd;

        /// <summary>
        /// 远程路径
        /// </summary>
        private string _remotePath;

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Connect(string name)
        {
            // Set must run before Connect; without a host no client is created and every later
            // upload returns false or null.
            if (string.IsNullOrEmpty(_ftpHost))
            {
                return false;
            }

            try
            {
                // Only builds the client object from the stored settings; a true result does not
                // prove the server was reached.
                _client = new CusFtpClient(_ftpHost, _ftpPort, _ftpUser, _ftpPwd);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 断开连接并连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Reconnect(string name)
        {
            // Disconnect always returns true here, so Reconnect just rebuilds the client with the
            // current settings.
            if (Disconnect())
            {
                return Connect(name);
            }
            return false;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="paramList">参数集</param>
        public void Set(Dictionary<string, object> paramList)
        {
            if (paramList.ContainsKey("host"))
            {
                _ftpHost = paramList["host"].ToString();
            }
            if (paramList.ContainsKey("port"))
            {
                // Direct cast, so the port must be boxed as an int; a string or long value throws
                // InvalidCastException out of Set.
                _ftpPort = (int)paramList["port"];
            }
            if (paramList.ContainsKey("username"))
            {
                _ftpUser = paramList["username"].ToString();
            }
            if (paramList.ContainsKey("password"))
            {
                _ftpPwd = paramList["password"].ToString();
            }
            if (paramList.ContainsKey("remotePath"))
            {
                _remotePath = paramList["remotePath"].ToString();
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="localFilePath">本地文件路径</param>
        /// <returns></returns>
        public bool Upload(string localFilePath)
        {
            // Uses the directory from Set's "remotePath"; if it was never set, null is passed as
            // the remote path.
            return Upload(localFilePath, _remotePath);
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="localFilePath">本地文件路径</param>
        /// <param name="remoteFilePath">远程文件路径</param>
        /// <returns></returns>
        public bool Upload(string localFilePath, string remoteFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(localFilePath))
                {
                    return false;
                }

                // If Connect never succeeded the client is null; the resulting exception is caught
                // below and reported as false.
                return _client.UploadFile(localFilePath, remoteFilePath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 上传多个文件
        /// </summary>
        /// <param name="localFilePaths">本地文件集合</param>
        /// <returns>上传失败的文件</returns>
        public List<string> Upload(List<string> localFilePaths)
        {
            return Upload(localFilePaths, _remotePath);
        }

        /// <summary>
        /// 上传多个文件
        /// </summary>
        /// <param name="localFilePaths">本地文件集合</param>
        /// <param name="remoteFilePath">远程目录</param>
        /// <returns>上传失败的文件</returns>
        public List<string> Upload(List<string> localFilePaths, string remoteFilePath)
        {
            try
            {
                if (localFilePaths == null)
                {
                    // Null in gives null out, the same value the catch returns on an exception, so
                    // null can mean either case.
                    return localFilePaths;
                }
                // The returned list holds the files that failed, as the summary says; an empty
                // list means all were sent.
                return _client.UploadFiles(localFilePaths, remoteFilePath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        /// <returns>1:空闲 0:正在使用</returns>
        private int _status = 1;
        public int GetStatus()
        {
            // Nothing in this class changes the status, so it stays 1 (idle) for the object's
            // lifetime; uploads run to the end inside the calls that start them.
            return _status;
        }

        /// <returns>null：未完成 其他：结果</returns>
        public string Watch()
        {
            return "";
        }

    }
}
