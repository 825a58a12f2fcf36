/*
 * Menu entry that saves the temporary slot choice as the save-slot preference, then reloads the
 * active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSaveMenuItem : MenuItem
{
	public override void PerformAction ()
	{
		PlayerPrefs.SetInt (GameManager.PREF_SAVE_SLOT, Settings.instance.tempSaveSlot);
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}
}
