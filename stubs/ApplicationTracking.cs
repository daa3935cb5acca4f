// Stand-in for the host application: what its tracker asks of plug-ins about the active application.
using System;

namespace ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
	public interface IDocumentRetreiver
	{
		DocumentInfo? GetDocument(ApplicationInfo application);
	}

	public interface IApplicationStatusProvider
	{
		ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle);
	}

	public class ApplicationInfo
	{
		public string ProcessName { get; set; } = "";

		public int ProcessId { get; set; }
	}

	public class ActiveProcess
	{
		public string ProcessName { get; set; } = "";

		public int ProcessId { get; set; }
	}

	public enum ApplicationStatus
	{
		Normal,
		Private
	}

	public class DocumentInfo
	{
		public string? DocumentName { get; set; }

		public string? DocumentType { get; set; }

		public string? DocumentGroupName { get; set; }

		public string? Title { get; set; }
	}
}
