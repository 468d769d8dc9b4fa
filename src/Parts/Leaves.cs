/*
 * Leaf piles that decorate a cell and are cleared when the player walks in. On entering a cell, a
 * visible pile picks a sprite prefix and shadow from the dungeon name and level, then hangs 20
 * randomly placed, rotated leaf sprites on its skeleton. When the player steps in, the pile
 * reports the clearing, then may drop loot or may pop out mushroom creatures. Mushrooms come only
 * once the Woods1 dungeon has been won, or a preference forces them. Visible piles then burst into
 * leaf particles, and the pile always destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QualeVel;
using QualeVel.Particles;
using Wintellect.PowerCollections;

namespace QualeVel.Parts
{
    public class Leaves : IPart
    {
        public bool Fired;
		public string CreatureSavage = "MushroomGuy_SAVAGE";
		public string CreatureHard = "MushroomGuy_Hard";
		public string CreatureEasy = "MushroomGuy";
        public string Number = "1d2+1";
        private string LeafAtlas = "LeafAtlas1";
        private string LeafPrefix = "g_";
        private string LeafShadow = "shadow_forest";
        public bool Visible = true;
        public int LootChance = 25;
        public int SpawnChance = 50;
        public Leaves()
        {
        }
        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "PlayerEnteringCell");
            Object.RegisterPartEvent(this, "EnteredCell");
        }
        /// <summary>
        /// Returns a tint jittered around a base colour, with one palette for Hills dungeons and
        /// two for the rest.
        /// </summary>
        public static Color GetRandomLeafColor()
        {
            int i;
            if (AdventureController.CurrentDungeon.Contains("Hills"))
            {
                i = Rules.Random(1, 3);
                // The Hills tint divides red and green by 235 and blue by 455, giving a yellowish
                // colour around (147/235, 141/235, 20/455).
                return new Color((147 + Rules.Random(-20, 20)) / 235f, (141 + Rules.Random(-30, 30)) / 235f, (20 + Rules.Random(-4, 4)) / 455f);
            }
            else
            {
                // A roll of 2 or 3 picks the dark or the light green-brown palette. Color.green is
                // returned only if the roll is neither.
                int x = Rules.Random(2, 3);
                if (x == 2)
                {
                    return new Color((59 + Rules.Random(-10, 10)) / 255f, (61 + Rules.Random(-20, 20)) / 255f, (4 + Rules.Random(-4, 4)) / 255f);
                }
                if (x == 3)
                {
                    return new Color((117 + Rules.Random(-10, 10)) / 255f, (111 + Rules.Random(-20, 20)) / 255f, (20 + Rules.Random(-4, 4)) / 255f);
                }
                return Color.green;
            }
        }
        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "EnteredCell")
            {
                if (!Visible)
                {
                    return true;
                }
                // Names are matched in this order, so a name containing both "Woods" and "Ice"
                // uses the Woods sprites. A name matching none keeps the previous prefix, "g_" at
                // first.
                if (AdventureController.CurrentDungeonBlueprint.Name.Contains("Woods"))
                {
                    // Levels 1 and below use the outdoor set; deeper levels use the cave set with
                    // a "c" in the prefix, e.g. "sc_" for Swamp.
                    if (AdventureController._CurrentLevel <= 1)
                    {
                        LeafShadow = "shadow_forest";
                        LeafPrefix = "f_";
                    }
                    else
                    {
                        LeafShadow = "shadow_forest_cave";
                        LeafPrefix = "fc_";
                    }
                }
                else if (AdventureController.CurrentDungeonBlueprint.Name.Contains("Swamp"))
                {
                    if (AdventureController._CurrentLevel <= 1)
                    {
                        LeafShadow = "shadow_forest";
                        LeafPrefix = "s_";
                    }
                    else
                    {
                        LeafShadow = "shadow_forest_cave";
                        LeafPrefix = "sc_";
                    }
                }
                else if (AdventureController.CurrentDungeonBlueprint.Name.Contains("Hills"))
                {
                    LeafShadow = "shadow_hills";
                    LeafPrefix = "h_";
                }
                else if (AdventureController.CurrentDungeonBlueprint.Name.Contains("Ice"))
                {
                    if (AdventureController._CurrentLevel <= 1)
                    {
                        LeafShadow = "shadow_ice_cave";
                        LeafPrefix = "i_";
                    }
                    else
                    {
                        LeafShadow = "shadow_ice_maze";
                        LeafPrefix = "ic_";
                    }
                }
                for (int i = 0; i < 20; i++)
                {
                    int r = Rules.Random(1, 10);
                    // Sprite r is one of ten leaf sprites, such as "LeafAtlas1,f_leaf7" in shallow
                    // Woods.
                    ParentObject.pPhysics.Skeleton.AddNamedBone("leaf_" + i, SpriteManager.Instance.CreateSprite(LeafAtlas + "," + LeafPrefix + "leaf" + r), true);
                    // Adding two rolls clusters leaves toward the middle: x spans -20..20, y spans
                    // 30..50 above the bone. Depth is -r, so each sprite number has its own layer.
                    ParentObject.pPhysics.Skeleton.NamedBones["leaf_" + i].Offset = new Vector3(Rules.Random(-10, 10) + Rules.Random(-10, 10), Rules.Random(15, 25) + Rules.Random(15, 25),
                                                                                                -r);
                    ParentObject.pPhysics.Skeleton.NamedBones["leaf_" + i].BoneObject.transform.rotation = Quaternion.Euler(0, 0, Rules.Random(1, 360));
                }
                return true;
            }
            if (E.ID == "PlayerEnteringCell")
            {
                Player.FireEvent("ClearedLeaves");
                // The spawn roll is separate and made only when the loot roll fails. With the
                // defaults, loot drops 25% of the time, and mushrooms are considered 75% × 50% =
                // 37.5% of the time.
                if (Rules.Random(1, 100) <= LootChance)
                {
                    AdventureController.Controller.SpawnLoot(ParentObject.CurrentCell, 1, "Leaves");
                }
                else if (Rules.Random(1, 100) <= SpawnChance)
                {
                    if (Rules.WonDungeonOnAnyLevel("Woods1") || Rules.GetPrefInt("forcemushroom", 0) == 1)
                    {
                        Actor p = this.Player;
                        // Fired limits popping to once per pile, and only when the part's player
                        // is the player.
                        if ((!Fired) && (p.IsPlayer()))
                        {
                            // Input is delayed while the mushrooms appear.
                            p.DelayInput = 1;
                            Fired = true;
                            SoundManager.PlaySound("Popping");
                            List<Cell> l = ParentObject.CurrentCell.GetAdjacentCells();
                            Cell[] Cells = Algorithms.RandomShuffle(l);
                            // Number is a roll string; the default "1d2+1" gives two or three
                            // mushrooms.
                            int n = Rules.Roll(Number);
                            // One shared GUID tags every mushroom from this pile as a single spawn
                            // batch.
                            string BatchID = Guid.NewGuid().ToString();
                            foreach (Cell c in Cells)
                            {
                                if (c.IsUnoccupied())
                                {
                                    // The creature type follows difficulty; any difficulty other
                                    // than Savage, Hard or Easy leaves Mushroom null.
                                    Actor Mushroom = null;
									if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Savage)
									{
										Mushroom = ActorFactory.CreateActor(CreatureSavage);
									}
									if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Hard)
									{
										Mushroom = ActorFactory.CreateActor(CreatureHard);
									}
									if (AdventureController.CurrentDifficulty == AdventureController.DungeonDifficulty.Easy)
									{
                                    	Mushroom = ActorFactory.CreateActor(CreatureEasy);
									}
                                    c.AddActor(Mushroom);
                                    // New mushrooms start with attacks suppressed and grow from
                                    // zero scale over one unit of time.
                                    Mushroom.GetPart<Brain>().bAttackSurpressed = true;
                                    AdventureController.Controller.AddActiveActor(Mushroom, true);
                                    Mushroom.Property.Add("SpawnBatch", BatchID);
                                    LeanTween.scalefrom(Mushroom.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 0), 1);
                                    n--;
                                    // Placing stops at the rolled count or when the shuffled
                                    // adjacent cells run out, whichever comes first.
                                    if (n <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (Visible)
                {
                    for (int i = 0; i < 15; i++)
                    {
                        ParticleManager.AddProjectile(LeafAtlas + "," + LeafPrefix + "leaf" + Rules.Random(1, 10), new Color(1, 1, 1, 1), ParentObject.CurrentCell.Center + new Vector3(0, 0, -300), Rules.Random(0, 180), Rules.Random(150, 400), new Vector3(0, 150, 0), new Vector3(0, -700, 0), .6f, Rules.Random(-720, 720), Rules.Random(650, 800), .1f * Rules.Random(0, 1), 1);
                    }
                    SoundManager.PlaySound("Leaves");
                }
                // The pile is removed on every player entry, whether loot, mushrooms or nothing
                // came out.
                ParentObject.Destroy();
                return true;
            }
            return true;
        }
    }
}
