// Part of the Pushwoosh stand-in: a hidden behaviour that raises Pushwoosh's events on the main thread each frame.
public class PushwooshDispatcher : UnityEngine.MonoBehaviour
{
	void Update()
	{
		Pushwoosh.Instance.Dispatch();
	}
}
