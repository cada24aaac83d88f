// Stand-in for Firebase.Storage (the Firebase Storage SDK for Unity is not available here).
// Objects are files under a local folder, the storage root:
//   FirebaseStorage.LocalRoot = env GAME_STORAGE_DIR, default "<temp dir>/game-storage" (tests may set it).
// URL mapping of GetReferenceFromUrl:
//   "gs://<bucket>/a/b" (or any "<scheme>://<host>/a/b" but file:) -> <root>/a/b  (the scheme and host are the root)
//   "file:///some/folder/a/b"                                      -> /some/folder/a/b (that local path itself)
//   "/some/folder/a/b" (absolute path)                              -> that path itself
//   "a/b" (relative path)                                           -> <root>/a/b
// Empty path segments are dropped ("dlc//" is "dlc"). Metadata comes from the file: UpdatedTimeMillis is its
// last write time (UTC) and DownloadUrl its file:// URI. Tasks complete on the frame thread through
// UnityEngine.Engine.Post, so ContinueWith code runs during a frame; a missing object gives a faulted task.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
	public sealed class FirebaseStorage
	{
		private static FirebaseStorage defaultInstance;
		private static string localRoot;

		private FirebaseStorage()
		{
		}

		public static FirebaseStorage DefaultInstance
		{
			get
			{
				if (defaultInstance == null)
				{
					defaultInstance = new FirebaseStorage();
				}
				return defaultInstance;
			}
		}

		/// <summary>The local folder that holds the stored objects.</summary>
		public static string LocalRoot
		{
			get
			{
				if (!string.IsNullOrEmpty(localRoot))
				{
					return localRoot;
				}
				string fromEnvironment = Environment.GetEnvironmentVariable("GAME_STORAGE_DIR");
				return string.IsNullOrEmpty(fromEnvironment) ? Path.Combine(Path.GetTempPath(), "game-storage") : fromEnvironment;
			}
			set { localRoot = value; }
		}

		public StorageReference GetReferenceFromUrl(string fullUrl)
		{
			if (fullUrl == null)
			{
				throw new ArgumentNullException("fullUrl");
			}
			int schemeEnd = fullUrl.IndexOf("://", StringComparison.Ordinal);
			if (schemeEnd > 0)
			{
				if (fullUrl.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					return new StorageReference(null, new Uri(fullUrl).LocalPath);
				}
				string afterScheme = fullUrl.Substring(schemeEnd + 3);
				int hostEnd = afterScheme.IndexOf('/');
				return new StorageReference(LocalRoot, hostEnd < 0 ? string.Empty : afterScheme.Substring(hostEnd + 1));
			}
			if (Path.IsPathRooted(fullUrl))
			{
				return new StorageReference(null, fullUrl);
			}
			return new StorageReference(LocalRoot, fullUrl);
		}
	}

	public sealed class StorageMetadata
	{
		internal StorageMetadata(string file)
		{
			UpdatedTimeMillis = File.GetLastWriteTimeUtc(file);
			DownloadUrl = new Uri(file);
		}

		/// <summary>When the object was last written (the file's last write time, UTC).</summary>
		public DateTime UpdatedTimeMillis { get; private set; }

		/// <summary>The file:// URI of the object's file.</summary>
		public Uri DownloadUrl { get; private set; }
	}

	public sealed class StorageReference
	{
		// The local file or folder this reference names.
		private readonly string localPath;

		internal StorageReference(string root, string path)
		{
			string joined = root ?? (path.StartsWith("/", StringComparison.Ordinal) ? "/" : string.Empty);
			foreach (string segment in path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				joined = Path.Combine(joined, segment);
			}
			localPath = Path.GetFullPath(joined);
		}

		public StorageReference Child(string pathString)
		{
			return new StorageReference(localPath, pathString);
		}

		public Task<StorageMetadata> GetMetadataAsync()
		{
			return RunOnFrame(() =>
			{
				RequireObject();
				return new StorageMetadata(localPath);
			});
		}

		/// <summary>The object's bytes; faults when it is missing or larger than maxDownloadSizeBytes.</summary>
		public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
		{
			return RunOnFrame(() =>
			{
				RequireObject();
				if (new FileInfo(localPath).Length > maxDownloadSizeBytes)
				{
					throw new IOException("The object at " + localPath + " is larger than the maximum allowed size of " + maxDownloadSizeBytes + " bytes.");
				}
				return File.ReadAllBytes(localPath);
			});
		}

		/// <summary>Stores the bytes as the object (creating its folders) and answers its new metadata.</summary>
		public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
		{
			byte[] copy = (byte[])bytes.Clone();
			return RunOnFrame(() =>
			{
				Directory.CreateDirectory(Path.GetDirectoryName(localPath));
				File.WriteAllBytes(localPath, copy);
				return new StorageMetadata(localPath);
			});
		}

		private void RequireObject()
		{
			if (!File.Exists(localPath))
			{
				throw new FileNotFoundException("Object does not exist at location: " + localPath, localPath);
			}
		}

		// Runs the work during the next frame and completes the task there, with its result or its exception.
		private static Task<T> RunOnFrame<T>(Func<T> work)
		{
			TaskCompletionSource<T> completion = new TaskCompletionSource<T>();
			Engine.Post(() =>
			{
				T result;
				try
				{
					result = work();
				}
				catch (Exception e)
				{
					completion.SetException(e);
					return;
				}
				completion.SetResult(result);
			});
			return completion.Task;
		}
	}
}
