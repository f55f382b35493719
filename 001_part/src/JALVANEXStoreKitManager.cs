using System;

/// <summary>
/// The results of the store's purchases and restores, raised by JALVANEXStoreKit. A restore raises
/// purchaseRestoredEvent, then purchaseSucceededEvent with the receipt marked restored, once for each
/// purchase the store gives back, or purchaseRestoreFailedEvent when it gives back none.
/// </summary>
public static class JALVANEXStoreKitManager
{
	public static Action<string> purchaseFailedEvent;
	public static Action<string, JALVANEXStoreKit.ReceiptBase, bool> purchaseSucceededEvent;
	public static Action<JALVANEXStoreKit.ReceiptBase> purchaseRestoredEvent;
	public static Action<string> purchaseRestoreFailedEvent;
}
