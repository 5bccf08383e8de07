/*
 * Runs the loading screen. It sets the frame rate and logging, seeds first-run unlocks and
 * currency balances, fills a progress slider over 2.5 seconds, and moves to the next scene when
 * the slider reaches 1.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingController : BaseController
{
    [SerializeField] private Slider loadingProgressSlider;

    protected override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 60;
        
        // Logging stays on only in development builds.
        Debug.unityLogger.logEnabled = Debug.isDebugBuild;
    }

    protected override void Start()
    {
        base.Start();
        
        Initialize();
        
        // The listener is added before the tween starts, so the tween's end value of 1 triggers
        // the SceneTransition.
        loadingProgressSlider.onValueChanged.AddListener(OnLoadingProgressValueChanged);
        
        loadingProgressSlider.DOValue(1f, 2.5f);
        
        StartCoroutine(PlaySound());
    }

    public IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(0.5f);
        Sound.instance.Play(Sound.Others.Loading);
    }
    
    private void Initialize()
    {
        CUtils.SetLastSessionEpoch();
        
        DoFirstTimePlayerPrefs();
        
        DoFixes();
    }
    
    void DoFirstTimePlayerPrefs()
    {
        // The initialized flag stops the starting world 1, level 1 and the currency balances from
        // overwriting saved progress on later launches.
        if (CUtils.IsGameInitialized()) return;
        
        Prefs.UnlockedWorld = 1;
        Prefs.UnlockedLevel = 1;
        
        TokenCurrencyManager.instance.SetBalance(100);

        PopsicleCurrencyManager.instance.SetBalance(3);
        
        MagnetCurrencyManager.instance.SetBalance(0);

        LollyCurrencyManager.instance.SetBalance(3); 

        CUtils.SetGameIsInitialized();
    }

    void DoFixes()
    {
    }

    private void OnLoadingProgressValueChanged(float value)
    {
        if (value == 1f)
        {
            GetComponent<SceneTransition>().PerformTransition();
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        loadingProgressSlider.onValueChanged.RemoveListener(OnLoadingProgressValueChanged);
    }
}
