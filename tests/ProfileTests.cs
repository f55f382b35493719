/*
 * Saves a profile and restarts to check that the last save loads back, both through the local
 * player and through LoadPlayer, and that a backup file sits beside it; then edits a saved value
 * by hand and checks that the next load gives a profile without that key.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The player's profile on disk: "0.data", its ".data.backup", and the checksum.</summary>
public class ProfileTests : GameTest
{
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }

	[Fact]
	public void ProfileIsSavedLoadsBackAndKeepsTheSaveBeforeAsBackup()
	{
		Player.SetLocalPlayer();
		Player.PlayerData["cash"].SetValue(5);
		Player.SaveData();
		Player.PlayerData["cash"].SetValue(7);
		// The two saves hold different values, so a later 7 shows the load read the last save
		// rather than the earlier 5.
		Player.SaveData();

		string file = Path.Combine(DataDir, "0.data");
		Assert.True(File.Exists(file + ".backup"));
		Restart();
		Player.SetLocalPlayer();
		Assert.Equal("0", Player.PID);
		Assert.Equal(7, Player.PlayerData["cash"].AsInt());

		// LoadPlayer (a sign-in) reads the last save, not the backup.
		Restart();
		Player.LoadPlayer("0", null);
		Assert.Equal(7, Player.PlayerData["cash"].AsInt());
	}

	[Fact]
	public void SaveFileEditedByHandLoadsAsAnEmptyProfile()
	{
		Player.SetLocalPlayer();
		Player.PlayerData["cash"].SetValue(500);
		Player.SaveData();
		string file = Path.Combine(DataDir, "0.data");
		// Changes 500 to 999 in the saved text and nothing else, so the stored checksum no longer
		// fits the data.
		File.WriteAllBytes(file, System.Text.Encoding.UTF8.GetBytes(
			System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file)).Replace("500", "999")));

		Restart();
		Player.SetLocalPlayer();
		// The edited file loads as a profile with no cash key at all, rather than one holding 999.
		Assert.False(Player.PlayerData.ContainsKey("cash"));
	}
}
