/// <summary>
/// The kinds of power-up. Their values run 0..n-1, so Bricks.SummonPowerup gives each equal odds.
/// </summary>
public enum PowerupType { Speed, Slow, Grow, Shrink, Sticky, Fireball, Split }
