/*
 * Shows a dialog from DialogFactory one stage at a time, typing each stage's text into a bordered
 * box beside a speaker portrait. Setting ChatID loads the dialog and enters stage 0 through
 * AdvanceStage. That call picks the portrait and name line, starts any music, wraps the text with
 * ClipText and applies the stage's quests and jewels. Update then appends a few wrapped characters
 * per frame to Text, whose setter lays the box out again. Input and commands go through
 * AdvanceCommand or OnCommand, which move to the next stage or, after the last one, leave for
 * QuickView or OldView.
 */
using System;
using System.Linq;
using System.Text;

using UnityEngine;

namespace QualeVel
{
	class ViewChat : View
	{
		/// <summary>
		/// Starts at chirpspace so the first typing frame plays a blip at once; EnterView restores
		/// this.
		/// </summary>
		private float chirptime = chirpspace;
		private const float chirpspace = 0.05f;
		
		public bool Skippable;
		public string _QuickView;
		
		public Action AfterQuickChat;
		
		/// <summary>
		/// Count of characters of ClippedText typed so far. AdvanceCommand does nothing while this
		/// is 0 on a stage with text, so the first tick of typing must pass before it can be advanced.
		/// </summary>
		private int nTyped = 0;
		private int nLine = 0;
		
		/// <summary>
		/// Seconds owed to typing; each 0.01 s of it pays for one character in Update.
		/// </summary>
		private float typetime = 0f;
		
		/// <summary>
		/// Null until ChatID is set, and OnEnabled and AdvanceStage read it, so ChatID must come
		/// first.
		/// </summary>
		private DialogBlueprint Dialog;
		
		private string _ChatID;
		
		/// <summary>
		/// Current stage's text after word wrapping, which Update types from; null until ChatID is
		/// set.
		/// </summary>
		private string ClippedText = null;
		
		/// <summary>
		/// Index into Dialog.Chat; the ChatID setter puts it at -1 just before AdvanceStage moves
		/// it to 0.
		/// </summary>
		private int Stage;
		
		/// <summary>
		/// Collects one frame's typed characters, so Text changes at most once per frame.
		/// </summary>
		private StringBuilder SB = new StringBuilder(10);
		
		/// <summary>
		/// Writing this field directly skips the layout the Text setter performs.
		/// </summary>
		public string _Text = string.Empty;
		
		public string Text
		{
			get
			{
				return _Text;
			}
			set
			{
				// Equal strings return early, so the restyle and relayout below only run when the
				// shown text changes.
				if (_Text == value) { return; }
				_Text = value;
				
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.TopLeft;
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().useShadow = false;
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().useOutline = false;
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().outlineColor = new Color(1, 1, 1);
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().topColor = new Color(0.5484375f, 0.2828125f, 0.1421875f);
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().botColor = new Color(0.5484375f, 0.2828125f, 0.1421875f);
				// Setting a component's name renames its GameObject; the name carries
				// TapChatDialog, the command OnCommand takes for taps on the text.
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().name = "TapCommand{nopunch}-TapChatDialog";
				this["Dialog"].Elements["Text"].tag = "nouitween";
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().text = Text;
				this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().Commit();
				
				float h;
				// Box height is the text's rendered height plus the border's top and bottom: 60
				// plus 10 and 10 gives h = 80, so the text sits at y = 34 and the image is 120
				// tall.
				h = this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().boundingRect.height + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.top + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.bottom;
				
				this["Dialog"].Elements["Text"].transform.localPosition = new Vector3(-210, h / 2 - 6, -4);
				this["Dialog"].Elements["Text"].GetComponent<exCollisionHelper>().UpdateCollider();
				
				this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().width = 580;
				this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().height = h + 40;
				this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().Commit();
				
				if (Rules.IsMobile())
				{
					// On mobile the border image gets the same tap name, so taps on the box count
					// as well as taps on the letters.
					this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().name = "TapCommand{nopunch}-TapChatDialog";
				}
				
				this["Dialog"].Width = 650;
				this["Dialog"].Height = h + 40;
				
				this.InternalLayout();
			}
		}
		
		/// <summary>
		/// Counts characters from n up to the next space or newline in the current stage's
		/// unwrapped text, stopping before its last character; for "ab cd" and n = 0 it returns 2.
		/// </summary>
		public int NextLineBreak(int n)
		{
			int i;
			for(i = n; i < Dialog.Chat[Stage].Text.Length - 1; i++)
			{
				if(Dialog.Chat[Stage].Text[i] == '\n')
				{
					break;
				}
				if(Dialog.Chat[Stage].Text[i] == ' ')
				{
					break;
				}
			}
			return i - n;
		}
		
		public override void OnEnabled()
		{
			// Dialogs marked nobackground end any tween on the overlay and frame pieces and hide
			// them.
			if(Dialog.nobackground)
			{
				foreach(var v in Controls.Values)
				{
					if(v.ID.StartsWith("Background"))
					foreach(var gameObject in v.Elements.Values)
					{
						LeanTween.finish(gameObject);
						gameObject.renderer.enabled = false;
					}
				}
			}
			
			// Only the Skip label's visibility depends on Skippable; Update sends Skip on the Back
			// input either way.
			if(!Skippable)
			{
				(this["Skip"] as ViewButtonLabel).Font.renderer.enabled = false;
			}
			else
			{
				(this["Skip"] as ViewButtonLabel).Font.renderer.enabled = true;
			}
			// Reset after use, so each opening must set Skippable again to show the label.
			Skippable = false;
		}
		
		public override void EnterView()
		{
			this.typetime = 0f;
			this.chirptime = chirpspace;
			
			base.EnterView();
		}
		
		public override void CreateControls()
		{
			AddControl("Background", new ViewBackground("BaseAtlas1,chat_bg_overlay", Depth + 101, 0.5f));
			
			AddControl("BackgroundULC", new ViewImage("BaseAtlas1,bg_corner", ViewControlAnchor.TopLeft, new Vector3(0, 0, 100)));
			AddControl("BackgroundURC", new ViewImage("BaseAtlas1,bg_corner", ViewControlAnchor.TopRight, new Vector3(0, 0, 100)));
			(this["BackgroundURC"] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 270);
			
			AddControl("Skip", new ViewButtonLabel("Skip", ViewLabelSize.Medium, ViewControlAnchor.TopLeft, new Vector3(20, 0, -100), "Command-Skip", 0f));
			this["Skip"].SetNoTweenSerious();
			
			// Screen size in world units: height is twice orthographicSize, width follows the
			// screen's aspect ratio.
			float fHeight = ViewManager.Manager.Camera.GetComponent<Camera>().orthographicSize * 2;
			float fWidth = fHeight * Screen.width / Screen.height;
			
			// Fits as many tiles of at least 82 as the span between the 184-unit margins allows,
			// then stretches them to fill it exactly: a 768-tall 16:9 view gives width about 1365,
			// span about 997, 12 tiles of about 83.1. A span under 82 gives 0 tiles.
			int nHorizontal = (int)Mathf.Floor((fWidth - 184 - 184) / 82);
			float HorizontalSize = (fWidth - 184 - 184) / nHorizontal;
			
			// Same for the sides with 100-unit tiles: height 768 leaves 400, so 4 tiles of exactly
			// 100.
			int nVertical = (int)Mathf.Floor((fHeight - 184 - 184) / 100);
			float VerticalSize = (fHeight - 184 - 184) / nVertical;
			
			for(int i = 0; i < nHorizontal; i++)
			{
				// The sprite is turned a quarter turn, so its height runs along the top edge and
				// is set to the tile width.
				AddControl("BackgroundTop" + i, new ViewImage("BaseAtlas1,bg_side_long", ViewControlAnchor.TopLeft, new Vector3(184 + i * HorizontalSize, 0, 100)));
				(this["BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 270);
				(this["BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
				(this["BackgroundTop" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = HorizontalSize;
				(this["BackgroundTop" + i] as ViewImage).Width = HorizontalSize;
				(this["BackgroundTop" + i] as ViewImage).Height = 176;
				
				AddControl("BackgroundBot" + i, new ViewImage("BaseAtlas1,bg_side_long", ViewControlAnchor.BotLeft, new Vector3(184 + i * HorizontalSize, 0, 100)));
				(this["BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 90);
				(this["BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
				(this["BackgroundBot" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = HorizontalSize;
				(this["BackgroundBot" + i] as ViewImage).Width = HorizontalSize;
				(this["BackgroundBot" + i] as ViewImage).Height = 176;
			}
			
			for(int i = 0; i < nVertical; i++)
			{
				AddControl("BackgroundLeft" + i, new ViewImage("BaseAtlas1,bg_side_short", ViewControlAnchor.BotLeft, new Vector3(0, 184 + i * VerticalSize, 100)));
				(this["BackgroundLeft" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
				(this["BackgroundLeft" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = VerticalSize;
				(this["BackgroundLeft" + i] as ViewImage).Height = VerticalSize;
				
				AddControl("BackgroundRight" + i, new ViewImage("BaseAtlas1,bg_side_short", ViewControlAnchor.BotRight, new Vector3(0, 184 + i * VerticalSize, 100)));
				(this["BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 180);
				(this["BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().customSize = true;
				(this["BackgroundRight" + i] as ViewImage).Elements["ButtonFace"].GetComponent<exSprite>().height = VerticalSize;
				(this["BackgroundRight" + i] as ViewImage).Height = VerticalSize;
			}
			
			AddControl("BackgroundLLC", new ViewImage("BaseAtlas1,bg_corner", ViewControlAnchor.BotLeft, new Vector3(0, 0, 100)));
			(this["BackgroundLLC"] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 90);
			AddControl("BackgroundLRC", new ViewImage("BaseAtlas1,bg_corner", ViewControlAnchor.BotRight, new Vector3(0, 0, 100)));
			(this["BackgroundLRC"] as ViewImage).Elements["ButtonFace"].transform.Rotate(new Vector3(0, 0, 1), 180);
			
			AddControl("Dialog", new ImagePanelControl("ChatDialogBorder2Prefab", ViewControlAnchor.BotLeft, new Vector3(380.5f, 50f, 0), string.Empty));
			
			// The text gets a collider that resizes with it, so it can receive taps.
			this["Dialog"].Elements["Text"].AddComponent<exCollisionHelper>();
			this["Dialog"].Elements["Text"].tag = "nouitween";
			this["Dialog"].Elements["Text"].GetComponent<exCollisionHelper>().autoResizeCollision = true;
			this["Dialog"].Elements["Text"].GetComponent<exCollisionHelper>().autoLength = true;
			this["Dialog"].Elements["Text"].GetComponent<exCollisionHelper>().AddBoxCollider();
			this["Dialog"].Elements["Text"].GetComponent<exCollisionHelper>().UpdateCollider();
			this["Dialog"].Elements["Text"].name = "TapCommand{nopunch}-TapChatDialog";
			
			AddControl("Speaker", new DumbImageControl("Chat/Sproggi", ViewControlAnchor.BotLeft, new Vector3(0, 0, -2)));
			
			this["Dialog"].AddChild("Arrow", new ViewAnimation("chatarrow/dialog_arrow", null, ViewControlAnchor.BotRight, new Vector3(-80f, 50f, -4), false));
		}
		
		public void AdvanceCommand()
		{ 
			// Ignored until at least one character has typed, so a key held from the previous view
			// cannot skip a stage unseen. A stage with no text has nothing to type.
			if(nTyped > 0 || ClippedText.Length == 0)
			{
				if(Stage < Dialog.Chat.Count - 1)
				{
					this.AdvanceStage();
				}
				else
				{
					// After the last stage, a set QuickView is switched to directly and then
					// cleared, so a later chat falls back to OldView unless given a new one.
					if(this.QuickView != null)
					{
						InternalLeaveView();
						Manager.CurrentView = Manager[this.QuickView];
						this.QuickView = null;
						
						if(AfterQuickChat != null)
						{
							// The callback and the quick view are cleared before it is called. That
							// way a callback which opens another chat can set new ones without them
							// being lost.
							var proc = AfterQuickChat;
							AfterQuickChat = null;
							proc();
						}
					}
					else
					{
						Manager.SetView(this.OldView);
					}
				}
			}
		}
		
		public string QuickView
		{
			set
			{
				// Refuses to return to itself: the error is logged and the old value kept.
				if(value == "Chat")
				{
					UnityEngine.Debug.LogError("Don't set quickview view to Chat!");
				}
				else
				{
					this._QuickView = value;
				}
			}
			get
			{
				return this._QuickView;
			}
		}
		
		public override bool OnCommand (string Command)
		{
			// Text taps advance only on mobile; elsewhere the Wait command does it, and the arrow
			// tap advances on both. Every command returns true.
			if(Command == "TapChatDialog")
			{
				if(Rules.IsMobile())
				{
					AdvanceCommand();
				}
				
				return true;
			}
			
			if(Command == "DialogArrowTap")
			{
				AdvanceCommand();
				return true;
			}
			
			if(Command == "Wait")
			{
				if(!Rules.IsMobile())
				{
					AdvanceCommand();
				}
				return true;
			}
			
			// Close steps one stage without waiting for typing; Skip ends the chat at once. Stages
			// passed over this way are never entered, so their quests, jewels and music are not
			// applied.
			if(Command == "Close" || Command == "Skip")
			{
				if(Stage < Dialog.Chat.Count - 1 && Command != "Skip")
				{
					this.AdvanceStage();
				}
				else
				{
					if(this.QuickView != null)
					{
						InternalLeaveView();
						Manager.CurrentView = Manager[this.QuickView];
						this.QuickView = null;
						
						if(AfterQuickChat != null)
						{
							var proc = AfterQuickChat;
							AfterQuickChat = null;
							proc();
						}
					}
					else
					{
						Manager.SetView(this.OldView);
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// View returned to when a chat ends without a QuickView.
		/// </summary>
		public string OldView = "Town";
		
		public bool bUpdated = false;
		
		/// <summary>
		/// Stage + 1 must be a valid index into Dialog.Chat; callers check for another stage before
		/// calling.
		/// </summary>
		public void AdvanceStage()
		{
			Stage ++;
			typetime = 0;
			nTyped = 0;
			nLine = 0;
			
			// Portrait: the Emote if set, else a thinking image when there is no Speaker, else the
			// Speaker's own image. Under IsMerryChristmas one speaker name maps to a hatted image.
			if (!string.IsNullOrEmpty(Dialog.Chat[Stage].Emote))
			{
				string e = Dialog.Chat[Stage].Emote;
				if (e == "Spencer" && Rules.IsMerryChristmas)
				{
					e = "spencer_hat";
				}
				
				(this["Speaker"] as DumbImageControl).Image = "Chat/" + e;
			}
			else if (string.IsNullOrEmpty(Dialog.Chat[Stage].Speaker))
			{
				(this["Speaker"] as DumbImageControl).Image = "Chat/ThinkChat";
			}
			else
			{
				string s = Dialog.Chat[Stage].Speaker;
				if (s == "Spencer" && Rules.IsMerryChristmas)
				{
					s = "spencer_hat";
				}
				
				(this["Speaker"] as DumbImageControl).Image = "Chat/" + s;
			}
			
			if (!string.IsNullOrEmpty(Dialog.Chat[Stage].Music))
			{
				UnityEngine.Debug.Log(Dialog.Chat[Stage].Music);
				if (TownController.Instance != null)
				{
					// With a town running, its music target drops to 0 and its next fade is set
					// before the stage's track starts.
					SoundManager._MusicTargetVolume = 0f;
					TownController.Instance.NextMusicFade = 600f;
				}
				SoundManager.PlayMusicNow(Dialog.Chat[Stage].Music);
			}
			
			// The name line follows the same order: DisplayName, else none for an unspoken stage,
			// else Speaker. Setting Text replaces the last stage's text.
			if (!string.IsNullOrEmpty(Dialog.Chat[Stage].DisplayName))
			{
				string n = Dialog.Chat[Stage].DisplayName;
				if (n == "Spencer" && Rules.IsMerryChristmas)
				{
					n = "Merry Spencer";
				}
				
				Text = n + ":\n";
			}
			else if (string.IsNullOrEmpty(Dialog.Chat[Stage].Speaker))
			{
				Text = string.Empty;
			}
			else
			{
				string s = Dialog.Chat[Stage].Speaker;
				if (s == "Spencer" && Rules.IsMerryChristmas)
				{
					s = "Merry Spencer";
				}
				
				Text = s + ":\n";
			}
			
			// Wrapped to 480 pixels; newlines in the stage text become spaces, as bKeepNewlines
			// stays false. Update types this after the name line.
			ClippedText = ClipText(Dialog.Chat[Stage].Text, this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>(), 480);
			
			// Applied on entering the stage, before its text types, and again each time the stage
			// is entered.
			foreach(var quest in Dialog.Chat[Stage].GiveQuest) QuestManager.AddQuest(quest);
			foreach(var completedquest in Dialog.Chat[Stage].CompleteQuest) QuestManager.CompletedQuestsMessages.Enqueue(completedquest);
			
			foreach(var jewels in Dialog.Chat[Stage].GiveJewel)
				Rules.AddResource("Jewel", jewels);
			
			this.InternalLayout();
		}
		
		#region WordWrap routines
		/// <summary>
		/// Returns the distance the cursor must travel (in pixels) to get to the next word on the string.  If EOF is reached and no word reached, returns distance to EOF.
		/// </summary>
		public static float GetNextWordLength(string Input, ref int Position, exSpriteFont Font, ref bool Newline)
		{
			// Position stops on the space or newline, not past it. Glyphless characters add no
			// width, and one space plus tracking is always added: two 10-wide glyphs with tracking
			// 1 cost 22 plus the space.
			float tX = 0;
			
			Newline = false;
			
			while (Position < Input.Length)
			{
				if (Input[Position] == ' ' || Input[Position] == '\n')
				{
					if (Input[Position] == '\n')
					{
						Newline = true;
					}
					
					break;
				} else { 
					exBitmapFont.CharInfo curr = Font.fontInfo.GetCharInfo(Input[Position]);
					if (curr != null)
					{
						tX += curr.xadvance;
						tX += Font.tracking;
					}
				}
				
				Position ++;
			}

			return tX + Font.fontInfo.GetCharInfo(' ').xadvance + Font.tracking;
		}
		
		/// <summary>
		/// Clips text to a certain maximum length, given a pixel width, and the font to use.
		/// </summary>
		public static string ClipText(string Input, exSpriteFont Font, float MaxWidth, bool bKeepNewlines = false)
		{
			// Converts the pixel limit into the font's own units by its horizontal scale.
			MaxWidth /= Font.gameObject.transform.localScale.x;
			
			StringBuilder Out = new StringBuilder();
			StringBuilder Unknown = new StringBuilder();
			
			int Position = 0;
			float OutWidth = 0;
			
			while(Position < Input.Length)
			{
				int start = Position;
				bool newline = false;
				float textLength = GetNextWordLength(Input, ref Position, Font, ref newline);
				
				// Greedy wrap: a word that would pass MaxWidth goes after a new "\n", and the
				// line's width restarts at the word's width plus 5. With MaxWidth 480 and 200-wide
				// words, the third reaches 600 and starts line two.
				if(textLength + OutWidth > MaxWidth)
				{
					Out.Append("\n");
					
					Out.Append(Input.Substring(start, Position - start));
					
					// Newlines are kept only with bKeepNewlines, which also restarts the width;
					// otherwise every word, the last included, is followed by a space.
					if(newline && bKeepNewlines == true)
					{
						Out.Append("\n");
						OutWidth = 0;
					}
					else
					{
						Out.Append(" ");
						
						OutWidth = textLength + 5;
					}
				}
				else
				{
					Out.Append(Input.Substring(start, Position - start));
					
					if(bKeepNewlines && newline == true)
					{
						Out.Append("\n");
						OutWidth = 0;
					}
					else
					{
						Out.Append(" ");
						
						OutWidth += textLength;
					}
				}
				
				Position++;
			}
			
			return Out.ToString();
		}
		#endregion
		
		public override void Update ()
		{
			// A Dungeon view, if present, keeps updating underneath the chat.
			if (ViewManager.Manager.HasView("Dungeon"))
			{
				ViewManager.Manager["Dungeon"].Update();
			}
			
			base.Update();
			
			// Handled input ends the frame, so no character types on it.
			if(InputManager.GetInputDown("Back"))
			{
				this.OnCommand("Skip");
				return;
			}
			
			if(InputManager.GetInputDown("Wait") || InputManager.GetInputDown("Accept"))
			{	
				this.AdvanceCommand();
				return;
			}
			
			if(nTyped < ClippedText.Length)
			{
				chirptime += UnityEngine.Time.deltaTime;
				
				if(chirptime >= chirpspace)
				{
					SoundManager.PlaySound("Blip1");
					chirptime -= chirpspace;
				}
				
				SB.Length = 0;
				// Each frame adds at least 0.005 s, and every whole 0.01 s types one character: a
				// 0.033 s frame types 3 and carries 0.003 s over.
				typetime += UnityEngine.Mathf.Max(UnityEngine.Time.deltaTime, 0.005f);
					
				if(typetime >= 0.01f)
				{
					int n = (int)UnityEngine.Mathf.Max(typetime / 0.01f, 1);
				
					for(int i = 0; i < n; i++)
					{
						if(nTyped >= ClippedText.Length)
						{
							break;
						}
						
						SB.Append(ClippedText[nTyped]);
						
						nTyped++;
					}
					
					if(SB.Length > 0)
					{
						Text += SB.ToString();
					}
					
					typetime = System.Math.Max(0, typetime - 0.01f * n);
				}
			}
		}
		
		/// <summary>
		/// Loads the dialog by ID and enters its first stage at once, replacing any chat in
		/// progress.
		/// </summary>
		public string ChatID
		{
			set
			{
				bUpdated = false;
				this._ChatID = value;
				this.Dialog = DialogFactory.Factory.Dialogs[this._ChatID];
				Stage = -1;
				this.AdvanceStage();
			}
			get
			{
				return this._ChatID;
			}
		}
	}
}
