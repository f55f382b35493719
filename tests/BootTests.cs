using UnityEngine;
using Xunit;

/// <summary>The program's start: the splash scene, the boot services, the day manager, options and
/// music, the ad set-up.</summary>
public class BootTests : GameTest
{
	[Fact]
	public void MusicAndSoundOptionsPersistAndMuteTheMusicPlayer()
	{
		AudioClip[] clips = { AudioClip.Create("Menu", 44100 * 60, 1, 44100, false, false) };
		MusicPlayer music = SingletonResource<MusicPlayer>.Instance;
		music.PlayClips(clips, false);
		Run(0.1f);
		Assert.True(music.audio.isPlaying);

		OptionsHandler.IsMusicOn = false;
		OptionsHandler.IsSFXOn = false;
		Assert.False(music.audio.isPlaying);

		Restart();
		music = SingletonResource<MusicPlayer>.Instance;
		music.PlayClips(clips, false);
		Run(0.1f);
		Assert.False(music.audio.isPlaying);
		Assert.Null(SingletonResource<UISounds>.Instance.PlaySound(clips[0], false, 1f));
	}
}
