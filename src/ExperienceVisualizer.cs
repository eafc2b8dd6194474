/*
 * Turns the player's experience count, read from CrystalsManager, into a level, a progress bar,
 * rank text and rank sprites. It also plays a bonus pop-up when experience grows. Levels come from
 * a cumulative threshold table that GenerateExpTable builds from a start amount and a growth
 * factor stored in PlayerPrefs. When those constants change, the player's fractional level is
 * carried over to the new table. All callers go through the static methods, which reach the scene
 * instance via the lazy `instance` getter. That getter runs FindComponents the first time, so the
 * table exists before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
 
public class ExperienceVisualizer : MonoBehaviour
{
    public Sprite[] rankSprites;
    public Image rankImage1;
    public Image rankImage2;
    public Slider expSlider;
	public Text xpText;
	public Text rankText1;
	public Text rankText2;
    public Text expBonusText;

    private int currentExperince;

    /// <summary>
    /// Stays -1 until FindComponents computes the real zero-based level.
    /// </summary>
    private int currentLevel = -1;
    /// <summary>
    /// Both constants are overwritten by GenerateExpTable before the table is built.
    /// </summary>
    private int startLevelExp = 5000;
    private float levelRiseSpeed = 1.08f;
    /// <summary>
    /// Total experience at the last table entry. Counts above it are capped to it, which pins the
    /// level at maxLevel-1.
    /// </summary>
    public static int maxExperience;

    private float bonusExperiance;
    private float currentLevelExperinceStart;
    private float currentLevelExperinceEnd;
    private float currentLevelExperinceCount;

    private float effectShowTime;
    private float effectMaxShowTime = 1.5f;
    private float bonusAccumulated;

    public Color flashEfectColor;
    private Color startSliderColor;
    private Image sliderImage;

    public static int maxLevel = 40;
    private int newLevel;
    
    /// <summary>
    /// Entry i holds the cumulative experience needed to finish zero-based level i, so the list is
    /// ascending and holds maxLevel entries.
    /// </summary>
    [SerializeField]
    private List<int> levelsTable = new List<int>(); //Generate in run time

    private bool componentsFound;

    public static ExperienceVisualizer _instance;

    Coroutine expEffectCoroutine;
    GameObject expEffectGameObject;

    /// <summary>
    /// Set while ExpVisCoroutine runs, so new bonuses add to the pop-up already shown instead of
    /// starting a second coroutine.
    /// </summary>
    bool effectCorRunning;

    Animator expEffectAnimator;

    Sprite rankSprite;

    
    /// <summary>
    /// Runs setup if no static call has already done it through the instance getter.
    /// </summary>
    void Start()
    { 
        if (!componentsFound) {
            FindComponents();
        }
    }
	
    public int CurrentLevel{
        get {
            return currentLevel;
        }
    }
	
    /// <summary>
    /// One-time setup. The table must be built before maxExperience and the level are read from it,
    /// because both index into levelsTable.
    /// </summary>
    private void FindComponents(){
        if (componentsFound) {
            return;
        }
        GenerateExpTable(maxLevel);
        //Experience Effect Object
        if (expBonusText != null){
            expEffectGameObject = expBonusText.transform.parent.gameObject;
            expEffectGameObject.SetActive(false);
            expEffectAnimator = expEffectGameObject.GetComponent<Animator>();
        }
        
        maxExperience = levelsTable[maxLevel-1];
 
        currentExperince = CrystalsManager.GetExperienceCount();
        currentExperince = (currentExperince > maxExperience)? maxExperience : currentExperince;
        currentLevel = GetLevelInstance();
        UpdateVisualisation(true); // Initial values setup
        // Set after UpdateVisualisation. The instance getter has already assigned _instance, so
        // static calls made during setup still reach this object, and show nothing until here.
        componentsFound = true;
        if (expSlider != null){
            sliderImage = expSlider.GetComponentInChildren<Image>();
            startSliderColor = sliderImage.color;
        }
    }
	
    /// <summary>
    /// Rebuilds levelsTable from the stored constants. If the previous constants are flagged as
    /// changed, it first builds a table from them to measure the player's fractional level, then
    /// rewrites the experience count so the same level and progress hold under the new table.
    /// </summary>
    private void GenerateExpTable(int _levelCap)
    {
        string valueString;
        bool parsedSuccessfull;

        //Get previous progr constants
        float levFloat = 0f;
        float newLevFloat = 0;
        int contentVal = 0;
        float riseVal = 0f;
        // The previous constants are read and decoded the same way as the current ones, and each
        // falls back to its RemoteSettingsManager default when parsing fails.
        if (PlayerPrefs.GetInt(RemoteSettingsManager.levSettingsUpdatedK, 0) == 1)
        {
            valueString = PlayerPrefs.GetString(RemoteSettingsManager.prevProgrConstCountK);
            valueString = Assets.Scripts.Common.B64X.Decrypt(valueString, CrystalsManager.expPswd);
            parsedSuccessfull = int.TryParse(valueString, out startLevelExp);
            if (!parsedSuccessfull) { startLevelExp = RemoteSettingsManager.defaultStartExpCount; }

            valueString = PlayerPrefs.GetString(RemoteSettingsManager.prevProgrConstSpeedK);
            valueString = Assets.Scripts.Common.B64X.Decrypt(valueString, CrystalsManager.expPswd);
            parsedSuccessfull = float.TryParse(valueString, out levelRiseSpeed);
            if (!parsedSuccessfull) { levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed; }

            Debug.Log("ExperienceVisualizer: Building TEMP EXP table. StartXP: " + startLevelExp + " Rise Speed: " + levelRiseSpeed);
            contentVal = 0;
            riseVal = 0f;
            levelsTable.Clear();
            for (int i = 0; i < _levelCap; i++)
            {
                // Each level costs the previous cost times the factor, and entries are running
                // sums truncated to int. With start 5000 and factor 1.08 the costs are 5000, 5400,
                // 5832, giving entries 5000, 10400, 16232.
                riseVal = (i == 0) ? startLevelExp : riseVal * levelRiseSpeed;
                contentVal += (int)riseVal;
                levelsTable.Add(contentVal);
            }
            levFloat = GetLevelFloat();
            Debug.Log("ExperienceVisualizer:  tempLevFloat " + levFloat);
            //clean cloud data setting flag
            PlayerPrefs.SetInt(RemoteSettingsManager.levSettingsUpdatedK, 0);
            PlayerPrefs.Save();            
        }

        // Missing keys and failed parses both fall back to the RemoteSettingsManager defaults.
        if (PlayerPrefs.HasKey(RemoteSettingsManager.progrConstCountK))
        {
            valueString = PlayerPrefs.GetString(RemoteSettingsManager.progrConstCountK);
            valueString = Assets.Scripts.Common.B64X.Decrypt(valueString, CrystalsManager.expPswd);
            parsedSuccessfull = int.TryParse(valueString, out startLevelExp);
            if (!parsedSuccessfull) { startLevelExp = RemoteSettingsManager.defaultStartExpCount; }
        }
        else
        {
            startLevelExp = RemoteSettingsManager.defaultStartExpCount;
        }
        if (PlayerPrefs.HasKey(RemoteSettingsManager.progrConstSpeedK))
        {
            valueString = PlayerPrefs.GetString(RemoteSettingsManager.progrConstSpeedK);
            valueString = Assets.Scripts.Common.B64X.Decrypt(valueString, CrystalsManager.expPswd);
            parsedSuccessfull = float.TryParse(valueString, out levelRiseSpeed);
            if (!parsedSuccessfull) { levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed; }
        }
        else
        {
            levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed;
        }

        Debug.Log("ExperienceVisualizer: Building EXP table. StartXP: " + startLevelExp + " Rise Speed: " + levelRiseSpeed);
        levelsTable.Clear();
        contentVal = 0;
        riseVal = 0f;

        //Build new table
        for (int i = 0; i < _levelCap; i++)
        {
            riseVal = (i==0)? startLevelExp : riseVal * levelRiseSpeed;
            contentVal += (int)riseVal;
            levelsTable.Add(contentVal);
            
        }

        //Check if level value changed
        if (levFloat>0)
        {
            // levFloat stays 0 when no migration ran, so this comparison only happens right after
            // one.
            newLevFloat = GetLevelFloat();
            Debug.Log("ExperienceVisualizer: Check updated level value: Old value " + levFloat + " New value: " + newLevFloat);
            if (levFloat != newLevFloat)
            {
                // Converts the old fractional level into an experience count on the new table. For
                // example, 1.5 becomes the midpoint of level 1 and is stored without the
                // local-data flag.
                int expCount = GetExpCount(levFloat);
                CrystalsManager.SetExperienceCount(expCount, false);
            }
        }
     }
    
    /// <summary>
    /// Levels past the end of the sprite array reuse the last sprite.
    /// </summary>
    private Sprite GetLevelSpriteInstance(int _level)
    {
        if (rankSprites.Length > _level)
            return rankSprites[_level];
        else
            return rankSprites[rankSprites.Length-1];
    }
 
    /// <summary>
    /// Returns the index of the first threshold above the capped count. With entries 5000, 10400,
    /// 16232, an experience of 10400 gives 2. A count equal to the cap matches nothing and gives
    /// maxLevel-1.
    /// </summary>
    private int GetLevelInstance()
    {
        int exp = CrystalsManager.GetExperienceCount();
        exp = (exp > maxExperience) ? maxExperience : exp;
        for (int i = 0; i < levelsTable.Count; i++)
        {
            if (exp < levelsTable[i])
            { 
                return i;
            }        
        }
        return maxLevel-1;
    }

    /// <summary>
    /// Returns the zero-based level plus progress through it, rounded to three decimals. For
    /// example, 7700 experience on entries 5000 and 10400 gives 1 + 2700/5400 = 1.5. Any count at
    /// or above the cap returns maxLevel itself.
    /// </summary>
    private float GetLevelFloatInstance()
    {
        int exp = CrystalsManager.GetExperienceCount();
        maxExperience = levelsTable[maxLevel - 1];
        // If over cap return max LEV
        if (exp >= maxExperience)
        {
            exp = maxExperience;
            return (float)maxLevel;
        }

        int resExp1, resExp2, startExp;
        for (int i = 0; i < levelsTable.Count; i++)
        {
            if (exp < levelsTable[i])
            {
                resExp2 = levelsTable[i]; //Level cap experience end
                resExp1 = (i > 0) ? levelsTable[i - 1] : 0; //Level start experience count
                float f = (float)(exp - resExp1) / (float)(resExp2 - resExp1);
                f = (Mathf.Round(f * 1000f)) / 1000f;
                f = (float)i + f;
                f = Mathf.Clamp(f, 0f, (float)maxLevel);
                return f;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Inverse of GetLevelFloatInstance: 1.5 becomes 5000 + 0.5 × 5400 = 7700. An input of maxLevel
    /// is clamped to the last level with progress 1.0, which gives the table's final entry.
    /// </summary>
    private int GetExpCountInstance(float _levProp)
    {
        _levProp = Mathf.Clamp(_levProp, 0f, (float)maxLevel);
        // This local hides the currentLevel field, so the displayed level is not changed here. The
        // experience start and end fields are overwritten, though.
        int currentLevel = Mathf.FloorToInt(_levProp);
        currentLevel = Mathf.Clamp(currentLevel, 0, maxLevel-1);
        float levProg = _levProp - (float)currentLevel;
        currentLevelExperinceStart = (currentLevel > 0) ? levelsTable[currentLevel - 1] : 0;
        currentLevelExperinceEnd = levelsTable[currentLevel];
        int levExpCount = (int)((currentLevelExperinceEnd - currentLevelExperinceStart) * levProg);
        int expAccumed = (int) currentLevelExperinceStart + levExpCount;
        expAccumed = Mathf.Clamp(expAccumed, 0, GetMaxExpCountInstance());
        return expAccumed;
    }

    /// <summary>
    /// Builds the table if it is empty, then returns its last, largest entry.
    /// </summary>
    private int GetMaxExpCountInstance()
    {
        if(levelsTable.Count == 0) {
            GenerateExpTable(maxLevel);
        }
        currentLevelExperinceEnd = levelsTable[levelsTable.Count - 1];
        return (int)currentLevelExperinceEnd;
    }

    /// <summary>
    /// Does nothing before setup finishes. After that, it shows the new count and, on a level
    /// change, also refreshes the rank display, shows a one-based level notification and asks the
    /// PlayerSpawner to update its score counter.
    /// </summary>
    private void UpdateExperienceVisualisationInstance(int _currentExperience, bool _localData = true)
    {
        // The count saved by GenerateExpTable during setup is shown by FindComponents itself.
        if (!componentsFound)
            return;
        // The bonus is the gain over the last count shown, taken before capping. A decrease gives
        // a negative value, which triggers no pop-up.
        bonusExperiance = _currentExperience - currentExperince;
        currentExperince = _currentExperience;
        currentExperince = (currentExperince > maxExperience) ? maxExperience : currentExperince;
        newLevel = GetLevelInstance();
        if (newLevel != currentLevel){
            currentLevel = newLevel;
            UpdateVisualisation(true, bonusExperiance);
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.NewLevel, (currentLevel+1).ToString());
            PlayerSpawner playerSpawner = ObjectFinder.GetPlayerSpawner(); 
            if(playerSpawner!= null){
                playerSpawner.RequestScoreCpunterUpdate();
            }
            // Only calls passing _localData true start a cloud synchronise.
            if (_localData) {
                GooglePGSHelper.CloudSynchronise(false);
            }
            
        }
        else{
            UpdateVisualisation(false, bonusExperiance);
        }
    }

    /// <summary>
    /// With _updateLevel it sets the slider to the level's absolute experience range and refreshes
    /// rank texts and sprites. The label and slider value are refreshed on every call, and a
    /// positive bonus starts or extends the pop-up.
    /// </summary>
    private void UpdateVisualisation(bool _updateLevel, float _bonus =0f)
    {
        if (_updateLevel)
        {
            currentLevelExperinceStart = (currentLevel > 0) ? levelsTable[currentLevel - 1] : 0;
            currentLevelExperinceEnd = levelsTable[currentLevel];
            currentLevelExperinceCount = currentLevelExperinceEnd - currentLevelExperinceStart;
            currentExperince = CrystalsManager.GetExperienceCount();
            if (expSlider != null){
		        expSlider.minValue = currentLevelExperinceStart;
		        expSlider.maxValue = currentLevelExperinceEnd;
		    }
	        if (rankText1 != null){
		        rankText1.text = (currentLevel+1).ToString();
	        }
	        if (rankText2 != null){
                rankText2.text = (currentLevel + 1).ToString();
	        }

            rankSprite = GetLevelSpriteInstance(currentLevel);
            if (rankImage1 != null){
		        rankImage1.sprite = rankSprite;
	        }
	        if (rankImage2 != null){
	            rankImage2.sprite = rankSprite;
	        }   
        }

		//upadte labels
		if(xpText != null){
			currentLevelExperinceStart = (currentLevel > 0) ? levelsTable[currentLevel - 1] : 0;
            currentLevelExperinceEnd = levelsTable[currentLevel];
            currentLevelExperinceCount = currentLevelExperinceEnd - currentLevelExperinceStart;
            currentExperince = CrystalsManager.GetExperienceCount();
			// Shows progress within the level, for example "2700/5400" for 7700 experience on
			// entries 5000 and 10400.
			xpText.text = (int)(currentExperince-currentLevelExperinceStart) +"/"+ (int)currentLevelExperinceCount;
		}
		if (expSlider != null){
			expSlider.value = currentExperince;
		}

        //trigger bonus effect
        if (_bonus > 0)
        {
            // While the effect runs, resetting effectShowTime restarts its 1.5 second fade, and
            // the shown total adds up all bonuses so far.
            if (effectCorRunning)
            {
                effectShowTime = 0f;
                bonusAccumulated += _bonus;
                if(expBonusText!=null)
                    expBonusText.text = "+" + ((int)bonusAccumulated);
            }
            else if(expBonusText!=null)
            {
                bonusAccumulated = _bonus;
                expEffectCoroutine = StartCoroutine(ExpVisCoroutine(_bonus));
            }

            // Restarts the pop-up animation from its first frame on every bonus.
            if (expEffectAnimator != null)
                expEffectAnimator.Play("PopUpSh", 0, 0f);            
        }
    }

    /// <summary>
    /// Shows the pop-up and fades the slider fill from flashEfectColor back to its start colour
    /// over effectMaxShowTime. After that it hides the pop-up and clears the running flag.
    /// </summary>
    protected IEnumerator ExpVisCoroutine(float _bonus)
    {
        effectCorRunning = true;

        expEffectGameObject.SetActive(true);
        expBonusText.text = "+" + ((int)_bonus);
        // fade effect
        effectShowTime = 0f;
        while (effectShowTime < effectMaxShowTime)
        {
            effectShowTime += Time.deltaTime;
            if (sliderImage != null)
                sliderImage.color = Color.Lerp(flashEfectColor, startSliderColor, effectShowTime/effectMaxShowTime);
            yield return null;
        }

        expEffectGameObject.SetActive(false);
        effectCorRunning = false;
       
    }
 
    private void OnDisable()
    {
        // Stopping the coroutine leaves effectCorRunning unset by it, so the flag is cleared here
        // to let the next bonus start a fresh effect.
        if (expEffectCoroutine != null) { StopAllCoroutines(); }
        effectCorRunning = false;
    }

    //Static methods

    public static void UpdateExperienceVisualisation(int _expCount,  bool _localData = true)
    {
        instance.UpdateExperienceVisualisationInstance(_expCount, _localData);
    }
	
    public static Sprite GetLevelSprite(int _level)
    {
        return instance.GetLevelSpriteInstance(_level);
    }
 
    public static int GetLevel(){
        return instance.GetLevelInstance();
    }
	
    public static int GetCurrentLevel() {
        return instance.CurrentLevel;
    }

    public static float GetLevelFloat() {
        return instance.GetLevelFloatInstance();
    }

    public static int GetExpCount(float _levProp){
        return instance.GetExpCountInstance(_levProp);
    }

    public static int GetMaxExpCount(){
        return instance.GetMaxExpCountInstance();
    }

    /// <summary>
    /// Finds the scene instance on first access and runs its setup. Static calls made before Start
    /// still see a built table.
    /// </summary>
    public static ExperienceVisualizer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ExperienceVisualizer)FindObjectOfType(typeof(ExperienceVisualizer));
                _instance.FindComponents();
            }
            return _instance;
        }

    }
}
