// Stand-in for Unity's rendering objects as plain data: cameras, lights, renderers, materials, textures.
namespace UnityEngine
{
	public class Camera : Behaviour { }
	public class Light : Behaviour { }
	public class Renderer : Component { }
	public class Texture : Object { }
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }
	public class ParticleEmitter : Component { }
	public class ParticleRenderer : Renderer { }
	public enum QualityLevel { }
}
