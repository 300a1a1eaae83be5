using System.ServiceModel;

namespace ProjectSandGame.Connections {
    /// <summary>
    /// Channel to another player's connection service: the contract plus Open
    /// </summary>
    public interface IConnectionServiceProxy : IConnectionService, ICommunicationObject {
    }
}
