/*
 * After the base A/B data is applied, reads the optional "allowAfterDay" and "allowEndlessScore"
 * entries as integers into static ProgressionManager thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

using AbTest;

public class StoreItemRspawnUpsell : JALVANEXStoreItemConsumable
{
    public override void ApplyABData(Dictionary<string, string> itemData)
    {
        base.ApplyABData(itemData);
        
        if (itemData.ContainsKey("allowAfterDay"))
        {
            // TryParse writes 0 to the static field when the text is not a valid integer, so a
            // malformed value sets the threshold to 0.
            int.TryParse( itemData["allowAfterDay"].ToString(), out ProgressionManager.s_respawnUpsellAfterDay );
        }
        
        if (itemData.ContainsKey("allowEndlessScore"))
        {
            int.TryParse( itemData["allowEndlessScore"].ToString(), out ProgressionManager.s_respawnEndlessAfterScore );
        }
    }
}
