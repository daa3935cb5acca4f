/*
 * Owns the socket server instance and answers document lookups for an application by its process
 * name and id.
 */
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Logging;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
	public class SocketDocumentRetreiver : IDocumentRetreiver
	{
		private DocumentSocketServer server;

		public SocketDocumentRetreiver()
		{
			// Builds the caches and starts the server.
			server = new DocumentSocketServer();
		}

		public DocumentInfo? GetDocument(ApplicationInfo application)
		{
			return DocumentSocketServer.GetDocument(application.ProcessName, application.ProcessId);
		}
	}
}
