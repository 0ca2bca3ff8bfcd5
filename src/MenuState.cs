/*
 * Drives the main menu. It colors and titles the menu from the JSON parameters and picks the
 * opening panel from GameStateBase.currentLevel. A black full-screen quad fades to cover screen
 * changes. Six JSON documents are parsed lazily from a TextFiles prefab in Resources and cached in
 * static fields, so every screen shares one parsed copy. Transition and HalfTransition only reset
 * a timer, and Update turns that timer into the curtain's alpha: it rises to opaque, then falls
 * back, and a half transition stops while the screen is covered.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;

public class MenuState : MonoBehaviour
{
  private const float CURTAIN_Z_POSITION = -900f;
  public const float TRANSITION_TIME = 0.5f;
  public const string PLAYER_PREFS_SAVE_KEY = "GameSaveData";
  private const float MARGIN = 120f;
  public AudioSource backgroundMusic;
  /// <summary>
  /// Loaded once from the "TextFiles" resource prefab; it supplies the raw text for the JSON roots
  /// below.
  /// </summary>
  private static TextFiles _textFiles;
  private static JSONObject _jsonParamsRoot;
  private static JSONObject _jsonConfigRoot;
  private static JSONObject _jsonLevelsRoot;
  private static JSONObject _jsonImagesRoot;
  private static JSONObject _jsonGameRoot;
  private static JSONObject _jsonEnvRoot;
  private Color CURTAIN_COLOR = new Color(0.0f, 0.0f, 0.0f, 1f);
  public UIPanelManager menuPanelManager;
  public PanelSlider resultsPanelSlider;
  public PanelSlider infoPanelSlider;
  public PanelSlider levelsPanelSlider;
  public GameObject quadPrefab;
  public Material curtainMaterial;
  public UIButton[] buttons;
  public UIButton[] panes;
  public SpriteText title;
  public UIButton playBg;
  public SpriteText[] texts;
  public SpriteText aboutClientTitle;
  public SpriteText helpTitle;
  public SpriteText messageTitle;
  public SpriteText makePhotoTitle;
  public SpriteText achievementsTitle;
  public SpriteText leaderboardTitle;
  public SpriteText levelsTitle;
  public GameObject prizePanel;
  public PrizeState prizeState;
  public PanelSlider prizePanelSlider;
  public UIButton clientLogoBackground;
  private GameObject transitionCurtain;
  private float transitionTimer;
  private bool halfTransition;

  private static TextFiles textFiles
  {
    get
    {
      if (MenuState._textFiles == null)
        MenuState._textFiles = ((GameObject) Resources.Load("TextFiles", typeof (GameObject))).GetComponent<TextFiles>();
      return MenuState._textFiles;
    }
  }

  /// <summary>
  /// Each root is parsed on first access and the result is kept for the rest of the run.
  /// </summary>
  public static JSONObject jsonParamsRoot
  {
    get
    {
      if (MenuState._jsonParamsRoot == null)
        MenuState._jsonParamsRoot = JSONObject.Parse(MenuState.textFiles.jsonParams.text);
      return MenuState._jsonParamsRoot;
    }
  }

  public static JSONObject jsonConfigRoot
  {
    get
    {
      if (MenuState._jsonConfigRoot == null)
        MenuState._jsonConfigRoot = JSONObject.Parse(MenuState.textFiles.jsonConfig.text);
      return MenuState._jsonConfigRoot;
    }
  }

  public static JSONObject jsonLevelsRoot
  {
    get
    {
      if (MenuState._jsonLevelsRoot == null)
        MenuState._jsonLevelsRoot = JSONObject.Parse(MenuState.textFiles.jsonLevels.text);
      return MenuState._jsonLevelsRoot;
    }
  }

  public static JSONObject jsonImagesRoot
  {
    get
    {
      if (MenuState._jsonImagesRoot == null)
        MenuState._jsonImagesRoot = JSONObject.Parse(MenuState.textFiles.jsonImages.text);
      return MenuState._jsonImagesRoot;
    }
  }

  public static JSONObject jsonGameRoot
  {
    get
    {
      if (MenuState._jsonGameRoot == null)
        MenuState._jsonGameRoot = JSONObject.Parse(MenuState.textFiles.jsonGame.text);
      return MenuState._jsonGameRoot;
    }
  }

  public static JSONObject jsonEnvRoot
  {
    get
    {
      if (MenuState._jsonEnvRoot == null)
        MenuState._jsonEnvRoot = JSONObject.Parse(MenuState.textFiles.jsonEnv.text);
      return MenuState._jsonEnvRoot;
    }
  }

  public static JSONArray configuration
  {
    get
    {
      return MenuState.jsonGameRoot.GetArray("configuration");
    }
  }

  /// <summary>
  /// Scans the configuration array for the first object whose "key" equals the argument and returns
  /// its "value". Entries that are null or not objects are skipped, and null is returned when
  /// nothing matches.
  /// </summary>
  public static string GetValue(string key)
  {
    JSONArray configuration = MenuState.configuration;
    if (configuration != null)
    {
      for (int index = 0; index < configuration.Length; ++index)
      {
        if (configuration[index] != null)
        {
          JSONObject jsonObject = configuration[index].Obj;
          if (jsonObject != null && jsonObject.GetString("key") == key)
            return jsonObject.GetString("value");
        }
      }
    }
    return null;
  }

  /// <summary>
  /// True only when a "prize" object exists and its "name" is non-empty.
  /// </summary>
  public static bool prizeEnabled
  {
    get
    {
      if (MenuState.jsonGameRoot.GetObject("prize") != null)
        return !string.IsNullOrEmpty(MenuState.jsonGameRoot.GetObject("prize").GetString("name"));
      return false;
    }
  }

  public static Color GetColor(JSONObject jsonObject)
  {
    // Turns 0-255 channel numbers into Unity's 0-1 range, so an "a" of 255 gives full opacity.
    return new Color((float) jsonObject.GetNumber("r") / 255f, (float) jsonObject.GetNumber("g") / 255f, (float) jsonObject.GetNumber("b") / 255f, (float) jsonObject.GetNumber("a") / 255f);
  }

  public void HalfTransition()
  {
    // A half transition stops Update once the timer reaches 0.25, leaving the curtain fully
    // opaque.
    this.transitionTimer = MenuState.TRANSITION_TIME;
    this.halfTransition = true;
  }

  public void Transition()
  {
    this.transitionTimer = MenuState.TRANSITION_TIME;
    this.halfTransition = false;
  }

  /// <summary>
  /// Copies the shape of a JSON array, keeping nested arrays and objects and setting every other
  /// value to 0.
  /// </summary>
  private JSONArray GetZeroValueArray(JSONArray arr)
  {
    JSONArray jsonArray = new JSONArray();
    foreach (JSONValue jsonValue in arr)
    {
      if (jsonValue.Type == JSONValueType.Object)
        jsonArray.Add(this.GetZeroValueTree(jsonValue.Obj));
      else if (jsonValue.Type == JSONValueType.Array)
        jsonArray.Add(this.GetZeroValueArray(jsonValue.Array));
      else
        jsonArray.Add(0.0);
    }
    return jsonArray;
  }

  /// <summary>
  /// Same as GetZeroValueArray for objects: keys and nesting are kept, and every leaf becomes 0.
  /// </summary>
  private JSONObject GetZeroValueTree(JSONObject root)
  {
    JSONObject jsonObject = new JSONObject();
    foreach (KeyValuePair<string, JSONValue> keyValuePair in root)
    {
      if (keyValuePair.Value.Type == JSONValueType.Object)
        jsonObject.Add(keyValuePair.Key, this.GetZeroValueTree(keyValuePair.Value.Obj));
      else if (keyValuePair.Value.Type == JSONValueType.Array)
        jsonObject.Add(keyValuePair.Key, this.GetZeroValueArray(keyValuePair.Value.Array));
      else
        jsonObject.Add(keyValuePair.Key, 0.0);
    }
    return jsonObject;
  }

  private void SetupParameters()
  {
    if (!MenuState.prizeEnabled)
    {
      // Detaching first removes the panel from its parent's children right away, since Destroy
      // takes effect later in the frame.
      this.prizePanel.transform.parent = null;
      Object.Destroy(this.prizePanel);
    }
    JSONObject menuParams = MenuState.jsonParamsRoot.GetObject("menu");
    JSONObject screens = menuParams.GetObject("screens");
    Color buttonsColor = MenuState.GetColor(menuParams.GetObject("buttonsColor"));
    this.clientLogoBackground.SetColor(MenuState.GetColor(menuParams.GetObject("clientLogoBgColor")));
    foreach (UIButton button in this.buttons)
      button.SetColor(buttonsColor);
    Color panesColor = MenuState.GetColor(menuParams.GetObject("panesColor"));
    foreach (UIButton pane in this.panes)
      pane.SetColor(panesColor);
    Color textsColor = MenuState.GetColor(menuParams.GetObject("textsColor"));
    foreach (SpriteText spriteText in this.texts)
      spriteText.SetColor(textsColor);
    this.title.Text = MenuState.jsonParamsRoot.GetString("title");
    this.title.SetColor(MenuState.GetColor(menuParams.GetObject("titleColor")));
    this.playBg.SetColor(MenuState.GetColor(menuParams.GetObject("playBgColor")));
    Color screenTitlesColor = MenuState.GetColor(menuParams.GetObject("screenTitlesColor"));
    this.aboutClientTitle.SetColor(screenTitlesColor);
    this.aboutClientTitle.Text = screens.GetObject("aboutClient").GetString("title");
    this.helpTitle.SetColor(screenTitlesColor);
    this.helpTitle.Text = screens.GetObject("help").GetString("title");
    this.messageTitle.SetColor(screenTitlesColor);
    this.messageTitle.Text = screens.GetObject("message").GetString("title");
    this.makePhotoTitle.SetColor(screenTitlesColor);
    this.makePhotoTitle.Text = screens.GetObject("makePhoto").GetString("title");
    this.achievementsTitle.SetColor(screenTitlesColor);
    this.achievementsTitle.Text = screens.GetObject("achievements").GetString("title");
    this.leaderboardTitle.SetColor(screenTitlesColor);
    this.leaderboardTitle.Text = screens.GetObject("leaderboard").GetString("title");
    this.levelsTitle.SetColor(screenTitlesColor);
    this.levelsTitle.Text = screens.GetObject("levels").GetString("title");
  }

  private void SetupObjects()
  {
    float aspect = (float) ScreenUtility.GetLandscapeWidth() / (float) ScreenUtility.GetLandscapeHeight();
    // orthographicSize is half the view height, so the quad spans the whole view. For 16:9 with
    // size 320, it is about 1138 by 640.
    Vector2 size = new Vector2(aspect * Camera.main.orthographicSize, Camera.main.orthographicSize) * 2f;
    this.transitionCurtain = (GameObject) Object.Instantiate(this.quadPrefab);
    this.transitionCurtain.transform.parent = this.transform;
    this.transitionCurtain.transform.localScale = new Vector3(size.x, size.y, 1f);
    this.transitionCurtain.transform.localPosition = new Vector3(0.0f, 0.0f, MenuState.CURTAIN_Z_POSITION);
    this.transitionCurtain.renderer.material = this.curtainMaterial;
    Vector2 halfSize = new Vector2(aspect * Camera.main.orthographicSize, Camera.main.orthographicSize);
    // Pins the BackButton of each of the three sliders 120 units from the left edge and 90 from
    // the bottom of the view.
    for (int index = 0; index < 3; ++index)
    {
      PanelSlider panelSlider = index == 0 ? this.infoPanelSlider : (index == 1 ? this.resultsPanelSlider : this.levelsPanelSlider);
      Transform child = panelSlider.transform.FindChild("BackButton");
      Vector3 localPosition = child.localPosition;
      localPosition.x = -halfSize.x + MenuState.MARGIN;
      localPosition.y = -halfSize.y + 90f;
      child.localPosition = localPosition;
    }
  }

  private void ShowMainMenu()
  {
    this.menuPanelManager.BringIn("MainMenuPanel");
    this.Transition();
  }

  private void ShowPrizePanel()
  {
    this.menuPanelManager.BringIn("ResultsPanel");
    this.resultsPanelSlider.SetCurrentPanel(3);
    this.Transition();
    this.prizePanelSlider.ShowControls(false);
  }

  private void TransitionToScore()
  {
    this.resultsPanelSlider.SetCurrentPanel(0);
    LeaderboardState.Instance.RefreshLeaderboard();
    // Records how many levels were completed when the score screen was opened.
    PlayerPrefs.SetInt("LAST_TROPHY_STATE", GameStateBase.GetLevelsCompleted());
    PlayerPrefs.Save();
    this.Transition();
  }

  private void TransitionToPrize()
  {
    this.resultsPanelSlider.SetCurrentPanel(3);
    LeaderboardState.Instance.RefreshLeaderboard();
    this.Transition();
  }

  private void TransitionToInfo()
  {
    this.infoPanelSlider.SetCurrentPanel(0);
    this.Transition();
  }

  private void TransitionToMsg()
  {
    this.infoPanelSlider.SetCurrentPanel(2);
    this.Transition();
  }

  private void Awake()
  {
    // Menu colors and texts are applied before GameStateBase.Init runs and the music starts.
    this.SetupParameters();
    GameStateBase.Init();
    this.backgroundMusic.Play();
  }

  private void Start()
  {
    this.SetupObjects();
    Color curtainColor = this.CURTAIN_COLOR;
    // -1 and -3 start with a clear curtain and bring in a panel after 2 seconds. -2 and any other
    // value show a panel at once under an opaque curtain that fades out from a timer of 0.25.
    if (GameStateBase.currentLevel == -1)
    {
      this.Invoke("ShowMainMenu", 2f);
      curtainColor.a = 0.0f;
    }
    else if (GameStateBase.currentLevel == -2)
    {
      this.transitionTimer = 0.25f;
      this.halfTransition = false;
      this.menuPanelManager.BringInImmediate("ResultsPanel");
      this.resultsPanelSlider.SetCurrentPanel(0);
      LeaderboardState.Instance.RefreshLeaderboard();
      curtainColor.a = 1f;
    }
    else if (GameStateBase.currentLevel == -3)
    {
      this.Invoke("ShowPrizePanel", 2f);
      curtainColor.a = 0.0f;
    }
    else
    {
      this.transitionTimer = 0.25f;
      this.halfTransition = false;
      this.menuPanelManager.BringInImmediate("LevelsPanel");
      curtainColor.a = 1f;
    }
    this.transitionCurtain.renderer.material.color = curtainColor;
  }

  private void Update()
  {
    // Idle when the timer has run out, or when a half transition has reached its covered midpoint.
    if (this.transitionTimer <= 0.0f || this.halfTransition && this.transitionTimer <= 0.25f)
      return;
    this.transitionTimer -= Time.deltaTime;
    if (this.transitionTimer < 0.0f)
      this.transitionTimer = 0.0f;
    // alpha is timer * 5 and is mirrored above 1.25. From 0.5 down, timer 0.5 gives 0, 0.4 gives
    // 0.5, 0.3 to 0.2 give 1 (clamped), 0.1 gives 0.5 and 0 gives 0.
    float alpha = this.transitionTimer * 2.5f / MenuState.TRANSITION_TIME;
    if (alpha > 1.25f)
      alpha = 2.5f - alpha;
    if (alpha > 1f)
      alpha = 1f;
    Color curtainColor = this.CURTAIN_COLOR;
    curtainColor.a = alpha;
    this.transitionCurtain.renderer.material.color = curtainColor;
  }
}
