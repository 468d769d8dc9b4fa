using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QualeVel.Parts;

using UnityEngine;
using QualeVel.Particles;


namespace QualeVel
{
    /// <summary>
    /// Keeps running jobs in memory, keyed by job type, and mirrors them into the "RunningJobs"
    /// preference as concatenated Seralize strings.
    /// </summary>
    class JobController
    {
        #region Public Vars
        public static Dictionary<string, Dictionary<string, string>> Jobs = null; // All Jobs available - grabbed from the ActorFactory
        public static Dictionary<string, List<JobStatus>> RunningJobs = new Dictionary<string, List<JobStatus>>();
        #endregion

        #region Startup

        /// <summary>
        /// Initialise the Job Tables.
        /// </summary>
        public static void Init()
        {
            Jobs = new Dictionary<string, Dictionary<string, string>>();

            foreach (ActorBlueprint bp in ActorFactory.Factory.Blueprints.Values)
            {
                foreach (string key in bp.Properties.Keys)
                {
                    // Only blueprint properties whose name begins with "Job" and which have an ID
                    // are registered. When two share an ID, the first one found wins.
                    if (key.StartsWith("Job") && bp.Properties[key].ContainsKey("ID") && !Jobs.ContainsKey(bp.Properties[key]["ID"]))
                    {
                        Jobs.Add(bp.Properties[key]["ID"], bp.Properties[key]);
                    }
                }
            }
            // Must run after Jobs is built, because restored jobs read their settings from it.
            InitJobs();
        }



        #endregion

        #region Updates

        /// <summary>
        /// Update method --- unused.
        /// </summary>
        public static void Update()
        {

        }
        #endregion

        #region Helpers
        /// <summary>
        /// Reset all jobs ever.
        /// </summary>
        public static void ClearJobs()
        {
            RunningJobs.Clear();
            Rules.SetPrefString("RunningJobs", string.Empty);
        }
        public static bool IsJobUpgradeComplete(string ID)
        {
            return false;
        }
        /// <summary>
        /// Gets the total amount of jobs that are running.
        /// </summary>
        public static int RunningJobsCount
        {
            get
            {
                // This counts job types that have running jobs, not single jobs.
                return RunningJobs.Keys.Count;
            }
        }
        /// <summary>
        /// Returns true if any job of this type is running.
        /// </summary>
        /// <param name="ID">The job's ID</param>
        /// <returns></returns>
        public static bool IsAnyJobRunning(string ID)
        {
            if (!RunningJobs.ContainsKey(ID))
                return false;
            return RunningJobs[ID].Count > 0;            
        }

        /// <summary>
        /// Returns true if any job is running at the given building
        /// </summary>
        /// <param name="BuildingID"></param>
        /// <returns></returns>
        public static bool IsAnyJobRunningForBuilding(string BuildingID)
        {
            foreach (string ID in RunningJobs.Keys)
            {
                for (int i = 0; i < RunningJobs[ID].Count; i++)
                {
                    if (RunningJobs[ID][i].BuildingID == BuildingID)
                        return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if the given job for the given building is running.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="BuildingID"></param>
        /// <returns></returns>
        public static bool IsJobRunning(string ID, string BuildingID)
        {
            if (!RunningJobs.ContainsKey(ID))
                return false;

            for (int i = 0; i < RunningJobs[ID].Count; i++)
            {
                if (RunningJobs[ID][i].BuildingID == BuildingID)
                    return true;

            }
            return false;            
        }

        /// <summary>
        /// Returns the JobStatus for the given running job.
        /// </summary>
        /// <param name="ID">The Job ID</param>
        /// <param name="BuildingID">The building ID the job is at.</param>
        /// <returns></returns>
        public static JobStatus GetJobStatus(string ID, string BuildingID)
        {
            if (!RunningJobs.ContainsKey(ID))
                return null;

            for (int i = 0; i < RunningJobs[ID].Count; i++)
            {
                if (RunningJobs[ID][i].BuildingID == BuildingID)
                    return RunningJobs[ID][i];
            }

            return null;
        }
        public static bool JobIsRunningAndComplete(string JobID, string BuildingID)
        {
            if (RunningJobs.ContainsKey(JobID))
            {
                for (int i = 0; i < RunningJobs[JobID].Count; i++)
                {
                    if (RunningJobs[JobID][i].BuildingID == BuildingID && RunningJobs[JobID][i].Complete)
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region Job Controls

        /// <summary>
        /// Load the jobs that are running from file and and add them to the RunningJobs list.
        /// </summary>
        public static void InitJobs()
        {
            RunningJobs.Clear();

            // Splitting on '|' leaves an empty first entry because of the leading separator. The
            // empty check below skips it.
            string[] Jobs = Rules.GetPrefString("RunningJobs").Split('|');

            foreach(string job in Jobs)
            {

                if (job != null && job != string.Empty)
                {
                    JobStatus j = new JobStatus(job);
                    
                    // Because AddJob skips records already in the preference, restoring them does
                    // not duplicate the saved string.
                    AddJob(j);
                    DebugConsole.Log("Added new job " + job);
                }            
            }
        }


        public static void UpdateJobEndtime(JobStatus Job, long Ticks)
        {
            // Takes the old serialized form before EndTime changes, so the stored record can be
            // found and replaced.
            string OldRecord = Job.Seralize;
            // A positive Ticks value moves the end time earlier, which shortens the job.
            Job.EndTime -= Ticks;
            Rules.SetPrefString("RunningJobs", Rules.GetPrefString("RunningJobs").Replace(OldRecord, Job.Seralize));
            
        }

        /// <summary>
        /// Add the given job to the list of running Jobs, and commit it to file.
        /// </summary>
        /// <param name="NewJob">The Job Object.</param>
        public static void AddJob(JobStatus NewJob)
        {
            // Same as JobTypeID. RunningJobs is keyed by type, so several buildings can share one
            // list.
            string ID = NewJob.ID.Split(':')[0];
            if (!RunningJobs.ContainsKey(ID))
                RunningJobs.Add(ID, new List<JobStatus>());
            RunningJobs[ID].Add(NewJob);

            if (!Rules.GetPrefString("RunningJobs").Contains(NewJob.Seralize))
            {
                Rules.SetPrefString("RunningJobs", Rules.GetPrefString("RunningJobs") + NewJob.Seralize);

            }
        }

        /// <summary>
        /// Remove the given Job from the list of running jobs and commit it to file.
        /// </summary>
        /// <param name="Job"></param>
        public static void RemoveJob(JobStatus Job)
        {
            if (RunningJobs.ContainsKey(Job.JobTypeID))
            {
                RunningJobs[Job.JobTypeID].Remove(Job);
                if (RunningJobs[Job.JobTypeID].Count == 0)
                    RunningJobs.Remove(Job.JobTypeID);
            }

            // Removes the record by exact text match. It relies on EndTime being unchanged since
            // the job was last written.
            Rules.SetPrefString("RunningJobs", Rules.GetPrefString("RunningJobs").Replace(Job.Seralize, string.Empty));           


        }


        /// <summary>
        /// Cost has the form "Name:Amount,Name:Amount". Balances are not checked here, so they can
        /// go negative.
        /// </summary>
        public static bool UseResources(string ID)
        {
            string Cost = Jobs[ID]["Cost"];
            // An empty cost and the one-off marker "once" are free. Any other entry without a colon
            // throws at the index below.
            if (Cost == string.Empty || Cost == "once")
                return true;

            string[] Resources = Cost.Split(',');

            foreach (string resource in Resources)
            {
                string Name = resource.Split(':')[0];
                int Value = Convert.ToInt32(resource.Split(':')[1]);

                Rules.SetResource(Name, Rules.GetResource(Name) - Value);
            }




            return true;
        }

        public static bool ReturnResources(string ID)
        {
            string Cost = Jobs[ID]["Cost"];
            if (Cost == string.Empty || Cost == "once")
                return true;

            string[] Resources = Cost.Split(',');

            foreach (string resource in Resources)
            {
                string Name = resource.Split(':')[0];
                int Value = Convert.ToInt32(resource.Split(':')[1]);

                Rules.SetResource(Name, Rules.GetResource(Name) + Value);
            }

            return true;
        }

        public static bool CheckJobResources(string ID)
        {
            if (Jobs.ContainsKey(ID))
            {
                string Cost = Jobs[ID]["Cost"];
                return Cost == "once" || Rules.CheckResources(Cost, false, false);
            }
            else
            {
                UnityEngine.Debug.LogError("Unknown job " + ID);
                return false;
            }
        }

        /// <summary>
        /// Call the JobHandler:Complete for the given Job type.
        /// </summary>
        /// <param name="ID">The Job ID.</param>
        /// <param name="BuildingID">The building the job is being complete at.</param>
        public static void CompleteJob(string ID, string BuildingID)
        {
            ViewManager.Manager.SetView("Town");
            if (RunningJobs.ContainsKey(ID))
            {
                foreach (JobStatus Status in RunningJobs[ID])
                {
                    if (Status.Complete && Status.BuildingID == BuildingID)
                    {
                        MetricsManager.LogEvent("Job:" + ID + ":Complete");
                        Dictionary<string, string> Job = Jobs[Status.JobTypeID];
                        // A Cost of "once" marks the job done for good; it costs nothing.
                        if (Job["Cost"] == "once")
                            Rules.SetPrefInt("JobDone_" + Job["ID"], 1);


                        string MethodName = Job["Handler"] + "Complete";
                        // The handler gets BuildingID, so Complete handlers must take exactly one
                        // string parameter.
                        MethodInfo mi = typeof(JobHandlers).GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        if (mi != null)
                            mi.Invoke(null, new object[] { BuildingID });
                        else
                            UnityEngine.Debug.LogWarning("No implementation for " + MethodName);   
                        // Removed only after the handler runs, so the handler still sees the job
                        // as running. Returning straight away keeps the foreach from running on a
                        // changed list.
                        RemoveJob(Status);


                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Call the JobHandler:Stop method to stop the current running job at the given location.
        /// </summary>
        /// <param name="ID">The Job ID.</param>
        /// <param name="BuildingID">The building the job is stopping at.</param>
        public static void StopJob(string ID, string BuildingID)
        {
            if (RunningJobs.ContainsKey(ID))
            {
                for (int i = 0; i < RunningJobs[ID].Count; i++)
                {
                    if (RunningJobs[ID][i].BuildingID == BuildingID)
                    {
                        MetricsManager.LogEvent("Jobs:" + ID + ":Stop");
                        Dictionary<string, string> Job = RunningJobs[ID][i].Properties;

                        string MethodName = Job["Handler"] + "Stop";
                        MethodInfo mi = typeof(JobHandlers).GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        if (mi != null)
                            mi.Invoke(null, null);
                        else
                            UnityEngine.Debug.LogWarning("No implementation for " + MethodName);   
                        JobStatus J = RunningJobs[ID][i];
                        J.Cancelled = true;
                        // Index removal is safe here only because the loop breaks right after.
                        RunningJobs[ID].RemoveAt(i);
                        if (RunningJobs[ID].Count == 0)
                            RunningJobs.Remove(ID);
                        Rules.SetPrefString("RunningJobs", Rules.GetPrefString("RunningJobs", string.Empty).Replace(J.Seralize, string.Empty));

                        // The job's cost is refunded even when a Stop handler has already refunded
                        // its own resources.
                        ReturnResources(J.JobTypeID);
                        break;
                    }
                }



            }

        }

        /// <summary>
        /// Calls the JobHandlers:Start method to create and start a new local job.
        /// </summary>
        /// <param name="ID">The Job ID</param>
        /// <param name="BuildingID">The building the job is being based from.</param>
        public static void StartJob(string ID, string BuildingID)
        {
            // Only one job at a time is allowed per building, whatever its type.
            if (IsAnyJobRunningForBuilding(BuildingID))
            {
                ViewManager.Manager.ShowDialog("You already have another job running at this building.\n\nStop or collect it to start a new one.", "Job Message");
                return;
            }

            Dictionary<string, string> Job = Jobs[ID];

            // A handler's IsAvailable, where it has one, must answer true (it may take the building's ID).
            MethodInfo Available = typeof(JobHandlers).GetMethod(Job["Handler"] + "IsAvailable", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (Available != null && !(bool)Available.Invoke(null, Available.GetParameters().Length == 1 ? new object[] { BuildingID } : null))
            {
                ViewManager.Manager.ShowDialog("This job can't be started right now.", "Job Message");
                return;
            }

            string MethodName = Job["Handler"] + "Start";
            MethodInfo mi = typeof(JobHandlers).GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            if (mi == null)
                UnityEngine.Debug.LogWarning("No implementation for " + MethodName);            
            
            // A missing Start handler counts as success. A handler returning false cancels the
            // start without any message.
            if (mi == null || (bool)mi.Invoke(null, null))
            {
                MetricsManager.LogEvent("Jobs:" + ID + ":Start");
                // A job without a Duration runs its Start handler but is never tracked, and no
                // cost is charged.
                if (Job.ContainsKey("Duration"))
                {
                    string s = Job["Duration"];
                    long EndTime = 0;
                    if (s[s.Length - 1] == 'h')
                    {
                        TimeSpan d = new TimeSpan(Convert.ToInt32(s.Substring(0, s.Length - 1)), 0, 0);
                        EndTime = DateTime.Now.Ticks + d.Ticks;
                    }
                    else if (s[s.Length - 1] == 'm')
                    {
                        TimeSpan d = new TimeSpan(0, Convert.ToInt32(s.Substring(0, s.Length - 1)), 0);
                        EndTime = DateTime.Now.Ticks + d.Ticks;
                    }
                    else if (s[s.Length - 1] == 's')
                    {
                        TimeSpan d = new TimeSpan(0, 0, Convert.ToInt32(s.Substring(0, s.Length - 1)));
                        EndTime = DateTime.Now.Ticks + d.Ticks;
                    }
                    else
                        return;
                    JobStatus NewJob = new JobStatus();
                    NewJob.ID = ID + ":" + Guid.NewGuid();
                    NewJob.BuildingID = BuildingID;
                    NewJob.EndTime = EndTime;
                    AddJob(NewJob);
                    // The cost is charged only after the job is stored. Resources are not checked
                    // here; callers use CheckJobResources first.
                    UseResources(NewJob.JobTypeID);

                }
            }    
        }

        #endregion
    }
}
