// Stand-in for UnityEngine.WrapMode (Unity 4 API): how an animation carries on past its ends.
namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Default = 0
	}
}
