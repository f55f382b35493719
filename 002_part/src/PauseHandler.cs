using UnityEngine;

public class PauseHandler
{
	public static  bool IsPaused()
	{
		return JALVANEXTime.IsPaused();
	}

	public static void PauseGame()
	{
		// Audio is paused only by the first pause; nested pauses find it paused already.
		if ( !JALVANEXTime.IsPaused() )
		{
			AudioManager.Instance.PauseType( AudioSourceExtras.eType.SFX );
			AudioManager.Instance.PauseType( AudioSourceExtras.eType.MUSIC );
		}	

		JALVANEXTime.Pause();
	}

	public static void UnpauseGame()
	{
		if ( JALVANEXTime.IsPaused() )
		{
			JALVANEXTime.UnPause();

			// Audio resumes only if time reports unpaused after UnPause.
			if ( !JALVANEXTime.IsPaused() )
			{
				AudioManager.Instance.ResumeType( AudioSourceExtras.eType.SFX );
				AudioManager.Instance.ResumeType( AudioSourceExtras.eType.MUSIC );
			}
		}
	}
}
