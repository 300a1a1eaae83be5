/*
 * Pairs a username with an endpoint address in a small value type; the setters are private, so
 * outside code fills them only through CreateNew.
 */
namespace ProjectSandGame.Connections
{
    /// <summary>
    /// <para>Summary description for Client.</para>
    /// </summary>
    public struct Client
    {
        public string Username { get; private set; }

        public string EndpointAddress { get; private set; }

        public static Client CreateNew (string Username, string EndpointAddress)
        {
            return new Client { Username = Username, EndpointAddress = EndpointAddress };
        }
    }
}
