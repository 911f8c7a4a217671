using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level select: a cell a level of GameController.levels, in the same order, showing its
/// number, whether it is locked and its best score, on pages of cellsPerPage cells.
/// </summary>
public class LevelController : MonoBehaviour
{
    public Text[] cells;
    public int cellsPerPage = 6;
    public int page;

    public void UpdateCells()
    {
        GameController gc = GameController.instance;
        for (int i = 0; i < cells.Length; i++)
        {
            int lv = gc.levels[i].level;
            cells[i].text = lv + (lv > gc.Level ? " locked" : " best " + gc.GetScore(lv));
        }
    }

    /// <summary>
    /// Turns to the page of the highest unlocked level; past the last level, the last page.
    /// </summary>
    public void SanpToCurrentLevel()
    {
        page = (Mathf.Min(GameController.instance.Level, cells.Length) - 1) / cellsPerPage;
    }

    /// <summary>
    /// A cell's button: plays the level when it is unlocked and no other level is starting.
    /// </summary>
    public void PlayLevel(int lv)
    {
        GameController gc = GameController.instance;
        if (lv > gc.Level || gc.HasLevelStarted)
            return;
        gc.selectedLevel = gc.GetLevel(lv);
        gc.HasLevelStarted = true;
    }
}
