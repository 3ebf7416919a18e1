/*
 * Network-serializable record of one player's lobby state: client id, chosen body, ready flag,
 * name, player id and team. NetworkSerialize reads or writes the fields in a fixed order that
 * every peer must share. Equals compares all six fields, so entries compare by value.
 */
using System;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine;

public partial struct PlayerData : IEquatable<PlayerData>, INetworkSerializable
{
    public ulong clientId;
    public int bodyId;
    public bool isReady;
    public FixedString64Bytes playerName;
    public FixedString64Bytes playerId;
    public Team playerTeam;

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        serializer.SerializeValue(ref clientId);
        serializer.SerializeValue(ref bodyId);
        serializer.SerializeValue(ref isReady);
        serializer.SerializeValue(ref playerName);
        serializer.SerializeValue(ref playerId);
        serializer.SerializeValue(ref playerTeam);
    }

    public bool Equals(PlayerData other)
    {
        return clientId == other.clientId && bodyId == other.bodyId && isReady == other.isReady &&
            playerName == other.playerName && playerId == other.playerId && playerTeam == other.playerTeam;
    }
}
