// Stands in for the customer server that the app syncs with outside local mode (StartServerConnection,
// SyncServer and its subclasses, ActivitySyncronization, DeviceConfigurationOperation): GalviNia's text
// protocol over TCP. It answers the revision, the users (streamed through TxtStreamingBridge) and the
// installation tree, zone > manager > plant > system > point, from users.json and installations.json of
// its data folder, read at each request; it stores what the app sends in that folder, one file a record:
// activity messages under activities/, photos under photos/ and other files (measures) under measures/,
// the files taken through FileTransferBridge's receiving side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using GalviNia.crc;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.io.file;
using GalviNia.logger;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.txt;
using Sockets.Plugin;
using TorneLor.util;
using TorneLor.utility;

namespace Peers
{
	/// <summary>The customer server on 127.0.0.1: one thread a connection, taking requests until the app
	/// closes it. Port 0 takes a free port (see Port).</summary>
	public sealed class ServerPeer : IDisposable
	{
		private const int TYPE_STREAMING = 2;
		private const int TYPE_CLOSING = 4;
		private const int TYPE_SUCCESS = 8;
		private const int TYPE_FAILURE = 16;

		private static readonly JsonSerializerOptions JSON = new JsonSerializerOptions
		{
			WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		};

		private readonly TcpListener listener;
		private readonly string folder;
		private readonly Logger logger = new Logger("ServerPeer");
		private int records;

		public ServerPeer(int port, string folder)
		{
			this.folder = Path.GetFullPath(folder);
			logger.Console = false;
			listener = Program.Listen(port, serve);
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public static int Run(string[] options)
		{
			if (options.Length < 2 || !int.TryParse(options[0], out int port))
			{
				Console.Error.WriteLine("usage: Peers server <port> <data folder>");
				return 2;
			}
			using (ServerPeer peer = new ServerPeer(port, options[1]))
			{
				Program.Log("server", "listening on 127.0.0.1:" + peer.Port + ", data in " + peer.folder);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose()
		{
			listener.Stop();
		}

		private void serve(TcpClient client)
		{
			string peer = client.Client.RemoteEndPoint.ToString();
			Program.Log("server", "connection from " + peer);
			using (EthernetBridge bridge = new EthernetBridge(logger, new TcpSocketClient(client)))
			{
				while (bridge.Open)
				{
					TxtHeader request = bridge.takeTxtMessage<TxtMessage>(null);
					if (request == null || request.Message == null)
						continue;
					try
					{
						answer(bridge, request);
					}
					catch (Exception e)
					{
						reply(bridge, TYPE_FAILURE, request, "failure: " + e);
					}
				}
			}
			Program.Log("server", "connection from " + peer + " closed");
		}

		private void answer(EthernetBridge bridge, TxtHeader request)
		{
			TxtMessage message = request.Message;
			string name = message.GetType().Name;
			if (message is TxtRevision revision)
			{
				Program.Log("server", "takes revision " + revision.Revision + " of product " + revision.ProductID);
				reply(bridge, TYPE_SUCCESS, request, "revision accepted");
			}
			else if (message is TxtUser user)
			{
				answerUsers(bridge, request, user);
			}
			else if (message is TxtInstallation installation)
			{
				answerInstallations(bridge, request, installation);
			}
			else if (message is TxtFileControl control && control.ScopeInitServerRequest && control.Name == null)
			{
				Program.Log("server", "takes a file-transfer start");
				if (reply(bridge, TYPE_SUCCESS, request, "ready to take a file"))
					storeFile(new FileTransferBridge(bridge, logger).takeFile());
			}
			else if (name.StartsWith("TxtActivity", StringComparison.Ordinal))
			{
				string file = store("activities", name + ".json", JsonSerializer.Serialize(message, message.GetType(), JSON));
				Program.Log("server", "takes " + name + ", stored in " + file);
				reply(bridge, TYPE_SUCCESS, request, "stored");
			}
			else
			{
				Program.Log("server", "takes " + name + ", which it does not serve");
				reply(bridge, TYPE_FAILURE, request, "failure");
			}
		}

		private bool reply(EthernetBridge bridge, int type, TxtHeader request, string text)
		{
			bool sent = bridge.replyTxtRequest(type, request);
			Program.Log("server", "answers " + (type == TYPE_SUCCESS ? "success" : type == TYPE_FAILURE ? "failure" : "type " + type)
				+ (request.ModifierVerify ? " (verified)" : "") + ": " + text + (sent ? "" : " (not sent)"));
			return sent;
		}

		/// <summary>Users: a success marked verified when the app's checksum is the one of the users here,
		/// otherwise all of them streamed.</summary>
		private void answerUsers(EthernetBridge bridge, TxtHeader request, TxtUser asked)
		{
			List<TxtUser> users = read<TxtUser>("users.json").OrderBy(u => u.Username, StringComparer.Ordinal).ToList();
			string checksum = usersChecksum(users);
			Program.Log("server", "takes users with checksum " + asked.Checksum + ", its own is " + checksum);
			if (checksum.Equals(asked.Checksum))
			{
				request.Modifier = IModifier.MODIFIER_VERIFY;
				reply(bridge, TYPE_SUCCESS, request, "users unchanged");
				return;
			}
			bool done = new TxtStreamingBridge<EthernetIO>(bridge, logger).replyStreaming(request, users, typeof(TxtUser));
			Program.Log("server", "answers streaming of " + users.Count + " users (" + string.Join(", ", users.Select(u => u.Username)) + ")"
				+ (done ? ", closing confirmed" : ", not confirmed"));
		}

		/// <summary>The text the app's UserList hashes (CRC32, hex) for the same users.</summary>
		private static string usersChecksum(List<TxtUser> users)
		{
			AStringBuilder text = new AStringBuilder();
			text.Append("N_").Append(users.Count).Append("[");
			foreach (TxtUser user in users)
			{
				text.Append("{").Append(user.Username).Append("-").Append(user.Fullname).Append("-").Append(user.Password)
					.Append("-").Append(user.OperatorID).Append("-").Append(user.RightsMask).Append("}");
				if (user.hasPermissions())
				{
					text.Append("P_").Append(user.listPermissions().Count).Append("[");
					foreach (TxtUserPermission p in user.listPermissions())
						text.Append("{").Append(p.ItemID).Append("-").Append(p.ItemTypeID).Append("-").Append(p.RightTypeID)
							.Append("-").Append(p.ParentID).Append("-").Append(p.ChildID).Append("}");
					text.Append("]");
				}
			}
			text.Append("]");
			return new CRC32().calculate(text.ToString()).Value.ToString("x");
		}

		/// <summary>One node of the tree, named by the IDs the request carries: a success marked verified
		/// when the app's checksum of the node is the one here; with scope 2 the child at Progressive alone;
		/// otherwise the node (Size children, NetTotalPoints) then its children streamed and a closing.</summary>
		private void answerInstallations(EthernetBridge bridge, TxtHeader request, TxtInstallation asked)
		{
			List<TxtInstallation> points = read<TxtInstallation>("installations.json");
			int level = asked.InstallationType;
			List<TxtInstallation> under = points.Where(p => Enumerable.Range(1, level).All(l => idAt(p, l) == idAt(asked, l))).ToList();
			List<TxtInstallation> children = level < TxtInstallation.TYPE_SYSTEM
				? under.GroupBy(p => idAt(p, level + 1)).OrderBy(g => g.Key).Select(g => node(g.ToList(), level + 1)).ToList()
				: under.OrderBy(p => p.PointID).ToList();
			TxtInstallation answer = node(under, level);
			answer.NetTotalPoints = points.Count;
			answer.Size = children.Count;
			Program.Log("server", "takes installation level " + level + " (zone " + asked.ZoneID + ", manager " + asked.ManagerID + ", plant "
				+ asked.PlantID + ", system " + asked.SystemID + ") scope " + asked.Scope + " with checksum " + asked.Checksum + ", its own is " + answer.Checksum);
			request.Message = answer;
			if (answer.Checksum.Equals(asked.Checksum))
			{
				request.Modifier = IModifier.MODIFIER_VERIFY;
				reply(bridge, TYPE_SUCCESS, request, "installations unchanged");
			}
			else if (asked.Scope == TxtInstallation.SCOPE_REQUEST)
			{
				bool found = asked.Progressive > 0 && asked.Progressive <= children.Count;
				if (found)
					request.Message = children[asked.Progressive.Value - 1];
				reply(bridge, found ? TYPE_SUCCESS : TYPE_FAILURE, request, "child " + asked.Progressive + " of " + children.Count);
			}
			else if (reply(bridge, TYPE_STREAMING, request, "streaming of " + children.Count + " children"))
			{
				int progressive = 1;
				foreach (TxtInstallation child in children)
				{
					child.Progressive = progressive++;
					child.Size = children.Count;
					bridge.putTxtMessage(bridge.newTxtRequest(TYPE_STREAMING, child));
				}
				TxtHeader ack = bridge.putTxtRequest<TxtInstallation>(bridge.newTxtRequest(TYPE_CLOSING, new TxtInstallation()), typeof(TxtInstallation));
				Program.Log("server", "streamed " + string.Join(", ", children.Select(c => c.PointID != null ? "point " + c.Point : "node " + idAt(c, level + 1)))
					+ (ack != null && ack.ResponseSuccess ? ", closing confirmed" : ", closing not confirmed"));
			}
		}

		/// <summary>The node at the level over the points under it, with the IDs above, its point count
		/// and the MD5 checksum the app's InstallationTree gives it (points' text at system level,
		/// children's checksums, one a line, above).</summary>
		private static TxtInstallation node(List<TxtInstallation> under, int level)
		{
			TxtInstallation first = under.FirstOrDefault() ?? new TxtInstallation();
			AStringBuilder text = new AStringBuilder("$");
			if (level == TxtInstallation.TYPE_SYSTEM)
			{
				foreach (TxtInstallation point in under.OrderBy(p => p.PointID))
					point.putTextMD5(text, ITxtInstallationMask.INCLUDE_ALL_MASK);
			}
			else
			{
				foreach (var group in under.GroupBy(p => idAt(p, level + 1)).OrderBy(g => g.Key))
					text.Append(node(group.ToList(), level + 1).Checksum).Append("\n");
			}
			return new TxtInstallation
			{
				ZoneID = level >= 1 ? first.ZoneID : null, ManagerID = level >= 2 ? first.ManagerID : null,
				PlantID = level >= 3 ? first.PlantID : null, SystemID = level >= 4 ? first.SystemID : null,
				NodePointCount = under.Count, Checksum = DigestorMD5.digestMD5(text.Append(".").ToString()),
			};
		}

		private static int? idAt(TxtInstallation installation, int level)
		{
			switch (level)
			{
				case TxtInstallation.TYPE_ZONE: return installation.ZoneID;
				case TxtInstallation.TYPE_MANAGER: return installation.ManagerID;
				case TxtInstallation.TYPE_PLANT: return installation.PlantID;
				case TxtInstallation.TYPE_SYSTEM: return installation.SystemID;
				default: return installation.PointID;
			}
		}

		/// <summary>Moves a file that FileTransferBridge took whole into photos/ (images) or measures/.</summary>
		private void storeFile(TorneLor.io.AFile taken)
		{
			if (taken == null)
			{
				Program.Log("server", "file transfer failed, nothing stored");
				return;
			}
			string kind = new[] { ".jpg", ".jpeg", ".png" }.Contains(Path.GetExtension(taken.Name).ToLowerInvariant()) ? "photos" : "measures";
			string target = store(kind, taken.Name, null);
			System.IO.File.Move(taken.AbsolutePath, target, true);
			Program.Log("server", "took file " + taken.Name + " (" + new FileInfo(target).Length + " bytes), stored in " + target);
		}

		/// <summary>Writes one record (or, with no text, only makes room for it) under the kind's folder,
		/// named by the time and a running number so that no record overwrites another.</summary>
		private string store(string kind, string name, string text)
		{
			string path = Path.Combine(folder, kind, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref records).ToString("D4") + "-" + name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (text != null)
				System.IO.File.WriteAllText(path, text);
			return path;
		}

		private List<T> read<T>(string file)
		{
			return JsonSerializer.Deserialize<List<T>>(System.IO.File.ReadAllText(Path.Combine(folder, file)));
		}
	}
}
