/*
 * Handles the player car's trigger contacts. An obstacle deals damage unless the car is
 * invulnerable, and it shakes the camera, plays a sound, vibrates the device and shows sparks; in
 * Destruction mode an invulnerable car scores points for the hit. An item is passed to Game as
 * collected, and its effect is chosen by its type. When hp reaches zero or a bomb hits, CarCrash
 * only subscribes to SaveMe's OnWasted and shows that prompt; the handler later turns the car into
 * a free physics body, pushes it and ends the game. FixedUpdate turns the sparks off once their
 * short timer runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarCollisionDetector : MonoBehaviour
{
    /// <summary>
    /// A head-on hit costs 45 and a hit from behind 30; a first aid kit heals 50; SPARK_TIME also
    /// sets the delay before vibration.
    /// </summary>
    private const float HIT_DAMAGE = 30.0f;
    private const float HEAD_ON_HIT_DAMAGE = 45.0f;
    private const float HEAL_AMOUNT = 50.0f;
    private const float SPARK_TIME = 0.1f;

    public MegaWalkLoftSmooth walkLoft;
    public CarController carController;
    public CarState carState;
    public Game game;
    public CameraController cameraController;
    public AudioSource audioCollision;
    public AudioSource audioCollisionInvulnerability;
    public AudioSource audioWreckage;
    public AudioSource audioNitroActivation;
    public AudioSource audioSlowDown;
    public AudioSource audioEngineConstantSpeed;
    public ParticleEmitter sparks;
    public GameObject gateCollider;
    
    public RaceGUI raceGui;
    
    [HideInInspector]
    public GameObject track;

    /// <summary>
    /// Counts down in FixedUpdate; at zero spark emission is switched off.
    /// </summary>
    float sparkTimer;

    private IEnumerator Vibrate()
    {
        yield return new WaitForSeconds(SPARK_TIME);
        Handheld.Vibrate();
    }

    /// <summary>
    /// Nothing physical happens here: all the wreck changes wait until OnWasted fires, and bombHit
    /// chooses which impulses are applied.
    /// </summary>
    private void CarCrash(bool bombHit)
    {
        SaveMe.Instance.OnWasted += () =>
        {
            game.GameOver();

            // Restores collision with the track collider, which Start turned off, and makes the
            // car a non-trigger body with gravity. Turning off walkLoft and carController stops
            // them from placing the car.
            Physics.IgnoreCollision(collider, track.collider, false);
            collider.isTrigger = false;

            rigidbody.isKinematic = false;

            walkLoft.enabled = false;

            carController.enabled = false;
            rigidbody.useGravity = true;

            if (bombHit)
            {
                rigidbody.AddForce(Game.BOMB_FORWARD_SPEED_MULTIPLIER * transform.forward);
                rigidbody.AddForce(Game.BOMB_UP_SPEED_MULTIPLIER * transform.up);
                // Random.Range(0, 2) returns 0 or 1 and picks the sign; the car spins 150 to 300
                // about its right axis and 0 to 150 about its forward axis.
                rigidbody.AddTorque(UnityEngine.Random.Range(150.0f, 300.0f) * (UnityEngine.Random.Range(0, 2) == 0 ? -1.0f : 1.0f) * transform.right);
                rigidbody.AddTorque(UnityEngine.Random.Range(0.0f, 150.0f) * (UnityEngine.Random.Range(0, 2) == 0 ? -1.0f : 1.0f) * transform.forward);
            }
            else
            {
                float speed = carController.GetSpeed();

                // The forward push keeps the sign of the speed, but the upward push uses its
                // absolute value, so a car going backwards still lifts.
                rigidbody.AddForce(Game.COLLISION_FORWARD_SPEED_MULTIPLIER * speed * transform.forward);
                rigidbody.AddForce(Game.COLLISION_UP_SPEED_MULTIPLIER * Mathf.Abs(speed) * transform.up);
            }

            transform.localRotation = Quaternion.identity;

            // Wreckage sound starts only once, and the engine sound stops along with it.
            if (!audioWreckage.isPlaying)
            {
                audioWreckage.Play();
                audioEngineConstantSpeed.Stop();
            }

            gateCollider.SetActive(false);

            this.enabled = false;
        };

        SaveMe.Instance.Show();
    }

    void Start()
    {
        track = game.track.gameObject;
        sparkTimer = 0;
        sparks.emit = false;
        // While the car drives it does not collide with the track collider; the crash handler
        // turns that back on.
        Physics.IgnoreCollision(collider, track.collider);
    }

    void FixedUpdate()
    {
        if (sparkTimer > 0)
        {
            sparkTimer -= Time.deltaTime;
            if (sparkTimer <= 0)
            {
                sparkTimer = 0;
                sparks.emit = false;
            }
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        ObstacleController obstacleController;
        Item item;

        if ((obstacleController = other.GetComponent<ObstacleController>()) != null)
        {
            game.achievementNoCollisions = false;
            
            if (PauseGame.vibration)
            {
                StartCoroutine(Vibrate());
            }

            // Speeds with the same sign mean both move the same way: car 20 and obstacle 10 give
            // 200, a hit from behind for 30 damage, while an obstacle at -10 gives -200, head-on
            // for 45.
            bool isHittingFromBehind = carController.GetSpeed() * obstacleController.speed > 0.0f;
            float damage = (isHittingFromBehind ? HIT_DAMAGE : HEAD_ON_HIT_DAMAGE);
            // A car already at zero hp waits on the save-me prompt, so a further hit must not add
            // another wreck and game-over handler to it.
            if (!game.IsGameOver() && carState.GetHp() > 0.0f)
            {
                // Damage is dealt only when the invulnerability timer is exactly zero.
                if (carState.GetInvulnerabilityTimer() == 0.0f)
                    carState.AddDamage(damage);

                if (carState.GetHp() == 0.0f)
                {
                    CarCrash(false);
                }
                else
                {
                    // When invulnerable, the shake uses the smaller radius and a different sound
                    // plays.
                    bool invulnerability = carState.GetInvulnerabilityTimer() > 0.0f;
                    carController.Hit(obstacleController.GetLane(), invulnerability);
                    cameraController.StartHitShake(carState.GetInvulnerabilityTimer() == 0.0f);

                    if (invulnerability)
                    {
                        audioCollisionInvulnerability.Play();
                    }
                    else
                    {
                        audioCollision.Play();
                    }
                }
            }


            // Runs apart from the damage block, so in Destruction mode an invulnerable car scores
            // points for each obstacle it hits while the game is still running.
            if (carState.GetInvulnerabilityTimer() > 0.0f && !game.IsGameOver() &&
                GameState.levels[GameState.currentLevel].specific.mode == GameState.Mode.Destruction)
            {
                if (isHittingFromBehind)
                {
                    game.AddPoints(Game.COLLISION_POINTS);
                    raceGui.ShowPopup(string.Format("{0}{1}", "+", Game.COLLISION_POINTS));
                }
                else
                {		
                    game.AddPoints(Game.HEAD_ON_COLLISION_POINTS);
                    raceGui.ShowPopup(string.Format("{0}{1}", "+", Game.HEAD_ON_COLLISION_POINTS));
                }
            }

            sparkTimer = SPARK_TIME;
            sparks.emit = true;
            // Sparks are placed halfway between the car and the obstacle, then their local height
            // is set to 0.6.
            sparks.transform.position = (transform.position + other.transform.position) * 0.5f;
            Vector3 pos = sparks.transform.localPosition;
            pos.y = 0.6f;
            sparks.transform.localPosition = pos;
        }
        else if (!game.IsGameOver())
        {
            // Items count only while the game is running, and any other collider is logged as an
            // error.
            if ((item = other.transform.GetComponent<Item>()) != null)
            {
                game.achievementNoCollisions = false;
                
                ItemController itemController = other.transform.GetComponent<ItemController>();
                game.CollectItem(itemController);

                switch (item.GetItemType())
                {
                    case Item.Type.Invulnerability:
                        carState.ActivateInvulnerability();
                        game.SetVulnerabilityMode(true);
                        break;
                    
                    case Item.Type.FirstAidKit:
                        carState.Heal(HEAL_AMOUNT);
                        break;
                    
                    case Item.Type.SloMo:
                        game.StartSlowMotion(Game.SLOW_MOTION_POWER_UP_SPEED, Game.SLOW_MOTION_POWER_UP_TIME);
                        audioSlowDown.Play();
                        break;
                    
                    case Item.Type.Nitro:
                        carState.ActivateNitro();
                        audioNitroActivation.Play();
                        break;
                    
                    case Item.Type.JumpLeft:
                        // The jump target is one lane to the side of the item's lane, -1 for left
                        // and +1 for right.
                        carController.Jump(CarController.Direction.Left, itemController.GetLane() - 1);
                        break;
                    
                    case Item.Type.JumpRight:
                        carController.Jump(CarController.Direction.Right, itemController.GetLane() + 1);
                        break;
                    
                    case Item.Type.NoControl:
                        carController.LoseControl();
                        break;
                    
                    case Item.Type.SwitchedSteering:
                        carState.SwitchSteering();
                        break;
                    
                    case Item.Type.Bomb:
                        // A bomb has no effect on an invulnerable or already wrecked car. CarCrash
                        // is called before the full damage, but it only subscribes its handler, so
                        // the car's physics still waits for OnWasted.
                        if (carState.GetInvulnerabilityTimer() == 0.0f && !game.IsGameOver() && carState.GetHp() > 0.0f)
                        {
                            if (PauseGame.vibration)
                            {
                                StartCoroutine(Vibrate());
                            }

                            CarCrash(true);
                            carState.AddDamage(CarState.FULL_HP);
                            carState.Explode();
                        }
                        break;
                    
                    case Item.Type.MoreTime:
                        game.AddTime(Game.MORE_TIME_TIME);
                        break;
                    
                    case Item.Type.LessTime:
                        game.AddTime(Game.LESS_TIME_TIME);
                        break;
                    
                    case Item.Type.Coin:
                        game.CoinCollected();
                        break;
                }

            }
            else
            {
                Debug.LogError("Unknown collider object hit: " + other.transform.gameObject.name);
            }
        }
    }
}
