// Stand-in for Unity's audio: placeholder clips; playing is logged and lasts the clip's length.
namespace UnityEngine
{
	public class AudioSource : Behaviour { }
	public class AudioClip : Object { }
}
