namespace SceneSetups
{
    /// <summary>
    /// The LoadScreen scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class LoadScreenScene
    {
        public static void Build()
        {
        }
    }
}
