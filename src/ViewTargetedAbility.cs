using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The "TargetedAbility" view: marks the squares an ability or scroll can reach around the hero
	/// (Shape, Range, Radius) and lets the player pick a cell or a direction, with a tap on a map cell
	/// or with the direction keys and Accept. The pick fires OnSelectedDirection (Line and Direction
	/// shapes) and OnSelected; Back or the Cancel button fires OnCancelled and returns to "Dungeon".
	/// Handlers and settings last for one opening: leaving the view clears them.
	/// </summary>
	public class ViewTargetedAbility : View
	{
		public delegate void _OnSelected(int x, int y);
		public delegate void _OnSelectedDirection(string Direction);

		public event _OnSelected OnSelected;
		public event _OnSelectedDirection OnSelectedDirection;
		public event Action OnCancelled;

		/// <summary>0 means no limit.</summary>
		public int Range = 0;
		public int Radius = 0;
		public TargetedAbilityShape Shape = TargetedAbilityShape.Cell;

		/// <summary>The squares the current pick covers, as map coordinates.</summary>
		public static List<Vector2i> SelectedSquares = new List<Vector2i>();

		static readonly string[] Directions = { "N", "S", "E", "W" };

		Cell Target;
		string Direction;
		bool bFired;
		int LastChoiceFrame = -1;
		List<GameObject> Marks = new List<GameObject>();

		Actor Player { get { return AdventureController.Controller.Player; } }

		bool bLineShape { get { return Shape == TargetedAbilityShape.Line || Shape == TargetedAbilityShape.Direction; } }

		public override void CreateControls()
		{
			AddControl("Title", new ViewLabel("Choose a target", ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -20, -1)));
			AddControl("Cancel", new ViewGenericButton("Cancel", 128, 64, ViewControlAnchor.BotCenter, new Vector3(0, 30, -1), "Command-Back"));
		}

		public override void EnterView()
		{
			bFired = false;
			Direction = null;
			Target = bLineShape ? null : Player.CurrentCell;
			ShowSquares();
		}

		public override void LeaveView()
		{
			foreach (GameObject G in Marks)
				GameObject.Destroy(G);
			Marks.Clear();
			OnSelected = null;
			OnSelectedDirection = null;
			OnCancelled = null;
			Range = 0;
			Radius = 0;
			Shape = TargetedAbilityShape.Cell;
		}

		/// <summary>
		/// Cells along Dir from the hero, Range long (to the map edge when 0), widened by Radius on
		/// each side. A Line stops before the first wall that blocks sight.
		/// </summary>
		List<Cell> LineCells(string Dir)
		{
			List<Cell> Cells = new List<Cell>();
			string[] Sides = (Dir == "N" || Dir == "S") ? new string[] { "E", "W" } : new string[] { "N", "S" };
			Cell C = Player.CurrentCell.GetCellFromDirection(Dir);
			for (int i = 0; C != null && (Range <= 0 || i < Range); i++)
			{
				if (Shape == TargetedAbilityShape.Line && C.IsOccluding())
					break;
				Cells.Add(C);
				foreach (string S in Sides)
				{
					Cell Q = C;
					for (int j = 0; j < Radius && Q != null; j++)
					{
						Q = Q.GetCellFromDirection(S);
						if (Q != null)
							Cells.Add(Q);
					}
				}
				C = C.GetCellFromDirection(Dir);
			}
			return Cells;
		}

		/// <summary>Every square the pick can reach.</summary>
		List<Cell> RangeCells()
		{
			List<Cell> Cells = new List<Cell>();
			if (bLineShape)
			{
				foreach (string D in Directions)
					Cells.AddRange(LineCells(D));
				return Cells;
			}
			foreach (Cell C in AdventureController.Controller.CurrentMap.AllCells)
			{
				if (C.Visible && (Range <= 0 || Player.CurrentCell.DistanceTo(C) <= Range))
					Cells.Add(C);
			}
			return Cells;
		}

		/// <summary>The squares the current pick covers.</summary>
		List<Cell> PickedCells()
		{
			if (bLineShape)
				return Direction == null ? new List<Cell>() : LineCells(Direction);
			if (Shape == TargetedAbilityShape.Square)
				return Target.GetAdjacentCells(Radius, true);
			return new List<Cell> { Target };
		}

		void ShowSquares()
		{
			foreach (GameObject G in Marks)
				GameObject.Destroy(G);
			Marks.Clear();
			foreach (Cell C in RangeCells())
				Mark(C, "AdventureUIAtlas1,target_range", -40);
			SelectedSquares = new List<Vector2i>();
			foreach (Cell C in PickedCells())
			{
				Mark(C, "AdventureUIAtlas1,target_selected", -41);
				SelectedSquares.Add(new Vector2i(C.x, C.y));
			}
		}

		void Mark(Cell C, string Sprite, float Z)
		{
			GameObject G = SpriteManager.Instance.CreateSprite(Sprite);
			G.transform.position = C.Center + new Vector3(0, 0, Z);
			Marks.Add(G);
		}

		/// <summary>A direction key: turns a line pick, or moves the cursor cell within reach.</summary>
		void Choose(string Dir)
		{
			// The same press can arrive both as a key and as the hero's move.
			if (LastChoiceFrame == Time.frameCount)
				return;
			LastChoiceFrame = Time.frameCount;
			if (bLineShape)
			{
				if (Array.IndexOf(Directions, Dir) >= 0)
					Direction = Dir;
			}
			else
			{
				Cell C = Target.GetCellFromDirection(Dir);
				if (C == null || !RangeCells().Contains(C))
					return;
				Target = C;
			}
			ShowSquares();
		}

		/// <summary>
		/// Fires the pick. A second pick is taken only while the hero has not acted, so a handler that
		/// refuses a square (and leaves the view open) lets the player try another.
		/// </summary>
		void Confirm()
		{
			if (bFired && Player.pPhysics.bActed)
				return;
			if (bLineShape && Direction == null)
				return;
			Cell C = Target;
			if (bLineShape)
			{
				List<Cell> Line = LineCells(Direction);
				C = Line.Count > 0 ? Line[Line.Count - 1] : Player.CurrentCell;
			}
			bFired = true;
			_OnSelected S = OnSelected;
			_OnSelectedDirection SD = OnSelectedDirection;
			if (SD != null && Direction != null)
				SD(Direction);
			if (S != null)
				S(C.x, C.y);
		}

		void Cancel()
		{
			Action A = OnCancelled;
			if (A != null)
				A();
			Manager.SetView("Dungeon");
		}

		public override bool OnUINavigate(string Dir)
		{
			Choose(Dir.Substring(0, 1));
			return true;
		}

		/// <summary>The hero does not move while a target is being picked; the move turns the pick.</summary>
		public override bool OnMove(string Dir)
		{
			Choose(Dir);
			return false;
		}

		public override void Update()
		{
			if (InputManager.GetInputDown("Accept"))
				Confirm();
		}

		/// <summary>A tap on a reachable map cell picks it, or the direction whose line holds it.</summary>
		public override bool OnTap(Vector2 FingerPos)
		{
			Map M = AdventureController.Controller.CurrentMap;
			Vector3 W = AdventureController.Controller.MapCamera.ScreenToWorldPoint(new Vector3(FingerPos.x, FingerPos.y, 0));
			Cell Origin = M.Cells[0, 0];
			Cell C = M.GetCell(Mathf.RoundToInt((W.x - Origin.Center.x) / Map.CellTileWidth), Mathf.RoundToInt((W.y - Origin.Center.y) / Map.CellTileHeight));
			if (C == null)
				return false;
			if (bLineShape)
			{
				string Picked = null;
				foreach (string D in Directions)
				{
					if (LineCells(D).Contains(C))
						Picked = D;
				}
				if (Picked == null)
					return false;
				Direction = Picked;
			}
			else
			{
				if (!RangeCells().Contains(C))
					return false;
				Target = C;
			}
			ShowSquares();
			Confirm();
			return true;
		}

		public override bool OnCommand(string Command)
		{
			if (Command == "Back")
			{
				Cancel();
				return true;
			}
			return false;
		}
	}
}
