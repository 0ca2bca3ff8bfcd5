using UnityEngine;


public class PauseConfig {
	/// <summary>
	/// Moves sound and vibration buttons into a row 40 units below the vibration button's old
	/// height, and centres help between the old vibration and restart heights, raised by 40. Reads
	/// all old positions first, so the order of writes does not matter.
	/// </summary>
	public static void ConfigureButtons() {
		var pauseRace = PauseGame.Instance;
		var soundsOldPosition = pauseRace.soundsButton.transform.localPosition;
		var vibrationOldPosition = pauseRace.vibrationButton.transform.localPosition;
		var menuButtonOldPosition = pauseRace.goToMenuButton.transform.localPosition;
		var restartButtonOldPosition = pauseRace.restartButton.transform.localPosition;
		var pauseButtonOldPosition = pauseRace.playButton.transform.localPosition;
		var helpButtonOldPositionOldPosition = pauseRace.helpButton.transform.localPosition;
		pauseRace.soundsButton.transform.localPosition = new Vector3(
			menuButtonOldPosition.x + 40,
			vibrationOldPosition.y - 40,
			soundsOldPosition.z
			);
		pauseRace.vibrationButton.transform.localPosition = new Vector3(
			pauseButtonOldPosition.x - 40,
			vibrationOldPosition.y - 40,
			vibrationOldPosition.z
			);
		pauseRace.helpButton.transform.localPosition = new Vector3(
			restartButtonOldPosition.x,
			(vibrationOldPosition.y + restartButtonOldPosition.y) / 2.0f + 40,
			helpButtonOldPositionOldPosition.z
			);
	}
}
