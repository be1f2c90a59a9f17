// Stand-in for Firebase Storage (Firebase.Storage): a small working replacement of the server. The files are kept
// in the folder firebase-storage/ under Application.persistentDataPath, at the path of their gs:// URL. The tasks
// are returned already completed.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public class StorageMetadata
    {
        public DateTime UpdatedTimeMillis { get; private set; }
        public long SizeBytes { get; private set; }

        internal StorageMetadata(FileInfo file)
        {
            UpdatedTimeMillis = file.LastWriteTime;
            SizeBytes = file.Length;
        }
    }

    public class FirebaseStorage
    {
        public static FirebaseStorage DefaultInstance { get; } = new FirebaseStorage();

        public StorageReference GetReferenceFromUrl(string url)
        {
            Uri uri = new Uri(url);
            string root = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "firebase-storage"));
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
            if (!path.StartsWith(root + Path.DirectorySeparatorChar))
                throw new ArgumentException("Not a file path in the bucket: " + url);
            return new StorageReference(path);
        }
    }

    public class StorageReference
    {
        readonly string m_path;

        internal StorageReference(string path) { m_path = path; }

        public Task<StorageMetadata> GetMetadataAsync()
        {
            if (!File.Exists(m_path)) return NotFound<StorageMetadata>();
            return Task.FromResult(new StorageMetadata(new FileInfo(m_path)));
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            if (!File.Exists(m_path)) return NotFound<byte[]>();
            if (new FileInfo(m_path).Length > maxDownloadSizeBytes)
                return Task.FromException<byte[]>(new FirebaseException(413, "The object is larger than the maximum download size."));
            return Task.FromResult(File.ReadAllBytes(m_path));
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            File.WriteAllBytes(m_path, bytes);
            return Task.FromResult(new StorageMetadata(new FileInfo(m_path)));
        }

        public Task DeleteAsync()
        {
            if (!File.Exists(m_path)) return NotFound<bool>();
            File.Delete(m_path);
            return Task.CompletedTask;
        }

        static Task<T> NotFound<T>()
        {
            return Task.FromException<T>(new FirebaseException(404, "Object does not exist at location."));
        }
    }
}
