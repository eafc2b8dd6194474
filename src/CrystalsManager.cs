/*
 * Keeps the player's crystal and experience totals in PlayerPrefs. Each total is stored as a
 * prefixed number string passed through B64X.Encrypt, and is read back by decrypting it and taking
 * the first run of digits. A singleton, found in the scene or instantiated from a prefab, sits
 * behind static wrappers that callers use. findElements runs on enable or through Initialise: it
 * migrates an older crystals entry, seeds missing entries with zero and fills the UI text.
 * Experience writes are capped and forwarded to ExperienceVisualizer, and cloud data carries only
 * a level float.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class CrystalsManager : MonoBehaviour
{

	private static CrystalsManager _instance;

    public delegate void ChangeCrystalsCountEvent(int count);
	/// <summary>
	/// Raised with the change amount, not the new total, and only when the change was applied.
	/// </summary>
	public static event ChangeCrystalsCountEvent OnChangeCrystalsCount;

    string ppCKey  = "networkPingStats";
    string ppEKey = "networkDnsStats"; 

    public static string ccPswd = "a2{lz]Y@Q=";

    public static string expPswd = "2#!k6AF@";

    private int crystalsCount;
    private int experienceCount;
    private Text crystalsText;
    int maxExp;
    private string tempStr;


	private void OnEnable(){findElements();}

	private void findElements()
	{
        crystalsText = ObjectFinder.CrystalCountText();

        // Migration runs before the missing-key checks so the migrated value is not replaced by
        // the zero seed.
        CheckLegacy();

        if(!PlayerPrefs.HasKey(ppCKey))
        {
            InstanceSetCrystalsCount(0);
        }

        if(!PlayerPrefs.HasKey(ppEKey))
        {
            InstanceSetExperienceCount(0, true);
        }

        crystalsCount = InstanceGetCrystalsCount();
        
        if (crystalsText != null)
            crystalsText.text = crystalsCount.ToString();
        
	}

	//Change crystals count
	public void InstanceChangeCrystalsCount(int changeCount)
	{
        crystalsCount = InstanceGetCrystalsCount();

		// A change that would go below zero is dropped: with 5 crystals, -8 leaves 5, shows
		// nothing and raises no event. The text is still refreshed below.
		if (crystalsCount + changeCount >= 0)
		{
			crystalsCount = crystalsCount + changeCount;
			InstanceSetCrystalsCount(crystalsCount);
            // A change of zero takes the else branch and shows a MinusCrystal notification reading
            // "0".
            if(changeCount > 0)
            {NotificationsManager.ShowNotification(NotificationsManager.NotificationType.PlusCrystal, "+" + changeCount);}
            else
            {NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MinusCrystal, changeCount.ToString());}
			if(OnChangeCrystalsCount != null)
			{
				OnChangeCrystalsCount(changeCount);
			}
        }
			
        if (crystalsText != null)
            crystalsText.text = crystalsCount.ToString();
		
	}

    public void InstanceChangeExperienceCount(int changeCount)
    {
        maxExp = ExperienceVisualizer.maxExperience;
        experienceCount = InstanceGetExperienceCount();

        if (experienceCount + changeCount >= 0)
        {
            experienceCount = experienceCount + changeCount;
            if (maxExp > 0)
            {
                // Capping applies only when maxExp is positive: with max 100, stored 95 and +20
                // gives 100.
                experienceCount = experienceCount > maxExp ? maxExp : experienceCount;
            }
            InstanceSetExperienceCount(experienceCount);
        }
    }


    //Get crystals count
    public int InstanceGetCrystalsCount()
    {
        // The key includes MenuManager.MidState, so a value reads back correctly only with the
        // same MidState it was written under.
        tempStr = Assets.Scripts.Common.B64X.Decrypt(PlayerPrefs.GetString(ppCKey), ccPswd + MenuManager.MidState);
        return ReadString(tempStr);      
    }

    public int InstanceGetExperienceCount()
    {            
        tempStr = Assets.Scripts.Common.B64X.Decrypt(PlayerPrefs.GetString(ppEKey), expPswd + MenuManager.EndState);
        return ReadString(tempStr);     
    }

    public void InstanceSetCrystalsCount(int _count)
    {
        tempStr = Assets.Scripts.Common.B64X.Encrypt(MakeString(_count), ccPswd + MenuManager.MidState);
        PlayerPrefs.SetString(ppCKey, tempStr);
        PlayerPrefs.Save();        
    }


    /// <summary>
    /// Returns the first digit run as an int, or 0 when there is none or the entry is empty after
    /// decrypting. A run beyond int range makes int.Parse throw.
    /// </summary>
    private int ReadString(string stringVal)
    {
        Match match = Regex.Match(stringVal, @"(\d+)");
        if (match.Success)
        {
            return int.Parse(match.Groups[1].Value);
        }
        return 0;
    }

    private string MakeString(int count)
    {
        return "DxtgfQybF:" + count;
    }

    /// <summary>
    /// _localData only reaches ExperienceVisualizer; cloud restores pass false.
    /// </summary>
    public void InstanceSetExperienceCount(int _count, bool _localData = true)
    {
        maxExp = ExperienceVisualizer.maxExperience;

        if (maxExp > 0)
        {
            _count = _count > maxExp ? maxExp : _count;
        }

        tempStr = Assets.Scripts.Common.B64X.Encrypt(MakeString(_count), expPswd + MenuManager.EndState);
        PlayerPrefs.SetString(ppEKey, tempStr);
        PlayerPrefs.Save();
        ExperienceVisualizer.UpdateExperienceVisualisation(_count, _localData);
    }

    public static CrystalsManager instance
	{
		get 
		{
			// Uses the cached instance first, then any scene instance, then a copy of the
			// "CrystalsManager" resource prefab kept across scene loads.
			if (_instance == null)
			{
				_instance = (CrystalsManager)FindObjectOfType(typeof(CrystalsManager));
				
				if (_instance == null)
				{
                    GameObject g_temp = Instantiate(Resources.Load<GameObject>("CrystalsManager"));
					_instance = g_temp.GetComponent<CrystalsManager> ();
					g_temp.name = "(singleton) "+ typeof(CrystalsManager).ToString();
					DontDestroyOnLoad(g_temp);
				}
			}
			return _instance;
		}
	}

    private void CheckLegacy()
    {
        if (PlayerPrefs.HasKey("CrystalsCountEncrypted"))
        {
            Debug.Log("Old value spotted. Re-write");
            // The old entry was encrypted with ccPswd alone, without MidState.
            int legacyValue = ReadString(Assets.Scripts.Common.B64X.Decrypt(PlayerPrefs.GetString("CrystalsCountEncrypted"), ccPswd));

            // Legacy totals above 1,000,000 are reset to 0 rather than carried over.
            legacyValue = legacyValue > 1000000 ? 0 : legacyValue;
            
            InstanceSetCrystalsCount(legacyValue);
            
            // Deleting the old key makes the migration run only once.
            PlayerPrefs.DeleteKey("CrystalsCountEncrypted");
            PlayerPrefs.Save();
        }
    }

    #region Cloud start

    private void InstanceReadCloudData(string _clodData)
    {
        float data = 0;
        try
        {
            // Input that float.Parse rejects counts as level 0.
            data = float.Parse(_clodData);
        }
        catch (System.Exception)
        {
            data = 0;
        }

        Debug.Log("PGS loaded level data loadedLevelProp: " + data);

        float localLevelF = ExperienceVisualizer.GetLevelFloat();

        // Cloud data is applied only when its level is strictly higher than the local one. It is
        // then converted back to an experience count.
        if (data > localLevelF)
        {
            int cloudCount = ExperienceVisualizer.GetExpCount(data);
            InstanceSetExperienceCount(cloudCount , false);

        }
    }
    #endregion Cloud end

    public static void Initialise()
	{
		instance.findElements();
    }

	public static void ChangeCrystalsCount(int count)
	{
		instance.InstanceChangeCrystalsCount(count);
	}

	public static int GetCrystalsCount()
	{
		return instance.InstanceGetCrystalsCount();
	}

    public static void ChangeExperienceCount(int count)
    {
        instance.InstanceChangeExperienceCount(count);
    }

    public static void SetExperienceCount(int _count, bool _localData =true)
    {
        instance.InstanceSetExperienceCount(_count, _localData);
    }

    public static int GetExperienceCount()
    {
        return instance.InstanceGetExperienceCount();
    }

    public static string CreateCloudData()
    {
        // Only the level is sent; crystals are not included in cloud data.
        return ExperienceVisualizer.GetLevelFloat().ToString();
    }


    public static void ReadCloudData(string _data) { instance.InstanceReadCloudData(_data); }
}
