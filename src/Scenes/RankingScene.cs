namespace SceneSetups
{
    /// <summary>
    /// The Ranking scene: the objects its scripts look for, with their inspector values.
    /// </summary>
    internal static class RankingScene
    {
        public static void Build()
        {
        }
    }
}
