using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Loading scene: a GUI camera, LoadingState with its progress slider and text, and the spinning
	/// LoadingRotator. LoadingState.levelToLoad names the scene it loads next.
	/// </summary>
	public static class LoadingScene
	{
		public static void Build()
		{
			Kit.Camera("Main Camera", true, "MainCamera").transform.position = new Vector3(0f, 0f, -100f);
			Kit.Add<UIManager>("UIManager");
			LoadingState loading = Kit.Add<LoadingState>("LoadingState");
			loading.slider = Kit.Control<UISlider>("LoadingSlider", loading.transform);
			loading.slider.SetSize(600f, 30f);
			loading.slider.transform.localPosition = new Vector3(0f, -200f, 0f);
			loading.text = Kit.Text("LoadingText", loading.transform);
			loading.text.transform.localPosition = new Vector3(0f, -140f, 0f);
			Kit.Quad("LoadingRotator", loading.transform).AddComponent<LoadingRotator>();
		}
	}
}
