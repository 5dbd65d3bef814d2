/*
 * A horizontally paged level-select menu that moves between pages 1 and totalPages. Drags or calls
 * to NextPage and PreviousPage slide the pages RectTransform in 450-unit steps using the
 * DoTransition coroutine. The coroutineIsRunning flag blocks any new move until the slide ends.
 * SetArrowColors dims an arrow at either end. FindAndRemoveLocks walks a hierarchy and unlocks
 * buttons whose level number is in DataController.controller.unlockedLevels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelMenuController : EventTrigger
{
    private int currentPage = 1;
    private int totalPages = 5;

    private bool transition = false;
    private Vector2 nextPagePosition;
    
    public RectTransform pages;
    public GameObject leftArrow;
    public GameObject rightArrow;

    private bool coroutineIsRunning;

    void Start()
    {
    }

    public override void OnDrag(PointerEventData data)
    {
        // Every drag event with sideways movement asks for a page change; those that arrive during
        // a slide are dropped by the running flag.
        if (data.delta.x < 0) //Scrolling action LEFT
        {
            NextPage();
        }
        if (data.delta.x > 0) //Scrolling R
        {
            PreviousPage();
        }
    }

    public void NextPage()
    {


        if (currentPage + 1 <= totalPages)
        {

            if (!coroutineIsRunning)
            {
                Vector2 currentPosition = pages.anchoredPosition;
                // Target x for page n is -(n - 1) * 450, computed before the increment: going from
                // page 1 targets -450.
                nextPagePosition = new Vector2(-currentPage * 450, currentPosition.y); //spacing 450

                currentPage++;

                coroutineIsRunning = true;
                StartCoroutine(DoTransition(nextPagePosition));

                SetArrowColors();
            }


        }

    }

    public void PreviousPage()
    {
        if ((currentPage - 1) > 0)
        {
            if (!coroutineIsRunning)
            {

                Vector2 currentPosition = pages.anchoredPosition;

                currentPage--;
                // Uses the same formula after the decrement: going back to page 1 targets 0.
                nextPagePosition = new Vector2(-(currentPage - 1) * 450, currentPosition.y);

                coroutineIsRunning = true;
                StartCoroutine(DoTransition(nextPagePosition));

                SetArrowColors();
            }
        }

    }


    void SetArrowColors()
    {
        Image leftImage = leftArrow.GetComponent<Image>();
        Image rightImage = rightArrow.GetComponent<Image>();

        Color32 left = leftImage.color;
        Color32 right = rightImage.color;


        if (currentPage == 1)
        {
            // Alpha 80 dims the arrow at the first or last page, and 220 shows it as usable.
            left.a = 80;
        }
        else
        {
            left.a = 220;
        }

        if (currentPage == totalPages)
        {
            right.a = 80;
        }
        else
        {
            right.a = 220;
        }

        leftImage.color = left;
        rightImage.color = right;

    }

    public void FindAndRemoveLocks(Transform t)
    {
        LevelButtonController shown = t.GetComponent<LevelButtonController>();

        if(shown != null)
        {
            if (DataController.controller.unlockedLevels.Contains(shown.levelNumber))
            {
                shown.DoUnlock();
            }
        }
        

        // Recurses depth-first through every descendant.
        for (int i = 0; i < t.childCount; i++)
        {
            FindAndRemoveLocks(t.GetChild(i));
        }
    }

    IEnumerator DoTransition(Vector2 nextPosition)
    {
        while (Mathf.Abs(nextPosition.x - pages.anchoredPosition.x) > 0.1f)
        {
            // Each frame moves 20% of the remaining distance, so the slide eases out; once within
            // 0.1 it snaps exactly.
            pages.anchoredPosition = Vector2.Lerp(pages.anchoredPosition, nextPosition, 0.2f);

            yield return null;
        }
        pages.anchoredPosition = nextPosition;
        coroutineIsRunning = false; //So we can scroll again
    }

    void Update()
    {

    }
}
