using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main menu controller: loads JSON config lazily, styles the menu from it, and fades a black
/// curtain between panels.
/// </summary>
public class MenuState : MonoBehaviour
{
  private const float CURTAIN_Z_POSITION = -900f;
  public const float TRANSITION_TIME = 0.5f;
  public const string PLAYER_PREFS_SAVE_KEY = "GameSaveData";
  private const float MARGIN = 120f;
  public AudioSource backgroundMusic;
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

  /// <summary>
  /// Loaded once from Resources; every JSON root below parses its text from this object on first
  /// access and caches the result.
  /// </summary>
  private static TextFiles textFiles
  {
    get
    {
      if ((Object) MenuState._textFiles == (Object) null)
        MenuState._textFiles = ((GameObject) Resources.Load("TextFiles", typeof (GameObject))).GetComponent<TextFiles>();
      return MenuState._textFiles;
    }
  }

  public static JSONObject jsonParamsRoot
  {
    get
    {
      if (MenuState._jsonParamsRoot == (JSONObject) null)
        MenuState._jsonParamsRoot = JSONObject.Parse(MenuState.textFiles.jsonParams.text);
      return MenuState._jsonParamsRoot;
    }
  }

  public static JSONObject jsonConfigRoot
  {
    get
    {
      if (MenuState._jsonConfigRoot == (JSONObject) null)
        MenuState._jsonConfigRoot = JSONObject.Parse(MenuState.textFiles.jsonConfig.text);
      return MenuState._jsonConfigRoot;
    }
  }

  public static JSONObject jsonLevelsRoot
  {
    get
    {
      if (MenuState._jsonLevelsRoot == (JSONObject) null)
        MenuState._jsonLevelsRoot = JSONObject.Parse(MenuState.textFiles.jsonLevels.text);
      return MenuState._jsonLevelsRoot;
    }
  }

  public static JSONObject jsonImagesRoot
  {
    get
    {
      if (MenuState._jsonImagesRoot == (JSONObject) null)
        MenuState._jsonImagesRoot = JSONObject.Parse(MenuState.textFiles.jsonImages.text);
      return MenuState._jsonImagesRoot;
    }
  }

  public static JSONObject jsonGameRoot
  {
    get
    {
      if (MenuState._jsonGameRoot == (JSONObject) null)
        MenuState._jsonGameRoot = JSONObject.Parse(MenuState.textFiles.jsonGame.text);
      return MenuState._jsonGameRoot;
    }
  }

  public static JSONObject jsonEnvRoot
  {
    get
    {
      if (MenuState._jsonEnvRoot == (JSONObject) null)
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
  /// Linear search of the configuration array for an entry whose key matches; returns null when the
  /// array or key is missing.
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
    return (string) null;
  }

  /// <summary>
  /// A prize counts as enabled only when the prize object has a non-empty name.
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

  /// <summary>
  /// Config colors are 0-255 per channel, e.g. r 255 gives 1.0.
  /// </summary>
  public static Color GetColor(JSONObject jsonObject)
  {
    return new Color((float) jsonObject.GetNumber("r") / (float) byte.MaxValue, (float) jsonObject.GetNumber("g") / (float) byte.MaxValue, (float) jsonObject.GetNumber("b") / (float) byte.MaxValue, (float) jsonObject.GetNumber("a") / (float) byte.MaxValue);
  }

  /// <summary>
  /// A half transition stops at the midpoint with the screen fully black, until Transition restarts
  /// the timer.
  /// </summary>
  public void HalfTransition()
  {
    this.transitionTimer = 0.5f;
    this.halfTransition = true;
  }

  public void Transition()
  {
    this.transitionTimer = 0.5f;
    this.halfTransition = false;
  }

  /// <summary>
  /// Builds a copy of the array with the same shape and every leaf value replaced by 0.
  /// </summary>
  private JSONArray GetZeroValueArray(JSONArray arr)
  {
    JSONArray jsonArray = new JSONArray();
    foreach (JSONValue jsonValue in arr)
    {
      if (jsonValue.Type == JSONValueType.Object)
        jsonArray.Add((JSONValue) this.GetZeroValueTree(jsonValue.Obj));
      else if (jsonValue.Type == JSONValueType.Array)
        jsonArray.Add((JSONValue) this.GetZeroValueArray(jsonValue.Array));
      else
        jsonArray.Add((JSONValue) 0.0);
    }
    return jsonArray;
  }

  /// <summary>
  /// Builds a copy of the object with the same keys and nesting and every leaf value replaced by 0.
  /// </summary>
  private JSONObject GetZeroValueTree(JSONObject root)
  {
    JSONObject jsonObject = new JSONObject();
    foreach (KeyValuePair<string, JSONValue> keyValuePair in root)
    {
      if (keyValuePair.Value.Type == JSONValueType.Object)
        jsonObject.Add(keyValuePair.Key, (JSONValue) this.GetZeroValueTree(keyValuePair.Value.Obj));
      else if (keyValuePair.Value.Type == JSONValueType.Array)
        jsonObject.Add(keyValuePair.Key, (JSONValue) this.GetZeroValueArray(keyValuePair.Value.Array));
      else
        jsonObject.Add(keyValuePair.Key, (JSONValue) 0.0);
    }
    return jsonObject;
  }

  private void SetupParameters()
  {
    if (!MenuState.prizeEnabled)
    {
      // The prize panel is unparented before Destroy so it leaves the hierarchy at once, not at
      // the end of the frame.
      this.prizePanel.transform.parent = (Transform) null;
      Object.Destroy((Object) this.prizePanel);
    }
    JSONObject root1 = MenuState.jsonParamsRoot.GetObject("menu");
    JSONObject jsonObject1 = root1.GetObject("screens");
    Color color1 = MenuState.GetColor(root1.GetObject("buttonsColor"));
    this.clientLogoBackground.SetColor(MenuState.GetColor(root1.GetObject("clientLogoBgColor")));
    foreach (UIButton button in this.buttons)
      button.SetColor(color1);
    Color color2 = MenuState.GetColor(root1.GetObject("panesColor"));
    foreach (UIButton pane in this.panes)
      pane.SetColor(color2);
    Color color3 = MenuState.GetColor(root1.GetObject("textsColor"));
    foreach (SpriteText spriteText in this.texts)
      spriteText.SetColor(color3);
    this.title.Text = MenuState.jsonParamsRoot.GetString("title");
    this.title.SetColor(MenuState.GetColor(root1.GetObject("titleColor")));
    this.playBg.SetColor(MenuState.GetColor(root1.GetObject("playBgColor")));
    Color color4 = MenuState.GetColor(root1.GetObject("screenTitlesColor"));
    this.aboutClientTitle.SetColor(color4);
    this.aboutClientTitle.Text = jsonObject1.GetObject("aboutClient").GetString("title");
    this.helpTitle.SetColor(color4);
    this.helpTitle.Text = jsonObject1.GetObject("help").GetString("title");
    this.messageTitle.SetColor(color4);
    this.messageTitle.Text = jsonObject1.GetObject("message").GetString("title");
    this.makePhotoTitle.SetColor(color4);
    this.makePhotoTitle.Text = jsonObject1.GetObject("makePhoto").GetString("title");
    this.achievementsTitle.SetColor(color4);
    this.achievementsTitle.Text = jsonObject1.GetObject("achievements").GetString("title");
    this.leaderboardTitle.SetColor(color4);
    this.leaderboardTitle.Text = jsonObject1.GetObject("leaderboard").GetString("title");
    this.levelsTitle.SetColor(color4);
    this.levelsTitle.Text = jsonObject1.GetObject("levels").GetString("title");
  }

  private void SetupObjects()
  {
    // The curtain is twice the orthographic half-extents so it covers the whole landscape view.
    float num = (float) ScreenUtility.GetLandscapeWidth() / (float) ScreenUtility.GetLandscapeHeight();
    Vector2 size = new Vector2(num * Camera.main.orthographicSize, Camera.main.orthographicSize) * 2f;
    this.transitionCurtain = (GameObject) Object.Instantiate((Object) this.quadPrefab);
    this.transitionCurtain.transform.parent = this.transform;
    this.transitionCurtain.transform.localScale = new Vector3(size.x, size.y, 1f);
    this.transitionCurtain.transform.localPosition = new Vector3(0.0f, 0.0f, -900f);
    this.transitionCurtain.renderer.material = this.curtainMaterial;
    Vector2 vector2 = new Vector2(num * Camera.main.orthographicSize, Camera.main.orthographicSize);
    for (int index = 0; index < 3; ++index)
    {
      PanelSlider panelSlider = index == 0 ? this.infoPanelSlider : (index == 1 ? this.resultsPanelSlider : this.levelsPanelSlider);
      Transform child = panelSlider.transform.FindChild("BackButton");
      Vector3 localPosition = child.localPosition;
      // Back buttons are placed 120 units from the left edge and 90 from the bottom of the view.
      localPosition.x = -vector2.x + 120f;
      localPosition.y = (float) -(double) vector2.y + 90f;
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
    // Records the trophy progress the player has now seen.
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
    this.SetupParameters();
    GameStateBase.Init();
    this.backgroundMusic.Play();
  }

  private void Start()
  {
    this.SetupObjects();
    Color curtainColor = this.CURTAIN_COLOR;
    // currentLevel -1 means a fresh start, -2 a return to results, -3 the prize; any other value
    // returns to the levels panel. Immediate cases start fully black at the curtain's midpoint and
    // fade out over 0.25 s.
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
    // A half transition freezes at 0.25 s, the fully black midpoint.
    if ((double) this.transitionTimer <= 0.0 || this.halfTransition && (double) this.transitionTimer <= 0.25)
      return;
    this.transitionTimer -= Time.deltaTime;
    if ((double) this.transitionTimer < 0.0)
      this.transitionTimer = 0.0f;
    // Maps the 0.5 s timer to 0-2.5 and folds it into a triangle: 0.5 gives 0, 0.25 gives 1, 0
    // gives 0. This gives a fade in and then a fade out, clamped at full black.
    float num = (float) ((double) this.transitionTimer * 2.5 / 0.5);
    if ((double) num > 1.25)
      num = 2.5f - num;
    if ((double) num > 1.0)
      num = 1f;
    Color curtainColor = this.CURTAIN_COLOR;
    curtainColor.a = num;
    this.transitionCurtain.renderer.material.color = curtainColor;
  }
}
