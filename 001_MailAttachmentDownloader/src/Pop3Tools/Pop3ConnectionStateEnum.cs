namespace Pop3Tools
{
    /// <summary>
    /// The POP3 connection state defines the current state in the POP3 protocol that the client is in.
    /// </summary>
    public enum Pop3ConnectionStateEnum
    {
        /// <summary>
        /// Not even connected.
        /// </summary>
        None = 0,
        /// <summary>
        /// No physical connection open to POP3 server.
        /// </summary>
        Disconnected = 1,
        /// <summary>
        /// User is currently logging in to the POP3 server.
        /// </summary>
        Authorization = 2,
        /// <summary>
        /// User is logged in to the POP3 server.
        /// </summary>
        Connected = 3,
        /// <summary>
        /// Closed.
        /// </summary>
        Closed = 4
    }
}
