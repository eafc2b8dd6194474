/*
 * A button that toggles drones between defensive and offensive mode. The mode lives in a static
 * flag that each Awake resets to defensive. Each toggle swaps the icon, pushes the mode to the
 * local player's drones and restarts a half-second fade of flashImage. The static _instance lets
 * SwitchDroneModeRemote press the button from elsewhere, but only while it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DroneModeControl : MonoBehaviour {

    public Image modeImage;
    public Image flashImage;

    public Sprite defenciveSprite;
    public Sprite offenciveSprite;

    public static bool defenciveMode = true;

    public static DroneModeControl _instance;

    private Ai ai;
    private ulong myPlayerId;
    private Coroutine buttonFlashCor;

    public static bool DefenceMode
    {
        get { return defenciveMode; }
    }

    private void Awake()
    {
        defenciveMode = true;
        modeImage.sprite = defenciveMode ? defenciveSprite : offenciveSprite;
        _instance = this;
        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => { SwitchDroneMode(); });
    }

    public void SwitchDroneMode()
    {
        defenciveMode = !defenciveMode;
        modeImage.sprite = defenciveMode ? defenciveSprite : offenciveSprite;
        SetDroneMode(defenciveMode);

        // Stopping the earlier flash first keeps two coroutines from writing the alpha at once.
        if(buttonFlashCor != null)
        {
            StopCoroutine(buttonFlashCor);
        }
        buttonFlashCor = StartCoroutine(ShowFlashEffect());
    }

    private void SetDroneMode(bool mode)
    {
        myPlayerId = ObjectFinder.GetPlayerSpawner().MyOwnerId;

        // Only characters owned by this player, with nonzero scPower and an active, enabled Ai,
        // receive the mode.
        foreach (SearchableCharacter scIter in CharacterStats.searhableCharacters)
        {
            if (scIter.scPlayerId != myPlayerId)
            {
                continue;
            }
            if (scIter.scPower == 0)
            {
                continue;
            }
            ai = scIter.GetComponent<Ai>();
            if (ai.isActiveAndEnabled)
            {
                ai.SetDroneMode(mode);
            }
        }
    }

    IEnumerator ShowFlashEffect()
    {
        flashImage.gameObject.SetActive(true);
        CanvasGroup canvasGroup = flashImage.GetComponent<CanvasGroup>();
        float currentFlashTime = 0;
        float flashTime = 0.5f;

        while (currentFlashTime < flashTime)
        {
            // Alpha falls linearly from 1 to 0, so at 0.25 seconds it is 0.5.
            canvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;
            currentFlashTime += Time.deltaTime;                
            yield return null;
        }

        flashImage.gameObject.SetActive(false);
    }

    #region coroutineStop
    private void OnEnable()
    {
        _instance = this;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // A stopped coroutine never reaches its own SetActive(false), so the flash is hidden here.
        flashImage.gameObject.SetActive(false);
        _instance = null;
    }
    #endregion

    public static void SwitchDroneModeRemote()
    {
        if (_instance != null)
        {
            _instance.SwitchDroneMode();
        }
    }

}
