/*
 * Decides at start whether this launch earns a daily reward and, if so, opens the bonus screen
 * with the next of ten rewards. Days are whole days counted from the NTP epoch, read from an NTP
 * server on Android and from the device clock elsewhere or when that fails. PlayerPrefs holds
 * three strings, each passed through B64X with dateFormat: this launch's day, the launch day of
 * the last collection, and the number of bonuses collected. CollectBonus grants what
 * GiveDailyBonus picked and only then advances the counter and the last-launched day.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusManager : MonoBehaviour {

    public DailyBonusButton[] dailyBonusButtons;
    public UISingleScreenBase dailyBonusScreen;
    public RectTransform activeDayTransform;

    public static string dateFormat = "#D!m1";

    private string lastBonusDayStr;
    private string lastBonusDayKey = "daysActive";
    public static string lastLaunchedDayKey = "prevLaunchDay";
    public static string thisLaunchedDayKey = "thisLaunchDay";
    private string dailyBonusCr;
    private string dailyBonusItem;
    /// <summary>
    /// Counts collected bonuses, which is also the zero-based index of the reward on offer.
    /// </summary>
    private int lastBonusDay = 0;
    private int dayBonusesRecieved;

    private bool alreadyUnlocked;


    // Use this for initialization
    void Start () {
        int lastLunched = 0;
        int thisLaunch = 0;
        // The launch day: NTP time on the phone; the device clock otherwise or when NTP gives 0.
        double now = Application.platform == RuntimePlatform.Android ? NtpTime() : 0;
        // Multiplying by 1000 turns LocalTime's seconds into the milliseconds NtpTime returns,
        // since both count from the same epoch.
        if (now == 0) now = LocalTime() * 1000;
        // Today's day number is stored before anything is read, so thisLaunchedDayStr below holds
        // this launch and CollectBonus can copy it later. The cast truncates: 129,600,000 ms is
        // 1.5 days and becomes day 1.
        PlayerPrefs.SetString(thisLaunchedDayKey, B64X.Encrypt(((int)ConvertMillisecondsToDays(now)).ToString(), dateFormat));
        string lastLaunchedDayStr = PlayerPrefs.GetString(lastLaunchedDayKey, null);
        string thisLaunchedDayStr = PlayerPrefs.GetString(thisLaunchedDayKey, null);
        string lastLaunchedDecodedStr = null;
        string thisLaunchedDecodedStr = null;

        // A missing value counts as day 0, so the first launch day offers the first bonus.
        if (string.IsNullOrEmpty(lastLaunchedDayStr))
        {
            lastLunched = 0;
        }
        else
        {
            lastLaunchedDecodedStr = B64X.Decrypt(lastLaunchedDayStr, dateFormat);
            lastLunched = Int32.Parse(lastLaunchedDecodedStr);
        }

        if (string.IsNullOrEmpty(thisLaunchedDayStr))
        {
            thisLaunch = 0;
        }
        else
        {
            thisLaunchedDecodedStr = B64X.Decrypt(thisLaunchedDayStr, dateFormat);
            thisLaunch = Int32.Parse(thisLaunchedDecodedStr);
        }

        // The last-launched day moves only when a bonus is collected. An uncollected bonus is
        // therefore offered again on the next launch, and a relaunch on the day of a collection
        // finds the two days equal. Example: last collected on day 45000 and launched on day 45001
        // gives a bonus.
        if(thisLaunch > lastLunched)
        {
            GiveDailyBonus();
        }
    }

    private void GiveDailyBonus()
    {
        lastBonusDayStr = PlayerPrefs.GetString(lastBonusDayKey, null);

        if (string.IsNullOrEmpty(lastBonusDayStr))
        {
            lastBonusDay = 0;
        }
        else
        {   
            lastBonusDay = Int32.Parse(B64X.Decrypt(lastBonusDayStr, dateFormat));
        }

        // From ten collections on, the sequence is over and no screen opens.
        if (lastBonusDay > 9)
        {
            return;
        }

        string dailyBonusItemGift = null;
        int dailyBonusCrystals = 0;

        dailyBonusItemGift = GetDailyBonusItem(lastBonusDay);
        dailyBonusCrystals = GetDailyBonusCr(lastBonusDay);
            

        dailyBonusCr = null;
        dailyBonusItem = null;

        // An item already flagged 1, or a day with no item, turns into crystals, so only one of
        // dailyBonusCr and dailyBonusItem gets a value. Example: day 1 gives 5 crystals, and day 5
        // gives its pawn or, if already owned, 10 crystals.
        if (!string.IsNullOrEmpty(dailyBonusItemGift))
        {
            if (PlayerPrefs.GetInt(dailyBonusItemGift, 0) == 1)
            {
                dailyBonusCr = B64X.Encrypt(dailyBonusCrystals.ToString(), dateFormat);
            }
            else
            {
                dailyBonusItem = B64X.Encrypt(dailyBonusItemGift, dateFormat);
            }
        }
        else
        {
            dailyBonusCr = B64X.Encrypt(dailyBonusCrystals.ToString(), dateFormat);
        }

        string dayString = LocalisationManager.Translate("dayText");

        dailyBonusScreen.Localize();
        dailyBonusScreen.ActivateScreen();

        // Indexed by the counter, so the array needs an entry for each of the ten days that get
        // past the check above.
        dailyBonusButtons[lastBonusDay].SetActiveSprite(activeDayTransform);
        dailyBonusButtons[lastBonusDay].ShowFlashImage();

        DailyBonusButton button;
        string itemField;

        for (int i = 0; i < dailyBonusButtons.Length; i++)
        {
            button = dailyBonusButtons[i];
            button.dayText.text = dayString + " " + (i + 1).ToString();
            button.LockButton(i < lastBonusDay);

            itemField = GetDailyBonusItem(i);
            if (!string.IsNullOrEmpty(itemField))
            {
                // Days with an item show the item panel while the item is locked and the crystals
                // panel once it is owned.
                button.ActivateCharacterBonusPanel(PlayerPrefs.GetInt(itemField) != 1);
            }
        }
    }

    /// <summary>
    /// Returns the PlayerPrefs key whose value 1 marks the day's item as unlocked, built from an
    /// ArmoryManager prefix plus the enum value. Days 1, 3, 6 and 8, and any out-of-range day, have
    /// no item.
    /// </summary>
    private string GetDailyBonusItem(int _day)
    {
        switch (_day)
        {
            case 0:
                return ArmoryManager.plUnl + (int)PlayerSpawner.PlayerPawn.PlayerTank2;
            case 1:
                return null;
            case 2:
                return ArmoryManager.drUnl + (int)PlayerSpawner.DroneType.DroneTank2;
            case 3:
                return null;
            case 4:
                return ArmoryManager.wpUnl + (int)Weapon.WeaponType.CutTheRopeWeapon;
            case 5:
                return ArmoryManager.plUnl + (int)PlayerSpawner.PlayerPawn.PlayerKing2;
            case 6:
                return null;
            case 7:
                return ArmoryManager.wpUnl + (int)Weapon.WeaponType.FireRifle;
            case 8:
                return null;
            case 9:
                return ArmoryManager.mtUnl + (int)MagicTrailShop.TrailType.RocketTrailMagicBonus;
            default:
                return null;
        }
    }

    /// <summary>
    /// 5 crystals for days 0 to 4, 10 for days 5 to 9, and 5 outside that range.
    /// </summary>
    private int GetDailyBonusCr(int _day)
    {
        switch (_day)
        {
            case 0:
                return 5;
            case 1:
                return 5;
            case 2:
                return 5;
            case 3:
                return 5;
            case 4:
                return 5;
            case 5:
                return 10;
            case 6:
                return 10;
            case 7:
                return 10;
            case 8:
                return 10;
            case 9:
                return 10;
            default:
                return 5;
        }
    }

    public void CollectBonus()
    {
        // An item is granted by setting its key to 1. Otherwise the stored crystal amount is
        // added, but only if it parses to a positive number.
        if(!string.IsNullOrEmpty(dailyBonusItem))
        {
            string item = B64X.Decrypt(dailyBonusItem, dateFormat);
            PlayerPrefs.SetInt(item, 1);
        }
        else if(!string.IsNullOrEmpty(dailyBonusCr))
        {
            int crystals = 0;
            Int32.TryParse(B64X.Decrypt(dailyBonusCr, dateFormat), out crystals);
            if (crystals > 0)
            {
                CrystalsManager.ChangeCrystalsCount(crystals);
            }
        }

        lastBonusDayStr = PlayerPrefs.GetString(lastBonusDayKey, null);

        if (string.IsNullOrEmpty(lastBonusDayStr))
        {
            lastBonusDay = 0;
        }
        else
        {
            lastBonusDay = Int32.Parse(B64X.Decrypt(lastBonusDayStr, dateFormat));
        }

        // The stored counter is re-read rather than the field, then raised by one, which moves the
        // next offer to the following reward.
        lastBonusDay = lastBonusDay + 1;
        lastBonusDayStr = B64X.Encrypt(lastBonusDay.ToString(), dateFormat);
        PlayerPrefs.SetString(lastBonusDayKey, lastBonusDayStr);

        // Copying this launch's day into the last-launched key makes Start skip the bonus until
        // the day number grows. Parse needs the value Start wrote to thisLaunchedDayKey.
        string todayStr = PlayerPrefs.GetString(thisLaunchedDayKey, null);
        int today = Int32.Parse(B64X.Decrypt(todayStr, dateFormat));
        PlayerPrefs.SetString(lastLaunchedDayKey, B64X.Encrypt(today.ToString(), dateFormat));

        PlayerPrefs.Save();
    }

    // time returned in milliseconds
    public static double NtpTime()
    {
        try
        {
            // Per the NTP packet layout, bytes 40 to 43 of the 48-byte reply hold the transmit
            // timestamp's whole seconds, and bytes 44 to 47 hold its fraction in units of 2^-32
            // second, both big-endian.
            const ulong ntpFieldSeconds = 0x0000000000000028;
            const ulong ntpFieldSecondsFraction = 0x000000000000002C;
            const uint millis = 1000;

            var ntpData = new byte[48];
            ntpData[0] = 0x1B; // the rest is 0
            var addresses = Dns.GetHostEntry("pool.ntp.org").AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], 123);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(ipEndPoint);
            // Receive waits at most one second. A timeout, like any DNS or socket failure, lands
            // in the catch, which returns 0 so Start uses the device clock.
            socket.ReceiveTimeout = 1000;
            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();

            var ntpSeconds = (ulong)ntpData[ntpFieldSeconds] << 24 | (ulong)ntpData[ntpFieldSeconds + 1] << 16 | (ulong)ntpData[ntpFieldSeconds + 2] << 8 | ntpData[ntpFieldSeconds + 3];
            var ntpSecondFractions = (ulong)ntpData[ntpFieldSecondsFraction] << 24 | (ulong)ntpData[ntpFieldSecondsFraction + 1] << 16 | (ulong)ntpData[ntpFieldSecondsFraction + 2] << 8 | ntpData[ntpFieldSecondsFraction + 3];
            // This is integer arithmetic: a fraction of 0x80000000 adds 2147483648 * 1000 /
            // 4294967296 = 500 ms, and any part below a millisecond is dropped.
            return ntpSeconds * millis + ntpSecondFractions * millis / (4294967296ul); // 2^32 = 4294967296ul
        }
        catch (Exception failure)
        {
            Debug.Log("Could not get NTP time");
            Debug.Log(failure);
            return 0;
        }
    }

    public static double ConvertMillisecondsToDays(double milliseconds)
    {
        TimeSpan fromMilliseconds = TimeSpan.FromMilliseconds(milliseconds);
        return fromMilliseconds.TotalDays;
    }

    public static double LocalTime()
    {
        // Seconds since the NTP epoch by the device's UTC clock, the same origin NtpTime counts
        // from.
        return (DateTime.UtcNow.Subtract(new DateTime(1900, 01, 01, 0, 0, 0, DateTimeKind.Utc))).TotalSeconds;
    }

    #region coroutineStop

    private void OnDisable()
    {
        StopAllCoroutines();
    }
    #endregion
}
