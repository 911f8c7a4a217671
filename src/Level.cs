using System;

/// <summary>
/// A level: its number, and its layout as LevelGenerator reads it, a string a row of bricks.
/// </summary>
[Serializable]
public class Level
{
    public int level;
    public string[] rows;
}
