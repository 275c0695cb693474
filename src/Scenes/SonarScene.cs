namespace SceneSetups
{
    /// <summary>
    /// The Sonar scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class SonarScene
    {
        public static void Build()
        {
        }
    }
}
