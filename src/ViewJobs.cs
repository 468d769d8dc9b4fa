using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A building's jobs: a tile (JobTileControl) for each "Job..." property of its blueprint, and
	/// the job running there, if any, with its time left and a button to stop it or, once it is
	/// done, to collect it.
	/// </summary>
	class ViewJobs : TownMenuView
	{
		/// <summary>
		/// The ID of the building whose jobs are shown.
		/// </summary>
		public static string BuildingID;

		private JobStatus Running;

		private JobStatus RunningJob()
		{
			foreach (List<JobStatus> Jobs in JobController.RunningJobs.Values)
			{
				foreach (JobStatus Job in Jobs)
				{
					if (Job.BuildingID == BuildingID)
					{
						return Job;
					}
				}
			}
			return null;
		}

		public override void CreateControls()
		{
			AddFrame(null);

			// The view is made before any building has been chosen, and again when the town is entered anew, when the
			// building last chosen may be gone (a tree chopped down).
			Actor Building = BuildingID == null ? null : TownController.Instance.FindBuildingByID(BuildingID);
			if (Building == null)
			{
				return;
			}
			ActorBlueprint Blueprint = Building.GetBlueprint();
			AddControl("Title", new ViewLabel(Blueprint.GetTag("DisplayName", Building.Blueprint), ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, -40, -1)));

			float y = -110;
			Running = RunningJob();
			if (Running != null)
			{
				AddControl("Status", new ViewLabel(Running.Properties["Text"] + ": " + Running.TimeRemaining, ViewLabelSize.Medium, ViewControlAnchor.TopCenter, new Vector3(0, y, -1)));
				if (Running.Complete)
				{
					AddControl("CollectButton", new ViewGenericButton("Collect", 240, 100, ViewControlAnchor.TopCenter, new Vector3(0, y - 50, -1), "Command-CollectJob", string.Empty, true));
				}
				else
				{
					AddControl("StopButton", new ViewGenericButton("Stop", 240, 100, ViewControlAnchor.TopCenter, new Vector3(0, y - 50, -1), "Command-StopJob", string.Empty, true));
				}
				y -= 170;
			}

			foreach (string Key in Blueprint.Properties.Keys)
			{
				if (Key.StartsWith("Job") && Blueprint.Properties[Key].ContainsKey("ID"))
				{
					string ID = Blueprint.Properties[Key]["ID"];
					AddControl("Job:" + ID, new JobTileControl(JobController.Jobs[ID], ViewControlAnchor.TopCenter, new Vector3(0, y, -1)));
					y -= 110;
				}
			}
		}

		public override void EnterView()
		{
			Recreate();
		}

		public override void Update()
		{
			if (Running == null)
			{
				return;
			}
			// Once the job is done, Stop makes way for Collect.
			if (Running.Complete && HasChild("StopButton"))
			{
				Refresh();
				return;
			}
			(this["Status"] as ViewLabel).Text = Running.Properties["Text"] + ": " + Running.TimeRemaining;
		}

		public override bool OnCommand(string Command)
		{
			if (Command.StartsWith("JobTile:"))
			{
				string ID = Command.Split(':')[1];
				// Too little shows the "Insufficent Resources" dialog, another job here a message.
				if (JobController.CheckJobResources(ID))
				{
					bool bBusy = JobController.IsAnyJobRunningForBuilding(BuildingID);
					JobController.StartJob(ID, BuildingID);
					if (!bBusy && JobController.IsJobRunning(ID, BuildingID))
					{
						Manager.SetView(WorldmapView.BackTo);
					}
				}
				return true;
			}

			if (Command == "CollectJob")
			{
				JobController.CompleteJob(Running.JobTypeID, BuildingID);
				return true;
			}

			if (Command == "StopJob")
			{
				JobController.StopJob(Running.JobTypeID, BuildingID);
				Refresh();
				return true;
			}

			return base.OnCommand(Command);
		}
	}
}
