// Stand-in for the SmartFox 2X client API (Sfs2X.Core, Sfs2X.Logging, Sfs2X.Util): events, event names,
// listener delegate and log levels, as MultiplayerManager uses them.
using System.Collections.Generic;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(IDictionary<string, object> parameters)
		{
			Params = parameters;
		}

		// Values are boxed with the exact types the callers cast to (bool, string, int, SFSUser, Room, ISFSObject).
		public IDictionary<string, object> Params { get; private set; }
	}

	public static class SFSEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string ROOM_ADD = "roomAdd";
		public const string ROOM_JOIN = "roomJoin";
		public const string ROOM_JOIN_ERROR = "roomJoinError";
		public const string ROOM_CREATION_ERROR = "roomCreationError";
		public const string USER_ENTER_ROOM = "userEnterRoom";
		public const string USER_EXIT_ROOM = "userExitRoom";
		public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
		public const string PRIVATE_MESSAGE = "privateMessage";
		public const string PING_PONG = "pingPong";
	}
}

namespace Sfs2X.Logging
{
	public enum LogLevel
	{
		DEBUG = 100,
		INFO = 200,
		WARN = 300,
		ERROR = 400
	}
}

namespace Sfs2X.Util
{
	// Placeholder: MultiplayerManager imports this namespace but uses nothing from it.
	public static class SFSUtil
	{
	}
}
