/*
 * Packs Builder instructions into 32-bit words and unpacks them again. Mount puts an opcode number
 * in bit 27 and up, and the low 27 bits of the data below it. Log reverses that and sign-extends
 * the data from bit 26. Both match instructions by name strings with one test per opcode, so the
 * two tables must list the same names at the same numbers for a word to round-trip.
 */
using UnityEngine;

public class Assembler : MonoBehaviour {
    /// <summary>
    /// Operation codes in the order that Mount writes them, 0 to 25.
    /// </summary>
    public enum Operations {
        SET, MOVEIN, MOVEOUT, GOTO, JUMP, ENQUEE, DEQUEE, SUM, SUB, MUL, DIV, MOD, LEFTSWIFT, RIGHTSWIFT,
        ORBITWISE, ANDBITWISE, NOTBITWISE, EQUALLESS, EQUALBIGGER, LESS, BIGGER, EQUAL, DIFF, PASS, POINT, POINTOUT
    }
    /// <summary>
    /// Each name adds opcode&lt;&lt;27 to the data masked to 27 bits; the masked data never reaches
    /// bit 27, so the addition acts as a bitwise OR. JUMP with data 5 gives (4&lt;&lt;27)+5 =
    /// 536870917, and a data of -1 keeps only its low 27 bits, 134217727. Opcodes 16 and up set bit
    /// 31, so their words are negative ints. A name found in no test leaves the array's default 0,
    /// which Log reads as SET 0.
    /// </summary>
    public static int[] Mount(Instruction[] instructions) {
        int[] stream = new int[instructions.Length];
        for(int i = 0; i < instructions.Length; i++) {
            if(instructions[i].name == "SET")
                stream[i] = 0 + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "MOVIN")
                stream[i] = (1 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "MOVOUT")
                stream[i] = (2 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "GOTO")
                stream[i] = (3 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "JUMP")
                stream[i] = (4 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "ENQUEE")
                stream[i] = (5 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "DEQUEE")
                stream[i] = (6 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "SUM")
                stream[i] = (7 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "SUB")
                stream[i] = (8 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "MUL")
                stream[i] = (9 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "DIV")
                stream[i] = (10 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "MOD")
                stream[i] = (11 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "SLEFT")
                stream[i] = (12 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "SRIGHT")
                stream[i] = (13 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "OR")
                stream[i] = (14 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "AND")
                stream[i] = (15 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "NOT")
                stream[i] = (16 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "EQLESS")
                stream[i] = (17 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "EQBIGGER")
                stream[i] = (18 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "LESS")
                stream[i] = (19 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "BIGGER")
                stream[i] = (20 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "EQUAL")
                stream[i] = (21 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "DIFF")
                stream[i] = (22 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "PASS")
                stream[i] = (23 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "POINT")
                stream[i] = (24 << 27) + (instructions[i].data & ((1 << 27) - 1));
            if(instructions[i].name == "POINTOUT")
                stream[i] = (25 << 27) + (instructions[i].data & ((1 << 27) - 1));
        }
        return stream;
    }

    public static Instruction Log(int ist) {
        // Bits 27 to 31 are set; OR-ing them in turns a 27-bit two's-complement value into a full
        // negative int.
        uint sign = ~((1u << 27) - 1);
        // Opcodes 26 to 31 match no test and return this PASS with data 0, dropping the word's
        // data.
        Instruction ins = new Instruction("PASS", 0);
        // The arithmetic shift drags the sign bit down, so the mask keeps only the 5 opcode bits
        // (the minus binds first, making it & 31). A word with bit 31 set still decodes to 16
        // through 25.
        int type = (ist >> 27) & (1 << 5) - 1;
        // Multiplication binds tighter than |, so when bit 26 is set the high bits are filled in:
        // 134217727 decodes back to -1, while 5 stays 5.
        int data = ((ist & (1 << 26)) >> 26) * (int)sign | (ist & (1 << 27) - 1);
        if(type == 0) 
            ins = new Instruction("SET", data);
        if(type == 1)
            ins = new Instruction("MOVIN", data);
        if(type == 2)
            ins = new Instruction("MOVOUT", data);
        if(type == 3)
            ins = new Instruction("GOTO", data);
        if(type == 4)
            ins = new Instruction("JUMP", data);
        if(type == 5)
            ins = new Instruction("ENQUEE", data);
        if(type == 6)
            ins = new Instruction("DEQUEE", data);
        if(type == 7)
            ins = new Instruction("SUM", data);
        if(type == 8)
            ins = new Instruction("SUB", data);
        if(type == 9)
            ins = new Instruction("MUL", data);
        if(type == 10)
            ins = new Instruction("DIV", data);
        if(type == 11)
            ins = new Instruction("MOD", data);
        if(type == 12)
            ins = new Instruction("SLEFT", data);
        if(type == 13)
            ins = new Instruction("SRIGHT", data);
        if(type == 14)
            ins = new Instruction("OR", data);
        if(type == 15)
            ins = new Instruction("AND", data);
        if(type == 16)
            ins = new Instruction("NOT", data);
        if(type == 17)
            ins = new Instruction("EQLESS", data);
        if(type == 18)
            ins = new Instruction("EQBIGGER", data);
        if(type == 19)
            ins = new Instruction("LESS", data);
        if(type == 20)
            ins = new Instruction("BIGGER", data);
        if(type == 21)
            ins = new Instruction("EQUAL", data);
        if(type == 22)
            ins = new Instruction("DIFF", data);
        if(type == 23)
            ins = new Instruction("PASS", data);
        if(type == 24)
            ins = new Instruction("POINT", data);
        if(type == 25)
            ins = new Instruction("POINTOUT", data);
        return ins;
    }
}
