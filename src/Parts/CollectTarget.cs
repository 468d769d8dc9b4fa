/*
 * Shows a collect prompt above the owner while its job is done, and removes that prompt once the
 * job no longer reports done. Each Update asks JobController whether the job under CollectTargetID
 * is running and complete for this actor. The first time it is, three named bones are added: a
 * collect button, the job's icon and a star. On later frames the star spins. When the job stops
 * reporting complete, the bones are destroyed and the part removes itself. Unregister destroys the
 * same bones if they are still there.
 */
using System;
using UnityEngine;

namespace QualeVel.Parts
{
	public class CollectTarget : IPart
	{
		public string CollectTargetID = null;
		
		public CollectTarget(string ID)
		{
			this.CollectTargetID = ID;
		}

		public override void Update ()
		{
			if (JobController.JobIsRunningAndComplete(CollectTargetID, ParentObject.ID))
			{
				// The CollectTarget bone stands for the whole set of three, both here and in the
				// cleanup paths.
				if (!ParentObject.pPhysics.Skeleton.HasNamedBone("CollectTarget"))
				{
					ParentObject.pPhysics.Skeleton.AddNamedBone("CollectTarget", SpriteManager.Instance.CreateCollidableSprite("TownUIAtlas1,collectbutton"), true);
					ParentObject.pPhysics.Skeleton.NamedBones["CollectTarget"].Offset = new Vector3(0f, 128f, -10f);
					ParentObject.pPhysics.Skeleton.NamedBones["CollectTarget"].BoneObject.name = "Command-Collect";

					// The icon name is read from the Icon property of the first running job entry
					// under CollectTargetID, and is joined to the atlas prefix.
					ParentObject.pPhysics.Skeleton.AddNamedBone("CollectTarget2", SpriteManager.Instance.CreateCollidableSprite("TownRadialAtlas," + JobController.RunningJobs[CollectTargetID][0].Properties["Icon"]), true);
					ParentObject.pPhysics.Skeleton.NamedBones["CollectTarget2"].Offset = new Vector3(2f, 178f, -11f);
					// The button and the icon both get the GameObject name Command-Collect.
					ParentObject.pPhysics.Skeleton.NamedBones["CollectTarget2"].BoneObject.name = "Command-Collect";

					ParentObject.pPhysics.Skeleton.AddNamedBone("HappyStar1", SpriteManager.Instance.CreateCollidableSprite("TownUIAtlas1,happystar"), true);
					ParentObject.pPhysics.Skeleton.NamedBones["HappyStar1"].BoneObject.GetComponent<exSprite>().ppfScale = new Vector2(2f, 2f);
					ParentObject.pPhysics.Skeleton.NamedBones["HappyStar1"].Offset = new Vector3(0f, 190f, -9f);
				}
				else
				{
					// Scaled by frame time, so the star turns at 9 degrees per second whatever the
					// frame rate.
					ParentObject.pPhysics.Skeleton.NamedBones["HappyStar1"].BoneObject.transform.RotateAroundLocal(new Vector3(0f, 0f, 1f), 9f * Time.deltaTime);
				}
			}
			else
			{
				if (ParentObject.pPhysics.Skeleton.HasNamedBone("CollectTarget"))
				{
					ParentObject.pPhysics.Skeleton.DestroyNamedBone("CollectTarget");
					ParentObject.pPhysics.Skeleton.DestroyNamedBone("CollectTarget2");
					ParentObject.pPhysics.Skeleton.DestroyNamedBone("HappyStar1");
					// Detaches the part after cleanup, so the prompt is never rebuilt for this
					// owner.
					ParentObject.RemovePart(this);
				}
			}
		}

		public override void Unregister (Actor Object)
		{
			if (ParentObject.pPhysics.Skeleton.HasNamedBone("CollectTarget"))
			{
				ParentObject.pPhysics.Skeleton.DestroyNamedBone("CollectTarget");
				ParentObject.pPhysics.Skeleton.DestroyNamedBone("CollectTarget2");
				ParentObject.pPhysics.Skeleton.DestroyNamedBone("HappyStar1");
			}
		}
	}
}
