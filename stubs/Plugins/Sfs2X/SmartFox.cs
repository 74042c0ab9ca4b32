// Stand-in for the SmartFox 2X client API (Sfs2X.SmartFox): a JSON-lines TCP client of the stand-in game server
// (stubs/Server/SmartFoxServer.cs, where the protocol is noted). A background thread connects and reads; it only
// queues what arrives. ProcessEvents, on the caller's thread, applies each message to the client's state (users,
// rooms, variables) and then calls the listeners, so state and listeners live on the caller's thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		readonly List<KeyValuePair<LogLevel, EventListenerDelegate>> logListeners = new List<KeyValuePair<LogLevel, EventListenerDelegate>>();
		readonly Queue<JsonObject> inbox = new Queue<JsonObject>();
		readonly Dictionary<int, SFSUser> userCache = new Dictionary<int, SFSUser>();
		readonly List<int> lagValues = new List<int>();
		int lagQueueSize;

		// Shared with the connection thread and the lag timer: guarded by writeLock.
		readonly object writeLock = new object();
		TcpClient tcp;
		StreamWriter writer;
		Timer lagTimer;
		volatile bool connected;

		/// <summary>
		/// The debug flag is ignored here. In the SmartFox client it turns on debug-level log
		/// output.
		/// </summary>
		public SmartFox(bool debug)
		{
			RoomManager = new SFSRoomManager();
			UserManager = new SFSUserManager(this);
		}

		public bool IsConnected => connected;
		public User MySelf { get; private set; }
		public Room LastJoinedRoom { get; private set; }
		public SFSRoomManager RoomManager { get; private set; }
		public SFSUserManager UserManager { get; private set; }
		public List<Room> RoomList => RoomManager.rooms;
		public Room GetRoomByName(string name) => RoomManager.GetRoomByName(name);

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			if (!listeners.ContainsKey(eventType))
			{
				listeners[eventType] = new List<EventListenerDelegate>();
			}
			listeners[eventType].Add(listener);
		}

		public void RemoveAllEventListeners() => listeners.Clear();

		// The listener gets log events of this level and above; Params["message"] is the text.
		public void AddLogListener(LogLevel level, EventListenerDelegate listener) =>
			logListeners.Add(new KeyValuePair<LogLevel, EventListenerDelegate>(level, listener));

		public void Connect(string host, int port)
		{
			Log(LogLevel.INFO, "Connecting to " + host + ":" + port);
			Thread thread = new Thread(() => Run(host, port));
			thread.IsBackground = true;
			thread.Start();
		}

		public void Disconnect()
		{
			TcpClient old;
			lock (writeLock)
			{
				if (!connected)
				{
					return;
				}
				old = Detach();
			}
			old.Close();
			Enqueue(Msg("_lost", "reason", "manual"));
		}

		public void Send(BaseRequest request)
		{
			if (!connected || (MySelf == null && !(request is LoginRequest)))
			{
				Log(LogLevel.WARN, (connected ? "Not logged in: " : "Not connected: ") + request.GetType().Name + " not sent");
				return;
			}
			Write(request.message);
		}

		// Every interval seconds a ping goes to the server and back; PING_PONG reports the average round trip (ms)
		// of the last queueSize pings.
		public void EnableLagMonitor(bool enabled, int interval = 4, int queueSize = 10)
		{
			lagQueueSize = queueSize;
			lagValues.Clear();
			lock (writeLock)
			{
				lagTimer?.Dispose();
				lagTimer = null;
				if (enabled && connected)
				{
					lagTimer = new Timer(state => Write(Msg("ping", "at", Stopwatch.GetTimestamp())), null, 0, interval * 1000);
				}
			}
		}

		// Applies and dispatches the queued messages one at a time (a throwing listener loses only its own event).
		public void ProcessEvents()
		{
			while (true)
			{
				JsonObject m;
				lock (inbox)
				{
					if (inbox.Count == 0)
					{
						return;
					}
					m = inbox.Dequeue();
				}
				Handle(m);
			}
		}

		void Run(string host, int port)
		{
			TcpClient client = new TcpClient();
			StreamReader reader;
			try
			{
				if (!client.ConnectAsync(host, port).Wait(10000))
				{
					throw new TimeoutException("Connection timed out");
				}
				reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
				lock (writeLock)
				{
					tcp = client;
					writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
					connected = true;
				}
			}
			catch (Exception e)
			{
				client.Dispose();
				Enqueue(Msg("_connection", "error", e.GetBaseException().Message));
				return;
			}
			Enqueue(Msg("_connection", "error", null));
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					JsonObject m = JsonNode.Parse(line).AsObject();
					if ((string)m["t"] == "pong")
					{
						m = Msg("_pong", "rtt", (int)Math.Round(Stopwatch.GetElapsedTime((long)m["at"]).TotalMilliseconds));
					}
					Enqueue(m);
				}
			}
			catch (Exception)
			{
			}
			lock (writeLock)
			{
				if (tcp != client)
				{
					return; // Disconnect() has reported it
				}
				Detach();
			}
			client.Close();
			Enqueue(Msg("_lost", "reason", "unknown"));
		}

		// Caller holds writeLock.
		TcpClient Detach()
		{
			TcpClient old = tcp;
			connected = false;
			tcp = null;
			writer = null;
			lagTimer?.Dispose();
			lagTimer = null;
			return old;
		}

		void Write(JsonObject m)
		{
			string line = m.ToJsonString();
			lock (writeLock)
			{
				try
				{
					writer?.WriteLine(line);
				}
				catch (Exception)
				{
					// the reading thread notices the broken connection
				}
			}
		}

		void Enqueue(JsonObject m)
		{
			lock (inbox)
			{
				inbox.Enqueue(m);
			}
		}

		void Log(LogLevel level, string text)
		{
			JsonObject m = Msg("_log", "message", text);
			m["level"] = (int)level;
			Enqueue(m);
		}

		static JsonObject Msg(string type, string key, JsonNode value) => new JsonObject { ["t"] = type, [key] = value };

		static Dictionary<string, object> P(params object[] keysAndValues)
		{
			Dictionary<string, object> p = new Dictionary<string, object>();
			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				p[(string)keysAndValues[i]] = keysAndValues[i + 1];
			}
			return p;
		}

		void Dispatch(string type, Dictionary<string, object> parameters)
		{
			if (listeners.TryGetValue(type, out List<EventListenerDelegate> list))
			{
				BaseEvent evt = new BaseEvent(parameters);
				foreach (EventListenerDelegate listener in list.ToArray())
				{
					listener(evt);
				}
			}
		}

		void Handle(JsonObject m)
		{
			Room room;
			SFSUser user;
			switch ((string)m["t"])
			{
			case "_log":
				LogLevel level = (LogLevel)(int)m["level"];
				BaseEvent logEvent = new BaseEvent(P("message", (string)m["message"]));
				foreach (KeyValuePair<LogLevel, EventListenerDelegate> kv in logListeners.ToArray())
				{
					if (level >= kv.Key)
					{
						kv.Value(logEvent);
					}
				}
				break;
			case "_connection":
				string error = (string)m["error"];
				Log(error == null ? LogLevel.INFO : LogLevel.ERROR, error == null ? "Connected" : "Connection failed: " + error);
				Dispatch(SFSEvent.CONNECTION, P("success", error == null, "errorMessage", error));
				break;
			case "_lost":
				ClearSession();
				Log(LogLevel.INFO, "Connection lost, reason: " + (string)m["reason"]);
				Dispatch(SFSEvent.CONNECTION_LOST, P("reason", (string)m["reason"]));
				break;
			case "_pong":
				lagValues.Add((int)m["rtt"]);
				if (lagValues.Count > lagQueueSize)
				{
					lagValues.RemoveAt(0);
				}
				Dispatch(SFSEvent.PING_PONG, P("lagValue", (int)Math.Round(lagValues.Average())));
				break;
			case "login":
				ClearSession();
				MySelf = user = UserFrom(m["user"]);
				foreach (JsonNode info in m["rooms"].AsArray())
				{
					RoomFrom(info);
				}
				Log(LogLevel.INFO, "Logged in as " + user.Name + " (id " + user.Id + ") in zone " + (string)m["zone"]);
				// LOGIN carries no parameters here. The SmartFox client passes the user and the
				// server's extra data as "user" and "data".
				Dispatch(SFSEvent.LOGIN, P());
				break;
			case SFSEvent.LOGIN_ERROR:
			case SFSEvent.ROOM_JOIN_ERROR:
			case SFSEvent.ROOM_CREATION_ERROR:
				// Only errorMessage is passed here. SmartFox error events also carry an errorCode.
				Dispatch((string)m["t"], P("errorMessage", (string)m["errorMessage"]));
				break;
			case "logout":
				ClearSession();
				Dispatch(SFSEvent.LOGOUT, P());
				break;
			case "roomAdd":
				Dispatch(SFSEvent.ROOM_ADD, P("room", RoomFrom(m["room"])));
				break;
			case "roomRemove":
				// Removal raises no event here, unlike SmartFox, which dispatches ROOM_REMOVE with
				// the room.
				RoomManager.rooms.Remove(RoomManager.GetRoomById((int)m["room"]));
				break;
			case "roomJoin":
				LastJoinedRoom = room = RoomFrom(m["room"]);
				room.joined = true;
				Dispatch(SFSEvent.ROOM_JOIN, P("room", room));
				break;
			case "userEnter":
				room = RoomManager.GetRoomById((int)m["room"]);
				user = UserFrom(m["user"]);
				if (!room.users.Contains(user))
				{
					room.users.Add(user);
				}
				Dispatch(SFSEvent.USER_ENTER_ROOM, P("user", user, "room", room));
				break;
			case "userExit":
				room = RoomManager.GetRoomById((int)m["room"]);
				user = userCache[(int)m["user"]];
				room.users.Remove(user);
				if (user == MySelf)
				{
					room.count = room.users.Count;
					room.users.Clear();
					room.joined = false;
					if (LastJoinedRoom == room)
					{
						LastJoinedRoom = RoomManager.GetJoinedRooms().LastOrDefault();
					}
				}
				Dispatch(SFSEvent.USER_EXIT_ROOM, P("user", user, "room", room));
				break;
			case "userVars":
				// Only the user is passed here. SmartFox also passes the names of the changed
				// variables as "changedVars".
				Dispatch(SFSEvent.USER_VARIABLES_UPDATE, P("user", UserFrom(m["user"])));
				break;
			case "pm":
				user = UserFrom(m["sender"]);
				Dispatch(SFSEvent.PRIVATE_MESSAGE, P("sender", user, "message", (string)m["message"], "data", SFSObject.FromJson(m["data"])));
				break;
			}
		}

		void ClearSession()
		{
			MySelf = null;
			LastJoinedRoom = null;
			RoomManager.rooms.Clear();
			lagValues.Clear();
		}

		// One object per user id for the life of this client; a snapshot refreshes its variables.
		SFSUser UserFrom(JsonNode snapshot)
		{
			int id = (int)snapshot["id"];
			if (!userCache.TryGetValue(id, out SFSUser user))
			{
				userCache[id] = user = new SFSUser(id, (string)snapshot["name"]);
			}
			foreach (JsonNode e in snapshot["vars"].AsArray())
			{
				user.vars[(string)e["n"]] = new SFSUserVariable((string)e["n"], Wire.Value(e));
			}
			return user;
		}

		// The room object of this id (added to the room list if new), refreshed from the server's room info.
		Room RoomFrom(JsonNode info)
		{
			Room room = RoomManager.GetRoomById((int)info["id"]);
			if (room == null)
			{
				room = new Room((int)info["id"], (string)info["name"]);
				RoomManager.rooms.Add(room);
			}
			room.count = (int)info["count"];
			foreach (JsonNode e in info["vars"].AsArray())
			{
				room.vars[(string)e["n"]] = new SFSRoomVariable((string)e["n"], Wire.Value(e));
			}
			if (info["users"] is JsonArray users)
			{
				room.users.Clear();
				foreach (JsonNode u in users)
				{
					room.users.Add(UserFrom(u));
				}
			}
			return room;
		}
	}
}
