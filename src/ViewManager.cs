using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Owns every registered View, tracks which one is current, and routes input to it. Views are
	/// stored under an integer key and found by a string ID through a second map. Init must run
	/// before any other member, because the two maps are only created there.
	/// </summary>
	public class ViewManager
	{
		public string SceneName;

		/// <summary>
		/// Set by Init to the instance that was initialised last.
		/// </summary>
		public static ViewManager Manager;
		
		public ViewManager(string _SceneName)
		{
			SceneName = _SceneName;
		}
		
		/// <summary>
		/// Depth step between views. Each AddView takes NextLayerDepth and then advances it, so the
		/// five views added in Init get depths 1000, 2000, 3000, 4000 and 5000, in the order they
		/// are added.
		/// </summary>
		private const float LayerDepth = 1000f;

		private View TutorialView;

		public event _OnCommand OnCommand;

		private static GameObject _Controls;

		/// <summary>
		/// Created lazily and shared by all instances, since it is static. Unity's == null also
		/// matches a destroyed GameObject, so a destroyed holder is replaced on the next read.
		/// </summary>
		public static GameObject Controls
		{
			get
			{
				if (_Controls == null)
				{
					_Controls = new GameObject("[Controls]");
					_Controls.transform.position = new Vector3(0f, 0f, 0f);
				}

				return _Controls;
			}
		}

		public View CurrentView = null;
		/// <summary>
		/// Both indexers read these dictionaries directly, so an unknown key or ID throws
		/// KeyNotFoundException rather than returning null.
		/// </summary>
		private Dictionary<int, View> Views;
		private Dictionary<string, int> ViewMapping;
		private float NextLayerDepth = LayerDepth;

		// Public Variables 
		public GameObject Camera;
		public View PopupView = null;
		public Stack<View> PopupPreviousView = new Stack<View>();

		/// <summary>
		/// The next SetView call runs this before the current view is left.
		/// </summary>
		public Action OnLeaveView = null;
		/// <summary>
		/// The next SetView call runs this only after the new view has been entered.
		/// </summary>
		public Action OnLeaveViewAfterSwitched = null;

        /// <summary>
        /// The panel captured by OnDragBegin. It receives all drag moves until OnDragEnd clears it.
        /// </summary>
        private ViewPanel Scrolling = null;

		public void Init(GameObject _Camera)
		{

			Camera = _Camera;
			Views = new Dictionary<int, View>();
			ViewMapping = new Dictionary<string, int>();
			// Drops every subscriber a previous Init left on the event.
			OnCommand = null;

			Manager = this;
			// The loaded assets are not kept; only the load itself happens here.
			Resources.LoadAll("Prefabs");

			QuestManager.TutorialText = null;

			// Kept in a field as well as registered as "_Tutorial", so Update and UpdateLayout can
			// reach it directly.
			TutorialView = new ViewTutorial();

			// Keys -1 to -5 are taken here, so later AddView calls must use other keys and other
			// IDs.
			AddView("Chat", -3, new ViewChat());
			AddView("_DialogYesNo", -4, new ViewGenericYesNo());
			AddView("_Dialog", -1, new ViewGenericDialog());
			AddView("_Decorate", -5, new ViewDecorationDialog());
			AddView("_Tutorial", -2, TutorialView);
		}
		
		public bool HasView(string ID)
		{
			return ViewMapping.ContainsKey(ID);
		}

		public T GetView<T>() where T : View
		{
			foreach (View V in Views.Values)
			{
				// Matches the exact runtime type only, so a subclass of T is not returned. Among
				// several matches, the first in dictionary enumeration order wins.
				if (V.GetType() == typeof(T))
					return (V as T);
			}

			return null;
		}

		public View this[int i]
		{
			get
			{
				return Views[i];
			}
		}

		public View this[string s]
		{
			get
			{
				return Views[ViewMapping[s]];
			}
		}

		/// <summary>
		/// Each view is rebuilt and hidden, then only the cached current view is shown again. A
		/// current view must therefore exist, because Enable is called on it unconditionally.
		/// </summary>
		public void Recreate()
		{
			View CachedView = CurrentView;
			CurrentView = null;

			foreach (View v in Views.Values)
			{
				v.Recreate();
				v.Panel.Disable();
			}

			CurrentView = CachedView;
			CurrentView.Panel.Enable();
		}

		public void ShowChat(string ChatID, Action AfterChat, Action AfterChatAfterSwitched = null)
		{
			// Re-entering Chat is ignored, so its OldView is not overwritten with "Chat".
			if (CurrentView.ViewID == "Chat")
			{
				return;
			}

			((ViewChat)Views[ViewMapping["Chat"]]).OldView = CurrentView.ViewID;
			((ViewChat)Views[ViewMapping["Chat"]]).ChatID = ChatID;
			// OldView and ChatID are set first so the chat view can read them when SetView enters
			// it.
			SetView("Chat", AfterChat, AfterChatAfterSwitched);

			// When the chat covers "Dungeon", that view is entered again after the switch. This
			// needs a "Dungeon" view to be registered.
			if (((ViewChat)Views[ViewMapping["Chat"]]).OldView == "Dungeon")
			{
				(Views[ViewMapping["Dungeon"]]).InternalEnterView();
			}
		}

		public void ShowChat(string ChatID)
		{
			ShowChat(ChatID, null);	
		}

		public void ShowDialog(string Text, string Title)
		{
			ShowDialog(Text, Title, null);	
		}

		/// <summary>
		/// Counts the characters from n up to, but not including, the next space or newline. For
		/// "ab cd" with n=0 the result is 2. The scan stops before the last character, so "abcd"
		/// with n=0 gives 3, and any n at or past Length-1 gives 0.
		/// </summary>
		public int NextLineBreak(string Text, int n)
		{
			int i;
			for (i = n; i < Text.Length - 1; i++)
			{
				if (Text[i] == '\n')
					break;
				if (Text[i] == ' ')
					break;
			}

			return (i - n);
		}

		/// <summary>
		/// Unlike ShowPopup, this remembers the view it covers, so a later SetView(string) can
		/// return to it; each call stacks one view and each leave takes back the latest.
		/// </summary>
		public void ShowViewAsPopup(string ViewID)
		{
			// Clear input
			cInput.ClearDownInputs();

			// Update last view
			CurrentView._Update(true);

			// Prepare new view
			PopupPreviousView.Push(CurrentView);
			// The covered view is not left, only given a final update. It is pushed so
			// SetView(string) can restore it.
			CurrentView = Views[ViewMapping[ViewID]];
			PopupView = CurrentView;
			CurrentView.InternalEnterView();
		}

		/// <summary>
		/// Unlike ShowViewAsPopup, this sets neither PopupView nor the stack. A later SetView
		/// therefore leaves this view as a normal one, and the covered view never gets
		/// InternalLeaveView from here.
		/// </summary>
		public void ShowPopup(string ViewID)
		{
			// Clear input
			cInput.ClearDownInputs();

			// Update last view
			CurrentView._Update(true);
			
			// Prepare new view
			CurrentView = Views[ViewMapping[ViewID]];
			CurrentView.InternalEnterView();
		}

		public void ShowDecorateDialog(string Building, string Text, Action AfterDialog = null)
		{

			// Unlike ShowDialog, the covered view gets no final _Update before the switch.
			SoundManager.PlaySound("SlotWin");

			// Clear input
			cInput.ClearDownInputs();

			// Prepare new view
			((ViewDecorationDialog)Views[ViewMapping["_Decorate"]]).OldView = CurrentView.ViewID;
			((ViewDecorationDialog)Views[ViewMapping["_Decorate"]]).Building = Building;
			((ViewDecorationDialog)Views[ViewMapping["_Decorate"]])._Text = Text;
			((ViewDecorationDialog)Views[ViewMapping["_Decorate"]]).AfterView = AfterDialog;
			// The dialog's fields are all assigned before InternalEnterView so they are available
			// when it enters.
			CurrentView = Views[ViewMapping["_Decorate"]];
			CurrentView.InternalEnterView();
		}

		public void ShowDialog(string Text, string Title, Action AfterDialog)
		{
			// Clear input
			cInput.ClearDownInputs();

			// Update last view
			CurrentView._Update(true);
			
			// Prepare new view
			((ViewGenericDialog)Views[ViewMapping["_Dialog"]]).OldView = CurrentView.ViewID;
			((ViewGenericDialog)Views[ViewMapping["_Dialog"]]).Text = Text;
			((ViewGenericDialog)Views[ViewMapping["_Dialog"]]).Title = Title;
			((ViewGenericDialog)Views[ViewMapping["_Dialog"]]).AfterView = AfterDialog;
			// OldView holds the covered view's ID, taken before CurrentView is replaced.
			CurrentView = Views[ViewMapping["_Dialog"]];
			CurrentView.InternalEnterView();
		}
		
		/// <summary>
		/// Records the covered view in QuickView, not OldView, and updates it with false, whereas
		/// the other overlays pass true.
		/// </summary>
		public void QuickChat(string ChatID, Action _AfterQuickChat = null, bool _Skippable = false)
		{
			// Clear input
			cInput.ClearDownInputs();
			((ViewChat)Views[ViewMapping["Chat"]]).Skippable = _Skippable;

			// Update latest view
			CurrentView._Update(false);
				
			///  Prepare new view
			((ViewChat)Views[ViewMapping["Chat"]]).QuickView = CurrentView.ViewID;
			((ViewChat)Views[ViewMapping["Chat"]]).AfterQuickChat = _AfterQuickChat;
			((ViewChat)Views[ViewMapping["Chat"]]).ChatID = ChatID;
			// The covered view is not left here either; the chat simply replaces CurrentView.
			CurrentView = Views[ViewMapping["Chat"]];
			CurrentView.InternalEnterView();
		}

		/// <summary>
		/// Returns null for an unknown key instead of throwing.
		/// </summary>
		private View View(int n)
		{
			View V = null;
			if (Views.TryGetValue(n, out V))
			{
				return V;
			}
			return null;
		}

		public void UpdateLayout()
		{
			// The tutorial view is also in Views under "_Tutorial", so it is laid out here and
			// again in the loop.
			TutorialView.InternalLayout(true);
			foreach (View V in Views.Values)
			{
				V.InternalLayout(true);
			}
		}

		/// <summary>
		/// The ID itself is looked up without a check, so an unknown ID throws even though
		/// View(int) would return null.
		/// </summary>
		private View View(string s)
		{
			return View(ViewMapping[s]);
		}

		public View AddView(string ID, int n, View V)
		{
			// The view is initialised before it is registered, so Init receives its key and ID.
			V.Init(this, Camera, n, ID);
			// Both the ID and the key must be new. ViewMapping.Add throws on a duplicate ID before
			// Views is touched, and Views.Add throws on a duplicate key after the mapping is
			// already stored.
			ViewMapping.Add(ID, n);
			Views.Add(n, V);
			Views[n].Depth = NextLayerDepth;
			NextLayerDepth += LayerDepth;
			V.Create();
			// A new view starts hidden until it is entered.
			V.Panel.Disable();

			return Views[n];
		}
		
		public void SetView(string sView)
		{
			// Clear input
			cInput.ClearDownInputs();

			// If we are in a popup...
			if (PopupView != null)
			{
				// A popup from ShowViewAsPopup is left first. The view it covered becomes current
				// again, so the switch below leaves that view instead. Each call pops one stack
				// entry.
				PopupView.InternalLeaveView();
				PopupView = null;
				CurrentView = PopupPreviousView.Pop();
			}

			SetView(sView, null);
		}

		public void SetView(string sView, Action AfterView, Action AfterViewSwitched = null)
		{
			// Callback order, traced: SetView("A", f, g) and then SetView("B") runs f before A is
			// left, stores null, and runs g after B has been entered.
			if (OnLeaveView != null)
				OnLeaveView();

			OnLeaveView = AfterView;
			Action PreviousAfterSwitched = OnLeaveViewAfterSwitched;
			OnLeaveViewAfterSwitched = AfterViewSwitched;
						
			// Every target except these three is reported to MetricsManager.
			if ((sView != "Town") && (sView != "Blank") && (sView != "Adventure"))
			{
				MetricsManager.LogEvent("View:" + sView);
			}

			// CurrentView is null only before the first switch, so that first switch leaves
			// nothing.
			if (CurrentView != null)
				CurrentView.InternalLeaveView();
			CurrentView = Views[ViewMapping[sView]];
			CurrentView.InternalEnterView();

			if (SceneName == "Town")
			{
				TownController.Instance.OnViewChanged(sView);
			}

			// The callback comes from the earlier call, captured before the field was overwritten.
			if (PreviousAfterSwitched != null)
			{
				Debug.Log("Leaving view with leaveviewafterswitchedset " + sView);
				PreviousAfterSwitched();
			}
		}
		
		public void FireCommand(string _Command)
		{
			DebugConsole.Log("ViewManager: FireCommand - " + _Command);

			// The view handles the command first, then its controls, and then the event
			// subscribers. The first handler that returns true stops the chain.
			if (CurrentView.OnCommand(_Command))
				return;

			if (CurrentView.ControlOnCommand(_Command))
				return;

			if (OnCommand != null)
				OnCommand(_Command);
		}

		public bool OnDragBegin(Vector2 FingerPos)
		{
			bool _Ret = CurrentView.OnDragBegin(FingerPos);

			// Only when the view declines the drag does the first scrollable panel, in dictionary
			// order, capture it. Only the view's direct Controls are searched.
			if (!_Ret)
			{
				// Go through each control looking for scrollers.
                    
				foreach (ViewControl v in CurrentView.Panel.Controls.Values)
				{
					if (v as ViewPanel != null)
					{
						ViewPanel p = v as ViewPanel;
						
						if (p.Scrolling != ViewPanelScrolling.None)
						{
							Scrolling = p;
							Scrolling.BeginScroll(FingerPos);
							
							return true;
						}
					}
				}
			}

			return _Ret;

		}

		public bool OnDragEnd(Vector2 FingerPos)
		{
			// The view always gets the drag end. Any captured panel is ended and released either
			// way.
			bool _Ret = CurrentView.OnDragEnd(FingerPos);

			if (Scrolling!= null)
				Scrolling.EndScroll();
			
			Scrolling = null;
			
			return _Ret;
		}
		
		public bool OnDragMove(Vector2 FingerPos, Vector2 Delta)
		{
            float XPix;
			float YPix;

			// While a panel is captured, moves go only to it, and the view's OnDragMove is not
			// called.
			if (Scrolling != null)
			{
				// Find out how we are scrolling.
			    
                
                if (ViewSystem.Mode == "MainMenu")
                {
                    YPix = 768f / Screen.height * GameObject.Find("_UICamera").GetComponent<Camera>().orthographicSize / 384f;
                    XPix = 1024f / Screen.width * GameObject.Find("_UICamera").GetComponent<Camera>().orthographicSize / 384f;
                }
                else 
                {
                    YPix = 768f / Screen.height * GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize / 384f;
                    XPix = 1024f / Screen.width * GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize / 384f;
                   
                }

				Scrolling.Scroll(Delta.x, Delta.y, false);
				return true;
			}

			return CurrentView.OnDragMove(FingerPos, Delta);
		}

		public bool OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
		{
			return CurrentView.OnFingerUp(fingerIndex, fingerPos, timeHeldDown);
		}

		public bool OnFingerDown(int FingerIndex, Vector2 FingerPos)
		{
			bool _Ret = CurrentView.OnFingerDown(FingerIndex, FingerPos);

			// A consumed press also skips the next tap.
			if (_Ret)
			{
				FingerGestures.SkipNextTap();
			}

			if (!_Ret)
			{
				Vector3 pos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(FingerPos);
				// Casts along +z from z=-10000 through the UI camera's world point and collects
				// every hit.
				RaycastHit[] hits = Physics.RaycastAll(new Vector3(pos.x, pos.y, -10000), new Vector3(0, 0, 1));
				bool hitAnything = false;
				RaycastHit closestHit = new RaycastHit();

				foreach (RaycastHit hit in hits)
				{
					// Is it in front of us?
					if (hitAnything)
					{
						// The front hit is the one with the lowest transform z, not the shortest
						// ray distance.
						if (hit.transform.position.z < closestHit.transform.position.z)
						{	
							closestHit = hit;
							hitAnything = true;
						}
					}
					else
					{
						closestHit = hit;
						hitAnything = true;
					}
				}

				if (hitAnything)
				{					
					// A hit with the right mouse button pressed this frame is swallowed.
					if (Input.GetMouseButtonDown(1))
					{
						return true;
					}
					
					if (closestHit.collider.gameObject.activeInHierarchy)
					{
						// Presses fire "DownCommand" and "Command" colliders. "TapCommand"
						// colliders fire only through OnTap.
						if (closestHit.collider.name.StartsWith("DownCommand") || closestHit.collider.name.StartsWith("Command-") || closestHit.collider.name.StartsWith("Command{"))
						{
							SoundManager.PlaySound("footfall_click");
						
							// Adding "{nopunch}" to a collider name skips the scale punch.
							if (!closestHit.collider.name.Contains("{nopunch}"))
							{
								// Completes any running tween first, so repeated presses do not
								// stack punches.
								LeanTween.finish(closestHit.collider.gameObject);
								LeanTween.scale(closestHit.collider.gameObject, new Vector3(0.35f, 0.35f, 0f), 1f, LeanTween.hash("ease", LeanTweenType.punch));
							}
	
							// The command is the text between the first and second '-'.
							// "Command-Buy" gives "Buy", and "Command{nopunch}-Close" gives
							// "Close". A matching name therefore needs a '-'.
							FireCommand(closestHit.collider.name.Split('-')[1]);
	
							FingerGestures.SkipNextTap();
							return true;
						}
					}
				}
			}

			// The view's OnFinalFingerDown is tried only when neither the view nor a command
			// collider took the press.
			if (!_Ret && CurrentView.OnFinalFingerDown(FingerIndex, FingerPos))
				return true;

			return _Ret;
		}

		/// <summary>
		/// Returns true on every path. A hit on a command collider passes its name to the view's
		/// OnSwipe rather than to FireCommand.
		/// </summary>
		public bool OnSwipe(Vector2 FingerPos, FingerGestures.SwipeDirection direction, float velocity)
		{
			Vector3 pos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(FingerPos);
			RaycastHit[] hits = Physics.RaycastAll(new Vector3(pos.x, pos.y, -10000), new Vector3(0, 0, 1));
			bool hitAnything = false;
			RaycastHit closestHit = new RaycastHit();
			
			foreach (RaycastHit hit in hits)
			{
				// Is it in front of us?
				if (hitAnything)
				{
					if (hit.transform.position.z < closestHit.transform.position.z)
					{	
						closestHit = hit;
						hitAnything = true;
					}
				}
				else
				{
					closestHit = hit;
					hitAnything = true;
				}
				
			}
			
			if (hitAnything)
			{
				if (Input.GetMouseButtonDown(1))
				{
					return true;
				}

				// With a hit, right mouse button presses and releases are both swallowed.
				if (Input.GetMouseButtonUp(1))
				{
					return true;
				}
				
				if (closestHit.collider.gameObject.activeInHierarchy)
				{
					if (closestHit.collider.name.StartsWith("TapCommand-") || closestHit.collider.name.StartsWith("TapCommand{") || closestHit.collider.name.StartsWith("Command-") || closestHit.collider.name.StartsWith("Command{"))
					{
						CurrentView.OnSwipe(closestHit.collider.name.Split('-')[1], direction, velocity);
						
						return true;
					}
				}
			}

			return true;
		}
		
		public bool OnTap(Vector2 FingerPos)
		{
			if (CurrentView == null)
				return true;

			// The view can veto the tap before any raycast is made.
			if (!CurrentView.OnBeforeTap(FingerPos))
				return true;

			Vector3 pos = GameObject.Find("_UICamera").GetComponent<Camera>().ScreenToWorldPoint(FingerPos);
			RaycastHit[] hits = Physics.RaycastAll(new Vector3(pos.x, pos.y, -10000), new Vector3(0, 0, 1));
			bool hitAnything = false;
			RaycastHit closestHit = new RaycastHit();

			foreach (RaycastHit hit in hits)
			{
				// Is it in front of us?
				if (hitAnything)
				{
					if (hit.transform.position.z < closestHit.transform.position.z)
					{	
						closestHit = hit;
						hitAnything = true;
					}
				}
				else
				{
					closestHit = hit;
					hitAnything = true;
				}

			}
			
			if (hitAnything)
			{	
				if (Input.GetMouseButtonDown(1))
				{
					return true;
				}
				
				if (Input.GetMouseButtonUp(1))
				{
					return true;
				}
				
				if (closestHit.collider.gameObject.activeInHierarchy)
				{
					// Taps fire "TapCommand" and "Command" colliders, using the same nearest-hit,
					// punch and command-name rules as OnFingerDown.
					if (closestHit.collider.name.StartsWith("TapCommand-") || closestHit.collider.name.StartsWith("TapCommand{") || closestHit.collider.name.StartsWith("Command-") || closestHit.collider.name.StartsWith("Command{"))
					{
						SoundManager.PlaySound("footfall_click");
						
						if (!closestHit.collider.name.Contains("{nopunch}"))
						{
							LeanTween.finish(closestHit.collider.gameObject);
							LeanTween.scale(closestHit.collider.gameObject, new Vector3(0.35f, 0.35f, 0f), 1f, LeanTween.hash("ease", LeanTweenType.punch));
						}
						
						FireCommand(closestHit.collider.name.Split('-')[1]);
						return true;
					}
				}
			}

			// When no command collider takes the tap, the view handles it.
			return CurrentView.OnTap(FingerPos);
		}
		
		public void LateUpdate()
		{
			if (CurrentView != null)
				CurrentView._LateUpdate();
		}

		/// <summary>
		/// Starts at 0x0, so the first Update lays out every view unless the screen reports 0x0.
		/// </summary>
		private Vector2i ScreenSize = new Vector2i(0, 0);
		
		public void Update()
		{
			if ((Screen.width != ScreenSize.x) || (Screen.height != ScreenSize.y))
			{
				UpdateLayout();
				ScreenSize = new Vector2i(Screen.width, Screen.height);
			}

			// The tutorial view is updated directly, beside the current view, while tutorial text
			// is set.
			if (QuestManager.TutorialText != null)
				TutorialView.Update();

			CurrentView._Update(true);
			if (InputManager.GetInputDown("Back"))
			{
				// Back goes straight to the view's OnCommand, so the controls and the OnCommand
				// event never see it.
				CurrentView.OnCommand("Back");
			}
		}

		public bool AnyKeyDown()
		{
			return CurrentView._AnyKeyDown();
		}
	}
}
