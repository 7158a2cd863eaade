// Stand-in for the Aliyun OSS client (Aliyun.OSS SDK): a small working replacement that keeps
// each object as a file, <root>/<bucket>/<key>. The root is the client's endpoint when that is
// a folder path or a file:// address, else the folder the OSS_ROOT environment variable names,
// else "oss" under the system's temp folder. Keys and secrets are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Aliyun.OSS.Common;
using Aliyun.OSS.Util;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            root = RootOf(endpoint);
        }

        private static string RootOf(string endpoint)
        {
            if (!string.IsNullOrEmpty(endpoint))
            {
                if (endpoint.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return new Uri(endpoint).LocalPath;
                if (Path.IsPathRooted(endpoint)) return endpoint;
            }
            string env = Environment.GetEnvironmentVariable("OSS_ROOT");
            return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "oss") : env;
        }

        private string PathOf(string bucketName, string key)
        {
            string bucket = Path.GetFullPath(Path.Combine(root, bucketName));
            string file = Path.GetFullPath(Path.Combine(bucket, key));
            if (!file.StartsWith(bucket + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new OssException("InvalidObjectName", "The key leaves the bucket: " + key);
            return file;
        }

        public OssObject GetObject(string bucketName, string key)
        {
            string file = PathOf(bucketName, key);
            if (!File.Exists(file)) throw new OssException("NoSuchKey", "The specified key does not exist: " + key);
            // The whole object is read into memory, and this OssObject carries only Content,
            // whereas the real SDK's OssObject also exposes its key, bucket and metadata.
            return new OssObject { Content = new MemoryStream(File.ReadAllBytes(file)) };
        }

        /// <summary>Stores the rest of the stream. A ContentMd5 in the metadata must match the data.</summary>
        public PutObjectResult PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            MemoryStream data = new MemoryStream();
            content.CopyTo(data);
            data.Position = 0;
            string md5 = OssUtils.ComputeContentMd5(data, data.Length);
            if (metadata != null && !string.IsNullOrEmpty(metadata.ContentMd5) && metadata.ContentMd5 != md5)
                throw new OssException("InvalidDigest", "The Content-MD5 you specified is not valid.");
            // Only ContentMd5 is read from the metadata. Content type, cache control and user
            // metadata are dropped here, whereas the real client sends them with the object.
            string file = PathOf(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data.ToArray());
            // The ETag here is the Base64 MD5, while the OSS service returns it as a hex digest.
            return new PutObjectResult { ETag = md5 };
        }

        public IAsyncResult BeginGetObject(string bucketName, string key, AsyncCallback callback, object state)
        {
            return Begin(() => GetObject(bucketName, key), callback, state);
        }

        public OssObject EndGetObject(IAsyncResult asyncResult)
        {
            return ((Task<OssObject>)asyncResult).GetAwaiter().GetResult();
        }

        public IAsyncResult BeginPutObject(string bucketName, string key, Stream content, ObjectMetadata metadata, AsyncCallback callback, object state)
        {
            return Begin(() => PutObject(bucketName, key, content, metadata), callback, state);
        }

        public PutObjectResult EndPutObject(IAsyncResult asyncResult)
        {
            return ((Task<PutObjectResult>)asyncResult).GetAwaiter().GetResult();
        }

        private static Task<T> Begin<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var source = new TaskCompletionSource<T>(state);
            Task.Run(() =>
            {
                try { source.SetResult(work()); }
                catch (Exception e) { source.SetException(e); }
                callback?.Invoke(source.Task);
            });
            return source.Task;
        }
    }

    public class OssObject
    {
        public Stream Content { get; internal set; }
    }

    public class PutObjectResult
    {
        public string ETag { get; internal set; }
    }

    public class ObjectMetadata
    {
        public string ContentMd5 { get; set; }
        public long ContentLength { get; set; }
        public string CacheControl { get; set; }
        public string ContentType { get; set; }
        public IDictionary<string, string> UserMetadata { get; } = new Dictionary<string, string>();
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public string ErrorCode { get; }
        /// <summary>
        /// RequestId and HostId are always empty in this stub; the SDK fills them from the
        /// service's error reply.
        /// </summary>
        public string RequestId { get; } = string.Empty;
        public string HostId { get; } = string.Empty;
    }
}

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        /// <summary>Base64 MD5 of the next partSize bytes; the stream's position is put back.</summary>
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            long start = input.Position;
            byte[] data = new byte[partSize];
            int read = 0;
            while (read < partSize)
            {
                int n = input.Read(data, read, (int)(partSize - read));
                if (n <= 0) break;
                read += n;
            }
            input.Position = start;
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return Convert.ToBase64String(md5.ComputeHash(data, 0, read));
        }
    }
}
