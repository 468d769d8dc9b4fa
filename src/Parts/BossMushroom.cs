/*
 * Boss behaviour for a mushroom actor, run entirely through the events this part registers on its
 * actor. On first sight it plays a quick chat for its level once. Before each AI action it
 * teleports away (level 2), winds up, or fires a line attack every third turn. When hit at or
 * above LowestHealth it splits into two or three half-health copies of its own blueprint and
 * destroys itself. Every copy carries this part, so copies split again and share the static chat
 * flags, and the death check lets only the last copy on the map pass.
 */
using System;
using System.Linq;
using UnityEngine;

namespace QualeVel.Parts
{
    public class BossMushroom : IPart
    {
        /// <summary>
        /// Selects which chat line plays and which attacks are used: 2 adds the teleport when the
        /// player is adjacent, and values above 2 let the line attack be ice instead of fire.
        /// </summary>
        public int BossLevel = 1;
        /// <summary>
        /// Dice expression handed to Rules.Roll for each actor hit by the line attack.
        /// </summary>
        public string Damage = "2-4";

        /// <summary>
        /// Health at or above this value makes an incoming hit split the boss. Example: 20 health
        /// splits into two 10s, each of those splits again into 5s, and the 5s no longer split.
        /// </summary>
        private int LowestHealth = 10;
        /// <summary>
        /// Turn countdown for the line attack, starting at 3 and reset to 3 only after a shot is
        /// fired.
        /// </summary>
        private int FireCount = 3;

        /// <summary>
        /// Static, so these flags are shared by every instance of this part, clones included, and
        /// each chat line plays at most once while they hold their values.
        /// </summary>
        private static bool bChat1 = false;
        private static bool bChat2 = false;
        private static bool bChat3 = false;

        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "BeforeAITakeAction");
            Object.RegisterPartEvent(this, "BeforeTakeDamage");
            Object.RegisterPartEvent(this, "CheckBeforeDeath");
            Object.RegisterPartEvent(this, "BeforeDeath");
            Object.RegisterPartEvent(this, "Seen");
            
        }

        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "Seen")
            {
                // The chat is skipped once the matching Hills dungeon has been won on any level.
                if (BossLevel == 1 && !bChat1 && !Rules.WonDungeonOnAnyLevel("Hills1"))
                {
                    bChat1 = true;
                    ViewManager.Manager.QuickChat("Sapius1");
                }

                if (BossLevel == 2 && !bChat2 && !Rules.WonDungeonOnAnyLevel("Hills2"))
                {
                    bChat2 = true;
                    ViewManager.Manager.QuickChat("Sapius2");
                }

                if (BossLevel == 3 && !bChat3 && !Rules.WonDungeonOnAnyLevel("Hills3"))
                {
                    bChat3 = true;
                    ViewManager.Manager.QuickChat("Sapius3");
                }
            }

            if(E.ID == "BeforeAITakeAction")
            {
                if (BossLevel == 2)
                {
                    // With a visible player within one cell, a level 2 boss vanishes, reappears in
                    // an empty cell within five, and uses up its turn instead of fighting at melee
                    // range.
                    if (Player != null && !Player.HasEffect("Hidden") && ParentObject.CellDistanceTo(Player) <= 1)
                    {
                        ParentObject.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));
                        ParentObject.CurrentCell.RemoveActor(ParentObject);

                        Cell EmptyCell = ParentObject.CurrentCell.GetEmptyCellWithin(5);

                        EmptyCell.AddActor(ParentObject);

                        LeanTween.scalefrom(ParentObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1.0f);
                        EmptyCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));
                        ParentObject.PlaySound("teleport");

                        ParentObject.pPhysics.bActed = true;
                        // In Brain, a false BeforeAITakeAction result makes AITakeAction return at
                        // once, so the normal AI step is skipped for this turn.
                        return false;
                    }
                }

                // Trace from 3: the first action drops it to 2 and falls through to the normal AI,
                // the second reaches 1 and only plays the looping wind-up, and the third reaches 0
                // and fires. If the player is hidden or missing at 0, the count keeps falling
                // below zero and skips the wind-up. The attack then goes off on the first later
                // turn the player can be targeted.
                FireCount--;
                if (FireCount == 1)
                {
                    ParentObject.PlaySpriterAnimation("mushroom people/mushroom_boss_waiting_to_explode_idle");
                    (ParentObject.pPhysics.Skeleton.Bones[0] as SpriterAnimationBone).Animation.AnimateAsLooping = true;
                    ParentObject.pPhysics.bActed = true;
                    return false;
                }

                if ((FireCount <= 0) )
                {
                    if (Player != null && !Player.HasEffect("Hidden") && Player.CurrentCell != null && ParentObject.CurrentCell != null)
                    {
                        FireCount = 3;
                        ParentObject.pPhysics.bActed = true;
                        // Resets the skeleton tint to white as the shot goes off.
                        ParentObject.pPhysics.Skeleton.ColorRemap = new Color(1, 1, 1);

                        // The attack runs in the single direction from the boss toward the player,
                        // starting at the adjacent cell.
                        string Dir = ParentObject.CurrentCell.GetDirectionFromCell(Player.CurrentCell);
                        int Attack = 0;

                        // Attack 0 is fire and 1 is ice; below level 3 it is always fire.
                        if (BossLevel > 2)
                            Attack = Rules.Random(0, 1);

                        Cell Current = ParentObject.CurrentCell.GetCellFromDirection(Dir);

                        if (Attack == 0)
                            ParentObject.PlaySound("Blast1");
                        if (Attack == 1)
                            ParentObject.PlaySound("Crystal1");

                        // Walks at most seven cells. It ends early at the map edge (a null cell)
                        // or at the first occluding cell, which is not hit.
                        for (int i = 7; (Current != null) && (i > 0); i--)
                        {
                            if (Current.IsOccluding())
                                break;

                            // Actors sharing the boss's blueprint, such as its split copies, are
                            // not damaged; every other combat object is, and ice also freezes it
                            // for 2.
                            if (Current.CombatObject != null && Current.CombatObject.Blueprint != ParentObject.Blueprint)
                            {
                                Current.CombatObject.GetPart<Combat>().Health -= Rules.Roll(Damage);
                                if (Attack == 1)
                                    Current.CombatObject.ApplyEffect(new Frozen(2));
                            }

                            // Every cell reached gets the visual or flame effect, whether occupied
                            // or not.
                            if (Attack == 0)
                            {
                                Current.Flames();
                            }
                            if (Attack == 1)
                            {
                                Current.PlayOneoffAnimation("spells/groundice", 0.0f, new Vector3(0, 0, -50));
                            }

                            Current = Current.GetCellFromDirection(Dir);
                        }

                        ParentObject.PlaySpriterTagAnimation("Animation_Idle");

                        return false;
                    }
                }

            }

            //Split
            if (E.ID == "BeforeTakeDamage")
            {
                // The split test uses current health, before the incoming damage is applied.
                if (ParentObject.GetPart<Combat>().Health >= LowestHealth)
                {
                    // Integer division, so 15 health gives copies of 7 each and the odd point is
                    // lost.
                    int NewHealth = ParentObject.GetPart<Combat>().Health / 2;

                    // Spawn the clones
                    Cell NewCell = ParentObject.CurrentCell.GetReallyEmptyCellWithin(12);
                    // Each copy is a fresh actor of the same blueprint, marked seen on its Brain
                    // and added to the active actors.
                    NewCell.AddActor(ParentObject.Blueprint).GetPart<Combat>().SetHealthForced(NewHealth);
                    NewCell.CombatObject.GetPart<Brain>().bSeen = true;
                    AdventureController.Controller.AddActiveActor(NewCell.CombatObject);

                    Cell SecondCell = ParentObject.CurrentCell.GetReallyEmptyCellWithin(12);
                    SecondCell.AddActor(ParentObject.Blueprint).GetPart<Combat>().SetHealthForced(NewHealth);
                    SecondCell.CombatObject.GetPart<Brain>().bSeen = true;
                    AdventureController.Controller.AddActiveActor(SecondCell.CombatObject);

                    // Savage difficulty adds a third copy.
                    if (Rules.GetDifficulty() == "Savage")
                    {
                        Cell ThirdCell = ParentObject.CurrentCell.GetReallyEmptyCellWithin(12);
                        ThirdCell.AddActor(ParentObject.Blueprint).GetPart<Combat>().SetHealthForced(NewHealth);
                        ThirdCell.CombatObject.GetPart<Brain>().bSeen = true;
                        AdventureController.Controller.AddActiveActor(ThirdCell.CombatObject);

                        LeanTween.scalefrom(ThirdCell.CombatObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1.0f);
                        ThirdCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));
                    }

                    LeanTween.scalefrom(NewCell.CombatObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1.0f);
                    LeanTween.scalefrom(SecondCell.CombatObject.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1.0f);

                    ParentObject.CurrentCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));

                    NewCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));
                    SecondCell.PlayOneoffAnimation("blockhead/wizard_teleport", 0.0f, new Vector3(0, 0, -50));


                    SoundManager.PlaySound("Popping");

                    Vector3 ScreenPos = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(ParentObject.pPhysics.Position);
                    Vector3 WorldPos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(ScreenPos);

                    Vector3 XPBarPos = ViewManager.Manager.GetView<ViewDungeon>()["XPBar"]["Frame"].Elements["ButtonFace"].transform.position;

                    // The original is destroyed once the copies exist, so the two or three copies
                    // replace it, and the damage event is answered with false.
                    ParentObject.Destroy();

                    return false;
                }
            }

            if (E.ID == "CheckBeforeDeath")
            {
                // Counts every actor on the current map with this blueprint, this one included.
                Debug.Log("Sapius count: " + AdventureController.CurrentMap_.GetActors(ParentObject.Blueprint).Count);

                // Returns true only for the last copy left; any earlier copy returns false.
                if (AdventureController.CurrentMap_.GetActors(ParentObject.Blueprint).Count <= 1)
                {
                    Vector3 ScreenPos = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(ParentObject.pPhysics.Position);
                    Vector3 WorldPos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(ScreenPos);

                    Vector3 XPBarPos = ViewManager.Manager.GetView<ViewDungeon>()["XPBar"]["Frame"].Elements["ButtonFace"].transform.position;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Other registered events, BeforeDeath among them, fall through to true.
            return true;
        }
        
    }
}
