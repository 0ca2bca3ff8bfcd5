/*
 * Switches a gate's lights: at Start only the off light stays visible, and OnHit or OnMissed then
 * swap it for the hit or missed light.
 */
using UnityEngine;

public class GatePipe : MonoBehaviour
{
	public UIButton		lightOff;
	public UIButton		lightHit;
	public UIButton		lightMissed;

	// Use this for initialization
	void Start ()
	{
		lightHit.gameObject.SetActive(false);
		lightMissed.gameObject.SetActive(false);
	}

	public void OnHit()
	{
		lightOff.gameObject.SetActive(false);
		lightHit.gameObject.SetActive(true);
	}

	public void OnMissed()
	{
		lightOff.gameObject.SetActive(false);
		lightMissed.gameObject.SetActive(true);
	}
}
