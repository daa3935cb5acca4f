/*
 * Reports a process as private only when a cached browser message marks it private; otherwise,
 * including when nothing is cached, it is reported as normal.
 */
using System;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Logging;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
	public class SocketStatusProvider : IApplicationStatusProvider
	{
		public ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle)
		{
			return DocumentSocketServer.IsPrivate(process.ProcessName, process.ProcessId) ? ApplicationStatus.Private : ApplicationStatus.Normal;
		}
	}
}
