/*
 * Holds a start and an end time and derives the elapsed time, plus a short text for it whose unit
 * is chosen by its size.
 */
using System;

namespace MOSSControls
{
    public class ExecutionData
    {
        public ExecutionData()
        {
        }

        public ExecutionData(
            DateTime StartTime,
            DateTime EndTime)
        {
            this.startTime = StartTime;
            this.endTime = EndTime;
        }

        private DateTime startTime;

        public DateTime StartTime
        {
          get { return startTime; }
          set { startTime = value; }
        }

        private DateTime endTime;

        public DateTime EndTime
        {
          get { return endTime; }
          set { endTime = value; }
        }

        /// <summary>
        /// End minus start, which is negative when EndTime is earlier than StartTime.
        /// </summary>
        public TimeSpan Duration
        {
            get { return this.endTime.Subtract(this.startTime); }
        }

        public string DurationString
        {
            get 
            {
                TimeSpan ts = this.Duration;

                string durationText = String.Empty;

                // Formats with "N", so the culture's digit grouping and default decimals apply.
                // With two decimals, 900 s gives "15.00m" and 0.25 s gives "250.00ms", since it
                // truncates to 0 whole seconds. Both 42.5 s and exactly 600 s take the seconds
                // branch, giving "42.50s" and "600.00s".
                if (ts.TotalSeconds > 600)
                    durationText = String.Format("{0}m", ts.TotalMinutes.ToString("N"));
                else if ((int)ts.TotalSeconds == 0)
                    durationText = String.Format("{0}ms", ts.TotalMilliseconds.ToString("N"));
                else
                    durationText = String.Format("{0}s", ts.TotalSeconds.ToString("N"));

                return durationText;                
            }
        }
    }
}
