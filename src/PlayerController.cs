/*
 * Drives the player's cat from the on-screen joystick each frame. MovementInput turns the axes
 * into a direction and a velocity, then Update turns the stored directions into body and arrow
 * rotations, applies the velocity to the Rigidbody and toggles the hand animators. It also keeps
 * the ultimate button's fill, color and glow loop in step with the cat's ultimate value. OnEnable
 * resets all of this for a new run, and getPreviousLevel restores saved progress onto the cat.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CnControls;

public class PlayerController : MonoBehaviour
{

	/// <summary>
	/// Set by the first Awake; a second PlayerController destroys only its own component.
	/// </summary>
	public static PlayerController Instance;

	[SerializeField]
	public float minZoomValue;

	[SerializeField]
	public float initialZoomFactor;

	public float maxDirectionMagnitude;

	public float directionMagnitude;

	public Camera gameCamera;
	
	public Cat playerCat;

	float rotateSpeed = 5f;
	public bool isStartingFromRevive = false;

    Rigidbody rb;

    float angle = 0f;
    float angleArrow = 0f;
    float horizontalMovement;
    float verticalMovement;

    public Vector3 mouseToWorldPosition;
    public Vector2 velocity;
    public Vector2 direction;

	public Vector2 lastDirection;

    public Vector2 arrowDirection;

    public TextMesh deadText;

    Vector3 cross = Vector3.zero;
    Vector3 crossArrow = Vector3.zero;

    public Color lowAlphaWhite;
	public Image ultimateButtonImage;
	public Image ultimateButtonGlowImage;
    public Image ultimateCooldownImage;

    public Image levelBar;
	public Button ultimateButton;

	public Text combo;
	public Text comboText;
	public Text levelText;
    public RectTransform comboRect;
    public RectTransform comboTextRect;

    public GameObject arrowParent;

    Tweener ultimateGlowTween;
    Color tempColor;

    public int maxComboCount = 0;

    void Awake()
	{
        rb = GetComponent<Rigidbody>();

        if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
		}

        deadText.GetComponent<MeshRenderer>().sortingOrder = 10;
	}

	// Use this for initialization
	private void OnEnable()
	{
        deadText.gameObject.SetActive(false);

        horizontalMovement = 0;
        verticalMovement = 0;
        // Facing starts downward; with the offsets below this gives a body angle of 540, which is
        // a 180 rotation, and an arrow angle of 360.
        lastDirection = Vector2.down;
        arrowDirection = Vector2.down;

        cross = Vector3.zero;
        velocity = Vector2.zero;
        angle = 0f;
        
        combo.gameObject.SetActive(false);
        comboText.gameObject.SetActive(false);

        // The level label and bar restart at level 1, empty.
        levelText.text = "等级 1";
        levelBar.fillAmount = 0f;

        ultimateButtonImage.sprite = playerCat.equippedSkin.skillIcon;
        ultimateButtonGlowImage.sprite = playerCat.equippedSkin.skillGlowIcon;

        // The old glow loop is killed before a new one starts, so two fades never drive the same
        // alpha.
        if (ultimateGlowTween != null)
        {
            if (ultimateGlowTween.IsPlaying())
            {
                ultimateGlowTween.Kill();
            }
        }

        tempColor = ultimateButtonGlowImage.color;
        tempColor.a = 0f;
        ultimateButtonGlowImage.color = tempColor;
        // Alpha starts at 0 and fades to 1 over 0.8 s, back and forth without end (-1 loops).
        ultimateGlowTween = ultimateButtonGlowImage.DOFade(1f, 0.8f).SetLoops(-1, LoopType.Yoyo);

        GameManager.Instance.playerboardComboText.text = "0";
    }

    void Update()
	{
        // Once the cat is dead nothing below runs, so survival time stops counting.
        if (playerCat.isDead) return;

        GameManager.Instance.playerDieTime += Time.deltaTime;

        MovementInput();

        // Vector2.Angle gives 0 to 180 without a sign, and the cross product's z equals
        // lastDirection.y, so a downward direction is moved into the 180 to 360 range: (0,-1)
        // gives 90, then 270.
        cross = Vector3.Cross(Vector2.right, lastDirection);
        angle = Vector2.Angle(Vector2.right, lastDirection);

        if (cross.z < 0)
        {
            angle = (360f - angle);
            
        }
        // The body gets a 270 offset, so facing up (0,1) gives 90 + 270 = 360.
        angle = angle + 270f;

        crossArrow = Vector3.Cross(Vector2.right, arrowDirection);
        angleArrow = Vector2.Angle(Vector2.right, arrowDirection);
        if (crossArrow.z < 0)
        {
            angleArrow = (360f - angleArrow);
            
        }
        // The arrow gets a 90 offset instead, so it sits 180 degrees from the body for the same
        // direction; facing up gives 180.
        angleArrow = angleArrow + 90f;

        
        // Spins, the dash ultimate and the ground attack leave the body's rotation to themselves.
        if (!playerCat.isSpinning && !playerCat.isInDashUltimate && !playerCat.isPlayingGroundAttack)
        {
            if (playerCat.body.rotation.z != angle)
            {
                playerCat.body.rotation = Quaternion.Euler(0, 0, angle);
            }
        }

        if (arrowParent.transform.rotation.z != angleArrow)
        {
            arrowParent.transform.rotation = Quaternion.Euler(0, 0, angleArrow);
        }
        

        rb.velocity = velocity;

        // Moving turns the hand animators on when the cat can attack and is neither pushed nor
        // attacking. Being pushed or attacking while moving, or standing still, turns them off.
        // Spinning leaves them as they are.
        if (!playerCat.isSpinning)
        {
            if (direction != Vector2.zero)
            {
                if (!playerCat.isPlayingPushEffect && !playerCat.isAttacking)
                {
                    if (playerCat.canAttack)
                    {
                        if (!playerCat.leftHandAnimator.enabled)
                        {
                            playerCat.leftHandAnimator.enabled = true;
                            playerCat.rightHandAnimator.enabled = true;
                        }
                    }
                }
                else
                {
                    if (playerCat.leftHandAnimator.enabled)
                    {

                        playerCat.leftHandAnimator.enabled = false;
                        playerCat.rightHandAnimator.enabled = false;
                    }
                }
            }
            else
            {
                if (playerCat.leftHandAnimator.enabled)
                {
                    
                    playerCat.leftHandAnimator.enabled = false;
                    playerCat.rightHandAnimator.enabled = false;
                }
            }
            
        }

        // Image.fillAmount clamps to 0..1, so the button counts as ready once the ultimate value
        // reaches 1 or more.
        ultimateCooldownImage.fillAmount = playerCat.ultimateValue;

        if (ultimateCooldownImage.fillAmount != 1f)
        {
            ultimateButtonImage.color = Color.gray;
            
            if (ultimateGlowTween != null)
            {
                if (ultimateGlowTween.IsPlaying())
                {
                    ultimateGlowTween.Kill();
                    tempColor = ultimateButtonGlowImage.color;
                    tempColor.a = 0f;
                    ultimateButtonGlowImage.color = tempColor;
                }
            }
        }
        else
        {
            // A HEALTH skill keeps whatever color it had, such as the gray set while charging.
            if (playerCat.equippedSkin.skillType != SkinController.SkillType.HEALTH)
            {
                ultimateButtonImage.color = Color.white;
            }
            
            // Restarts the glow loop after it was killed while charging.
            if (!ultimateGlowTween.IsPlaying())
            {
                tempColor = ultimateButtonGlowImage.color;
                tempColor.a = 0f;
                ultimateButtonGlowImage.color = tempColor;
                ultimateGlowTween = ultimateButtonGlowImage.DOFade(1f, 0.8f).SetLoops(-1, LoopType.Yoyo);
            }            
        }
    }

	void MovementInput()
	{
        horizontalMovement = CnInputManager.GetAxisRaw("Horizontal");
        verticalMovement = CnInputManager.GetAxisRaw("Vertical");

        if (playerCat.isRaging)
        {
            // While raging, turning is smoothed: direction eases toward the unit input at deltaTime * 5
            // per frame, so a reversal or a stop takes several frames.
            direction = Vector2.Lerp(direction, new Vector2(horizontalMovement, verticalMovement).normalized, Time.deltaTime * rotateSpeed);
        }
        else
        {
            direction = new Vector2(horizontalMovement, verticalMovement);
        }


        // A zero vector stays zero. Diagonal input becomes as fast as straight input. The eased
        // direction while raging keeps its length, so it can slow down and pass through zero.
        if (!playerCat.isRaging) direction.Normalize();

		if (direction != Vector2.zero)
        {
			// The arrow follows any nonzero input, even when the states below zero the direction.
			arrowDirection = direction;
        }

        if (playerCat.isInDashUltimate || playerCat.isInDoublePunchUltimate || playerCat.isPlayingGroundAttack) direction = Vector2.zero;

        // && binds before ||, so movement is free unless the cat attacks or dashes, and a raging
        // cat always moves freely.
        if (!playerCat.isAttacking && !playerCat.isInDashUltimate || playerCat.isRaging) // free move
        {
            // update last dir only if not zero, else will avoid 0 dir vector
            if (direction != Vector2.zero)
            {
                lastDirection = direction;
            }
            
			if (playerCat.isSpinning)
				velocity = direction * playerCat.spinMovementSpeed;
			else
				velocity = direction * playerCat.movementSpeed;
        }
        else if (direction == Vector2.zero)
        {
            // With no input the velocity is zero, so the cat stops.
            if (playerCat.isSpinning)
                velocity = direction * playerCat.spinMovementSpeed;
            else
                velocity = direction * playerCat.movementSpeed;
        }
        else // disable move
        {
			// When attacking with input and not raging, the cat keeps going along lastDirection at
			// full speed whatever the stick says: facing up and pushing right while attacking
			// still moves up.
			if (playerCat.isSpinning)
				velocity = lastDirection * playerCat.spinMovementSpeed;
			else
				velocity = lastDirection * playerCat.movementSpeed;
        }
    }

	
	/// <summary>
	/// Fields are set first and health is refilled to the new maximum, so UpdateBody and
	/// UpdateHealth see the new values.
	/// </summary>
	public void getPreviousLevel(int score, float bodySize, float maxHealth, int currentLevel)
    {
        playerCat.score = score;
        playerCat.bodySize = bodySize;
        playerCat.maxHealth = maxHealth;
        playerCat.health = maxHealth;
        playerCat.currentLevel = currentLevel;
        levelText.text = "等级 " + currentLevel.ToString("0");

        playerCat.UpdateBody();
        playerCat.UpdateHealth();
	}

}
