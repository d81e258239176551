// Stand-in for Unity's 2D physics step. Bodies, blocking and trigger messages come with the
// dungeon; until then a step does nothing.
namespace UnityEngine
{
	public static partial class Physics2D
	{
		internal static void Simulate(float dt) { }
		internal static void Forget(GameObject g) { }
	}
}
