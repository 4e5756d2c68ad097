// Stand-in for Google Play Games services (sign-in, leaderboards, achievements, real-time multiplayer rooms)
// behind the project's Net.INetInterface. A quick game opens a room after 2 s, an invitation after 3 s (simulated time);
// the room holds you ("me") and one opponent ("opponent"), and every message sent is serialized, read back
// and delivered to the receive callbacks as coming from the opponent (a loop-back room).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Net
{
	public class PlayGamesNetInterface : INetInterface
	{
		public event Action<bool> OnMultiplayerStateChanged;

		private const float kQuickGameWait = 2f;
		private const float kInvitationWait = 3f;
		private bool connected;
		private bool roomOpen;
		private int request;	// Counts requests; a pending request is dropped when it changes
		private readonly Participant self = new Participant("me", true);
		private readonly List<Participant> participants = new List<Participant>();
		private readonly List<AuthCallback> authCallbacks = new List<AuthCallback>();
		private readonly List<ReceiveCallback> receiveCallbacks = new List<ReceiveCallback>();
		private PlayGamesRunner runner;

		public void Activate()
		{
			Debug.Log("[PlayGames] activated");
		}

		public void AddAuthCallback(AuthCallback onAuth)
		{
			authCallbacks.Add(onAuth);
		}

		public void AddReceiveCallback(ReceiveCallback onReceive)
		{
			receiveCallbacks.Add(onReceive);
		}

		public Participant GetSelf()
		{
			return self;
		}

		public List<Participant> GetParticipants()
		{
			return participants;
		}

		public Participant GetParticipant(string participantId)
		{
			// Matches the id by string equality; a missing id gives null.
			return participants.Find(p => p.id == participantId);
		}

		public void SendMessage(bool reliable, Message message, byte uin)
		{
			if (!roomOpen || message == null)
				return;
			byte[] bytes = MessageSerializer.Serialize(message, uin);
			byte readUin = 0;
			Message received = MessageSerializer.Deserialize(bytes, ref readUin);
			foreach (ReceiveCallback callback in receiveCallbacks.ToArray())
				callback(true, "opponent", received);
		}

		public void CreateQuickGame(uint variant)
		{
			StartRequest("quick game", variant, kQuickGameWait);
		}

		public void InviteFriend(uint variant)
		{
			StartRequest("invitation", variant, kInvitationWait);
		}

		public void SignIn()
		{
			// Signs in at once without any account prompt. Play Games signs in asynchronously and
			// can fail.
			connected = true;
			Debug.Log("[PlayGames] signed in");
		}

		public void SignOut()
		{
			connected = false;
			Debug.Log("[PlayGames] signed out");
		}

		public bool Connected()
		{
			return connected;
		}

		public void ShowLeaderboard()
		{
			// Only logs. Play Games opens its leaderboard screen.
			Debug.Log("[PlayGames] leaderboard shown");
		}

		public void ShowAchievements()
		{
			Debug.Log("[PlayGames] achievements shown");
		}

		public void CancelRequest()
		{
			++request;
			roomOpen = false;
			participants.Clear();
			Debug.Log("[PlayGames] request cancelled");
			if (OnMultiplayerStateChanged != null)
				OnMultiplayerStateChanged(false);
		}

		private void StartRequest(string kind, uint variant, float wait)
		{
			if (!connected)
				return;
			int id = ++request;
			roomOpen = false;
			participants.Clear();
			Debug.Log("[PlayGames] " + kind + " requested (variant " + variant + ")");
			if (runner == null)
				runner = new GameObject("PlayGamesRunner").AddComponent<PlayGamesRunner>();
			runner.StartCoroutine(OpenRoomAfter(wait, id));
		}

		private IEnumerator OpenRoomAfter(float wait, int id)
		{
			yield return new WaitForSeconds(wait);
			if (id != request)
				yield break;
			participants.Add(self);
			participants.Add(new Participant("opponent", false));
			roomOpen = true;
			Debug.Log("[PlayGames] room open: me and opponent");
			foreach (AuthCallback callback in authCallbacks.ToArray())
				callback(true);
			if (OnMultiplayerStateChanged != null)
				OnMultiplayerStateChanged(true);
		}
	}

	internal class PlayGamesRunner : MonoBehaviour	// Runs the waits of the requests
	{
	}
}
