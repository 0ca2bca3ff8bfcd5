/*
 * Moves the camera along MegaShape splines by raising megaShapeFollow.Alpha from 0 to 1: the start
 * spline from Start, and a random finish spline once StartFinishAnim is called. When an animation
 * reaches 1 it notifies Game through CameraStartAnimFinished or CameraFinishAnimFinished, and the
 * camera then runs in free mode, where SetZoom is allowed. Each FixedUpdate, during either mode,
 * also moves the start spline by an offset worked out from the car's place on the track. It then
 * applies any hit shake started by StartHitShake and aims the camera's parent at target.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Says which spline animation is playing; None means the camera is free and SetZoom takes
    /// effect.
    /// </summary>
    enum Spline
    {
        Start,
        Finish,
        None
    }

    /// <summary>
    /// Track distance ahead of the car that is sampled to work out the start spline's offset.
    /// </summary>
    private const float CAR_AHEAD_DISTANCE = 33.0f;

    private const float SHAKE_TIME     = 0.35f;
    private const float SHAKE_RADIUS   = 0.25f;
    private const float SHAKE_SPEED    = 15.0f;
    private const float START_ANIM_TIME  = 4.0f;
    private const float FINISH_ANIM_TIME = 1.0f;

    public Transform target;
    public MegaShapeFollow megaShapeFollow;
    public MegaShape startSpline;
    public MegaShape[] finishSplines;

    public Game game;

    [HideInInspector]
    public Track track;

    public CarController carController;

    public RaceGUI raceGui;

    float speed;

    Spline spline;
    /// <summary>
    /// Start spline's local position as Start found it, restored every FixedUpdate so that the
    /// offsets applied there never add up from frame to frame.
    /// </summary>
    Vector3 cameraOriginalPos;

    float shakeTimer;
    Vector2 shakePoint;
    Vector2 currentShakePos;
    bool fullPower;

    /// <summary>
    /// Picks a random point on a circle around the origin; without full power the radius is
    /// squared, so 0.25 becomes 0.0625.
    /// </summary>
    Vector2 FindShakePoint ()
    {
        float radius = SHAKE_RADIUS;
        if (!fullPower)
            radius *= SHAKE_RADIUS;

        float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
    }

    void Start()
    {
        track = game.track;

        // The start animation runs at 0.25 alpha per second, so it lasts START_ANIM_TIME.
        this.speed = 1 / START_ANIM_TIME;
        this.spline = Spline.Start;

        this.cameraOriginalPos = startSpline.transform.localPosition;
        megaShapeFollow.Targets[0].shape = startSpline;
        megaShapeFollow.Alpha = 0f;

        shakeTimer = 0;
    }

    void FixedUpdate()
    {
        if (PauseGame.IsPaused())
            return;
        
        if (spline != Spline.None)
        {
            // While a spline animation runs, the camera's own local offset is cleared, so a zoom
            // set earlier does not apply.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            // Alpha is frozen while the tutorial is shown; at the finish speed of 1 per second it
            // reaches 1 after one unfrozen second.
            if (!raceGui.ShowingTutorial())
                megaShapeFollow.Alpha += speed * Time.deltaTime;
            
            // Alpha is clamped and Game is told only once, because spline becomes None below.
            if (megaShapeFollow.Alpha >= 1f)
            {
                megaShapeFollow.Alpha = 1f;
            
                if (spline == Spline.Start)
                {
                    game.CameraStartAnimFinished();
                }
                else if (spline == Spline.Finish)
                {
					// Detaches the camera's parent from its own parent and turns off both this
					// script and the follower, so nothing moves the camera after the finish
					// animation.
					transform.parent.parent = null;
					this.enabled = false;
					megaShapeFollow.enabled = false;
					game.CameraFinishAnimFinished();
				}
				
				spline = Spline.None;
			}
		}
        
        float position = carController.GetPosition();
        float crossAlpha = carController.GetCrossAlpha();

        // GetPos takes a fraction of the path, so position 100 on a 1000-long path samples 0.1,
        // and the point ahead samples 0.133.
        Vector3 car = carController.walkLoft.GetPos(position / track.pathLength, crossAlpha);
        Vector3 ahead = carController.walkLoft.GetPos((position + CAR_AHEAD_DISTANCE) / track.pathLength, crossAlpha);

        startSpline.transform.localPosition = cameraOriginalPos;
        Vector3 pos = startSpline.transform.position;
        // Shifts the spline by half the vector that runs from the point ahead back to the car.
        pos += (car - ahead) * 0.5f;
        startSpline.transform.position = pos;

        Vector3 localPos = startSpline.transform.localPosition;
        // Only 30 percent of the sideways offset is kept, and depth goes back to its original
        // value.
        localPos.x *= 0.3f;
        localPos.z = cameraOriginalPos.z;
        startSpline.transform.localPosition = localPos;

        if (shakeTimer > 0 && !raceGui.ShowingTutorial())
        {
            shakeTimer -= Time.deltaTime;
            if (shakeTimer <= 0)
            {
                shakeTimer = 0;
                currentShakePos = Vector2.zero;
            }

            float dist = Vector2.Distance(shakePoint, currentShakePos);
            // Steps of SHAKE_SPEED times deltaTime (0.3 at a 0.02 s step) move the shake toward
            // its target point; once the target is within one step, the shake snaps to it and a
            // new target is picked.
            if (dist <= SHAKE_SPEED * Time.deltaTime)
            {
                currentShakePos = shakePoint;
                shakePoint = FindShakePoint();
            }
            else
            {
                currentShakePos += (shakePoint - currentShakePos).normalized * SHAKE_SPEED * Time.deltaTime;
            }
            transform.parent.localPosition += new Vector3(currentShakePos.x, currentShakePos.y, 0);
        }

        // Aims the parent after the shake offset is added, so the view still points at the target.
        transform.parent.LookAt(target);
    }

    public void StartFinishAnim()
    {
        speed = 1 / FINISH_ANIM_TIME;
        spline = Spline.Finish;

        // The int Range excludes its upper bound, so any finish spline can be chosen; the array
        // must not be empty.
        megaShapeFollow.Targets[0].shape = finishSplines[UnityEngine.Random.Range(0, finishSplines.Length)];
        megaShapeFollow.Alpha = 0f;
    }

    public void StartHitShake(bool _fullPower)
    {
        fullPower = _fullPower;
        shakeTimer = SHAKE_TIME;
        currentShakePos = Vector2.zero;
        shakePoint = FindShakePoint();
    }

    public void SetZoom(float zoom)
    {
        // Takes effect only in free mode; zoom 2 gives the offset (0, -0.84, 11.04) and a pitch of
        // -4 degrees.
        if (spline == Spline.None && this.enabled)
        {
            transform.localPosition = new Vector3(0.0f, -0.42f, 5.52f) * zoom;
            transform.localRotation = Quaternion.Euler(-2.0f * zoom, 0.0f, 0.0f);
        }
    }
}
