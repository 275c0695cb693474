using System;
using SceneSetups;
using StandIn;

/// <summary>
/// The host: hands the game's build list to the engine stand-in and plays the input script read from
/// standard input.
/// </summary>
internal static class Program
{
    private static int Main()
    {
        return InputScript.Run(BuildList.Scenes, Console.In, Console.Out);
    }
}
