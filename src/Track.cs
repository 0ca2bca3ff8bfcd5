/*
 * Holds the lane positions as fractions across the road and the path length, and sets up the road
 * for the current level. Awake clones the counter-clockwise environment shape for clockwise use.
 * Initialize measures the path, mirrors the Miami clone rules on clockwise levels and picks the
 * asphalt texture by reverse lane count. The item and obstacle controllers divide by pathLength,
 * so Initialize has to run before they place anything. GetLaneNumber maps a cross position back to
 * the nearest lane.
 */
using UnityEngine;
using System.Collections.Generic;


public class Track : MonoBehaviour {
	public List<float> lanes;
	public MegaShape envCrossSectionCCW;
	public Texture oneWayAsphalt;
	public Texture twoWayAsphalt;
	public Material asphaltMaterial;
	[HideInInspector]
	public float pathLength;
	[HideInInspector]
	public MegaShape envCrossSectionCW;


	void Awake() {
		if (envCrossSectionCCW) {
			// create envCrossSectionCW as a copy of envCrossSectionCCW
			var envCrossSectionCW = (GameObject)Object.Instantiate(envCrossSectionCCW.gameObject);
			envCrossSectionCW.transform.parent = envCrossSectionCCW.transform.parent;
			envCrossSectionCW.name = "EnvCrossSectionCW";
			this.envCrossSectionCW = envCrossSectionCW.GetComponent<MegaShape>();
		}
	}


	public void Initialize() {
		if (lanes.Count < 1) {
			Debug.LogError("At least one lane required.");
		}
		for (int i = 0; i < lanes.Count - 1; i++) {
			if (lanes[i] >= lanes[i + 1]) {
				Debug.LogError("Lane positions must go from left to right and not overlap.");
				break;
			}
		}
		pathLength = GetComponent<MegaLoftLayerSimple>().layerPath.CalcLength();
		var level = GameStateBase.levels [GameStateBase.currentLevel < 0 ? 0 : GameStateBase.currentLevel];
		var setting = level.specific.setting;
		if (setting == GameState.Setting.MiamiBeach || setting == GameState.Setting.MiamiRocks) {
			if (level.specific.direction == GameState.Direction.CW) {
				MegaLoftLayerCloneRules[] components = GetComponents<MegaLoftLayerCloneRules>();
				foreach (var component in components) {
					// Invert cross-alpha
					component.CrossAlpha = 0.9f - component.CrossAlpha;
				}
			}
		}
		var reverseLaneCount = level.specific.reverseLaneCount;
		if (reverseLaneCount == 0) {
			asphaltMaterial.mainTexture = oneWayAsphalt;
		}
		else if (reverseLaneCount == 2){
			asphaltMaterial.mainTexture = twoWayAsphalt;
		}
		else {
			Debug.LogError("The road can only have 0 reverse lanes (one-way) or 2 reverse lanes (two-way).");
		}
	}


	public int GetLaneNumber(float horPosition) {
		if (horPosition < lanes[0] - 0.1f || horPosition > lanes[lanes.Count - 1] + 0.1f) {
			Debug.LogError("Position out of range.");
			return -1;
		}
		if (horPosition <= lanes[0]) {
			return 0;
		}
		for (int i = 0; i < lanes.Count - 1; i++) {
			if (horPosition < lanes[i + 1]) {
				// Picks the nearer neighbour: with lanes at 0.3 and 0.5, a position of 0.38 lies
				// below the 0.4 midpoint and returns lane i.
				var boundary = (lanes[i] + lanes[i + 1]) * 0.5f;
				return horPosition < boundary ? i : i + 1;
			}
		}
		// Reached only past the last lane but within its 0.1 margin.
		return lanes.Count - 1;
	}
}
