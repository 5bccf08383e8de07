/*
 * Plays one-shot clips on a single AudioSource, choosing each clip by casting the enum member to
 * an index into the matching clip array.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public enum Others
    {
        TokenIncrease, RewardedAdThankYou, TickingTimer, WordFoundIncorrect, WordFoundExtra, WordFoundCorrect,
        WordFoundAlready, PopupOpen, ComplimentShow, Loading, CrosswordSceneOpen, LevelCompleteOpen,
        Hint1Activated, SingleTileLetterReveal, Selector1
    }

    public enum Button { Default }

    public AudioSource audioSource;
    // One clip per enum member, in the enum's order.
    public AudioClip[] othersClips;
    public AudioClip[] buttonClips;

    public static Sound instance;

    void Awake()
    {
        instance = this;
    }

    public void Play(Others clip, float volume = 1f)
    {
        // othersClips must hold at least as many clips as Others has members: Selector1, the
        // fifteenth member, reads othersClips[14].
        audioSource.PlayOneShot(othersClips[(int)clip], volume);
    }

    public void PlayButton(Button b = Button.Default)
    {
        audioSource.PlayOneShot(buttonClips[(int)b]);
    }
}
