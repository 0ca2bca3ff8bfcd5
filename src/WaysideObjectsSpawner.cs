/*
 * Scatters scenery along the road loft for the current level's setting. Unity's random generator
 * gets a fixed seed, so every run lays out the same scene. Each placement clones a prefab and sets
 * its walker's alpha (how far along the path) and crossalpha (how far across). One forced update
 * lets the walker place it on the chosen loft layer, and the walker is then removed. The prefab
 * walkers are pointed at the loft and layer first, so every clone inherits those settings.
 */
using UnityEngine;


public class WaysideObjectsSpawner : MonoBehaviour {

	private const int MAGIC_SEED = 1024;

	private const float MOUNTAIN_OBJECT_INTERVAL = 50f;
	private const int MOUNTAIN_LAYER_ID = 5;

	private const float MIAMI_BUSH_INTERVAL = 15f;
	private const float MIAMI_SUNSHADE_INTERVAL = 50f;
	private const int MIAMI_LAYER_ID = 4;

	/// <summary>
	/// Each pair is a min/max range: either a crossalpha band beside the road or an offset, in
	/// spacing intervals, for jitter along the path.
	/// </summary>
	private readonly Vector2 MOUNTAIN_FOREST_LEFT_SIDE = new Vector2 (0.08f, 0.155f);
	private readonly Vector2 MOUNTAIN_FOREST_RIGHT_SIDE = new Vector2 (0.445f, 0.52f);
	private readonly Vector2 MOUNTAIN_ROCKS_LEFT_SIDE = new Vector2 (0.05f, 0.125f);
	private readonly Vector2 MOUNTAIN_ROCKS_RIGHT_SIDE = new Vector2 (0.42f, 0.475f);
	private readonly Vector2 MOUNTAIN_LEFT_POS_OFFSET = new Vector2 (-0.25f, 0.25f);
	private readonly Vector2 MOUNTAIN_RIGHT_POS_OFFSET = new Vector2 (-0.15f, 0.35f);
	
	private readonly Vector2 MIAMI_BEACH_BUSHES = new Vector2 (0.015f, 0.2f);
	private readonly Vector2 MIAMI_BEACH_SUNSHADES = new Vector2 (0.41f, 0.51f);
	private readonly Vector2 MIAMI_ROCKS_BUSHES = new Vector2 (0.025f, 0.3f);
	private readonly Vector2 MIAMI_BUSH_POS_OFFSET = new Vector2 (-0.25f, 0.25f);
	private readonly Vector2 MIAMI_SUNSHADE_POS_OFFSET = new Vector2 (-0.15f, 0.35f);

	private void SpawnObjectsForMiami(bool beach, Vector2 bushRange) {

		var mwls = bushPrefab.GetComponent<MegaWalkLoftSmooth>();
		mwls.surfaceLoft = loft;
		mwls.surfaceLayer = MIAMI_LAYER_ID;
		// Stays null on rock levels, which place no sunshades.
		GameObject[] sunshades = null;
		
		if (beach) {
			sunshades = new GameObject[2];
			sunshades[0] = sunshade1Prefab;
			sunshades[1] = sunshade2Prefab;
			foreach(var sunshade in sunshades) {
				mwls = sunshade.GetComponent<MegaWalkLoftSmooth>();
				mwls.surfaceLoft = loft;
				mwls.surfaceLayer = MIAMI_LAYER_ID;
			}
		}
		float pathLength = loft.Layers[0].layerPath.CalcLength();
		// One bush per 15 units of path, rounded down: a 400-unit path gives 26.
		int n = Mathf.FloorToInt(pathLength / MIAMI_BUSH_INTERVAL);
		for (int i = 0; i < n; i++) {

			GameObject curObject = (GameObject) Object.Instantiate(bushPrefab);
			mwls = curObject.GetComponent<MegaWalkLoftSmooth>();
			// Slot i plus a jitter of -0.25 to 0.25 slots, scaled back to a path fraction: for i =
			// 3 and jitter 0.1 on a 400-unit path, alpha = 3.1 * 15 / 400 ≈ 0.116.
			mwls.alpha = (i + Random.Range(MIAMI_BUSH_POS_OFFSET.x, MIAMI_BUSH_POS_OFFSET.y)) * MIAMI_BUSH_INTERVAL / pathLength;
			mwls.crossalpha = Random.Range(bushRange.x, bushRange.y);
			mwls.upright = 1.0f;
			mwls.ForceUpdate();
			// Only the walker component is destroyed; the bush keeps the pose ForceUpdate gave it.
			Destroy(mwls);
		}

		if (beach) {
			n = Mathf.FloorToInt(pathLength / MIAMI_SUNSHADE_INTERVAL);
			for (int i = 0; i < n; i++) {
				// The integer Random.Range excludes its upper bound, so either sunshade model is
				// picked with equal odds.
				GameObject curObject = (GameObject) Object.Instantiate(sunshades[Random.Range(0, sunshades.Length)]);
				mwls = curObject.GetComponent<MegaWalkLoftSmooth>();
				mwls.alpha = (i + Random.Range(MIAMI_SUNSHADE_POS_OFFSET.x, MIAMI_SUNSHADE_POS_OFFSET.y)) * MIAMI_SUNSHADE_INTERVAL / pathLength;
				mwls.crossalpha = Random.Range(MIAMI_BEACH_SUNSHADES.x, MIAMI_BEACH_SUNSHADES.y);
				// Random yaw so the sunshades do not all face one way.
				mwls.rotate = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
				mwls.ForceUpdate();
				Destroy(mwls);
			}
		}
	}

	private void SpawnObjectsForMountains(bool forest, Vector2 leftRange, Vector2 rightRange) {
		GameObject[] objects = null;
		if (forest) {
			objects = new GameObject[2];
			objects[0] = coniferousTreePrefab;
			objects[1] = leafyTreePrefab;
		}
		else {
			objects = new GameObject[1];
			objects[0] = mountainRocksPrefab;
		}
		foreach(var o in objects) {
			var mwls = o.GetComponent<MegaWalkLoftSmooth>();
			mwls.surfaceLoft = loft;
			mwls.surfaceLayer = MOUNTAIN_LAYER_ID;
		}
		
		float pathLength = loft.Layers[0].layerPath.CalcLength();
		// Each slot places one object on the left and one on the right, so a 400-unit path gives 8
		// slots and 16 objects.
		int n = Mathf.FloorToInt(pathLength / MOUNTAIN_OBJECT_INTERVAL);
		for (int i = 0; i < n; i++) {
			
			GameObject curObject = (GameObject) Object.Instantiate(objects[Random.Range(0, objects.Length)]);
			MegaWalkLoftSmooth mwls = curObject.GetComponent<MegaWalkLoftSmooth>();
			// Left offsets jitter -0.25 to 0.25 slots and right ones -0.15 to 0.35, so the two
			// sides are staggered rather than mirrored.
			mwls.alpha = (i + Random.Range(MOUNTAIN_LEFT_POS_OFFSET.x, MOUNTAIN_LEFT_POS_OFFSET.y))
				* MOUNTAIN_OBJECT_INTERVAL / pathLength;
			mwls.crossalpha = Random.Range(leftRange.x, leftRange.y);
			// Rocks get a random yaw; trees keep their prefab orientation.
			if (!forest) {
				mwls.rotate = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
			}
			mwls.ForceUpdate();
			Destroy(mwls);
			
			curObject = (GameObject) Object.Instantiate(objects[Random.Range(0, objects.Length)]);
			mwls = curObject.GetComponent<MegaWalkLoftSmooth>();
			mwls.alpha = (i + Random.Range(MOUNTAIN_RIGHT_POS_OFFSET.x, MOUNTAIN_RIGHT_POS_OFFSET.y))
				* MOUNTAIN_OBJECT_INTERVAL / pathLength;
			mwls.crossalpha = Random.Range(rightRange.x, rightRange.y);
			if (!forest) {
				mwls.rotate = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
			}
			mwls.ForceUpdate();
			Destroy(mwls);
			
		}
	}

	public MegaShapeLoft loft;
	
	public GameObject coniferousTreePrefab;
	public GameObject leafyTreePrefab;
	public GameObject mountainRocksPrefab;
	
	public GameObject bushPrefab;
	
	public GameObject sunshade1Prefab;
	public GameObject sunshade2Prefab;

	public void SpawnWaysideObjects () {
		Random.seed = MAGIC_SEED;
		
		// A negative currentLevel falls back to level 0; a setting with no case spawns nothing.
		switch(GameStateBase.levels[GameStateBase.currentLevel < 0 ? 0 : GameStateBase.currentLevel].specific.setting) {
		case GameState.Setting.MiamiBeach:
			SpawnObjectsForMiami(true, MIAMI_BEACH_BUSHES);
			break;
		case GameState.Setting.MiamiRocks:
			SpawnObjectsForMiami(false, MIAMI_ROCKS_BUSHES);
			break;
		case GameState.Setting.MountainsForest:
			SpawnObjectsForMountains(true, MOUNTAIN_FOREST_LEFT_SIDE, MOUNTAIN_FOREST_RIGHT_SIDE);
			break;
		case GameState.Setting.MountainsRocks:
			SpawnObjectsForMountains(false, MOUNTAIN_ROCKS_LEFT_SIDE, MOUNTAIN_ROCKS_RIGHT_SIDE);
			break;
		}
	}
}
