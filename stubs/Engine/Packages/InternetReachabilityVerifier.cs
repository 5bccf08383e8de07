// Stand-in for Internet Reachability Verifier (Asset Store): GETs customMethodURL every few seconds; NetVerified on a 2xx, Offline otherwise.
using System;
using System.Net.Http;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }

    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
    public string customMethodURL;
    public float recheckSeconds = 5f;
    public Status status = Status.PendingVerification;
    public event Action<Status> statusChangedDelegate;
    bool checking;
    float lastCheck = float.NegativeInfinity;

    void Update()
    {
        if (checking || Time.unscaledTime - lastCheck < recheckSeconds) return;
        lastCheck = Time.unscaledTime;
        Check();
    }

    async void Check()
    {
        checking = true;
        bool ok;
        try
        {
            using (var resp = await http.GetAsync(customMethodURL)) ok = resp.IsSuccessStatusCode;
        }
        catch (Exception) { ok = false; }
        checking = false;
        // Only NetVerified or Offline here, judged by status code alone; the asset also checks the
        // reply's content and can report Error or Mismatch.
        var s = ok ? Status.NetVerified : Status.Offline;
        if (this == null || s == status) return;
        status = s;
        statusChangedDelegate?.Invoke(s);
    }
}
