using UnityEngine;
using Kapi;
using JALVANEXMetro;

public class TutorialManager
{
	/// <summary>
	/// Each value's name is used as its own PlayerExtra key holding 0 or 1.
	/// </summary>
	public enum eGeneralTutorial
	{
		Civilian_Tut,
		Powerup_Tut,
		Endless_Civ_tut,
		Pickup_Item,
		NoobOffer,

	}

	// NEW
	public enum eState
	{
		// first time user, train them on key concepts...
		Invalid = -1,		// error state
		TutorialBasics,

		// shop tutorial after they lose
		TutorialShop_GiveItem,
		TutorialEquip,

		// then tell them about the no offer on the 3rd day
		NoobOfferWaitDay2,

		TutorialShop_GiveMoney,
		TutorialShop_HC,

		Complete,			// we're done, enfore final progression...
	}

	/// <summary>
	/// Legacy states read from "tut" only to map players who finished the old flow onto the new
	/// states.
	/// </summary>
	public enum eOldState
	{
		Invalid = -1,		// error state
		TutorialBasics,
		// they may have to complete a couple missions if they haven't...
		TutorialShop_GiveMoney,	
		TutorialShop_SC,
		TutorialShop_HC,
		// advanced features...
		TutorialEquip,		// new player gets SC only at first, until they hit 40%
		TutorialMissions,
		NoobOffer,			// done entire new player states...
		TutorialCombine,
		Complete,			// we're done, enfore final progression...
	}
	
	public static string SCItem = "Hoodie|2523525|Common";
	public static string HCItem = "Baseball Cap|3252225|Vintage";
	
	// universal tutorial status - current tutorial state indicates how far along the basic tutorial the player is
	//		helps enforce state machine requirements...
	public static eState CurrentState
	{
		get 
		{
			int val = JALVANEXPlayer.Instance.PlayerExtra["tutNew"].AsInt ();
			
			// #old-path for excluding folks who completed the tutorial on the last build...
			if (val == 0)
			{
				int oldTut = JALVANEXPlayer.Instance.PlayerExtra["tut"].AsInt ();
				if (oldTut > (int)eOldState.Complete)
				{
					oldTut = (int)eOldState.Complete;
				}
				if (oldTut < (int)eOldState.Invalid)
				{
					oldTut = (int)eOldState.Invalid;
				}
				eOldState oldState = (eOldState)oldTut;
				// Invalid and TutorialBasics have no case and leave val at 0, TutorialBasics.
				switch(oldState)
				{
				case eOldState.Complete:
				case eOldState.TutorialMissions:
				case eOldState.NoobOffer:
				case eOldState.TutorialCombine:
					val = (int)eState.Complete;
					break;
				case eOldState.TutorialShop_GiveMoney:
				case eOldState.TutorialShop_SC:
				case eOldState.TutorialShop_HC:
					val = (int)eState.TutorialShop_GiveItem;
					break;
				case eOldState.TutorialEquip:
					val = (int)eState.TutorialEquip;
					break;
				}
			}
			
			// A value below Invalid would be cast through unchecked; only values above Complete
			// are caught.
			if (val <= (int)eState.Complete)
			{
				return (eState)val;
			}
			else
			{
				Debug.LogError("INVALID TUTORIAL STATE");
				return eState.Complete;
			}
			
		}
		private set 
		{ 
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["tutNew"].SetValue((int)value);
		}
	}
	
	// CompleteTutorial - complete the current core tutorial state...this should only be called when a 
	//		tutorial aspect is entirely completed
	public static void CompleteTutorial(eState which)
	{
		eState state = CurrentState;
		if(state == which)
		{
			if (state != eState.Complete)
			{
				CurrentState = (eState)((int)state + 1);
                // With the test value "SkipNoobOffr" set to 1, the noob offer is marked as already
                // seen.
                if (CurrentState == eState.NoobOfferWaitDay2 && AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("SkipNoobOffr") == "1")
                {
                    SetGeneralTutorialStatus(eGeneralTutorial.NoobOffer, true);
                }
                if (CurrentState >= eState.Complete)
                {
					TapjoyAndroid.actionComplete("TAPJOY_ACTION_ID");
					NativeXAndroid.actionTaken(457);
                }
                // Ad content requests stay blocked until the player is past NoobOfferWaitDay2.
                if ((int)CurrentState > (int)eState.NoobOfferWaitDay2)
                {
                    PlayHaven.PlayHavenContentRequester.s_blockRequests = false;
                }
			}
		}
		else
		{
			Debug.LogError("INVALID: attempt to complete tutorial " + which + " but we're at state " + state);
		}
	}
	
	
	public static bool GetGeneralTutorialStatus(eGeneralTutorial tut)
	{
		return JALVANEXPlayer.Instance.PlayerExtra[tut.ToString()].AsBool();
	}
	
	public static void SetGeneralTutorialStatus(eGeneralTutorial tut, bool val)
	{
		JALVANEXPlayer.Instance.PlayerExtra[tut.ToString()].SetValue(val ? 1 : 0);
	}
	
	
	// debug only
	public static void DebugSetState(eState which)
	{
		// Writes the legacy "tut" key, which CurrentState reads only while "tutNew" is 0.
		JALVANEXPlayer.Instance.PlayerExtra["tut"].SetValue((int)which);
	}
	
}
