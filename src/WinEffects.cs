/*
 * After each merge, checks whether only one tile group remains. If so, it raises FinalMergeEvent,
 * plays the final sound, enables the effects camera and the collected particle systems, waits
 * duration seconds, then raises GameWonEvent.
 */
using System.Collections;
using UnityEngine;

public class WinEffects : MonoBehaviour
{
    [SerializeField] private AudioClip audioAfterFinalMerge;
    [SerializeField] private Camera effectsCamera;

    private ParticleSystem[] particles;
    [SerializeField] private float duration = 4f;

    private void Awake()
    {
        // Collected once in Awake, so particle systems added later are not played.
        this.particles = GetComponentsInChildren<ParticleSystem>();
        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
    }

    private void CheckWinCondition()
    {
        if (Singleton<BoardController>.Instance.TileGroups.Count == 1)
        {
            StartCoroutine(WinCoroutine());
        }
    }

    private IEnumerator WinCoroutine()
    {
        Singleton<EventManager>.Instance.Invoke(new FinalMergeEvent());

        AudioController.PlaySound(this.audioAfterFinalMerge);

        this.effectsCamera.enabled = true;
        this.PlayEffects();

        // With the default of 4, GameWonEvent follows the final merge by four seconds.
        yield return new WaitForSeconds(this.duration);

        Singleton<EventManager>.Instance.Invoke(new GameWonEvent());
    }

    private void PlayEffects()
    {
        foreach(var particle in this.particles)
        {
            particle.Play();
        }
    }

    private void OnTileGroupMerged(TileGroupMergedEvent e)
    {
        this.CheckWinCondition();
    }
}
