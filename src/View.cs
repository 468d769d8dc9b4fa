/*
 * Defines a base screen of UI controls held in a ViewPanel, with hooks that subclasses override
 * for creation, layout, input and view switching. Directional input becomes movement over NavGrid,
 * a 2D array of control IDs: NavSearch finds the next non-empty cell holding a resolvable ID, and
 * Select moves the highlight to that control. _Update and _LateUpdate are the per-frame entry
 * points. Together they run the Update hook, update every control, fire delayed actions queued by
 * After, and pace repeated navigation while a direction is held. InternalEnterView and
 * InternalLeaveView enable and disable the panel around the EnterView and LeaveView hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QualeVel {
// =====================================================================================================================
// View Class

public class View
{
	//////////////////////////////////////////////
	// UI Directional Nav
	//////////////////////////////////////////////
	
	public string[,] NavGrid;
	
	/// <summary>
	/// GridX and GridY hold the NavGrid cell of the last ID passed to Select by string; -1 means no
	/// cell has been matched yet.
	/// </summary>
	public int GridX = -1;
	public int GridY = -1;
	
	public ViewControl CurrentlySelected;
	/// <summary>
	/// SelectDefault stores the ID here even when no controller is connected and nothing gets
	/// highlighted.
	/// </summary>
	public string DefaultSelect;
	
	private List<ViewAfterEntries>	AfterList = new List<ViewAfterEntries>();	// After events to execute
	
    public float UIRepeatRate = 0.12f;      // How often the UI should repeat it's inputs
    public float		UIRepeatTimer;      // Used to pace UI repeating
    public float		HoldRate = 0.75f;   // How long to hold a direction before repeating
    public float		Hold;               // Pacing for hold
    public bool			bHeld;
    
    /// <summary>
    /// InternalLayout adds this to the camera-derived panel position.
    /// </summary>
    public Vector3		ViewOffset = new Vector3( 0, 0, 0 );
    
	public ViewPanel		Panel;
	
	public GameObject		Camera;
	
	public ViewManager	Manager;
	
	public int				nView;
	public string			ViewID;
	
	/// <summary>
	/// InternalLayout uses this as the panel's Z coordinate.
	/// </summary>
	public float			Depth;
	
	/// <summary>
	/// Builds a fresh panel owned by this view and then calls CreateControls, so overrides of
	/// CreateControls can already use Panel, Manager and Camera. A null camera is logged but still
	/// stored.
	/// </summary>
	public void Init( ViewManager _Manager, GameObject _Camera, int _n, string _ID )
	{
		if( _Camera == null )
			Debug.LogError( "Setting null camera!" );
		Panel = new ViewPanel();
		Panel.View = this;
		nView = _n;
		ViewID = _ID;
		Manager = _Manager;
		Camera = _Camera;
		
		CreateControls();
	}
	
	public void SetNavGrid( string [,] Grid )
	{
		NavGrid = Grid;
	}
	
	/// <summary>
	/// Tells NavSearch whether a grid entry names a reachable control. IDs starting with @ count as
	/// present without any check. An ID such as "a,b" needs a top-level control a that has a child
	/// b. A plain ID goes through the indexer, which logs and throws when the ID is missing, and
	/// that throw becomes false here.
	/// </summary>
	public bool NavControlExists( string ID )
	{
		try
		{
			if( ID == null )
				return false;
			
			if( ID.StartsWith("@") )
			{
				return true;
			}
			
			ViewControl c;
			if( ID.Contains(",") )
			{
				var L = ID.Split(',');
				if( !HasChild( L[0] ) )
					return false;
				c = this[L[0]];
				for( int i = 1; i < L.Length; i++ )
				{
					if( !c.HasChild( L[i] ) )
						return false;
					c = c[ L[i] ];
				}
			}
			else
			{
				c = this[ID];
			}
			
			return true;
		}
		catch( Exception ex )
		{
			return false;	
		}
	}
	
	/// <summary>
	/// Starts at (StartX + XDel, StartY + YDel) on the first and second grid indices and keeps
	/// stepping by the same deltas, wrapping past either edge to the opposite side. It stops at the
	/// first non-empty cell whose ID NavControlExists accepts. After 20 tries the other index also
	/// advances by one each step, so a line with no usable entry gives way to its neighbours.
	/// Example: on a 3 by 3 grid from (0,1) with XDel -1, the first cell tried is (-1,1), which
	/// wraps to (2,1).
	/// </summary>
	public string NavSearch( int StartX, int StartY, int YDel, int XDel )
	{
		int CX = StartX + XDel;
		int CY = StartY + YDel;
		int OriginalX = CX;
		int OriginalY = CY;
		int iterations = 0;
		while( true )
		{
			iterations++;
			if( iterations > 20 )
			{
				if( YDel == 0 )
					CY++;
				if( XDel == 0 )
					CX++;
			}
			
			if( CX < 0 )
				CX = NavGrid.GetUpperBound(0);
			if( CY < 0 )
				CY = NavGrid.GetUpperBound(1);
			
			if( CX > NavGrid.GetUpperBound(0) )
				CX = 0;
			if( CY > NavGrid.GetUpperBound(1) )
				CY = 0;
			
			if( !string.IsNullOrEmpty( NavGrid[CX,CY] ) && NavControlExists( NavGrid[CX,CY] ) )
			{
				return NavGrid[CX,CY];
			}
			
			CX += XDel;
			CY += YDel;
		}
	}
	
	/// <summary>
	/// Overrides return true to consume the direction, which skips grid navigation.
	/// </summary>
	public virtual bool OnUINavigate( string Dir )
	{
		return false;	
	}
	
	public virtual void AfterUINavigate()
	{
		
	}
	
	/// <summary>
	/// The repeat timer is reset first, so every navigation, including one consumed by
	/// OnUINavigate, delays the next held repeat by UIRepeatRate. When grid navigation runs, North
	/// and South move the first grid index by -1 and +1, and East and West move the second index by
	/// +1 and -1. AfterUINavigate runs whether or not the override consumed the direction, but not
	/// when there is no grid.
	/// </summary>
	public void UINavigate( string Dir )
	{
		UIRepeatTimer = UIRepeatRate;
		if( OnUINavigate( Dir ) )
		{
			AfterUINavigate();
			return;
		}
		
		if( NavGrid == null )
			return;
		
		if( Dir == "North" )
			Select( NavSearch( GridX, GridY, 0, -1 ), true );
		if( Dir == "South" )
			Select( NavSearch( GridX, GridY, 0, 1 ), true );
		if( Dir == "East" )
			Select( NavSearch( GridX, GridY, 1, 0 ), true );
		if( Dir == "West" )
			Select( NavSearch( GridX, GridY, -1, 0 ), true );
		AfterUINavigate();
	}
	
	public void SelectDefault( string ID )
	{
		DefaultSelect = ID;
		// Without a controller nothing is highlighted now; the ID is only kept in DefaultSelect.
		if( InputManager.ControllerConnected )
		{
			Select( DefaultSelect, false );	
		}
	}
	
	/// <summary>
	/// Resolves an ID to a control and highlights it. The scan first records the grid cell holding
	/// the ID, keeping the last match if the ID appears more than once. An unknown top-level ID
	/// then leaves the selection unchanged.
	/// </summary>
	public void Select( string ID, bool bDoSounds = true )
	{
		for( int X = 0; X <= NavGrid.GetUpperBound(0); X++ )
		{
			for( int Y = 0; Y <= NavGrid.GetUpperBound(1); Y++ )
			{
				if( NavGrid[X, Y] == ID )
				{
					GridX = X;
					GridY = Y;
				}
			}
		}
		
		ViewControl c = null;
			
		// An "@a,b" entry points at another grid cell. The first number indexes the second grid
		// dimension and the second number indexes the first, so "@2,0" selects the ID at
		// NavGrid[0,2].
		if( ID.StartsWith("@") )
		{
			ID = ID.Substring(1);
			var L = ID.Split(',');
			var X = Convert.ToInt32(L[0],CultureInfo.InvariantCulture);
			var Y = Convert.ToInt32(L[1],CultureInfo.InvariantCulture);
			Select(NavGrid[Y,X],bDoSounds);
			return;
		}

		if( ID.Contains(",") )
		{
			var L = ID.Split(',');
			
			if( Controls.ContainsKey(L[0]) == false )
				return;
			
			c = this[L[0]];
			// A missing child segment is skipped, and later segments are looked up from the last
			// control found.
			for( int i = 1; i < L.Length; i++ )
			{
				if( c.HasChild( L[i] ) )
					c = c[ L[i] ];
			}
		}
		else
		{
			if( Controls.ContainsKey(ID) == false )
				return;
			c = this[ID];
		}
		
		Select(c,bDoSounds);
	}
	
	/// <summary>
	/// The old control is unhighlighted before the new one is highlighted; passing null just clears
	/// the selection.
	/// </summary>
	public void Select( ViewControl Control, bool bDoSound = true )
	{
		if( CurrentlySelected != null )
		{
			CurrentlySelected.Highlight( false, bDoSound);
		}
		
		CurrentlySelected = Control;
		
		if( CurrentlySelected != null )
		{
			CurrentlySelected.Highlight( true, bDoSound);
		}
	}
	
	/// <summary>
	/// Builds a decorative frame from controls whose IDs start with F_Background: an overlay, four
	/// corners and tiles along each edge. Unless bResized is true, an existing frame is left alone.
	/// Edge tiles fill the span between 184-unit margins at each end. The tile count is rounded
	/// down and each tile is stretched to cover the span exactly; for a world width of 1100,
	/// (1100-368)/82 gives 8 top tiles of 91.5 each.
	/// </summary>
	public void LayoutFancyBackground( bool bResized )
	{
		if( bResized == false && Controls.ContainsKey("F_Background") )
			return;
		
		var FrameDepth = 498;
		
		var screenHeight = ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2;
		var worldScreenWidth = screenHeight * Screen.width / Screen.height;
		
		var NumTopTiles = (int)Math.Floor( (worldScreenWidth-184-184) / 82 );
		float TopTileWidth = (worldScreenWidth-184-184) / NumTopTiles;
		var NumLeftTiles = (int)Math.Floor( (screenHeight-184-184) / 100 );
		float LeftTileWidth = (screenHeight-184-184) / NumLeftTiles;
		
		// IDs are gathered first because DestroyControl removes entries from Controls, which would
		// break a foreach that did the removal itself.
		var L = new List<string>();
		foreach( var C in Controls.Values )
		{
			if( C.ID.StartsWith("F_Background") )
				L.Add(C.ID);
		}
		
		foreach( var C in L )
		{
			DestroyControl( C );
		}
		
		AddControl( "F_Background", new ViewBackground("BaseAtlas1,shop_bg_overlay", 100, 500) );
		this["F_Background"].Offset = new Vector3(0,0,FrameDepth+10);
		
		// Corners
		AddControl( "F_BackgroundULC", new ViewImage( "BaseAtlas1,shop_bg_corner", ViewControlAnchor.TopLeft, new Vector3(0,0,FrameDepth) ) );
		AddControl( "F_BackgroundURC", new ViewImage( "BaseAtlas1,shop_bg_corner", ViewControlAnchor.TopRight, new Vector3(0,0,FrameDepth) ) );
		(this["F_BackgroundURC"] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 270f );
		
		// Add top tiles
		for( int i = 0; i < NumTopTiles; i++ )
		{
			AddControl( "F_BackgroundTop" + i, new ViewImage( "BaseAtlas1,shop_bg_side_long", ViewControlAnchor.TopLeft, new Vector3(184 + (i*TopTileWidth),0, FrameDepth) ) );
			(this["F_BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 270f );
			(this["F_BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
			(this["F_BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = TopTileWidth;
			(this["F_BackgroundTop" + i] as ViewImage).Width = TopTileWidth;
			(this["F_BackgroundTop" + i] as ViewImage).Height = 176;
			
			AddControl( "F_BackgroundBot" + i, new ViewImage( "BaseAtlas1,shop_bg_side_long", ViewControlAnchor.BotLeft, new Vector3(184 + (i*TopTileWidth),0, FrameDepth) ) );
			(this["F_BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 90f );
			(this["F_BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
			(this["F_BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = TopTileWidth;
			(this["F_BackgroundBot" + i] as ViewImage).Width = TopTileWidth;
			(this["F_BackgroundBot" + i] as ViewImage).Height = 176;
		}
		
		// Add left tiles
		for( int i = 0; i < NumLeftTiles; i++ )
		{
			AddControl( "F_BackgroundLeft" + i, new ViewImage( "BaseAtlas1,shop_bg_side_short", ViewControlAnchor.BotLeft, new Vector3(26,184+(i*LeftTileWidth), FrameDepth) ) );
			(this["F_BackgroundLeft" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
			(this["F_BackgroundLeft" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = LeftTileWidth;
			(this["F_BackgroundLeft" + i] as ViewImage).Height = LeftTileWidth;
			
			AddControl( "F_BackgroundRight" + i, new ViewImage( "BaseAtlas1,shop_bg_side_short", ViewControlAnchor.BotRight, new Vector3(-26,184+(i*LeftTileWidth), FrameDepth) ) );
			(this["F_BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 180f );
			(this["F_BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
			(this["F_BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = LeftTileWidth;
			(this["F_BackgroundRight" + i] as ViewImage).Height = LeftTileWidth;
		}
		
		// Add bottom corners
		AddControl( "F_BackgroundLLC", new ViewImage( "BaseAtlas1,shop_bg_corner", ViewControlAnchor.BotLeft, new Vector3(0,0,FrameDepth) ) );
		(this["F_BackgroundLLC"] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 90f );
		AddControl( "F_BackgroundLRC", new ViewImage( "BaseAtlas1,shop_bg_corner", ViewControlAnchor.BotRight, new Vector3(0,0,FrameDepth) ) );
		(this["F_BackgroundLRC"] as ViewImage).Elements["ButtonFace"].transform.Rotate( new Vector3(0,0,1), 180f );
		
		// The frame controls are enabled here only when this view is the manager's current view.
		if( ViewManager.Manager.CurrentView == this )
		{
			EnableFancyBackground();
		}
	}
	
	public void EnableFancyBackground()
	{
		foreach( var C in Controls.Values )
		{
			if( C.ID.StartsWith("F_Background") )
				C.Enable();
		}
	}
	
	/// <summary>
	/// Rebuilds the view in place: it clears the panel, reruns CreateControls and Create, calls
	/// OnRecreate, then lays out without the resized flag.
	/// </summary>
	public void Recreate()
	{
		Panel.Clear();
		
		CreateControls();
		
		Create();
		OnRecreate();
		InternalLayout(false);
	}
	
	//////////////////////////////////////////////
	
	public bool bActive { get { return Manager.CurrentView == this; } }

	//////////////////////////////////////////////
	// Generic UI Events
	//////////////////////////////////////////////
	
	public virtual void OnRecreate()
	{
		
	}
	
	public virtual void CreateControls()
	{
	}
	
	public virtual void OnWheel( float Amount )
	{
	}
	
	/// <summary>
	/// Looks up a control by ID in the panel. A missing ID is logged with the exception and
	/// rethrown, so a caller that may miss should check HasChild first.
	/// </summary>
	public ViewControl this[ string s ]
	{
		get
		{
			try
			{
				return Panel.Controls[s];
			}
			catch( Exception e )
			{
				Debug.LogError( s + " not found!: " + e );
				throw;
			}
		}
	}
	
	//////////////////////////////////////////////
	// Movement
	//////////////////////////////////////////////
	
	public virtual bool OnMove( string Direction )
	{
		return true;
	}
	
	//////////////////////////////////////////////
	// Utility
	//////////////////////////////////////////////
	
	public bool HasChild( string s )
	{
		return Panel.Controls.ContainsKey(s);
	}
	
	/// <summary>
	/// Returns null when the control exists but is not a T; a missing ID throws from the
	/// dictionary.
	/// </summary>
	public T GetChild<T>( string s ) where T : ViewControl
	{
		return Controls[s] as T;	
	}
	
	public Dictionary<string, ViewControl>	Controls { get { return Panel.Controls; } }

	//////////////////////////////////////////////
	// Creation
	//////////////////////////////////////////////
	
	public virtual void Create()
	{
	}
	
	
    //////////////////////////////////////////////
	// Update
	//////////////////////////////////////////////
	
	public virtual void Update()
	{
	}
	
	public virtual bool LateUpdate()
	{
		return true;
	}
	
	/// <summary>
	/// Queues Action to run once Time seconds have passed across _Update calls made with bDoAfters
	/// true.
	/// </summary>
	public void After( float Time, Action Action )
	{
		ViewAfterEntries e = new ViewAfterEntries();
		e.Time = Time;
		e.Action = Action;
		AfterList.Add( e );
	}
	
	/// <summary>
	/// Per-frame update that runs the Update hook, then _Update on every control, then the delayed
	/// actions, then the pan inputs.
	/// </summary>
	public void _Update( bool bDoAfters = true)
	{
		Update();
		
		foreach( var c in Panel.Controls.Values )
			c._Update();
		
		if( bDoAfters )
		{
			// Every queued timer counts down by the frame time, but at most one expired action
			// runs per frame. Removing that entry and breaking at once keeps the foreach from
			// continuing over a modified list. An exception from the action is logged, and the
			// entry is still removed.
			foreach( var A in AfterList )
			{
				A.Time -= Time.deltaTime;
			}
			
			foreach( var A in AfterList )
			{
				if( A.Time <= 0 )
				{
					if( A.Action != null )
					{
						try
						{
							A.Action();
						}
						catch( Exception e )
						{
							Debug.LogError( "Exception execution dungeon after event: " + e );
						}
					}
					AfterList.Remove(A);
					break;
				}
			}
		}
		
		if( InputManager.GetInput("Pan North") )
			Pan("North");
		if( InputManager.GetInput("Pan South") )
			Pan("South");
		if( InputManager.GetInput("Pan West") )
			Pan("West");
		if( InputManager.GetInput("Pan East") )
			Pan("East");
	}
	
	/// <summary>
	/// Handles held-direction repeating. While any direction is held, Hold counts down from
	/// HoldRate. A fresh press always navigates, and after HoldRate seconds a held direction
	/// navigates again each time UIRepeatTimer runs out. With the defaults, a held North moves once
	/// on press, again at about 0.75 s, then every 0.12 s. A LateUpdate override returning false
	/// skips all of this for the frame.
	/// </summary>
	public void _LateUpdate()
	{
		if( LateUpdate() == false )
			return;
		
		bHeld = false;
		if( InputManager.GetInput("North") || InputManager.GetInput("South") || InputManager.GetInput("East") || InputManager.GetInput("West") )
			Hold -= Time.deltaTime;
		else
			Hold = HoldRate;
		
        if( UIRepeatTimer > 0 )
            UIRepeatTimer -= Time.deltaTime;
        
        if( InputManager.GetInputDown("North") || (UIRepeatTimer <= 0 && Hold <= 0 && InputManager.GetInput("North") ) )
            UINavigate( "North" );
		if( InputManager.GetInputDown("South") || (UIRepeatTimer <= 0 && Hold <= 0 && InputManager.GetInput("South") ) )
            UINavigate( "South" );
		if( InputManager.GetInputDown("East") || (UIRepeatTimer <= 0 && Hold <= 0 && InputManager.GetInput("East") ) )
            UINavigate( "East" );
		if( InputManager.GetInputDown("West") || (UIRepeatTimer <= 0 && Hold <= 0 && InputManager.GetInput("West") ) )
            UINavigate( "West" );
	}
	
	public void _Pan( string Direction )
	{
		if( Pan(Direction) )
			return;
		
	}
	
	public virtual bool Pan( string Direction )
	{
		return false;
	}
	
	/// <summary>
	/// Every control reacts to the key press first; only the view's own AnyKeyDown hook decides the
	/// returned value.
	/// </summary>
	public bool _AnyKeyDown()
	{
		foreach( var c in Controls.Values )
			c._AnyKeyDown();
		return AnyKeyDown();
	}
	
	public virtual bool AnyKeyDown()
	{
		return false;
	}
	
	//////////////////////////////////////////////
	// Layout
	//////////////////////////////////////////////

	public virtual void ViewLayout(bool bResized)
	{
	}
	
	/// <summary>
	/// Centres the panel on the camera at Depth plus ViewOffset and sizes it to the screen in world
	/// units, measured between screen corners through ScreenToWorldPoint. ViewLayout runs after the
	/// panel is sized and before the panel's own InternalLayout, so overrides can place children
	/// against the new size.
	/// </summary>
	public void InternalLayout( bool bResized = false )
	{
		if( Panel == null )
			Debug.LogError("NULL PANEL");
		if( Camera == null )
			Debug.LogError("NULL CAMERA");
		
		Panel.Anchor = ViewControlAnchor.MidCenter;
		Panel.Position = new Vector3( Camera.transform.position.x, Camera.transform.position.y, Depth ) + ViewOffset;
		Panel.Width = Camera.GetComponent<Camera>().ScreenToWorldPoint( new Vector3( Screen.width, 0, 0 ) ).x - Camera.GetComponent<Camera>().ScreenToWorldPoint( new Vector3( 0, 0, 0 ) ).x;
		Panel.Height = Camera.GetComponent<Camera>().ScreenToWorldPoint( new Vector3( 0, Screen.height, 0 ) ).y - Camera.GetComponent<Camera>().ScreenToWorldPoint( new Vector3( 0, 0, 0 ) ).y;
		ViewLayout( bResized );
		
		Panel.InternalLayout();
	}

    //////////////////////////////////////////////
    // Destruction
    //////////////////////////////////////////////
	
	public void DestroyControl( string ID )
	{
		// Removes the ID from the panel before disabling and clearing the control; an unknown ID
		// throws from the dictionary.
		var Control = Panel.Controls[ID];
		Panel.Controls.Remove(ID);
		Control.Disable();
		Control.Clear();
	}
	
	//////////////////////////////////////////////
	// Creation
	//////////////////////////////////////////////
	
	public ViewControl AddControl( string ID, ViewControl Control )
	{
		return Panel.AddChild( ID, Control );

	}
	
    //////////////////////////////////////////////
	// Events
	//////////////////////////////////////////////
	
	public virtual void OnEnabled()
	{
	}

	
	//////////////////////////////////////////////
	// View Switching
	//////////////////////////////////////////////
	
	public void InternalEnterView()
	{
		// Order on entry: the EnterView hook runs, the panel is enabled, OnEnabled runs, each
		// control gets AfterEnabled, and AfterEnterView runs last.
		EnterView();
		Panel.Enable();
		OnEnabled();
		
		foreach( var C in Controls.Values )
			C.AfterEnabled();
		
		AfterEnterView();
	}
	
	public virtual void AfterEnterView()
	{
		
	}
	
	public virtual void EnterView()
	{
	}
	
	public void InternalLeaveView()
	{
		// The unhighlight plays no sound, and any exception from it is ignored, so the selection
		// is always cleared and the panel disabled.
		if( CurrentlySelected != null )
		{
			try
			{
				CurrentlySelected.Highlight( false, false );
			}
			catch( Exception e )
			{
			}
		}
		CurrentlySelected = null;
		Panel.Disable();
		LeaveView();
	}
	
	public virtual void LeaveView()
	{
	}
	
	//////////////////////////////////////////////
	// Touch Input
	//////////////////////////////////////////////
	
	public virtual bool OnDragBegin( Vector2 FingerPos )
	{
		return false;
	}
	
	public virtual bool OnDragEnd( Vector2 FingerPos )
	{
		return false;
	}
	
	public virtual bool OnDragMove( Vector2 FingerPos, Vector2 Delta )
	{
		return false;
	}
	
	public virtual bool OnFinalFingerDown( int FingerIndex, Vector2 FingerPos )
	{
		return false;
	}
	
	public virtual bool OnFingerDown( int FingerIndex, Vector2 FingerPos )
	{
		return false;
	}
	
	public virtual bool OnFingerUp( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		return false;
	}
	
	public virtual bool OnBeforeTap( Vector2 FingerPos )
	{
		return true;
	}
	
	public virtual void OnSwipe( string Command, FingerGestures.SwipeDirection direction, float velocity)
	{
	}
	
	public virtual bool OnTap( Vector2 FingerPos )
	{
		return false;
	}
	
	//////////////////////////////////////////////
	// Commands
	//////////////////////////////////////////////
	
	public bool ControlOnCommand( string Command )
	{
		// Offers the command to each control in dictionary order and stops at the first control
		// that handles it.
		if( Panel != null && Controls != null )
		{
			foreach( var Control in Controls.Values )
			{
				if( Control.ControlOnCommand( Command ) )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public virtual bool OnCommand( string Command )
	{
		return false;
	}
}

// =====================================================================================================================
// ViewAfterEntries Class

public class ViewAfterEntries
{
	/// <summary>
	/// Seconds left before Action runs; _Update lowers it by the frame time.
	/// </summary>
	public float	Time;
	public Action	Action;
}
}
