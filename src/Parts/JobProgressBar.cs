using UnityEngine;

namespace QualeVel.Parts
{
	/// <summary>
	/// The bar over a building while a job runs there: how far along the job is and the time left.
	/// When the job is done (its collect button takes over), stopped or collected, the bar and
	/// this part go.
	/// </summary>
	public class JobProgressBar : IPart
	{
		private const float BarWidth = 128f;

		public JobStatus Job;

		public JobProgressBar(JobStatus _Job)
		{
			Job = _Job;
		}

		public override void Register(Actor Object)
		{
			Job.ProgressBar = this;
		}

		public override void Update()
		{
			if (Job.Complete || Job.Cancelled || !JobController.IsJobRunning(Job.JobTypeID, ParentObject.ID))
			{
				ParentObject.RemovePart(this);
				return;
			}

			Skeleton Skeleton = ParentObject.pPhysics.Skeleton;
			if (!Skeleton.HasNamedBone("JobProgressBar"))
			{
				Skeleton.AddNamedBone("JobProgressBar", SpriteManager.Instance.CreateSprite("TownUIAtlas1,progressbar_bg"), false);
				Skeleton.NamedBones["JobProgressBar"].Offset = new Vector3(0f, 128f, -10f);

				// The fill grows rightwards from the bar's left end.
				Skeleton.AddNamedBone("JobProgressFill", SpriteManager.Instance.CreateSprite("TownUIAtlas1,progressbar_fill"), false);
				Skeleton.NamedBones["JobProgressFill"].BoneObject.GetComponent<exSprite>().anchor = exPlane.Anchor.MidLeft;
				Skeleton.NamedBones["JobProgressFill"].BoneObject.GetComponent<exSprite>().customSize = true;
				Skeleton.NamedBones["JobProgressFill"].Offset = new Vector3(-BarWidth / 2f, 128f, -11f);

				Skeleton.AddNamedBone("JobProgressText", AssetManager.SmallFontInstance, false);
				Skeleton.NamedBones["JobProgressText"].Offset = new Vector3(0f, 160f, -12f);
			}

			Skeleton.NamedBones["JobProgressFill"].BoneObject.GetComponent<exSprite>().width = BarWidth * Mathf.Clamp01(Job.PercentComplete);
			Skeleton.NamedBones["JobProgressText"].BoneObject.GetComponent<exSpriteFont>().text = Job.TimeRemaining;
		}

		public override void Unregister(Actor Object)
		{
			foreach (string Name in new string[] { "JobProgressBar", "JobProgressFill", "JobProgressText" })
			{
				if (Object.pPhysics.Skeleton.HasNamedBone(Name))
				{
					Object.pPhysics.Skeleton.DestroyNamedBone(Name);
				}
			}
		}
	}
}
