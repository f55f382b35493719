// Stand-in for UnityEngine.KeyCode (Unity 4 API): the key and mouse-button codes the project uses,
// with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, Space = 32, A = 97, C = 99, D = 100, E = 101, F = 102, G = 103,
		H = 104, I = 105, K = 107, L = 108, S = 115, T = 116, U = 117, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
	}
}
