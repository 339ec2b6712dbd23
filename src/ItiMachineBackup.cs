/*
 * Runs the same instruction set as ItiMachine, but it dispatches with an if-else chain over the
 * opcodes instead of a lookup table, so it needs no Awake setup. Each Tick decodes the current
 * word into a five-bit opcode and a sign-extended 27-bit operand. It then runs one operation
 * against the memory addresses held in worka, workb, compa, compb and target, and advances PC.
 * Fetch installs a program and zeroes memory and stack before the first Tick.
 */
using UnityEngine;

public class ItiMachineBackup : MonoBehaviour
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
    private int instruction;
    private int data;

    /// <summary>
    /// The register fields receive memory indices. crop is the mask OR-ed into negative operands.
    /// </summary>
    public ItiMachineBackup(uint memoryLenght,uint stackLenght,uint wa,uint wb,uint ca, uint cb ,uint t){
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
        // The sign bit 26 decides whether bits 27 to 31 are filled. A word whose low field is
        // 0x04000003 decodes to 0xFC000003, which is -67108861.
        data = ((instructions[PC] & 0x04000000)>>26)*(int)crop | (instructions[PC] & 0x07FFFFFF);
        // An opcode that matches no branch does nothing, and PC still advances.
        if(instruction==(int)Assembler.Operations.SET){
            Set(data);
        }else if(instruction==(int)Assembler.Operations.MOVEIN){
            MoveIn(data);
        }else if(instruction==(int)Assembler.Operations.MOVEOUT){
            MoveOut(data);
        }else if(instruction==(int)Assembler.Operations.GOTO){
            Goto(data);
        }else if(instruction==(int)Assembler.Operations.JUMP){
            Jump(data);
        }else if(instruction==(int)Assembler.Operations.ENQUEE){
            Enquee(data);
        }else if(instruction==(int)Assembler.Operations.DEQUEE){
            Dequee(data);
        }else if(instruction==(int)Assembler.Operations.SUM){
            Sum(data);
        }else if(instruction==(int)Assembler.Operations.SUB){
            Sub(data);
        }else if(instruction==(int)Assembler.Operations.MUL){
            Mul(data);
        }else if(instruction==(int)Assembler.Operations.DIV){
            Div(data);
        }else if(instruction==(int)Assembler.Operations.MOD){
            Mod(data);
        }else if(instruction==(int)Assembler.Operations.LEFTSWIFT){
            SwiftLeft(data);
        }else if(instruction==(int)Assembler.Operations.RIGHTSWIFT){
            SwiftRight(data);
        }else if(instruction==(int)Assembler.Operations.ANDBITWISE){
            And(data);
        }else if(instruction==(int)Assembler.Operations.ORBITWISE){
            Or(data);
        }else if(instruction==(int)Assembler.Operations.NOTBITWISE){
            Not(data);
        }else if(instruction==(int)Assembler.Operations.EQUALLESS){
            EqualLess(data);
        }else if(instruction==(int)Assembler.Operations.EQUALBIGGER){
            EqualBigger(data);
        }else if(instruction==(int)Assembler.Operations.LESS){
            Less(data);
        }else if(instruction==(int)Assembler.Operations.BIGGER){
            Bigger(data);
        }else if(instruction==(int)Assembler.Operations.EQUAL){
            Equal(data);
        }else if(instruction==(int)Assembler.Operations.DIFF){
            Diff(data);
        }else if(instruction==(int)Assembler.Operations.PASS){
            Pass(data);
        }else if(instruction==(int)Assembler.Operations.POINT){
            Point(data);
        }else if(instruction==(int)Assembler.Operations.POINTOUT){
            PointOut(data);
        }
        // The increment always runs, so Goto n continues at n+1, and the program's closing GOTO 0
        // lands on 1.
        PC++;
    }
    public void Fetch(int[] instrs){
        PC = 0;
        instructions = instrs;
        // Fetch keeps the memory and stack sizes and zeroes all values.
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
        // C# integer division truncates toward zero, so 7 in worka and -2 in workb give -3.
        memory[index] = memory[worka]/memory[workb];
    }
    public void Mod(int index){
        memory[index] = memory[worka]%memory[workb];
    }
    public void Equal(int index){
        // The branch is taken when the cells at compa and compb differ. With equal cells,
        // execution falls through to the next word.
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
        // Bigger branches away unless compa's cell is strictly greater. The ordering tests below
        // follow the same inverted pattern.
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
        // The shift count comes from the workb cell. C# uses only its low five bits, so a count of
        // 33 shifts by 1.
        memory[index] = memory[worka] << memory[workb];
    }
    public void SwiftRight(int index){
        // The >> operator on int is arithmetic, so negative values keep their sign.
        memory[index] = memory[worka] >> memory[workb];
    }
    public void And(int index){
        memory[index] = memory[worka] & memory[workb];
    }
    public void Or(int index){
        memory[index] = memory[worka] | memory[workb];
    }
    public void Not(int index){
        memory[index] = ~memory[index];
    }
    public void Xor(int index){
        memory[index] = memory[worka] ^ memory[workb];
    }
    public void Enquee(int index){
        // The push uses stackCount as the next free slot. Pushing into a full stack throws
        // IndexOutOfRangeException.
        stack[stackCount++] = memory[index];
    }
    public void Dequee(int index){
        // The pop decrements before reading, then zeroes the freed slot so stale values do not
        // remain.
        memory[index] = stack[--stackCount];
        stack[stackCount] = 0;
    }
    public void Goto(int index){
        PC = index;
    }
    public void Jump(int index){
        // This is a computed jump through a cell. Execution resumes one word after the stored
        // value.
        PC = memory[index];
    }
    public void MoveIn(int index){
        memory[target] = memory[index];
    }
    public void MoveOut(int index){
        // Copies the target cell to index. MoveIn above is the reverse.
        memory[index] = memory[target];
    }
    public void Point(int index){
        memory[target] = memory[memory[index]];
    }
    public void PointOut(int index){
        // This is an indirect store: the address comes from memory[index], and the value from the
        // target cell.
        memory[memory[index]] = memory[target];
    }
    public void Pass(int index){
        //Nothing...
    }

}
