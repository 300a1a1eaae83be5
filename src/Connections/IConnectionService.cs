using System.ServiceModel;

namespace ProjectSandGame.Connections {
    /// <summary>
    /// Contract used by the players to talk with each other
    /// </summary>
    [ServiceContract(Namespace = "ProjectSand")]
    public interface IConnectionService {
        /// <summary>
        /// Sends a text message
        /// </summary>
        /// <param name="message">The message to send</param>
        [OperationContract(IsOneWay = true)]
        void SendMessage(string message);

        /// <summary>
        /// Asks the host to join its game
        /// </summary>
        /// <param name="username">Name of the asking user</param>
        /// <param name="endpointAddress">Address the asking user can be reached at</param>
        [OperationContract(IsOneWay = true)]
        void HelloCanIJoin(string username, string endpointAddress);

        /// <summary>
        /// Answers a join request
        /// </summary>
        /// <param name="granted">Whether the join was granted</param>
        [OperationContract(IsOneWay = true)]
        void Confirmation(bool granted);
    }
}
