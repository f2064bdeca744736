// Stand-in for the cloud service that the app's ODataManager calls: OData v4 over HTTP, the unbound
// functions GetRevision, ListDomainsByNames, GetDomainBySerial, ListAppConfigurationsByDomain,
// ListFirmwaresByDomain, ListMobileProviders (GET Name(arg=value)) and the action RegisterDomain
// (POST, JSON body). It answers from the JSON files of its data folder, <Type>s.json, each an
// array of rows shaped as the app's type (Domains.json, Revisions.json, AppConfigurations.json,
// Firmwares.json, MobileProviders.json), read at each call and filtered by the call's arguments.
// RegisterDomain stores each device it registers as RegisteredDevices/<id>.json. A firmware row's
// FirmwareFile is a path under the data folder: the peer serves that file at that path and answers
// the row with the URL made absolute from the request's host, so it works on any port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Peers
{
	public sealed class CloudPeer : IDisposable
	{
		private const string PEER = "cloud";

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object registrations = new object();

		public int Port { get; }

		/// <summary>Starts listening on http://127.0.0.1:port/ (port 0: a free one) with the data of
		/// the folder.</summary>
		public CloudPeer(int port, string folder)
		{
			this.folder = Path.GetFullPath(folder);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(serve) { IsBackground = true, Name = PEER }.Start();
		}

		/// <summary>cloud &lt;port&gt; &lt;data folder&gt;</summary>
		public static int Run(string[] options)
		{
			if (options.Length != 2 || !int.TryParse(options[0], out int port))
			{
				Console.Error.WriteLine("usage: Peers cloud <port> <data folder>");
				return 2;
			}
			using (var peer = new CloudPeer(port, options[1]))
			{
				Program.Log(PEER, "listening on http://127.0.0.1:" + peer.Port + "/ with the data of " + peer.folder);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(_ => answer(context));
			}
		}

		private void answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			int status = 200;
			byte[] body = null;
			string said;
			bool file = false;
			try
			{
				string path = request.RawUrl.Split('?')[0];
				int open = path.IndexOf('(');
				file = open < 0 && request.HttpMethod == "GET";
				if (file)
				{
					body = firmwareFile(Uri.UnescapeDataString(path.TrimStart('/')));
					said = body == null ? "no such firmware file" : body.Length + " bytes";
				}
				else
				{
					string head = open < 0 ? path : path.Substring(0, open);
					string name = head.Substring(head.LastIndexOf('/') + 1);
					var args = open < 0 ? new Dictionary<string, string>()
						: arguments(Uri.UnescapeDataString(path.Substring(open + 1, path.LastIndexOf(')') - open - 1)));
					JsonNode input = null;
					if (request.HttpMethod == "POST")
					{
						using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
							input = JsonNode.Parse(reader.ReadToEnd());
					}
					JsonNode result = call(request.HttpMethod + " " + name, args, input, "http://" + request.Url.Authority + "/");
					said = result == null ? "no row" : result is JsonArray rows ? rows.Count + " rows" : result.ToJsonString();
					if (result is JsonArray)
						result = new JsonObject { ["value"] = result };
					if (result != null)
						body = Encoding.UTF8.GetBytes(result.ToJsonString());
				}
				status = body != null ? 200 : file ? 404 : 204;
			}
			catch (Exception e) when (e is ArgumentException || e is KeyNotFoundException || e is JsonException)
			{
				status = 400;
				said = e.Message;
			}
			catch (Exception e)
			{
				status = 500;
				said = e.ToString();
			}
			Program.Log(PEER, request.HttpMethod + " " + request.RawUrl + " -> " + status + " " + said);
			try
			{
				context.Response.StatusCode = status;
				if (status >= 400)
					body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = new JsonObject { ["message"] = said } }.ToJsonString());
				if (body != null)
				{
					context.Response.ContentType = status == 200 && file ? "application/octet-stream" : "application/json";
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				Program.Log(PEER, "answer not sent: " + e.Message);
			}
		}

		/// <summary>The call's answer: a row, an array of rows, or null for no row.</summary>
		private JsonNode call(string call, Dictionary<string, string> args, JsonNode input, string root)
		{
			switch (call)
			{
				case "GET GetRevision":
					return rows("Revision").FirstOrDefault(r => text(r, "ResourceName") == args["resourceName"]);
				case "GET ListDomainsByNames":
					string[] names = (args["namesList"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
					return new JsonArray(rows("Domain").Where(r => names.Contains(text(r, "DomainName"))).ToArray());
				case "GET GetDomainBySerial":
					return rows("Domain").FirstOrDefault(r => text(r, "SerialNumber") == args["serialNumber"]);
				case "GET ListAppConfigurationsByDomain":
					return new JsonArray(rows("AppConfiguration").Where(r => text(r, "DomainID") == args["domainID"]).ToArray());
				case "GET ListFirmwaresByDomain":
					var firmwares = rows("Firmware").Where(r => text(r, "DomainID") == args["domainID"]).ToArray();
					foreach (JsonNode firmware in firmwares)
						firmware["FirmwareFile"] = new Uri(new Uri(root), text(firmware, "FirmwareFile")).AbsoluteUri;
					return new JsonArray(firmwares);
				case "GET ListMobileProviders":
					return new JsonArray(rows("MobileProvider").ToArray());
				case "POST RegisterDomain":
					return register(input?["device"] ?? throw new ArgumentException("no device in the body"));
				default:
					throw new ArgumentException("no function or action " + call);
			}
		}

		/// <summary>A device of a known domain is registered (status REGISTERED, 2) and stored; any
		/// other is answered NOT_REGISTERED (3).</summary>
		private JsonNode register(JsonNode device)
		{
			JsonNode record = device.DeepClone();
			bool known = rows("Domain").Any(r => text(r, "DomainID") == text(device, "DomainID"));
			record["RegistrationStatus"] = known ? 2 : 3;
			if (known)
			{
				string store = Path.Combine(folder, "RegisteredDevices");
				lock (registrations)
				{
					Directory.CreateDirectory(store);
					int id = Directory.GetFiles(store, "*.json").Length + 1;
					record["RegisteredDeviceID"] = id;
					record["RegisteredDateTime"] = DateTime.Now.ToString("s");
					File.WriteAllText(Path.Combine(store, id + ".json"), record.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
				}
			}
			return record;
		}

		/// <summary>The bytes of the file at that path under the folder, if a firmware row names it.</summary>
		private byte[] firmwareFile(string path)
		{
			if (!rows("Firmware").Any(r => text(r, "FirmwareFile") == path))
				return null;
			return File.ReadAllBytes(Path.Combine(folder, path));
		}

		/// <summary>The rows of &lt;type&gt;s.json (none if there is no such file), as read now.</summary>
		private JsonNode[] rows(string type)
		{
			string file = Path.Combine(folder, type + "s.json");
			if (!File.Exists(file))
				return new JsonNode[0];
			return JsonNode.Parse(File.ReadAllText(file)).AsArray().Select(r => r.DeepClone()).ToArray();
		}

		/// <summary>The row's value as its text (numbers as written, null when missing or null).</summary>
		private static string text(JsonNode row, string key)
		{
			return row[key]?.ToString();
		}

		/// <summary>OData v4 function arguments "a='it''s',b=12,c=null" (already unescaped):
		/// strings unquoted, null as null.</summary>
		private static Dictionary<string, string> arguments(string text)
		{
			var result = new Dictionary<string, string>();
			int i = 0;
			while (i < text.Length)
			{
				int equals = text.IndexOf('=', i);
				if (equals < 0)
					throw new ArgumentException("no value in " + text);
				string key = text.Substring(i, equals - i).Trim();
				var value = new StringBuilder();
				i = equals + 1;
				bool quoted = i < text.Length && text[i] == '\'';
				if (quoted)
				{
					for (i++; i < text.Length; i++)
					{
						if (text[i] == '\'' && !(i + 1 < text.Length && text[i + 1] == '\''))
							break;
						if (text[i] == '\'')
							i++;
						value.Append(text[i]);
					}
					i++;
				}
				else
				{
					int end = text.IndexOf(',', i);
					end = end < 0 ? text.Length : end;
					value.Append(text, i, end - i);
					i = end;
				}
				string literal = quoted ? value.ToString() : value.ToString().Trim();
				result[key] = !quoted && literal == "null" ? null : literal;
				if (i < text.Length && text[i] == ',')
					i++;
			}
			return result;
		}
	}
}
