// Stand-in for UnityEngine.Event and EventType: the event of the current OnGUI pass (a Return key-down, else a repaint).
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7,
		Used = 12,
		keyDown = KeyDown
	}

	public class Event
	{
		public static Event current { get; internal set; }

		public EventType type;
		public KeyCode keyCode;

		internal Event(EventType type, KeyCode keyCode) { this.type = type; this.keyCode = keyCode; }

		public void Use() { type = EventType.Used; }
	}
}
