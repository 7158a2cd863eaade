/*
 * Opens storage on one of several media and reads, writes, deletes, tests and sizes files on it.
 * For the data folder and the record store, Open builds a per-application folder from GetFolder
 * plus an assembly or root folder name. Each instance routes every call by media_: to an in-memory
 * heap shared by all instances, to AssetReader for read-only assets, or to the file system. Names
 * first pass through Config.ConvertExtension, and a name containing ':' is used as a full path
 * instead of being joined to the folder. UnauthorizedAccessException is rethrown as
 * NotPermitException, and the static helpers open an instance, run one call and close it.
 */
using System;
using bririlin.common.cfg;
using java.lang;
using java.util;
using System.IO;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.io;
using bririlin.unity.native;

namespace bririlin.unity.io
{
	public class Storage
	{
		/// <summary>
		/// Limits checked by _filenameCheck: at most 8 characters before the last dot and at most 3
		/// after it.
		/// </summary>
		private const int FILENAME_MAX = 8;
		private const int FILEEXT_MAX = 3;
		//--------------------------------------------------------------------
		public const int MEDIA_MEMORY = 0;
		public const int MEDIA_DATAFOLDER = 1;
		public const int MEDIA_HEAP = 2;
		public const int MEDIA_RESOURCE = 3;
		protected const int MEDIA_RECORDSTORE = 4;
		public const int ACCESS_PLATFORM = 0x0002;
		public const int ACCESS_SERIES = 0x0004;
		public const int ACCESS_UIM = 0x0001;
		public const int SHARE_APPLICATION = 0x0008;
		public const int SHARE_CONTENTS_PROVIDER = 0x0010;
		/// <summary>The application's read-only assets.</summary>
		public const int ASSETS = MEDIA_RESOURCE;
		/// <summary>The application's own writable files.</summary>
		public const int MAIN = MEDIA_DATAFOLDER;
		/// <summary>The media the record store reads and writes.</summary>
		public static class Flag
		{
			/// <summary>
			/// Read-only access maps to the asset media and read-write access to the record store,
			/// which GetFolder places under a folder ending in "rs".
			/// </summary>
			public const int READ = MEDIA_RESOURCE;
			public const int READ_WRITE = MEDIA_RECORDSTORE;
		}
		//--------------------------------------------------------------------
		protected static int access_ = 0;
		protected static int share_ = 0;
		private static string root_ = null;
		/// <summary>
		/// Heap files live only in memory, in these two static parallel vectors shared by every
		/// heap Storage. The name at index i belongs to the data at index i, so every insert and
		/// removal must touch both vectors.
		/// </summary>
		private static Vector heapName_ = new Vector();
		private static Vector heapData_ = new Vector();
		//--------------------------------------------------------------------
		private string folder_ = null;
		private int media_;
		private bool security_ = false;
		//--------------------------------------------------------------------
		protected Storage(string folder, int media, bool security)
		{
			// All slashes are stripped from the root name so it becomes a single path segment.
			// With a root of "game/", folder "p/files" gives "p/files/game", and a null folder
			// gives just "game".
			folder_ = folder + ((folder != null && folder.EndsWith("/") == false) ? "/" : string.Empty) + Config.ROOT_FOLDER.Replace("/", string.Empty);
			media_ = media;
			security_ = security;
		}
		protected Storage(string folder, int media, bool security, string assemblyName)
		{
			// Falls back to Config.ROOT_FOLDER when no assembly name is given; otherwise the
			// assembly name becomes the last segment, so "p/files" with "app" gives "p/files/app".
			string assemblyPath = Config.ROOT_FOLDER;
			if (assemblyName != null && assemblyName.Length > 0) {
				assemblyPath = assemblyName + "/";
			}
			folder_ = folder + ((folder != null && folder.EndsWith("/") == false) ? "/" : string.Empty) + assemblyPath.Replace("/", string.Empty);
			media_ = media;
			security_ = security;
		}
		/// <summary>
		/// Leaves folder_ null, so only heap and asset media can work through an instance built
		/// this way.
		/// </summary>
		protected Storage(object Null, int media, bool security)
		{
			media_ = media;
			security_ = security;
		}
		//--------------------------------------------------------------------
		public static void Setup(int access, int share, string root)
		{
			access_ = access;
			share_ = share;
			root_ = root;
			if (!root_.EndsWith("/")) {
				root_ += "/";
			}
		}
		public static Storage Open(int media, bool security, string assemblyName = null)
		{
			// Heap media exists only when Config.USE_HEAP_STORAGE is on; otherwise opening it
			// throws IOException.
			if (media == MEDIA_HEAP) {
				if (Config.USE_HEAP_STORAGE) {
					return new Storage(null, media, security, assemblyName);
				} else {
					throw new IOException("media not found");
				}
			}
			else if (media == MEDIA_RESOURCE) {
				return new Storage(null, media, security, assemblyName);
			}
			else if (media == MEDIA_DATAFOLDER || media == MEDIA_RECORDSTORE) {
				return new Storage(GetFolder(media), media, security, assemblyName);
			}
			// MEDIA_MEMORY and any unknown value reach here and yield null rather than an
			// exception.
			return null;
		}
		public static string GetFolder(int media)
		{
			if (media == MEDIA_DATAFOLDER || media == MEDIA_RECORDSTORE) {
				// On platforms other than Android, the application data path is used unchanged.
				string ret = IApplication.GetCurrentApp().GetDataPath();
				switch(UnityEngine.Application.platform){
				case UnityEngine.RuntimePlatform.Android:
					string path = ret;
					// Takes the package name between the last "data/" and "/files": for
					// "/data/data/a.b/files" the start is 6 + 5 = 11 and the end is 14, so the
					// substring is "a.b".
					int b = path.LastIndexOf("data/") + 5;
					int b2 = path.LastIndexOf("/files");
					int i2 = b2 - b;
					string package = path.Substring(b, i2);
					// The rebuilt path has no leading slash; with multi-user enabled, a non-owner
					// gets "data/user/<serial>/<package>" instead of "data/data/<package>".
					if(Config.MULTI_USER_ENABLE){
						if(BririlinPlugin.IsOwner()){
							ret = "data/data/" + package;
						}
						else{
							ret = "data/user/" + BririlinPlugin.GetSerialNumberForUser() + "/" + package;
						}
					}
					else{
						ret = "data/data/" + package;
					}
					break;
				}
				if (!ret.EndsWith("/")) {
					ret += "/";
				}
				// Each media gets its own subfolder, "files" for the data folder and "rs" for the
				// record store, so the two never share files.
				if (media == MEDIA_DATAFOLDER) {
					ret += "files";
				}
				else if (media == MEDIA_RECORDSTORE) {
					ret += "rs";
				}
				return (ret);
			}
			return (null);
		}
		public void Close()
		{
			// Relative names on file media can no longer be used after this call, because those
			// calls join folder_ into the path.
			folder_ = null;
		}
		private static bool _filenameCheck(string filename)
		{
			// "savedata.bin" passes with 8 and 3. "a.jpeg" fails on its 4-character extension,
			// ".txt" fails on its empty base name, and a name without a dot is measured whole.
			int flen = StringEx.Length(filename);
			int ext = 0;
			if (filename.LastIndexOf('.') != -1) {
				flen = filename.LastIndexOf('.');
				ext = StringEx.Length(filename) - flen - 1;
			}
			return (flen > 0 && flen <= FILENAME_MAX && ext <= FILEEXT_MAX);
		}
		//--------------------------------------------------------------------
		public byte[] Read(string filename)
		{
			try {
				filename = Config.ConvertExtension(filename);
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int p = _SearchHeapFile(filename);
					if (p != -1) {
						return((byte[])heapData_.ElementAt(p));
					}
				}
				else if (media_ == MEDIA_RESOURCE) {
					return (AssetReader.GetData(filename));
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					// A name containing ':' is read as a full path and skips Exists; other names
					// must pass Exists and are joined to folder_ with exactly one slash.
					if (filename.Contains(":")) {
						if (File.Exists(filename)) {
							return(File.ReadAllBytes(filename));
						}
					}
					else if (Exists(filename)) {
						return(File.ReadAllBytes(folder_.TrimEnd('/') + "/" + filename));
					}
				}
				// Null stands for a missing file on any media, including a heap name that is not
				// found.
				return (null);
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		public void Write(string filename, byte[] data)
		{
			try {
				filename = Config.ConvertExtension(filename);
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int p = _SearchHeapFile(filename);
					// Writing an existing heap name replaces its data at the same index; a new
					// name is appended to both vectors, keeping them aligned.
					if (p != -1) {
						heapData_.SetElementAt((byte[])(data), p);
					}
					else {
						heapName_.AddElement(filename);
						heapData_.AddElement((byte[])(data));
					}
				}
				else if (media_ == MEDIA_RESOURCE) {
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					// Null data writes an empty file rather than skipping the write.
					if (data == null) {
						data = new byte[0];
					}
					string path = folder_.TrimEnd('/') + "/" + filename;
					if (filename.Contains(":")) {
						path = filename;
					}
					// Missing parent folders are created first, so nested names like "s/x.dat"
					// work even when nothing has been saved yet.
					string folder = Path.GetDirectoryName(path);
					if (Directory.Exists(folder) == false) {
						Directory.CreateDirectory(folder);
					}
					// A name ending in a slash has an empty file name, so only the directory is
					// created: Write("s/", null) makes folder_/s and no file.
					if (Path.GetFileName(path).Length > 0) {
						File.WriteAllBytes(path, data);
					}
				}
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		public void Delete(string filename)
		{
			try {
				filename = Config.ConvertExtension(filename);
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int p = _SearchHeapFile(filename);
					if (p != -1) {
						// Both vectors drop the same index, so later names stay paired with their
						// data.
						heapData_.RemoveElementAt(p);
						heapName_.RemoveElementAt(p);
					}
				}
				else if (media_ == MEDIA_RESOURCE) {
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					if (filename.Contains(":")) {
						// A trailing slash marks a directory, which is deleted recursively with
						// its contents; GetDirectoryName turns "x/dir/" into the directory itself.
						if (Path.GetFileName(filename).Length == 0) {
							filename = Path.GetDirectoryName(filename);
							if (Directory.Exists(filename)) {
								Directory.Delete(filename, true);
							}
						}
						else {
							if (File.Exists(filename)) {
								File.Delete(filename);
							}
						}
					}
					else {
						if (Path.GetFileName(filename).Length == 0) {
							// For a name ending in a slash, Exists is true exactly when that
							// directory is present, so the recursive delete only runs on an
							// existing directory.
							if (Exists(filename)) {
								Directory.Delete(folder_.TrimEnd('/') + "/" + filename, true);
							}
						}
						else {
							if (Exists(filename)) {
								File.Delete(folder_.TrimEnd('/') + "/" + filename);
							}
						}
					}
				}
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		public bool Exists(string filename)
		{
			try {
				filename = Config.ConvertExtension(filename);
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					return (_SearchHeapFile(filename) != -1);
				}
				else if (media_ == MEDIA_RESOURCE) {
					return (AssetReader.Exist(filename));
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					// A missing parent folder answers false before any file check.
					string path = folder_.TrimEnd('/') + "/" + filename;
					if (filename.Contains(":")) {
						path = filename;
					}
					if (Directory.Exists(Path.GetDirectoryName(path)) == false) {
						return (false);
					}
					// For a name ending in a slash, the parent check above has already tested the
					// directory itself, so it counts as present.
					if (Path.GetFileName(path).Length == 0) {
						return (true);
					}
					return (File.Exists(path));
				}
				return (false);
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		public int GetSize(string filename)
		{
			try {
				filename = Config.ConvertExtension(filename);
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					int p = _SearchHeapFile(filename);
					if (p != -1) {
						return ((byte[])heapData_.ElementAt(p)).Length;
					}
				}
				else if (media_ == MEDIA_RESOURCE) {
					// The asset's size is found by reading the whole asset.
					byte[] data = AssetReader.GetData(filename);
					if (data != null) {
						return(data.Length);
					}
				}
				else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					if (filename.Contains(":")) {
						if (File.Exists(filename)) {
							return((int)new FileInfo(filename).Length);
						}
					}
					else if (Exists(filename)) {
						return((int)new FileInfo(folder_.TrimEnd('/') + "/" + filename).Length);
					}
				}
				// -1 marks a missing file on every media.
				return (-1);
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		public string[] GetFiles()
		{
			try {
				if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
					string[] result = new string[heapName_.Size()];
					for (int i = 0; i < result.Length; i++) {
						result[i] = (string)heapName_.ElementAt(i);
					}
					return (result);
				} else if (media_ == MEDIA_RESOURCE) {
					return (null);
				} else if (media_ == MEDIA_DATAFOLDER || media_ == MEDIA_RECORDSTORE) {
					// A folder that was never written to yields an empty array, not null.
					if (!Directory.Exists(folder_)) { return (new string[0]); }
					// Searches recursively, then strips everything up to the end of folder_ plus
					// any leading slash or backslash, so "p/files/app/s/x.dat" becomes "s/x.dat".
					string[] result = Directory.GetFiles(folder_,"*.*",SearchOption.AllDirectories);
					for (int i = 0; i < result.Length; i++) {
						int pos = result[i].IndexOf(folder_);
						if(pos != -1){
							result[i] = result[i].Substring(pos + folder_.Length);
						}
						result[i] = result[i].TrimStart('/','\\');
					}
					return(result);
				}
				return (null);
			} catch (UnauthorizedAccessException e) {
				throw new NotPermitException(NotPermitException.PermissionType.Storage, e.Message, e);
			}
		}
		private int _SearchHeapFile(string filename)
		{
			filename = Config.ConvertExtension(filename);
			// Returns -1 for every instance that is not heap media; otherwise the first exact name
			// match wins, in insertion order.
			if (Config.USE_HEAP_STORAGE && media_ == MEDIA_HEAP) {
				for (int i = 0; i < heapName_.Size(); i++) {
					if (filename.CompareTo((string)heapName_.ElementAt(i)) == 0) {
						return (i);
					}
				}
			}
			return (-1);
		}
		//--------------------------------------------------------------------
		public static byte[] Read(int media, bool security, string filename)
		{
			// Each static helper opens a fresh instance, runs one call and closes it in finally,
			// even when the call throws; Exists and Delete always open with security off.
			filename = Config.ConvertExtension(filename);
			Storage strage = null;
			try {
				strage = Storage.Open(media, security);
	            return (strage.Read(filename));
			}
			finally {
				if (strage != null) {
					strage.Close();
				}
				strage = null;
			}
		}
		public static void Write(int media, bool security, string filename, byte[] data)
		{
			filename = Config.ConvertExtension(filename);
			Storage strage = null;
			try {
				strage = Storage.Open(media, security);
	            strage.Write(filename, data);
			}
			finally {
				if (strage != null) {
					strage.Close();
				}
				strage = null;
			}
		}
		public static bool Exists(int media, string filename)
		{
			filename = Config.ConvertExtension(filename);
			Storage strage = null;
			try {
				strage = Storage.Open(media, false);
	            return (strage.Exists(filename));
			}
			finally {
				if (strage != null) {
					strage.Close();
				}
				strage = null;
			}
		}
		public static void Delete(int media, string filename)
		{
			filename = Config.ConvertExtension(filename);
			Storage strage = null;
			try {
				strage = Storage.Open(media, false);
	            strage.Delete(filename);
			}
			finally {
				if (strage != null) {
					strage.Close();
				}
				strage = null;
			}
		}
	}
}
