using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// A placeable town object, a building or a decoration: it shows the upgrade overlays for its
	/// blueprint's level, answers the decorate radial menu, and gives a job running here its
	/// progress bar and collect button on the town map.
	/// </summary>
	public class Building : IPart
	{
		private bool bOverlaysShown;

		public override void Register(Actor Object)
		{
			Object.RegisterPartEvent(this, "GetDecorateRadialActions");
		}

		public override bool FireEvent(ActorEvent E)
		{
			if (E.ID == "GetDecorateRadialActions")
			{
				List<RadialAction> Actions = E.GetParameter("List") as List<RadialAction>;
				int Level = BuildingManager.GetBuildingLevel(ParentObject.Blueprint);
				if (Level < BuildingManager.GetBuildingMaxLevel(ParentObject.Blueprint))
				{
					Actions.Add(new RadialAction("Radial/Upgrade", "Command:UpgradeBuilding=" + ParentObject.ID, "Ability 1"));
				}
				if (Level > 1)
				{
					Actions.Add(new RadialAction("Radial/Downgrade", "Command:DowngradeBuilding=" + ParentObject.ID, "Ability 2"));
				}
				Actions.Add(new RadialAction("Radial/Move", "Command:MoveBuilding=" + ParentObject.ID, "Ability 3"));
				Actions.Add(new RadialAction("Radial/Delete", "Command:DeleteBuilding=" + ParentObject.ID, "Ability 4"));
			}
			return true;
		}

		/// <summary>
		/// Overlay N (the blueprint's "UpgradeOverlayN" sprite) shows from level N+1 on, so a level
		/// 3 building wears overlays 1 and 2. bAnimate plays a sound for each overlay that appears.
		/// </summary>
		public void UpdateOverlays(bool bAnimate)
		{
			int Level = BuildingManager.GetBuildingLevel(ParentObject.Blueprint);
			ActorBlueprint Blueprint = ParentObject.GetBlueprint();
			Skeleton Skeleton = ParentObject.pPhysics.Skeleton;
			for (int i = 1; i <= 10; i++)
			{
				string Name = "UpgradeOverlay" + i;
				bool bShow = Blueprint.HasTag(Name) && Level > i;
				if (bShow && !Skeleton.HasNamedBone(Name))
				{
					Skeleton.AddNamedBone(Name, SpriteManager.Instance.CreateSprite(Blueprint.GetTag(Name)), false);
					// Drawn just in front of the building.
					Skeleton.NamedBones[Name].Offset = new Vector3(0f, 0f, -1f - i);
					if (bAnimate)
					{
						SoundManager.PlaySound("poof");
					}
				}
				if (!bShow && Skeleton.HasNamedBone(Name))
				{
					Skeleton.DestroyNamedBone(Name);
				}
			}
		}

		public override void Update()
		{
			if (!bOverlaysShown)
			{
				bOverlaysShown = true;
				UpdateOverlays(false);
			}

			// A job started here (or restored from the prefs when the town starts) gets its bar and
			// a fresh collect button; a button left from a stopped job goes first.
			foreach (List<JobStatus> Running in JobController.RunningJobs.Values)
			{
				foreach (JobStatus Job in Running)
				{
					if (Job.BuildingID == ParentObject.ID && Job.ProgressBar == null)
					{
						ParentObject.RemovePart(ParentObject.GetPart("CollectTarget"));
						ParentObject.AddPart(new JobProgressBar(Job));
						ParentObject.AddPart(new CollectTarget(Job.JobTypeID));
					}
				}
			}
		}
	}
}
