/*
 * Tracks one timed job. ID is the job type and a unique suffix joined by a colon, EndTime is the
 * finish instant in DateTime.Now ticks, and BuildingID is where the job runs. Seralize writes
 * "|ID:EndTime:BuildingID", and the string constructor reads one such record back once the caller
 * has split off the leading bar. Properties looks up the job's table by the type part of ID, and
 * the timing properties compare EndTime with the current clock each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QualeVel
{
    public class JobStatus
    {

        #region Inits

        public JobStatus()
        {
        }

        /// <summary>
        /// Generate a new Job Object from a serialized string.
        /// </summary>
        /// <param name="s">Serialized string</param>
        public JobStatus(string s)
        {
            // Expects four colon-separated fields: "Farm:abc:638000:B7" gives ID "Farm:abc",
            // EndTime 638000 and BuildingID "B7"; any text after a fourth colon is dropped.
            string[] Fields = s.Split(':');
            ID = Fields[0] + ":" + Fields[1];
            EndTime = Convert.ToInt64(Fields[2]);
            BuildingID = Fields[3];
        }
        
        #endregion


        #region Variables
        public QualeVel.Parts.JobProgressBar ProgressBar = null;
        public bool Cancelled = false;        
        public string ID = null;
        public string BuildingID = null;
        public long EndTime = 0;
        #endregion

        #region Properties

        public Dictionary<string, string> Properties
        {
            get
            {
                return JobController.Jobs[JobTypeID];
            }
        }

        public long Duration
        {
            get
            {
                // The last character picks the unit: "2h" gives 2 hours, or 72,000,000,000 ticks;
                // any other last character gives 0.
                string s = Properties["Duration"];

                if (s[s.Length - 1] == 'h')
                {
                    return new TimeSpan(Convert.ToInt32(s.Substring(0, s.Length - 1)), 0, 0).Ticks;
                }
                else if (s[s.Length - 1] == 'm')
                {
                    return new TimeSpan(0, Convert.ToInt32(s.Substring(0, s.Length - 1)), 0).Ticks;
                }
                else if (s[s.Length - 1] == 's')
                {
                    return new TimeSpan(0, 0, Convert.ToInt32(s.Substring(0, s.Length - 1))).Ticks;
                }
                else
                    return 0;
            }
        }

        public float PercentComplete
        {
            get
            {
                // Gives the elapsed share of the duration: for "10m" with 4 minutes left, 1 - 4/10
                // = 0.6; past EndTime the value exceeds 1.
                return 1 - (float)(new DateTime(EndTime) - DateTime.Now).Ticks / Duration;
            }
        }

        public double HoursLeft
        {
            get
            {
                return (new DateTime(this.EndTime) - DateTime.Now).TotalHours;
            }
        }

        public string JobTypeID
        {
            get
            {
                return ID.Split(':')[0];
            }
        }

        public bool Complete
        {
            get
            {
                // True from EndTime onward, which is the point where TimeRemaining switches to its
                // "Job Complete!" text.
                return (EndTime - DateTime.Now.Ticks) <= 0;
            }
        }

        public string TimeRemaining
        {
            get
            {
                long DeltaTicks = EndTime - DateTime.Now.Ticks;

                if (DeltaTicks <= 0)
                    return "Job Complete!";
                else
                {
                    TimeSpan Delta = new TimeSpan(DeltaTicks);
                    string s;
                    // Whole days count in the hours, so 26 hours left reads as "26 hours".
                    if ((int)Delta.TotalHours > 0)
                        s = string.Format("{0} hour{1} {2} minute{3}", (int)Delta.TotalHours, (int)Delta.TotalHours != 1 ? "s" : string.Empty, Delta.Minutes, Delta.Minutes != 1 ? "s" : string.Empty);
                    else
                        s = string.Format("{0} minute{1} {2} second{3}", Delta.Minutes, Delta.Minutes != 1 ? "s" : string.Empty, Delta.Seconds, Delta.Seconds != 1 ? "s" : string.Empty);
                   
                    return s;
                }
            }
        }

        public string Seralize
        {
            get
            {
                // The leading bar lets records be appended to one pref string and then found or
                // removed by exact text match.
                return "|" + ID + ":" + EndTime.ToString() + ":" + BuildingID;
            }
        }

        #endregion
    }
}
