using TorviTro.Scan.Common.Bean;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.FileUpload
{
    /// <summary>
    /// Upload driver contract. Every Upload overload is documented to throw, so a false result or
    /// returned list is not the only failure signal. The public modifiers need C# 8 and change
    /// nothing, since interface members are public anyway.
    /// </summary>
    public interface IFileUploadControl
    {

        /// <summary>
        /// 连接
        /// </summary> 
        /// <returns>看情况, 是IP地址或序列号或自定义名称</returns>
        bool Connect(string name);

        /// <summary>
        /// Takes the same name that Connect was given.
        /// </summary>
        bool Reconnect(string name);

        /// <summary>
        /// 设置参数
        /// </summary> 
        /// <param name="paramList">排列顺序params[0]号位对应初始化下标为0的参数, 对应点击保存时参数的显示顺序.例如:第一套参数, 低速模式: Low , 传参: SetNetConfig("Low") ; 第二套参, 高速模式: Hight 传参: SetNetConfig("Hight")   </param>
        void Set(Dictionary<string, object> paramList);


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
        public List<String> Upload(List<String> localFilePaths);
        /// <summary>
        /// 批量上传文件(指定名称) - 定义虚拟目录时检查其从根目录到对象目录的文件是否存在, 如果不存在则在对象文件建立文件夹
        /// </summary>
        /// <exception cref="Exception"></exception>
        public List<String> Upload(List<String> localFilePaths, String remoteFilePath);


        int GetStatus();


        string Watch();

    }
}
