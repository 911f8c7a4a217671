/*
 * Sends two requests to the leaderboard server and reports into GameController: a GET to /check
 * whose outcome sets GameController's connection fields, and a POST to /player carrying the
 * player's ID, stored name, total score and unlocked level. Each runs as a coroutine started by
 * its public method, so the call returns at once and the result comes later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Talks to the game's leaderboard server at serverUrl: the connection check, and the player's
/// record (ID, name, total score, level).
/// </summary>
public class NetworkController : MonoBehaviour
{
    public static NetworkController instance;
    /// <summary>
    /// Game.BuildPreload overwrites this default with the server's URL.
    /// </summary>
    public string serverUrl = "http://127.0.0.1:8080";

    void Awake()
    {
        instance = this;
    }

    public void CheckConnection()
    {
        StartCoroutine("CheckConnectionRoutine");
    }

    IEnumerator CheckConnectionRoutine()
    {
        UnityWebRequest www = UnityWebRequest.Get(serverUrl + "/check");
        yield return www.SendWebRequest();
        // Any result other than Success counts as no connection; it is stored before
        // ConnectionChecked is set, so code waiting on that flag reads the final value.
        GameController.instance.checkConnection = www.result == UnityWebRequest.Result.Success;
        GameController.instance.ConnectionChecked = true;
    }

    public void UpdatePlayer()
    {
        StartCoroutine("UpdatePlayerRoutine");
    }

    IEnumerator UpdatePlayerRoutine()
    {
        GameController gc = GameController.instance;
        WWWForm form = new WWWForm();
        form.AddField("id", gc.PlayerID);
        form.AddField("name", PlayerPrefs.GetString(GameController.PLAYERNAME));
        form.AddField("score", gc.GetMyScore());
        form.AddField("level", gc.Level);
        UnityWebRequest www = UnityWebRequest.Post(serverUrl + "/player", form);
        yield return www.SendWebRequest();
        // The response is only logged; nothing in GameController changes.
        Debug.Log("UpdatePlayer: " + www.result);
    }
}
