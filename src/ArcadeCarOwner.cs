/*
 * Networked component holding a synchronized uuid, a flow-manager reference and a done flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class ArcadeCarOwner : NetworkBehaviour
{
    [SyncVar]
    public string uuid;

    public GameFlowManager gameFlowManager;

    public bool done;
}
