/*
 * Runs one fighter in the arena: the player's, or a computer's when a Brain sits on the same
 * object. Each frame, Update refreshes the nearest rival, updates the Brain's state for computer
 * cats, and applies dash and lunge movement and spin rotation. Attack and Ultimate start
 * coroutines that toggle the flags other methods read, such as the fist colliders, isAttacking,
 * canAttack and the skill flags. TakeDamage leads either to PushEffect or to Die, which drops
 * pieces, credits the attacker and deactivates the cat. gainScore and GainUltimateValue grow
 * levels and charge the ultimate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fighter: the player's (the one without a Brain) or a computer's. It keeps its nearest rival
/// and piece, punches, takes damage and pushes, grows a level per whole point of score and fires
/// its equipped skin's ultimate once fully charged.
/// </summary>
public class Cat : MonoBehaviour
{
    public string catName;

    /// <summary>
    /// Once set, Update and TakeDamage do nothing.
    /// </summary>
    public bool isDead;
    public bool isSpinning;
    public bool isRaging;
    public bool hasArmor;
    public bool isInvisible;
    public bool isInDashUltimate;
    public bool isInDoublePunchUltimate;
    public bool isPlayingGroundAttack;
    public bool isPlayingPushEffect;
    public bool isPlayingHealthAnim;
    public bool isAttacking;
    public bool isMovingPunch;
    /// <summary>
    /// Together with isAttacking, this gates Attack. AttackRoutine clears it and restores it after
    /// the cooldown.
    /// </summary>
    public bool canAttack = true;
    /// <summary>
    /// Set by GainUltimateValue at full charge and cleared by Ultimate.
    /// </summary>
    public bool canUseUltimate;

    public ParticleSystem armorHitParticle;
    public ParticleSystem armorHitParticle2;

    /// <summary>
    /// Scales the transform and how far this cat pushes the cats it hits.
    /// </summary>
    public float bodySize = 1f;
    public float movementSpeed = 5f;
    public float spinMovementSpeed = 7f;
    public float rotationSpeed = 5f;
    public float health = 100f;
    public float maxHealth = 100f;
    /// <summary>
    /// Charge from 0 to 1.
    /// </summary>
    public float ultimateValue;
    /// <summary>
    /// Counts seconds while invisible and is zeroed whenever INVISIBLE turns on or off.
    /// </summary>
    public float invisibleTimer;
    public float score;
    public int currentLevel = 1;
    public int killCount;

    public SkinController equippedSkin;
    public Transform body;                      // Faces along its up axis; the fists sit under it
    public Animator leftHandAnimator;
    public Animator rightHandAnimator;
    public Image healthBar;
    public Punch[] punches;
    public GameObject groundAttack;             // Child holding the GroundAttackCollider, inactive until used

    public Cat nearestCat;
    /// <summary>
    /// Refreshed only for computer cats.
    /// </summary>
    public Vector3 nearestPiece;

    // Tuning
    public float baseDamage = 25f;              // Health lost per unit of damage and hit
    public float punchTime = 0.3f;              // Fists are out this long
    public float punchLungeSpeed = 10f;
    public float attackCooldown = 0.4f;
    /// <summary>
    /// A push moves pushSpeed × pusher size × force units per second for pushTime, so a size-1
    /// pusher at force 1 moves the target 6 × 0.25 = 1.5 units.
    /// </summary>
    public float pushSpeed = 6f;
    public float pushTime = 0.25f;
    public float killScore = 1f;
    public int dropCount = 3;                   // Pieces dropped where a cat dies
    /// <summary>
    /// Ten steps of 0.1 fill the charge, with GainUltimateValue snapping the last one to exactly 1.
    /// </summary>
    public float ultimateStep = 0.1f;           // Charge per piece
    public float ultimateTime = 3f;
    public float shortUltimateTime = 0.5f;      // Dash, heal and ground attack
    public float dashSpeed = 15f;
    /// <summary>
    /// For example, speed 5 becomes 7.5 during SPEED and returns to 5 afterwards.
    /// </summary>
    public float speedBoost = 1.5f;
    public float megaPunchScale = 2f;
    public float spinDegreesPerSecond = 720f;
    public float bodySizeStep = 0.1f;
    public float maxHealthStep = 10f;
    public float comboTime = 3f;                // Kills within this many seconds of the last make a combo

    /// <summary>
    /// Null for the player's cat, which is how every method here tells the player apart.
    /// </summary>
    Brain brain;
    int comboCount;
    float lastKillTime;

    void Awake()
    {
        // The Brain must already be on the object when the cat first activates.
        brain = GetComponent<Brain>();
    }

    void OnEnable()
    {
        // Checked first so that re-enabling the cat does not add it to AIManager's list twice.
        if (!AIManager.Instance.cats.Contains(this))
        {
            AIManager.Instance.cats.Add(this);
        }
        List<SkinController> skins = GameManager.Instance.skinsList;
        if (brain == null)
        {
            // The player wears the saved equipped skin, or the default card if no name matches.
            equippedSkin = skins.Find(skin => skin.skinName == SaveManager.Instance.state.equippedSkinName);
            if (equippedSkin == null)
            {
                equippedSkin = skins.Find(skin => skin.isDefaultSkin);
            }
        }
        else
        {
            // A computer cat picks any card at random; Range with ints excludes Count.
            equippedSkin = skins[UnityEngine.Random.Range(0, skins.Count)];
        }
    }

    void Update()
    {
        if (isDead) return;

        nearestCat = AIManager.Instance.requestClosestCat(transform.position, catName, true);
        if (isInvisible)
        {
            invisibleTimer += Time.deltaTime;
        }
        if (isSpinning)
        {
            // Angle set from total time rather than stepped, turning 720° a second, which is two
            // turns.
            body.rotation = Quaternion.Euler(0, 0, Time.time * spinDegreesPerSecond);
        }
        if (isInDashUltimate)
        {
            // At 15 units a second over the 0.5 s short ultimate, a dash covers about 7.5 units.
            transform.position += body.up * (dashSpeed * Time.deltaTime);
        }
        // A punch lunges forward until it lands.
        if (isMovingPunch)
        {
            // At 10 units a second over the 0.3 s punchTime, a lunge covers up to 3 units.
            transform.position += body.up * (punchLungeSpeed * Time.deltaTime);
        }

        if (brain != null)
        {
            nearestPiece = AIManager.Instance.requestClosestBoostPiece(transform.position);
            // Targets a living rival within 10 units. Otherwise it farms while any piece is
            // active, and idles when none is.
            if (nearestCat != null && !nearestCat.isDead && Vector3.Distance(nearestCat.transform.position, transform.position) < 10)
            {
                brain.state = Brain.AIState.Targetting;
            }
            else
            {
                brain.state = PoolManager.Instance.activeList.Count > 0 ? Brain.AIState.Farming : Brain.AIState.Idle;
            }
        }
        else if (comboCount > 0 && Time.time - lastKillTime > comboTime)
        {
            // For the player only, the combo lapses 3 s after the last kill and its labels hide.
            comboCount = 0;
            PlayerController.Instance.combo.gameObject.SetActive(false);
            PlayerController.Instance.comboText.gameObject.SetActive(false);
        }
    }

    public void Attack()
    {
        // Presses during a punch or its cooldown are dropped, not queued.
        if (!canAttack || isAttacking) return;
        StartCoroutine(AttackRoutine());
    }

    /// <summary>
    /// Fists stay out for 0.3 s, then a 0.4 s cooldown follows, so punches start at most every 0.7
    /// s.
    /// </summary>
    IEnumerator AttackRoutine()
    {
        isAttacking = true;
        isMovingPunch = true;
        canAttack = false;
        SetFists(true);
        yield return new WaitForSeconds(punchTime);
        // Spinning and raging keep the fists out.
        SetFists(isSpinning || isRaging);
        isAttacking = false;
        isMovingPunch = false;
        yield return new WaitForSeconds(attackCooldown);
        canAttack = true;
    }

    void SetFists(bool on)
    {
        foreach (Punch punch in punches)
        {
            if (on)
            {
                // Only when the fists come out is each Punch's list reset, so every punch starts
                // fresh.
                punch.ResetList();
            }
            punch.GetComponent<Collider>().enabled = on;
        }
    }

    public void TakeDamage(Cat attacker, string attackerName, float damage, int hitCount)
    {
        if (isDead) return;

        // For example, damage 1 with 2 hits costs 2 × 25 = 50 health, so two such blows knock out
        // a cat with 100 health.
        health -= damage * hitCount * baseDamage;
        UpdateHealth();
        if (health <= 0)
        {
            Die(attacker, attackerName);
            return;
        }
        // Only a surviving cat is pushed, away from the attacker and scaled by the attacker's
        // size.
        StartCoroutine(PushEffect(attacker.transform.position, attacker.bodySize, 1.0f));
    }

    void Die(Cat attacker, string attackerName)
    {
        // Set first so that hits arriving later return early in TakeDamage.
        isDead = true;
        health = 0;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        // Drops up to three pieces within ±1 of the body; Spawn places none once every piece is
        // out.
        for (int i = 0; i < dropCount; i++)
        {
            PoolManager.Instance.Spawn(transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0));
        }

        attacker.killCount++;
        attacker.gainScore(killScore);
        // Only the player's kills count toward the saved total and the combo.
        if (attacker.brain == null)
        {
            SaveManager.Instance.AddTotalKillCount(1);
            attacker.CountCombo();
        }
        // Only the player's own death shows the killer's name.
        if (brain == null)
        {
            PlayerController.Instance.deadText.text = attackerName;
            PlayerController.Instance.deadText.gameObject.SetActive(true);
        }
        gameObject.SetActive(false);
    }

    void CountCombo()
    {
        // A kill within 3 s of the previous one adds to the combo, otherwise it restarts at 1.
        // Kills at 10 s, 12 s and 16 s give 1, 2, 1.
        comboCount = comboCount > 0 && Time.time - lastKillTime <= comboTime ? comboCount + 1 : 1;
        lastKillTime = Time.time;
        PlayerController player = PlayerController.Instance;
        // The combo label appears from the second kill on, but the board text is updated on every
        // kill.
        if (comboCount > 1)
        {
            player.combo.text = comboCount.ToString();
            player.combo.gameObject.SetActive(true);
            player.comboText.gameObject.SetActive(true);
        }
        GameManager.Instance.playerboardComboText.text = comboCount.ToString();
        player.maxComboCount = Math.Max(player.maxComboCount, comboCount);
    }

    /// <summary>
    /// Moves the cat away from <paramref name="from"/> for pushTime; a bigger pusher and force push
    /// farther.
    /// </summary>
    public IEnumerator PushEffect(Vector3 from, float pusherSize, float force)
    {
        isPlayingPushEffect = true;
        Vector3 away = transform.position - from;
        // Flattened so the push stays in the arena plane.
        away.z = 0;
        away.Normalize();
        // Runs for about 0.25 s of frames, roughly eight at 30 fps.
        for (float t = 0; t < pushTime; t += Time.deltaTime)
        {
            transform.position += away * (pushSpeed * pusherSize * force * Time.deltaTime);
            yield return null;
        }
        isPlayingPushEffect = false;
    }

    /// <summary>
    /// Level 1 holds scores below 1, and each whole point after it is one more level.
    /// </summary>
    public void gainScore(float amount)
    {
        score += amount;
        // The small margin keeps ten steps of 0.1 from summing just below a whole point.
        while ((int)(score + 0.001f) + 1 > currentLevel)
        {
            // Can climb several levels in one call: going from score 0 to 2.5 loops twice to reach
            // level 3. Each level adds 0.1 to body size and 10 to max health.
            currentLevel++;
            bodySize += bodySizeStep;
            maxHealth += maxHealthStep;
            UpdateBody();
            UpdateHealth();
            if (brain == null)
            {
                PlayerController.Instance.levelText.text = "等级 " + currentLevel.ToString("0");
            }
        }
        if (brain == null)
        {
            // The part of the score above the level's start, so a score of 1.4 at level 2 fills
            // 0.4. Max keeps the fill from going negative when the score sits just below a whole
            // point.
            PlayerController.Instance.levelBar.fillAmount = Math.Max(0f, score - (currentLevel - 1));
        }
    }

    public void GainUltimateValue()
    {
        // Snaps to exactly 1 within 0.001 of full, so the exact comparison below holds after ten
        // steps of 0.1, and the charge never exceeds 1.
        ultimateValue = ultimateValue + ultimateStep >= 0.999f ? 1f : ultimateValue + ultimateStep;
        canUseUltimate = ultimateValue == 1f;
    }

    public void Ultimate()
    {
        // Charge is cleared before the routine starts, so a second press cannot fire it twice.
        if (!canUseUltimate) return;
        canUseUltimate = false;
        ultimateValue = 0;
        StartCoroutine(UltimateRoutine(equippedSkin.skillType));
    }

    IEnumerator UltimateRoutine(SkinController.SkillType skill)
    {
        SetSkill(skill, true);
        if (skill == SkinController.SkillType.DOUBLE_PUNCH || skill == SkinController.SkillType.MEGA_PUNCH)
        {
            // One punch, thrown as soon as the cat can punch.
            yield return new WaitWhile(() => !canAttack);
            Attack();
            // Waits until the punch ends, so MEGA_PUNCH's enlarged fists last for the whole punch.
            yield return new WaitWhile(() => isAttacking);
        }
        else if (skill == SkinController.SkillType.DASH || skill == SkinController.SkillType.HEALTH || skill == SkinController.SkillType.GROUND_ATTACK)
        {
            // These three skills last 0.5 s. SPEED, SPIN, RAGE, ARMOR and INVISIBLE fall through
            // to the 3 s case.
            yield return new WaitForSeconds(shortUltimateTime);
        }
        else
        {
            yield return new WaitForSeconds(ultimateTime);
        }
        SetSkill(skill, false);
    }

    void SetSkill(SkinController.SkillType skill, bool on)
    {
        switch (skill)
        {
            case SkinController.SkillType.SPEED:
                movementSpeed = on ? movementSpeed * speedBoost : movementSpeed / speedBoost;
                break;
            case SkinController.SkillType.HEALTH:
                isPlayingHealthAnim = on;
                if (on)
                {
                    // Health refills only when the skill starts.
                    health = maxHealth;
                    UpdateHealth();
                }
                break;
            case SkinController.SkillType.SPIN:
                isSpinning = on;
                // Fists stay out if RAGE is still running, and the RAGE case below does the same
                // for SPIN.
                SetFists(on || isRaging);
                break;
            case SkinController.SkillType.RAGE:
                isRaging = on;
                SetFists(on || isSpinning);
                break;
            case SkinController.SkillType.DASH:
                isInDashUltimate = on;
                break;
            case SkinController.SkillType.DOUBLE_PUNCH:
                isInDoublePunchUltimate = on;
                break;
            case SkinController.SkillType.ARMOR:
                hasArmor = on;
                break;
            case SkinController.SkillType.MEGA_PUNCH:
                foreach (Punch punch in punches)
                {
                    // Doubled on start and halved on end, which restores the fists' original
                    // scale.
                    punch.transform.localScale = on ? punch.transform.localScale * megaPunchScale : punch.transform.localScale / megaPunchScale;
                }
                break;
            case SkinController.SkillType.INVISIBLE:
                isInvisible = on;
                invisibleTimer = 0;
                break;
            case SkinController.SkillType.GROUND_ATTACK:
                isPlayingGroundAttack = on;
                groundAttack.SetActive(on);
                break;
        }
    }

    public void UpdateBody()
    {
        // z stays at 1, so only the arena plane grows.
        transform.localScale = new Vector3(bodySize, bodySize, 1f);
    }

    public void UpdateHealth()
    {
        // For example, 60 health out of 110 fills about 0.55 of the bar.
        healthBar.fillAmount = health / maxHealth;
    }
}
