/*
 * Runs a town decorating screen driven by a controller pointer. The player picks a tab
 * (decorations, ground tiles or buildings) and scrolls through a list built from actor blueprints.
 * Moving the pointer moves the camera with it. Over a building the pointer opens that building's
 * radial menu; over ground it shows a half-transparent preview with green or red tile highlights.
 * Accept on ground either repaints a tile or creates a building and hands it to the PlaceBuilding
 * view. Tab, DecorationList and Selected are shared state, and UpdateDecoration must refresh the
 * footprint fields before UpdateGhost or ClickTile read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

namespace QualeVel
{
	class ViewDecorate : View
	{
		/// <summary>
		/// Half-transparent preview of the selected entry, created lazily by UpdateGhost and
		/// removed by DestroyGhost.
		/// </summary>
		GameObject Ghost;
		GameObject Pointer;
		GameObject PointerButton;
		GameObject Hotkey;
		/// <summary>
		/// Pool of floor tile sprites, one per footprint cell; UpdateGhost reuses entries by index
		/// and trims any extras.
		/// </summary>
		List<GameObject> Highlights = new List<GameObject>();
		/// <summary>
		/// Offsets and footprint size of the selected entry, read from blueprint tags in
		/// UpdateDecoration; both sizes stay 0 for entries without a TownSize tag.
		/// </summary>
		float ghostxoffset;
		float ghostyoffset;
		int ghostxsize;
		int ghostysize;
		/// <summary>
		/// Reset to true by UpdateGhost and by the object branch of ClickTile, then cleared when
		/// any footprint cell fails Kosher().
		/// </summary>
		public bool bPlaceOk = true;
		
		/// <summary>
		/// Base position of the chooser controls relative to the bottom-right anchor;
		/// CreateControls derives each chooser offset from these values.
		/// </summary>
		float PickX = -80f;
		float PickY = 100f;

		/// <summary>
		/// Used by Update for idle handling: after 3 seconds, a moved pointer fades out and an
		/// unmoved one gets a stick hint sprite.
		/// </summary>
		public bool PointerMoved = false;
		public float TimeSinceLastPointerMove = 0f;

		/// <summary>
		/// Index into DecorationList; Populate resets it to 0 and the scroll commands wrap it at
		/// both ends.
		/// </summary>
		int Selected=0;

		/// <summary>
		/// Expected to be "Move", "Road", "Build" or "Villagers"; Populate and ClickTile branch on
		/// it.
		/// </summary>
		public string Tab = "Move";
		public List<DecorationEntry> DecorationList = new List<DecorationEntry>();

		/// <summary>
		/// Building whose pie menu is open, so ClickBuilding does not rebuild the menu while the
		/// pointer stays over it.
		/// </summary>
		Actor CurrentMenu = null;

		public ViewDecorate()
		{
		}

		public void FadeCursor()
		{
			// Skipped while a pie menu is on screen, so the pointer stays visible while its menu
			// is open.
			if (Pointer!= null && !PieMenuManager.Instance.ShowingMenu())
			{
				// Finishes running tweens on the pointer before resetting its alpha, so an older
				// tween cannot overwrite the new value.
				LeanTween.finish(Pointer);
				LeanTween.SetAlpha(Pointer, 0f);
				LeanTween.alphafrom(Pointer, 1f, 1f);
				DestroyGhost();
			}
		}

		public void UnfadeCursor()
		{
			// The stick hint sprite is a child of the pointer and is destroyed as soon as the
			// pointer moves again.
			if (PointerButton != null)
			{
				GameObject.Destroy(PointerButton);
				PointerButton = null;
			}

			if (Pointer != null)
				LeanTween.SetAlpha(Pointer, 1f);
		}

		public void CreatePointer()
		{
			// A pointer exists only when a controller is connected.
			if (!InputManager.ControllerConnected) return;
			if (Pointer == null)
			{
				Pointer = SpriteManager.Instance.CreateSprite("TownUIAtlas1,cursor");
				Pointer.GetComponent<exSprite>().anchor = exPlane.Anchor.MidCenter;
			}
			// Centres the pointer on the camera's x/y at z 10; a pointer that already exists is
			// re-centred too.
			Pointer.transform.localPosition = new Vector3(TownController.Instance.MainCamera.transform.position.x,TownController.Instance.MainCamera.transform.position.y,10);
		}

		public override void EnterView()
		{
			// Closes any open pie menu before the pointer is created.
			ClickBuilding(null);
			
			CreatePointer();
			base.EnterView();
		}

		public void UpdateGhost()
		{
			// Reset before the early returns, so placement counts as allowed when no footprint can
			// be checked.
			bPlaceOk = true;

			if (!InputManager.ControllerConnected) return;
			if (Pointer == null) return;
			if (TownController.Instance == null) return;

			// Projects the pointer to screen space so the same tile hit test used for clicks can
			// find the cell under it.
			Vector3 point = TownController.Instance.MainCamera.camera.WorldToScreenPoint(Pointer.transform.position);
			Vector2i i = TownController.Instance.CheckTileHit(point);
			TownCell Hovered = TownController.Instance.Map.GetCell(i.x, i.y);
			if (Hovered == null)
			{
				DestroyGhost();
				return;
			}

			//Floor Highlighting
			int n = 0;
			// Entries without a TownSize tag leave both sizes at 0, so no floor highlights are
			// drawn for them.
			if (ghostxsize > 0 && ghostysize > 0)
			{
				// Walks each cell of the footprint block, reusing pool sprite n for cell n. For
				// example, a 2x2 footprint uses up to four sprites.
				foreach (TownCell c in Hovered.GetIsoBlock(ghostxsize, ghostysize))
				{
					if (Highlights.Count <= n)
					{
						Highlights.Add(SpriteManager.Instance.CreateSprite("TownBaseAtlas1,greentile"));
					}
					// One blocked cell is enough to turn that tile red and mark the whole
					// placement as not allowed.
					if (!c.Kosher())
					{
						bPlaceOk = false;
						SpriteManager.Instance.SetSprite(Highlights[n], "TownBaseAtlas1,redtile");
					}
					else
					{
						SpriteManager.Instance.SetSprite(Highlights[n], "TownBaseAtlas1,greentile");
					}
					Highlights[n].transform.position = c.Center + new Vector3(0, 0, -400);

					n++;
				}

				// Destroys pool sprites beyond the cells used this frame. For example, moving from
				// a 3x3 footprint (9 sprites) to a 2x2 one (4 cells) removes 5 sprites.
				for (int dead = Highlights.Count - 1; dead >= n; dead--)
				{
					GameObject.Destroy(Highlights[dead]);
					Highlights.RemoveAt(dead);
				}
			}
			
			//Ghost Sprite
			string sprite = DecorationList[Selected].Sprite;
			if (Ghost == null)
			{
				Ghost = SpriteManager.Instance.CreateSprite(sprite);
				Ghost.GetComponent<exSprite>().color = new Color(1, 1, 1, 0.5f);
			}
			else
			{
				SpriteManager.Instance.SetSprite(Ghost, sprite);
			}

			// The footprint offsets shift the ghost from the hovered cell's centre; it sits at z
			// -500, while the highlights sit at z -400.
			Ghost.transform.position = Hovered.Center + new Vector3(ghostxoffset, ghostyoffset, -500);
		}

		public void DestroyGhost()
		{
			if (Ghost != null)
				GameObject.Destroy(Ghost);
			Ghost = null;

			// Highlights are destroyed along with the ghost, so a later UpdateGhost rebuilds the
			// pool from empty.
			foreach (GameObject g in Highlights)
				GameObject.Destroy(g);
			Highlights.Clear();
		}

		public override void LeaveView()
		{
			// Tears down everything the view created: ghost, highlights, open pie menus, pointer
			// and hotkey sprite.
			DestroyGhost();
			ClickBuilding(null);

			if (Pointer != null)
				GameObject.Destroy(Pointer);
			if (Hotkey != null)
				GameObject.Destroy(Hotkey);
			
			Pointer = null;
			Hotkey = null;
		}

		public override bool Pan(string Direction)
		{
			// Moves 256 units per second scaled by frame time; at 60 fps that is about 4.3 units
			// per frame. Returning true consumes the pan.
			if (Direction == "North") MovePointer(new Vector2(0, 256 * Time.deltaTime));
			if (Direction == "South") MovePointer(new Vector2(0, -(256 * Time.deltaTime)));
			if (Direction == "West") MovePointer(new Vector2((256 * Time.deltaTime), 0));
			if (Direction == "East") MovePointer(new Vector2(-(256 * Time.deltaTime), 0));

			return true;
		}

		public void MovePointer(Vector3 Delta)
		{
			// Resets the idle timer so Update's 3-second fade or hint countdown restarts.
			PointerMoved = true;
			TimeSinceLastPointerMove = 0f;
			UnfadeCursor();

			if (!InputManager.ControllerConnected) return;
			if (Pointer == null)
			{
				CreatePointer();
			}
			// The camera follows the pointer on x/y but keeps its own z. UpdateCursor then re-runs
			// the building and ground hit test.
			Pointer.transform.localPosition += Delta;
			TownController.Instance.MainCamera.transform.position = new Vector3(Pointer.transform.localPosition.x, Pointer.transform.localPosition.y,TownController.Instance.MainCamera.transform.position.z);
			UpdateCursor();
		}

		public override void AfterEnterView()
		{
		}

		public override void CreateControls()
		{
			// Small form factors enlarge the buttons by 1.5 and lengthen the sidebar.
			float scale = 1f;

			if (Rules.IsSmallFormFactor())
				scale = 1.5f;

			AddControl("BackButton", new ButtonControl("TownUIAtlas1,button_arrow", "BaseAtlas1,cr_button_arrow_highlight", ViewControlAnchor.TopLeft, new Vector3(2, -2, -5), "Command-OtherBack", scale));
			AddControl("TopSide", new ViewImage("TownBaseAtlas1,shop_sidebar_top", exPlane.Anchor.MidCenter, ViewControlAnchor.TopLeft, new Vector3(0, 0, 0), false, scale, null));

			AddControl("Extender1", new ViewImage("TownUIAtlas1,storagesidebar", exPlane.Anchor.MidCenter, ViewControlAnchor.TopLeft, new Vector3(-6, -43, 0), false, 1f, null));
			// Small form factors stretch the side extender by 200 units, and adjustment drops by
			// 200 to match. BottomSide then sits at y -489 + 5 = -484 normally and -489 - 195 =
			// -684 on small screens.
			if (Rules.IsSmallFormFactor()) {
				((ViewImage) this["Extender1"]).Height = ((ViewImage) this["Extender1"]).Height + 200;
				((ViewImage)this["Extender1"]).Elements["ButtonFace"].GetComponent<exSprite>().height += 200;
				}

			int adjustment = 5;
			if (Rules.IsSmallFormFactor()) adjustment = adjustment - 200;

			AddControl("BottomSide", new ViewImage("TownBaseAtlas1,shop_sidebar_bottom", exPlane.Anchor.MidCenter, ViewControlAnchor.TopLeft, new Vector3(0, -489 + adjustment, 0), false, 1f, null));

			AddControl("TitleBox", new BorderControl(AssetManager.NewBorder("Prefabs/ShopTitleBorder"), ViewControlAnchor.TopLeft, new Vector3(250, 50, -150), "topTitle", 380, 120));
			this["TitleBox"].AddChild("TitleBoxText", new ViewLabel("Decorate", ViewLabelSize.Medium, ViewControlAnchor.MidCenter, new Vector3(0, -15, -1)));
			((ViewLabel)this["TitleBox"]["TitleBoxText"]).SetBrown();

			// Tab buttons are stacked by y = -offset - height * k: normally -100, -220 and -340;
			// on small screens -150, -330 and -510.
			int offset = 100;
			int xoffset = -14;
			int height = 120;

			if (Rules.IsSmallFormFactor())
			{
				offset = 150;
				height = 180;
				xoffset = 6;
			}

			//Tab Buttons
			AddControl("Button:Move", new ShopButtonControl("TownBaseAtlas1,shop_icon_house_deco", ViewControlAnchor.TopLeft, new Vector3(xoffset, -offset + -height * 0, -10), "Command-PickTab:Move", scale));
			AddControl("Button:Road", new ShopButtonControl("TownBaseAtlas1,shop_icon_house_road", ViewControlAnchor.TopLeft, new Vector3(xoffset, -offset + -height * 1, -10), "Command-PickTab:Road", scale));
			AddControl("Button:Build", new ShopButtonControl("TownBaseAtlas1,shop_icon_house", ViewControlAnchor.TopLeft, new Vector3(xoffset, -offset + -height * 2, -10), "Command-PickTab:Build", scale));

			// Chooser
			int chooserleftoffset = 0;
			int chooserrightoffset = 0;

			if (Rules.IsSmallFormFactor())
			{
				chooserleftoffset = -25;
				chooserrightoffset = 45;
			}
	
			// With PickX -80 and PickY 100, the left arrow sits at x -330 and the right arrow at x
			// -130, both at y 130. Small screens move them to -355 and -85.
			AddControl("ScrollLeft", new ButtonControl("blockhead_animation,chatarrow_dialog_arrow", ViewControlAnchor.BotRight, new Vector3(PickX - 250 + chooserleftoffset, PickY + 30, 0), "Command-ScrollLeft", scale));
			((ButtonControl)this["ScrollLeft"]).Sprite.HFlip();
			AddControl("ScrollRight", new ButtonControl("blockhead_animation,chatarrow_dialog_arrow", ViewControlAnchor.BotRight, new Vector3(PickX - 50 + chooserrightoffset, PickY + 30, 0), "Command-ScrollRight", scale));
			AddControl("PickBackground", new ViewImage("TownUIAtlas1,deco_bg", ViewControlAnchor.BotRight, new Vector3(PickX - 45, PickY - 50, 55), 0.5f));
			this["PickBackground"].AddChild("PickText", new ViewLabel("<Item>", Rules.IsSmallFormFactor() ? ViewLabelSize.Small : ViewLabelSize.Tiny, ViewControlAnchor.BotCenter, new Vector3(0, 10, 0)));
			((ViewLabel)this["PickBackground"]["PickText"]).Font.textAlign = exSpriteFont.TextAlign.Center;
			this["PickBackground"].AddChild("PickImage", new ViewImage("TownUIAtlas1,class_farmer", ViewControlAnchor.MidCenter, new Vector3(0, -12, 0), 0.5f));
			((ViewImage)this["PickBackground"]["PickImage"]).Sprite.anchor = exPlane.Anchor.BotCenter;

			// Runs last because Populate looks up the tab buttons, title and chooser controls
			// created above.
			Populate();
		}

		public override bool OnUINavigate(string Dir)
		{
			// East and West scroll the chooser; North and South step through the tabs in the order
			// Move, Road, Build.
			if (Dir == "East")
			{
				OnCommand("ScrollRight");
				return true;
			}

			if (Dir == "West")
			{
				OnCommand("ScrollLeft");
				return true;
			}

			if (Dir == "North")
			{
				if (Tab == "Road")
				{
					Tab = "Move";
					Populate();
					return true;
				}

				if (Tab == "Build")
				{
					Tab = "Road";
					Populate();
					return true;
				}
				// At the first tab North is still consumed, so the navigation does not pass to
				// other handlers; South behaves the same at the last tab.
				return true;
			}

			if (Dir == "South")
			{
				if (Tab == "Move")
				{
					Tab = "Road";
					Populate();
					return true;
				}
				if (Tab == "Road")
				{
					Tab = "Build";
					Populate();
					return true;
				}
				return true;
			}

			// Any other direction is left unhandled.
			return false;
		}

		/// <summary>
		/// Requires Pointer to be set; Update calls this only when it is.
		/// </summary>
		public void ClickCursor()
		{
			Vector3 point = TownController.Instance.MainCamera.camera.WorldToScreenPoint(Pointer.transform.position);
			Vector3 pos = Pointer.transform.position;

			Actor FoundBuilding = null;
			float prior = 999999f;
			bool FoundGround = false;
			// Casts a ray along +z through the pointer from z -10000, so every collider under it
			// is hit, regardless of depth order.
			foreach (RaycastHit hit in Physics.RaycastAll(new Vector3(pos.x, pos.y, -10000), new Vector3(0, 0, 1)))
			{
				// Ground is recognised by collider name; any hit whose collider name contains
				// "tileiso" counts.
				if (hit.collider.name.Contains("tileiso"))
				{
					FoundGround = true;
				}

				HitTestTag tag = hit.collider.GetComponent<HitTestTag>();
				if (tag != null && tag.ParentActor != null && tag.ParentActor.HasPart("Building"))
				{
					if (hit.collider.renderer.enabled)
					{
						Vector3 position = tag.ParentActor.pPhysics.Position;
						// Among buildings with a visible renderer, the one with the lowest z that
						// also passes the pixel test wins, starting from 999999.
						if (position.z < prior)
						{
							exSprite maskSprite = hit.collider.gameObject.GetComponent<exSprite>();
							if (maskSprite != null)
							{
								if (SpriteManager.PixelPerfectHitTest(new Vector2(pos.x, pos.y), maskSprite))
								{
									prior = tag.ParentActor.pPhysics.Position.z;
									FoundBuilding = tag.ParentActor;
								}
							}
						}
					}
				}
			}

			// A click over a building does nothing here, because UpdateCursor has already opened
			// its menu.
			if (FoundBuilding != null)
			{
				return;
			}

			// Clicking ground closes any open menu and then paints or places at the tile under the
			// pointer.
			if (FoundGround)
			{
				ClickBuilding(null);
				Vector2i v = TownController.Instance.CheckTileHit(point);
				ClickTile(v.x, v.y);
			}
		}

		/// <summary>
		/// Repeats ClickCursor's hit test on every pointer move, but acts on hover instead of
		/// clicking.
		/// </summary>
		public void UpdateCursor()
		{
			Vector3 point = TownController.Instance.MainCamera.camera.WorldToScreenPoint(Pointer.transform.position);
			Vector3 pos = Pointer.transform.position;

			Actor FoundBuilding = null;
			float prior = 999999f;
			bool FoundGround = false;
			foreach (RaycastHit hit in Physics.RaycastAll(new Vector3(pos.x, pos.y, -10000), new Vector3(0, 0, 1)))
			{
				if (hit.collider.name.Contains("tileiso"))
				{
					FoundGround = true;
				}

				HitTestTag tag = hit.collider.GetComponent<HitTestTag>();
				if (tag != null && tag.ParentActor != null && tag.ParentActor.HasPart("Building"))
				{
					if (hit.collider.renderer.enabled)
					{
						Vector3 position = tag.ParentActor.pPhysics.Position;
						if (position.z < prior)
						{
							exSprite maskSprite = hit.collider.gameObject.GetComponent<exSprite>();
							if (maskSprite != null)
							{
								if (SpriteManager.PixelPerfectHitTest(new Vector2(pos.x, pos.y), maskSprite))
								{
									prior = tag.ParentActor.pPhysics.Position.z;
									FoundBuilding = tag.ParentActor;
								}
							}
						}
					}
				}
			}

			// Hovering a building hides the placement preview and opens that building's radial
			// menu.
			if (FoundBuilding != null)
			{
				DestroyGhost();
				ClickBuilding(FoundBuilding);
				return;
			}

			// Hovering ground closes menus and redraws the preview and footprint at the new cell.
			if (FoundGround)
			{
				ClickBuilding(null);
				UpdateGhost();
			}
		}


		public override void Update()
		{
			// The whole per-frame handler, including Q/E scrolling, runs only while a controller
			// is connected.
			if (!InputManager.ControllerConnected) return;

			TimeSinceLastPointerMove += Time.deltaTime;
			
			// After 3 idle seconds, a pointer that has moved fades out, and the timer jumps to
			// -9999 so the fade does not repeat until MovePointer resets it. A pointer that never
			// moved instead gets a one-time stick hint sprite.
			if (TimeSinceLastPointerMove > 3f)
			{
				if (PointerMoved)
				{
					FadeCursor();
					TimeSinceLastPointerMove = -9999f;
				}
				else if (Pointer != null && PointerButton == null)
				{
					PointerButton = SpriteManager.Instance.CreateSprite("BaseAtlas1,stick_right");
					PointerButton.GetComponent<exSprite>().anchor = exPlane.Anchor.MidCenter;
					// The hint is parented to the pointer, so it moves and fades with the pointer.
					PointerButton.transform.parent = Pointer.transform;
					PointerButton.transform.localPosition = new Vector3(24f, -16f, -1f);
					PointerButton.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
					LeanTween.punchscale(PointerButton, new Vector3(1f, 1f, 1f), 1f);
				}
			}

			if (Pointer != null)
			{
				if (InputManager.GetInputDown("Accept"))
				{
					ClickCursor();
				}
			}

			if (InputManager.GetInputDown("RightTrigger(H)") || Input.GetKeyDown(KeyCode.E))
			{
				OnCommand("ScrollRight");
			}

			if (InputManager.GetInputDown("LeftTrigger(H)") || Input.GetKeyDown(KeyCode.Q))
			{
				OnCommand("ScrollLeft");
			}
		}

		public override bool LateUpdate()
		{
			if (InputManager.GetInputDown("Back"))
			{
				OnCommand("OtherBack");
			}
			// Always returns true, whether or not Back was pressed.
			return true;
		}

		/// <summary>
		/// Refreshes the chooser and footprint state for the entry at Selected; DecorationList must
		/// not be empty.
		/// </summary>
		public void UpdateDecoration()
		{
			DestroyGhost();
			((ViewImage)this["PickBackground"]["PickImage"]).SetImageNoSize(DecorationList[Selected].Sprite);
			((ViewImage)this["PickBackground"]["PickImage"]).Offset = new Vector3(0.0f, 0.0f, -1.0f) + (0.812f * DecorationList[Selected].Offset);
			((ViewImage)this["PickBackground"]["PickImage"]).Sprite.ppfScale = new Vector2(0.812f * DecorationList[Selected].Scale, 0.812f * DecorationList[Selected].Scale);
			((ViewImage)this["PickBackground"]["PickImage"]).Width = 0f;
			((ViewImage)this["PickBackground"]["PickImage"]).Height = 0f;

			string name = DecorationList[Selected].Name;
			//Grab x/y sizes
			ghostxoffset = 0;
			ghostyoffset = 0;
			ghostxsize = 0;
			ghostysize = 0;

			if (ActorFactory.Factory.Blueprints.ContainsKey(name))
			{
				if (ActorFactory.Factory.Blueprints[name].HasTag("TownSize"))
				{
					// TownSize is read as "x,y". For example, "3,2" gives a 3-wide, 2-deep
					// footprint block.
					String[] arr = ActorFactory.Factory.Blueprints[name].GetTag("TownSize", "0,0").Split(',');
					ghostxsize = Convert.ToInt32(arr[0]);
					ghostysize = Convert.ToInt32(arr[1]);
				}

				if (ActorFactory.Factory.Blueprints[name].HasTag("XCellOffset"))
				{
					ghostxoffset = Convert.ToInt32(ActorFactory.Factory.Blueprints[name].GetTag("XCellOffset", "0"));
				}

				if (ActorFactory.Factory.Blueprints[name].HasTag("YCellOffset"))
				{
					ghostyoffset = Convert.ToInt32(ActorFactory.Factory.Blueprints[name].GetTag("YCellOffset", "0"));
				}

				// The label shows the blueprint's DisplayName when it has one, otherwise the entry
				// name.
				if (ActorFactory.Factory.Blueprints[name].HasTag("DisplayName"))
					name = ActorFactory.Factory.Blueprints[name].GetTag("DisplayName", name);
			}

			((ViewLabel)this["PickBackground"]["PickText"]).Text = name;

			// Redraws the ghost at once so the preview matches the new entry before the pointer
			// moves.
			UpdateGhost();
			InternalLayout(false);
		}

		/// <summary>
		/// Rebuilds DecorationList for the current tab and resets Selected to 0, then lets
		/// UpdateDecoration show the first entry.
		/// </summary>
		public void Populate()
		{
			((ShopButtonControl)this["Button:Move"]).SetPressed(Tab == "Move");
			((ShopButtonControl)this["Button:Road"]).SetPressed(Tab == "Road");
			((ShopButtonControl)this["Button:Build"]).SetPressed(Tab == "Build");
			if (Tab == "Move")
			{
				((ViewLabel)this["TitleBox"]["TitleBoxText"]).Text = "Decorations";
				this["ScrollLeft"].bHidden = false;
				this["ScrollRight"].bHidden = false;
				this["PickBackground"]["PickImage"].bHidden = false;
				this["PickBackground"]["PickText"].bHidden = false;
				this["PickBackground"].bHidden = false;

				DecorationList = new List<DecorationEntry>();
				Selected = 0;

				foreach (ActorBlueprint blueprint in ActorFactory.Factory.Blueprints.Values)
				{
					// Lists concrete children of Tree, Rock and Decoration; the base blueprints
					// themselves and hidden ones are skipped.
					if (blueprint.Inherits == "Tree" || blueprint.Inherits == "Rock"  || blueprint.Inherits == "Decoration")
					{
						if (blueprint.HasTag("Hidden")) continue;
						if (blueprint.Name == "Tree" || blueprint.Name == "Rock" || blueprint.Name == "Decoration") continue;

						// Locked blueprints appear only after BuildingManager reports them
						// unlocked.
						if (blueprint.HasTag("Locked") && !BuildingManager.IsBuildingUnlocked(blueprint.Name)) continue;
						 

						Vector3 offset = new Vector3(0, -25, -5);
						float scale = 1f;

						// DecorationBubbleOffset is a comma-separated integer triple added to the
						// base (0,-25,-5). For example, "10,5,0" gives (10,-20,-5).
						string[] temp = blueprint.GetTag("DecorationBubbleOffset", "0,0,0").Split(',');
						offset += new Vector3(Convert.ToInt32(temp[0]), Convert.ToInt32(temp[1]), Convert.ToInt32(temp[2]));

						// Parsed with the invariant culture, so a value such as "1.5" reads the
						// same whatever the system locale.
						scale = Convert.ToSingle(blueprint.GetTag("DecorationBubbleScale", "1"), CultureInfo.InvariantCulture);

						DecorationList.Add(new DecorationEntry(blueprint.GetTag("Image_Default", string.Empty), blueprint.Name, blueprint.Name, offset, scale));
					}
				}

				UpdateDecoration();
			}

			if (Tab == "Road")
			{
				((ViewLabel)this["TitleBox"]["TitleBoxText"]).Text = "Roads and Grass";
				this["ScrollLeft"].bHidden = false;
				this["ScrollRight"].bHidden = false;
				this["PickBackground"]["PickImage"].bHidden = false;
				this["PickBackground"]["PickText"].bHidden = false;
				this["PickBackground"].bHidden = false;

				DecorationList = new List<DecorationEntry>();
				Selected = 0;
				// Road entries use the ground tile characters '1' to '6'. Each entry stores its
				// list index as its value, which ClickTile converts back into the tile character.
				char[] res = new char[] { '1', '2', '3', '4', '5', '6' };
				int i = 0;
				foreach (char c in res)
				{
					String r = "Grass";

					if (c == '1')
						r = "Grass A";
					if (c == '2')
						r = "Grass B";
					if (c == '3')
						r = "Grass C";
					if (c == '4')
						r = "Grass D";
					if (c == '5')
						r = "Clay Path";
					if (c == '6')
						r = "Stone Path";
					if (c == 'W')
						r = "Puddle";

					// Converts the map tile sprite id to the matching sprite in TownBaseAtlas1
					// with a "_b" suffix for the chooser picture.
					DecorationList.Add(new DecorationEntry(TownMap.CharToSpriteID(c).Replace("TownTileAtlas1,", "TownBaseAtlas1,")  + "_b", r, i.ToString(), new Vector3(0, -24, 0), 1.5f));
					i++;
				}
				UpdateDecoration();
			}

			if (Tab == "Build")
			{
				((ViewLabel)this["TitleBox"]["TitleBoxText"]).Text = "Buildings";
				this["ScrollLeft"].bHidden = false;
				this["ScrollRight"].bHidden = false;
				this["PickBackground"]["PickImage"].bHidden = false;
				this["PickBackground"]["PickText"].bHidden = false;
				this["PickBackground"].bHidden = false;

				DecorationList = new List<DecorationEntry>();
				Selected = 0;

				foreach (ActorBlueprint blueprint in ActorFactory.Factory.Blueprints.Values)
				{
					// Buildings are listed only when they are not hidden and have an Image_Default
					// tag to show in the chooser.
					if (blueprint.Inherits == "Building" &&  !blueprint.HasTag("Hidden") && blueprint.Name != "Tree" && blueprint.GetTag("Image_Default", string.Empty) != string.Empty)
					{
						if (blueprint.HasTag("Locked") && !BuildingManager.IsBuildingUnlocked(blueprint.Name)) continue;

						Vector3 offset = new Vector3(0, -25, -5);
						float scale = 1f;

						string[] temp = blueprint.GetTag("DecorationBubbleOffset","0,0,0").Split(',');
						offset += new Vector3(Convert.ToInt32(temp[0]), Convert.ToInt32(temp[1]), Convert.ToInt32(temp[2]));

						scale = Convert.ToSingle(blueprint.GetTag("DecorationBubbleScale", "1"), CultureInfo.InvariantCulture);

						DecorationList.Add(new DecorationEntry(blueprint.GetTag("Image_Default", string.Empty), blueprint.Name, blueprint.Name, offset, scale));
					}
				}

				UpdateDecoration();
			}

			// Lists every blueprint inheriting Villager, each shown with a blank image.
			if (Tab == "Villagers")
			{
				((ViewLabel)this["DecorateTitle"]).Text = "Villager Mode!";
				this["ScrollLeft"].bHidden = false;
				this["ScrollRight"].bHidden = false;
				this["PickBackground"]["PickImage"].bHidden = false;
				this["PickBackground"]["PickText"].bHidden = false;
				this["PickBackground"].bHidden = false;

				DecorationList = new List<DecorationEntry>();
				Selected = 0;

				//placeholder images
				foreach (ActorBlueprint blueprint in ActorFactory.Factory.Blueprints.Values)
				{
					if (blueprint.Inherits == "Villager")
					{
						DecorationList.Add(new DecorationEntry("BaseAtlas1,Blank", blueprint.Name, blueprint.Name, new Vector3(0, 0, 0), 1f));
					}
				}

				UpdateDecoration();
			}
		}

		public void ClickTile(int x, int y)
		{
			TownCell cell = TownController.Instance.Map.GetCell(x, y);
			if (cell == null) return; 
			// Clicks are ignored on cells without a southern iso neighbour.
			if (cell.GetIsoCellFromDirection("S") == null) return;

			//Tiles
			if (Tab == "Road")
			{
				char[] res = new char[] { '1', '2', '3', '4', '5', '6', 'W' };
				// The road entry's value is an index into res. For example, value "4" gives res[4]
				// = '5'.
				int Kind = Convert.ToInt32(DecorationList[Selected].Value);
				cell.Floor = Kind;
				// The map data and the cell's floor are updated first; then the single quad of the
				// iso mesh is retextured from the "atlas,sprite" id.
				TownController.Instance.Map.SetGroundTileAt(cell.x,cell.y,res[cell.Floor]);

				string sprite = TownMap.CharToSpriteID(res[cell.Floor]);

				Geometry.SetIsoMeshQuadTexture(TownController.Instance.TownIso, TownController.Instance.Map.Width, TownController.Instance.Map.Height, cell.x, cell.y, sprite.Split(',')[0], sprite.Split(',')[1]);
			}

			//Objects
			if (Tab == "Build" || Tab == "Move")
			{
				// The footprint is checked again here rather than trusting the last UpdateGhost,
				// so the result depends only on the clicked cell.
				bPlaceOk = true;
				foreach (TownCell c in cell.GetIsoBlock(ghostxsize, ghostysize))
				{
					if (!c.Kosher())
					{
						bPlaceOk = false;
					}
				}
				if (!bPlaceOk)
				{
					SoundManager.PlaySound("AbilityFail");
					ViewEffects.FloatingBannerText("Something's in the way.");
				}
				else
				{
					// A fresh GUID identifies the new building, so the PlaceBuilding command can
					// find it again by id.
					string id = System.Guid.NewGuid().ToString();
					TownController.Instance.AddBuilding(DecorationList[Selected].Value, x, y,id,false);
					OnCommand("Command:PlaceBuilding="+id);
				}
			}

			//Villagers
			if (Tab == "Villagers")
			{
				TownController.Instance.AddVillager(DecorationList[Selected].Value, x, y);
				SoundManager.PlaySound("poof");
			}
		}

		public void ClickBuilding(Actor Building)
		{
			// A null building closes every pie menu and forgets the current one.
			if (Building == null)
			{
				CurrentMenu = null;
				PieMenuManager.Instance.CloseAll();
				return;
			}

			// Repeated hovers over the same building keep its menu as it is.
			if (CurrentMenu == Building) return;

			CurrentMenu = Building;
			// The building fills this list through its event handlers. When it returns no actions,
			// no menu is shown, but CurrentMenu stays set.
			ActorEvent ae = new ActorEvent("GetDecorateRadialActions","List",new List<RadialAction>());
			Building.FireEvent(ae,false);

			if ((ae.GetParameter("List") as List<RadialAction>).Count <= 0) return;

			// The PieMenu component is added on first use and reused after that; its sprite is the
			// first skeleton bone's sprite.
			if (Building.Menu == null)
			{
				Building.GO.AddComponent<PieMenu>();
				Building.Menu = Building.GO.GetComponent<PieMenu>();
				Building.Menu.Sprite = Building.pPhysics.Skeleton.Bones[0].BoneObject.GetComponent<exSprite>();
			}

			// The item array is rebuilt on every open, one item per radial action, copying its
			// command, input and icon texture.
			Building.Menu.menuItems = new PieMenuItem[(ae.GetParameter("List") as List<RadialAction>).Count];
			int x = 0;
			foreach (RadialAction r in ae.GetParameter("List") as List<RadialAction>)
			{
				Building.Menu.menuItems[x] = new PieMenuItem();
				Building.Menu.menuItems[x].command = r.Command;
				Building.Menu.menuItems[x].Input = r.Input;
				Building.Menu.menuItems[x].icon = (Texture2D)Resources.Load(r.Icon);
				x++;
			}

			GameObject MainCamera = GameObject.Find("Main Camera");
			Building.Menu.transform.position = Building.pPhysics.Skeleton.Bones[0].BoneObject.transform.position + new Vector3(0, 0, -200);
			Building.Menu.spacing = 22f;

			//Adjust for screen space, i.e,. items on right side need to be moved left.
			Vector3 point = MainCamera.GetComponent<Camera>().WorldToScreenPoint(Building.pPhysics.Skeleton.Bones[0].BoneObject.transform.position);
			// Screen-space thresholds trigger world-space shifts. For example, a building at
			// screen x 50 moves its menu 130 units right, and one above y 650 moves it 100 units
			// down.
			if (point.x < 130)
				Building.Menu.transform.position += new Vector3(130, 0, 0);
			if (point.x > Screen.width - 130)
				Building.Menu.transform.position += new Vector3(-130, 0, 0);
			if (point.y > 650)
				Building.Menu.transform.position += new Vector3(0, -100, 0);
			if (point.y < 100)
				Building.Menu.transform.position += new Vector3(0, 100, 0);

			PieMenuManager.Instance.Show(Building.Menu);
		}
		
		public override bool OnCommand(string Command)
		{
			if (Command == "ScrollLeft")
			{
				// Wraps at both ends: with 6 entries, left from 0 gives 5 and right from 5 gives
				// 0.
				Selected--;
				if (Selected < 0) Selected = DecorationList.Count - 1;

				UpdateDecoration();
				return true;
			}

			if (Command == "ScrollRight")
			{
				Selected++;
				if (Selected >= DecorationList.Count) Selected = 0;
				UpdateDecoration();
				return true;
			}

			if (Command.StartsWith("Command:UpgradeBuilding="))
			{
				// The building id is the text after '='; the level change is applied to the
				// building's blueprint through BuildingManager.
				string arg = Command.Split('=')[1];
				Actor a = TownController.Instance.FindBuildingByID(arg);

				BuildingManager.SetBuildingLevel(a.Blueprint, BuildingManager.GetBuildingLevel(a.Blueprint) + 1);

				return true;
			}

			if (Command.StartsWith("Command:DowngradeBuilding="))
			{
				string arg = Command.Split('=')[1];
				Actor a = TownController.Instance.FindBuildingByID(arg);

				BuildingManager.SetBuildingLevel(a.Blueprint, BuildingManager.GetBuildingLevel(a.Blueprint) -1);

				return true;
			}

			// Move and Place both hand the building to the PlaceBuilding view and switch to it;
			// the Moving flag tells that view which case applies.
			if (Command.StartsWith("Command:MoveBuilding="))
			{
				string id = Command.Split('=')[1];
				Actor building = TownController.Instance.FindBuildingByID(id);
				((PlaceBuildingView)ViewManager.Manager["PlaceBuilding"]).BuildingToPlace = building;
				((PlaceBuildingView)ViewManager.Manager["PlaceBuilding"]).Moving = true;

				ViewManager.Manager.SetView("PlaceBuilding");

				return true;
			}

			if (Command.StartsWith("Command:PlaceBuilding="))
			{
				string id = Command.Split('=')[1];
				Actor building = TownController.Instance.FindBuildingByID(id);
				((PlaceBuildingView)ViewManager.Manager["PlaceBuilding"]).BuildingToPlace = building;
				((PlaceBuildingView)ViewManager.Manager["PlaceBuilding"]).Moving = false;

				ViewManager.Manager.SetView("PlaceBuilding");

				return true;
			}

			if (Command.StartsWith("PickTab"))
			{
				// "PickTab:Road" sets Tab to "Road". This branch does not return, so the remaining
				// checks still run and the method ends with false.
				Tab = Command.Split(':')[1];
				Populate();
			}

			if (Command.StartsWith("Command:DeleteBuilding="))
			{
				string id = Command.Split('=')[1];
				Actor building = TownController.Instance.FindBuildingByID(id);
				building.Destroy();
				return true;
			}

			if (Command == "OtherBack")
			{
				// Returns to the view recorded in WorldmapView.BackTo.
				Manager.SetView(WorldmapView.BackTo);
				return true;
			}

			return false;
		}
	}
}
