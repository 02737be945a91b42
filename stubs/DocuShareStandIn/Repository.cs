// Stand-in for the DocuShare server's document repository, not the real server: see README.md.
// Items are kept in one folder, named by the environment variable DOCUSHARE_STANDIN, else
// "docushare-standin" under the system's temp folder. Each item is a subfolder named by its handle
// ("Collection-N", "File-N") holding its "title", its "parent" handle, its "props" (name=value
// lines) and, for a File, one content file per version ("v1", "v2", ...). A collection is read-only
// when its folder holds a file named "readonly"; a top collection is a folder with no "parent".
using System;
using System.Collections.Generic;
using System.IO;

namespace DSITEMENUMLib
{
	internal static class Repository
	{
		public static string Root
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("DOCUSHARE_STANDIN");
				if (dir == null || dir.Length == 0)
					dir = Path.Combine(Path.GetTempPath(), "docushare-standin");
				return dir;
			}
		}

		public static string PathOf(string handle)
		{
			return Path.Combine(Root, handle);
		}

		public static bool Exists(string handle)
		{
			return handle != null && handle.Length > 0 && Directory.Exists(PathOf(handle));
		}

		/// <summary>
		/// True for an existing collection that is not marked read-only.
		/// </summary>
		public static bool IsWritableCollection(string handle)
		{
			return Exists(handle) && handle.StartsWith("Collection-")
				&& !File.Exists(Path.Combine(PathOf(handle), "readonly"));
		}

		public static string Read(string handle, string part)
		{
			string file = Path.Combine(PathOf(handle), part);
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		public static void Write(string handle, string part, string text)
		{
			File.WriteAllText(Path.Combine(PathOf(handle), part), text);
		}

		/// <summary>
		/// Makes the folder of a new item with a number that no other item of its kind has.
		/// </summary>
		public static int NewHandle(string kind)
		{
			Directory.CreateDirectory(Root);
			int max = 0;
			foreach (string dir in Directory.GetDirectories(Root, kind + "-*"))
			{
				int n;
				if (int.TryParse(Path.GetFileName(dir).Substring(kind.Length + 1), out n) && n > max)
					max = n;
			}
			Directory.CreateDirectory(PathOf(kind + "-" + (max + 1)));
			return max + 1;
		}

		public static List<string> Children(string handle)
		{
			List<string> children = new List<string>();
			foreach (string dir in Directory.GetDirectories(Root))
			{
				string child = Path.GetFileName(dir);
				if (Read(child, "parent") == handle)
					children.Add(child);
			}
			children.Sort(StringComparer.Ordinal);
			return children;
		}

		public static Dictionary<string, string> ReadProps(string handle)
		{
			Dictionary<string, string> props = new Dictionary<string, string>();
			foreach (string line in Read(handle, "props").Split('\n'))
			{
				string[] pair = line.Split(new char[] { '=' }, 2);
				if (pair.Length == 2)
					props[pair[0]] = pair[1];
			}
			return props;
		}
	}
}
