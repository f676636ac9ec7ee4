// Stand-in for the Standard Assets image effect GrayscaleEffect: a plain component, nothing is rendered.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour { }
