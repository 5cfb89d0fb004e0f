/*
 * Builds the game's loading and main scenes in code, then plays one scripted match and prints its
 * progress to the console. Main seeds the random generator, starts the loading scene through
 * StartGame, and steps the engine until PlayerController.Instance is set. The sceneLoaded handler
 * registered in StartGame calls BuildMainScene when "Main" loads. BuildMainScene creates the
 * managers, the piece pool, GameManager with its skin cards, and five cats, and wires the player's
 * buttons. PlayMatch then drives the stick and buttons frame by frame and calls Report at fixed
 * intervals. Most objects are built inactive and activated once their fields are set.
 */
using System;
using CnControls;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start. Unity would load the game's scenes; there are none here, so this builds them in code as
/// the editor would have, through the engine stand-in, then plays a match as a player would.
/// </summary>
public static class Program
{
    /// <summary>
    /// Given only to the default skin card's body animation in BuildSkinCard.
    /// </summary>
    public static readonly string[] DefaultSkinSlots = { "hand_top", "hand", "hand_top2", "hand_front2", "default_bandana_top", "default_bandana_side", "default_tail" };
    /// <summary>
    /// Created in BuildMainScene with a listener that calls the player cat's Attack; PlayMatch
    /// invokes it.
    /// </summary>
    public static Button AttackButton;
    /// <summary>
    /// Inactive parent of every skin card.
    /// </summary>
    public static GameObject SkinScreen;

    public static void Main()
    {
        // A fixed seed makes piece positions, the computer cats' skin picks and the drop offsets
        // repeat from run to run.
        UnityEngine.Random.InitState(3);
        Engine.Reset();
        GameLoad load = StartGame();
        // Steps at most 100 frames of 1/30 s, about 3.3 s of game time, and stops as soon as the
        // main scene has set PlayerController.Instance.
        for (int i = 0; i < 100 && PlayerController.Instance == null; i++)
        {
            Engine.Step(1f / 30);
            Console.WriteLine("loading: " + load.slider.value.ToString("0.00") + "  " + load.progress.text);
        }
        // 90 seconds at 30 frames per second gives 2700 frames.
        PlayMatch(90f, 30f);
    }

    /// <summary>The loading scene; "Main" is built when GameLoad has loaded it.</summary>
    public static GameLoad StartGame()
    {
        // Registered before the loading object activates, so the handler is already in place when
        // GameLoad loads "Main". Scenes with other names are ignored.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Main") BuildMainScene(); };
        GameObject go = Inactive("GameLoad");
        GameLoad load = go.AddComponent<GameLoad>();
        load.slider = Add<Slider>("Slider");
        load.progress = Add<Text>("Progress");
        // Must match the name the handler above checks, or BuildMainScene never runs.
        load.nextSceneName = "Main";
        // Activated only after the slider, text and scene name are set.
        go.SetActive(true);
        return load;
    }

    public static void BuildMainScene()
    {
        Add<SaveManager>("SaveManager");
        GameObject audio = Inactive("AudioManager");
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.musicSource = audio.AddComponent<AudioSource>();
        audioManager.efxSource = audio.AddComponent<AudioSource>();
        audioManager.openBtn = new GameObject("SoundOn");
        audioManager.closeBtn = new GameObject("SoundOff");
        // Only the sound-on button shows at the start.
        audioManager.closeBtn.SetActive(false);
        audio.SetActive(true);
        Add<SdkSystem>("SdkSystem").channelName = "1007";
        Add<AdManagerASC>("AdManagerASC");
        Add<DalraVo.Utils>("Utils");
        Add<SocialPlatformsManager>("SocialPlatformsManager");
        Add<AIManager>("AIManager");

        GameObject pool = Inactive("PoolManager");
        pool.AddComponent<PoolManager>();
        // Forty pieces under the pool, of which the first 25 start active. PoolManager.Awake runs
        // when the pool activates after this loop, so it puts exactly those 25 on activeList and
        // leaves 15 for Spawn.
        for (int i = 0; i < 40; i++)
        {
            GameObject piece = Inactive("Piece" + i, pool.transform);
            piece.AddComponent<SpriteRenderer>().isVisible = true;   // The camera shows the whole arena
            piece.AddComponent<Rigidbody>();
            // Trigger circle of radius 0.3, so pieces register overlaps without blocking.
            AddCollider(piece, 0.3f, true);
            piece.AddComponent<Piece>();
            // Within ±18 of the origin, inside the ±20 arena bounds that GameManager holds.
            piece.transform.position = new Vector3(UnityEngine.Random.Range(-18f, 18f), UnityEngine.Random.Range(-18f, 18f), 0);
            piece.SetActive(i < 25);
        }
        pool.SetActive(true);

        GameObject managerObject = Inactive("GameManager");
        GameManager manager = managerObject.AddComponent<GameManager>();
        // The colours offered for the default skin.
        manager.colorList.AddRange(new[] { Color.white, new Color(1f, 0.6f, 0.2f), new Color(0.3f, 0.3f, 0.3f), new Color(0.9f, 0.8f, 0.5f), Color.black });
        manager.playerboardComboText = Add<Text>("PlayerboardCombo");
        SkinScreen = Inactive("SkinScreen");
        // One card per SkillType value, in the enum's value order.
        foreach (SkinController.SkillType skill in Enum.GetValues(typeof(SkinController.SkillType)))
            manager.skinsList.Add(BuildSkinCard(skill, SkinScreen.transform));
        // Activated only after skinsList is filled, because the cats read it in their OnEnable.
        managerObject.SetActive(true);

        // The cats come last because Cat.OnEnable reads the AIManager, GameManager and SaveManager
        // instances and the skins list. Each rival starts √(7²+6²) ≈ 9.2 units from the player.
        Cat player = BuildCat("Player", Vector3.zero, true);
        BuildCat("Tom", new Vector3(7, 6, 0), false);
        BuildCat("Luna", new Vector3(-7, 6, 0), false);
        BuildCat("Simba", new Vector3(7, -6, 0), false);
        BuildCat("Kitty", new Vector3(-7, -6, 0), false);
        // The ultimate button exists only once BuildCat has added the player's PlayerController,
        // so this wiring must follow that call.
        PlayerController.Instance.ultimateButton.onClick.AddListener(player.Ultimate);
        AttackButton = Add<Button>("AttackButton");
        AttackButton.onClick.AddListener(player.Attack);
    }

    // One card per skill: the speed card is the default skin; the others unlock by kills, a social page or videos.
    static SkinController BuildSkinCard(SkinController.SkillType skill, Transform screen)
    {
        // Built inactive with a RectTransform, filled in, and activated at the end.
        GameObject go = Inactive(skill + "Card", screen, typeof(RectTransform));
        SkinController card = go.AddComponent<SkinController>();
        // The lower-case enum name, so SPEED gives "speed". Cat.OnEnable matches the player's
        // saved equipped name against this.
        card.skinName = skill.ToString().ToLower();
        card.skillType = skill;
        card.isDefaultSkin = skill == SkinController.SkillType.SPEED;
        // Only the default card starts unlocked.
        card.isLocked = !card.isDefaultSkin;
        // Each social route flag is set for exactly one skill. GameManager's unlock methods select
        // cards by these flags.
        card.isLikeFacebookSkin = skill == SkinController.SkillType.SPIN;
        card.isFollowTwitterSkin = skill == SkinController.SkillType.RAGE;
        card.isYoutubeSkin = skill == SkinController.SkillType.DASH;
        card.isInstagramSkin = skill == SkinController.SkillType.DOUBLE_PUNCH;
        card.isWatchAdSkin = skill == SkinController.SkillType.ARMOR;
        // Every card gets a goal of three videos, but only the ARMOR card is flagged for the video
        // route.
        card.adWatchCount = 3;
        // For MEGA_PUNCH and later skills, and for HEALTH, the kill goal is ten times the enum
        // value, so a value of 7 would need 70 kills. All other skills get 0.
        card.killProgressCount = skill >= SkinController.SkillType.MEGA_PUNCH || skill == SkinController.SkillType.HEALTH ? 10 * (int)skill : 0;
        card.skillIcon = new Sprite { name = skill + "Icon" };
        card.skillGlowIcon = new Sprite { name = skill + "Glow" };
        Transform t = go.transform;
        card.lockedPanel = Child("Locked", t);
        card.equipButton = Child("Equip", t);
        card.equippedArea = Child("EquippedArea", t);
        card.equippedTextImage = Child("EquippedText", t);
        // The progress panel and the route buttons sit inside the locked panel and go with it.
        Transform locked = card.lockedPanel.transform;
        card.progressPanel = Child("Progress", locked);
        card.facebookButton = Child("Facebook", locked);
        card.twitterButton = Child("Twitter", locked);
        card.youtubeButton = Child("Youtube", locked);
        card.instagramButton = Child("Instagram", locked);
        card.adWatchButton = Child("WatchAd", locked);
        card.chooseColorPanel = Child("ChooseColor", t);
        card.progressText = Add<Text>("ProgressText", card.progressPanel.transform);
        Transform iconParent = new GameObject("SkillIconParent", typeof(RectTransform)).transform;
        iconParent.parent = t;
        card.miniSkillIcon = Add<Image>("SkillIcon", iconParent);
        card.bodyAnimation = Add<SkeletonGraphic>("Body", t);
        // Only the default card gets the slot names and a colour selector that acts on its body
        // animation.
        if (card.isDefaultSkin)
        {
            card.bodyAnimation.slotNames = DefaultSkinSlots;
            // Built inactive so the selector's fields are set before it wakes.
            GameObject selectorObject = Inactive("ColorSelector", card.chooseColorPanel.transform);
            ColorSelector selector = selectorObject.AddComponent<ColorSelector>();
            selector.bodyColor = Add<Image>("BodyColor", selectorObject.transform);
            selector.defaultSkinAnim = card.bodyAnimation;
            selectorObject.SetActive(true);
        }
        go.SetActive(true);
        return card;
    }

    /// <summary>
    /// A cat as its prefab would be: the root holds the Rigidbody, the Cat and its controller; the
    /// fists sit five levels down under the body; the "Cat"-tagged hit circle, the ground attack and
    /// the health bar are children of the root.
    /// </summary>
    public static Cat BuildCat(string name, Vector3 position, bool isPlayer)
    {
        // Kept inactive until the end, so Cat.Awake runs only after the Brain is added below. A
        // computer cat activated without its Brain would be treated as the player.
        GameObject go = Inactive(name);
        go.AddComponent<Rigidbody>();
        Cat cat = go.AddComponent<Cat>();
        cat.catName = name;
        cat.body = new GameObject("Body").transform;
        cat.body.parent = go.transform;
        Transform arms = new GameObject("Arms").transform;
        arms.parent = cat.body;
        // Index 0 is the left fist and index 1 the right.
        cat.punches = new Punch[2];
        for (int side = 0; side < 2; side++)
        {
            Transform hand = new GameObject(side == 0 ? "LeftHand" : "RightHand").transform;
            hand.parent = arms;
            Animator animator = hand.gameObject.AddComponent<Animator>();
            if (side == 0) cat.leftHandAnimator = animator;
            else cat.rightHandAnimator = animator;
            Transform holder = new GameObject("Fist").transform;
            holder.parent = hand;
            GameObject fist = new GameObject("Punch");
            fist.transform.parent = holder;
            // 0.35 units to the side and 0.6 ahead along the body's up axis, the direction Cat
            // uses for lunges and dashes.
            fist.transform.localPosition = new Vector3(side == 0 ? -0.35f : 0.35f, 0.6f, 0);
            fist.tag = "Punch";
            // Starts disabled. Cat.SetFists turns it on only during a punch, a spin or a rage.
            AddCollider(fist, 0.3f, true).enabled = false;
            cat.punches[side] = fist.AddComponent<Punch>();
        }
        GameObject hit = Child("HitCircle", go.transform);
        hit.tag = "Cat";
        AddCollider(hit, 0.5f, false);
        // Radius 2.5 trigger that stays inactive until the GROUND_ATTACK ultimate turns it on.
        cat.groundAttack = Inactive("GroundAttack", go.transform);
        AddCollider(cat.groundAttack, 2.5f, true);
        cat.groundAttack.AddComponent<GroundAttackCollider>();
        cat.healthBar = Add<Image>("HealthBar", go.transform);
        cat.armorHitParticle = Add<ParticleSystem>("ArmorHit", go.transform);
        cat.armorHitParticle2 = Add<ParticleSystem>("ArmorHit2", go.transform);
        // The player gets a HUD and a joystick. Computer cats get a Brain that re-decides every
        // second.
        if (isPlayer) BuildPlayerControls(go.AddComponent<PlayerController>(), cat);
        else go.AddComponent<Brain>().movementDecisionRate = 1f;
        // Positioned before activation, so the cat's first Update already sees its starting spot.
        go.transform.position = position;
        go.SetActive(true);
        return cat;
    }

    // The HUD that PlayerController drives, and the stick.
    static void BuildPlayerControls(PlayerController controller, Cat cat)
    {
        controller.playerCat = cat;
        controller.deadText = Add<TextMesh>("DeadText");
        // A TextMesh draws through a MeshRenderer on the same object. Cat.Die writes the killer's
        // name into this text.
        controller.deadText.gameObject.AddComponent<MeshRenderer>();
        controller.combo = Add<Text>("Combo");
        controller.comboText = Add<Text>("ComboText");
        controller.levelText = Add<Text>("LevelText");
        controller.levelBar = Add<Image>("LevelBar");
        controller.ultimateButton = Add<Button>("UltimateButton");
        controller.ultimateButtonImage = controller.ultimateButton.gameObject.AddComponent<Image>();
        controller.ultimateButtonGlowImage = Add<Image>("UltimateGlow");
        controller.ultimateCooldownImage = Add<Image>("UltimateCooldown");
        // Child of the player cat, so it follows the player.
        controller.arrowParent = Child("Arrow", cat.transform);
        controller.gameCamera = Add<Camera>("Main Camera");
        // The only joystick built; PlayMatch finds it by type.
        Add<SensitiveJoystick>("Joystick");
    }

    /// <summary>
    /// Plays the match at a steady frame rate: the stick is dragged toward the nearest rival, or the
    /// nearest piece while no rival is near, attack is pressed often and the ultimate once charged.
    /// </summary>
    public static void PlayMatch(float seconds, float fps)
    {
        Cat player = PlayerController.Instance.playerCat;
        SensitiveJoystick stick = UnityEngine.Object.FindObjectOfType<SensitiveJoystick>();
        // For example, 90 s at 30 fps gives 2700 frames.
        int frames = (int)(seconds * fps);
        for (int frame = 1; frame <= frames; frame++)
        {
            // Runs once every fps frames, on frames 1, 31, 61 and so on at 30 fps, pressing the
            // stick again and aiming it anew.
            if (!player.isDead && frame % (int)fps == 1)
            {
                // Heads for the nearest rival when it is within 6 units, or when no piece is left.
                // Otherwise heads for the piece AIManager reports closest.
                Vector3 target = player.nearestCat != null && (Vector3.Distance(player.nearestCat.transform.position, player.transform.position) < 6 || PoolManager.Instance.activeList.Count == 0)
                    ? player.nearestCat.transform.position
                    : AIManager.Instance.requestClosestBoostPiece(player.transform.position);
                // Flattened to a unit direction so the drag below always spans exactly
                // MovementRange from a press at zero.
                Vector2 toward = target - player.transform.position;
                toward.Normalize();
                stick.OnPointerDown(new PointerEventData { position = Vector2.zero });
                stick.OnDrag(new PointerEventData { position = toward * stick.MovementRange });
            }
            // Released on frames 30, 60 and so on, so the stick reads zero for one step in every
            // 30. The release also happens while the player is dead.
            if (frame % (int)fps == 0) stick.OnPointerUp(new PointerEventData());
            // Pressed three times a second at 30 fps. Presses during a punch or its cooldown are
            // ignored by Cat.Attack.
            if (!player.isDead && frame % 10 == 0) AttackButton.onClick.Invoke();
            // Fires the ultimate on the first frame it is fully charged.
            if (!player.isDead && player.canUseUltimate) PlayerController.Instance.ultimateButton.onClick.Invoke();
            Engine.Step(1f / fps);
            // Reports every 10 s of game time, which is every 300 frames at 30 fps, and once more
            // on the final frame.
            if (frame % (int)(10 * fps) == 0 || frame == frames) Report(frame / fps, player);
        }
    }

    static void Report(float time, Cat player)
    {
        // Counts the cats on AIManager's list that are not marked dead.
        int alive = AIManager.Instance.cats.FindAll(c => !c.isDead).Count;
        // Time is printed in whole seconds, right-aligned in three characters. The knock-out part
        // reuses the killer name that Cat.Die wrote.
        Console.WriteLine($"{time,3:0}s  player: level {player.currentLevel}, score {player.score:0.0}, health {player.health:0}, kills {player.killCount}"
            + (player.isDead ? ", knocked out by " + PlayerController.Instance.deadText.text : "")
            + $"  |  cats alive {alive}  |  active pieces {PoolManager.Instance.activeList.Count}");
    }

    /// <summary>
    /// Deactivated before parenting, so components added afterwards stay asleep until the caller
    /// activates the object.
    /// </summary>
    static GameObject Inactive(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.SetActive(false);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Left active. It wakes at once unless its parent is inactive.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Creates a named child with one component of type T, parented to the root when no parent is
    /// given.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component => Child(name, parent).AddComponent<T>();

    /// <summary>
    /// Adds one collider with the given radius and trigger setting, and returns it so the caller
    /// can adjust it further.
    /// </summary>
    static Collider AddCollider(GameObject go, float radius, bool isTrigger)
    {
        Collider collider = go.AddComponent<Collider>();
        collider.radius = radius;
        collider.isTrigger = isTrigger;
        return collider;
    }
}
