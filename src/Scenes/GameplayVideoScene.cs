namespace SceneSetups
{
    /// <summary>
    /// The GameplayVideo scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class GameplayVideoScene
    {
        public static void Build()
        {
        }
    }
}
