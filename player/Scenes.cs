using System;
using UnityEngine;

namespace Player
{
	/// <summary>The scenes the player can load by name, and the assets that Resources.Load serves.</summary>
	public static partial class Scenes
	{
		/// <summary>Engine.SceneLoader: creates the named scene's objects, then fills what it left unset.</summary>
		public static void Build(string name)
		{
			switch (name)
			{
				case "Menu":
					MenuScene.Build();
					break;
				case "Help":
					HelpScene.Build();
					break;
				case "Loading":
					LoadingScene.Build();
					break;
				case "CarSelection":
					CarSelectionScene.Build();
					break;
				case "Gameplay":
					GameplayScene.Build();
					break;
				case "CommunicationTester":
					TesterScenes.BuildCommunicationTester();
					break;
				case "RaceGUITester":
					TesterScenes.BuildRaceGUITester();
					break;
				case "HTMLEngineTest":
					TesterScenes.BuildHTMLEngineTest();
					break;
				default:
					Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
					return;
			}
			Fill.Scene();
		}

		/// <summary>Prefabs that the scripts load from Resources by name.</summary>
		public static void RegisterResources()
		{
			Resources.Register("TextFiles", Kit.Prefab("TextFiles", o => o.AddComponent<TextFiles>()));
			GameplayScene.RegisterResources();
		}
	}
}
