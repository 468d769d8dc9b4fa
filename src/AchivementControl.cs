using System;
using UnityEngine;
namespace QualeVel
{
	/// <summary>
	/// Achievement row: a label, a check box, and while not yet earned a line per reward; each
	/// reward adds 35 to Height.
	/// </summary>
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
				AddChild("Label", new ViewLabel(Info.DisplayName,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(40,5,-2), 0));
			}
			else
			{
				AddChild("Label", new ViewLabel(Info.DisplayName,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(40,0,-2), 0));
			}
			// The "nouitween" tag is set on every piece of this row.
			this["Label"].Elements["Text"].tag = "nouitween";
			(this ["Label"] as ViewLabel).SetBrown ();

			AddChild("CheckBox", new ViewImage("BaseAtlas1,checkbox",ViewControlAnchor.TopLeft,new Vector3(0,0,-3),1,false));
			AddChild("Check", new ViewImage("BaseAtlas1,check", ViewControlAnchor.TopLeft,new Vector3(0,0,-4),1,false));
			
			this["CheckBox"].Elements["ButtonFace"].tag = "nouitween";
			this["Check"].Elements["ButtonFace"].tag = "nouitween";
			
			Width = 200;
			Height = 50;
			
			// Earned achievements only blank nothing and list no rewards; unearned ones blank the
			// check and list rewards.
			if(!AchivementManager.TestAchivement(Info.ID))
			{
				(this ["Check"] as ViewImage).Image = "BaseAtlas1,Blank";
				int c = 0;
				float i = 40;
				// Awards is a ';'-separated list: "J", "G:amount", "S:ability", "I:item",
				// "M:blueprint", "B:building", else shown verbatim.
				foreach(string a in Info.Awards.Split(';'))
				{
					if(a == "J")
					{
						if(Rules.IsSmallFormFactor())
						{
                            // Jewel count comes from rolling the WinJewel of the dungeon named in
                            // Test, the text between the first ':' and the next ',' , so a new
                            // number may show each time the row is built.
                            AddChild("Award" + c, new ViewLabel(DungeonFactory.Factory.Dungeons[Info.Test.Split(':')[1].Split(',')[0]].WinJewel.Roll().ToString ()  ,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(100,-i,-2), 0));
						}
						else
						{
							AddChild("Award" + c, new ViewLabel(DungeonFactory.Factory.Dungeons[Info.Test.Split(':')[1].Split(',')[0]].WinJewel.Roll().ToString ()  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(100,-i,-2), 0));
						}
						AddChild("Award" + c + "Icon" , new ViewImage("AdventureUIAtlas1,gem" ,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2),1,false));
						this["Award" + c ].Elements["Text"].tag = "nouitween";
						this["Award" + c + "Icon"].Elements["ButtonFace"].tag = "nouitween";
						(this ["Award" + c] as ViewLabel).SetBrown ();
					}
					else if(a.StartsWith("G:"))
					{
						if(Rules.IsSmallFormFactor())
						{
							AddChild("Award" + c, new ViewLabel(a.Split(':')[1] ,ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(100,-i,-2), 0));
						}
						else
						{
							AddChild("Award" + c, new ViewLabel(a.Split(':')[1]  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(100,-i,-2), 0));
						}
						AddChild("Award" + c + "Icon" , new ViewImage("AdventureUIAtlas1,coin" ,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2),1,false));
						this["Award" + c ].Elements["Text"].tag = "nouitween";
						this["Award" + c + "Icon"].Elements["ButtonFace"].tag = "nouitween";
						(this ["Award" + c] as ViewLabel).SetBrown ();
					}
					else
					{
						// A missing ability, blueprint or malformed entry only logs the entry; the
						// row still grows so later rewards keep their spacing.
						try
						{
							if(a.StartsWith("S:"))
							{
								AbilityInfo ai = ClassManager.AbilityByID[a.Split(':')[1]];
								string o = string.Empty;
								if(!string.IsNullOrEmpty(ai.Parent))
								{
									// Abilities with a parent read as an upgrade of the parent,
									// e.g. "Unlock skill upgrade: Slash: Slash II".
									o = "skill upgrade: " + ClassManager.AbilityByID[ai.Parent].Name + ": " ;
								}
								else
								{
									o = "skill: ";
								}
								o = o + ai.Name;
								AddChild("Award" + c, new ViewLabel("Unlock " + o,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
							else if(a.StartsWith("I:"))
							{
								AddChild("Award" + c, new ViewLabel("Unlock item: " + ActorFactory.Factory.Blueprints[a.Split(':')[1]].GetTag("DisplayName",string.Empty) ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
							else if(a.StartsWith("M:"))
							{
								if(Rules.IsSmallFormFactor())
								{
									// Villager name falls back to the raw blueprint ID when it has
									// no DisplayName tag.
									AddChild("Award" + c, new ViewLabel("New villager: " + ActorFactory.Factory.Blueprints[a.Split(':')[1]].GetTag("DisplayName",a.Split(':')[1]),ViewLabelSize.Medium,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								}
								else
								{
									AddChild("Award" + c, new ViewLabel("New villager: " + ActorFactory.Factory.Blueprints[a.Split(':')[1]].GetTag("DisplayName",a.Split(':')[1])  ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								}
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
							else if(a.StartsWith("M:"))
							{
								AddChild("Award" + c, new ViewLabel("Gold Reward: " + a.Split(':')[1] ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
							else if(a.StartsWith("B:"))
							{
								AddChild("Award" + c, new ViewLabel("New building: " + a.Split(':')[1] ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
							else
							{
								AddChild("Award" + c, new ViewLabel(a ,ViewLabelSize.Small,ViewControlAnchor.TopLeft,new Vector3(60,-i,-2), 0));
								this["Award" + c ].Elements["Text"].tag = "nouitween";
								(this ["Award" + c] as ViewLabel).SetBrown ();
							}
						}
						catch(Exception)
						{
							Debug.Log(a);
						}
					}
					// Rows start 40 below the title and step 35 each, so the third reward sits at
					// -110.
					Height += 35;
					i += 35;
					c++;
				}
			}
			
		}

	}
}
