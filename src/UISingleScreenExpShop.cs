/*
 * Shop overlay that sells experience-level bonuses for crystals. On first localization it stores
 * each button's price and target level as encrypted strings and wires its click handler; a
 * purchase reads those values back, spends crystals and sets experience to that level's total.
 * Buttons are hidden once the player reaches the bonus level or the bonus is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Assets.Scripts.Common;

public class UISingleScreenExpShop : UISingleScreenBase
{
    public ExpBonusButton[] expBonusButtons;
    bool expBonusInitialized = false;
    int currentLevel;
    ExpBonusButton expBonusButton;
    static UISingleScreenExpShop instance;

    public override void Localize()
    {
        base.Localize();

        InitializePanel();
        InstanceReinitializePanel();

        // The static instance is set only after localization, so ReinitializePanel does nothing
        // before this screen is first localized.
        instance = this;
    }

    public void UnlockExpBonus(int _tier)
    {
        // Tier 2 is never purchased here; its clicks only refresh button visibility.
        if (_tier != 2)
        {
            for (int i = 0; i < expBonusButtons.Length; i++)
            {
                if (expBonusButtons[i].tier == _tier)
                {
                    expBonusButton = expBonusButtons[i];
                    break;
                }
            }

            int price = Decrypt(expBonusButton.prop0);

            // Without enough crystals nothing is spent and the get-crystals screen opens instead.
            if (CrystalsManager.GetCrystalsCount() >= price)
            {
                int lvl = Decrypt(expBonusButton.prop1);

                CrystalsManager.ChangeCrystalsCount(-price);
                // Experience is set to the total for the bonus level, and the armory reselects its
                // item to reflect the change.
                CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(lvl), true);

                ArmoryManager armoryManager = ObjectFinder.GetArmorymanager();
                if (armoryManager != null)
                    armoryManager.ReselectItem();
            }
            else
                ObjectFinder.GetMenuManager().ShowGetCrystalsScreen();
        }

        InstanceReinitializePanel();
    }

    int Decrypt(string _string)
    {
        string t = B64X.Decrypt(_string, CrystalsManager.expPswd + MenuManager.MidState);
            // The first run of digits is taken, so the characters Encrypt wraps around the number
            // are ignored; a decrypted zF150@ gives 150, and text with no digits gives 0.
            Match match = Regex.Match(t, @"(\d+)");
    
            int val;
            if (match.Success)
                val = int.Parse(match.Groups[1].Value);
            else
                val = 0;

            return val;
    }

    string Encrypt(int _int)
    {
        string text = "zF" + _int.ToString() + "@"; 
        string t = B64X.Encrypt(text, CrystalsManager.expPswd + MenuManager.MidState);
        return t;
    }

    void InitializePanel()
    {
        // Runs once, since repeating it would attach duplicate click handlers and append the level
        // suffix again.
        if (expBonusInitialized)
            return;
        
        Button button = null;
        Text text;
        
        for (int i = 0; i < expBonusButtons.Length; i++)
        {
            expBonusButton = expBonusButtons[i];
            
            expBonusButton.prop0 = Encrypt(expBonusButton.price);
            expBonusButton.prop1 = Encrypt(expBonusButton.level);

            int _tmpTier = expBonusButton.tier;

            button = expBonusButton.bonusButton.GetComponent<Button>();
            button.onClick.AddListener(() => { UnlockExpBonus(_tmpTier); });

            text = expBonusButton.bonusCountText;
            // Labels show level + 1, so a bonus with level 4 appends 5 to the existing text.
            if (text != null) text.text = text.text + " " + (expBonusButton.level + 1).ToString();
            
            text = expBonusButton.priceText;
            if (text != null) text.text = expBonusButton.price.ToString();
        }
        
        expBonusInitialized = true;
    }

    void InstanceReinitializePanel()
    {
        currentLevel = ExperienceVisualizer.GetCurrentLevel();

        for (int i = 0; i < expBonusButtons.Length; i++)
        {
            expBonusButton = expBonusButtons[i];

            // A button stays visible only while it is active and the current level is below its
            // level; at level 5, a bonus with level 4 is hidden.
            bool val = (currentLevel >= expBonusButton.level) || !(expBonusButton.isActive);
            expBonusButton.bonusButton.SetActive(!val);
        }
    }

    public static void ReinitializePanel()
    {
        if (instance != null)
            instance.InstanceReinitializePanel();
    }
}

[System.Serializable]
public class ExpBonusButton
{
    public int tier;
    public int price;
    public int level;
    public string prop0;
    public string prop1;
    public GameObject bonusButton; 
    public Text bonusCountText; 
    public Text priceText;
    public bool isActive = true;
}
