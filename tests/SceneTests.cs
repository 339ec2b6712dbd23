/*
 * Runs the example's scenes on small games that Game lays out, then reads the state they leave in
 * Scene's fields. The tests cover the splash's delayed scene request, the launcher's loading and
 * build errors, and one player pass per Update. They also check how word pairs queued for the GPU
 * become pixels, the cells the input driver writes, the editor's copying and saving, and the
 * memory log. The last test turns a BMP image into a texture.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using TELVOZO.Image.BMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests
{
    [Fact]
    public void SplashAsksForTheLauncherAfterItsDelay()
    {
        // sceneAsked is static, so a value left by an earlier test would end the wait below at
        // once.
        SceneManager.sceneAsked = null;
        Stopwatch clock = Stopwatch.StartNew();
        Scene.Send(new Splash(), "Start");
        while (SceneManager.sceneAsked == null && clock.Elapsed.TotalSeconds < 10)
            Thread.Sleep(10);

        Assert.Equal("Launcher", SceneManager.sceneAsked);
        Assert.InRange(clock.Elapsed.TotalSeconds, 2.7, 10);
    }

    [Fact]
    public void LauncherLoadsTheGameBuildsAndRunsIt()
    {
        Game.Folder(64, 32);
        Game.Write("Project/Scripts/main.kis", "x = 1\n");
        Game.Write("Project/Scripts/main.var", "x\n");
        // This copy under Assets/Script sets x = 2, and the check that x is 2 shows the launcher
        // runs it rather than the one under Project.
        Game.Write("Assets/Script/Project/Scripts/main.kis", "x = 2\n");
        Scene scene = Scene.MakeLauncher().Frames(2);

        Assert.Equal(64, scene.gpu.mainTilemap.width);
        Assert.Equal(32, scene.gpu.mainTilemap.height);
        Assert.True(scene.player.isRunning);
        Assert.Equal(2, scene.Cell("x"));
    }

    [Fact]
    public void BuildErrorIsWrittenOnTheScreenAndThePlayerStaysStopped()
    {
        Scene scene = Game.Launch("x = $\n", "x\n").Frames(2);

        Assert.False(scene.player.isRunning);
        Assert.Equal(Color.black, scene.gpu.screen.GetPixel(0, 64));
        // The font sheet is blank: the text clears what it covers.
        Assert.Equal(Color.clear, scene.gpu.screen.GetPixel(0, 112));
        // Rows 96 and 112 read clear where the message was written, while row 64 keeps the black
        // background.
        Assert.Equal(Color.clear, scene.gpu.screen.GetPixel(0, 96));
    }

    [Fact]
    public void PlayerRunsOnePassEachFrameAndQueuesChangesOfCell7()
    {
        Scene scene = Game.Launch("n = n + 1\n@8 = n\n@7 = 1\n@7 = 2\n", "n\n");
        Scene.Send(scene.player, "Update");
        Scene.Send(scene.player, "Update");

        // The second Update runs the pass: n becomes 1 and @8 = 1. Each write to cell 7 queues its
        // value in buffer1 and the current cell 8 in buffer2, which gives 1, 2 and 1, 1.
        Assert.Equal(1, scene.Cell("n"));
        Assert.Equal(new[] { 1, 2 }, scene.gpu.buffer1);
        Assert.Equal(new[] { 1, 1 }, scene.gpu.buffer2);
        Scene.Send(scene.player, "Update");
        Assert.Equal(2, scene.Cell("n"));

        SceneManager.sceneAsked = null;
        // F1 makes the player ask for the Launcher scene; the key is cleared right after so later
        // tests do not find it held.
        Input.heldKeys.Add(KeyCode.F1);
        Scene.Send(scene.player, "Update");
        Input.heldKeys.Clear();
        Assert.Equal("Launcher", SceneManager.sceneAsked);
    }

    [Fact]
    public void GpuDrawsTheQueuedWords()
    {
        Scene scene = Game.Launch("", "");
        GPUDriver gpu = scene.gpu;
        Texture2D tiles = gpu.mainTilemap;
        // A 64 by 64 tileset holds 8 by 8 = 64 tiles.
        Assert.Equal(64, gpu.cache8.Count);
        Assert.Equal(Color.black, gpu.screen.GetPixel(64, 64));

        // Opcode 0 sets one pixel: x 5 from bits 16 to 23, y 6 from bits 8 to 15, and red 255 from
        // the low byte. The second word's top two bytes give green 51 and blue 102, so the colour
        // is (1, 0.2, 0.4, 1).
        gpu.buffer1.Enqueue((5 << 16) | (6 << 8) | 255);
        gpu.buffer2.Enqueue((51 << 24) | (102 << 16));
        // Opcode 1 draws tile 9 at (20, 30); with 8 tiles per row, tile 9 starts at tileset pixel
        // (8, 8).
        gpu.buffer1.Enqueue((1 << 24) | (20 << 16) | (30 << 8) | 9);
        gpu.buffer2.Enqueue(0);
        // Opcodes 3 and 4 copy 16 and 32 pixel blocks from the same corner: (65, 45) lies 15
        // pixels in and shows tile column 2, and (121, 121) lies 31 in and shows column 4.
        gpu.buffer1.Enqueue((3 << 24) | (50 << 16) | (30 << 8) | 9);
        gpu.buffer2.Enqueue(0);
        gpu.buffer1.Enqueue((4 << 24) | (90 << 16) | (90 << 8) | 9);
        gpu.buffer2.Enqueue(0);
        Scene.Send(gpu, "Update");

        Assert.Equal(new Color(1, 0.2f, 0.4f, 1), gpu.screen.GetPixel(5, 6));
        Assert.Equal(tiles.GetPixel(8, 8), gpu.screen.GetPixel(20, 30));
        Assert.Equal(tiles.GetPixel(15, 15), gpu.screen.GetPixel(27, 37));
        // Just past opcode 1's 8 pixel block the screen reads clear, though it read black before
        // this Update.
        Assert.Equal(Color.clear, gpu.screen.GetPixel(28, 38));
        Assert.Equal(tiles.GetPixel(23, 23), gpu.screen.GetPixel(65, 45));
        Assert.Equal(tiles.GetPixel(8, 8), gpu.screen.GetPixel(90, 90));
        Assert.Equal(tiles.GetPixel(39, 39), gpu.screen.GetPixel(121, 121));

        // Every 8x8 tile has one colour, so these checks only tell which tile a screen pixel came
        // from: column 1, row 4 at x 0 and column 2 at x 7.
        gpu.textMap = tiles;
        gpu.WriteText(0, 0, "AB");
        Assert.Equal(tiles.GetPixel(8, 32), gpu.screen.GetPixel(0, 0));
        Assert.Equal(tiles.GetPixel(16, 32), gpu.screen.GetPixel(7, 0));

        gpu.buffer1.Enqueue(0);
        gpu.buffer2.Enqueue(0);
        Scene.Send(gpu, "Update");
        Assert.Equal(Color.clear, gpu.screen.GetPixel(5, 6));
    }

    [Fact]
    public void GpuCachesBothHalvesOfAWideTileset()
    {
        Scene scene = Game.Launch("", "", 128, 64);
        Assert.Equal(128, scene.gpu.cache8.Count);
        // With 16 tiles per row, tile 15 is the last of the bottom row, at tileset x 120 to 127.
        scene.gpu.buffer1.Enqueue((1 << 24) | (20 << 16) | (30 << 8) | 15);
        scene.gpu.buffer2.Enqueue(0);
        Scene.Send(scene.gpu, "Update");

        Assert.Equal(scene.gpu.mainTilemap.GetPixel(120, 0), scene.gpu.screen.GetPixel(20, 30));
        Assert.Equal(scene.gpu.mainTilemap.GetPixel(127, 7), scene.gpu.screen.GetPixel(27, 37));
    }

    [Fact]
    public void NegativeSecondWordMirrorsTheSprite()
    {
        Scene scene = Game.Launch("", "");
        scene.gpu.buffer1.Enqueue((1 << 24) | (20 << 16) | (30 << 8));
        // With 0xFF in the second word the block is mirrored left to right: source column 7 lands
        // at x 20, and the red source pixel (0, 0) lands at x 27.
        scene.gpu.buffer2.Enqueue(0xFF);
        Scene.Send(scene.gpu, "Update");

        Assert.Equal(new Color(1, 0, 0, 1), scene.gpu.screen.GetPixel(27, 30));
        Assert.Equal(scene.gpu.mainTilemap.GetPixel(7, 0), scene.gpu.screen.GetPixel(20, 30));
        Assert.Equal(Color.clear, scene.gpu.screen.GetPixel(28, 30));
    }

    [Fact]
    public void InputDriverWritesTheHeldKeys()
    {
        // The six input variables take cells 5 to 10; the range copies them into a new array, so
        // each Read returns a snapshot.
        Scene scene = Game.Launch("", "input.horizontal\ninput.vertical\ninput.fire\ninput.water\ninput.earth\ninput.air\n");
        int[] Read(params KeyCode[] keys)
        {
            Input.heldKeys.Clear();
            Input.heldKeys.UnionWith(keys);
            Scene.Send(scene.inputDriver, "Update");
            Input.heldKeys.Clear();
            return scene.vm.memory[5..11];
        }

        // D together with A gives 1 and A alone -1; W gives 1 and S -1; Return sets fire, Space
        // water, E earth and F air.
        Assert.Equal(new[] { 1, 1, 1, 0, 1, 0 }, Read(KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.Return, KeyCode.E));
        Assert.Equal(new[] { -1, -1, 0, 1, 0, 1 }, Read(KeyCode.A, KeyCode.S, KeyCode.Space, KeyCode.F));
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, Read());
    }

    [Fact]
    public void EditorLoadsTheFilesCopiesThemWhileStoppedAndSavesThem()
    {
        Game.Folder();
        Game.Write("Assets/Script/Project/main.kis", "x = 1");
        Game.Write("Assets/Script/Project/main.var", "x\n");
        Scene scene = Scene.MakeEditor();
        // The file has no final newline, but the editor's text ends with one.
        Assert.Equal("x = 1\n", scene.editor.code.text);
        Assert.Equal("x\n", scene.editor.vars.text);

        scene.editor.code.text = "x = 2\n";
        scene.Frame();
        Assert.Equal("x = 2\n", scene.main.code);
        Assert.Equal("x\n", scene.main.registers);
        Assert.True(scene.editor.code.interactable);

        scene.Press("Build");
        scene.Press("Run");
        scene.editor.code.text = "x = 3\n";
        // After Build and Run the edited text stays out of the pack and the field is locked.
        scene.Frame();
        Assert.Equal("x = 2\n", scene.main.code);
        Assert.False(scene.editor.code.interactable);

        scene.Press("Save");
        Assert.StartsWith("x = 3\n", File.ReadAllText("Assets/Script/Project/main.kis"));
        Assert.StartsWith("x\n", File.ReadAllText("Assets/Script/Project/main.var"));
    }

    [Fact]
    public void MemoryLogShowsTheCellsTheScriptSet()
    {
        Game.Folder();
        Game.Write("Assets/Script/Project/main.kis", "x = 6 * 7\n");
        Game.Write("Assets/Script/Project/main.var", "x\n");
        Scene scene = Scene.MakeEditor().Frames(1);
        scene.Press("Build");
        scene.Press("Run");
        scene.Frames(2);

        // x is the first variable, at cell 5, and 6 * 7 = 42.
        Assert.Contains("$5: 42\n", scene.memoryLog.text.text);
        Assert.EndsWith("$29: 0\n", scene.memoryLog.text.text);
        Assert.EndsWith("$19: 0\n", scene.memoryLog.stack.text);
    }

    [Fact]
    public void BmpImageBecomesATexture()
    {
        BMPImage image = new BMPImage
        {
            info = new BitmapInfoHeader { width = 2, height = -2 },
            imageData = new[] { new Color32 { r = 255, a = 255 }, new Color32 { g = 255, a = 255 }, new Color32 { b = 255, a = 255 }, new Color32() }
        };
        // The second entry lands at (1, 0) and the third at (0, 1), so the first row of data
        // becomes y = 0 despite the negative height.
        Texture2D texture = image.ToTexture2D();

        Assert.Equal(2, texture.height);
        Assert.Equal(new Color(0, 1, 0, 1), texture.GetPixel(1, 0));
        Assert.Equal(new Color(0, 0, 1, 1), texture.GetPixel(0, 1));
    }
}
