/*
 * Drives one fighting character. Awake sets up its body collider, sprite parts, animation player
 * and aim mover. Each Update records movement, checks for death, counts down hit-stun, hit-stop,
 * shake and fade timers, detects landing, and advances animation and movement with world time;
 * player-controlled characters walk in LateUpdate, after AI input. Attacks are scheduled through
 * the AddAtkBoxEvent family as ColliderCtl boxes tied to animation tags, and targets react through
 * CreateNewF, FLock, ToHitState, PlayHit and TakeDamage. The static charaList holds each character
 * from Awake until OnDestroy; once hp reaches 0, the next Update pays gold to the last attacker,
 * raises the AI death event and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色控制：属性、动画、移动、受力、受击与死亡
/// </summary>
public class CharaCtl : MonoBehaviour
{
    /// <summary>
    /// 攻击碰撞参数
    /// </summary>
    public class AtkBoxEventParamsInfo
    {
        /// <summary>
        /// 出现碰撞的动画标记
        /// </summary>
        public string tag = "atk";
        /// <summary>
        /// 命中特效
        /// </summary>
        public string effect;
        /// <summary>
        /// 攻击间隔时间（命中停顿）
        /// </summary>
        public float sleepTime = 0.1f;
        /// <summary>
        /// 碰撞持续时间
        /// </summary>
        public float boxTime = 0.2f;
        /// <summary>
        /// 能否伤害飞行单位
        /// </summary>
        public bool hitAir = false;
        /// <summary>
        /// 触发攻击后的初始速度（x朝攻击者的朝向）
        /// </summary>
        public Vector3 force = Vector3.zero;
        /// <summary>
        /// 双方互动时速度减免（击退力的衰减）
        /// </summary>
        public float forceRate = 0.8f;
        /// <summary>
        /// 击退方向按目标所在的一侧
        /// </summary>
        public bool forceFaceByEnemy = false;
        /// <summary>
        /// 能否伤害队友
        /// </summary>
        public bool canAtkTeammate = false;
        /// <summary>
        /// 攻击者自己的停顿比例
        /// </summary>
        public float hitSleepRateSelf = 0.3f;
        /// <summary>
        /// 命中后攻击者可以取消动作
        /// </summary>
        public bool actionControlUnLock = true;
        /// <summary>
        /// 触发攻击结束后（调用参数 0 命中点，1 目标）
        /// </summary>
        public EventInfo onAtkEnd;

        public AtkBoxEventParamsInfo(string effect = "")
        {
            this.effect = effect;
        }
    }

    /// <summary>
    /// 特殊状态
    /// </summary>
    public enum SpecialStatus
    {
        None,
        /// <summary>
        /// Alias with the same underlying value, so comparisons against None also match Normal.
        /// </summary>
        Normal = None,
        /// <summary>
        /// 动作中：击退减半
        /// </summary>
        ReactionForce,
        /// <summary>
        /// 保持动作的受力：不被击退
        /// </summary>
        MaintainReactionForce,
        /// <summary>
        /// 霸体：不被击退也不硬直
        /// </summary>
        SuperArmor,
        /// <summary>
        /// 无敌：不受攻击
        /// </summary>
        Invincible,
        Dart,
        ShieldBreak,
        GetAndLock,
    }

    public enum WeponType
    {
        None,
        Sword,
        Knife,
        Dagger,
    }

    /// <summary>
    /// 装备信息
    /// </summary>
    public class EquipInfo
    {
        public string equipName;
        public ItemBase itemBase;
        public string modelPrefix;
        public WeponType wpType;

        public EquipInfo(ItemBase itemBase)
        {
            this.itemBase = itemBase;
            equipName = itemBase.name;
            modelPrefix = itemBase.modelPrefix;
            wpType = itemBase.wpType;
        }

        /// <summary>
        /// 穿上：属性加到角色上
        /// </summary>
        public void Wear(CharaCtl chara)
        {
            Apply(chara, 1);
        }

        /// <summary>
        /// 脱下：从角色上去掉属性
        /// </summary>
        public void Remove(CharaCtl chara)
        {
            Apply(chara, -1);
        }

        /// <summary>
        /// Adds or subtracts each item stat with the same sign, so Remove exactly undoes Wear.
        /// Current hp and shield are not clamped here; WearEquipRecall does that.
        /// </summary>
        private void Apply(CharaCtl chara, int sign)
        {
            CharaInfo info = chara.info;
            info.atk += itemBase.atk * sign;
            info.def += itemBase.def * sign;
            info.maxHp += itemBase.maxHp * sign;
            info.maxShield += itemBase.maxShield * sign;
            info.baseAtkSpeed += itemBase.atkSpeed * sign;
            info.baseMovSpeed += itemBase.movSpeed * sign;
        }
    }

    /// <summary>
    /// 全部活着的角色
    /// </summary>
    public static List<CharaCtl> charaList = new List<CharaCtl>();

    public CharaInfo info = new CharaInfo();
    public AniPlayer aniPlayer;
    public AimMove aimMove;
    /// <summary>
    /// 玩家输入，AI角色为null
    /// </summary>
    public PlayerCtl controler;
    public AIBase ai;
    public TeamManagerCtl teamManagerCtl;
    public UIBindCtl uiBindCtl;
    public BackpackUICtl backpackCtl;

    public BoxCollider shapeCollider;
    /// <summary>
    /// 攻击碰撞区域（预制体中设置时代替身前的区域）
    /// </summary>
    public BoxCollider atkCollider;
    public Collider rigidCollider;
    public Rigidbody rigidbody;
    /// <summary>
    /// 身体中心 / 发射点
    /// </summary>
    public Transform indicatorTrs;
    /// <summary>
    /// 身体碰撞的宽高深（预制体中设置）
    /// </summary>
    public float shapeWidth = 0.6f;
    public float shapeHeight = 1.6f;
    public float shapeDepth = 0.4f;
    /// <summary>
    /// 身前攻击区域从身体前沿算起的长度，取其AI所选近战动作的最远距离（预制体中设置；为0时按身宽）
    /// </summary>
    public float atkReach;

    public List<PartInfo> partsList = new List<PartInfo>();
    public List<BuffCtl> buffList = new List<BuffCtl>();
    public List<CharaCtl> summonlist = new List<CharaCtl>();
    public List<EquipInfo> weponList = new List<EquipInfo>();
    public List<EquipInfo> equipList = new List<EquipInfo>();
    public List<EquipInfo> ornamentList = new List<EquipInfo>();
    public EquipInfo lastWepon;

    /// <summary>
    /// 模型名（动画文件名），即预制体名
    /// </summary>
    public string modelName;
    /// <summary>
    /// 当前武器的动画前缀
    /// </summary>
    public string modelPrefix = "";
    public Dictionary<string, float> aiParamDic = new Dictionary<string, float>();
    public string aiStartTag = "";
    public string charaTag = "";
    public SpecialStatus specialStatus = SpecialStatus.None;
    public int playerID = 0;
    public int actionIndex = 0;
    public F lastF;
    public Vector3 orgScale = Vector3.one;
    public Vector3 deltaPosition;

    public bool lockAniPlay = false;
    public bool faceLock = false;
    public bool staticObj = false;
    public bool actionCancel = false;
    public bool isSummonedUnit = false;
    /// <summary>
    /// 锁定玩家行动（菜单打开时）
    /// </summary>
    public bool actionLock = false;

    /// <summary>
    /// Ground is the plane y ≤ 0.01; ground, airState and landing detection all use this threshold.
    /// </summary>
    private const float groundHeight = 0.01f;
    /// <summary>
    /// Starts at 1 (facing +x); sprite parts are re-flipped only when faceRate actually changes.
    /// </summary>
    private int face = 1;
    /// <summary>
    /// Hit-stun is either timed (hitTimer &gt; 0) or untimed. Untimed stun is cleared by
    /// UpdateTimers once no Hit or HitAir clip is playing.
    /// </summary>
    private bool hitFlag = false;
    private float hitTimer = 0;
    private bool fLockFlag = false;
    private float fLockTimer = 0;
    /// <summary>
    /// Hit-stop ends early when this animation player starts a different play, detected by its
    /// playId no longer equalling fLockPlayId.
    /// </summary>
    private AniPlayer fLockAni;
    private int fLockPlayId;
    private bool wasGround = true;
    private Vector3 lastPosition;
    private float shakeTimer = 0;
    private Transform partsRoot;
    private float goneAlpha = 1;
    private float goneSpeed = 0;
    private CharaCtl lastAttacker;
    /// <summary>
    /// Attack boxes still waiting for their tag in the play identified by boxPlayId; when the count
    /// drops to zero, actionCancel opens.
    /// </summary>
    private int boxPlayId = -1;
    private int boxPending = 0;
    private readonly List<EventInfo> jumpGroundEvents = new List<EventInfo>();
    private readonly List<EventInfo> fallingGroundEvents = new List<EventInfo>();

    /// <summary>
    /// 朝向，1朝+x，-1朝-x
    /// </summary>
    public int faceRate
    {
        get { return face; }
        set
        {
            // Any negative value means -1; everything else, including 0, means 1.
            int newFace = value < 0 ? -1 : 1;
            if (newFace == face)
            {
                return;
            }
            face = newFace;
            ApplyFace();
        }
    }

    public bool isLiving { get; set; } = true;

    /// <summary>
    /// 受击硬直中
    /// </summary>
    public bool hitState
    {
        get { return hitFlag; }
        set
        {
            hitFlag = value;
            if (!value)
            {
                hitTimer = 0;
            }
        }
    }

    /// <summary>
    /// 受力与速度被锁定
    /// </summary>
    public bool fLockState
    {
        // True while explicitly set or while a FLock timer is running; setting false also clears
        // that timer.
        get { return fLockFlag || fLockTimer > 0; }
        set
        {
            fLockFlag = value;
            if (!value)
            {
                fLockTimer = 0;
            }
        }
    }

    /// <summary>
    /// 受到控制（有控制类buff）
    /// </summary>
    public bool inControlState
    {
        get
        {
            return buffList.Exists(buff => buff.control);
        }
    }

    /// <summary>
    /// 待机或移动中
    /// </summary>
    public bool inBaseState
    {
        get
        {
            // Hit-stun rules this out even while an idle clip plays; Idle and Move are matched
            // with or without the weapon prefix.
            return isLiving && !hitFlag &&
                (aniPlayer.preAniName == aniPlayer.defaultName || CheckAniName("Idle") || CheckAniName("Move"));
        }
    }

    public bool ground
    {
        get { return transform.position.y <= groundHeight; }
    }

    public bool airState
    {
        get { return !ground; }
    }

    /// <summary>
    /// 消失中（不可见，不受攻击）
    /// </summary>
    public bool goneState { get; private set; }

    /// <summary>
    /// 可被碰到：活着、未消失、物体激活
    /// </summary>
    public bool touchable
    {
        // Attack boxes and other checks use this to skip dead, faded-out or inactive characters.
        get { return isLiving && !goneState && gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// 交互中（不接受按键）
    /// </summary>
    public bool interactiveState
    {
        get { return actionLock; }
    }

    /// <summary>
    /// 排序（越靠前越大）
    /// </summary>
    public int order
    {
        // z is scaled by -100 and rounded, so a character at z = -1.234 gets 123 and sorts in
        // front of one at z = 0.
        get { return Mathf.RoundToInt(-transform.position.z * 100f); }
    }

    //预制体已绑定 shapeCollider、indicatorTrs（Chara 还有 rigidCollider），根上有 Rigidbody 与 AI
    private void Awake()
    {
        modelName = gameObject.name;
        info.name = modelName;
        orgScale = transform.localScale;
        rigidbody = GetComponent<Rigidbody>();
        // Collider size comes from the prefab fields; its centre is raised by half the height so
        // the box bottom sits at the root, which is at ground level when y ≈ 0.
        shapeCollider.size = new Vector3(shapeWidth, shapeHeight, shapeDepth);
        shapeCollider.center = new Vector3(0, shapeHeight * 0.5f, 0);
        // Characters without a separate physics collider use the body box for physics too.
        if (rigidCollider == null)
        {
            rigidCollider = shapeCollider;
        }
        indicatorTrs.localPosition = new Vector3(0, shapeHeight * 0.5f, 0);
        partsRoot = transform.Find("Parts");
        // Each sprite part loads Resources/Chara/<modelName>/<part object name>, so part object
        // names must match the sprite file names.
        foreach (SpriteRenderer render in partsRoot.GetComponentsInChildren<SpriteRenderer>())
        {
            render.sprite = Resources.Load<Sprite>("Chara/" + modelName + "/" + render.gameObject.name);
            partsList.Add(new PartInfo(render));
        }
        ai = GetComponent<AIBase>();
        aniPlayer = new AniPlayer(this, modelName);
        aimMove = new AimMove(this);
        aniPlayer.PlayDefault();
        charaList.Add(this);
    }

    private void Start()
    {
        // Recording the position here makes the first Update's deltaPosition zero rather than the
        // distance from the origin.
        lastPosition = transform.position;
        wasGround = ground;
    }

    private void Update()
    {
        // Measured before the death check, so it includes all movement since the previous frame,
        // from physics and forces as well as walking.
        deltaPosition = transform.position - lastPosition;
        lastPosition = transform.position;
        // Death destroys the object, and the early return stops a dead character from updating
        // timers or animation this frame.
        if (!isLiving || info.hp <= 0)
        {
            Death();
            return;
        }
        float dt = Game.WorldDeltaTime();
        UpdateTimers(dt);
        UpdateGround();
        if (fLockState)
        {
            // Zeroed each frame during hit-stop so that physics cannot carry the character during
            // the stop.
            rigidbody.velocity = Vector3.zero;
        }
        //击飞时停在落地前的姿势
        bool holdAir = CheckAniName("HitAir") && !ground && aniPlayer.ReachedTag("grd");
        // A step of 0 freezes the clip once it passes the grd tag while airborne, until the
        // character is back on ground.
        aniPlayer.Update(holdAir ? 0 : dt);
        aimMove.Update(dt);
        // Summons that died or were destroyed are dropped every frame.
        summonlist.RemoveAll(c => c == null || !c.isLiving);
    }

    //玩家的行走在AI按键（出招、举盾）之后
    private void LateUpdate()
    {
        // Skipped while the AI has control, so a player character driven by the AI is not also
        // moved by keys.
        if (isLiving && controler != null && !ai.aiControl)
        {
            UpdatePlayerMove(Game.WorldDeltaTime());
        }
    }

    private void UpdateTimers(float dt)
    {
        if (hitTimer > 0)
        {
            hitTimer -= dt;
            if (hitTimer <= 0)
            {
                //硬直结束，可以出招取消受击动画
                hitTimer = 0;
                hitFlag = false;
                actionCancel = true;
            }
        }
        else if (hitFlag && !CheckAniName("Hit") && !CheckAniName("HitAir"))
        {
            //没有计时的硬直只持续到受击动画结束
            hitFlag = false;
        }
        if (fLockTimer > 0)
        {
            fLockTimer -= dt;
            // A new play on the bound animation player cancels the remaining hit-stop.
            if (fLockAni != null && fLockAni.playId != fLockPlayId)
            {
                fLockTimer = 0;
            }
        }
        if (shakeTimer > 0)
        {
            shakeTimer -= dt;
            // Shakes the sprite root on a sine wave of amplitude 0.05 while the timer runs, then
            // snaps it back to zero.
            partsRoot.localPosition = shakeTimer > 0 ? Vector3.right * Mathf.Sin(shakeTimer * 80f) * 0.05f : Vector3.zero;
        }
        if (goneSpeed != 0)
        {
            // Alpha moves linearly and stops at 0 or 1. Gone(0.5) gives speed -2, so full opacity
            // reaches 0 after 0.5 s.
            goneAlpha = Mathf.Clamp01(goneAlpha + goneSpeed * dt);
            if (goneAlpha == 0 || goneAlpha == 1)
            {
                goneSpeed = 0;
            }
            foreach (PartInfo part in partsList)
            {
                Color color = part.render.color;
                color.a = goneAlpha;
                part.render.color = color;
            }
        }
    }

    //落地时触发落地事件，结束空中循环的动画
    private void UpdateGround()
    {
        bool isGround = ground;
        if (isGround && !wasGround)
        {
            if (!lockAniPlay)
            {
                aniPlayer.Land();
            }
            // Both lists are copied and cleared before invoking. An event that registers a new
            // landing event therefore defers it to the next landing instead of altering the list
            // being iterated.
            List<EventInfo> landEvents = new List<EventInfo>(jumpGroundEvents);
            landEvents.AddRange(fallingGroundEvents);
            jumpGroundEvents.Clear();
            fallingGroundEvents.Clear();
            foreach (EventInfo landEvent in landEvents)
            {
                landEvent.Invoke(this);
            }
        }
        wasGround = isGround;
    }

    //玩家用方向键移动
    private void UpdatePlayerMove(float dt)
    {
        // Walking is allowed only from idle or move, and only without a menu lock, control buffs
        // or a locked animation.
        if (actionLock || inControlState || lockAniPlay || !inBaseState)
        {
            return;
        }
        Vector3 bias = GetDirectionBias(false);
        if (bias != Vector3.zero)
        {
            // Manual input cancels any automatic aimMove movement.
            aimMove.move = false;
            // bias is normalized, so diagonal walking is as fast as straight walking.
            transform.position += bias * info.movSpeed * dt;
            // Facing changes only on horizontal input; up or down keeps the current side.
            if (bias.x != 0)
            {
                FacingPosition(transform.position + bias);
            }
            if (!CheckAniName("Move"))
            {
                aniPlayer.Play(ModAniName("Move"));
            }
        }
        else if (CheckAniName("Move") && !aimMove.move)
        {
            // Stops the walk clip when keys are released, unless aimMove is still moving the
            // character.
            aniPlayer.PlayDefault();
        }
    }

    private void ApplyFace()
    {
        foreach (PartInfo part in partsList)
        {
            part.Face(face);
        }
    }

    /// <summary>
    /// 开始播放片段：动作可取消重置；回到默认片段时结束动作中的特殊状态
    /// </summary>
    internal void AniStarted(bool isDefault)
    {
        // Every new clip closes the cancel window; the last attack box firing or the end of timed
        // hit-stun reopens it.
        actionCancel = false;
        if (isDefault)
        {
            EndActionStatus();
        }
    }

    private void EndActionStatus()
    {
        // Only action-bound statuses are cleared here; SuperArmor, Invincible and GetAndLock stay
        // until set otherwise.
        if (specialStatus == SpecialStatus.ReactionForce || specialStatus == SpecialStatus.MaintainReactionForce ||
            specialStatus == SpecialStatus.Dart || specialStatus == SpecialStatus.ShieldBreak)
        {
            specialStatus = SpecialStatus.None;
        }
    }

    /// <summary>
    /// 动画片段结束时是否停在末尾（动画锁定，或硬直未结束的受击动画）
    /// </summary>
    internal bool HoldAtAniEnd()
    {
        if (lockAniPlay)
        {
            return true;
        }
        // A hit clip holds on its last frame while timed stun remains; once the timer is out the
        // clip may end and any untimed stun is cleared.
        if (CheckAniName("Hit") || CheckAniName("HitAir"))
        {
            if (hitTimer > 0)
            {
                return true;
            }
            hitFlag = false;
        }
        return false;
    }

    #region 朝向与位置

    public void FacingPosition(Vector3 position)
    {
        if (faceLock)
        {
            return;
        }
        float dx = position.x - transform.position.x;
        // Differences under 0.001 leave facing unchanged, so a target straight above or only in
        // depth does not flip the character.
        if (Mathf.Abs(dx) > 0.001f)
        {
            faceRate = dx > 0 ? 1 : -1;
        }
    }

    public void FacingAimChara(CharaCtl chara)
    {
        FacingPosition(chara.transform.position);
    }

    /// <summary>
    /// 身体碰撞的世界包围盒
    /// </summary>
    public Bounds GetShapeBounds()
    {
        return shapeCollider.bounds;
    }

    /// <summary>
    /// 身前的攻击碰撞区域
    /// </summary>
    internal Bounds GetFrontAtkBounds()
    {
        if (atkCollider != null)
        {
            return atkCollider.bounds;
        }
        Bounds body = GetShapeBounds();
        // With atkReach 0 and body width 0.6, reach = max(1.3, 0.9) = 1.3; with atkReach 1, reach
        // is 1.1.
        float reach = atkReach > 0 ? atkReach + 0.1f : Mathf.Max(1.3f, body.size.x * 1.5f);
        float height = body.size.y * 1.5f;
        Vector3 center = body.center;
        // The box begins 0.1 inside the front edge of the body on the facing side. For width 0.6
        // and reach 1.3, its centre lies 0.3 + 0.65 − 0.1 = 0.85 ahead of the body centre.
        center.x += faceRate * (body.extents.x + reach * 0.5f - 0.1f);
        // Vertically the box spans from 0.1 below the feet to height − 0.1 above them, where
        // height is 1.5 times the body height.
        center.y = transform.position.y + height * 0.5f - 0.1f;
        return new Bounds(center, new Vector3(reach, height, Mathf.Max(0.8f, body.size.z * 2f)));
    }

    /// <summary>
    /// 在本角色面前distance处、与来者方向相差不超过angle度的位置
    /// </summary>
    public Vector3 GetAtkPoint(Vector3 fromLocalPos, float distance, int angle)
    {
        // Angles are in the x–z plane, with 0 at +x and 90 at +z; the front side is 0 when facing
        // right and 180 when facing left.
        return SidePoint(fromLocalPos, distance, angle, faceRate > 0 ? 0 : 180);
    }

    /// <summary>
    /// 在本角色背后distance处的位置
    /// </summary>
    public Vector3 GetBackAtkPoint(Vector3 fromLocalPos, float distance, int angle)
    {
        return SidePoint(fromLocalPos, distance, angle, faceRate > 0 ? 180 : 0);
    }

    /// <summary>
    /// 在本角色周围distance处、来者方向附近的随机位置
    /// </summary>
    public Vector3 GetRoundAtkPoint(Vector3 fromLocalPos, float distance, int angle)
    {
        float baseAngle = DirectionAngle(fromLocalPos - transform.localPosition);
        // Unity's integer Random.Range excludes its maximum, so the offset is a whole number from
        // -angle to angle − 1 degrees around the direction toward the caller.
        return PointAt(baseAngle + UnityEngine.Random.Range(-angle, angle), distance);
    }

    private Vector3 SidePoint(Vector3 fromLocalPos, float distance, int angle, float sideAngle)
    {
        float fromAngle = DirectionAngle(fromLocalPos - transform.localPosition);
        // Wraps the difference into [-180, 180) before clamping. A caller at -170° measured
        // against the back side at 180 gives delta 10, so the point sits 10° off the back
        // direction when angle ≥ 10.
        float delta = Mathf.Repeat(fromAngle - sideAngle + 180f, 360f) - 180f;
        return PointAt(sideAngle + Mathf.Clamp(delta, -angle, angle), distance);
    }

    private float DirectionAngle(Vector3 delta)
    {
        // When the caller stands at the same spot, the facing direction is used instead of passing
        // a zero vector to Atan2.
        if (Mathf.Abs(delta.x) < 0.0001f && Mathf.Abs(delta.z) < 0.0001f)
        {
            return faceRate > 0 ? 0 : 180;
        }
        return Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg;
    }

    private Vector3 PointAt(float angle, float distance)
    {
        float rad = angle * Mathf.Deg2Rad;
        // Works in the parent's local space, like the fromLocalPos arguments; the result keeps
        // this character's local y.
        return transform.localPosition + new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad)) * distance;
    }

    /// <summary>
    /// 与另一角色在水平面上的距离：box为真时是身体碰撞间的距离（接触为0），否则是中心距离
    /// </summary>
    public float GetLocalDistance(CharaCtl other, bool box = true)
    {
        if (!box)
        {
            Vector3 delta = other.transform.position - transform.position;
            delta.y = 0;
            return delta.magnitude;
        }
        Bounds a = GetShapeBounds();
        Bounds b = other.GetShapeBounds();
        // Per-axis gap between the boxes, zero when they overlap. Boxes spanning x 0–1 and 1.5–2
        // with overlapping z are 0.5 apart.
        float dx = Mathf.Max(0, Mathf.Max(a.min.x - b.max.x, b.min.x - a.max.x));
        float dz = Mathf.Max(0, Mathf.Max(a.min.z - b.max.z, b.min.z - a.max.z));
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// 从本角色身体中心指向另一角色身体中心的向量，flatY时去掉高度差
    /// </summary>
    public Vector3 GetLocalDeltaVector(CharaCtl other, bool flatY = false)
    {
        Vector3 delta = other.GetShapeBounds().center - GetShapeBounds().center;
        if (flatY)
        {
            delta.y = 0;
        }
        return delta;
    }

    public bool InAirHeight(float height)
    {
        return transform.position.y >= height;
    }

    #endregion

    #region 输入

    /// <summary>
    /// 方向键的单位偏向（右-左，0，上-下），AI角色为0；horizontal为真时只取左右（招式的方向，下键还用于举盾）
    /// </summary>
    public Vector3 GetDirectionBias(bool horizontal)
    {
        if (controler == null)
        {
            return Vector3.zero;
        }
        Vector3 bias = new Vector3(
            (controler.Key(KeyEnum.Right) ? 1 : 0) - (controler.Key(KeyEnum.Left) ? 1 : 0),
            0,
            horizontal ? 0 : (controler.Key(KeyEnum.Up) ? 1 : 0) - (controler.Key(KeyEnum.Down) ? 1 : 0));
        // Normalized, so right plus up gives about (0.71, 0, 0.71).
        return bias.normalized;
    }

    /// <summary>
    /// 本帧按下的武器键序号（AttackA/B/C → 0/1/2），没有时为-1
    /// </summary>
    public int WeponKeyDown()
    {
        // Expects a player controller. Keys are checked in AttackA, B, C order, so the first
        // pressed one wins when several go down on the same frame.
        for (int i = 0; i < 3; i++)
        {
            if (controler.KeyDown(WpIndexToKeyEnum(i)))
            {
                return i;
            }
        }
        return -1;
    }

    public KeyEnum WpIndexToKeyEnum(int index)
    {
        // Any index other than 1 or 2 maps to AttackA.
        switch (index)
        {
            case 1:
                return KeyEnum.AttackB;
            case 2:
                return KeyEnum.AttackC;
            default:
                return KeyEnum.AttackA;
        }
    }

    /// <summary>
    /// 换上装备后的回调：生命与护盾不超过新的上限
    /// </summary>
    public void WearEquipRecall(EquipInfo equipInfo)
    {
        // Needed because Apply with sign -1 can lower maxHp or maxShield below the current values.
        info.hp = Mathf.Min(info.hp, info.maxHp);
        info.shield = Mathf.Min(info.shield, info.maxShield);
    }

    #endregion

    #region 动画

    /// <summary>
    /// 加上当前武器前缀的动画名（模型有此动画时）
    /// </summary>
    public string ModAniName(string aniName)
    {
        // With prefix "P", the name "Attack" becomes "PAttack" only if the model has that clip;
        // otherwise the plain name is used.
        if (aniPlayer.HasClip(modelPrefix + aniName))
        {
            return modelPrefix + aniName;
        }
        return aniName;
    }

    public bool CheckAniName(string aniName)
    {
        string pre = aniPlayer.preAniName;
        // Matches either the plain or the prefixed name, so the check works whichever one was
        // played.
        return pre == aniName || pre == ModAniName(aniName);
    }

    public bool CheckAniName(string aniName, string fromTag, string toTag)
    {
        return CheckAniName(aniName) && aniPlayer.InRange(fromTag, toTag);
    }

    /// <summary>
    /// 没有在fromTag与toTag间循环时开始循环；返回是否在循环中
    /// </summary>
    public bool CheckUnAniCirclePlay(string aniName, string fromTag, string toTag, float rate = 1f)
    {
        string name = ModAniName(aniName);
        // Already looping this range: returns without restarting, so it can be called every frame.
        if (aniPlayer.IsCircle(name, fromTag, toTag))
        {
            return true;
        }
        // A locked animation cannot be replaced, so no loop is started and false is returned.
        if (lockAniPlay)
        {
            return false;
        }
        aniPlayer.PlayCircle(name, fromTag, toTag, rate);
        return true;
    }

    /// <summary>
    /// 没有在播放该动画时播放它，onEnd在结束时触发
    /// </summary>
    public void UnSamePlay(string aniName, EventInfo onEnd = null)
    {
        if (CheckAniName(aniName))
        {
            return;
        }
        aniPlayer.Play(ModAniName(aniName));
        if (onEnd != null)
        {
            // onEnd is wrapped and registered on the clip's "end" tag; it is invoked without the
            // event's arguments.
            aniPlayer.AddEvent(new EventInfo(e => onEnd.Invoke(), "end"));
        }
    }

    /// <summary>
    /// 没有在播放该段时从fromTag播放到toTag并停住，onEnd在到达时触发
    /// </summary>
    public void UnSamePlay(string aniName, string fromTag, string toTag, EventInfo onEnd = null)
    {
        string name = ModAniName(aniName);
        if (aniPlayer.IsHolding(name, fromTag, toTag))
        {
            return;
        }
        aniPlayer.PlayHold(name, fromTag, toTag, onEnd);
    }

    /// <summary>
    /// 从fromTag播放，到sleepTag时停住并触发onReach（速度恢复后继续播放）
    /// </summary>
    public void PlayAniSleepWithTag(string aniName, string fromTag, string sleepTag, EventInfo onReach = null)
    {
        aniPlayer.PlaySleep(ModAniName(aniName), fromTag, sleepTag, onReach);
    }

    #endregion

    #region 事件

    /// <summary>
    /// 在动画标记处显示特效
    /// </summary>
    public void AddEffectEvent(string tag, string effectPath, float size = 1f)
    {
        aniPlayer.AddEvent(new EventInfo(e => ExecuteEffectEvent(effectPath, size), tag));
    }

    /// <summary>
    /// 立即在身体中心显示特效（跟随角色）
    /// </summary>
    public EffectCtl ExecuteEffectEvent(string effectPath, float size = 1f)
    {
        EffectCtl effect = EffectCtl.Create(transform, indicatorTrs.localPosition, effectPath);
        effect.transform.localScale = Vector3.one * size;
        effect.transform.localEulerAngles = new Vector3(0, faceRate > 0 ? 0 : 180, 0);
        effect.OrderBind(order);
        return effect;
    }

    /// <summary>
    /// 在动画标记pars.tag（默认"atk"）处出现身前的攻击碰撞；碰撞对象立即返回
    /// </summary>
    public ColliderCtl AddAtkBoxEvent(AtkBoxEventParamsInfo pars)
    {
        ColliderCtl box = ColliderCtl.CreateTagBox(this, pars);
        int playId = aniPlayer.playId;
        // Boxes added during a different play start a fresh count, so leftovers from an
        // interrupted action are not counted.
        if (boxPlayId != playId)
        {
            boxPlayId = playId;
            boxPending = 0;
        }
        boxPending++;
        aniPlayer.AddEvent(new EventInfo(e =>
        {
            // The box is checked in case it was destroyed before its tag fired.
            if (box != null)
            {
                box.Activate();
            }
            //最后一个攻击碰撞出现后可以取消动作
            if (boxPlayId == playId && --boxPending <= 0)
            {
                actionCancel = true;
            }
        }, pars.tag));
        return box;
    }

    public ColliderCtl AddAtkBoxEvent(string tag, string hitEffect, Vector3 force, float forceRate, float sleepTime, bool hitAir = false, float boxTime = 0.2f)
    {
        AtkBoxEventParamsInfo pars = new AtkBoxEventParamsInfo(hitEffect);
        pars.tag = tag;
        pars.force = force;
        pars.forceRate = forceRate;
        pars.sleepTime = sleepTime;
        pars.hitAir = hitAir;
        pars.boxTime = boxTime;
        return AddAtkBoxEvent(pars);
    }

    /// <summary>
    /// 立即在position处出现范围攻击碰撞（半径size，跟随角色）
    /// </summary>
    public ColliderCtl AddAtkBoxEvent(Vector3 position, float size, AtkBoxEventParamsInfo pars)
    {
        // size acts as a radius, so the box is 2 × size on each axis and is parented to this
        // character.
        return ColliderCtl.CreateAtkBox(this, pars, position, Vector3.one * size * 2f, transform);
    }

    /// <summary>
    /// 立即在世界位置出现独立的攻击碰撞
    /// </summary>
    public ColliderCtl AddAtkBoxEvent(Vector3 worldPosition, Vector3 size, AtkBoxEventParamsInfo pars)
    {
        return ColliderCtl.CreateAtkBox(this, pars, worldPosition, size, null);
    }

    /// <summary>
    /// 发射带攻击参数的箭矢
    /// </summary>
    public ArrowCtl AddArrowCtlEvent(string arrowName, Vector3 position, AtkBoxEventParamsInfo pars, bool gravity = false)
    {
        return ArrowCtl.Create(this, arrowName, position, pars, gravity);
    }

    /// <summary>
    /// 在本角色的相对位置创建触发碰撞（不触发自己）
    /// </summary>
    public ColliderCtl AddCollisionBoxEvent(Vector3 localPosition, Vector3 localScale, EventInfo exFunc, EventInfo endFunc = null, float delay = 0.3f, Transform attachTransform = null)
    {
        ColliderCtl box = ColliderCtl.Create(transform.position + localPosition, localScale, exFunc, endFunc, delay, attachTransform);
        // The creator is ignored, so the box never triggers on itself.
        box.ignore = this;
        return box;
    }

    /// <summary>
    /// 下次落地时触发（调用参数0为本角色）
    /// </summary>
    public void AddJumpGroundEvent(EventInfo eventInfo)
    {
        jumpGroundEvents.Add(eventInfo);
    }

    /// <summary>
    /// 被击倒后落地时触发（调用参数0为本角色）
    /// </summary>
    public void AddFallingGroundEvent(EventInfo eventInfo)
    {
        fallingGroundEvents.Add(eventInfo);
    }

    public void ClearAllJumpGroundEvent()
    {
        jumpGroundEvents.Clear();
    }

    public void ClearAllFallingGroundEvent()
    {
        fallingGroundEvents.Clear();
    }

    #endregion

    #region 受力与受击

    /// <summary>
    /// 给角色一个衰减的速度
    /// </summary>
    public F CreateNewF(Vector3 force, float damp = 0.9f, bool bind = false, bool converselyX = false)
    {
        // An upward push while falling first zeroes the downward speed, so the force lifts the
        // character instead of only slowing the fall.
        if (force.y > 0 && rigidbody.velocity.y < 0)
        {
            Vector3 velocity = rigidbody.velocity;
            velocity.y = 0;
            rigidbody.velocity = velocity;
        }
        lastF = F.CreateF(transform, force, damp, bind);
        lastF.converselyX = converselyX;
        return lastF;
    }

    /// <summary>
    /// 打击停顿：time秒内受力、速度与动画停住，随绑定的动画换播而提前结束
    /// </summary>
    public void FLock(AniPlayer bindAni, float time)
    {
        // The longer of the running and new stop times is kept, so a short hit cannot cut a longer
        // stop.
        fLockTimer = Mathf.Max(fLockTimer, time);
        fLockAni = bindAni;
        // Without a bound animation, playId 0 is stored and only the timer ends the stop.
        fLockPlayId = bindAni != null ? bindAni.playId : 0;
        aniPlayer.Sleep(time);
        rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// 进入time秒的硬直
    /// </summary>
    public void ToHitState(float time)
    {
        hitFlag = true;
        // Keeps the longer stun, so a weak hit during a long stun does not shorten it.
        hitTimer = Mathf.Max(hitTimer, time);
        aimMove.move = false;
    }

    /// <summary>
    /// 播放受击动画，replay为假时已在受击中则不重播
    /// </summary>
    public void PlayHit(bool replay = true)
    {
        if (replay || !CheckAniName("Hit"))
        {
            PlayHitClip("Hit");
        }
    }

    public void PlayHitAir()
    {
        PlayHitClip("HitAir");
    }

    private void PlayHitClip(string aniName)
    {
        if (lockAniPlay)
        {
            return;
        }
        aniPlayer.Play(ModAniName(aniName));
        aimMove.move = false;
        EndActionStatus();
        // Flying characters get gravity back when hit so the Rigidbody pulls them down.
        if (info.fly)
        {
            rigidbody.useGravity = true;
        }
    }

    /// <summary>
    /// 受到一次命中（由ColliderCtl.Hit调用）
    /// </summary>
    internal void TakeDamage(CharaCtl attacker, Vector3 point, float damage)
    {
        lastAttacker = attacker;
        // The attacker is recorded even for zero damage, so whoever touched the character last
        // collects the gold on death.
        if (damage > 0)
        {
            // hp may go below zero; the next Update sees hp <= 0 and calls Death.
            info.hp -= damage;
            CreateDamageNumCtl(point, damage, 0, "");
        }
    }

    /// <summary>
    /// 显示伤害数字
    /// </summary>
    public DamageNumCtl CreateDamageNumCtl(Vector3 position, float value, float type, string text)
    {
        return DamageNumCtl.Create(position, value);
    }

    /// <summary>
    /// 抖动（体力不足等提示）
    /// </summary>
    public void Shake()
    {
        shakeTimer = 0.25f;
    }

    /// <summary>
    /// 在time秒内淡出消失，消失后不受攻击
    /// </summary>
    public void Gone(float time)
    {
        goneState = true;
        // Time is floored at 0.01 s to avoid dividing by zero; UpdateTimers runs the fade itself.
        goneSpeed = -1f / Mathf.Max(time, 0.01f);
    }

    /// <summary>
    /// 在time秒内淡入出现
    /// </summary>
    public void Show(float time)
    {
        goneState = false;
        // Clearing goneState at once makes the character touchable again before it is fully
        // visible.
        goneSpeed = 1f / Mathf.Max(time, 0.01f);
    }

    /// <summary>
    /// 部件
    /// </summary>
    public PartInfo GetPart(string partName)
    {
        // Returns null when no part has that name.
        return partsList.Find(part => part.name == partName);
    }

    /// <summary>
    /// 死亡：最后的攻击者得到金钱，AI死亡事件，然后销毁（在帧末移出列表）
    /// </summary>
    private void Death()
    {
        // Cleared first, so touchable and isLiving checks exclude this character while the death
        // event runs.
        isLiving = false;
        if (lastAttacker != null)
        {
            // Adds this character's gold to the last attacker's total.
            lastAttacker.info.gold += info.gold;
        }
        ai.CallDeathEvent(new EventInfo(null, "", lastAttacker));
        // Unity destroys the object at the end of the frame, and OnDestroy then removes it from
        // the character lists.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Also runs when the object is destroyed without Death, so list removal and the AI end
        // call happen either way.
        isLiving = false;
        charaList.Remove(this);
        teamManagerCtl.charaList.Remove(this);
        ai.CallEnd();
    }

    #endregion
}
