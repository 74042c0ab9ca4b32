// Stand-in for the SmartFox 2X client API (Sfs2X.Requests): the requests MultiplayerManager sends, each one JSON
// line for the stand-in server (stubs/Server/SmartFoxServer.cs), built when made.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public abstract class BaseRequest
	{
		internal JsonObject message;

		internal static JsonArray Variables(IEnumerable<UserVariable> vars)
		{
			JsonArray a = new JsonArray();
			foreach (UserVariable v in vars)
			{
				a.Add(Wire.Entry(v.Name, v.Value));
			}
			return a;
		}
	}

	public class LoginRequest : BaseRequest
	{
		public LoginRequest(string userName, string password, string zoneName)
		{
			// The password argument is dropped here. The SmartFox client's LoginRequest sends it
			// along with the user and zone names.
			message = new JsonObject { ["t"] = "login", ["user"] = userName, ["zone"] = zoneName };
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
		public SetUserVariablesRequest(ICollection<UserVariable> userVariables)
		{
			message = new JsonObject { ["t"] = "setVars", ["vars"] = Variables(userVariables) };
		}
	}

	public class JoinRoomRequest : BaseRequest
	{
		// No passwords here.
		public JoinRoomRequest(string name, string pass = null, int? roomIdToLeave = null)
		{
			message = new JsonObject { ["t"] = "join", ["room"] = name, ["leave"] = roomIdToLeave };
		}
	}

	public class LeaveRoomRequest : BaseRequest
	{
		public LeaveRoomRequest(Room room)
		{
			message = new JsonObject { ["t"] = "leave", ["room"] = room.Id };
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
		public CreateRoomRequest(RoomSettings settings, bool autoJoin, Room roomToLeave)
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
