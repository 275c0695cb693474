namespace SceneSetups
{
    /// <summary>
    /// The MainMenu scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class MainMenuScene
    {
        public static void Build()
        {
        }
    }
}
