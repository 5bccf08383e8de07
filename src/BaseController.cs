using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseController : MonoBehaviour
{
    protected string sceneName;

    protected virtual void Awake()
    {
        sceneName = SceneManager.GetActiveScene().name;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
