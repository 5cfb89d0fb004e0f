/*
 * Drives a computer-controlled cat on a 2D plane through a small state machine that reads the
 * owning Cat's flags and its nearestCat and nearestPiece fields. Every 0.2 seconds, unless the cat
 * is on the arena edge or locked by an aiming coroutine, Update picks a desired heading through
 * MovementAI, TargetAI or RunToPieces. Every frame it then steers toward that heading, rotates the
 * body, sets the Rigidbody velocity and toggles the hand animators. attackTurner pauses decisions
 * for a short aim time and then attacks or fires an ultimate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Brain : MonoBehaviour
{
    public enum AIDifficulty                    // Enum that was used to determine how it will go about for different difficulties
    {
        Dumb,
        Easy,
        Normal,
        Hard,
        Hunter
    }

    public enum AIState                         // Enum of states that the AI can be in
    {
        Idle,
        Farming,
        Targetting
    }

    // Public Variables
    public float angle;
    public float movementDecisionRate;
    // Private Variables
    private float movementDecisionTimer;
    private float randomRun;
    private float stateTimer;
    private float horizontalMovement;
    private float verticalMovement;

    // Public Variables
    public bool isOnEdge;
    /// <summary>
    /// True while attackTurner waits out its aim time; Update makes no new decisions during that
    /// time.
    /// </summary>
    public bool isRotating;

    public AIDifficulty difficulty;             // Instance of the AIDifficulty which is used to set the whole AI's difficulty
    public AIState state;                       // Instance of the AIState that is needed for state machine

    /// <summary>
    /// direction is the heading actually moved along. It is eased toward newDirection, the desired
    /// heading that the AI methods choose. lastDirection keeps the last nonzero heading taken
    /// outside attacks and dashes.
    /// </summary>
    public Vector2 direction;
    public Vector2 newDirection;
    public Vector2 lastDirection;
    public Vector2 velocity;
    private Rigidbody rb;

    private Vector3 cross;

    private Cat ownerCat;                       // The owner of this brain 

    void Awake()
    {
        ownerCat = GetComponent<Cat>();
        rb = GetComponent<Rigidbody>();
        velocity = Vector2.zero;
        direction = Vector2.zero;
        lastDirection = Vector2.up;
    }

    void Start()
    {
        MovementAI();
    }

	void OnEnable()
	{
		isOnEdge = false;
		isRotating = false;
		state = AIState.Idle;
		direction = Vector2.right;
		cross = Vector3.zero;
		velocity = Vector2.zero;
		angle = 0;
		// Setting the timer to the threshold makes the MovementAI call below pick a fresh random
		// heading right away when the cat is re-enabled.
		movementDecisionTimer = movementDecisionRate;
		MovementAI();
	}
    void Update()
    {
        if (ownerCat.isDead)
        {
            return;
        }
        // Decisions pause while the edge check is reflecting the cat or an aim coroutine is
        // running. Steering and movement below still run every frame.
        if (!isOnEdge && !isRotating)
        {
            stateTimer += Time.deltaTime;
            if (stateTimer > .2f)
            {
                // Rage or invisibility forces Targetting. Nothing in this class switches the state
                // back before the next OnEnable.
                if (ownerCat.isRaging || ownerCat.isInvisible)
                {
                    state = AIState.Targetting;
                }
                stateTimer = 0;
                switch (state)
                {
                    case AIState.Idle:
                        {
                            MovementAI();
                            break;
                        }
                    case AIState.Targetting:
                        {
                            // With no nearest cat, as when raging or invisible forces this state,
                            // there is nothing to aim at.
                            if (ownerCat.nearestCat != null)
                                TargetAI(ownerCat.nearestCat.transform.position - ownerCat.transform.position);
                            if (ownerCat.isRaging || ownerCat.isInvisible)
                            {
                                // A timer above 0.2 makes the very next frame decide again, so a
                                // raging or invisible cat re-aims every frame.
                                stateTimer = 2;
                            }
                            break;
                        }
                    case AIState.Farming:
                        {
                            RunToPieces(ownerCat.nearestPiece - ownerCat.transform.position);
                            break;
                        }
                }
                // An idle cat with no heading clears the decision timer and runs MovementAI again,
                // which can still steer it away from a nearby cat.
                if (state == AIState.Idle && direction == Vector2.zero)
                {
                    movementDecisionTimer = 0;
                    MovementAI();
                }
            }
        }
        checkBoundries();


        if (newDirection != Vector2.zero)
        {
            if (!ownerCat.isAttacking || ownerCat.isRaging)
            {
                if (!ownerCat.isRaging)
                {
                    // Turns wider than 30 degrees are made gradually. Each frame, direction shifts
                    // sideways by the body's right vector divided by rotationSpeed, and the sign
                    // of the cross product picks the side. Narrower turns snap straight to
                    // newDirection. With rotationSpeed 10, each frame adds a tenth of a unit
                    // sideways before normalizing.
                    if (Vector2.Angle(direction, newDirection) > 30)
                    {
                        if (Vector3.Cross(direction, newDirection).z > 0)
                        {
                            direction -= (Vector2)ownerCat.body.right * (1 / ownerCat.rotationSpeed);
                        }
                        else
                        {
                            direction += (Vector2)ownerCat.body.right * (1 / ownerCat.rotationSpeed);
                        }
                    }
                    else
                    {
                        direction = newDirection;
                    }
                }
                else
                {
                    // A raging cat instead eases toward the target with Lerp, closing a share of
                    // the gap equal to the frame time.
                    direction = Vector2.Lerp(direction, newDirection, Time.deltaTime);
                }
            }
            // Vector2.Angle gives an unsigned 0 to 180 degrees, so a negative cross z (a clockwise
            // turn from up) becomes 360 minus the angle; 360 is then added, which Euler treats the
            // same. Heading right gives 90 with cross z -1, so 270 and then 630, which faces the
            // body right.
            cross = Vector3.Cross(Vector2.up, direction);
            angle = Vector2.Angle(Vector2.up, direction);

            if (cross.z < 0)
                angle = 360 - angle;
            angle += 360;
            // Spinning and the dash or double-punch ultimates keep control of the body's rotation,
            // so the AI leaves it unchanged.
            if (!ownerCat.isSpinning)
            {
                if (!ownerCat.isInDashUltimate && !ownerCat.isInDoublePunchUltimate)
                {
                    if (ownerCat.body.rotation.z != angle)
                    {
                        ownerCat.body.rotation = Quaternion.Euler(0, 0, angle);
                    }
                }
            }


        }
        else
        {
            direction = Vector2.zero;
        }
        direction.Normalize();

        if (direction != Vector2.zero)
        {
            // && binds tighter than ||, so this reads as (not attacking and not dashing) or
            // raging.
            if (!ownerCat.isAttacking && !ownerCat.isInDashUltimate || ownerCat.isRaging)
            {
                lastDirection = direction;
            }
        }
        // Spinning uses its own speed, and the dash and double-punch ultimates zero the velocity
        // the AI writes.
        if (ownerCat.isSpinning)
        {
            velocity = direction * ownerCat.spinMovementSpeed;
        }
        else
        {
            if (!ownerCat.isInDashUltimate && !ownerCat.isInDoublePunchUltimate)
            {
                velocity = direction * ownerCat.movementSpeed;
            }
            else
            {
                velocity = Vector2.zero;
            }
        }
        rb.velocity = velocity;

        if (ownerCat.isSpinning)
        {
            return;
        } else if (direction != Vector2.zero)
        {
            // Hand animators run only while the cat moves freely and can attack. Pushing,
            // attacking, ultimates, rage or standing still turn them off, and spinning returns
            // before this point and leaves them as they are.
            if (!ownerCat.isPlayingPushEffect && !ownerCat.isAttacking && !ownerCat.isInDashUltimate && !ownerCat.isInDoublePunchUltimate && !ownerCat.isRaging)
            {
                if (ownerCat.canAttack && !ownerCat.leftHandAnimator.enabled)
                {
                    ownerCat.leftHandAnimator.enabled = true;
                    ownerCat.rightHandAnimator.enabled = true;
                }
            }
            else
            {
                if (ownerCat.leftHandAnimator.enabled)
                {
                    ownerCat.leftHandAnimator.enabled = false;
                    ownerCat.rightHandAnimator.enabled = false;
                }
            }
        }
        else if (ownerCat.leftHandAnimator.enabled)
        {
            ownerCat.leftHandAnimator.enabled = false;
            ownerCat.rightHandAnimator.enabled = false;
        }
    }

    /// <summary>
    /// Acts only on a living nearest cat closer than 10 units; otherwise newDirection keeps its old
    /// value. The cat either heads toward the target and starts attackTurner with attacking on, or
    /// heads straight away, starts it with attacking off and rolls the defensive skills.
    /// Random.Range(0, 10) yields an integer from 0 to 9.
    /// </summary>
    public void TargetAI(Vector2 targetdirection)
    {
        if (ownerCat.nearestCat != null && !ownerCat.nearestCat.isDead && Vector2.Distance(ownerCat.nearestCat.transform.position, transform.position) < 10)
        {
            if (ownerCat.bodySize <= ownerCat.nearestCat.bodySize)
            {
                if (!ownerCat.isAttacking || ownerCat.isRaging)
                {
                    randomRun = Random.Range(0, 10);
                    // A cat no bigger than its target attacks on 0 to 6, seven chances in ten, and
                    // always when raging or spinning. An invisible cat below 100 health flees
                    // instead.
                    if (randomRun <= 6 || ownerCat.isRaging || ownerCat.isSpinning)
                    {
                        if (!ownerCat.isInvisible || (ownerCat.isInvisible && ownerCat.health >= 100))
                        {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(.2f, .5f), true));
                        }
                        else
                        {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(.2f, .5f), false));
                            CheckForHealthRegen();
                            CheckForSpeedBoost();
                            CheckForInvisible();
                        }
                    }
                    else
                    {
                        newDirection = -targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(.2f, .5f), false));
                        CheckForHealthRegen();
                        CheckForSpeedBoost();
                        CheckForInvisible();
                    }
                }
                else
                {
                    // While an attack is underway and the cat is not raging, it backs away rather
                    // than pressing on.
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(attackTurner(Random.Range(.2f, .5f), false));
                    CheckForHealthRegen();
                    CheckForSpeedBoost();
                    CheckForInvisible();
                }
            }
            else if (ownerCat.bodySize > ownerCat.nearestCat.bodySize)
            {
                if (!ownerCat.isAttacking || ownerCat.isRaging)
                {
                    randomRun = Random.Range(0, 10);
                    // A bigger cat flees only on 0 or 1, two chances in ten, and never while
                    // raging or spinning. An invisible cat at 100 health or more attacks even
                    // then. The bigger cat also aims longer, 0.4 to 0.8 seconds.
                    if (randomRun <= 1 && !ownerCat.isRaging && !ownerCat.isSpinning)
                    {
                        if (!ownerCat.isInvisible || (ownerCat.isInvisible && ownerCat.health < 100))
                        {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(.2f, .5f), false));
                            CheckForHealthRegen();
                            CheckForSpeedBoost();
                            CheckForInvisible();
                        }
                        else
                        {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(.4f, .8f), true));
                        }
                    }
                    else
                    {
                        newDirection = targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(.4f, .8f), true));
                    }
                }
                else
                {
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(attackTurner(Random.Range(.2f, .5f), false));
                    CheckForHealthRegen();
                    CheckForSpeedBoost();
                    CheckForInvisible();
                }
            }
        }
    }

    /// <summary>
    /// Each call adds one frame's Time.deltaTime rather than the time since the last call, so the
    /// random heading changes after enough calls, not after a fixed number of seconds.
    /// </summary>
    public void MovementAI()
    {
        movementDecisionTimer += Time.deltaTime;
        if (movementDecisionTimer > movementDecisionRate)
        {
            getNewPosition(false);
        }
        if (ownerCat.equippedSkin != null)
        {
            CheckForHealthRegen();
        }
        if (ownerCat.nearestCat != null)
        {
            // A cat within 10 units overrides the random heading with one pointing straight away
            // from it. On 0 to 2, three chances in ten, decisions are also locked for 1 to 1.5
            // seconds with no attack.
            if (Vector2.Distance(ownerCat.nearestCat.transform.position, transform.position) < 10)
            {
                newDirection = -(ownerCat.nearestCat.transform.position - ownerCat.transform.position);
                newDirection.Normalize();
                randomRun = Random.Range(0, 10);
                if (randomRun <= 2)
                {
                    StartCoroutine(attackTurner(Random.Range(1f, 1.5f), false));
                }

            }
        }


    }
    /// <summary>
    /// Random components in -1 to 1 give a heading normalized to unit length, so (0.3, -0.4)
    /// becomes (0.6, -0.8). turnBack reverses the current heading instead. Either way the decision
    /// timer restarts.
    /// </summary>
    public void getNewPosition(bool turnBack)
    {
        //Get random values assigned to  a new vector2 struct.
        //Assign a new direction value
        if (!turnBack)
        {
            horizontalMovement = Random.Range(-1.0f, 1.0f);
            verticalMovement = Random.Range(-1.0f, 1.0f);
            newDirection = new Vector2(horizontalMovement, verticalMovement);
        }
        else
        {
            newDirection = -direction;
        }
        newDirection.Normalize();
        movementDecisionTimer = 0;
    }

    public void RunToPieces(Vector2 pieceDirection)
    {
        movementDecisionTimer = 0;
        newDirection = pieceDirection;
        newDirection.Normalize();
    }

    /// <summary>
    /// Reflects the component that points out of GameManager's arena bounds, one axis per frame
    /// because of the else-if chain; past max_x with direction (0.6, 0.8), it becomes (-0.6, 0.8).
    /// isOnEdge pauses decisions, and stateTimer 1 makes Update decide again on the first frame
    /// back inside.
    /// </summary>
    void checkBoundries()
    {
        if (transform.position.x > GameManager.Instance.max_x_position)
        {
            direction = new Vector2(-Mathf.Abs(direction.x), direction.y);
            newDirection = direction;
            stateTimer = 1;
            isOnEdge = true;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position)
        {
            direction = new Vector2(Mathf.Abs(direction.x), direction.y);
            newDirection = direction;
            stateTimer = 1;
            isOnEdge = true;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position)
        {
            direction = new Vector2(direction.x, -Mathf.Abs(direction.y));
            newDirection = direction;
            stateTimer = 1;
            isOnEdge = true;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position)
        {
            direction = new Vector2(direction.x, Mathf.Abs(direction.y));
            newDirection = direction;
            stateTimer = 1;
            isOnEdge = true;
        }
        else
        {
            isOnEdge = false;
        }
    }

    /// <summary>
    /// isRotating blocks Update's decisions for aimTime seconds. After that, an attacking turn on 0
    /// to 3, four chances in ten, fires the ultimate for the listed skill types when it is
    /// available. A normal attack follows if the cat is free to attack.
    /// </summary>
    IEnumerator attackTurner(float aimTime, bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (isAttacking)
        {
            if (!ownerCat.isDead)
            {
                int randomValue = Random.Range(0, 10);
                if (randomValue < 4)
                {
                    if (ownerCat.canUseUltimate && !ownerCat.isPlayingHealthAnim && !ownerCat.isDead)
                    {
                        if (ownerCat.equippedSkin.skillType == SkinController.SkillType.RAGE || ownerCat.equippedSkin.skillType == SkinController.SkillType.SPIN ||
                            ownerCat.equippedSkin.skillType == SkinController.SkillType.DOUBLE_PUNCH || ownerCat.equippedSkin.skillType == SkinController.SkillType.DASH ||
                            ownerCat.equippedSkin.skillType == SkinController.SkillType.ARMOR || ownerCat.equippedSkin.skillType == SkinController.SkillType.MEGA_PUNCH)
                        {
                            ownerCat.Ultimate();
                        }
                    }
                }
                if (!ownerCat.isAttacking && !ownerCat.isRaging && !ownerCat.isSpinning && ownerCat.canAttack && !ownerCat.isDead && !ownerCat.isInvisible)
                {
                    ownerCat.Attack();
                }
                // Can attack a second time in the same call, once a nearest cat is still there.
                if (ownerCat.isInvisible && ownerCat.invisibleTimer > 1 && ownerCat.nearestCat != null && Vector2.Distance(ownerCat.nearestCat.transform.position, transform.position) < 5)
                {
                    ownerCat.Attack();
                }
            }
        }


    }

    /// <summary>
    /// Each helper fires the ultimate for its own skill type on 0 to 2, three chances in ten.
    /// Health regen also needs health below maxHealth.
    /// </summary>
    void CheckForHealthRegen()
    {
        if (ownerCat.equippedSkin.skillType == SkinController.SkillType.HEALTH)
        {
            randomRun = Random.Range(0, 10);
            if (randomRun < 3 && ownerCat.health < ownerCat.maxHealth)
            {
                ownerCat.Ultimate();
            }
        }
    }
    void CheckForSpeedBoost()
    {
        if (ownerCat.equippedSkin.skillType == SkinController.SkillType.SPEED)
        {
            randomRun = Random.Range(0, 10);
            if (randomRun < 3)
            {
                ownerCat.Ultimate();
            }
        }
    }
    void CheckForInvisible()
    {
        if (ownerCat.equippedSkin.skillType == SkinController.SkillType.INVISIBLE)
        {
            randomRun = Random.Range(0, 10);
            if (randomRun < 3)
            {
                ownerCat.Ultimate();
            }
        }
    }
}
