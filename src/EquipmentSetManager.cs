/*
 * Keeps three numbered equipment sets in PlayerPrefs and makes the set picked by one of three
 * toggles the current loadout. Each slot has a set copy stored under its base ArmoryManager key
 * plus the set number (for example primaryWeaponKey + "1"), and a current copy stored under the
 * bare key. OnEnable seeds set 0 the first time it runs, then turns on the toggle for the saved
 * set. It then wires the toggles so each change runs SetEquipment and then ClickPlay. SetEquipment
 * copies the chosen set's values into the bare keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSetManager : MonoBehaviour {

	public Toggle toggleSet0;
	public Toggle toggleSet1;
	public Toggle toggleSet2;

	int activePrimaryWeaponId = 0;
	int activeEnergyWeaponId = 0;
	int activeExplosiveWeaponId = 0;
	int activeMeleeWeaponId = 0;
	int activePlayerMaterial =0;
	int activePlayerModelId = 0;
	int activePlayerPerkId = 0;
	int activeSetNum = 0;
	int activeSupportDroneId = 0;

	GameManager gameManager;

	string setNumString;

	void Start () {
		string setStr = LocalisationManager.Translate("SetText");
		toggleSet0.GetComponentInChildren<Text>().text = setStr+" 1";
		toggleSet1.GetComponentInChildren<Text>().text = setStr+" 2";
		toggleSet2.GetComponentInChildren<Text>().text = setStr+" 3";

	}
	

	/// <summary>
	/// Listeners are added again on every enable, so clearing them first stops the handlers from
	/// stacking up after the panel is shown more than once.
	/// </summary>
	void OnEnable(){
		toggleSet0.onValueChanged.RemoveAllListeners();
		toggleSet1.onValueChanged.RemoveAllListeners();
		toggleSet2.onValueChanged.RemoveAllListeners();
		// With no saved active-set number, the current bare-key values (or the fallback numbers
		// given here) become set 0, so switching sets later does not lose the existing loadout.
		if (!PlayerPrefs.HasKey(ArmoryManager.actSetKey)){ // Create set if it not found
			activeSetNum = 0 ;
			activePrimaryWeaponId = PlayerPrefs.GetInt(ArmoryManager.primaryWeaponKey, 0);
			activeExplosiveWeaponId= PlayerPrefs.GetInt(ArmoryManager.explosiveWeaponKey, 20);
			activeEnergyWeaponId= PlayerPrefs.GetInt(ArmoryManager.energyWeaponKey, 30);
			activeMeleeWeaponId= PlayerPrefs.GetInt(ArmoryManager.meleeWeaponKey, 0);
			activeSupportDroneId= PlayerPrefs.GetInt(ArmoryManager.droneKey, 0);
			activePlayerModelId= PlayerPrefs.GetInt(ArmoryManager.playerKey, 6);
			activePlayerMaterial = PlayerPrefs.GetInt(ArmoryManager.matSetKey, 0);
			activePlayerPerkId= PlayerPrefs.GetInt(ArmoryManager.perkKey, 0);
			
			PlayerPrefs.SetInt(ArmoryManager.actSetKey, activeSetNum);
			PlayerPrefs.SetInt(ArmoryManager.primaryWeaponKey + "0", activePrimaryWeaponId);
			PlayerPrefs.SetInt(ArmoryManager.explosiveWeaponKey + "0", activeExplosiveWeaponId);
			PlayerPrefs.SetInt(ArmoryManager.energyWeaponKey + "0", activeEnergyWeaponId);
			PlayerPrefs.SetInt(ArmoryManager.meleeWeaponKey + "0", activeMeleeWeaponId);
			PlayerPrefs.SetInt(ArmoryManager.droneKey + "0", activeSupportDroneId);
			PlayerPrefs.SetInt(ArmoryManager.playerKey + "0", activePlayerModelId);
			PlayerPrefs.SetInt(ArmoryManager.matSetKey + "0", activePlayerMaterial);
			PlayerPrefs.SetInt(ArmoryManager.perkKey + "0", activePlayerPerkId );
			PlayerPrefs.Save();

		}else{
			activeSetNum = PlayerPrefs.GetInt(ArmoryManager.actSetKey, 0);
		}
		
		// Toggles are switched here before any listener is attached, so these changes run neither
		// SetEquipment nor ClickPlay. The explicit SetEquipment call below applies the saved set
		// instead.
		toggleSet0.isOn = false;
		toggleSet1.isOn = false;
		toggleSet2.isOn = false;
		if(activeSetNum == 0){
			toggleSet0.isOn = true;
		}else if(activeSetNum == 1){
			toggleSet1.isOn = true;
		}else{
			toggleSet2.isOn = true;
		}

		SetEquipment(activeSetNum);
		 
		toggleSet0.onValueChanged.AddListener(delegate {
			SetEquipment(0);
		});
		toggleSet1.onValueChanged.AddListener(delegate {
			SetEquipment(1);
		});
		toggleSet2.onValueChanged.AddListener(delegate {
			SetEquipment(2);
		});
		// These listeners fire on every value change, whether the toggle turns on or off. The
		// SetEquipment listeners added just before them return early when the toggle is off.
		toggleSet0.onValueChanged.AddListener(delegate {
			ClickPlay();
		});
		toggleSet1.onValueChanged.AddListener(delegate {
			ClickPlay();
		});
		toggleSet2.onValueChanged.AddListener(delegate {
			ClickPlay();
		});
	}

	/// <summary>
	/// Looks up the GameManager only once and caches it. If none is found, the click is skipped and
	/// the lookup is tried again on the next call.
	/// </summary>
	void ClickPlay(){
		if(gameManager == null){
			gameManager = ObjectFinder.GetGameManager();
		}
		if(gameManager != null){
			gameManager.clickPlay();
		}
	}

	/// <summary>
	/// Makes set _setNum current: reads each slot from its suffixed key (using the same fallbacks
	/// as the first-run seed) and writes it to the bare key, then saves the active set number.
	/// </summary>
	public void SetEquipment( int _setNum){
		activeSetNum = _setNum;
		setNumString = _setNum.ToString();
		// Returns when the toggle for this set is off, so only the toggle being switched on copies
		// equipment. The set number and its string are still assigned before returning.
		if(activeSetNum == 0 && !toggleSet0.isOn){
			return;
		}else if(activeSetNum == 1 && !toggleSet1.isOn){
			return;
		}else if(activeSetNum == 2 && !toggleSet2.isOn){
			return;
		}

		activePrimaryWeaponId = PlayerPrefs.GetInt(ArmoryManager.primaryWeaponKey+ setNumString, 0);
		activeExplosiveWeaponId= PlayerPrefs.GetInt(ArmoryManager.explosiveWeaponKey+ setNumString, 20);
		activeEnergyWeaponId= PlayerPrefs.GetInt(ArmoryManager.energyWeaponKey+ setNumString, 30);
		activeMeleeWeaponId= PlayerPrefs.GetInt(ArmoryManager.meleeWeaponKey+ setNumString, 0);
		activeSupportDroneId= PlayerPrefs.GetInt(ArmoryManager.droneKey+ setNumString, 0);
		activePlayerModelId= PlayerPrefs.GetInt(ArmoryManager.playerKey+ setNumString, 6);
		activePlayerMaterial = PlayerPrefs.GetInt(ArmoryManager.matSetKey+ setNumString, 0);
		activePlayerPerkId= PlayerPrefs.GetInt(ArmoryManager.perkKey+ setNumString, 0);


		// Writing to the bare, unsuffixed keys is what changes the live loadout, and the set's own
		// suffixed keys stay as they are.
		PlayerPrefs.SetInt(ArmoryManager.actSetKey, activeSetNum);
		PlayerPrefs.SetInt(ArmoryManager.primaryWeaponKey, activePrimaryWeaponId);
		PlayerPrefs.SetInt(ArmoryManager.explosiveWeaponKey, activeExplosiveWeaponId);
		PlayerPrefs.SetInt(ArmoryManager.energyWeaponKey, activeEnergyWeaponId);
		PlayerPrefs.SetInt(ArmoryManager.meleeWeaponKey, activeMeleeWeaponId);
		PlayerPrefs.SetInt(ArmoryManager.droneKey, activeSupportDroneId);
		PlayerPrefs.SetInt(ArmoryManager.playerKey, activePlayerModelId);
		PlayerPrefs.SetInt(ArmoryManager.matSetKey, activePlayerMaterial);
		PlayerPrefs.SetInt(ArmoryManager.perkKey, activePlayerPerkId );
		PlayerPrefs.Save();
	}
}
