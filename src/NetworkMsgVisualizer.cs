/*
 * Adds one kill-feed row per call. The static entry point reaches a lazily found scene instance.
 * That instance picks a row prefab, a panel and a killer type from the message type, then puts a
 * new row first in the panel. It looks up both names by player id among the score counters and
 * hands them to the row's KillMessage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkMsgVisualizer : MonoBehaviour {

    public enum SenderType
    {
        Neutral,
        Ally,
        Enemy

    }

    [Space(10)]
    public RectTransform killMessagePanelRegular;
    public RectTransform killMessagePanelPlayer;

    public GameObject killRowPrefabRegular;
    public GameObject killRowPrefabMyFrag;
    public GameObject killRowPrefabMeFragged;

    private RectTransform messagePanel;
    private GameObject killRowPrefab;
    private GameObject msgRow;
    private Transform msgRowTransform;
    private KillMessage killMessage;
    private CharacterStats characterStats;
    private HealthSlider healthSlider;
    private string killerName;
    private string killedName;
    private string senderName;
    private SenderType killerType;
    private SenderType senderType;
    private SearchableCharacter searchableCharacter;
    private ScoreCounter sc;
    private float inactiveTime;

    private List<ScoreCounter> scoreCounters = new List<ScoreCounter>();

    public void ShowMessageTest()
    {
        ShowKillMessageInstance(0, 0, KillMessage.KillMessageType.Regular);
    }

    private static NetworkMsgVisualizer _instance;

    public static NetworkMsgVisualizer instance
    {
        get
        {
            if (_instance == null)
            {
                // Unity's == null also matches a destroyed object, so the search runs again once
                // the cached object is gone. With no such object in the scene, the result stays
                // null.
                _instance = (NetworkMsgVisualizer)FindObjectOfType(typeof(NetworkMsgVisualizer));
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Names are looked up in ScoreCounter.ScoreCounters as read here, which replaces the empty
        // list from the field initializer.
        scoreCounters = ScoreCounter.ScoreCounters;
    }

    public void ShowKillMessageInstance(ulong killerId, ulong killedId, KillMessage.KillMessageType killMessageType)
    {

        // MyFrag and MeFragged rows go to the player panel as Ally or Enemy. Every other type goes
        // to the regular panel as Neutral.
        if (killMessageType == KillMessage.KillMessageType.MyFrag)
        {
            killRowPrefab = killRowPrefabMyFrag;
            messagePanel = killMessagePanelPlayer;
            killerType = SenderType.Ally;
        }
        else if (killMessageType == KillMessage.KillMessageType.MeFragged)
        {
            killRowPrefab = killRowPrefabMeFragged;
            messagePanel = killMessagePanelPlayer;
            killerType = SenderType.Enemy;
        }
        else
        {
            killRowPrefab = killRowPrefabRegular;
            messagePanel = killMessagePanelRegular;
            killerType = SenderType.Neutral;
        }

        msgRow = Instantiate(killRowPrefab);
        msgRowTransform = msgRow.transform;
        msgRowTransform.SetParent(messagePanel);
        // SetParent keeps the world transform by default, so a differently scaled parent would
        // resize the row without this reset. Sibling index 0 then makes the newest row the first
        // child.
        msgRowTransform.localScale = new Vector3(1f, 1f, 1f);
        msgRowTransform.SetSiblingIndex(0);

        killerName = null;
        killedName = null;

        for (int i=0; i< scoreCounters.Count; i++)
        {
            sc = scoreCounters[i];
            // The else-if lets one counter fill at most one name, so when killerId equals killedId
            // only the killer name is set. An id with no counter leaves its name null.
            if(sc.playerId == killerId)
            {
                killerName = sc.playerName;
            }
            else if (sc.playerId == killedId)
            {
                killedName = sc.playerName;
            }
        }

        killMessage = msgRow.GetComponent<KillMessage>();
        killMessage.Initialize(killerName, killedName, killerType);
    }

    private void OnDisable()
    {
    }

    public static void ShowKillMessage(ulong killerId, ulong killedId, KillMessage.KillMessageType killMessageType)
    {
        instance.ShowKillMessageInstance(killerId, killedId, killMessageType);
    }
}
