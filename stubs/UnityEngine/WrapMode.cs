// Stand-in for UnityEngine.WrapMode (Unity 4 API): how an animation or curve carries on past its ends.
namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}
}
