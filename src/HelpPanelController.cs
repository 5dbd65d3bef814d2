using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a level's help text. Entry n - 1 of levelHelpTexts holds level n's text; a level without
/// a text leaves the panel closed.
/// </summary>
public class HelpPanelController : MonoBehaviour
{
    public GameObject panel;
    public Text helpText;
    public List<string> levelHelpTexts;

    public bool PanelIsOpen()
    {
        return panel.activeSelf;
    }

    public void ClosePanel()
    {
        panel.SetActive(false);
    }

    public void OpenPanelWithText(int levelNumber)
    {
        if (levelNumber > 0 && levelNumber <= levelHelpTexts.Count && levelHelpTexts[levelNumber - 1] != string.Empty)
        {
            helpText.text = levelHelpTexts[levelNumber - 1];
            panel.SetActive(true);
        }
    }
}
