// Stand-in for the SmartFox 2X client API (Sfs2X.Entities, .Data, .Variables): users, rooms, the client's
// user and room managers, typed variables and SFSObject. The client keeps one SFSUser object per user id.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	public interface User
	{
		int Id { get; }
		string Name { get; }
		UserVariable GetVariable(string name);
		bool ContainsVariable(string name);
	}

	public class SFSUser : User
	{
		internal readonly Dictionary<string, UserVariable> vars = new Dictionary<string, UserVariable>();

		internal SFSUser(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public UserVariable GetVariable(string name) => vars.TryGetValue(name, out UserVariable v) ? v : null;
		public bool ContainsVariable(string name) => vars.ContainsKey(name);
	}

	public class Room
	{
		internal readonly List<User> users = new List<User>();
		internal readonly Dictionary<string, RoomVariable> vars = new Dictionary<string, RoomVariable>();
		internal int count;
		internal bool joined;

		internal Room(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		// Users are known only in joined rooms; for the others this is the count the server last announced.
		public int UserCount => joined ? users.Count : count;
		// A fresh copy each call (callers remove items from it).
		public List<User> UserList => new List<User>(users);
		public RoomVariable GetVariable(string name) => vars.TryGetValue(name, out RoomVariable v) ? v : null;
	}

	// The rooms of the zone, as the server announced them (login, ROOM_ADD, removal).
	public class SFSRoomManager
	{
		internal readonly List<Room> rooms = new List<Room>();

		public bool ContainsRoom(string name) => GetRoomByName(name) != null;
		public Room GetRoomByName(string name) => rooms.Find(r => r.Name == name);
		public Room GetRoomById(int id) => rooms.Find(r => r.Id == id);
		public List<Room> GetJoinedRooms() => rooms.FindAll(r => r.joined);
	}

	// The users this client knows: itself and the users of the rooms it has joined.
	public class SFSUserManager
	{
		readonly SmartFox sfs;

		internal SFSUserManager(SmartFox sfs)
		{
			this.sfs = sfs;
		}

		public bool ContainsUserName(string name) => GetUserByName(name) != null;

		public User GetUserByName(string name) => sfs.MySelf != null && sfs.MySelf.Name == name ? sfs.MySelf
			: sfs.RoomManager.GetJoinedRooms().SelectMany(r => r.users).FirstOrDefault(u => u.Name == name);
	}
}

namespace Sfs2X.Entities.Variables
{
	public interface UserVariable
	{
		string Name { get; }
		object Value { get; }
		int GetIntValue();
		bool GetBoolValue();
		string GetStringValue();
	}

	public interface RoomVariable : UserVariable
	{
	}

	// Values: int, bool or string (the wire carries them with a type tag).
	public class SFSUserVariable : UserVariable
	{
		public SFSUserVariable(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; private set; }
		public int GetIntValue() => (int)Value;
		public bool GetBoolValue() => (bool)Value;
		public string GetStringValue() => (string)Value;
	}

	public class SFSRoomVariable : SFSUserVariable, RoomVariable
	{
		public SFSRoomVariable(string name, object value) : base(name, value)
		{
		}
	}
}

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		int GetInt(string key);
		void PutInt(string key, int value);
		string GetUtfString(string key);
		void PutUtfString(string key, string value);
	}

	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public bool ContainsKey(string key) => data.ContainsKey(key);
		public int GetInt(string key) => data.TryGetValue(key, out object v) ? (int)v : 0;
		public void PutInt(string key, int value) => data[key] = value;
		public string GetUtfString(string key) => data.TryGetValue(key, out object v) ? (string)v : null;
		public void PutUtfString(string key, string value) => data[key] = value;

		internal JsonArray ToJson()
		{
			JsonArray a = new JsonArray();
			foreach (KeyValuePair<string, object> kv in data)
			{
				a.Add(Wire.Entry(kv.Key, kv.Value));
			}
			return a;
		}

		internal static SFSObject FromJson(JsonNode entries)
		{
			SFSObject o = new SFSObject();
			foreach (JsonNode e in entries.AsArray())
			{
				o.data[(string)e["n"]] = Wire.Value(e);
			}
			return o;
		}
	}

	// Typed value on the wire: {"n": name, "t": "i" | "b" | "s", "v": value}, so ints stay ints.
	internal static class Wire
	{
		internal static JsonObject Entry(string name, object value)
		{
			JsonObject e = new JsonObject { ["n"] = name };
			if (value is int i)
			{
				e["t"] = "i";
				e["v"] = i;
			}
			else if (value is bool b)
			{
				e["t"] = "b";
				e["v"] = b;
			}
			else
			{
				e["t"] = "s";
				e["v"] = (string)value;
			}
			return e;
		}

		internal static object Value(JsonNode e)
		{
			switch ((string)e["t"])
			{
			case "i":
				return (int)e["v"];
			case "b":
				return (bool)e["v"];
			default:
				return (string)e["v"];
			}
		}
	}
}
