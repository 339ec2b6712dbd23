/*
 * On start, loads the tileset image and the main pack's script and variable text, sets up the
 * video driver, then builds and starts the program. Each file is looked up under
 * Assets/Script/Project first and Project second, so the first match wins. A build failure is
 * logged and shown on screen instead of starting the player.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
public class Launcher : MonoBehaviour
{
    public PackManager packageManager;
    public Player player;
    public GPUDriver gpu;
    void Start()
    {
        string projectPath = Directory.GetCurrentDirectory();
        if(File.Exists(projectPath+"/Assets/Script/Project/Sprites/0.png")){
            projectPath+="/Assets/Script/Project/Sprites/0.png";
        }else if(File.Exists(projectPath+"/Project/Sprites/0.png")){
            projectPath+="/Project/Sprites/0.png";
        }
        // If neither image exists, projectPath is still the bare directory and this read throws,
        // outside the try below.
        byte[] texture = File.ReadAllBytes(projectPath);
        // LoadImage replaces the 64 by 64 size with the image's own dimensions.
        Texture2D tileset = new Texture2D(64,64);
        tileset.filterMode = FilterMode.Trilinear;
        tileset.LoadImage(texture);
        gpu.mainTilemap = tileset;

        // The path is reset because projectPath was extended with the image file name above.
        projectPath = Directory.GetCurrentDirectory();
        // If neither script file exists, mainPack.code keeps its prior value. The same holds for
        // registers below.
        if (File.Exists(projectPath+"/Assets/Script/Project/Scripts/main.kis"))
        {
            StreamReader reader = new StreamReader(projectPath+"/Assets/Script/Project/Scripts/main.kis");

            string oldCode = "";
            while (!reader.EndOfStream)
            {
                oldCode += "" + reader.ReadLine() + "\n";
            }
            reader.Close();
            packageManager.mainPack.code = oldCode;
        }else if(File.Exists(projectPath+"/Project/Scripts/main.kis")){
            StreamReader reader = new StreamReader(projectPath+"/Project/Scripts/main.kis");

            string oldCode = "";
            while (!reader.EndOfStream)
            {
                oldCode += "" + reader.ReadLine() + "\n";
            }
            reader.Close();
            packageManager.mainPack.code = oldCode;
        }
        if(File.Exists(projectPath+"/Assets/Script/Project/Scripts/main.var"))
        {
            StreamReader reader = new StreamReader(projectPath+"/Assets/Script/Project/Scripts/main.var");

            string oldVars = "";
            while (!reader.EndOfStream)
            {
                oldVars += "" + reader.ReadLine() + "\n";
            }
            reader.Close();
            packageManager.mainPack.registers = oldVars;
        }else if(File.Exists(projectPath+"/Project/Scripts/main.var")){
            StreamReader reader = new StreamReader(projectPath+"/Project/Scripts/main.var");

            string oldVars = "";
            while (!reader.EndOfStream)
            {
                oldVars += "" + reader.ReadLine() + "\n";
            }
            reader.Close();
            packageManager.mainPack.registers = oldVars;
        }
        gpu.Setup();
        try
        {
            
            gpu.WriteText(0, 120, "Building...");
            packageManager.Build();
            // Run is reached only after a successful Build, since Build rethrows on error.
            player.Run();
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            gpu.WriteText(0, 112, "Build error!");
            gpu.WriteText(0, 96, e.Message);
        }
    }

}
