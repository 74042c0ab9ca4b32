// Stand-in for the Pushwoosh push-notification plugin: once subscribers exist and the engine runs frames it
// initializes and registers with a generated token; the host delivers payloads with Deliver. All events are
// raised on the main thread from PushwooshDispatcher.Update.
using System;
using System.Collections.Generic;

public class Pushwoosh
{
	static Pushwoosh instance;

	public static Pushwoosh Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Pushwoosh();
				new UnityEngine.GameObject("Pushwoosh").AddComponent<PushwooshDispatcher>();
			}
			return instance;
		}
	}

	public event Action<string> OnRegisteredForPushNotifications;
	public event Action<string> OnFailedToRegisteredForPushNotifications;
	public event Action<string> OnPushNotificationsReceived;
	public event Action OnInitialized;

	bool registered;
	readonly Queue<string> payloads = new Queue<string>();

	// Host-facing: a push arrives (any thread); it is raised on the next engine frame.
	public void Deliver(string payload)
	{
		lock (payloads)
		{
			payloads.Enqueue(payload);
		}
	}

	// Called by PushwooshDispatcher.Update once per frame.
	internal void Dispatch()
	{
		if (!registered && (OnInitialized != null || OnRegisteredForPushNotifications != null))
		{
			registered = true;
			OnInitialized?.Invoke();
			OnRegisteredForPushNotifications?.Invoke(Guid.NewGuid().ToString("N"));
		}
		string[] received;
		lock (payloads)
		{
			received = payloads.ToArray();
			payloads.Clear();
		}
		foreach (string payload in received)
		{
			OnPushNotificationsReceived?.Invoke(payload);
		}
	}
}
