/*
 * Keeps the global audio volume in step with a slider. It also lets the player switch sandbox mode
 * on the persistent MenuController once every level is unlocked, updating the button label and an
 * info line to match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// Volume settings and sandbox mode toggle
public class SettingsController : MonoBehaviour
{
    public Slider volumeSlider;
    public Text sandboxModeText;
    public GameObject infoText;

    private void Start()
    {
        // Set slider value to audio listener master value (initially set to 1)
        volumeSlider.value = AudioListener.volume;
    }

    // Set volume to slider value
    public void SetVolume()
    {
    	// AudioListener.volume applies to all audio in every scene, in the range 0 to 1.
    	AudioListener.volume = volumeSlider.value;
    }

    // Toggle sandbox mode (for adding blocks in level editor)
    public void ToggleSandboxMode()
    {
        // Allowed only when the unlocked level count reaches GameController.totalLevels; otherwise
        // the info text is shown with whatever message it already holds.
        if (DataController.controller.unlockedLevels.Count >= GameController.totalLevels)
        {
            MenuController.menu.sandboxMode = !MenuController.menu.sandboxMode;
            if (MenuController.menu.sandboxMode)
            {
                sandboxModeText.text = "Deactivate Sandbox Mode!";
                if (!infoText.activeSelf)
                {
                    infoText.SetActive(true);
                }
                infoText.GetComponent<Text>().text = "Leaderboards deactivated for sandbox mode.";
            }
            else
            {
                infoText.SetActive(false);
                sandboxModeText.text = "Activate Sandbox Mode!";
            }
        }
        else
        {
            if (!infoText.activeSelf)
            {
                infoText.SetActive(true);
            }
        }
    }

    private void Update()
    {
    }
}
