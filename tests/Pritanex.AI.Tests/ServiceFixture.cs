using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Pritanex.AI.Tests;

/// <summary>
/// Starts stubs/ChatService on a free loopback port, with a length limit of 2000 characters, and
/// holds a folder for the files of the tests.
/// </summary>
public sealed class ServiceFixture : IDisposable
{
	private readonly Process service;

	public ServiceFixture()
	{
		var port = FreePort();
		Url = $"http://127.0.0.1:{port}/v1/chat/completions";
		var start = new ProcessStartInfo("dotnet", $"ChatService.dll --urls http://127.0.0.1:{port} --max-chars 2000")
		{
			WorkingDirectory = AppContext.BaseDirectory
		};
		start.Environment["Logging__LogLevel__Default"] = "Warning";
		service = Process.Start(start)!;
		using var client = new HttpClient();
		for (var tries = 0; tries < 100; tries++)
		{
			try
			{
				client.GetAsync(Url).Wait();
				return;
			}
			catch (AggregateException)
			{
				Thread.Sleep(100);
			}
		}
	}

	public string Url { get; }

	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static string Folder { get; } = Directory.CreateTempSubdirectory("pritanex-tests").FullName;

	public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

	/// <summary>
	/// Writes lines to a file of the test folder and gives its path.
	/// </summary>
	public static string Write(string name, IEnumerable<string> lines)
	{
		var path = Path.Combine(Folder, name);
		File.WriteAllLines(path, lines);
		return path;
	}

	public void Dispose() => service.Kill(true);
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
