using System;
using System.Collections;
using System.IO;
using UnityEngine;


/// <summary>
/// Trophy screen: fills the cup by level progress, captures a camera photo onto the trophy once
/// progress reaches 90%, and shares a composited image.
/// </summary>
public class MakePhotoState : MonoBehaviour
{
  private const float TROPHY_UNLOCK_THRESHOLD = 90f;
  private const float PLAYER_NICK_THRESHOLD = 32f;
  public GameObject display;
  private const int WIDTH = 528;
  private const int HEIGHT = 320;
  private const string PHOTO_FILENAME = "/TrophyPhoto.png";
  private const string TROPHY_FILENAME = "/Trophy.png";
  private static MakePhotoState instance;
  public MenuState menuState;
  public GameLinks gameLinks;
  public GameObject imageFull;
  public GameObject imageEmpty;
  public GameObject ribbon;
  public SpriteText progressText;
  public SpriteText playerText;
  public SpriteText clientText;
  public SpriteText screenTitle;
  public Texture2D cupOriginal;
  public Texture2D cupShape;
  public UIButton photoObject;
  public UIButton openCameraButton;
  public UIButton makePhotoButton;
  public UIButton sendToFriendButton;
  public Texture empty;
  public Texture2D plateImage;
  public GameObject plateObject;
  public Texture2D logo;
  private WebCamTexture webCamTexture;
  private bool takingPhoto;
  private Texture2D photoImage;
  private float trophyProgress;
  private bool sendingMail;

  /// <summary>
  /// Lazily finds the scene object named MakePhotoState; if it is missing the error is logged and
  /// the following GetComponent call throws on the null object.
  /// </summary>
  public static MakePhotoState Instance
  {
    get
    {
      if ((UnityEngine.Object) MakePhotoState.instance == (UnityEngine.Object) null)
      {
        GameObject gameObject = GameObject.Find(nameof (MakePhotoState));
        if ((UnityEngine.Object) gameObject == (UnityEngine.Object) null)
          Debug.LogError((object) ("Can not found " + nameof (MakePhotoState) + "!"));
        MakePhotoState.instance = gameObject.GetComponent<MakePhotoState>();
      }
      return MakePhotoState.instance;
    }
  }

  /// <summary>
  /// Clears the static cache so a stale destroyed instance is not returned on the next run in the
  /// editor.
  /// </summary>
  public void OnApplicationQuit()
  {
    MakePhotoState.instance = (MakePhotoState) null;
  }

  private void Awake()
  {
    MakePhotoState instance = MakePhotoState.Instance;
  }

  private void Start()
  {
    // A photo saved by an earlier session is restored; the 4x4 texture is only a placeholder that
    // LoadImage resizes to the file's real size.
    if (File.Exists(Application.persistentDataPath + "/TrophyPhoto.png"))
    {
      this.photoImage = new Texture2D(4, 4);
      this.photoImage.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/TrophyPhoto.png"));
      this.photoObject.renderer.material.mainTexture = (Texture) this.photoImage;
    }
    else
    {
      this.photoImage = (Texture2D) null;
      this.photoObject.renderer.material.mainTexture = this.empty;
    }
    this.clientText.Text = MenuState.jsonParamsRoot.GetObject("menu").GetObject("screens").GetObject("makePhoto").GetString("clientText");
    this.UpdateProgress();
  }

  private void Update()
  {
    // Only while the live camera feed is shown does the preview follow the device's reported video
    // rotation.
    if (!this.takingPhoto || !((UnityEngine.Object) this.webCamTexture != (UnityEngine.Object) null))
      return;
    this.photoObject.transform.rotation = Quaternion.AngleAxis((float) this.webCamTexture.videoRotationAngle, Vector3.forward);
  }

  public void SetNick(string nick)
  {
    this.playerText.Text = nick;
  }

  public void UpdateProgress()
  {
    // Progress is a percentage of completed levels, e.g. 9 of 10 levels gives 90, which unlocks
    // the photo controls.
    this.trophyProgress = 100f * (float) GameStateBase.GetLevelsCompleted() / (float) GameStateBase.levels.Count;
    // The filled image is shifted down by half the missing height so its bottom edge stays aligned
    // with the empty cup; at 50% and scale 2 it sits at y = -0.5.
    this.imageFull.transform.localPosition = new Vector3(0.0f, (float) (-(double) this.imageEmpty.transform.localScale.y * 0.5 * (100.0 - (double) this.trophyProgress) * 0.00999999977648258), this.imageEmpty.transform.localPosition.z - 1f);
    Vector3 localScale = this.imageFull.transform.localScale;
    localScale.y = this.imageEmpty.transform.localScale.y * this.trophyProgress * 0.01f;
    this.imageFull.transform.localScale = localScale;
    // The texture is cropped to the same fraction as the scale so the fill art is not squashed.
    this.imageFull.renderer.material.mainTextureScale = new Vector2(1f, this.trophyProgress * 0.01f);
    this.progressText.Text = (int) this.trophyProgress + "%";
    this.SetNick(Session.GetNick());
    // The player's nick appears from 32% on; the photo, plate and camera button appear from 90%
    // on.
    this.playerText.gameObject.SetActive((double) this.trophyProgress >= 32.0);
    this.clientText.gameObject.SetActive((double) this.trophyProgress < 90.0);
    this.screenTitle.gameObject.SetActive((double) this.trophyProgress < 90.0);
    this.photoObject.gameObject.SetActive((double) this.trophyProgress >= 90.0);
    this.plateObject.SetActive((double) this.trophyProgress >= 90.0);
    this.openCameraButton.controlIsEnabled = (double) this.trophyProgress >= 90.0;
    this.makePhotoButton.gameObject.SetActive(false);
    // Sharing needs a photo that exists and a camera that is not running.
    this.sendToFriendButton.controlIsEnabled = (double) this.trophyProgress >= 90.0 && !this.takingPhoto && (bool) ((UnityEngine.Object) this.photoImage);
  }

  /// <summary>
  /// Resamples the source to the target size with bilinear sampling; row and column come from the
  /// flat index, e.g. with width 264 index 530 is column 2, row 2.
  /// </summary>
  private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
  {
    Texture2D texture2D = new Texture2D(targetWidth, targetHeight, source.format, false);
    Color[] pixels = texture2D.GetPixels();
    float num1 = (float) (1.0 / (double) source.width * ((double) source.width / (double) targetWidth));
    float num2 = (float) (1.0 / (double) source.height * ((double) source.height / (double) targetHeight));
    for (int index = 0; index < pixels.Length; ++index)
      pixels[index] = source.GetPixelBilinear(num1 * ((float) index % (float) targetWidth), num2 * Mathf.Floor((float) (index / targetWidth)));
    texture2D.SetPixels(pixels, 0);
    texture2D.Apply();
    return texture2D;
  }

  /// <summary>
  /// Returns the smallest power of two strictly above 1 that is at least number, e.g. 300 gives 512
  /// and 1 gives 2.
  /// </summary>
  private int FindNearestPowerOfTwo(int number)
  {
    int num = 1;
    int number1;
    do
    {
      number1 = num << 1;
      num = number1;
    }
    while (number1 < number);
    return num;
  }

  /// <summary>
  /// Prefers a front-facing camera and falls back to the first device; with no devices the preview
  /// texture is set to whatever webCamTexture already holds.
  /// </summary>
  private void OpenCamera()
  {
    if (!this.takingPhoto)
    {
      if (WebCamTexture.devices.Length > 0)
      {
        WebCamDevice device = WebCamTexture.devices[0];
        foreach (WebCamDevice device1 in WebCamTexture.devices)
        {
          if (device1.isFrontFacing)
          {
            device = device1;
            break;
          }
        }
        this.webCamTexture = new WebCamTexture(device.name);
        this.webCamTexture.Play();
      }
      this.photoObject.renderer.material.mainTexture = (Texture) this.webCamTexture;
      this.sendToFriendButton.controlIsEnabled = false;
      // A higher frame rate while previewing keeps the live feed smooth; MakePhoto and
      // CloseCameraAndGoToMenu restore the default with -1.
      Application.targetFrameRate = 60;
    }
    // With no camera there is no feed to take a photo from.
    this.takingPhoto = (UnityEngine.Object) this.webCamTexture != (UnityEngine.Object) null;
    this.openCameraButton.gameObject.SetActive(false);
    this.makePhotoButton.gameObject.SetActive(true);
  }

  private void MakePhoto()
  {
    if (this.takingPhoto)
    {
      // Store links are requested now so they are likely ready by the time the share message is
      // built.
      this.gameLinks.RequestForLinks();
      this.photoImage = this.GetPhoto();
      this.photoObject.renderer.material.mainTexture = (Texture) this.photoImage;
      this.webCamTexture.Stop();
      this.sendToFriendButton.controlIsEnabled = true;
      Application.targetFrameRate = -1;
      // The photo is saved so Start can restore it next session.
      File.WriteAllBytes(Application.persistentDataPath + "/TrophyPhoto.png", this.photoImage.EncodeToPNG());
    }
    // The rotation is reset because the captured pixels are already turned upright in GetPhoto.
    this.photoObject.transform.rotation = Quaternion.identity;
    this.takingPhoto = false;
    this.openCameraButton.gameObject.SetActive(true);
    this.makePhotoButton.gameObject.SetActive(false);
  }

  private void CloseCameraAndGoToMenu()
  {
    if (this.takingPhoto)
    {
      this.takingPhoto = false;
      if ((UnityEngine.Object) this.webCamTexture != (UnityEngine.Object) null)
        this.webCamTexture.Stop();
      this.webCamTexture = (WebCamTexture) null;
      Application.targetFrameRate = -1;
      this.openCameraButton.gameObject.SetActive(true);
      this.makePhotoButton.gameObject.SetActive(false);
    }
    this.menuState.Transition();
  }

  /// <summary>
  /// Requires photoImage to be set; the send button is only enabled when it is. The composite is
  /// written to disk because the platform share call takes a file path.
  /// </summary>
  private void SendToFriend()
  {
    Texture2D trophy = this.MakeTrophyWithPhoto(new Vector2((float) this.photoImage.width, (float) this.photoImage.height));
    File.WriteAllBytes(Application.persistentDataPath + "/Trophy.png", trophy.EncodeToPNG());
    UnityEngine.Object.Destroy((UnityEngine.Object) trophy);
    new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("sharePhoto", (object) MenuState.jsonParamsRoot.GetString("shareMsgTitle"), (object) this.CreateMailBody(), (object) MenuState.jsonParamsRoot.GetString("shareViaLabel"), (object) (Application.persistentDataPath + "/Trophy.png"));
  }

  /// <summary>
  /// Each store line is added only when its link is known, and the blank-line separator only when
  /// at least one is.
  /// </summary>
  private string CreateMailBody()
  {
    string str1 = MenuState.jsonParamsRoot.GetString("title");
    string str2 = MenuState.jsonParamsRoot.GetString("shareMsgBody").Replace("{Title}", str1);
    string str3 = string.Empty;
    if (!string.IsNullOrEmpty(this.gameLinks.googlePlayLink))
      str3 = str3 + MenuState.jsonParamsRoot.GetString("shareMsgBodyAndroidLink").Replace("{Link}", this.gameLinks.googlePlayLink) + "\n";
    if (!string.IsNullOrEmpty(this.gameLinks.appStoreLink))
      str3 = str3 + MenuState.jsonParamsRoot.GetString("shareMsgBodyiOSLink").Replace("{Link}", this.gameLinks.appStoreLink) + "\n";
    if (!string.IsNullOrEmpty(this.gameLinks.flashLink))
      str3 += MenuState.jsonParamsRoot.GetString("shareMsgBodyFlashLink").Replace("{Link}", this.gameLinks.flashLink);
    if (!string.IsNullOrEmpty(str3))
      str2 = str2 + "\n\n" + str3;
    return str2;
  }

  /// <summary>
  /// The sendingMail flag blocks overlapping sends; the two-second wait gives the link request time
  /// to finish.
  /// </summary>
  private IEnumerator Routine_SendMail()
  {
    MakePhotoState makePhotoState = this;
    if (!makePhotoState.sendingMail)
    {
      makePhotoState.sendingMail = true;
      makePhotoState.gameLinks.RequestForLinks();
      yield return (object) new WaitForSeconds(2f);
      string str1 = makePhotoState.CreateMailBody();
      string str2 = MenuState.jsonParamsRoot.GetString("shareMsgTitle");
      Application.OpenURL("mailto:?subject=" + makePhotoState.MyEscapeURL(str2) + "&body=" + makePhotoState.MyEscapeURL(str1));
      makePhotoState.sendingMail = false;
    }
  }

  /// <summary>
  /// Spaces are encoded as %20 because mail clients may show '+' literally in a mailto body.
  /// </summary>
  private string MyEscapeURL(string url)
  {
    return WWW.EscapeURL(url).Replace("+", "%20");
  }

  /// <summary>
  /// Composites photo, plate and logo over the cup art into an 808x546 image. The photo is
  /// center-cropped to the 264:160 slot ratio, e.g. a 640x480 photo becomes 640x387 starting at row
  /// 46.
  /// </summary>
  private Texture2D MakeTrophyWithPhoto(Vector2 size)
  {
    MakePhotoState.RectInt subRect = new MakePhotoState.RectInt(27, 0, 888, 547);
    MakePhotoState.RectInt destination1 = new MakePhotoState.RectInt(278, 321, 264, 160);
    MakePhotoState.RectInt destination2 = new MakePhotoState.RectInt(278, 321, 264, 160);
    MakePhotoState.RectInt destination3 = new MakePhotoState.RectInt(688, 427, 100, 100);
    MakePhotoState.Int2 int2 = new MakePhotoState.Int2(808, 546);
    float num1 = size.x / size.y;
    float num2 = (float) destination1.width / (float) destination1.height;
    int num3;
    int num4;
    int num5;
    int num6;
    if ((double) num2 > (double) num1)
    {
      num3 = (int) size.x;
      num4 = num3 * destination1.height / destination1.width;
      num5 = 0;
      num6 = ((int) size.y - num4) / 2;
    }
    else
    {
      num4 = (int) size.y;
      num3 = num4 * destination1.width / destination1.height;
      num6 = 0;
      num5 = ((int) size.x - num3) / 2;
    }
    // Reading uses the full photo width as the row stride, so size must match photoImage's
    // dimensions.
    Color[] pixels1 = this.photoImage.GetPixels();
    Color[] pixels2 = new Color[num3 * num4];
    for (int index1 = 0; index1 < num4; ++index1)
    {
      for (int index2 = 0; index2 < num3; ++index2)
        pixels2[num3 * index1 + index2] = pixels1[(int) size.x * (num6 + index1) + num5 + index2];
    }
    Texture2D tex = new Texture2D(num3, num4, TextureFormat.ARGB32, false);
    tex.SetPixels(pixels2);
    tex.Apply();
    Texture2D texture2D1 = this.ScaleTexture(tex, destination1.width, destination1.height);
    Color[] pixels3 = texture2D1.GetPixels();
    UnityEngine.Object.Destroy((UnityEngine.Object) tex);
    UnityEngine.Object.Destroy((UnityEngine.Object) texture2D1);
    Color[] pixels4 = new Color[int2.x * int2.y];
    Color[] pixels5 = this.cupOriginal.GetPixels();
    Color[] pixels6 = this.plateImage.GetPixels();
    // Copies the region of the cup art; the row stride is subRect.width (888), which must equal
    // the cup texture's width.
    for (int index3 = 0; index3 < int2.x; ++index3)
    {
      for (int index4 = 0; index4 < int2.y; ++index4)
        pixels4[index3 + int2.x * index4] = pixels5[subRect.x + index3 + subRect.width * (subRect.y + index4)];
    }
    for (int index5 = 0; index5 < destination1.width; ++index5)
    {
      for (int index6 = 0; index6 < destination1.height; ++index6)
        pixels4[destination1.x + index5 + int2.x * (destination1.y + index6)] = pixels3[index5 + destination1.width * index6];
    }
    // The plate is alpha-blended over the photo, a lerp from b to a by a.a, and the result is
    // forced opaque.
    for (int index1 = 0; index1 < destination2.width; ++index1)
    {
      for (int index2 = 0; index2 < destination2.height; ++index2)
      {
        Color a = pixels6[index1 + destination2.width * index2];
        Color b = pixels4[destination2.x + index1 + int2.x * (destination2.y + index2)];
        pixels4[destination2.x + index1 + int2.x * (destination2.y + index2)] = a.a * (a - b) + b;
        pixels4[destination2.x + index1 + int2.x * (destination2.y + index2)].a = 1f;
      }
    }
    // The logo is scaled to a 100x100 copy that is dropped once its pixels are read.
    Texture2D texture2D3 = this.ScaleTexture(this.logo, destination3.width, destination3.height);
    Color[] pixels7 = texture2D3.GetPixels();
    UnityEngine.Object.Destroy((UnityEngine.Object) texture2D3);
    for (int index1 = 0; index1 < destination3.width; ++index1)
    {
      for (int index2 = 0; index2 < destination3.height; ++index2)
      {
        // The logo is blended over the result by its own alpha; it stays unforced so transparency
        // from the cup art is kept.
        Color a = pixels7[index1 + destination3.width * index2];
        Color b = pixels4[destination3.x + index1 + int2.x * (destination3.y + index2)];
        pixels4[destination3.x + index1 + int2.x * (destination3.y + index2)] = a.a * (a - b) + b;
      }
    }
    Texture2D texture2D2 = new Texture2D(int2.x, int2.y, TextureFormat.ARGB32, false);
    texture2D2.SetPixels(pixels4);
    texture2D2.Apply();
    return texture2D2;
  }

  /// <summary>
  /// Copies the current camera frame; a 180-degree feed is flipped on both axes so the saved photo
  /// is upright.
  /// </summary>
  private Texture2D GetPhoto()
  {
    Texture2D texture = new Texture2D(this.webCamTexture.width, this.webCamTexture.height, TextureFormat.ARGB32, false);
    if (this.webCamTexture.videoRotationAngle == 180)
    {
      for (int nx = 0; nx < this.webCamTexture.width; ++nx)
      {
        for (int ny = 0; ny < this.webCamTexture.height; ++ny)
          texture.SetPixel(this.webCamTexture.width - 1 - nx, this.webCamTexture.height - 1 - ny, this.webCamTexture.GetPixel(nx, ny));
      }
    }
    else
      texture.SetPixels(this.webCamTexture.GetPixels());
    texture.Apply();
    return texture;
  }

  private class Int2
  {
    public int x;
    public int y;

    public Int2(int _x, int _y)
    {
      this.x = _x;
      this.y = _y;
    }
  }

  private class RectInt
  {
    public int x;
    public int y;
    public int width;
    public int height;

    public RectInt(int _x, int _y, int _width, int _height)
    {
      this.x = _x;
      this.y = _y;
      this.width = _width;
      this.height = _height;
    }
  }
}
