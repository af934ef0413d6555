// Stand-in for the realtime networking library (Photon Unity Networking): its small shared types
// (RPC targets, the [PunRPC] mark, message info, stream, disconnect causes, server settings).
using System;

public enum PhotonTargets
{
	All,
	MasterClient
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>Who sent an RPC or an instantiation.</summary>
public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	internal PhotonMessageInfo(PhotonPlayer sender)
	{
		this.sender = sender;
	}
}

/// <summary>What an observed component sends or receives; nothing is observed between clients in this process.</summary>
public class PhotonStream
{
}

/// <summary>Why a connection broke (PunBehaviour.OnConnectionFail).</summary>
public enum DisconnectCause
{
	DisconnectByServerTimeout
}

/// <summary>Where the client connects to (plain values; this in-process client never leaves the process).</summary>
public class ServerSettings
{
	public enum HostingOption { PhotonCloud, SelfHosted }

	public HostingOption HostType = HostingOption.PhotonCloud;
	public string ServerAddress = "";
	public int ServerPort = 5055;
}
