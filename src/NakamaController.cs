/*
 * On Awake, creates a Nakama service client and a sync service bound to the scene's
 * SimpleSQLManager, and disposes both at application quit.
 */
using SimpleSQL;
using UnityEngine;

public class NakamaController : MonoBehaviour
{
    NakamaServiceClient serviceClient;
    NakamaSyncService syncService;

    void Awake()
    {
        serviceClient = new NakamaServiceClient();
        syncService = new NakamaSyncService(FindObjectOfType<SimpleSQLManager>());
    }

    void OnApplicationQuit()
    {
        serviceClient.Dispose();
        syncService.Dispose();
    }
}
