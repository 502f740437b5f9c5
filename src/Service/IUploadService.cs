using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Service
{
    /// <summary>
    /// Upload API, shared as one instance through ServicesTool.UploadService. Unlike
    /// IFileUploadControl, Connect and Reconnect take no device name. The public modifiers need C#
    /// 8 and change nothing.
    /// </summary>
    public interface IUploadService
    {

        /// <summary>
        /// 连接
        /// </summary> 
        /// <returns>看情况, 是IP地址或序列号或自定义名称</returns>
        bool Connect();

        bool Reconnect();

        /// <summary>
        /// 设置参数
        /// </summary> 
        /// <param name="paramList">排列顺序params[0]号位对应初始化下标为0的参数, 对应点击保存时参数的显示顺序.例如:第一套参数, 低速模式: Low , 传参: SetNetConfig("Low") ; 第二套参, 高速模式: Hight 传参: SetNetConfig("Hight")   </param>
        void Set(Dictionary<string, object> paramList);


        /// <summary>
        /// Upload overloads are documented to throw, so callers handle exceptions as well as a
        /// false result or returned list.
        /// </summary>
        bool Disconnect();


        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <param name="localFilePath"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public bool Upload(string localFilePath);

        /// <summary>
        /// 上传单个文件(指定名称)
        /// </summary>
        /// <exception cref="Exception"></exception>
        public bool Upload(string localFilePath, string remoteFilePath);

        /// <summary>
        /// 批量上传文件 - 定义虚拟目录时检查其从根目录到对象目录的文件是否存在, 如果不存在则在对象文件建立文件夹
        /// </summary>
        /// <exception cref="Exception"></exception>
        public List<string> Upload(List<string> localFilePaths);
        /// <summary>
        /// 批量上传文件(指定名称) - 定义虚拟目录时检查其从根目录到对象目录的文件是否存在, 如果不存在则在对象文件建立文件夹
        /// </summary>
        /// <exception cref="Exception"></exception>
        public List<string> Upload(List<string> localFilePaths, string remoteFilePath);


        int GetStatus();


        string Watch();
    }
}
