namespace core
{
    /// <summary>
    /// Physics layers the game tests by number. The values must match the layers the objects are
    /// put on.
    /// </summary>
    public enum Layers
    {
        Metronome = 10
    }
}
