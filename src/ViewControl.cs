/*
 * Builds a tree of UI controls in which each node owns named GameObjects (Elements) and named
 * child controls (Controls). Enable, Disable, bHidden, _Update, _AnyKeyDown, ControlOnCommand,
 * InternalLayout and the tweening tags all recurse through the tree. Virtual hooks such as Create,
 * Layout, OnCommand and OnShow let subclasses add content and behaviour. AddChild links a child to
 * this control's View and Parent and runs its Create straight away. InternalLayout then places
 * each child by anchor relative to its parent's Position. Hiding fades elements to zero alpha and
 * moves them to another layer, and does not deactivate them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
    public class ViewControl
    {
       
        /// <summary>
        /// Element GameObjects without a parent transform follow Position; Controls holds child
        /// controls, and every recursive walk visits them in dictionary enumeration order.
        /// </summary>
        public Dictionary<string, GameObject> Elements = new Dictionary<string, GameObject>();
        public Dictionary<string, ViewControl> Controls = new Dictionary<string, ViewControl>();

		public string SelectedCommand;
		public string InfoCommand;
		public string OnActivateCommand;

        string _ColliderCommand = String.Empty;

        public bool HighlightHFlip = false;
        public Vector3 HighlightOffset = new Vector3(0, 0, 0);

        /// <summary>
        /// Default arrow art; EnableArrow puts it back.
        /// </summary>
        public string HighlightArrowImage = "MainMenuAltas1,select_arrow";

        public float ScreenWidth
        {
            get
            {                
                // World height of the orthographic view is twice orthographicSize; width scales it
                // by the screen aspect, e.g. size 5 at 1920x1080 gives 10 high and about 17.8
                // wide.
                float height = ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2f;
                return height * Screen.width / Screen.height;
            }
        }

        public float ScreenHeight
        {
            get
            {
                return ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2f;
            }
        }

        

        /// <summary>
        /// Does nothing without a connected controller or a sprite mapped to the command; a second
        /// call throws, since AddChild rejects the duplicate "_InputHotkey" ID.
        /// </summary>
        public void AddControllerHotkey(string Command)
        {
            if (!InputManager.ControllerConnected)
            {
                return;
            }

            var hotkeyimage = InputManager.GetControllerSpriteForInput(Command);
            if (String.IsNullOrEmpty(hotkeyimage))
            {
                return;
            }

            AddChild("_InputHotkey", new ViewImage(hotkeyimage, ViewControlAnchor.MidCenter, new Vector3(30, 30, -1), 0.65f, false));
        }
        
        public void EnableArrow(Vector3 _Offset)
        {
            HighlightArrowImage = "MainMenuAltas1,select_arrow";
            HighlightOffset = _Offset;
        }

        public virtual void Highlight(bool bEnable, bool bDoSounds = true)
        {                        
            // The arrow child is created on the first Highlight call on large form factors, placed
            // at the control's left edge (-Width/2) plus HighlightOffset.
            if (Rules.IsLargeFormFactor() && !HasChild("_highlightarrow"))
            {
                AddChild("_highlightarrow",
                    new ViewImage(HighlightArrowImage, exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(-Width / 2f, 0, -20) + HighlightOffset, false, 1f, null, false)).Enable();

                ((ViewImage)this["_highlightarrow"]).SetScale(0.5f, 0.5f);
                ((ViewImage)this["_highlightarrow"]).Image = "BaseAtlas1,Blank"; // Blank invisible art single frame, so it reports valid Element until Arrow Sprite set.
            }

            if (bEnable)
            {                    
                if (bDoSounds)
                {
                    SoundManager.PlaySound("blip_click");
                }

                if (Rules.IsLargeFormFactor())
                {
                    var Arrow = ((ViewImage)this["_highlightarrow"]);
                    Arrow.Image = HighlightArrowImage;
                    // The isHFlipped check keeps repeated highlights from flipping the arrow back.
                    if (HighlightHFlip && !Arrow.Sprite.isHFlipped)
                    {
                        Arrow.Sprite.HFlip();
                    }
                }
                // Re-lays out this control and its children, including the arrow.
                InternalLayout();
            }
            else
            {
                // The arrow is blanked rather than removed, so the next Highlight reuses it.
                if (Rules.IsLargeFormFactor())
                {
                    ((ViewImage)this["_highlightarrow"]).Image = "BaseAtlas1,Blank";
                }
                InternalLayout();
            }
        }

        /// <summary>
        /// A zero Width or Height keeps the size stored by an earlier call.
        /// </summary>
        public void AddCollider(float Width = 0, float Height = 0, string Command = "", Action OnEnter = null, Action OnExit = null)
        {
            // Zero or negative sizes keep the stored size, so a later call can just re-enable the
            // collider.
            if (Width > 0)
            {
                _ColliderWidth = Width;
            }

            if (Height > 0)
            {
                _ColliderHeight = Height;
            }

            // The collider object is built once; Command, OnEnter and OnExit only take effect on
            // that first call, and later calls only resize and re-enable.
            if (!Elements.ContainsKey("_Collider"))
            {
                AddElement("_Collider", new GameObject(), false);
                Elements["_Collider"].name = Command;
                _ColliderBox = Elements["_Collider"].AddComponent<BoxCollider>();
                _Collider = Elements["_Collider"].AddComponent<ColliderManager>();

                // These delegates read the fields when the event fires, so later assignments to
                // OnColliderMouseEnter and OnColliderMouseExit still take effect.
                _Collider.MouseEnterEvent = delegate()
                {
                    if (OnColliderMouseEnter != null)
                    {
                        OnColliderMouseEnter();
                    }
                };

                _Collider.MouseExitEvent = delegate()
                {
                    if (OnColliderMouseExit != null)
                    {
                        OnColliderMouseExit();
                    }
                };

                _ColliderCommand = Command;
                if (OnEnter != null)
                {
                    OnColliderMouseEnter = OnEnter;
                }

                if (OnExit != null)
                {
                    OnColliderMouseExit = OnExit;
                }
            }

            ResizeCollider(_ColliderWidth, _ColliderHeight);
            EnableCollider(true);
        }
        
        ColliderManager _Collider;
        BoxCollider _ColliderBox;

        public Action OnColliderMouseEnter;
        public Action OnColliderMouseExit;

        /// <summary>
        /// Depth-first: this control reacts before its children.
        /// </summary>
        public void _AnyKeyDown()
        {
            AnyKeyDown();
            
            foreach (ViewControl C in Controls.Values)
            {
                C._AnyKeyDown();
            }
        }

        public virtual void AnyKeyDown()
        {
        }

        float _ColliderWidth;
        float _ColliderHeight;

        /// <summary>
        /// Requires the box created by AddCollider; called earlier, _ColliderBox is still null.
        /// </summary>
        public void ResizeCollider(float Width, float Height)
        {
            _ColliderWidth = Width;
            _ColliderHeight = Height;
            _ColliderBox.size = new Vector3(_ColliderWidth, _ColliderHeight, 1);        
        }

        /// <summary>
        /// No-op until AddCollider has created the collider element.
        /// </summary>
        public void EnableCollider(bool bEnable = true)
        {
            if (Elements.ContainsKey("_Collider"))
            {
                Elements["_Collider"].SetActive(bEnable);
            }
        }

        Vector3 _Position = new Vector3(0, 0, 0);

        public Vector3 Position
        {
            set
            {
                // Only top-level elements are moved; parented ones follow through their transform,
                // and child controls are placed by InternalLayout instead.
                foreach (var Element in Elements.Values)
                {
                    if (Element.transform.parent == null)
                    {
                        Element.transform.position = value;
                    }
                }

                _Position = value;
            }

            get
            {
                return _Position;
            }
        }

        public ViewControlAnchor Anchor = ViewControlAnchor.MidCenter;

        public Vector3 Offset = new Vector3(0, 0, 0);
        public View View;
        public ViewControl Parent;
        public float Width;
        public float Height;
        public string ID;
        /// <summary>
        /// Writing the field directly skips the Show/Hide and propagation done by bHidden.
        /// </summary>
        public bool _bHidden;
        public bool bEnabled;

        /// <summary>
        /// Yields null when the child has another type, but still throws when the ID is missing.
        /// </summary>
        public T GetChild<T>(string s) where T : ViewControl
        {
            return this[s] as T;         
        }

        public ViewControl this[string s]
        {
            get
            {                
                // A missing ID is logged and the KeyNotFoundException rethrown; use HasChild to
                // test first.
                try
                {
                    return Controls[s];
                }
                catch (Exception E)
                {
                    Debug.LogError(s + " not found!: " + E.ToString());
                    throw;                    
                }                
            }
        }

        /// <summary>
        /// Requires there to be one control - use for LayoutWindow, DropDownListbox...
        /// </summary>
        /// <returns></returns>
        public ViewControl GetRoot()
        {
            // Returns the first child in enumeration order, or null when there are none.
            foreach (var C in Controls.Values)
            {
                return C;
            }

            return null;
        }

        /// <summary>
        /// This control gets the first chance to handle the command, then its children depth-first;
        /// the first handler to return true stops the search.
        /// </summary>
        public bool ControlOnCommand(string ID)
        {
            if (OnCommand(ID))
            {
                return true;
            }
            foreach (ViewControl C in Controls.Values)
            {
                if (C.ControlOnCommand(ID))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool OnCommand(string ID)
        {
            return false;
        }

        /// <summary>
        /// Hides without deactivating: alpha goes to 0 (unless the serious tag is set), sprite
        /// fonts lose shadow, outline and renderer.
        /// </summary>
        void Fadeout(GameObject GO)
        {                      
            //HACK, as TakeOverWindow tweens the parent which isn't currently in view and
            //so its children can't be tweened in as well.
            if (GO.tag != "nouitweenserious")
            {
                LeanTween.SetAlpha(GO, 0f);
            }

            if (GO.GetComponent(typeof(exSpriteFont)))
            {
                GO.GetComponent<exSpriteFont>().useShadow = false;
            }

            if (GO.GetComponent(typeof(exSpriteFont)))
            {
                GO.GetComponent<exSpriteFont>().useOutline = false;
            }

            
            if (GO.GetComponent(typeof(exSpriteFont)))
            {
                GO.renderer.enabled = false;
            }

            // Layer 2 is Unity's built-in Ignore Raycast layer, so hidden elements stop catching
            // raycasts.
            GO.layer = 2;
        }

        /// <summary>
        /// Reverses Fadeout, also re-enables sprite-border renderers, activates the object and
        /// restores the default layer 0.
        /// </summary>
        void Fadein(GameObject GO)
        {
            if (GO.tag == "nouitweenserious") 
            {
                //to be explained in Fadeout
            }
            else
            {
                LeanTween.SetAlpha(GO, 1f);
            }
            
            if (GO.tag != "nouitweenserious")
            {
                //if nouitween we kind of don't care really.
                if (GO.GetComponent(typeof(exSpriteFont)))
                {
                    GO.GetComponent<exSpriteFont>().useShadow = true;
                }

                if (GO.GetComponent(typeof(exSpriteFont)))
                {
                    GO.GetComponent<exSpriteFont>().useOutline = true;
                }
            }

            if (GO.GetComponent(typeof(exSpriteFont)))
            {
                GO.renderer.enabled = true;
            }

            if (GO.GetComponent(typeof(exSpriteBorder)))
            {
                GO.renderer.enabled = true;
            }
            GO.SetActive(true);
            GO.layer = 0;
        }

        public bool bHidden
        {
            get
            {
                return _bHidden;
            }

            set
            {
                // Acts only on change; Show or Hide runs only while enabled, yet the value and
                // OnHiddenChanged still reach every descendant.
                if (_bHidden != value)
                {
                    _bHidden = value;

                    if (!bHidden && bEnabled)
                    {
                        Show();
                    }

                    if (bHidden && bEnabled)
                    {
                        Hide();
                    }
                    OnHiddenChanged();

                    foreach (var c in Controls.Values)
                    {
                        c.bHidden = value;
                    }
                }
            }
        }

        public virtual void OnHiddenChanged()
        {
        }

        public virtual void OnShow()
        {
        }

        /// <summary>
        /// Reaches each element and its direct child transforms only, not deeper descendants.
        /// </summary>
        void Show()
        {            
            foreach (var Element in Elements.Values) // this means GAMEOBJECTS in a dictionary called Elements
            {                
                if (Element.renderer != null)
                {
                    Element.renderer.enabled = true; //re-enable the renderer if disabled.
					Fadein(Element);
                }

                if (Element.collider != null)
                {
                    Element.collider.enabled = true;
                }

                foreach (Transform Child in Element.transform)
                {
                    if (Child.gameObject.renderer != null)
                    {
                        Child.gameObject.renderer.enabled = true;
                        Fadein(Child.gameObject);
                    }
                    if (Child.gameObject.collider != null)
                    {
                        Child.gameObject.collider.enabled = true;
                    }
                }
            }

            OnShow();            
        }

        /// <summary>
        /// Children are enabled first; a hidden control is hidden again and OnEnabled is not
        /// called.
        /// </summary>
        public void Enable()
        {
            bEnabled = true;

            foreach (ViewControl C in Controls.Values)
            {
                C.Enable();
            }
            
            if (_bHidden)
            {
                Hide();
            }
            else
            {
                Show();
                OnEnabled();
            }
        }

        public virtual void AfterEnabled()
        { 
        }

        public virtual void OnEnabled()
        {
        }

        public virtual void OnHide()
        {
        }

        public virtual void OnBeforeHide()
        {
        }
        
        public void Hide()
        {
            OnBeforeHide();
            
            foreach (var Element in Elements.Values)
            {
                if (Element != null)
                {
                    // Failures are logged per element so one broken element does not stop hiding
                    // the rest.
                    try
                    {
                        if (Element.renderer != null)
                        {
                            Fadeout(Element);
                        }

                        if (Element.collider != null)
                        {
                            Element.collider.enabled = false;
                        }

                        foreach (Transform Child in Element.transform)
                        {
                            if (Child.gameObject.renderer != null)
                            {
                                Fadeout(Child.gameObject);
                                
                            }
                            // Colliders of direct children are disabled as well, as Show enables
                            // them.
                            if (Child.gameObject.collider != null)
                            {
                                Child.gameObject.collider.enabled = false;
                            }
                        }
                    }
                    catch (Exception E)
                    {
                        Debug.LogError("Element: " + Element + " " + E.ToString());
                    }                    
                }                
            }

            OnHide();
        }
        
        public virtual void OnDisable()
        {
        }

        /// <summary>
        /// Pending After actions are dropped, children are disabled first, then this control hides.
        /// </summary>
        public virtual void Disable()
        {
            OnDisable();
            AfterList.Clear();

            bEnabled = false;

            foreach (ViewControl C in Controls.Values)
            {
                C.Disable();
            }

            Hide();
        }
        
        public virtual void Update()
        {
        }

        public class ViewAfterEntries
        {
            public float Time;
            public Action Action;
        }

        List<ViewAfterEntries> AfterList = new List<ViewAfterEntries>();

        /// <summary>
        /// Time is in seconds; it is counted down in _Update and the action is lost if Disable runs
        /// first.
        /// </summary>
        public void After(float Time, Action Action)
        {
            ViewAfterEntries Entry = new ViewAfterEntries();
            Entry.Time = Time;
            Entry.Action = Action;
            AfterList.Add(Entry);
        }

        /// <summary>
        /// Order per frame: own Update, children's _Update, then the timers.
        /// </summary>
        public void _Update()
        {
            Update();

            foreach (string ID in Controls.Keys)
            {
                Controls[ID]._Update();
            }            

            foreach (var Ent in AfterList)
            {
                Ent.Time -= Time.deltaTime;
            }
            
            // Removing an entry ends this enumeration, so at most one due action runs per frame;
            // two due together fire on consecutive frames.
            foreach (var Ent in AfterList)
            {
                if (Ent.Time <= 0)
                {
                    if (Ent.Action != null)
                    {
                        Ent.Action();
                    }
                    AfterList.Remove(Ent);
                    break;
                }
            }
        }

        /// <summary>
        /// USE WITH CAUTION : Get rid of all children and just run create again on self only (so grandchildren etc would be kept).
        /// </summary>
        public void Recreate()
        {
            // Destroys all elements and descendants, then rebuilds only through this control's
            // Create.
            Clear();
            Create();
        }

        public virtual void Create()
        {
        }

        public bool bActive
        {
            get
            {          
                if (View == null)
                {
                    Debug.LogError("View NULL in bActive on " + ID);
                }

                return View.bActive;
            }
        }

        public GameObject AddElement(string ID, GameObject Element, bool bEnabled)
        {
            // Dictionary.Add throws on a duplicate ID.
            Elements.Add(ID, Element);

            if (Element == null)
            {
                Debug.LogError("NULL Element " + ID);
                return null;
            }

            // The renderer, collider and active state all follow bEnabled, so a disabled element
            // starts fully off.
            if (!bEnabled)
            {
                if (Element.renderer != null)
                {
                    Element.renderer.enabled = false;
                }
                if (Element.collider != null)
                {
                    Element.collider.enabled = false;
                }
            }
            else
            {
                if (Element.renderer != null)
                {
                    Element.renderer.enabled = true;
                }
                if (Element.collider != null)
                {
                    Element.collider.enabled = true;
                }
            }

            Element.SetActive(bEnabled);

            return Element;
        }

        public bool HasChild(string ID)
        {
            return Controls.ContainsKey(ID);
        }

        /// <summary>
        /// Clears the child without Disable, so its OnDisable and Hide do not run; DestroyControl
        /// does both.
        /// </summary>
        public void RemoveChild(string ID)
        {
            if (Controls.ContainsKey(ID))
            {
                ViewControl C = Controls[ID];
                C.Clear();
                
                Controls.Remove(ID);                
            }
        }

        public void DestroyControl(string ID)
        {
            if (!Controls.ContainsKey(ID))
            {
                return;
            }
            ViewControl C = Controls[ID];
            Controls.Remove(ID);

            C.Disable();
            C.Clear();
        }

        /// <summary>
        /// Elements tagged this way skip the alpha tweens in Fadeout and Fadein; SetNoTween never
        /// overwrites this tag.
        /// </summary>
        public void SetNoTweenSerious()
        {
            foreach (var GO in Elements.Values)
            {
                if (GO.tag != "nouitweenserious")
                {
                    GO.tag = "nouitweenserious";
                }
            }

            foreach (var C in Controls.Values)
            {
                C.SetNoTweenSerious();
            }
        }

        public void SetNoTween()
        {
            foreach (var GO in Elements.Values)
            {
                if (GO.tag != "nouitweenserious")
                {
                    GO.tag = "nouitween";
                }
            }

            foreach (var C in Controls.Values)
            {
                C.SetNoTween();
            }
        }

        /// <summary>
        /// ID, View and Parent are set before Create so it can use them; a duplicate ID throws
        /// before the child is touched, while a failing Create leaves the child already registered.
        /// </summary>
        public ViewControl AddChild(string ID, ViewControl Child)
        {
            try
            {
                Controls.Add(ID, Child);
                Child.ID = ID;
                Child.View = this.View;

                Child.Parent = this;

                Child.Create();

                return Child;
            }
            catch (Exception E)
            {
                Debug.LogError("Exception adding control id " + ID + ": " + E.Message);
                throw;
            }          
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame.
        /// </summary>
        public virtual void DestroyElements()
        {
            //destroy the elements in this control
            foreach (GameObject GO in Elements.Values)
            {                
                GameObject.Destroy(GO);
            }
        }

        /// <summary>
        /// Keeps this control's own elements.
        /// </summary>
        public void ClearChildrenOnly()
        {
            foreach (var C in Controls.Values)
            {
                C.Clear();
            }

            Controls.Clear();
        }

        /// <summary>
        /// Clears children first, then destroys this control's own elements, then empties both
        /// dictionaries.
        /// </summary>
        public void Clear()
        {
            foreach (var C in Controls.Values)
            {
                C.Clear();
            }

            DestroyElements();
            Elements.Clear();
            Controls.Clear();

        }

        public virtual void Layout()
        {            
        }

        public void InternalLayout()
        {
			// Controls not yet attached to a View are skipped along with all their descendants.
			if (this.View == null) 
			{
				return;
			}

			if (this.View == null)
			{
                Debug.LogError("NULL View");
            }

			if (this.View.Camera == null)
			{
                Debug.LogError("NULL Camera");
            }

			// Runs before anchoring so a subclass can set Width and Height first.
			Layout();

			if (Parent != null)
			{
				// Starts at the parent's centre, already placed because parents lay out before
				// their children. MidCenter adds nothing; e.g. parent width 200 at x 0 with a
				// MidLeft child of width 50 gives x = -100 + 25 = -75, then Offset.
				Position = Parent.Position;
				
				if (Anchor == ViewControlAnchor.BotLeft)
				{
					Position +=   new Vector3(-Parent.Width / 2f + Width / 2f, -Parent.Height / 2f + Height / 2f, 0);
				}
				if (Anchor == ViewControlAnchor.TopLeft)
				{
					Position +=   new Vector3(-Parent.Width / 2f + Width / 2f, Parent.Height / 2f - Height / 2f, 0);
				}

				if (Anchor == ViewControlAnchor.MidLeft)
				{
					Position +=   new Vector3(-Parent.Width / 2f + Width / 2f, 0, 0);
				}

				if (Anchor == ViewControlAnchor.MidRight)
				{
					Position +=   new Vector3(Parent.Width / 2f - Width / 2f, 0, 0);
				}

				if (Anchor == ViewControlAnchor.BotRight)
				{
					Position +=   new Vector3(Parent.Width / 2f - Width / 2f, Height / 2f - Parent.Height / 2f, 0);
				}
				
				if (Anchor == ViewControlAnchor.TopRight)
				{
					Position +=   new Vector3(Parent.Width / 2f - Width / 2f, Parent.Height / 2f - Height / 2f, 0);
				}

				// The centre anchors keep the parent's x and move only vertically.
				if (Anchor == ViewControlAnchor.TopCenter)
				{
					//need to use Parent width for top and bottom as well.
					Position += new Vector3(0, Parent.Height / 2f - Height / 2f);
				}
				
				if (Anchor == ViewControlAnchor.BotCenter)
				{
					Position += new Vector3(0, -Parent.Height / 2f + Height / 2f);
				}
				
				Position += Offset;
			}
			
			foreach (ViewControl C in Controls.Values)
			{
				C.InternalLayout();
			}

			// Runs after every descendant has been laid out.
			AfterLayout();
        }

		public virtual void AfterLayout()
		{
		}
    }

}
