/*
 * Moves the sounds and vibration buttons 40 units below the vibration button's old height, each 40
 * units inward from the old menu and play x positions. The help button goes to the restart
 * button's x, 40 units above the midpoint of the old vibration and restart heights. All old
 * positions are read before any write, because later lines still need the vibration button's old
 * y.
 */
using UnityEngine;


public class PauseConfig {
	public static void ConfigureButtons() {
		var pauseGame = PauseGame.Instance;
		var soundsOldPosition = pauseGame.soundsButton.transform.localPosition;
		var vibrationOldPosition = pauseGame.vibrationButton.transform.localPosition;
		var menuButtonOldPosition = pauseGame.goToMenuButton.transform.localPosition;
		var restartButtonOldPosition = pauseGame.restartButton.transform.localPosition;
		var playButtonOldPosition = pauseGame.playButton.transform.localPosition;
		var helpButtonOldPosition = pauseGame.helpButton.transform.localPosition;
		pauseGame.soundsButton.transform.localPosition = new Vector3(
			menuButtonOldPosition.x + 40,
			vibrationOldPosition.y - 40,
			soundsOldPosition.z
			);
		pauseGame.vibrationButton.transform.localPosition = new Vector3(
			playButtonOldPosition.x - 40,
			vibrationOldPosition.y - 40,
			vibrationOldPosition.z
			);
		pauseGame.helpButton.transform.localPosition = new Vector3(
			restartButtonOldPosition.x,
			(vibrationOldPosition.y + restartButtonOldPosition.y) / 2.0f + 40,
			helpButtonOldPosition.z
			);
	}
}
