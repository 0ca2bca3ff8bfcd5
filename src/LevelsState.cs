/*
 * Builds pages of up to six level bars from the level data and handles taps that start a level.
 * CreateLevelPanels creates one prefab instance per six levels, fills each bar's stars, texts,
 * colours and miniature, and stores the panels so UpdateControls can refresh stars and texts
 * later. Levels follow one rule: every level up to and including the first with zero stars is
 * playable, and every later one shows the locked text. A tap starts a level only if its index is
 * at most GetLevelsCompleted, then hands over to the loading scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;


public class LevelsState : MonoBehaviour
{
	public GameObject levelPanelPrefab;
	public MenuState menuState;
	
	public Material imageMaterial;
	public UIManager uiManager;
	public AudioSource audioSourceButtonClick;
	
	private List<GameObject> panels;
	
	void LoadGameplay()
	{
		// LoadingState reads this static to choose which scene to load asynchronously.
		LoadingState.levelToLoad = "CarSelection";
		Application.LoadLevel("Loading");
	}
	
	void LevelButtonDelegate( ref POINTER_INFO ptr )
    {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PanelSlider slider = (PanelSlider)transform.parent.GetComponent(typeof(PanelSlider));
			int panelNumber = slider.GetCurrentPanel();
			
			UIButton button = (UIButton)ptr.targetObj;
			// Each button's name holds its 0–5 position within the panel, set in
			// CreateLevelPanels.
			int id = Convert.ToInt32(button.name);
			
			// Panel 1, button 2 gives level index 8.
			int selectedLevel = panelNumber*6+id;
			if(selectedLevel <= GameStateBase.GetLevelsCompleted())
			{
				uiManager.LockInput();
				GameStateBase.currentLevel = selectedLevel;
				
				GameStateBase.imageId = GameStateBase.levels[selectedLevel].imageId;
				
				GameStateBase.SaveResults();
				
				Debug.Log("LoadLevel: Gameplay - level: " + selectedLevel);
				// The scene load is delayed 0.25 seconds through Invoke, so the transition starts
				// before it.
				menuState.HalfTransition();
				Invoke("LoadGameplay", 0.25f);
			}
		}
	}
	
	public List<GameObject> CreateLevelPanels()
	{
		JSONObject controls = MenuState.jsonParamsRoot.GetObject("menu").GetObject("screens").GetObject("levels");
		
		string levelText = controls.GetString("level");
		string scoreText = controls.GetString("score");
		string playNowText = controls.GetString("playNow").Replace("\\n", "\n");
		string winMoreToPlayText = controls.GetString("winMoreToPlay").Replace("\\n", "\n");
		
		// Panels are rounded up: 14 levels give 3 panels, the last holding 2 bars.
		int numBoxes = Mathf.CeilToInt(GameStateBase.levels.Count/6f);
		panels = new List<GameObject>(numBoxes);
		
		bool setPlayNowOrWinMoreToPlay = false;
		
		JSONObject menuObject = MenuState.jsonParamsRoot.GetObject("menu");
		
		for(int i=0; i<numBoxes;i++)
		{
			// Only the last panel can hold fewer than six bars.
			int panelSize = Mathf.Min(GameStateBase.levels.Count-i*6, 6);
			
			GameObject item = (GameObject)Instantiate(levelPanelPrefab);

			item.transform.parent = transform; 
			item.transform.localPosition = new Vector3(0,0,0);
						
			for(int j=0; j<panelSize; j++)
			{
				int levelIndex = i*6+j;

				Transform level = item.transform.Find("LevelBar" + (j+1));
				UIButton button = level.GetComponentInChildren<UIButton>();
				
				Transform starBar = button.transform.FindChild("StarBar");
				
				GameObject star1 = starBar.Find("Star1").gameObject;
				GameObject star2 = starBar.Find("Star2").gameObject;
				GameObject star3 = starBar.Find("Star3").gameObject;
				
				

				int levelStars = GameStateBase.levels[levelIndex].stars;
				star1.SetActive(levelStars >= 1);
				star2.SetActive(levelStars >= 2);
				// The third star needs exactly 3 stars.
				star3.SetActive(levelStars == 3);
				
				button.AddInputDelegate(LevelButtonDelegate);
				
				button.name = j.ToString();
				
				button.gameObject.layer = LayerMask.NameToLayer("GUI");
				
				button.soundOnClick = audioSourceButtonClick;
				
				Color textColor = MenuState.GetColor(menuObject.GetObject("levelsTextColor"));
				
				SpriteText text = level.Find("LevelText").GetComponentInChildren<SpriteText>();
				// The flag turns true after the first zero-star level. Bars up to that one get the
				// play colour and "level N" text, and every later bar gets the locked text
				// centred.
				if(!setPlayNowOrWinMoreToPlay)
				{
					button.SetColor(MenuState.GetColor(menuObject.GetObject("playBgColor")));
					text.Text = levelText + " " + (levelIndex+1);
					text.transform.localPosition = new Vector3(-72, 0, 0);
				}
				else
				{
					text.Text =  winMoreToPlayText;
					text.transform.localPosition = new Vector3(0, 0, 0);
				}
				text.SetColor(textColor);
				
				text = level.Find("ScoreText").GetComponentInChildren<SpriteText>();
				if(levelStars>0)
				{
					text.Text = scoreText + "\n" + GameStateBase.levels[levelIndex].bestScore;
				}
				else if(!setPlayNowOrWinMoreToPlay)
				{
					text.Text = playNowText;
				}
				else
				{
					text.Text = string.Empty;
				}
				text.SetColor(textColor);
				
				GameObject image = level.Find("Image").gameObject;
				// imageId is one-based. The zero-based value indexes the LevelImages JSON array,
				// and the one-based value names the resource, padded to two digits: 7 loads "07",
				// 12 loads "12".
				int imageId = GameStateBase.levels[levelIndex].imageId-1;
				int imageResourceId = imageId+1;
				string idString = "" + imageResourceId;
				if(imageResourceId<=9)
				{
					idString = "0" + idString;
				}
				Texture2D tex = (Texture2D)Resources.Load("LevelMiniatures/"+idString);
				if((levelStars==0)&&(setPlayNowOrWinMoreToPlay))
				{
					// Only levels after the first unplayed one are greyed. The flag is still false
					// here for that first one, because it is set just below.
					MakeGrayscale(tex);	
				}
				if(levelStars == 0)
				{
					setPlayNowOrWinMoreToPlay = true;
				}
				JSONObject obj = MenuState.jsonImagesRoot.GetArray("LevelImages")[imageId].Obj;
				float aspect = (float)obj.GetNumber("width")/(float)obj.GetNumber("height");
				image.renderer.material.mainTexture = tex;
				// The vertical texture scale follows the image's width/height ratio, and the
				// offset centres the visible band: a scale of 0.5 gives an offset of 0.25.
				image.renderer.material.mainTextureScale = new Vector2(1,aspect/2.8593748f);
				
				image.renderer.material.mainTextureOffset = new Vector2(0, (1-image.renderer.material.mainTextureScale.y)*0.5f);
			}
			
			// Unused bar slots in the last panel are destroyed, so a panel of 2 keeps LevelBar1
			// and LevelBar2.
			for(int j=panelSize; j<6; j++)
			{
				Transform level = item.transform.Find("LevelBar" + (j+1));
				Destroy(level.gameObject);
			}
			
			item.name = (i+1) + "LevelPanel";
			
			panels.Add(item);
		}
		
		return panels;
	}
	
	/// <summary>
	/// Replaces each pixel with its grayscale value and keeps alpha. Apply uploads the change, and
	/// GetPixels requires a readable texture. A null texture, such as a failed Resources.Load, is
	/// skipped.
	/// </summary>
	void MakeGrayscale(Texture2D tex)
	{
		if(tex==null)
		{
			return;
		}
		Color[] colors = tex.GetPixels();
		for(int i=0;i<colors.Length;i++)
		{
			float c = colors[i].grayscale;
			colors[i] = new Color(c, c, c, colors[i].a);
		}
		tex.SetPixels(colors);
		tex.Apply();
	}
	
	/// <summary>
	/// Resamples bilinearly into a new mipmapped texture. Each target pixel maps to normalized
	/// source coordinates (x / targetWidth, row / targetWidth-wrapped index).
	/// </summary>
	Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) 
	{
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
		Color[] rpixels = result.GetPixels();
		float incX = (1.0f / (float)source.width) * ((float)source.width / (float)targetWidth);
		float incY = (1.0f / (float)source.height) * ((float)source.height / (float)targetHeight);
		for(int px = 0; px < rpixels.Length; px++) 
		{
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
		}
		result.SetPixels(rpixels, 0);
		result.Apply();
		return result;
	}
	
	/// <summary>
	/// Refreshes stars and texts on the panels built by CreateLevelPanels, so that method must run
	/// first. Unlike it, this uses fixed English strings and leaves miniatures untouched.
	/// </summary>
	public void UpdateControls()
	{
		bool setPlayNowOrWinMoreToPlay = false;
		
		JSONObject menuObject = MenuState.jsonParamsRoot.GetObject("menu");
		
		for(int i=0; i<panels.Count;i++)
		{
			int panelSize = Mathf.Min(GameStateBase.levels.Count-i*6, 6);

			GameObject item = panels[i];
			
			for(int j=0; j<panelSize; j++)
			{
				int levelIndex = i*6+j;

				Transform level = item.transform.Find("LevelBar" + (j+1));
				UIButton button = level.GetComponentInChildren<UIButton>();
				Transform starBar = button.transform.FindChild("StarBar");
				
				GameObject star1 = starBar.Find("Star1").gameObject;
				GameObject star2 = starBar.Find("Star2").gameObject;
				GameObject star3 = starBar.Find("Star3").gameObject;

				int levelStars = GameStateBase.levels[levelIndex].stars;
				star1.SetActive(levelStars >= 1);
				star2.SetActive(levelStars >= 2);
				star3.SetActive(levelStars == 3);
				
				SpriteText text = level.Find("LevelText").GetComponentInChildren<SpriteText>();
				if(!setPlayNowOrWinMoreToPlay)
				{
					button.SetColor(MenuState.GetColor(menuObject.GetObject("playBgColor")));
					text.Text = "Level " + (levelIndex+1);
					text.transform.localPosition = new Vector3(-72, 0, 0);
				}
				else
				{
					text.Text = "Win more to play!";
					text.transform.localPosition = new Vector3(0, 0, 0);
				}
				
				text = level.Find("ScoreText").GetComponentInChildren<SpriteText>();
				if(levelStars>0)
				{
					text.Text = "Score:\n" + GameStateBase.levels[levelIndex].bestScore;
				}
				else if(!setPlayNowOrWinMoreToPlay)
				{
					text.Text = "Play\nnow!";
				}
				else
				{
					text.Text = string.Empty;
				}
				
				// Same cutoff as in CreateLevelPanels: only the first zero-star level stays
				// playable.
				if((levelStars==0)&&(setPlayNowOrWinMoreToPlay == false))
				{
					setPlayNowOrWinMoreToPlay = true;	
				}
			}
		}
	}
}
