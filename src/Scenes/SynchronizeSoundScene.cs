namespace SceneSetups
{
    /// <summary>
    /// The SynchronizeSound scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class SynchronizeSoundScene
    {
        public static void Build()
        {
        }
    }
}
