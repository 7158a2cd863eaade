using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

using bririlin.unity.io;
using java.io;

namespace bririlin.unity.util
{
	/// <summary>
	/// A pack of named files: either a zip archive (given as bytes or as an embedded resource) or
	/// a folder of the application's assets (given by its name).
	/// </summary>
	public class JarInflater
	{
		private ZipArchive zip_;
		private Dictionary<string, ZipArchiveEntry> entries_;
		private string directory_;

		/// <summary>A zip archive held in memory.</summary>
		public JarInflater(byte[] data)
		{
			Open(new MemoryStream(data, false));
		}

		/// <summary>A zip archive embedded in the assembly under the given resource name.</summary>
		public JarInflater(Assembly assembly, string name)
		{
			Stream stream = assembly.GetManifestResourceStream(name);
			if (stream == null)
			{
				throw new FileNotFoundException("resource not found", name);
			}
			Open(stream);
		}

		/// <summary>The asset folder of the given name; its files are read through AssetReader.</summary>
		public JarInflater(string directory)
		{
			directory_ = directory.TrimEnd('/') + "/";
		}

		private void Open(Stream stream)
		{
			zip_ = new ZipArchive(stream, ZipArchiveMode.Read);
			entries_ = new Dictionary<string, ZipArchiveEntry>();
			foreach (ZipArchiveEntry e in zip_.Entries)
			{
				// Folder entries have an empty name and hold no data.
				if (e.Name.Length > 0)
				{
					entries_[e.FullName] = e;
				}
			}
		}

		/// <summary>The folder name with a trailing slash, or null for a zip archive.</summary>
		public string GetDirectory()
		{
			return directory_;
		}

		public bool Exist(string name)
		{
			if (directory_ != null)
			{
				return AssetReader.Exist(directory_ + name);
			}
			return entries_.ContainsKey(name);
		}

		/// <summary>The file's bytes, or null when the pack has no such file.</summary>
		public byte[] GetData(string name)
		{
			if (directory_ != null)
			{
				return AssetReader.GetData(directory_ + name);
			}
			ZipArchiveEntry e;
			if (!entries_.TryGetValue(name, out e))
			{
				return null;
			}
			using (Stream s = e.Open())
			using (MemoryStream ms = new MemoryStream((int)e.Length))
			{
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		/// <summary>A stream over the file's bytes, or null when the pack has no such file.</summary>
		public InputStream GetInputStream(string name)
		{
			byte[] data = GetData(name);
			if (data == null)
			{
				return null;
			}
			return new ByteArrayInputStream(data);
		}

		/// <summary>The file's size in bytes, or -1 when the pack has no such file.</summary>
		public int GetSize(string name)
		{
			if (directory_ != null)
			{
				byte[] data = GetData(name);
				return (data == null) ? -1 : data.Length;
			}
			ZipArchiveEntry e;
			if (!entries_.TryGetValue(name, out e))
			{
				return -1;
			}
			return (int)e.Length;
		}

		/// <summary>The names of the files in a zip archive (none for an asset folder).</summary>
		public string[] GetFiles()
		{
			if (entries_ == null)
			{
				return new string[0];
			}
			return new List<string>(entries_.Keys).ToArray();
		}

		public void Close()
		{
			if (zip_ != null)
			{
				zip_.Dispose();
			}
			zip_ = null;
			entries_ = null;
		}
	}
}
