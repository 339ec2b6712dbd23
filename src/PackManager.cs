/*
 * Builds every library plus the main pack into one program. Code and variable texts are joined in
 * library order with main last, then compiled by the analyzer. The input driver is bound to the
 * compiled variable addresses, and the program gets a closing GOTO 0 before it is assembled and
 * loaded into the player's machine.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PackManager : MonoBehaviour
{
    public Pack mainPack;
    public List<Pack> libraries;
    public InputDriver inputDriver;
    public GPUDriver videoDriver;
    public Analyzer analyzer;
    public List<Instruction> software;
    public Player player;
    public void Awake(){
        software = new List<Instruction>();
    }
    public void Build()
    {
        Debug.Log("Building...");
        software.Clear();
        string code = "";
        for(int i = 0; i<libraries.Count; i++){
            code+=libraries[i].code+"\n";
        }
        code += mainPack.code;

        string res = "";
        for (int i = 0; i < libraries.Count; i++)
        {
            res+= libraries[i].GetRegisters()+"\n";
        }
        res += mainPack.registers;
        Debug.Log(res);

        try
        {
            
            software.InsertRange(software.Count, analyzer.Build(code,res,(uint)(analyzer.variables.Count+5)));
            inputDriver.SetupDriver(analyzer.variables);
        }
        catch(System.Exception e){
            Debug.Log("Error while building: "+e);
            // Rethrown with only the message, which Launcher prints on screen.
            throw new System.ArgumentException(e.Message);
        }
        // Closes the program with a loop back to 0. Player treats the resulting PC of 1 as the end
        // of a frame's pass.
        software.Add(new Instruction("GOTO",0));

        player.vm.Fetch(Assembler.Mount(software.ToArray()));
        player.vm.PC = 0;
    }
    public void ViewAssembly(){
        Debug.Log("View...");
        int i = 0;
        foreach (var item in player.vm.instructions)
        {
            Instruction ins = Assembler.Log(item);

            Debug.Log(i+">"+ins.name+": "+ins.data);
            i++;
        }
    }
    
}
