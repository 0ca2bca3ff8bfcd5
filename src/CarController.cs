/*
 * Moves a car along a lofted track and handles its lane changes. Each physics step advances
 * walkLoft.alpha by the current speed and eases walkLoft.crossalpha toward
 * track.lanes[targetLane]. Keyboard input in Update and the GUI callbacks pass the CarState timer
 * checks and then call GoInDirection, which sets moveTimer, tiltTimer, startingPosition and
 * targetLane for FixedUpdate to consume. GetSpeed combines a post-hit slowdown with a nitro factor
 * that ramps toward its goal. Hit adds skidding, slowdown and a sideways push, and Initialize
 * relies on the track and walkLoft that Start assigns.
 */
using UnityEngine;

public class CarController : MonoBehaviour 
{
	/// <summary>
	/// Scales the roll angle that FixedUpdate derives from the back-easing tilt curve.
	/// </summary>
	const float CAR_TURNING_TILT = 0.2f;
	/// <summary>
	/// A lane change lasts MOVE_TIME seconds, and the roll lasts TILT_TIME so it settles after the
	/// sideways move ends.
	/// </summary>
	const float MOVE_TIME = 0.225f;
	const float TILT_TIME = 0.45f;
	const float ROTATION_SLERP_FACTOR = 0.2f;
	
	/// <summary>
	/// After a hit, GetSpeed's factor starts at SLOW_DOWN_SPEED and climbs linearly back to 1 over
	/// SLOW_TIME seconds.
	/// </summary>
	const float SLOW_TIME = 5.0f;
	const float SLOW_DOWN_SPEED = 0.3f;
	
	/// <summary>
	/// The nitro factor climbs to this multiplier over NITRO_ACCEL_TIME seconds and falls back to 1
	/// over NITRO_DECEL_TIME seconds.
	/// </summary>
	const float NITRO_SPEED_MULTIPLIER = 1.4f;
	const float NITRO_ACCEL_TIME = 0.5f;
	const float NITRO_DECEL_TIME = 1.0f;
	
	/// <summary>
	/// The skid wobble's amplitude, in radians, decays linearly to zero over SKIDDING_TIME while
	/// its sine runs through SKIDDING_SINE_PARAM radians.
	/// </summary>
	const float SKIDDING_TIME = 1.0f;
	const float SKIDDING_STRENGTH = 0.34906587f;
	const float SKIDDING_SINE_PARAM = 1.5f*2*Mathf.PI;
	
	public GameObject carObject;
	public Transform skiddingPivot;
	
	public CarState carState;
	
	public Game game;
	public RaceGUI raceGui;
	
	public AudioSource audioNitroActivation;
	public AudioSource audioEngineConstantSpeed;
	
	public Transform frontWheels;
	public Transform rearWheels;
	
	public ParticleEmitter[] nitroFlames;
	
	[HideInInspector]
	public Track track;
	[HideInInspector]
	public MegaShape asphaltCrossSection;
	/// <summary>
	/// Base forward speed set by Initialize, in track length units per second. GetSpeed scales it.
	/// </summary>
	float speed;
	
	[HideInInspector]
	public MegaWalkLoftSmooth walkLoft;
	
	/// <summary>
	/// Seconds left in the current sideways move. Exactly 0 means no lane change, which
	/// GoInDirection and Jump test with ==.
	/// </summary>
	float moveTimer;
	float tiltTimer;
	float tiltDirection;
	
	int targetLane;
	
	/// <summary>
	/// The crossalpha where the current ease began. The ease runs from here to
	/// track.lanes[targetLane].
	/// </summary>
	float startingPosition;
	/// <summary>
	/// True when a new lane change continues the ongoing direction, so FixedUpdate uses ease-out
	/// curves that carry the existing motion instead of in-out curves that start from rest.
	/// </summary>
	bool continueEasing;
	/// <summary>
	/// Full durations of the current eases, because the easing functions take elapsed time as whole
	/// minus remaining.
	/// </summary>
	float wholeMoveTime;
	float wholeTiltTime;
	
	public enum Direction {Left = 0, Right = 1, None = 2}
	
	Direction currentMove;
	/// <summary>
	/// A reversal queued by GoInDirection. FixedUpdate starts it once moveTimer drops to half of
	/// MOVE_TIME.
	/// </summary>
	Direction nextMove;
	
	/// <summary>
	/// currentRotation is slerped a fixed fraction toward targetRotation each step, so the body
	/// approaches the target gradually.
	/// </summary>
	Quaternion currentRotation;
	Quaternion targetRotation;
	
	/// <summary>
	/// Length of the cross-section curve, used to turn a crossalpha change into a sideways distance
	/// for the yaw angle.
	/// </summary>
	float trackCrossSectionLength;
	
	float slowTimer;
	float skiddingTimer;
	/// <summary>
	/// The skid angle applied last step, undone before the new one is applied so rotations don't
	/// pile up.
	/// </summary>
	float previousSkiddingAngle;
	float skiddingDir;
	
	bool nitroActive;
	[HideInInspector]
	public float actualStartPosition;
	float nitroCurrentFactor;
	// Time of the last nitro ramp step, so the several GetSpeed calls of one step ramp once.
	float nitroRampTime = -1.0f;
	
	/// <summary>
	/// Volume cap and its change per second. OnGameOver sets the change to -1, so the engine fades
	/// out.
	/// </summary>
	float carEngineConstantSpeedMaxVolume;
	float carEngineConstantSpeedVolumeChange;
	
	/// <summary>
	/// Starts a one-lane move from rest, or extends a move in progress by MOVE_TIME from the
	/// current position. Input is ignored while a reversal is queued, at the outer lanes, or while
	/// more than TILT_TIME remains. A reversal with more than half of MOVE_TIME left is queued for
	/// FixedUpdate.
	/// </summary>
	void GoInDirection(Direction direction)
	{
		if (nextMove != Direction.None) return;
		
		if (moveTimer == 0.0f)
		{	
			//first lane change
			int currentLane = track.GetLaneNumber(walkLoft.crossalpha);
			
			//if out of range, return
			if ((direction == Direction.Left && currentLane <= 0) || (direction == Direction.Right && currentLane >= track.lanes.Count - 1))
				return;
				
			// Left lowers the lane index, matching the edge checks against 0 and lanes.Count - 1.
			targetLane = (direction == Direction.Left ? (currentLane - 1) : (currentLane + 1));
			
			moveTimer = MOVE_TIME;
			tiltTimer = TILT_TIME;
			
			wholeMoveTime = moveTimer;
			wholeTiltTime = tiltTimer;
			tiltDirection = (direction == Direction.Left ? -1.0f : 1.0f);
			
			startingPosition = walkLoft.crossalpha;
			
			currentMove = direction;
			
			nextMove = Direction.None;
		}
		else
		{
			//second lane change
			if ((direction == Direction.Left && targetLane <= 0) || (direction == Direction.Right && targetLane >= track.lanes.Count - 1))
				return;
				
			// Refuses to extend once the remaining time exceeds TILT_TIME.
			if (moveTimer > TILT_TIME)
				return;
			
			//if currently moving to the right and trying to move to the left, or vice versa, then use different easing function
			continueEasing = (track.lanes[targetLane] < startingPosition && direction == Direction.Left) ||
							 (track.lanes[targetLane] > startingPosition && direction == Direction.Right);
			
			//if easing function will change and move timer is too big, store direction in next variable and do it on the next fixed update
			//this is because moveTimer reaches 0.016 aprox. at the end so, if we perform a direction change at that moment, the function EaseOutSine could 
			//get a NaN value, since we're dividing by moveTimer
			if (!continueEasing && moveTimer > MOVE_TIME/2)
			{
				nextMove = direction;
				return;
			}
			
			targetLane = (direction == Direction.Left ? (targetLane - 1) : (targetLane + 1));
			
			// The new ease covers the remaining time plus MOVE_TIME from the current crossalpha.
			// For example, 0.1 s left becomes 0.325 s to reach the next lane.
			moveTimer += MOVE_TIME;
			tiltTimer += MOVE_TIME;
			
			wholeMoveTime = moveTimer;
			wholeTiltTime = tiltTimer;
			tiltDirection = (direction == Direction.Left ? -1.0f : 1.0f);
			
			startingPosition = walkLoft.crossalpha;
			
			currentMove = direction;
			
			nextMove = Direction.None;
		}
	}
	
	/// <summary>
	/// These easing helpers take elapsed time, a start value, a change and a duration. The curved
	/// ones return the start at time 0 and start plus change at the full duration.
	/// </summary>
	float EaseInOutQuad(float currentTime, float from, float changeInValue, float duration) {
		currentTime /= duration / 2;
		if (currentTime < 1) return changeInValue / 2 * currentTime * currentTime + from;
		currentTime--;
		return -changeInValue / 2 * (currentTime * (currentTime - 2) - 1) + from;
	}
	
	float EaseOutExpo(float currentTime, float from, float changeInValue, float duration) {
		return changeInValue * (-Mathf.Pow(2, -10 * currentTime / duration) + 1) + from;
	}
	float EaseOutQuad(float currentTime, float from, float changeInValue, float duration) {
		currentTime /= duration;
		return -changeInValue * currentTime * (currentTime - 2) + from;
	}
	
	float EaseInOutSine(float currentTime, float from, float changeInValue, float duration) {
		return -changeInValue / 2 * (Mathf.Cos(Mathf.PI * currentTime / duration) - 1) + from;
	}
	
	float EaseOutSine(float currentTime, float from, float changeInValue, float duration) {
		return changeInValue * Mathf.Sin(currentTime / duration * (Mathf.PI/2)) + from;
	}
	
	float EaseInSine (float start, float end, float val)
	{
		end -= start;
		return -end * Mathf.Cos(val /1 * (Mathf.PI/2)) + end + start;
	}
	
	/// <summary>
	/// Back curves dip below the start and overshoot the end. Here s grows to 5 × 1.525 before use,
	/// which widens the overshoot.
	/// </summary>
	float EaseInOutBack(float currentTime, float from, float changeInValue, float duration) {
		float s = 5f;
		if ((currentTime = currentTime / (duration / 2)) < 1) return changeInValue / 2*(currentTime * currentTime * (((s *= (1.525f)) + 1) * currentTime - s)) + from;
		return changeInValue / 2 * ((currentTime -= 2) * currentTime * (((s *= (1.525f)) + 1) * currentTime + s) + 2) + from;
	}
	
	/// <summary>
	/// With from -1.5 and change 2, this goes from -1.5 and settles at 0.5 after overshooting.
	/// </summary>
	float EaseOutBack(float currentTime, float from, float changeInValue, float duration) {
		float s = 5f;
		return changeInValue * ((currentTime = currentTime / duration - 1) * currentTime * ((s + 1) * currentTime + s) + 1) + from;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Copies the shared track data from game and binds the loft walker, which Initialize and
		// FixedUpdate both depend on.
		track = game.track;
		asphaltCrossSection = game.asphaltCrossSection;
	
		walkLoft = GetComponent<MegaWalkLoftSmooth>();
		walkLoft.surfaceLoft = game.loft;
		walkLoft.surfaceLayer = 0;
		
		walkLoft.alpha = 0.0f;
		
		trackCrossSectionLength = asphaltCrossSection.CalcLength();
		
		// GUI buttons go through the same control checks as the keyboard path in Update.
		raceGui.onLeftArrowPressed = GoLeft;
		raceGui.onRightArrowPressed = GoRight;
		raceGui.onNitroPressed = ToggleNitro;
		
		AdjustEngineSound();
		
		audioEngineConstantSpeed.Play();
		// The volume set in the inspector becomes the cap that FixedUpdate writes each step.
		carEngineConstantSpeedMaxVolume = audioEngineConstantSpeed.volume;
	}
	
	/// <summary>
	/// Sets pitch to current speed over base speed, quartering any excess above 1. For example,
	/// nitro at 1.4 gives pitch 1.1, and full slowdown gives 0.3. It returns early before
	/// Initialize sets speed, avoiding a division by zero.
	/// </summary>
	void AdjustEngineSound()
	{
		if (speed == 0.0f) return;
	
		float proportion = GetSpeed() / speed;
		
		if (proportion > 1.0f)
		{
			proportion -= 1.0f;
			proportion = 1.0f + (proportion / 4.0f);
		}
		
		audioEngineConstantSpeed.pitch = proportion;
	}
	
	void FixedUpdate () 
	{	
		// The engine is muted and the car frozen while the end animation is over, while paused, or
		// while a tutorial shows that isn't the first-time one.
		if (game.IsAnimOver() || PauseGame.IsPaused() || (raceGui.ShowingTutorial() && !raceGui.TutorialFirstTime()))
		{
			audioEngineConstantSpeed.volume = 0.0f;
			return;
		}
	
		carEngineConstantSpeedMaxVolume += carEngineConstantSpeedVolumeChange * Time.deltaTime;
		
		if (carEngineConstantSpeedMaxVolume < 0.0f)
			carEngineConstantSpeedMaxVolume = 0.0f;
		
		audioEngineConstantSpeed.volume = carEngineConstantSpeedMaxVolume;
		
		// alpha is a fraction of the path, so distance per second is divided by the path length.
		walkLoft.alpha += (GetSpeed() / track.pathLength) * Time.deltaTime;
		
		if (slowTimer > 0.0f)
		{
			// The slowdown pauses while any tutorial shows, even though the car keeps moving
			// during the first-time tutorial.
			if (!raceGui.ShowingTutorial())
				slowTimer -= Time.deltaTime;
		}
		
		AdjustEngineSound();
		
		// Wheel spin in degrees grows with the distance covered this step.
		float wheelRot = Time.deltaTime*360*GetSpeed()/(Mathf.PI*0.59f);
		frontWheels.localRotation *= Quaternion.Euler(wheelRot, 0, 0);
		rearWheels.localRotation *= Quaternion.Euler(wheelRot, 0, 0);
		
		// Stays 0 without a lane change, so the yaw added at the tilt step is zero.
		float normalizedSpeed = 0.0f;
		
		if (moveTimer > 0.0f)
		{
			float value;
		
			if (continueEasing)
				value = EaseOutSine(wholeMoveTime - moveTimer, startingPosition, track.lanes[targetLane] - startingPosition, wholeMoveTime);
			else
				value = EaseInOutSine(wholeMoveTime - moveTimer, startingPosition, track.lanes[targetLane] - startingPosition, wholeMoveTime);
			
			// Change in crossalpha per second times the cross-section length gives the sideways
			// speed. Atan2 against the base speed turns it into a heading angle.
			float delta = value - walkLoft.crossalpha;
			
			normalizedSpeed = delta / Time.deltaTime;
			normalizedSpeed *= trackCrossSectionLength;
			
			walkLoft.crossalpha = value;
			
			moveTimer -= Time.deltaTime;
			
			// Starts the queued reversal as a fresh in-out move from the current position once
			// half of MOVE_TIME remains.
			if (nextMove != Direction.None && moveTimer <= MOVE_TIME/2)
			{
				continueEasing = false;
				currentMove = nextMove;
				nextMove = Direction.None;
			
				targetLane = (currentMove == Direction.Left ? (targetLane - 1) : (targetLane + 1));
			
				moveTimer = MOVE_TIME;
				tiltTimer = TILT_TIME;
			
				wholeMoveTime = moveTimer;
				wholeTiltTime = tiltTimer;
				tiltDirection = (currentMove == Direction.Left ? -1.0f : 1.0f);
				
				startingPosition = walkLoft.crossalpha;
			}
			else if (moveTimer <= 0.0f)
			{
				continueEasing = false;
				moveTimer = 0.0f;
				currentMove = Direction.None;
				nextMove = Direction.None;
			}
		}
		
		if (tiltTimer > 0.0f)
		{
			float newValue;
			
			if (continueEasing)
				newValue = EaseOutBack(wholeTiltTime - tiltTimer, -1.5f, 2.0f, wholeTiltTime) * 10;
			else
				newValue = EaseInOutBack(wholeTiltTime - tiltTimer, -1.5f, 2.0f, wholeTiltTime) * 10;
			
			//add rotation if not facing forward
			float angle = Mathf.Atan2(normalizedSpeed, speed) * Mathf.Rad2Deg;
			// Yaw is half the heading angle, and roll is -0.2 × curve × direction / 1.45. For
			// example, the curve's start of -15 moving right gives about 2.07 degrees.
			targetRotation = Quaternion.Euler(new Vector3(0, angle/2.0f, 0)) * Quaternion.Euler(new Vector3(0, 0, -CAR_TURNING_TILT*newValue*tiltDirection/(1.0f + TILT_TIME)));
			
			tiltTimer -= Time.deltaTime;
			
			if (tiltTimer <= 0.0f)
			{
				tiltTimer = 0.0f;
				targetRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			}
		}
		
		// While skidding, the body is rotated directly about the pivot and the slerp is suspended.
		// Afterwards the slerp resumes from the last currentRotation.
		if (skiddingTimer > 0.0f)
		{
			skiddingTimer -= Time.deltaTime;
		
			// The phase goes from 0 to 3π as the timer runs out. At half time the amplitude is
			// half and sin(1.5π) is -1.
			float param = SKIDDING_SINE_PARAM * (1.0f - (skiddingTimer / SKIDDING_TIME));
			
			float newAngle = (SKIDDING_STRENGTH * (skiddingTimer / SKIDDING_TIME)) * skiddingDir * Mathf.Sin(param) * Mathf.Rad2Deg;
			carObject.transform.RotateAround(skiddingPivot.position, carObject.transform.up, -previousSkiddingAngle);
			carObject.transform.RotateAround(skiddingPivot.position, carObject.transform.up, newAngle);
			previousSkiddingAngle = newAngle;
		}
		else
		{	
			currentRotation = Quaternion.Slerp(currentRotation, targetRotation, ROTATION_SLERP_FACTOR);
			carObject.transform.localRotation = currentRotation;
		}
	}
		
	/// <summary>
	/// Keyboard steering uses the same gating as GoLeft and GoRight: no steering while control is
	/// lost or a jump runs, and directions swap under switched steering.
	/// </summary>
	void Update () 
	{	
		if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
		{
			if (carState.GetNoControlTimer() == 0.0f && carState.GetJumpTimer() == 0.0f)
			{
				if (carState.GetSwitchedSteeringTimer() > 0.0f)
					GoInDirection(Direction.Right);
				else
					GoInDirection(Direction.Left);
			}
		}
		if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			if (carState.GetNoControlTimer() == 0.0f && carState.GetJumpTimer() == 0.0f)
			{
				if (carState.GetSwitchedSteeringTimer() > 0.0f)
					GoInDirection(Direction.Left);
				else
					GoInDirection(Direction.Right);
			}
		}

		if (Input.GetKeyDown(KeyCode.Space))
		{
			ToggleNitro();
		}
	}
	
	/// <summary>
	/// Call after Start. Converts a distance to a path fraction and a lane index to crossalpha.
	/// slowTimer starts at half, so the car begins at factor 0.65 and speeds up to 1 over 2.5 s.
	/// </summary>
	public void Initialize(float _speed, float position, int lane)
	{
		speed = _speed;
		
		walkLoft.alpha = position / track.pathLength;
		walkLoft.crossalpha = track.lanes[lane];
		
		targetLane = lane;
		
		moveTimer = 0.0f;
		tiltTimer = 0.0f;
		continueEasing = false;
		
		currentMove = Direction.None;
		nextMove = Direction.None;
		
		currentRotation = carObject.transform.localRotation;
		targetRotation = carObject.transform.localRotation;
		
		slowTimer = SLOW_TIME / 2.0f;
		skiddingTimer = 0.0f;
		previousSkiddingAngle = 0.0f;
		skiddingDir = 1.0f;
		
		nitroActive = false;
		
		nitroCurrentFactor = 1.0f;
	}
	
	public float GetPosition()
	{
		return walkLoft.alpha * track.pathLength;
	}
	
	public float GetCrossAlpha()
	{
		return walkLoft.crossalpha;
	}
	
	/// <summary>
	/// A hit on an invulnerable car does nothing. Otherwise it starts a full skid and slowdown and
	/// pushes the car sideways: to a random side when idle (inward at the edges), back the other
	/// way when moving into the obstacle's lane, and otherwise on along its current move.
	/// skiddingDir is +1 for Left. GoInDirection may still refuse the push.
	/// </summary>
	public void Hit(int obstacleLane, bool invulnerable)
	{
		if (invulnerable)
			return;
		
		skiddingTimer = SKIDDING_TIME;
		skiddingDir = 1.0f;
		
		//car starts skidding and slows down
		slowTimer = SLOW_TIME;
		
		if (currentMove == Direction.None)
		{
			// The integer Random.Range excludes 2, so side is Left or Right.
			Direction side = (Direction) Random.Range(0, 2);
			
			if (targetLane == 0)
				side = Direction.Right;
			else if (targetLane == track.lanes.Count - 1)
				side = Direction.Left;
				
			skiddingDir = (side == Direction.Left ? 1.0f : -1.0f);
			
			GoInDirection(side);
		}
		else
		{
			if (targetLane == obstacleLane)
			{
				Direction side = (currentMove == Direction.Left ? Direction.Right : Direction.Left);
				
				skiddingDir = (side == Direction.Left ? 1.0f : -1.0f);
				
				GoInDirection(side);
			}
			else
			{
				skiddingDir = (currentMove == Direction.Left ? 1.0f : -1.0f);
			}
		}
		
		//car loses nitro
		if (nitroActive)
			ToggleNitro();
	}
	
	/// <summary>
	/// Jumps straight to any valid lane and starts the CarState jump timer, which blocks steering.
	/// It skips GoInDirection's edge and reversal rules.
	/// </summary>
	public void Jump(Direction direction, int toLane)
	{
		if (toLane < 0 || toLane > track.lanes.Count-1)
		{
			Debug.LogError("Lane number out of range.");
			return;
		}	
		
		carState.Jump();
		
		if (moveTimer == 0.0f)
		{
			moveTimer = MOVE_TIME;
			tiltTimer = TILT_TIME;
		}
		else
		{
			continueEasing = (track.lanes[targetLane] < startingPosition && direction == Direction.Left) ||
							 (track.lanes[targetLane] > startingPosition && direction == Direction.Right);
			moveTimer += MOVE_TIME;
			tiltTimer += MOVE_TIME;
		}
		
		targetLane = toLane;
		
		wholeMoveTime = moveTimer;
		wholeTiltTime = tiltTimer;
		tiltDirection = (direction == Direction.Left ? -1.0f : 1.0f);
		
		startingPosition = walkLoft.crossalpha;
		
		currentMove = direction;
		
		nextMove = Direction.None;
	}
	
	public void LoseControl()
	{
		carState.LoseControl();
	}
	
	/// <summary>
	/// Returns speed × slowdown factor × ramped nitro factor. A slowTimer of 5 gives 0.3 and 2.5
	/// gives 0.65. The nitro factor rises 0.8 per second and falls 0.4 per second, clamped at its
	/// goal, so at a 0.02 s step it gains 0.016.
	/// </summary>
	public float GetSpeed()
	{
		float result = 1.0f;
			
		//if slowed, multiply speed
		if (slowTimer > 0.0f)
		{
			result = (1.0f - (slowTimer / SLOW_TIME)) * (1.0f-SLOW_DOWN_SPEED) + SLOW_DOWN_SPEED;
		}
		
		float nitroFactor = 1.0f;
		
		if (IsNitroActive())
		{
			nitroFactor = NITRO_SPEED_MULTIPLIER;
		}
		
		// The ramp advances once per time step, however many GetSpeed calls that step makes.
		if (nitroCurrentFactor != nitroFactor && nitroRampTime != Time.time)
		{
			nitroRampTime = Time.time;
			if (nitroCurrentFactor < nitroFactor)
			{
				nitroCurrentFactor += Time.deltaTime * (NITRO_SPEED_MULTIPLIER - 1.0f) / NITRO_ACCEL_TIME;
				
				if (nitroCurrentFactor >= nitroFactor)
					nitroCurrentFactor = nitroFactor;
			}
			else
			{
				nitroCurrentFactor -= Time.deltaTime * (NITRO_SPEED_MULTIPLIER - 1.0f) / NITRO_DECEL_TIME;
				
				if (nitroCurrentFactor <= nitroFactor)
					nitroCurrentFactor = nitroFactor;
			}
		}
		
		return speed * result * nitroCurrentFactor;
	}
	
	/// <summary>
	/// Nitro counts as active from either the pickup timer in CarState or the player's toggle.
	/// </summary>
	public bool IsNitroActive()
	{
		return carState.GetNitroTimer() > 0.0f || nitroActive;
	}

	public void GoLeft()
	{
		if (carState.GetNoControlTimer() > 0.0f || carState.GetJumpTimer() > 0.0f)
			return;
		
		if (carState.GetSwitchedSteeringTimer() > 0.0f)
			GoInDirection(Direction.Right);
		else
			GoInDirection(Direction.Left);
			
	}
	
	public void GoRight()
	{
		if (carState.GetNoControlTimer() > 0.0f || carState.GetJumpTimer() > 0.0f)
			return;
	
		if (carState.GetSwitchedSteeringTimer() > 0.0f)
			GoInDirection(Direction.Left);
		else
			GoInDirection(Direction.Right);
	}
	
	/// <summary>
	/// Does nothing while control is lost. Turning the toggle off clears game.achievementNitro. The
	/// sound, flames and effect follow IsNitroActive, which can stay true from a pickup while the
	/// toggle is off.
	/// </summary>
	public void ToggleNitro()
	{
		if (carState.GetNoControlTimer() == 0.0f)
		{
			nitroActive = !nitroActive;
			
			if (!nitroActive)
			{
				game.achievementNitro = false;
			}
			
			if (IsNitroActive())
				audioNitroActivation.Play();
			
			foreach(ParticleEmitter flame in nitroFlames)
			{
				flame.emit = IsNitroActive();	
			}
			
			raceGui.SetNitro(nitroActive);
			raceGui.SetNitroEffect(IsNitroActive());
		}
	}
	
	/// <summary>
	/// FixedUpdate then lowers the volume cap by 1 per second until it reaches zero.
	/// </summary>
	public void OnGameOver()
	{
		carEngineConstantSpeedVolumeChange = -1.0f;
	}
}
