/*
 * Reacts to arena events to change the scene's look. Each block of ten waves selects an ArenaInfo
 * whose animator trigger, pistol cubemap and name are applied, and the list wraps around. After a
 * major boss it fades a black overlay out and back in, and on a critical hit it shakes a transform
 * if screen shake is enabled. Start subscribes to Arena's events, so they must already exist from
 * Arena.Awake.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArenaBackground : MonoBehaviour
{

    [Serializable]
    public class ArenaInfo
    {
        public string triggerName;
        public string name;
        public Cubemap cubemap;
        public Sprite thumbnail;
    }
    
    public ArenaInfo[] arenaInfos;
    public Material pistolMaterial;
    public Text textArenaName;
    public Image blackOverlay;
    public Transform shakeTransform;

    private IEnumerator shakeIt;
    private Animator animator;
    
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start ()
    {
        Arena.onNextArena.AddListener(OnArenaChanged);
        Arena.onPrevArena.AddListener(OnArenaChanged);
        Arena.onMajorBossDestroyed.AddListener(OnMajorBossDestroyed);
        
        ClickerPistol.onCriticalHit.AddListener(OnCriticalHit);
        OnArenaChanged();
    }
    
    void OnArenaChanged()
    {
        // Example: waves 1–10 map to entry 0 and wave 11 to entry 1. With three entries, wave 31
        // wraps back to entry 0.
        int curIndex = Mathf.FloorToInt((Arena.GetCurArenaIndex() - 1) / 10.0f);
        curIndex %= arenaInfos.Length;
        
        animator.SetTrigger(arenaInfos[curIndex].triggerName);
        pistolMaterial.SetTexture("_CubeMap", arenaInfos[curIndex].cubemap);
        textArenaName.text = arenaInfos[curIndex].name;
    }

    void OnMajorBossDestroyed()
    {
        StartCoroutine(FadeOutIn());
    }

    /// <summary>
    /// Fades to black over 1.5 seconds, holds until 4 seconds have passed, fades back over 1.5
    /// seconds, then disables the overlay.
    /// </summary>
    IEnumerator FadeOutIn()
    {
        blackOverlay.enabled = true;
        blackOverlay.CrossFadeColor(new Color(0,0,0,1), 1.5f, true, false);
        yield return new WaitForSeconds(4f);
        blackOverlay.CrossFadeColor(new Color(1,1,1,1), 1.5f, true, false);
        yield return new WaitForSeconds(1.5f);
        blackOverlay.enabled = false;
    }
    
    void OnCriticalHit()
    {
        if (!Settings.GetToggleValue(Settings.Setting_Toggle.ScreenShake)) return;
        
        // A new critical hit restarts the shake from full strength instead of stacking a second
        // coroutine on the same transform.
        if (shakeIt != null)
        {
            StopCoroutine(shakeIt);
            shakeIt = null;
        }

        shakeIt = ShakeIt(0.5f);
        StartCoroutine(shakeIt);
    }

    IEnumerator ShakeIt(float duration)
    {
        float progress = 1;
        float startTime = Time.time;
        float endTime = startTime + duration;

        // Progress falls from 1 to 0 over the duration, and squaring it makes the noise offset,
        // scaled up to 20, die out quickly. The position is reset at the end.
        while (progress > 0)
        {
            float noiseX = Simplex.Noise(Time.time * 10, 0, 0) - 0.5f;
            float noiseY = Simplex.Noise(0, Time.time * 10, 0) - 0.5f;
            
            float fadeout = progress * progress;
            shakeTransform.localPosition = new Vector3(noiseX, noiseY, 0) * fadeout * 20;
            
            yield return 0;
            progress = (endTime - Time.time) / duration;
        }

        shakeTransform.localPosition = Vector3.zero;
    }
}
