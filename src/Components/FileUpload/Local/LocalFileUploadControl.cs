using System.Collections.Generic;

namespace TorviTro.Scan.Components.FileUpload.Local
{
    /// <summary>
    ///  本地文件上传(直接本地保存)
    /// </summary>
    public class LocalFileUploadControl : IFileUploadControl
    {
        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Connect(string name)
        {
            // Keeps nothing open, so connect, reconnect and disconnect all succeed
            // unconditionally.
            return true;
        }

        /// <summary>
        /// 断开连接并连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Reconnect(string name)
        {
            return true;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="paramList">参数集</param>
        public void Set(Dictionary<string, object> paramList)
        {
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
            // The file is left where it is on local disk; success is reported without touching or
            // checking the path.
            return true;
        }
        

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="localFilePath">本地文件路径</param>
        /// <param name="remoteFilePath">远程文件路径</param>
        /// <returns></returns>
        public bool Upload(string localFilePath, string remoteFilePath)
        {
            return true;
        }

        /// <summary>
        /// 上传多个文件
        /// </summary>
        /// <param name="localFilePaths">本地文件集合</param>
        /// <returns>上传失败的文件</returns>
        public List<string> Upload(List<string> localFilePaths)
        {
            // Nothing is sent, so every path comes back in the list of failed files; callers
            // treating a non-empty result as failure will see every batch as failed.
            return localFilePaths;
        }

        /// <summary>
        /// 上传多个文件
        /// </summary>
        /// <param name="localFilePaths">本地文件集合</param>
        /// <param name="remoteFilePath">远程目录</param>
        /// <returns>上传失败的文件</returns>
        public List<string> Upload(List<string> localFilePaths, string remoteFilePath)
        {
            // Same as the single-directory overload: the remote directory is ignored and the input
            // list is returned unchanged as the failure list.
            return localFilePaths;
        }

        /// <summary>
        /// 状态
        /// </summary>
        /// <returns>1:空闲 0:正在使用</returns>
        public int GetStatus()
        {
            // Always reports idle (1), since there is no transfer to wait on.
            return 1;
        }

        /// <summary>
        /// 结果
        /// </summary>
        /// <returns>null：未完成 其他：结果</returns>
        public string Watch()
        {
            // Returns an empty string rather than null, so a caller polling for completion sees it
            // as finished at once.
            return "";
        }
    }
}
