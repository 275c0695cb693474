namespace SceneSetups
{
    /// <summary>
    /// The Preload scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class PreloadScene
    {
        public static void Build()
        {
        }
    }
}
