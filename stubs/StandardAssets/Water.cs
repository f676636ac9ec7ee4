// Stand-in for the Standard Assets Water script: it keeps its water mode, nothing is rendered.
using UnityEngine;

public class Water : MonoBehaviour
{
	public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 }

	public WaterMode m_WaterMode = WaterMode.Refractive;
}
