/*
 * Example host: does the OPOS control object's part. It creates a service object as COM's
 * CreateObject would (by ProgId attribute or full class name, from the assemblies beside it), is
 * the event sink it hands to OpenService, and runs commands, one OPOS call per line, from a file
 * or standard input. Each call prints its return value, ResultCode, ResultCodeExtended,
 * ErrorString and every ref/out value.
 *
 *   Registry <file.reg>         writes the keys of a .reg file, as an installer would
 *                               (%EXAMPLES% is the file's folder, %TEMP% the temp folder)
 *   Create <ProgId|class name>  creates the service object
 *   ErrorResponse <n>           the answer to SOError (default 12, OPOS_ER_CLEAR)
 *   Answer <event> <text>       the pString answer to an SODirectIO request
 *   <Method> <args...>          calls the method; an object parameter gets this sink, a Type
 *                               parameter the service object's class
 *   <Interface>.<Method> ...    calls it through that interface (e.g. IOPOSSOSettings)
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using DalraTro;
using Microsoft.Win32;

namespace Host
{
	public class Program : COPOSEvents
	{
		private object so;
		private int errorResponse = 12;
		private readonly Dictionary<int, string> answers = new Dictionary<int, string>();

		public static int Main(string[] args)
		{
			// The folder holds the cmd stand-in that runs vendor programs.
			string baseDir = AppDomain.CurrentDomain.BaseDirectory;
			Environment.SetEnvironmentVariable("PATH", baseDir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Program host = new Program();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "" || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				try
				{
					host.Run(Split(line));
				}
				catch (Exception ex)
				{
					Console.WriteLine("! " + (ex is TargetInvocationException ? ex.InnerException : ex).GetType().Name + ": " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
				}
			}
			return 0;
		}

		/// <summary>
		/// Splits on blanks; "..." keeps blanks, with \" and \\ inside.
		/// </summary>
		public static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted && c == '\\' && i + 1 < line.Length)
					word.Append(line[++i]);
				else if (c == '"')
				{
					quoted = !quoted;
					word = word ?? new StringBuilder();
				}
				else if (!quoted && char.IsWhiteSpace(c))
				{
					if (word != null)
						words.Add(word.ToString());
					word = null;
				}
				else
					(word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null)
				words.Add(word.ToString());
			return words;
		}

		public void Run(List<string> words)
		{
			string[] args = words.Skip(1).ToArray();
			switch (words[0])
			{
				case "Registry":
					ImportRegistry(args[0]);
					return;
				case "Create":
					so = Create(args[0]);
					Console.WriteLine("= " + so.GetType().FullName + " (" + so.GetType().Assembly.GetName().Name + ")");
					return;
				case "ErrorResponse":
					errorResponse = int.Parse(args[0]);
					return;
				case "Answer":
					answers[int.Parse(args[0])] = args[1];
					return;
			}
			Call(words[0], args);
		}

		/// <summary>
		/// The class whose ProgId attribute or full name is the given name, in the assemblies beside
		/// the host.
		/// </summary>
		public static object Create(string name)
		{
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(file).GetTypes();
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type type in types)
				{
					ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (type.FullName == name || (progId != null && progId.Value == name))
						return Activator.CreateInstance(type);
				}
			}
			throw new TypeLoadException("No class " + name);
		}

		/// <summary>
		/// Interface.Method calls the method through that interface of the service object.
		/// </summary>
		private void Call(string name, string[] args)
		{
			IEnumerable<MethodInfo> methods = so.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (name.Contains("."))
			{
				methods = so.GetType().GetInterface(name.Substring(0, name.IndexOf('.'))).GetMethods();
				name = name.Substring(name.IndexOf('.') + 1);
			}
			foreach (MethodInfo method in methods.Where(x => x.Name == name))
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = new object[parameters.Length];
				int given = 0;
				bool fits = true;
				for (int i = 0; i < parameters.Length && fits; i++)
				{
					Type type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
					if (type == typeof(object))
						values[i] = this;
					else if (type == typeof(Type))
						values[i] = so.GetType();
					else if (parameters[i].IsOut)
						values[i] = null;
					else if (given < args.Length && TryConvert(args[given], type, out values[i]))
						given++;
					else
						fits = false;
				}
				if (!fits || given != args.Length)
					continue;
				object result = method.Invoke(so, values);
				StringBuilder report = new StringBuilder("= " + result);
				report.Append(" ResultCode=" + Property("GetPropertyNumber", 6));
				report.Append(" Extended=" + Property("GetPropertyNumber", 7));
				report.Append(" ErrorString=\"" + Property("GetPropertyString", 1016001) + "\"");
				for (int i = 0; i < parameters.Length; i++)
					if (parameters[i].ParameterType.IsByRef)
						report.Append(" " + parameters[i].Name + "=\"" + values[i] + "\"");
				Console.WriteLine(report);
				return;
			}
			throw new MissingMethodException(so.GetType().Name, name + " with " + args.Length + " arguments");
		}

		private object Property(string getter, int index)
		{
			try
			{
				return so.GetType().GetMethod(getter).Invoke(so, new object[] { index });
			}
			catch (Exception)
			{
				return "";
			}
		}

		private static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			try
			{
				if (type == typeof(string))
					value = text;
				else if (type == typeof(bool))
					value = text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
				else if (type.IsPrimitive || type == typeof(decimal))
					value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				else
					return false;
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the keys of a .reg file: [key] sections, [-key] deletes, "name"="text" and
		/// "name"=dword:hex values.
		/// </summary>
		public static void ImportRegistry(string file)
		{
			Environment.SetEnvironmentVariable("EXAMPLES", Path.GetDirectoryName(Path.GetFullPath(file)));
			Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
			RegistryKey key = null;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.StartsWith("[-"))
					Registry.LocalMachine.DeleteSubKeyTree(SubKey(line.Substring(2, line.Length - 3)), false);
				else if (line.StartsWith("["))
					key = Registry.LocalMachine.CreateSubKey(SubKey(line.Substring(1, line.Length - 2)));
				else if (line.StartsWith("\""))
				{
					int eq = line.IndexOf("\"=");
					string name = line.Substring(1, eq - 1);
					string value = line.Substring(eq + 2);
					if (value.StartsWith("dword:"))
						key.SetValue(name, int.Parse(value.Substring(6), NumberStyles.HexNumber), RegistryValueKind.DWord);
					else
						key.SetValue(name, Environment.ExpandEnvironmentVariables(value.Substring(1, value.Length - 2).Replace("\\\\", "\\")));
				}
			}
		}

		private static string SubKey(string path)
		{
			return path.Substring(path.IndexOf('\\') + 1);
		}

		public void SOData(int Status)
		{
			Console.WriteLine("  event Data " + Status);
		}

		public void SODirectIO(int EventNumber, ref int pData, ref string pString)
		{
			string answer;
			if (answers.TryGetValue(EventNumber, out answer))
				pString = answer;
			Console.WriteLine("  event DirectIO " + EventNumber + " pData=" + pData + (answer != null ? " answer=\"" + answer + "\"" : ""));
		}

		public void SOError(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse)
		{
			pErrorResponse = errorResponse;
			Console.WriteLine("  event Error " + ResultCode + "/" + ResultCodeExtended + " locus " + ErrorLocus + " answer " + pErrorResponse);
		}

		public void SOOutputComplete(int OutputID)
		{
			Console.WriteLine("  event OutputComplete " + OutputID);
		}

		public void SOProcessID(out int pProcessID)
		{
			pProcessID = System.Diagnostics.Process.GetCurrentProcess().Id;
		}

		public void SOStatusUpdate(int Data)
		{
			Console.WriteLine("  event StatusUpdate " + Data);
		}
	}
}
