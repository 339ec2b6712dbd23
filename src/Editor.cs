/*
 * Loads the project's script and variable files into two input fields, copies their text into the
 * main pack every frame while the player is stopped, and writes both fields back to disk on Save.
 * While the player runs, the fields are locked, the camera is shown and copying stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
public class Editor : MonoBehaviour
{
    public Player player;
    public InputField code;
    public InputField vars;
    public Pack main;
    public GameObject camera;
    public TextAsset mainScript;
    void Start()
    {

        // Each line is re-appended with "\n", so the field text ends in a newline whenever the
        // file is non-empty.
        StreamReader reader = new StreamReader("Assets/Script/Project/main.kis");
        
        string oldCode = "";
        while (!reader.EndOfStream)
        {
            oldCode+= ""+reader.ReadLine()+"\n";
        }
        reader.Close();
        code.text = oldCode;
        reader = new StreamReader("Assets/Script/Project/main.var");
        oldCode = "";
        while (!reader.EndOfStream)
        {
            oldCode += "" + reader.ReadLine() + "\n";
        }
        reader.Close();
        vars.text = oldCode;
    }

    void Update()
    {
        if(player.isRunning){
            camera.SetActive(true);
            code.interactable = false;
            vars.interactable = false;
        }else{
            // The copy runs every frame while stopped, so a later build sees the latest edits.
            main.code = code.text;
            main.registers = vars.text;
            code.interactable = true;
            vars.interactable = true;
            camera.SetActive(false);
        }
    }
    public void Save(){
        StreamWriter writer = new StreamWriter("Assets/Script/Project/main.kis");
        // The field ends in "\n" after a load, so trailing line endings are dropped before each
        // line is written with its own.
        string[] subcodes = code.text.TrimEnd('\n').Split('\n');
        // An empty field trims to "", which splits into one empty string, so the file gets a
        // single blank line.
        foreach (var subcode in subcodes)
        {
            writer.WriteLine(subcode);
        }
        writer.Close();
        writer = new StreamWriter("Assets/Script/Project/main.var");
        string[] subvars = vars.text.TrimEnd('\n').Split('\n');
        foreach (var subvar in subvars)
        {
            writer.WriteLine(subvar);
        }
        writer.Close();
        
    }
}
