namespace SceneSetups
{
    /// <summary>
    /// The Credits scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class CreditsScene
    {
        public static void Build()
        {
        }
    }
}
