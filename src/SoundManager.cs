/*
 * Plays one-shot sounds through an AudioSource added in Awake, loading each clip per call from
 * Audio/<enum name> or Audio/Card/<card id>.
 */
using UnityEngine;

/// <summary>
/// 音效: 界面音效和每张卡牌自己的声音, 资源在 Audio/ 下。
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySound(Audio_Type_Enum type)
    {
        audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/" + type));
    }

    public void PlaySound(int cardId)
    {
        audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/Card/" + cardId));
    }
}
