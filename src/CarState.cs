/*
 * Holds the car's hit points and timed effects (invulnerability, pickup nitro, lost control, jump,
 * switched steering, explosion). FixedUpdate counts each effect down and mirrors it to RaceGUI and
 * the visuals. CarController reads the timers through getters to gate steering and nitro, and
 * CarState calls CarController.IsNitroActive to set the flames. Low HP swaps in the crashed model
 * and smoke, and zero HP shows the SaveMe prompt with a handler that ends the game.
 */
using UnityEngine;

public class CarState : MonoBehaviour {
	public const float INVULNERABILITY_TIME = 5.0f;
	public const float NITRO_TIME = 5.0f;
	
	const float JUMP_TIME = 0.27f;
	const float NO_CONTROL_TIME = 3.0f;
	const float SWITCHED_STEERING_TIME = 5.0f;
	
	const float SHIELD_UV_ANIM_SPEED = 0.1f;
	const float SHIELD_GLOW_SPEED = 2.0f;
	
	public static float FULL_HP = 100.0f;
	/// <summary>
	/// Computed from FULL_HP on each read, so it follows any change to the static value.
	/// </summary>
	private float DAMAGE_THRESHOLD { get { return FULL_HP * 0.5f; } }
	
	readonly Color FROZEN_COLOR = new Color(180.0f/255.0f, 180.0f/255.0f, 180.0f/255.0f);
	readonly Color FROZEN_SPECULAR_COLOR = new Color(112.0f/255.0f, 112.0f/255.0f, 112.0f/255.0f);
	readonly Color SHIELD_COLOR = new Color(255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f);
	
	public float damagedStateThreshold;
	
	public Game game;
	public RaceGUI raceGui;
	
	public ParticleEmitter detailedSmoke;

	public CarController carController;	

	public ParticleEmitter[] nitroFlames;
	
	public GameObject shield;
	
	public ParticleEmitter explosion;
	public ParticleEmitter explosionSmoke;
	
	public Material normalBody;
	public Material frozenBody;
	
	public GameObject switchedSteeringIcon;

	float hp;
	float invulnerabilityTimer;
	float nitroTimer;
	float noControlTimer;
	float switchedSteeringTimer;
	bool lostSomeHp;
	
	/// <summary>
	/// Grows only while invulnerable. It drives the shield's texture scroll and glow.
	/// </summary>
	float shieldTimer;
	
	float explosionEmitTimer;
	
	/// <summary>
	/// Kept so LoseControl can cancel a colour fade that is still running.
	/// </summary>
	LTDescr currentTween;
	
	float jumpTimer;
	
	[HideInInspector]
	public GameObject carNormalObject;
	[HideInInspector]
	public GameObject carCrashedObject;
	
	/// <summary>
	/// Exactly one of the normal and crashed models is active.
	/// </summary>
	void SetCarObject(bool crashed)
	{
		carNormalObject.SetActive(!crashed);
		carCrashedObject.SetActive(crashed);
	}
	
	public void FullHp() {
		Heal(FULL_HP);
	}
	
	// Use this for initialization
	void Start () 
	{
		hp = FULL_HP;
		invulnerabilityTimer = 0.0f;
		nitroTimer = 0.0f;
		noControlTimer = 0.0f;
		jumpTimer = 0.0f;
		switchedSteeringTimer = 0.0f;
		carNormalObject.renderer.sharedMaterial.color = GameState.selectedCarColor;
		lostSomeHp = false;
		detailedSmoke.emit = false;
		
		foreach(ParticleEmitter flame in nitroFlames)
		{
			flame.emit = false;	
		}
		shield.SetActive(false);
		shieldTimer = 0.0f;
		
		explosion.emit = false;
		explosionSmoke.emit = false;
		explosionEmitTimer = 0.0f;
		
		switchedSteeringIcon.SetActive(false);
		
		SetCarObject(false);
	}
	
	void FixedUpdate () 
	{
		// Every timer stands still while paused or while any tutorial shows.
		if (PauseGame.IsPaused() || raceGui.ShowingTutorial())
			return;
		
		if (invulnerabilityTimer > 0.0f)
		{
			invulnerabilityTimer -= Time.deltaTime;
			raceGui.SetPowerupTime(RaceGUI.INVULNERABILITY, invulnerabilityTimer);
			
			shieldTimer += Time.deltaTime;
			
			// The texture offset cycles from 0 to 1 every 10 seconds.
			float newShieldOffset = Mathf.Repeat(shieldTimer * SHIELD_UV_ANIM_SPEED, 1.0f);
			
			Vector2 offset = new Vector2(newShieldOffset, newShieldOffset);
			shield.renderer.sharedMaterial.mainTextureOffset = offset;
			
			// Folds a 0–2 sawtooth into a 0–1–0 triangle with a 1-second period, then maps it to
			// an alpha between 70/255 and 195/255.
			float glow = Mathf.Repeat(shieldTimer * SHIELD_GLOW_SPEED, 2.0f);
			if (glow > 1.0f)
				glow = 2.0f - glow;
			float minGlow = (70.0f/255.0f);
			float maxGlow = (195.0f/255.0f);
			glow = minGlow + (glow * (maxGlow - minGlow));
			
			Color newColor = SHIELD_COLOR;
			newColor.a = glow;
			
			shield.renderer.sharedMaterial.color = newColor;
			
			if (invulnerabilityTimer <= 0.0f)
			{
				invulnerabilityTimer = 0.0f;
				raceGui.HidePowerup(RaceGUI.INVULNERABILITY);
				shield.SetActive(false);
				game.SetVulnerabilityMode(false);
			}
		}
		
		if (nitroTimer > 0.0f)
		{
			nitroTimer -= Time.deltaTime;
			raceGui.SetPowerupTime(RaceGUI.NITRO, nitroTimer);
			
			if (nitroTimer <= 0.0f)
			{
				nitroTimer = 0.0f;
				raceGui.HidePowerup(RaceGUI.NITRO);
				foreach(ParticleEmitter flame in nitroFlames)
				{
					// When the pickup ends, the flames stay on only if the player's toggle is
					// still on.
					flame.emit = carController.IsNitroActive();	
				}
				raceGui.SetNitroEffect(carController.IsNitroActive());
			}
		}
		
		if (noControlTimer > 0.0f)
		{
			noControlTimer -= Time.deltaTime;
			raceGui.SetPowerupTime(RaceGUI.NO_CONTROL, noControlTimer);
			
			if (noControlTimer <= 0.0f)
			{
				noControlTimer = 0.0f;
				raceGui.HidePowerup(RaceGUI.NO_CONTROL);
				
				// Fades the body from frozen back to normal over 1 s, then puts the normal
				// material back.
				currentTween =		LeanTween.value(gameObject, ChangeCarColor, 1.0f, 0.0f, 1.0f).setOnComplete(ChangeCarMaterial);
			}
		}
		
		if (jumpTimer > 0.0f)
		{
			jumpTimer -= Time.deltaTime;
			
			if (jumpTimer <= 0.0f)
				jumpTimer = 0.0f;
		}
		
		if (switchedSteeringTimer > 0.0f)
		{
			switchedSteeringTimer -= Time.deltaTime;
			raceGui.SetPowerupTime(RaceGUI.SWITCHED_STEERING, switchedSteeringTimer);
			
			if (switchedSteeringTimer <= 0.0f)
			{
				switchedSteeringTimer = 0.0f;
				raceGui.HidePowerup(RaceGUI.SWITCHED_STEERING);
				
				switchedSteeringIcon.SetActive(false);
			}
		}
		
		if (explosionEmitTimer > 0.0f)
		{
			explosionEmitTimer -= Time.deltaTime;
			
			if (explosionEmitTimer <= 0.0f)
			{
				explosionEmitTimer = 0.0f;
				explosion.emit = false;
				explosionSmoke.emit = false;
			}
		}
	}
	
	/// <summary>
	/// The crashed model and smoke appear once HP would reach half. For example, 60 HP minus 15
	/// leaves 45, which is at or below 50. At zero, HP is clamped, a handler is subscribed to
	/// SaveMe's OnWasted, and the prompt is shown.
	/// </summary>
	public void AddDamage(float damage) 
	{
		if (hp - damage <= DAMAGE_THRESHOLD)
		{
			detailedSmoke.emit = true;
			SetCarObject(true);
		}
		
		lostSomeHp = true;
		hp -= damage;
		
		if (hp <= 0.0f)
		{
			hp = 0.0f;
			
			raceGui.SetHP(0.0f);
			
			SaveMe.Instance.OnWasted += () => {
						game.GameOver();
						detailedSmoke.emit = true;
						detailedSmoke.localVelocity = new Vector3(0.0f, 0.5f, 0.0f);
						detailedSmoke.minEmission = detailedSmoke.maxEmission = 30.0f;
						SetCarObject(true);
					};
					
			SaveMe.Instance.Show();
		}
		
		raceGui.SetHP(hp / FULL_HP);
				
	}
	
	/// <summary>
	/// Restores the normal model when the result rises above the threshold, and caps HP at FULL_HP.
	/// </summary>
	public void Heal(float amount) 
	{
		if (hp + amount > DAMAGE_THRESHOLD)
		{
			detailedSmoke.emit = false;
			SetCarObject(false);
		}
		
		hp += amount;
		
		if (hp >= FULL_HP)
		{
			hp = FULL_HP;
		}
		
		raceGui.SetHP(hp / FULL_HP);
	}
	
	/// <summary>
	/// Picking up the effect again resets the timer to full. The GUI entry is only added when the
	/// effect wasn't already running.
	/// </summary>
	public void ActivateInvulnerability()
	{
		if (invulnerabilityTimer == 0.0f)
		{
			raceGui.ShowPowerup(RaceGUI.INVULNERABILITY);
		}
		
		raceGui.SetPowerupTime(RaceGUI.INVULNERABILITY, INVULNERABILITY_TIME);
		invulnerabilityTimer = INVULNERABILITY_TIME;
		
		shield.SetActive(true);
	}
	
	public void ActivateNitro()
	{
		if (nitroTimer == 0.0f)
		{
			raceGui.ShowPowerup(RaceGUI.NITRO);
		}
		
		raceGui.SetPowerupTime(RaceGUI.NITRO, NITRO_TIME);
		// Set before the IsNitroActive calls below so the flames and effect turn on.
		nitroTimer = NITRO_TIME;
		
		foreach(ParticleEmitter flame in nitroFlames)
		{
			flame.emit = carController.IsNitroActive();	
		}
		raceGui.SetNitroEffect(carController.IsNitroActive());
	}
	
	public void Jump()
	{
		jumpTimer = JUMP_TIME;
	}
	
	/// <summary>
	/// Swaps in the frozen material and cancels any running fade before tweening from 0 to 1 over 1
	/// s, so two fades never fight.
	/// </summary>
	public void LoseControl()
	{
		if (noControlTimer == 0.0f)
		{
			raceGui.ShowPowerup(RaceGUI.NO_CONTROL);
		}
		
		raceGui.SetPowerupTime(RaceGUI.NO_CONTROL, NO_CONTROL_TIME);
		noControlTimer = NO_CONTROL_TIME;
		
		carNormalObject.renderer.sharedMaterial = frozenBody;
		
		if (currentTween != null) {
			currentTween.cancel();
			currentTween = null;
		}
		
		currentTween = LeanTween.value(gameObject, ChangeCarColor, 0.0f, 1.0f, 1.0f);
	}
	
	/// <summary>
	/// A value of 0 gives the selected colour and white specular, and 1 gives the frozen look.
	/// </summary>
	void ChangeCarColor(float value) {
		carNormalObject.renderer.sharedMaterial.color = Color.Lerp(GameState.selectedCarColor, FROZEN_COLOR, value);
		carNormalObject.renderer.sharedMaterial.SetFloat("_Grad", value);
		carNormalObject.renderer.sharedMaterial.SetColor("_SpecColor", Color.Lerp(Color.white, FROZEN_SPECULAR_COLOR, value));
	}
	
	void ChangeCarMaterial() {
		carNormalObject.renderer.sharedMaterial = normalBody;
	}
	
	/// <summary>
	/// Works as a toggle: a second pickup while active clears the effect.
	/// </summary>
	public void SwitchSteering()
	{
		if (switchedSteeringTimer == 0.0f)
		{
			raceGui.ShowPowerup(RaceGUI.SWITCHED_STEERING);
			raceGui.SetPowerupTime(RaceGUI.SWITCHED_STEERING, SWITCHED_STEERING_TIME);
			switchedSteeringTimer = SWITCHED_STEERING_TIME;
			
			switchedSteeringIcon.SetActive(true);
		}
		else
		{
			raceGui.HidePowerup(RaceGUI.SWITCHED_STEERING);
			switchedSteeringTimer = 0.0f;
			switchedSteeringIcon.SetActive(false);
		}
	}
	
	public float GetHp()
	{
		return hp;
	}
	
	public float GetInvulnerabilityTimer()
	{
		return invulnerabilityTimer;
	}
	
	public float GetNitroTimer()
	{
		return nitroTimer;
	}
	
	public float GetNoControlTimer()
	{
		return noControlTimer;
	}
	
	public float GetJumpTimer()
	{
		return jumpTimer;
	}
	
	public float GetSwitchedSteeringTimer()
	{
		return switchedSteeringTimer;
	}
	
	public bool HasLostSomeHp()
	{
		return lostSomeHp;
	}
	
	/// <summary>
	/// The explosion emitters run for 0.3 s, then FixedUpdate turns them off.
	/// </summary>
	public void Explode()
	{
		explosion.emit = true;
		explosionSmoke.emit = true;
		
		explosionEmitTimer = 0.3f;
	}
}
