/*
 * Turn-by-turn monster AI driven by four events on its actor. AITakeAction walks a fixed priority
 * chain: inactive, disabled or mesmerized units pass, and other parts can veto through
 * BeforeAITakeAction. Then the exploding, sheep, dormant, wandering, scripted, fleeing and
 * charging modes get their turn before the unit paths one step toward its closest target. EndTurn
 * arms exploding units next to the player and lets chargers line up a charge, AfterAttacked breaks
 * mesmerization, and Seen makes the actor active. The static Scary and Rage counters are shared by
 * every Brain, and bTriggered is the armed state for both exploding and charging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;


namespace QualeVel.Parts
{
    public class Brain : IPart
    {
        /// <summary>
        /// Shared by all Brains: above zero, non-boss, non-tutorial units flee every turn, and
        /// units of Size 1 or less drop any armed charge and cannot charge.
        /// </summary>
        public static int Scary = 0;
        /// <summary>
        /// Shared by all Brains: above zero, GetTargets ignores the player and treats every other
        /// combat object in range as a target, and non-fleeing non-bosses show the feared effect.
        /// </summary>
        public static int Rage = 0;

        /// <summary>
        /// Mode string compared against Idle, Exploding, Sheep, Wanders, Frog, Skirmish, Coward,
        /// Charger and CowardlyCharger; any other value gets only the shared flee and chase logic.
        /// </summary>
        public string Behavior = "Default";
        /// <summary>
        /// Queue of one-letter directions, one used per turn: "NNE" steps N, then N, then E. It
        /// only advances on turns that get past the wander branch, which returns before it.
        /// </summary>
        public string ScriptedMovement = null;

        public bool bSeen = false;
        /// <summary>
        /// Makes the unit skip its first turn in AITakeAction unless a charge or explosion is
        /// already armed; it is cleared after that one skipped turn.
        /// </summary>
        public bool bAttackSurpressed = false;

        /// <summary>
        /// Armed state: for Exploding it means the blast goes off on the next action, and for
        /// chargers it means a charge direction is locked in. Setting Mesmerized above zero clears
        /// it.
        /// </summary>
        public bool bTriggered = false;
        
        /// <summary>
        /// Turns of fleeing left; each flee attempt uses one. Skirmish sets it to 1, and
        /// CowardlyCharger sets it to 4 during a charge.
        /// </summary>
        public int Fleeing = 0;
        /// <summary>
        /// While above zero the unit cannot charge. Once it reaches the later part of AITakeAction,
        /// it spends the turn idle and counts down by one.
        /// </summary>
        public int Waiting = 0;

        public int ChargeCooldown = 3;
        /// <summary>
        /// Radius of the target search and the largest distance to the player at which the unit
        /// acts; reset to 9 on each turn that passes that distance check.
        /// </summary>
        public int VisionRadius = 9;
        /// <summary>
        /// Turns left before CheckCharge may lock in a new charge. It is set from ChargeCooldown
        /// when a charge ends and counted down by CheckCharge. A Charger calls CheckCharge both at
        /// EndTurn and in AITakeAction, so it can count down twice per round.
        /// </summary>
        public int ChargeDelay = 0;
        /// <summary>
        /// While above zero the unit ends every AI turn without acting.
        /// </summary>
        public int Disabled = 0;

        /// <summary>
        /// One of N, S, E or W, or empty when no charge is locked; the charge in AITakeAction reads
        /// it.
        /// </summary>
        public string ChargeDirection = string.Empty;

        private int _Mesmerized = 0;

        /// <summary>
        /// Turns the unit stays frozen. The setter also syncs the overlay bone and cancels any
        /// armed charge or explosion; actors without a skeleton just store the value. Example: set
        /// to 2, the unit skips two turns, and the decrement to 0 on the second removes the
        /// overlay.
        /// </summary>
        public int Mesmerized
        {
            get { return _Mesmerized; } 
            set
            {
                _Mesmerized = value;

                if (ParentObject == null || ParentObject.pPhysics == null || ParentObject.pPhysics.Skeleton == null)
                    return;
                
                if (_Mesmerized > 0)
                {
                    bTriggered = false;

                    // The overlay bone is added only once, so mesmerizing again does not stack
                    // animations.
                    if (!ParentObject.pPhysics.Skeleton.HasNamedBone("Mesoveraly"))
                    {
                        ParentObject.pPhysics.Skeleton.PlaySpriterAnimationOnNamedBone("Mesoveraly", "spells/mesmerize_effect");
                        ParentObject.pPhysics.Skeleton.NamedBones["Mesoveraly"].Offset = new Vector3(0, 48, -24);
                    }
                }
                else
                {
                    if (ParentObject.pPhysics.Skeleton.HasNamedBone("Mesoveraly"))
                        ParentObject.pPhysics.Skeleton.DestroyNamedBone("Mesoveraly");
                }
            }
        }

        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "AITakeAction");
            Object.RegisterPartEvent(this, "Seen");
            Object.RegisterPartEvent(this, "EndTurn");
            Object.RegisterPartEvent(this, "AfterAttacked");
        }

        // Returns true if the unit should charge this turn
        public bool CheckCharge()
        {
            // Frightened or fleeing units of Size 1 or less cancel any armed charge and return to
            // idle; larger units ignore fear here.
            if (Scary > 0 || Fleeing > 0)
            {
                if (ParentObject.pPhysics.Size <= 1)
                {
                    if (bTriggered)
                    {
                        ParentObject.pPhysics.Skeleton.PlaySpriterTagAnimation("Animation_Idle");
                        bTriggered = false;
                    }

                    return false;
                }
            }

            // Waiting blocks a charge without counting down, while ChargeDelay below loses one per
            // call.
            if (Waiting > 0)
                return false;

            if (ChargeDelay > 0)
            {
                ChargeDelay--;
                return false;
            }

            // Looks for a new charge only when none is armed; an armed charge is carried out by
            // AITakeAction.
            if (!bTriggered && ParentObject.CurrentCell != null && Player.CurrentCell != null)
            {
                // These tests apply to hostile units only: they need the player in the same row or
                // column, more than one cell away, and neither hidden nor enthralling. Non-hostile
                // units skip all of them and only need to be free of Cocooned and Enthralled.
                if (!ParentObject.IsHostile() || ((ParentObject.CurrentCell.x == Player.CurrentCell.x) || (ParentObject.CurrentCell.y == Player.CurrentCell.y)))
                {
                    if (!ParentObject.IsHostile() || ParentObject.CurrentCell.DistanceTo(Player.CurrentCell) > 1)
                    {
                        if (!ParentObject.IsHostile() || !Player.HasEffect("Hidden"))
                        {
                            if (!ParentObject.IsHostile() || !Player.HasEffect("Enthralling"))
                            {
                                if (!ParentObject.HasEffect("Cocooned") && !ParentObject.HasEffect("Enthralled"))
                                {
                                    string Directions = string.Empty;

                                    // A hostile unit checks only the one direction toward the
                                    // player, where N means a larger y. Example: at (5,3) with the
                                    // player at (5,8), x matches and 3 < 8, so it scans N.
                                    if (ParentObject.IsHostile())
                                    {
                                        if (ParentObject.CurrentCell.x == Player.CurrentCell.x)
                                        {
                                            Directions = "S";
                                            if (ParentObject.CurrentCell.y < Player.CurrentCell.y)
                                                Directions = "N";
                                        }
                                        else if (ParentObject.CurrentCell.y == Player.CurrentCell.y)
                                        {
                                            Directions = "W";

                                            if (ParentObject.CurrentCell.x < Player.CurrentCell.x)
                                                Directions = "E";
                                        }
                                    }
                                    else
                                    {
                                        // Non-hostile units scan all four directions and take the
                                        // first with an opposing unit in line.
                                        Directions = "N,S,E,W";
                                    }

                                    ChargeDirection = string.Empty;
                                    if (Directions != string.Empty)
                                    {
                                        foreach (string SDir in Directions.Split(','))
                                        {
                                            Cell Current = ParentObject.CurrentCell.GetCellFromDirection(SDir);

                                            bool bUnit = false;
                                            // Walks the line until a cell is not walkable;
                                            // non-hostile units also stop at cells that are not
                                            // visible. A same-side occupant is not treated as a
                                            // target here.
                                            while (Current != null)
                                            {
                                                if (!Current.IsWalkable())
                                                    break;

                                                if (!ParentObject.IsHostile() && !Current.IsVisible())
                                                    break;

                                                if ((Current.CombatObject != null) && Current.CombatObject.IsHostile() != ParentObject.IsHostile())
                                                {
                                                    bUnit = true;
                                                    break;
                                                }

                                                Current = Current.GetCellFromDirection(SDir);
                                            }

                                            if (bUnit)
                                            {
                                                ChargeDirection = SDir;
                                                bTriggered = true;

                                                // Outside Savage difficulty, locking in the charge
                                                // uses the turn, so the charge itself comes on a
                                                // later action; on Savage the turn is not marked
                                                // acted here.
                                                if (AdventureController.CurrentDifficulty != AdventureController.DungeonDifficulty.Savage)
                                                    ParentObject.pPhysics.bActed = true;

                                                // Units with an angry animation tag play it; others
                                                // are tinted red, and that tint is cleared when the
                                                // charge starts.
                                                if (!ParentObject.HasTag("Animation_Angry"))
                                                    ParentObject.pPhysics.Skeleton.ColorRemap = new Color(1, 0, 0, 1);
                                                else
                                                    ParentObject.pPhysics.Skeleton.PlaySpriterTagAnimation("Animation_Angry");

                                                ParentObject.PlaySound("Snort");
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        private List<Actor> GetTargets()
        {
            // Find list of targets we can see
            List<Actor> Targets = new List<Actor>();
            // Looks at the cells returned for VisionRadius around the unit.
            List<Cell> Cells = ParentObject.CurrentCell.GetAdjacentCells(VisionRadius);

            bool bHostile = ParentObject.IsHostile();
            string sHunts = null;

            if (ParentObject.HasTag("Hunts"))
                sHunts = ParentObject.GetBlueprint().GetTag("Hunts");

            foreach (Cell Current in Cells)
            {
                // Only an actor that is itself the player skips cells that are not currently
                // visible.
                if (!Current.Visible && ParentObject.IsPlayer()) 
                    continue;

                if (Current.CombatObject != null)
                {
                    // During Rage the player is never a target.
                    if (Rage > 0 && Current.CombatObject.IsPlayer())
                        continue;

                    // Hunters pick on only their prey
                    if (Current.CombatObject.Blueprint == sHunts)
                    {
                        // A prey match skips the remaining tests. Other actors can still qualify
                        // through the later rules, so prey is not the only possible target.
                        Targets.Add(Current.CombatObject);
                        continue;
                    }

                    // Hostiles go after the player
                    if (Current.CombatObject.IsPlayer())
                    {
                        // Non-hostile units never target the player.
                        if (bHostile)
                        {
                            Targets.Add(Current.CombatObject);
                        }
                        continue;
                    }

                    // Anything on the other side is a target
                    if (Current.CombatObject.IsHostile() != bHostile || Rage > 0)
                    {
                        // Adds actors on the opposite side, or during Rage anyone at all,
                        // same-side units included.
                        Targets.Add(Current.CombatObject);
                        continue;
                    }
                }
            }

            return Targets;
        }

        public bool AdjacentToAny(List<Actor> Actors)
        {
            foreach (Actor A in Actors)
            {
                // Reach grows with Size: a Size 2 unit counts actors up to two cells away. Actors
                // not on the map are ignored, and an empty list gives false.
                if ((A.CurrentCell != null) && (A.CellDistanceTo(ParentObject) <= ParentObject.pPhysics.Size))
                    return true;
            }

            return false;
        }

        public Actor GetClosest(List<Actor> Actors)
        {
            // The start value of 999 means an actor 999 or more cells away is never picked. Ties
            // keep the earlier actor: distances 4, 2, 2 pick the second. An empty list, or one
            // with only off-map actors, returns null.
            int Closest = 999;
            Actor Target = null;

            foreach (Actor A in Actors)
            {
                if ((A.CurrentCell != null) && (A.CellDistanceTo(ParentObject) < Closest))
                {
                    Target = A;
                    Closest = A.CellDistanceTo(ParentObject);
                }
            }

            return Target;
        }

        public override bool FireEvent(ActorEvent E)
        {
            // EndTurn prepares actions that are carried out on the next AITakeAction.
            if (E.ID == "EndTurn")
            {
                if (Behavior == "Exploding" && !bTriggered)
                {
                    // Standing next to the player arms the blast with a red tint, shake and snort,
                    // and the turn is marked acted. The blast goes off on the next AITakeAction
                    // unless mesmerizing disarms it first.
                    foreach (Cell C in ParentObject.CurrentCell.GetAdjacentCells(1))
                    {
                        if ((C != null) && (C.CombatObject != null) && (C.CombatObject.IsPlayer()))
                        {
                            bTriggered = true;
                            ParentObject.pPhysics.bActed = true;
                            ParentObject.pPhysics.Skeleton.ColorRemap = new Color(1, 0, 0, 1);
                            iTween.ShakeScale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0.1f, 0.1f, 0.0f), 1.0f);
                            ParentObject.PlaySound("Snort");

                            return true;
                        }
                    }
                }

                if (Behavior == "Charger")
                {
                    // Lets a charger lock in its direction at the end of the turn; the armed state
                    // is kept in bTriggered and ChargeDirection for the next action.
                    CheckCharge();
                }
            }

            if (E.ID == "AfterAttacked")
            {
                // Any hit snaps the unit out of mesmerization, and going through the property also
                // removes the overlay bone.
                Mesmerized = 0;
                return true;
            }
            
            if (E.ID == "AITakeAction")
            {

                // These early exits only mark the turn acted. Disabled is not counted down here,
                // while Mesmerized loses one per turn.
                if ((ParentObject.Dead) || (ParentObject.CurrentCell == null) || (Behavior == "Idle"))
                {
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                if (Disabled > 0)
                {
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                if (Mesmerized > 0)
                {
                    Mesmerized -= 1;
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                // Other parts on the actor, such as BossMushroom, can take over the turn by making
                // this event report false.
                if (!ParentObject.FireEvent("BeforeAITakeAction"))
                    return true;

                if (Behavior == "Exploding" && bTriggered)
                {
                    SoundManager.PlaySound("Bang");
                    ParentObject.pPhysics.bActed = true;
                    // The blast deals a flat 2 health to every combat object in the adjacent
                    // cells, the player included, and then the unit destroys itself.
                    foreach(Cell C in ParentObject.CurrentCell.GetAdjacentCells(1))
                    {
                        if ((C != null) && (C.CombatObject != null))
                        {
                            C.CombatObject.GetPart<Combat>().Health -= 2;
                        }
                    }
                    ParentObject.Destroy();
                    return true;
                }

                if (Behavior == "Sheep")
                {
                    // Sheep never attack. They step east while the player is within two cells and
                    // they are not yet at column 31, and wait in place at 31 or beyond until the
                    // player is adjacent.
                    ParentObject.pPhysics.bActed = true;
                    
                    // Off map
                    if (ParentObject.CurrentCell.x >= 31 && ParentObject.CellDistanceTo(Player) > 1)
                    {}
                    else if (ParentObject.CellDistanceTo(Player) <= 2 && ParentObject.CurrentCell.x < 31)
                    {
                        ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", "E"));
                    }

                    // At the east edge with the player adjacent, the sheep spins and shrinks out
                    // through a doorway effect and is removed.
                    if (ParentObject.CurrentCell.x >= 31 && ParentObject.CellDistanceTo(Player) <= 1)
                    {
                        iTween.RotateBy(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1.0f), 1.5f);
                        LeanTween.scale(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0),
                            1.5f);

                        ViewEffects.Doorway(ParentObject);
                        ParentObject.Destroy();
                       
                    }
                    return true;
                }

                // Attack surpressed are new monsters that haven't woken up yet (unless we're right next to them)
                if (bAttackSurpressed && !bTriggered)
                {
                    ParentObject.pPhysics.bActed = true;
                    // Only the first turn is lost; clearing the flag lets the unit act normally
                    // from the next one.
                    bAttackSurpressed = false;
                    return true;
                }

                // Check to see if there's anything to attack first
                // Find targets
                List<Actor> Targets = GetTargets();
                // The unit wanders instead of fighting in these cases: it has no targets, its mode
                // is Wanders, the player is Cocooned or Hidden (even with other targets present),
                // or it is a Frog with no target within AdjacentToAny reach.
                if (Targets.Count == 0 || Behavior == "Wanders" || Player.HasEffect("Cocooned") || Player.HasEffect("Hidden") || (Behavior == "Frog" && !AdjacentToAny(Targets)))
                {
                    if (Rules.Random(1, 4) > 3) // 1/4th opportunity to move
                    {
                        string Direction = Rules.GetRandomCardinalDirection();
                        Cell Current = ParentObject.CurrentCell.GetCellFromDirection(Direction);
                        // A random step is taken only into an unoccupied cell; the turn ends
                        // either way.
                        if (Current != null && Current.IsUnoccupied())
                        {
                            ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", Direction));
                        }
                    }

                    ParentObject.pPhysics.bActed = true;

                    return true;
                }

                if (!string.IsNullOrEmpty(ScriptedMovement))
                {
                    // Scripted movement overrides targeting: the first letter is taken and
                    // removed, so the string shortens by one per turn until it is empty.
                    string Next = ScriptedMovement[0].ToString();
                    ScriptedMovement = ScriptedMovement.Substring(1);

                    ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", Next));

                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                if (Behavior == "Skirmish" && ParentObject.DistanceTo(Player) <= 2)
                {
                    // Skirmish monsters flee when you get closer
                    Fleeing = 1;
                }

                // Flee
                bool bTriedFleeing = false;
                if (Fleeing > 0 || Scary > 0 || Behavior == "Coward")
                {
                    // Tutorial blueprints and bosses never flee and go on to the rest of the turn.
                    if (!ParentObject.Blueprint.Contains("Tutorial") && !ParentObject.IsBoss())
                    {
                        bTriedFleeing = true;

                        if (Scary > 0 && !ParentObject.pPhysics.Skeleton.HasNamedBone("spells/feared"))
                            ParentObject.pPhysics.Skeleton.PlayStatusEffect("spells/feared", 1.0f);

                        FindPath FleePath = new FindPath();
                        // Flees by pathing toward the player and stepping in the direction
                        // opposite the path's first step, only if that cell is walkable.
                        FleePath.PerformPathfind2(ParentObject.CurrentCell.ParentMap, ParentObject.CurrentCell.x, ParentObject.CurrentCell.y, Player.CurrentCell.x, Player.CurrentCell.y, ParentObject, false);

                        if (FleePath.Directions.Count > 0)
                        {
                            Cell Next = ParentObject.CurrentCell.GetCellFromDirection(Rules.GetOppositeDirection(FleePath.Directions[0]));
                            if ((Next != null) && Next.IsWalkable())
                            {
                                ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", Rules.GetOppositeDirection(FleePath.Directions[0])));
                            }
                        }

                        // Fleeing counts down once per attempt. If nothing marked the turn acted,
                        // the unit carries on with the charge and chase logic below in the same
                        // turn.
                        if (Fleeing > 0)
                            Fleeing--;
                        if (ParentObject.pPhysics.bActed)
                            return true;
                    }
                }

                if (!bTriedFleeing)
                {
                    // Raging non-bosses show the feared effect; otherwise any leftover feared
                    // effect is removed. Units that tried to flee keep theirs.
                    if (Rage > 0 && !ParentObject.IsBoss())
                    {
                        if (!ParentObject.pPhysics.Skeleton.HasNamedBone("spells/feared"))
                            ParentObject.pPhysics.Skeleton.PlayStatusEffect("spells/feared", 1.0f);
                    }
                    else
                    {
                        if (ParentObject.pPhysics.Skeleton.HasNamedBone("spells/feared"))
                            ParentObject.pPhysics.Skeleton.DestroyNamedBone("spells/feared");
                    }
                }


                if (Behavior == "Charger" || Behavior == "CowardlyCharger")
                {
                    if (CheckCharge())
                        return true;

                    // Reached when a charge was locked on an earlier call and CheckCharge did not
                    // lock a new one.
                    if (bTriggered)
                    {
                        bTriggered = false;

                        if (!ParentObject.HasTag("Animation_Angry"))
                            ParentObject.pPhysics.Skeleton.ColorRemap = new Color(1, 1, 1, 1);

                        int x = 0;
                        int y = 0;
                        // N raises y and S lowers it, matching CheckCharge; east flips the
                        // skeleton and west unflips it.
                        if (ChargeDirection == "S") y = -1;
                        if (ChargeDirection == "N") y = 1;
                        if (ChargeDirection == "E") x = 1;
                        if (ChargeDirection == "W") x = -1;

                        if (ChargeDirection.Contains("E")) ParentObject.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Flipped;
                        if (ChargeDirection.Contains("W")) ParentObject.pPhysics.Skeleton.Flip = SkeletonAnimationFlipSetting.Unflipped;
                        int _x = ParentObject.CurrentCell.x + x;
                        int _y = ParentObject.CurrentCell.y + y;

                        Cell InitialCell = ParentObject.CurrentCell;

                        bool bStop = false;
                        // Walks cell by cell from the one next to the unit until something stops
                        // it; the unit itself has not moved yet.
                        while (true)
                        {
                            // An occupant stops the charge in front of it, and a wall stops it
                            // without an attack.
                            if (ParentObject.CurrentCell.ParentMap.GetCell(_x, _y).CombatObject != null)
                            {
                                ParentObject.pPhysics.bActed = true;
                                ParentObject.Visible = true;
                                bStop = true;
                            }
                            else if (ParentObject.CurrentCell.ParentMap.GetCell(_x, _y).Wall != 0)
                                bStop = true;

                            // Hit a pumpkin
                            if (ParentObject.CurrentCell.ParentMap.GetCell(_x, _y).HasActorWithPart("PumpkinBomb"))
                            {
                                Cell PumpLoc = ParentObject.CurrentCell.ParentMap.GetCell(_x, _y);
                                // Charging into a pumpkin bursts it and, if the unit survives,
                                // moves the unit onto the pumpkin's cell before the stop checks.
                                PumpLoc.GetActorWithPart("PumpkinBomb")[0].GetPart<PumpkinBomb>().Burst();

                                if (!ParentObject.bDestroyed && !ParentObject.Dead)
                                {
                                    ParentObject.CurrentCell.RemoveActor(ParentObject);
                                    PumpLoc.AddActor(ParentObject);
                                }
                            }
                            if (ParentObject.bDestroyed || ParentObject.Dead)
                                bStop = true;

                            if (bStop)
                            {
                                ChargeDelay = ChargeCooldown;
                                // Back up one to stop on the next enemy
                                ParentObject.PlaySound("Goatfolk_Charge_3");
                                // The unit lands on the cell before the stopping one, then attacks
                                // whatever occupies the stopping cell.
                                ParentObject.CurrentCell.ParentMap.GetCell(_x - x, _y - y).AddActor(ParentObject);

                                // Attack the dude?
                                if (ParentObject.CurrentCell.ParentMap.GetCell(_x, _y).CombatObject != null)
                                {
                                    ParentObject.pPhysics.AttackActor(ParentObject.CurrentCell.ParentMap.GetCell(_x, _y).CombatObject, string.Empty);
                                }

                                // Walk time in seconds for the charge slide. It is 0.35 when a
                                // charge animation plays, after which the idle animation is
                                // restored if the unit is still alive.
                                float pDelay = 0.25f;

                                if (ParentObject.HasTag("Animation_Charge"))
                                {
                                    SpriterAnimationBone charge = ParentObject.PlaySpriterTagAnimation("Animation_Charge");
                                    if (charge != null && charge.Animation != null)
                                    {
                                        pDelay = 0.35f;
                                        ParentObject.After(0.35f, () =>
                                        {
                                            if (!ParentObject.Dead && !ParentObject.bDestroyed)
                                                ParentObject.PlaySpriterTagAnimation("Animation_Idle");
                                        });
                                    }
                                }

                                // Speed is the distance from the starting cell to the landing cell
                                // divided by pDelay, so every charge takes the same time: 3 world
                                // units gives 12 at 0.25, or about 8.6 at 0.35.
                                ParentObject.pPhysics.HurryWalkSpeed = (Vector3.Distance(InitialCell.Center, ParentObject.CurrentCell.ParentMap.GetCell(_x - x, _y - y).Center) / pDelay);

                                ParentObject.pPhysics.bActed = true;
                                ParentObject.Visible = true;
                                ParentObject.FireEvent("AfterCharge");
                                return true;
                            }

                            _x += x;
                            _y += y;

                            // Set only after a cell is passed, so a charge stopped by the very
                            // first cell does not make a CowardlyCharger flee; otherwise it flees
                            // for four turns.
                            if (Behavior == "CowardlyCharger")
                            {
                                Fleeing = 4;
                            }
                        }
                    }
                }

                // Units farther than VisionRadius from the player idle even if they have other
                // targets.
                if (ParentObject.CellDistanceTo(Player) > VisionRadius)
                {
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                VisionRadius = 9;

                // Next to an enthralling player, or while itself enthralled, the unit stands
                // still.
                if (Player.CellDistanceTo(ParentObject) == 1)
                {
                    if (Player.HasEffect("Enthralling") || ParentObject.HasEffect("Enthralled"))
                    {
                        ParentObject.pPhysics.bActed = true;
                        return true;
                    }
                }

                if (Waiting > 0)
                {
                    Waiting--;
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                // Normal behavior
                Actor ShortestTarget = GetClosest(Targets);

                // Only reached with at least one target, so null means every target is off the map
                // or 999 or more cells away.
                if (ShortestTarget == null)
                {
                    
                    ParentObject.pPhysics.bActed = true;
                    return true;
                }

                // Large units pass true as the last pathfinding argument and small units pass
                // false. Both take only the first step of the path, and an empty path ends the
                // turn.
                if (ParentObject.pPhysics.Size > 1)
                {
                    FindPath LPath = new FindPath();
                    LPath.PerformPathfind2(ParentObject.CurrentCell.ParentMap, ParentObject.CurrentCell.x, ParentObject.CurrentCell.y, ShortestTarget.CurrentCell.x, ShortestTarget.CurrentCell.y, ParentObject, true);

                    if (LPath.Directions.Count > 0)
                    {
                        ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", LPath.Directions[0]));
                        ParentObject.pPhysics.bActed = true;
                    }
                    else
                    {
                        ParentObject.pPhysics.bActed = true;
                        return true;
                    }
                }
                else
                {
                    FindPath Path = new FindPath();
                    Path.PerformPathfind2(ParentObject.CurrentCell.ParentMap, ParentObject.CurrentCell.x, ParentObject.CurrentCell.y, ShortestTarget.CurrentCell.x, ShortestTarget.CurrentCell.y, ParentObject, false);

                    if (Path.Directions.Count > 0)
                    {
                        ParentObject.FireEvent(new ActorEvent("CommandMove", "Direction", Path.Directions[0]));
                    }
                    else
                    {
                        ParentObject.pPhysics.bActed = true;
                        return true;
                    }
                }
            }

            if (E.ID == "Seen")
            {
                // Runs on every Seen event, not only the first.
                AdventureController.Controller.AddActiveActor(ParentObject);

                return true;
            }

            return true;
        }
    }
}
