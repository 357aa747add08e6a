// Stand-in for the client of the Aliyun OSS SDK (namespace Aliyun.OSS): no object storage behind
// it. The objects of a bucket are kept as files in one folder of this machine,
// <temp folder>/AliyunOssStandIn/<bucket>, the same for every instance of the program.
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        public void PutObject(string bucketName, string key, Stream content)
        {
            // shared, as another instance may be reading the object
            using (var file = new FileStream(ObjectPath(bucketName, key), FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                content.CopyTo(file);
            }
        }

        public OssObject GetObject(string bucketName, string key)
        {
            var content = new MemoryStream();
            using (var file = new FileStream(ObjectPath(bucketName, key), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.CopyTo(content);
            }
            content.Position = 0;
            return new OssObject(content);
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            return File.Exists(ObjectPath(bucketName, key));
        }

        private static string ObjectPath(string bucketName, string key)
        {
            string bucket = Path.Combine(Path.GetTempPath(), "AliyunOssStandIn", bucketName);
            Directory.CreateDirectory(bucket);
            return Path.Combine(bucket, key);
        }
    }

    public class OssObject
    {
        public Stream Content { get; }

        internal OssObject(Stream content)
        {
            Content = content;
        }
    }
}
