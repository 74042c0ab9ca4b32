using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace SolneVo
{
	/// <summary>
	/// Room events: the inviter creates the game room and tells the invitee to join it; the match
	/// loads once both players are in.
	/// </summary>
	public partial class MultiplayerManager
	{
		void OnRoomCreated(BaseEvent evt)
		{
			// Every room added to the zone is announced; count only our own
			RoomVariable owner = ((Room)evt.Params["room"]).GetVariable("owner");
			if (owner != null && owner.GetIntValue() == SDK_Manager.Instance.memberID)
			{
				createdRooms++;
			}
		}

		void OnRoomJoin(BaseEvent evt)
		{
			Room room = (Room)evt.Params["room"];
			SDK_Manager.Debug("Joined room " + room.Name);
			currentRoom = room.Name;
			_RoomID = room.Id.ToString();

			if (room.Name.Equals("The Lobby"))
			{
				// Back in the lobby, a new challenge can be sent from the results
				PlacedMenu.Instance.playAgainButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
				return;
			}

			if (sentInvitation != null && invitee != null)
			{
				// We created this room for an accepted invite: tell the invitee to join it
				ISFSObject data = new SFSObject();
				data.PutUtfString("roomName", room.Name);
				smartFox.Send(new PrivateMessageRequest("join", invitee.Id, data));
			}

			if (room.UserCount > 1)
			{
				LoadGameScene(room);
			}
		}

		void OnUserEnterRoom(BaseEvent evt)
		{
			User user = (User)evt.Params["user"];
			Room room = (Room)evt.Params["room"];
			if (user != smartFox.MySelf && room.Name.Equals(currentRoom) && !room.Name.Equals("The Lobby") && room.UserCount > 1)
			{
				LoadGameScene(room);
			}
		}

		void OnUserExitRoom(BaseEvent evt)
		{
			User user = (User)evt.Params["user"];
			Room room = (Room)evt.Params["room"];
			if (user == smartFox.MySelf)
			{
				leftRoom = room.Name;
			}
			else if (room.Name.Equals(currentRoom) && !room.Name.Equals("The Lobby") && !gameStarted && (sentInvitation != null || receivedInvitation != null))
			{
				// The opponent left the game room before the match started
				Alerts.Instance.CloseAnyPopup();
				Alerts.GenericMessage(user.GetVariable("name").GetStringValue() + " left, the match was canceled");
				JoinLobby();
			}
		}
	}
}
