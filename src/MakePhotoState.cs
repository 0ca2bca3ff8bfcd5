/*
 * Runs a trophy-photo screen. UpdateProgress turns the share of completed levels into a fill bar
 * and unlocks the camera at 90%. OpenCamera starts a webcam preview, and MakePhoto grabs a frame,
 * then saves it as a PNG that Start reloads on later runs. SendToFriend composites the saved
 * photo, a plate overlay and a logo into a cup image and hands the file to an Android share call.
 * Routine_SendMail builds a mailto link from the same text as the share message. The takingPhoto
 * flag links the camera methods: only a running preview can be captured, and the share button
 * stays disabled while it runs.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;


public class MakePhotoState : MonoBehaviour
{
  /// <summary>
  /// Percentages on the 0-100 scale computed in UpdateProgress.
  /// </summary>
  private const float TROPHY_UNLOCK_THRESHOLD = 90f;
  private const float PLAYER_NICK_THRESHOLD = 32f;
  public GameObject display;
  private const int WIDTH = 528;
  private const int HEIGHT = 320;
  private const string PHOTO_FILENAME = "/TrophyPhoto.png";
  private const string TROPHY_FILENAME = "/Trophy.png";
  /// <summary>
  /// Cached singleton, filled on first access to Instance and cleared on application quit.
  /// </summary>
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

  public static MakePhotoState Instance
  {
    get
    {
      if (MakePhotoState.instance == null)
      {
        GameObject gameObject = GameObject.Find(nameof (MakePhotoState));
        if (gameObject == null)
          Debug.LogError("Can not found " + nameof (MakePhotoState) + "!");
        MakePhotoState.instance = gameObject.GetComponent<MakePhotoState>();
      }
      return MakePhotoState.instance;
    }
  }

  public void OnApplicationQuit()
  {
    MakePhotoState.instance = null;
  }

  /// <summary>
  /// Touching Instance here caches the singleton before any other script's Start can use it.
  /// </summary>
  private void Awake()
  {
    MakePhotoState instance = MakePhotoState.Instance;
  }

  private void Start()
  {
    if (File.Exists(Application.persistentDataPath + PHOTO_FILENAME))
    {
      // The 4x4 size is only a placeholder; LoadImage resizes the texture to the stored PNG.
      this.photoImage = new Texture2D(4, 4);
      this.photoImage.LoadImage(File.ReadAllBytes(Application.persistentDataPath + PHOTO_FILENAME));
      this.photoObject.renderer.material.mainTexture = this.photoImage;
    }
    else
    {
      this.photoImage = null;
      this.photoObject.renderer.material.mainTexture = this.empty;
    }
    this.clientText.Text = MenuState.jsonParamsRoot.GetObject("menu").GetObject("screens").GetObject("makePhoto").GetString("clientText");
    this.UpdateProgress();
  }

  private void Update()
  {
    if (!this.takingPhoto || this.webCamTexture == null)
      return;
    // Keeps the live preview upright by turning the display quad by the camera's reported
    // rotation.
    this.photoObject.transform.rotation = Quaternion.AngleAxis((float) this.webCamTexture.videoRotationAngle, Vector3.forward);
  }

  public void SetNick(string nick)
  {
    this.playerText.Text = nick;
  }

  public void UpdateProgress()
  {
    // Example: 9 of 10 levels completed gives 100 * 9 / 10 = 90, which reaches
    // TROPHY_UNLOCK_THRESHOLD.
    this.trophyProgress = 100f * (float) GameStateBase.GetLevelsCompleted() / (float) GameStateBase.levels.Count;
    // The full bar is shifted down by half its missing height so its bottom edge meets the empty
    // bar's. With empty scale y = 2 and progress 50, it moves to y = -2 * 0.5 * 50 * 0.01 = -0.5
    // with scale y = 1. It sits 1 unit in front of the empty bar in z.
    this.imageFull.transform.localPosition = new Vector3(0.0f, (float) (-(double) this.imageEmpty.transform.localScale.y * 0.5 * (100.0 - (double) this.trophyProgress) * 0.00999999977648258), this.imageEmpty.transform.localPosition.z - 1f);
    Vector3 localScale = this.imageFull.transform.localScale;
    localScale.y = this.imageEmpty.transform.localScale.y * this.trophyProgress * 0.01f;
    this.imageFull.transform.localScale = localScale;
    // Crops the texture vertically by the same fraction so the fill image is shown, not stretched.
    this.imageFull.renderer.material.mainTextureScale = new Vector2(1f, this.trophyProgress * 0.01f);
    // The cast truncates, so 89.9 shows as "89%".
    this.progressText.Text = (int) this.trophyProgress + "%";
    this.SetNick(Session.GetNick());
    this.playerText.gameObject.SetActive(this.trophyProgress >= PLAYER_NICK_THRESHOLD);
    this.clientText.gameObject.SetActive(this.trophyProgress < TROPHY_UNLOCK_THRESHOLD);
    this.screenTitle.gameObject.SetActive(this.trophyProgress < TROPHY_UNLOCK_THRESHOLD);
    this.photoObject.gameObject.SetActive(this.trophyProgress >= TROPHY_UNLOCK_THRESHOLD);
    this.plateObject.SetActive(this.trophyProgress >= TROPHY_UNLOCK_THRESHOLD);
    this.openCameraButton.controlIsEnabled = this.trophyProgress >= TROPHY_UNLOCK_THRESHOLD;
    this.makePhotoButton.gameObject.SetActive(false);
    // The bool conversion of the texture is false when no photo has been loaded or taken.
    this.sendToFriendButton.controlIsEnabled = this.trophyProgress >= TROPHY_UNLOCK_THRESHOLD && !this.takingPhoto && (bool) this.photoImage;
  }

  private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
  {
    Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
    Color[] pixels = result.GetPixels();
    // The factor reduces to 1 / targetWidth, so each target column maps to a normalized u in [0,
    // 1).
    float incX = (float) (1.0 / (double) source.width * ((double) source.width / (double) targetWidth));
    float incY = (float) (1.0 / (double) source.height * ((double) source.height / (double) targetHeight));
    for (int index = 0; index < pixels.Length; ++index)
      pixels[index] = source.GetPixelBilinear(incX * ((float) index % (float) targetWidth), incY * Mathf.Floor((float) (index / targetWidth)));
    result.SetPixels(pixels, 0);
    result.Apply();
    return result;
  }

  private int FindNearestPowerOfTwo(int number)
  {
    // Starts at 1 and doubles at least once, so the result is always at least 2: 1 gives 2, 5
    // gives 8 and 8 gives 8.
    int power = 1;
    do
    {
      power <<= 1;
    }
    while (power < number);
    return power;
  }

  private void OpenCamera()
  {
    if (!this.takingPhoto)
    {
      // The front-facing camera is preferred; otherwise the first device is used.
      if (WebCamTexture.devices.Length > 0)
      {
        WebCamDevice device = WebCamTexture.devices[0];
        foreach (WebCamDevice candidate in WebCamTexture.devices)
        {
          if (candidate.isFrontFacing)
          {
            device = candidate;
            break;
          }
        }
        this.webCamTexture = new WebCamTexture(device.name);
        this.webCamTexture.Play();
      }
      this.photoObject.renderer.material.mainTexture = this.webCamTexture;
      this.sendToFriendButton.controlIsEnabled = false;
      // A 60 fps target keeps the preview smooth; MakePhoto and CloseCameraAndGoToMenu restore the
      // platform default with -1.
      Application.targetFrameRate = 60;
    }
    // With no camera there is no feed to take a photo from.
    this.takingPhoto = this.webCamTexture != null;
    this.openCameraButton.gameObject.SetActive(false);
    this.makePhotoButton.gameObject.SetActive(true);
  }

  private void MakePhoto()
  {
    if (this.takingPhoto)
    {
      // Asks for the store links now so they can be in place when the photo is shared later.
      this.gameLinks.RequestForLinks();
      this.photoImage = this.GetPhoto();
      this.photoObject.renderer.material.mainTexture = this.photoImage;
      this.webCamTexture.Stop();
      this.sendToFriendButton.controlIsEnabled = true;
      Application.targetFrameRate = -1;
      // Persisting the capture lets Start show it again and keeps the send button usable on the
      // next run.
      File.WriteAllBytes(Application.persistentDataPath + PHOTO_FILENAME, this.photoImage.EncodeToPNG());
    }
    // Undoes the preview rotation applied in Update.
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
      if (this.webCamTexture != null)
        this.webCamTexture.Stop();
      this.webCamTexture = null;
      Application.targetFrameRate = -1;
      this.openCameraButton.gameObject.SetActive(true);
      this.makePhotoButton.gameObject.SetActive(false);
    }
    // Leaves through the menu's curtain fade once the camera is shut down.
    this.menuState.Transition();
  }

  private void SendToFriend()
  {
    // Requires photoImage to be set; the send button is enabled only when a photo exists.
    Texture2D trophy = this.MakeTrophyWithPhoto(new Vector2((float) this.photoImage.width, (float) this.photoImage.height));
    File.WriteAllBytes(Application.persistentDataPath + TROPHY_FILENAME, trophy.EncodeToPNG());
    UnityEngine.Object.Destroy(trophy);
    // Calls a Java method named sharePhoto on the current Android activity with the title, body,
    // chooser label and path of the composed PNG.
    new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("sharePhoto", MenuState.jsonParamsRoot.GetString("shareMsgTitle"), this.CreateMailBody(), MenuState.jsonParamsRoot.GetString("shareViaLabel"), Application.persistentDataPath + TROPHY_FILENAME);
  }

  private string CreateMailBody()
  {
    string title = MenuState.jsonParamsRoot.GetString("title");
    // The {Title} placeholder in the body template is replaced with the game title.
    string body = MenuState.jsonParamsRoot.GetString("shareMsgBody").Replace("{Title}", title);
    string links = string.Empty;
    if (!string.IsNullOrEmpty(this.gameLinks.googlePlayLink))
      links = links + MenuState.jsonParamsRoot.GetString("shareMsgBodyAndroidLink").Replace("{Link}", this.gameLinks.googlePlayLink) + "\n";
    if (!string.IsNullOrEmpty(this.gameLinks.appStoreLink))
      links = links + MenuState.jsonParamsRoot.GetString("shareMsgBodyiOSLink").Replace("{Link}", this.gameLinks.appStoreLink) + "\n";
    if (!string.IsNullOrEmpty(this.gameLinks.flashLink))
      links += MenuState.jsonParamsRoot.GetString("shareMsgBodyFlashLink").Replace("{Link}", this.gameLinks.flashLink);
    // Links are appended after a blank line only if at least one link is set.
    if (!string.IsNullOrEmpty(links))
      body = body + "\n\n" + links;
    return body;
  }

  private IEnumerator Routine_SendMail()
  {
    // The flag keeps a second call from starting while the first is still waiting.
    if (!this.sendingMail)
    {
      this.sendingMail = true;
      this.gameLinks.RequestForLinks();
      // Gives the link request two seconds before the links are read into the body.
      yield return new WaitForSeconds(2f);
      string body = this.CreateMailBody();
      string subject = MenuState.jsonParamsRoot.GetString("shareMsgTitle");
      Application.OpenURL("mailto:?subject=" + this.MyEscapeURL(subject) + "&body=" + this.MyEscapeURL(body));
      this.sendingMail = false;
    }
  }

  private string MyEscapeURL(string url)
  {
    // EscapeURL encodes spaces as '+', which a mailto body would show literally, so they become
    // %20.
    return WWW.EscapeURL(url).Replace("+", "%20");
  }

  private Texture2D MakeTrophyWithPhoto(Vector2 size)
  {
    // Pixel rectangles use Unity's bottom-left origin. The cup is read from x = 27 with an
    // 888-pixel row stride, and the photo slot is 264x160 at (278, 321).
    MakePhotoState.RectInt subRect = new MakePhotoState.RectInt(27, 0, 888, 547);
    MakePhotoState.RectInt photoRect = new MakePhotoState.RectInt(278, 321, 264, 160);
    MakePhotoState.RectInt plateRect = new MakePhotoState.RectInt(278, 321, 264, 160);
    MakePhotoState.RectInt logoRect = new MakePhotoState.RectInt(688, 427, 100, 100);
    MakePhotoState.Int2 resultSize = new MakePhotoState.Int2(808, 546);
    float photoAspect = size.x / size.y;
    float slotAspect = (float) photoRect.width / (float) photoRect.height;
    int cropWidth;
    int cropHeight;
    int cropX;
    int cropY;
    // Center-crops the photo to the slot's 264:160 ratio. Example for 640x480: the slot is wider,
    // so the crop is 640 by 640 * 160 / 264 = 387 rows, starting at y = (480 - 387) / 2 = 46. For
    // 1280x720, the crop is 720 rows by 720 * 264 / 160 = 1188 columns, starting at x = 46.
    if (slotAspect > photoAspect)
    {
      cropWidth = (int) size.x;
      cropHeight = cropWidth * photoRect.height / photoRect.width;
      cropX = 0;
      cropY = ((int) size.y - cropHeight) / 2;
    }
    else
    {
      cropHeight = (int) size.y;
      cropWidth = cropHeight * photoRect.width / photoRect.height;
      cropY = 0;
      cropX = ((int) size.x - cropWidth) / 2;
    }
    Color[] photoPixels = this.photoImage.GetPixels();
    Color[] croppedPixels = new Color[cropWidth * cropHeight];
    for (int y = 0; y < cropHeight; ++y)
    {
      for (int x = 0; x < cropWidth; ++x)
        croppedPixels[cropWidth * y + x] = photoPixels[(int) size.x * (cropY + y) + cropX + x];
    }
    Texture2D croppedPhoto = new Texture2D(cropWidth, cropHeight, TextureFormat.ARGB32, false);
    croppedPhoto.SetPixels(croppedPixels);
    croppedPhoto.Apply();
    Texture2D scaledPhoto = this.ScaleTexture(croppedPhoto, photoRect.width, photoRect.height);
    Color[] scaledPhotoPixels = scaledPhoto.GetPixels();
    // The temporary textures are destroyed once their pixels are held in arrays.
    UnityEngine.Object.Destroy(croppedPhoto);
    UnityEngine.Object.Destroy(scaledPhoto);
    Color[] resultPixels = new Color[resultSize.x * resultSize.y];
    Color[] cupPixels = this.cupOriginal.GetPixels();
    Color[] platePixels = this.plateImage.GetPixels();
    for (int x = 0; x < resultSize.x; ++x)
    {
      for (int y = 0; y < resultSize.y; ++y)
        resultPixels[x + resultSize.x * y] = cupPixels[subRect.x + x + subRect.width * (subRect.y + y)];
    }
    for (int x = 0; x < photoRect.width; ++x)
    {
      for (int y = 0; y < photoRect.height; ++y)
        resultPixels[photoRect.x + x + resultSize.x * (photoRect.y + y)] = scaledPhotoPixels[x + photoRect.width * y];
    }
    for (int x = 0; x < plateRect.width; ++x)
    {
      for (int y = 0; y < plateRect.height; ++y)
      {
        Color a = platePixels[x + plateRect.width * y];
        Color b = resultPixels[plateRect.x + x + resultSize.x * (plateRect.y + y)];
        // Computes b + a.a * (a - b), a linear blend from the photo pixel toward the plate pixel
        // by the plate's alpha. The plate image is indexed with a 264-pixel stride, and the alpha
        // is then forced to opaque.
        resultPixels[plateRect.x + x + resultSize.x * (plateRect.y + y)] = a.a * (a - b) + b;
        resultPixels[plateRect.x + x + resultSize.x * (plateRect.y + y)].a = 1f;
      }
    }
    // The logo is scaled to a 100x100 copy that is dropped once its pixels are read.
    Texture2D scaledLogo = this.ScaleTexture(this.logo, logoRect.width, logoRect.height);
    Color[] logoPixels = scaledLogo.GetPixels();
    UnityEngine.Object.Destroy(scaledLogo);
    for (int x = 0; x < logoRect.width; ++x)
    {
      for (int y = 0; y < logoRect.height; ++y)
      {
        Color a = logoPixels[x + logoRect.width * y];
        Color b = resultPixels[logoRect.x + x + resultSize.x * (logoRect.y + y)];
        // Same alpha blend as the plate, placing the logo at (688, 427) without resetting the
        // alpha.
        resultPixels[logoRect.x + x + resultSize.x * (logoRect.y + y)] = a.a * (a - b) + b;
      }
    }
    Texture2D result = new Texture2D(resultSize.x, resultSize.y, TextureFormat.ARGB32, false);
    result.SetPixels(resultPixels);
    result.Apply();
    return result;
  }

  private Texture2D GetPhoto()
  {
    Texture2D texture = new Texture2D(this.webCamTexture.width, this.webCamTexture.height, TextureFormat.ARGB32, false);
    // A 180-degree feed is turned upright by mirroring both axes pixel by pixel; any other angle
    // is copied as is.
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

  /// <summary>
  /// Plain mutable integer pair; MakeTrophyWithPhoto uses it for the result size.
  /// </summary>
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

  /// <summary>
  /// Mutable pixel rectangle whose x and y give the bottom-left corner.
  /// </summary>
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
