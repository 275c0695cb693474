namespace SceneSetups
{
    /// <summary>
    /// The Tutorial scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class TutorialScene
    {
        public static void Build()
        {
        }
    }
}
