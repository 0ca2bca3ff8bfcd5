using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Menu scene's trophy page (the results slider's third page): MakePhotoState with the cup images, texts,
	/// photo, plate, camera and share buttons, and the store links it shares.
	/// </summary>
	public static partial class MenuScene
	{
		static partial void AddPhoto()
		{
			MakePhotoState photo = Kit.Add<MakePhotoState>("MakePhotoState", resultsPages[2].transform);
			photo.menuState = menuState;
			photo.gameLinks = Kit.Add<GameLinks>("GameLinks", photo.transform);
			Transform display = Kit.Obj("Display", photo.transform).transform;
			photo.display = display.gameObject;

			// Blank art of the sizes MakeTrophyWithPhoto reads: the cup 888 px wide (rows 0-546), the plate 264x160.
			photo.cupOriginal = new Texture2D(888, 547);
			photo.cupShape = new Texture2D(888, 547);
			photo.plateImage = new Texture2D(264, 160);
			photo.logo = new Texture2D(128, 128);
			photo.empty = new Texture2D(264, 160);

			photo.imageEmpty = Kit.Quad("ImageEmpty", display);
			photo.imageEmpty.transform.localScale = new Vector3(444f, 274f, 1f);
			photo.imageEmpty.renderer.material.mainTexture = photo.cupShape;
			photo.imageFull = Kit.Quad("ImageFull", display);
			photo.imageFull.transform.localScale = photo.imageEmpty.transform.localScale;
			photo.imageFull.renderer.material.mainTexture = photo.cupOriginal;
			photo.ribbon = Kit.Quad("Ribbon", display);
			photo.progressText = Kit.Text("ProgressText", display);
			photo.playerText = Kit.Text("PlayerText", display);
			photo.clientText = Kit.Text("ClientText", display);
			photo.screenTitle = Kit.Text("ScreenTitle", display);
			menuState.makePhotoTitle = photo.screenTitle;

			photo.photoObject = Kit.Button("Photo", display);
			photo.plateObject = Kit.Quad("Plate", display);
			photo.plateObject.renderer.material.mainTexture = photo.plateImage;
			// The camera's take-photo button replaces the open-camera button while the camera runs.
			photo.openCameraButton = Kit.Button("OpenCameraButton", display, photo, "OpenCamera").At(400f, -60f, 240f, 80f);
			photo.makePhotoButton = Kit.Button("MakePhotoButton", display, photo, "MakePhoto").At(400f, -60f, 240f, 80f);
			photo.sendToFriendButton = Kit.Button("SendToFriendButton", display, photo, "SendToFriend").At(400f, -160f, 240f, 80f);
			ChangesPanel(Kit.Button("CloseCameraButton", display, photo, "CloseCameraAndGoToMenu").At(400f, -260f, 240f, 80f), "MainMenuPanel");
		}
	}
}
