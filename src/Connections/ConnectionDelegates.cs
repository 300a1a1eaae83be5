namespace ProjectSandGame.Connections {
    /// <summary>
    /// Raised when a client has been received
    /// </summary>
    public delegate void ClientReceivedEventHandler(ClientEventArgs e);

    /// <summary>
    /// Raised when a confirmation has been received
    /// </summary>
    public delegate void ConfirmationReceivedEventHandler(ConfirmationEventArgs e);

    /// <summary>
    /// Raised when a text message has been received
    /// </summary>
    public delegate void MessageReceivedEventHandler(StringMessageEventArgs e);

    /// <summary>
    /// Raised when peers have been resolved
    /// </summary>
    public delegate void ResolvedPeersEventHandler(PeerNameRecordCollectionEventArgs e);
}
