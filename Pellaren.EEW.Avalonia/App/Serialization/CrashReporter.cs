/*
 * Writes a plain-text crash report to the application's log directory when an exception reaches
 * the app domain's unhandled-exception event or the task scheduler's unobserved-task-exception
 * event. InstallHandlers subscribes to both events once and caches the delegate instances in
 * Handlers. Both callbacks pass the source and the exception to DumpException. DumpException
 * writes the exception, then memory, loaded assemblies, cultures, operating system, GC, process
 * and thread details. The unobserved-task callback also marks the exception as observed once the
 * report has been written.
 */
using Pellaren.EEW;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace App.Serialization
{
	static class CrashReporter
	{
		/// <summary>
		/// Set on the first call to InstallHandlers, so that later calls return at once and each
		/// event gets a single subscription.
		/// </summary>
		static bool Installed;
		public static void InstallHandlers()
		{
			if (Installed) return;
			Installed = true;
			// The ??= creates each delegate only once and keeps it in Handlers, so the same
			// instance is available if it ever needs to be removed with -=.
			AppDomain.CurrentDomain.UnhandledException += Handlers.DomainExceptionHandler ??= new UnhandledExceptionEventHandler(OnUnhandledException);
			TaskScheduler.UnobservedTaskException += Handlers.TaskExceptionHandler ??= new EventHandler<UnobservedTaskExceptionEventArgs>(OnUnobservedTaskException);
		}
		private static void OnUnhandledException(object From, UnhandledExceptionEventArgs Arg)
		{
			// ExceptionObject is typed as object; if it is not an Exception, the as-cast yields
			// null and the report starts with an empty line.
			DumpException(From, Arg.ExceptionObject as Exception);
		}
		private static void OnUnobservedTaskException(object From, UnobservedTaskExceptionEventArgs Arg)
		{
			DumpException(From, Arg.Exception);
			// SetObserved marks the task exception as handled, so a runtime configured to escalate
			// unobserved task exceptions will not end the process for it.
			Arg.SetObserved();
		}
		private static void DumpException(object From, Exception Arg)
		{
			// With no log directory, nothing is written and the exception goes unrecorded.
			string dir = MainApplication.Instance.LogDirectory;
			if (dir == null)
			{
				return;
			}
			// CreateDirectory does nothing when the folder already exists, so it is safe to call
			// on every crash.
			Directory.CreateDirectory(dir);
			// The name uses local time to the second. FileMode.Create replaces any file already at
			// that path, so two reports made within the same second end up as one file.
			using (FileStream fileStream = new FileStream(Path.Combine(dir, string.Format(CultureInfo.InvariantCulture, "Exception.{0:yyyyMMdd_HHmmss}.txt", DateTime.Now)), FileMode.Create))
			using (StreamWriter streamWriter = new StreamWriter(fileStream, SharedSettings.Encoding))
			{
				// Exception.ToString gives the type, message, inner exceptions and stack trace.
				streamWriter.WriteLine(Arg);
				streamWriter.WriteLine();
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Date: {0}", DateTimeOffset.Now));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Source: {0}", From));
				streamWriter.WriteLine();
				streamWriter.WriteLine("Memory information:");
				AppDomain appDomain = AppDomain.CurrentDomain;
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Survived memory size: {0}", appDomain.MonitoringSurvivedMemorySize));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Total allocated memory size: {0}", appDomain.MonitoringTotalAllocatedMemorySize));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Total processor time: {0}", appDomain.MonitoringTotalProcessorTime));
				streamWriter.WriteLine();
				streamWriter.WriteLine("Assemblies:");
				// Lists the full name of every assembly loaded at the time of the crash, one per
				// line.
				foreach (Assembly assembly in appDomain.GetAssemblies())
				{
					streamWriter.WriteLine(assembly.GetName().FullName);
				}
				streamWriter.WriteLine();
				streamWriter.WriteLine("Platform:");
				// The culture values come from SharedCultures, not from the current thread.
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Culture: {0}", SharedCultures.CurrentCulture));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "UICulture: {0}", SharedCultures.CurrentUICulture));
				streamWriter.WriteLine();
				streamWriter.WriteLine("Operating System Information:");
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "OSVersion: {0}", Environment.OSVersion));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "ProcessorCount: {0}", Environment.ProcessorCount));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "SystemPageSize: {0}", Environment.SystemPageSize));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Version: {0}", Environment.Version));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "WorkingSet: {0}", Environment.WorkingSet));
				streamWriter.WriteLine();
				streamWriter.WriteLine("GC infomation:");
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "AllocatedBytesForCurrentThread: {0}", GC.GetAllocatedBytesForCurrentThread()));
				// Passing false avoids forcing a precise allocation count or a garbage collection
				// while the report is being written.
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "TotalAllocatedBytes: {0}", GC.GetTotalAllocatedBytes(false)));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "TotalMemory: {0}", GC.GetTotalMemory(false)));
				streamWriter.WriteLine();
				streamWriter.WriteLine("Process information:");
				// The process figures are memory sizes in bytes and processor times as TimeSpan
				// values, as Process reports them.
				Process currentProcess = Process.GetCurrentProcess();
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "BasePriority: {0}", currentProcess.BasePriority));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "PriorityClass: {0}", currentProcess.PriorityClass));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "HandleCount: {0}", currentProcess.HandleCount));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "NonpagedSystemMemorySize64: {0}", currentProcess.NonpagedSystemMemorySize64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "PagedSystemMemorySize64: {0}", currentProcess.PagedSystemMemorySize64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "PagedMemorySize64/PeakPagedMemorySize64: {0}/{1}", currentProcess.PagedMemorySize64, currentProcess.PeakPagedMemorySize64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "VirtualMemorySize64/PeakVirtualMemorySize64: {0}/{1}", currentProcess.VirtualMemorySize64, currentProcess.PeakVirtualMemorySize64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "WorkingSet64/PeakWorkingSet64: {0}/{1}", currentProcess.WorkingSet64, currentProcess.PeakWorkingSet64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "PrivateMemorySize64: {0}", currentProcess.PrivateMemorySize64));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "StartTime: {0}", currentProcess.StartTime));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "PrivilegedProcessorTime: {0}", currentProcess.PrivilegedProcessorTime));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "TotalProcessorTime: {0}", currentProcess.TotalProcessorTime));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "UserProcessorTime: {0}", currentProcess.UserProcessorTime));
				streamWriter.WriteLine();
				streamWriter.WriteLine("Thread information:");
				// This describes the thread running the handler. For unobserved task exceptions,
				// that is usually not the thread that threw.
				Thread currentThread = Thread.CurrentThread;
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Name: {0}", currentThread.Name));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "IsBackground: {0}", currentThread.IsBackground));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "IsThreadPoolThread: {0}", currentThread.IsThreadPoolThread));
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "Priority: {0}", currentThread.Priority));
				streamWriter.WriteLine();
			}
		}
		/// <summary>
		/// Holds the delegate instances created once by InstallHandlers.
		/// </summary>
		private static class Handlers
		{
			public static UnhandledExceptionEventHandler DomainExceptionHandler;
			public static EventHandler<UnobservedTaskExceptionEventArgs> TaskExceptionHandler;
		}
	}
}
