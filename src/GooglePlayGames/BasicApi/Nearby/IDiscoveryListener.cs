using System;

namespace GooglePlayGames.BasicApi.Nearby
{

    /// <summary>
    /// OnEndpointLost gives only the endpoint id. Keep the details from OnEndpointFound if they are
    /// needed after the endpoint is lost.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Invoked when a new Connectable Endpoint is found.
        /// </summary>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Invoked when an Endpoint disappears for whatever reason, including
        /// if the remote stops advertising, when the remote endpoint becomes
        /// unavailable.
        /// </summary>
        void OnEndpointLost(String lostEndpointId);
    }
}
