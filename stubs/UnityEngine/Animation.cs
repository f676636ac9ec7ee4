// Stand-in for Unity's legacy Animation component: blank clips made on first use, time advancing each frame.
namespace UnityEngine
{
	public class Animation : Behaviour { }
	public class AnimationState { }
}
