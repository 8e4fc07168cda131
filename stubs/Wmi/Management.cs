/*
 * Stand-in for the three System.Management (WMI) classes the Hugin driver uses to read the
 * motherboard serial. Mono's WMI is not implemented. Its one query (Win32_BaseBoard) returns the
 * one board whose serial the Linux kernel reports (/sys/class/dmi/id/board_serial) when that file
 * can be read, and no board otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
	public class ManagementObject
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public object this[string propertyName]
		{
			get
			{
				object value;
				return properties.TryGetValue(propertyName, out value) ? value : null;
			}
			internal set { properties[propertyName] = value; }
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		internal readonly List<ManagementObject> Items = new List<ManagementObject>();

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	public class ManagementObjectSearcher
	{
		public ManagementObjectSearcher(string queryString)
		{
		}

		public ManagementObjectCollection Get()
		{
			ManagementObjectCollection result = new ManagementObjectCollection();
			try
			{
				ManagementObject board = new ManagementObject();
				board["SerialNumber"] = File.ReadAllText("/sys/class/dmi/id/board_serial").TrimEnd('\n', '\r', ' ');
				result.Items.Add(board);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			return result;
		}
	}
}
