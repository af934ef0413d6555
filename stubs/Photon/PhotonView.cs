// Stand-in for the realtime networking library (Photon Unity Networking): PhotonView, the network identity of
// a GameObject (view id, owner, instantiation data) through which RPCs are called.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	static readonly Dictionary<Type, List<MethodInfo>> rpcMethodsByType = new Dictionary<Type, List<MethodInfo>>();

	// Network state, never copied by a plain engine Instantiate.
	[NonSerialized] bool isSetUp;
	[NonSerialized] int id;
	[NonSerialized] PhotonPlayer ownerPlayer;
	[NonSerialized] object[] data;

	/// <summary>Set by PhotonNetwork.Instantiate on every view of the new object.</summary>
	internal void SetUp(int viewId, PhotonPlayer owner, object[] instantiationData)
	{
		isSetUp = true;
		id = viewId;
		ownerPlayer = owner;
		data = instantiationData;
	}

	// While PhotonNetwork.Instantiate builds a clone, its Awake calls already see the owner and data.
	PhotonNetwork.Instantiation Pending
	{
		get { return isSetUp ? null : PhotonNetwork.pendingInstantiation; }
	}

	public int viewID
	{
		get { return Pending != null ? Pending.firstViewId : id; }
	}

	/// <summary>The owning player; null for a scene object (placed in the scene or made by InstantiateSceneObject).</summary>
	public PhotonPlayer owner
	{
		get { return Pending != null ? Pending.owner : ownerPlayer; }
	}

	/// <summary>The local player owns it; scene objects belong to the master client.</summary>
	public bool isMine
	{
		get
		{
			PhotonPlayer o = owner;
			return o != null ? o == PhotonNetwork.player : PhotonNetwork.isMasterClient;
		}
	}

	public object[] instantiationData
	{
		get { return Pending != null ? Pending.data : data; }
	}

	/// <summary>
	/// Calls every [PunRPC] method of that name on this GameObject's behaviours on the clients the target names.
	/// Only the local client runs in this process: All runs here at once, and so does MasterClient (the local
	/// player is the master client).
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogWarning("PhotonView.RPC " + methodName + ": not in a room, nothing is sent.");
			return;
		}

		if (target == PhotonTargets.All || PhotonNetwork.isMasterClient)
		{
			ExecuteRpc(methodName, parameters);
		}
	}

	/// <summary>Calls the RPC on one player's client: it runs here when that player is the local one.</summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogWarning("PhotonView.RPC " + methodName + ": not in a room, nothing is sent.");
			return;
		}

		if (targetPlayer != null && targetPlayer == PhotonNetwork.player)
		{
			ExecuteRpc(methodName, parameters);
		}
	}

	void ExecuteRpc(string methodName, object[] parameters)
	{
		if (parameters == null)
		{
			parameters = new object[0];
		}

		PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player);
		bool found = false;

		foreach (UnityEngine.MonoBehaviour behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
			{
				if (method.Name != methodName)
				{
					continue;
				}

				ParameterInfo[] declared = method.GetParameters();
				object[] args;

				if (declared.Length == parameters.Length)
				{
					args = parameters;
				}
				else if (declared.Length == parameters.Length + 1 && declared[declared.Length - 1].ParameterType == typeof(PhotonMessageInfo))
				{
					args = new object[parameters.Length + 1];
					Array.Copy(parameters, args, parameters.Length);
					args[parameters.Length] = info;
				}
				else
				{
					continue;
				}

				found = true;

				try
				{
					method.Invoke(behaviour, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		if (!found)
		{
			Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method \"" + methodName + "\" takes " + parameters.Length + " parameter(s) on " + gameObject.name + ".");
		}
	}

	static List<MethodInfo> RpcMethods(Type type)
	{
		List<MethodInfo> methods;

		if (rpcMethodsByType.TryGetValue(type, out methods))
		{
			return methods;
		}

		methods = new List<MethodInfo>();

		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.IsDefined(typeof(PunRPC), true) && !methods.Exists(m => m.GetBaseDefinition() == method.GetBaseDefinition()))
				{
					methods.Add(method);
				}
			}
		}

		rpcMethodsByType[type] = methods;
		return methods;
	}
}
