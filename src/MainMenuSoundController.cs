/*
 * Connects the effects and music volume sliders and their mute buttons to the AudioManager
 * singleton. Start loads the current volumes into the sliders. Each slider handler shows or hides
 * its muted icon, remembers the last non-zero volume and forwards the value to AudioManager. The
 * buttons only move the slider, to zero to mute or back to the remembered value to unmute, so the
 * icon and volume changes arrive through the slider handlers. Settings are saved on slider release
 * and on each button click.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSoundController : MonoBehaviour
{
    [SerializeField]
    private GameObject _sfxMuted;

    [SerializeField]
    private GameObject _musicMuted;

    [SerializeField]
    private UnityEngine.UI.Button _effectsButton;

    [SerializeField]
    private UnityEngine.UI.Button _musicButton;

    [SerializeField]
    private Slider _effectsVolumeSlider;

    [SerializeField]
    private Slider _musicVolumeSlider;

    private float _effectVolumeBeforeMute;
    private float _musicVolumeBeforeMute;

    private void Start()
    {
        float musicVolume = JellySingletonHolder<AudioManager>.Instance.MusicVolume;
        float audioVolume = JellySingletonHolder<AudioManager>.Instance.AudioVolume;

        // When the stored volume is already zero, the restore point falls back to the default, so
        // unmuting does not restore silence. For example, MusicVolume 0 with a default of 0.5
        // gives a slider at 0 that unmutes to 0.5.
        _musicVolumeBeforeMute = musicVolume > 0f
            ? musicVolume
            : JellySingletonHolder<AudioManager>.Instance.DefaultMusicVolume;

        _effectVolumeBeforeMute = audioVolume > 0f
            ? audioVolume
            : JellySingletonHolder<AudioManager>.Instance.DefaultAudioVolume;

        _musicVolumeSlider.value = musicVolume;
        _effectsVolumeSlider.value = audioVolume;
    }

    public void OnEfectsVolumeSliderValueChanged(float value)
    {
        // The muted icon's active state doubles as the mute flag that OnEffectsButtonClicked
        // reads.
        _sfxMuted.SetActive(value == 0);
        // Only positive values update the restore point. Dragging 0.7, then 0.3, then 0 leaves 0.3
        // to restore on unmute.
        if (value > 0)
        {
            _effectVolumeBeforeMute = value;
        }
        JellySingletonHolder<AudioManager>.Instance.SetAudioVolume(value);
    }

    public void OnMusicVolumeSliderValueChanged(float value)
    {
        _musicMuted.SetActive(value == 0);

        if (value > 0)
        {
            _musicVolumeBeforeMute = value;
        }

        JellySingletonHolder<AudioManager>.Instance.SetMusicVolume(value);
    }

    public void OnEffectsSliderReleased()
    {
        // Saving happens once per drag here, not on every value change.
        SaveManager.SavePlayerPrefs();
    }

    public void OnMusicSliderReleased()
    {
        SaveManager.SavePlayerPrefs();
    }

    public void OnEffectsButtonClicked()
    {
        if (_sfxMuted.activeSelf) /*Unmute*/
        {
            _effectsVolumeSlider.value = _effectVolumeBeforeMute;
        }
        else /*Mute*/
        {
            MuteEffects();
        }
        SaveManager.SavePlayerPrefs();
    }

    public void OnMusicButtonClicked()
    {
        if (_musicMuted.activeSelf) /*Unmute*/
        {
            _musicVolumeSlider.value = _musicVolumeBeforeMute;
        }
        else /*Mute*/
        {
            MuteMusic();
        }
        SaveManager.SavePlayerPrefs();
    }

    private void MuteEffects()
    {
        // The current value is captured before zeroing. The zero that follows reaches the slider
        // handler, which skips the restore update because the value is not positive.
        _effectVolumeBeforeMute = _effectsVolumeSlider.value;
        _effectsVolumeSlider.value = 0f;
    }

    private void MuteMusic()
    {
        _musicVolumeBeforeMute = _musicVolumeSlider.value;
        _musicVolumeSlider.value = 0f;
    }
}
