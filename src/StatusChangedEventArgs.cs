namespace MOSSControls {
	#region class StatusChangedEventArgs

	/// <summary>
	/// class reflecting Eventargs used to send status changes
	/// </summary>
	public class StatusChangedEventArgs : SiteExplorerEventArgs {
		string _Status;
		bool _ApplicationDoEvents;

		/// <summary>
		/// standard constructor. Should not be used without parameters
		/// </summary>
		protected StatusChangedEventArgs() {
			// A bool field starts out false, so each constructor sets it to true to give the
			// documented default.
			_ApplicationDoEvents = true;
		}
		/// <summary>
		/// Parameterized constructor using the SiteUrl
		/// </summary>
		/// <param name="SiteUrl">Current site url</param>
		/// <param name="Status">current status of the site scan</param>
		public StatusChangedEventArgs(string SiteUrl, string Status)
			: base(SiteUrl) {
			_Status = Status;
			_ApplicationDoEvents = true;
		}

		/// <summary>
		/// Constructor with Site Url, status and execution data
		/// </summary>
		/// <param name="SiteUrl"></param>
		/// <param name="Status"></param>
		/// <param name="Data"></param>
		public StatusChangedEventArgs(string SiteUrl, string Status, ExecutionData Data)
			: this(SiteUrl, Status) {
			_Status = Status;
			// The execution data is kept on the base SiteExplorerEventArgs, not on this class.
			base.ExecutionData = Data;
		}

		/// <summary>
		/// Holds the value of the part of the site scanning process.
		/// </summary>
		public string Status {
			get {
				return _Status;
			}
			set {
				_Status = value;
			}
		}

		/// <summary>
		/// Flag if the application should use Application.DoEvents after that status change. Default=True
		/// </summary>
		public bool EnableApplicationDoEvents {
			get {
				return _ApplicationDoEvents;
			}
			set {
				_ApplicationDoEvents = value;
			}
		}
	}
	#endregion
}
