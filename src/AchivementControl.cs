/*
 * Builds one achievement row: the display name beside a checkbox and, while
 * AchivementManager.TestAchivement returns false for the achievement's ID, a blank check mark with
 * one row per award below it. The constructor only stores the info and placement, and Create
 * builds the children, so Create must run before the row is shown or measured. Awards come from
 * Info.Awards, a semicolon-separated list whose entries are matched by prefix. Each entry grows
 * Height by 35. Labels use Medium size on small form factors and Small size elsewhere.
 */
using System;
using UnityEngine;
namespace QualeVel
{
	class AchivementControl : ViewControl
	{
		
		public AchivementInfo Info;

		public AchivementControl(AchivementInfo _Info,ViewControlAnchor _Anchor,Vector3 _Offset)
		{
			Info = _Info;

			Offset = _Offset;
			Anchor = _Anchor;
		}


		public override void Create ()
		{
			if (Rules.IsSmallFormFactor ()) {
				// On small form factors the name is lifted 5 units, as well as using the larger
				// label size.
				AddChild("Label", new ViewLabel(Info.DisplayName,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(40,5,-2), 0));
			}
			else
			{
				AddChild("Label", new ViewLabel(Info.DisplayName,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(40,0,-2), 0));
			}
			// Every label text and image face in this control gets the "nouitween" tag, here and
			// in each award row below.
			this["Label"].Elements["Text"].tag = "nouitween";
			(this ["Label"] as ViewLabel).SetBrown ();

			AddChild("CheckBox", new ViewImage("BaseAtlas1,checkbox",ViewControlAnchor.TopLeft,new Vector3(0,0,-3),1,false));
			AddChild("Check", new ViewImage("BaseAtlas1,check", ViewControlAnchor.TopLeft,new Vector3(0,0,-4),1,false));
			
			this["CheckBox"].Elements["ButtonFace"].tag = "nouitween";
			this["Check"].Elements["ButtonFace"].tag = "nouitween";
			
			// This is the size of the name row alone. Award rows add to Height later, so these
			// values must be set before the loop.
			Width = 200;
			Height = 50;
			
			// The check is hidden and the awards listed only when the test returns false;
			// otherwise the control stays at 200 by 50.
			if(!AchivementManager.TestAchivement(Info.ID))
			{
				(this ["Check"] as ViewImage).Image = "BaseAtlas1,Blank";
				int AwardIndex = 0;
				// Award rows start 40 below the top and step down 35: three awards sit at y -40,
				// -75 and -110 and leave Height at 155.
				float AwardY = 40;
				// An empty Awards string still yields one empty entry, which reaches the last
				// branch and becomes a blank 35-unit row.
				foreach(string Award in Info.Awards.Split(';'))
				{
					// A "J" entry shows a jewel count taken from the dungeon named in Info.Test.
					// With a Test of "A:Cave,2" the key is "Cave": the text after the first colon,
					// up to the first comma.
					if(Award == "J")
					{
						if(Rules.IsSmallFormFactor())
						{
                            AddChild("Award" + AwardIndex, new ViewLabel(DungeonFactory.Factory.Dungeons[Info.Test.Split(':')[1].Split(',')[0]].WinJewel.Roll().ToString ()  ,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(100,-AwardY,-2), 0));
						}
						else
						{
							AddChild("Award" + AwardIndex, new ViewLabel(DungeonFactory.Factory.Dungeons[Info.Test.Split(':')[1].Split(',')[0]].WinJewel.Roll().ToString ()  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(100,-AwardY,-2), 0));
						}
						// Icon-backed awards put the icon at x 60 and the value at x 100;
						// text-only awards below start at x 60.
						AddChild("Award" + AwardIndex + "Icon" , new ViewImage("AdventureUIAtlas1,gem" ,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2),1,false));
						this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
						this["Award" + AwardIndex + "Icon"].Elements["ButtonFace"].tag = "nouitween";
						(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
					}
					else if(Award.StartsWith("G:"))
					{
						// A "G:" entry shows the text after its first colon beside a coin icon, so
						// "G:250" shows 250.
						if(Rules.IsSmallFormFactor())
						{
							AddChild("Award" + AwardIndex, new ViewLabel(Award.Split(':')[1] ,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(100,-AwardY,-2), 0));
						}
						else
						{
							AddChild("Award" + AwardIndex, new ViewLabel(Award.Split(':')[1]  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(100,-AwardY,-2), 0));
						}
						AddChild("Award" + AwardIndex + "Icon" , new ViewImage("AdventureUIAtlas1,coin" ,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2),1,false));
						this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
						this["Award" + AwardIndex + "Icon"].Elements["ButtonFace"].tag = "nouitween";
						(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
					}
					else
					{
						// The lookups for the remaining kinds may throw. The catch logs the raw
						// entry and moves on, and the row spacing below still advances, which
						// leaves a gap. The "J" and "G" branches sit outside this guard.
						try
						{
							if(Award.StartsWith("S:"))
							{
								AbilityInfo Ability = ClassManager.AbilityByID[Award.Split(':')[1]];
								string UnlockText = string.Empty;
								// An ability with a Parent reads "Unlock skill upgrade: parent
								// name: ability name"; without one it reads "Unlock skill: ability
								// name".
								if(!string.IsNullOrEmpty(Ability.Parent))
								{
									UnlockText = "skill upgrade: " + ClassManager.AbilityByID[Ability.Parent].Name + ": " ;
								}
								else
								{
									UnlockText = "skill: ";
								}
								UnlockText = UnlockText + Ability.Name;
								AddChild("Award" + AwardIndex, new ViewLabel("Unlock " + UnlockText,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
							else if(Award.StartsWith("I:"))
							{
								// A blueprint without a DisplayName tag gives an empty name, so
								// the label reads just "Unlock item: ".
								AddChild("Award" + AwardIndex, new ViewLabel("Unlock item: " + ActorFactory.Factory.Blueprints[Award.Split(':')[1]].GetTag("DisplayName",string.Empty) ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
							else if(Award.StartsWith("M:"))
							{
								if(Rules.IsSmallFormFactor())
								{
									// Here the fallback is the blueprint ID itself, so a villager
									// with no DisplayName tag still shows its ID.
									AddChild("Award" + AwardIndex, new ViewLabel("New villager: " + ActorFactory.Factory.Blueprints[Award.Split(':')[1]].GetTag("DisplayName",Award.Split(':')[1]),ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								}
								else
								{
									AddChild("Award" + AwardIndex, new ViewLabel("New villager: " + ActorFactory.Factory.Blueprints[Award.Split(':')[1]].GetTag("DisplayName",Award.Split(':')[1])  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								}
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
							else if(Award.StartsWith("M:"))
							{
								AddChild("Award" + AwardIndex, new ViewLabel("Gold Reward: " + Award.Split(':')[1] ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
							else if(Award.StartsWith("B:"))
							{
								// A "B:" entry shows the text after the colon as it stands, with
								// no lookup.
								AddChild("Award" + AwardIndex, new ViewLabel("New building: " + Award.Split(':')[1] ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
							else
							{
								// Any entry with no known prefix is shown verbatim.
								AddChild("Award" + AwardIndex, new ViewLabel(Award ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-AwardY,-2), 0));
								this["Award" + AwardIndex ].Elements["Text"].tag = "nouitween";
								(this ["Award" + AwardIndex] as ViewLabel).SetBrown ();
							}
						}
						catch(Exception)
						{
							Debug.Log(Award);
						}
					}
					// This runs for every entry, including ones whose branch threw, so Height and
					// the row position stay in step.
					Height += 35;
					AwardY += 35;
					AwardIndex++;
				}
			}
			
		}

	}
}
