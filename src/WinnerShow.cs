/*
 * Counts four Text counters up from zero: Show starts one coroutine per counter, each rewriting
 * its text every frame for countLength seconds and then writing the exact total, and ResetCounters
 * stops them and sets all four to "0".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The win display: counts the level's score, destroyed bricks, picked power-ups and lost balls up
/// from zero.
/// </summary>
public class WinnerShow : MonoBehaviour
{
    public Text scoreText;
    public Text bricksText;
    public Text powerupsText;
    public Text lostBallsText;
    public float countLength = 1f;

    public void Show(int score, int bricks, int powerups, int lostBalls)
    {
        StartCoroutine(Count(scoreText, score));
        StartCoroutine(Count(bricksText, bricks));
        StartCoroutine(Count(powerupsText, powerups));
        StartCoroutine(Count(lostBallsText, lostBalls));
    }

    public void ResetCounters()
    {
        StopAllCoroutines();
        scoreText.text = bricksText.text = powerupsText.text = lostBallsText.text = "0";
    }

    IEnumerator Count(Text counter, int value)
    {
        for (float t = 0f; t < countLength; t += Time.deltaTime)
        {
            // With countLength 1 and value 40, the text at t = 0.5 reads 20; a countLength of 0 or
            // less skips the loop and shows the total at once.
            counter.text = Mathf.RoundToInt(value * t / countLength).ToString();
            yield return null;
        }
        counter.text = value.ToString();
    }
}
