using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD button of a special weapon: shows its ammo, its cooldown as an emptying image and a short
/// error sign on a refused shot. The first number in the object's name binds it to the special of
/// the same number.
/// </summary>
public class WeaponSpecialButtonHelper : MonoBehaviour
{
    public Text ammoText;
    public Image cooldownImage;
    public GameObject errorSign;
    public float errorTime = 0.5f;

    private int myNum;
    private Coroutine cooldownCor;

    public int GetMyNum()
    {
        if (myNum == 0)
        {
            Match myMatch = Regex.Match(transform.name, @"(\d+)");
            if (myMatch.Success)
            {
                myNum = int.Parse(myMatch.Groups[1].Value);
            }
        }
        return myNum;
    }

    public void SetText(string text)
    {
        ammoText.text = text;
    }

    public void VisualiseCooldown(float seconds)
    {
        ResetCooldown();
        cooldownCor = StartCoroutine(CooldownCor(seconds));
    }

    public void ResetCooldown()
    {
        if (cooldownCor != null)
        {
            StopCoroutine(cooldownCor);
        }
        cooldownImage.fillAmount = 0f;
    }

    public void VisualiseError()
    {
        StartCoroutine(ErrorCor());
    }

    private IEnumerator CooldownCor(float seconds)
    {
        float time = 0f;
        while (time < seconds)
        {
            cooldownImage.fillAmount = 1f - time / seconds;
            time += Time.deltaTime;
            yield return null;
        }
        cooldownImage.fillAmount = 0f;
    }

    private IEnumerator ErrorCor()
    {
        errorSign.SetActive(true);
        yield return new WaitForSeconds(errorTime);
        errorSign.SetActive(false);
    }
}
