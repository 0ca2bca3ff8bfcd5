/*
 * Runs a car-selection screen. Start reads level progress to lock colour buttons, restores the
 * saved car and colour, places buttons from the GUI camera's left edge, and seeds each car's
 * upgrade balances. After that, every Update rebuilds the view from store balances (which car is
 * shown, whether it is owned, the upgrade buttons and the bars) and then turns the car and
 * platform, either by drag or by a slow idle spin. Purchases go through a confirm popup whose
 * action is stored in OnPopupConfirm and run by OnConfirmed. GoBack and StartGame set the quit
 * flag, save the car and colour, and fade to the loading scene.
 */
using UnityEngine;

public class CarSelectionState : MonoBehaviour {
  /// <summary>
  /// Degrees per second added while nothing is dragged, scaled by Time.deltaTime in Update.
  /// </summary>
  private const float CAR_SELF_ROTATION_SPEED = 10;
  /// <summary>
  /// Degrees per unit of horizontal drag, measured in viewport units scaled by aspect. On a 16:9
  /// screen a full-width drag (about 1.78 units) turns the car about 71 degrees.
  /// </summary>
  private const float CAR_TOUCH_ROTATION_SPEED = 40;

  [HideInInspector]
  public static int COIN_BONUS = 0;
  
  public GameObject carObject1;
  public GameObject carObject2;
  public GameObject carObject3;
  public GameObject carObject4;
  /// <summary>
  /// Always one of the four car objects once Start has matched the saved id. GetCurrentCar maps it
  /// to ids 0 to 3 for store item names and table lookups.
  /// </summary>
  private GameObject currentCarObject;
  private Color currentColor;
  
  public GameObject platform;

  public UIButton colorButton1;
  public UIButton colorButton2;
  public UIButton colorButton3;
  public UIButton colorButton4;
  public UIButton colorButton5;
  public UIButton colorButton6;

  public UIButton colorPadlock1;
  public UIButton colorPadlock2;
  public UIButton colorPadlock3;
  public UIButton colorPadlock4;
  public UIButton colorPadlock5;
  public UIButton colorPadlock6;

  public UIButton bigPadlock;
  public UIButton playButton;
  public UIButton backButton;
  public Camera guiCamera;

  public GameObject previousButton;
  public GameObject nextButton;
  
  public GameObject bgWide;
  public GameObject bgNarrow;

  public SpriteText lockedCarText;
  
  public Color CAR_COLOR_1;
  public Color CAR_COLOR_2;
  public Color CAR_COLOR_3;
  public Color CAR_COLOR_4;
  public Color CAR_COLOR_5;
  public Color CAR_COLOR_6;
  
  /// <summary>
  /// Tint painted on the shown car while it is not owned, in place of currentColor.
  /// </summary>
  private readonly Color CAR_LOCKED = new Color(0.2509804f, 0.2509804f, 0.2509804f); 
  
  /// <summary>
  /// An x of -1 is the marker for "no drag in progress". Real positions are never negative for
  /// points on screen, so the drag test in Update only needs to check x &gt;= 0.
  /// </summary>
  private Vector2 lastMousePos;
  private float currentRotation;
  
  private bool quit = false;
  
  /// <summary>
  /// Indexed by car id. Start gives these amounts to any upgrade whose store balance is zero.
  /// </summary>
  private int[] CAR_START_FUEL = { 2, 5, 8, 11 };
  private int[] CAR_START_ARMOR = { 3, 5, 7, 12 };
  private int[] CAR_START_COIN_BONUS = { 0, 4, 7, 9 };
  
  /// <summary>
  /// Indexed by car id. An upgrade counts as maxed when its balance reaches this value, and
  /// UpdateBars places the max marker on a 0 to 20 scale from it.
  /// </summary>
  private int[] CAR_MAX_FUEL = { 5, 8, 14, 18 };
  private int[] CAR_MAX_ARMOR = { 6, 10, 15, 16 };
  private int[] CAR_MAX_COIN_BONUS = { 4, 9, 12, 17 };
  
  public UISlider fuelSlider;
  public UISlider armorSlider;
  public UISlider coinBonusSlider;
  
  public UIButton maxFuelButton;
  public UIButton maxArmorButton;
  public UIButton maxCoinBonusButton;
  
  public UIButton fuelButton;
  public UIButton armorButton;
  public UIButton coinBonusButton;
  
  public SpriteText fuelUpgradeText;
  public SpriteText armorUpgradeText;
  public SpriteText coinBonusUpgradeText;

  public GameObject confirmPopup;
  public SpriteText confirmPopupText;

  /// <summary>
  /// Read once in Start. Colour button k unlocks when this count is at least k-1.
  /// </summary>
  private int completedLevels;

  /// <summary>
  /// Called at the top of every Update, so all visibility is recomputed from store balances each
  /// frame. Only the current car object is active. Car 0 counts as owned always; the others count
  /// as owned when the store holds at least one "carN". Owned cars show the play button and upgrade
  /// controls; unowned ones show the padlock, the price and the locked tint.
  /// </summary>
  private void UpdateState() {
    carObject1.SetActive(currentCarObject == carObject1);
    carObject2.SetActive(currentCarObject == carObject2);
    carObject3.SetActive(currentCarObject == carObject3);
    carObject4.SetActive(currentCarObject == carObject4);
    currentCarObject.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
    
    int currentCar = GetCurrentCar();
    
    bool play = currentCar == 0 || Soomla.Store.StoreInventory.GetItemBalance("car" + currentCar) > 0; //car 0 is free
    playButton.gameObject.SetActive(play);
    bigPadlock.gameObject.SetActive(!play);
    
    fuelButton.gameObject.SetActive(play);
    armorButton.gameObject.SetActive(play);
    coinBonusButton.gameObject.SetActive(play);
    
    fuelUpgradeText.gameObject.SetActive(play);
    armorUpgradeText.gameObject.SetActive(play);
    coinBonusUpgradeText.gameObject.SetActive(play);
    
    if (play) {
      lockedCarText.Text = string.Empty;
      // sharedMaterial changes the material asset itself, so every renderer that shares it is
      // recoloured too.
      currentCarObject.renderer.sharedMaterial.color = currentColor;
    }
    else {
      // The price table is indexed by the same car id used in the "carN" item name.
      lockedCarText.Text = GameStoreAssets.CAR_PRICE[currentCar].ToString();
      currentCarObject.renderer.sharedMaterial.color = CAR_LOCKED;
    }
    
    // Runs after the play-based settings above, so it can hide an upgrade button again once that
    // stat is at its maximum.
    UpdateUpgradePrices(play);
  }
  
  /// <summary>
  /// Holds the action run by OnConfirmed; BuyUpgrade and BuyCar replace it, so a second press while
  /// the popup is open queues only the newest purchase, and both popup handlers clear it to null
  /// afterwards.
  /// </summary>
  private System.Action OnPopupConfirm = (() => { }); 

  /// <summary>
  /// Moves the popup to world x,y 0 while keeping its z. The tween is cancelled first so a reopen
  /// restarts from half scale, then the popup grows to full size over 0.25 s with an overshoot
  /// ease.
  /// </summary>
  private void ShowConfirmPopup(string text) {
    var popupPos = confirmPopup.transform.position;
    popupPos.x = 0;
    popupPos.y = 0;
    confirmPopup.transform.position = popupPos;
    
    LeanTween.cancel(confirmPopup.gameObject);
    confirmPopup.transform.localScale = new Vector3(0.5f, 0.5f, 1);
    LeanTween.scale(confirmPopup.gameObject, 1f * Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBack);
    
    confirmPopup.gameObject.SetActive(true);
    confirmPopupText.Text = text;
  }
  
  /// <summary>
  /// Hides the popup before running the stored purchase, so the action's own UI refresh happens
  /// with the popup already closed.
  /// </summary>
  private void OnConfirmed() {
    confirmPopup.gameObject.SetActive(false);

    OnPopupConfirm();
    OnPopupConfirm = null;
  }

  private void OnDeclined() {
    confirmPopup.gameObject.SetActive(false);
    OnPopupConfirm = null;
  }

  /// <summary>
  /// Maps the current object back to ids 0 to 3; any object that matches none of the first three is
  /// saved as 3. The colour is stored next, then both are written out with
  /// GameStateBase.SaveResults.
  /// </summary>
  private void SaveSettings() {
    if (currentCarObject == carObject1) {
      GameState.selectedCarId = 0;
    }
    else if (currentCarObject == carObject2) {
      GameState.selectedCarId = 1; 
    }
    else if (currentCarObject == carObject3) {
      GameState.selectedCarId = 2;
    }
    else {
      GameState.selectedCarId = 3;
    }    
    GameState.selectedCarColor = currentColor;
    
    GameStateBase.SaveResults();
  }
  
  private void Awake() {
    
  }
  
  
  private void Start() {
    
    completedLevels = GameStateBase.GetLevelsCompleted();
    
    CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), true, 0.5f, 0, () => { });
    
    // Above 1.5 (for example 16:9, about 1.78) the wide background is used; otherwise (for example
    // 4:3, about 1.33) the narrow one is used. The chosen background is scaled to fill the
    // orthographic view: height 2*size and width aspect*2*size.
    float aspectRatio = ((float) ScreenUtility.GetLandscapeWidth()) / ((float) ScreenUtility.GetLandscapeHeight());
    
    var guiAspectSize = new Vector2(aspectRatio * guiCamera.orthographicSize, guiCamera.orthographicSize);
    if (aspectRatio > 1.5f) {
      bgWide.transform.localScale = new Vector3(guiAspectSize.x * 2, guiAspectSize.y * 2, 1);
      bgNarrow.SetActive(false);;
    }
    else {
      bgNarrow.transform.localScale = new Vector3(guiAspectSize.x * 2, guiAspectSize.y * 2, 1);
      bgWide.SetActive(false);
    }
    
    colorButton1.SetColor(CAR_COLOR_1);
    colorButton2.SetColor(CAR_COLOR_2);
    colorButton3.SetColor(CAR_COLOR_3);
    colorButton4.SetColor(CAR_COLOR_4);
    colorButton5.SetColor(CAR_COLOR_5);
    colorButton6.SetColor(CAR_COLOR_6);
    
    
    // Each colour needs one more completed level than the one before it. For example, with 2
    // completed levels colours 1 to 3 lose their padlocks and colours 4 to 6 stay visible but have
    // controlIsEnabled false.
    if (completedLevels >= 0) {
      colorPadlock1.gameObject.SetActive(false);
    }
    else {
      colorButton1.controlIsEnabled = false;
    }
    
    if (completedLevels >= 1) {
      colorPadlock2.gameObject.SetActive(false);
    }
    else {
      colorButton2.controlIsEnabled = false;
    }
    
    if (completedLevels >= 2) {
      colorPadlock3.gameObject.SetActive(false);
    }
    else {
      colorButton3.controlIsEnabled = false;
    }
    
    if (completedLevels >= 3) {
      colorPadlock4.gameObject.SetActive(false);
    }
    else {
      colorButton4.controlIsEnabled = false;
    }
    
    if (completedLevels >= 4) {
      colorPadlock5.gameObject.SetActive(false);
    }
    else {
      colorButton5.controlIsEnabled = false;
    }
    
    if (completedLevels >= 5) {
      colorPadlock6.gameObject.SetActive(false);
    }
    else {
      colorButton6.controlIsEnabled = false;
    }
    
    // An id outside 0 to 3 matches no case and leaves currentCarObject unset.
    switch (GameState.selectedCarId) {
    case 0:
    	currentCarObject = carObject1;
      break;
    case 1:
    	currentCarObject = carObject2;
      break;
    case 2:
    	currentCarObject = carObject3;
      break;
    case 3:
    	currentCarObject = carObject4;
      break;
    }

    currentColor = GameState.selectedCarColor;
    
    // The car starts at 180 degrees about the Y axis.
    currentRotation = 180;
    
    lastMousePos.x = -1;
    
    // ScreenToWorldPoint(Vector3.zero).x is the world x of the screen's left edge, and negating it
    // mirrors that value around x 0. So "previous" sits 60 units inside the left side and "next"
    // sits 60 units inside the right side.
    var pos = previousButton.transform.position;
    pos.x = guiCamera.ScreenToWorldPoint(Vector3.zero).x + 60;
    previousButton.transform.position = pos;
    
    pos = nextButton.transform.position;
    pos.x = -guiCamera.ScreenToWorldPoint(Vector3.zero).x - 60;
    nextButton.transform.position = pos;
    
    pos = playButton.transform.position;
    pos.x = -guiCamera.ScreenToWorldPoint(Vector3.zero).x + 60;
    playButton.transform.position = pos;
    
    // This overwrites the play-button position set just above, so only the 140-unit offset from
    // the mirrored edge takes effect.
    pos = playButton.transform.position;
    pos.x = -guiCamera.ScreenToWorldPoint(Vector3.zero).x - 140;
    playButton.transform.position = pos;
    
    pos = backButton.transform.position;
    pos.x = guiCamera.ScreenToWorldPoint(Vector3.zero).x + 140;
    backButton.transform.position = pos;
    
    //initial
    for (int i = 0; i < CAR_START_FUEL.Length; i++) {
      string fuelUpgrade = "car" + i + "_fuel";
      if (Soomla.Store.StoreInventory.GetItemBalance(fuelUpgrade) == 0) {
        Soomla.Store.StoreInventory.GiveItem(fuelUpgrade, CAR_START_FUEL[i]);
      }
    }
    
    for (int i = 0; i < CAR_START_ARMOR.Length; i++) {
      string armorUpgrade = "car" + i + "_armor";
      if (Soomla.Store.StoreInventory.GetItemBalance(armorUpgrade) == 0) {
        Soomla.Store.StoreInventory.GiveItem(armorUpgrade, CAR_START_ARMOR[i]);
      }
    }
    
    for (int i = 0; i < CAR_START_COIN_BONUS.Length; i++) {
      string coinBonusUpgrade = "car" + i + "_coin_bonus";
      if (Soomla.Store.StoreInventory.GetItemBalance(coinBonusUpgrade) == 0) {
        Soomla.Store.StoreInventory.GiveItem(coinBonusUpgrade, CAR_START_COIN_BONUS[i]);
      }
    }

    confirmPopup.gameObject.SetActive(false);
  }
  
  /// <summary>
  /// Store balances live on a 0 to 20 scale, and balance/100*5 equals balance/20; for example fuel
  /// 8 gives 0.4. Each max marker sits at width*(max/20 - 0.5) from the slider's centre. For max
  /// fuel 14 on a 200-wide slider that is 200*0.2 = 40.
  /// </summary>
  private void UpdateBars() {
    int car = GetCurrentCar();
    
    float fuel = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_fuel");
    float armor = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_armor");
    float coinBonus = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_coin_bonus");
    
    fuelSlider.Value = fuel / 100 * 5;
    armorSlider.Value = armor / 100 * 5;
    coinBonusSlider.Value = coinBonus / 100 * 5;
    
    var pos = maxFuelButton.transform.localPosition;
    pos.x = fuelSlider.width * ((CAR_MAX_FUEL[car] / 20f) - 0.5f);
    maxFuelButton.transform.localPosition = pos;

    pos = maxArmorButton.transform.localPosition;
    pos.x = armorSlider.width * ((CAR_MAX_ARMOR[car] / 20f) - 0.5f);
    maxArmorButton.transform.localPosition = pos;
    
    pos = maxCoinBonusButton.transform.localPosition;
    pos.x = coinBonusSlider.width * ((CAR_MAX_COIN_BONUS[car] / 20f) - 0.5f);
    maxCoinBonusButton.transform.localPosition = pos;
  }
  
  /// <summary>
  /// State and bars are refreshed before input, so a car switch or purchase made in the previous
  /// frame shows up here.
  /// </summary>
  private void Update() {
    UpdateState();
    UpdateBars();
    
    // Viewport x is multiplied by aspect so horizontal drag distances match vertical units.
    var mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
    mousePos.x *= Camera.main.aspect;
    
    if (Input.GetMouseButtonDown(0)) {
      // A press that hits anything on the GUI layer within 1000 units sets the no-drag marker, so
      // tapping buttons never starts a rotation. Only a press on empty space records the drag
      // start.
      var hits = Physics.RaycastAll(guiCamera.ScreenPointToRay(Input.mousePosition), 1000, 1 << LayerMask.NameToLayer("GUI"));
      if (hits.Length == 0) {
        lastMousePos = mousePos;
      }
      else {
        lastMousePos.x = -1;
      }
    }
    else if (Input.GetMouseButton(0) && lastMousePos.x >= 0) {
      // Moving the pointer right lowers the angle. For example, 0.1 units of movement times 40
      // gives -4 degrees. The car and platform turn together.
      currentRotation += (lastMousePos.x - mousePos.x) * CAR_TOUCH_ROTATION_SPEED;
      
      currentCarObject.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
      platform.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
      lastMousePos = mousePos;
    }
    else {
      // With no active drag, including after a GUI press, the idle spin resumes.
      currentRotation += CAR_SELF_ROTATION_SPEED * Time.deltaTime;
      currentCarObject.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
      platform.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
    }
  }

  /// <summary>
  /// Ignored once leaving has begun, and ignored unless the last UpdateState showed the play
  /// button, which means the car is owned. Storing currentColor matters because UpdateState
  /// repaints the car from it every frame.
  /// </summary>
  public void SelectColor1() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_1;
        currentCarObject.renderer.sharedMaterial.color = currentColor;
      }
    }
  }

  public void SelectColor2() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_2;
        currentCarObject.renderer.sharedMaterial.color = CAR_COLOR_2;
      }
    }
  }

  public void SelectColor3() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_3;
        currentCarObject.renderer.sharedMaterial.color = currentColor;
      }
    }
  }

  public void SelectColor4() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_4;
        currentCarObject.renderer.sharedMaterial.color = currentColor;
      }
    }
  }

  public void SelectColor5() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_5;
        currentCarObject.renderer.sharedMaterial.color = currentColor;
      }
    }
  }

  public void SelectColor6() {
    if (!quit) {
      if (playButton.gameObject.activeSelf) {
        currentColor = CAR_COLOR_6;
        currentCarObject.renderer.sharedMaterial.color = currentColor;
      }
    }
  }
  
  /// <summary>
  /// Steps backwards through the four cars and wraps from the first to the fourth. Any unmatched
  /// object moves to the third car.
  /// </summary>
  public void SelectPreviousCar() {
    if (!quit) {
      if (currentCarObject == carObject1) {
        currentCarObject = carObject4;
      }
      else if (currentCarObject == carObject2) {
        currentCarObject = carObject1;
      }
      else if (currentCarObject == carObject3) {
        currentCarObject = carObject2;
      }
      else {
        currentCarObject = carObject3;
      }
    }
  }

  /// <summary>
  /// Steps forwards and wraps from the fourth car to the first. Any unmatched object moves to the
  /// first car.
  /// </summary>
  public void SelectNextCar() {
    if (!quit) {
      if (currentCarObject == carObject1) {
        currentCarObject = carObject2;
      }
      else if (currentCarObject == carObject2) {
        currentCarObject = carObject3;
      }
      else if (currentCarObject == carObject3) {
        currentCarObject = carObject4;
      }
      else {
        currentCarObject = carObject1;
      }
    }
  }

  /// <summary>
  /// Setting quit first turns later button presses into no-ops during the 0.5 s fade.
  /// LoadingState.levelToLoad names the scene that follows the "Loading" scene.
  /// </summary>
  public void GoBack() {
    if (!quit) {
      quit = true;

      SaveSettings();
      
      LoadingState.levelToLoad = "Menu";
      CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), false, 0.5f, 0, () => { 
        Application.LoadLevel("Loading");
      });
    }
  }

  /// <summary>
  /// The balances are converted from the 0 to 20 scale into stats. For example, armor 12 gives
  /// 12/20 = 0.6 and FULL_HP = 50 + 45 = 95, and fuel 5 gives 0.25 and FUEL = 68.75.
  /// </summary>
  public void StartGame() {
    if (!quit) {
      quit = true;
      
      SaveSettings();
      
      LoadingState.levelToLoad = "Gameplay";
      
      int car = GetCurrentCar();
      
      float armor = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_armor") / 20f;
      float fuel = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_fuel") / 20f;
      
      CarState.FULL_HP = 50 + 75 * armor;
      Game.FUEL = 50 + 75 * fuel;
      // For example, a coin_bonus balance of 9 gives COIN_BONUS = 45.
      COIN_BONUS = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_coin_bonus") * 5;
      
      CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), false, 0.5f, 0, () => { 
        Application.LoadLevel("Loading");
      });
    }
  }

  /// <summary>
  /// Used by BuyUpgrade and BuyCar when the coin balance is below the price.
  /// </summary>
  public void OpenShop() {
    BuyCoins.Instance.Show();
  }
  
  /// <summary>
  /// Returns -1 and logs an error when the object matches no car. Every caller uses the result in
  /// an item id and as an index into the per-car arrays.
  /// </summary>
  private int GetCurrentCar() {
    if (currentCarObject == carObject1) {
      return 0;
    }
    else if (currentCarObject == carObject2) {
      return 1;
    }
    else if (currentCarObject == carObject3) {
      return 2;
    }
    else if (currentCarObject == carObject4) {
      return 3;
    }
    else {
      Debug.LogError("unknown car");
    }
    return -1;
  }
  
  /// <summary>
  /// A stat counts as maxed only when its balance equals the car's maximum. In that case "MAX
  /// LEVEL" is shown and its button is hidden. Otherwise the button follows playEnabled, which is
  /// true for owned cars.
  /// </summary>
  private void UpdateUpgradePrices(bool playEnabled) {
    int car = GetCurrentCar();
    
    int armor = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_armor");
    int fuel = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_fuel");
    int coin_bonus = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_coin_bonus");

    if (armor == CAR_MAX_ARMOR[car]) {
      armorUpgradeText.Text = "MAX LEVEL";
      armorButton.gameObject.SetActive(false);
    }
    else {
      armorUpgradeText.Text = string.Empty;
      armorButton.gameObject.SetActive(playEnabled);
    }
    
    if (fuel == CAR_MAX_FUEL[car]) {
      fuelUpgradeText.Text = "MAX LEVEL";
      fuelButton.gameObject.SetActive(false);
    }
    else {
      fuelUpgradeText.Text = string.Empty;
      fuelButton.gameObject.SetActive(playEnabled);
    }

    if (coin_bonus == CAR_MAX_COIN_BONUS[car]) {
      coinBonusUpgradeText.Text = "MAX LEVEL";
      coinBonusButton.gameObject.SetActive(false);
    }
    else {
      coinBonusUpgradeText.Text = string.Empty;
      coinBonusButton.gameObject.SetActive(playEnabled);
    }
  }
  
  /// <summary>
  /// The item id has the form "car{id}_{name}", for example "car2_armor". Coins are checked when
  /// the button is pressed, but BuyItem runs only on confirm. The item id is captured when the
  /// button is pressed, so switching cars while the popup is open still upgrades the car that was
  /// shown at the press.
  /// </summary>
  private void BuyUpgrade(string name, string humanName) {
    int car = GetCurrentCar();
    
    string itemId = "car" + car + "_" + name;
    
    if (Soomla.Store.StoreInventory.GetItemBalance("currency_coins") >= GameStoreAssets.UPGRADE_PRICE) {
      OnPopupConfirm = () => {
        Soomla.Store.StoreInventory.BuyItem(itemId);
        UpdateUpgradePrices(true);
      };
      
      ShowConfirmPopup("Upgrade " + humanName + " for\n" + GameStoreAssets.UPGRADE_PRICE + " coins?");
    }
    else {
      OpenShop();
    }
  }

  /// <summary>
  /// Returns without a popup once fuel is at or above this car's maximum. Armor and coin bonus
  /// below use the same guard.
  /// </summary>
  public void BuyFuel() {
    int car = GetCurrentCar();
    int fuel = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_fuel");
    if (fuel >= CAR_MAX_FUEL[car]) {
      return;
    }

    BuyUpgrade("fuel", "fuel");
  }

  public void BuyArmor() {
    int car = GetCurrentCar();
    int armor = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_armor");
    if (armor >= CAR_MAX_ARMOR[car]) {
      return;
    }

    BuyUpgrade("armor", "armor");
  }

  public void BuyCoinBonus() {
    int car = GetCurrentCar();
    int coin_bonus = Soomla.Store.StoreInventory.GetItemBalance("car" + car + "_coin_bonus");
    if (coin_bonus >= CAR_MAX_COIN_BONUS[car]) {
      return;
    }
    
    BuyUpgrade("coin_bonus", "coin bonus");
  }

  /// <summary>
  /// Uses the same confirm flow as BuyUpgrade, with the car id captured when the button is pressed.
  /// After the purchase, the next UpdateState sees the "carN" balance and unlocks the car.
  /// </summary>
  public void BuyCar() {
    int coins = Soomla.Store.StoreInventory.GetItemBalance("currency_coins");
    int car = GetCurrentCar();
    Debug.Log(car);
    if (coins >= GameStoreAssets.CAR_PRICE[car]) {
      OnPopupConfirm = () => {
        Soomla.Store.StoreInventory.BuyItem("car" + car);
      };
      
      ShowConfirmPopup("Buy car for " + GameStoreAssets.CAR_PRICE[car] + " coins?");
    }
    else {
      OpenShop();
    }
  }
}
