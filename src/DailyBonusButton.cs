/*
 * One day's tile on the daily bonus screen. The manager calls it to lock the tile, to pick which
 * reward panel shows and to move the shared highlight rectangle onto it. It can also start a flash
 * that holds flashColor for half a second and then blends the background back to its starting
 * color over one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusButton : MonoBehaviour {

    public Text dayText;
    public GameObject passedDayPanel;
    public GameObject itemBonusPanel;
    public GameObject crystalsBonusPanel;
    public Color flashColor;

    /// <summary>
    /// true shows the item panel and hides the crystals panel, and false does the reverse. Nothing
    /// changes unless both panels are assigned.
    /// </summary>
    public void ActivateCharacterBonusPanel(bool _activate)
    {
        if (itemBonusPanel != null && crystalsBonusPanel != null)
        {
            itemBonusPanel.SetActive(_activate);
            crystalsBonusPanel.SetActive(!_activate);
        }
    }

    public void LockButton(bool _lock)
    {
        passedDayPanel.SetActive(_lock);
    }

    public void SetActiveSprite(RectTransform _rectTransform)
    {
        // Made the first sibling so it draws behind the tile's other children, then stretched to
        // the tile's edges with 5 units of overhang on every side.
        _rectTransform.SetParent(transform);
        _rectTransform.SetSiblingIndex(0);
        _rectTransform.anchorMin = new Vector2(0,0);
        _rectTransform.anchorMax = new Vector2(1,1);
        _rectTransform.offsetMin = new Vector2(-5, -5);
        _rectTransform.offsetMax = new Vector2(5, 5);
    }

    public void ShowFlashImage()
    {
        StartCoroutine(ShowFlashEffect());
    }

    IEnumerator ShowFlashEffect()
    {
        Image bgImage = GetComponent<Image>();
        Color startColor = bgImage.color;


        bgImage.color = flashColor;

        float currentFlashTime = 0;
        float flashTime = 0.5f; 

        while (currentFlashTime < flashTime)
        {
            currentFlashTime += Time.deltaTime;
            yield return null;
        }

        currentFlashTime = 0;
        flashTime = 1f;

        while (currentFlashTime < flashTime)
        {
            bgImage.color = Color.Lerp(flashColor, startColor, currentFlashTime / flashTime);
            currentFlashTime += Time.deltaTime;
            yield return null;
        }
        
    }

    #region coroutineStop


    private void OnDisable()
    {
        StopAllCoroutines();
    }
    #endregion
}
