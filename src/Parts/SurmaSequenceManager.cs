/*
 * Runs a one-time scripted scene on a map. While the stage is Start and the player stands on row
 * 14 or higher, Update plays a chat. The scene swaps one actor for another, then after a second
 * chat sends three actors off screen and spawns a boss three rows below the player, choosing the
 * boss by difficulty. NextStage advances Stage and calls Update again, which stops the scene from
 * starting twice. A static helper builds a backdrop with framed bars and five hidden intro lines
 * around the level text, Track highlights the first step toward an actor, and FireEvent returns
 * true for every event.
 */
using System;
using UnityEngine;

namespace QualeVel.Parts
{
    public class SurmaSequenceManager : IPart
    {
        /// <summary>
        /// Backing field for Stage; Update only acts while it equals SurmaSequenceStage.Start.
        /// </summary>
        SurmaSequenceStage _Stage;

        public SurmaSequenceStage Stage
        {
            get { return _Stage; }
            set { _Stage = value; }
        }

        /// <summary>
        /// Subscribes to three turn events, but FireEvent returns true for each of them without
        /// doing anything else.
        /// </summary>
        public override void Register(Actor Object)
        {
            Object.RegisterPartEvent(this, "BeforeWait");
            Object.RegisterPartEvent(this, "BeginTurn");
            Object.RegisterPartEvent(this, "EndTurn");
        }
        bool bFade = false;

        public override void Update()
        {
            // The null check stops a dereference while the player has no cell; the row test means
            // any y of 14 or more triggers the scene, so it fires whether the player steps exactly
            // onto row 14 or jumps past it.
            if (_Stage == SurmaSequenceStage.Start && Player.CurrentCell != null && Player.CurrentCell.y >= 14)
            {
                // The scene runs inside the delegate handed to ShowChat, while NextStage below
                // runs in this same call. Because of that, Stage has already left Start when the
                // next Update checks it, and the scene is not queued again on later frames.
                ViewManager.Manager.ShowChat("OldCapUkku", null, delegate()
                {
                    Actor A = Player.CurrentCell.ParentMap.FindObject("FrozenSurma");
                    Cell SurmaCell = A.CurrentCell;
                    // The actor is taken out of its cell before its sprite is animated away, which
                    // frees the cell so Sproggi can be added to that same cell below.
                    SurmaCell.RemoveActor(A);

                    // Three tweens on the first skeleton bone run together: fade to zero over 2 s,
                    // spin to 1000 degrees on z over 3 s, and move by (10000, 10000) over 5 s.
                    // That carries the sprite far off screen.
                    LeanTween.alpha(A.pPhysics.Skeleton.Bones[0].BoneObject, 0, 2.0f);
                    LeanTween.rotate(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1000), 3.0f);
                    LeanTween.moveby(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(10000, 10000), 5.0f);

                    SurmaCell.AddActor("Sproggi");

                    ViewEffects.FloatingBannerText("Sproggi's mushroom costume falls off!", new Color(1, 1, 1, 1), new Color(1, 1, 1, 1));

                    // Waits 2 seconds after the banner before opening the second chat.
                    Player.After(2.0f, delegate()
                    {
                        ViewManager.Manager.ShowChat("CouncilMoot2", null, delegate()
                        {
                            // A is the captured local from the outer delegate and is reused for
                            // each departing actor in turn.
                            A = Player.CurrentCell.ParentMap.FindObject("MushroomElder1");

                            LeanTween.alpha(A.pPhysics.Skeleton.Bones[0].BoneObject, 0, 2.0f);
                            LeanTween.rotate(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1000), 3.0f);
                            LeanTween.moveby(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(10000, 10000), 5.0f);
                            // Here the actor is removed after its tweens start, the reverse of the
                            // FrozenSurma order above. The tweens work on the bone object and do
                            // not depend on the cell.
                            A.CurrentCell.RemoveActor(A);

                            A = Player.CurrentCell.ParentMap.FindObject("Sproggi");

                            LeanTween.alpha(A.pPhysics.Skeleton.Bones[0].BoneObject, 0, 2.0f);
                            LeanTween.rotate(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1000), 3.0f);
                            // Sproggi flies toward (-10000, -10000), the opposite way to the first
                            // elder; MushroomElder4 below drops straight down by 10000.
                            LeanTween.moveby(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(-10000, -10000), 5.0f);
                            A.CurrentCell.RemoveActor(A);

                            A = Player.CurrentCell.ParentMap.FindObject("MushroomElder4");

                            LeanTween.alpha(A.pPhysics.Skeleton.Bones[0].BoneObject, 0, 2.0f);
                            LeanTween.rotate(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, 0, 1000), 3.0f);
                            LeanTween.moveby(A.pPhysics.Skeleton.Bones[0].BoneObject, new Vector3(0, -10000), 5.0f);
                            A.CurrentCell.RemoveActor(A);

                            ViewEffects.ShakeView();
                            Player.PlaySound("Blast1");
                            // This is an exact string match on "Hard"; any other value gets the
                            // easy boss. The boss goes in the player's column, three rows down, so
                            // a player at (5, 16) gets it at (5, 13).
                            if (Rules.GetDifficulty() == "Hard")
                                Player.CurrentCell.ParentMap.GetCell(Player.CurrentCell.x, Player.CurrentCell.y - 3).AddActor("TreeBoss_HARD");
                            else

                                Player.CurrentCell.ParentMap.GetCell(Player.CurrentCell.x, Player.CurrentCell.y - 3).AddActor("TreeBoss_EASY");
                        });

                    });

                });
                NextStage();
            }

        }
        bool bShownPokeDialog = false;

        public static GameObject[] Background;

        float BackgroundFade = 9.0f;

        public static GameObject[] IntroLines;

        /// <summary>
        /// Fills the static Background and IntroLines arrays, and every position is offset from the
        /// current LevelText position. Calling it again replaces the arrays with new references.
        /// </summary>
        public static void CreateAFancyBackground()
        {
            // Index 0 is the full backdrop tile. Indices 1 to 3 are the top bar (middle plus two
            // edges) at y +192, and indices 4 to 6 are the bottom bar at y -192.
            Background = new GameObject[7];
            Background[0] = SpriteManager.Instance.CreateDumbSprite("Images/UI/bg_tile");
            // A z offset of +2 places the tile behind the bars and text, which use +1.
            Background[0].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(0, 0, 2);
            Background[0].transform.localScale = new Vector3(40, 40);
            // The texture scale matches the 40×40 local scale, so the texture repeats 40 times per
            // axis instead of stretching.
            Background[0].renderer.material.mainTextureScale = new Vector2(40, 40);
            Background[0].name = "_!_tile0";

            Background[1] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_middle");
            Background[1].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(0, 192, 1);
            Background[1].transform.localScale = new Vector3(15, 1);
            Background[1].renderer.material.mainTextureScale = new Vector2(15, 1);
            Background[1].name = "_!_tile1";

            Background[2] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_edge");
            // Rotating 180° about Y mirrors the edge sprite so it faces the left end of the bar;
            // the right edge at x +311 keeps its default facing.
            Background[2].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-296, 192, 1);
            Background[2].transform.localRotation = Quaternion.Euler(0, 180, 0);
            Background[2].name = "_!_tile1";

            Background[3] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_edge");
            Background[3].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(311, 192, 1);
            Background[3].name = "_!_tile1";

            Background[4] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_middle");
            Background[4].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(0, -192, 1);
            Background[4].transform.localScale = new Vector3(15, 1);
            // Rotating 180° about X flips the bottom bar pieces vertically, so they mirror the top
            // bar.
            Background[4].transform.localRotation = Quaternion.Euler(180, 0, 0);
            Background[4].renderer.material.mainTextureScale = new Vector2(15, 1);
            Background[4].name = "_!_tile2";

            Background[5] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_edge");
            Background[5].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-296, -192, 1);
            Background[5].transform.localRotation = Quaternion.Euler(180, 180, 0);
            Background[5].name = "_!_tile1";

            Background[6] = SpriteManager.Instance.CreateDumbSprite("Images/UI/balls_edge");
            Background[6].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(311, -192, 1);
            Background[6].transform.localRotation = Quaternion.Euler(180, 0, 0);
            Background[6].name = "_!_tile1";


            // Five lines of text, left-aligned and anchored mid-left at x -340, are spaced 70
            // units apart from y +140 down to -140.
            IntroLines = new GameObject[5];

            IntroLines[0] = AssetManager.MediumFontInstance;
            IntroLines[0].GetComponent<exSpriteFont>().text = "There once was an island called Clog,";
            IntroLines[0].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
            IntroLines[0].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;

            IntroLines[0].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-340, 140, 1);
            // Each line starts with its renderer disabled, so it is invisible until some other
            // code turns it on.
            IntroLines[0].renderer.enabled = false;

            IntroLines[1] = AssetManager.MediumFontInstance;
            IntroLines[1].GetComponent<exSpriteFont>().text = "Where Clogheads chased sheep through the fog,";
            IntroLines[1].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
            IntroLines[1].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;
            IntroLines[1].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-340, 70, 1);
            IntroLines[1].renderer.enabled = false;

            IntroLines[2] = AssetManager.MediumFontInstance;
            IntroLines[2].GetComponent<exSpriteFont>().text = "They laughed on the double,";
            IntroLines[2].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
            IntroLines[2].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;
            IntroLines[2].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-340, 0, 1);
            IntroLines[2].renderer.enabled = false;

            IntroLines[3] = AssetManager.MediumFontInstance;
            IntroLines[3].GetComponent<exSpriteFont>().text = "And never made trouble,";
            IntroLines[3].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
            IntroLines[3].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;
            IntroLines[3].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-340, -70, 1);
            IntroLines[3].renderer.enabled = false;

            IntroLines[4] = AssetManager.MediumFontInstance;
            IntroLines[4].GetComponent<exSpriteFont>().text = "Until they met Sproggi of Sprog.";
            IntroLines[4].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
            IntroLines[4].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;
            IntroLines[4].transform.position = AdventureController.Controller.LevelText.transform.position + new Vector3(-340, -140, 1);
            IntroLines[4].renderer.enabled = false;
        }
        /// <summary>
        /// Marks the owning actor as having acted this turn and always reports success.
        /// </summary>
        public bool Pass()
        {
            ParentObject.pPhysics.bActed = true;
            return true;
        }
        /// <summary>
        /// Increments the enum through the property, so the stage moves to the next declared
        /// member, then re-runs Update so the new stage is checked at once.
        /// </summary>
        public void NextStage()
        {
            Stage++;
         
            Update();
        }

        /// <summary>
        /// Points the dungeon view's direction glow at the first step of a path from this part's
        /// actor to A, and clears the glow when there is no route.
        /// </summary>
        public void Track(Actor A)
        {
            FindPath F = new FindPath();

            // An actor with no cell cannot be pathed to, so the glow is cleared instead.
            if (A.CurrentCell != null)
            {
                F.PerformPathfind2(ParentObject.CurrentCell.ParentMap, ParentObject.CurrentCell.x, ParentObject.CurrentCell.y, A.CurrentCell.x, A.CurrentCell.y, ParentObject, true, false, true, null, false);

                // An empty Directions list means the pathfind found no route, or the two cells are
                // the same, so null is passed to clear the glow.
                if (F.Directions.Count > 0)
                    (ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(F.Directions[0]);
                else
                    (ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(null);
            }
            else
            {
                (ViewManager.Manager["Dungeon"] as ViewDungeon).GlowDirection(null);
            }

        }


        /// <summary>
        /// Accepts every event unchanged; no event changes this part's state.
        /// </summary>
        public override bool FireEvent(ActorEvent E)
        {
            
                return true;
        }

    }
    
}
