// Stand-in for the SmartFox game server (SmartFoxServer 2X) that the game's SmartFox client talks to: zones,
// login, "The Lobby", created rooms (removed when empty), user/room variables, private messages, lag pings.
// All state in memory, one lock; one background thread per connection; bound to 127.0.0.1 only.
//
// Protocol (shared with the client replacement in stubs/Plugins/Sfs2X, which keeps its own copy of the shapes):
// one JSON object per line over TCP, UTF-8, field "t" = message type.
//   typed value  {"n": name, "t": "i"|"b"|"s", "v": value}  (variables and SFSObject entries; the server passes
//                them through untouched)
//   user         {"id", "name", "vars": [typed value]}
//   room info    {"id", "name", "count", "vars": [typed value], "users": [user] (join only)}
// client -> server
//   login {user, zone}   logout {}   setVars {vars}   join {room: name, leave: id|null}
//   leave {room: id}   create {name, max (0 = no limit), vars, autoJoin, leave: id|null}   pm {to: user id, message, data}
//   ping {at}   (allowed before login; everything else but login needs a login)
// server -> client
//   login {user, zone, rooms: [room info]}   loginError {errorMessage}   logout {}
//   roomAdd {room: info} (whole zone)   roomRemove {room: id} (whole zone)   roomCreationError {errorMessage}
//   roomJoin {room: info with users} (joiner)   roomJoinError {errorMessage}
//   userEnter {room: id, user} (others in the room)   userExit {room: id, user: id} (whole room, leaver included)
//   userVars {user} (everyone sharing a room with the user, and the user)
//   pm {sender: user, message, data} (recipient, echoed to sender)   pong {at} (echo of ping)
// A join (or create with autoJoin) sends roomJoin/userEnter first, then leaves the "leave" room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class SmartFoxServer
{
	const string Lobby = "The Lobby";

	class Zone
	{
		public string Name;
		public List<SfsRoom> Rooms = new List<SfsRoom>();
		public Dictionary<string, Client> Users = new Dictionary<string, Client>(); // by login name
	}

	class SfsRoom
	{
		public int Id, MaxUsers; // MaxUsers 0 = no limit
		public string Name;
		public bool Permanent;
		public JsonArray Vars = new JsonArray();
		public List<Client> Users = new List<Client>();
	}

	class Client
	{
		public StreamWriter Writer;
		public int Id;
		public string Name; // null until logged in
		public Zone Zone;
		public Dictionary<string, JsonNode> Vars = new Dictionary<string, JsonNode>();
		public List<SfsRoom> Rooms = new List<SfsRoom>();
	}

	readonly int port;
	readonly object gate = new object();
	readonly Dictionary<string, Zone> zones = new Dictionary<string, Zone>();
	int nextUserId, nextRoomId;
	TcpListener listener;

	public SmartFoxServer(int port) => this.port = port;

	// Binds 127.0.0.1:port (0 = any free port), accepts clients on background threads, returns the bound port.
	public int Start()
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Thread accept = new Thread(() =>
		{
			while (true)
			{
				TcpClient tcp = listener.AcceptTcpClient();
				Thread serve = new Thread(() => Serve(tcp));
				serve.IsBackground = true;
				serve.Start();
			}
		});
		accept.IsBackground = true;
		accept.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	void Serve(TcpClient tcp)
	{
		Console.WriteLine("SFS connection from " + tcp.Client.RemoteEndPoint);
		Client c = new Client();
		try
		{
			NetworkStream stream = tcp.GetStream();
			c.Writer = new StreamWriter(stream, new UTF8Encoding(false));
			c.Writer.AutoFlush = true;
			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				try
				{
					lock (gate)
					{
						Handle(c, JsonNode.Parse(line).AsObject());
					}
				}
				catch (Exception e) when (!(e is IOException)) // a bad line is skipped
				{
					Console.WriteLine("SFS bad message (" + e.Message + "): " + line);
				}
			}
		}
		catch (IOException)
		{
		}
		lock (gate)
		{
			if (c.Name != null)
			{
				Logout(c, false);
			}
		}
		tcp.Close();
	}

	// Caller holds gate.
	void Handle(Client c, JsonObject m)
	{
		string type = (string)m["t"];
		if (type == "ping")
		{
			Send(c, new JsonObject { ["t"] = "pong", ["at"] = m["at"].DeepClone() });
		}
		else if (type == "login")
		{
			Login(c, m);
		}
		else if (c.Name == null)
		{
			// not logged in: ignored
		}
		else if (type == "logout")
		{
			Logout(c, true);
		}
		else if (type == "setVars")
		{
			foreach (JsonNode e in m["vars"].AsArray())
			{
				c.Vars[(string)e["n"]] = e.DeepClone();
			}
			HashSet<Client> to = new HashSet<Client> { c };
			c.Rooms.ForEach(r => to.UnionWith(r.Users));
			foreach (Client u in to)
			{
				Send(u, new JsonObject { ["t"] = "userVars", ["user"] = UserInfo(c) });
			}
		}
		else if (type == "join")
		{
			SfsRoom room = c.Zone.Rooms.Find(r => r.Name == (string)m["room"]);
			string error = room == null ? "Room not found: " + m["room"]
				: c.Rooms.Contains(room) ? "Room already joined: " + room.Name
				: room.MaxUsers > 0 && room.Users.Count >= room.MaxUsers ? "Room is full: " + room.Name : null;
			if (error != null)
			{
				Send(c, new JsonObject { ["t"] = "roomJoinError", ["errorMessage"] = error });
			}
			else
			{
				Join(c, room, (int?)m["leave"]);
			}
		}
		else if (type == "leave")
		{
			c.Rooms.FindAll(r => r.Id == (int)m["room"]).ForEach(r => Leave(c, r));
		}
		else if (type == "create")
		{
			string name = (string)m["name"];
			if (string.IsNullOrEmpty(name) || c.Zone.Rooms.Exists(r => r.Name == name))
			{
				Send(c, new JsonObject { ["t"] = "roomCreationError", ["errorMessage"] = "Room name already taken: " + name });
				return;
			}
			SfsRoom room = new SfsRoom { Id = ++nextRoomId, Name = name, MaxUsers = (int)m["max"], Vars = m["vars"].DeepClone().AsArray() };
			c.Zone.Rooms.Add(room);
			foreach (Client u in c.Zone.Users.Values)
			{
				Send(u, new JsonObject { ["t"] = "roomAdd", ["room"] = RoomInfo(room, false) });
			}
			if ((bool)m["autoJoin"])
			{
				Join(c, room, (int?)m["leave"]);
			}
		}
		else if (type == "pm")
		{
			Client to = c.Zone.Users.Values.FirstOrDefault(u => u.Id == (int)m["to"]);
			JsonObject pm = new JsonObject { ["t"] = "pm", ["sender"] = UserInfo(c), ["message"] = (string)m["message"], ["data"] = m["data"].DeepClone() };
			if (to != null)
			{
				Send(to, pm);
				if (to != c)
				{
					Send(c, pm);
				}
			}
		}
	}

	void Login(Client c, JsonObject m)
	{
		string name = (string)m["user"];
		string zoneName = (string)m["zone"] ?? "";
		if (!zones.TryGetValue(zoneName, out Zone zone))
		{
			zones[zoneName] = zone = new Zone { Name = zoneName };
			zone.Rooms.Add(new SfsRoom { Id = ++nextRoomId, Name = Lobby, Permanent = true });
		}
		string error = c.Name != null ? "Already logged in"
			: string.IsNullOrEmpty(name) ? "Empty user name"
			: zone.Users.ContainsKey(name) ? "User name already logged in: " + name : null;
		if (error != null)
		{
			Send(c, new JsonObject { ["t"] = "loginError", ["errorMessage"] = error });
			return;
		}
		c.Id = ++nextUserId;
		c.Name = name;
		c.Zone = zone;
		zone.Users[name] = c;
		JsonArray rooms = new JsonArray();
		zone.Rooms.ForEach(r => rooms.Add(RoomInfo(r, false)));
		Send(c, new JsonObject { ["t"] = "login", ["user"] = UserInfo(c), ["zone"] = zone.Name, ["rooms"] = rooms });
		Console.WriteLine("SFS login " + name + " (user " + c.Id + ", zone \"" + zone.Name + "\")");
	}

	void Logout(Client c, bool reply)
	{
		new List<SfsRoom>(c.Rooms).ForEach(r => Leave(c, r));
		c.Zone.Users.Remove(c.Name);
		c.Name = null;
		c.Zone = null;
		c.Vars.Clear();
		if (reply)
		{
			Send(c, new JsonObject { ["t"] = "logout" });
		}
	}

	// Joins first, then leaves the room to leave (if any and not this one).
	void Join(Client c, SfsRoom room, int? leaveId)
	{
		room.Users.Add(c);
		c.Rooms.Add(room);
		Send(c, new JsonObject { ["t"] = "roomJoin", ["room"] = RoomInfo(room, true) });
		foreach (Client u in room.Users)
		{
			if (u != c)
			{
				Send(u, new JsonObject { ["t"] = "userEnter", ["room"] = room.Id, ["user"] = UserInfo(c) });
			}
		}
		SfsRoom old = c.Rooms.Find(r => r.Id == leaveId && r != room);
		if (old != null)
		{
			Leave(c, old);
		}
	}

	void Leave(Client c, SfsRoom room)
	{
		foreach (Client u in room.Users)
		{
			Send(u, new JsonObject { ["t"] = "userExit", ["room"] = room.Id, ["user"] = c.Id });
		}
		room.Users.Remove(c);
		c.Rooms.Remove(room);
		if (room.Users.Count == 0 && !room.Permanent)
		{
			c.Zone.Rooms.Remove(room);
			foreach (Client u in c.Zone.Users.Values)
			{
				Send(u, new JsonObject { ["t"] = "roomRemove", ["room"] = room.Id });
			}
		}
	}

	static JsonObject UserInfo(Client c)
	{
		return new JsonObject { ["id"] = c.Id, ["name"] = c.Name, ["vars"] = new JsonArray(c.Vars.Values.Select(v => v.DeepClone()).ToArray()) };
	}

	static JsonObject RoomInfo(SfsRoom r, bool withUsers)
	{
		JsonObject info = new JsonObject { ["id"] = r.Id, ["name"] = r.Name, ["count"] = r.Users.Count, ["vars"] = r.Vars.DeepClone() };
		if (withUsers)
		{
			info["users"] = new JsonArray(r.Users.Select(u => (JsonNode)UserInfo(u)).ToArray());
		}
		return info;
	}

	static void Send(Client c, JsonObject m)
	{
		try
		{
			c.Writer.WriteLine(m.ToJsonString());
		}
		catch (Exception)
		{
			// a broken connection is cleaned up by its own reading thread
		}
	}
}
