/*
 * A level-select button whose level number is read from its GameObject name, and which takes the
 * unlocked or locked look according to DataController.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour {

    public int levelNumber;
    private Image image;
    private Color32 baseColor;
    private Color32 unlockedColor;

    private void Awake()
    {
        unlockedColor = new Color32(255, 255, 255, 255);
        baseColor = new Color32(255, 206, 223, 255);
    }

    private void Start()
    {
        // Takes the first run of digits in the name ("Level12" gives 12). A name with no digits
        // makes int.Parse fail.
        levelNumber = int.Parse(Regex.Match(gameObject.name, @"\d+").Value);
        image = GetComponent<Image>();
    }

    public void DoUnlock()
    {
        // The second child is the lock icon. It is only ever switched off here.
        GameObject lockObj = transform.GetChild(1).gameObject;
        if (!DataController.controller.LevelLocked(levelNumber))
        {
            lockObj.SetActive(false);
            image.color = unlockedColor;
        }
        else
        {
            image.color = baseColor;
        }
    }

    private void Update()
    {
    }
}
