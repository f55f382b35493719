/// <summary>
/// Implemented by behaviours that put their own state back when the level is reset.
/// JALVANEXLevelResetManager calls OnReset after every registered JALVANEXResetable is reset.
/// </summary>
public interface JALVANEXNotifyReset
{
	void OnReset();
}
