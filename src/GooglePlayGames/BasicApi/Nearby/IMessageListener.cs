/*
 * Receives data from a remote endpoint, with a reliability flag, and notice of its disconnection.
 */
using System;

namespace GooglePlayGames.BasicApi.Nearby
{

    public interface IMessageListener
    {
        void OnMessageReceived(String remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected(String remoteEndpointId);
    }
}
