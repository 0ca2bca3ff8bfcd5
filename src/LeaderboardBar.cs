/*
 * Holds the widgets of one leaderboard row, filled by LeaderboardState.
 */
using UnityEngine;

public class LeaderboardBar : MonoBehaviour
{
	public SpriteText playerText;
	public SpriteText scoreText;
	public UIButton whiteSticker;
	public UIButton label;
}
