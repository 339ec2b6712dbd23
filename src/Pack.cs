/*
 * Holds a code package's name, script and variable text. GetRegisters prefixes each non-empty
 * variable line with the pack name, so pack "input" with the line "fire" yields "input.fire". The
 * main pack's text is returned unchanged.
 */
using UnityEngine;

public class Pack : MonoBehaviour
{
    public string name;
    public uint length;
    [TextArea(15,40)]
    public string registers;
    [TextArea(15, 40)]
    public string code;
    public string GetRegisters(){
        string newres = "";
        if (name != "main")
        {
            Debug.Log("Add registers name...");
            string[] ress = registers.Split(new string[]{"\n"},System.StringSplitOptions.RemoveEmptyEntries);
            
            for (int i = 0; i < ress.Length; i++)
            {
                ress[i] = name+"."+ ress[i]+"\n";
                newres += ress[i];
            }

            return newres;
        }
        return registers;
    }

}
