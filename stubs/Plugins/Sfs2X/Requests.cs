// Stand-in for the SmartFox 2X client API (Sfs2X.Requests): the requests MultiplayerManager sends, each one JSON
// line for the stand-in server (stubs/Server/SmartFoxServer.cs). Most are built when made; those that depend on
// the client's state (last joined room) or on a collection the caller keeps (variables) are built at Send.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}

	public abstract class BaseRequest : IRequest
	{
		protected JsonObject message;

		// null = nothing to send
		internal virtual JsonObject ToMessage(SmartFox sfs) => message;

		internal static JsonArray Variables<T>(IEnumerable<T> vars) where T : UserVariable
		{
			JsonArray a = new JsonArray();
			foreach (T v in vars)
			{
				a.Add(Wire.Entry(v.Name, v.Value));
			}
			return a;
		}
	}

	public class LoginRequest : BaseRequest
	{
		public LoginRequest(string userName, string password = "", string zoneName = null)
		{
			message = new JsonObject { ["t"] = "login", ["user"] = userName, ["password"] = password, ["zone"] = zoneName };
		}
	}

	public class LogoutRequest : BaseRequest
	{
		public LogoutRequest()
		{
			message = new JsonObject { ["t"] = "logout" };
		}
	}

	public class SetUserVariablesRequest : BaseRequest
	{
		readonly ICollection<UserVariable> userVariables;

		// Read at each Send (the caller sends one instance again and again).
		public SetUserVariablesRequest(ICollection<UserVariable> userVariables)
		{
			this.userVariables = userVariables;
		}

		internal override JsonObject ToMessage(SmartFox sfs) => new JsonObject { ["t"] = "setVars", ["vars"] = Variables(userVariables) };
	}

	public class JoinRoomRequest : BaseRequest
	{
		readonly int? roomIdToLeave;

		// id: room id (int) or name. roomIdToLeave null = leave the last joined room; -1 = none. No passwords here.
		public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null)
		{
			message = new JsonObject { ["t"] = "join", ["room"] = id is int i ? JsonValue.Create(i) : JsonValue.Create(id as string) };
			this.roomIdToLeave = roomIdToLeave;
		}

		internal override JsonObject ToMessage(SmartFox sfs)
		{
			message["leave"] = roomIdToLeave ?? (sfs.LastJoinedRoom != null ? sfs.LastJoinedRoom.Id : (int?)null);
			return message;
		}
	}

	public class LeaveRoomRequest : BaseRequest
	{
		readonly Room room;

		public LeaveRoomRequest(Room room = null)
		{
			this.room = room;
		}

		internal override JsonObject ToMessage(SmartFox sfs)
		{
			Room r = room ?? sfs.LastJoinedRoom;
			return r == null ? null : new JsonObject { ["t"] = "leave", ["room"] = r.Id };
		}
	}

	public class RoomSettings
	{
		public RoomSettings(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
		public short MaxUsers { get; set; } = 10;
		public List<RoomVariable> Variables { get; set; } = new List<RoomVariable>();
	}

	public class CreateRoomRequest : BaseRequest
	{
		public CreateRoomRequest(RoomSettings settings, bool autoJoin = false, Room roomToLeave = null)
		{
			message = new JsonObject
			{
				["t"] = "create", ["name"] = settings.Name, ["max"] = (int)settings.MaxUsers, ["vars"] = Variables(settings.Variables),
				["autoJoin"] = autoJoin, ["leave"] = roomToLeave != null ? roomToLeave.Id : (int?)null
			};
		}
	}

	public class PrivateMessageRequest : BaseRequest
	{
		public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null)
		{
			this.message = new JsonObject
			{
				["t"] = "pm", ["to"] = recipientId, ["message"] = message,
				["data"] = parameters != null ? ((SFSObject)parameters).ToJson() : new JsonArray()
			};
		}
	}
}
