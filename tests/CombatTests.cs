/*
 * Drives combat, ultimate skills, the computer cat's Brain and the boost-piece pool through the
 * World helper. Each test builds a scene with World.Still and World.Rival, places cats by writing
 * transform positions, and calls game methods such as Attack, Ultimate, TakeDamage and
 * PoolManager.Spawn. It then moves time forward with World.Run, using World.Frame as the smallest
 * step, and asserts on the cats' public fields. The singletons PoolManager, AIManager, SaveManager
 * and GameManager are read between steps, so the asserts also check the state those managers hold.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CombatTests
{
    // After the first frame the player faces down, so its left fist is at (0.35, -0.6); the rival is
    // put where only that fist reaches it.
    static Cat Facing(out Cat rival)
    {
        Cat player = World.Still();
        rival = World.Rival();
        // Diagonally below and to the right of the player, 1.27 from its centre.
        rival.transform.position = new Vector3(0.9f, -0.9f, 0);
        return player;
    }

    [Fact]
    public void APunchHurtsARivalOncePerPunchAndPushesIt()
    {
        Cat player = Facing(out Cat rival);
        player.Attack();
        World.Run(0.1f);
        // One punch takes 25 from the full 100, and the bar shows 75 / 100 = 0.75.
        Assert.Equal(75f, rival.health);
        Assert.Equal(0.75f, rival.healthBar.fillAmount);
        Assert.True(rival.isPlayingPushEffect);
        World.Run(0.1f);
        // The push moves the rival farther than 1.6 from the player within the next 0.1 s.
        Assert.True(Vector3.Distance(rival.transform.position, player.transform.position) > 1.6f);

        rival.transform.position = new Vector3(0.9f, -0.9f, 0);
        // The rival is put back while the same punch is still under way; health stays 75, so one
        // punch hurts a rival only once.
        World.Run(World.Frame);
        Assert.Equal(75f, rival.health);
        World.Run(0.2f);
        Assert.False(rival.isPlayingPushEffect);
        // 0.4 s after Attack, the push effect has ended and the fist's collider is off.
        Assert.False(player.punches[0].GetComponent<Collider>().enabled);
        World.Run(0.5f);
        rival.transform.position = new Vector3(0.9f, -0.9f, 0);
        player.Attack();
        World.Run(0.1f);
        // A new Attack after the pause counts again: 75 - 25 = 50.
        Assert.Equal(50f, rival.health);

        // Spinning, the player faces up (no spin speed) and the same fist hits the rival again within the punch.
        player.isSpinning = true;
        player.spinDegreesPerSecond = 0;
        // This mirrors the first spot through the player's centre, which is where the same fist
        // sits once the player faces up.
        rival.transform.position = new Vector3(-0.9f, 0.9f, 0);
        World.Run(2 * World.Frame);
        // 50 - 25 = 25, after only two frames of spinning.
        Assert.Equal(25f, rival.health);
    }

    [Fact]
    public void ArmorSpinAndAMeetingFistTurnAHitIntoAPush()
    {
        Cat player = Facing(out Cat rival);
        rival.hasArmor = true;
        player.Attack();
        World.Run(0.1f);
        // With armor the hit does no damage, but both armor particles play and the rival is still
        // pushed.
        Assert.Equal(100f, rival.health);
        Assert.True(rival.armorHitParticle.IsAlive(true) && rival.armorHitParticle2.IsAlive(true));
        Assert.True(rival.isPlayingPushEffect);

        rival.hasArmor = false;
        rival.isSpinning = true;
        // Waits out the earlier punch before the next one.
        World.Run(1f);
        rival.transform.position = new Vector3(0.9f, -0.9f, 0);
        player.Attack();
        World.Run(0.1f);
        Assert.Equal(100f, rival.health);
        // A spinning rival takes no damage from the punch and is still pushed.
        Assert.True(rival.isPlayingPushEffect);

        // Facing up below the player, only the rival's fists meet the player's: each cat is pushed, neither is hurt.
        rival.isSpinning = false;
        World.Run(1f);
        // Spinning left the rival's body turned, so the rotation is reset to face up before
        // placing it.
        rival.body.rotation = Quaternion.identity;
        rival.transform.position = new Vector3(0.35f, -1.6f, 0);
        rival.Attack();
        player.Attack();
        World.Run(2 * World.Frame);
        Assert.True(rival.isPlayingPushEffect && player.isPlayingPushEffect);
        Assert.True(rival.health == 100f && player.health == 100f);
    }

    [Fact]
    public void DoublePunchCountsTwice()
    {
        Cat player = Facing(out Cat rival);
        player.isInDoublePunchUltimate = true;
        player.Attack();
        World.Run(0.1f);
        // One punch of 25 counts twice: 100 - 50.
        Assert.Equal(50f, rival.health);
    }

    [Fact]
    public void GroundAttackHitsEachRivalInReachOncePerUse()
    {
        Cat player = World.Still();
        Cat near = World.Rival(), far = World.Rival("Luna");
        // The near rival is sqrt(5), about 2.24, from the player; the far one is 4 away.
        near.transform.position = new Vector3(2, 1, 0);
        far.transform.position = new Vector3(4, 0, 0);
        player.groundAttack.SetActive(true);
        World.Run(0.2f);
        // 0.2 s of an active ground attack takes 37.5 once, although many frames pass; the far
        // rival is out of reach.
        Assert.Equal(62.5f, near.health);
        Assert.Equal(100f, far.health);
        player.groundAttack.SetActive(false);
        near.transform.position = new Vector3(2, 1, 0);
        World.Run(World.Frame);
        player.groundAttack.SetActive(true);
        // Turning the ground attack off and on again starts a new use, which hits again: 62.5 -
        // 37.5 = 25.
        World.Run(World.Frame);
        Assert.Equal(25f, near.health);

        // Spinning, the same use hits a rival again when it comes back.
        player.isSpinning = true;
        // Moves the near rival out of reach for one frame, so its return counts as coming back.
        near.transform.position = new Vector3(10, 0, 0);
        World.Run(World.Frame);
        near.transform.position = new Vector3(2, 1, 0);
        World.Run(World.Frame);
        // A second hit in the same use takes the last 25, below the 37.5 per hit.
        Assert.True(near.isDead);
    }

    [Fact]
    public void AKillDropsPiecesAndCounts()
    {
        Cat player = Facing(out Cat rival);
        // 20 is below the 25 of one punch, so this punch kills.
        rival.health = 20;
        Vector3 fell = rival.transform.position;
        player.Attack();
        World.Run(0.1f);
        Assert.True(rival.isDead);
        Assert.False(rival.gameObject.activeSelf);
        Assert.Equal(3, PoolManager.Instance.activeList.Count);
        // The kill drops 3 pieces, each within 1.5 of where the rival stood.
        Assert.All(PoolManager.Instance.activeList, piece => Assert.InRange(Vector3.Distance(piece.position, fell), 0, 1.5f));
        Assert.Equal(1, player.killCount);
        // A single kill raises the killer's level from 1 to 2 and adds 1 to the saved total.
        Assert.Equal(2, player.currentLevel);
        Assert.Equal(1, SaveManager.Instance.state.totalKillCount);

        // Damaging a rival that is already dead adds no kill.
        rival.TakeDamage(player, "Player", 1, 1);
        Assert.Equal(1, player.killCount);

        // With every piece out, a kill drops none.
        int all = PoolManager.Instance.transform.childCount;
        // Spawning as many pieces as the pool has children leaves no free piece for the next kill.
        for (int i = 0; i < all; i++) PoolManager.Instance.Spawn(Vector3.zero);
        // This is the same TakeDamage call that kills a fresh rival in the PlayerTests combo
        // tests.
        World.Rival("Luna").TakeDamage(player, "Player", 4, 1);
        Assert.Equal(all, PoolManager.Instance.activeList.Count);
    }

    /// <summary>
    /// Yields each SkillType value as one row, so the theory below runs once per skill.
    /// </summary>
    public static IEnumerable<object[]> Skills()
    {
        foreach (SkinController.SkillType skill in System.Enum.GetValues(typeof(SkinController.SkillType)))
            yield return new object[] { skill };
    }

    /// <summary>
    /// Maps each skill to the state its ultimate sets, so one check serves both "not started" and
    /// "ended". Speed is tested at 7.5, where a plain move elsewhere in these tests gives 5. Mega
    /// punch is tested by the first fist's x scale doubling to 2. The default branch covers any
    /// value not listed and checks the ground attack.
    /// </summary>
    static bool Running(Cat cat, SkinController.SkillType skill)
    {
        switch (skill)
        {
            case SkinController.SkillType.SPEED: return cat.movementSpeed == 7.5f;
            case SkinController.SkillType.HEALTH: return cat.isPlayingHealthAnim;
            case SkinController.SkillType.SPIN: return cat.isSpinning && cat.punches[1].GetComponent<Collider>().enabled;
            case SkinController.SkillType.RAGE: return cat.isRaging && cat.punches[0].GetComponent<Collider>().enabled;
            case SkinController.SkillType.DASH: return cat.isInDashUltimate;
            case SkinController.SkillType.DOUBLE_PUNCH: return cat.isInDoublePunchUltimate && cat.isAttacking;
            case SkinController.SkillType.ARMOR: return cat.hasArmor;
            case SkinController.SkillType.MEGA_PUNCH: return cat.punches[0].transform.localScale.x == 2f && cat.isAttacking;
            case SkinController.SkillType.INVISIBLE: return cat.isInvisible && cat.invisibleTimer > 0;
            default: return cat.isPlayingGroundAttack && cat.groundAttack.activeSelf;
        }
    }

    [Theory]
    [MemberData(nameof(Skills))]
    public void EachUltimateRunsAndEnds(SkinController.SkillType skill)
    {
        Cat player = World.Still();
        // skinsList is indexed by the enum value, so its order must match the order of SkillType.
        player.equippedSkin = GameManager.Instance.skinsList[(int)skill];
        // Health starts at 40 so that the HEALTH skill's refill to 100 can be seen.
        player.health = 40;
        player.Ultimate();
        // With no charge, Ultimate starts nothing.
        Assert.False(Running(player, skill));

        // Ten gains fill the charge; one gain shows as 0.1 in the HUD test.
        for (int i = 0; i < 10; i++) player.GainUltimateValue();
        Assert.True(player.canUseUltimate);
        Vector3 from = player.transform.position;
        player.Ultimate();
        Assert.Equal(0f, player.ultimateValue);
        Assert.False(player.canUseUltimate);
        World.Run(0.1f);
        Assert.True(Running(player, skill));
        if (skill == SkinController.SkillType.HEALTH) Assert.Equal(100f, player.health);
        // A dash moves the cat more than 1 downward from where it stood.
        if (skill == SkinController.SkillType.DASH) Assert.True(player.transform.position.y < from.y - 1);

        World.Run(3.5f);
        // Every ultimate has ended within 3.6 s and has left the first fist's collider off.
        Assert.False(Running(player, skill));
        Assert.False(player.punches[0].GetComponent<Collider>().enabled);
    }

    // The brain wakes with no cat near, so its first wandering step does not flee, then the cat is put in place.
    static Brain Computer(Cat cat, Vector3 position)
    {
        // y = 30 keeps the cat well away from the others at the origin.
        cat.transform.position = new Vector3(0, 30, 0);
        World.Run(World.Frame);
        Brain brain = cat.GetComponent<Brain>();
        // The brain is enabled only after that frame, and the cat is then moved to its real spot.
        brain.enabled = true;
        cat.transform.position = position;
        return brain;
    }

    [Fact]
    public void ComputerCatWandersWhenAloneAndFarmsPieces()
    {
        World.Still();
        Cat cat = World.Rival();
        // Simba sits at the opposite corner, about 42 away, and the player is near the origin, so
        // the cat sees no near cat.
        World.Rival("Simba").transform.position = new Vector3(-15, -15, 0);
        Brain brain = Computer(cat, new Vector3(15, 15, 0));
        World.Run(0.5f);
        Assert.Equal(Brain.AIState.Idle, brain.state);
        // The idle wander runs at speed 5, checked to three decimals.
        Assert.Equal(5f, cat.GetComponent<Rigidbody>().velocity.magnitude, 3);

        // A piece 7 below the cat switches it to farming within half a second.
        PoolManager.Instance.Spawn(new Vector3(15, 8, 0));
        World.Run(0.5f);
        Assert.Equal(Brain.AIState.Farming, brain.state);
        World.Run(2f);
        Assert.Equal(0.1f, cat.score, 3);
        // Picking the piece up gives 0.1 score and takes it out of the active list.
        Assert.Empty(PoolManager.Instance.activeList);
    }

    [Fact]
    public void ComputerCatChasesAndPunchesANearCat()
    {
        Cat player = World.Still();
        Cat cat = World.Rival();
        // Made larger before the brain wakes.
        cat.bodySize = 2;
        Brain brain = Computer(cat, new Vector3(0, 5, 0));
        bool targeted = false, chased = false, punched = false;
        // Runs up to 150 frames and stops at the first punch; each flag stays true once seen.
        for (int i = 0; i < 150 && !punched; i++)
        {
            World.Run(World.Frame);
            targeted |= brain.state == Brain.AIState.Targetting;
            // A direction with y below -0.9 heads down toward the player at the origin.
            chased |= brain.newDirection.y < -0.9f;
            punched |= cat.isAttacking;
        }
        Assert.True(targeted && chased && punched);
    }

    [Fact]
    public void HurtInvisibleComputerCatFlees()
    {
        World.Still();
        Cat cat = World.Rival();
        cat.isInvisible = true;
        // Hurt and invisible, 5 above the player, the cat heads up, away from it.
        cat.health = 50;
        Brain brain = Computer(cat, new Vector3(0, 5, 0));
        World.Run(0.3f);
        Assert.True(brain.newDirection.y > 0.9f);

        // With every other cat invisible there is no target, and the brain still steers without an error.
        foreach (Cat other in AIManager.Instance.cats) other.isInvisible = true;
        // Printed captures what is written while the code runs; an empty string means nothing was
        // logged.
        Assert.Equal("", World.Printed(() => World.Run(0.5f)));
    }

    [Fact]
    public void ComputerCatTurnsBackAtTheArenasEdge()
    {
        World.Still();
        Cat cat = World.Rival();
        // Placed 0.5 beyond the arena's right edge and heading outward at (0.8, 0.6).
        Brain brain = Computer(cat, new Vector3(GameManager.Instance.max_x_position + 0.5f, 0, 0));
        brain.direction = new Vector2(0.8f, 0.6f);
        World.Run(World.Frame);
        Assert.True(brain.isOnEdge);
        // After one frame the brain flags the edge and turns both directions back toward negative
        // x, and the body follows.
        Assert.True(brain.direction.x < 0 && brain.newDirection.x < 0);
        Assert.True(cat.GetComponent<Rigidbody>().velocity.x < 0);
    }

    [Fact]
    public void ClosestCatSkipsItselfInvisibleAndInactiveCats()
    {
        Cat player = World.Still();
        AIManager ai = AIManager.Instance;
        Cat tom = World.Rival(), luna = World.Rival("Luna"), simba = World.Rival("Simba");
        // The rivals are lined up 1, 2 and 3 from the player along x.
        tom.transform.position = new Vector3(1, 0, 0);
        luna.transform.position = new Vector3(2, 0, 0);
        simba.transform.position = new Vector3(3, 0, 0);
        Assert.Same(tom, ai.requestClosestCat(player.transform.position, "Player", true));
        // The name passed as the second argument is skipped, so from Tom's spot the player is the
        // answer.
        Assert.Same(player, ai.requestClosestCat(tom.transform.position, "Tom", true));
        tom.isInvisible = true;
        Assert.Same(luna, ai.requestClosestCat(player.transform.position, "Player", true));
        luna.gameObject.SetActive(false);
        Assert.Same(simba, ai.requestClosestCat(player.transform.position, "Player", true));
        // With the last argument false, the invisible Tom is returned again: 0.2 away against
        // Simba's 1.8, with Luna still inactive.
        Assert.Same(tom, ai.requestClosestCat(new Vector3(1.2f, 0, 0), "Player", false));

        // An inactive seed is never the answer.
        tom.isInvisible = false;
        tom.gameObject.SetActive(false);
        Assert.Same(simba, ai.requestClosestCat(player.transform.position, "Player", true));
    }

    [Fact]
    public void ClosestPieceIsMeasuredInXAndY()
    {
        World.Still();
        PoolManager.Instance.Spawn(new Vector3(3, 0, 0));
        PoolManager.Instance.Spawn(new Vector3(0, 2, 50));
        // The second piece is 50 away in 3D but only 2 in x and y, against 3 for the first, so z
        // is ignored.
        Assert.Equal(new Vector3(0, 2, 50), AIManager.Instance.requestClosestBoostPiece(Vector3.zero));
    }

    [Fact]
    public void PickingAPieceGivesScoreAndChargeAndPoolsIt()
    {
        Cat player = World.Still();
        // Half a unit from the player, close enough for the piece to be picked up in one frame.
        PoolManager.Instance.Spawn(new Vector3(0.5f, 0, 0));
        Transform piece = PoolManager.Instance.activeList[0];
        World.Run(World.Frame);
        Assert.Equal(0.1f, player.score, 3);
        Assert.Equal(0.1f, player.ultimateValue, 3);
        // The piece is switched off and leaves the active list.
        Assert.False(piece.gameObject.activeSelf);
        Assert.Empty(PoolManager.Instance.activeList);
    }

    [Fact]
    public void UnseenPiecesDespawnAfterTenSecondsAndStopAtTheBorder()
    {
        World.Still();
        PoolManager.Instance.Spawn(new Vector3(-10, 10, 0));
        PoolManager.Instance.Spawn(new Vector3(10, 10, 0));
        Transform seen = PoolManager.Instance.activeList[0], unseen = PoolManager.Instance.activeList[1];
        // Only the piece at (10, 10) is marked as not visible.
        unseen.GetComponent<SpriteRenderer>().isVisible = false;
        // 100 upward sends the visible piece to the border within a second.
        seen.GetComponent<Rigidbody>().velocity = new Vector3(0, 100, 0);
        World.Run(1f);
        Assert.Equal(Vector3.zero, seen.GetComponent<Rigidbody>().velocity);
        // The piece stops with zero velocity somewhere between y = 20 and 24.
        Assert.InRange(seen.position.y, 20, 24);
        World.Run(9.5f);
        // After 10.5 s the unseen piece is back in the pool, while the seen one stays out.
        Assert.False(unseen.gameObject.activeSelf);
        Assert.True(seen.gameObject.activeSelf);
        Assert.Same(seen, Assert.Single(PoolManager.Instance.activeList));
    }
}
