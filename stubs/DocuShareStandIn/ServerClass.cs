// Stand-in for the DocuShare client library DSServerMap, not the real one: see README.md. Logon
// checks its parameters and opens the repository folder of Repository.cs; nothing goes over a network.
using System;
using System.IO;
using DSITEMENUMLib;

namespace DSServerMap
{
	public class ServerClass
	{
		public string Name { get; set; }
		public string DocuShareAddress { get; set; }
		public string ProxyAddress { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }
		public int Options { get; set; }

		/// <summary>
		/// 0 on success, else -103 (Login Refused): the address must be an http:// or https:// URL,
		/// and the user name and password must be given.
		/// </summary>
		public int Logon()
		{
			Uri address;
			if (!Uri.TryCreate(DocuShareAddress ?? "", UriKind.Absolute, out address)
				|| (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps)
				|| string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
				return -103;
			Directory.CreateDirectory(Repository.Root);
			return 0;
		}

		public int Logoff()
		{
			return 0;
		}

		/// <summary>
		/// "Collection" or "File" gives a new item; "Collection-N" or "File-N" that item.
		/// </summary>
		public object CreateObject(string handle)
		{
			return new ItemObj(handle);
		}
	}
}
