/*
 * Each time the object is enabled, waits 0.2 seconds and then asks MenuController.menu to flash
 * its new button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuButtonFlasher : MonoBehaviour {
    public MainMenuButtonFlasher() {

    }

	void Start ()
    {
    }

    void OnEnable()
    {
        StartCoroutine(DoWaitAndEnable());
    }


    IEnumerator DoWaitAndEnable()
    {
        yield return new WaitForSeconds(0.2f);

        MenuController.menu.FlashNewButton();
    }

	void Update ()
    {
	}
}
