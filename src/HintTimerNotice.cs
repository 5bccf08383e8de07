using UnityEngine;

// Shows its notice (a hint suggestion) after `seconds` without a checked word.
public class HintTimerNotice : MonoBehaviour
{
    public float seconds = 30f;
    public GameObject notice;

    public static HintTimerNotice instance;

    float idle;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Reset();
    }

    void Update()
    {
        idle += Time.deltaTime;
        if (idle >= seconds && !notice.activeSelf)
        {
            notice.SetActive(true);
        }
    }

    public void Reset()
    {
        idle = 0f;
        notice.SetActive(false);
    }
}
