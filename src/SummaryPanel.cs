/*
 * Runs the end-of-level summary screen. Init records the coins, score and star count, grants coin
 * rewards through StoreInventory and picks the win or lose visuals. Show then fades the panel in
 * and slides its containers into place. Update drives a four-state machine off a shared
 * stateTimer: SHOWING fades alpha up over one second before starting the score and coin count-up
 * and the star scale tweens, and HIDDING fades it back out. Several callbacks (TweenPercents,
 * TweenCoins, OnStarStart0 to 2) are invoked by iTween through method-name strings, so their names
 * must stay in step with those strings.
 */
using UnityEngine;
using Boomlagoon.JSON;
using Soomla.Store;

using System.Collections;
using System.Collections.Generic;

public class SummaryPanel : MonoBehaviour
{
    private static SummaryPanel instance;
    /// <summary>
    /// Looked up lazily by the GameObject name "SummaryPanel" on first access and cached; OnDestroy
    /// clears the cache so a later scene finds its own panel.
    /// </summary>
    public static SummaryPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.Find("SummaryPanel").GetComponent<SummaryPanel>();
            }
            return instance;
        }
    }

    public MeshRenderer greyObject;
    public MeshRenderer blackObject;

    /// <summary>
    /// Renderers faded by SetBackgroundAlpha; Start captures their starting colours into
    /// objectsColors, matched by index.
    /// </summary>
    public MeshRenderer[] objects;

    /// <summary>
    /// Buttons faded together with objects; Start takes each one's full alpha as 1 in spritesAlpha.
    /// </summary>
    public UIButton[] sprites;

    public Transform[] greyStars;

    public Transform buttonsContainer;
    public Transform starsContainer;
    public Transform[] stars;
    public MeshRenderer endText;
    public Transform starAndLoseManTweaner;
    public HeadAnimator loseManContainer;
    public string summaryText = string.Empty;
    public SpriteText winText;
    public SpriteText loseText;
    List<string> winTexts = new List<string>();
    List<string> loseTexts = new List<string>();
    public UIButton winSprite;
    public UIButton loseSprite;
    public UIButton winWhiteSprite;
    public UIButton loseWhiteSprite;
    public SpriteText winSpriteCaption;
    public SpriteText loseSpriteCaption;
    public UIButton restartButton;
    public UIButton goToMenuButton;
    public UIButton nextButton;
    public UIProgressBar rankProgressBar;
    public UIButton trophyLockedButton;
    public UIButton trophyUnlockedButton;
    public UIButton rankLockedButton;
    public UIButton rankUnlockedButton;
    public Transform restartContainer;
    public Transform goToMenuContainer;
    public Transform nextContainer;

    public TextAsset configFile;
    public TextAsset paramsFile;

    public Transform totalTimeAndGoodAnswers;

    public AudioSource[] showStarAudio;
    public AudioSource loseAudio;
    public AudioSource winAudio;

    public Transform starParticlePrefab;

    /// <summary>
    /// Panel lifecycle driven by Update: Show moves HIDDEN to SHOWING, UpdateShowing moves on to
    /// SHOWED, Hide moves to HIDDING and UpdateHidding returns to HIDDEN.
    /// </summary>
    public enum State
    {
        HIDDEN,
        SHOWED,
        HIDDING,
        SHOWING
    };

    private Vector3 restartButtonPos;
    private Vector3 goToMenuButtonPos;
    private Vector3 nextButtonPos;
    private Vector3 starAndLoseManTweanerPos;
    private State screenState = State.HIDDEN;
    /// <summary>
    /// Seconds since the last Show or Hide; Update adds Time.deltaTime every frame and both fades
    /// read it as progress over one second.
    /// </summary>
    private float stateTimer;
    private Color endTextColor;
    private Color[] objectsColors;
    private float[] spritesAlpha;
    private float buttonsContainerY;
    private float starsContainerY;
    int coins;
    int score;
    int starCount;
    /// <summary>
    /// Index in GameStateBase.GetRankLevels of the rank reached by this win, or -1 when none.
    /// </summary>
    int rankButtonToUnlock = -1;

    /// <summary>
    /// Values shown while the count-up tweens run; UpdateTimeAndPercentText substitutes them into
    /// the summary text.
    /// </summary>
    int currPercents = 0;
    int currCoins = 0;


    /// <summary>
    /// Seconds since each star last spawned particles. Init sets them to -1000, so UpdateShowed
    /// cannot fire a burst before OnStarStart resets a timer to 0; after that each earned star
    /// repeats every 4 seconds.
    /// </summary>
    float lastStar1;
    float lastStar2;
    float lastStar3;
    public void OnDestroy()
    {
        instance = null;
    }
    /// <summary>
    /// Must be called before Show: it stores the results, resets the count-up, grants coins and
    /// sets the win or lose layout.
    /// </summary>
    public void Init(int coins, int score, int starCount)
    {
        this.coins = coins;
        this.score = score;
        this.starCount = starCount;

        lastStar1 = lastStar2 = lastStar3 = -1000.0f;

        currPercents = 0;
        currCoins = 0;
        // Stops any count-up tween left from a previous showing, so it cannot overwrite the zeroed
        // values.
        iTween.Stop(gameObject);
        UpdateTimeAndPercentText();

        RandWinLoseText();

        if (starCount > 0)
        {
            // A win pays ten coins per level number plus two, capped at 50: level index 0 gives
            // 20, index 2 gives 40, and index 3 and above give 50.
            int additionalCoins = (GameStateBase.currentLevel + 2) * 10;

            if (additionalCoins > 50)
            {
                additionalCoins = 50;
            }

            StoreInventory.GiveItem("currency_coins", additionalCoins);
        }

        GoogleAnalytics.Instance.LogEvent((starCount > 0) ? "Win" : "Lose", "Level" + (GameStateBase.currentLevel + 1).ToString(), coins);

        // Grants only the bonus part of the collected coins: with 45 coins and a bonus of 10
        // percent, CalcCoins returns 50, so 5 are given.
        StoreInventory.GiveItem("currency_coins", CalcCoins(coins, CarSelectionState.COIN_BONUS) - coins);

        // Sets win or lose visibility and the button layout now, so the panel is right before the
        // fade starts; ShowStars repeats the call.
        PrepareForStars(starCount);
    }

    /// <summary>
    /// Fills the rank bar as the fraction of levels completed and animates it from the previous
    /// fraction when this win completed a new level. For example, with 10 levels, 4 completed and
    /// level index 3 just won, the bar starts at 0.3 and tweens to 0.4 over one second after a
    /// three-second delay.
    /// </summary>
    public void InitRankBar()
    {
        int levelId = GameStateBase.currentLevel;
        int levelsCompleted = GameStateBase.GetLevelsCompleted();
        int levelsCount = GameStateBase.levels.Count;

        // True only when the level just won is the highest completed, meaning the completed count
        // grew with this result.
        bool animateRankProgress = (levelId + 1 == levelsCompleted) && (starCount > 0);

        float currRankBarValue = (levelsCompleted - 1) / (float)levelsCount;
        float rankBarValue = levelsCompleted / (float)levelsCount;

        if (animateRankProgress)
        {
            rankProgressBar.Value = currRankBarValue;

            LeanTween.value(gameObject, UpdateRankProgressBar, currRankBarValue, rankBarValue, 1.0f).setDelay(3.0f).setOnComplete(OnCompleteUpdatingRankProgressBar);
        }
        else
        {
            rankProgressBar.Value = rankBarValue;
        }


        List<int> rankLevels = GameStateBase.GetRankLevels();
        rankButtonToUnlock = -1;
        if (animateRankProgress)
        {
            // Finds the first rank whose required completed count equals the new total; the
            // tween's completion handler reads this index.
            for (int i = 0; i < rankLevels.Count; ++i)
            {
                int lvlToReachRank = rankLevels[i];

                if (lvlToReachRank == levelsCompleted)
                {
                    rankButtonToUnlock = i;
                    break;
                }
            }
        }

        rankUnlockedButton.gameObject.SetActive(false);
        rankLockedButton.gameObject.SetActive(false);

        // The trophy stays locked during an animation even when all levels are done, so
        // OnCompleteUpdatingRankProgressBar can reveal it after the bar fills.
        if (animateRankProgress || (levelsCompleted != levelsCount))
        {
            trophyLockedButton.gameObject.SetActive(true);
            trophyUnlockedButton.gameObject.SetActive(false);
        }
        else
        {
            trophyLockedButton.gameObject.SetActive(false);
            trophyUnlockedButton.gameObject.SetActive(true);
        }
    }

    private void UpdateRankProgressBar(float value)
    {
        rankProgressBar.Value = value;
    }

    /// <summary>
    /// Runs when the rank bar tween ends. Only rank indices 3 and above swap the trophy to its
    /// unlocked button, which then pulses to 1.3 scale and back.
    /// </summary>
    private void OnCompleteUpdatingRankProgressBar()
    {
        if (rankButtonToUnlock == -1)
            return;

        UIButton buttonToScaleUp = null;

        if (rankButtonToUnlock >= 3)
        {
            trophyLockedButton.gameObject.SetActive(false);
            trophyUnlockedButton.gameObject.SetActive(true);
            buttonToScaleUp = trophyUnlockedButton;
        }

        if (buttonToScaleUp == null)
            return;

        LeanTween.scale(buttonToScaleUp.gameObject, new Vector3(1.3f, 1.3f, 1.0f), 0.5f).setEase(LeanTweenType.easeOutBack);
        // The shrink is delayed one second, so it starts after the 0.5-second grow and a
        // 0.5-second hold.
        LeanTween.scale(buttonToScaleUp.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setEase(LeanTweenType.easeInBack).setDelay(1.0f);
    }

    public State GetState()
    {
        return screenState;
    }

    /// <summary>
    /// Sets every background renderer, sprite and the end text to the given alpha times its
    /// original alpha. It relies on Start having filled objectsColors, spritesAlpha and
    /// endTextColor.
    /// </summary>
    private void SetBackgroundAlpha(float alpha)
    {
        // Below one step of an 8-bit channel the content cannot be seen, so the renderers are
        // disabled instead of being drawn fully transparent.
        if (alpha < 1.0f / 256.0f)
        {
            for (int i = 0; i < objects.Length; ++i)
            {
                objects[i].enabled = false;
            }
            endText.enabled = false;

            for (int i = 0; i < sprites.Length; ++i)
            {
                sprites[i].enabled = false;
            }

        }
        else
        {
            for (int i = 0; i < objects.Length; ++i)
            {
                objects[i].enabled = true;
            }
            endText.enabled = true;

            for (int i = 0; i < sprites.Length; ++i)
            {
                sprites[i].enabled = true;
            }
        }

        for (int i = 0; i < objects.Length; ++i)
        {
            Color objColor = objectsColors[i];
            objects[i].material.color = new Color(objColor.r, objColor.g, objColor.b, objColor.a * alpha);

        }

        for (int i = 0; i < sprites.Length; ++i)
        {
            float spriteAlpha = spritesAlpha[i] * alpha;
            sprites[i].SetColor(new Color(1.0f, 1.0f, 1.0f, spriteAlpha));
        }

        SpriteText endTextText = endText.GetComponent<SpriteText>();
        Color textColor = endTextText.color;
        Color newTextColor = new Color(endTextColor.r, endTextColor.g, endTextColor.b, endTextColor.a * alpha);
        // SetColor on the text is called only when the colour actually changes, since this runs
        // every frame while the panel is shown.
        if (textColor.r != newTextColor.r || textColor.g != newTextColor.g || textColor.b != newTextColor.b || textColor.a != newTextColor.a)
        {
            endTextText.SetColor(newTextColor);
        }
    }

    void Awake()
    {
        SummaryPanel summaryPanel = Instance;
        if (summaryPanel == null)
        { //HACK: Workaround for a bug in Unity 3.3f3
            summaryPanel = null;
        }
    }
    /// <summary>
    /// Captures the original colours and positions that fades and layouts restore, applies colours
    /// from the params JSON and loads the win and lose texts. It then hides and deactivates the
    /// panel until Show.
    /// </summary>
    void Start()
    {
        objectsColors = new Color[objects.Length];
        for (int i = 0; i < objects.Length; ++i)
        {
            objectsColors[i] = objects[i].material.color;

        }

        spritesAlpha = new float[sprites.Length];
        for (int i = 0; i < spritesAlpha.Length; ++i)
        {
            spritesAlpha[i] = 1.0f;
        }

        endTextColor = endText.GetComponent<SpriteText>().color;

        buttonsContainerY = buttonsContainer.transform.localPosition.y;
        starsContainerY = starsContainer.transform.localPosition.y;
        starAndLoseManTweanerPos = starAndLoseManTweaner.localPosition;

        restartButtonPos = restartContainer.transform.localPosition;
        goToMenuButtonPos = goToMenuContainer.transform.localPosition;
        nextButtonPos = nextContainer.transform.localPosition;

        //Parsowanie texta do JSON
        JSONObject jsonRoot = JSONObject.Parse(configFile.text);

        // Button and text colours come from the summaryPanel object of paramsFile, read through
        // MenuState.GetColor.
        JSONObject jsonParamsRoot = JSONObject.Parse(paramsFile.text);
        JSONObject summaryPanelParamsRoot = jsonParamsRoot.GetObject("summaryPanel");
        Color buttonsColor = MenuState.GetColor(summaryPanelParamsRoot.GetObject("color"));
        Color textColor = MenuState.GetColor(summaryPanelParamsRoot.GetObject("textColor"));

        restartButton.SetColor(buttonsColor);
        goToMenuButton.SetColor(buttonsColor);
        nextButton.SetColor(buttonsColor);

        winSprite.SetColor(buttonsColor);
        loseSprite.SetColor(buttonsColor);

        winText.SetColor(textColor);
        loseText.SetColor(textColor);

        LoadTexts(jsonRoot);

        // HideNow runs only after the colours are captured, because it sets the background alpha
        // to zero.
        HideNow();

        AudioSource buttonClick = GameObject.Find("ButtonClick").GetComponent<AudioSource>();
        if (buttonClick != null)
        {
            if (restartButton != null)
                restartButton.soundOnClick = buttonClick;

            if (goToMenuButton != null)
                goToMenuButton.soundOnClick = buttonClick;

            if (nextButton != null)
                nextButton.soundOnClick = buttonClick;
        }
        else
        {
            Debug.LogError("Nie mozna znalezc obiektu ButtonClick zawierajacego komponent AudioSource!");
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides without animation: zero alpha, HIDDEN state and an inactive GameObject.
    /// </summary>
    public void HideNow()
    {
        SetBackgroundAlpha(0.0f);
        screenState = State.HIDDEN;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while already shown or showing. Resets the timer that UpdateShowing reads as fade
    /// progress and zeroes the stars so they can scale in. Slides the buttons to y 0 over one
    /// second, with the stars container following after a two-second delay.
    /// </summary>
    public void Show()
    {
        if (screenState == State.SHOWED || screenState == State.SHOWING)
            return;
        gameObject.SetActive(true);

        stateTimer = 0.0f;
        screenState = State.SHOWING;

        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].localScale = new Vector3(0.0f, 0.0f, 1.0f);
        }

        loseManContainer.gameObject.SetActive(false);

        iTween.MoveTo(buttonsContainer.gameObject, iTween.Hash("y", 0, "easeType", iTween.EaseType.easeOutExpo, "time", 1.0f, "islocal", true));
        iTween.MoveTo(starsContainer.gameObject, iTween.Hash("y", 0, "easeType", iTween.EaseType.easeOutExpo, "time", 1.0f, "delay", 2.0f, "islocal", true));

        // Stops a Hide tween still moving this holder before its position is restored, undoing the
        // 480-unit move made by Hide.
        iTween.Stop(starAndLoseManTweaner.gameObject);
        starAndLoseManTweaner.localPosition = starAndLoseManTweanerPos;

        InitRankBar();

    }

    /// <summary>
    /// Ignored while hidden or hiding. Slides both containers back to the local Y values recorded
    /// in Start and moves the star holder up by 480 local units, while UpdateHidding fades the
    /// panel out over one second.
    /// </summary>
    public void Hide()
    {
        if (screenState == State.HIDDEN || screenState == State.HIDDING)
            return;
        stateTimer = 0.0f;
        screenState = State.HIDDING;
        iTween.MoveTo(buttonsContainer.gameObject, iTween.Hash("y", buttonsContainerY, "easeType", iTween.EaseType.easeInExpo, "time", 1.0f, "islocal", true));
        // Stops the delayed show tween so it cannot start after the hide tween.
        iTween.Stop(starsContainer.gameObject);
        iTween.MoveTo(starsContainer.gameObject, iTween.Hash("y", starsContainerY, "easeType", iTween.EaseType.easeInExpo, "time", 1.0f, "islocal", true));

        float offset = 480.0f;
        iTween.MoveTo(starAndLoseManTweaner.gameObject, iTween.Hash("y", starAndLoseManTweaner.localPosition.y + offset, "easeType", iTween.EaseType.easeInExpo, "time", 1.0f, "islocal", true));
    }

    /// <summary>
    /// Runs on the frame the state becomes HIDDEN; deactivating the GameObject stops further Update
    /// calls until Show reactivates it.
    /// </summary>
    void UpdateHidden()
    {
        gameObject.SetActive(false);
        SetBackgroundAlpha(0.0f);

        // Assumes stars holds at least three entries.
        for (int i = 0; i < 3; ++i)
        {
            stars[i].localScale = Vector3.zero;
        }

        loseManContainer.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }


    /// <summary>
    /// Keeps full alpha, repeats each earned star's particles every 4 seconds after its first
    /// burst, and refreshes the count-up text each frame.
    /// </summary>
    void UpdateShowed()
    {
        SetBackgroundAlpha(1.0f);


        float starParticlesInterval = 4.0f;
        lastStar1 += Time.deltaTime;
        lastStar2 += Time.deltaTime;
        lastStar3 += Time.deltaTime;

        if (lastStar1 > starParticlesInterval && starCount > 0)
        { ShowStarParticles0(); }

        if (lastStar2 > starParticlesInterval && starCount > 1)
        { ShowStarParticles1(); }

        if (lastStar3 > starParticlesInterval && starCount > 2)
        { ShowStarParticles2(); }

        UpdateTimeAndPercentText();
    }

    /// <summary>
    /// Alpha follows stateTimer and reaches 1 one second after Show. Clamp01 returns exactly 1
    /// then, so the equality check starts the stars and count-up once before switching to SHOWED.
    /// </summary>
    void UpdateShowing()
    {
        float alpha = Mathf.Clamp01(stateTimer);
        SetBackgroundAlpha(alpha);

        if (alpha == 1.0f)
        {
            StartAnimatePercents();
            ShowStars();
            screenState = State.SHOWED;
        }
    }

    void UpdateHidding()
    {
        // Mirrors UpdateShowing: alpha falls from 1 to exactly 0 one second after Hide, when the
        // state becomes HIDDEN and the stars are zeroed.
        float alpha = 1.0f - Mathf.Clamp01(stateTimer);
        SetBackgroundAlpha(alpha) ;
        if (alpha == 0.0f)
        {
            screenState = State.HIDDEN;

            for (int i = 0; i < 3; ++i)
            {
                stars[i].localScale = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Every state handler reads stateTimer; Show and Hide reset it to 0.
    /// </summary>
    void Update()
    {
        stateTimer += Time.deltaTime;
        switch (screenState)
        {
            case State.HIDDEN:
                UpdateHidden();
                break;

            case State.SHOWED:
                UpdateShowed();
                break;

            case State.HIDDING:
                UpdateHidding();
                break;

            case State.SHOWING:
                UpdateShowing();
                break;

            default:
                break;
        }
    }


    /// <summary>
    ///  Animate the coins amount and percentage
    /// </summary>
    public void StartAnimatePercents()
    {
        // Both tweens run on the panel's GameObject and report through the methods named in
        // onupdate. Over two seconds they count from 0 to score and from 0 to coins.
        var hash = new Hashtable();
        hash.Add("from", 0.0f);
        hash.Add("to", (float)score);
        hash.Add("time", 2.0f);
        hash.Add("onupdate", "TweenPercents");
        hash.Add("easeType", iTween.EaseType.easeOutExpo);
        iTween.ValueTo(gameObject, hash);

        hash = new Hashtable();
        hash.Add("from", 0.0f);
        hash.Add("to", (float)coins);
        hash.Add("time", 2.0f);
        hash.Add("onupdate", "TweenCoins");
        hash.Add("easeType", iTween.EaseType.easeOutExpo);
        iTween.ValueTo(gameObject, hash);
    }

    /// <summary>
    /// Rounds the tweened value half up: 12.6 shows as 13 and 12.4 as 12.
    /// </summary>
    public void TweenPercents(float val)
    {
        currPercents = (int)(val + 0.5f);
    }

    public void TweenCoins(float val)
    {
        currCoins = (int)(val + 0.5f);
    }

    /// <summary>
    /// Adds the bonus percent of value, rounded up. For example, value 45 with bonus 10 gives 450 /
    /// 100 = 4.5, whose ceiling is 5, so the sum is 50. The product value * bonus is an integer
    /// multiplication done before the division.
    /// </summary>
    private int CalcCoins(int value, int bonus)
    {
        int sum = value + Mathf.CeilToInt(value * bonus / 100.0f);

        return sum;
    }

    void UpdateTimeAndPercentText()
    {
        // A non-empty summaryText replaces the template from MenuState.jsonParamsRoot entirely,
        // and no placeholders are filled.
        string curr = summaryText;
        if (string.IsNullOrEmpty(summaryText))
        {
            // Fills {Coins}, {Bonus}, {CoinBonus} and {Points} from the running count-up; with
            // currCoins 45 and a bonus of 10, {CoinBonus} becomes 5.
            curr = MenuState.jsonParamsRoot.GetObject("summaryPanel").GetString("text").Replace("{Coins}", currCoins.ToString()).Replace("{Bonus}", CarSelectionState.COIN_BONUS.ToString()).Replace("{CoinBonus}", (CalcCoins(currCoins, CarSelectionState.COIN_BONUS) - currCoins).ToString()).Replace("{Points}", currPercents.ToString());
        }

        totalTimeAndGoodAnswers.gameObject.GetComponent<SpriteText>().Text = curr;
    }

    /// <summary>
    /// Scales each earned star to full size with delays of 0, 0.5 and 1 second, so starCount must
    /// be at most 3 to stay within delays. Each tween's onstart calls OnStarStart plus the star
    /// index on this panel.
    /// </summary>
    void ShowStars()
    {
        float[] delays = {0.0f, 0.5f, 1.0f};
        for (int i = 0; i < starCount; ++i)
        {
            Hashtable hash = iTween.Hash("x", 1.0f, "y", 1.0f, "easeType", iTween.EaseType.easeOutElastic, "delay", delays[i], "time", 1.0f, "onstarttarget", gameObject, "onstart", "OnStarStart" + i);
            iTween.ScaleTo(stars[i].gameObject, hash);
        }

        // Zero stars shows the lose-man animation and plays the lose sound instead.
        if (starCount == 0)
        {
            loseManContainer.Init();
            loseManContainer.gameObject.SetActive(true);
            loseAudio.PlayDelayed(0.0f);
        }
        else
        {
            winAudio.Play();
            loseManContainer.gameObject.SetActive(false);
        }

        PrepareForStars(starCount);
    }

    /// <summary>
    /// Toggles the win or lose renderers and lays out the buttons. A win restores the positions
    /// recorded in Start and shows the grey stars. A loss centres restart between its own position
    /// and next's, puts the menu button between its position and restart's, and moves next far off
    /// to (1000, -1000).
    /// </summary>
    void PrepareForStars(int starCount)
    {
        if (starCount > 0)
        {
            ChooseWinText();
            
            winText.gameObject.renderer.enabled = true;
            winSprite.gameObject.renderer.enabled = true;
            winWhiteSprite.gameObject.renderer.enabled = true;
            winSpriteCaption.gameObject.renderer.enabled = true;

            loseText.gameObject.renderer.enabled = false;
            loseSprite.gameObject.renderer.enabled = false;
            loseWhiteSprite.gameObject.renderer.enabled = false;
            loseSpriteCaption.gameObject.renderer.enabled = false;

            restartContainer.transform.localPosition = restartButtonPos;
            goToMenuContainer.transform.localPosition = goToMenuButtonPos;
            nextContainer.transform.localPosition = nextButtonPos;

            for (int i = 0; i < greyStars.Length; ++i)
            {
                greyStars[i].localScale = Vector3.one;
            }
            // The menu button is hidden after a win on the final level.
            goToMenuButton.gameObject.SetActive(GameStateBase.currentLevel < GameStateBase.levels.Count - 1);
        }
        else
        {
            winText.gameObject.renderer.enabled = false;
            winSprite.gameObject.renderer.enabled = false;
            winWhiteSprite.gameObject.renderer.enabled = false;
            winSpriteCaption.gameObject.renderer.enabled = false;
            loseText.gameObject.renderer.enabled = true;
            loseSprite.gameObject.renderer.enabled = true;
            loseWhiteSprite.gameObject.renderer.enabled = true;
            loseSpriteCaption.gameObject.renderer.enabled = true;

            restartContainer.transform.localPosition = (restartButtonPos + nextButtonPos) / 2.0f;

            goToMenuContainer.transform.localPosition = (goToMenuButtonPos + restartButtonPos) / 2.0f;

            nextContainer.transform.localPosition = new Vector3(1000.0f, -1000.0f);

            // A win on the last level hid it.
            goToMenuButton.gameObject.SetActive(true);

            for (int i = 0; i < greyStars.Length; ++i)
            {
                greyStars[i].localScale = Vector3.zero;
            }
        }

        
    }

    /// <summary>
    /// Only the lose text is random; ChooseWinText picks the win text by star count.
    /// </summary>
    void RandWinLoseText()
    {
        if (loseTexts.Count > 0)
        {
            loseText.Text = loseTexts[UnityEngine.Random.Range(0, loseTexts.Count)];
        }
    }

    void ChooseWinText()
    {
        // One star selects winTexts[0] and three select winTexts[2]; a count with no matching
        // entry leaves the text empty.
        int winTextIndex = starCount - 1;
        if (winTextIndex < winTexts.Count && winTextIndex >= 0)
        {
            winText.Text = winTexts[winTextIndex];
        }
        else
        {
            winText.Text = string.Empty;
        }
    }


    public void LoadTexts(JSONObject jsonRoot)
    {
        LoadUserTexts(jsonRoot.GetArray("winTexts"), winTexts);
        LoadUserTexts(jsonRoot.GetArray("loseTexts"), loseTexts);
    }

    /// <summary>
    /// Each element of the JSON array is itself an array of strings joined with newlines, so
    /// ["a","b"] becomes one entry "a\nb". The list is cleared first so a reload does not duplicate
    /// entries. On an exception, entries added before it stay and the error is logged.
    /// </summary>
    void LoadUserTexts(JSONArray jsonTexts, List<string> list)
    {
        #region LOADING WIN/LOSE TEXTS
            list.Clear();
            try
            {

                foreach (JSONValue tok in jsonTexts)
                {
                    int arrayLength = tok.Array.Length;
                    string s = string.Empty;
                    for (int i = 0; i < arrayLength; ++i)
                    {
                        s += tok.Array[i].Str; 
                        if (i != arrayLength - 1)
                        {
                            s += "\n";
                        }
                    }
                    list.Add(s);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("The file could not be read:");
                Debug.LogError(ex.Message);
            }

        #endregion
    }

    public void ShowStarParticles(Transform trans)
    {
        // Spawns the particles at the star's position moved 0.1 along z, with the star's rotation.
        Instantiate(starParticlePrefab, trans.position + new Vector3(0.0f, 0.0f, 0.1f), trans.rotation);
    }

    /// <summary>
    /// Also resets this star's repeat timer and hides the grey star beneath it.
    /// </summary>
    public void ShowStarParticles0()
    {
        ShowStarParticles(stars[0]);
        lastStar1 = 0.0f;
        greyStars[0].localScale = Vector3.zero;
    }

    public void ShowStarParticles1()
    {
        ShowStarParticles(stars[1]);
        lastStar2 = 0.0f;
        greyStars[1].localScale = Vector3.zero;
    }

    public void ShowStarParticles2()
    {
        ShowStarParticles(stars[2]);
        lastStar3 = 0.0f;
        greyStars[2].localScale = Vector3.zero;
    }

    /// <summary>
    /// Named in the onstart string built by ShowStars; fires when star 0's scale tween begins after
    /// its delay.
    /// </summary>
    public void OnStarStart0()
    {
        showStarAudio[0].Play();
        ShowStarParticles0();
    }

    public void OnStarStart1()
    {
        showStarAudio[1].Play();
        ShowStarParticles1();
    }

    public void OnStarStart2()
    {
        showStarAudio[2].Play();
        ShowStarParticles2();
    }

    /// <summary>
    /// These three handlers pass straight to the Game singleton and keep no state here.
    /// </summary>
    public void SaveAndGoToNextOne()
    {
        Game.Instance.SaveAndGoToNextOne();
    }

    public void RestartLevel()
    {
        Game.Instance.RestartLevel();
    }

    public void SaveAndGoToMenu()
    {
        Game.Instance.SaveAndGoToMenu();
    }
}
