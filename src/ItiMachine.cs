/*
 * Runs an assembled program one word per Tick. The top five bits choose an operation through a
 * table built in Awake, and the low 27 bits give a sign-extended operand. The fields worka, workb,
 * compa, compb and target hold memory addresses, not values: arithmetic reads the two work cells,
 * branches compare the two compare cells, and moves go through the target cell. Fetch loads a
 * program and clears state, so Tick can only run after both Awake and Fetch.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItiMachine : MonoBehaviour
{
    public int[] instructions;
    public int[] memory;
    public int[] stack;
    public uint stackCount;
    public int PC;
    public uint worka;
    public uint workb;
    public uint compa;
    public uint compb;
    public uint target;
    private uint crop,negativebit;
    /// <summary>
    /// Keyed by opcode. An opcode with no entry makes Tick throw KeyNotFoundException.
    /// </summary>
    public Dictionary<int,System.Action<int>> functionData;
    private int instruction;
    private int data;
    public void Awake(){
        functionData = new Dictionary<int,System.Action<int>>();
        functionData[(int)Assembler.Operations.SET] = Set;
        functionData[(int)Assembler.Operations.MOVEIN] = MoveIn;
        functionData[(int)Assembler.Operations.MOVEOUT] = MoveOut;
        functionData[(int)Assembler.Operations.GOTO] = Goto;
        functionData[(int)Assembler.Operations.JUMP] = Jump;
        functionData[(int)Assembler.Operations.ENQUEE] = Enquee;
        functionData[(int)Assembler.Operations.DEQUEE] = Dequee;
        functionData[(int)Assembler.Operations.SUM] = Sum;
        functionData[(int)Assembler.Operations.SUB] = Sub;
        functionData[(int)Assembler.Operations.MUL] = Mul;
        functionData[(int)Assembler.Operations.DIV] = Div;
        functionData[(int)Assembler.Operations.MOD] = Mod;
        functionData[(int)Assembler.Operations.LEFTSWIFT] = SwiftLeft;
        functionData[(int)Assembler.Operations.RIGHTSWIFT] = SwiftRight;
        functionData[(int)Assembler.Operations.ANDBITWISE] = And;
        functionData[(int)Assembler.Operations.ORBITWISE] = Or;
        functionData[(int)Assembler.Operations.NOTBITWISE] = Not;
        functionData[(int)Assembler.Operations.EQUALLESS] = EqualLess;
        functionData[(int)Assembler.Operations.EQUALBIGGER] = EqualBigger;
        functionData[(int)Assembler.Operations.LESS] = Less;
        functionData[(int)Assembler.Operations.BIGGER] = Bigger;
        functionData[(int)Assembler.Operations.EQUAL] = Equal;
        functionData[(int)Assembler.Operations.DIFF] = Diff;
        functionData[(int)Assembler.Operations.PASS] = Pass;
        functionData[(int)Assembler.Operations.POINT] = Point;
        functionData[(int)Assembler.Operations.POINTOUT] = PointOut;
    }
    public ItiMachine(uint memoryLenght,uint stackLenght,uint wa,uint wb,uint ca, uint cb ,uint t){
        PC = 0;
        stackCount = 0;
        memory = new int[memoryLenght];
        stack = new int[stackLenght];
        worka = wa;
        workb = wb;
        compa = ca;
        compb = cb;
        target = t;
        crop = 0xF8000000;
        negativebit = 0x04000000;
    }
    public void Tick(){
        crop = 0xF8000000;
        instruction = (instructions[PC]>>27)&31;
        // Bit 26 is the operand's sign. When it is set, the product equals crop and the OR fills
        // bits 27 to 31, sign-extending the 27-bit field. For example, a low field of 0x07FFFFFF
        // decodes as -1, and 0x00000005 as 5.
        data = ((instructions[PC] & 0x04000000)>>26)*(int)crop | (instructions[PC] & 0x07FFFFFF);
        functionData[instruction](data);
        // The increment runs after every operation, so an operation that sets PC to n resumes at
        // n+1.
        PC++;
    }
    public void Fetch(int[] instrs){
        PC = 0;
        instructions = instrs;
        // Memory and stack are cleared on every load, so values from a previous run never carry
        // over.
        memory = new int[memory.Length];
        stack = new int[stack.Length];
        stackCount = 0;
    }

    public void Set(int value){
        memory[target] = value;
    }

    public void Sum(int index){
        memory[index] = memory[worka]+memory[workb];
    }
    public void Sub(int index){
        memory[index] = memory[worka]-memory[workb];
    }
    public void Mul(int index){
        memory[index] = memory[worka]*memory[workb];
    }
    public void Div(int index){
        // A zero in the workb cell throws DivideByZeroException, here and in Mod.
        memory[index] = memory[worka]/memory[workb];
    }
    public void Mod(int index){
        memory[index] = memory[worka]%memory[workb];
    }
    public void Equal(int index){
        // Conditional operations branch when the condition named by the opcode is false. Equal
        // jumps to index when the cells differ and falls through when they match.
        if(memory[compa]!=memory[compb]){
            PC = index;
        }
    }
    public void Diff(int index){
        if(memory[compa]==memory[compb]){
            PC = index;
        }
    }
    public void Bigger(int index){
        if(memory[compa]<=memory[compb]){
            PC = index;
        }
    }
    public void EqualBigger(int index){
        if(memory[compa]<memory[compb]){
            PC = index;
        }
    }
    public void Less(int index){
        if(memory[compa]>=memory[compb]){
            PC = index;
        }
    }
    public void EqualLess(int index){
        if(memory[compa]>memory[compb]){
            PC = index;
        }
    }
    
    public void SwiftLeft(int index){
        memory[index] = memory[worka] << memory[workb];
    }
    public void SwiftRight(int index){
        memory[index] = memory[worka] >> memory[workb];
    }
    public void And(int index){
        memory[index] = memory[worka] & memory[workb];
    }
    public void Or(int index){
        memory[index] = memory[worka] | memory[workb];
    }
    public void Not(int index){
        // Inverts the operand cell in place; the work cells are not read.
        memory[index] = ~memory[index];
    }
    public void Xor(int index){
        memory[index] = memory[worka] ^ memory[workb];
    }
    public void Enquee(int index){
        // stackCount is the next free slot, so a push writes and then increments, and a pop
        // decrements and then reads.
        stack[stackCount++] = memory[index];
    }
    public void Dequee(int index){
        memory[index] = stack[--stackCount];
        stack[stackCount] = 0;
    }
    public void Goto(int index){
        PC = index;
    }
    public void Jump(int index){
        // This is an indirect jump: the destination is read from the cell, and Tick's increment
        // applies to it as well.
        PC = memory[index];
    }
    public void MoveIn(int index){
        memory[target] = memory[index];
    }
    public void MoveOut(int index){
        memory[index] = memory[target];
    }
    public void Point(int index){
        // Loads the cell whose address is stored in memory[index] into the target cell. PointOut
        // is the matching indirect store.
        memory[target] = memory[memory[index]];
    }
    public void PointOut(int index){
        memory[memory[index]] = memory[target];
    }
    public void Pass(int index){
        //Nothing...
    }

}
