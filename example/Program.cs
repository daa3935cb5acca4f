// The host's part and no more: loads the plug-in as the host does, then asks it, as the host's tracker does, about the applications typed in.
using System;
using System.Linq;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Oblatix.ManicTime.Shared.Plugins;

namespace Plugins.Socket.Example
{
	public static class Program
	{
		public static void Main()
		{
			// Each class in the plug-in's assembly marked with PluginAttribute is constructed with
			// the registry as its only argument, so its services are registered before the Resolve
			// calls below, which throw if a type was never registered.
			var registry = new ServiceRegistry();
			foreach (var type in typeof(PluginRegistrator).Assembly.GetTypes().Where(t => t.IsDefined(typeof(PluginAttribute), false)))
				Activator.CreateInstance(type, registry);
			var retriever = registry.Resolve<IDocumentRetreiver>();
			var statusProvider = registry.Resolve<IApplicationStatusProvider>();

			string? line;
			while ((line = Console.ReadLine()) != null)
			{
				// Blank entries are dropped, so extra spaces are fine, but a process name
				// containing a space splits into three parts and is rejected.
				var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 2 || !int.TryParse(parts[1], out var processId))
				{
					Console.WriteLine("Type: <process name> <process id>");
					continue;
				}

				var document = retriever.GetDocument(new ApplicationInfo { ProcessName = parts[0], ProcessId = processId });
				Console.WriteLine(document == null
					? "No document"
					: $"Document ({document.DocumentType}): {document.DocumentName}, group: {document.DocumentGroupName}, title: {document.Title}");
				// A null status prints as just "Status: ", since concatenating null adds nothing.
				Console.WriteLine("Status: " + statusProvider.GetApplicationStatus(new ActiveProcess { ProcessName = parts[0], ProcessId = processId }, IntPtr.Zero));
			}
		}
	}
}
