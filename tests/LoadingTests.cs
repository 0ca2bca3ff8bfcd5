using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The Loading scene: its text, the slider following the asynchronous load, then the next scene.</summary>
	public class LoadingTests : SceneTest
	{
		[Fact]
		public void LoadingShowsItsTextAndProgressThenStartsTheNextScene()
		{
			GameStateBase.levels.Clear();
			GameState.selectedCarId = 0;
			LoadingState.levelToLoad = "CarSelection";
			Start("Loading");
			Assert.Equal("Loading...", Get<SpriteText>("LoadingText").Text);
			List<float> progress = new List<float>();
			List<Quaternion> rotator = new List<Quaternion>();
			for (int frame = 0; frame < 10 && Application.loadedLevelName == "Loading"; frame++)
			{
				progress.Add(Get<UISlider>("LoadingSlider").Value);
				rotator.Add(Find("LoadingRotator").transform.localRotation);
				Do("wait 0.01");
			}
			// The slider shows each step of the load's progress (0.3 a frame here) until the next scene replaces it.
			Assert.Equal(progress.OrderBy(p => p), progress);
			Assert.Equal(new[] { 0.3f, 0.6f }, progress.Where(p => p > 0f).Select(p => (float)System.Math.Round(p, 1)));
			Assert.Equal("CarSelection", Application.loadedLevelName);
			Assert.Null(Find("LoadingState"));
			Do("wait 0.1");
			Assert.True(Find("Car1").activeSelf);
			Assert.InRange(Quaternion.Angle(rotator[0], rotator[3]), 9f, 11f);
		}
	}
}
