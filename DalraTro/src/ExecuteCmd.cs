/*
 * Runs a shell command line through cmd /c, either blocking the caller or on a background thread.
 * Failures go to the Application event log under the source OPOSServiceObjects instead of being
 * thrown, so callers never see an error from either method.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace DalraTro
{
	[Guid("53DC6C00-5AAA-43B2-9BD0-0858A9BB6AA8")]
	public static class ExecuteCmd
	{
		/// <summary>
		/// Takes object so the method matches the thread start used by ExecuteCommandAsync; a
		/// non-string argument fails the cast and ends up in the log.
		/// </summary>
		public static void ExecuteCommandSync(object command)
		{
			try
			{
				string arguments = (string)command;
				// /c makes cmd exit once the command finishes, which lets the output stream end.
				ProcessStartInfo startInfo = new ProcessStartInfo("cmd", "/c " + arguments);
				startInfo.RedirectStandardOutput = true;
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
				using Process process = new Process
				{
					StartInfo = startInfo
				};
				process.Start();
				// ReadToEnd blocks until the process closes its output, so the call returns only
				// after the command completes; standard error is not redirected.
				Console.WriteLine(process.StandardOutput.ReadToEnd());
			}
			catch (Exception ex)
			{
				using (EventLog eventLog = new EventLog("Application"))
				{
					eventLog.Source = "OPOSServiceObjects";
					eventLog.WriteEntry("ExecuteCommandSync : '" + command + "' Error: " + ex.Message, EventLogEntryType.Error);
				}
			}
		}

		public static void ExecuteCommandAsync(string command)
		{
			try
			{
				// A background thread does not keep the process alive at exit. Errors raised
				// inside the command run are caught by ExecuteCommandSync on that thread, so the
				// handlers below cover only creating and starting it.
				new Thread(ExecuteCommandSync)
				{
					IsBackground = true,
					Priority = ThreadPriority.AboveNormal
				}.Start(command);
			}
			catch (ThreadStartException ex)
			{
				using (EventLog eventLog = new EventLog("Application"))
				{
					eventLog.Source = "OPOSServiceObjects";
					eventLog.WriteEntry("ExecuteCommandAsync : '" + command + "' Error: " + ex.Message, EventLogEntryType.Error);
				}
			}
			catch (ThreadAbortException ex)
			{
				using (EventLog eventLog = new EventLog("Application"))
				{
					eventLog.Source = "OPOSServiceObjects";
					eventLog.WriteEntry("ExecuteCommandAsync : '" + command + "' Error: " + ex.Message, EventLogEntryType.Error);
				}
			}
			catch (Exception ex)
			{
				using (EventLog eventLog = new EventLog("Application"))
				{
					eventLog.Source = "OPOSServiceObjects";
					eventLog.WriteEntry("ExecuteCommandAsync : '" + command + "' Error: " + ex.Message, EventLogEntryType.Error);
				}
			}
		}
	}
}
