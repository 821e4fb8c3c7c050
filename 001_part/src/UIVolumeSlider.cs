/*
 * Ties a slider to one exposed AudioMixer parameter. The value is saved in PlayerPrefs under the
 * same name as the parameter and reapplied at start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

[RequireComponent( typeof( Slider ) )]
public class UIVolumeSlider : MonoBehaviour
{
    public AudioMixer audioMixer;
    public string volumeName;

    private Slider slider;

    void Awake()
    {
        slider = GetComponent<Slider>();
    }

    void Start()
    {
        Refresh();
    }

    /// <summary>
    /// The value is stored first, and Refresh then reads it back, so the slider, the prefs and the
    /// mixer always end up the same.
    /// </summary>
    public void SetVolume( float value )
    {
        PlayerPrefs.SetFloat( volumeName, value );
        Refresh();
    }

    void Refresh()
    {
        // Defaults to 0 when nothing is saved. The value goes to the mixer unchanged, in that
        // parameter's units.
        float volume = PlayerPrefs.GetFloat( volumeName, 0f );
        slider.value = volume;
        audioMixer.SetFloat( volumeName, volume );
    }
}
