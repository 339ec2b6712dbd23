// The start: plays Unity's part for the scenes.
//   dotnet run --project example -- [frames] [KeyCode names to hold]
//     the Splash, then the Launcher scene; the screen is written to screen.png at the end.
//   dotnet run --project example -- editor [frames] [button names]
//     the editor scene; the buttons are pressed after the first frame and the memory view is printed.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

bool editing = args.Length > 0 && args[0] == "editor";
int first = editing ? 1 : 0;
int frames = args.Length > first ? int.Parse(args[first]) : 120;
string[] names = args.Skip(first + 1).ToArray();

if (editing)
{
    Scene scene = Scene.MakeEditor();
    for (int frame = 0; frame < frames; frame++)
    {
        scene.Frame();
        if (frame == 0)
            foreach (string button in names)
                scene.Press(button);
        Thread.Sleep(16);
    }
    Console.WriteLine(scene.memoryLog.text.text);
    Console.WriteLine(scene.memoryLog.stack.text);
}
else
{
    foreach (string key in names)
        Input.heldKeys.Add(Enum.Parse<KeyCode>(key));
    Scene.Send(new Splash(), "Start");
    while (SceneManager.sceneAsked != "Launcher")
        Thread.Sleep(16);
    Scene scene = null;
    for (int frame = 0; frame < frames; frame++)
    {
        if (SceneManager.sceneAsked == "Launcher")
        {
            SceneManager.sceneAsked = null;
            scene = Scene.MakeLauncher();
        }
        scene.Frame();
        Thread.Sleep(16);
    }
    File.WriteAllBytes("screen.png", scene.gpu.screen.EncodeToPNG());
}
