/*
 * Runs the plug-in the way the host would and checks what its services report. Because pluginPort
 * is declared before registry, field initialisation probes for the first free loopback port from
 * 43 before Load constructs the plug-in, and the tests then expect its server on that port.
 * Messages go as JSON over a WebSocket at /Document and are read back through the static
 * DocumentSocketServer.GetDocument, which WaitFor polls, while Find writes to DocumentCacheById
 * directly and skips the socket. The registry, server and cache are shared by every test, so the
 * tests pick different process names or ids for their messages.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Plugins;
using WebSocketSharp;
using Xunit;

namespace Plugins.Socket.Tests
{
	public class PluginTests
	{
		// The plug-in is loaded once, as the host does: its server holds its port until the process ends.
		private static readonly int pluginPort = FirstFreePort(43);

		private static readonly ServiceRegistry registry = Load();

		/// <summary>
		/// Interlocked.Increment makes the first id 1001 and keeps ids unique if tests run in
		/// parallel, well away from the small ids the socket tests send.
		/// </summary>
		private static int nextId = 1000;

		private static ServiceRegistry Load()
		{
			var registry = new ServiceRegistry();
			foreach (var type in typeof(PluginRegistrator).Assembly.GetTypes().Where(t => t.IsDefined(typeof(PluginAttribute), false)))
				Activator.CreateInstance(type, registry);
			return registry;
		}

		/// <summary>
		/// Binds and releases a loopback listener; a SocketException means the port is taken, so it
		/// tries the next one, e.g. 43 taken and 44 free gives 44.
		/// </summary>
		private static int FirstFreePort(int from)
		{
			var listener = new TcpListener(IPAddress.Loopback, from);
			try
			{
				listener.Start();
				listener.Stop();
				return from;
			}
			catch (SocketException)
			{
				return FirstFreePort(from + 1);
			}
		}

		private static void Send(int port, BrowserMessage message)
		{
			using (var socket = new WebSocket("ws://localhost:" + port + "/Document"))
			{
				socket.Connect();
				Assert.Equal(WebSocketState.Open, socket.ReadyState);
				socket.Send(JsonConvert.SerializeObject(message));
			}
		}

		private static string? Describe(DocumentInfo? document)
		{
			// Null fields print as empty, which is why the expected strings with no title end in a
			// space.
			return document == null ? null : $"{document.DocumentType} {document.DocumentName} {document.DocumentGroupName} {document.Title}";
		}

		private static string? WaitFor(string processName, int processId)
		{
			// Messages arrive asynchronously, so this polls up to 250 times at 20 ms, about five
			// seconds, and gives null if nothing showed up.
			for (var i = 0; i < 250 && DocumentSocketServer.GetDocument(processName, processId) == null; i++)
				Thread.Sleep(20);
			return Describe(DocumentSocketServer.GetDocument(processName, processId));
		}

		private static string? Find(BrowserMessage message)
		{
			var id = Interlocked.Increment(ref nextId);
			DocumentSocketServer.DocumentCacheById![id] = message;
			return Describe(DocumentSocketServer.GetDocument("none.exe", id));
		}

		[Fact]
		public void LoadingRegistersBothAndStartsServer()
		{
			Assert.IsType<SocketDocumentRetreiver>(registry.Resolve<IDocumentRetreiver>());
			Assert.IsType<SocketStatusProvider>(registry.Resolve<IApplicationStatusProvider>());
			Send(pluginPort, new BrowserMessage { ProcessName = "started" });
		}

		[Fact]
		public void MessageOverSocketIsFoundByRetriever()
		{
			Send(pluginPort, new BrowserMessage { ProcessName = "chrome", DocumentType = "web", Url = "https://Example.com/a?b=1", Title = "A" });
			Send(pluginPort, new BrowserMessage { ProcessName = "other", ProcessId = 42, DocumentType = "web", Url = "https://id.org/" });

			WaitFor("chrome.exe", 1);
			var retriever = registry.Resolve<IDocumentRetreiver>();
			// The message named "chrome" is expected under "chrome.exe" with the URL's host
			// lowercased in the name and the host as the group.
			Assert.Equal("web https://example.com/a?b=1 example.com A", Describe(retriever.GetDocument(new ApplicationInfo { ProcessName = "chrome.exe", ProcessId = 1 })));
			Assert.Equal("web https://id.org/ id.org ", WaitFor("unknown.exe", 42));
		}

		[Fact]
		public void StatusTellsPrivateFromNormal()
		{
			Send(pluginPort, new BrowserMessage { ProcessId = 43, IsPrivate = true, DocumentType = "web", Url = "https://p.org/" });
			WaitFor("x.exe", 43);

			var status = registry.Resolve<IApplicationStatusProvider>();
			Assert.Equal(ApplicationStatus.Private, status.GetApplicationStatus(new ActiveProcess { ProcessName = "x.exe", ProcessId = 43 }, IntPtr.Zero));
			Assert.Equal(ApplicationStatus.Normal, status.GetApplicationStatus(new ActiveProcess { ProcessName = "notepad.exe", ProcessId = 9 }, IntPtr.Zero));
		}

		[Fact]
		public void DocumentGroupFollowsType()
		{
			Assert.Equal("file /home/me/notes.txt notes.txt ", Find(new BrowserMessage { DocumentType = "file", Url = "/home/me/notes.txt" }));
			Assert.Equal("mail inbox inbox ", Find(new BrowserMessage { DocumentType = "mail", Url = "inbox" }));
			Assert.Equal("web doc group ", Find(new BrowserMessage { DocumentType = "web", Url = "https://x.org/", Document = "doc", DocumentGroup = "group" }));
			Assert.Equal("file /src/Main.cs Main.cs Main", Find(new BrowserMessage { DocumentName = "/src/Main.cs", Title = "Main" }));
		}

		[Fact]
		public void NoDocumentGivesNull()
		{
			Assert.Null(Find(new BrowserMessage { DocumentType = "web", Url = "not a url" }));
			Assert.Null(DocumentSocketServer.GetDocument("nothing.exe", -1));
		}

		[Fact]
		public void TakenPortMovesServerToNextOne()
		{
			// The first server still holds pluginPort, so the new one is expected on the next free
			// port above it.
			var next = FirstFreePort(pluginPort + 1);
			new DocumentSocketServer();
			Send(next, new BrowserMessage { ProcessName = "moved" });
		}
	}
}
