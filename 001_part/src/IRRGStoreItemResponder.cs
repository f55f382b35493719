/// <summary>
/// Implemented by the components on a store item's object that give what the item sells; told
/// after each successful purchase (and after a restored real-money purchase).
/// </summary>
public interface IRRGStoreItemResponder
{
	void JALVANEXBuySuccess();
}
