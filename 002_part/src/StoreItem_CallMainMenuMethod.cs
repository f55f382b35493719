/*
 * On purchase success, sends the message named by functionName to the main menu control, passing
 * this GameObject, and does nothing without a name or main menu.
 */
using UnityEngine;

public class StoreItem_CallMainMenuMethod : MonoBehaviour, IRRGStoreItemResponder
{
    public string functionName;

    public void JALVANEXBuySuccess()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }

        if (MonoSingleton<MainMenuControl>.Exists())
        {
            // DontRequireReceiver means a name with no matching method is ignored rather than
            // reported.
            MonoSingleton<MainMenuControl>.Instance.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
