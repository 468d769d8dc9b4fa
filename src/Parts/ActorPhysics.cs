/*
 * Moves, animates and fights for one actor on a grid of cells. The Position setter copies a
 * position into the backing field, the skeleton and the GameObject. WalkTarget starts a walk that
 * Update advances each frame toward the target. Every AttackActor overload ends in the
 * six-argument form, which fires veto events, plays an attack animation and schedules the damage
 * step with ParentObject.After to land near the animation's hit frame. FireEvent handles
 * CommandMove: it tries stamina abilities, checks what lies in the target cells (fights, swaps,
 * doors, chests, stairs), then steps into the new cell and handles ice and slime, recursing to
 * slide.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using QualeVel.Particles;
namespace QualeVel.Parts
{
    public class ActorPhysics: IPart
    {
        /// <summary>
        /// Side length of the square footprint in cells. CommandMove checks Size × Size cells
        /// anchored at the current cell, so Size 2 tests the neighbours of four cells in the move
        /// direction.
        /// </summary>
        public int Size = 1;
        public Skeleton Skeleton = new Skeleton();
        /// <summary>
        /// Backing field for Position. It is public, so writing it directly skips the dead check
        /// and leaves the skeleton and GameObject where they were.
        /// </summary>
        public Vector3 _Position = new Vector3(0, 0, 0);
        /// <summary>
        /// When true, CommandMove ignores a target cell's IsWalkable result.
        /// </summary>
        public bool Ghost;
        public float Opacity = 1;
        /// <summary>
        /// Units per second during a walk. Update moves by WalkSpeed × deltaTime, so 500 at a 0.02
        /// s frame covers 10 units.
        /// </summary>
        public float WalkSpeed = 500.0f;
        public int Stun;
        /// <summary>
        /// Where the current walk ends. It is written only through WalkTarget and read by Update
        /// and HurryWalk.
        /// </summary>
        private Vector3 _WalkTarget = new Vector3(0, 0, 0);
        /// <summary>
        /// Set by CommandMove when the actor enters a new cell, or when the player swaps places
        /// with a non-hostile actor.
        /// </summary>
        public bool bMoved = false;
        public bool bWaited = false;
        /// <summary>
        /// Captured when an attack starts and played when its delayed damage step runs.
        /// </summary>
        public string AttackSound = "Splat";
        public bool _bActed = false;
        /// <summary>
        /// Marks that this actor used its turn. CommandMove sets it on moves, attacks, swaps and
        /// blocked moves. It stays untouched when an entering-cell event vetoes, when an ability's
        /// OnBeforeMove takes the move, or when the player walks into an unwalkable cell.
        /// </summary>
        public bool bActed
        {
            get
            {
                return _bActed;
            }
            set
            {
                _bActed = value;
            }
        }
        /// <summary>
        /// Both single-axis setters rebuild a full vector and assign Position, so the dead check,
        /// skeleton and transform stay in step.
        /// </summary>
        public float Positionx
        {
            get
            {
                return _Position.x;
            }
            set
            {
                this.Position = new Vector3(value, _Position.y, _Position.z);
            }
        }
        public float Positiony
        {
            get
            {
                return _Position.y;
            }
            set
            {
                this.Position = new Vector3(_Position.x, value, _Position.z);
            }
        }
        public Vector3 Position
        {
            get
            {
                return _Position;
            }
            set
            {
                // Once the parent actor is dead, every write is ignored, so walks and slides stop
                // moving its body.
                if (ParentObject.Dead)
                    return;
                _Position = new Vector3(value.x, value.y, value.z);
                // The skeleton and the GameObject follow the stored value; skipping either would
                // leave the drawn sprite or the transform apart from _Position.
                Skeleton.SetPosition(value);
                ParentObject.GO.transform.position = value;
            }
        }
        public Vector2 Position2D
        {
            get
            {
                return new Vector2(_Position.x, this.Position.y);
            }
        }
        /// <summary>
        /// Write-only. Setting it starts a walk that Update carries out frame by frame.
        /// </summary>
        public Vector3 WalkTarget
        {
            set
            {
                // An actor still at the origin is treated as unplaced and jumps straight to the
                // target, with no walk and no animation.
                if (this.Position == new Vector3(0, 0, 0))
                {
                    _WalkTarget = value;
                    this.Position = value;
                    return;
                }
                // If a walk is under way, the actor snaps to the old target first, so a new walk
                // always starts from a finished step rather than mid-way.
                if (bWalking)
                    this.Position = _WalkTarget;
                _WalkTarget = value;
                bWalking = true;
                // Skips the walk animation for this one walk, then resets itself.
                if (this.SurpressWalkAnimation)
                {
                    this.SurpressWalkAnimation = false;
                    return;
                }
                // The walk animation starts only when some animation is current and its name lacks
                // WALK in any casing, so a running walk isn't restarted. With no current
                // animation, none is started.
                if (ParentObject.CurrentAnimation != null && !ParentObject.CurrentAnimation.ToUpper().Contains("WALK"))
                    ParentObject.pPhysics.Skeleton.PlaySpriterTagAnimation("Animation_Walk", null);
            }
        }
        /// <summary>
        /// A non-zero value replaces WalkSpeed for the current walk; Update sets it back to 0 when
        /// the walk ends.
        /// </summary>
        public float HurryWalkSpeed = 0.0f;
        /// <summary>
        /// True from a WalkTarget write until Update reaches the target.
        /// </summary>
        private bool bWalking = false;
        public bool SurpressWalkAnimation = false;
        /// <summary>
        /// Snaps to the walk target but leaves bWalking set. The next Update then finds zero
        /// distance and ends the walk, resetting HurryWalkSpeed.
        /// </summary>
        public void HurryWalk()
        {
            this.Position = _WalkTarget;
        }

        /// <summary>
        /// Subscribing to CommandMove is what routes move commands to FireEvent below.
        /// </summary>
        public override void Register(Actor Object)
        {
            this.Skeleton.ParentActor = Object;
            Object.RegisterPartEvent(this, "CommandMove");
        }
        /// <summary>
        /// Called from the delayed damage step; a false result cancels the damage and every
        /// after-attack event. With a PoisonMelee part, an already poisoned target has its Poisoned
        /// duration raised by 1, and any other target gets Poisoned(2). This happens before the
        /// OnMeleeHit event, so a veto does not undo it.
        /// </summary>
        public bool OnMeleeHit(Actor CombatObject)
        {
            if (this.ParentObject.HasPart("PoisonMelee"))
            {
                if (CombatObject.HasEffect("Poisoned"))
                    CombatObject.GetEffect("Poisoned").Duration += 1;
                else
                    CombatObject.ApplyEffect(new Poisoned(2));
            }
            return ParentObject.FireEvent(new ActorEvent("OnMeleeHit", "Target", CombatObject)); ;
        }
        /// <summary>
        /// Players take the damage modifier of the selected ability, other actors pass -1000. Both
        /// use the '*Animation_Melee' tag animation.
        /// </summary>
        public void AttackActor(BaseAdventuringAbility Ability, Actor CombatObject)
        {
            if (this.IsPlayer())
                AttackActor(Ability, CombatObject, AdventureController.Controller.SelectedAbility.GetDamageModifier(), "*Animation_Melee", string.Empty);
            else
                AttackActor(Ability, CombatObject, -1000, "*Animation_Melee", string.Empty);
        }
        /// <summary>
        /// Players attack with the given animation and no ability. Others ignore Animation and go
        /// through the DamageMod overload, which uses the '*Animation_Melee' tag. Passing null as
        /// Animation, as Cleave does, skips the player's animation and leaves the delay at 0.
        /// </summary>
        public void AttackActor(Actor CombatObject, string Animation = "")
        {
            if(this.IsPlayer())
            {
                AttackActor(null, CombatObject, AdventureController.Controller.SelectedAbility.GetDamageModifier(), Animation, string.Empty);
            }
            else
            {
                AttackActor(CombatObject, -1000, string.Empty);
            }
        }
        /// <summary>
        /// Fixed DamageMod, the basic melee tag animation and no ability.
        /// </summary>
        public void AttackActor(Actor CombatObject, int DamageMod, string DamageType = "")
        {
            AttackActor(null, CombatObject, DamageMod, "*Animation_Melee", DamageType);
        }
  
        /// <summary>
        /// Like the two-argument form, but carries DamageType, which the damage step passes to
        /// BeforeDealDamage and checks for 'Basic'.
        /// </summary>
        public void AttackActor(Actor CombatObject, string Animation, string DamageType)
        {
            if(this.IsPlayer())
            {
                AttackActor(null, CombatObject, AdventureController.Controller.SelectedAbility.GetDamageModifier(), Animation, DamageType);
            }
            else
            {
                AttackActor(null, CombatObject, -1000, Animation, DamageType);
            }
        }
        /// <summary>
        /// Nothing happens if the target is missing, dead or destroyed. The three veto checks below
        /// all run even after one has failed, because each only clears bAllowAttack.
        /// </summary>
        public void AttackActor(BaseAdventuringAbility Ability, Actor CombatObject, int DamageMod, string Animation, string DamageType, int BonusDamage = 0)
        {
            if (CombatObject == null || CombatObject.Dead || CombatObject.bDestroyed)
                return;
            bool bAllowAttack = true;
            string Sound = this.AttackSound;
            float nDelay = 0.0f;
            // Direction is taken now, before the delay, and handed to Ability.AfterAttack later.
            string Direction = ParentObject.CurrentCell.GetDirectionFromCell(CombatObject.CurrentCell);
            if (!CombatObject.FireEvent(new ActorEvent("BeforeBeingAttacked", "Attacker", ParentObject)))
                bAllowAttack = false;
            if (!ParentObject.FireEvent(new ActorEvent("BeforeAttack", "Target", CombatObject)))
                bAllowAttack = false;
            if (Ability != null)
            {
                if (!Ability.BeforeAttack(CombatObject))
                    bAllowAttack = false;
            }
            if (!String.IsNullOrEmpty(Animation))
            {
                string RefAnim = Animation;
                // A leading '*' marks a blueprint tag name rather than an animation.
                // '*Animation_Melee' becomes the value of the Animation_Melee tag, unless a
                // BasicMeleeOverride property replaces it. With neither, no animation plays and
                // the delay stays 0.
                if (Animation[0] == '*')
                {
                    Animation = Animation.Substring(1);
                    if (this.ParentObject.HasProperty("BasicMeleeOverride"))
                    {
                        Animation = this.ParentObject.GetProperty("BasicMeleeOverride", string.Empty);
                    }
                    else if (ParentObject.GetBlueprint().HasTag(Animation))
                        Animation = ParentObject.GetBlueprint().Tags[Animation];
                    else
                        Animation = null;
                }
                if (!String.IsNullOrEmpty(Animation))
                {
                    // The damage step fires HitLead seconds before the animation ends, and a
                    // HitTimeOffset tag adds to the lead. Example: a 600 ms animation with no tag
                    // gives 0.6 − 0.1 = 0.5 s. A lead longer than the animation gives a negative
                    // delay, which is clamped to 0 below.
                    float HitLead = 0.1f;
                    if (ParentObject.GetBlueprint().HasTag("HitTimeOffset"))
                        HitLead += Convert.ToSingle(ParentObject.GetBlueprint().GetTag("HitTimeOffset"), System.Globalization.CultureInfo.InvariantCulture);
                    nDelay = (SpriterAnimationManager.GetAnimation(Animation).Length / 1000.0f) - HitLead;
                    bool bSwapWeapon = false;
                    SpriterAnimationBone.ImageRemapEntry Original = null;
                    // Archer players show a dagger instead of the pitchfork during basic melee by
                    // remapping two skeleton images; the animation's completion callback writes
                    // back the saved entry.
                    if (ParentObject.IsPlayer() && RefAnim.Contains("Animation_Melee") && PickClassView.SelectedClass == "Archer" && ParentObject.pPhysics.Skeleton.ImageRemap.ContainsKey("blockhead_animation,blockhead_weapons_pitchfork"))
                    {
                        bSwapWeapon = true;
                        Original = ParentObject.pPhysics.Skeleton.ImageRemap["blockhead_animation,blockhead_weapons_pitchfork"];
                        ParentObject.pPhysics.Skeleton.ImageRemap["blockhead_animation,blockhead_weapons_pitchfork"] = new SpriterAnimationBone.ImageRemapEntry("BaseItemAtlas1,dagger_1");
                        ParentObject.pPhysics.Skeleton.ImageRemap["blockhead_animation,pitchfork_stab"] = new SpriterAnimationBone.ImageRemapEntry("BaseItemAtlas1,dagger_1");
                    }
                    ParentObject.pPhysics.Skeleton.PlaySpriterAnimation(Animation, () =>
                    {
                        if(bSwapWeapon)
                        {
                            ParentObject.pPhysics.Skeleton.ImageRemap["blockhead_animation,blockhead_weapons_pitchfork"] = Original;
                            ParentObject.pPhysics.Skeleton.ImageRemap["blockhead_animation,pitchfork_stab"] = Original;

                        }
                    });
                    if (nDelay < 0.0f)
                        nDelay = 0.0f;
                }
            }
            // A vetoed attack stops only here, after its animation has already started, so the
            // swing is shown but no damage step is scheduled.
            if (!bAllowAttack)
                return;
            // The lambda captures Ability, CombatObject, Sound, Direction, DamageType and
            // BonusDamage from the call and runs after nDelay seconds.
            ParentObject.After(nDelay, () =>
            {
                int nDamage = 0;
                int nMaxDamage = 0;
                int nMinDamage = 0;
                // A non-player attacker whose Combat part has a PlayerHealOnDamage roll heals the
                // player each time this step runs, whatever the target. Only a positive roll
                // heals, and it sends four particles from the attacker to the player.
                if(!IsPlayer() && !string.IsNullOrEmpty(this.ParentObject.GetPart<Combat>().PlayerHealOnDamage))
                {
                    int Heal = Rules.Roll(ParentObject.GetPart<Combat>().PlayerHealOnDamage);
                    if(Heal > 0)
                    {
                        Player.GetPart<Combat>().Health += Heal;
                        Player.PlaySound("slurp");
                        for(int i = 0; i < 4; i++)
                        {
                            ParticleManager.AddSpliner("BaseAtlas1,splat" + Rules.Random(1, 3) + "grey", new Vector3(this.ParentObject.CurrentCell.Center.x, this.ParentObject.CurrentCell.Center.y + 32.0f, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32.0f, 5), 0.35f + Rules.Random(1, 10) / 50.0f, null, 1.0f, null, new Color(0.722f, 0.074f, 0.203f));
                        }
                    }
                }
                ParentObject.PlaySound(Sound);
                // Damage range: a player uses the class range when there is no ability and the
                // ability's range otherwise. Other actors use their Combat LowDamage and
                // HighDamage.
                if (IsPlayer())
                {
                    if (Ability == null)
                    {
                        nMinDamage = AdventureController.Controller.PlayerClass.GetLowerDamage();
                        nMaxDamage = AdventureController.Controller.PlayerClass.GetUpperDamage();
                    }
                    else
                    {
                        nMinDamage = Ability.GetLowerDamage();
                        nMaxDamage = Ability.GetUpperDamage();
                    }
                }
                else
                {
                    nMinDamage = ParentObject.GetPart<Combat>().LowDamage;
                    nMaxDamage = ParentObject.GetPart<Combat>().HighDamage;
                }
                // BonusDamage is added after the roll and the sum is floored at 0. A roll of 1
                // with BonusDamage -3 gives 0, so no damage events fire.
                nDamage = Rules.Random(nMinDamage, nMaxDamage) + BonusDamage;
                if (nDamage < 0)
                    nDamage = 0;
                // A false OnMeleeHit stops here, after the sound, skipping the damage and every
                // after-attack event.
                if (!OnMeleeHit(CombatObject))
                    return;
                if(nDamage > 0)
                {
                    // Listeners of BeforeDealDamage may change the Damage parameter, and health
                    // drops by whatever value it holds afterwards. AfterDealDamage, OnAfterAttack
                    // and the shield return below still go by the rolled nDamage.
                    ActorEvent Evt = ActorEvent.New("BeforeDealDamage");
                    Evt.AddParameter("Target", CombatObject);
                    Evt.AddParameter("Damage", nDamage);
                    Evt.AddParameter("DamageType", DamageType);
                    ParentObject.FireEvent(Evt);
                    CombatObject.GetPart<Combat>().Health -= Evt.GetParameter<int>("Damage");
                }
                if (nDamage > 0)
                    ParentObject.FireEvent(new ActorEvent("AfterDealDamage", "Target", CombatObject));
                // The selected ability's hook runs on every player attack, including ones made
                // with no ability or with a different one.
                if (ParentObject.IsPlayer() && AdventureController.Controller.SelectedAbility != null)
                    AdventureController.Controller.SelectedAbility.OnAfterAttack(nDamage);
                if (Ability != null)
                    Ability.AfterAttack(CombatObject, Direction);
                // Any DamageType containing 'Basic' also fires AfterBasicAttack.
                if (DamageType.Contains("Basic"))
                    ParentObject.FireEvent(new ActorEvent("AfterBasicAttack", "Target", CombatObject));
                ParentObject.FireEvent(new ActorEvent("AfterAttack", "Target", CombatObject));
                CombatObject.FireEvent(new ActorEvent("AfterAttacked", "Attacker", ParentObject));
                // Shielded reflects part of the rolled damage back. DamageReturn 0.5 on 5 damage
                // costs the attacker (int)2.5 = 2 health.
                if (nDamage > 0 && CombatObject.HasEffect("Shielded"))
                {
                    Shielded ShieldEffect = CombatObject.GetEffect("Shielded") as Shielded;
                    ShieldEffect.FireEvent(new ActorEvent("ShieldProc"));
                    if (ShieldEffect.DamageReturn > 0)
                        ParentObject.GetPart<Combat>().Health -= (int)(nDamage * ShieldEffect.DamageReturn);
                }
            });
        }
        /// <summary>
        /// The root bone updates once every AnimationFrameskip calls to Update. With 3, the counter
        /// goes 1→2→3, and on the third call it resets to 1 and updates; with 1, it updates on
        /// every call.
        /// </summary>
        public int AnimationFrameskip = 1;
        int AnimationFramecount = 1;
        public override void Update()
        {
            // Animation advances only for a visible actor that has bones and whose cell is absent
            // or allows animating contents. Only the first bone is updated, and only if it is a
            // SpriterAnimationBone.
            if (this.Skeleton != null && this.Skeleton.Bones.Count > 0)
            {
                if(this.ParentObject.Visible)
                {
                    if (this.ParentObject.CurrentCell == null || this.ParentObject.CurrentCell.AnimateContents())
                    {
                        if (AnimationFramecount < AnimationFrameskip)
                            AnimationFramecount += 1;
                        else
                        {
                            AnimationFramecount = 1;
                            SpriterAnimationBone pBone = this.Skeleton.Bones[0] as SpriterAnimationBone;
                            if (pBone != null)
                                pBone.Update();
                        }
                    }
                }
                
            }
            // A walk moves by at most speed × deltaTime per frame through
            // ParentObject.SetPosition. It ends once the stored position reaches the target, which
            // also clears HurryWalkSpeed. The camera follows a walking player on every frame.
            if (bWalking)
            {
                float nWalkSpeed = WalkSpeed;
                if (HurryWalkSpeed != 0)
                    nWalkSpeed = HurryWalkSpeed;
                ParentObject.SetPosition(Vector3.MoveTowards(this.Position, _WalkTarget, nWalkSpeed * UnityEngine.Time.deltaTime));
                if (Vector3.Distance(_Position, _WalkTarget) <= 0)
                {
                    this.Position = _WalkTarget;
                    bWalking = false;
                    this.HurryWalkSpeed = 0.0f;
                }
                if (ParentObject.IsPlayer())
                    ParentObject.CenterCamera();
            }
        }
        /// <summary>
        /// Only CommandMove is handled here; every other event, and a CommandMove that runs to the
        /// end, goes on to base.FireEvent. Early returns give true for handled commands (attacks,
        /// door use, vetoed entry) and false when the view or BeforeMove refuses the move.
        /// </summary>
        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "CommandMove")
            {
                // For the player, the current view may refuse the move first, then any BeforeMove
                // listener. Both refusals return false without using the turn.
                if (ParentObject.IsPlayer() && !ViewManager.Manager.CurrentView.OnMove(E.GetParameter("Direction") as string))
                {
                    return false;
                }
                if (!ParentObject.FireEvent("BeforeMove"))
                    return false;
                // Trying to move breaks a Cocooned effect even when the move later fails.
                if (ParentObject.HasEffect("Cocooned"))
                    ParentObject.RemoveEffect("Cocooned");
                string Direction = E.GetParameter("Direction") as string;
                // The player and PlayerFlip actors flip when moving west and unflip when moving
                // east; everyone else does the reverse. A direction containing neither W nor E
                // leaves the flip unchanged.
                if ((ParentObject.IsPlayer() || ParentObject.HasTag("PlayerFlip")) && Direction.Contains("W") || (!ParentObject.IsPlayer() && !ParentObject.HasTag("PlayerFlip") && Direction.Contains("E")))
                {
                    ParentObject.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Flipped;
                }
                else if ((ParentObject.IsPlayer() || ParentObject.HasTag("PlayerFlip")) && Direction.Contains("E") || (!ParentObject.IsPlayer() && !ParentObject.HasTag("PlayerFlip") && Direction.Contains("W")))
                {
                    ParentObject.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Unflipped;
                }
                // A selected ability may take over the move: OnBeforeMove returning false ends the
                // command as handled, without moving or setting bActed.
                if (ParentObject.IsPlayer() && AdventureController.Controller.SelectedAbility != null && !AdventureController.Controller.SelectedAbility.OnBeforeMove(Direction))
                    return true;
                // Stamina abilities apply only while the player has stamina left, and only when a
                // target is found. Otherwise the command falls through to the next ability and
                // then to a normal move.
                if (ParentObject.IsPlayer() && AdventureController.Controller.Stamina > 0)
                {
                    // PitchforkPoke hits whatever combat object stands in the target cell, for 1
                    // stamina.
                    if (AdventureController.Controller.PlayerClass.AbilitiesByCommand.ContainsKey("PitchforkPoke") && AdventureController.Controller.PlayerClass.AbilitiesByCommand["PitchforkPoke"].IsSelected)
                    {
                        Cell targetCell = ParentObject.CurrentCell.GetCellFromDirection(Direction);
                        bool bAttacked = false;
                        if (targetCell != null && targetCell.CombatObject != null)
                        {
                            bAttacked = true;
                            this.AttackActor(targetCell.CombatObject, "blockhead/pichfork_doublestab");
                        }
                        if (bAttacked)
                        {
                            AdventureController.Controller.Stamina -= 1;
                            ParentObject.pPhysics.bActed = true;
                            return true;
                        }
                    }
                    // VampireBite attacks with the ability itself and DamageType 'Vampric', then
                    // heals the player by 2 and costs 1 stamina.
                    if (AdventureController.Controller.PlayerClass.AbilitiesByCommand.ContainsKey("VampireBite") && AdventureController.Controller.PlayerClass.AbilitiesByCommand["VampireBite"].IsSelected)
                    {
                        Cell targetCell = ParentObject.CurrentCell.GetCellFromDirection(Direction);
                        Actor Target = null;
                        if (targetCell != null && targetCell.CombatObject != null)
                        {
                            Target = targetCell.CombatObject;
                            this.AttackActor(AdventureController.Controller.PlayerClass.AbilitiesByCommand["VampireBite"], Target, 0, "blockhead/pichfork_doublestab", "Vampric");
                        }
                        if (Target != null)
                        {
                            AdventureController.Controller.Stamina -= 1;
                            ParentObject.GetPart<Combat>().Health += 2;
                            ParentObject.pPhysics.bActed = true;
                            return true;
                        }
                    }
                    // Cleave triggers only when a non-player stands in the move direction. It then
                    // attacks every combat object in the full ring of adjacent cells; numTargets
                    // is 1, so there is one pass. Each target gets its own attack with a null
                    // animation, so every damage step is scheduled with a zero delay. The stamina
                    // cost comes from the ability.
                    if (AdventureController.Controller.PlayerClass.AbilitiesByCommand.ContainsKey("Cleave") && AdventureController.Controller.PlayerClass.AbilitiesByCommand["Cleave"].IsSelected)
                    {
                        bool bAttacked = false;
                        Cell targetCell = ParentObject.CurrentCell.GetCellFromDirection(Direction);
                        int numTargets = 1;
                        List<Actor> CleaveTargets = new List<Actor>();
                        if (targetCell != null && targetCell.CombatObject != null && !targetCell.CombatObject.IsPlayer())
                        {
                            for (int i = 0; i < numTargets; i++)
                            {
                                foreach (Cell foundCell in ParentObject.CurrentCell.GetFullAdjacentCells())
                                {
                                    if (foundCell != null && foundCell.CombatObject != null)
                                    {
                                        bAttacked = true;
                                        CleaveTargets.Add(foundCell.CombatObject);
                                    }
                                }
                            }
                        }
                        foreach (Actor Target in CleaveTargets)
                        {
                            Target.PlaySound("Splat");
                            this.AttackActor(Target, null);
                        }
                        if (bAttacked)
                        {
                            AdventureController.Controller.Stamina -= AdventureController.Controller.PlayerClass.AbilitiesByCommand["Cleave"].GetStaminaCost();
                            ParentObject.pPhysics.bActed = true;
                            ParentObject.PlaySound("cleave");
                            ParentObject.PlaySpriterAnimation("blockhead/warrior_cleave");
                            return true;
                        }
                    }
                }
                // One target cell per footprint cell, each the neighbour in Direction; cells
                // beyond the map edge are left out.
                List<Cell> TargetCells = new List<Cell>();
                for (int x = ParentObject.CurrentCell.x; x < ParentObject.CurrentCell.x + ParentObject.pPhysics.Size; x++)
                    for (int y = ParentObject.CurrentCell.y; y < ParentObject.CurrentCell.y + ParentObject.pPhysics.Size; y++)
                    {
                        Cell TargetCell = ParentObject.CurrentCell.ParentMap.GetCell(x, y).GetCellFromDirection(Direction);
                        if (TargetCell != null)
                            TargetCells.Add(TargetCell);
                    }
                // With no cell in Direction (the map's edge) there is nothing to step into.
                bool bPass = TargetCells.Count > 0;
                // An exception in the bump checks is logged, and the mover stays where it is.
                try
                {
                // Each target cell is checked in turn, and a block in any of them stops the whole
                // move.
                foreach (Cell targetCell in TargetCells)
                {
                    if (targetCell != null)
                    {
                        // The actor list is copied because the handlers below add, remove or
                        // destroy actors in this cell while it is being walked.
                        List<Actor> CellActors = new List<Actor>(targetCell.Actors);
                        foreach (Actor Possible in CellActors)
                        {
                            // The cell's combat object decides first. When there is one other than
                            // the mover, one of the cases below runs, passage is denied, and the
                            // remaining actors of this cell are not checked, so doors and chests
                            // there get no bump.
                            Actor CombatObject = targetCell.CombatObject;
                            if (CombatObject != null && CombatObject != ParentObject)
                            {
                                // While Brain.Rage is above 0, a non-boss moving into the player
                                // just spends its turn.
                                if ((Brain.Rage > 0 && CombatObject.IsPlayer() && !ParentObject.IsBoss()))
                                {
                                    ParentObject.pPhysics.bActed = true;
                                }
                                else if (ParentObject.IsPlayer() && CombatObject.IsHostile() == false)
                                {
                                    // The player trades places with a non-hostile actor. The actor
                                    // leaves its cell, the player is added there, then the actor
                                    // is added to the player's old cell; this counts as both
                                    // acting and moving.
                                    Cell ParentCell = ParentObject.CurrentCell;
                                    Cell CombatCell = CombatObject.CurrentCell;
                                    CombatObject.CurrentCell.RemoveActor(CombatObject);
                                    CombatCell.AddActor(ParentObject);
                                    ParentCell.AddActor(CombatObject);
                                    Player.pPhysics.bActed = true;
                                    Player.pPhysics.bMoved = true;;
                                }
                                else if (!ParentObject.IsPlayer() && ParentObject.IsHostile() == false && CombatObject.IsPlayer())
                                {
                                    // A non-hostile non-player bumping into the player only waits.
                                    ParentObject.pPhysics.bActed = true;
                                }
                                else if (ParentObject.IsPlayer() || (!ParentObject.IsPlayer() && Brain.Rage > 0 && !ParentObject.IsBoss()) || (!ParentObject.IsPlayer() && (CombatObject.IsPlayer() || CombatObject.IsHostile() != ParentObject.IsHostile()) || ParentObject.GetBlueprint().GetTag("Hunts", string.Empty) == CombatObject.Blueprint))
                                {
                                    // The player always attacks here. Others attack when raging
                                    // and not a boss, when the target is the player or on the
                                    // other side, or when the mover's Hunts tag names the target's
                                    // blueprint. The player's attack is wrapped in the selected
                                    // ability's BeforeBasicAttack and AfterBasicAttack.
                                    if (ParentObject.IsPlayer())
                                    {
                                        AdventureController.Controller.SelectedAbility.BeforeBasicAttack(CombatObject, Direction);
                                        this.AttackActor(AdventureController.Controller.SelectedAbility, CombatObject);
                                        AdventureController.Controller.SelectedAbility.AfterBasicAttack(CombatObject, Direction);
                                    }
                                    else
                                    {
                                        // A non-boss facing the player while Brain.Scary is above
                                        // 0 does nothing, yet still loses passage below.
                                        if (CombatObject.IsPlayer() && Brain.Scary > 0 && !ParentObject.IsBoss())
                                        { }
                                        else
                                            this.AttackActor(CombatObject);
                                    }
                                }
                                bPass = false;
                                break;
                            }
                            // Entering-cell vetoes end the command as handled, leaving position
                            // and bActed untouched.
                            if (ParentObject.IsPlayer() && !Possible.FireEvent(new ActorEvent("PlayerEnteringCell", "Actor", ParentObject)))
                                return true;
                            if (!Possible.FireEvent(new ActorEvent("ActorEnteringCell", "Actor", ParentObject)))
                                return true;
                            // The player is placed on the door, and the Blank view is shown with a
                            // black background fading in over 3 seconds. The bUsingDoor flag and
                            // the doorway effect then take over.
                            if (Possible.Blueprint == "TutorialExitDoor" && ParentObject.IsPlayer())
                            {
                                ParentObject.SetPosition(Possible.WorldPosition);
                                targetCell.AddActor(ParentObject);
                                ViewManager.Manager["Blank"].AddControl("ViewBackground", new ViewBackground("AdventureUIAtlas1,Background_Black", 0.0f, 1.0f));
                                ViewManager.Manager.SetView("Blank");
                                ViewManager.Manager.CurrentView.InternalLayout(false);
                                ViewManager.Manager["Blank"]["ViewBackground"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 0);
                                LeanTween.alpha(ViewManager.Manager["Blank"]["ViewBackground"].Elements["ButtonFace"], 1.0f, 3.0f);
                                ViewManager.Manager["Blank"]["ViewBackground"].Elements.Clear();
                                AdventureController.Controller.bUsingDoor = true;
                                ViewEffects.Doorway(ParentObject);
                                return true;
                            }
                            // ExitDoor records a win unless the dungeon is already marked as fled,
                            // then places the player on the door.
                            if(Possible.Blueprint == "ExitDoor" && ParentObject.IsPlayer())
                            {
                                if (((DungeonCompleteView)ViewManager.Manager["DungeonComplete"]).FinishState != DungeonFinishState.Fled)
                                    ((DungeonCompleteView)ViewManager.Manager["DungeonComplete"]).FinishState = DungeonFinishState.Won;
                                ParentObject.SetPosition(Possible.WorldPosition);
                                targetCell.AddActor(ParentObject);
                                AdventureController.Controller.bUsingDoor = true;
                                ViewEffects.Doorway(ParentObject);
                                return true;
                            }
                            // Stairs only request the next map; the player does not step onto
                            // them.
                            if(Possible.HasPart("Stairs") && ParentObject.IsPlayer())
                            {
                                AdventureController.Controller.bLoadNextMap = true;
                                ParentObject.CenterCamera();
                                bPass = false;
                                return true;
                            }
                            // GoldChest opens here with its own loot call. Since Opened is then
                            // true, the general chest block below skips it.
                            if (Possible.Blueprint == "GoldChest" && this.ParentObject.IsPlayer())
                            {
                                Chest PossibleChest = Possible.GetPart<Chest>();
                                if (!PossibleChest.Opened)
                                {
                                    PossibleChest.Opened = true;
                                    SpriteManager.Instance.SetSprite(Possible.pPhysics.Skeleton.Bones[0].BoneObject, "BaseItemAtlas1,GoldChestOpen");
                                    AdventureController.Controller.SpawnLoot(Possible.CurrentCell, 3, "GoldChest");
                                    bPass = false;
                                }
                            }
                            // Bump-open actors always block the player. The opening runs once,
                            // guarded by the _BumpedOpen property, and the actor destroys itself
                            // when its animation ends. Its root bone is lifted 30 units, and 30
                            // confetti particles burst after 0.45 s.
                            if (Possible.HasTag("Animation_BumpOpen") && this.ParentObject.IsPlayer())
                            {
                                bPass = false;
                                if(!Possible.HasProperty("_BumpedOpen"))
                                {
                                    Possible.FireEvent("BumpedOpen");
                                    Possible.SetLongProperty("_BumpedOpen", 1);

                                    Possible.PlaySpriterTagAnimation("Animation_BumpOpen", () =>
                                    {
                                        Possible.Destroy();
                                    });
                                    Possible.pPhysics.Skeleton.Bones[0].Offset += new Vector3(1, 30.0f, 0);
                                    Possible.After(0.45f, () =>
                                    {
                                        for (int i = 0; i < 30; i++)
                                        {
                                            ParticleManager.AddProjectile("ChristmasAtlas,confetti" + Rules.Random(1, 3), new Color(1, 1, 1, 1), Possible.CurrentCell.Center + new Vector3(0, 0, -300.0f), Rules.Random(0, 180), Rules.Random(150, 400), new Vector3(0, 200.0f, 0), new Vector3(0, -300.0f, 0), 0.6f, Rules.Random(-720, 720), Rules.Random(650, 900), 0.3f * Rules.Random(0, 1));
                                        }
                                    });
                                    if (Possible.HasTag("BumpOpenSound"))
                                        SoundManager.PlaySound(Possible.GetBlueprint().GetTag("BumpOpenSound"));

                                }
                            }
                            // Chest rewards are given once per chest, guarded by Opened, and the
                            // chest's Type chooses the reward.
                            if (Possible.Blueprint == "Chest" || Possible.Blueprint == "BossChest" || Possible.Blueprint == "GoldChest" || Possible.Blueprint == "GoldBossChest" || Possible.Blueprint == "TutorialChest" || Possible.Blueprint == "AccessoryChest")
                            {
                                if (this.ParentObject.IsPlayer())
                                {
                                    Chest PossibleChest = Possible.GetPart<Chest>();
                                    if (!PossibleChest.Opened)
                                    {
                                        PossibleChest.Opened = true;
                                        // The tutorial chest unlocks one fixed item and flies its
                                        // image to the player, tagged 'Equipment:' plus the
                                        // blueprint name.
                                        if(PossibleChest.Type == "TutorialChest")
                                        {
                                            string ItemKind = "Equipment:";
                                            string Sound = "Clang2";
                                            Cell startingCell = Possible.CurrentCell;
                                            Rules.UnlockItem("Pitchfork_Flaming");
                                            ParticleManager.AddSpliner(ActorFactory.Factory.Blueprints["Pitchfork_Flaming"].GetTag("Image"), new Vector3(startingCell.Center.x, startingCell.Center.y + 32.0f, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32.0f, 5), 0.85f + Rules.Random(1, 5) / 10.0f, Sound, 1.0f, ItemKind + "Pitchfork_Flaming");
                                            SpriteManager.Instance.SetSprite(Possible.pPhysics.Skeleton.Bones[0].BoneObject, "BaseItemAtlas1,ChestOpen");
                                            bPass = false;
                                        }
                                        else if(PossibleChest.Type == "Accessories")
                                        {
                                            string BlueprintName = "Accessory_AlchemistsVial";
                                            string Sound = "Clang2";
                                            string ItemKind = "Equipment:";
                                            Cell startingCell = Possible.CurrentCell;
							ParticleManager.AddSpliner(ActorFactory.Factory.Blueprints[BlueprintName].GetTag("Image"), new Vector3(startingCell.Center.x, startingCell.Center.y + 32.0f, 5), new Vector3(Player.pPhysics.Position.x, Player.pPhysics.Position.y + 32.0f, 5), 0.85f + Rules.Random(1, 5) / 10.0f, Sound, 1.0f, ItemKind + BlueprintName);

                                        }
                                        else if (PossibleChest.Type == "Boss")
                                        {
                                            // A boss chest is replaced by an ExitDoor in its cell.
                                            // Its loot is the FirstTimeBoss set until this class
                                            // has won this dungeon, and the Boss set after that.
                                            Possible.Destroy();
                                            Actor pDoor = ActorFactory.CreateActor("ExitDoor");
                                            Possible.CurrentCell.AddActor(pDoor);
                                            if (!Rules.WonDungeonWithClass(AdventureController.CurrentDungeon, PickClassView.SelectedClass))
                                                AdventureController.Controller.SpawnLoot(Possible.CurrentCell, 0, "FirstTimeBoss");
                                            else
                                                AdventureController.Controller.SpawnLoot(Possible.CurrentCell, 10, "Boss");
                                            bPass = false;
                                        }
                                        else
                                        {
                                            // Other types spawn Amount loot drops of their Type.
                                            // Amount 0 spawns none but still shows the open
                                            // sprite.
                                            for (int i=0;i < PossibleChest.Amount; i++)
                                                AdventureController.Controller.SpawnLoot(Possible.CurrentCell, 6, PossibleChest.Type);
                                            SpriteManager.Instance.SetSprite(Possible.pPhysics.Skeleton.Bones[0].BoneObject, "BaseItemAtlas1,ChestOpen");
                                            bPass = false;
                                        }

                                    }

                                }

                            }
                        }
                        // An unwalkable cell blocks unless the mover is a Ghost, and only the
                        // first block found while bPass is still true is acted on. The player
                        // fires PlayerBumpingCell on every actor there and ends the command
                        // without using the turn. A non-player carries on and ends up spending its
                        // turn.
                        if (!targetCell.IsWalkable() && !this.ParentObject.pPhysics.Ghost)
                        {
                            if (bPass)
                            {
                                bPass = false;
                                if (this.ParentObject.IsPlayer())
                                {
                                    foreach (Actor pActor in targetCell.Actors)
                                    {
                                        pActor.FireEvent("PlayerBumpingCell");
                                    }

                                }

                                if (this.ParentObject.IsPlayer())
                                    return true;
                            }
                        }
                    }
                }
                }
                catch (Exception e)
                {
                    bPass = false;
                    Debug.LogError(e.ToString());
                }
                // The mover enters the neighbour of its own cell in Direction; for a large actor
                // that is the anchor cell's target only.
                if (bPass)
                {
                    Cell newCell = ParentObject.CurrentCell.GetCellFromDirection(Direction);
                    List<Actor> storedPlayerAdjacentMonsters = null;
                    if (this.ParentObject.IsPlayer())
                    {
                        storedPlayerAdjacentMonsters = new List<Actor>();
                        foreach (Cell pCell in ParentObject.CurrentCell.GetAdjacentCells())
                        {
                            Actor PossibleMonster = pCell.CombatObject;
                            if (PossibleMonster != null)
                                storedPlayerAdjacentMonsters.Add(PossibleMonster);
                        }
                    }
                    // Actors are snapshotted before the mover is added, so the mover never meets
                    // itself in the slime checks.
                    Actor[] Clone = newCell.Actors.ToArray();
                    foreach (Actor pActor in Clone)
                    {
                        // A slime-like actor sets the static Cell.bMutePlayerFootstep before
                        // AddActor. The flag is cleared before each return that follows it.
                        if (pActor.Blueprint == "Slime" || pActor.Blueprint == "BlackSlimePuddle" || pActor.Blueprint.Contains("PurpleSlimePuddle") || pActor.Blueprint == "GreenSlimePuddle" || pActor.Blueprint.Contains("BlueSlimePuddle"))
                        {
                            Cell.bMutePlayerFootstep = true;
                        }

                    }
                    newCell.AddActor(ParentObject);
                    
                    // A Friendly non-player that moved passes every combat object within
                    // GetAdjacentCells(2, false) to AddActiveActor.
                    if (!ParentObject.IsPlayer() && this.ParentObject.HasProperty("Friendly"))
                    {
                        foreach (Cell pCell in ParentObject.CurrentCell.GetAdjacentCells(2, false))
                        {
	                    if (pCell.CombatObject == null)
		                continue;
                            
                            AdventureController.Controller.AddActiveActor(pCell.CombatObject, false);
                        }
                    }
                    this.bMoved = true;
                    this.bActed = true;
                    bool bHitSlime = false;
                    // An IceSlimePuddle freezes a mover without NoSlip for Frozen(2), is
                    // destroyed, and ends the scan. Otherwise, only the first slime found counts.
                    foreach (Actor pActor in Clone)
                    {
                        if(pActor.Blueprint == "IceSlimePuddle" && !this.ParentObject.HasTag("NoSlip"))
                        {
                            this.ParentObject.ApplyEffect(new Frozen(2));
                            ParentObject.PlaySound("Frozen");
                            pActor.Destroy();
                            break;
                        }
                        if (!bHitSlime)
                        {
                            // A NoSlip mover still marks the slime as found, but it is unaffected
                            // and leaves the slime in place.
                            if (pActor.Blueprint == "Slime" || pActor.Blueprint == "BlackSlimePuddle" || pActor.Blueprint.Contains("PurpleSlimePuddle") || pActor.Blueprint == "GreenSlimePuddle" || pActor.Blueprint.Contains("BlueSlimePuddle"))
                            {
                                bHitSlime = true;
                                if (!this.ParentObject.HasTag("NoSlip"))
                                {
                                    this.ParentObject.PlaySound("Slip");
                                    // Slime and GreenSlimePuddle splatter in one colour,
                                    // BlackSlimePuddle and BlueSlimePuddle in another. Purple
                                    // puddles, and names that merely contain BlueSlimePuddle, get
                                    // no splatter.
                                    if (pActor.Blueprint == "Slime")
                                    {
                                        ViewEffects.SlimeSplatter(pActor, new Color(110.0f / 256.0f, 126.0f / 256.0f, 18.0f / 256.0f, 1.0f));
                                    }
                                    if (pActor.Blueprint == "GreenSlimePuddle")
                                    {
                                        ViewEffects.SlimeSplatter(pActor, new Color(110.0f / 256.0f, 126.0f / 256.0f, 18.0f / 256.0f, 1.0f));
                                    }
                                    if (pActor.Blueprint == "BlackSlimePuddle")
                                    {
                                        ViewEffects.SlimeSplatter(pActor, new Color(15.0f / 256.0f, 36.0f / 256.0f, 110.0f / 256.0f, 1.0f));
                                    }
                                    if (pActor.Blueprint == "BlueSlimePuddle")
                                    {
                                        ViewEffects.SlimeSplatter(pActor, new Color(15.0f / 256.0f, 36.0f / 256.0f, 110.0f / 256.0f, 1.0f));
                                    }


                                    // A copy of the slime's root bone stays behind to grow and
                                    // fade over 0.5 s while the real slime is destroyed; its
                                    // Temporary duration is 0.49 s.
                                    GameObject slimeFade = (GameObject)UnityEngine.Object.Instantiate(pActor.pPhysics.Skeleton.Bones[0].BoneObject);
                                    slimeFade.transform.position = pActor.pPhysics.Skeleton.Bones[0].BoneObject.transform.position;
                                    LeanTween.scale(slimeFade, new Vector3(1.2f, 1.2f, 1), 0.5f);
                                    LeanTween.alpha(slimeFade, 0.0f, 0.5f);
                                    var pTemporary = slimeFade.AddComponent<Temporary>();
                                    pTemporary.Duration = 0.49f;
                                    


                                    pActor.Destroy();
                                    // If the next cell in the same direction is unoccupied, the
                                    // same CommandMove is fired again, so the mover takes another
                                    // step. All the checks, BeforeMove included, run again, and
                                    // the chain continues over further slime. When that cell is
                                    // occupied, the mover stops on the slime's cell.
                                    Cell SlideCell = newCell.GetCellFromDirection(Direction);
                                    if (SlideCell != null && SlideCell.IsUnoccupied())
                                    {
                                        bool bOut = ParentObject.FireEvent(E);
                                        Cell.bMutePlayerFootstep = false;
                                        return bOut;
                                    }
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Any blocked or refused passage still uses the turn.
                    this.bActed = true;
                }
            }
            // Clearing the static footstep flag here keeps it from muting later moves.
            Cell.bMutePlayerFootstep = false;
            return base.FireEvent(E);

        }
    }
}
