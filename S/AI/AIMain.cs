/*
 * Drives a computer-controlled character: each frame it measures distance, height and angle to the
 * current enemy and nearest teammate, steers toward a point around them, and picks attacks from a
 * registry of named actions. Subclasses fill that registry in ActionInit through AddActionInfo or
 * OverrideActionInfo and set stats in InfoInit, both of which OnStart calls after reading the
 * character's start tags. Timed action choice and movement run only on the server or in standalone
 * mode, and chosen actions reach other peers through NetDealAction or NetExecuteAction. While
 * actRateLock is set, UpdateActRate picks nothing and actRate is not rerolled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace S.AI
{
    public class AIMain : AIBase
    {
        /// <summary>
        /// 动作检查时间
        /// </summary>
        protected CDTimer moveTimer = new CDTimer(0.5f, null);
    
        /// <summary>
        /// 动作检查时间
        /// </summary>
        protected CDTimer actTimer = new CDTimer(0.05f, null);

        /// <summary>
        /// 行动冷却
        /// </summary>
        protected CDTimer cdTimer = new CDTimer(0.5f, null);

        /// <summary>
        /// 敌人距离
        /// </summary>
        protected float enemyDistance = float.MaxValue;
        /// <summary>
        /// 真实敌人距离
        /// </summary>
        protected float enemyUnBoxDistance = float.MinValue;
        /// <summary>
        /// 队友距离
        /// </summary>
        protected float teammatesDistance = float.MaxValue;
        /// <summary>
        /// 敌人角度
        /// </summary>
        protected float enemyAngle = 360;

        /// <summary>
        /// AI初始标记列表
        /// </summary>
        protected List<StartTagInfo> startTagList = new List<StartTagInfo>();

        /// <summary>
        /// 主动动作列表
        /// </summary>
        protected List<ActionInfo> mainActInfoList = new List<ActionInfo>();
        /// <summary>
        /// 动作列表
        /// </summary>
        protected List<ActionInfo> actInfoList = new List<ActionInfo>();
        /// <summary>
        /// 动作字典
        /// </summary>
        protected Dictionary<string, ActionInfo> actInfoDic = new Dictionary<string, ActionInfo>();

        /// <summary>
        /// 追击距离
        /// </summary>
        protected float lastAimDistance = 1;

        /// <summary>
        /// 最大权重
        /// </summary>
        private float maxWeight;

        /// <summary>
        /// Chooses which point around the enemy AIMove targets; it defaults to F2F, the first enum
        /// member.
        /// </summary>
        protected BaseMoveType baseMoveType;

        /// <summary>
        /// Lets AIMove steer even when the character is not in its base state.
        /// </summary>
        protected bool autoMove;

        /// <summary>
        /// Parses one start tag of the form name_value: "Face_L" gives tagName "Face" and value
        /// "L", a tag without an underscore gets an empty value, and anything after a second
        /// underscore is dropped.
        /// </summary>
        protected struct StartTagInfo
        {
            public string tagName;
            public string value;
            public StartTagInfo(string tag)
            {
                var temp = tag.Split('_');
                tagName = temp[0];
                if (temp.Length > 1) value = temp[1];
                else value = "";
            }
        }

        /// <summary>
        /// 主动行动最终计算比率
        /// </summary>
        protected float actRate = 0;
        /// <summary>
        /// 敌人高度差
        /// </summary>
        protected float enemyHeight = 0;
        /// <summary>
        /// 行动判断锁
        /// </summary>
        protected bool actRateLock = false;

        /// <summary>
        /// Name of the last action run through ExecuteAction by the owning player.
        /// </summary>
        protected string lastActionName = "";
        /// <summary>
        /// Passed as the invoke parameter to action events in ExecuteAction and sent to peers for
        /// NetExecuteAction.
        /// </summary>
        protected KeyEnum lastWpKeyEnum = 0;

        /// <summary>
        /// Y coordinate forced onto every movement target in AIMove; Bat raises it to 1.8.
        /// </summary>
        protected float nomalHeight = 1f;

        /// <summary>
        /// Extra per-action check, evaluated each time ActionInfo.condition is read.
        /// </summary>
        protected delegate bool Condition();

        /// <summary>
        /// One selectable action: weight biases ChoseAction, minHeight, minDistance, maxDistance
        /// and enemyAngle are the AICodition thresholds, and eventInfo performs it.
        /// </summary>
        protected class ActionInfo
        {
            public EventInfo eventInfo;
            public float weight;
            public string name;
            public float rate;
            public float enemyAngle;
            public float minHeight;
            public float minDistance;
            public float maxDistance;
            Condition _condition;
            /// <summary>
            /// Calls the delegate on every read, so the result reflects the character's state at
            /// that moment; the delegate must not be null.
            /// </summary>
            public bool condition { get { return _condition(); } }
            
            public ActionInfo(string name, float weight, float minHeight, float minDistance, float maxDistance, float enemyAngle, Condition condition, EventInfo eventInfo)
            {
                this.name = name;
                this.weight = weight;
                this.maxDistance = maxDistance;
                this.minDistance = minDistance;
                this.enemyAngle = enemyAngle;
                this.minHeight = minHeight;
                this.eventInfo = eventInfo;
                this._condition = condition;
                rate = 0;
            }

            
        }

        /// <summary>
        /// 动作对象池
        /// </summary>
        ObjectPool<ActionInfo> actionPool;

        /// <summary>
        /// Last movement target; its y is always overwritten with a fixed height before use.
        /// </summary>
        protected Vector3 aimPoint;

        /// <summary>
        /// Total absolute change of the hp rate within the current 3-second window.
        /// </summary>
        protected float deltaHpRate;
        private float lastHpRate;

        /// <summary>
        /// Each time it becomes usable, OnUpdate zeroes deltaHpRate to start a new window.
        /// </summary>
        CDTimer deltaHpRateCdTimer = new CDTimer(3, null);

        /// <summary>
        /// Replaces any queued main action with the named registered action; names not in
        /// actInfoDic are ignored.
        /// </summary>
        protected void AddMainActionInfo(string actionName)
        {
            ActionInfo actInfo;
            if (actInfoDic.TryGetValue(actionName, out actInfo))
            {
                actTimer.timer = actTimer.cdTime;
                mainActInfoList.Clear();
                mainActInfoList.Add(actInfo);
            }
        }

        /// <summary>
        /// 添加检查信息
        /// </summary>
        protected void AddActionInfo(ActionInfo actionInfo)
        {
            actInfoList.Add(actionInfo);
            // Names must be unique: Dictionary.Add throws on a repeated key, so OverrideActionInfo
            // is the way to replace an action.
            actInfoDic.Add(actionInfo.name, actionInfo);
        }

        /// <summary>
        /// 覆盖检查信息
        /// </summary>
        protected void OverrideActionInfo(ActionInfo actionInfo)
        {
            // Replacing in place keeps the action's list index, which NetDealAction relies on;
            // unknown names are appended.
            int temp = actInfoList.FindIndex((act) => { return act.name == actionInfo.name; });
            if (temp != -1)
            {
                actInfoList[temp] = actionInfo;
            }
            else
            {
                actInfoList.Add(actionInfo);
            }

            actInfoDic[actionInfo.name] = actionInfo;
        }

        /// <summary>
        /// 移除检查信息
        /// </summary>
        protected void RemoveActionInfo(string name)
        {
            // Removes the first list match and the key, and does nothing for an absent name; later
            // actions shift down one index.
            int temp = actInfoList.FindIndex((act) => { return act.name == name; });
            if (temp != -1)
            {
                actInfoList.RemoveAt(temp);
            }

            actInfoDic.Remove(name);
        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            // Being hit clears the lock so the next tick may choose again, and retargets the enemy
            // to the hit event's second parameter.
            actRateLock = false;
            enemy = eventInfo.GetParams<CharaCtl>(1);
        }

        /// <summary>
        /// Paces how often AIMove retargets.
        /// </summary>
        protected CDTimer aiMoveTimer = new CDTimer(0.25f, null);

        /// <summary>
        /// When false, OnUpdate still measures the enemy but never chooses actions.
        /// </summary>
        protected bool updateActRate = true;

        /// <summary>
        /// Returns the value of the first stored tag with this name, or an empty string when none
        /// matches.
        /// </summary>
        public string GetStartTagValue(string tag)
        {
            int index = startTagList.FindIndex(info=>info.tagName == tag);
            if (index != -1)
            {
                return startTagList[index].value;
            }
            return "";
        }

        protected void FacingEnemy()
        {
            if (enemy != null)
            {
                chara.FacingAimChara(enemy);
            }
        }

        protected void FacingTeammate()
        {
            if (recentTeammates != null)
            {
                chara.FacingAimChara(recentTeammates);
            }
        }

        /// <summary>
        /// True when the enemy lies on the side faceRate points to, at greater or equal x for 1 and
        /// lesser or equal x for -1; a shared x counts for both, and there is no enemy, false.
        /// </summary>
        protected bool facingSamePos
        {
            get
            {
                if (enemy != null)
                {
                    if ((chara.faceRate == 1 && enemy.transform.position.x >= chara.transform.position.x) ||
                        (chara.faceRate == -1 && enemy.transform.position.x <= chara.transform.position.x))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 选择行动
        /// </summary>
        protected void UpdateActRate()
        {
            // No choice is made while the character is controlled, hit, locked in an animation or
            // without an enemy, and the timers below are not renewed then.
            if (!aiControl || chara.inControlState || chara.hitState || chara.lockAniPlay || enemy == null)
            {
                return;
            }

            // Only the authority decides; other peers receive the outcome through NetDealAction.
            if (isServer || isStandaloneMode)
            {
                moveTimer.Renew();
                cdTimer.Renew();

                if (cdTimer.canUse)
                {
                    RenewActRate();
                    cdTimer.Use();
                }

                if (!actRateLock)
                {
                    actTimer.Renew();
                    if (actTimer.canUse)
                    {
                        if (mainActInfoList.Count > 0)
                        {
                            ActionInfo actInfo = mainActInfoList[0];
                            // A queued action is checked only against its thresholds, not its
                            // condition delegate, and stays queued until they pass.
                            if (AICodition(actInfo.minHeight, actInfo.minDistance, actInfo.maxDistance, actInfo.enemyAngle))
                            {
                                // The lock is held only around the synchronous invoke and released
                                // right after.
                                actRateLock = true;
                                FacingEnemy();

                                actInfo.eventInfo.Invoke();
                                mainActInfoList.RemoveAt(0);
                                actRateLock = false;
                            }
                        }
                        else
                        {
                            ChoseAction();
                        }


                        actTimer.Use();
                    }
                }
            }
        }

        /// <summary>
        /// 重置行动比率
        /// </summary>
        protected void RenewActRate()
        {
            if (!actRateLock)
            {
                // Draws a new value between 0 and 1; ResetAndLockActTime sets float.MaxValue
                // instead.
                actRate = GameHelp.Random(0f, 1f);
            }
        }

        /// <summary>
        /// Blocks weighted choice for lockTime through a scheduled task that receives this AIMain
        /// as its parameter and clears the lock; OnHitEvent can clear it earlier.
        /// </summary>
        protected void ResetAndLockActTime(float lockTime = 1f)
        {
            actRate = float.MaxValue;
            actRateLock = true;

            GameManager.AddTask(lockTime, new EventInfo((e) =>
            {
                var ai = e.GetParams<AIMain>();
                if (ai != null)
                {
                    ai.actRateLock = false;
                }
            }, "", this));
        }


        /// <summary>
        /// Spawns a flying fragment for each visible body-part sprite, pushed in a random, mostly
        /// upward direction.
        /// </summary>
        protected void DeathBreak()
        {
            if (chara != null)
            {
                foreach (var item in chara.partsList)
                {
                    if (item.render != null)
                    {
                        var temp = item.render.sprite;
                        if (temp != null && item.render.enabled && item.render.gameObject.activeSelf)
                        {
                            var breakCtl = PartBreakCtl.Create(item.render.transform.position, temp);
                            // Parenting and zeroing local values copies the part's world pose;
                            // parenting it to objRoot afterwards detaches the fragment while Unity
                            // keeps that pose.
                            breakCtl.transform.parent = item.render.transform;
                            breakCtl.transform.localPosition = Vector3.zero;
                            breakCtl.transform.localEulerAngles = Vector3.zero;
                            breakCtl.transform.localScale = Vector3.one;
                            breakCtl.transform.parent = GameManager.objRoot;

                            var fRate = Vector3.zero;
                            if (fRate == Vector3.zero)
                            {
                                // The horizontal direction is random and scaled by 0.2 to 3, y is
                                // 3 to 6, the result is combined with the last force's direction
                                // when there is one, and y is then made non-negative so fragments
                                // fly up.
                                fRate = GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(0.2f, 3);
                                fRate.y = GameHelp.Random(3, 6);
                                if (chara != null && chara.lastF != null)
                                {
                                    fRate = GameHelp.Multiply(fRate, chara.lastF.f.normalized);
                                }
                                fRate.y = Mathf.Abs(fRate.y);
                            }
                            // Random spin between -360 and 360, then a force lasting 0.5 to 0.85
                            // launches the fragment.
                            breakCtl.addAngle = GameHelp.Random(-360f, 360f);
                            F.CreateF(breakCtl.transform, fRate, GameHelp.Random(0.5f, 0.85f), false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// AI信息初始化
        /// </summary>
        protected virtual void InfoInit()
        {

        }

        /// <summary>
        /// AI动作初始化
        /// </summary>
        protected virtual void ActionInit()
        {

        }

        /// <summary>
        /// 执行行为
        /// </summary>
        protected bool ExecuteAction(string actionName,bool unCheck=false,float sp = 0,bool addActionIndex=true)
        {
            // Runs a named action on the owner's request, returning true when the checks pass,
            // even on a peer that is not the owner and did nothing.
            ActionInfo act;
            if(actInfoDic.TryGetValue(actionName,out act))
            {
                // unCheck skips both the sp and condition checks, and sp is still subtracted
                // afterwards.
                bool spcheck = chara.info.sp >= sp;
                if(((spcheck && act.condition)|| unCheck))
                {
                    // Only the owning player runs, pays for and broadcasts the action.
                    if(chara.playerID==GameManager.myPlayerID)
                    {
                        act.eventInfo.Invoke(lastWpKeyEnum);
                        lastActionName = actionName;
                        chara.info.sp -= sp;

                        if (addActionIndex)
                        {
                            chara.actionIndex++;
                        }
                        // The first four arguments are read back in this order by
                        // NetExecuteAction's Next calls, so their order must match.
                        ClientInvoke(NetExecuteAction, lastWpKeyEnum, actionName,chara.transform.position,chara.info.sp,chara.hitState,chara.aniPlayer.speed,
                            chara.aniPlayer.preAniName,chara.aniPlayer.playTimer);
                    }
                    return true;
                }
                else if(!spcheck)
                {
                    // Shake feedback is given only for an sp shortfall; a failed condition returns
                    // false silently.
                    chara.Shake();
                }
            }
            return false;
        }

        [NetEvent]
        void NetExecuteAction(ArgsInfo info)
        {
            if(chara == null)
            {
                return;
            }

            // The owner already ran the action locally, so only other peers replay it; reads
            // follow the send order of key, name, position and sp.
            if (chara.playerID != GameManager.myPlayerID)
            {
                KeyEnum key = info.Next<KeyEnum>();
                ActionInfo act;
                if (actInfoDic.TryGetValue(info.Next<string>(), out act))
                {
                    act.eventInfo.Invoke(key);
                    chara.transform.position = info.Next<Vector3>();
                    chara.info.sp = info.Next<float>();
                }
            }
        }

        /// <summary>
        /// 执行行为
        /// </summary>
        protected void ExecuteActionWithKey(string actionName,KeyEnum keyEnum,bool otherCodition=true)
        {
            // otherCodition is evaluated first, so the key state is not read when it is false.
            if(otherCodition && chara.controler.KeyDown(keyEnum))
            {
                ExecuteAction(actionName);
            }
        }

        /// <summary>
        /// 行动条件判断
        /// </summary>
        protected bool AICodition(float height,float minDistance,float maxDistance,float angle=15)
        {
            // Uses the unboxed distance for the lower bound and the other one for the upper bound.
            // With Bat's thresholds (height 0, distances 0 to 5, angle 50), an enemy at distance
            // 3, height 0.2 and angle 40 passes, while distance 6 fails.
            return enemyHeight >= height &&
                   enemyUnBoxDistance >= minDistance &&
                   enemyDistance <= maxDistance && 
                   enemyAngle <= angle;
        }


        /// <summary>
        /// 选择行动
        /// </summary>
        protected void ChoseAction()
        {
            // For characters not on team 1, the whole choice is skipped unless a random value
            // between 0 and 1 falls below difficultyLevelRate minus aiLevel times 0.05, so for a
            // rate of 0.8 and aiLevel 2 it must fall below 0.7.
            if (chara.info.team != 1)
            {
                if (GameHelp.Random(0f, 1f) >= BattlePanelCtl.difficultyLevelRate - (aiLevel * 0.05f))
                {
                    return;
                }
            }

            // Works on a copy so rejected candidates can be dropped without touching the registry;
            // each action is tried at most once per call.
            List<ActionInfo> temp = new List<ActionInfo>(actInfoList);

            while (temp.Count > 0)
            {
                int listIndex = GameHelp.Random(0, temp.Count - 1);

                ActionInfo item = temp[listIndex];
                // With weights 1 and 3, maxWeight is 4 and the rates are 0.25 and 0.75.
                float weightRate = item.weight / maxWeight;

                // Raising aiLevel narrows the draw: at aiLevel 2 it is between 0 and 0.5, so a
                // rate of 0.75 always passes and 0.25 passes only on a draw of at most 0.25.
                float randomRate = GameHelp.Random(0, 1f - (aiLevel * 0.25f));
                if (weightRate >= randomRate)
                {
                    int index = actInfoList.FindIndex((act) => { return act.name == item.name; });
                    if (DealAction(index))
                    {
                        return;
                    }
                }

                // Candidates that fail the roll or DealAction are dropped; if all fail, nothing
                // runs this tick.
                temp.RemoveAt(listIndex);
            }
        }

        /// <summary>
        /// Checks an action's thresholds and condition, then broadcasts its index and the current
        /// position so that NetDealAction performs it.
        /// </summary>
        protected bool DealAction(int index)
        {
            ActionInfo act = actInfoList[index];
            if (AICodition(act.minHeight, act.minDistance, act.maxDistance, act.enemyAngle) &&
                act.condition)
            {
                FacingEnemy();

                actRateLock = true;
                Invoke(NetDealAction, index, chara.transform.position);

                actRateLock = false;

                return true;
            }
            return false;
        }

        [NetEvent]
        void NetDealAction(ArgsInfo info)
        {
            if (chara == null)
            {
                return;
            }

            // The index must name the same action on every peer; the sent position is applied
            // after the action starts.
            int index = info.Next<int>();
            actInfoList[index].eventInfo.Invoke();
            chara.transform.position = info.Next<Vector3>();
        }

        protected override void OnStart()
        {
            // aiStartTag holds space-separated tags, each parsed by StartTagInfo.
            if (chara.aiStartTag != "")
            {
                var tempList = chara.aiStartTag.Split(' ');
                foreach (var item in tempList)
                {
                    var temp = new StartTagInfo(item);
                    // Face_L sets faceRate to 1 and Face_R sets it to -1; any other value leaves
                    // it unchanged.
                    if (temp.tagName == "Face")
                    {
                        if (temp.value == "L")
                        {
                            chara.faceRate = 1;
                        }
                        else if (temp.value == "R")
                        {
                            chara.faceRate = -1;
                        }
                    }
                    else if (temp.tagName == "Enemy")
                    {
                        // For a boss, the camera locks onto this character, and a task then slows
                        // world time to 0.01, zooms in and shows the debut UI. When the UI
                        // finishes, another task restores the time scale and the saved camera
                        // binds, and the BGM is swapped.
                        if (temp.value == "Boss")
                        {
                            // Copied because the live list is cleared on the next line and must be
                            // restored later.
                            var bindList = new List<Transform>(GameManager.instance.cameraLockCtl.bindList);

                            GameManager.instance.cameraLockCtl.bindList.Clear();
                            GameManager.instance.cameraLockCtl.AddBind(chara.transform);
                            GameManager.AddTask(1f, new EventInfo((e) =>
                              {
                                  Game.worldTimeScale = 0.01f;
                                  GameManager.instance.cameraLockCtl.Zoom(1.5f, 1f, 2);
                                  var ctl = CharaDebutUICtl.Create(chara, new EventInfo((_e) =>
                                  {
                                      GameManager.AddTask(0.5f, new EventInfo((__e) =>
                                      {
                                          Game.worldTimeScale = 1f;
                                          GameManager.instance.cameraLockCtl.bindList = __e.GetParams<List<Transform>>();
                                      }, "", _e.GetParams<List<Transform>>()), false);
                                  }, "", bindList));
                              }, "", bindList),false);
                            Game.SwapBGM("6", "mp3", 4,false);
                        }
                    }
                    else
                    {
                        startTagList.Add(temp);
                    }
                }
            }

            // Subclass hooks run after tag parsing, so GetStartTagValue already works inside them.
            InfoInit();
            ActionInit();

            actionPool = new ObjectPool<ActionInfo>(actInfoList, "weight");

            maxWeight = 0;
            foreach (var item in actInfoList)
            {
                maxWeight += item.weight;
            }

            // Seeds lastHpRate so the first frame adds no change to deltaHpRate.
            lastHpRate = chara.info.hpRate;
        }

        /// <summary>
        /// Every aiMoveTimer period, picks a movement target near the enemy or, for team 1 without
        /// an enemy, near the nearest teammate, and hands it to aimMove.
        /// </summary>
        protected virtual void AIMove()
        {
            // Renewed before the state check so the timer keeps counting while movement is
            // blocked.
            aiMoveTimer.Renew();
            if (chara.inControlState || chara.lockAniPlay || chara.hitState || chara.faceLock)
            {
                return;
            }
            if (aiControl)
            {
                if (aiMoveTimer.canUse)
                {
                    aiMoveTimer.Use();
                    if (chara.inBaseState || autoMove)
                    {
                        if (enemy == null)
                        {
                            // With no enemy, only team-1 characters follow the nearest teammate,
                            // aiming 1 to 2 units away; others hold position.
                            if (recentTeammates != null && chara.info.team == 1)
                            {
                                aimPoint = recentTeammates.GetAtkPoint(chara.transform.localPosition, GameHelp.Random(1f, 2), 180);
                                aimPoint.y = nomalHeight;

                                chara.FacingPosition(aimPoint);

                                chara.aimMove.Aim(aimPoint);
                            }

                        }
                        else
                        {
                            FacingEnemy();
                            // F2F aims in front of the enemy, F2B behind it, F2BRAN around or
                            // behind it at random, and RAN at a random one of the three.
                            if (baseMoveType == BaseMoveType.F2F)
                            {
                                aimPoint = enemy.GetAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                            }
                            else if (baseMoveType == BaseMoveType.F2B)
                            {
                                aimPoint = enemy.GetBackAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                            }
                            else if (baseMoveType == BaseMoveType.F2BRAN)
                            {
                                if (GameHelp.Random(1, 3) == 1)
                                {
                                    aimPoint = enemy.GetRoundAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                                }
                                else
                                {
                                    aimPoint = enemy.GetBackAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                                }
                            }
                            else if (baseMoveType == BaseMoveType.RAN)
                            {
                                int ran = GameHelp.Random(1,3);
                                if(ran == 1)
                                {
                                    aimPoint = enemy.GetRoundAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                                }
                                else if(ran == 2)
                                {
                                    aimPoint = enemy.GetAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                                }
                                else
                                {
                                    aimPoint = enemy.GetBackAtkPoint(chara.transform.localPosition, lastAimDistance, 30);
                                }
                            }
                            // Flattens the target to the hover height, 1 by default.
                            aimPoint.y = nomalHeight;
                            
                            chara.aimMove.Aim(aimPoint);
                        }
                    }
                }
            }
        }

        protected enum BaseMoveType
        {
            F2F,
            F2B,
            RAN,
            F2BRAN
        }

        protected override void OnUpdate()
        {
            // Movement is decided only by the authority.
            if (isStandaloneMode || isServer)
            {
                if (!chara.staticObj)
                {
                    AIMove();
                }
            }

            // The window is reset before accumulating, so this frame's change counts in the new
            // window.
            deltaHpRateCdTimer.Renew();
            if(deltaHpRateCdTimer.canUse)
            {
                this.deltaHpRate = 0;
                deltaHpRateCdTimer.Use();
            }

            // A hp rate going from 1.0 to 0.8 and then to 0.9 adds 0.2 + 0.1 = 0.3.
            this.deltaHpRate += Mathf.Abs(lastHpRate - chara.info.hpRate);
            lastHpRate = chara.info.hpRate;

            if (recentTeammates != null)
            {
                teammatesDistance = recentTeammates.GetLocalDistance(chara);
            }
            else
            {
                teammatesDistance = float.MaxValue;
            }
            if (enemy != null)
            {
                enemyUnBoxDistance = enemy.GetLocalDistance(chara,false);
                enemyDistance = enemy.GetLocalDistance(chara);
                // Absolute vertical gap, so an enemy above or below counts the same.
                enemyHeight = Mathf.Abs((enemy.transform.position - chara.transform.position).y);

                // Both y values are zeroed so the angle is measured on the ground plane.
                Vector3 ememyDis = enemy.transform.localPosition;
                ememyDis.y = 0;
                Vector3 botDis = chara.transform.localPosition;
                botDis.y = 0;

                // A raw angle of 0 becomes 90, 90 becomes 0, and 180 becomes 90.
                enemyAngle = (GameHelp.GetWolrdAngle(ememyDis, botDis, "Y",true) + 90) % 180;
            }
            else
            {
                // Only this distance is reset; it alone makes AICodition fail for any finite
                // maxDistance.
                enemyDistance = float.MaxValue;
            }

            if (updateActRate)
            {
                UpdateActRate();
            }
            
        }


    }
}
