/*
 * A plain holder for a job's schedule: begin and end numbers, an interval, begin and end hour,
 * minute and second, a scheduler type and two display-only strings. No value is checked for range,
 * and anything the constructor doesn't set starts at its type default.
 */
using System.ComponentModel;

namespace MOSSControls
{
    public class HelperContainerJobDefinition
    {
        public HelperContainerJobDefinition()
        {
        }

        /// <summary>
        /// Sets only Begin and End. Interval and the hour, minute and second fields stay 0, and the
        /// strings stay null.
        /// </summary>
        public HelperContainerJobDefinition(int begin, int end)
        {
            this.begin = begin;
            this.end = end;
        }

        private int begin;

        public int Begin
        {
          get { return this.begin; }
          set { this.begin = value; }
        }

        private int end;

        public int End
        {
          get { return this.end; }
          set { this.end = value; }
        }

        private int interval;

        public int Interval
        {
          get { return this.interval; }
          set { this.interval = value; }
        }

        private int beginHour;

        public int BeginHour
        {
          get { return this.beginHour; }
          set { this.beginHour = value; }
        }

        private int beginMinute;

        public int BeginMinute
        {
          get { return this.beginMinute; }
          set { this.beginMinute = value; }
        }

        private int beginSecond;

        public int BeginSecond
        {
          get { return this.beginSecond; }
          set { this.beginSecond = value; }
        }

        private int endHour;

        public int EndHour
        {
          get { return this.endHour; }
          set { this.endHour = value; }
        }

        private int endMinute;

        public int EndMinute
        {
          get { return this.endMinute; }
          set { this.endMinute = value; }
        }

        private int endSecond;

        public int EndSecond
        {
          get { return this.endSecond; }
          set { this.endSecond = value; }
        }

        private string lastRun;

        /// <summary>
        /// ReadOnly(true) makes a PropertyGrid show LastRun without allowing it to be edited; code
        /// can still set it.
        /// </summary>
        [ReadOnly(true)]
        public string LastRun
        {
          get { return this.lastRun; }
          set { this.lastRun = value; }
        }

        private string assemblyQualifiedName;

        /// <summary>
        /// Like LastRun, this is shown in a PropertyGrid as read-only but stays settable from code.
        /// </summary>
        [ReadOnly(true)]
        public string AssemblyQualifiedName
        {
          get { return this.assemblyQualifiedName; }
          set { this.assemblyQualifiedName = value; }
        }

        /// <summary>
        /// Minute is the first member, so it has value 0.
        /// </summary>
        public enum JobSchedulerTypeEnum
        {
            Minute,
            Hourly,
            Daily,
            Weekly,
            Monthly,
            Yearly,
        }

        /// <summary>
        /// Left unset, the type is Minute, the enum's zero value.
        /// </summary>
        private JobSchedulerTypeEnum schedulerType;

        public JobSchedulerTypeEnum SchedulerType
        {
          get { return this.schedulerType; }
          set { this.schedulerType = value; }
        }
    }
}
