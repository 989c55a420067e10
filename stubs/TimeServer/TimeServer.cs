// Stands in for the game's time server: answers GET /tmp_4_hww/time.php with the current date and
// time on this machine. The game reaches it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT),
// so the URL in Core stays as it is.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class TimeServer {
	TcpListener listener;

	public int Port {
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	// Port 0 takes any free port.
	public TimeServer(int port) {
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Stop();
	}

	void Serve() {
		while (true) {
			TcpClient client;
			try {
				client = listener.AcceptTcpClient();
			} catch (Exception) {
				return;
			}
			using (client) {
				try {
					Answer(client.GetStream());
				} catch (IOException) {
				}
			}
		}
	}

	// The request line is "GET http://host/tmp_4_hww/time.php HTTP/1.1" through a proxy, or
	// "GET /tmp_4_hww/time.php HTTP/1.1" when asked directly.
	static void Answer(NetworkStream stream) {
		StreamReader reader = new StreamReader(stream, Encoding.ASCII);
		string request = reader.ReadLine() ?? "";
		string line;
		while (!string.IsNullOrEmpty(line = reader.ReadLine())) {
		}
		string[] parts = request.Split(' ');
		string path = parts.Length > 1 ? parts[1] : "";
		int query = path.IndexOf('?');
		if (query >= 0) {
			path = path.Substring(0, query);
		}
		bool found = parts[0] == "GET" && path.EndsWith("/tmp_4_hww/time.php");
		string body = found ? DateTime.Now.ToString() : "not found";
		string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: "
			+ Encoding.ASCII.GetByteCount(body) + "\r\nConnection: close\r\n\r\n";
		byte[] bytes = Encoding.ASCII.GetBytes(head + body);
		stream.Write(bytes, 0, bytes.Length);
	}

	public static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
		TimeServer server = new TimeServer(port);
		Console.WriteLine("time server on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
