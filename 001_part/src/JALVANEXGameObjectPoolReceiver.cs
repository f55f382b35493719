/// <summary>
/// Implemented by scripts on a pooled object that must set themselves up again each time the
/// object is taken from its JALVANEXGameObjectPool (forwarded by JALVANEXGameObjectPoolMember).
/// </summary>
public interface JALVANEXGameObjectPoolReceiver
{
	void OnPoolSpawn();
}
