// Stand-in for the DocuShare client library DSITEMENUMLib, not the real one: see README.md. Items
// read and write the repository folder of Repository.cs.
using System;
using System.Collections.Generic;
using System.IO;

namespace DSITEMENUMLib
{
	public interface IItemObj
	{
		string ParentHandle { get; set; }
		string Title { get; set; }
		string Name { get; set; }
		int HandleNum { get; }
		bool IsReadOnly { get; }
		int DSCreate();
		int DSUpload();
		void set_Prop(string name, object value);
		int DSSaveProps();
		int DSLoadChildren();
		object EnumObjects(int flags);
	}

	public class ItemObj : IItemObj
	{
		const int DSCONTF_FOLDERS = 2, DSCONTF_DOCUMENTS = 4;
		const int BAD_DIRECTORY = -220, BAD_PARAMETER = -222, OPEN_FILE = -210, HTTP_ERROR = -400, PROPS_NOT_FOUND = -204;

		private string kind;
		private int handle;
		private Dictionary<string, string> props = new Dictionary<string, string>();
		private List<ItemObj> children;

		internal ItemObj(string handleName)
		{
			string[] parts = handleName.Split(new char[] { '-' }, 2);
			kind = parts[0];
			if (parts.Length == 2 && !int.TryParse(parts[1], out handle))
				handle = -1;
			Title = Exists ? Repository.Read(Handle, "title") : "";
		}

		private string Handle
		{
			get { return kind + "-" + handle; }
		}

		private bool Exists
		{
			get { return handle != 0 && Repository.Exists(Handle); }
		}

		public string ParentHandle { get; set; }
		public string Title { get; set; }
		/// <summary>For a File, the local file to upload.</summary>
		public string Name { get; set; }

		public int HandleNum
		{
			get { return handle; }
		}

		public bool IsReadOnly
		{
			get { return handle != 0 && (!Exists || (kind == "Collection" && !Repository.IsWritableCollection(Handle))); }
		}

		/// <summary>
		/// Makes a collection titled Title under ParentHandle; its handle number, or a negative code.
		/// </summary>
		public int DSCreate()
		{
			if (kind != "Collection" || handle != 0)
				return BAD_PARAMETER;
			if (!Repository.IsWritableCollection(ParentHandle))
				return HTTP_ERROR;
			handle = Repository.NewHandle(kind);
			Repository.Write(Handle, "parent", ParentHandle);
			Repository.Write(Handle, "title", Title ?? "");
			return handle;
		}

		/// <summary>
		/// Stores the local file Name as a new File under ParentHandle, or as the next version of an
		/// existing one.
		/// </summary>
		public int DSUpload()
		{
			if (kind != "File" || (handle != 0 && !Exists))
				return BAD_PARAMETER;
			byte[] content;
			try
			{
				content = File.ReadAllBytes(Name);
			}
			catch (Exception)
			{
				return OPEN_FILE;
			}
			if (!Repository.IsWritableCollection(ParentHandle))
				return HTTP_ERROR;
			if (handle == 0)
			{
				handle = Repository.NewHandle(kind);
				Repository.Write(Handle, "parent", ParentHandle);
				Repository.Write(Handle, "title", Title ?? "");
			}
			int version = Directory.GetFiles(Repository.PathOf(Handle), "v*").Length + 1;
			File.WriteAllBytes(Path.Combine(Repository.PathOf(Handle), "v" + version), content);
			return 0;
		}

		public void set_Prop(string name, object value)
		{
			props[name] = Convert.ToString(value);
		}

		public int DSSaveProps()
		{
			if (!Exists)
				return PROPS_NOT_FOUND;
			Dictionary<string, string> stored = Repository.ReadProps(Handle);
			foreach (KeyValuePair<string, string> prop in props)
				stored[prop.Key] = prop.Value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> prop in stored)
				lines.Add(prop.Key + "=" + prop.Value);
			Repository.Write(Handle, "props", string.Join("\n", lines.ToArray()));
			return 0;
		}

		public int DSLoadChildren()
		{
			children = null;
			if (kind != "Collection" || !Exists)
				return BAD_DIRECTORY;
			children = new List<ItemObj>();
			foreach (string child in Repository.Children(Handle))
				children.Add(new ItemObj(child));
			return 0;
		}

		/// <summary>
		/// The loaded children of the kinds asked (2 collections, 4 files, 8 other items), or null
		/// when they were not loaded.
		/// </summary>
		public object EnumObjects(int flags)
		{
			if (children == null)
				return null;
			List<ItemObj> found = new List<ItemObj>();
			foreach (ItemObj child in children)
			{
				if ((child.kind == "Collection" && (flags & DSCONTF_FOLDERS) != 0)
					|| (child.kind == "File" && (flags & DSCONTF_DOCUMENTS) != 0))
					found.Add(child);
			}
			return new ItemEnum(found);
		}
	}

	public class ItemEnum
	{
		private List<ItemObj> items;
		private int pos;

		internal ItemEnum(List<ItemObj> items)
		{
			this.items = items;
		}

		public void reset()
		{
			pos = 0;
		}

		/// <summary>Non-zero while an item remains.</summary>
		public int NextPos
		{
			get { return pos < items.Count ? pos + 1 : 0; }
		}

		/// <summary>The next item; moves on.</summary>
		public object nextItem
		{
			get { return items[pos++]; }
		}
	}
}
