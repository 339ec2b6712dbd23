/*
 * Holds an opcode name and its signed operand, as produced for assembly and as decoded back by
 * Assembler.Log.
 */
using UnityEngine;

public class Instruction
{
    public string name;
    public int data;
    public Instruction(string name,uint data)
    {
        this.name = name;
        this.data = (int)data;
    }
    public Instruction(string name,int data)
    {
        this.name = name;
        this.data = data;
    }
    
}
