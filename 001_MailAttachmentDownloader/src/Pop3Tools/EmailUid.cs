namespace Pop3Tools
{
	// Simple struct for holding relations between EmailId (position) and Uid on Pop3-server
	public struct EmailUid
	{
		/// <summary>
		/// Position of the message in the current POP3 session, which can change between sessions.
		/// </summary>
		public int EmailId;
		public string Uid;

		public EmailUid(int EmailId, string Uid)
		{
			this.EmailId = EmailId;
			this.Uid = Uid;
		}
	}
}
