// Stand-in for the maker's TorviTro.Net FTP library, on the FluentFTP package: puts each file
// under the remote folder with its own name, creating missing folders, and reports the local
// paths that were not uploaded (an empty list when all went); a refused connection throws.
using System.Collections.Generic;
using System.Linq;
using FluentFTP;

namespace TorviTro.Net.Ftp
{
    public class CusFtpClient
    {
        private readonly string _host;
        private readonly int _port;
        private readonly string _user;
        private readonly string _pwd;

        public CusFtpClient(string host, int port, string user, string pwd)
        {
            _host = host;
            _port = port;
            _user = user;
            _pwd = pwd;
        }

        public bool UploadFile(string localFile, string remoteDir)
        {
            return UploadFiles(new List<string> { localFile }, remoteDir).Count == 0;
        }

        public List<string> UploadFiles(List<string> localFiles, string remoteDir)
        {
            using var client = new FtpClient(_host, _user, _pwd, _port);
            client.Connect();
            var results = client.UploadFiles(localFiles, "/" + (remoteDir ?? "").Trim('/'), FtpRemoteExists.Overwrite, true);
            return localFiles.Except(results.Where(r => r.IsSuccess).Select(r => r.LocalPath)).ToList();
        }
    }
}
