/*
 * Stands in for a Unity scene: builds each script by hand, fills the fields one reads from
 * another, then drives them through reflection. Begin sends Awake to every listed object and only
 * then Start, in list order, and each Frame sends Update to a fixed set in a fixed order.
 * MakeLauncher and MakeEditor differ only in the scripts they add before Begin.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for one scene: makes the objects that the scene holds, wires them as the
/// scene file would, and sends them Unity's messages by name.
/// </summary>
public class Scene
{
    // Cells 0-4 are worka, workb, compa, compb and target.
    public ItiMachine vm = new ItiMachine(1024, 256, 0, 1, 2, 3, 4);
    public Analyzer analyzer = new Analyzer();
    public Builder builder = new Builder();
    public Pack main = new Pack();
    public PackManager packManager = new PackManager();
    public InputDriver inputDriver = new InputDriver();
    public GPUDriver gpu = new GPUDriver();
    public Player player = new Player();
    public Launcher launcher;
    public Editor editor;
    public MemoryLog memoryLog;
    private List<MonoBehaviour> objects;

    private Scene()
    {
        // Every reference is set here, before Begin sends any Awake, so a script's Awake or Start
        // already finds the objects it points to.
        analyzer.builder = builder;
        builder.analyzer = analyzer;
        builder.vm = vm;
        main.name = "main";
        main.code = "";
        main.registers = "";
        packManager.mainPack = main;
        packManager.libraries = new List<Pack>();
        packManager.inputDriver = inputDriver;
        packManager.videoDriver = gpu;
        packManager.analyzer = analyzer;
        packManager.player = player;
        inputDriver.vm = vm;
        gpu.renderer = new SpriteRenderer();
        // The font sheet is missing: a blank one stands in.
        gpu.textMap = new Texture2D(128, 128);
        gpu.pixelPerUnit = 128;
        player.vm = vm;
        player.gpu = gpu;
        // This list sets the order of Awake and of Start; the launcher, editor and memory log are
        // appended after it, so they get each message last.
        objects = new List<MonoBehaviour> { vm, analyzer, builder, main, packManager, inputDriver, gpu, player };
    }

    public static Scene MakeLauncher()
    {
        Scene scene = new Scene();
        scene.launcher = new Launcher { packageManager = scene.packManager, player = scene.player, gpu = scene.gpu };
        scene.objects.Add(scene.launcher);
        scene.Begin();
        return scene;
    }

    public static Scene MakeEditor()
    {
        Scene scene = new Scene();
        scene.editor = new Editor { player = scene.player, code = new InputField(), vars = new InputField(), main = scene.main, camera = new GameObject() };
        scene.memoryLog = new MemoryLog { text = new Text(), stack = new Text(), vm = scene.vm, player = scene.player };
        scene.objects.Add(scene.editor);
        scene.objects.Add(scene.memoryLog);
        scene.Begin();
        return scene;
    }

    private void Begin()
    {
        foreach (MonoBehaviour target in objects)
            Send(target, "Awake");
        foreach (MonoBehaviour target in objects)
            Send(target, "Start");
    }

    public void Frame()
    {
        // Input goes first so this frame's keys are in memory before the player's pass, and the
        // GPU after the player so it draws what that pass queued. Editor and memory log are null
        // in the launcher scene, and the launcher gets no Update.
        foreach (MonoBehaviour target in new MonoBehaviour[] { inputDriver, player, gpu, editor, memoryLog })
            if (target != null)
                Send(target, "Update");
    }

    /// <summary>
    /// A click on one of the editor scene's buttons; an exception is logged, as Unity does.
    /// </summary>
    public void Press(string button)
    {
        try
        {
            // An unknown name throws too, and the catch below prints only the message, so a bad
            // button name does not stop the frame loop.
            if (button == "Build") packManager.Build();
            else if (button == "Run") player.Run();
            else if (button == "Stop") player.Stop();
            else if (button == "Save") editor.Save();
            else if (button == "ViewAssembly") packManager.ViewAssembly();
            else throw new ArgumentException("No button " + button);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public static void Send(MonoBehaviour target, string message)
    {
        // A type without the method is skipped; an exception thrown by the method comes out
        // wrapped in TargetInvocationException.
        MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null)
            method.Invoke(target, null);
    }
}
