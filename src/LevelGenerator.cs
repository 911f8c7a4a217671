using UnityEngine;

/// <summary>
/// Lays out the selected level's bricks when the Level scene starts. Each character of a row names
/// the prefab at its index in keys; any other character, such as '.', leaves the cell empty. A
/// column is 1 unit wide and a row height units high, centred on x = 0 below top.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    public float height = 0.5f;
    public float top = 4.5f;
    public string keys;
    public GameObject[] prefabs;

    void Start()
    {
        Level level = GameController.instance.selectedLevel;
        for (int row = 0; row < level.rows.Length; row++)
        {
            string cells = level.rows[row];
            for (int col = 0; col < cells.Length; col++)
            {
                int index = keys.IndexOf(cells[col]);
                if (index < 0)
                    continue;
                Vector3 pos = new Vector3(col - (cells.Length - 1) / 2f, top - row * height, 0f);
                Instantiate(prefabs[index], pos, prefabs[index].transform.rotation);
            }
        }
    }
}
