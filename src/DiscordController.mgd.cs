/*
 * Bridges DiscordRpc into the game. OnEnable registers the handler methods and initializes with
 * applicationId, OnDisable clears presence and shuts down, and Update calls RunCallbacks each
 * frame so pending events are delivered. All handlers but ErrorCallback log and then hand their
 * public Action event to Executor's queue, so subscribers run later in an Executor Update rather
 * than inside the callback. One RichPresence object is kept and resent whole after every change,
 * so a field set by one method stays until another method overwrites it.
 */
using UnityEngine;
using Solvenex;
using System;

/// <summary>
/// Example of how to use the Discord GameSDK with unity
/// </summary>
public class DiscordController : MonoBehaviour
{
	public static DiscordController Instance { get; protected set; }


	/// <summary>
	/// Shared by every Update and Set method, each of which sends all fields, not just the one it
	/// changed.
	/// </summary>
	private DiscordRpc.RichPresence presence = new DiscordRpc.RichPresence();
	public string applicationId;
	public string optionalSteamId;
	/// <summary>
	/// Holds the last join request received; both RequestRespond methods answer this user.
	/// </summary>
	private DiscordRpc.DiscordUser joinRequest;

	private DiscordRpc.EventHandlers handlers;

	public System.Action onConnect;
	public System.Action onDisconnect;
	public System.Action hasResponded;
	public System.Action<string> onJoin;
	public System.Action<string> onSpectate;
	public System.Action<DiscordRpc.DiscordUser> onJoinRequest;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		DiscordRpc.RunCallbacks();
	}

	void OnEnable()
	{
		Debug.Log("Discord: init");

		handlers = new DiscordRpc.EventHandlers();
		handlers.readyCallback += ReadyCallback;
		handlers.disconnectedCallback += DisconnectedCallback;
		handlers.errorCallback += ErrorCallback;
		handlers.joinCallback += JoinCallback;
		handlers.spectateCallback += SpectateCallback;
		handlers.requestCallback += JoinRequestCallback;

		DiscordRpc.Initialize(applicationId, ref handlers, true, optionalSteamId);
	}

	void OnDisable()
	{
		Debug.Log("Discord: shutdown");
		DiscordRpc.ClearPresence();
		DiscordRpc.Shutdown();
	}

	public void UpdateDetails(string detail, string state)
	{
		presence.details = detail;
		presence.state = state;
		// Any state other than exactly "In a Group" clears party id, size and max before sending.
		if (state != "In a Group")
		{
			presence.partyId = string.Empty;
			presence.partySize = 0;
			presence.partyMax = 0;
		}
		DiscordRpc.UpdatePresence(presence);
	}
	public void UpdatePartyInfo(string partyId, int size, int max_size)
	{
		UnityEngine.Debug.LogWarning("UpdatePartyInfo " + partyId);
		presence.partyId = partyId;
		presence.partySize = size;
		presence.partyMax = max_size;

		DiscordRpc.UpdatePresence(presence);
	}

	public void SetJoinSecret(string secret)
	{
		UnityEngine.Debug.LogWarning("SetJoinSecret");
		presence.joinSecret = secret;
		DiscordRpc.UpdatePresence(presence);
	}

	public void SetSpectateSecret(string secret)
	{
		UnityEngine.Debug.LogWarning("SetSpectateSecret");
		presence.spectateSecret = secret;
		DiscordRpc.UpdatePresence(presence);
	}

	public void SetMatchSecret(string secret)
	{
		presence.matchSecret = secret;
		DiscordRpc.UpdatePresence(presence);

	}

	public void RequestRespondYes()
	{
		Debug.Log("Discord: responding yes to Ask to Join request");
		// hasResponded is called right after the reply is sent, not through the queue.
		DiscordRpc.Respond(joinRequest.userId, DiscordRpc.Reply.Yes);
		if (hasResponded != null)
			hasResponded();
	}

	public void RequestRespondNo()
	{
		Debug.Log("Discord: responding no to Ask to Join request");
		DiscordRpc.Respond(joinRequest.userId, DiscordRpc.Reply.No);
		if (hasResponded != null)
			hasResponded();
	}

	#region Signal Handlers

	public void ReadyCallback(ref DiscordRpc.DiscordUser connectedUser)
	{
		Debug.Log(string.Format("Discord: connected to {0}#{1}: {2}",
		   connectedUser.username, connectedUser.discriminator, connectedUser.userId));
		// onConnect runs in a later frame, and since the null check happens then, a subscriber
		// added in between still gets the call.
		Executor.EnqueueAction(() =>
		{
			if (onConnect != null)
				onConnect();
		});
	}

	public void DisconnectedCallback(int errorCode, string message)
	{
		Debug.Log(string.Format("Discord: disconnect {0}: {1}", errorCode, message));
		Solvenex.Executor.EnqueueAction(() =>
		{
			if (onDisconnect != null)
				onDisconnect();
		});
	}

	public void ErrorCallback(int errorCode, string message)
	{
		// Errors are only logged, and no event is raised.
		Debug.LogError(string.Format("Discord: error {0}: {1}", errorCode, message));
	}

	public void JoinCallback(string secret)
	{
		Debug.Log("Discord: join");
		Solvenex.Executor.EnqueueAction(() =>
		{
			if (onJoin != null)
				onJoin(secret);
		});
	}

	public void SpectateCallback(string secret)
	{
		Debug.Log("Discord: spectate");
		Solvenex.Executor.EnqueueAction(() =>
		{
			if (onSpectate != null)
				onSpectate(secret);
		});
	}

	public void JoinRequestCallback(ref DiscordRpc.DiscordUser request)
	{
		Debug.Log(string.Format("Discord: join request {0}#{1}: {2}",
		   request.username, request.discriminator, request.userId));
		// The queued action reads this field when it runs, so it passes whichever request was
		// stored last by then.
		joinRequest = request;
		Solvenex.Executor.EnqueueAction(() =>
		{
			if (onJoinRequest != null)
				onJoinRequest(joinRequest);
		});
	}

	#endregion
}
