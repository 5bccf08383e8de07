using System;
using UnityEngine;

// Must wake before NakamaController, which subscribes to OnConnectionStatusChanged.
public class ConnectionChecker : MonoBehaviour
{
    public static ConnectionChecker instance;
    public event Action<InternetReachabilityVerifier.Status> OnConnectionStatusChanged;
    InternetReachabilityVerifier verifier;

    void Awake()
    {
        instance = this;
        verifier = GetComponent<InternetReachabilityVerifier>();
        verifier.statusChangedDelegate += StatusChanged;
    }

    void StatusChanged(InternetReachabilityVerifier.Status status)
    {
        if (OnConnectionStatusChanged != null)
            OnConnectionStatusChanged(status);
    }

    public bool IsNetVerified()
    {
        return verifier.status == InternetReachabilityVerifier.Status.NetVerified;
    }
}
