using UnityEngine;


public class Item : MonoBehaviour {
	public enum Type { 
		Invulnerability, 
		FirstAidKit, 
		SloMo, 
		Nitro, 
		JumpLeft, 
		JumpRight, 
		NoControl,
		SwitchedSteering,
		MoreTime,
		LessTime,
		Coin,
		Bomb,
	};
	public Type type;
	/// <summary>
	/// Copied in Awake so later edits to the public field in the inspector do not change what
	/// GetItemType reports.
	/// </summary>
	Type _type;  // this is to avoid the type being changed


	void Awake() {
		_type = type;
	}
	
	public Type GetItemType() {
		return _type;
	}
}
