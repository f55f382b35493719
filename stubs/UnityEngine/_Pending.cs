// Temporary placeholders until the engine2 branch lands (delete this file then).
namespace UnityEngine
{
	public class Renderer : Component { }
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { }
	public class AudioSource : Behaviour { }
	public class Animation : Behaviour { }
	public class Camera : Behaviour { }
	public class ParticleSystem : Component { }
	public class ParticleEmitter : Component { }
	public class Mesh : Object { public Bounds bounds; }
	public class Texture : Object { }
	public class Texture2D : Texture { public Texture2D(int w, int h) { } }
	public class AudioClip : Object { public static AudioClip Create(string n, int l, int c, int f, bool a, bool b) { return new AudioClip { name = n }; } }
	public class WWW { public bool isDone; }
}
