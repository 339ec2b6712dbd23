using System.IO;
using UnityEngine;
using Xunit;

// The scenes read the working directory, the held keys and the scene asked for: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Lays out a game in a new working directory and opens the example's scenes on it.
/// </summary>
static class Game
{
    /// <summary>
    /// A tileset whose every 8x8 tile has its own colour; pixel (0, 0) of tile 0 is red.
    /// </summary>
    public static void Folder(int width = 64, int height = 64)
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Texture2D tileset = new Texture2D(width, height);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                tileset.SetPixel(x, y, new Color(x / 8 / 16f, y / 8 / 16f, 0.5f, 1));
        tileset.SetPixel(0, 0, new Color(1, 0, 0, 1));
        Write("Project/Sprites/0.png", tileset.EncodeToPNG());
    }

    public static void Write(string path, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    public static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// The Launcher scene on a game of this script and variable list.
    /// </summary>
    public static Scene Launch(string code, string variables, int width = 64, int height = 64)
    {
        Folder(width, height);
        Write("Project/Scripts/main.kis", code);
        Write("Project/Scripts/main.var", variables);
        return Scene.MakeLauncher();
    }

    /// <summary>
    /// Frames of the Launcher scene; the first frame after a build only steps over the leading PASS.
    /// </summary>
    public static Scene Frames(this Scene scene, int count)
    {
        for (int i = 0; i < count; i++)
            scene.Frame();
        return scene;
    }

    public static int Cell(this Scene scene, string variable)
    {
        return scene.vm.memory[scene.analyzer.variables[variable]];
    }
}
