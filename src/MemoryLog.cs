/*
 * Each frame rewrites two text panels with the first 30 memory cells and the first 20 stack slots
 * of the machine, one "$index: value" per line.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryLog : MonoBehaviour
{
    public Text text;
    public Text stack;
    public ItiMachine vm;
    public Player player;
    void Update()
    {
        text.text = "";
        stack.text = "";
        for(int i = 0; i<30; i++){
            
            text.text += "$"+i+": "+vm.memory[i]+"\n";
            
        }
        for(int i = 0; i<20; i++){
            stack.text += "$"+i+": "+vm.stack[i]+"\n";
        }
    }
}
