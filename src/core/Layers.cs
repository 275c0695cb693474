namespace core
{
    /// <summary>
    /// Physics layers the game tests by number. The values must match the layers the objects are
    /// put on; EnemyBehavior and ArcBehavior test the metronome with the literal 10.
    /// </summary>
    public enum Layers
    {
        Metronome = 10
    }
}
