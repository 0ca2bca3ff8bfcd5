/*
 * Draws attention to the trophy when the count of completed levels differs from the value stored
 * under LAST_TROPHY_STATE in PlayerPrefs: the reveal sprite scales in after two seconds and the
 * highscore button wobbles. OnEnable acts only after both Start and OnMainMenuButtonsPositioned
 * have run, and whichever runs last triggers the first check.
 */
using UnityEngine;

public class TrophyReminder : MonoBehaviour
{

    public UIButton revealTrophySprite;
    public UIButton highscoreButton;

    private Vector3 revealTrophyScale;
    private Vector3 highscoreButtonScale;

    private bool initialized = false;
    private bool started = false;
    private bool animateHighscoreButton = false;

    public void OnMainMenuButtonsPositioned()
    {
        // Moves the sprite off the highscore button only once, so the button's wobble no longer
        // scales it, and records both base scales.
        if (revealTrophySprite.transform.parent == highscoreButton.transform)
        {
            revealTrophySprite.transform.parent = highscoreButton.transform.parent;
            revealTrophyScale = revealTrophySprite.transform.localScale;
            highscoreButtonScale = highscoreButton.transform.localScale;
            initialized = true;
            OnEnable();
        }
    }

    bool ShouldRemind()
    {
        int lastTrophyState = PlayerPrefs.GetInt("LAST_TROPHY_STATE", 0);
        int currentTrophyState = GameStateBase.GetLevelsCompleted();
        return lastTrophyState != currentTrophyState;
    }

    void OnEnable()
    {
        if (!initialized || !started)
            return;

        if (ShouldRemind())
        {
            revealTrophySprite.gameObject.SetActive(true);
            LeanTween.cancel(revealTrophySprite.gameObject);
            revealTrophySprite.transform.localScale = new Vector3(0, 0, revealTrophyScale.z);
            LeanTween.scale(revealTrophySprite.gameObject, revealTrophyScale, 1.0f).setDelay(2.0f).setEase(LeanTweenType.easeOutElastic);
            animateHighscoreButton = true;
        }
        else
        {
            animateHighscoreButton = false;
            highscoreButton.transform.localScale = highscoreButtonScale;
            revealTrophySprite.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        started = true;
        OnEnable();
    }

    void Update()
    {
        if (animateHighscoreButton)
        {
            // Adds up to 0.05 to x and subtracts it from y, completing a cycle about every 1.26
            // seconds.
            float wave = Mathf.Sin(Time.realtimeSinceStartup * 5) * 0.05f;

            highscoreButton.transform.localScale = highscoreButtonScale + new Vector3(wave, -wave, 0);
        }
    }
}
